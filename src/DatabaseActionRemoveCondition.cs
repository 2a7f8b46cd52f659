/*
 * Holds the ID of a condition alongside the action tag. The ID is written and read under
 * "conditionID" after DatabaseAction's entries; the class only stores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds all data about a condition that gets removed from a character as a result of this action
[System.Serializable]
public class DatabaseActionRemoveCondition : DatabaseAction
{
	private string m_ConditionID = string.Empty;
	
#region Setup
	public DatabaseActionRemoveCondition() : base() 
	{
		
	}
	public DatabaseActionRemoveCondition(DatabaseActionRemoveCondition other) : base(other) 
	{
		this.m_ConditionID = other.m_ConditionID;
	}
	
	public override string ToString()
	{
		// The action tag is private in DatabaseAction, hence the call to GetActionTag.
		return "Remove Condition Action - {Tag = " + GetActionTag() + ", Condition ID = " + m_ConditionID + "}";
	}
#endregion
#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// DatabaseActionAddCondition uses a key of the same name for its own ID.
		retVal["conditionID"] = m_ConditionID;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// Base-load errors are handled inside DatabaseAction, so the condition ID is still
			// read here.
			base.LoadFromDictionary(jsonDict, mainThread);
			m_ConditionID = GetValueFromDict<string>(jsonDict, "conditionID", string.Empty);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string GetConditionID()
	{
		return m_ConditionID;
	}
	public void SetConditionID(string a_Tag)
	{
		m_ConditionID = a_Tag;
	}
#endregion
}
