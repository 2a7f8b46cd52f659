/// <summary>
/// Paper-doll slots of the armour pieces that have no 2D icon, numbered as the EquipmentSlot the
/// item's slot is stored as (head at position 1, hands 2, feet 3).
/// </summary>
public enum PaperDollSlotID
{
	HEAD = 1,
	GAUNTLETS = 2,
	BOOTS = 3,
}
