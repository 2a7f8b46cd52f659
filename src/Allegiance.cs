/// <summary>
/// Combatant allegiance numbers, compared with the int m_Allegiance: the player's side (the
/// Greencloaks) is 0 and the enemy side (the Conquerors) is 1.
/// </summary>
public static class Allegiance
{
	public const int Player = 0;
	public const int Greencloak = 0;
	public const int ENEMY = 1;
	public const int ENEMIES = 1;
	public const int Conqueror = 1;
}
