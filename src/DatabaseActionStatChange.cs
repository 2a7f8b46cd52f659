/*
 * Holds a stat index, a multiplier flag and an intensity next to the action tag, saved under
 * "stat", "isMultiplier" and "intensity". The class only stores these values and applies none of
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds all data about a creature stat change that occurs as a result of this action
[System.Serializable]
public class DatabaseActionStatChange : DatabaseAction
{
	/// <summary>
	/// A Stats enum value kept as an int. The default constructor leaves the three fields at 0,
	/// false and 0.
	/// </summary>
	private int m_Stat;
	private bool m_IsMultiplier;
	private float m_Intensity;
	
#region Setup
	public DatabaseActionStatChange() : base() 
	{
		
	}
	public DatabaseActionStatChange(DatabaseActionStatChange other) : base(other) 
	{
		this.m_Stat = other.m_Stat;
		this.m_IsMultiplier = other.m_IsMultiplier;
		this.m_Intensity = other.m_Intensity;
	}
	
	public override string ToString()
	{
		// Enum.GetName returns null for an int with no matching Stats member. Null concatenates as
		// an empty string, so the output then reads "Stat = ".
		return "Stat Change Action - {Tag = " + GetActionTag() + ", Stat = " + Enum.GetName(typeof(Stats), m_Stat) + ", IsMultiplier = " + m_IsMultiplier + ", Intensity = " + m_Intensity + "}";
	}
#endregion
#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// The stat is saved as a plain int, and LoadFromDictionary reads it back with 0 as the
		// fallback.
		retVal["stat"] = m_Stat;
		retVal["isMultiplier"] = m_IsMultiplier;
		retVal["intensity"] = m_Intensity;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);
			// Base-load errors are caught in DatabaseAction, so these three values are still read
			// afterwards.
			m_Stat = GetValueFromDict<int>(jsonDict, "stat", 0);		
			m_IsMultiplier = GetValueFromDict<bool>(jsonDict, "isMultiplier", false);		
			m_Intensity = GetFloatValueFromDict(jsonDict, "intensity", 0.0f);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public int GetStat()
	{
		return m_Stat;
	}
	public bool GetIsMultiplier()
	{
		return m_IsMultiplier;
	}
	public float GetIntensity()
	{
		return m_Intensity;
	}
	public void SetStat(int a_Stat)
	{
		m_Stat = a_Stat;
	}
	public void SetIsMultiplier(bool a_IsMulti)
	{
		m_IsMultiplier = a_IsMulti;
	}
	public void SetIntensity(float a_Value)
	{
		m_Intensity = a_Value;
	}
#endregion
}
