// The scene table's data: for each scene name the code loads, the objects and components that the
// code implies the scene holds (the scripts that start its flow, the managers its scripts find by
// type, singleton, name or tag, its cameras and the buttons that call its scripts). A scene of the
// build list that isn't here (a dungeon tile or boss room, loaded additively) is a root named after
// the scene, as TileManager_2 and Large_Room_Loader find it.
using System.Collections.Generic;
using System.Linq;

public static partial class SceneTable
{
	// An NGUI screen: a UIRoot with its UI camera.
	static SceneObject[] UI(string root)
	{
		return new[] { O(root, "UIRoot").L("NGUI"), O(root + "/Camera", "Camera", "UICamera").L("NGUI") };
	}

	static SceneObject MainCamera()
	{
		return O("Main Camera", "Camera", "AudioListener").T("MainCamera");
	}

	// A button that sends its click to a function of a script on the target object (UIButtonMessage).
	static SceneObject Button(string path, string target, string function)
	{
		return O(path, "UIButtonMessage").L("NGUI").S("UIButtonMessage.target=@" + target, "UIButtonMessage.functionName=" + function);
	}

	// SingleButtonPopup: its parent is shown, and its button text sits on the accept button.
	static SceneObject[] Popup(string root)
	{
		string p = root + "/SingleButtonPopup";
		return new[]
		{
			O(p, "SingleButtonPopup").S("SingleButtonPopup.m_Parent=@" + p + "/Parent", "SingleButtonPopup.m_Title=@" + p + "/Parent/Title",
				"SingleButtonPopup.m_Description=@" + p + "/Parent/Description", "SingleButtonPopup.m_ButtonText=@" + p + "/Parent/AcceptButton/Text"),
			O(p + "/Parent").Off(), O(p + "/Parent/Title", "UILabel"), O(p + "/Parent/Description", "UILabel"),
			Button(p + "/Parent/AcceptButton", p, "OnAcceptButtonClick"), O(p + "/Parent/AcceptButton/Text", "UILabel"),
		};
	}

	// The loading screen with its hints (a PvP load shows hint 40, so there are 41).
	static SceneObject[] LoadingScreen(string path)
	{
		string[] hints = Enumerable.Range(0, 41).Select(i => path + "/Screen/Hints/Hint" + i.ToString("00")).ToArray();
		return new[] { O(path, "LoadingScreen").S("LoadingScreen.m_LoadingScreen=@" + path + "/Screen",
				"LoadingScreen.m_LoadingHints=" + string.Join(",", hints.Select(h => "@" + h))), O(path + "/Screen") }
			.Concat(hints.Select(h => O(h))).ToArray();
	}

