// The scene table's courtyard social parts: the friends panel and its button, the councils'
// listings and the way out of a council, the chat button, and the town's first-visit hints.
using System.Linq;

public static partial class SceneTable
{
	static SceneObject[] CourtyardSocial()
	{
		return Friends().Concat(Councils()).Concat(TownHints()).ToArray();
	}

	// The friends button (with the badge that counts the friend requests) opens the panel for a
	// registered account. The panel's tabs: the friends (a box each), the council's members, the
	// name of a new friend to ask with "send", and the requests (a box each: accept, remove or
	// block). The panel fetches the friends and requests when the town opens and then hides itself.
	static SceneObject[] Friends()
	{
		string f = "UI Root/CourtyardFriendsGUI", box = "prefab.RequestBox", friend = "prefab.FriendBox";
		return new[]
		{
			O("UI Root/FriendsButton", "BoxCollider", "UIButtonActivate_FriendsButton", "FriendRequestNotifier").L("NGUI")
				.S("UIButtonActivate_FriendsButton.m_Target_NotGuestOption=@" + f, "FriendRequestNotifier.friendsRequestBadge=@UI Root/FriendsButton/Badge"),
			O("UI Root/FriendsButton/Badge"), O("UI Root/FriendsButton/Badge/Count", "UILabel"),
			O("UI Root/CourtyardLobbyManager").S("CourtyardLobbyManager.m_FriendsButton=@UI Root/FriendsButton"),
			O(f).S("CourtyardFriendsGUI.m_FriendsTabLabel=@" + f + "/FriendsTab/Label", "CourtyardFriendsGUI.m_CouncilTabLabel=@" + f + "/CouncilTab/Label",
				"CourtyardFriendsGUI.m_AddFriendsTabLabel=@" + f + "/AddFriendTab/Label", "CourtyardFriendsGUI.m_RequestsTabLabel=@" + f + "/RequestsTab/Label",
				"CourtyardFriendsGUI.m_FriendsParent=@" + f + "/Friends", "CourtyardFriendsGUI.m_CouncilParent=@" + f + "/Council",
				"CourtyardFriendsGUI.m_AddFriendParent=@" + f + "/AddFriend", "CourtyardFriendsGUI.m_RequestsParent=@" + f + "/Requests",
				"CourtyardFriendsGUI.m_SimplePopup=@" + f + "/BlockQuestion", "CourtyardFriendsGUI.m_FriendBoxPrefab=@" + friend,
				"CourtyardFriendsGUI.m_FriendsDraggable=@" + f + "/Friends", "CourtyardFriendsGUI.m_FriendsGrid=@" + f + "/Friends/List",
				"CourtyardFriendsGUI.m_NoFriendsLabel=@" + f + "/Friends/NoFriendsLabel",
				"CourtyardFriendsGUI.m_CouncilDraggable=@" + f + "/Council", "CourtyardFriendsGUI.m_CouncilGrid=@" + f + "/Council/List",
				"CourtyardFriendsGUI.m_NoMembersLabel=@" + f + "/Council/NoMembersLabel",
				"CourtyardFriendsGUI.m_Input=@" + f + "/AddFriend/FriendNameInput", "CourtyardFriendsGUI.m_InformationLabel=@" + f + "/AddFriend/Information",
				"CourtyardFriendsGUI.m_RequestsDraggable=@" + f + "/Requests", "CourtyardFriendsGUI.m_RequestsGrid=@" + f + "/Requests/List",
				"CourtyardFriendsGUI.m_RequestBoxPrefab=@" + box, "CourtyardFriendsGUI.m_NoRequestsLabel=@" + f + "/Requests/NoRequestsLabel"),
			O(f + "/FriendsTab", "UIButtonMessage").S("UIButtonMessage.target=@" + f, "UIButtonMessage.functionName=InitialiseFriendsListUI"),
			O(f + "/CouncilTab", "UIButtonMessage").S("UIButtonMessage.target=@" + f, "UIButtonMessage.functionName=InitialiseCouncilMembersUI"),
			O(f + "/AddFriendTab", "UIButtonMessage").S("UIButtonMessage.target=@" + f, "UIButtonMessage.functionName=InitialiseAddFriendUI"),
			O(f + "/RequestsTab", "UIButtonMessage").S("UIButtonMessage.target=@" + f, "UIButtonMessage.functionName=InitialiseRequestsUI"),
			O(f + "/FriendsTab/Label", "UILabel"), O(f + "/CouncilTab/Label", "UILabel"), O(f + "/AddFriendTab/Label", "UILabel"), O(f + "/RequestsTab/Label", "UILabel"),
			Button(f + "/CloseFriendsButton", f, "Close"),
			O(f + "/Friends", "UIPanel", "UIDraggablePanel").Off(), O(f + "/Friends/List", "UIGrid"), O(f + "/Friends/NoFriendsLabel", "UILabel"),
			O(f + "/Council", "UIPanel", "UIDraggablePanel").Off(), O(f + "/Council/List", "UIGrid"), O(f + "/Council/NoMembersLabel", "UILabel"),
			O(f + "/AddFriend").Off(), O(f + "/AddFriend/FriendNameInput", "UIInput"),
			Button(f + "/AddFriend/SendFriendRequestButton", f, "AddFriend"), O(f + "/AddFriend/Information", "UILabel"),
			O(f + "/Requests", "UIPanel", "UIDraggablePanel").Off(), O(f + "/Requests/List", "UIGrid"), O(f + "/Requests/NoRequestsLabel", "UILabel"),
			// A request: who asks, and accept, remove or block.
			O(box, "SingleRequestBox").S("SingleRequestBox.m_FriendAccountName=@" + box + "/Name"), O(box + "/Name", "UILabel"),
			Button(box + "/AcceptRequestButton", box, "AcceptPressed"), Button(box + "/RemoveRequestButton", box, "RemovePressed"),
			Button(box + "/BlockRequestButton", box, "BlockPressed"),
			// A friend: his account, active hero and pet, whether online and his last activity.
			O(friend, "BoxCollider", "SingleFriendBox").L("NGUI").S("SingleFriendBox.m_CourtyardFriendsGUI=@" + f,
				"SingleFriendBox.m_FriendAccountName=@" + friend + "/Account", "SingleFriendBox.m_ActiveCharName=@" + friend + "/Hero",
				"SingleFriendBox.m_ActiveCharPet=@" + friend + "/Pet", "SingleFriendBox.m_OnlineStatus=@" + friend + "/Online",
				"SingleFriendBox.m_LastActivity=@" + friend + "/LastActivity", "SingleFriendBox.m_RegionIcon=@" + friend + "/Region"),
			O(friend + "/Account", "UILabel"), O(friend + "/Hero", "UILabel"), O(friend + "/Pet", "UILabel"), O(friend + "/Online", "UILabel"),
			O(friend + "/LastActivity", "UILabel"), O(friend + "/Region", "UISprite"),
		}.Concat(QuestionPopup(f + "/BlockQuestion", "BlockYesButton", "BlockNoButton")).ToArray();
	}

