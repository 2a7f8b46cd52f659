// Stand-in for the SecurePlayerPrefs plug-in (encrypted player preferences): the values are kept through the engine
// stand-in's PlayerPrefs under the same keys, with no encryption. The trailing bool that src/ passes to some getters
// selects nothing here.
using UnityEngine;

public static class SecurePlayerPrefs
{
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static int GetInt(string key)
	{
		return GetInt(key, 0, false);
	}

	public static int GetInt(string key, int defaultValue, bool flag)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static string GetString(string key)
	{
		return GetString(key, string.Empty, false);
	}

	public static string GetString(string key, string defaultValue, bool flag)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
}
