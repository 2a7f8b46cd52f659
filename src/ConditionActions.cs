/*
 * Two concrete condition actions: one forwards a named stat, a multiplier flag and an intensity to
 * the Combatant, and the other forwards a status type and a duration. Each extends the base
 * dictionary with its own keys, and the key "t" or "s" it writes is the marker
 * ConditionAction.LoadFromJSONDict uses to recreate the right subclass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatChangeAction : ConditionAction
{
	private string m_Stat;
	private bool m_isMultiplier;
	private float m_Intensity;
	/// <summary>
	/// This field is neither saved nor loaded, so after a round trip StatType returns the enum's
	/// default value.
	/// </summary>
	public StatusChangeTypes m_StatChangeType;

	public StatChangeAction()
	{

	}

	public StatChangeAction(string a_Stat, bool a_IsMult, float a_Intensity)
	{
		m_Stat = a_Stat;
		m_isMultiplier = a_IsMult;
		m_Intensity = a_Intensity;
	}

	public override void CallEffect(Combatant a_Combatant)
	{
		a_Combatant.ReceiveStatChange(m_Stat, m_isMultiplier, m_Intensity);
	}

	public string Stat
	{
		get { return m_Stat; }
	}

	public float intensity
	{
		get { return m_Intensity; }
	}

	public StatusChangeTypes StatType
	{
		get { return m_StatChangeType; }
	}
	
	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		// Key "t" is written even when m_Stat is null, so the dictionary still contains it and
		// reloads as a StatChangeAction.
		jsonString["t"] = m_Stat;
		jsonString["m"] = m_isMultiplier;
		jsonString["y"] = m_Intensity;
		
		return jsonString;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_Stat = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "t", null, false);
			m_isMultiplier = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "m", false);
			m_Intensity = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "y", 0);

			// Subclass keys are read before the base ones; the inner try catches a base failure,
			// but if a subclass key throws, the base fields are never read.
			base.LoadFromDictionary(jsonDict);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}


public class StatusChangeAction : ConditionAction
{
	private StatusChangeTypes m_StatusType;
	private float m_Duration;
	
	public StatusChangeAction()
	{

	}

	public StatusChangeAction(StatusChangeTypes a_Status, float a_Duration)
	{
		m_StatusType = a_Status;
		m_Duration = a_Duration;
	}
	
	public override void CallEffect(Combatant a_Combatant)
	{
		a_Combatant.ReceiveStatusChange(m_StatusType, m_Duration);
	}
	
	public StatusChangeTypes StatusType
	{
		get { return m_StatusType; }
	}
	
	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		// The enum is stored as its int value and read back through GetLongValueFromDict, then
		// cast long to int to enum.
		jsonString["s"] = (int) m_StatusType;
		jsonString["d"] = m_Duration;
		
		return jsonString;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_StatusType = (StatusChangeTypes) (int) DatabaseBaseObject.GetLongValueFromDict(jsonDict, "s", 0L);
			m_Duration = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "d", 0);
			
			base.LoadFromDictionary(jsonDict);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}
