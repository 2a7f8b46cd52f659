/*
 * Manages one placed snare through a one-way state. InitiateEffect moves it from not initialised
 * to active once, and either a combatant entering its trigger capsule or an ArrowTrigger call
 * fires it. Firing marks it expired first, applies a copy of the stun attack to combatants within
 * the snare radius, then DestroySnare plays sound and particles and destroys the object after
 * m_PreDestructDelay. The SnareWasDestroyed predicate lets the owning skill prune entries that are
 * null or expired.
 */
using UnityEngine;
using System.Collections;

public class BananaSkillInstance : SkillInstance
{

	// Enums
	public enum EArrowEffect
	{
		eNone,
		eTrigger,
		eDestroy
	}

	private enum EInternalState
	{
		eInvalid,
		eNotInitialised,
		eActive,
		eExpired
	}

	// Data Members
	public CapsuleCollider			m_TriggerCapsule;

	public float					m_PreDestructDelay = 1f;

	public string					m_InstanceTriggeredSFX;
	public bool						m_HitsAllies = true;

	public EArrowEffect				m_OnArrowCollide;

	public ParticleSystem			m_AoEIndicator;
	public ParticleSystem[]			m_ActivateParticles;
	public ParticleSystem[]			m_DestructParticles;

	// Internal Members
	EInternalState					m_eState = EInternalState.eNotInitialised;
	float							m_fSnareRadius;
	SoundManager					m_SoundManager;
	Combatant						m_Owner;

	/// <summary>
	/// Returns false on any second call. The capsule radius decides when the snare fires, while
	/// m_fSnareRadius, scaled by the owner's level through
	/// PlayerBaseCombatData.CalculateBonusForLevel, decides who is hit.
	/// </summary>
	public bool InitiateEffect( float a_fTriggerRadius, float a_fSnareRadius, ref AttackInstance a_refAttack, Combatant a_refOwner, ref SoundManager a_SoundManager, bool a_HitsAllies = true)
	{
		if (m_eState != EInternalState.eNotInitialised)
		{
			return false;
		}

		m_TriggerCapsule.radius = a_fTriggerRadius;
		m_fSnareRadius = PlayerBaseCombatData.CalculateBonusForLevel(a_refOwner.GetLevel(), a_fSnareRadius, 0.2f); 

		m_AttackInstance	= a_refAttack;
		m_Owner				= a_refOwner;
		m_SoundManager		= a_SoundManager;
		m_HitsAllies		= a_HitsAllies;

		m_eState			= EInternalState.eActive;

		return true;
	}

	/// <summary>
	/// Follows the prefab's m_OnArrowCollide: eDestroy removes the snare without hitting anyone,
	/// and eTrigger fires it after the delay with ally filtering off.
	/// </summary>
	public bool ArrowTrigger( float a_fDelay)
	{
		if (m_OnArrowCollide == EArrowEffect.eNone || m_eState != EInternalState.eActive)
		{
			return false;
		}

		if (m_OnArrowCollide == EArrowEffect.eDestroy)
		{
			DestroySnare();
		}
		else if (m_OnArrowCollide == EArrowEffect.eTrigger)
		{
			StartCoroutine(TimedTrigger(a_fDelay, true));
		}

		return true;
	}


	/// <summary>
	/// Setting expired first makes pending triggers and TimedTrigger do nothing and lets the
	/// owner's list drop this snare.
	/// </summary>
	public void DestroySnare()
	{
		m_eState = EInternalState.eExpired;

		// Play the destruct SFX
		m_SoundManager.PlaySound(m_InstanceTriggeredSFX, transform, 0, true);

		// Play the destruct particles
		PlayDestructParticles();
		Destroy(gameObject, m_PreDestructDelay);
	}

