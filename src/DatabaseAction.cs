/*
 * Stores one action tag on top of DatabaseBaseObject's data and writes it to the dictionary under
 * "actionTag". The action subclasses chain their copy constructors, SaveToDictionary and
 * LoadFromDictionary to these, so each of their dictionaries carries the tag as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds all data about successful action processing for this state like animations to play etc
[System.Serializable]
public class DatabaseAction : DatabaseBaseObject
{
	private string m_ActionTag = string.Empty;
	
#region Setup
	public DatabaseAction() : base() 
	{
		
	}
	public DatabaseAction(DatabaseAction other) : base(other) 
	{
		this.m_ActionTag = other.m_ActionTag;
	}
	
	public override string ToString()
	{
		return "Action - {Tag = " + m_ActionTag + "}";
	}
#endregion
#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		retVal["actionTag"] = m_ActionTag;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		// An exception from the base load or the tag lookup is logged and swallowed here, so a
		// subclass that calls this still goes on to read its own keys.
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);
			m_ActionTag = GetValueFromDict<string>(jsonDict, "actionTag", string.Empty);			
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string GetActionTag()
	{
		return m_ActionTag;
	}
	public void SetActionTag(string a_Tag)
	{
		m_ActionTag = a_Tag;
	}
#endregion
}
