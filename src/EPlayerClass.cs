/// <summary>
/// Playable classes numbered from zero, with COUNT as their number (6) and INVALID at -1.
/// </summary>
public enum EPlayerClass {
	TRICKSTER,
	BRAWLER,
	ICE_MYSTIC,
	REAVER,
    HUNTER,
    RAIN_DANCER,
	COUNT,
	INVALID = -1
};
