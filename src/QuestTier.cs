/*
 * Five quest tiers as single bits from 1 to 16, so tiers can be combined into one mask.
 */
using System;

[Flags]
public enum QuestTier
{
	Tier1 = (1 << 0),
	Tier2 = (1 << 1),
	Tier3 = (1 << 2),
	Tier4 = (1 << 3),
	Tier5 = (1 << 4),
}
