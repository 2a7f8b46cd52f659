// The scene table's match lobby and friends panel words: the multiplayer lobby's "bag full" popup
// and the friends panel's tab labels and empty-list label.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] MatchLobby()
	{
		return LobbyFullBag().Concat(FriendsPanelWords()).ToArray();
	}

	// The lobby's "bag full" popup, shown as the lobby opens with the bag full (the lobby shows it as
	// it is and listens to none of its buttons): its title and words and the one button that closes it.
	static SceneObject[] LobbyFullBag()
	{
		string p = "UI Root/QuestMaster/MultiplayerLobby/FullInventoryPopup", ok = p + "/FullInventoryContinueButton";
		return new[]
		{
			O("UI Root/QuestMaster/MultiplayerLobby").S("MultiplayerLobbyManager.m_FullInventPopup=@" + p),
			O(p, "SimplePopupDisplay").Off().S("SimplePopupDisplay.m_Title=@" + p + "/Title", "SimplePopupDisplay.m_Description=@" + p + "/Description",
				"SimplePopupDisplay.m_ButtonText=@" + ok + "/Text", "SimplePopupDisplay.m_CancelButtonText="),
			O(p + "/Title", "UILabel").S("UILabel.text=Inventory Full"),
			O(p + "/Description", "UILabel").S("UILabel.text=Your inventory is full: items won in this match can't be picked up. Sell some at the merchant first."),
			Button(ok, p, "OnAcceptButtonClick"), O(ok + "/Text", "UILabel").S("UILabel.text=Continue"),
		};
	}

	// The friends panel's tabs (the friends' and the requests' are named by the panel itself) and
	// the words shown when no friend is listed.
	static SceneObject[] FriendsPanelWords()
	{
		string f = "UI Root/CourtyardFriendsGUI";
		return new[]
		{
			O(f + "/CouncilTab/Label").S("UILabel.text=Council"),
			O(f + "/AddFriendTab/Label").S("UILabel.text=Add Friend"),
			O(f + "/Friends/NoFriendsLabel").S("UILabel.text=You have no friends yet."),
		};
	}
}
