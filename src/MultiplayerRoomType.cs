/// <summary>
/// Multiplayer room kinds, as Helper.InMultiplayerScene scene numbers: the wave raid (1) and the
/// lobby versus level with towers and creeps (2).
/// </summary>
public static class MultiplayerRoomType
{
	public const int Wave = 1;
	public const int Lobby = 2;
}
