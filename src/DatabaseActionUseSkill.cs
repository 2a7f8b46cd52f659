/*
 * Holds a skill ID and a flag for replacing the current action next to the action tag, saved under
 * "skillID" and "replaceCurrentAction". The class only stores the two values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Holds all data about a skill that gets used as a result of this action
[System.Serializable]
public class DatabaseActionUseSkill : DatabaseAction
{
	/// <summary>
	/// False after the default constructor. False is also the fallback passed in when the key is
	/// absent on load.
	/// </summary>
	private bool m_ReplaceCurrentAction;
	private string m_SkillID = string.Empty;
	
#region Setup
	public DatabaseActionUseSkill() : base() 
	{
		
	}
	public DatabaseActionUseSkill(DatabaseActionUseSkill other) : base(other) 
	{
		this.m_SkillID = other.m_SkillID;
		this.m_ReplaceCurrentAction = other.m_ReplaceCurrentAction;
	}
	
	public override string ToString()
	{
		return "Use Skill Action - {Tag = " + GetActionTag() + ", SkillID = " + m_SkillID + ", ReplaceCurrentAction = " + m_ReplaceCurrentAction + "}";
	}
#endregion
#region Save and Load

	public override Dictionary<string, object> SaveToDictionary()
	{				
		Dictionary<string, object> retVal = base.SaveToDictionary();
		// The same key names are read back in LoadFromDictionary.
		retVal["skillID"] = m_SkillID;
		retVal["replaceCurrentAction"] = m_ReplaceCurrentAction;
		return retVal;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			// Errors in the base load are caught in DatabaseAction, so the skill ID and flag are
			// still read.
			base.LoadFromDictionary(jsonDict, mainThread);
			m_SkillID = GetValueFromDict<string>(jsonDict, "skillID", string.Empty);		
			m_ReplaceCurrentAction = GetValueFromDict<bool>(jsonDict, "replaceCurrentAction", false);		
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
		}
	}
#endregion
#region Getters and Setters
	public string GetSkillID()
	{
		return m_SkillID;
	}
	public bool GetReplaceCurrentAction()
	{
		return m_ReplaceCurrentAction;
	}
	public void SetSkillID(string a_ID)
	{
		m_SkillID = a_ID;
	}
	public void SetReplaceCurrentAction(bool a_Replace)
	{
		m_ReplaceCurrentAction = a_Replace;
	}
#endregion
}
