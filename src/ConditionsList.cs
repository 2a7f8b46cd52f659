/*
 * Two DurationCondition subclasses. One is a knockback stun that, on start, locks the target's
 * steering for the condition length and sets its rigidbody velocity to a stored impulse. The other
 * is a slow-down that restores move speed when removed. Both undo their effect in
 * RemoveEffectsFromCombatant, which the base RemoveSelf calls, and each saves a marker key ("k" or
 * "v") that Condition.LoadFromJSONDict checks before the generic duration key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class KnockbackStunCondition : DurationCondition
{
	public Vector3 m_KnockBackImpulse = Vector3.zero;

	public KnockbackStunCondition()
	{

	}

	protected override void InitFromData(DatabaseCondition a_Data)
	{

	}

	void Start ()
	{
	
	}

	public override void Update ()
	{
		base.Update();
	}

	protected override void StartCondition()
	{
		// The base call makes the m_ChanceToOccur roll and may run the actions; the knockback
		// below is applied whatever that roll gives.
		base.StartCondition();

		// An impulse whose squared length is at or below 0.0001, that is, a length of at most
		// 0.01, is treated as no knockback.
		if(m_Target != null && m_KnockBackImpulse.sqrMagnitude > 0.0001f)
		{
			//check to see if the target has a steering component, which is generally uses
			SteeringAgentComponent steering = m_Target.GetComponent<SteeringAgentComponent>();

			//check whether the target has a rigidbody (not all combatants will have this component)
			Rigidbody rigidBody = m_Target.GetComponentInChildren<Rigidbody>();

			//if it has the steering component, lock its state
			if(steering != null)
			{
				steering.LockState(m_ConditionLength);
			}

			//if it has the rigidbody, set its velocity
			if(rigidBody != null)
			{
				// The impulse replaces the body's current velocity outright instead of being added
				// to it.
				rigidBody.velocity = m_KnockBackImpulse;
			}
		}
	}

	public override void RemoveSelf()
	{
		base.RemoveSelf();
	}

	public override void RemoveEffectsFromCombatant()
	{
		if(m_Target.enabled && m_Target is Combatant)
		{
			Combatant c = m_Target as Combatant;
			c.Unstun();
		}
	}

	/// <summary>
	/// Shallow copy: the m_Actions array and m_Target reference are shared with the original, and
	/// m_StartTime and m_Enabled are copied so the clone keeps the same timing.
	/// </summary>
	public KnockbackStunCondition Clone()
	{
		return new KnockbackStunCondition()
		{
			m_ConditionID = this.m_ConditionID,
			m_ConditionLength = this.m_ConditionLength,
			m_Actions = this.m_Actions,
			m_ChanceToOccur = this.m_ChanceToOccur,
			m_ConditionIntensity = this.m_ConditionIntensity,
			m_DoesStack = this.m_DoesStack,
			m_Enabled = this.m_Enabled,
			m_isHidden = this.m_isHidden,
			m_RefreshDuration = this.m_RefreshDuration,
			m_StacksInPower = this.m_StacksInPower,
			m_StartTime = this.m_StartTime,
			m_Target = this.m_Target,
			m_KnockBackImpulse = this.m_KnockBackImpulse
		};
	}

	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		// Only the presence of "k" matters for loading; its value is never read back.
		jsonString["k"] = 0;
		jsonString["px"] = m_KnockBackImpulse.x;
		jsonString["py"] = m_KnockBackImpulse.y;
		jsonString["pz"] = m_KnockBackImpulse.z;
		
		return jsonString;
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_KnockBackImpulse.x = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "px", 0);
			m_KnockBackImpulse.y = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "py", 0);
			m_KnockBackImpulse.z = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "pz", 0);
			
			base.LoadFromDictionary(jsonDict);
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}


public class SlowDownCondition : DurationCondition
{

	
	public SlowDownCondition()
	{

	}

	
	public override void RemoveEffectsFromCombatant()
	{
		if(m_Target.enabled && m_Target is Combatant)
		{
			Combatant c = m_Target as Combatant;
			c.RestoreMoveSpeed();
		}
	}

	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = base.SaveToDictionary();
		jsonString["v"] = 0;
		
		return jsonString;
	}
}
