/// <summary>
/// Helper.InMultiplayerScene scene numbers that stand for every online multiplayer scene.
/// </summary>
public static class MULTIPLAYER_SCENE_ENUM_TYPE
{
	public const int ANY_SCENE = 0;
	public const int ONLINE_SCENE = 0;
}
