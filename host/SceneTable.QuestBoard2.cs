// The town's second quest board (CourtyardNavManager.m_QuestMaster2Cam): its button beside the first
// board's, and its screen built as the first board's is, a QuestMasterGUI of the second series with
// its quest signs, popup and full-bag popup, and the selector that its opening sets to the solo quests
// (m_refQM2AutoSelectSoloScript). The town has one multiplayer lobby, the first board's.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] QuestBoard2()
	{
		string root = "UI Root/QuestMaster2", nav = "UI Root/CourtyardNavManager", s = root + "/SoloOrMultiplayer";
		return QuestBoard(root).Concat(QuestBoardNotEnoughCoins(root)).Concat(QuestBoardFullBag(root)).Concat(new[]
		{
			O(root + "/QuestMasterGUI").S("QuestMasterGUI.m_QuestSeries=Series2"),
			O(nav).S("CourtyardNavManager.m_QuestMaster2Cam=@" + root, "CourtyardNavManager.m_refQM2AutoSelectSoloScript=@" + s),
			Button(nav + "/QuestMaster2Button", nav, "SwitchToQuestMaster2"),
			O(s, "QuestMultiplayerSelector").S("QuestMultiplayerSelector.m_QuestsParent=@" + s + "/Quests",
				"QuestMultiplayerSelector.m_MultiplayerLobbyManager=@UI Root/QuestMaster/MultiplayerLobby",
				"QuestMultiplayerSelector.m_QuestsSprite=@" + s + "/QuestsTab", "QuestMultiplayerSelector.m_MultiplayerSprite=@" + s + "/MultiplayerTab",
				"QuestMultiplayerSelector.m_SingleMultiGroup=@" + s + "/Choices"),
			O(s + "/Quests"), O(s + "/Choices"),
			O(s + "/QuestsTab", "UISprite", "UIImageButton", "UIButtonMessage").L("NGUI").S("UIImageButton.target=@" + s + "/QuestsTab",
				"UIImageButton.normalSprite=TabQuests", "UIImageButton.hoverSprite=TabQuestsHover", "UIImageButton.pressedSprite=TabQuestsHit",
				"UIButtonMessage.target=@" + s, "UIButtonMessage.functionName=QuestsPressed"),
			O(s + "/MultiplayerTab", "UISprite", "UIImageButton").L("NGUI").S("UIImageButton.target=@" + s + "/MultiplayerTab",
				"UIImageButton.normalSprite=TabMultiplayer", "UIImageButton.hoverSprite=TabMultiplayerHover", "UIImageButton.pressedSprite=TabMultiplayerHit"),
		}).ToArray();
	}
}
