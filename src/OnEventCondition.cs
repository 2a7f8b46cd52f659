/*
 * Runs its actions from OnEvent up to m_ProcLimit times and removes itself when the procs run out
 * or m_ConditionLength seconds of scrTimeKeeper time have passed. StartCondition resets the
 * remaining procs and calls SubscribeToEvent. OnEvent applies the m_ChanceToOccur roll before it
 * counts a proc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnEventCondition : Condition
{
	private float m_ConditionLength;
	private int m_ProcLimit;
	private int m_ProcsLeft;
	private ConditionProcEvents m_WatchEvent;
	private float m_ChanceToOccur;


	public OnEventCondition()
	{

	}


	protected override void StartCondition()
	{
		m_ProcsLeft = m_ProcLimit;

		SubscribeToEvent();
	}

	public override void Update()
	{
		// Unlike DurationCondition, this check does not test m_Enabled; a length of zero or less
		// turns expiry off.
		if(scrTimeKeeper.Instance.f_time >= m_StartTime + m_ConditionLength && m_ConditionLength > 0)
		{
			UnsubscribeFromEvent();
			RemoveSelf();
		}
	}

	protected void OnEvent()
	{
		// A chance of 1 always passes, because Random.value never exceeds 1; a chance of 0 passes
		// only when Random.value is exactly 0.
		if(UnityEngine.Random.value > m_ChanceToOccur)
			return;

		// A limit of zero or less means unlimited procs. Example: a limit of 2 sets m_ProcsLeft to
		// 2; the first proc leaves 1 and the second leaves 0, so the condition runs its actions
		// and then removes itself.
		if(m_ProcLimit > 0)
		{
			m_ProcsLeft--;
			CallActions();

			if(m_ProcsLeft <= 0)
			{
				UnsubscribeFromEvent();
				RemoveSelf();
			}
		}
		else
			CallActions();	//unlimited procs, just keep calling
	}

	protected void SubscribeToEvent()
	{
		switch(m_WatchEvent)
		{
			case ConditionProcEvents.ON_ATTACK:
				break;
			case ConditionProcEvents.ON_HIT:
				break;
			case ConditionProcEvents.ON_WAS_HIT:
				break;
			case ConditionProcEvents.ON_KILL:
				break;
			case ConditionProcEvents.ON_WAS_KILLED:
				break;
			case ConditionProcEvents.ON_USED_TALISMAN:
				break;
		}
	}
	
	protected void UnsubscribeFromEvent()
	{
		switch(m_WatchEvent)
		{
			case ConditionProcEvents.ON_ATTACK:
				break;
			case ConditionProcEvents.ON_HIT:
				break;
			case ConditionProcEvents.ON_WAS_HIT:
				break;
			case ConditionProcEvents.ON_KILL:
				break;
			case ConditionProcEvents.ON_WAS_KILLED:
				break;
			case ConditionProcEvents.ON_USED_TALISMAN:
				break;
		}
	}

	public override void UpdateWithCondition(Condition a_NewCondition)
	{
		// Refresh restarts the timer and adds the new limit to the remaining procs, capped at the
		// current limit. Example: limit 3 with 1 left plus a new limit of 3 gives min(4, 3) = 3.
		// The casts assume the new condition is also an OnEventCondition.
		if(m_RefreshDuration)
		{
			m_StartTime = scrTimeKeeper.Instance.f_time;
			m_ProcsLeft += ((OnEventCondition)a_NewCondition).m_ProcLimit;
			m_ProcsLeft = Mathf.Min(m_ProcsLeft, m_ProcLimit);
		}
		else if(m_DoesStack)
		{
			if(m_StacksInPower)
			{
				m_ProcLimit += ((OnEventCondition)a_NewCondition).m_ProcLimit;
				m_ProcsLeft += ((OnEventCondition)a_NewCondition).m_ProcLimit;
				m_ConditionIntensity += a_NewCondition.m_ConditionIntensity;
			}
			else
			{
				m_ConditionLength += ((OnEventCondition)a_NewCondition).m_ConditionLength;
			}
		}
	}

	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		// Key "g" holds the length and also marks this subclass; Condition.LoadFromJSONDict tests
		// it first, so it wins over any other marker.
		jsonString["g"] = m_ConditionLength;
		jsonString["p"] = m_ProcLimit;
		jsonString["q"] = m_ProcsLeft;
		jsonString["e"] = (int) m_WatchEvent;
		jsonString["u"] = m_ChanceToOccur;
		
		return jsonString;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_ConditionLength = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "g", 0);
			m_ProcLimit = (int) DatabaseBaseObject.GetLongValueFromDict(jsonDict, "p", 0);
			m_ProcsLeft = (int) DatabaseBaseObject.GetLongValueFromDict(jsonDict, "q", 0);
			m_WatchEvent = (ConditionProcEvents) (int) DatabaseBaseObject.GetLongValueFromDict(jsonDict, "e", 0L);
			m_ChanceToOccur = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "u", 0);
			
			base.LoadFromDictionary(jsonDict);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}
