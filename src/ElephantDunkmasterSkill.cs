/*
 * Ground-slam skill whose damage comes from a per-level value run through the owner's skill stat
 * calculation and rounded up. That damage feeds both the attack list the base class uses and a
 * flat area instance spawned in front of the owner. The area's stun duration, attack start and
 * lifetime are handed to that instance before it is enabled. A pair of methods doubles the damage
 * the owner takes while exposed and then resets it.
 */
using SolvoVia;
using System.Collections.Generic;
using UnityEngine;

public class ElephantDunkmasterSkill : Skill_2
{
    /// <summary>
    /// Per-level damage base, turned into final damage by CalculateSkillStat and rounded up.
    /// </summary>
    public float m_DamagePerLvl;

    public GameObject m_SkillInstance;
    /// <summary>
    /// Used as the spawned area's x and z scale, so it scales the prefab's size rather than setting
    /// a distance.
    /// </summary>
    public float m_SkillInstanceRadius;

    public float m_StunDuration = 2.0f;
    public float m_AttackTime = 3.7f;
    public float m_InstanceLifetime = 5.5f;

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        m_DamagePerLvl = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_DamagePerLvl", m_DamagePerLvl);
        m_SkillInstanceRadius = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SkillInstanceRadius", m_SkillInstanceRadius);
        m_StunDuration = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_StunDuration", m_StunDuration);
        m_AttackTime = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_AttackTime", m_AttackTime);
        m_InstanceLifetime = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_InstanceLifetime", m_InstanceLifetime);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        // Builds the single attack instance the base class keeps in m_AttackInstances.
        AttackInstance attackInstance = new AttackInstance();
        attackInstance.m_Owner = a_Combatant;
        attackInstance.m_Allegiance = a_Combatant.m_Allegiance;
        attackInstance.m_PureDamage = a_Combatant.m_DamageAdd;
        attackInstance.m_FinalDamage = a_Combatant.m_DamageAdd;
        attackInstance.m_AllowFriendlyFire = false;
        attackInstance.m_IsNegative = true;

        // Replaces the m_DamageAdd values set above. CeilToInt rounds up, so a computed 12.2
        // becomes 13 for both pure and final damage.
        attackInstance.m_FinalDamage = attackInstance.m_PureDamage = Mathf.CeilToInt(
            m_Owner.CalculateSkillStat(
                m_Owner.m_Level, 
                m_DamagePerLvl, 
                false));

        m_AttackInstances = new AttackInstance[] { attackInstance };
    }

    protected void CreateSkillInstance()
    {
        // Create the skill instance in front of the ele due to his size
        Vector3 startPos = m_Owner.m_Transform.position + m_Owner.m_Transform.forward * 2.0f;
        // Spawned with no rotation, then flattened to 0.1 height, with the radius value scaling x
        // and z.
        GameObject skillInstance = (GameObject)Instantiate(m_SkillInstance, startPos, Quaternion.identity); 
        skillInstance.transform.localScale = new Vector3(m_SkillInstanceRadius, 0.1f, m_SkillInstanceRadius); 
        
        var particleEffect = skillInstance.GetComponent<scrParticleEffect>();
        if (particleEffect != null)
        {
            particleEffect.TriggerEffect(skillInstance.gameObject);
        }

        // The prefab must carry ElephantDunkSkillInstance. Its timings are set before
        // EnableSkillInstance so they are in place when it starts.
        ElephantDunkSkillInstance skillData = skillInstance.GetComponent<ElephantDunkSkillInstance>();

        // A separate attack instance, using the same damage formula as PopulateAttackInstances,
        // goes to the area.
        AttackInstance attackInstance = new AttackInstance();
        attackInstance.m_Owner = m_Owner;
        attackInstance.m_Allegiance = m_Owner.m_Allegiance;
        attackInstance.m_FinalDamage = attackInstance.m_PureDamage = Mathf.CeilToInt(
            m_Owner.CalculateSkillStat(
                m_Owner.m_Level,
                m_DamagePerLvl, 
                false));

        attackInstance.m_AllowFriendlyFire = false;

        skillData.m_StunDuration = m_StunDuration;
        skillData.m_AttackStartTime = m_AttackTime;
        skillData.m_Duration = m_InstanceLifetime;
        skillData.EnableSkillInstance(attackInstance);
    }

    protected void NotifyVulnerable()
    {
        Debug.Log("ELEPHANT IS NOW VULNERABLE ZOMG");
        // Doubles incoming damage; StopVulnerable sets it to 1, not back to any earlier
        // multiplier.
        m_Owner.m_IncomingDamageMult = 2.0f;
    }

    protected void StopVulnerable()
    {
        Debug.Log("ELEPHANT IS NO LONGER VULNERABLE ZOMG");
        m_Owner.m_IncomingDamageMult = 1.0f;
    }
}
