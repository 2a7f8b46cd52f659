/*
 * Bit flags for quest series, one bit each, so both can be set in one value.
 */
using System;

[Flags]
public enum QuestSeries
{
	Series1 = (1 << 0),
	Series2 = (1 << 1),
}
