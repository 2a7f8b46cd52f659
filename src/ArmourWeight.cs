/// <summary>
/// Two armour weights, with COUNT as the number of real values (2).
/// </summary>
public enum ArmourWeight {
	LIGHT,
	HEAVY,
	COUNT
};
