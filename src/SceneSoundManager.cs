/*
 * Works out which sounds a scene needs, has their asset bundles loaded, hands the clips to
 * SoundManager and starts the scene's music. Awake, unless CanPlayMusic rules it out, shows a
 * loading screen, passes the inspector clips and cancel flags to SoundManager, and calls
 * StartBGSounds. Non-tutorial dungeons wait until the player, the enemies and any maze are ready,
 * then CheckSoundsAssets gathers tags from combatants, level music and loot constants; courtyards
 * request every possible player and pet sound instead. Both paths end in LoadAssetBundlesForTags,
 * whose callback StartLoadingToPlay builds the clips, picks the music and closes the loading
 * screen. Other scenes play the standard music and close the screen at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Describes one playable sound; ManagedAudioSource reads its clip, loop flag, custom volume and
/// category when it plays it.
/// </summary>
[System.Serializable]
public class SoundClip
{
	public string m_SoundID;
	public AudioClip m_Sound = null;
	public string m_Tag;
	public float m_CustomVolume;
	public bool m_Loop = false;
	public DatabaseSoundAsset.SoundCategory m_Category = DatabaseSoundAsset.SoundCategory.SFX;
	public ManagedAudioSource m_CurrentSource = null;
}

//This script should be put on every scene and will manage all sounds needed for this scene, set them 
//and start them
public class SceneSoundManager : MonoBehaviour
{
	private SoundManager m_SoundManager = null;

	public SoundClip[] m_SoundClips = null; 
	/// <summary>
	/// Stays null until CheckSoundsAssets or CheckSoundAssetsForCourtyard creates it, then is
	/// filled from dbSoundAssets in LoadSoundClips.
	/// </summary>
	public Dictionary<string, SoundClip> m_SoundsList = null;

	public string m_StandardMusicTag;
	public string[] m_CombatMusicTags = null;
	public string[] m_ConstantAmbientTags = null;

	public bool m_CancelPreviousSoundsAtStart = false;
	public bool m_CancelOwnSoundsAtEnd = false;

	public bool m_PlayOnFirstUpdate = false;

	public bool m_IsDungeon = false;

	private bool m_HasStarted = false;

	/// <summary>
	/// Id from ShowLoadingScreen; -1 means no loading screen is pending for this manager.
	/// </summary>
	private int m_LoadingScreenId = -1;

	/// <summary>
	/// Needed sound assets keyed by tag, so each tag appears once; the bundle tag lists built from
	/// it can still name the same bundle more than once.
	/// </summary>
	private Dictionary<string, DatabaseSoundAsset> dbSoundAssets= null;
	#region Monobehaviour Main Methods
	void Awake()
	{
		// When this is false nothing is set up: no loading screen, no SoundManager calls, and
		// m_SoundManager stays null.
		if (!CanPlayMusic())
		{
			return;
		}
		m_LoadingScreenId = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
		// Must be assigned before StartBGSounds, which plays through m_SoundManager.
		m_SoundManager = SoundManager.Instance;
		m_SoundManager.SetSoundsToLoad(m_SoundClips);
		m_SoundManager.SendSceneParams(m_CancelPreviousSoundsAtStart, m_CancelOwnSoundsAtEnd, this);

		StartBGSounds();
	}

	void Start()
	{
	}
	#endregion

	#region Sound Check Methods
	//BELOW -> Courtyard sound checks
	private void CheckSoundAssetsForCourtyard()
	{
		// Courtyards don't inspect spawned combatants; they request every sound a player or pet
		// could use.
		dbSoundAssets = new Dictionary<string, DatabaseSoundAsset>();
		m_SoundsList = new Dictionary<string, SoundClip>();
		string[] requiredPlayerSoundTags = PlayerCombatant.GetAllPossiblePlayerSounds();
		foreach (string reqTag in requiredPlayerSoundTags)
		{
			AddDBSoundAsset(dbSoundAssets, reqTag);
		}
		string[] requiredPetSoundTags = PetCombatant.GetAllPossiblePetSounds();
		foreach (string reqTag in requiredPetSoundTags)
		{
			AddDBSoundAsset(dbSoundAssets, reqTag);
		}
		List<string> assetBuncheTags = new List<string>();
		foreach (KeyValuePair<string, DatabaseSoundAsset> item in dbSoundAssets)
		{
			assetBuncheTags.Add(item.Value.GetBelongsToAssetBundleTag());
		}
		// StartLoadingToPlay runs once the bundles are loaded, and it is what closes the loading
		// screen for this path.
		jalvibexAssetBundleManager.m_Instance.LoadAssetBundlesForTags(assetBuncheTags.ToArray(), StartLoadingToPlay);
	}
	private void CheckSoundsAssets()
	{
		// Removing itself from PlayerSkillsAndSoundLoaded makes a run through that event a
		// one-off; removing a handler that was never added has no effect.
		PlayerCombatant.PlayerSkillsAndSoundLoaded -= CheckSoundsAssets;
		dbSoundAssets = new Dictionary<string, DatabaseSoundAsset>();
		m_SoundsList = new Dictionary<string, SoundClip>();
		//Find all enemies possible moves
		if (JALVIBEXApplication.loadedLevelName != "TreasureRoom" && !Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			// Single-player, non-treasure levels: collect skill sounds from every spawned enemy
			// that has a Combatant, walking each enemy type's list.
			EnemyManager enemyManager = EnemySpawnManager.instance.GetEnemyManager();
			Dictionary<string, List<AIController>> allEnemyAIControllers = enemyManager.GetEnemyAIControllers();
			foreach (KeyValuePair<string, List<AIController>> enemiesOfSameType in allEnemyAIControllers)
			{
				List<AIController> enemiesOfType = enemiesOfSameType.Value;
				foreach (AIController enemyController in enemiesOfType)
				{
					Combatant comb = enemyController.GetComponent<Combatant>();
					if (comb != null)
					{
						string[] requiredSoundTags = comb.GetAllCombatantSkillSounds();
						foreach (string reqTag in requiredSoundTags)
						{
							AddDBSoundAsset(dbSoundAssets, reqTag);
						}
					}
				}
			}
		}
		else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
		{
			// Raid: every SFX asset in the database except those in the BASE_PLAYER_SOUNDS and
			// BASE_SOUNDS bundles.
			foreach (DatabaseSoundAsset item in DatabaseManagerSpiritAnimals.m_DatabaseData.m_SoundAssetDatabase)
			{
				if (item.GetSoundCategory() == DatabaseSoundAsset.SoundCategory.SFX && item.GetBelongsToAssetBundleTag() != "BASE_PLAYER_SOUNDS" && item.GetBelongsToAssetBundleTag() != "BASE_SOUNDS")
				{
					AddDBSoundAsset(dbSoundAssets, item.GetSoundAssetTag());
				}
			}
		}
		else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			foreach (DatabaseSoundAsset item in DatabaseManagerSpiritAnimals.m_DatabaseData.m_SoundAssetDatabase)
			{
				if (item.GetSoundCategory() == DatabaseSoundAsset.SoundCategory.SFX && item.GetBelongsToAssetBundleTag() != "BASE_PLAYER_SOUNDS" && item.GetBelongsToAssetBundleTag() != "BASE_SOUNDS")
				{
					// PvP narrows the same SFX set to tags containing spider or conqueror, matched
					// without regard to case through ToLower.
					if(item.GetSoundAssetTag().ToLower().Contains("spider") || item.GetSoundAssetTag().ToLower().Contains("conqueror"))
					{
						AddDBSoundAsset(dbSoundAssets, item.GetSoundAssetTag());
					}
				}
			}
		}
		//Find Players possible moves
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			// Single player: only the skills of the player and pet actually present are requested;
			// a missing combatant is skipped.
			PlayerCombatant playerCombatant = (PlayerCombatant)FindObjectOfType(typeof(PlayerCombatant));
			if (playerCombatant != null)
			{
				string[] requiredPlayerSoundTags = playerCombatant.GetAllCombatantSkillSounds();
				foreach (string reqTag in requiredPlayerSoundTags)
				{
					AddDBSoundAsset(dbSoundAssets, reqTag);
				}
			}
			//Find Pets possible moves
			PetCombatant petCombatant = (PetCombatant)FindObjectOfType(typeof(PetCombatant));
			if (petCombatant != null)
			{
				string[] requiredPetSoundTags = petCombatant.GetAllCombatantSkillSounds();
				foreach (string reqTag in requiredPetSoundTags)
				{
					AddDBSoundAsset(dbSoundAssets, reqTag);
				}
			}
		}
		else//multiplayer
        {
			
			// Multiplayer requests every possible player and pet sound.
			string[] requiredPlayerSoundTags = PlayerCombatant.GetAllPossiblePlayerSounds();
			foreach (string reqTag in requiredPlayerSoundTags)
			{
				AddDBSoundAsset(dbSoundAssets, reqTag);
			}
			string[] requiredPetSoundTags = PetCombatant.GetAllPossiblePetSounds();
			foreach (string reqTag in requiredPetSoundTags)
			{
				AddDBSoundAsset(dbSoundAssets, reqTag);
			}
		}
		//Load BG music of the tile-Set, make sure the sounds are played when the level is loaded
		List<string> musicTags = new List<string>();
		// Normal levels load their tile-set music. Boss rooms and multiplayer load all three boss
		// tracks so that the random pick in StartLoadingToPlay is always loaded, and the treasure
		// room loads its single track.
		if (JALVIBEXApplication.loadedLevelName != "scGameLevel_Room" && JALVIBEXApplication.loadedLevelName != "TreasureRoom" && !Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			DatabaseTileSet currentSet = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTileSet(QuestManager.m_Instance.GetMainQuest().GetActiveTileSetTag());
			if (currentSet != null)
			{
				musicTags = currentSet.GetBackgroundMusic();
			}
			else
			{
				Debug.LogWarning("Couldnt find tile set for music for tag [" + QuestManager.m_Instance.GetMainQuest().GetActiveTileSetTag() + "].");
				musicTags = new List<string>();
			}
		}
		else if(JALVIBEXApplication.loadedLevelName == "scGameLevel_Room" || Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			musicTags.Add("musicBossBattle1");
			musicTags.Add("musicBossBattle2");
			musicTags.Add("musicBossBattle3");
		}
		else if(JALVIBEXApplication.loadedLevelName == "TreasureRoom")
        {
			musicTags.Add("musicTreasureRoom1");
		}

		foreach (string item in musicTags)
		{
			AddDBSoundAsset(dbSoundAssets, item);
		}

		// Database constants hold comma-separated tag lists; e.g. "a,b" adds the tags a and b.
		string[] playerLootDropSoundTags = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_LOOT_ITEM_DROP").GetStringValue().Split(new char[] { ',' });
		foreach (string item in playerLootDropSoundTags)
		{
			AddDBSoundAsset(dbSoundAssets, item);
		}
		//Open chest sounds
		string[] playerChestDropSoundTags = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_OPEN_CHEST").GetStringValue().Split(new char[] { ',' });
		foreach (string item in playerChestDropSoundTags)
		{
			AddDBSoundAsset(dbSoundAssets, item);
		}
		//Start loading the assets
		List<string> assetTags = new List<string>();
		foreach (KeyValuePair<string, DatabaseSoundAsset> item in dbSoundAssets)
		{
			assetTags.Add(item.Value.GetBelongsToAssetBundleTag());
		}
		jalvibexAssetBundleManager.m_Instance.LoadAssetBundlesForTags(assetTags.ToArray(), StartLoadingToPlay);
	}
	/// <summary>
	/// Skips tags already present, tags with no database asset, and assets tagged "none", so a tag
	/// that comes from several sources is added only once.
	/// </summary>
	private void AddDBSoundAsset(Dictionary<string, DatabaseSoundAsset> a_Dict, string soundTag)
	{
		if (!a_Dict.ContainsKey(soundTag))
		{
			DatabaseSoundAsset sa = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(soundTag);
			if (sa != null && sa.GetSoundAssetTag() != "none")
			{
				a_Dict.Add(soundTag, sa);
			}
        }
    }
	/// <summary>
	/// Follows the same filtering rules as AddDBSoundAsset but stores a converted SoundClip and
	/// logs each addition.
	/// </summary>
	private void AddToDictionary(Dictionary<string, SoundClip> a_Dict, string soundTag)
	{
		if (!a_Dict.ContainsKey(soundTag))
		{
			DatabaseSoundAsset sa = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(soundTag);
            if (sa != null && sa.GetSoundAssetTag() != "none")
            {
				Debug.Log("Adding sound tag " + soundTag + " to the Sound Dictionary (of this scene)");
				a_Dict.Add(soundTag, sa.ToSoundClip());
			}
		}
	}
	#endregion

	#region Sound Playing

	private IEnumerator StartSoundOnNextFrame()
	{
		// Yielding 0 waits one frame, the same as yielding null.
		yield return 0;
		StartBGSounds();
	}

	private void StartBGSounds()
	{
		// On this path m_StandardMusicTag is not played; the music comes from StartLoadingToPlay
		// once the assets are loaded.
		if (m_IsDungeon && JALVIBEXApplication.loadedLevelName != "scTutorial")
		{
			StartCoroutine(CheckIfPlayerAndEnemiesLoaded());
		}
		else
		{
			if (Helper.InCourtyardScene())
			{
				m_SoundManager.PlaySound(m_StandardMusicTag);
				CheckSoundAssetsForCourtyard();
			}
			else
            {
				m_SoundManager.PlaySound(m_StandardMusicTag);
				LoadingScreen.NotifyLoadingComplete(m_LoadingScreenId);
				m_LoadingScreenId = -1;
				
			}
		}

		// Ambient sounds start right away whichever branch above ran.
		foreach (string ambTag in m_ConstantAmbientTags)
		{
			m_SoundManager.PlaySound(ambTag);
		}
	}

	private IEnumerator CheckIfPlayerAndEnemiesLoaded()
	{
		// Two frames always pass before the check, even in multiplayer where no readiness loop
		// follows.
		yield return null;
		yield return null;

		//we should only really need to wait for the player, but having this allows us to really easily change back to waiting for enemies too
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			// Yields until player skills and sounds and the enemies are loaded and, only in
			// scGameLevel_Dungeon, the maze is initialised.
			while (!(PlayerCombatant.m_Instance.m_PlayerSkillsAndSoundLoaded &&
			EnemySpawnManager.instance.m_EnemiesLoaded &&
			!(JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" && !DungeonManager.m_Instance.m_MazeInitialised)))
			{
				yield return null;
			
			}
		}



		CheckSoundsAssets();
	}

	private void StartLoadingToPlay(bool done)
	{
		if (!done)
		{
			Debug.LogError("For some reason the call back for LoadAssetBundlesForTags returned false...");
		}
		// A false result is only logged; clip building and music selection continue regardless.
		LoadSoundClips();
		if (m_IsDungeon && JALVIBEXApplication.loadedLevelName != "scTutorial" && JALVIBEXApplication.loadedLevelName != "scGameLevel_Room" && JALVIBEXApplication.loadedLevelName != "TreasureRoom" && !Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			DatabaseTileSet currentSet = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTileSet(QuestManager.m_Instance.GetMainQuest().GetActiveTileSetTag());
			List<string> musicTags;
			if (currentSet != null)
			{
				musicTags = currentSet.GetBackgroundMusic();
			}
			else
			{
				Debug.LogWarning("Couldn't find tile set for music for tag [" + QuestManager.m_Instance.GetMainQuest().GetActiveTileSetTag() + "].");
				musicTags = new List<string>();
			}
			if (musicTags.Count > 0)
			{
				// Integer Random.Range excludes the maximum, so with 3 tracks the index is 0, 1 or
				// 2.
				string level_music = musicTags[Random.Range(0, musicTags.Count)];
				m_SoundManager.PlaySound(level_music);
			}
		}
		else if(JALVIBEXApplication.loadedLevelName == "scGameLevel_Room" || Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
        {
			// Integer Range(1, 4) yields 1, 2 or 3, matching the three boss tracks requested in
			// CheckSoundsAssets.
			int randNum = Random.Range(1, 4);
			string level_music = "musicBossBattle" + randNum.ToString();
			m_SoundManager.PlaySound(level_music);
		}
		else if(JALVIBEXApplication.loadedLevelName == "TreasureRoom")
        {
			string level_music = "musicTreasureRoom1";
			m_SoundManager.PlaySound(level_music);
		}



		// Reached on every branch, including when no music was started.
		LoadingScreen.NotifyLoadingComplete(m_LoadingScreenId);
		m_LoadingScreenId = -1;
	}

	private void LoadSoundClips()
    {
		// Rebuilt from dbSoundAssets each time, so Add cannot hit a duplicate key, and the same
		// null and "none" filter as AddDBSoundAsset applies.
		m_SoundsList.Clear();
		foreach (var item in dbSoundAssets)
		{
			if(item.Value != null && item.Value.GetSoundAssetTag() != "none")
            {
				m_SoundsList.Add(item.Key, item.Value.ToSoundClip());
			}
		}

		List<SoundClip> soundClips = new List<SoundClip>();
		foreach (KeyValuePair<string,SoundClip> item in m_SoundsList)
		{
			soundClips.Add(item.Value);
		}

		// SoundManager gets the final clip set here, after the inspector list it received in
		// Awake.
		m_SoundManager.UpdateSoundsToLoad(soundClips.ToArray());
	}

	#endregion sound playing

	/// <summary>
	/// True only in scMainMenu when the previous level was the quick-nav window or the courtyard.
	/// </summary>
	private bool InMainMenuFromQuickNav()
	{
		if (JALVIBEXApplication.loadedLevelName == "scMainMenu")
		{
			if (LevelMusicManager.instance.GetLastLoadedLevel() == "scQuickNavWindow" || LevelMusicManager.instance.GetLastLoadedLevel() == "scGreenCloak_Courtyard")
			{
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Returns false for specific pairs of previous and current scene: entering scMainMenu from
	/// character customisation or selection, entering scCharacterSelection from scMainMenu, or
	/// moving from the quick-nav window or courtyard into the pet lair, or from the pet lair into
	/// either of them. In those cases Awake sets nothing up.
	/// </summary>
	private bool CanPlayMusic()
	{
		if (JALVIBEXApplication.loadedLevelName == "scMainMenu")
		{
			if (LevelMusicManager.instance.GetLastLoadedLevel() == "scCharacterCustomiser" || LevelMusicManager.instance.GetLastLoadedLevel() == "scCharacterSelection")
			{
				return false;
			}
		}
		if (JALVIBEXApplication.loadedLevelName == "scPetLair")
		{
			if (LevelMusicManager.instance.GetLastLoadedLevel() == "scQuickNavWindow" || LevelMusicManager.instance.GetLastLoadedLevel() == "scGreenCloak_Courtyard")
			{
				return false;
			}
		}
		if (JALVIBEXApplication.loadedLevelName == "scQuickNavWindow" || JALVIBEXApplication.loadedLevelName == "scGreenCloak_Courtyard")
		{
			if (LevelMusicManager.instance.GetLastLoadedLevel() == "scPetLair")
			{
				return false;
			}
		}
		if (JALVIBEXApplication.loadedLevelName == "scCharacterSelection")
		{
			if (LevelMusicManager.instance.GetLastLoadedLevel() == "scMainMenu")
			{
				return false;
			}
		}
		return true;
	}
}