	// The local hero and pet of a single-player scene (found by tag "Player", as "PetParent" and
	// through PlayerCombatant.m_Instance / PetManager.m_Instance).
	static SceneObject[] Hero()
	{
		return new[]
		{
			O("Player", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PlayerCombatant").T("Player").L("Player"),
			O("PetParent"),
			O("PetParent/Pet", "CapsuleCollider", "Rigidbody", "NavigationAgentComponent", "PetCombatant", "PetManager"),
		};
	}

	// What a level where the hero fights holds: the clock, the enemy and loot managers, the quest HUD.
	static SceneObject[] GameLevel()
	{
		return new[]
		{
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("EnemyManager", "EnemyManager"),
			O("EnemySpawnManager", "EnemySpawnManager"),
			O("LootManager", "LootManager", "PseudoRandomDistributionManager"),
			O("DifficultyControlManager", "DifficultyControlManager"),
			O("InteractiveSpawnManager", "InteractiveSpawnManager"),
			O("ScriptReferenceConnector", "ScriptReferenceConnector"),
			O("SceneSoundManager", "SceneSoundManager"),
			O("NotificationSystem", "NotificationSystem"),
			O("QuestArrowManager", "QuestArrowManager"),
			O("HealthBarHelper", "HealthBarHelper"),
			O("UI Root/HUD", "CurrentQuestsDisplay", "DungeonExpBars"),
			O("UI Root/HoverTooltip", "HoverTooltip"),
			O("UI Root/WinMenu", "WinMenu", "SkillRewardsManager").Off(),
		};
	}

	static SceneObject[] Scene(params object[] parts)
	{
		return parts.SelectMany(p => p as SceneObject[] ?? new[] { (SceneObject)p }).ToArray();
	}

	public static readonly Dictionary<string, SceneObject[]> Scenes = new Dictionary<string, SceneObject[]>
	{
		// The game's start. The persistent managers live here (each keeps itself with DontDestroyOnLoad,
		// or sits under "PersistentAll", which CorePersistent keeps and DungeonStateManager parents to).
		{ "scPrePreMainMenu", Scene(
			O("I18nMonoBehaviour", "I18nMonoBehaviour"),
			O("PersistentAll", "CorePersistent").S("CorePersistent.m_WebBuildApiUrl=$CurrentApiUrl"),
			UI("PersistentAll/UI Root"),
			LoadingScreen("PersistentAll/UI Root/LoadingScreen"),
			O("PersistentAll/MultiplayerPhotonManager", "MultiplayerPhotonManager"),
			O("PersistentAll/PhotonChatManager", "PhotonChatManager"),
			O("PersistentAll/MultiplayerInvitesManager", "MultiplayerInvitesManager"),
			O("PersistentAll/ConstantsHolder", "ConstantsHolder"),
			O("PersistentAll/MedalFramework", "MedalFramework"),
			O("PersistentAll/PlayerSettingsLoader", "PlayerSettingsLoader"),
			O("PersistentAll/LevelMusicManager", "AudioSource", "LevelMusicManager"),
			O("PersistentAll/GameObjectPoolManager", "GameObjectPoolManager").S("GameObjectPoolManager.m_Prefab=@prefab.GameObjectPool"),
			O("prefab.GameObjectPool", "GameObjectPool"),
			O("CurrentUser", "CurrentUser"),
			O("DatabaseUpdater", "DatabaseUpdater"),
			O("DatabaseManagerSpiritAnimals", "DatabaseManagerSpiritAnimals"),
			O("PersistentPlayerData", "PersistentPlayerData"),
			O("QuestManager", "QuestManager"),
			O("SoundManager", "SoundManager"),
			O("jalvibexAssetBundleManager", "jalvibexAssetBundleManager"),
			O("DownloadURLGrabber", "DownloadURLGrabber")) },

		// Every LoadLevelThroughBlank passes here: BlankSceneScript loads the target.
		{ "scBlank", Scene(
			O("Camera", "Camera"),
			O("BlankSceneScript", "BlankSceneScript")) },

		// The database update and the splash video; both done, LoadMainMenuWhenReady loads the menu.
		{ "scPreMainMenu", Scene(
			UI("UI Root"),
			O("LoadMainMenuWhenReady", "LoadMainMenuWhenReady"),
			O("UI Root/Splash", "SplashAnimator").S("SplashAnimator.objectToCall=@LoadMainMenuWhenReady",
				"SplashAnimator.methodToCall=SplashVideoReady", "SplashAnimator.fadeTime=1"),
			O("UI Root/Splash/VideoSplashPlayer", "AudioSource", "MMT.MobileMovieTexture", "VideoSplashPlayer")
				.S("VideoSplashPlayer.splashVideoFilename=Splash.mp4")) },

		// Log-in, registration, guest play, then "play" goes to character selection.
		{ "scMainMenu", Scene(
			UI("UI Root"),
			O("UI Root/MainMenu", "MainMenuManager").S("MainMenuManager.m_InitialScreen=@UI Root/MainMenu/InitialScreen",
				"MainMenuManager.m_LogOutButton=@UI Root/MainMenu/InitialScreen/LogOutButton",
				"MainMenuManager.m_UpgradeGuestAccountButton=@UI Root/MainMenu/InitialScreen/UpgradeGuestAccountButton"),
			O("UI Root/MainMenu/InitialScreen"),
			Button("UI Root/MainMenu/InitialScreen/PlayButton", "UI Root/MainMenu", "PlayPressed"),
			Button("UI Root/MainMenu/InitialScreen/UsernameButton", "UI Root/MainMenu", "UsernamePressed"),
			Button("UI Root/MainMenu/InitialScreen/LogOutButton", "UI Root/MainMenu", "LogOutPressed"),
			Button("UI Root/MainMenu/InitialScreen/UpgradeGuestAccountButton", "UI Root/MainMenu", "UpgradeGuestAccountPressed"),
			Button("UI Root/MainMenu/InitialScreen/QuitButton", "UI Root/MainMenu", "QuitGame"),
			O("UI Root/MainMenu/LogInScreen", "MMLogInScreen").Off(),
			Button("UI Root/MainMenu/LogInScreen/LogInButton", "UI Root/MainMenu/LogInScreen", "LogInPressed"),
			Button("UI Root/MainMenu/LogInScreen/GuestButton", "UI Root/MainMenu/LogInScreen", "ContinueAsGuest"),
			Button("UI Root/MainMenu/LogInScreen/RegisterButton", "UI Root/MainMenu/LogInScreen", "RegisterPressed"),
			Button("UI Root/MainMenu/LogInScreen/ForgotButton", "UI Root/MainMenu/LogInScreen", "ForgotPressed"),
			Button("UI Root/MainMenu/LogInScreen/CloseButton", "UI Root/MainMenu/LogInScreen", "ClosePressed"),
			O("UI Root/MainMenu/RegistrationScreen", "MMRegistrationScreen").Off(),
			O("UI Root/MainMenu/ForgotPasswordScreen", "MMForgotPasswordScreen").Off(),
			O("UI Root/MainMenu/CodeEntryPanel", "MMCodeEntryPanel").Off(),
			O("UI Root/MainMenu/AgeChecker", "MMAgeChecker").Off(),
			O("UI Root/RegisterGuestAccountPopup", "RegisterGuestAccountPopup"),
			Popup("UI Root")) },

		// The account's heroes as slots; play the selected one or create a new one.
		{ "scCharacterSelection", Scene(
			UI("UI Root"), MainCamera(),
			O("PreMainCharacterSelection", "PreMainCharacterSelection"),
			O("UI Root/CharacterSelection", "CharacterSelection").S("CharacterSelection.m_SlotPrefab=@prefab.CharacterSlot"),
			O("prefab.CharacterSlot", "UIImageButton", "BoxCollider", "CharacterSlot"),
			O("UI Root/CharacterSelection/Grid", "UIGrid"),
			Button("UI Root/CharacterSelection/PlayButton", "UI Root/CharacterSelection", "PlaySelectedChar"),
			Button("UI Root/CharacterSelection/CreateButton", "UI Root/CharacterSelection", "CreateNewChar"),
			Button("UI Root/CharacterSelection/DeleteButton", "UI Root/CharacterSelection", "DeletePressed"),
			Button("UI Root/CharacterSelection/MainMenuButton", "UI Root/CharacterSelection", "BackToMainMenu"),
			O("UI Root/GameSaveBrokenPopup", "GameSaveBrokenPopup"),
			O("CharacterPetGroup/Stage/PaperDoll", "PaperDollMaker")) },

		// A new hero: looks, pet and names; saving starts the tutorial.
		{ "scCharacterCustomiser", Scene(
			UI("UI Root"), MainCamera(),
			O("Character", "Animation", "CharacterCustomiser"),
			O("UI Root/NameMenu", "CharacterNameSelector"),
			O("UI Root/PetNameMenu", "PetNameSelector"),
			Button("UI Root/SaveButton", "Character", "SavePlayerData"),
			Button("UI Root/RandomiseButton", "Character", "RandomiseAppearance"),
			Button("UI Root/NameMenu/AcceptButton", "UI Root/NameMenu", "AcceptName"),
			Button("UI Root/NameMenu/RandomButton", "UI Root/NameMenu", "RandomName"),
			Button("UI Root/PetNameMenu/AcceptButton", "UI Root/PetNameMenu", "AcceptName"),
			Button("UI Root/PetNameMenu/RandomButton", "UI Root/PetNameMenu", "RandomName"),
			O("SceneSoundManager", "SceneSoundManager")) },

		// The tutorial quest: the hero, its pet and the first fights.
		{ "scTutorial", Scene(
			UI("UI Root"), MainCamera(), Hero(), GameLevel(),
			O("TutorialManager", "TutorialManager"),
			O("DungeonTutorial", "DungeonTutorial")) },

		// The town: the menu of places (quest master, armoury, merchant, skills, lair), the room list
		// of the multiplayer lobby, friends and chat; players are spawned over the network.
		{ "scGreenCloak_Courtyard", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("MultiplayerSceneHelper", "MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_NetworkPlayerToClone=@prefab.NetworkPlayer"),
			O("prefab.NetworkPlayer", "MultiplayerPlayerCharacter"),
			O("CourtyardRoomManager", "CourtyardRoomManager"),
			O("CourtyardMapManager", "CourtyardMapManager"),
			O("SceneSoundManager", "SceneSoundManager"),
			O("HealthBarHelper", "HealthBarHelper"),
			O("UI Root/CourtyardNavManager", "CourtyardNavManager"),
			O("UI Root/CourtyardLobbyManager", "CourtyardLobbyManager"),
			O("UI Root/QuickNavDialogueManager", "QuickNavDialogueManager"),
			O("UI Root/QuickNavTutorial", "QuickNavTutorial"),
			O("UI Root/QuestMasterGUI", "QuestMasterGUI"),
			O("UI Root/CourtyardFriendsGUI", "CourtyardFriendsGUI"),
			O("UI Root/ChatBoxManager", "ChatBoxManager"),
			O("UI Root/ChatInput", "UIInput", "ChatMP"),
			O("UI Root/MultiplayerGesturesManager", "MultiplayerGesturesManager"),
			O("UI Root/OptionsButtonPopup", "OptionsButtonPopup"),
			O("UI Root/SettingsPanel", "SettingsPanel").Off(),
			O("UI Root/HoverTooltip", "HoverTooltip"),
			O("UI Root/DailyReward", "DailyRewardQuickNav"),
			Button("UI Root/CourtyardNavManager/QuestMasterButton", "UI Root/CourtyardNavManager", "SwitchToQuestMaster"),
			Button("UI Root/CourtyardNavManager/ArmouryButton", "UI Root/CourtyardNavManager", "SwitchToArmoury"),
			Button("UI Root/CourtyardNavManager/MerchantButton", "UI Root/CourtyardNavManager", "SwitchToShadyMerchant"),
			Button("UI Root/CourtyardNavManager/SkillsButton", "UI Root/CourtyardNavManager", "SwitchToSkills"),
			Button("UI Root/CourtyardNavManager/LairButton", "UI Root/CourtyardNavManager", "GoToLair"),
			Button("UI Root/CourtyardNavManager/BackButton", "UI Root/CourtyardNavManager", "SwitchToInitial"),
			Button("UI Root/CourtyardNavManager/MainMenuButton", "UI Root/CourtyardNavManager", "GoToMainMenu"),
			Popup("UI Root")) },

		// The town as a menu window (treated as the courtyard by the code's scene checks).
		{ "scQuickNavWindow", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("SceneSoundManager", "SceneSoundManager"),
			O("UI Root/QuickNavPopupManager", "QuickNavPopupManager"),
			O("UI Root/QuickNavDialogueManager", "QuickNavDialogueManager"),
			O("UI Root/QuickNavTutorial", "QuickNavTutorial"),
			O("UI Root/QuickNavExpBar", "QuickNavExpBar"),
			O("UI Root/QuickNavSaveBox", "QuickNavSaveBox"),
			O("UI Root/QuestMasterGUI", "QuestMasterGUI"),
			O("UI Root/DailyReward", "DailyRewardQuickNav"),
			O("UI Root/HoverTooltip", "HoverTooltip"),
			Button("UI Root/QuickNavPopupManager/QuestMasterButton", "UI Root/QuickNavPopupManager", "SwitchToQuestMaster"),
			Button("UI Root/QuickNavPopupManager/LibraryButton", "UI Root/QuickNavPopupManager", "SwitchToLibrary"),
			Button("UI Root/QuickNavPopupManager/ArmouryButton", "UI Root/QuickNavPopupManager", "SwitchToArmoury"),
			Button("UI Root/QuickNavPopupManager/MerchantButton", "UI Root/QuickNavPopupManager", "SwitchToShadyMerchant"),
			Button("UI Root/QuickNavPopupManager/SkillsButton", "UI Root/QuickNavPopupManager", "SwitchToSkills"),
			Button("UI Root/QuickNavPopupManager/LairButton", "UI Root/QuickNavPopupManager", "GoToLair"),
			Button("UI Root/QuickNavPopupManager/BackButton", "UI Root/QuickNavPopupManager", "SwitchToInitial"),
			Button("UI Root/QuickNavPopupManager/MainMenuButton", "UI Root/QuickNavPopupManager", "GoToMainMenu")) },

