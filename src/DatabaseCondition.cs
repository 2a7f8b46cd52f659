/*
 * Holds a status condition record: identifiers, visibility, stacking and refresh flags, an
 * intensity and action IDs, together with runtime data such as the target, the resolved actions
 * and a start time. Only construction, copying and a text form are defined here.
 */
using UnityEngine;
using System;

/// <summary>
/// Status condition.
/// </summary>
[Serializable]
public class DatabaseCondition : DatabaseBaseObject
{
	//-----------
	// Variables

	private string m_ConditionID = string.Empty;
	private string m_ConditionTypeID = string.Empty;
	private bool m_IsHidden = false;
	private string[] m_ActionIDs = null;
	private bool m_Stacks = false;
	private bool m_StacksInPower = false;
	private bool m_RefreshDuration = false;
	private float m_ConditionIntensity = 0;

	private Combatant m_Target = null;
	private DatabaseAction[] m_Actions = null;
	private float m_StartTime = 0;

	//-----------
	// Constructors
	public DatabaseCondition() : base()
	{

	}

	/// <summary>
	/// The copy shares the action-ID array and the target with the source. Only m_Actions gets a
	/// new array, and it holds the same action instances, so swapping an element affects one side
	/// only while changing an action affects both.
	/// </summary>
	public DatabaseCondition(DatabaseCondition other) : base(other)
	{
		m_ConditionID = other.m_ConditionID;
		m_ConditionTypeID = other.m_ConditionTypeID;
		m_IsHidden = other.m_IsHidden;
		m_ActionIDs = other.m_ActionIDs;
		m_Stacks = other.m_Stacks;
		m_StacksInPower = other.m_StacksInPower;
		m_RefreshDuration = other.m_RefreshDuration;
		m_ConditionIntensity = other.m_ConditionIntensity;
		m_Target = other.m_Target;
		m_StartTime = other.m_StartTime;
		
		if (other.m_Actions != null)
		{
			m_Actions = new DatabaseAction[other.m_Actions.Length ];
			for (int i = 0; i < m_Actions.Length; i++)
			{
				m_Actions[i] = other.m_Actions[i];
			}
		}
		else
		{
			m_Actions = other.m_Actions;
		}
	}

	/// <summary>
	/// To the string.
	/// </summary>
	/// <returns>The string.</returns>
	public override string ToString ()
	{
		return "Condition - {ID = " + m_ConditionID + ", TypeID = " + m_ConditionTypeID + "}";
	}
}
