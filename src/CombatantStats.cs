/*
 * Holds a combatant's numeric stats and converts them to and from a string-keyed dictionary for
 * JSON storage. The copy constructor copies every stat field from another instance.
 * SaveToDictionary writes each field under a camel-case key, and LoadFromDictionary reads the same
 * keys back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class CombatantStats : DatabaseBaseObject
{
	public int m_Level;
	public int m_Allegiance;
	public float m_Health;
	public float m_RegenAmount;
	public float m_RegenDelay;
	public float m_CombatRegenAmount;
	public float m_CombatRegenDelay;
	public float m_Damage;
	public float m_Armour;
	public float m_AttackSpeed;
	public float m_MoveSpeed;
	public int m_Archetype;

	public CombatantStats()
	{

	}

	/// <summary>
	/// Copies only the twelve stat fields declared here; nothing inherited from DatabaseBaseObject
	/// is copied by this constructor.
	/// </summary>
	public CombatantStats(CombatantStats other)
	{
		m_Level = other.m_Level;
		m_Allegiance = other.m_Allegiance;
		m_Health = other.m_Health;
		m_RegenAmount = other.m_RegenAmount;
		m_RegenDelay = other.m_RegenDelay;
		m_CombatRegenAmount = other.m_CombatRegenAmount;
		m_CombatRegenDelay = other.m_CombatRegenDelay;
		m_Damage = other.m_Damage;
		m_Armour = other.m_Armour;
		m_AttackSpeed = other.m_AttackSpeed;
		m_MoveSpeed = other.m_MoveSpeed;
		m_Archetype = other.m_Archetype;
	}

	
	public Dictionary<string, object> SaveToDictionary()
	{
		return new Dictionary<string, object>{
			{ "level", m_Level },
			{ "allegiance", m_Allegiance },
			{ "health", m_Health },
			{ "regenAmount", m_RegenAmount },
			{ "regenDelay", m_RegenDelay },
			{ "combatRegenAmount", m_CombatRegenAmount },
			{ "combatRegenDelay", m_CombatRegenDelay },
			{ "damage", m_Damage },
			{ "armour", m_Armour },
			{ "attackSpeed", m_AttackSpeed },
			{ "moveSpeed", m_MoveSpeed },
			{ "archetype", m_Archetype }
		};
	}
	
	public void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			// Integer fields pass their current value as the fallback argument, while every float
			// field below passes 1, so the two kinds behave differently when loading a partial
			// dictionary.
			m_Level = GetIntValueFromDict(jsonDict, "level", m_Level);
			m_Allegiance = GetIntValueFromDict(jsonDict, "allegiance", m_Allegiance);
			m_Health = GetFloatValueFromDict(jsonDict, "health", 1);
			m_RegenAmount = GetFloatValueFromDict(jsonDict, "regenAmount", 1);
			m_RegenDelay = GetFloatValueFromDict(jsonDict, "regenDelay", 1);
			m_CombatRegenAmount = GetFloatValueFromDict(jsonDict, "combatRegenAmount", 1);
			m_CombatRegenDelay = GetFloatValueFromDict(jsonDict, "combatRegenDelay", 1);
			m_Damage = GetFloatValueFromDict(jsonDict, "damage", 1);
			m_Armour = GetFloatValueFromDict(jsonDict, "armour", 1);
			m_AttackSpeed = GetFloatValueFromDict(jsonDict, "attackSpeed", 1);
			m_MoveSpeed = GetFloatValueFromDict(jsonDict, "moveSpeed", 1);
			m_Archetype = GetIntValueFromDict(jsonDict, "archetype", m_Archetype);
		}
		catch(Exception e)
		{
			// The lookups run in order, so after an exception the fields assigned before the
			// failing line keep their new values and the rest keep their old ones.
			Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}

}
