/// <summary>
/// Formatted names in the same positions as WeaponClass, eight values plus COUNT.
/// </summary>
public enum WeaponClassFormattedString {
	Sword,
	Dagger,
	Stave,
	Mace,
	Polearm,
	Axe,
	Bow,
	Crossbow,
	
	COUNT
}
