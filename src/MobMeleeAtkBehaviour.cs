using UnityEngine;
using SimpleAI;

/// <summary>
/// MobMelee Behaviour that can be added to a character, derived from MeleeAtkBehaviour.
/// </summary>
public class MobMeleeAtkBehaviour : MeleeAtkBehaviour
{
    /// <summary>
    /// The order of the checks matters. Death comes first, then having nothing to fight. A running
    /// behaviour or a recent attacker forces a chance of 1. Only otherwise is the decaying chance
    /// used.
    /// </summary>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        float chance = 0.0f;

        if (m_AIManager != null)
        {
            // Mob is dead,do not do anything
            if (m_AIManager.m_IsDead == true)
            {
                chance = 0.0f;
            }
            else if (a_AIDetection.GetEnemyDetected() == false && m_AIManager.m_LastAttackedBy == null)
            {
                chance = 0.0f;
            }
            else if (m_IsEnabled == true || m_AIManager.m_LastAttackedBy != null)
            {
                chance = 1.0f;
            }
            else
            {
                chance = GetVariableChanceToAttack();
            }
        }

        // Assign target
        if (chance > 0.0f)
        {
            // The target is taken from detection whenever the chance is above zero. It can be null
            // when only m_LastAttackedBy made the chance positive, but Update falls back to that
            // attacker.
            m_Target = a_AIDetection.CurrentEnemy;
        }

        return chance;
    }
}
