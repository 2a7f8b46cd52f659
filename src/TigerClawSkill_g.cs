/*
 * Runs a spinning area attack around the owner. UseSpin sets the spin timer and freezes rotation
 * and animation. Update then counts it down each frame, keeps the owner from pathing or acting on
 * its own, and calls AttackTick each time m_AttackInterval builds up. AttackTick clones the
 * template from PopulateAttackInstances for every hostile combatant in range and adds a fresh stun
 * from MakeNewCondition. When the timer expires, AllowMovementRot restores rotation, animation and
 * AI and ends the spin animation one frame later.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class TigerClawSkill_g : Skill_2
{
	public float m_BaseDamage_v2 = 1;

	public float m_RadiusOfEffect = 1.5f;
	public float m_Duration = 2f;
	public float m_AttackInterval = 0.2f;
	public float m_StunDuration = 0.2f;

	/// <summary>
	/// Cloned for each hit, so the template itself is never modified.
	/// </summary>
	public KnockbackStunCondition m_StunConditionTemplate;

	private float m_SpinAttackActiveTime;
	private float m_TickTimer;
	/// <summary>
	/// Tracks whether a spin was running last frame, so the restore step runs once when the timer
	/// runs out.
	/// </summary>
	private bool m_Spinning = false;

	public TigerClawSkill_g()
	{

	}

	#region Data Override Functions
	public override void ReceiveOverrideDictionary(System.Collections.Generic.Dictionary<string, object> a_Overrides)
	{
		m_BaseDamage_v2 = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_BaseDamage_v2", m_BaseDamage_v2);
		
		m_RadiusOfEffect 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_RadiusOfEffect", m_RadiusOfEffect);
		m_Duration 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_Duration", m_Duration);
		m_AttackInterval 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_AttackInterval", m_AttackInterval);
		m_StunDuration 		= DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StunDuration", m_StunDuration);

		base.ReceiveOverrideDictionary(a_Overrides);
	}
	#endregion

	public override void Initialise(Combatant a_Owner)
	{
		base.Initialise(a_Owner);
		
		// At level 2 and up the spin lasts twice as long and phase 2 starts twice as late; these
		// values are multiplied in place.
		if(m_SkillLevel >= 2)
		{
			m_Duration *= 2;
			
			m_SkillPhases[2].m_StartTime *= 2;
		}
	}

	public override void Update()
	{
		base.Update();

		if (m_SpinAttackActiveTime > 0)
		{

			// Being frozen zeroes the timer, but the rest of this frame still runs, so one more
			// tick can land before the next frame restores movement.
			if (m_Owner.m_IsFrozen)
			{
				m_SpinAttackActiveTime = 0;
			}
			// When spin attack is active:
			if (m_Owner is PlayerCombatant)
			{
				// Below level 3 a player's path request is cancelled each frame so they stand
				// still; from level 3 only the current target is cleared, leaving movement free.
				if (m_SkillLevel < 3)
				{
					m_Owner.m_NavAgent.CancelActiveRequest( true );
				}
				else
				{
					(m_Owner as PlayerCombatant).ClearCurrentTarget();
				}
			}
			else
			{
				m_Owner.GetComponent<AIManager>().DisableAI();
			}

			// Do the damage.
			m_TickTimer += Time.deltaTime;

			m_SpinAttackActiveTime -= Time.deltaTime;

			// Keeps the remainder past the interval, so ticks stay evenly spaced; with interval
			// 0.2 and 0.05 s frames a tick lands every fourth frame, about 10 over a 2 s spin.
			if (m_TickTimer >= m_AttackInterval)
			{
				m_TickTimer -= m_AttackInterval;
				AttackTick();
			}
			m_Spinning = true;
		}
		else if (m_Spinning)
		{
			m_Spinning = false;
			// Spin attack is over
			AllowMovementRot();
		}
	}
	
	protected override void PopulateAttackInstances(Combatant a_Combatant)
	{
		// Create new attack instance and copy over or set default values.
		AttackInstance attack = new AttackInstance();
		
		attack.m_Owner = a_Combatant;
		attack.m_Allegiance = a_Combatant.m_Allegiance;
		attack.m_AllowFriendlyFire = false;
		attack.m_IsNegative = true;
		
		// The template's damage is the owner's skill stat for the base damage; the random swing
		// and rounding are applied per hit in AttackTick.
		attack.m_FinalDamage = attack.m_PureDamage = m_Owner.CalculateSkillStat(m_Owner.m_Level, m_BaseDamage_v2);
		m_AttackInstances = new AttackInstance[]{attack};
	}

	protected void MakeNewCondition(AttackInstance atk)
	{
		KnockbackStunCondition a_stun_condition = m_StunConditionTemplate.Clone();

		a_stun_condition.m_ConditionLength = m_StunDuration;
		a_stun_condition.m_Actions = new ConditionAction[1];
		// The stun action and the condition length both use m_StunDuration, replacing whatever the
		// template held.
		StatusChangeAction act = new StatusChangeAction(StatusChangeTypes.STUN, m_StunDuration);

		a_stun_condition.m_Actions[0] = act;
		atk.m_Conditions = new Condition[1];
		atk.m_Conditions[0] = a_stun_condition;
	}

	protected void UseSpin()
	{
		m_SpinAttackActiveTime = m_Duration;
		m_TickTimer = 0;
		// Display effect that spin attack is activated.
		StopMovementRot();

		// The pet skill is only triggered for players whose pet object is active.
		if (m_Owner is PlayerCombatant && m_PetManager.GetCombatant().m_GameObject.activeSelf)
		{
			PetSkillTriggered(true);
		}
	}

	#region Coroutines
	protected IEnumerator PetAnimateSpin()
	{
		// The pet spin lasts 3.7 s in total before the pet is re-enabled and its skill triggered
		// again.
		m_PetManager.PetPlayAnimation("idleToSpin", 0);
		yield return new WaitForSeconds(0.2f);
		m_PetManager.PetPlayAnimation("spin", 0);
		yield return new WaitForSeconds(2.5f);
		m_PetManager.PetPlayAnimation("spinToIdle", 0);
		yield return new WaitForSeconds(1.0f);
		SeriouslyEnablePet();

		PetSkillTriggered(true);
		yield break;
	}
	#endregion

	public void AttackTick()
	{
		// Visual effect, the green swirl around Drina.
		ShowParticleEffect();

		if(m_Owner.CanAttack() && m_AttackInstances[0]!=null)
		{
			// Calculate radius zone.
			Vector3 centre = m_Owner.m_Transform.position;
			
			// The overlap uses no layer mask, and hits the owner, combatants without a Combatant
			// component and allies only to skip them.
			Collider[] cols = Physics.OverlapSphere(centre, m_RadiusOfEffect);
			foreach(Collider col in cols)
			{
				Combatant targetCombatant = col.GetComponent<Combatant>();
				
				if(targetCombatant!=null &&
				   targetCombatant != m_Owner &&
				   targetCombatant.m_Allegiance != m_Owner.m_Allegiance)
				{
					// Make new attack.
					AttackInstance thisAttack = m_AttackInstances[0].Clone();
							
					thisAttack.m_Allegiance = m_Owner.m_Allegiance;
							
					thisAttack.m_Target = targetCombatant;
					MakeNewCondition(thisAttack);
					
					// Randomises by up to ±m_DamageRandomFactor, doubles for double damage, then
					// rounds up; a base of 10 with factor 0.1 ends between 9 and 11, or 18 and 22
					// when doubled.
					thisAttack.m_PureDamage+=thisAttack.m_PureDamage*(Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor));
					if (m_Owner != null && m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
					{
						thisAttack.m_PureDamage *= 2;
					}
					thisAttack.m_FinalDamage = thisAttack.m_PureDamage = Mathf.CeilToInt(thisAttack.m_PureDamage); 
					
					targetCombatant.GetAttacked(thisAttack);
				}
			}
		}
	}

	public void ShowParticleEffect()
	{
		scrParticleEffectManager aoeClawEffect = ScriptReferenceConnector.GetTigerClawEffect();

		if (aoeClawEffect != null)
		{
			scrParticleEffect effect = aoeClawEffect.GetClonedEffect();
			
			if (effect != null)
			{
				effect.gameObject.SetActive(true);
				
				effect.target = m_Owner.m_Transform;
				
				effect.TriggerEffect(m_Owner.m_GameObject);

				// Parenting to the owner keeps the swirl on the spinning owner as it moves.
				effect.transform.parent = m_Owner.m_Transform;

				effect.destroyAfterSomeTime = true;
			}
		}
	}

	#region Multipurpose helper functions.
	private void StopMovementRot()
	{
		m_Owner.m_SteeringAgent.DisableRotation();
		m_Owner.m_AnimManager.m_Animate = false;
	}

	private void AllowMovementRot()
	{
		if (!(m_Owner is PlayerCombatant))
		{
			// Re-enables the AI that Update disabled each frame for non-player owners.
			m_Owner.GetComponent<AIManager>().EnableAI();
		}

		m_Owner.m_SteeringAgent.EnableRotation();
		m_Owner.m_AnimManager.m_Animate = true;

		// Delayed spin end.
		StartCoroutine(DelayedSpinEnd());
	}

	protected IEnumerator DelayedSpinEnd()
	{
		// Waits one frame before stopping every animation and playing the "Heal" skill animation
		// to close the spin.
		yield return null;
		foreach (Animation anim in m_Owner.m_AnimManager.m_Animations)
		{
			if (anim != null)
			{
				anim.Stop();
			}
		}

		m_Owner.m_AnimManager.PlaySkillAnimation("Heal", 0);
		yield break;
	} 
	#endregion


}
