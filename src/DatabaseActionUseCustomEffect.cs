/*
 * Holds an effect ID and a method name as strings next to the action tag, and saves and loads them
 * through the dictionary after DatabaseAction's entries. The class only stores the two strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds all data about a custom effect that occurs as a result of this action
[System.Serializable]
public class DatabaseActionUseCustomEffect : DatabaseAction
{
	private string m_EffectID = string.Empty;
	private string m_MethodName = string.Empty;
	
#region Setup
	public DatabaseActionUseCustomEffect() : base() 
	{
		
	}
	public DatabaseActionUseCustomEffect(DatabaseActionUseCustomEffect other) : base(other) 
	{
		this.m_EffectID = other.m_EffectID;
		this.m_MethodName = other.m_MethodName;
	}
	
	public override string ToString()
	{
		// The tag is private to DatabaseAction, so it comes through GetActionTag.
		return "Use Effect Action - {Tag = " + GetActionTag() + ", EffectID = " + m_EffectID + ", MethodName = " + m_MethodName + "}";
	}
#endregion
#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// The effect ID is stored under "skillID", the same key DatabaseActionUseSkill uses for
		// its skill ID. LoadFromDictionary reads that key too, so renaming it on one side only
		// would break reading of existing data.
		retVal["skillID"] = m_EffectID;
		retVal["methodName"] = m_MethodName;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// A failure in the base load is caught inside DatabaseAction, so both strings are
			// still read.
			base.LoadFromDictionary(jsonDict, mainThread);
			m_EffectID = GetValueFromDict<string>(jsonDict, "skillID", string.Empty);		
			m_MethodName = GetValueFromDict<string>(jsonDict, "methodName", string.Empty);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string GetEffectID()
	{
		return m_EffectID;
	}
	public string GetMethodName()
	{
		return m_MethodName;
	}
	public void SetEffectID(string a_ID)
	{
		m_EffectID = a_ID;
	}
	public void SetMethodName(string a_MethodName)
	{
		m_MethodName = a_MethodName;
	}
#endregion
}
