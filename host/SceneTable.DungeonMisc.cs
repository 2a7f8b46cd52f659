// Scene-table data: the levels' path manager, the treasure room's text, the quest board's full-bag
// popup and the tutorial's pet-choice dialogues.
using System.Linq;

public static partial class SceneTable
{
	// The path manager of a level where heroes fight (the tutorial, a quest's levels, the matches), held
	// in the connector's script references, where each AI asks for it (AIManager.SetUpPathManaging); it
	// plans on the scene's walk grid.
	static SceneObject[] PathManager()
	{
		return new[] { O("ScriptReferenceConnector").S("ScriptReferenceConnector.m_ScriptReferences=@PathManager:PathManagerComponent"),
			O("PathManager", "PathManagerComponent") };
	}

	// The text that tells of the treasure room found (TreasureRoomHelper shows it as it is).
	static SceneObject TreasureRoomFoundText()
	{
		return O("UI Root/TreasureRoomFound/Label").S("UILabel.text=Treasure Room Found!");
	}

	// The quest board's "bag full" popup, shown by a sign's "Begin Quest" when the bag is full
	// (QuestGUI shows it as it is): its title and words, "continue" (the quest begins) and "cancel".
	static SceneObject[] QuestBoardFullBag(string root)
	{
		string p = root + "/FullInventoryPopup", board = root + "/QuestMasterGUI";
		return Enumerable.Range(0, 4).Select(i => O(board + "/QuestSign" + i).S("QuestGUI.m_FullInventPopup=@" + p))
			.Concat(QuestionPopup(p, "FullInventoryContinueButton", "FullInventoryCancelButton"))
			.Concat(new[]
			{
				O(p + "/Title").S("UILabel.text=Inventory Full"),
				O(p + "/Description").S("UILabel.text=Your inventory is full: items found on this quest can't be picked up. Sell some at the merchant first."),
				O(p + "/FullInventoryContinueButton/Text").S("UILabel.text=Continue"),
				O(p + "/FullInventoryCancelButton/Text").S("UILabel.text=Cancel"),
			}).ToArray();
	}

	// The tutorial's second part of the talk after the spirit animal is chosen, one for each animal:
	// Olvan Lenori's, as the first and third parts are, each its own tree's owner (the code never
	// plays them, and no tree of theirs is in Resources/Tutorial).
	static SceneObject[] TutorialPetDialogues()
	{
		string[] pets = { "Fox", "Tiger", "Penguin", "Dragon" };
		return pets.Select(pet => O("Dialogues/AfterChoosingPart2" + pet, "adv_NonPlayerCharacter", "adv_DialogueTree").S("adv_NonPlayerCharacter.m_CharacterID=OlvanLenori",
				"adv_NonPlayerCharacter.m_DialogueTree=@Dialogues/AfterChoosingPart2" + pet, "adv_DialogueTree.m_Owner=@Dialogues/AfterChoosingPart2" + pet))
			.Concat(new[] { O("TutorialManager").S(pets.Select(pet => "TutorialManager.m_AfterChoosingSpiritAnimalDialoguePart2" + pet + "=@Dialogues/AfterChoosingPart2" + pet).ToArray()) })
			.ToArray();
	}
}
