/// <summary>
/// Multiplayer arenas by Helper.InMultiplayerScene scene number; the normal arena is the wave
/// raid dungeon with its force fields.
/// </summary>
public enum MultiplayerArena
{
	Normal = 1,
}
