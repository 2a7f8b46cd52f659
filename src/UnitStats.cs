/*
 * Level-based unit statistics: each derived value is a base plus a per-level gain times
 * m_CurrentLevel, mostly capped or clamped, so one level change moves every stat. Health is the
 * only stored changing value. Its setter caps it at HealthUpperLimit and raises
 * CurrentHealthChanged, while the level setter raises MaxHealthChanged. AddExperience is an empty
 * hook that PlayerUnitStats overrides.
 */
using System;
using UnityEngine;

public class UnitStats : MonoBehaviour
{
	public UnitType m_UnitType;
	private float m_CurrentHealth;

	public int m_CurrentLevel = 1;
	public float m_BaseHealth = 50;
	public float m_HealthGain = 5;
	public float m_MaxHealth = 1000;
	public float m_BaseHealthRegenInCombat;
	public float m_HealthRegenInCombatGain = 0.1f;
	public float m_BaseHealthRegenOutOfCombat = 2f;
	public float m_HealthRegenOutOfCombatGain = 0.25f;

	public float m_BaseDamageMin = 5;
	public float m_BaseDamageMax = 7;
	public float m_DamageMinGain = 1f;
	public float m_DamageMaxGain = 1.05f;
	public float m_MaxDamageSingleHit = 200;

	public float m_BaseAttackRange = 3;
	public float m_AttackRangeGain = 0.0f;
	public float m_MaxAttackRange = 3;

	public float m_BaseAttackRate = 1.5f;
	public float m_AttackRateGain = -0.1f;
	public float m_MinAttackRate = 0.25f;

	public float m_BaseAttackChance = 1.0f;
	public float m_AttackChanceGain;

	public float m_BaseDefence = 0f;
	public float m_DefenceGain = 1f;
	public float m_MaxDefence = 20f;

	public float m_BaseDetectionRange = 5f;
	public float m_DetectionRangeGain = 0.5f;
	public float m_MaxDetectionRange = 15f;

	public float m_BaseDetectionChance = 0.5f;
	public float m_DetectionChanceGain = 0.1f;

	// Public event
	public event Action<float, float> MaxHealthChanged;

	public event Action<float, float> CurrentHealthChanged;

	public int CurrentLevel
	{
		get { return m_CurrentLevel; }
		// Ignores zero, negative and unchanged levels; the old limit is read first so listeners
		// get both maxima, e.g. 55 then 60 from level 1 to 2 with defaults. Current health is not
		// touched here.
		set
		{
			if( value > 0 &&
			    m_CurrentLevel != value )
			{
				float oldVal = HealthUpperLimit;
				m_CurrentLevel = value;

				if( MaxHealthChanged != null )
				{
					MaxHealthChanged(oldVal, HealthUpperLimit);
				}
			}
		}
	}

	public float HealthUpperLimit
	{
		get
		{
			return m_BaseHealth + ( m_HealthGain * m_CurrentLevel );
		}
	}

	public float CurrentHealth
	{
		set
		{
			// Only an upper cap applies, so negative values are stored as given. The event fires
			// before the field updates, so a handler reading CurrentHealth still sees the old
			// value.
			float oldValLimited = Mathf.Min(value, HealthUpperLimit);
			if( m_CurrentHealth != oldValLimited )
			{
				if( CurrentHealthChanged != null )
				{
					CurrentHealthChanged(m_CurrentHealth, oldValLimited);
				}

				m_CurrentHealth = oldValLimited;
			}
		}
		get
		{
			return m_CurrentHealth;
		}
	}

	public int CurrentHealthInt
	{
		get
		{
			// Rounded up, so 0.2 health shows as 1 and only 0 or below shows 0.
			return Mathf.CeilToInt(m_CurrentHealth);
		}
	}

	public float HealthPercentage
	{
		get
		{
			return Mathf.Clamp01(CurrentHealth/HealthUpperLimit);
		}
	}

	public float HealthRegenInCombat
	{
		get
		{
			return m_BaseHealthRegenInCombat + ( m_CurrentLevel * m_HealthRegenInCombatGain );
		}
	}

	public float HealthRegenOutOfCombat
	{
		get
		{
			return m_BaseHealthRegenOutOfCombat + ( m_CurrentLevel * m_HealthRegenOutOfCombatGain );
		}
	}

	public float MinDamage
	{
		get { return m_BaseDamageMin + (m_DamageMinGain*m_CurrentLevel); }
	}

	public float MaxDamage
	{
		get { return m_BaseDamageMax + (m_DamageMaxGain*m_CurrentLevel); }
	}

	public float AttackRange
	{
		get { return Mathf.Min(m_MaxAttackRange, m_BaseAttackRange + (m_AttackRangeGain*m_CurrentLevel)); }
	}

	public float RandomAttackValue
	{
		// At level 1 with defaults the roll lies between 6 and 8.05, capped at 200 per hit.
		get { return Mathf.Min(m_MaxDamageSingleHit, UnityEngine.Random.Range(MinDamage, MaxDamage)); }
	}

	public float AttackRate
	{
		// Falls 0.1 per level from 1.5 and stays at 0.25 from level 13 onward.
		get { return Mathf.Max(m_MinAttackRate, m_BaseAttackRate + (m_AttackRateGain*m_CurrentLevel)); } // higher = faster
	}

	public float AttackChance
	{
		get { return Mathf.Clamp01(m_BaseAttackChance + (m_AttackChanceGain*m_CurrentLevel)); }
	}

	public float Defence
	{
		get { return Mathf.Min(m_MaxDefence, m_BaseDefence + (m_DefenceGain*m_CurrentLevel)); } // higher = better armour
	}

	public float DetectionRange
	{
		get { return Mathf.Min(m_MaxDetectionRange, m_BaseDetectionRange + (m_DetectionRangeGain*m_CurrentLevel)); }
	}

	public float DetectionChance
	{
		get { return Mathf.Clamp01(m_BaseDetectionChance + (m_DetectionChanceGain*m_CurrentLevel)); }
	}

	public virtual void AddExperience(int experience)
	{ 
	}
}
