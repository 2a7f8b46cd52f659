/*
 * Combatant subclass that adds no behaviour of its own.
 */
using UnityEngine;

public class JungleCombatant : Combatant
{
	public JungleCombatant()
	{
	
	}
}