	/// <summary>
	/// Fires only for an active snare and a combatant that is not the owner, not the owner's pet,
	/// not a tower, and whose name lacks the checked prefix.
	/// </summary>
	protected override void OnTriggerEnter( Collider a_Collider )
	{
		if (m_eState != EInternalState.eActive)
		{
			return;
		}

		if (a_Collider == null)
		{
			return;
		}

		if (a_Collider.gameObject == null)
		{
			return;
		}

		Combatant _target = a_Collider.gameObject.GetComponentInChildren<Combatant>();

		// Check the target is a combatant
		if (_target == null)
		{
			return;
		}

		// Check the target isnt the owner
		if (_target == m_Owner)
		{
			return;
		}

		// Check the target isnt one of the owners pets
		if ((_target as PetCombatant != null) && ((_target as PetCombatant).Owner == m_Owner))
		{
			return;
		}

		// Check the target isnt a tower
		if (_target as TowerCombatant != null)
		{
			return;
		}

		// Check if it is a clone
		if (_target.name.StartsWith("Drina"))
		{
			return;
		}

		ActivateSnare();
	}

	IEnumerator TimedTrigger(float a_fDelay, bool a_bSnareAll)
	{
		if (Mathf.Abs(a_fDelay) > 0.0001f)
		{
			yield return new WaitForSeconds(a_fDelay);
		}
		// Rechecked after the wait because the snare may have fired or been destroyed in the
		// meantime.
		if (m_eState == EInternalState.eActive)
		{
			ActivateSnare(a_bSnareAll);
		}
	}

	void ActivateSnare(bool a_bSnareAll = false)
	{
		// Marked expired before the hits so that overlapping triggers cannot activate it a second
		// time.
		m_eState = EInternalState.eExpired;

		PlayWarningParticles();
		bool bHitSomething = false;

		// Get all combatants within acquisition range
		Collider[] hits = Physics.OverlapSphere(transform.position, m_fSnareRadius); 
		for (int i = 0; i < hits.Length; ++i)
		{
			// Must be a combatant
			Combatant bc = hits[i].gameObject.GetComponent<Combatant>();
			if (bc == null)
			{
				continue;
			}
			// Not ourselves
			if (bc == m_Owner)
			{
				continue;
			}
			// If we arent hitting allies, check for pets
			if (!m_HitsAllies && (a_bSnareAll == false))
			{
				if ((bc as PetCombatant != null) && ((bc as PetCombatant).Owner == m_Owner))
				{
					continue;
				}
				if ((m_Owner != null)  && (bc.m_Allegiance == m_Owner.m_Allegiance) )
				{
					continue;
				}
			}

			// If online, do not trigger if not the master client
			bool bExecuteLocal = true;
			// When connected but not the master client, no attack is applied here, though the
			// snare still plays its effects and is destroyed.
			if (PhotonNetwork.connected && (PhotonNetwork.isMasterClient == false))
			{
				bExecuteLocal = false;
			}

			if (bExecuteLocal)
			{
				// Apply the snare attack
				bc.GetAttacked(m_AttackInstance.Clone(), false);
				bHitSomething = true;
			}
		}

		if (bHitSomething)
		{
			PlayActivateParticles();
		}

		DestroySnare();
	}

	private void PlayWarningParticles()
	{
		// Start size is the diameter: a radius of 0.75 gives an indicator of size 1.5.
		m_AoEIndicator.startSize = m_fSnareRadius * 2;
		m_AoEIndicator.Play();
	}

	private void PlayActivateParticles()
	{
		for (int i = 0; i < m_ActivateParticles.Length; ++i)
		{
			// Invalid particle
			if (m_ActivateParticles[i] == null)
			{
				continue;
			}
			// Already playing particle
			if (m_ActivateParticles[i].isPlaying)
			{
				continue;
			}

			m_ActivateParticles[i].Play();
		}
	}

	private void PlayDestructParticles()
	{
		for (int i = 0; i < m_DestructParticles.Length; ++i)
		{
			// Invalid particle
			if (m_DestructParticles[i] == null)
			{
				continue;
			}
			// Already playing particle
			if (m_DestructParticles[i].isPlaying)
			{
				continue;
			}

			m_DestructParticles[i].Play();
		}
	}


	public static System.Predicate<BananaSkillInstance> SnareWasDestroyed = delegate(BananaSkillInstance b)
	{
		if (b == null)
		{
			return true;
		}

		if (b.m_eState == EInternalState.eExpired)
		{
			return true;
		}

		return false;
	};
}
