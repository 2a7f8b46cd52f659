/*
 * Drives the player unit. Joystick input becomes steering each frame. Each attack press moves
 * along a timed chain of attack clips, then hits either through the active weapon after that
 * step's hit delay or with an immediate sphere check in front of the unit. Pets registered through
 * AddPet are excluded as targets and are told whenever the owner is attacked or hit.
 * InitialiseVariables, run from UnitAgent.Start, must come first because it caches the attack
 * states, steering component and starting weapon. The chain index and last press time link
 * PlayAttackAnimation with AttackButtonPressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerUnitStats))]
[RequireComponent(typeof(AttackablePlayerUnit))]
public class PlayerUnit : UnitAgent
{
	public PlayerPetUnit m_PetToSummon;

	/// <summary>
	/// Ordered combo steps; each entry names its clip, how soon the next press must come to
	/// continue, a damage multiplier and the delay before the hit lands.
	/// </summary>
	public AttackAnimationChain[] m_AttackAnimationChain;
	private float m_LastAttackTime;
	private AnimationState[] m_AttackState;
	/// <summary>
	/// Chain step last played; -1 means no chain in progress, and PlayAttackAnimation leaves it at
	/// 0 or above.
	/// </summary>
	public int m_CurrentAttackAnimationIndex = -1;

	public Joystick m_Joystick;
	public float m_MovementSpeedAttackModifier = 1.0f;

	public LayerMask m_AttackLayerMask;
	
	public UnitWeapon[] m_UnitWeapons;
	protected UnitWeapon m_ActiveWeapon;

	public GameObject m_PlayerPetFollowGO;

	protected List<PlayerPetUnit> m_PlayerPets = new List<PlayerPetUnit>();

	public SpecialAbilityBase m_TestAbility1;

	protected SteeringAgentComponent m_SteeringAgent;

	protected override void InitialiseVariables()
	{
		base.InitialiseVariables();

		// Set up the attack animations and nick the states as we need them.
		m_AttackState = new AnimationState[m_AttackAnimationChain.Length];

		for( int i = 0; i < m_AttackAnimationChain.Length; i++ )
		{
			m_AttackState[ i ] = m_Animation[ m_AttackAnimationChain[ i ].m_AnimationName ];
			// Additive blending on layer 10 lays the strike over the locomotion clips
			// UpdateAnimations keeps playing, and ClampForever holds the last pose instead of
			// looping; the state stays disabled until CrossFade starts it.
			m_AttackState[ i ].layer = 10;
			m_AttackState[ i ].blendMode = AnimationBlendMode.Additive;
			m_AttackState[ i ].wrapMode = WrapMode.ClampForever;
			
			m_AttackState[ i ].enabled = false;
			m_AttackState[ i ].weight = 1.0f;
		}

		m_SteeringAgent = gameObject.GetComponent<SteeringAgentComponent>();

		foreach( UnitWeapon weapon in m_UnitWeapons )
		{
			weapon.Initialise(this, m_AttackLayerMask);

			// The first array entry becomes the active weapon; every later one is initialised but
			// deactivated.
			if( m_ActiveWeapon == null )
			{
				m_ActiveWeapon = weapon;
				m_ActiveWeapon.gameObject.SetActiveRecursively(true);
			}
			else
			{
				weapon.gameObject.SetActiveRecursively(false);
			}
		}

		if( m_TestAbility1 != null )
		{
			m_TestAbility1.Initialise(this);
		}
	}

	protected override void CleanupOnDestroy()
	{
		base.CleanupOnDestroy();

	}

	protected override void Update()
	{
		base.Update();

		// Just doing this for now.
		if( m_Joystick != null && m_SteeringAgent != null )
		{
			if( m_AnimationType == AnimationType.Attacking )
			{
				m_SteeringAgent.StickSteering(m_Joystick.JoystickInput * m_MovementSpeedAttackModifier);
			}
			else
			{
				m_SteeringAgent.StickSteering(m_Joystick.JoystickInput);
			}
		}
	}

	/// <summary>
	/// Picks the entry after the active weapon and wraps: with three weapons and index 2 active, 3
	/// wraps to 0. If the active weapon is not found the index stays 0, so entry 1 is chosen. Does
	/// nothing with fewer than two weapons.
	/// </summary>
	private void ToggleNextWeapon()
	{
		if( m_UnitWeapons != null && m_UnitWeapons.Length > 1 )
		{
			int activeWeaponIndex = 0;

			for( int i = 0; i < m_UnitWeapons.Length; i++ )
			{
				if( m_UnitWeapons[i] == m_ActiveWeapon )
				{
					activeWeaponIndex = i;
					break;
				}
			}

			activeWeaponIndex++;

			if( activeWeaponIndex >= m_UnitWeapons.Length )
				activeWeaponIndex = 0;

			m_ActiveWeapon.gameObject.SetActiveRecursively(false);
			m_ActiveWeapon = m_UnitWeapons[activeWeaponIndex];
			m_ActiveWeapon.gameObject.SetActiveRecursively(true);
		}
	}

	public override void PlayAttackAnimation()
	{
		// After the last step the chain restarts; otherwise a press inside the current step's
		// allowance advances and a late one restarts. With three steps: -1 → 0, quick press → 1,
		// quick press → 2, next press → 0.
		if( ( m_CurrentAttackAnimationIndex >= (m_AttackAnimationChain.Length - 1) ) )
		{
			// reset
			m_CurrentAttackAnimationIndex = -1;
		}
		else if( m_CurrentAttackAnimationIndex >= 0 )
		{
			float t = m_TimeKeeper.f_time - m_LastAttackTime;
			if( m_AttackAnimationChain[ m_CurrentAttackAnimationIndex ].m_ChainTimeAllowance > t )
			{
				m_CurrentAttackAnimationIndex++;
			}
			else
			{
				m_CurrentAttackAnimationIndex = -1;
			}
		}

		if( m_CurrentAttackAnimationIndex < 0 )
			m_CurrentAttackAnimationIndex = 0;

		m_Animation.CrossFade(m_AttackAnimationChain[m_CurrentAttackAnimationIndex].m_AnimationName, 0.3f);

		// Recorded after the step is chosen, so the allowance is measured between consecutive
		// presses.
		m_LastAttackTime = m_TimeKeeper.f_time;
		m_AnimationType = AnimationType.Attacking;
		// The whole clip length becomes the countdown UnitAgent.Update uses to return to
		// locomotion.
		m_AnimationTimeRemaining = m_Animation[ m_AttackAnimationChain[ m_CurrentAttackAnimationIndex ].m_AnimationName ].length;
	}

	/// <summary>
	/// The weapon is passed in, so switching weapons during the wait still strikes with the one
	/// that began the swing.
	/// </summary>
	IEnumerator DoAttackDelayed(float delay, UnitWeapon weapon, float attackChainMultiplier )
	{
		yield return new WaitForSeconds(delay);

		weapon.DoAttack(UnitStats.AddExperience, attackChainMultiplier);
	}

	private void AttackButtonPressed()
	{
		PlayAttackAnimation();

		float attackDamageMultiplier = 1.0f;
		if( m_CurrentAttackAnimationIndex >= 0 && m_CurrentAttackAnimationIndex < m_AttackAnimationChain.Length )
		{
			attackDamageMultiplier = m_AttackAnimationChain[ m_CurrentAttackAnimationIndex ].m_BonusDamageMultiplier;
		}

		if( m_ActiveWeapon != null )
		{
			float delay = 0f;
			if( m_CurrentAttackAnimationIndex >= 0 && m_CurrentAttackAnimationIndex < m_AttackAnimationChain.Length )
			{
				delay = m_AttackAnimationChain[ m_CurrentAttackAnimationIndex ].m_AnimationHitPoint;
			}

			StartCoroutine(DoAttackDelayed(delay, m_ActiveWeapon, attackDamageMultiplier ) );
		}
		else
		{
			// Unarmed: a radius-2 sphere centred 1.5 units ahead hits at once, with no hit-point
			// delay.
			Vector3 point = transform.position + (transform.forward * 1.5f);
			float radius = 2.0f;

			// Find all units within range, and apply damage.
			Collider[] hitColliders = Physics.OverlapSphere(point, radius, (int)m_AttackLayerMask);

			int totalExperience = 0;
			for( int i = 0; i < hitColliders.Length; i++ )
			{
				AttackableObject hitObject = hitColliders[i].gameObject.GetComponent<AttackableObject>();
				// Damage is rolled per valid target and scaled by the chain step; experience from
				// all hits is summed and added once after the loop.
				if( hitObject != null && TargetIsValid(hitObject) )
				{
					float damage = m_UnitStats.RandomAttackValue;
					damage *= attackDamageMultiplier;
					totalExperience += hitObject.TakeHit( this, damage );
				}

				UnitAgent agent = hitColliders[i].gameObject.GetComponent<UnitAgent>();
				if( agent != null )
				{
					agent.NotifyUnderAttack(this);
				}

			}

			UnitStats.AddExperience(totalExperience);
		}
	}

	/// <summary>
	/// Revives the pet at the follow point with full health and plays a pooled level-up effect on
	/// it, taken from the required PlayerUnitStats.
	/// </summary>
	private void SummonPetButtonPressed()
	{
		m_PetToSummon.gameObject.SetActiveRecursively(true);
		m_PetToSummon.transform.position = m_PlayerPetFollowGO.transform.position;
		m_PetToSummon.UnitStats.CurrentHealth = m_PetToSummon.UnitStats.HealthUpperLimit;

		PlayerUnitStats stats = UnitStats as PlayerUnitStats;
		scrParticleEffect effect = stats.m_ParticleEffectLevelUp.GetFreeEffect();
		if( effect != null )
		{
			effect.gameObject.active = true;
			effect.target = m_PetToSummon.transform;
			effect.TriggerEffect( m_PetToSummon.gameObject );
		}
	}

	private void UseTestAbility1()
	{
		if( m_TestAbility1 != null )
		{
			m_TestAbility1.CastAbility();
		}
	}

	public void AddPet(PlayerPetUnit pet)
	{
		m_PlayerPets.Add(pet);
	}

	public override bool TargetIsValid( AttackableObject target )
	{
		if( target == m_MyAttackableObject )
			return false;

		foreach( PlayerPetUnit pet in m_PlayerPets )
		{
			if( target == pet.AttackableObject )
				return false;
		}

		return base.TargetIsValid(target);
	}

	
	/// <summary>
	/// Weapon knockback value, or 1 unarmed; the hit unit's DoKnockback multiplies it by 50.
	/// </summary>
	protected override float GetKnockbackStrength(UnitAgent versusUnit)
	{
		if( m_ActiveWeapon != null )
			return m_ActiveWeapon.m_KnockbackStrength;
		else
			return 1.0f;
	}
	

	/// <summary>
	/// Pets hear about both notifications and actual hits, with the attacker passed on.
	/// </summary>
	public override void NotifyUnderAttack(UnitAgent attackingUnit)
	{
		base.NotifyUnderAttack(attackingUnit);

		foreach( PlayerPetUnit pet in m_PlayerPets )
		{
			pet.NotifyOwnerUnderAttack(attackingUnit);
		}
	}

	protected override void OnUnitHit(UnitAgent attackingUnit, Vector3 location, float damage)
	{
		base.OnUnitHit(attackingUnit, location, damage);

		foreach( PlayerPetUnit pet in m_PlayerPets )
		{
			pet.NotifyOwnerUnderAttack(attackingUnit);
		}
	}
}
