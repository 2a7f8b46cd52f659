/*
 * Keeps a shared static set of enemies inside burning-footprint zones up to date: layer 21
 * colliders are added when they enter this trigger and removed when they leave it.
 */
using UnityEngine;

public class Player_Perk_FireTrailInstance : MonoBehaviour
{
    protected void OnTriggerEnter(Collider a_Collider)
    {
        // Enemy!
        if (a_Collider.gameObject.layer == 21)
        {
            var script = a_Collider.GetComponent<Combatant>();

            // The contains check prevents duplicates when trail pieces overlap, but leaving any
            // one piece removes the enemy.
            if (!PlayerCombatant.m_Perk_BurningFootprints_EnemiesInBurnZones.Contains(script))
            {
                PlayerCombatant.m_Perk_BurningFootprints_EnemiesInBurnZones.Add(script);
            }
        }
    }

    protected void OnTriggerExit(Collider a_Collider)
    {
        // Enemy!
        if (a_Collider.gameObject.layer == 21)
        {
            var script = a_Collider.GetComponent<Combatant>();

            if (PlayerCombatant.m_Perk_BurningFootprints_EnemiesInBurnZones.Contains(script))
            {
                PlayerCombatant.m_Perk_BurningFootprints_EnemiesInBurnZones.Remove(script);
            }
        }
    }
}