	// A council listed to join (a copy of the listing for each; a click joins it), the list's
	// table, and in a council the buttons to leave it (asked first) and to show the chat.
	static SceneObject[] Councils()
	{
		string l = "UI Root/CourtyardLobbyManager", listing = "prefab.CouncilListing";
		return new[]
		{
			O(l).S("CourtyardLobbyManager.m_RoomListingToClone=@" + listing, "CourtyardLobbyManager.m_Table=@" + l + "/Councils/List",
				"CourtyardLobbyManager.m_Draggable=@" + l + "/Councils", "CourtyardLobbyManager.m_SimplePopup=@" + l + "/LeaveQuestion",
				"CourtyardLobbyManager.m_ChatButton=@UI Root/CourtyardNavManager/ChatButton"),
			O(l + "/Councils", "UIPanel", "UIDraggablePanel"), O(l + "/Councils/List", "UITable"),
			O(listing, "BoxCollider", "UIButtonMessage", "MultiplayerRoomListing").L("NGUI").S("UIButtonMessage.target=@" + listing,
				"UIButtonMessage.functionName=OnRoomSelected", "MultiplayerRoomListing.m_RoomNameLabel=@" + listing + "/Name",
				"MultiplayerRoomListing.m_RoomNumPlayersLabel=@" + listing + "/Players", "MultiplayerRoomListing.m_BackgroundSprite=@" + listing + "/Background",
				"MultiplayerRoomListing.m_Manager="),
			O(listing + "/Name", "UILabel"), O(listing + "/Players", "UILabel"), O(listing + "/Background", "UISprite"),
			O("UI Root/CourtyardNavManager").S("CourtyardNavManager.m_LeaveButton=@UI Root/CourtyardNavManager/LeaveCouncilButton",
				"CourtyardNavManager.m_ChatButton=@UI Root/CourtyardNavManager/ChatButton"),
			Button("UI Root/CourtyardNavManager/LeaveCouncilButton", l, "ReturnToLobby"),
			Button("UI Root/CourtyardNavManager/ChatButton", "UI Root/ChatInput", "ShowChatLogButtonPressed"),
			// The chat box shows from the start, and its script holds it as shown (the button's
			// first press hides it).
			O("UI Root/ChatInput").S("ChatMP.m_IsVisible=true"),
		}.Concat(QuestionPopup(l + "/LeaveQuestion", "LeaveYesButton", "LeaveNoButton")).ToArray();
	}

