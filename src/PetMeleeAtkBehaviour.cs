using UnityEngine;

public class PetMeleeAtkBehaviour : MeleeAtkBehaviour
{
    /// <summary>
    /// Returns only 0 or 1: the pet fights only within its leash of the owner.
    /// </summary>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        float chance = 0f;
        //Make sure we have the pet AI component
        PetManager petManager = m_AIManager as PetManager;

        if (petManager != null) //If this is pet
        {
            Combatant playercombatant = petManager.m_PetOwner;

            if (petManager.m_IsDead)
            {
                chance = 0f;
            }
            else
            {
                //Get the distance between the pet and the player
                float distToPlayer = petManager.DistToPlayer();

                //If pet is too far,then don't do combat
                if (distToPlayer > petManager.m_CombatPlayerRange + 0.5f )
                {
                    chance = 0f;
                }
                //If player is in combat we attack
                else if (playercombatant.InCombat || a_AIDetection.GetEnemyDetected())
                {
                    //Very far,then don't do anything
                    if (distToPlayer > petManager.m_CombatPlayerRange)
                    {
                        chance = 0f;
                    }
                    else if (a_AIDetection.CurrentEnemy != null && a_AIDetection.CurrentEnemy.IsDead() == false)
                    {
                        chance = 1f;
                    }
                    else
                    {
                        chance = 0f;
                    }
                }
                //Player is not in combat
                else
                {
                    //Just checking if we detect an enemy and player IS close (in the condition specified the spacing between no fight vs fight)
                    //Used for pre emptive fight
                    if (!a_AIDetection.GetEnemyDetected() || distToPlayer > petManager.m_NoCombatPlayerRange)
                    {
                        chance = 0;
                    }
                        // The pet fights before owner if set
                    else if (a_AIDetection.GetEnemyDetected() && petManager.m_FightBeforeOwnerIsInCombat)
                    {
                        chance = 1;
                    }

                }
            }
        }

        //If we can proceed with the melee behaviour
        //i.e pre emptive start or player in combat
        if (chance == 1)
        {
            // Target is set only when the behaviour will run.
            m_Target = a_AIDetection.CurrentEnemy;
        }

        return chance;
    }
}
