/*
 * Provides the base for database records, with JSON save and load built on virtual dictionary
 * methods that subclasses extend by calling the base first. It also holds lenient static readers
 * that pull typed numbers from loosely typed JSON dictionaries: each reader tries string parsing
 * and then falls back to other numeric types, using sentinel values to mark "not found". It also
 * includes name-formatting helpers and default hooks for comparison, population and asset bundle
 * tags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class DatabaseBaseObject : IComparable
{
	/// <summary>
	/// Starts at -1; LoadFromDictionary keeps the current value without a warning when the key is
	/// absent.
	/// </summary>
	protected float 		m_FirstAddedVersion 				= -1;

	public DatabaseBaseObject()
	{
	}
	
	public DatabaseBaseObject(DatabaseBaseObject other)
	{
		m_FirstAddedVersion = other.m_FirstAddedVersion;
	}
	
	public virtual bool IsSameAs(DatabaseBaseObject baseOther)
	{
		// baseOther must be non-null, since its field is read directly.
		if(m_FirstAddedVersion != baseOther.m_FirstAddedVersion)
		{
			return false;
		}
		
		return true;
	}
	
	public virtual Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> result = new Dictionary<string, object>
		(){
			{ "firstAddedVersion", m_FirstAddedVersion }
		};
		
		return result;
	}

	public virtual void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			m_FirstAddedVersion = GetFloatValueFromDict(jsonDict, "firstAddedVersion", m_FirstAddedVersion, false);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}

	public string SaveToJson(bool pretty = true)
	{
		// Calls the virtual SaveToDictionary, so a subclass's fields are included when it is
		// serialized.
		Dictionary<string, object> result = SaveToDictionary();

		return JsonHelper.Serialize(result, pretty);
	}

	public void LoadFromJson(string json, bool mainThread)
	{
		Dictionary<string, object> json_Dict = JsonHelper.Deserialize<Dictionary<string, object>>(json);
		LoadFromDictionary(json_Dict, mainThread);
	}
	
	public virtual void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
	{
	}
	
	/// <summary>
	/// First parses the value's text as an int. If that fails, it tries long, then double, then
	/// float, then int through GetValueFromDict, each with a sentinel default, and truncates the
	/// first hit. For example, a stored double 3.7 fails int parsing, fails as a long, and is then
	/// returned as 3. A stored value equal to a sentinel, such as long.MinValue, is treated as
	/// missing. A long outside int range is narrowed by the (int) cast.
	/// </summary>
	public static int GetIntValueFromDict(Dictionary<string, object> a_Dict, string a_Key, int a_DefaultValue, bool a_DoDebug = true)
	{
		try
		{
			if(a_Dict != null && a_Dict.ContainsKey(a_Key))
			{
				object val = a_Dict[a_Key];
				
				if(val != null)
				{
					int temp = 0;
					if(int.TryParse(val.ToString(), out temp))
					{
						return temp;
					}
				}
			}
		}
		catch(Exception)
		{
		}
		
		long longAlt = GetValueFromDict<long>(a_Dict, a_Key, long.MinValue, false);
		
		if(longAlt == long.MinValue)
		{
			double doubleAlt = GetValueFromDict<double>(a_Dict, a_Key, double.NaN, false);
			
			if(double.IsNaN(doubleAlt))
			{
				float floatAlt = GetValueFromDict<float>(a_Dict, a_Key, float.NaN, false);
				
				if(float.IsNaN(floatAlt))
				{
					int intAlt = GetValueFromDict<int>(a_Dict, a_Key, int.MinValue, false);
					 if(intAlt == int.MinValue)
					 {
						if(a_DoDebug)
						{
							Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default long value of [" + a_DefaultValue + "]...");
						}
					 	return a_DefaultValue;
					 }
					 else
					 {
					 	return intAlt;
					 }
				}
				else
				{
					return (int)floatAlt;
				}
			}
			else
			{
				return (int)doubleAlt;
			}
		}
		else
		{
			return (int)longAlt;
		}
	}
	
	/// <summary>
	/// Uses the same cascade as GetIntValueFromDict, but without the final narrowing to int.
	/// </summary>
	public static long GetLongValueFromDict(Dictionary<string, object> a_Dict, string a_Key, long a_DefaultValue, bool a_DoDebug = true)
	{
		try
		{
			if(a_Dict != null && a_Dict.ContainsKey(a_Key))
			{
				object val = a_Dict[a_Key];
				
				if(val != null)
				{
					long temp = 0;
					if(long.TryParse(val.ToString(), out temp))
					{
						return temp;
					}
				}
			}
		}
		catch(Exception)
		{
		}
		
		long longAlt = GetValueFromDict<long>(a_Dict, a_Key, long.MinValue, false);
		
		if(longAlt == long.MinValue)
		{
			double doubleAlt = GetValueFromDict<double>(a_Dict, a_Key, double.NaN, false);
			
			if(double.IsNaN(doubleAlt))
			{
				float floatAlt = GetValueFromDict<float>(a_Dict, a_Key, float.NaN, false);
				
				if(float.IsNaN(floatAlt))
				{
					int intAlt = GetValueFromDict<int>(a_Dict, a_Key, int.MinValue, false);
					 if(intAlt == int.MinValue)
					 {
						if(a_DoDebug)
						{
							Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default long value of [" + a_DefaultValue + "]...");
						}
					 	return a_DefaultValue;
					 }
					 else
					 {
					 	return intAlt;
					 }
				}
				else
				{
					return (long)floatAlt;
				}
			}
			else
			{
				return (long)doubleAlt;
			}
		}
		else
		{
			return longAlt;
		}
	}
	
	/// <summary>
	/// Skips the long step; it tries double, then float, then int, converting the first value found
	/// to float.
	/// </summary>
	public static float GetFloatValueFromDict(Dictionary<string, object> a_Dict, string a_Key, float a_DefaultValue, bool a_DoDebug = true)
	{
		try
		{
			if(a_Dict != null && a_Dict.ContainsKey(a_Key))
			{
				object val = a_Dict[a_Key];
				
				if(val != null)
				{
					float temp = 0;
					if(float.TryParse(val.ToString(), out temp))
					{
						return temp;
					}
				}
			}
		}
		catch(Exception)
		{
		}

		double doubleAlt = GetValueFromDict<double>(a_Dict, a_Key, double.NaN, false);
		
		if(double.IsNaN(doubleAlt))
		{
			float floatAlt = GetValueFromDict<float>(a_Dict, a_Key, float.NaN, false);
			
			if(float.IsNaN(floatAlt))
			{
				int intAlt = GetValueFromDict<int>(a_Dict, a_Key, int.MinValue, false);
				 if(intAlt == int.MinValue)
				 {
					if(a_DoDebug)
					{
						Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default float value of [" + a_DefaultValue + "]...");
					}
				 	return a_DefaultValue;
				 }
				 else
				 {
				 	return intAlt;
				 }
			}
			else
			{
				return floatAlt;
			}
		}
		else
		{
			return (float)doubleAlt;
		}
	}
	
	public static T GetValueFromDict<T>(Dictionary<string, object> a_Dict, string a_Key, T a_DefaultValue = default(T), bool a_DoDebug = true)
	{
		// A null dictionary always logs, whatever a_DoDebug is.
		if(a_Dict == null)
		{
			Debug.LogWarning("Dictionary is NULL - cant get key [" + a_Key + "], returning default value.");
			return a_DefaultValue;
		}
		
		if(a_Dict.ContainsKey(a_Key))
		{
			object val = a_Dict[a_Key];
			
			// An exact type match is returned as is. Otherwise only int, long, float and double
			// are parsed from the value's text, and any other T falls through to the default.
			if(val is T)
			{
				//value type is okay
				return (T)val;
			}
			
			if(val != null)
			{
				int intvalue = 0;
				if(typeof(T) == typeof(int)
				&& int.TryParse(val.ToString(), out intvalue))
				{
					return (T)(object)intvalue;
				}
				
				long longVal = 0;
				if(typeof(T) == typeof(long)
				&& long.TryParse(val.ToString(), out longVal))
				{
					return (T)(object)longVal;
				}
				
				
				float floatVal = 0;
				if(typeof(T) == typeof(float)
				&& float.TryParse(val.ToString(), out floatVal))
				{
					return (T)(object)floatVal;
				}
				
				double doubleValue = 0;
				if(typeof(T) == typeof(double)
				&& double.TryParse(val.ToString(), out doubleValue))
				{
					return (T)(object)doubleValue;
				}
			}
		}
		
    	if(a_DoDebug)
    	{
    		if(a_Dict.ContainsKey(a_Key))
			{
				object val = a_Dict[a_Key];
				// The message reports the default value's type, which is "NULL" when the default
				// is null, rather than typeof(T).
				Debug.LogWarning("Dictionary DOES have the key [" 
				     + a_Key + "], but it is not of type [" 
				     + ((object)a_DefaultValue == null ? "NULL" : a_DefaultValue.GetType().ToString()) + "] - it is actually of type [" 
				     + (val == null ? "NULL" : val.GetType().ToString()) + "] with value [" + val + "]. Returning default value of [" + a_DefaultValue + "]...");
			}
    		else
    		{
    			Debug.LogWarning("Dictionary does not have key [" + a_Key + "], returning default value of [" + a_DefaultValue + "]...");
    		}
    	}
			
		return a_DefaultValue;
	}
	
    /// <summary>
    /// Turns underscores into spaces, lowercases each word, capitalises its first letter and joins
    /// the words with single spaces, so "FIRE_BALL" becomes "Fire Ball". An empty word, as from
    /// "A__B" or an empty input, makes Substring(0, 1) throw.
    /// </summary>
    public static string ToCamelCase(string str) 
    {
		string step1 = str.Replace("_", " ");

		string[] split = step1.Split(' ');

		string finalString = string.Empty;
		
		for(int i=0; i<split.Length; i++)
		{
			string s = split[i].ToLower();

			string part1 = s.Substring(0, 1);
			part1 = part1.ToUpper();

			finalString += part1 + s.Substring(1);

			if(i != split.Length-1)
			{
				finalString += " ";
			}
		}

		return finalString;
    }

    public static string SplitCamelCase(string str) 
    {
		// Inserts a space before an uppercase letter that starts a lowercase run after another
		// non-lowercase character, so "XMLParser" becomes "XML Parser".
		string step2 = System.Text.RegularExpressions.Regex.Replace(
			str, 
			@"(\P{Ll})(\P{Ll}\p{Ll})", 
			"$1 $2");

		// Inserts a space between a lowercase letter and any following non-lowercase character, so
		// "fireBall" becomes "fire Ball" and "level2" becomes "level 2".
		step2 = System.Text.RegularExpressions.Regex.Replace(
			step2, 
			@"(\p{Ll})(\P{Ll})", 
			"$1 $2");

		return step2;
    }
	
	public float GetFirstAddedVersion()
	{
		return m_FirstAddedVersion;
	}
	
	public void SetFirstAddedVersion(float a_Version)
	{
		m_FirstAddedVersion = a_Version;
	}
	
	public virtual List<string> GetAllRequiredAssetBundleTags()
	{
		return new List<string>();
	}

	/// <summary>
	/// Returns 0 for every pair, so sorting treats all base objects as equal unless a subclass
	/// overrides it.
	/// </summary>
	public virtual int CompareTo(object a_Other)
	{
		return 0;
	}

}
