/*
 * Holds a unit's live health and exposes its other stats from m_UnitStats. Setting CurrentHealth
 * caps it at HealthUpperLimit and raises CurrentHealthChanged(old, new) only when the stored value
 * actually changes. Regen values grow linearly with m_CurrentLevel.
 */
using UnityEngine;

public class CurrentStatus : MonoBehaviour
{
	private float m_CurrentHealth;
	public float CurrentHealth
	{
		get
		{
			return m_CurrentHealth;
		}
		
		set
		{
			// Only an upper cap is applied, so negative values pass through. With a limit of 100,
			// setting 120 stores 100. The event fires before the field updates, so handlers
			// reading CurrentHealth still see the old value.
			float newHealth = Mathf.Min(value, m_UnitStats.HealthUpperLimit);
			
			if(m_CurrentHealth != newHealth)
			{
				if(CurrentHealthChanged != null)
					CurrentHealthChanged(m_CurrentHealth, newHealth);
				
				m_CurrentHealth = newHealth;
			}
		}
	}
	
	public int CurrentHealthInt
	{
		get
		{
			// Rounds up, so 0.2 health reports as 1.
			return Mathf.CeilToInt(m_CurrentHealth);	
		}
	}
	
	public float HealthPercentage
	{
		get
		{
			// For example, 50 of 100 gives 0.5; overheal or negatives are clamped into 0..1.
			return Mathf.Clamp01(CurrentHealth / m_UnitStats.HealthUpperLimit);	
		}
	}
	
	public float HealthRegenInCombat
	{
		get
		{
			// Base 1, gain 0.5, level 3 gives 1 + 3 × 0.5 = 2.5.
			return m_UnitStats.m_BaseHealthRegenInCombat + m_CurrentLevel * m_UnitStats.m_HealthRegenInCombatGain;
		}
	}
	
	public float HealthRegenOutOfCombat
	{
		get
		{
			return m_UnitStats.m_BaseHealthRegenOutOfCombat + m_CurrentLevel * m_UnitStats.m_HealthRegenOutOfCombatGain;
		}
	}
	
	public float Damage
	{
		get
		{
			return m_UnitStats.m_BaseDamageMin;
		}
	}
	
	public float AttackRange
	{
		get
		{
			return m_UnitStats.m_BaseAttackRange;
		}
	}
	
	public float AttackRate
	{
		get
		{
			return m_UnitStats.m_BaseAttackRate;
		}
	}
	
	public float Defence
	{
		get
		{
			return m_UnitStats.m_BaseDefence;
		}
	}
	
	public float m_CurrentLevel = 1f;
	public float m_AttackMod;
	public float m_DefMod;
	public UnitStats m_UnitStats;
	
	public event System.Action <float, float> CurrentHealthChanged;
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
