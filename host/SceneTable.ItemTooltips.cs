// Scene-table data: the item tooltip of the levels where the hero fights (the dungeon, the treasure
// room, the match levels), as the courtyard's: its corner anchors and the panels that compare a
// hovered weapon or armour with the one worn (a reward tile of the win screens shows it); and the
// raid's list of a wave's rewards, which the menu between waves fills with a tile for each.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] ItemTooltip()
	{
		return Tooltip("UI Root/HoverTooltip").Concat(HoverTooltipPanels("UI Root/HoverTooltip")).ToArray();
	}

	static SceneObject[] RaidRewards()
	{
		const string list = "UI Root/InterWaveMenu/Rewards";
		return new[]
		{
			O("UI Root/InterWaveMenu").S("MultiplayerWinMenu.m_Draggable=@" + list, "MultiplayerWinMenu.m_Grid=@" + list + "/Grid"),
			O(list, "UIPanel", "UIDraggablePanel"), O(list + "/Grid", "UIGrid"),
		};
	}
}
