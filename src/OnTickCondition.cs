/*
 * A condition that runs its actions up to m_TickNumber times, one tick every m_TickInterval
 * seconds of scrTimeKeeper time, with each tick gated by an m_ChanceToOccur roll. It removes
 * itself once the ticks run out or the target is dead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OnTickCondition : Condition
{
	public float m_TickInterval;
	public int m_TickNumber;
	public bool m_TickAtTimeZero;
	public float m_ChanceToOccur;
	protected int m_RemainingTicks;

	public OnTickCondition()
	{

	}

	protected override void InitFromData(DatabaseCondition a_Data)
	{

	}

	protected override void StartCondition()
	{
		if(m_ChanceToOccur > 0.999f)
		{
			m_ChanceToOccur = 1.1f;
		}
		m_RemainingTicks = m_TickNumber;

		// Ticking at time zero spends one tick immediately, at the moment the condition starts.
		if(m_TickAtTimeZero)
		{
			m_RemainingTicks--;
			if(UnityEngine.Random.value <= m_ChanceToOccur)
			{
				CallActions();
			}
		}
	}

	public override void Update()
	{
		if(m_Enabled)
		{
			if(m_RemainingTicks <= 0 || m_Target.IsDead())
			{
				RemoveSelf();
			}
			else if(scrTimeKeeper.Instance.f_time >= m_StartTime + (m_TickNumber - m_RemainingTicks + (m_TickAtTimeZero ? 0 : 1)) * m_TickInterval)
			{
				// The test above fires tick k, counting from 1, at m_StartTime + k *
				// m_TickInterval, or at (k - 1) intervals when ticking at time zero. Example: 3
				// ticks, interval 2, no zero tick gives ticks at start +2, +4 and +6, and removal
				// on the next Update after the third. At most one tick fires per Update.
				m_RemainingTicks--;
				if(UnityEngine.Random.value <= m_ChanceToOccur)
				{
					CallActions();
				}
			}
		}
	}

	public override void UpdateWithCondition(	Condition a_NewCondition)
	{
		if(m_RefreshDuration)
		{
			// Refresh restarts the schedule from now with the full tick count.
			m_StartTime = scrTimeKeeper.Instance.f_time;
			m_RemainingTicks = m_TickNumber;
		}
		else if(m_DoesStack)
		{
			if(m_StacksInPower)
			{
				m_ConditionIntensity += a_NewCondition.m_ConditionIntensity;
			}
			else
			{
				// Adding n ticks lowers the elapsed-tick count in the schedule by n, so moving
				// m_StartTime forward by n intervals keeps the next tick at the same time.
				m_RemainingTicks += ((OnTickCondition)a_NewCondition).m_TickNumber;
				m_StartTime += ((OnTickCondition)a_NewCondition).m_TickNumber * m_TickInterval;
			}
		}
	}

	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		jsonString["t"] = m_TickInterval;
		jsonString["n"] = m_TickNumber;
		jsonString["z"] = m_TickAtTimeZero;
		jsonString["x"] = m_ChanceToOccur;
		
		return jsonString;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_TickInterval = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "t", 0);
			m_TickNumber = (int) DatabaseBaseObject.GetLongValueFromDict(jsonDict, "n", 0);
			m_TickAtTimeZero = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "z", false);
			m_ChanceToOccur = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "x", 0);
			
			base.LoadFromDictionary(jsonDict);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}
