// Test helper: the steps a player takes that several job tests share, each through the start's
// commands (click, type) and frames, as the start drives the game. Append your own steps below;
// don't change the others'.
using System.IO;
using UnityEngine;

public static class Journey
{
	/// <summary>A player's command, as the start reads it (click NAME, type NAME TEXT, key K, wait N).</summary>
	public static void Do(string command)
	{
		Commands.Do(command, TextWriter.Null);
	}

	public static bool OnScreen(string name)
	{
		return GameObject.Find(name) != null;
	}

	/// <summary>A fresh world (data folder), the game started and run past the splash to the main
	/// menu's first screen (its version check done). Pass the game-server stand-in's address (GameServerFixture.Url) for a registered account's flows.</summary>
	public static void ToMainMenu(string apiUrl = null)
	{
		// The game's singletons live in statics, which a new program start has fresh: the user of an
		// earlier start in this process is cleared as the game's own reset does, so the new
		// CurrentUser object takes over.
		if ((object)CurrentUser.instance != null)
			CurrentUser.instance.ResetInstance();
		World.Reset();
		// The game's own generator (PRNG: the maze, the loot) seeds itself from the clock: a test fixes
		// its seed so that its run repeats.
		PRNG.SetSeed(1);
		// As the start's settings do: no server by default (a closed loopback port), else its API
		// and its download folder.
		var options = new HostOptions { DataFolder = EngineLoop.DataFolder, ApiUrl = apiUrl ?? "http://127.0.0.1:9/" };
		options.DownloadUrl = options.ApiUrl + "downloads";
		options.Apply();
		Program.Start(Program.FirstScene);
		if (!World.StepUntil(() => Application.loadedLevelName == "scMainMenu" && OnScreen("PlayButton") && !OnScreen("VersionCheckPopup")))
			throw new System.InvalidOperationException("the main menu never came: " + Application.loadedLevelName);
	}

	/// <summary>From the main menu's first screen: "play" opens the log-in screen.</summary>
	public static void OpenLogIn()
	{
		Do("click PlayButton");
		if (!World.StepUntil(() => OnScreen("GuestButton"), 30))
			throw new System.InvalidOperationException("the log-in screen never opened");
	}

