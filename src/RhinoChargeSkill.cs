/*
 * Implements a timed dash. StartCharging saves the owner's velocity, layer and start time, turns
 * off its normal collision and movement, and adds a trigger box whose hits damage and push each
 * enemy once. Update sets the rigidbody velocity along the saved forward direction through an
 * accelerate, cruise and slowdown profile until m_ChargeTime runs out or the owner dies.
 * StopCharging undoes those changes and fires a stun burst; it must follow StartCharging because
 * it reads the saved layer and helper. Attack instances are built three frames after population:
 * index 0 deals damage, index 1 only stuns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RhinoChargeSkill : Skill_2
{
	public float m_ChargeSpeedModifier = 2.0f;
	public float m_ChargeTime = 0.9f;
	public float m_AccelerateTime = 0.15f;
	public float m_SlowdownTime = 0.3f;
	protected float m_ChargeSpeedBase;

	public string m_AttackAnim;

	public Vector3 m_ColliderBoxSize = Vector3.one;
	public Vector3 m_ColliderBoxCentre;

	public KnockbackStunCondition m_StunConditionTemplate;
	
	public float m_StunDuration = 2.0f;
	public float m_SecondaryStunRadius = 2.0f;
	public float m_BaseDamage = 5.0f;
	public float m_PushAmount = 200.0f;
	
	protected Vector3 m_ChargeDirection;
	
	protected float m_LastRunTime;
	protected bool m_IsRunning;
	
	protected Vector3 m_PriorRunSpeed;
	protected List<Combatant> m_HitList = new List<Combatant>();

	private CollisionEventHelper m_CollisionHelper;

	public int m_RhinoChargeCollisionLayer = 14;
	protected float m_OriginalMass;

	protected Vector3 m_RigidBodyVelDebug;

	public event Action<RhinoChargeSkill, Combatant> ChargeBegan;
	public event Action<RhinoChargeSkill, Combatant> ChargeEnded;

	protected Vector3 m_TargetPosition;
	private int m_OwnerOriginalLayer;

	public float m_ChargeCollapseTime=8.0f;
	
	public GameObject m_StunRingPrefab;

	public string m_ChargeWalkAnimation = "ChargePart4";
	public float m_ChargeWalkAnimationSpeed = 1.0f;
	private float m_InitialAnimationCrossfadeAmount;
	private string m_OriginalWalkAnimation;
	private float m_OriginalWalkAnimationSpeed;

	public override void Initialise( Combatant a_Owner ) { 
		
		base.Initialise(a_Owner);
		
		// Fields are multiplied in place: with defaults, level 2 or more raises the speed modifier
		// from 2.0 to 3.0, and level 3 also raises the stun from 2.0 to 3.0 seconds.
		if(m_SkillLevel >= 2) {
			m_ChargeSpeedModifier *= 1.5f;

		}
		
		if(m_SkillLevel == 3) {
			m_StunDuration *= 1.5f;
		}
	} 

	private void ChargeBeganEvent(RhinoChargeSkill chargeSkill, Combatant combatant) {
		if(ChargeBegan != null) ChargeBegan(chargeSkill, combatant);	
	}

	private void ChargeEndedEvent(RhinoChargeSkill chargeSkill, Combatant combatant) {
		if(ChargeEnded != null) ChargeEnded(chargeSkill, combatant);	
	}

	public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides) {

		// Each field passes its current value as the fallback, and the base class processes the
		// dictionary afterwards.
		m_ChargeSpeedModifier	= GetFloatValueFromDict(a_Overrides, "m_ChargeSpeedModifier", m_ChargeSpeedModifier);
		m_ChargeTime			= GetFloatValueFromDict(a_Overrides, "m_ChargeTime", m_ChargeTime);
		m_AccelerateTime		= GetFloatValueFromDict(a_Overrides, "m_AccelerateTime", m_AccelerateTime);
		m_SlowdownTime			= GetFloatValueFromDict(a_Overrides, "m_SlowdownTime", m_SlowdownTime);
		m_StunDuration			= GetFloatValueFromDict(a_Overrides, "m_StunDuration", m_StunDuration);
		m_SecondaryStunRadius	= GetFloatValueFromDict(a_Overrides, "m_SecondaryStunRadius", m_SecondaryStunRadius);
		m_BaseDamage			= GetFloatValueFromDict(a_Overrides, "m_BaseDamage", m_BaseDamage);
		m_PushAmount			= GetFloatValueFromDict(a_Overrides, "m_PushAmount", m_PushAmount);

		base.ReceiveOverrideDictionary(a_Overrides);
	}
	
	public override void Update() {
		base.Update();
		
		if(m_IsRunning) {
			if(m_Owner.m_NavAgent != null) {
				m_Owner.m_NavAgent.CancelActiveRequest(true);
			}
			
			float time = scrTimeKeeper.Instance.f_time;
			float timePlayed = time - m_LastRunTime;
		
			if(timePlayed > m_ChargeTime) {
				StopCharging(false);
			} else if(m_Owner.IsDead()) {
				StopCharging(true);
			} else {
				Vector3 baseVelocity = m_ChargeDirection * (m_ChargeSpeedBase * m_ChargeSpeedModifier);
			
				// With defaults (0.9 total, 0.15 up, 0.3 down), t=0.075 gives half speed, full
				// speed holds from 0.15 to 0.6, and after 0.6 the slowdown branch applies.
				if(timePlayed < m_AccelerateTime) {
					m_Owner.GetComponent<Rigidbody>().velocity = baseVelocity * (timePlayed / m_AccelerateTime);
				} else if( timePlayed > (m_ChargeTime - m_SlowdownTime) ) {
					// The slowdown is set only when the owner was still when the charge began;
					// otherwise the earlier velocity is left. At t=0.75 the factor is 0.15/0.6 =
					// 0.25.
					if(m_PriorRunSpeed.magnitude == 0.0f) {
						m_Owner.GetComponent<Rigidbody>().velocity = baseVelocity * (((m_ChargeTime - timePlayed)) / (m_ChargeTime - m_SlowdownTime));
					}
				} else {
					m_Owner.GetComponent<Rigidbody>().velocity = baseVelocity;
				}
			}
			
			m_RigidBodyVelDebug = m_Owner.GetComponent<Rigidbody>().velocity;
		}
	}

	protected void StartCharging() {
		// Cleared here so each charge can hit a given combatant once.
		m_HitList.Clear();
		
		ColliderHelperSetup();
		
		m_ChargeDirection = m_Owner.m_Transform.forward;
			
		m_IsRunning = true;
		
		// Saved so StopCharging can resume this speed along the charge direction.
		m_PriorRunSpeed = m_Owner.GetComponent<Rigidbody>().velocity;
		
		m_LastRunTime = scrTimeKeeper.Instance.f_time;
		
		m_Owner.SetCollideDetection(false);
		
		ToggleMovement(false);

		// StopCharging restores this layer, so ChargeColliderLayer applies only while running.
		m_OwnerOriginalLayer = m_Owner.m_GameObject.layer;
		m_Owner.m_GameObject.layer = LayerMask.NameToLayer("ChargeColliderLayer");

		ChargeBeganEvent(this, m_Owner);
	}


	protected void StopCharging(bool a_StopImmediately) {

		// The ring and the area stun run at skill level 1 and above, on both timed and forced
		// stops.
		if(m_SkillLevel >= 1) {
			ApplyLevel2StunBurst();
		}

		m_IsRunning = false;

		m_Owner.SetCollideDetection(true);

		m_LastRunTime = 0.0f;
		
		// A timed stop keeps the pre-charge speed along the charge direction; a forced stop halts
		// the owner.
		if(!a_StopImmediately) {
			m_Owner.GetComponent<Rigidbody>().velocity = m_ChargeDirection.normalized * m_PriorRunSpeed.magnitude;
		} else {
			m_Owner.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		m_ChargeDirection = Vector3.zero;

		// A stunned owner stays immobile; movement is returned only when the owner is not stunned.
		if(!m_Owner.m_IsStunned) {
			ToggleMovement(true);
		}

		m_Owner.m_GameObject.layer = m_OwnerOriginalLayer;

		ColliderHelperDestroy();

		RhinoChargeBehaviour chargeBehaviour = m_Owner.GetComponent<RhinoChargeBehaviour>();

		if(chargeBehaviour != null) {
			chargeBehaviour.TurnOffBlinking();
		}
	}

	protected void  ApplyLevel2StunBurst() {
		if(m_SkillLevel >= 1) {

			//spawn rhino charge effect for the stun nova
			if(m_StunRingPrefab != null) {
				Instantiate(m_StunRingPrefab, m_Owner.m_Transform.position, Quaternion.identity);
			}
		}

		// Index 1 carries zero damage, so each nearby combatant of another allegiance receives
		// only a freshly made stun condition.
		if(m_AttackInstances[1] != null) {
			
			Vector3 position = m_Owner.m_Transform.position;
			Collider[] hitColliders = Physics.OverlapSphere(position, m_SecondaryStunRadius);
			foreach(Collider col in hitColliders) {
				Combatant c = col.GetComponent<Combatant>();
				if(c != null && c != m_Owner && c.m_Allegiance != m_Owner.m_Allegiance) {
					AttackInstance atk = m_AttackInstances[1].Clone();
					MakeNewCondition(atk);
					atk.m_Target = c;
					c.GetAttacked(atk, false);
				}
			}
		}
	}
	
	private void ChargeFullyComplete() {
		ChargeEndedEvent(this, m_Owner);
	}

	/// <summary>
	/// Hitting the m_RhinoChargeCollisionLayer layer stops the charge at once and advances skill
	/// time to m_ChargeCollapseTime.
	/// </summary>
	private void EndRhinoChargeEarly() {
		StopCharging(true);
		SetSkillTimeElapsed(m_ChargeCollapseTime);
	}
	
	private void OnHelperCollisionEnter(Collider other) {
		
		if(m_IsRunning) {
			if(other.gameObject.layer == m_RhinoChargeCollisionLayer) {
				EndRhinoChargeEarly();
			} else {
				Combatant c = other.gameObject.GetComponentInChildren<Combatant>();
				// m_HitList limits each combatant to one hit per charge; allies pass only when
				// index 0 allows friendly fire, which PopulateAttackInstancesDelayed sets to
				// false.
				if(c != null && !m_HitList.Contains(c)) {
					if(c.m_Allegiance != m_Owner.m_Allegiance || m_AttackInstances[0].m_AllowFriendlyFire) {

						m_HitList.Add(c);
						
						Vector3 pushDirection = c.m_Transform.position - m_Owner.m_Transform.position;
						// Adds sideways jitter between -2 and 2 on x and a fixed 0.5 lift before
						// scaling by m_PushAmount.
						pushDirection += new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), 0.5f, 0.0f);
						Rigidbody rb = c.GetComponentInChildren<Rigidbody>();
						if(rb != null) {
							rb.AddForce((pushDirection) * m_PushAmount, ForceMode.Acceleration);
						}

						AttackInstance atk = m_AttackInstances[0].Clone();
						atk.m_Target = c;

						// The stun is attached to the contact hit only for player owners or owners
						// above level 5.
						if(m_Owner is PlayerCombatant || m_Owner.m_Level > 5) {
							MakeNewCondition(atk);
						}
						c.GetAttackedDelayedEndOfFrame(atk);
					}
				}
			}
		}
	}

	private void MakeNewCondition(AttackInstance atk) {
		// Overwrites the clone's actions and the attack's conditions with a single STUN of
		// m_StunDuration, discarding any conditions already on atk.
		KnockbackStunCondition condition = m_StunConditionTemplate.Clone();
		condition.m_ConditionLength = m_StunDuration;
		condition.m_Actions = new ConditionAction[1];
		StatusChangeAction knockback = new StatusChangeAction(StatusChangeTypes.STUN, m_StunDuration);
		condition.m_Actions[0] = knockback;

		atk.m_Conditions = new Condition[1];
		atk.m_Conditions[0] = condition;
	}
	
	private void ColliderHelperSetup() {
		// A new trigger box is added for each charge; ColliderHelperDestroy removes it along with
		// the BoxCollider on this object.
		m_CollisionHelper = gameObject.AddComponent<CollisionEventHelper>();
		m_CollisionHelper.SetupBoxCollider(m_ColliderBoxSize, m_ColliderBoxCentre, true);
		m_CollisionHelper.TriggerEnter += OnHelperCollisionEnter;
	}
	
	private void ColliderHelperDestroy() {
		m_CollisionHelper.TriggerEnter -= OnHelperCollisionEnter;
		Destroy(m_CollisionHelper);
		Destroy(GetComponent<BoxCollider>());
		
		m_CollisionHelper = null;
	}

	protected void ToggleMovement(bool a_CanMove) {
		if(m_Owner is PlayerCombatant) {
			((PlayerCombatant)m_Owner).ToggleMovement(a_CanMove, false);
		}
	}
	
	private void OnDrawGizmos() {
		// The box is drawn in world space at the offset centre, without this object's rotation.
		Gizmos.DrawWireCube(m_ColliderBoxCentre + transform.position, m_ColliderBoxSize);
	}

	public override void StartSkill(SkillInput a_SkillInput) {
		
		base.StartSkill(a_SkillInput);
		
		m_TargetPosition = a_SkillInput.m_TargetedPostion;

	}
	
	protected override void PopulateAttackInstances(Combatant a_Combatant) { 
		m_IsRunning = false;
		
		m_ChargeSpeedBase = m_Owner.m_MoveSpeed;
		
		// Base speed is captured from the owner's move speed at this point. The coroutine runs on
		// the StaticMono instance, and until it finishes m_AttackInstances keeps its previous
		// contents.
		StaticMono.GetInstance().StartCoroutine(PopulateAttackInstancesDelayed(3, a_Combatant));

	}

	IEnumerator PopulateAttackInstancesDelayed(int a_NumFrames, Combatant a_Combatant) {
		
		for(int i = 0; i < a_NumFrames; i++ ) {
			yield return null;
		}
		
		AttackInstance atk = new AttackInstance();
		// The skill stat is rounded up, so 7.2 becomes 8, and stored as both pure and final
		// damage.
		int damage = Mathf.CeilToInt(m_Owner.CalculateSkillStat(m_Owner.m_Level, m_BaseDamage));
		atk.m_PureDamage = damage;
		atk.m_FinalDamage = damage;
		atk.m_Owner = a_Combatant;
		atk.m_Allegiance = a_Combatant.m_Allegiance;
		atk.m_AllowFriendlyFire = false;
		atk.m_IsNegative = true;

		AttackInstance pureStunAtk = atk.Clone();
		pureStunAtk.m_PureDamage = pureStunAtk.m_FinalDamage = 0.0f;

		m_AttackInstances = new AttackInstance[]{atk, pureStunAtk};
	}

	private void ChangeWalkAnimation() {
		// Saves the current walk animation so ResetWalkAnimation can restore it; the two calls
		// must be paired.
		m_OriginalWalkAnimation = m_Owner.m_AnimManager.m_WalkAnimation;
		m_Owner.m_AnimManager.ChangeWalkAnimation(m_ChargeWalkAnimation);
	}

	private void ResetWalkAnimation() {
		m_Owner.m_AnimManager.ChangeWalkAnimation(m_OriginalWalkAnimation);
	}

	private void ReduceAnimationCrossfade() {
		// Uses the same save-then-restore pairing as the walk animation.
		m_InitialAnimationCrossfadeAmount = m_Owner.m_AnimManager.m_CrossfadeAmount; 
		m_Owner.m_AnimManager.m_CrossfadeAmount = 0.0f;
	}

	private void RestoreAnimationCrossfade() {
		m_Owner.m_AnimManager.m_CrossfadeAmount = m_InitialAnimationCrossfadeAmount;
	}
}
