// The scene table's data for the pet's lair (scPetLair), added to its scene in SceneTable.Scenes.cs:
// the furniture mode (the list of the hero's furniture, the floor the pieces are placed on), the
// first-visit hints and the room's own labels; and the furniture pieces' 3D assets.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] LairParts()
	{
		const string list = "UI Root/FurnitureButtons/FurnitureList", button = "prefab.FurnitureButton";
		return Scene(
			// The gold and tokens of the hero, each on its own label; the furniture's gold label
			// (shown in furniture mode) is another.
			O("PetMiniGameManager").S("PetMiniGameManager.m_GoldLabel=@UI Root/GoldLabel", "PetMiniGameManager.m_TokensLabel=@UI Root/TokensLabel",
				// Furniture mode: the room's camera rises to look down on the floor; the list of the
				// hero's furniture shows, its grid taking a button for each piece.
				"LairCustomiser.m_3DCamera=@Main Camera", "LairCustomiser.m_FurnitureButtons=@UI Root/FurnitureButtons",
				"LairCustomiser.m_FurnitureDragList=@" + list, "LairCustomiser.m_UIGrid=@" + list + "/Grid",
				"LairCustomiser.m_DraggablePanel=@" + list, "LairCustomiser.m_FurnitureButtonPrefab=@" + button,
				"LairCustomiser.m_NoFurnitureLabel=@UI Root/FurnitureButtons/NoFurnitureLabel"),
			O("UI Root/GoldLabel", "UILabel"), O("UI Root/TokensLabel", "UILabel"),
			O("UI Root/FurnitureButtons"),
			// Shown in furniture mode when the hero has no furniture.
			O("UI Root/FurnitureButtons/NoFurnitureLabel", "UILabel").Off().S("UILabel.text=You have no furniture yet. Buy some from the merchant!"),
			O(list, "UIPanel", "UIDraggablePanel", "LairFurnitureSelectList").S("LairFurnitureSelectList.m_LairCustomiser=@PetMiniGameManager",
				"LairFurnitureSelectList.m_DraggablePanel=@" + list, "LairFurnitureSelectList.m_Grid=@" + list + "/Grid",
				"LairFurnitureSelectList.m_FurnitureButtonPrefab=@" + button),
			O(list + "/Grid", "UIGrid"),
			// A piece's button: its icon, name, size and the banner of a piece already placed; a
			// press on it (the mouse held) takes the piece to the pointer, and hovering shows its tooltip.
			O(button, "BoxCollider", "UIButtonMessage", "FurnitureButtonDisplay").L("NGUI").S("UIButtonMessage.functionName=Pressed",
				"UIButtonMessage.trigger=OnPress", "FurnitureButtonDisplay.m_FurnitureIcon=@" + button + "/Icon",
				"FurnitureButtonDisplay.m_FurnitureName=@" + button + "/Name", "FurnitureButtonDisplay.m_FurnitureSize=@" + button + "/Size",
				"FurnitureButtonDisplay.m_BannerGroup=@" + button + "/Banner"),
			O(button + "/Icon", "UITexture"), O(button + "/Name", "UILabel"), O(button + "/Size", "UILabel"), O(button + "/Banner").Off(),
			Tooltip("UI Root/HoverTooltip"), HoverTooltipPanels("UI Root/HoverTooltip"),
			// The floor the pieces stand on (the pointer's ray finds it on the Ground layer).
			O("Floor", "BoxCollider").L("Ground").S("BoxCollider.center=1,-0.5,3", "BoxCollider.size=14,1,10"),
			// The first-visit hints, each shown once by the code and closed with its button.
			O("LairTutorial").S("LairTutorial.m_PetLairHelp=@UI Root/PetLairHelp", "LairTutorial.m_GoldLairHelp=@UI Root/GoldLairHelp"),
			O("UI Root/PetLairHelp").Off(), Button("UI Root/PetLairHelp/CloseLairHelpButton", "LairTutorial", "CloseLairHelp"),
			O("UI Root/GoldLairHelp").Off(), Button("UI Root/GoldLairHelp/CloseGoldHelpButton", "LairTutorial", "CloseGoldHelp"));
	}

	// The tooltip an item shows while the pointer is over it: placed by the UI camera beside the
	// pointer, at the corner of its layout (one for each kind of tooltip) toward the screen's centre.
	static SceneObject[] Tooltip(string path)
	{
		string[] layouts = { "m_WeaponAnchors", "m_ArmourAnchors", "m_GeneralItemAnchors", "m_SkillAnchors", "m_SingleWeaponAnchors", "m_SingleArmourAnchors" },
			corners = { "m_TopLeft", "m_TopRight", "m_BottomLeft", "m_BottomRight" };
		return new[] { O(path, "HoverTooltip").S(layouts.SelectMany(l => corners.Select(c => "HoverTooltip." + l + "." + c + "=@" + path + "/" + l + "/" + c))
				.Append("HoverTooltip.uiCamera=@UI Root/Camera").ToArray()) }
			.Concat(layouts.SelectMany(l => corners.Select(c => O(path + "/" + l + "/" + c)))).ToArray();
	}

	// A piece of furniture (its item's 3D asset): the piece the customiser places on the floor (a
	// click finds it by its collider) with the sparkles it shows while it holds gold.
	static SceneObject[] Furniture()
	{
		return new[]
		{
			O("", "MeshRenderer", "BoxCollider", "SingleFurniture").S("BoxCollider.center=0,0.5,0",
				"SingleFurniture.m_Sparklies=@particle-GoldSparklies", "SingleFurniture.m_GoldAmountText="),
			O("particle-GoldSparklies", "ParticleSystem").Off(),
		};
	}
}
