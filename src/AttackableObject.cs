/*
 * Handles health, damage and death for anything that can be attacked, reading and writing health
 * through the UnitStats component on the same object. Awake subscribes to the stats' health events
 * and lets subclasses create a bar, Start sizes it, and OnEnable refills health. TakeHit lowers
 * health, raises OnHit or OnKilled, runs the matching sound, particle and disable steps, and
 * returns the experience earned. Subclasses adjust the bar, hit rule and death steps through the
 * virtual methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UnitStats))]
public class AttackableObject : MonoBehaviour
{
	public	string						m_ObjectName;
	public	string						m_ObjectTitle;

	public	GameObject					m_LodSolid;

	public	int							m_ExperiencePointsOnKill;
	public	int							m_ExperiencePointsPerHit;

	public	scrParticleEffectManager	m_ParticleEffectHit;
	public	bool						m_LocationBasedHit;
	public	scrParticleEffectManager	m_ParticleEffectDeath;
	public	bool						m_LocationBasedDeath;

	public	scrAudioMute				m_Audio;
	public	int[]						m_SFXIndexHit;
	public	float						m_SFXChanceHit;
	public	float						m_SFXDelayHit = 1f;
	public	int[]						m_SFXIndexDeath;
	public	float						m_SFXChanceDeath;
	public	float						m_SFXDelayDeath = 1f;

	public string ObjectTitle
	{
		get
		{
			// Every '#' in the title becomes the current level, e.g. title 'Guard #' at level 3
			// gives 'Guard 3'.
			return m_ObjectTitle.Replace("#", m_UnitStats.m_CurrentLevel.ToString());
		}
	}

	protected	scrGui_BarGraph				m_HealthBar;
	protected	UnitStats					m_UnitStats;
	public float CurrentHealth
	{
		get { return m_UnitStats.CurrentHealth; }
		set
		{
			m_UnitStats.CurrentHealth = value;
		}
	}

	public float CurrentHealthInt
	{
		get { return m_UnitStats.CurrentHealthInt; }
	}

	void Awake()
	{
		// InitialiseVariables runs first so m_UnitStats is set before subclass setup and before
		// OnEnable's ResetObject reads it, since Unity calls Awake before OnEnable.
		InitialiseVariables();
		SetupHealthBar();
	}

	void Start()
	{
		if (m_HealthBar != null)
		{
			m_HealthBar.rangeMax = m_UnitStats.HealthUpperLimit;
			m_HealthBar.rangeMin = 0;
			
			m_HealthBar.CurrValue = CurrentHealthInt;
		}
	}
	
	void OnDestroy()
	{
		if (m_UnitStats != null)
		{
			m_UnitStats.MaxHealthChanged -= UnitMaxHealthChanged;
			m_UnitStats.CurrentHealthChanged -= UnitCurrentHealthChanged;
		}
	}

	protected virtual void InitialiseVariables()
	{
		m_UnitStats = GetComponent<UnitStats>();
		
		m_UnitStats.MaxHealthChanged += UnitMaxHealthChanged;
		m_UnitStats.CurrentHealthChanged += UnitCurrentHealthChanged;
	}
	
	protected virtual void SetupHealthBar()
	{}

	protected virtual void UnitMaxHealthChanged(float prevValue, float newValue)
	{
		if (m_HealthBar != null)
		{
			m_HealthBar.rangeMax = newValue;
			m_HealthBar.rangeMin = 0;			
		}
	}

	protected virtual void UnitCurrentHealthChanged(float prevValue, float newValue)
	{
		if (m_HealthBar != null)
		{
			// Rounds up, so 0.2 health still shows 1 and the bar reads 0 only when health is 0 or
			// below.
			m_HealthBar.CurrValue = Mathf.CeilToInt(newValue);
		}
	}

	void OnEnable()
	{
		ResetObject();
	}

	protected virtual void ResetObject()
	{
		// Each enable, including the first, refills health to the upper limit, so an object
		// disabled and enabled again comes back at full health.
		m_UnitStats.CurrentHealth = m_UnitStats.HealthUpperLimit;	
	}

	public event Action<UnitAgent, Vector3, float>		OnHit;
	public event Action<UnitAgent, Vector3, float>		OnKilled;

	public void TakeHitDelayed(UnitAgent attackingUnit, float damage, float delay, Action<int> experienceGainCallback = null)
	{
		StartCoroutine(TakeHitDelayedCoroutine(attackingUnit, damage, delay, experienceGainCallback));
	}

	IEnumerator TakeHitDelayedCoroutine(UnitAgent attackingUnit, float damage, float delay, Action<int> experienceGainCallback = null)
	{
		yield return new WaitForSeconds(delay);

		// Health is checked after the wait, so a target killed meanwhile takes no hit and the
		// callback is not called.
		if (CurrentHealth > 0)
		{
			int expReceived = TakeHit(attackingUnit, damage);
			
			if (experienceGainCallback != null)
			{
				experienceGainCallback(expReceived);
			}
		}
	}

	/// <summary>
	/// A hit for the attacker's random attack value; with no attacker the hit does no damage.
	/// </summary>
	public int TakeHit(UnitAgent attackingUnit)
	{
		return TakeHit(attackingUnit, attackingUnit != null ? attackingUnit.UnitStats.RandomAttackValue : 0.0f);
	}

	public int TakeHit(UnitAgent attackingUnit, float damage)
	{
		// With no location given, effects placed by location use this object's own position.
		return TakeHit(attackingUnit, transform.position, damage);
	}

	public int TakeHit(UnitAgent attackingUnit, Vector3 location, float damage)
	{
		if (CanTakeHit)
		{
			// A null attacker is allowed, as from the damage-only overloads; only a known attacker
			// that is dead is refused.
			if (attackingUnit == null || attackingUnit.IsAlive)
			{
				// A target already at 0 health falls through and returns 0 without a warning.
				if (CurrentHealth > 0)
				{
					CurrentHealth -= damage;
					
					// Clamp before the kill test: with 10 health and 15 damage, health becomes -5,
					// then 0, and the hit counts as a kill.
					if (CurrentHealth < 0)
					{
						CurrentHealth = 0;
					}

					if (CurrentHealth <= 0)
					{
						if (OnKilled != null)
						{
							OnKilled(attackingUnit, location, damage);
						}
						
						this.DoUnitKilledActions(attackingUnit, location, damage);

						// The return is the experience for this hit: the kill reward here, the
						// per-hit reward below, 0 for any refused hit.
						return m_ExperiencePointsOnKill;
					}
					else
					{
						if (OnHit != null)
						{
							OnHit(attackingUnit, location, damage);
						}
						
						this.DoUnitHitActions(attackingUnit, location, damage);
						
						return m_ExperiencePointsPerHit;
					}
				}
			}
			else
			{
				Debug.LogWarning("Character [" + attackingUnit.gameObject.name + "] just tried to hit [" + this.gameObject.name + "], but the attacker has been killed! Not doing the attack.", attackingUnit.gameObject);
			}
		}
		else
		{
			Debug.LogWarning("Tried to hit [" + this.gameObject.name + "], but it currently cannot take hits!", this.gameObject);
		}

		return 0;
	}

	protected virtual bool CanTakeHit
	{
		get { return true; }
	}

	protected virtual void DoUnitKilledActions(UnitAgent attackingUnit, Vector3 location, float damage)
	{
        // The kill is reported by unit type only when a kill manager exists and the stats
        // component was found.
        if (adv_KillCallbackManager.m_KillManager != null && m_UnitStats != null)
        {
            adv_KillCallbackManager.m_KillManager.Killed(m_UnitStats.m_UnitType);
        }

        PlayDeathSoundEffect();
        ShowDeathParticleEffect(location);
        DisableGameObject();
	}

	protected virtual void PlayDeathSoundEffect()
	{
		if (m_Audio != null)
		{
			// Random.value lies in [0, 1], so a chance of 1 always plays; the int Random.Range
			// excludes its top, picking index 0 to Length - 1.
			if (m_SFXIndexDeath.Length > 0)
			{
				// Determine if we should play a sound effect
				if (UnityEngine.Random.value <= m_SFXChanceDeath)
				{
					// pick randomly amongst what is available
					if(m_SFXDelayDeath > 0)
					{
						// The delay is random between 0 and m_SFXDelayDeath, e.g. up to 1 second
						// with the default.
						m_Audio.PlaySFXDelayed(m_SFXIndexDeath[UnityEngine.Random.Range(0, m_SFXIndexDeath.Length)], UnityEngine.Random.value * m_SFXDelayDeath);
					}										
					else
					{
						m_Audio.PlaySFX(m_SFXIndexDeath[UnityEngine.Random.Range(0, m_SFXIndexDeath.Length)]);										
					}
				}
			}
		}
	}

	protected virtual void ShowDeathParticleEffect(Vector3 location)
	{
		if (m_ParticleEffectDeath != null)
		{
			// spawn a particle effect
			scrParticleEffect newEffect = m_ParticleEffectDeath.GetFreeEffect();
			if (newEffect != null)
			{
				newEffect.gameObject.active = true;
				// Location-based effects stay at the hit point; otherwise the effect is given this
				// transform as its target.
				if (m_LocationBasedDeath)
				{
					newEffect.targetPos = location;
				}
				else
				{
					newEffect.target = transform;
				}
				newEffect.TriggerEffect(gameObject);
			}
		}
	}

	protected virtual void DisableGameObject()
	{
		if (m_LodSolid != null)
		{
			m_LodSolid.SetActiveRecursively(false);
		}
	}

	protected virtual void DoUnitHitActions(UnitAgent attackingUnit, Vector3 location, float damage)
	{
		PlayHitSoundEffect();
        ShowHitParticleEffect(location);
	}

	protected virtual void PlayHitSoundEffect()
	{
		if (m_Audio != null)
		{
			if (m_SFXIndexHit.Length > 0)
			{
				// Determine if we should play a sound effect
				if (UnityEngine.Random.value <= m_SFXChanceHit)
				{
					// pick randomly amongst what is available
					if(m_SFXDelayHit > 0)
					{	
						m_Audio.PlaySFXDelayed(m_SFXIndexHit[UnityEngine.Random.Range(0, m_SFXIndexHit.Length)], UnityEngine.Random.value * m_SFXDelayHit);										
					}
					else
					{	
						m_Audio.PlaySFX(m_SFXIndexHit[UnityEngine.Random.Range(0, m_SFXIndexHit.Length)]);										
					}
				}
			}
		}
	}

	protected virtual void ShowHitParticleEffect(Vector3 location)
	{
		if (m_ParticleEffectHit != null)
		{
			// spawn a particle effect
			scrParticleEffect newEffect = m_ParticleEffectHit.GetFreeEffect();
			if (newEffect != null)
			{
				newEffect.gameObject.active = true;
				if (m_LocationBasedHit)
				{
					newEffect.targetPos = location;
				}
				else
				{
					newEffect.target = transform;
				}
				newEffect.TriggerEffect(gameObject);
			}
		}
	}
}
