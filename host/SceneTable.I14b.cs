// Scene-table data of issue 14 (item data, the raid's later waves, versus rounds, the match scenes).
public static partial class SceneTable
{
	// The item tooltip's panels that compare a hovered weapon or armour with the one worn (two of
	// each: the hovered item and the worn one), as HoverTooltip.InitEqItem fills them.
	static SceneObject[] HoverTooltipPanels(string p)
	{
		return new[]
		{
			O(p).S("HoverTooltip.m_WeaponHovers=@" + p + "/Weapon0,@" + p + "/Weapon1", "HoverTooltip.m_ArmourHovers=@" + p + "/Armour0,@" + p + "/Armour1"),
			O(p + "/Weapon0", "WeaponGUIStats"), O(p + "/Weapon1", "WeaponGUIStats"), O(p + "/Armour0", "ArmourGUIStats"), O(p + "/Armour1", "ArmourGUIStats"),
		};
	}
}
