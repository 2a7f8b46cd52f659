/*
 * Casts a ground-targeted drain area: StartSkill turns the owner toward the aimed point and calls
 * UpdateSkillData, which works out radius and duration from level and lays out the Spoolup,
 * Process and Finished phases. SpoolUp shows a scaled warning effect for the spool-up time and
 * freezes movement, then StartLeech computes tick damage, heal share and tick count, clones the
 * template attack built by PopulateAttackInstances, optionally adds a slow, and hands everything
 * to a spawned LeechSkillInstance. Every bonus is gated by comparing m_SkillLevel with its
 * BonusAppliedAtLevel value minus one. Fields are overridable by name through the override
 * dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LeechSkill_2 : Skill_2
{
    /// <summary>
    /// Set by StartSkill; centres both the warning effect and the spawned leech area.
    /// </summary>
    private Vector3 m_TargetedPosition;
    public LeechSkillInstance m_LeechSkillInstancePrefab;
    public GameObject m_AoEWarningParticles;

    /// <summary>
    /// Created in SpoolUp and destroyed and cleared in DisableWarningEffect after the spool-up
    /// time.
    /// </summary>
    private GameObject m_goAOEWarning;
    private ParticleSystem m_refAOEWarning;

    /// <summary>
    /// Both are written in UpdateSkillData and read later by SpoolUp and StartLeech.
    /// </summary>
    private float m_fAoERadius;
    private float m_fDuration;

    /// <summary>
    /// Each BonusAppliedAtLevel is compared with m_SkillLevel + 1, so the default of 2 unlocks its
    /// bonus from skill level 1 and the default of 3 from level 2.
    /// </summary>
    public float m_RadiusModifier_Base = 4.0f;
    public float m_RadiusModifier_Bonus = 1.5f;
    public int m_RadiusModifier_BonusAppliedAtLevel = 2;
    public float m_Duration_Base = 5.0f;
    public float m_Duration_Bonus = 1.35f;
    public int m_Duration_BonusAppliedAtLevel = 3;
    public float m_DamageModifier_Base = 2.0f;
    public float m_DamageModifier_Bonus = 1.15f;
    public int m_DamageModifier_BonusAppliedAtLevel = 2;
    public float m_DamageTickFrequency_Base = 0.5f;
    /// <summary>
    /// Treated as a flag: any nonzero value lets the leech area heal allies.
    /// </summary>
    public int m_CanHealAllies = 1;
    public float m_HealModifier_Base = 0.25f;
    public float m_HealModifier_Bonus = 2.0f;
    public int m_HealModifier_BonusAppliedAtLevel = 3;
    public float m_SlowEffectModifier_Base = 0.45f;
    public int m_SlowEffectModifier_BonusAppliedAtLevel = 2;

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);

        // The visual radius adds the bonus (4 + 1.5 = 5.5), whereas UpdateSkillData multiplies by
        // it for the gameplay radius (4 × 1.5 = 6).
        float fColliderRadius = m_RadiusModifier_Base;
        if (m_SkillLevel >= (m_RadiusModifier_BonusAppliedAtLevel - 1))
        {
            fColliderRadius += m_RadiusModifier_Bonus;
        }

        (m_SkillVisualData as AoESVD).m_AoERadius = fColliderRadius;
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides)
    {
        // Every key falls back to the current value; integer settings are read as Int32 and the
        // rest as floats.
        m_RadiusModifier_Base = GetFloatValueFromDict(a_Overrides, "m_RadiusModifier_Base", m_RadiusModifier_Base);
        m_RadiusModifier_Bonus = GetFloatValueFromDict(a_Overrides, "m_RadiusModifier_Bonus", m_RadiusModifier_Bonus);
        m_RadiusModifier_BonusAppliedAtLevel = GetValueFromDict<Int32>(a_Overrides, "m_RadiusModifier_BonusAppliedAtLevel", m_RadiusModifier_BonusAppliedAtLevel);
        m_Duration_Base = GetFloatValueFromDict(a_Overrides, "m_Duration_Base", m_Duration_Base);
        m_Duration_Bonus = GetFloatValueFromDict(a_Overrides, "m_Duration_Bonus", m_Duration_Bonus);
        m_Duration_BonusAppliedAtLevel = GetValueFromDict<Int32>(a_Overrides, "m_Duration_BonusAppliedAtLevel", m_Duration_BonusAppliedAtLevel);
        m_DamageModifier_Base = GetFloatValueFromDict(a_Overrides, "m_DamageModifier_Base", m_DamageModifier_Base);
        m_DamageModifier_Bonus = GetFloatValueFromDict(a_Overrides, "m_DamageModifier_Bonus", m_DamageModifier_Bonus);
        m_DamageModifier_BonusAppliedAtLevel = GetValueFromDict<Int32>(a_Overrides, "m_DamageModifier_BonusAppliedAtLevel", m_DamageModifier_BonusAppliedAtLevel);
        m_DamageTickFrequency_Base = GetFloatValueFromDict(a_Overrides, "m_DamageTickFrequency_Base", m_DamageTickFrequency_Base);
        m_CanHealAllies = GetValueFromDict<Int32>(a_Overrides, "m_CanHealAllies", m_CanHealAllies);
        m_HealModifier_Base = GetFloatValueFromDict(a_Overrides, "m_HealModifier_Base", m_HealModifier_Base);
        m_HealModifier_Bonus = GetFloatValueFromDict(a_Overrides, "m_HealModifier_Bonus", m_HealModifier_Bonus);
        m_HealModifier_BonusAppliedAtLevel = GetValueFromDict<Int32>(a_Overrides, "m_HealModifier_BonusAppliedAtLevel", m_HealModifier_BonusAppliedAtLevel);
        m_SlowEffectModifier_Base = GetFloatValueFromDict(a_Overrides, "m_SlowEffectModifier_Base", m_SlowEffectModifier_Base);
        m_SlowEffectModifier_BonusAppliedAtLevel = GetValueFromDict<Int32>(a_Overrides, "m_SlowEffectModifier_BonusAppliedAtLevel", m_SlowEffectModifier_BonusAppliedAtLevel);

        base.ReceiveOverrideDictionary(a_Overrides);
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        // Set before the base call so the base StartSkill already sees it as true.
        m_ReachedUse = true;

        base.StartSkill(a_SkillInput);

        // Recomputed on each cast so the radius, duration and phase timings follow the current
        // level.
        UpdateSkillData();

        m_TargetedPosition = a_SkillInput.m_TargetedPostion;
        // The owner turns toward the aimed point over 0.2.
        StartCoroutine(m_Owner.TurnToFaceTarget(m_TargetedPosition, 0.2f));
    }

    private void UpdateSkillData()
    {
        m_fAoERadius = m_RadiusModifier_Base;
        if (m_SkillLevel >= (m_RadiusModifier_BonusAppliedAtLevel - 1))
        {
            // With defaults at skill level 1 or higher: 4 × 1.5 = 6.
            m_fAoERadius *= m_RadiusModifier_Bonus;
        }
        m_fDuration = m_Duration_Base;
        if (m_SkillLevel >= (m_Duration_BonusAppliedAtLevel - 1))
        {
            // With defaults at skill level 2 or higher: 5 × 1.35 = 6.75.
            m_fDuration *= m_Duration_Bonus;
        }

        // Phases are chained end to start: Spoolup runs 0 to 2, Process 2 to 2 + duration, and
        // Finished lasts 0.1 from the end of Process, so a 6.75 duration puts Finished at 8.75.
        m_SkillPhases[(int)SkillPhaseName.Spoolup].m_StartTime = 0.0f;
        m_SkillPhases[(int)SkillPhaseName.Spoolup].m_Duration = 2.0f;

        m_SkillPhases[(int)SkillPhaseName.Process].m_StartTime = m_SkillPhases[(int)SkillPhaseName.Spoolup].m_StartTime + m_SkillPhases[(int)SkillPhaseName.Spoolup].m_Duration;
        m_SkillPhases[(int)SkillPhaseName.Process].m_Duration = m_fDuration;

        m_SkillPhases[(int)SkillPhaseName.Finished].m_StartTime = m_SkillPhases[(int)SkillPhaseName.Process].m_StartTime + m_SkillPhases[(int)SkillPhaseName.Process].m_Duration;
        m_SkillPhases[(int)SkillPhaseName.Finished].m_Duration = 0.1f;
    }

    protected override void PopulateAttackInstances(Combatant a_Combatant)
    {
        AttackInstance oAttack = new AttackInstance();

        // The template only carries the raw base value; StartLeech computes the scaled per-tick
        // damage separately and passes it to the instance.
        oAttack.m_PureDamage = m_DamageModifier_Base;
        oAttack.m_FinalDamage = m_DamageModifier_Base;
        oAttack.m_Owner = a_Combatant;
        oAttack.m_Allegiance = a_Combatant.m_Allegiance;
        oAttack.m_AllowFriendlyFire = false;
        oAttack.m_IsNegative = true;

        // A single-entry array, since StartLeech reads only index 0.
        m_AttackInstances = new AttackInstance[] { oAttack };
    }

    public override void Update()
    {
        base.Update();
    }

    private void SpoolUp()
    {

        // Only player owners report the pet skill trigger.
        if (m_Owner is PlayerCombatant)
        {
            PetSkillTriggered();
        }

        // Lifted 0.02 off the target point to sit just above the ground.
        m_goAOEWarning = (GameObject)Instantiate(m_AoEWarningParticles, m_TargetedPosition + Vector3.up * 0.02f, Quaternion.identity);
        m_refAOEWarning = m_goAOEWarning.GetComponentInChildren<ParticleSystem>();
        // Particle size tracks the gameplay radius: 6 × 3.5 = 21.
        m_refAOEWarning.startSize = m_fAoERadius * 3.5f;
        m_refAOEWarning.Play();

        // The warning lasts exactly the Spoolup phase, and movement stays off until StartLeech
        // restores it 1.3 later.
        StartCoroutine(DisableWarningEffect(m_SkillPhases[(int)SkillPhaseName.Spoolup].m_Duration));
        StartCoroutine(ToggleMovement(false, 0.0f));
    }

    private void StartLeech()
    {
        // Example at skill level 2 with defaults: 2 × 1.15 = 2.3, then × 1.35 duration bonus =
        // 3.105, then × m_SkillDamageModifier, scaled by the owner's level stat and rounded up.
        float fDamage = m_DamageModifier_Base;
        if (m_SkillLevel >= (m_DamageModifier_BonusAppliedAtLevel - 1))
        {
            fDamage *= m_DamageModifier_Bonus;
        }
        if (m_SkillLevel >= (m_Duration_BonusAppliedAtLevel - 1))
        {
            fDamage *= m_Duration_Bonus;
        }
        fDamage *= m_SkillDamageModifier;
        if (m_Owner != null)
        {
            fDamage = Mathf.Ceil(m_Owner.CalculateSkillStat(m_Owner.m_Level, fDamage, false));
        }

        bool bHealAllies = false;
        if (m_CanHealAllies != 0)
        {
            bHealAllies = true;
        }
        // Heal share is 0.25, doubled to 0.5 from skill level 2 with defaults.
        float fHealPercentage = m_HealModifier_Base;
        if (m_SkillLevel >= (m_HealModifier_BonusAppliedAtLevel - 1))
        {
            fHealPercentage *= m_HealModifier_Bonus;
        }

        // Rounded up so a partial interval still ticks: 6.75 / 0.5 = 13.5 gives 14 ticks.
        int iNumTicks = Mathf.CeilToInt(m_fDuration / m_DamageTickFrequency_Base);

        AttackInstance oAttack = null;
        // Cloned so the slow condition below lands on this cast's attack and not on the stored
        // template.
        oAttack = m_AttackInstances[0].Clone();

        if (m_SkillLevel >= (m_SlowEffectModifier_BonusAppliedAtLevel - 1))
        {
            // The slow lasts one tick interval.
            AddSlowEffect(ref oAttack, m_DamageTickFrequency_Base);
        }

        LeechSkillInstance oLSI = (LeechSkillInstance)Instantiate(m_LeechSkillInstancePrefab);
        // The instance takes over area, damage, ticks and healing; the skill resets at once while
        // the instance runs on its own.
        oLSI.Init(m_TargetedPosition, m_fAoERadius, m_fDuration, fDamage, iNumTicks, bHealAllies, fHealPercentage, ref oAttack, ref m_SoundManager);

        StartCoroutine(ToggleMovement(true, 1.3f));

        ResetSkill();
    }

    private void AddSlowEffect(ref AttackInstance a_oAttack, float a_fDuration)
    {
        if (a_oAttack == null)
        {
            return;
        }

        SlowDownCondition oSlowDownCondition = new SlowDownCondition();
        oSlowDownCondition.m_ConditionID = "MP Base Slow Cond";
        oSlowDownCondition.m_ConditionLength = a_fDuration;
        oSlowDownCondition.m_Actions = new ConditionAction[1];

        // Sets MOVE_SPEED with m_SlowEffectModifier_Base (0.45 by default).
        StatChangeAction statAction = new StatChangeAction("MOVE_SPEED", true, m_SlowEffectModifier_Base);
        oSlowDownCondition.m_Actions[0] = statAction;

        // Replaces any conditions already on the attack, leaving the slow as the only one.
        a_oAttack.m_Conditions = new Condition[1];
        a_oAttack.m_Conditions[0] = oSlowDownCondition;
    }

    IEnumerator DisableWarningEffect(float a_fDelay)
    {
        // Stops emission after the delay and destroys the object one second later so live
        // particles can finish.
        yield return new WaitForSeconds(a_fDelay);
        m_refAOEWarning.Stop();
        Destroy(m_goAOEWarning, 1);
        m_refAOEWarning = null;
        m_goAOEWarning = null;
    }
}