		// A quest's maze of tiles (DungeonManager runs here only; its tiles load additively).
		{ "scGameLevel_Dungeon", Scene(
			UI("UI Root"), MainCamera(), Hero(), GameLevel(),
			O("DungeonManager", "DungeonManager").S("DungeonManager.m_TileManager_2=@TileManager"),
			O("TileManager", "TileManager_2").S("TileManager_2.m_Player=@Player", "TileManager_2.m_Pet=@PetParent"),
			O("DungeonLevelGenerator", "DungeonLevelGenerator_2"),
			O("InteractiveObjectManager", "InteractiveObjectManager"),
			O("Large_Room_Loader", "Large_Room_Loader")) },

		// A quest's end room (Large_Room_Loader runs here only; the room loads additively).
		{ "scGameLevel_Room", Scene(
			UI("UI Root"), MainCamera(), Hero(), GameLevel(),
			O("Large_Room_Loader", "Large_Room_Loader").S("Large_Room_Loader.m_PlayerGO=@Player", "Large_Room_Loader.m_PetGO=@PetParent"),
			O("RoomManager", "RoomManager"),
			O("InteractiveObjectManager", "InteractiveObjectManager"),
			O("DungeonManager", "DungeonManager")) },

		// The treasure room after a dungeon: chests to open, then the exit.
		{ "TreasureRoom", Scene(
			UI("UI Root"), MainCamera(), Hero(), GameLevel(),
			O("TreasureRoomHelper", "TreasureRoomHelper")) },

