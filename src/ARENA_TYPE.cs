/// <summary>
/// Multiplayer arena layouts, as Helper.InMultiplayerScene scene numbers: the horizontal split is
/// the wave raid's sectioned arena (1), the vertical split the team versus level (2).
/// </summary>
public static class ARENA_TYPE
{
	public const int HSPLITSCREEN = 1;
	public const int VSPLITSCREEN = 2;
}
