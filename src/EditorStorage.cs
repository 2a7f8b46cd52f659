/*
 * Static helpers wrap System.IO access to whole files addressed by string paths. SaveBytes and
 * SaveString first call CreateFolder so the parent directories exist, then replace the file. The
 * readers return an empty array or string when the file is absent instead of throwing. CopyFile
 * and MoveFile are built on ReadString and SaveString, so they move text, not raw bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class EditorStorage
{
	public static void SaveBytes(string path, byte[] bytes)
	{
		CreateFolder(path);
		using (FileStream fileStream = new FileStream(path, FileMode.Create))
		{
			using(BinaryWriter bw = new BinaryWriter(fileStream))
			{
				bw.Write(bytes);
				bw.Close();
			}
		}
	}

	/// <summary>
	/// Reads in 16 KB chunks, appending each chunk's readLength bytes to a list until Read returns
	/// 0; a missing file gives an empty array.
	/// </summary>
	public static byte[] ReadBytes(string path)
	{
		if(HasFileAtPath(path))
		{
			List<byte> bytes = new List<byte>();
			byte[] buffer = new byte[1024 * 16];

			using (FileStream fileStream = new FileStream(path, FileMode.Open))
			{
				using (BinaryReader br = new BinaryReader(fileStream))
				{
					int readLength = br.Read(buffer, 0, 1024 * 16);
					while (readLength > 0)
					{
						for (int i = 0; i < readLength; i++)
						{
							bytes.Add(buffer[i]);
						}
						readLength = br.Read(buffer, 0, 1024 * 16);
					}

					return bytes.ToArray();
				}
			}
		}
		
		return new byte[]{};
	}

	/// <summary>
	/// Creates a file (overwrites current if exists) with given data.
	/// </summary>
	/// <param name="path">Destination path.</param>
	/// <param name="text">String to write to file.</param>
	public static void SaveString(string path, string text)
	{
		// The write is skipped when the file already holds exactly this text, at the cost of
		// reading the file first.
		if(HasFileAtPath(path) && ReadString(path) == text)
		{
			return;
		}

		CreateFolder(path);
		using (FileStream fileStream = new FileStream(path, FileMode.Create))
		{
			using (TextWriter tw = new StreamWriter(fileStream))
			{
				tw.Write(text);
				tw.Close();
			}
		}
	}

	public static string ReadString(string path)
	{
		if(HasFileAtPath(path))
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Open))
			{
				using (TextReader tr = new StreamReader(fileStream))
				{
					return tr.ReadToEnd();
				}
			}
		}

		return string.Empty;
	}

	public static bool HasFileAtPath(string path)
	{
		return File.Exists (path);
	}

	/// <summary>
	/// Splits only on '/', drops empty pieces and rebuilds the path, with a leading '/' only where
	/// the path began with one. The last piece is left out only when it contains '.', as a file
	/// name would.
	/// </summary>
	public static void CreateFolder(string newFolder)
	{
		string[] pieces = newFolder.Split('/');
		string folder = string.Empty; 
		
		for(int i = 0; i < pieces.Length; i++)
		{
			if(!string.IsNullOrEmpty(pieces[i]))
			{
				if(i != pieces.Length - 1 || !pieces[i].Contains("."))
				{
					// For "Assets/Data/a.txt" the loop builds "Assets", then "Assets/Data";
					// "a.txt" is the last piece and contains '.', so it is skipped.
					folder = (i == 0) ? pieces[i] : folder + "/" + pieces[i];
				}
			}
		}

		Directory.CreateDirectory(folder);
	}

	public static void DeleteFileAtPath(string path)
	{
		File.Delete(path);
	}

	public static string[] AllFilesAtPath(string a_Path, string a_SearchPattern)
	{
		// Only one trailing '/' is removed.
		if(a_Path.EndsWith("/"))
		{
			a_Path = a_Path.Substring(0, a_Path.Length - 1);
		}

		return Directory.GetFiles(a_Path, a_SearchPattern);
	}

	public static void CopyFile(string a_SourcePath, string a_DestinationPath)
	{
		if(HasFileAtPath(a_SourcePath))
		{
			string text = ReadString(a_SourcePath);
			SaveString(a_DestinationPath, text);
		}
	}

	public static void MoveFile(string a_SourcePath, string a_DestinationPath)
	{
		// The source is deleted after the copy. When the source does not exist, CopyFile writes
		// nothing and the delete still runs.
		CopyFile(a_SourcePath, a_DestinationPath);
		DeleteFileAtPath(a_SourcePath);
	}
}
