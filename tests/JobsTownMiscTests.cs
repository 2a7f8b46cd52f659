// Job tests: the daily reward's message, the town's map (no leaving by the main menu while it shows; left behind when the hero goes to his lair;
// the town left by the settings' main menu while it shows starts the next out of it),
// and the labels the town's shops, the lair and the runner show, from the start.
using System;
using UnityEngine;
using Xunit;

public class JobsTownMiscTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsTownMiscTests(GameServerFixture server)
	{
		m_Server = server;
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	// The steps run with the game's log caught: none of its lines tells of an exception.
	static void NoExceptionWhile(Action steps)
	{
		var log = new System.IO.StringWriter();
		System.IO.TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			steps();
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.DoesNotContain("EXCEPTION", log.ToString());
	}

	// A guest's new hero in the town with the tutorial's blue penguin (the tutorial's pet and end
	// stored as it stores them), his paper doll merged and the camera's first pan over the map done.
	static void GuestInTown()
	{
		Journey.CreateCharacter();
		Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
		PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = (int)EPetSpecies.PENGUIN_BLUEPENGUIN;
		PersistentPlayerData.m_PlayerData.m_LoadedFromServer = true;
		Journey.Do("scene scGreenCloak_Courtyard");
		Assert.True(World.StepUntil(() => PlayerCombatant.m_Instance != null
			&& MultiplayerSceneHelper.Instance.m_CameraFollowTransform.target == PlayerCombatant.m_Instance.m_Transform, 300), "the camera never followed the hero");
		World.Frames(90);
	}

	[Fact]
	public void TheDailyRewardsMessageShowsOnTheFourthTownEntryAndItsButtonClosesIt()
	{
		Fresh.Start(() =>
		{
			// A registered hero (whose last daily reward the server doesn't hold: long past) enters the
			// town four times; each entry is counted when the server's time comes.
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			for (int entry = 2; entry <= 4; entry++)
			{
				Assert.True(Journey.WaitFor(() => PlayerPrefs.GetInt("quickNavEntryCount", 0) == entry - 1), "entry " + (entry - 1) + " was never counted");
				Journey.Do("scene scGreenCloak_Courtyard");
			}
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("DailyReward/MessagePopup")), "no daily reward message");
			Assert.Equal("Your daily reward is ready! Visit your pet's lair to collect it.", Label("DailyReward/MessagePopup/Text"));

			Journey.Do("click DailyReward/MessagePopup/CloseButton");
			Assert.False(Journey.OnScreen("DailyReward/MessagePopup"));
		});
	}

	[Fact]
	public void TheLairButtonOnTheOpenMapWalksTheHeroThereAndLeavesNoMapModeForTheRunner()
	{
		Fresh.Start(() =>
		{
			GuestInTown();
			Journey.Do("click MapButton");
			World.Frames(45);
			NoExceptionWhile(() =>
			{
				// The main menu button is off while the map shows: the town isn't left in map mode.
				Journey.Do("click CourtyardNavManager/MainMenuButton");
				World.Frames(30);
				Assert.Equal("scGreenCloak_Courtyard", Application.loadedLevelName);
				// On the map the lair's button walks the hero to the lair's door, which closes the map
				// before the lair loads.
				Journey.Do("click CourtyardNavManager/LairButton");
				Assert.True(World.StepUntil(() => Application.loadedLevelName == "scPetLair" && Journey.OnScreen("TrainButton"), 1200), "the lair never came");
				Assert.False(CourtyardMapManager.m_InMapMode);
				Journey.Do("click TrainButton");
				Assert.True(World.StepUntil(() => PlayerController.instance != null && PlayerController.instance.GameStarted, 600), "the run never started");
			});
		});
	}

	[Fact]
	public void TheTownLeftByTheSettingsMainMenuWithTheMapOpenGivesTheNextTownsHeroHisBar()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Journey.HeroInTown();
			Journey.Do("click MapButton");
			World.Frames(45);
			NoExceptionWhile(() =>
			{
				// The options button, Settings, the panel's Main Menu, then Play: the next town is out of map mode.
				Journey.Do("click OptionsButtonPopup");
				Journey.Do("click OptionsButtonPopup/Popup/SettingsButton");
				Journey.Do("click SettingsPanel/MainMenuButton");
				Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scMainMenu" && Journey.OnScreen("PlayButton")), "the main menu never came");
				World.Frames(60);
				Journey.Do("click PlayButton");
				Assert.True(Journey.WaitFor(() => Journey.OnScreen("HasChar/PlayButton")), "character selection never showed the hero");
				Journey.Do("click HasChar/PlayButton");
				Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && PlayerCombatant.m_Instance != null
					&& PlayerCombatant.m_Instance.healthBar != null && PlayerCombatant.m_Instance.healthBar.gameObject.activeInHierarchy, 30), "the next town's hero has no bar");
				Assert.False(CourtyardMapManager.m_InMapMode);
			});
		});
	}

	[Fact]
	public void TheLairsFurnitureModeAndTheRunnersPauseShowTheirTexts()
	{
		Fresh.Start(() =>
		{
			GuestInTown();
			// The lair's furniture mode with none in the bag.
			Journey.Do("click CourtyardNavManager/LairButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scPetLair" && Journey.OnScreen("TrainButton"), 600), "the lair never came");
			World.Frames(30);
			Journey.Do("click CloseLairHelpButton");
			Journey.Do("click UI Root/FurnitureButton");
			World.Frames(30);
			Assert.Equal("You have no furniture yet. Buy some from the merchant!", Label("FurnitureButtons/NoFurnitureLabel"));
			Journey.Do("click UI Root/FurnitureButton");
			World.Frames(30);

			// The runner paused.
			Journey.Do("click TrainButton");
			Assert.True(World.StepUntil(() => PlayerController.instance != null && PlayerController.instance.GameStarted, 600), "the run never started");
			Journey.Do("click PauseButton");
			World.Frames(30);
			Assert.Equal("Paused", Label("PauseDialogue/Caption"));
		});
	}
}
