/*
 * Applies a delayed area slow around the owner. UseRoar starts RoarEffect, which after 1.75
 * seconds spawns a burst effect for one second. It then hits each PlayerCombatant found within
 * m_SlowRadius on layer mask 4096 with a zero-damage slow from MakeAttack.
 * ReceiveOverrideDictionary replaces the three slow values by key before the base handles the
 * rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BearRoarSkill_g : Skill_2
{
    public GameObject m_StunBurstEffectPrefab;
    public GameObject m_DangerZoneGameObject;

    public float m_SlowDuration = 5;
    public float m_SlowRadius = 4.0f;
    public float m_SlowMagnitude = 0.25f;

    protected void UseRoar()
    {
        StartCoroutine(RoarEffect());
    }

    protected IEnumerator RoarEffect()
    {
        yield return new WaitForSeconds(1.75f);
        Destroy(Instantiate(m_StunBurstEffectPrefab, m_Owner.m_Transform.position, Quaternion.identity), 1f);

        Collider[] hits = Physics.OverlapSphere(m_Owner.m_Transform.position, m_SlowRadius, 4096);
        for (int i = 0; i < hits.Length; i++)
        {
            Combatant c = hits[i].GetComponent<Combatant>();
            if (c != null)
            {
                // Other combatants inside the sphere are ignored.
                if (c is PlayerCombatant)
                {
                    c.GetAttacked(MakeAttack(c), false);
                }
            }
        }
    }

    protected AttackInstance MakeAttack(Combatant a_Target)
    {
        AttackInstance attack = new AttackInstance();

        attack.m_Owner = m_Owner;
        attack.m_Allegiance = m_Owner.m_Allegiance;
        attack.m_FinalDamage = attack.m_PureDamage = 0;
        // Friendly fire is off, so the slow relies on the allegiance check.
        attack.m_AllowFriendlyFire = false;

        attack.m_Conditions = new Condition[1];

        SlowDownCondition SlowCond = new SlowDownCondition();
        SlowCond.m_ConditionID = "Bear Slow Condition";
		// The condition length is the base duration scaled by the owner's level through
		// CalculateBonusForLevel with 0.2f as its third argument.
		float fDuration = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), m_SlowDuration, 0.2f); 
		SlowCond.m_ConditionLength = fDuration;
        SlowCond.m_Actions = new ConditionAction[1];
        SlowCond.m_Actions[0] = new StatChangeAction("MOVE_SPEED", true, m_SlowMagnitude);
        attack.m_Conditions[0] = SlowCond;

        return attack;
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_SlowDuration = GetFloatValueFromDict(a_Overrides, "m_SlowDuration", m_SlowDuration, false);
        m_SlowRadius = GetFloatValueFromDict(a_Overrides, "m_SlowRadius", m_SlowRadius, false);
        m_SlowMagnitude = GetFloatValueFromDict(a_Overrides, "m_SlowMagnitude", m_SlowMagnitude, false);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

	private	void CreateDangerZone()
	{
		GameObject dangerZone = (GameObject) Instantiate(m_DangerZoneGameObject, m_Owner.gameObject.transform.position, Quaternion.identity);
		// The marker lasts 5 seconds; after spawning at the owner it is moved to y 0 and its scale
		// is reset to one.
		Destroy(dangerZone, 5f); 

		dangerZone.transform.position = new Vector3(dangerZone.transform.position.x, 0, dangerZone.transform.position.z);
		dangerZone.transform.localScale = new Vector3(1,1,1);
	}
}
