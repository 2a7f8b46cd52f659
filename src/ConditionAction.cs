/*
 * Base type for an effect that a condition applies to a Combatant; CallEffect does nothing here
 * and subclasses override it. LoadFromJSONDict chooses StatChangeAction when key "t" is present,
 * otherwise StatusChangeAction when "s" is present, otherwise this base class, and then fills it
 * through the virtual LoadFromDictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConditionAction
{
	protected string m_ActionID;
	public float m_Cooldown;


	public ConditionAction()
	{

	}

	public virtual void CallEffect(Combatant a_Target)
	{

	}

	public static ConditionAction LoadFromJSONDict(Dictionary<string, object> jsonDict)
	{
		ConditionAction newCondition;
		if(jsonDict.ContainsKey("t"))  newCondition = new StatChangeAction();
		else if(jsonDict.ContainsKey("s"))  newCondition = new StatusChangeAction();
		else  newCondition = new ConditionAction();

		newCondition.LoadFromDictionary(jsonDict);
		
		return newCondition;
	}
	
	public virtual Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> cleanDict = new Dictionary<string, object>();
		// Subclasses add their keys on top of "i" and "c", so those two letters are taken.
		cleanDict["i"] = m_ActionID;
		cleanDict["c"] = m_Cooldown;

		return cleanDict;
	}
	
	public virtual void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_ActionID = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "i", null, false);
			m_Cooldown = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "c", 0);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}
