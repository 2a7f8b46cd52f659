// Job tests: the town's list of councils (over the town, and the way back to it from a council),
// its loading blocker and its saves (one failing as it loads), its chat button, and a guest's offer
// to sign up in the town, from the start.
using System;
using UnityEngine;
using Xunit;

public class JobsCouncilTownTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsCouncilTownTests(GameServerFixture server)
	{
		m_Server = server;
	}

	// What the game writes to the console while the body runs.
	static string Logged(Action body)
	{
		var log = new System.IO.StringWriter();
		System.IO.TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			body();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	[Fact]
	public void CouncilListCoversTheTownSoItsPlacesTakeNoClickBeforeACouncilIsJoined()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			string log = Logged(() =>
			{
				foreach (string button in new[] { "MerchantButton", "ArmouryButton", "SkillsButton", "MapButton" })
				{
					Journey.Do("click " + button);
					World.Frames(10);
				}
			});
			Assert.DoesNotContain("EXCEPTION", log);
			Assert.True(Journey.OnScreen("CourtyardLobbyManager/Councils"));
			Assert.False(CourtyardMapManager.m_InMapMode);
			Assert.False(Journey.OnScreen("ShadyMerchant/Merchant"));
		});
	}

	[Fact]
	public void LeavingThePrivateCouncilOnTheWayToAFriendsLobbyShowsTheListAgain()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.Do("click PrivateCouncilButton");
			Assert.True(Journey.WaitFor(() => PhotonNetwork.offlineMode && PhotonNetwork.room != null && !Journey.OnScreen("Councils")), "the private council was never joined");
			Journey.HeroInTown();
			Journey.Do("click QuestMasterButton");
			// Co-op with friends leaves the private council for the online lobby; before that lobby
			// has a room, the council is left.
			Journey.Do("click CoopWithFriendsButton");
			string log = Logged(() =>
			{
				Journey.Do("click LeaveCouncilButton");
				Journey.Do("click LeaveYesButton");
				World.Frames(30);
			});
			Assert.DoesNotContain("threw", log);
			Assert.DoesNotContain("EXCEPTION", log);
			Assert.True(Journey.OnScreen("Councils/CreatePublicCouncilButton"));
			Assert.Null(PhotonNetwork.room);
			Assert.Equal("Private Council", SettingsHelper.SavedCouncilName);
		});
	}

	[Fact]
	public void TownPlacesTakeNoClickUntilTheHeroIsReadyAndNoSaveLeavesTheLoadingScreenOverTheTown()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
			// The town's places clicked in its first frames, while the hero is put together.
			string log = Logged(() =>
			{
				Journey.Do("scene scGreenCloak_Courtyard");
				for (int frame = 0; frame < 3; frame++)
				{
					Journey.Do("click ArmouryButton");
					Journey.Do("click LairButton");
					World.Frames(1);
				}
				Journey.HeroInTown();
			});
			Assert.DoesNotContain("EXCEPTION", log);
			Assert.Equal("scGreenCloak_Courtyard", Application.loadedLevelName);
			Assert.False(Journey.OnScreen("UI Root/Armoury"));

			// Then each place opens, and each visit's save leaves no loading screen over the town; the
			// hero walks.
			foreach (string place in new[] { "Merchant", "Armoury" })
			{
				Journey.Do("click " + place + "Button");
				Assert.True(World.StepUntil(() => Journey.OnScreen("UI Root/" + (place == "Merchant" ? "ShadyMerchant/Merchant" : place)), 60), place + " never opened");
				Journey.Do("click CourtyardNavManager/BackButton");
				World.Frames(30);
				Assert.False(Journey.OnScreen("LoadingScreen/Screen"), "a loading screen over the town after " + place);
			}
			Journey.Do("click Ground 5 0 5");
			Assert.True(World.StepUntil(() => Vector3.Distance(PlayerCombatant.m_Instance.transform.position, new Vector3(5, 0, 5)) < 1, 300), "the hero never walked");
		});
	}

	[Fact]
	public void ASaveThatFailsAsTheTownLoadsIsAnsweredInItsFirstFrames()
	{
		// A server of its own, stopped at the hero's Play: the save that Play sends fails as the town loads.
		using (var server = new GameServerFixture())
		{
			string url = server.Url;
			string[] data = new string[1];
			Fresh.Start(() =>
			{
				Journey.RegisteredHeroInCourtyard(url);
				data[0] = EngineLoop.DataFolder;
			});
			Fresh.Start(() =>
			{
				Journey.NextStartOnServer(data[0], url);
				Assert.True(Journey.WaitFor(() => CurrentUser.instance.isLoggedIn()), "the saved account never logged itself in");
				Journey.Do("click PlayButton");
				Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Journey.OnScreen("HasChar/PlayButton")), "character selection never showed the hero");
				server.Stop();
				Journey.Do("click HasChar/PlayButton");
				Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && Journey.OnScreen("GameSaveBrokenPopup/Popup")), "the failed save was never shown");
				// Over the town's connecting popup: answered with a new save, then by playing on.
				Assert.True(Journey.OnScreen("CourtyardLobbyManager/m_LoadingPopup") || Journey.OnScreen("CourtyardLobbyManager/Councils"));
				Assert.Contains("Retrying to save the game...", Logged(() => Journey.Do("click RetrySaveButton")));
				Assert.True(Journey.WaitFor(() => Journey.OnScreen("GameSaveBrokenPopup/Popup") && Time.timeScale == 0), "the retried save's failure was never shown");
				Journey.Do("click ContinueAnywayButton");
				Assert.False(Journey.OnScreen("GameSaveBrokenPopup/Popup"));
				Assert.Equal(1, Time.timeScale);
				// The retried saves are done with: at most the town's own server-time request is pending.
				Assert.True(Journey.WaitFor(() => JALVIBEXServerManager.GetNumberOfPendingServerRequests() <= 1), "a retried save stayed pending");
			});
		}
	}

	[Fact]
	public void ChatButtonsFirstPressHidesTheCouncilsChatBox()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("ChatInput/m_Background")), "the chat box never showed");
			Journey.Do("click ChatButton");
			Assert.False(Journey.OnScreen("ChatInput/m_Background"));
			Assert.False(ChatMP.Instance.m_IsVisible);
		});
	}

	[Fact]
	public void GuestsCoopWithFriendsInTheTownOffersToSignUp()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			string log = Logged(() => Journey.Do("click CoopWithFriendsButton"));
			Assert.DoesNotContain("EXCEPTION", log);
			Assert.True(Journey.OnScreen("RegisterGuestAccountPopup/Root/CallToAction/RegisterNowButton"));
			Assert.StartsWith("You need to sign up for an account", GameObject.Find("RegisterGuestAccountPopup/Root/CallToAction/Message").GetComponent<UILabel>().text);
			Journey.Do("click NotNowButton");
			Assert.False(Journey.OnScreen("RegisterGuestAccountPopup/Root"));
		});
	}
}
