// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): kept in one JSON file (PlayerPrefs.json) under
// EngineLoop.DataFolder, written on every change.
extern alias NJ;
using System;
using System.Collections.Generic;
using System.IO;
using NJ::Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Nothing in this stub throws this exception. Unity throws it when saved preferences exceed
	/// the storage allowed on some platforms.
	/// </summary>
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public sealed class PlayerPrefs
	{
		static JObject s_Data;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(EngineLoop.DataPath, "PlayerPrefs.json"); } }

		static JObject Data
		{
			get
			{
				string path = FilePath;
				if (s_Data == null || s_LoadedFrom != path)
				{
					s_LoadedFrom = path;
					s_Data = new JObject();
					if (File.Exists(path))
					{
						try { s_Data = JObject.Parse(File.ReadAllText(path)); }
						catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message); }
					}
				}
				return s_Data;
			}
		}

		public static void SetInt(string key, int value) { Data[key] = new JValue(value); Save(); }
		public static void SetFloat(string key, float value) { Data[key] = new JValue((double)value); Save(); }
		public static void SetString(string key, string value) { Data[key] = new JValue(value ?? string.Empty); Save(); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JToken t = Data[key];
			return t != null && t.Type == JTokenType.Integer ? (int)t : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			JToken t = Data[key];
			return t != null && t.Type == JTokenType.Float ? (float)(double)t : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			JToken t = Data[key];
			return t != null && t.Type == JTokenType.String ? (string)t : defaultValue;
		}

		public static bool HasKey(string key) { return Data[key] != null; }

		public static void DeleteKey(string key) { Data.Remove(key); Save(); }

		public static void DeleteAll() { Data.RemoveAll(); Save(); }

		public static void Save()
		{
			File.WriteAllText(FilePath, Data.ToString());
		}
	}
}
