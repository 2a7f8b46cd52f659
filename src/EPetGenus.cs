/// <summary>
/// Pet genera numbered from zero, with COUNT as their number (8) and INVALID at -1 outside that
/// range.
/// </summary>
public enum EPetGenus {
	URSINE,
	AVIAN,
	FELINE,
	CANINE,
	EQUINE,
	POLECAT,
	LIZARD,
    PENGUIN,

	COUNT,
	INVALID = -1
};
