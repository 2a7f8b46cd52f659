// The scene table's town loading blocker: on from the town's first frame until the hero is put
// together, its collider in front of the town's places takes the clicks meant for them (the
// council list and the daily reward's message, shown over the town, stay in front of it).
public static partial class SceneTable
{
	static SceneObject[] TownLoad()
	{
		string b = "UI Root/CourtyardLobbyManager/PlayerLoadingBlocker";
		return new[]
		{
			O("UI Root/CourtyardLobbyManager").S("CourtyardLobbyManager.m_PlayerLoadingBlockerParent=@" + b),
			O(b, "BoxCollider").L("NGUI").S("Transform.localPosition=0,0,-0.5", "BoxCollider.size=4000,4000,1"),
			O("UI Root/DailyReward/MessagePopup").S("Transform.localPosition=0,0,-1"),
		};
	}
}
