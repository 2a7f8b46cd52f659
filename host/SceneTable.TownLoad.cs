// The scene table's town loading covers: the hero loading blocker, which the code shows from a
// council join until the hero is put together, its collider in front of the town's places taking
// the clicks meant for them (the council list and the daily reward's message, shown over the town,
// stay in front of it); before that the town's connecting popup, shown from the town's first frame
// until a council (or the list of them) is there, covers the places too. The lobby's popup is the
// one an invitation's join shows ("Joining Room") and its failure closes.
public static partial class SceneTable
{
	static SceneObject[] TownLoad()
	{
		string b = "UI Root/CourtyardLobbyManager/PlayerLoadingBlocker", p = "UI Root/CourtyardLobbyManager/m_LoadingPopup";
		string lobbyPopup = "UI Root/QuestMaster/MultiplayerLobby/m_LoadingPopup";
		return new[]
		{
			O("UI Root/CourtyardLobbyManager").S("CourtyardLobbyManager.m_PlayerLoadingBlockerParent=@" + b, "CourtyardLobbyManager.m_LoadingPopup=@" + p),
			O(b, "BoxCollider").Off().L("NGUI").S("Transform.localPosition=0,0,-0.5", "BoxCollider.size=4000,4000,1"),
			O(p, "LoadingPopup", "BoxCollider").Off().L("NGUI").S("Transform.localPosition=0,0,-0.5", "BoxCollider.size=4000,4000,1"),
			O(lobbyPopup, "LoadingPopup").Off().L("NGUI"),
			O("UI Root/QuestMaster/MultiplayerLobby").S("MultiplayerLobbyManager.m_LoadingPopup=@" + lobbyPopup),
			O("UI Root/CourtyardNavManager").S("CourtyardNavManager.m_LoadingIntoRoomPopup=@" + lobbyPopup),
			O("UI Root/DailyReward/MessagePopup").S("Transform.localPosition=0,0,-1"),
		};
	}
}
