/*
 * A skill that drops a slowing sap zone: a trigger box at the owner's position holding the sap
 * prefab and a StickySapSkillInstance. It reads two extra override keys, applies level upgrades
 * after base initialisation, and builds the single attack instance the zone uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class StickySapSkill_g : Skill_2
{
	public GameObject					m_StickySapPrefab;
	public float						m_SlowDownAmount		= 0.25f;
	public float						m_StickySapDuration		= 3f;

	public Vector3						m_SapColliderSize		= new Vector3(2, 2, 2);

	public override void ReceiveOverrideDictionary( Dictionary<string, object> a_Overrides )
	{
		m_SlowDownAmount										= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_SlowDownAmount" , m_SlowDownAmount, false );
		m_StickySapDuration										= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_StickySapDuration" , m_StickySapDuration, false );
		
		base.ReceiveOverrideDictionary( a_Overrides );
	}

	public override void Initialise(Combatant a_Owner)
	{
		base.Initialise(a_Owner);

		// Upgrades add up, so level 3 gets all three: collider (2,2,2) becomes (4,4,4), duration 3
		// becomes 4.5, and the cooldown is halved. The timer was already set to the old cooldown,
		// so the skill stays ready.
		if (m_SkillLevel >= 1)
		{
			m_SapColliderSize									*= 2;
		}

		if (m_SkillLevel >= 2)
		{
			m_StickySapDuration									*= 1.5f;
		}

		if (m_SkillLevel >= 3)
		{
			m_Cooldown											*= 0.5f;
		}
	}

	/// <summary>
	/// Relies on m_AttackInstances[0] from PopulateAttackInstances, which runs during Initialise.
	/// </summary>
	protected void UseStickySap()
	{
		// Create the hit box

		GameObject goBubImpHitBox							= new GameObject("StickySapInstance");
		Transform tfBubImp									= goBubImpHitBox.transform;

		tfBubImp.position									= m_Owner.m_Transform.position;
		
		BoxCollider bxBubImp								= goBubImpHitBox.AddComponent<BoxCollider>();
		
		bxBubImp.size										= m_SapColliderSize;
		bxBubImp.isTrigger									= true;

		GameObject go										= Object.Instantiate(m_StickySapPrefab, tfBubImp.position, Quaternion.identity) as GameObject;
		go.transform.parent									= tfBubImp;

		StickySapSkillInstance ssInstance					= goBubImpHitBox.AddComponent<StickySapSkillInstance>();

		// The sap duration is scaled by the owner's level before being handed to the instance.
		float stickyTime									= PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), m_StickySapDuration, 0.2f);
		ssInstance.Initialise(m_SlowDownAmount, stickyTime);
		ssInstance.EnableSkillInstance(m_AttackInstances[0]);
	}

	/// <summary>
	/// One non-friendly-fire template whose pure and final damage both start from the owner's
	/// damage add.
	/// </summary>
	protected override void PopulateAttackInstances(Combatant a_Combatant)
	{
		AttackInstance attackTemplate							= new AttackInstance();
		attackTemplate.m_Owner									= a_Combatant;
		attackTemplate.m_Allegiance								= a_Combatant.m_Allegiance;		
		attackTemplate.m_PureDamage								= a_Combatant.m_DamageAdd;		
		attackTemplate.m_FinalDamage							= a_Combatant.m_DamageAdd;		
		attackTemplate.m_AllowFriendlyFire						= false;
		attackTemplate.m_IsNegative                             = true;
		m_AttackInstances										= new AttackInstance[1] { attackTemplate };
	}
}
