/*
 * Stores one named constant record: a tag that identifies it, plus an int, a float, a string and a
 * bool value held side by side. It adds five keys to the base dictionary format and reads them
 * back after the base load. It also compares and orders records by tag, and can copy its values
 * into an adv_Constant.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DatabaseConst : DatabaseBaseObject
{
	//-----------
	// Variables

	private string m_ConstTag = string.Empty;
	private int m_IntValue = 0;
	private float m_FloatValue = 0f;
	private string m_StringValue = string.Empty;
	private bool m_BoolValue = false;
	
	//-----------
	// Constructors
	public DatabaseConst() : base()
	{

	}

	public DatabaseConst(DatabaseConst other) : base(other)
	{
		m_ConstTag = other.m_ConstTag;
		m_IntValue = other.m_IntValue;
		m_FloatValue = other.m_FloatValue;
		m_StringValue = other.m_StringValue;
		m_BoolValue = other.m_BoolValue;
	}
	
	/// <summary>
	/// Two records are equal when the tag and all four values match. The float is compared exactly,
	/// so 0.5f and 0.5000001f differ.
	/// </summary>
	public override bool IsSameAs(DatabaseBaseObject baseOther)
	{
		DatabaseConst other = baseOther as DatabaseConst;
		if (other == null)
		{
			return false;
		}
		if (m_ConstTag != other.m_ConstTag)
		{
			return false;
		}
		if (m_IntValue != other.m_IntValue)
		{
			return false;
		}
		if (m_FloatValue != other.m_FloatValue)
		{
			return false;
		}
		if (m_StringValue != other.m_StringValue)
		{
			return false;
		}
		if (m_BoolValue != other.m_BoolValue)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Compare to the specified a_Other.
	/// </summary>
	/// <param name="a_Other">A other.</param>
	public override int CompareTo (object a_Other)
	{
		// A non-DatabaseConst or null argument gives 1. Otherwise the order comes from
		// string.Compare on the tags, which places a null tag first.
		DatabaseConst otherAsset = a_Other as DatabaseConst;
		if (otherAsset == null)
		{
			return 1;
		}
		return string.Compare(m_ConstTag, otherAsset.m_ConstTag);
	}

	/// <summary>
	/// Responsible for converting the information stored in this database
	/// object to a string that can be printed to the console
	/// </summary>
	/// <returns>this asset represented as a string</returns>
	public override string ToString ()
	{
		return "Const Asset - {Tag = " + m_ConstTag + ", Int = " + m_IntValue + ", Float = " + m_FloatValue + ", String = " + m_StringValue + ", Bool = " + m_BoolValue + "}";
	}

	/// <summary>
	/// Saves to dictionary.
	/// </summary>
	/// <returns>The to dictionary.</returns>
	public override Dictionary<string, object> SaveToDictionary()
	{
		// The five key names written here must match the ones LoadFromDictionary reads.
		Dictionary<string, object> jsonDict = base.SaveToDictionary();
		
		// Save everything!
		jsonDict["constTag"] = m_ConstTag;
		jsonDict["intVal"] = m_IntValue;
		jsonDict["floatVal"] = m_FloatValue;
		jsonDict["stringVal"] = m_StringValue;
		jsonDict["boolVal"] = m_BoolValue;
		
		return jsonDict;
	}

	/// <summary>
	/// Loads the from dictionary.
	/// </summary>
	/// <param name="jsonDict">Json dict.</param>
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		// On an exception the warning is logged, and values assigned before the failure remain, so
		// the record can be partly loaded.
		try
		{
			// Do base init
			base.LoadFromDictionary(jsonDict, mainThread);
			
			// Convert dictionary data to object data
			m_ConstTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "constTag", string.Empty, true);
			// Each field falls back to its default (0, 0, empty or false) when its entry is
			// absent.
			m_IntValue = GetValueFromDict<int>(jsonDict, "intVal", 0, true);
			m_FloatValue = GetFloatValueFromDict(jsonDict, "floatVal", 0, true);
			m_StringValue = GetValueFromDict<string>(jsonDict, "stringVal", string.Empty, true);
			m_BoolValue = GetValueFromDict<bool>(jsonDict, "boolVal", false, true);
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + ex);
		}
	}

	//-----------
	// Methods
	public string GetConstTag()
	{
		return m_ConstTag;
	}
	public int GetIntValue()
	{
		return m_IntValue;
	}
	public float GetFloatValue()
	{
		return m_FloatValue;
	}
	public string GetStringValue()
	{
		return m_StringValue;
	}
	public bool GetBoolValue()
	{
		return m_BoolValue;
	}

	public void SetConstTag(string a_Tag)
	{
		m_ConstTag = a_Tag;
	}
	public void SetIntValue(int a_Val)
	{
		m_IntValue = a_Val;
	}
	public void SetFloatValue(float a_Val)
	{
		m_FloatValue = a_Val;
	}
	public void SetStringValue(string a_Val)
	{
		m_StringValue = a_Val;
	}
	public void SetBoolValue(bool a_Val)
	{
		m_BoolValue = a_Val;
	}

	/// <summary>
	/// Builds a new adv_Constant from the current values on every call. A later Set call on this
	/// record doesn't change one that was already returned.
	/// </summary>
	public adv_Constant ToConstant()
	{
		return new adv_Constant()
		{
			m_ConstTag = GetConstTag(),
			m_Integer = GetIntValue(),
			m_Float = GetFloatValue(),
			m_String = GetStringValue(),
			m_Boolean = GetBoolValue(),
		};
	}
}
