/*
 * Fires a self-heal skill when health runs low. ChanceForBehaviour scores 0.99 only when the
 * combatant has the skill named by m_SkillTag, reports low health and the skill's cooldown status
 * has reached 1; in every other case it scores 0. UpdateAI enables the behaviour, and the next
 * Update casts the skill once and then calls StopAI, so each activation gives a single cast.
 * Initialise writes m_HealAmount into the skill, or disables the behaviour with a warning if no
 * HealSkill_2 is found.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealSelfBehaviour : BaseBehaviour
{
    public string m_SkillTag;
    public int m_SkillLevel;

    /// <summary>
    /// Copied into the skill's m_HealPercentage during Initialise.
    /// </summary>
    public int m_HealAmount = 10;

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        //Check for level override
        m_SkillLevel = Mathf.RoundToInt(DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));
        
        //Support for multiple skills
        if (a_SkillTags == null)
        {
            return;
        }

        // The first tag becomes the skill this behaviour casts and checks cooldown on.
        m_SkillTag = a_SkillTags[0];

        foreach (string skill in a_SkillTags)
        {
            // Every tag is handed to the combatant with the same level and overrides.
            GetComponent<Combatant>().ReceiveSkillTag(skill, m_SkillLevel, a_Overrides);
        }
    }

    public override string[] GetOverrideStrings()
    {
        return new string[0];
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
        
    }

    public override void UpdateAI()
    {
        m_IsEnabled = true;
    }

    public override void StopAI()
    {
        m_IsEnabled = false;
    }

    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        if (a_Combatant.GetSkill(m_SkillTag) != null)
        {
            if (a_Combatant.HasLowHealth())
            {
                if (a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
                {
                    return 0.99f;
                }
                else
                {
                    return 0.0f;
                }
            }
            else
            {
                return 0.0f;
            }
        }

        return 0.0f;
    }

    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Heal Self";
        base.Initialise(a_AIManager);

        HealSkill_2 healSkill = a_AIManager.GetCombatant().GetSkill(m_SkillTag) as HealSkill_2;

        if (healSkill == null)
        {
            Debug.LogWarning("Heal Skill not attached!", gameObject);

            m_IsEnabled = false;
        }
        else
        {
            healSkill.m_HealPercentage = m_HealAmount;
        }
    }

    void Update()
    {
        if (m_IsEnabled && m_AIManager != null)
        {
            m_BlinkCol = Color.green;
            TurnOnBlinking();

            // Cast and stop happen in the same frame, so the skill fires once per activation.
            m_AIManager.GetCombatant().DoSkill(m_SkillTag);
            StopAI();
        }
    }

}
