/*
 * A condition that rolls once on start to decide whether its actions run, then removes itself once
 * m_ConditionLength seconds of scrTimeKeeper time have passed; a length of zero or less never
 * expires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DurationCondition : Condition
{
	public float m_ConditionLength;
	public float m_ChanceToOccur = 1.0f;

	public DurationCondition()
	{

	}

	protected override void InitFromData(DatabaseCondition a_Data)
	{

	}

	protected override void StartCondition()
	{
		// Chances above 0.999 are raised to 1.1 so the roll below always passes, since
		// Random.value can return exactly 1.
		if(m_ChanceToOccur > 0.999f)
		{
			m_ChanceToOccur = 1.1f;
		}
		if(UnityEngine.Random.value <= m_ChanceToOccur)
		{
			CallActions();
		}
	}

	public override void Update()
	{
		if(m_Enabled && scrTimeKeeper.Instance.f_time >= m_StartTime + m_ConditionLength && m_ConditionLength > 0)
		{
			RemoveSelf();
		}
	}

	public override void RemoveSelf()
	{
		base.RemoveSelf();
	}

	/// <summary>
	/// A repeated application either restarts the timer or, when stacking, adds the new intensity
	/// or length. Refresh is checked first, so a condition with both flags only refreshes. The cast
	/// assumes the new condition is also a DurationCondition.
	/// </summary>
	public override void UpdateWithCondition(Condition a_NewCondition)
	{
		if(m_RefreshDuration)
		{
			m_StartTime = scrTimeKeeper.Instance.f_time;
		}
		else if(m_DoesStack)
		{
			if(m_StacksInPower)
			{
				m_ConditionIntensity += a_NewCondition.m_ConditionIntensity;
			}
			else
			{
				m_ConditionLength += ((DurationCondition)a_NewCondition).m_ConditionLength;
			}
		}
	}

	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		jsonString["l"] = m_ConditionLength;
		jsonString["o"] = m_ChanceToOccur;
		
		return jsonString;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_ConditionLength = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "l", 0);
			m_ChanceToOccur = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "o", 0);
			
			base.LoadFromDictionary(jsonDict);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}
