/*
 * Drives a straight-line charge toward a targeted point. StartSkill stores the target and turns
 * the owner, and StartCharging records the start time, moves the owner to a charge layer and adds
 * a temporary trigger box. Update then sets the rigidbody velocity each frame through
 * acceleration, cruise and slowdown phases until m_ChargeTime passes or the owner dies. Enemies
 * entering the box are hit once per charge with damage, a push and, for player or higher-level
 * owners, a stun. StopCharging restores the owner's state, fires a stun burst from skill level 1
 * and removes the box.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChargeSkill_2 : Skill_2 
{
	public event System.Action<ChargeSkill_2, Combatant> ChargeBegan;
	public event System.Action<ChargeSkill_2, Combatant> ChargeEnded;

	/// <summary>
	/// Multiplies m_ChargeSpeedBase, the owner's cached move speed, to give charge speed;
	/// non-player owners outside the exempt species get this recomputed at every charge start.
	/// </summary>
	public float m_ChargeSpeedModifier = 2.4f;
	
	protected float m_ChargeSpeedBase;
	/// <summary>
	/// Lower and upper bounds for the modifier that CalculateChargeSpeedModifier returns.
	/// </summary>
	public const float m_MinChargeSpeedMod = 5f;
	public const float m_MaxChargeSpeedMod = 10f;

	public float m_ChargeTime = 0.9f;
	public float m_AccelerateTime = 0.15f;
	public float m_SlowdownTime = 0.3f;

	public string m_AttackAnim;

	public Vector3 m_ColliderBoxCentre;
	public Vector3 m_ColliderBoxSize = new Vector3(1, 1, 1);

	//STUN BURST SETTINGS
	public float m_StunDuration = 2f;
	public float m_SecondaryStunRadius = 2f;
	public float m_BaseDamage = 5f;
	public float m_PushAmount = 200f;
	public KnockbackStunCondition m_StunConditionTemplate;
	
	protected Vector3 m_ChargeDirection;
	protected float m_LastRunTime;
	protected bool m_IsRunning;
	protected Vector3 m_PriorRunSpeed;
	private CollisionEventHelper m_CollisionHelper;
	/// <summary>
	/// Holds the combatants already struck in this charge; it is cleared at each start so a target
	/// is hit at most once per run.
	/// </summary>
	protected List<Combatant> m_HitList = new List<Combatant>();
	protected float m_OriginalMass;
	protected Vector3 m_RigidBodyVelDebug;
	protected Vector3 m_TargetPosition;
	
	/// <summary>
	/// Holds the layer saved at charge start and restored at stop, because the owner sits on
	/// ChargeColliderLayer in between.
	/// </summary>
	private int m_OwnerOriginalLayer;

	public GameObject m_StunRingPrefab;
	public GameObject m_EnemyTellGO;
	public Transform m_EnemyTellTransformToScale;
	private float m_ColliderYOffset;

	/// <summary>
	/// Level 2 and above raise the modifier from 2.4 to 3.6; only exactly level 3 lengthens the
	/// stun from 2 to 3 seconds.
	/// </summary>
	public override void Initialise (Combatant a_Owner)
	{
		base.Initialise (a_Owner);

		if (m_SkillLevel >= 2)
			m_ChargeSpeedModifier *= 1.5f;

		if (m_SkillLevel == 3)
			m_StunDuration *= 1.5f;
	}
	
	private void ChargeBeganEvent(ChargeSkill_2 chargeSkill, Combatant combatant)
	{
		if (ChargeBegan != null)
		{
			ChargeBegan(chargeSkill, combatant);
		}
	}	

	private void ChargeEndedEvent(ChargeSkill_2 chargeSkill, Combatant combatant)
	{
		if (ChargeEnded != null)
		{
			ChargeEnded(chargeSkill, combatant);
		}
	}	

	public override void ReceiveOverrideDictionary (Dictionary<string, object> a_Overrides)
	{
		m_ChargeSpeedModifier = GetFloatValueFromDict(a_Overrides, "m_ChargeSpeedModifier", m_ChargeSpeedModifier);
		m_ChargeTime = GetFloatValueFromDict(a_Overrides, "m_ChargeTime", m_ChargeTime);
		m_AccelerateTime = GetFloatValueFromDict(a_Overrides, "m_AccelerateTime", m_AccelerateTime);
		m_SlowdownTime = GetFloatValueFromDict(a_Overrides, "m_SlowdownTime", m_SlowdownTime);
		m_StunDuration = GetFloatValueFromDict(a_Overrides, "m_StunDuration", m_StunDuration);
		m_SecondaryStunRadius = GetFloatValueFromDict(a_Overrides, "m_SecondaryStunRadius", m_SecondaryStunRadius);
		m_BaseDamage = GetFloatValueFromDict(a_Overrides, "m_BaseDamage", m_BaseDamage);
		m_PushAmount = GetFloatValueFromDict(a_Overrides, "m_PushAmount", m_PushAmount);
		m_ColliderYOffset = GetFloatValueFromDict(a_Overrides, "m_ColliderYOffset", m_ColliderYOffset);
		base.ReceiveOverrideDictionary (a_Overrides);
	}
	
	public override void Update ()
	{
		base.Update ();
		if(m_IsRunning)
		{
			if(m_Owner.m_NavAgent!=null)
			{
				// The nav request is cancelled every frame so pathing cannot override the charge
				// velocity.
				m_Owner.m_NavAgent.CancelActiveRequest(true);
			}
			float l_fRunTime = scrTimeKeeper.Instance.f_time - m_LastRunTime;
			
			// Timeout is checked before death, so a dead owner past m_ChargeTime still stops with
			// its prior speed rather than zero.
			if(l_fRunTime > m_ChargeTime)
			{
				StopCharging(false);
			}
			else if(m_Owner.IsDead())
			{
				StopCharging(true);
			}
			else
			{

				Vector3 l_ChargeSpeed;

				// With no collider Y offset, speed is base times modifier capped at 7.5; any other
				// offset uses 7.5 directly.
				if (m_ColliderYOffset == 0)
				{
					l_ChargeSpeed = m_ChargeDirection * Mathf.Min(m_ChargeSpeedBase * m_ChargeSpeedModifier, 7.5f);
				}
				else
				{
					l_ChargeSpeed = m_ChargeDirection * 7.5f;
				}

				// With the defaults 0.9, 0.15 and 0.3, speed ramps up linearly for 0.15 s and
				// holds full until 0.6 s. After that it follows (0.9 - t) / 0.6, giving half speed
				// at 0.6 s and zero at 0.9 s.
				if(l_fRunTime < m_AccelerateTime)
				{
					m_Owner.GetComponent<Rigidbody>().velocity = l_ChargeSpeed * l_fRunTime/m_AccelerateTime;
				}
				else if(l_fRunTime> (m_ChargeTime - m_SlowdownTime))
				{
					// The slowdown is applied only if the owner was still at charge start;
					// otherwise the last velocity set remains.
					if(m_PriorRunSpeed.magnitude==0)
					{
						m_Owner.GetComponent<Rigidbody>().velocity = l_ChargeSpeed * (m_ChargeTime - l_fRunTime)/(m_ChargeTime - m_SlowdownTime);
					}
				}
				else
				{
					m_Owner.GetComponent<Rigidbody>().velocity = l_ChargeSpeed;
				}
			}
			m_RigidBodyVelDebug = m_Owner.GetComponent<Rigidbody>().velocity;
		}
	}
	/// <summary>
	/// Picks a modifier that covers 1.2 times the distance plus 2 units within m_ChargeTime,
	/// clamped to 5..10. For example, distance 5, charge time 0.9 and base speed 3.5 give 8 / 0.9 /
	/// 3.5 ≈ 2.5, which is clamped to 5.
	/// </summary>
	public float CalculateChargeSpeedModifier(Vector3 a_TargetPosition)
	{
		float l_DistanceHalved = (m_Owner.m_Transform.position - a_TargetPosition).magnitude;
		l_DistanceHalved *= 1.2f; l_DistanceHalved += 2f;

		float l_Speed = l_DistanceHalved/m_ChargeTime;
		l_Speed /= m_ChargeSpeedBase;
		return Mathf.Min(Mathf.Max(m_MinChargeSpeedMod, l_Speed), m_MaxChargeSpeedMod);
	}
	
	protected void StartCharging()
	{
		m_HitList.Clear();
		
		m_Owner.ShowChargeParticleEffect();
		
		
		ColliderHelperSetup();
		m_ChargeDirection = (m_TargetPosition - m_Owner.m_Transform.position).normalized;
		// Players and the named species or sub-species keep their configured modifier.
		if (m_Owner is PlayerCombatant == false && m_Owner.m_SpeciesName != "Conqueror" && m_Owner.m_SubSpeciesName != "Devin")
		{
			m_ChargeSpeedModifier = CalculateChargeSpeedModifier(m_TargetPosition);
		}
		m_IsRunning = true;
		// The velocity at start decides whether the slowdown phase runs and sets the speed
		// restored when the charge times out.
		m_PriorRunSpeed = m_Owner.GetComponent<Rigidbody>().velocity;
		
		m_LastRunTime = scrTimeKeeper.Instance.f_time;
		m_Owner.SetCollideDetection(false);
		
		ToggleMovement(false);
		
		m_OwnerOriginalLayer = m_Owner.m_GameObject.layer;
		m_Owner.m_GameObject.layer = LayerMask.NameToLayer("ChargeColliderLayer");
		
		ChargeBeganEvent(this, m_Owner);
	}
	
	protected void StopCharging(bool a_StopImmediately)
	{
		// The burst fires before any state is reset, so it is centred where the owner stops.
		if (m_SkillLevel >= 1)
			ApplyLevel2StunBurst();

		
		m_IsRunning = false;
		m_Owner.SetCollideDetection(true);
		m_LastRunTime = 0f;
		// A timed-out charge keeps the pre-charge speed along the charge direction; stopping on
		// death zeroes velocity.
		if(!a_StopImmediately)
			m_Owner.GetComponent<Rigidbody>().velocity = m_ChargeDirection.normalized * m_PriorRunSpeed.magnitude;
		else
			m_Owner.GetComponent<Rigidbody>().velocity = Vector3.zero;
		m_ChargeDirection = Vector3.zero;
		
		// Movement comes back only if the owner is not stunned; otherwise it stays locked.
		if(!m_Owner.m_IsStunned)
		{
			ToggleMovement(true);
		}
		
		m_Owner.m_GameObject.layer = m_OwnerOriginalLayer;
		
		ChargeEndedEvent(this, m_Owner);
		
		// The helper is removed after the ChargeEnded listeners have run.
		ColliderHelperDestroy();
	}

	protected void ApplyLevel2StunBurst()
	{
		if(m_SkillLevel >= 1 && m_StunRingPrefab != null)
		{
			Instantiate(m_StunRingPrefab, m_Owner.m_Transform.position, Quaternion.identity);
		}

		// Uses the zero-damage second template, so the burst only stuns enemies within
		// m_SecondaryStunRadius, with no friendly fire.
		if(m_AttackInstances[1]!=null)
		{
			Vector3 l_Pos = m_Owner.m_Transform.position;
			Collider [] l_HitColliders = Physics.OverlapSphere(l_Pos, m_SecondaryStunRadius);
			for(int k=0;k<l_HitColliders.Length;k++)
			{
				Combatant l_Combatant = l_HitColliders[k].GetComponent<Combatant>();
				if(l_Combatant!=null && l_Combatant!=m_Owner && l_Combatant.m_Allegiance != m_Owner.m_Allegiance)
				{
					AttackInstance l_Attack = m_AttackInstances[1].Clone();

					MakeNewCondition(l_Attack);

					l_Attack.m_Target = l_Combatant;
					l_Attack.m_Allegiance = m_Owner.m_Allegiance;

					l_Combatant.GetAttacked(l_Attack);
				}
			}
		}
	}
	
	private void OnHelperCollisionEnter(Collider other)
	{
		if(m_IsRunning)
		{
			// The combatant is looked up on the collider's object or its children and must be able
			// to take damage.
			Combatant l_HitCombatant = other.gameObject.GetComponentInChildren<Combatant>();
			if(l_HitCombatant!=null && l_HitCombatant.m_CanTakeDamage)
			{
				if(!m_HitList.Contains(l_HitCombatant))
				{
					// Same-allegiance targets pass only if template 0 allows friendly fire.
					if(l_HitCombatant.m_Allegiance != m_Owner.m_Allegiance ||
					   m_AttackInstances[0].m_AllowFriendlyFire)
					{
						m_HitList.Add(l_HitCombatant);
						
						Vector3 l_PushDir = l_HitCombatant.m_Transform.position - m_Owner.m_Transform.position;
						// The push points away from the owner, with a random world-X offset of up
						// to 2 and a 0.5 lift. Acceleration mode makes the resulting change
						// independent of the target's mass.
						l_PushDir += new Vector3(Random.Range(-2f, 2f), 0.5f, 0f);
						Rigidbody l_ColliderRigidBody = l_HitCombatant.GetComponentInChildren<Rigidbody>();
						
						if(l_ColliderRigidBody!=null)
						{
							l_ColliderRigidBody.AddForce(l_PushDir * m_PushAmount, ForceMode.Acceleration);
						}
						
						AttackInstance l_Attack = m_AttackInstances[0].Clone();
						l_Attack.m_Target = l_HitCombatant;
						l_Attack.m_Allegiance = m_Owner.m_Allegiance;

						// Damage is the template value times the owner's damage mod and the skill
						// modifier, randomised by m_DamageRandomFactor, doubled for player double
						// damage, then rounded up.
						l_Attack.m_PureDamage *= m_Owner.m_DamageMod * m_SkillDamageModifier;
						l_Attack.m_PureDamage += l_Attack.m_PureDamage * Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor);

						if (m_Owner != null && m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
						{
							l_Attack.m_PureDamage *= 2;
							l_Attack.m_FinalDamage *= 2;
						}

						l_Attack.m_FinalDamage = l_Attack.m_PureDamage = Mathf.CeilToInt(l_Attack.m_PureDamage);

						// The stun is added only for player owners or owners above level 5.
						if (m_Owner is PlayerCombatant || m_Owner.m_Level > 5)
						{
							MakeNewCondition(l_Attack);
						}
						l_HitCombatant.GetAttackedDelayedEndOfFrame(l_Attack);
						
					}
				}
			}
		}
	}

	/// <summary>
	/// Clones the template so each attack owns its stun, then replaces any conditions with one stun
	/// lasting m_StunDuration; m_StunConditionTemplate must be set.
	/// </summary>
	private void MakeNewCondition(AttackInstance atk)
	{
		KnockbackStunCondition l_StunCondition = m_StunConditionTemplate.Clone();
		l_StunCondition.m_ConditionLength = m_StunDuration;
		l_StunCondition.m_Actions = new ConditionAction[1];
		StatusChangeAction l_StatusChange = new StatusChangeAction(StatusChangeTypes.STUN, m_StunDuration);
		l_StunCondition.m_Actions[0] = l_StatusChange;
		atk.m_Conditions = new Condition[1];
		atk.m_Conditions[0] = l_StunCondition;
		
	}
	
	/// <summary>
	/// Must be paired with ColliderHelperDestroy, which unsubscribes this handler before destroying
	/// the helper.
	/// </summary>
	private void ColliderHelperSetup()
	{
		m_CollisionHelper = gameObject.AddComponent<CollisionEventHelper>();
		m_CollisionHelper.SetupBoxCollider(m_ColliderBoxSize, m_ColliderBoxCentre, true);
		m_CollisionHelper.TriggerEnter += OnHelperCollisionEnter;
	}
	private void ColliderHelperDestroy()
	{
		m_CollisionHelper.TriggerEnter -= OnHelperCollisionEnter;
		Destroy(m_CollisionHelper);
		// Also removes the BoxCollider found on this GameObject; Unity's Destroy takes effect at
		// the end of the frame.
		Destroy(GetComponent<BoxCollider>());
		m_CollisionHelper = null;
	}

	/// <summary>
	/// Only player owners have movement toggled; other owners are left unchanged.
	/// </summary>
	protected void ToggleMovement(bool a_CanMove)
	{
		if (m_Owner is PlayerCombatant)
		{
			(m_Owner as PlayerCombatant).ToggleMovement(a_CanMove, false);
		}
	}


	/// <summary>
	/// Draws the charge box unrotated around this object's position.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(m_ColliderBoxCentre+transform.position, m_ColliderBoxSize);
	}
	
	public override void StartSkill(SkillInput a_SkillInput)
	{
		base.StartSkill(a_SkillInput);
		m_TargetPosition = a_SkillInput.m_TargetedPostion;
		// Turns the owner over 0.2 s toward a point 100 units along the direction to the target.
		Vector3 lookPos = (m_TargetPosition - this.transform.position).normalized * 100f + this.transform.position;
		StartCoroutine(m_Owner.TurnToFaceTarget(lookPos, 0.2f));
	}
	
	/// <summary>
	/// Resets the running flag, caches move speed as the base charge speed and builds two
	/// templates. Index 0 deals the owner's level-scaled damage rounded up, and index 1 is a
	/// zero-damage copy used by the stun burst.
	/// </summary>
	protected override void PopulateAttackInstances(Combatant a_Combatant)
	{
		m_IsRunning = false;
		m_ChargeSpeedBase = m_Owner.m_MoveSpeed;
		AttackInstance l_Instance = new AttackInstance();
		int l_BaseDamage = Mathf.CeilToInt(m_Owner.CalculateSkillStat (m_Owner.m_Level, m_BaseDamage, false));
		l_Instance.m_PureDamage = l_BaseDamage;
		l_Instance.m_FinalDamage = l_BaseDamage;
		l_Instance.m_Owner = a_Combatant;
		l_Instance.m_Allegiance = a_Combatant.m_Allegiance;
		l_Instance.m_AllowFriendlyFire = false;
		l_Instance.m_IsNegative = true;

		AttackInstance l_StunInstance = l_Instance.Clone();
		l_StunInstance.m_PureDamage = l_StunInstance.m_FinalDamage = 0f;

		m_AttackInstances = new AttackInstance[]{ l_Instance, l_StunInstance  };
	}
}
