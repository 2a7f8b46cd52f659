/*
 * Chooses between two breath skills for a behaviour whose running logic comes from
 * ElephantDunkBehaviour; only the name and the chance scoring are its own.
 */
using SampleClassLibrary;
using System;


using UnityEngine;
/// <summary>
/// Behaviour for Salamander breath skill.
/// </summary>
public class SalamanderBreath1Behaviour : ElephantDunkBehaviour
{
    public override void Initialise(AIManager a_AIManager)
    {
        base.Initialise(a_AIManager);
        m_BehaviourName = "Salamander Breath 1";
    }

    private string[] m_PossibleSkillTags = new string[] { "#salabreath", "#salabreath2" };
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        if (m_IsEnabled)
        {
            return 1f;
        }

        if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() && AllSkillsOffCooldown(a_Combatant))
        {
            // Integer Random.Range excludes the upper bound, giving index 0 or 1. Each evaluation
            // that returns 0.4 may switch which breath skill the inherited logic uses.
            m_SkillTag = m_PossibleSkillTags[UnityEngine.Random.Range(0, m_PossibleSkillTags.Length)];
            return 0.4f;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Both skills must report a cooldown status of at least 1; one still cooling down blocks the
    /// behaviour.
    /// </summary>
    private bool AllSkillsOffCooldown(Combatant a_Combatant)
    {
        foreach (string skill in m_PossibleSkillTags)
        {
            if (a_Combatant.GetSkill(skill).GetCooldownStatus() < 1.0f)
            {
                return false;
            }
        }

        return true;
    }
}
