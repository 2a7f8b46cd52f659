// The scene table's courtyard places: the way back from a place, the map, the hero
// and his pet in the town, the armoury and the skills screens.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] CourtyardPlaces()
	{
		const string p = "prefab.NetworkPlayer", map = "CourtyardMapManager", mainMenu = "UI Root/CourtyardNavManager/MainMenuButton",
			leave = "UI Root/CourtyardNavManager/LeaveCouncilButton";
		// Where each place stands in the town: the map walks the hero to it.
		string[] places = { "Armoury=12,0,10", "Merchant=-12,0,10", "TopLair=-14,0,16", "Quests=0,0,16", "Quests2=6,0,16", "Skills=12,0,-10", "Lair=-12,0,-10" };
		return new[]
		{
			// The hero asks it whether a dialogue is open before he takes the pointer's orders.
			O("adv_DialogueManager", "adv_DialogueManager"),
			// He walks at the heroes' speed. His PetManager is the pet his paper doll loads, which it loads
			// outside the town only: here he has none (a bare one would run with no fighter or detection).
			O(p + "/Player").S("PlayerCombatant.m_PetManager=", "PlayerCombatant.m_MoveSpeed=3.5"),
			// The camera follows the hero from above and behind; the map's tween moves it up to the
			// town's overview and back.
			O("Main Camera", "scrFollower_TransformOffset", "TweenTransform").S("Transform.eulerAngles=55,0,0", "scrFollower_TransformOffset.offset=0,12,-8.5",
				"TweenTransform.duration=1"),
			O("MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_CameraFollowTransform=@Main Camera"),
			// The ground the hero walks on, and its walk grid.
			O("Ground", "BoxCollider").L("Ground").S("BoxCollider.center=0,-0.5,0", "BoxCollider.size=40,1,40"),
			O("PathGrid", "PathGridComponent").S("Transform.position=-20,0,-20", "PathGridComponent.m_numberOfRows=40", "PathGridComponent.m_numberOfColumns=40"),
			O(map).S(new[] { "CourtyardMapManager.m_MainCamera=@Main Camera", "CourtyardMapManager.m_PlayerFollow=@Main Camera",
				"CourtyardMapManager.m_TransformTween=@Main Camera", "CourtyardMapManager.m_MapButtonLabel=@UI Root/MapButton/Label",
				"CourtyardMapManager.m_MapPosition=@" + map + "/Overview", "CourtyardMapManager.m_iPhone4MapPosition=@" + map + "/Overview",
				"CourtyardMapManager.m_iPadMapPosition=@" + map + "/Overview", "CourtyardMapManager.m_ButtonsToDisable=@" + mainMenu + ",@" + leave }
				.Concat(places.Select(l => "CourtyardMapManager.m_" + l.Split('=')[0] + "Location=@" + map + "/" + l.Split('=')[0])).ToArray()),
			// The overview: high above the town, looking down on it.
			O(map + "/Overview").S("Transform.position=0,40,-12", "Transform.eulerAngles=75,0,0"),
			Button("UI Root/MapButton", map, "ToggleMap"), O("UI Root/MapButton/Label", "UILabel").S("UILabel.text=MAP"),
			// While the map shows (and during the town's opening pan) the main menu button and the council's
			// leave are greyed and their colliders off, so the town can't be left in map mode.
			O(mainMenu, "UISprite", "UIImageButton", "BoxCollider").S("UIImageButton.target=@" + mainMenu),
			O(leave, "UISprite", "UIImageButton", "BoxCollider").S("UIImageButton.target=@" + leave),
			O("UI Root/CourtyardNavManager").S("CourtyardNavManager.m_ArmouryCam=@UI Root/Armoury", "CourtyardNavManager.m_SkillsCam=@UI Root/Skills"),
		}.Concat(places.Select(l => O(map + "/" + l.Split('=')[0]).S("Transform.position=" + l.Split('=')[1]))).Concat(Armoury("UI Root/Armoury")).Concat(Skills("UI Root/Skills")).ToArray();
	}

	// The armoury (CourtyardNavManager.m_ArmouryCam): the bag's equipment in a list (a tile made from
	// its template for each), a slot for each piece the hero wears, his stats, and the popup whose
	// button equips the chosen item. The list is listed before its manager, so it lays out its tiles
	// before the manager fills them.
	static SceneObject[] Armoury(string a)
	{
		string tile = "prefab.ArmouryItem";
		EquipmentSlot[] worn = { EquipmentSlot.WEAPON, EquipmentSlot.HANDS, EquipmentSlot.FEET, EquipmentSlot.CHEST, EquipmentSlot.LEGS,
			EquipmentSlot.CAPE, EquipmentSlot.ANIMAL, EquipmentSlot.RANGED_WEAPON, EquipmentSlot.TALISMAN };
		return new[]
		{
			O(a).Off(),
			O(a + "/Items", "UIPanel", "UIDraggablePanel"),
			O(a + "/Items/List", "UIItemListGUI").S("UIItemListGUI.template=@" + tile, "UIItemListGUI.maxColumns=1"),
			O(tile, "BoxCollider", "UIItemSlotGUI").L("NGUI").S("UIItemSlotGUI.background=@" + tile + "/Background:UISprite", "UIItemSlotGUI.label=@" + tile + "/Name"),
			O(tile + "/Background", "UISprite"), O(tile + "/Name", "UILabel"),
			O(a + "/ItemListManager", "ArmouryItemListManager").S("ArmouryItemListManager.m_PopupDisplay=@" + a + "/EquipPopup",
				"ArmouryItemListManager.m_ItemList=@" + a + "/Items/List", "ArmouryItemListManager.m_DraggablePanel=@" + a + "/Items",
				"ArmouryItemListManager.m_StatsWindow=@" + a + "/Stats",
				"ArmouryItemListManager.m_EquipmentSlots=" + string.Join(",", worn.Select(w => "@" + a + "/Slots/" + w))),
			O(a + "/Stats", "ArmouryStatsWindow"),
			O(a + "/EquipPopup", "PopupDisplay").Off().S("PopupDisplay.m_ButtonText=@" + a + "/EquipPopup/EquipButton/Text"),
			Button(a + "/EquipPopup/EquipButton", a + "/EquipPopup", "OnAcceptButtonClick"), O(a + "/EquipPopup/EquipButton/Text", "UILabel"),
			Button(a + "/EquipPopup/CloseButton", a + "/EquipPopup", "OnCancelButtonClick"),
		}.Concat(worn.SelectMany(w => new[]
		{
			O(a + "/Slots/" + w, "BoxCollider", "UIEquipmentSlotGUI").L("NGUI").S("UIEquipmentSlotGUI.slot=" + w,
				"UIEquipmentSlotGUI.background=@" + a + "/Slots/" + w + "/Background:UISprite", "UIEquipmentSlotGUI.label=@" + a + "/Slots/" + w + "/Name"),
			O(a + "/Slots/" + w + "/Background", "UISprite"), O(a + "/Slots/" + w + "/Name", "UILabel"),
		})).ToArray();
	}

	// The skills (CourtyardNavManager.m_SkillsCam): a slot for each kind of skill the hero equips
	// (a click on one lists his skills of that kind), the list (a tile made from its template for
	// each skill), and the skills of the database (SkillRewardsManager, on the screen, woken first).
	static SceneObject[] Skills(string k)
	{
		string tile = "prefab.SkillItem";
		DatabaseSkill.SkillType[] kinds = { DatabaseSkill.SkillType.OFFENSIVE, DatabaseSkill.SkillType.DEFENSIVE, DatabaseSkill.SkillType.POTION, DatabaseSkill.SkillType.ANIMAL };
		return new[]
		{
			O(k, "SkillRewardsManager").Off(),
			O(k + "/Manager", "SkillGUIListManager").S("SkillGUIListManager.m_SkillListGUI=@" + k + "/List/Skills", "SkillGUIListManager.m_DraggablePanel=@" + k + "/List",
				"SkillGUIListManager.m_LeftSlots=" + string.Join(",", kinds.Select(s => "@" + k + "/Slots/" + s))),
			O(k + "/List", "UIPanel", "UIDraggablePanel"),
			O(k + "/List/Skills", "UISkillListGUI").S("UISkillListGUI.template=@" + tile, "UISkillListGUI.m_SkillGuiManager=@" + k + "/Manager"),
			// Its background is a texture (a sprite background takes the sprite of the art's textures).
			O(tile, "BoxCollider", "UISkillSlotGUI").L("NGUI").S("UISkillSlotGUI.background=@" + tile + "/Background:UITexture", "UISkillSlotGUI.label=@" + tile + "/Name"),
			O(tile + "/Background", "UITexture"), O(tile + "/Name", "UILabel"),
		}.Concat(kinds.SelectMany(s => new[]
		{
			O(k + "/Slots/" + s, "BoxCollider", "UIEquippedSkillGUI").L("NGUI").S("UIEquippedSkillGUI.slot=" + s,
				"UIEquippedSkillGUI.m_SkillGUIManager=@" + k + "/Manager", "UIEquippedSkillGUI.label=@" + k + "/Slots/" + s + "/Name"),
			O(k + "/Slots/" + s + "/Name", "UILabel"),
		})).ToArray();
	}
}
