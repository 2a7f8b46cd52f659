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

	// The quest board's "not enough coins" panel, beside its quest popup (which closes a frame after
	// showing it), as the merchant's is beside his item popup.
	static SceneObject[] QuestBoardNotEnoughCoins(string root)
	{
		string popup = root + "/QuestPopup", poor = root + "/NotEnoughCoins";
		return new[]
		{
			O(popup).S("PopupDisplay.m_NotEnoughQuestPanel=@" + poor, "PopupDisplay.m_NotEnoughGoldParent=@" + poor + "/Gold",
				"PopupDisplay.m_NotEnoughTokensParent=@" + poor + "/Tokens"),
			O(poor, "UIPanel").Off(), O(poor + "/Gold"), O(poor + "/Tokens"),
		};
	}

	// A match's room manager opens a friends list only from a button neither match scene holds:
	// the scene leaves its reference unset (a list made for it would have no slots or labels).
	static SceneObject NoFriendsList(string manager)
	{
		return O("MultiplayerRoomManager").S(manager + ".m_FriendsListGUI=");
	}
}
