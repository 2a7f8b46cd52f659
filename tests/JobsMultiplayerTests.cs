// Jobs: multiplayer (the quest board's multiplayer choices, a friends lobby made through the Photon
// stand-in, the raid or the battle loaded from it, a friend invited and the invitation accepted,
// leaving a game for the courtyard) and chat (the courtyard's chat box, the message checked by the
// chat-moderation endpoint and shown in the chat list, or refused), from the program's start.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;

public class JobsMultiplayerTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsMultiplayerTests(GameServerFixture server)
	{
		m_Server = server;
	}

	// From the list of councils, which covers the town: a new public council, then the quest board
	// and one of its multiplayer choices: a friends lobby the hero leads.
	static void OpenFriendsLobby(string choice)
	{
		Journey.CreatePublicCouncil();
		Journey.Do("click QuestMasterButton");
		Journey.Do("click " + choice);
		Assert.True(Journey.WaitFor(() => Journey.OnScreen("StartNowButton") && PhotonNetwork.room != null), "the friends lobby never opened");
	}

	/// <summary>A registered hero from the courtyard's friends lobby into the game it starts.</summary>
	static void IntoGame(string apiUrl, string choice, string scene)
	{
		Journey.RegisteredHeroInCourtyard(apiUrl);
		OpenFriendsLobby(choice);
		Journey.Do("click StartNowButton");
		Assert.True(Journey.WaitFor(() => Application.loadedLevelName == scene), scene + " never loaded: " + Application.loadedLevelName);
	}

	/// <summary>Settings, exit multiplayer (the question it asks, when given), yes: the room is left and
	/// the courtyard loads, where the hero is back in the council he left for the game.</summary>
	static void ExitToCourtyard(string room, string question = null)
	{
		Journey.Do("click SettingsButton");
		Journey.Do("click ExitMultiplayerButton");
		if (question != null)
			Assert.Equal(question, GameObject.Find("ExitQuestion/Description").GetComponent<UILabel>().text);
		Journey.Do("click ExitYesButton");

		Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && PhotonNetwork.room != null
			&& PhotonNetwork.room.name == SettingsHelper.SavedCouncilName), "the courtyard never came: " + Application.loadedLevelName);
		Assert.NotEqual(room, PhotonNetwork.room.name);
	}

	[Fact]
	public void CoopWithFriendsLobbyStartsTheWaveRaid()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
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
			IntoGame(m_Server.Url, "CoopWithFriendsButton", "Multiplayer01");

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
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			OpenFriendsLobby("VersusWithFriendsButton");
			Assert.Equal(1, MultiplayerLobbyManager.MapType);

			Journey.Do("click StartNowButton");

			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "Multiplayer03"), "the battle never loaded: " + Application.loadedLevelName);
			Assert.NotNull(Object.FindObjectOfType<AnD_RoomManager>());
			Assert.Contains((int)PhotonNetwork.player.customProperties["tm"], new[] { 0, 1 });
		});
	}

	[Fact]
	public void AFullBagsPopupInTheLobbyClosesAndInTheRaidTheFirstEnterHidesTheChat()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			// The bag filled through the game's own inventory, with swords.
			for (int i = 0; i < 200 && !adv_InventoryManager.m_InventManager.IsFull(); i++)
				adv_InventoryManager.m_InventManager.AddItem("Weapon_Sword_02");
			OpenFriendsLobby("CoopWithFriendsButton");

			string popup = "MultiplayerLobby/FullInventoryPopup";
			Assert.True(Journey.OnScreen(popup));
			Assert.Equal("Inventory Full", GameObject.Find(popup + "/Title").GetComponent<UILabel>().text);
			Assert.Equal("Continue", GameObject.Find(popup + "/FullInventoryContinueButton/Text").GetComponent<UILabel>().text);
			Journey.Do("click FullInventoryContinueButton");
			Assert.False(Journey.OnScreen(popup));
			Journey.Do("click StartNowButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "Multiplayer01" && ChatMP.Instance != null), "the raid never loaded");

			// The chat box shows as the raid begins; the first Enter hides it.
			World.Frames(30);
			Assert.True(ChatMP.Instance.m_Background.gameObject.activeSelf);
			Journey.Do("key Return");
			World.Frames(2);
			Assert.False(ChatMP.Instance.m_Background.gameObject.activeSelf);
		});
	}

	// A request to the game-server stand-in as another program of the account (its log-in token).
	static string Server(string method, string url, string token, string body = "{}")
	{
		using (var client = new HttpClient())
		{
			var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
			request.Headers.Add("Auth-Token", token);
			return client.Send(request).Content.ReadAsStringAsync().Result;
		}
	}

	// The host's start: a friend registered (his hero made on the server) and made the host's friend,
	// then invited from the host's friends lobby. Returns what it leaves for the friend's start
	// (shared, as the two programs share the server).
	Dictionary<string, string> FriendInvited()
	{
		var shared = new Dictionary<string, string>();
		Fresh.Start(() =>
		{
			// The friend: a registered account whose hero (made on the server) the friends list shows.
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			string friend = Journey.Register("secret12");
			string friendToken = CurrentUser.instance.Token;
			Server("POST", m_Server.Url + "api/characters.json", friendToken, "{\"character\":{\"name\":\"Meilin\",\"active\":\"true\",\"pet_name\":\"Jhi\"}}");
			// The host, made the friend's friend on the server.
			Journey.RegisteredInCourtyard(m_Server.Url);
			string asked = Server("POST", m_Server.Url + "api/friends/invitations.json", CurrentUser.instance.Token, "{\"username\":\"" + friend + "\"}");
			string id = System.Text.RegularExpressions.Regex.Match(asked, "\"id\":(\\d+)").Groups[1].Value;
			Server("POST", m_Server.Url + "api/friends/invitations/" + id + "/accept.json", friendToken);
			OpenFriendsLobby("CoopWithFriendsButton");

			Journey.Do("click InviteFriendButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("m_FriendBoxPrefab(Clone)")), "the friend never showed in the friends list");
			Journey.Do("click m_FriendBoxPrefab(Clone)");
			Assert.Contains("Meilin (" + friend + ")", GameObject.Find("InviteQuestion/Description").GetComponent<UILabel>().text, System.StringComparison.OrdinalIgnoreCase);
			Journey.Do("click SendInviteButton");

			// The slot waits for the answer, and the server holds the invitation to this room.
			Assert.True(Journey.WaitFor(() => MultiplayerLobbyManager.Instance.m_FriendsLobbyPlayerSlots.Any(s => s.m_PlayerStatusLabel.text == "<Invitation pending...>")));
			string sent = Server("GET", m_Server.Url + "api/multiplayer/invitations.json", friendToken);
			Assert.Contains("\"game_data\":\"" + PhotonNetwork.room.name + "\",\"status\":\"pending\"", sent);
			shared["friend"] = friend;
			shared["host"] = CorePersistent.Instance.m_WebUsername;
			shared["room"] = PhotonNetwork.room.name;
		});
		return shared;
	}

	// The friend's own start: logged in (his hero in a new hero's gear), then in the courtyard, where
	// the invitation comes and is accepted.
	void AcceptInvitation(Dictionary<string, string> shared)
	{
		Journey.LoggedInToTown(m_Server.Url, shared["friend"]);
		Assert.True(Journey.WaitFor(() => Journey.OnScreen("IncomingInvitationButton")), "no invitation came");

		Journey.Do("click IncomingInvitationButton");
		Assert.Contains(shared["host"], GameObject.Find("InvitationPopup/Details").GetComponent<UILabel>().text, System.StringComparison.OrdinalIgnoreCase);
		Journey.Do("click AcceptInvitationButton");
	}

	[Fact]
	public void FriendInvitedFromTheLobbyGetsTheInvitationAndAcceptsIt()
	{
		Dictionary<string, string> shared = FriendInvited();
		Fresh.Start(() =>
		{
			AcceptInvitation(shared);

			// Accepted on the server, and the courtyard comes again to join the host's room.
			Assert.True(Journey.WaitFor(() => CourtyardNavManager.m_ForceRoomJoinName == shared["room"]), "the host's room was never joined");
			Assert.Contains("\"status\":\"accepted\"", Server("GET", m_Server.Url + "api/multiplayer/invitations.json", CurrentUser.instance.Token));
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && Journey.OnScreen("QuestMasterButton")));
		});
	}

	[Fact]
	public void AnInvitationsFailedJoinEndsWithTheTownTakingClicksAgain()
	{
		Dictionary<string, string> shared = FriendInvited();
		Fresh.Start(() =>
		{
			AcceptInvitation(shared);
			// The host's room is in the other program: "Joining Room" turns to the failure, which closes.
			string popup = "MultiplayerLobby/m_LoadingPopup";
			Assert.True(Journey.WaitFor(() => Journey.OnScreen(popup) && GameObject.Find(popup + "/m_Title").GetComponent<UILabel>().text == "Failed to Join Room"), "the join never failed");
			Assert.True(World.StepUntil(() => !Journey.OnScreen(popup), 300), "the failure's popup never closed");

			// Back: the list of councils, one made and joined, and the town's places open again.
			Journey.Do("click CourtyardNavManager/BackButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("CreatePublicCouncilButton")), "the council list never came");
			Journey.CreatePublicCouncil();
			Journey.Do("click ArmouryButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("UI Root/Armoury"), 60), "the armoury never opened");
		});
	}

	[Fact]
	public void LeavingTheRaidFromTheSettingsReturnsToTheCourtyard()
	{
		Fresh.Start(() =>
		{
			IntoGame(m_Server.Url, "CoopWithFriendsButton", "Multiplayer01");
			string raidRoom = PhotonNetwork.room.name;

			ExitToCourtyard(raidRoom, "Are you sure you want to exit multiplayer?");
		});
	}

	[Fact]
	public void RaidGameOverPlaysTheRaidAgainAndItsExitLeavesForTheCourtyard()
	{
		Fresh.Start(() =>
		{
			IntoGame(m_Server.Url, "CoopWithFriendsButton", "Multiplayer01");
			string raidRoom = PhotonNetwork.room.name;
			// The waves come on (each menu between them continued) until the hero falls: the game over.
			System.Func<bool> gameOver = () =>
			{
				if (Journey.OnScreen("InterWaveMenu/AcceptButtons/ContinueButton"))
					Journey.Do("click ContinueButton");
				World.Frames(30);
				return Journey.OnScreen("GameOver/PlayAgainButton");
			};
			Assert.True(Journey.WaitFor(gameOver, 240), "no game over");
			MultiplayerRoomManager first = MultiplayerRoomManager.Instance;

			Journey.Do("click PlayAgainButton");
			Assert.True(Journey.WaitFor(() => MultiplayerRoomManager.Instance != first && Application.loadedLevelName == "Multiplayer01"
				&& !Journey.OnScreen("GameOver")), "the raid never began again");
			Assert.Equal(0, MultiplayerRoomManager.Instance.CurrentWaveNum);

			Assert.True(Journey.WaitFor(gameOver, 240), "no second game over");
			Journey.Do("click ExitButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && PhotonNetwork.room != null
				&& PhotonNetwork.room.name == SettingsHelper.SavedCouncilName), "the courtyard never came: " + Application.loadedLevelName);
			Assert.NotEqual(raidRoom, PhotonNetwork.room.name);
		});
	}

	[Fact]
	public void BattleRoundStartsWithTheHeroAtItsTeamsStartPoint()
	{
		Fresh.Start(() =>
		{
			IntoGame(m_Server.Url, "VersusWithFriendsButton", "Multiplayer03");

			AnD_RoomManager battle = Object.FindObjectOfType<AnD_RoomManager>();
			Assert.True(Journey.WaitFor(() => battle.m_Started), "the round never started");
			Transform[] starts = (int)PhotonNetwork.player.customProperties["tm"] == 1 ? battle.m_CQStartPoints : battle.m_StartPoints;
			Assert.Equal(starts[0].position, PlayerCombatant.m_Instance.m_Transform.position);
			Assert.False(battle.m_GameOver);

			// Both sides' marching units wait in their pools; the side the first phase makes the
			// attacker sends its units along its own paths, and they walk toward the other base.
			Assert.True(Journey.WaitFor(() => battle.m_CurrentAttacker != AnD_RoomManager.AttackerTurn.NONE && Object.FindObjectsOfType<WayPointWanderBehaviour>().Length > 0), "no unit ever marched");
			EnemyManager pools = MultiplayerSpawnManager2.instance.GetEnemyManager();
			Assert.NotNull(pools.GetAvailableEnemyOfType("Conqueror Guard"));
			Assert.NotNull(pools.GetAvailableEnemyOfType("Greencloak"));
			bool greencloaks = battle.m_CurrentAttacker == AnD_RoomManager.AttackerTurn.GREENCLOAK;
			Transform target = (greencloaks ? battle.m_ConquerorBase : battle.m_GreencloakBase).transform;
			WayPointWanderBehaviour unit = Object.FindObjectsOfType<WayPointWanderBehaviour>()[0];
			Assert.Equal(greencloaks ? "Greencloak" : "Conqueror Guard", unit.GetComponent<Combatant>().m_SubSpeciesName);
			Assert.Contains(battle.m_UnitSpawnPoints.Skip(greencloaks ? 0 : 4).Take(2), p => p.GetComponent<PathKeeper>().m_Waypoints == unit.m_WayPoints);
			float distance = Vector3.Distance(unit.transform.position, target.position);
			World.Frames(100);
			Assert.True(Vector3.Distance(unit.transform.position, target.position) < distance - 2, "the unit never walked its path");
		});
	}

	[Fact]
	public void RaidWaveEndsWhenTheHeroDefeatsItsEnemiesAndTheNextWaveIsSetUp()
	{
		Fresh.Start(() =>
		{
			IntoGame(m_Server.Url, "CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;
			Assert.True(Journey.WaitFor(() => PhotonNetwork.room.customProperties.ContainsKey("nextWave")));
			string nextWave = (string)PhotonNetwork.room.customProperties["nextWave"];
			int experience = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;

			// Each enemy that comes is clicked on (its ring): the hero walks up and strikes it down,
			// until the wave's sub-waves are all spawned and defeated.
			Assert.True(Journey.WaitFor(() =>
			{
				AIController foe = Object.FindObjectsOfType<AIController>().FirstOrDefault(a => !a.GetCombatant().IsDead());
				if (foe != null)
					Journey.Do("click " + foe.name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return raid.CurrentWaveNum == 1;
			}, 30), "the first wave never ended");

			// The menu between waves tells of the wave repelled and gives its experience; the wave
			// chosen as the next one is now the current one.
			Assert.StartsWith("Wave 1 - ", Object.FindObjectOfType<MultiplayerWinMenu>().m_MainHeading.text);
			Assert.Equal("Wave 2", GameObject.Find("UI Root/WaveNumber").GetComponent<UILabel>().text);
			Assert.True(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP > experience);
			Assert.True(Journey.WaitFor(() => (string)PhotonNetwork.room.customProperties["currWave"] == nextWave));
		});
	}

	[Fact]
	public void RaidInviteMarksOneFreeBarInvited()
	{
		Fresh.Start(() =>
		{
			IntoGame(m_Server.Url, "CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;
			Assert.True(Journey.WaitFor(() => raid.m_Started), "the first wave never began");
			World.Frames(30);
			Assert.True(raid.m_PlayerHealthBars.Count(b => b.m_DefeatedLabel.text == "DISCONNECTED") > 1);
			Assert.DoesNotContain(raid.m_PlayerHealthBars, b => b.m_DefeatedLabel.text == "INVITED");

			// One invite sent (as InvitePlayer publishes it): the room has one free slot less, and
			// one free bar, only one, waits for the answer.
			var slots = new ExitGames.Client.Photon.Hashtable();
			slots["freeSlots"] = raid.m_NumOfFreeSlots - 1;
			PhotonNetwork.room.SetCustomProperties(slots);
			World.Frames(30);

			Assert.Equal(1, raid.m_PlayerHealthBars.Count(b => b.m_DefeatedLabel.text == "INVITED"));
		});
	}

	[Fact]
	public void LeavingTheBattleFromTheSettingsReturnsToTheCourtyard()
	{
		Fresh.Start(() =>
		{
			IntoGame(m_Server.Url, "VersusWithFriendsButton", "Multiplayer03");
			AnD_RoomManager battle = Object.FindObjectOfType<AnD_RoomManager>();
			Assert.True(Journey.WaitFor(() => battle.m_Started), "the round never started");
			string battleRoom = PhotonNetwork.room.name;

			ExitToCourtyard(battleRoom);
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

			// The moderation refuses a rude word, a phone number and an address: the game's own line, masked.
			Journey.Do("type ChatInput you are stupid, call me at 555-0123 my address is 12 Elm Street");
			Assert.True(Journey.WaitFor(() => ChatBoxManager.Instance.m_SpawnedMessages.Count > 1), "the refused message was not reported");
			string refused = NGUITools.StripSymbols(ChatBoxManager.Instance.m_SpawnedMessages.Last().m_Label.text);
			Assert.Contains("MESSAGE NOT SENT", refused);
			Assert.DoesNotContain("stupid", refused);
			Assert.DoesNotContain("555-0123", refused);
			Assert.DoesNotContain("Elm Street", refused);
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
