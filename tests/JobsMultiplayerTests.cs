// Jobs: multiplayer (the quest board's multiplayer choices, a friends lobby made through the Photon
// stand-in, the raid or the battle loaded from it) and chat (the courtyard's chat box, the message
// checked by the chat-moderation endpoint and shown in the chat list), from the program's start.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsMultiplayerTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsMultiplayerTests(GameServerFixture server)
	{
		m_Server = server;
	}

	// The quest board, then one of its multiplayer choices: a friends lobby the hero leads.
	static void OpenFriendsLobby(string choice)
	{
		Journey.Do("click QuestMasterButton");
		Journey.Do("click " + choice);
		Assert.True(Journey.WaitFor(() => Journey.OnScreen("StartNowButton") && PhotonNetwork.room != null), "the friends lobby never opened");
	}

	[Fact]
	public void CoopWithFriendsLobbyStartsTheWaveRaid()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			OpenFriendsLobby("CoopWithFriendsButton");

			Journey.Do("click StartNowButton");

			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "Multiplayer01"), "the raid never loaded: " + Application.loadedLevelName);
			Assert.NotNull(Object.FindObjectOfType<MultiplayerRoomManager>());
			// The room goes on into the game, marked started and private, the raid's map.
			Assert.Equal("true", PhotonNetwork.room.customProperties["started"]);
			Assert.Equal("false", PhotonNetwork.room.customProperties["public"]);
			Assert.Equal(0, MultiplayerLobbyManager.MapType);
		});
	}

	[Fact]
	public void RaidHostChoosesTheWaveFromTheDatabaseAndPoolsItsEnemies()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			OpenFriendsLobby("CoopWithFriendsButton");
			Journey.Do("click StartNowButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "Multiplayer01"), "the raid never loaded: " + Application.loadedLevelName);

			Assert.True(World.StepUntil(() => MultiplayerSpawnManager.instance.m_FinishedSpawningPools, 300), "the wave's enemy pools were never made");

			// The host drew this wave's and the next one's enemies (two different species) and
			// composition and shared their tags through the room.
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;
			var room = PhotonNetwork.room.customProperties;
			Assert.Equal(raid.m_CurrentDBEnemySpecies.GetEnemyWaveTag(), room["currWave"]);
			Assert.Equal(raid.m_NextDBEnemySpecies.GetEnemyWaveTag(), room["nextWave"]);
			Assert.NotEqual(room["currWave"], room["nextWave"]);
			Assert.Equal("MP_Comp_1", room["currComp"]);
			// The composition "00w1": two greens to kill, then one white.
			Assert.Equal(1, raid.m_MaxSubWavesIndex);
			// Its enemies wait in the pool, made from the species' 3D asset, for the wave to spawn them.
			string green = raid.m_CurrentDBEnemySpecies.GetGreenEnemySubSpecies()[0];
			AIController pooled = MultiplayerSpawnManager.instance.GetEnemyManager().GetAvailableEnemyOfType(green);
			Assert.NotNull(pooled);
			Assert.False(pooled.gameObject.activeSelf);
		});
	}

	[Fact]
	public void VersusWithFriendsLobbyStartsTheBattleWithTheLoneHeroOnATeam()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			OpenFriendsLobby("VersusWithFriendsButton");
			Assert.Equal(1, MultiplayerLobbyManager.MapType);

			Journey.Do("click StartNowButton");

			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "Multiplayer03"), "the battle never loaded: " + Application.loadedLevelName);
			Assert.NotNull(Object.FindObjectOfType<AnD_RoomManager>());
			Assert.Contains((int)PhotonNetwork.player.customProperties["tm"], new[] { 0, 1 });
		});
	}

	[Fact]
	public void ChatMessageIsCheckedByTheServerAndShownInTheCouncilsChatList()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Assert.True(Journey.WaitFor(() => ChatBoxManager.Instance != null && GameObject.Find("ChatInput") != null));

			Journey.Do("type ChatInput hello council");

			Assert.True(Journey.WaitFor(() => ChatBoxManager.Instance.m_SpawnedMessages.Count > 0), "no message reached the chat list");
			SingleChatMessage shown = ChatBoxManager.Instance.m_SpawnedMessages.Last();
			Assert.Equal("hello council", shown.m_Message);
			Assert.Contains("hello council", shown.m_Label.text);
			Assert.Equal(1, ChatBoxManager.Instance.m_SpawnedMessages.Count);
		});
	}

	[Fact]
	public void ChatMessageOfOnlySpacesIsNotSent()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Assert.True(Journey.WaitFor(() => ChatBoxManager.Instance != null && GameObject.Find("ChatInput") != null));

			// As the start's "type" command does, with text the command line would trim away.
			UICamera.SimulateSubmit(GameObject.Find("ChatInput"), "   ");
			Journey.WaitFor(() => false, 2);

			Assert.Empty(ChatBoxManager.Instance.m_SpawnedMessages);
			Assert.Equal("", GameObject.Find("ChatInput").GetComponent<UIInput>().text);
		});
	}
}
