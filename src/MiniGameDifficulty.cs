/// <summary>
/// Three mini-game difficulties, numbered 0 to 2 from Easy to Hard.
/// </summary>
public enum MiniGameDifficulty {
	Easy,
	Medium,
	Hard
}
