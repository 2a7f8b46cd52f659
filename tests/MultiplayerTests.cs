// Photon PUN and Photon Chat: rooms, properties, an RPC to All and a chat message, each
// through the game's own multiplayer code (the quest master's multiplayer lobby, the persistent
// MultiplayerPhotonManager and PhotonChatManager the start builds), coming back through the
// callbacks the real client sends.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	/// <summary>Records the PUN callbacks it is sent (registered as the game registers its listeners).</summary>
	public class PunCallbackLog : MonoBehaviour
	{
		public readonly List<string> Calls = new List<string>();
		public readonly List<Hashtable> PlayerChanges = new List<Hashtable>();
		public readonly List<Hashtable> RoomChanges = new List<Hashtable>();

		void OnCreatedRoom() { Calls.Add("OnCreatedRoom"); }
		void OnJoinedRoom() { Calls.Add("OnJoinedRoom"); }
		void OnPhotonRandomJoinFailed() { Calls.Add("OnPhotonRandomJoinFailed"); }
		void OnLeftRoom() { Calls.Add("OnLeftRoom"); }
		void OnPhotonPlayerPropertiesChanged(object[] playerAndChanges)
		{
			if (((PhotonPlayer)playerAndChanges[0]).isLocal)
				PlayerChanges.Add((Hashtable)playerAndChanges[1]);
		}
		void OnPhotonCustomRoomPropertiesChanged(Hashtable changed) { RoomChanges.Add(changed); }
	}

	/// <summary>The game's chat manager, with what reaches its chat listener recorded on the way in.</summary>
	public class ObservedChatManager : PhotonChatManager, IChatClientListener
	{
		public readonly List<string> Received = new List<string>();

		public new void OnSubscribed(string[] channels, bool[] results)
		{
			Received.Add("subscribed " + string.Join(",", channels));
			base.OnSubscribed(channels, results);
		}

		public new void OnGetMessages(string channel, string[] senders, object[] messages)
		{
			for (int i = 0; i < senders.Length; i++)
				Received.Add(channel + " " + senders[i] + ": " + messages[i]);
			base.OnGetMessages(channel, senders, messages);
		}
	}

	/// <summary>A game object as a scene holds it: its inspector references filled as the start's scene table fills them.</summary>
	static T Place<T>(string name, params Type[] alongside) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		var listed = alongside.Select(t => go.AddComponent(t)).ToList();
		T c = go.AddComponent<T>();
		listed.Add(c);
		foreach (Component l in listed)
			SceneTable.Wire(l, 2, listed);
		go.SetActive(true);
		return c;
	}

	/// <summary>The start run to the main menu (its persistent managers up) as a signed-in player,
	/// Photon left as a fresh launch has it.</summary>
	static void SignedInAtTheMainMenu()
	{
		PhotonNetwork.offlineMode = false;
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			PhotonNetwork.Disconnect();
			World.StepUntil(() => PhotonNetwork.connectionState == ConnectionState.Disconnected, 20);
		}
		// The player's properties of an earlier test gone, as on a fresh launch.
		var clear = new Hashtable();
		foreach (object key in PhotonNetwork.player.customProperties.Keys.ToList())
			clear[key] = null;
		PhotonNetwork.player.SetCustomProperties(clear);
		World.Frames(1);
		Journey.ToMainMenu();
		PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName = "Tester";
	}

	/// <summary>The quest master's multiplayer lobby opened for a public co-op game, up to the room it ends in.</summary>
	static MultiplayerLobbyManager LobbyInARoom(PunCallbackLog log)
	{
		MultiplayerLobbyManager.m_ChoosingPublicGame = true;
		MultiplayerLobbyManager.m_ChoseMP1 = true;
		MultiplayerPhotonManager.AddPhotonEventListener(log.gameObject);
		MultiplayerLobbyManager lobby = Place<MultiplayerLobbyManager>("MultiplayerLobby");
		Assert.True(World.StepUntil(() => PhotonNetwork.room != null && lobby.m_InAMultiplayerGameLobby, 200), "no room: " + PhotonNetwork.connectionStateDetailed);
		// What the lobby's OnJoinedRoom sent in turn has come back.
		World.Frames(2);
		return lobby;
	}

	[Fact]
	public void PublicSearchFindingNoRoomCreatesOneJoinsItAndLeavesItWhenTheLobbyCloses()
	{
		SignedInAtTheMainMenu();
		var log = new GameObject("PunCallbackLog").AddComponent<PunCallbackLog>();
		MultiplayerLobbyManager lobby = LobbyInARoom(log);

		Assert.Equal(new[] { "OnPhotonRandomJoinFailed", "OnCreatedRoom", "OnJoinedRoom" }, log.Calls);
		Room room = PhotonNetwork.room;
		Assert.Equal(4, room.maxPlayers);
		Assert.Equal(0, room.customProperties["mt"]);
		Assert.Equal("true", room.customProperties["public"]);
		Assert.Equal("false", room.customProperties["started"]);
		Assert.True(PhotonNetwork.isMasterClient);
		// The lobby's OnJoinedRoom: the co-op lobby shown, searching with the local player's name.
		Assert.Equal("Cooperative Quest", lobby.m_MapTypeTitle.text);
		Assert.True(lobby.m_MultiplayerPublicLobbyParent.activeSelf);
		Assert.Contains("1 / 4 Greencloaks found:\n\nTester", lobby.m_PublicGameSearchStatusLabel.text);

		string name = room.name;
		lobby.gameObject.SetActive(false);
		Assert.True(World.StepUntil(() => PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby, 20));
		Assert.Null(PhotonNetwork.room);
		Assert.Equal("OnLeftRoom", log.Calls.Last());
		Assert.False(lobby.m_InAMultiplayerGameLobby);
		Assert.DoesNotContain(PhotonNetwork.GetRoomList(), r => r.name == name);
	}

	[Fact]
	public void PlayerAndRoomPropertiesTheGameSetsComeBackAsPropertyCallbacksOnALaterFrame()
	{
		SignedInAtTheMainMenu();
		var log = new GameObject("PunCallbackLog").AddComponent<PunCallbackLog>();
		LobbyInARoom(log);

		// The lobby's OnEnable sends the player's data (account name, level...) as player properties.
		Assert.Contains(log.PlayerChanges, c => "Tester".Equals(c["charName"]) && c.ContainsKey("level"));
		Assert.Equal("Tester", PhotonNetwork.player.customProperties["charName"]);

		log.RoomChanges.Clear();
		MultiplayerLobbyManager.MapType = 1;
		Assert.Empty(log.RoomChanges);
		World.Frames(2);
		Assert.Equal(1, Assert.Single(log.RoomChanges)["mt"]);
		Assert.Equal(1, MultiplayerLobbyManager.MapType);
	}

	[Fact]
	public void ReadyForNextWaveIsAnRpcToAllThatCountsTheLocalPlayerAtOnce()
	{
		SignedInAtTheMainMenu();
		LobbyInARoom(new GameObject("PunCallbackLog").AddComponent<PunCallbackLog>());
		var readyPlayers = new List<PhotonPlayer>();
		int allReady = 0;
		Action<PhotonPlayer> onReady = p => readyPlayers.Add(p);
		Action onAllReady = () => allReady++;
		MultiplayerPhotonManager.OnPlayerClickedReadyForNextWave += onReady;
		MultiplayerPhotonManager.OnAllPlayersClickedReadyForNextWave += onAllReady;
		try
		{
			MultiplayerPhotonManager.Instance.PlayerClickedReadyForNextWave();
		}
		finally
		{
			MultiplayerPhotonManager.OnPlayerClickedReadyForNextWave -= onReady;
			MultiplayerPhotonManager.OnAllPlayersClickedReadyForNextWave -= onAllReady;
		}

		Assert.Same(PhotonNetwork.player, Assert.Single(readyPlayers));
		Assert.Equal(1, allReady);
		Assert.True(MultiplayerPhotonManager.Instance.AllPlayersClickedReadyForNextWave());
	}

	[Fact]
	public void ChatMessageComesBackOnTheChannelTheChatManagerSubscribedTo()
	{
		SignedInAtTheMainMenu();
		// What sending needs: the chat input with its message list, the gestures (idle outside a room).
		var chatBox = Place<ChatBoxManager>("ChatBox");
		Place<ChatMP>("ChatInput", typeof(UIInput)).newTextList = chatBox;
		Place<MultiplayerGesturesManager>("Gestures").gameObject.SetActive(false);
		var chat = new GameObject("PhotonChat").AddComponent<ObservedChatManager>();
		Assert.Same(chat, PhotonChatManager.Instance);

		chat.ConnectToChat();
		Assert.True(World.StepUntil(() => chat.Received.Count > 0, 20));
		Assert.Equal("subscribed Chat_Courtyard", Assert.Single(chat.Received));

		chat.SendChatMessage(7, "hello council");
		// Shown at once in the message list; the server's copy comes back inside a later Service().
		Assert.Single(chatBox.GetComponentsInChildren<SingleChatMessage>(true));
		Assert.Single(chat.Received);
		Assert.True(World.StepUntil(() => chat.Received.Count > 1, 20));
		Assert.Equal("Chat_Courtyard Tester: 7,hello council", chat.Received[1]);
		Assert.Single(chatBox.GetComponentsInChildren<SingleChatMessage>(true));
	}
}
