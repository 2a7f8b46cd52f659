/*
 * Holds the quests of the current run in a single persistent object and takes a run from entry to
 * clean-up. InitialiseLoadingIntoQuest sets player health and spawn difficulty, stores the quest,
 * picks enemy sub-species, charges the entry cost and saves. StartDungeon then links each
 * objective to its step and quest, indexes objectives by type, starts dungeon generation and
 * gathers every asset bundle tag that the next scene load needs. Dungeon and room events activate
 * first steps and hook the win menu, and static events pass objective, step and quest progress on
 * to listeners. CleanUpQuests empties the shared quest, objective and enemy lists, and most
 * queries treat the first stored quest as the main quest, so AddQuest must run before them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using JsonFx.Json;


public class QuestManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake. Later instances leave it unchanged and subscribe to
	/// nothing.
	/// </summary>
	public static QuestManager m_Instance;

	// Events:
	public static event Action<string> SceneTransitionInitiated;
	/// <summary>
	/// The On... relay methods below raise these Started and Completed events, each carrying the
	/// objective, step or quest that changed.
	/// </summary>
	public static event Action<DatabaseQuestObjective> QuestObjectiveStartedEvent;
	public static event Action<DatabaseQuestStep> QuestStepStartedEvent;
	public static event Action<DatabaseQuest> QuestStartedEvent;
	public static event Action<DatabaseQuestObjective> QuestObjectiveCompletedEvent;
	public static event Action<DatabaseQuestStep> QuestStepCompletedEvent;
	public static event Action<DatabaseQuest> QuestCompletedEvent;
	/// <summary>
	/// Raised at the start of CleanUpQuests, before any list is emptied, so listeners can still
	/// read the quests being ended.
	/// </summary>
	public static event Action CleanUpQuestSystems;
	/// <summary>
	/// Raised by TransitionReached and ExitDungeonWithStoredLevel once the main quest is complete
	/// and no Drina sequence takes over instead.
	/// </summary>
	public static event Action TransitionReachedEvent;

	/// <summary>
	/// Looked up again on each dungeon load, room load and end screen. Each lookup adds another
	/// handler to WinScreenClosed.
	/// </summary>
	WinMenu m_WinMenu;
	/// <summary>
	/// Player level recorded on loading into a quest. SetupGenericEnemies and
	/// GetEnemiesForArchetype build enemy level ranges from it.
	/// </summary>
	int m_PlayerLevelInitial;

	/// <summary>
	/// Set when a quest that is not a side quest completes, and reset by CleanUpQuests. While it is
	/// true, OnQuestFailed does not clean up.
	/// </summary>
	bool m_IsMainQuestCompleted;
	bool m_IsCheating;
	/// <summary>
	/// Cleared by every StartDungeon call.
	/// </summary>
	public bool m_PlayerDied = false;

	/// <summary>
	/// Picked at random by LoadText. TransitionReached exits at once only when this is null, and
	/// otherwise keeps the destination for later.
	/// </summary>
	TextAsset m_OpeningText;
	TextAsset m_ClosingText;



	/// <summary>
	/// Fully populated sub-species drawn for Defeat objectives. GetSubSpeciesForTag and
	/// GetEnemiesForArchetype search this list first.
	/// </summary>
	List<DatabaseEnemySubSpecies> m_QuestSubSpecies = new List<DatabaseEnemySubSpecies>();
	/// <summary>
	/// Unit sub-species whose level range and region or tile set fit the stored quests. Their
	/// bundles are not gathered for Drina level 40 quests.
	/// </summary>
	List<DatabaseEnemySubSpecies> m_GenericSubSpecies = new List<DatabaseEnemySubSpecies>();

	/// <summary>
	/// Species entries searched by GetSpeciesDataForSubspecies. CleanUpQuests leaves this list as
	/// it is.
	/// </summary>
	List<DatabaseEnemySubSpecies> m_SpeciesData = new List<DatabaseEnemySubSpecies>();

	/// <summary>
	/// GetMainQuest reads index 0. Reading it while the list is empty throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	List<DatabaseQuest> m_Quests = new List<DatabaseQuest>();
	/// <summary>
	/// Filled by SortQuestObjectives. GetSortedObjectivesOfType adds an empty list for any type it
	/// is asked about, so lookups create keys.
	/// </summary>
	Dictionary<QuestObjectiveType, List<DatabaseQuestObjective>> m_ObjectivesByType = new Dictionary<QuestObjectiveType, List<DatabaseQuestObjective>>();

	/// <summary>
	/// Destination level kept while a Drina sequence or the opening dialogue delays the exit.
	/// ExitDungeonWithStoredLevel and OnRoomLoaded pass it on.
	/// </summary>
	string m_StoredNextLevel;

	#region PUBLIC_FUNCTIONS

	#region GETTERS_AND_SETTERS

	/// <summary>
	/// Only the first instance registers itself, survives scene loads and subscribes to dungeon and
	/// room events. A later instance is not destroyed here, but it subscribes to nothing.
	/// </summary>
	void Awake()
	{
		if(m_Instance == null) {
			m_Instance = this;
			DontDestroyOnLoad(this);

			DungeonManager.MazeInfoInitialised += OnDungeonWasLoaded;
			DungeonManager.DestroyingDungeon += OnDungeonDestroyed;
			DungeonManager.AboutToLoadMaze += OnAboutToLoadMaze;
			Large_Room_Loader.RoomLoaded += OnRoomLoaded;
		}
	}

	/// <summary>
	/// Unsubscribes without checking. Removing a handler that was never added does nothing for a C#
	/// event, so an inert duplicate can run this too.
	/// </summary>
	void OnDestroy()
	{
		DungeonManager.MazeInfoInitialised -= OnDungeonWasLoaded;
		DungeonManager.DestroyingDungeon -= OnDungeonDestroyed;
		DungeonManager.AboutToLoadMaze -= OnAboutToLoadMaze;
		Large_Room_Loader.RoomLoaded -= OnRoomLoaded;
	}

	void Update()
	{


	}

	public void StartQuestLine(List<DatabaseQuest> a_NewQuests)
	{
	}

	/// <summary>
	/// Runs both passes over m_Quests. Nothing clears m_ObjectivesByType here, so calling this
	/// twice appends every objective to the type index a second time.
	/// </summary>
	public void LinkAndSortQuestComponents()
	{
		LinkQuestComponents();
		SortQuestObjectives();
	}

	/// <summary>
	/// Expects the quest to be stored already, because generation reads the tile set tag through
	/// GetMainQuest while the bundle list is built from a_Quest.
	/// </summary>
	public void StartDungeon(DatabaseQuest a_Quest)
	{
		// Update Status in Server
		if( !CorePersistent.Instance.IsGuestAccount )
			JALVIBEXServerManager.SetProfileGameStatus( JALVIBEXServerManager.GameStates.QUESTING, null );
		else
			JALVIBEXLocalSaveManager.SetProfileGameStatus( JALVIBEXServerManager.GameStates.QUESTING, null );

		// Speak counts restart for each dungeon entry.
		adv_DialogueManager.ResetSpeakCount();

		LinkAndSortQuestComponents();
		m_PlayerDied = false;
	
		// Start Dungeon Gen
		PreDungeonGenerator tempPreDungeonGenerator = FindObjectOfType(typeof(PreDungeonGenerator)) as PreDungeonGenerator;
		// When the scene has no generator, builds one on a new object and wires a
		// DungeonLevelGenerator_2 into it before generation.
		if(tempPreDungeonGenerator == null) {
			GameObject tempGeneratorGameObject = new GameObject("PreDungeonGenerator");
			DungeonLevelGenerator_2 tempDungeonLevelGenerator = tempGeneratorGameObject.AddComponent<DungeonLevelGenerator_2>();

			tempPreDungeonGenerator = tempGeneratorGameObject.AddComponent<PreDungeonGenerator>();
			tempPreDungeonGenerator.m_Generator = tempDungeonLevelGenerator;
		}

		// The dungeon starts 5 wide and 10 high with at least 2 tiles of each type. Every interact
		// objective that is not a scene transition then adds one to the buffer.
		int m_PreferredDungeonWidth = 5;
		int m_PreferredDungeonHeight = m_PreferredDungeonWidth + 5;

		int m_MinTilesForEachTileType = 2;
		int m_MinTileBuffer = 0;
		List<DatabaseQuestObjective> m_FindObjectives = GetSortedObjectivesOfType(QuestObjectiveType.Interact);
		// The foreach casts each Interact objective to DatabaseQuestObjectiveInteract, so any
		// other type in that list would throw InvalidCastException.
		foreach(DatabaseQuestObjectiveInteract i_FindObjective in m_FindObjectives) {
			if(i_FindObjective.GetInteractionType() != InteractionTypes.SCENE_TRANSITION) {
				m_MinTileBuffer++;
			}
		}

		// Worked example: four non-transition interact objectives give a buffer of 4, which beats
		// the minimum of 2. Each tile type then needs 4 tiles and the height grows from 10 to 14.
		// With two or fewer such objectives the defaults stand.
		if(m_MinTilesForEachTileType < m_MinTileBuffer) {
			m_MinTilesForEachTileType = m_MinTileBuffer;
			m_PreferredDungeonHeight += m_MinTileBuffer;
		}

		tempPreDungeonGenerator.GenerateDungeon(m_PreferredDungeonWidth, m_PreferredDungeonHeight, m_MinTilesForEachTileType, GetMainQuest().GetActiveTileSetTag());
		
		// Now load new room asset bundles
		LoadAllAssetBundlesForQuest(a_Quest);
	}

	/// <summary>
	/// The setup runs as a coroutine so that the loot reset can finish before player data and
	/// enemies are prepared.
	/// </summary>
	public void InitialiseLoadingIntoQuest(DatabaseQuest a_Quest, int a_CostMonies, int a_CostTokens)
	{
		StartCoroutine(InitialiseLoadingIntoQuestRoutine(a_Quest, a_CostMonies, a_CostTokens));
	}

	IEnumerator InitialiseLoadingIntoQuestRoutine(DatabaseQuest a_Quest, int a_CostMonies, int a_CostTokens)
	{
		LootManager.Instance.ClearAllLevelUpAwardLists();
		// Waited on, so item drops are reset before enemies are chosen and their tags are handed
		// to the loot manager.
		yield return StartCoroutine(LootManager.Instance.ResetItemDropsForNextQuest());

		// Setup Player health from level (based on level)
		int m_PlayerLevelInitial = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		// The stat formula caps the level at 40, so level 45 is computed as 40. The uncapped level
		// is still stored and passed to the bonus step.
		int m_PlayerLevelCappedByMaxStatCalculationLevelInDatabase = Mathf.Min(m_PlayerLevelInitial, 40);
		SetPlayerLevelInitial(m_PlayerLevelInitial);
		float m_PlayerHealthBase = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("BASE_PLAYER_HEALTH").GetFloatValue();
		float m_PlayerHealthModifierLevel = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_LEVEL").GetFloatValue();
		float m_PlayerHealthModifierScaling = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_SCALING").GetFloatValue();
		int _LevelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;
		// Health is base * levelModifier^(capped-1) * scalingModifier^(levelCap-capped). At capped
		// level 1 the first power equals 1, and when the capped level equals the level cap the
		// second power equals 1.
		float m_PlayerHealthMax = m_PlayerHealthBase * Mathf.Pow(m_PlayerHealthModifierLevel, m_PlayerLevelCappedByMaxStatCalculationLevelInDatabase - 1) * Mathf.Pow(m_PlayerHealthModifierScaling, (_LevelCap - m_PlayerLevelCappedByMaxStatCalculationLevelInDatabase));
		// The uncapped level and a factor of 0.2 go through CalculateBonusForLevel before the
		// result is stored as maximum health.
		m_PlayerHealthMax = PlayerBaseCombatData.CalculateBonusForLevel(m_PlayerLevelInitial, m_PlayerHealthMax, 0.2f);
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.SetPlayerHealthMax(m_PlayerHealthMax);
		
		// Setup quest difficulty (based on Level Tier)
		SpawnArchetype m_SpawnDifficulty = SpawnArchetype.NORMAL;
		// Maps the quest tier to a spawn archetype. Any tier not listed keeps NORMAL.
		switch(a_Quest.GetActiveTier()) {
			case QuestTier.Tier1: {
				m_SpawnDifficulty = SpawnArchetype.NORMAL;
				break;
			}
			case QuestTier.Tier2: {
				m_SpawnDifficulty = SpawnArchetype.HARD;
				break;
			}
			case QuestTier.Tier3: {
				m_SpawnDifficulty = SpawnArchetype.HARD;
				break;
			}
			case QuestTier.Tier4: {
				m_SpawnDifficulty = SpawnArchetype.NORMAL;
				break;
			}
			case QuestTier.Tier5: {
				m_SpawnDifficulty = SpawnArchetype.VERY_HARD;
				break;
			}
		}
		a_Quest.SetQuestDifficulty(m_SpawnDifficulty);


		// The difficulty curve and spawn waves are set only if a DifficultyControlManager exists
		// in the scene.
		DifficultyControlManager difficultyManager = FindObjectOfType(typeof(DifficultyControlManager)) as DifficultyControlManager;
		if(difficultyManager != null) {
			difficultyManager.InitialiseRandomCurve(a_Quest.GetQuestDifficulty());
			difficultyManager.InitialiseSpawnWaves(DatabaseManagerSpiritAnimals.m_DatabaseData.m_UnitSpawnWaves);
		}

		// The quest must be stored before SetupEnemies, which reads m_Quests and the main quest's
		// difficulty set just above.
		AddQuest(a_Quest);
		SetupEnemies();

		// Tell the loot manager what enemy tags are in this dungeon
		List<string> tempEnemyTags = new List<string>();
		foreach(DatabaseEnemySubSpecies subspecies in GetQuestSubSpecies()) {
			tempEnemyTags.Add(subspecies.m_SubSpeciesName);
		}
		foreach (DatabaseEnemySubSpecies subspecies in GetGenericSubSpecies())
		{
			tempEnemyTags.Add(subspecies.m_SubSpeciesName);
		}

		LootManager tempLootManager = FindObjectOfType(typeof(LootManager)) as LootManager;
		if(tempLootManager != null) {
			tempLootManager.PopulateEnemyList(tempEnemyTags.ToArray());
		}

		// Costs are passed negated. RetryDungeon passes 0 for both, so a retry charges no gold or
		// tokens.
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(-a_CostMonies, true);
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(-a_CostTokens, true);
		// Bond falls by a percentage of its maximum. With a maximum of 200 and a variable of 5,
		// (int)(200 * 5 * 0.01) = 10 is subtracted, and the cast drops any fraction.
		PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount -= (int)(PersistentPlayerData.m_PlayerData.m_LairData.m_MaxBondAmount * (float)StaticVarAccessor.GetVariable("BOND_LOSS_PER_QUEST_%") * 0.01f);
		
		// Saved after the charges, so the deductions are written before generation begins.
		PersistentPlayerData.m_PlayerData.SaveToFile(true);
		
		Debug.LogError("Started dungeon now!!!!");
		
		StartDungeon(a_Quest);	
	}

	/// <summary>
	/// Rebuilds the main quest as a new object carrying over difficulty, region and tile set, and
	/// fully populates it. It then raises the dungeon destroy event and reloads with no cost.
	/// </summary>
	public void RetryDungeon()
	{
		DatabaseQuest currentQuest		= GetMainQuest();
		// The copy is built from GetMainQuest before the destroy event is raised.
		DatabaseQuest retryQuest		= new DatabaseQuest( currentQuest );

		retryQuest.SetQuestDifficulty(currentQuest.GetQuestDifficulty());
		retryQuest.SetActiveRegionTag(currentQuest.GetActiveRegionTag());
		retryQuest.SetActiveTileSetTag(currentQuest.GetActiveTileSetTag());
		
		retryQuest.FullyPopulateData( DatabaseManagerSpiritAnimals.m_DatabaseData );
		
		DungeonManager.DestroyingDungeonEvent();
		
		InitialiseLoadingIntoQuest( retryQuest, 0, 0 );
	}

	// Right before this was where we'd load in the maze like setting the dungeonStartScene. Now we have to wait for 
	// the prelevel generator to be done.
	void LoadAllAssetBundlesForQuest(DatabaseQuest a_Quest)
	{
		// Tags go into one list with a Contains check before each add, so each tag appears once
		// and the order of first adds is kept. The list is handed to the bundle manager before the
		// scene load.
		LoadingScreen.m_SplitProgressBarWithDownloadAndSetup = true;
		
		bool isDrinaQuest = a_Quest.GetIsDrinaLevel40Quest();
		
		List<string> assetBundleTagsToLoad = new List<string>();

		DatabaseTileSet associatedTileSet = null;
		// Drina level 40 quests skip all tile set work: no master, shared or tile bundles, no
		// generic enemy bundles and no background music.
		if (!isDrinaQuest) {
			associatedTileSet = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTileSet(a_Quest.GetActiveTileSetTag());

			// First we need the master bundle
			string masterTileSetAssetBundleTag = DatabaseConstants.MASTER_TILESET_ASSET_BUNDLE_NAME;
			if(!assetBundleTagsToLoad.Contains(masterTileSetAssetBundleTag)) assetBundleTagsToLoad.Add(masterTileSetAssetBundleTag);


			// then the shared resources for this tileset...
			string sharedResourcesForTileSetAssetBundleTag = "TILESET_" + associatedTileSet.GetTileSetTag() + "_SHARED_RESOURCES";
			if(!assetBundleTagsToLoad.Contains(sharedResourcesForTileSetAssetBundleTag)) assetBundleTagsToLoad.Add(sharedResourcesForTileSetAssetBundleTag);

			// then each tile....
			foreach(string tileTag in associatedTileSet.GetTileTags()) {

				string temptag = "TILE_" + tileTag;

				if(!assetBundleTagsToLoad.Contains(temptag)) {
					assetBundleTagsToLoad.Add(temptag);
				}
			}	
		}

		// rooms - for now we only have boss rooms in quests...and we can force load straight into the boss room with DrinaQuests...but, maybe, only through scene GS...
		// or add that to the questobjective data so we could do it when we load into a dungeon
		DatabaseRoom endRoom = a_Quest.GetEndRoom();
		// An end room adds its ROOM_ bundle plus every bundle that the bundle manager lists for
		// the room's scene.
		if(endRoom != null) {
			string roomAssetBundleTag = "ROOM_" + endRoom.GetRoomTag();
			if(!assetBundleTagsToLoad.Contains(roomAssetBundleTag)) assetBundleTagsToLoad.Add(roomAssetBundleTag);

			List<jalvibexAssetBundle> bundlesLoadedByScene = jalvibexAssetBundleManager.m_Instance.GetAllAssetBundlesRequiredForScene(endRoom.GetSceneName());

			foreach(jalvibexAssetBundle sceneRequiredBundle in bundlesLoadedByScene) {
				if (!assetBundleTagsToLoad.Contains(sceneRequiredBundle.m_BundleName)) {
					assetBundleTagsToLoad.Add(sceneRequiredBundle.m_BundleName);
				}
			}
		}


		// Required for the enemies in the list.
		foreach(DatabaseEnemySubSpecies enemySubSpecies in m_QuestSubSpecies) {
			List<string> ret = enemySubSpecies.GetAllRequiredAssetBundleTags();

			foreach(string bundleTag in ret) {
				if(!assetBundleTagsToLoad.Contains(bundleTag)) assetBundleTagsToLoad.Add(bundleTag);
			}
		}

		if (!isDrinaQuest) {
			foreach (DatabaseEnemySubSpecies enemySubSpecies in m_GenericSubSpecies) {
				List<string> ret = enemySubSpecies.GetAllRequiredAssetBundleTags();

				foreach (string bundleTag in ret) {
					if (!assetBundleTagsToLoad.Contains(bundleTag)) assetBundleTagsToLoad.Add(bundleTag);
				}
			}
		}

		// Required for quest objectives
		List<string> questObjectivesRequiredAssetBundles = a_Quest.GetAllRequiredAssetBundleTags();
		foreach(string bundleTag in questObjectivesRequiredAssetBundles) {
			if(!assetBundleTagsToLoad.Contains(bundleTag)) assetBundleTagsToLoad.Add(bundleTag);
		}

		// need to load all equipped skills
		string[] equippedSkills	= PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_EquippedSkills;
		// Skill tags with no database entry are skipped.
		foreach( string skillTag in equippedSkills )
		{
			DatabaseSkill skill	= DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill(skillTag);
			if( skill != null )
			{
				List<string> ret = skill.GetAllRequiredAssetBundleTags();

				foreach( string bundleTag in ret )
				{
					if( !assetBundleTagsToLoad.Contains(bundleTag) ) assetBundleTagsToLoad.Add(bundleTag);
				}
			}
		}

		// load either the xbow or the bow thrown axe skill, depending on what we have equipped
		if( ((adv_Weapon)(PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[9])).m_WeaponType == WeaponClass.BOW ) // is this a bow? then check bow skills)
		{
			DatabaseSkill skill	= DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill("ranged");
			if( skill != null )
			{
				List<string> ret = skill.GetAllRequiredAssetBundleTags();

				foreach( string bundleTag in ret )
				{
					if( !assetBundleTagsToLoad.Contains(bundleTag) ) assetBundleTagsToLoad.Add(bundleTag);
				}
			}
		}
		else // Or we are using the crossboe...
		{
			DatabaseSkill skill	= DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill("ranged_xbow");
			if( skill != null )
			{
				List<string> ret = skill.GetAllRequiredAssetBundleTags();

				foreach( string bundleTag in ret )
				{
					if( !assetBundleTagsToLoad.Contains(bundleTag) ) assetBundleTagsToLoad.Add(bundleTag);
				}
			}
		}

		if(!assetBundleTagsToLoad.Contains("BASE_PLAYER_SOUNDS")) {
			assetBundleTagsToLoad.Add("BASE_PLAYER_SOUNDS");
		}		

		// Each background music name is looked up as a sound asset and the bundle it belongs to is
		// added. Names with no asset are skipped.
		if (!isDrinaQuest && associatedTileSet != null) {
			List<string> m_BGMusic = associatedTileSet.GetBackgroundMusic();
			// get all the audio clips from here....
			if (m_BGMusic != null && associatedTileSet != null) {
				


				// for BGMusic we loop through the list of soundclip names that are stored in the associatedTileSet
				// we then get the matching databaseSoundAsset
				// with that, we can get the bundle the clip belongs to
				foreach (string i_Tag in m_BGMusic) {
					DatabaseSoundAsset _Asset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(i_Tag);

					if (_Asset != null) {
						if (!assetBundleTagsToLoad.Contains(_Asset.GetBelongsToAssetBundleTag())) {
							assetBundleTagsToLoad.Add(_Asset.GetBelongsToAssetBundleTag());
						}
					}
				}
			}
		}

		// A quest with a room tag also loads the bundles of the three boss battle music assets,
		// each only if it is found.
		if(!string.IsNullOrEmpty(a_Quest.GetRoomTag())) {
			// music for boss rooms
			DatabaseSoundAsset _Asset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset("musicBossBattle1");
			if (_Asset != null) {
				if (!assetBundleTagsToLoad.Contains(_Asset.GetBelongsToAssetBundleTag())) {
					assetBundleTagsToLoad.Add(_Asset.GetBelongsToAssetBundleTag());
				}
			}
			_Asset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset("musicBossBattle2");
			if (_Asset != null) {
				if (!assetBundleTagsToLoad.Contains(_Asset.GetBelongsToAssetBundleTag())) {
					assetBundleTagsToLoad.Add(_Asset.GetBelongsToAssetBundleTag());
				}
			}
			_Asset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset("musicBossBattle3");
			if (_Asset != null) {
				if (!assetBundleTagsToLoad.Contains(_Asset.GetBelongsToAssetBundleTag())) {
					assetBundleTagsToLoad.Add(_Asset.GetBelongsToAssetBundleTag());
				}
			}
		}

		// Drina voice overs
		if(a_Quest.GetActiveTier() == QuestTier.Tier5 && !assetBundleTagsToLoad.Contains("022_VoiceOvers_StoryQuests")) {
			assetBundleTagsToLoad.Add("022_VoiceOvers_StoryQuests");
		}

		// With no bundle manager, no level load starts and only an error is logged.
		if(jalvibexAssetBundleManager.m_Instance != null) {
			jalvibexAssetBundleManager.m_Instance.SetAdditionalBundlesRequiredForNextSceneLoad(assetBundleTagsToLoad);
			
			// Drina quests load the room scene directly. Other quests load the dungeon scene
			// through the blank level, which uses the bundle list set just above.
			if (isDrinaQuest) {
				LoadStraightIntoDrinaRoomFromQuickNav();
			} else {
				// ok so for normal quests, we load them through the null level where it uses this assigned stuff to load in all the assets...
				JALVIBEXApplication.LoadLevelThroughBlank("scGameLevel_Dungeon");
			}
		}
		else {
			Debug.LogError("Asset bundle manager instance is null!");
		}
	}

	// this is the function to call to go straight into the room, but when we go through quick nav...
	// this will hook into Large_Room_Loader.RoomLoaded_Early
	// and InitialiseDrinaLevel40 here is what we will end up doing for the drina quest
	// this is meant to handle things that the preLevelGenerator will usually be responsible for
	void LoadStraightIntoDrinaRoomFromQuickNav() {
		// The early room handler unsubscribes itself, so it runs for one room load only.
		Large_Room_Loader.RoomLoaded_Early += OnRoomLoadedEarlyForDrina;
		
		// Removing before adding keeps at most one copy of the handler, however many times this
		// runs.
		QuestCompletedEvent -= OnDrinaQuestCompleted;
		QuestCompletedEvent += OnDrinaQuestCompleted;

		JALVIBEXApplication.LoadLevelThroughBlank("scGameLevel_Room");
	}

	/// <summary>
	/// Runs once: it unsubscribes first, then updates the quest display and starts the end sequence
	/// only if the completed quest is a Drina level 40 quest.
	/// </summary>
	void OnDrinaQuestCompleted(DatabaseQuest a_Quest) {
		QuestCompletedEvent -= OnDrinaQuestCompleted;
				
		if (a_Quest.GetIsDrinaLevel40Quest()) {
			CurrentQuestsDisplay.UpdateQuestText();

			DrinaEndSequenceHelper.StartSequence();
		}
	}
	
	/// <summary>
	/// Opens the database only if it was closed, and closes it again only in that case, so an
	/// already open database stays open.
	/// </summary>
	public void LoadText()
	{
		DatabaseQuest m_MainQuest = GetMainQuest();

		bool tempOpenDB = false;
		if( !DatabaseManagerSpiritAnimals.IsDatabaseOpen() )
		{
			DatabaseManagerSpiritAnimals.OpenDatabase();
			tempOpenDB = true;
		}

		// With no opening dialogues, both texts become null, even if closing dialogues exist.
		if(m_MainQuest.GetOpeningDlgs().Length > 0) {
			// Random.Range with int arguments excludes the upper bound, so any index from 0 to
			// Length-1 can be drawn.
			string m_OpeningDlgTag = m_MainQuest.GetOpeningDlgs()[UnityEngine.Random.Range(0, m_MainQuest.GetOpeningDlgs().Length)];
			DatabaseTextAsset m_OpeningDlg = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTextAsset(m_OpeningDlgTag);
			
			if(m_OpeningDlg != null) {
				m_OpeningText = m_OpeningDlg.TextAssetTyped;
			}
			else {
				m_OpeningText = null;
				Debug.LogWarning("!!! Opening Text Asset is null !!! Wanted file name [" + m_OpeningDlgTag + "] but couldnt find it!");
			}
			
			
			m_ClosingText = null;
			if(m_MainQuest.GetClosingDlgs().Length > 0) {
				// A closing dialogue is picked only when Random.value exceeds 0.85, about 15% of
				// calls. Otherwise the closing text stays null.
				if(UnityEngine.Random.value > 0.85f) {
					string m_ClosingDlgTag = m_MainQuest.GetClosingDlgs()[UnityEngine.Random.Range(0, m_MainQuest.GetClosingDlgs().Length)];
					DatabaseTextAsset m_ClosingDlg = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTextAsset(m_ClosingDlgTag);
					
					if(m_ClosingDlg != null) {
						m_ClosingText = m_ClosingDlg.TextAssetTyped;
					}
					else {
						m_ClosingText = null;
						Debug.LogWarning("!!! Closing Text Asset is null !!! Wanted file name [" + m_ClosingDlgTag + "] but couldnt find it!");
					}
				}
			}
			else {
				m_ClosingText = null;
			}
		}
		else {
			m_OpeningText = null;
			m_ClosingText = null;
		}
		
		if( tempOpenDB )
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
		}
	}

	public TextAsset GetOpeningDialogue()
	{
		return m_OpeningText;
	}

	public TextAsset GetClosingDialogue()
	{
		return m_ClosingText;
	}

	/// <summary>
	/// ShowWinScreenForEndOfQuest also attaches this to WinScreenClosed, so closing the end screen
	/// clears the quests.
	/// </summary>
	public void OnDungeonDestroyed()
	{
		CleanUpQuests();
	}
	
	/// <summary>
	/// Uses the fixed 5 by 10 size and minimum of 2, without the interact objective buffer that
	/// StartDungeon adds.
	/// </summary>
	public void OnAboutToLoadMaze()
	{
		TileManager_2 tileManager = FindObjectOfType(typeof(TileManager_2)) as TileManager_2;
		
		if(tileManager != null) {
			int preferredDungeonWidth = 5;
			int preferredDungeonHeight = preferredDungeonWidth + 5;
			
			int minTilesForEachTileType = 2;
			
			tileManager.InitDungeon(preferredDungeonWidth, preferredDungeonHeight, minTilesForEachTileType, GetMainQuest().GetActiveTileSetTag());
		}
	}
	
	/// <summary>
	/// Activates the first step of each quest that has steps and skips quests without steps.
	/// </summary>
	public void OnDungeonWasLoaded()
	{
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			if(i_Quest.GetQuestSteps().Count > 0)
			{
				i_Quest.GetQuestSteps()[0].SetIsStepActive(true);
			}
		}

		m_WinMenu = FindObjectOfType(typeof(WinMenu)) as WinMenu;
		if(m_WinMenu != null)
		{
			// Each dungeon load adds OnQuestFailed to the WinMenu found.
			m_WinMenu.WinScreenClosed += OnQuestFailed;
		}
	}
	
	/// <summary>
	/// When entering a room directly, creates the DungeonStateManager that the room needs if none
	/// exists yet.
	/// </summary>
	public void OnRoomLoadedEarlyForDrina()
	{
		// if we go direct into the boss level through QuickNav, we need this set up early for the boss to work...
		// (we're using the boss as an example since tutorial dont go into rooms, but we still go in quests...)
		Large_Room_Loader.RoomLoaded_Early -= OnRoomLoadedEarlyForDrina;
		
		if(DungeonStateManager.instance== null) {
			GameObject go = new GameObject("DungeonStateManager");
			DungeonStateManager.instance = go.AddComponent<DungeonStateManager>();
		}
		
		// if this is a Drina 40 quest, we need this too
		if (GetMainQuest().GetIsDrinaLevel40Quest()) {
			foreach(DatabaseQuest i_Quest in m_Quests) {
				if(i_Quest.GetQuestSteps().Count > 0) {
					i_Quest.GetQuestSteps()[0].SetIsStepActive(true);
				}
			}
			
			SpawnManager.PrepareForDrinaQuest();
		}
		
	}
	
	/// <summary>
	/// If the room's DrinaWrapper is set to play before battle and has not played yet, starts it
	/// with the stored level and locks the player's mouse movement, melee, ranged and skills.
	/// </summary>
	public void OnRoomLoaded()
	{
		m_WinMenu = FindObjectOfType(typeof(WinMenu)) as WinMenu;
		if(m_WinMenu != null)
		{
			m_WinMenu.WinScreenClosed += OnQuestFailed;
		}

		DrinaWrapper m_Drina = FindObjectOfType(typeof(DrinaWrapper)) as DrinaWrapper;
		if(m_Drina != null && m_Drina.UseDrinaScene() && m_Drina.PlayDrinaBeforeBattle() && !m_Drina.HasPlayedAlready())
		{
			m_Drina.Activate(m_StoredNextLevel);
			PlayerCombatant m_Player = PlayerCombatant.m_Instance;
			if(m_Player != null) {
				m_Player.CancelMouseInputOrders();

				m_Player.m_CanMoveWithMouse = false;
				m_Player.m_CanDoMeleeAttack = false;
				m_Player.m_CanDoRangedAttack = false;
				m_Player.m_CanDoSkill = false;
			}
		}
	}
	
	/// <summary>
	/// Each relay checks for listeners first, because invoking a null event throws
	/// NullReferenceException.
	/// </summary>
	public void OnQuestObjectiveStarted(DatabaseQuestObjective a_Objective)
	{
		if(QuestObjectiveStartedEvent != null) {
			QuestObjectiveStartedEvent(a_Objective);
		}
	}
	
	public void OnQuestStepStarted(DatabaseQuestStep a_Step)
	{
		if(QuestStepStartedEvent != null) {
			QuestStepStartedEvent(a_Step);
		}
	}
	
	public void OnQuestStarted(DatabaseQuest a_Quest)
	{
		if(QuestStartedEvent != null) {
			QuestStartedEvent(a_Quest);
		}
	}
	
	public void OnQuestObjectiveCompleted(DatabaseQuestObjective a_Objective)
	{
		if(QuestObjectiveCompletedEvent != null) {
			QuestObjectiveCompletedEvent(a_Objective);
		}
	}
	
	public void OnQuestStepCompleted(DatabaseQuestStep a_Step)
	{
		if(QuestStepCompletedEvent != null) {
			QuestStepCompletedEvent(a_Step);
		}
	}
	
	/// <summary>
	/// Listeners run before the main quest flag is set. A quest that is not a side quest sets it,
	/// which then stops OnQuestFailed from cleaning up.
	/// </summary>
	public void OnQuestCompleted(DatabaseQuest a_Quest)
	{
		if(QuestCompletedEvent != null) {
			QuestCompletedEvent(a_Quest);
		}
		
		if(!a_Quest.GetIsSideQuest()) {
			m_IsMainQuestCompleted = true;
		}

		DetermineIfDungeonCompleted();
	}
	
	/// <summary>
	/// Runs when the win screen closes. Clean-up is skipped once the main quest is complete.
	/// </summary>
	public void OnQuestFailed()
	{
		if(!GetIsMainQuestCompleted()) {
			CleanUpQuests();
		}
	}
	
	/// <summary>
	/// Returns true when the main quest is complete and the run is ending. Otherwise it asks for a
	/// normal room change through SceneTransitionInitiated and returns false.
	/// </summary>
	public bool TransitionReached(string a_LevelToLoad)
	{
		bool returnValue = false;
		if(DetermineIfDungeonCompleted()) {
			DrinaWrapper drina = FindObjectOfType(typeof(DrinaWrapper)) as DrinaWrapper;
			// A Drina scene set to show before the end dialogue takes over and stores the level.
			// Otherwise TransitionReachedEvent fires.
			if(drina != null && drina.UseDrinaScene() && drina.DisplayDrinaBeforeEndDlg() && !drina.HasPlayedAlready())
			{
				m_StoredNextLevel = a_LevelToLoad;
				drina.Activate(m_StoredNextLevel);
				PlayerCombatant m_Player = PlayerCombatant.m_Instance;
				if(m_Player != null) {
					m_Player.CancelMouseInputOrders();
					m_Player.m_CanMoveWithMouse = false;
					m_Player.m_CanDoMeleeAttack = false;
					m_Player.m_CanDoRangedAttack = false;
					m_Player.m_CanDoSkill = false;
				}
			}
			else if(TransitionReachedEvent != null)
			{
				TransitionReachedEvent();
			}
			
			// With no opening text the exit happens at once. Otherwise the level is kept for
			// ExitDungeonWithStoredLevel.
			if(m_OpeningText == null) {
				ExitDungeon(a_LevelToLoad);
			}
			else {
				m_StoredNextLevel = a_LevelToLoad;
			}
			returnValue = true;
		}
		else {
			LoadRoom(a_LevelToLoad);
			returnValue = false;
		}
		return returnValue;
	}
	
	/// <summary>
	/// Only the main quest decides completion; side quests play no part.
	/// </summary>
	public bool DetermineIfDungeonCompleted()
	{
		if(GetMainQuest().GetIsQuestCompleted()) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Handles three cases. A Drina scene that plays after the end dialogue starts now. An end
	/// Drina scene that showed before the dialogue is hidden, player control returns, and the
	/// transition event fires unless it plays before battle. In any other case the run exits to the
	/// stored level.
	/// </summary>
	public void ExitDungeonWithStoredLevel()
	{
		DrinaWrapper drina = FindObjectOfType(typeof(DrinaWrapper)) as DrinaWrapper;
		if(drina != null && drina.UseDrinaScene() && !drina.DisplayDrinaBeforeEndDlg() && !drina.HasPlayedAlready()) {
			drina.Activate(m_StoredNextLevel);
		}
		else if(drina != null && drina.UseEndDrinaScene() && drina.DisplayDrinaBeforeEndDlg())
		{
			// Let the end animation play
			drina.gameObject.SetActive(false); 
			PlayerCombatant m_Player = PlayerCombatant.m_Instance;
			if(m_Player != null) {
				m_Player.m_CanMoveWithMouse = true;
				m_Player.m_CanDoMeleeAttack = true;
				m_Player.m_CanDoRangedAttack = true;
				m_Player.m_CanDoSkill = true;
			}

			if(TransitionReachedEvent != null && !drina.PlayDrinaBeforeBattle())
			{
				TransitionReachedEvent();
			}
		}
		else {
			ExitDungeon(m_StoredNextLevel);
		}
	}
	
	/// <summary>
	/// Records the tier for TreasureRoomHelper first. When a treasure room is being entered nothing
	/// more happens here; otherwise the win screen shows.
	/// </summary>
	public void ExitDungeon(string a_LevelToLoad)
	{
        TreasureRoomHelper.SetCurrentQuestTier(GetMainQuest().GetActiveTier());
       

        if ( TreasureRoomHelper.IsEnteringTreasureRoom() )
        {
          
        }
        else
        {
            ShowWinScreenForEndOfQuest();
        }
	}

	/// <summary>
	/// Attaches OnDungeonDestroyed so that closing the screen clears the quests. If no WinMenu is
	/// found, nothing happens.
	/// </summary>
	public void ShowWinScreenForEndOfQuest()
	{
		m_WinMenu = FindObjectOfType(typeof(WinMenu)) as WinMenu;

		if( m_WinMenu != null )
		{
			m_WinMenu.WinScreenClosed += OnDungeonDestroyed;
			m_WinMenu.ShowWinScreen( false );
		}
	}

	/// <summary>
	/// Only raises SceneTransitionInitiated, so with no listener attached no room loads.
	/// </summary>
	void LoadRoom(string a_LevelToLoad)
	{
		if(SceneTransitionInitiated != null)
		{
            SceneTransitionInitiated(a_LevelToLoad);

		}
	}

	public void ResetQuestsAfterTutorial()
	{
		CleanUpQuests();
	}

	public void ResetQuestsAfterAbandon()
	{
		string m_NextQuestTag = CleanUpQuests();
	}

	/// <summary>
	/// Tells listeners first. It then reads the next quest tag from the main quest before the list
	/// is cleared, returning an empty string when there are no quests. Every objective's Destroy
	/// runs before the quests are dropped.
	/// </summary>
	string CleanUpQuests()
	{
		CleanUpQuestSystemsEvent();
		string m_NextQuestTag = string.Empty;
		if(m_Quests.Count > 0) {
			m_NextQuestTag = m_Quests[0].GetNextQuestTag();
		}
		// Assigns a new dictionary instead of clearing the old one, so lists handed out earlier by
		// GetSortedObjectivesOfType keep their contents.
		m_ObjectivesByType = new Dictionary<QuestObjectiveType, List<DatabaseQuestObjective>>();
		m_IsMainQuestCompleted = false;
		
		m_QuestSubSpecies.Clear();
		m_GenericSubSpecies.Clear();
		
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
				{
					i_Objective.Destroy();
				}
			}
		}

		m_Quests.Clear();

		return m_NextQuestTag;
	}

	void CleanUpQuestSystemsEvent()
	{
		if(CleanUpQuestSystems != null) {
			CleanUpQuestSystems();
		}
	}
	#endregion//GETTERS_AND_SETTERS
	#endregion//PUBLIC_FUNCTIONS

	#region PRIVATE_FUNCTIONS

	#region PRIOR_SETUP_TO_DUNGEON

	/// <summary>
	/// Appends every objective to its type's list in quest, step, objective order, keeping entries
	/// already present.
	/// </summary>
	void SortQuestObjectives()
	{
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
				{
					AddObjectiveToTypeDictionary(i_Objective);
				}
			}
		}
	}

	/// <summary>
	/// Gives each objective its step, each step its quest and each quest this manager, so upward
	/// links exist before play.
	/// </summary>
	void LinkQuestComponents()
	{
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
				{
					i_Objective.SetStep(i_Step);
				}
				
				i_Step.SetQuest(i_Quest);
			}

			i_Quest.SetQuestManager(this);
		}
	}

	/// <summary>
	/// Creates the list the first time a type is seen.
	/// </summary>
	void AddObjectiveToTypeDictionary(DatabaseQuestObjective a_Objective)
	{
		if(m_ObjectivesByType.ContainsKey(a_Objective.ObjectiveType)) {
			m_ObjectivesByType[a_Objective.ObjectiveType].Add(a_Objective);			
		}
		else
		{
			List<DatabaseQuestObjective> m_ObjectivesOfType = new List<DatabaseQuestObjective>();
			m_ObjectivesOfType.Add(a_Objective);
			m_ObjectivesByType.Add(a_Objective.ObjectiveType, m_ObjectivesOfType);
		}
	}

	/// <summary>
	/// Handles only Interact objectives. The match is by reference among the indexed Interact
	/// objectives, so an objective missing from the index is ignored.
	/// </summary>
	public void RePopulateObjectiveInteractiveObject( DatabaseQuestObjective a_QuestObjective, int a_ID, InteractiveObject a_InteractiveObject)
	{
		switch(a_QuestObjective.ObjectiveType)
		{
		case QuestObjectiveType.Interact:{
			foreach(DatabaseQuestObjectiveInteract i_FindObjective in GetSortedObjectivesOfType(QuestObjectiveType.Interact)) {
				if(i_FindObjective == a_QuestObjective) {
					i_FindObjective.RePopulateInteractiveObject(a_ID, a_InteractiveObject);
					break;
				}
			}
		
			break;
		}
		}
	}

	/// <summary>
	/// Collects objectives in order, up to and including the first one with a transition pre-event
	/// or post-event. Example: for objectives A, B, C where B has a transition post-event, this
	/// returns A and B.
	/// </summary>
	public List<DatabaseQuestObjective> GetAllObjectivesForMaze()
	{
		List<DatabaseQuestObjective> m_Returning = new List<DatabaseQuestObjective>();

		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
				{
					m_Returning.Add(i_Objective);

					foreach(DatabaseObjectiveDrivenEvent m_PreEvent in i_Objective.GetObjectivePreEvents())
					{
						if(m_PreEvent is DatabaseObjectiveDrivenEventTransition) {
							return m_Returning;
						}
					}

					foreach(DatabaseObjectiveDrivenEvent m_PostEvent in i_Objective.GetObjectivePostEvents())
					{
						if(m_PostEvent is DatabaseObjectiveDrivenEventTransition) {
							return m_Returning;
						}
					}
				}
			}
		}

		return m_Returning;
	}

	/// <summary>
	/// A flag is set by a transition event and never cleared. A pre-event includes its own
	/// objective, while a post-event starts from the next one. Example: with a transition
	/// post-event on B in A, B, C, only C is returned; with a transition pre-event on B, B and C
	/// are returned.
	/// </summary>
	public List<DatabaseQuestObjective> GetAllObjectivesForRoom()
	{
		List<DatabaseQuestObjective> m_Returning = new List<DatabaseQuestObjective>();

		bool m_AddObjective = false;
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
				{
					foreach(DatabaseObjectiveDrivenEvent m_PreEvent in i_Objective.GetObjectivePreEvents())
					{
						if(m_PreEvent is DatabaseObjectiveDrivenEventTransition) {
							m_AddObjective = true;
						}
					}
				
					if(m_AddObjective) {
						m_Returning.Add(i_Objective);
					}
					
					foreach(DatabaseObjectiveDrivenEvent m_PostEvent in i_Objective.GetObjectivePostEvents())
					{
						if(m_PostEvent is DatabaseObjectiveDrivenEventTransition) {
							m_AddObjective = true;
						}
					}
				}
			}
		}

		return m_Returning;
	}

	/// <summary>
	/// Never returns null. A missing type gets a new empty list stored in the index, and callers
	/// get the stored list itself, so adding to it changes the index.
	/// </summary>
	public List<DatabaseQuestObjective> GetSortedObjectivesOfType(QuestObjectiveType a_Type)
	{
		if(!m_ObjectivesByType.ContainsKey(a_Type))
		{
			List<DatabaseQuestObjective> m_ObjectivesOfType = new List<DatabaseQuestObjective>();
			m_ObjectivesByType.Add(a_Type, m_ObjectivesOfType);
		}
		return m_ObjectivesByType[a_Type];
	}

	public List<DatabaseEnemySubSpecies> GetQuestSubSpecies()
	{
		return m_QuestSubSpecies;	
	}

	public List<DatabaseEnemySubSpecies> GetGenericSubSpecies()
	{
		return m_GenericSubSpecies;
	}

	public void AddQuest(DatabaseQuest a_Quest)
	{
		m_Quests.Add(a_Quest);
	}

	public List<DatabaseQuest> GetQuests()
	{
		return m_Quests;
	}

	public DatabaseQuest GetMainQuest()
	{
		return m_Quests[0];
	}

	public void SetupEnemies()
	{
		SetupQuestEnemies();
		SetupGenericEnemies();
	}

	public Dictionary<QuestObjectiveType, List<DatabaseQuestObjective>> GetSortedObjectives()
	{
		return m_ObjectivesByType;
	}

	/// <summary>
	/// For each quest, takes the first step that is active and not completed and returns its
	/// unfinished objectives; later steps are not visited. With a_MainQuestOnly, the loop stops at
	/// the first side quest, so quests after it are skipped too.
	/// </summary>
	public List<DatabaseQuestObjective> GetAllActiveObjectives(bool a_MainQuestOnly = false)
	{
		List<DatabaseQuestObjective> m_Returning = new List<DatabaseQuestObjective>();
		
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			if(a_MainQuestOnly && i_Quest.GetIsSideQuest())
			{
				break;
			}

			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				if(i_Step.GetIsStepActive() && !i_Step.GetIsStepCompleted())
				{
					foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
					{
						if(!i_Objective.GetIsObjectiveCompleted())
						{
							m_Returning.Add(i_Objective);
						}
					}
					break;
				}
			}
		}

		return m_Returning;
	}

	public void SetPlayerLevelInitial(int a_Level)
	{
		m_PlayerLevelInitial = a_Level;
	}

	public int GetPlayerLevelInitial()
	{
		return m_PlayerLevelInitial;
	}

	public bool GetIsMainQuestCompleted()
	{
		return m_IsMainQuestCompleted;
	}

	/// <summary>
	/// Looks in m_SpeciesData first, then in the whole species database. It compares each entry's
	/// sub-species name with the given sub-species' species name and returns null if neither source
	/// has a match.
	/// </summary>
	public DatabaseEnemySubSpecies GetSpeciesDataForSubspecies(DatabaseEnemySubSpecies a_Subspecies)
	{
		// this is because we need the base stuff and not all the else, so if we have loaded a fully populated version in (which the quest enemies will be) then we need to get the base one...
		foreach(DatabaseEnemySubSpecies i_Species in m_SpeciesData)
		{
			if(i_Species.m_SubSpeciesName == a_Subspecies.m_SpeciesName)
			{
				return i_Species;
			}
		}

		// Check for pack leaders
		foreach (DatabaseEnemySubSpecies i_Species in DatabaseManagerSpiritAnimals.m_DatabaseData.m_EnemySpeciesDatabase) {
			if (i_Species.m_SubSpeciesName == a_Subspecies.m_SpeciesName) {
				return i_Species;
			}
		}

		return null;
	}


	#endregion//PRIOR_SETUP_TO_DUNGEON

	#region ENEMY_SETUP

	/// <summary>
	/// For each Defeat objective, draws up to three distinct valid sub-species at random without
	/// replacement. Boss and mini-boss objectives, and quests whose series value is above 1, take
	/// all of them. Example: with two valid entries and a limit of 3, both are drawn and the third
	/// pass logs a warning.
	/// </summary>
	void SetupQuestEnemies()
	{
		foreach(DatabaseQuest i_Quest in m_Quests)
		{
			foreach(DatabaseQuestStep i_Step in i_Quest.GetQuestSteps())
			{
				foreach(DatabaseQuestObjective i_Objective in i_Step.GetObjectives())
				{
					switch(i_Objective.ObjectiveType)
					{
						case QuestObjectiveType.Defeat:
						{
							// Every Defeat objective is cast to DatabaseQuestObjectiveDefeat.
							DatabaseQuestObjectiveDefeat m_Defeat = (DatabaseQuestObjectiveDefeat)i_Objective;
							List<DatabaseEnemySubSpecies> m_Enemies = m_Defeat.GetAllValidSubSpecies();

							int m_StopIteratingAtXUnits = 3;
							
							// Kill all units of this type in boss/miniboss fights
							if(m_Defeat.IsBossObjective(null) || m_Defeat.IsMiniBossObjective(null)) {
								m_StopIteratingAtXUnits = m_Enemies.Count;
							}
							
							// Kill all units of this type in anomaly fights
							if((int)i_Quest.GetSeries() > 1) {
								m_StopIteratingAtXUnits = m_Enemies.Count;
							}

							for(int unitDefeatAmountCounter = 0; unitDefeatAmountCounter < m_StopIteratingAtXUnits; unitDefeatAmountCounter++)
							{
								if(m_Enemies.Count > 0) {
									int randomIndex = PRNG.Range(0, m_Enemies.Count);

									// The fully populated variant becomes a quest enemy, and its
									// species entry is recorded so that
									// GetSpeciesDataForSubspecies can find the base data.
									DatabaseEnemySubSpecies m_Enemy = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_Enemies[randomIndex].m_SpeciesName, m_Enemies[randomIndex].m_SubSpeciesName);		// get the desired variant of the same enemy. Does not actually have relevant multipliers per se, but that's detected by quest manager itself.
									AddQuestEnemy(m_Enemy);
									AddSpeciesData(DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySpecies(m_Enemy.m_SpeciesName)); // the important one... the one that has the desired variant.
									// Removing the drawn entry from the list returned by
									// GetAllValidSubSpecies keeps later draws distinct.
									m_Enemies.RemoveAt(randomIndex);
								}
								else {
									Debug.LogWarning("QuestManager::SetupQuestEnemies() - only managed to add [ " + unitDefeatAmountCounter + " ] units for quest objecive [" +  i_Objective.GetObjectiveTag() + " ] to the quest enemies: not enough unique units of sub-species");
									break;
								}
							}

							break;
						}
					}
				}
			}	
		}
	}
	
	/// <summary>
	/// Worked example: player level 20 and a difficulty whose cast value is 4 give questLevelMod 1
	/// and a span of 16 to 26. A unit sub-species is kept when its level range overlaps that span
	/// and one of its regions or tile sets matches any stored quest.
	/// </summary>
	void SetupGenericEnemies()
	{
		int questLevelMod = (int)GetMainQuest().GetQuestDifficulty() - 3;
		
		int m_PlayerLevelInitial = GetPlayerLevelInitial();
		
		int levelFoundInDatabase = Mathf.Min(m_PlayerLevelInitial, 40);
		
		int lowEnd = levelFoundInDatabase - 5 + questLevelMod;
		int highEnd = levelFoundInDatabase + 5 + questLevelMod;

		foreach(DatabaseEnemySubSpecies i_Species in DatabaseManagerSpiritAnimals.m_DatabaseData.m_EnemySpeciesDatabase) {
			foreach(DatabaseEnemySubSpecies i_Subspecies in i_Species.m_DerivedSubSpecies) {
				if(i_Subspecies.m_BossType == BossTypes.UNIT) {
					// The level span must be set before this runs. A sub-species is skipped only
					// when its range lies entirely below or entirely above the span.
					if(i_Subspecies.m_LevelMaximum < lowEnd || i_Subspecies.m_LevelMinimum > highEnd) {
						continue;
					}
				
					bool m_UseEnemy = false;
					foreach(DatabaseQuest i_Quest in m_Quests) {
						foreach(string m_Region in i_Subspecies.m_AssociatedRegions) {
							if(i_Quest.HasRegionTag(m_Region)) {
								m_UseEnemy = true;
								break;
							}
						}
				
						if(m_UseEnemy) {
							break;
						}
				
						foreach(string m_TileSet in i_Subspecies.m_AssociatedTileSets)
						{
							if(i_Quest.HasTileSetTag(m_TileSet))
							{
								m_UseEnemy = true;
								break;
							}
						}
					
						if(m_UseEnemy)
						{
							break;
						}
					}
				
					if(m_UseEnemy)
					{
						AddGenericEnemy(DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(i_Subspecies.m_SpeciesName, i_Subspecies.m_SubSpeciesName));
						AddSpeciesData(i_Species);
					}
				}
			}
		}
	}

	/// <summary>
	/// Duplicates are rejected through List.Contains, which uses the type's Equals. Returns whether
	/// the entry was added.
	/// </summary>
	public bool AddQuestEnemy(DatabaseEnemySubSpecies a_Enemy)
	{
		if(!m_QuestSubSpecies.Contains(a_Enemy))
		{
			m_QuestSubSpecies.Add(a_Enemy);
			return true;
		}
		else {
			return false;
		}
	}

	public bool AddGenericEnemy(DatabaseEnemySubSpecies a_Enemy)
	{
		if(!m_GenericSubSpecies.Contains(a_Enemy))
		{
			m_GenericSubSpecies.Add(a_Enemy);
			return true;
		}
		else {
			return false;
		}
	}

	public bool AddSpeciesData(DatabaseEnemySubSpecies a_Species)
	{
		if(!m_SpeciesData.Contains(a_Species))
		{
			m_SpeciesData.Add(a_Species);
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Returns a new list with quest sub-species first, so changing it leaves the stored lists
	/// untouched.
	/// </summary>
	public List<DatabaseEnemySubSpecies> GetEnemySubSpecies()
	{
		List<DatabaseEnemySubSpecies> m_Returning = new List<DatabaseEnemySubSpecies>();

		if(m_QuestSubSpecies != null) {
			m_Returning.AddRange(m_QuestSubSpecies);
		}
		if(m_GenericSubSpecies != null) {
			m_Returning.AddRange(m_GenericSubSpecies);
		}

		return m_Returning;
	}
	
	/// <summary>
	/// Here questLevelMod is 3 minus the difficulty value, the opposite sign of
	/// SetupGenericEnemies. Worked example: archetype value 2, player level 20 and difficulty value
	/// 4 give 2 + 20 - 3 - 1 = 18. Only sub-species whose level range contains 18 are returned,
	/// quest ones first.
	/// </summary>
	public List<DatabaseEnemySubSpecies> GetEnemiesForArchetype(SpawnArchetype a_Archetype)
	{
		List<DatabaseEnemySubSpecies> m_EnemiesForArchetype = new List<DatabaseEnemySubSpecies>();

		int questLevelMod = ((int)GetMainQuest().GetQuestDifficulty() - 3) * -1;

		int m_PlayerLevelInitial = GetPlayerLevelInitial();
		
		int levelFoundInDatabase = Mathf.Min(m_PlayerLevelInitial, 40);
		int desiredLevel = (int)a_Archetype + levelFoundInDatabase - 3 + questLevelMod;

		foreach(DatabaseEnemySubSpecies i_Enemy in m_QuestSubSpecies) {
			if(i_Enemy.m_LevelMaximum < desiredLevel || i_Enemy.m_LevelMinimum > desiredLevel ) {
				continue;
			}

			m_EnemiesForArchetype.Add(i_Enemy);
		}

		foreach(DatabaseEnemySubSpecies i_Enemy in m_GenericSubSpecies) {
			if(i_Enemy.m_LevelMaximum < desiredLevel || i_Enemy.m_LevelMinimum > desiredLevel) {
				continue;
			}

			m_EnemiesForArchetype.Add(i_Enemy);
		}

		return m_EnemiesForArchetype;
	}

	#endregion//ENEMY_SETUP

	/// <summary>
	/// When a name is in both lists, the quest sub-species wins. Returns null if neither list has
	/// it.
	/// </summary>
	public DatabaseEnemySubSpecies GetSubSpeciesForTag(string a_EnemyTag)
	{
		foreach(DatabaseEnemySubSpecies i_Sub in m_QuestSubSpecies)
		{
			if(i_Sub.m_SubSpeciesName == a_EnemyTag)
			{
				return i_Sub;
			}
		}
		foreach(DatabaseEnemySubSpecies i_Sub in m_GenericSubSpecies)
		{
			if(i_Sub.m_SubSpeciesName == a_EnemyTag)
			{
				return i_Sub;
			}
		}

		return null;
	}

	/// <summary>
	/// Matches every stored quest with this tag and gathers its quest rewards, then each
	/// objective's rewards, skipping null lists.
	/// </summary>
	public List<DatabaseQuestReward> GetRewardsForQuest(string a_QuestTag)
	{
		List<DatabaseQuestReward> returnList = new List<DatabaseQuestReward>();

		foreach(DatabaseQuest quest in m_Quests) {
			if(quest.GetQuestTag() == a_QuestTag) {
				if(quest.GetQuestRewards() != null) {
					returnList.AddRange(quest.GetQuestRewards());
				}

				foreach(DatabaseQuestStep step in quest.GetQuestSteps()) {
					foreach(DatabaseQuestObjective objective in step.GetObjectives()) {
						if(objective.GetObjectiveRewards() != null) {
							returnList.AddRange(objective.GetObjectiveRewards());
						}
					}
				}
			}
		}
		
		return returnList;
	}
	
	/// <summary>
	/// Gathers rewards the same way for the given quest object, whether or not it is stored in
	/// m_Quests.
	/// </summary>
	public List<DatabaseQuestReward> GetRewardsForQuest(DatabaseQuest a_Quest)
	{
		List<DatabaseQuestReward> rewards = new List<DatabaseQuestReward>();

		rewards.AddRange(a_Quest.GetQuestRewards());
		
		foreach(DatabaseQuestStep step in a_Quest.GetQuestSteps()) {
			foreach(DatabaseQuestObjective objective in step.GetObjectives()) {
				if(objective.GetObjectiveRewards() != null) {
					rewards.AddRange(objective.GetObjectiveRewards());
				}
			}
		}

		return rewards;
	}

	#endregion //PRIVATE_FUNCTIONS
}
