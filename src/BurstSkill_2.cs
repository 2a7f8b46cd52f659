/*
 * Implements a radial burst around the owner that damages, pushes and briefly stuns enemies.
 * PopulateAttackInstances builds one damage template from the owner's level-scaled skill stat.
 * UseBurst clones that template for each enemy combatant with a collider inside a sphere around
 * the owner. Each hit gets randomised, rounded-up damage, an impulse away from the owner if the
 * target is not a player, and a short knockback stun that carries the same push vector.
 */
using UnityEngine;
using System.Collections.Generic;

public class BurstSkill_2 : Skill_2
{
	public float m_BaseDamage_v3 = 2f;
	public float m_RadiusOfEffect = 2.5f;
	public float m_PushAmount = 200f;
	/// <summary>
	/// Skill-level boosts stack: at level 3 the radius grows from 2.5 to 3.5 (×1.4), the cooldown
	/// is halved and base damage rises from 2 to 3 (×1.5).
	/// </summary>
	public override void Initialise (Combatant a_Owner)
	{
		base.Initialise (a_Owner);
		if (m_SkillLevel >= 1)
		{
			m_RadiusOfEffect *= 1.4f;
		}
		if (m_SkillLevel >= 2)
		{
			m_Cooldown *= 0.5f;
		}
		if (m_SkillLevel >= 3)
		{
			m_BaseDamage_v3 *= 1.5f;
		}
	}
	
	public override void Update ()
	{
		base.Update ();
		
	}
	
	public override void ReceiveOverrideDictionary (Dictionary<string, object> a_Overrides)
	{
		m_BaseDamage_v3 = GetFloatValueFromDict(a_Overrides, "m_BaseDamage_v3", m_BaseDamage_v3);
		m_RadiusOfEffect = GetFloatValueFromDict(a_Overrides, "m_RadiusOfEffect", m_RadiusOfEffect);
		m_PushAmount = GetFloatValueFromDict(a_Overrides, "m_PushAmount", m_PushAmount);
		base.ReceiveOverrideDictionary (a_Overrides);
	}
	
	protected override void PopulateAttackInstances(Combatant a_Combatant)
	{
		AttackInstance l_Instance = new AttackInstance();
		l_Instance.m_Owner = a_Combatant;
		l_Instance.m_Allegiance = a_Combatant.m_Allegiance;
		l_Instance.m_PureDamage = a_Combatant.m_DamageAdd;
		l_Instance.m_FinalDamage = a_Combatant.m_DamageAdd;
		l_Instance.m_AllowFriendlyFire = false;
		l_Instance.m_IsNegative = true;
		
		// This replaces the m_DamageAdd values written above: both damage fields become the
		// owner's level-scaled stat for m_BaseDamage_v3 times m_SkillDamageModifier.
		l_Instance.m_FinalDamage = l_Instance.m_PureDamage = m_Owner.CalculateSkillStat (m_Owner.m_Level, m_BaseDamage_v3, false) * m_SkillDamageModifier;
		m_AttackInstances = new AttackInstance[]{ l_Instance };
	}
	
	protected void UseBurst()
	{
		// The particle effect plays before the CanAttack check, so it shows even when the burst
		// deals no damage.
		m_Owner.ShowBurstParticleEffect(m_SkillLevel >= 1);

		if(m_Owner.CanAttack())
		{
			if(m_AttackInstances[0]!=null)
			{
				Vector3 l_Pos = m_Owner.m_Transform.position;
				Collider [] l_HitColliders = Physics.OverlapSphere(l_Pos, m_RadiusOfEffect);
				for(int k=0;k<l_HitColliders.Length;k++)
				{
					Combatant l_Combatant = l_HitColliders[k].GetComponent<Combatant>();
					// A combatant is hit only if its allegiance differs from the owner's, and the
					// owner itself is skipped explicitly.
					if(l_Combatant!=null && l_Combatant!=m_Owner && l_Combatant.m_Allegiance != m_Owner.m_Allegiance)
					{
						AttackInstance l_Attack = m_AttackInstances[0].Clone();
						l_Attack.m_Target = l_Combatant;
						l_Attack.m_Allegiance = m_Owner.m_Allegiance;
						// Damage varies by a random fraction within plus or minus
						// m_DamageRandomFactor and is then rounded up: 10 with a roll of -0.05
						// gives 9.5, stored as 10.
						l_Attack.m_PureDamage += l_Attack.m_PureDamage * Random.Range(-m_DamageRandomFactor, m_DamageRandomFactor);

						if(m_Owner is PlayerCombatant && (m_Owner as PlayerCombatant).m_DoubleDamage)
						{
							l_Attack.m_PureDamage *= 2;
						}

						l_Attack.m_FinalDamage = l_Attack.m_PureDamage = Mathf.CeilToInt(l_Attack.m_PureDamage);
						Vector3 l_PushDir = (l_Combatant.m_Transform.position - m_Owner.m_Transform.position).normalized;
						// Player targets get no direct rigidbody impulse here; every target still
						// receives the push through the knockback condition added below.
						if(!(l_Combatant is PlayerCombatant))
						{
							Rigidbody l_Rigidbody = l_Combatant.GetComponentInChildren<Rigidbody>();
							if(l_Rigidbody!=null)
							{
								l_Rigidbody.AddForce(l_PushDir * m_PushAmount, ForceMode.Impulse);
							}
						}
						AddKBCondition(l_Attack, l_PushDir * m_PushAmount);
						l_Combatant.GetAttacked(l_Attack);
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces any conditions already on the attack with a single 0.5-second knockback stun that
	/// carries the given push impulse.
	/// </summary>
	private void AddKBCondition(AttackInstance atk, Vector3 a_vPushImpulse)
	{
		KnockbackStunCondition l_StunCondition = new KnockbackStunCondition();
		l_StunCondition.m_ConditionID = "War Cry Stun Effect";
		l_StunCondition.m_Target = atk.m_Target;
		l_StunCondition.m_ConditionLength = 0.5f;
		l_StunCondition.m_Actions = new ConditionAction[1];
		l_StunCondition.m_KnockBackImpulse = a_vPushImpulse;
		StatusChangeAction l_StatusChange = new StatusChangeAction(StatusChangeTypes.STUN, 0.5f);
		l_StunCondition.m_Actions[0] = l_StatusChange;
		atk.m_Conditions = new Condition[1];
		atk.m_Conditions[0] = l_StunCondition;
	}


}