	// The town's first-visit hints, each shown once by its place and closed by its button, and
	// the second quest board's introduction (a dialogue of one panel, whose own start hides its
	// panel and mouse blocker as the town loads; the blocker, in front of the town, takes its clicks
	// while the dialogue shows, and the panel stands in front of it; its button ends it).
	static SceneObject[] TownHints()
	{
		string t = "UI Root/QuickNavTutorial", intro = t + "/QuestBoard2Intro";
		var hints = new[] { ("Greenhaven", "FirstGreenhavenScreen"), ("Merchant", "FirstMerchantScreen"), ("Armoury", "FirstArmouryScreen"),
			("QuestBoard", "FirstQuestBoardScreen"), ("Skills", "FirstSkillsScreen"), ("FirstLoginAfterv2Update", "FirstLoginAfterV2UpdateScreen") };
		return new[]
		{
			O(t).S(hints.Select(h => "QuickNavTutorial.m_" + h.Item1 + "Help=@" + t + "/" + h.Item1 + "Help")
				.Concat(new[] { "QuickNavTutorial.m_QuestBoard2_IntroDialogue=@" + intro }).ToArray()),
			O(intro, "SimpleDialogueManager").S("SimpleDialogueManager.m_arrDialogueWindowSequence[0].m_goDialoguePanel=@" + intro + "/Panel",
				"SimpleDialogueManager.m_arrDialogueWindowSequence[0].m_fActivationDelay=0.5", "SimpleDialogueManager.m_goMouseBlocker=@" + intro + "/MouseBlocker"),
			O(intro + "/MouseBlocker", "BoxCollider").L("NGUI").S("Transform.localPosition=0,0,-1", "BoxCollider.size=4000,4000,1"),
			O(intro + "/Panel").S("Transform.localPosition=0,0,-2"), Button(intro + "/Panel/QuestBoard2IntroNextButton", intro, "NextDialogue"),
		}.Concat(hints.SelectMany(h => new[] { O(t + "/" + h.Item1 + "Help").Off(),
			Button(t + "/" + h.Item1 + "Help/Close" + h.Item1 + "HelpButton", t, "Close" + h.Item2) })).ToArray();
	}
}
