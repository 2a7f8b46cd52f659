/*
 * Melee behaviour that keeps MeleeAtkBehaviour's attack logic, setting its name and a 1 second
 * m_MeleeTime after base initialisation and replacing how its chance is scored.
 */
using UnityEngine;
using SampleClassLibrary;

/// <summary>
/// Basic attack behaviour.
/// Attacks enemy when within range continuously until the enemy is dead or out of range.
/// </summary>
public class RhinoHornAttackBehaviour : MeleeAtkBehaviour
{
	public override void Initialise(AIManager a_AIManager)
	{
		base.Initialise(a_AIManager);
		m_BehaviourName = "Rhino Horn Melee Attack";

		m_MeleeTime = 1.0f;
	}
	
	/// <summary>
	/// Scores 0 without a manager, when dead, or when no enemy is detected and nothing has attacked
	/// it. Scores 1 when already enabled or when attacked while wandering, and the inherited
	/// variable chance otherwise. Any positive score also stores detection's current enemy as the
	/// target.
	/// </summary>
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
        float chance = 0f;
        if (m_AIManager != null)
        {
            if (m_AIManager.m_IsDead)
            {
                chance = 0f;
            }
            else if (!a_AIDetection.GetEnemyDetected() && m_AIManager.m_LastAttackedBy == null)
            {
                chance = 0f;
            }
            else
            {
                bool canAttack = false;
                if (m_AIManager.m_ActiveBehaviour != null)
                {
                    if (m_AIManager.m_ActiveBehaviour is WanderBehaviour)
                    {
                        canAttack = true;
                    }
                }

                if (m_IsEnabled || ( m_AIManager.m_LastAttackedBy != null && canAttack))
                {
                    chance = 1f;
                }
                else
                {
                    chance = GetVariableChanceToAttack();
                }
            }
        }

        if (chance > 0)
        {
            m_Target = a_AIDetection.CurrentEnemy;
        }

		return chance;
    }
}
