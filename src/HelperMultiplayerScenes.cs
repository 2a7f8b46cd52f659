/// <summary>
/// Scene numbers for Helper.InMultiplayerScene: 0 is any multiplayer scene, 1 the wave raid
/// (Multiplayer01) and 2 the team versus level (Multiplayer03).
/// </summary>
public partial class Helper
{
	public static class MultiplayerSceneType
	{
		public const int Any = 0;
		public const int Raid = 1;
		public const int PvP = 2;
	}

	/// <summary>
	/// Both ask whether this is a multiplayer scene of any kind.
	/// </summary>
	public static class MultiPlayer
	{
		public const int GLOBAL = 0;
		public const int GAMEPLAY_AI = 0;
	}

	/// <summary>
	/// Multiplayer modes of the team versus level, where gestures are free and dead players are
	/// shown on the room's health bars.
	/// </summary>
	public enum GameMode
	{
		MMORPG = 2,
		DEADZONE = 2,
	}
}
