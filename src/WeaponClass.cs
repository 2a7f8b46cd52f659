/// <summary>
/// Weapon classes from sword to crossbow, with COUNT as their number (8).
/// </summary>
public enum WeaponClass {
	SWORD,
	DAGGER,
	STAFF,
	MACE,
	SPEAR,
	AXE,
	BOW,
	CROSSBOW,
	
	COUNT
};
