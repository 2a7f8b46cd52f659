/*
 * Combatant subclass that adds nothing to its base class.
 */
using UnityEngine;

public class RedcloakCombatant : Combatant
{
    
}