	/// <summary>Runs frames, a little real time apart (a server's answer comes over the loopback),
	/// until the condition holds; false after the limit.</summary>
	public static bool WaitFor(System.Func<bool> condition, int maxSeconds = 15)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > maxSeconds)
				return false;
			EngineLoop.Step();
			System.Threading.Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>From the log-in screen: the registration screens (the two username words as the wheels
	/// centre them, the server's number, then password and e-mail). The game then logs the new
	/// account in and goes on to character selection. Returns the username the server gave.</summary>
	public static string Register(string password, string email = "parent@example.com")
	{
		Do("click RegisterButton");
		PassAgeGate();
		if (!WaitFor(() => OnScreen("ChooseFirstWordButton")))
			throw new System.InvalidOperationException("the registration screen never opened");
		foreach (string wheel in new[] { "ChooseFirstWordButton", "ChooseSecondWordButton" })
		{
			Do("click " + wheel);
			World.Frames(60);
			Do("click AcceptWordButton");
		}
		if (!WaitFor(() => { Do("click FirstNextButton"); return OnScreen("RegPasswordInput"); }))
			throw new System.InvalidOperationException("the username was never confirmed");
		Do("type RegPasswordInput " + password);
		Do("type RegPasswordConfirmInput " + password);
		Do("type RegEmailInput " + email);
		Do("click SecondNextButton");
		if (!WaitFor(() => CurrentUser.instance.isLoggedIn()))
			throw new System.InvalidOperationException("the new account was never logged in");
		return CorePersistent.Instance.m_WebUsername;
	}

	/// <summary>From the log-in screen: name and password typed, "log in" pressed, and the server's answer waited for.</summary>
	public static void LogIn(string username, string password)
	{
		Do("type m_UserNameInput " + username);
		Do("type m_PasswordInput " + password);
		Do("click LogInButton");
		WaitFor(() => !OnScreen("m_LoadingPopup"));
	}

	/// <summary>Start, main menu, log-in screen, "continue as guest": the character customiser.</summary>
	public static void PlayAsGuest()
	{
		ToMainMenu();
		OpenLogIn();
		Do("click GuestButton");
		if (!World.StepUntil(() => Application.loadedLevelName == "scCharacterCustomiser" && OnScreen("SaveButton")))
			throw new System.InvalidOperationException("the character customiser never came: " + Application.loadedLevelName);
	}

	/// <summary>A new registered account (through the game-server stand-in at apiUrl) in the courtyard,
	/// at the list of councils (the courtyard's rooms). The courtyard is loaded with the start's
	/// "scene" command: the hero's creation is another job's path (he wears a new hero's gear, which
	/// the town puts him together from).</summary>
	public static void RegisteredInCourtyard(string apiUrl)
	{
		// A new start has no Photon connection: the stand-in's one client is left from an earlier test.
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			PhotonNetwork.Disconnect();
			World.Frames(3);
		}
		ToMainMenu(apiUrl);
		OpenLogIn();
		Register("secret12");
		PersistentPlayerData.m_PlayerData.m_PlayerEquipment = PlayerEquipmentData.GetDefault(true);
		Do("scene scGreenCloak_Courtyard");
		if (!WaitFor(() => OnScreen("CreatePublicCouncilButton")))
			throw new System.InvalidOperationException("the council list never came: " + Application.loadedLevelName);
	}

	/// <summary>From the council list: a new public council made and joined (the chat connects with it).</summary>
	public static void CreatePublicCouncil()
	{
		Do("click CreatePublicCouncilButton");
		if (!WaitFor(() => PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("cy")))
			throw new System.InvalidOperationException("no council was joined");
		HeroInTown();
	}

	/// <summary>A guest's new hero: the customiser's name wheels turned (first name one down) and
	/// accepted, then "save", which stores the looks and name in the player data and goes on to the
	/// tutorial (scTutorial), where the pet is chosen and named and the character is saved at its
	/// end. Returns the hero's name.</summary>
	public static string CreateCharacter()
	{
		PlayAsGuest();
		// The customiser sets the hero's gender and names a frame after it opens, behind its loading screen.
		World.Frames(30);
		Do("click NameButton");
		Do("click FirstNameDownButton");
		World.Frames(30);
		Do("click NameAcceptButton");
		string name = GameObject.Find("NameLabel").GetComponent<UILabel>().text;
		Do("click SaveButton");
		if (!World.StepUntil(() => Application.loadedLevelName == "scTutorial"))
			throw new System.InvalidOperationException("the tutorial never came: " + Application.loadedLevelName);
		return name;
	}

	/// <summary>The town's quest master: a guest's new hero (whose saves the game keeps on the device),
	/// the tutorial's quest cleared and the town loaded as the tutorial's end does (the tutorial is
	/// not walked here), then the quest master's button shows the board.</summary>
	public static void ToQuestBoard()
	{
		CreateCharacter();
		if (!World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300))
			throw new System.InvalidOperationException("the tutorial never finished loading");
		QuestManager.m_Instance.ResetQuestsAfterTutorial();
		Do("scene scGreenCloak_Courtyard");
		HeroInTown();
		Do("click QuestMasterButton");
		if (!World.StepUntil(() => OnScreen("QuestSign0"), 30))
			throw new System.InvalidOperationException("the quest board never showed a quest");
	}

	/// <summary>The board's first quest begun: the quest's sign, "Begin Quest", then the maze loads and
	/// the hero stands on its start tile.</summary>
	public static void EnterDungeon()
	{
		ToQuestBoard();
		BeginBoardsFirstQuest();
	}

	/// <summary>From the quest board: the first quest's sign, "Begin Quest", then the maze loads and the
	/// hero stands on its start tile.</summary>
	public static void BeginBoardsFirstQuest()
	{
		Do("click QuestSign0");
		Do("click BeginQuestButton");
		if (!World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && Object.FindObjectOfType<TileManager_2>()?.m_PlayerTile != null, 900))
			throw new System.InvalidOperationException("the dungeon never came: " + Application.loadedLevelName);
	}

	/// <summary>A guest's new hero with a tiger as its pet, in the town, then the lair's button: the
	/// pet's room with the tiger in it. The tutorial's pet choice is not walked here: its species is
	/// stored as the tutorial's animal creator stores it.</summary>
	public static void ToLair()
	{
		CreateCharacter();
		if (!World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300))
			throw new System.InvalidOperationException("the tutorial never finished loading");
		PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = (int)EPetSpecies.TIGER;
		Do("scene scGreenCloak_Courtyard");
		HeroInTown();
		Do("click LairButton");
		if (!World.StepUntil(() => System.Array.Exists(Object.FindObjectsOfType<LairPetManager>(), p => p.m_Manager != null && p.gameObject.activeInHierarchy), 300))
			throw new System.InvalidOperationException("no pet in the lair: " + Application.loadedLevelName);
	}

	/// <summary>A guest's new hero in the tutorial, walked to the choice of the spirit animal: the
	/// intro read, the hero walked to the marker by Olvan Lenori, the nectar drunk, the animal the
	/// creator offers named from the wheel and confirmed, and the pet summoned; Olvan Lenori then
	/// speaks again. Returns the pet's name.</summary>
	public static string ChooseSpiritAnimal()
	{
		CreateCharacter();
		System.Func<bool> speaking = () => OnScreen("UI Root/DialogueBox/Text");
		if (!World.StepUntil(speaking, 600))
			throw new System.InvalidOperationException("the tutorial's intro was never spoken");
		Do("click ContinueButton");
		Do("click MoveToTalkMarker");
		if (!World.StepUntil(speaking, 600))
			throw new System.InvalidOperationException("the hero never reached Olvan Lenori");
		Do("click ContinueButton");
		if (!World.StepUntil(() => OnScreen("PetNameButton"), 300))
			throw new System.InvalidOperationException("the animal creator never opened");
		Do("click PetNameButton");
		// The name wheel fills and settles on a name.
		World.Frames(30);
		Do("click AcceptPetNameButton");
		string name = GameObject.Find("UI Root/AnimalCreator/m_AnimalNameLabel").GetComponent<UILabel>().text;
		Do("click ConfirmAnimalButton");
		Do("click ConfirmPetButton");
		if (!World.StepUntil(speaking, 300))
			throw new System.InvalidOperationException("Olvan Lenori never spoke after the pet came");
		return name;
	}

	/// <summary>The board's first quest begun and its maze loaded to the end: the loading screen
	/// gone (the hero takes orders from then on) and the quest's enemies spawned round him.</summary>
	public static void ReadyToFight()
	{
		EnterDungeon();
		if (!World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive && Object.FindObjectsOfType<AIController>().Length > 0, 600))
			throw new System.InvalidOperationException("the dungeon never finished loading its enemies");
	}

	/// <summary>A new registered account's hero, made as the game makes one: registered (no hero yet,
	/// so character selection goes on to the customiser), named and saved in the customiser, then in
	/// the tutorial the spirit animal chosen and named; the tutorial's end (called as its ending
	/// dialogue calls it; the rest of the tutorial is not walked here) creates the hero on the server
	/// and loads the courtyard, at the list of councils. Returns the hero's name.</summary>
	public static string RegisteredHeroInCourtyard(string apiUrl)
	{
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
		{
			PhotonNetwork.Disconnect();
			World.Frames(3);
		}
		ToMainMenu(apiUrl);
		OpenLogIn();
		Register("secret12");
		return HeroFromCustomiser(1);
	}

	/// <summary>A guest's new hero walked through the whole tutorial after the spirit animal: Olvan
	/// Lenori's question answered yes, the sword and the bow picked up, the first bile animal struck
	/// down (a click on its ring), the second shot with the bow (a right click on its ring) and then
	/// charged at (key 1, then a click where to rush) until it falls; the hero walks back and the
	/// ending is read, whose end creates the character and loads the courtyard. Returns the pet's name.</summary>
	public static string CompleteTutorial()
	{
		string pet = ChooseSpiritAnimal();
		System.Func<bool> speaking = () => OnScreen("UI Root/DialogueBox/Text");
		Do("click ContinueButton");
		Do("click ContinueButton");
		Do("click YesButton");
		Do("click ContinueButton");
		foreach (string weapon in new[] { "Sword", "Bow" })
		{
			Do("click " + weapon);
			if (!World.StepUntil(() => !OnScreen("Weapons/" + weapon), 300))
				throw new System.InvalidOperationException("the hero never picked up the " + weapon);
		}
		if (!World.StepUntil(speaking, 300))
			throw new System.InvalidOperationException("Olvan Lenori never spoke after the weapons");
		Do("click ContinueButton");
		Do("click BileAnimal1/util_selectionRing_prefab/Cylinder");
		if (!World.StepUntil(speaking, 900))
			throw new System.InvalidOperationException("the first bile animal was never struck down");
		Do("click ContinueButton");
		Do("click BileAnimal2/util_selectionRing_prefab/Cylinder right");
		if (!World.StepUntil(speaking, 300))
			throw new System.InvalidOperationException("the arrow never hit the second bile animal");
		Do("click ContinueButton");
		// The charge is ready a second after it is learnt, and again a second after each rush.
		for (int i = 0; i < 30 && !speaking(); i++)
		{
			World.Frames(31);
			Do("key Alpha1");
			if (OnScreen("BileAnimal2/util_selectionRing_prefab/Cylinder"))
				Do("click BileAnimal2/util_selectionRing_prefab/Cylinder");
			World.StepUntil(speaking, 30);
		}
		if (!World.StepUntil(speaking, 600))
			throw new System.InvalidOperationException("the second bile animal never fell to the charge");
		Do("click ContinueButton");
		if (!World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && !LoadingScreen.IsLoadingScreenActive, 900))
			throw new System.InvalidOperationException("the courtyard never came after the tutorial: " + Application.loadedLevelName);
		HeroInTown();
		return pet;
	}

	/// <summary>The next start of the same install: the game started anew on the data folder of an
	/// earlier start (its PlayerPrefs and saves), without the server (as ToMainMenu), and run to the
	/// main menu's first screen. Call it first in a Fresh.Start body of its own, so the game's statics
	/// are new as in a new program start.</summary>
	public static void NextStart(string dataFolder)
	{
		var options = new HostOptions { DataFolder = dataFolder, ApiUrl = "http://127.0.0.1:9/" };
		options.DownloadUrl = options.ApiUrl + "downloads";
		options.Apply();
		Program.Start(Program.FirstScene);
		if (!World.StepUntil(() => Application.loadedLevelName == "scMainMenu" && OnScreen("PlayButton") && !OnScreen("VersionCheckPopup")))
			throw new System.InvalidOperationException("the main menu never came: " + Application.loadedLevelName);
	}

	/// <summary>The next start of an install where a guest's hero is saved: "play" on the main menu
	/// (the guest stays signed in, and the game loads the device's save), "not now" to the offer to
	/// sign up, then character selection lists the saved hero, selected.</summary>
	public static void ToSavedGuestsCharacterSelection(string dataFolder)
	{
		NextStart(dataFolder);
		Do("click PlayButton");
		if (!World.StepUntil(() => OnScreen("NotNowButton"), 60))
			throw new System.InvalidOperationException("the guest was never asked to sign up");
		Do("click NotNowButton");
		if (!World.StepUntil(() => Application.loadedLevelName == "scCharacterSelection" && OnScreen("HasChar/PlayButton"), 300))
			throw new System.InvalidOperationException("character selection never showed the saved hero: " + Application.loadedLevelName);
	}

	/// <summary>The age gate, if it shows (a pass is kept on the device): the year wheel turned back
	/// the given years from this year (1 January), then Continue.</summary>
	public static void PassAgeGate(int years = 20)
	{
		if (!World.StepUntil(() => OnScreen("ContinueButton"), 5))
			return;
		World.Frames(5);
		for (int i = 0; i < years; i++)
			Do("click YearDownButton");
		Do("click ContinueButton");
	}

	/// <summary>The next start of the same install (as NextStart) with the game-server stand-in: a saved
	/// account logs itself in as the menu opens.</summary>
	public static void NextStartOnServer(string dataFolder, string apiUrl)
	{
		var options = new HostOptions { DataFolder = dataFolder, ApiUrl = apiUrl, DownloadUrl = apiUrl + "downloads" };
		options.Apply();
		Program.Start(Program.FirstScene);
		if (!World.StepUntil(() => Application.loadedLevelName == "scMainMenu" && OnScreen("PlayButton") && !OnScreen("VersionCheckPopup")))
			throw new System.InvalidOperationException("the main menu never came: " + Application.loadedLevelName);
	}

	/// <summary>From character selection with a hero selected: the free slot chosen and "create", a new
	/// hero named (first name two down) and saved, the tutorial's spirit animal chosen, and the
	/// tutorial's end called (as RegisteredHeroInCourtyard), which creates him on the server and loads
	/// the courtyard. Returns his name.</summary>
	public static string SecondHeroFromSelection()
	{
		CharacterSlot free = System.Array.Find(Object.FindObjectsOfType<CharacterSlot>(), s => s.m_FreeSlotGroup.activeSelf);
		UICamera.SimulateClick(free.gameObject);
		Do("click CreateButton");
		return HeroFromCustomiser(2);
	}

	// From the customiser: the first name turned the given steps down and accepted, "save", the
	// tutorial's spirit animal chosen, and the tutorial's end called, which saves the hero and loads
	// the courtyard. Returns his name.
	static string HeroFromCustomiser(int firstNameSteps)
	{
		if (!WaitFor(() => Application.loadedLevelName == "scCharacterCustomiser" && OnScreen("SaveButton")))
			throw new System.InvalidOperationException("the character customiser never came: " + Application.loadedLevelName);
		World.Frames(30);
		Do("click NameButton");
		for (int i = 0; i < firstNameSteps; i++)
			Do("click FirstNameDownButton");
		World.Frames(30);
		Do("click NameAcceptButton");
		string name = GameObject.Find("NameLabel").GetComponent<UILabel>().text;
		Do("click SaveButton");
		System.Func<bool> speaking = () => OnScreen("UI Root/DialogueBox/Text");
		if (!World.StepUntil(() => Application.loadedLevelName == "scTutorial" && speaking(), 900))
			throw new System.InvalidOperationException("the tutorial's intro was never spoken: " + Application.loadedLevelName);
		Do("click ContinueButton");
		Do("click MoveToTalkMarker");
		if (!World.StepUntil(speaking, 600))
			throw new System.InvalidOperationException("the hero never reached Olvan Lenori");
		Do("click ContinueButton");
		if (!World.StepUntil(() => OnScreen("PetNameButton"), 300))
			throw new System.InvalidOperationException("the animal creator never opened");
		Do("click PetNameButton");
		World.Frames(30);
		Do("click AcceptPetNameButton");
		Do("click ConfirmAnimalButton");
		Do("click ConfirmPetButton");
		if (!World.StepUntil(speaking, 300))
			throw new System.InvalidOperationException("Olvan Lenori never spoke after the pet came");
		Object.FindObjectOfType<TutorialManager>().EndTutorial();
		if (!WaitFor(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && OnScreen("CreatePublicCouncilButton")))
			throw new System.InvalidOperationException("the hero was never saved and taken to the courtyard: " + Application.loadedLevelName);
		return name;
	}

	/// <summary>In the dungeon: a click on the ground at a point of the maze (as the start's click on a
	/// thing of the game world: the left mouse button pressed where the main camera shows it), which
	/// sends the hero there.</summary>
	public static void ClickGround(Vector3 point)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(point);
		Input.SimulateMouse(0, new Vector2(screen.x, screen.y));
		World.Frames(1);
	}

	/// <summary>From the town, the quest board's first quest begun: the dungeon loaded with its enemies,
	/// its first hint closed.</summary>
	public static void BeginFirstQuest()
	{
		Do("click QuestMasterButton");
		Do("click QuestSign0");
		Do("click BeginQuestButton");
		if (!World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && !LoadingScreen.IsLoadingScreenActive
			&& Object.FindObjectsOfType<AIController>().Length > 0, 1500))
			throw new System.InvalidOperationException("the dungeon never came: " + Application.loadedLevelName);
		Do("click QuestStartOkButton");
	}

	/// <summary>From the town's list of councils (which covers the town), a new public council, then the
	/// quest master's match with friends (its button) started at once from its lobby: the match's level loaded.</summary>
	public static void StartMatchWithFriends(string button, string level)
	{
		CreatePublicCouncil();
		Do("click QuestMasterButton");
		Do("click " + button);
		if (!WaitFor(() => OnScreen("StartNowButton") && PhotonNetwork.room != null))
			throw new System.InvalidOperationException("the friends lobby never opened");
		Do("click StartNowButton");
		if (!WaitFor(() => Application.loadedLevelName == level))
			throw new System.InvalidOperationException(level + " never loaded");
	}

	/// <summary>In the dungeon, the treasure room entered as the way out enters it, its first hint closed.</summary>
	public static void EnterTreasureRoom()
	{
		TreasureRoomHelper.EnterTreasureRoom();
		if (!World.StepUntil(() => Application.loadedLevelName == "TreasureRoom" && !LoadingScreen.IsLoadingScreenActive, 900))
			throw new System.InvalidOperationException("the treasure room never came");
		World.Frames(30);
		Do("click FirstTreasureRoomOkButton");
	}

	/// <summary>In the town: the hero put together (his paper doll merged, so the town's loading
	/// blocker, which takes the clicks meant for the town's places until then, is gone), and the
	/// camera back on him from the map it shows him on at first.</summary>
	public static void HeroInTown()
	{
		if (!WaitFor(() => PlayerCombatant.m_Instance != null && !OnScreen("PlayerLoadingBlocker") && !CourtyardMapManager.m_InMapMode
			&& MultiplayerSceneHelper.Instance.m_CameraFollowTransform.target == PlayerCombatant.m_Instance.m_Transform))
			throw new System.InvalidOperationException("the hero was never put together in the town: " + Application.loadedLevelName);
	}

	/// <summary>A new start of a registered account with a hero: logged in from the log-in screen, the
	/// hero in a new hero's gear, then the town loaded.</summary>
	public static void LoggedInToTown(string apiUrl, string username)
	{
		ToMainMenu(apiUrl);
		OpenLogIn();
		LogIn(username, "secret12");
		if (!WaitFor(() => Application.loadedLevelName != "scMainMenu" && !LoadingScreen.IsLoadingScreenActive))
			throw new System.InvalidOperationException("the log-in never left the main menu");
		PersistentPlayerData.m_PlayerData.m_PlayerEquipment = PlayerEquipmentData.GetDefault(true);
		Do("scene scGreenCloak_Courtyard");
	}
}
