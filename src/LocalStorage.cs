using UnityEngine;
using System;
using System.IO;

public class LocalStorage
{
#region methods
		/// <summary>
		/// Joins with a forward slash, so a file name that holds its own sub-folders ends up in a
		/// matching sub-folder of the persistent data path.
		/// </summary>
		public static string GetFullPath (string a_FileName)
		{
				return Application.persistentDataPath + "/" + a_FileName;
		}
		
		// Save bytes to given path.
		public static void SaveBytes (string path, byte[] bytes)
		{
				CreateFolder (Path.GetDirectoryName (path) + "/");
				File.WriteAllBytes (path, bytes);
		}
		
		// Read bytes at path.
		public static byte[] ReadBytes (string path)
		{
				// A missing file gives an empty array and never throws, so callers can't tell a
				// missing file apart from an empty one.
				if (HasFileAtPath(path)) {
						return File.ReadAllBytes (path);
				} else {
						// Return empty byte array.
						return new byte[0];
				}
		}
		
		// Save string to path.
		public static void SaveString (string path, string text)
		{
				CreateFolder (Path.GetDirectoryName (path) + "/");
				File.WriteAllText (path, text);
		}
		
		// Read string at path.
		public static string ReadString (string path)
		{
				// A missing file gives string.Empty and never throws, so callers can't tell a
				// missing file apart from an empty one.
				if (HasFileAtPath(path)) {
						return File.ReadAllText (path);
				} else {
						// Return empty string.
						return string.Empty;
				}
		}
		
		// Look for a file at the given path, returns false if point to dir without file.
		public static bool HasFileAtPath(string path)
		{
				return File.Exists(path);
		}

		// Get all files in the given directory, returns an empty array if the directory doesn't exist.
		public static string[] GetAllFilesAtPath(string a_Path)
		{
			// A missing directory gives an empty array rather than throwing, so
			// DeleteAllFilesAtPath on it does nothing.
			if (Directory.Exists(a_Path))
			{
				return Directory.GetFiles(a_Path);
			}
			return new string[0];
		}
		
		// Checks to see if a folder exists, and if not will create it.
		public static void CreateFolder (string newFolder)
		{		
				// Split the folder into sections using the "/" as a divider.
				string[] folderDir = newFolder.Split ('/');
				
				// Hold the directories name in here.
				string dirName = string.Empty;
				
				// Go through the array one at a time.
				for (int i = 0; i < folderDir.Length; i++) {
						// Make sure it's not empty
						if (!string.IsNullOrEmpty (folderDir [i])) {							
								// Make sure we don't count the last section if a file extension is included (such as project.txt).
								if (i != folderDir.Length - 1 || !folderDir[i].Contains(".")) {
										// Add a forward slash to the end of the current saved folder.
										dirName = (i == 0) ? folderDir [i] : dirName + "/" + folderDir [i];
								}
						}
				}
				
				// Now with the folders all in place create them.
				// This is the quick method for doing this that doesn't require us to see if the folder already exists.
				// Unity will not overwrite or cancel this operation if the folder already exists.
				Directory.CreateDirectory (dirName);
		}
		
		public static void DeleteFileAtPath(string path)
		{
				// Deleting a file that doesn't exist is a silent no-op.
				if (File.Exists(path))
				{
						File.Delete(path);
				}
		}
		
		/// <summary>
		/// Deletes only the files directly in this folder; sub-folders and their contents stay.
		/// </summary>
		public static void DeleteAllFilesAtPath(string path)
		{
				string[] files = GetAllFilesAtPath(path);
				for (int i = 0; i < files.Length; ++i)
				{
						DeleteFileAtPath(files[i]);
				}
		}
#endregion
}
