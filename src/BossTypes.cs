/// <summary>
/// Bit flags for miniboss, boss and unit, so several can be set in one value.
/// </summary>
[System.Flags]
public enum BossTypes {
	MINIBOSS = (0x1 << 0),
	BOSS = (0x1 << 1),
	UNIT = (0x1 << 2),
};
