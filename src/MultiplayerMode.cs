/// <summary>
/// Versus modes, as Helper.InMultiplayerScene scene numbers: the dungeon is the wave raid run by
/// MultiplayerRoomManager (1); free-for-all and island are the team versus level run by
/// MultiplayerRoomManager_Base (2).
/// </summary>
public static class MultiplayerMode
{
	public const int VS_DUNGEON = 1;
	public const int VS_FFA = 2;
	public const int VS_ISLAND = 2;
}
