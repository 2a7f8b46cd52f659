/*
 * Runs a timed series of close-range swipes in front of the owner. A coroutine waits, then
 * repeatedly spawns a swipe particle and tests a sphere for player combatants inside a forward
 * cone. Each hit gets a fresh attack whose damage is a share of the player health expected at the
 * averaged level of owner and target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CatFurySkill_g : Skill_2 
{
	public float m_SwipeCount = 6f;
	public float m_SwipeRadius = 1.8f;
	public float m_AngleOfEffect = 60f;

	public GameObject m_StunBurstEffectPrefab;

	public ParticleSystem m_SwipeParticle;
	private ParticleSystem m_SwipeInstance;
	public GameObject m_EnemyTellGO;
	public Transform m_EnemyTellTransformToScale;

	protected void UseFury()
	{
		StartCoroutine(FuryEffect());
	}

	/// <summary>
	/// With m_SwipeCount 6 there are seven swipes: the first after 20/30 + 5/30 s, the next five
	/// 5/30 s apart, and a final one 23/40 s later.
	/// </summary>
	protected IEnumerator FuryEffect()
	{
		yield return new WaitForSeconds(20f/30f);

		for (int i = 0; i < (int)m_SwipeCount; i++)
		{
			yield return new WaitForSeconds(5f/30f);
			GenerateSwipeParticle();
			TestSwipe();
		}
		yield return new WaitForSeconds(23f/40f);
		GenerateSwipeParticle();
		TestSwipe();
	}

	/// <summary>
	/// Only one swipe particle exists at a time, because the previous instance is destroyed before
	/// the next is spawned.
	/// </summary>
	protected void GenerateSwipeParticle()
	{
		if (m_SwipeInstance != null)
		{
			Destroy(m_SwipeInstance.gameObject);
			m_SwipeInstance = null;
		} 
		m_SwipeInstance = Instantiate(m_SwipeParticle) as ParticleSystem;
		m_SwipeInstance.transform.position = m_Owner.m_Transform.position + m_Owner.m_Transform.forward * m_SwipeRadius + new Vector3(0,1f,0);
		m_SwipeInstance.Play();
	}

	protected void TestSwipe()
	{
		Collider[] l_HitColliders = Physics.OverlapSphere(m_Owner.m_Transform.position, m_SwipeRadius, 4096/*Enemy Layer Only*/);
		for(int k=0;k<l_HitColliders.Length;k++)
		{
			Combatant l_Combatant = l_HitColliders[k].GetComponent<Combatant>();
			// A hit must be a PlayerCombatant within half of m_AngleOfEffect on either side of the
			// owner's forward direction.
			if(l_Combatant!=null && l_Combatant is PlayerCombatant && CheckIfInFOV(l_Combatant.m_Transform))
			{
				l_Combatant.GetAttacked(MakeAttack(l_Combatant));
			}
		}
	}
	
	protected bool CheckIfInFOV(Transform target)
	{
		Quaternion l_LookRot = Quaternion.LookRotation(m_Owner.m_Transform.forward);
		return Helper.CheckIfInFOV(this.transform, target, l_LookRot, m_AngleOfEffect/2f);
	}
	
	protected AttackInstance MakeAttack(Combatant a_Target)
	{
		AttackInstance l_Instance = new AttackInstance();
		l_Instance.m_Owner = m_Owner;
		l_Instance.m_Allegiance = m_Owner.m_Allegiance;
		// Both levels are capped at 40 before averaging, so an owner at 30 and a target at 50
		// evaluate at 35.
		int l_OwnerLevel = Mathf.Min(m_Owner.GetLevel(), m_Owner is PlayerCombatant ? 40 : 40);
		int l_TargetLevel= Mathf.Min(a_Target.GetLevel(), a_Target is PlayerCombatant ? 40 : 40);
		int l_EvaluationLevel = Mathf.RoundToInt(((float)l_OwnerLevel + (float)l_TargetLevel)/2f);
		// Damage per swipe is 90% of that health divided by m_SwipeCount, so six swipes deal 15%
		// each before the level bonus.
		float l_PercentageDamage = PlayerCombatant.GetPlayerHealth(l_EvaluationLevel) * 0.9f/m_SwipeCount;	//each swipe 90% of their health
		l_PercentageDamage = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), l_PercentageDamage, 0.2f);	//slight boost with levels for default skills
		l_Instance.m_FinalDamage = l_Instance.m_PureDamage = l_PercentageDamage;
		l_Instance.m_AllowFriendlyFire = false;
		return l_Instance;
	}

	public override void ReceiveOverrideDictionary (Dictionary<string, object> a_Overrides)
	{
		m_SwipeCount = GetFloatValueFromDict(a_Overrides, "m_SwipeCount", m_SwipeCount);
		m_SwipeRadius = GetFloatValueFromDict(a_Overrides, "m_SwipeRadius", m_SwipeRadius);
		m_AngleOfEffect = GetFloatValueFromDict(a_Overrides, "m_AngleOfEffect", m_AngleOfEffect);
		base.ReceiveOverrideDictionary (a_Overrides);
	}

}
