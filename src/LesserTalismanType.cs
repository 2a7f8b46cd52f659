/// <summary>
/// Eight kinds of lesser talisman effect, with Base as the ninth value.
/// </summary>
public enum LesserTalismanType {
	Wave,
	Burst,
	Fury,
	Heal,
	Regen,
	Speed,
	Slow,
	Beam,
	Base
}
