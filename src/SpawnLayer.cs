/*
 * Bit flags, one for each kind of spawned thing from bosses to triggers, so one mask can select
 * several layers. None is zero, and the highest bit, PassiveTrigger, is 2048.
 */
using System;

[Flags]
public enum SpawnLayer
{
	None = 0,
	
	Boss = (0x1 << 0),
	MiniBoss = (0x1 << 1),
	Enemy = (0x1 << 2),

	CollectableNatural = (0x1 << 3),
	CollectableUnnatural = (0x1 << 4),

	Chest = (0x1 << 5),
	
	QuestSpecial = (0x1 << 6),
	QuestInteractive = (0x1 << 7),
	
	FlavourObject = (0x1 << 8),
	Transition = (0x1 << 9),

	GenericTrigger	= (0x1 << 10),
	PassiveTrigger	= (0x1 << 11),
}