		// The hero's room: furniture and the pet; training starts the runner mini-game (RunnerGameLoader,
		// a plain class made by PetMiniGameManager).
		{ "scPetLair", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("SceneSoundManager", "SceneSoundManager"),
			O("IngameCursor", "IngameCursor"),
			O("LairCustomiser", "LairCustomiser"),
			O("LairPetManager", "LairPetManager"),
			O("LairTutorial", "LairTutorial"),
			O("PetMiniGameManager", "PetMiniGameManager"),
			O("UI Root/MessageParent", "UIPanel"),
			O("UI Root/MessageParent/MessageManager", "MessageManager"),
			Button("UI Root/FurnitureButton", "LairCustomiser", "FurnitureMode"),
			Button("UI Root/TrainButton", "PetMiniGameManager", "TrainButtonPressed"),
			Button("UI Root/ExitButton", "PetMiniGameManager", "ExitGame")) },

		// The pet's runner mini-game: the track, the runner and its sounds.
		{ "SARunnerGame", Scene(
			UI("UI Root"), MainCamera(),
			O("scrTimeKeeper", "scrTimeKeeper").S("scrTimeKeeper.b_autoStart=true"),
			O("Runner", "PlayerController").S("PlayerController.player=@Runner/Animal"),
			O("Runner/Animal", "Rigidbody", "CapsuleCollider", "AnimalController").T("Player").L("Player"),
			O("TrackGenerator", "TrackGenerator"),
			O("RunnerSoundManager", "AudioSource", "RunnerSoundManager"),
			O("UI Root/GoalClock", "GoalClock")) },

		// The multiplayer raid: players spawned over the network, waves of enemies.
		{ "Multiplayer01", Scene(
			UI("UI Root"), MainCamera(), GameLevel(),
			O("MultiplayerSceneHelper", "MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_NetworkPlayerToClone=@prefab.NetworkPlayer"),
			O("prefab.NetworkPlayer", "MultiplayerPlayerCharacter"),
			O("MultiplayerRoomManager", "MultiplayerRoomManager"),
			O("MultiplayerSpawnManager", "MultiplayerSpawnManager"),
			O("UI Root/MultiplayerGesturesManager", "MultiplayerGesturesManager"),
			O("UI Root/ChatBoxManager", "ChatBoxManager"),
			O("UI Root/ChatInput", "UIInput", "ChatMP"),
			O("UI Root/GameOver", "MultiplayerGameOverScreen").Off(),
			O("UI Root/WinMenu", "MultiplayerWinMenu").Off()) },

		// The multiplayer battle (attack and defend): towers, teams and their messages.
		{ "Multiplayer03", Scene(
			UI("UI Root"), MainCamera(), GameLevel(),
			O("MultiplayerSceneHelper", "MultiplayerSceneHelper").S("MultiplayerSceneHelper.m_NetworkPlayerToClone=@prefab.NetworkPlayer"),
			O("prefab.NetworkPlayer", "MultiplayerPlayerCharacter"),
			O("MultiplayerRoomManager", "AnD_RoomManager", "AnDBattleStatManager"),
			O("MultiplayerSpawnManager", "MultiplayerSpawnManager2"),
			O("UI Root/GoalClock", "GoalClock"),
			O("UI Root/PvpMessageSystem", "PvpMessageSystem"),
			O("UI Root/MultiplayerGesturesManager", "MultiplayerGesturesManager"),
			O("UI Root/ChatBoxManager", "ChatBoxManager"),
			O("UI Root/ChatInput", "UIInput", "ChatMP"),
			O("UI Root/WinScreen", "AnDWinScreenManager").Off(),
			O("UI Root/WinMenu", "MultiplayerWinMenu2").Off()) },

		// The particle tool scene (a name in Constants; nothing loads it).
		{ "scParticleMakerScene", Scene(
			MainCamera(),
			O("scrParticleEffectManager", "scrParticleEffectManager")) },
	};
}
