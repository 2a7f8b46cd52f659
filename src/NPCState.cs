/// <summary>
/// States an NPC can be in, from loading and idling to wandering, attacking a target or fleeing
/// from one.
/// </summary>
public enum NPCState
{
	Loading,
	Idle,
	Wandering,
	AttackingTarget,
	FleeingFromTarget
}
