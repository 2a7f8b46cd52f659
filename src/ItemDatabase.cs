/// <summary>
/// Item lookups shared by the equipment code.
/// </summary>
public static class ItemDatabase
{
	/// <summary>
	/// Body slots of the equipped-items array. The array is also read by EquipmentSlot value
	/// (weapon 0, chest 4, ranged weapon 9), so each body slot shares its number with the
	/// EquipmentSlot it holds, and COUNT with EquipmentSlot.COUNT; the numbers are the saved
	/// positions in the equipment JSON.
	/// </summary>
	public enum EquipmentBodySlot
	{
		Weapon		= (int)EquipmentSlot.WEAPON,
		Hat			= (int)EquipmentSlot.NULL1,
		Feet		= (int)EquipmentSlot.FEET,
		Body		= (int)EquipmentSlot.CHEST,
		Legs		= (int)EquipmentSlot.LEGS,
		Back		= (int)EquipmentSlot.CAPE,
		Face		= (int)EquipmentSlot.NULL,
		Shoulders	= (int)EquipmentSlot.RANGED_WEAPON,
		Accessory	= (int)EquipmentSlot.TALISMAN,
		COUNT		= (int)EquipmentSlot.COUNT
	}
}
