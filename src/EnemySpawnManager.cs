/// <summary>
/// Manages spawning of enemies per tile based on spawn points and quests and manages all cloning etc.
/// </summary>
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Structure that stores data related to identifying a specific retrospawned inteactive object
/// </summary>
public class InteractiveSpawnData
{
    private string m_InteractiveObjectTag;
    private int m_InteractiveObjectID;
    private Vector3 m_InteractivetObjectPosition;
    private Quaternion m_InteractiveObjectOrientation;
    private InteractiveObject m_InteractiveObject;
    private InteractionTypes m_InteractionType;

    public InteractiveSpawnData() { }
    public InteractiveSpawnData(int a_ID, string a_ObjectTag, InteractiveObject a_InteractiveObject, InteractionTypes a_InteractionType, Vector3 a_Position, Quaternion a_Orientation)
    {
        m_InteractiveObjectID = a_ID;
        m_InteractiveObjectTag = a_ObjectTag;
        m_InteractivetObjectPosition = a_Position;
        m_InteractiveObjectOrientation = a_Orientation;
        m_InteractiveObject = a_InteractiveObject;
        m_InteractionType = a_InteractionType;
    }

    public string GetInteractiveObjectTag()
    {
        return m_InteractiveObjectTag;
    }
    public int GetInteractiveObjectID()
    {
        return m_InteractiveObjectID;
    }
    public Vector3 GetInteractiveObjectPosition()
    {
        return m_InteractivetObjectPosition;
    }
    public Quaternion GetInteractiveObjectOrientation()
    {
        return m_InteractiveObjectOrientation;
    }
    public InteractiveObject GetInteractiveObject()
    {
        return m_InteractiveObject;
    }
    public InteractionTypes GetInteractionType()
    {
        return m_InteractionType;
    }

    public void SetInteractiveObject(InteractiveObject a_InteractiveObject)
    {
        m_InteractiveObject = a_InteractiveObject;
    }
}

/// <summary>
/// Singleton that does all the spawning
/// </summary>
public class EnemySpawnManager : MonoBehaviour 
{
    private QuestManager m_QuestManager;
    private TileManager_2 m_TileManager;
    public EnemyManager m_EnemyManager;
    public DifficultyControlManager m_DifficultyManager;
    private LootManager m_LootManager;

    /// <summary>
    /// Cached list of all defeat quest objectives (should only really need this to check for archetype - spawn differently if survival)
    /// </summary>
    private List<DatabaseQuestObjective> m_QuestObjectives = new List<DatabaseQuestObjective>();
    /// <summary>
    /// Spawn points sorted by their tile index. Can dynamically add spawn points in here, it will trigger on tile activation
    /// </summary>
    private Dictionary<int, List<SpawnPoint>> m_SpawnPoints = new Dictionary<int, List<SpawnPoint>>();
    /// <summary>
    /// Sorted list of different meshes of enemies by archetype (as opposed to checking m_Objectives)
    /// </summary>
    private Dictionary<SpawnArchetype, List<string>> m_SortedTypeDictionary = new Dictionary<SpawnArchetype, List<string>>();
    /// <summary>
    /// Dictionary keyed by index of tileunitspawndata
    /// </summary>
    private Dictionary<int, TileUnitSpawnData> m_TileUnitSpawnData = new Dictionary<int,TileUnitSpawnData>();
    /// <summary>
    /// True after a large room loads and false after a maze loads. It decides how tile difficulty
    /// is worked out.
    /// </summary>
    private bool m_IsInRoom;

    /// <summary>
    /// This is measured against scrTimeKeeper.Instance.f_time, so it is in that clock's units.
    /// </summary>
    private float m_SpawnWaveRefreshCooldown = 120.0f; // number of seconds before a wave will 'respawn' if players moved away
    public event System.Action UpdateSurvivalObjectives;

    public event System.Action DoneLoadingAllEnemies;
    int m_LoadingIndex;

    private int m_HighestDifficultyTile;

    public bool m_EnemiesLoaded = false;

    public Dictionary<int, TileUnitSpawnData> GetTileUnitSpawnData()
    {
        return m_TileUnitSpawnData;
    }

    private static EnemySpawnManager _instance;

    /// <summary>
    /// Returns the EnemySpawnManager in the scene, finding it if it has not been cached yet.
    /// </summary>
    public static EnemySpawnManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (EnemySpawnManager)FindObjectOfType(typeof(EnemySpawnManager));
            }

            return _instance;
        }
    }

    /// <summary>
    /// Returns the EnemyManager m_EnemyManager.
    /// </summary>
    ///
    /// <returns>
    /// The EnemyManager m_EnemyManager.
    /// </returns>
    public EnemyManager GetEnemyManager()
    {
        return m_EnemyManager;
    }

    /// <summary>
    /// Adds the passed in DatabaseQuestObjective a_Objective to the list of DatabaseQuestObjectives.
    /// </summary>
    ///
    /// <param name="a_Objective">
    /// A DatabaseQuestObjective to be added to the list of DatabaseQuestObjectives.
    /// </param>
    public void AddDefeatObjective(DatabaseQuestObjective a_Objective)
    {
        m_QuestObjectives.Add(a_Objective);
    }

	/// <summary>
    /// Sets m_SpawnPoints to the passed in dictionary of spawn points
    /// </summary>
    ///
    /// <param name="a_Dictionary">
    /// The spawn points by tile index to be used as m_SpawnPoints
    /// </param>
    public void ReferenceEnemySpawnPoints(Dictionary<int, List<SpawnPoint>> a_Dictionary)
    {
        // The caller's dictionary is kept by reference, not copied, so later AddSpawnPoint calls
        // and clean-ups change it too.
        m_SpawnPoints = a_Dictionary;
    }

	/// <summary>
    /// Initialize any delegate and local variables, registers on delegates.
    /// </summary>
    void Awake()
    {
        TileManager_2.ActivatedTile += OnTileActivated;
        TileManager_2.DisabledTile += DespawnTileUnits;
        DungeonManager.MazeInfoInitialised += MazeLoaded;
		// The room load flag makes OnTileActivated use spawn point difficulty instead of distance
		// along the maze.
		Large_Room_Loader.RoomLoaded += RoomLoaded;
        DungeonManager.DestroyingDungeon += OnDungeonDestroyed;
        // Loading a room clears all spawn data the same way destroying the dungeon does.
        DungeonManager.AboutToLoadRoom += OnDungeonDestroyed;
        QuestManager.CleanUpQuestSystems += OnDungeonDestroyed;
        EnemyManager.EnemyDefeated += RemoveDeadEnemy;
        DungeonManager.AboutToLoadMaze += OnAboutToLoadMaze;
        m_EnemiesLoaded = false;

        m_QuestManager = FindObjectOfType(typeof(QuestManager)) as QuestManager;

        // this is assigned before Awake is called to allow for zappers to be deployed post-mortem
        if (m_EnemyManager == null)
        {
            // If m_EnemyManager was already assigned before Awake, it is kept. The static instance
            // is used only as a fallback.
            m_EnemyManager = EnemyManager.m_Instance;
        }

        if (m_DifficultyManager == null)
        {
            m_DifficultyManager = FindObjectOfType(typeof(DifficultyControlManager)) as DifficultyControlManager;
        }

        m_LootManager = FindObjectOfType(typeof(LootManager)) as LootManager;

        // The instance is set to this object directly, replacing any copy found earlier by
        // FindObjectOfType.
        _instance = this;
    }

    /// <summary>
    /// Unregister on delegates.
    /// </summary>
	void OnDestroy()
    {
        TileManager_2.ActivatedTile -= OnTileActivated;
        TileManager_2.DisabledTile -= DespawnTileUnits;
        // These handlers are removed here, although Awake never adds them.
        Room_Rasterise_Manager.TileActivated -= OnTileActivated;
        Room_Rasterise_Manager.TileDeactivated -= DespawnTileUnits;
        DungeonManager.MazeInfoInitialised -= MazeLoaded;
		Large_Room_Loader.RoomLoaded -= RoomLoaded;
        DungeonManager.DestroyingDungeon -= OnDungeonDestroyed;
        DungeonManager.AboutToLoadRoom -= OnDungeonDestroyed;
        QuestManager.CleanUpQuestSystems -= OnDungeonDestroyed;
        EnemyManager.EnemyDefeated -= RemoveDeadEnemy;
        DungeonManager.AboutToLoadMaze -= OnAboutToLoadMaze;
    }

    /// <summary>
    /// Per-frame logic.
    /// </summary>
    void Update()
    {
        UpdateSurvivalObjectivesEvent();
    }

    /// <summary>
    /// Sets m_HighestDifficultyTile based on find the tile with the highest difficulty.
    /// </summary>
    void GetTileWithHighestDifficulty()
    {
        // The search starts from index 1 and never checks whether tile 1 is a start or finish
        // tile. If no other tile qualifies, tile 1 stays the hardest.
        m_HighestDifficultyTile = 1;
        for (int i = 0; i < MazeInfo.TileInfo.Length; i++)
        {
            if (!MazeInfo.TileInfo[i].Finish && !MazeInfo.TileInfo[i].Start)
            {
                // Difficulty comes from the tile's distance along the dungeon as a fraction of its
                // length. For example, a distance of 6 in a dungeon of length 12 gives
                // GetDifficultyFromCurve(0.5).
                float tileOneDifficulty = m_DifficultyManager.GetDifficultyFromCurve((float)MazeInfo.TileInfo[i].DistFromStart / MazeInfo.DungeonLength);
                // Using >= means that among tiles of equal difficulty, the one with the highest
                // index wins.
                if (tileOneDifficulty >= m_DifficultyManager.GetDifficultyFromCurve((float)MazeInfo.TileInfo[m_HighestDifficultyTile].DistFromStart / MazeInfo.DungeonLength))
                {
                    m_HighestDifficultyTile = i;
                }
            }
        }
    }

    /// <summary>
    /// Calls the event that hooks into the quest update to update the text on screen
    /// </summary>
    void UpdateSurvivalObjectivesEvent()
    {
        if (UpdateSurvivalObjectives != null)
        {
            UpdateSurvivalObjectives();
        }
    }

    /// <summary>
    /// called when the dungeon has been destroyed for whatever reason
    /// </summary>
    public void OnDungeonDestroyed()
    {
        // Clear out enemy spawn manager
        CleanUpEnemySpawnManager();
    }

    /// <summary>
    /// Clears out all data, should be called on entering hub or another maze
    /// </summary>
    public void CleanUpEnemySpawnManager()
    {
        // Clearing the dictionaries is safe even if ReferenceEnemySpawnPoints handed in a shared
        // dictionary, because all spawn data is rebuilt per dungeon. Clearing it also empties the
        // caller's copy.
        m_QuestObjectives.Clear();
        m_SpawnPoints.Clear();
        m_SortedTypeDictionary.Clear();
        m_TileUnitSpawnData.Clear();
    }

    /// <summary>
    /// Fires when the tile is activated, turning a dormant tile index into one with a number of enemies. Depends on the tile difficulty the correct enemies as set in the editor database will spawn.
    /// </summary>
    public void OnTileActivated(int a_NewTile)
    {
        // only spawn enemies on a tile if it's even got spawn points (e.g. not reception or start room)
        if (m_SpawnPoints.ContainsKey(a_NewTile) && m_SpawnPoints[a_NewTile].Count > 0)
        {
            float tileOneDifficulty = 0.0f;
            // Maze tiles scale with distance. Room tiles use the first spawn point's authored
            // difficulty divided by 5, so an authored value of 10 gives 2.
            if (!m_IsInRoom)
            {
                tileOneDifficulty = m_DifficultyManager.GetDifficultyFromCurve((float)MazeInfo.TileInfo[a_NewTile].DistFromStart / MazeInfo.DungeonLength);
            }
            else
            {
                // the point of this here is to help the boss rooms spawn difficulties. If not, the boss will spawn at 1 because scaling puts it at 0... WAY off!
                tileOneDifficulty = m_SpawnPoints[a_NewTile][0].GetDifficulty();
                tileOneDifficulty /= 5.0f;
            }

            // The spawn point check here repeats the outer one. m_QuestObjectives is created at
            // field initialisation and is only cleared, never set to null.
            if (m_QuestObjectives != null && m_SpawnPoints.ContainsKey(a_NewTile) && m_SpawnPoints[a_NewTile].Count > 0)
            {
                DatabaseUnitSpawnWave tileToSpawnWave = m_DifficultyManager.GetRandomSpawnWave(tileOneDifficulty);

                if (tileToSpawnWave != null)
                {
                    SpawnEnemiesForTile(tileToSpawnWave, a_NewTile);
                }
            }
        }
    }

    /// <summary>
    /// Used to retrospawn environmental objects (quest items as well!) at certain points in the dungeon, unless they're opened
    /// </summary>
    public void AddSpawnPoint(int a_TileIndex, SpawnPoint a_SpawnPoint)
    {
        // Points added here are picked up the next time their tile activates. Points added to an
        // already spawned tile do not change the current wave.
        if(m_SpawnPoints.ContainsKey(a_TileIndex))
        {
            m_SpawnPoints[a_TileIndex].Add(a_SpawnPoint);
        }
        else
        {
            List<SpawnPoint> newSpawnPointList = new List<SpawnPoint>();
            newSpawnPointList.Add(a_SpawnPoint);
            m_SpawnPoints.Add(a_TileIndex, newSpawnPointList);
        }
    }

    /// <summary>
    /// Called when the dungeon maze has been loaded: finds the hardest tile and initialises the enemy pools
    /// </summary>
    public void MazeLoaded()
    {
        m_IsInRoom = false;

        // The hardest tile has to be known before any tile activates, since boss placement
        // compares against it.
        GetTileWithHighestDifficulty();

        InitialiseEnemyPools();
    }

    /// <summary>
    /// Used on room load
    /// </summary>
	public void RoomLoaded()
    {
        m_IsInRoom = true;
    }

    /// <summary>
    /// Spawns Enemies for the tile which is activated, based on its difficulty level
    /// </summary>
    private bool SpawnEnemiesForTile(DatabaseUnitSpawnWave a_SpawnWave, int a_TileIndex)
    {
        bool unitsSpawned = false;
        bool spawnedBossEnemy = false;
        List<SpawnPoint> tileSpawnPoints = new List<SpawnPoint>();
        DatabaseQuestObjectiveDefeat defeatObjective = null;

        // Boss enemies have to be spawned on the tile with the most difficulty
        if (m_QuestManager.GetSortedObjectivesOfType(QuestObjectiveType.Defeat).Count > 0)
        {
            List<DatabaseQuestObjective> activeDefeatObjectives = m_QuestManager.GetAllActiveObjectives(false);

            foreach (DatabaseQuestObjective objective in activeDefeatObjectives)
            {
                DatabaseQuestObjectiveDefeat currentDefeatObjective = objective as DatabaseQuestObjectiveDefeat;
                if (currentDefeatObjective != null && (currentDefeatObjective.IsBossObjective() || currentDefeatObjective.IsMiniBossObjective()))
                {
                    // Found a boss objective, spawn it at location with the highest difficulty, quest dependent
                    defeatObjective = currentDefeatObjective;
                    // Only the hardest tile gets a random point flagged as a boss spawn. The flag
                    // stays on the spawn point, so later activations of the same tile find it
                    // again. Other tiles can still match through points already flagged in data.
                    if (a_TileIndex == m_HighestDifficultyTile)
                    {
                        m_SpawnPoints[a_TileIndex][Random.Range(0, m_SpawnPoints[a_TileIndex].Count)].IsBossSpawn = true;
                    }

                    foreach (SpawnPoint spawn in m_SpawnPoints[a_TileIndex])
                    {
                        // A boss objective needs boss points, and any other qualifying objective
                        // needs mini-boss points. With several such objectives, their matching
                        // points all gather into the same list.
                        if (defeatObjective.IsBossObjective())
                        {
                            if (spawn.IsBossSpawn)
                            {
                                tileSpawnPoints.Add(spawn);
                            }
                        }
                        else if (spawn.IsMiniBossSpawn)
                        {
                            tileSpawnPoints.Add(spawn);
                        }
                    }
                    // Once any boss point is found, normal enemy points are not added, so the wave
                    // spawns at a boss point. The last matching objective is the one whose boss is
                    // spawned.
                    if (tileSpawnPoints.Count > 0)
                    {
                        spawnedBossEnemy = true;
                    }
                }
            }
        }

        // Is this a boss spawn, if yes, spawn special enemy or mini boss here
        // Create a new list of spawnable candidates for wave spawning
        if (!spawnedBossEnemy)
        {
            foreach (SpawnPoint spawn in m_SpawnPoints[a_TileIndex])
            {
                if(spawn.IsEnemySpawn)
                {
                    tileSpawnPoints.Add(spawn);
                }
            }
        }

        if (tileSpawnPoints.Count > 0)
        {
            // One spawn point is picked for the whole wave and reused for the boss, so the boss
            // appears among the wave's units.
            int randomSpawnPointIndex = PRNG.Range(0,tileSpawnPoints.Count);

            // add to tile unit spawn data if it doesnt exist already
            if (!m_TileUnitSpawnData.ContainsKey(a_TileIndex))
            {
                TileUnitSpawnData unitSpawnData = new TileUnitSpawnData();

                // Spawn enemies for this tile
                if (SpawnNewEnemyWave(a_SpawnWave, tileSpawnPoints[randomSpawnPointIndex], unitSpawnData))
                {
                    unitSpawnData.SetTileUnitsActive(true);
                    unitSpawnData.ResetSpawnTimer();
                    m_TileUnitSpawnData.Add(a_TileIndex, unitSpawnData);

                    unitsSpawned = true;
                }
                // The boss is spawned even if the normal wave failed. In that case the tile data
                // is added to the dictionary here, so the boss's unit record is still tracked.
                if (spawnedBossEnemy)
                {
                    SpawnBoss(tileSpawnPoints[randomSpawnPointIndex], unitSpawnData, defeatObjective);
                    if (!m_TileUnitSpawnData.ContainsKey(a_TileIndex) && unitSpawnData.GetUnitSpawnData().Count > 0)
                    {
                        unitSpawnData.SetTileUnitsActive(true);
                        unitSpawnData.ResetSpawnTimer();
                        m_TileUnitSpawnData.Add(a_TileIndex, unitSpawnData);
                    }
                }
            }
            else 
            {
                TileUnitSpawnData tileUnitSpawnData = m_TileUnitSpawnData[a_TileIndex];

                // A tile is refreshed with a brand-new wave once the cooldown has passed since its
                // last wave, unless it is still on its initial spawn and has units on record.
                // Otherwise the recorded units are respawned. With the cooldown of 120 seconds and
                // a last wave at time 300, a new wave is possible from time 420 onward.
                if (((tileUnitSpawnData.GetTimeLastNewWaveSpawned() + m_SpawnWaveRefreshCooldown) <= scrTimeKeeper.Instance.f_time && !tileUnitSpawnData.GetIsInitialSpawn()) || 
                    (tileUnitSpawnData.GetTimeLastNewWaveSpawned() + m_SpawnWaveRefreshCooldown) <= scrTimeKeeper.Instance.f_time && tileUnitSpawnData.GetIsInitialSpawn() && tileUnitSpawnData.GetUnitSpawnData().Count == 0)
                {
                    // Existing unit records are reset before the new wave adds its own, so the
                    // tile only tracks units of the latest wave.
                    tileUnitSpawnData.ResetTileUnitData();
                    if (SpawnNewEnemyWave(a_SpawnWave, tileSpawnPoints[randomSpawnPointIndex], tileUnitSpawnData))
                    {
                        tileUnitSpawnData.SetTileUnitsActive(true);
                        tileUnitSpawnData.ResetSpawnTimer();

                        unitsSpawned = true;
                    }
                    if (spawnedBossEnemy)
                    {
                        SpawnBoss(tileSpawnPoints[randomSpawnPointIndex], tileUnitSpawnData, defeatObjective);
                    }
                }
                else if (tileUnitSpawnData.GetUnitSpawnData().Count > 0)
                {
                    if (RespawnEnemyWave(tileSpawnPoints[randomSpawnPointIndex], tileUnitSpawnData))
                    {
                        tileUnitSpawnData.SetTileUnitsActive(true);
                        tileUnitSpawnData.ResetSpawnTimer();
                        unitsSpawned = true;
                    }
                }
            }
        }

        return unitsSpawned;
    }

    /// <summary>
    /// Checks to see if provided species have quest tags that match the quest objective tags, if yes, they become candidates
    /// Additionally, it checks what the chances of a normal enemy spawn should be in a quest enemy spawn scenario, if no
    /// quest enemies are available at this time - normal enemies will appear with 100% regularity
    /// </summary>
    private void PopulateCandidateEnemies(SpawnArchetype a_Archetype, ref float a_PercentageChance, ref List <DatabaseEnemySubSpecies> a_CandidateEnemies, ref List<DatabaseEnemySubSpecies> a_CandidateQuestEnemies, ref List<DatabaseEnemySubSpecies> a_CandidateGenericEnemies)
    {
        PopulateCandidateQuestEnemies(ref a_CandidateEnemies, ref a_CandidateQuestEnemies);
        
        if (a_CandidateQuestEnemies.Count == 0)
        {
            // A negative chance means the roll in SpawnNewEnemyWave never selects quest enemies.
            // This only matters when there are quest candidates, and in that case this branch is
            // not taken.
            a_PercentageChance = -1.0f;
            // set candidates to generic enemies, try and spawn under 100% certainity
            for (int i = 0; i < a_CandidateEnemies.Count;i++ )
            {
                // Only ordinary units enter the generic list, so boss and mini-boss subspecies
                // never fill a normal wave through it.
                if (a_CandidateEnemies[i].m_BossType == BossTypes.UNIT)
                {
                    a_CandidateGenericEnemies.Add(a_CandidateEnemies[i]);
                }
            }
        }
        else
        {
            // When quest candidates exist, each unit has a 50% roll for a quest enemy. Normal
            // units that are themselves quest candidates are left out of the generic list, so the
            // roll alone decides their share.
            a_PercentageChance = 50.0f;
            for (int i = 0; i < a_CandidateEnemies.Count; i++)
            {
                bool shouldCheckGenericEnemy = false;
                for (int j = 0; j < a_CandidateQuestEnemies.Count; j++)
                {
                    if (a_CandidateEnemies[i] == a_CandidateQuestEnemies[j])
                    {
                        shouldCheckGenericEnemy = true;
                        break;
                    }
                }
                if (a_CandidateEnemies[i].m_BossType == BossTypes.UNIT)
                {
                    if (!shouldCheckGenericEnemy)
                    {
                        a_CandidateGenericEnemies.Add(a_CandidateEnemies[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Populates the candidate quest enemies. Used when spawning waves of units!
    /// </summary>
    /// <param name="a_CandidateSubspecies">
    /// The candidate subspecies.
    /// </param>
    /// <param name="a_CandidateQuestEnemies">
    /// The candidate quest enemies.
    /// </param>
    private void PopulateCandidateQuestEnemies(ref List<DatabaseEnemySubSpecies> a_CandidateSubspecies, ref List<DatabaseEnemySubSpecies> a_CandidateQuestEnemies)
    {
        // gets current quest objectives. candidate quest subspecies are chosen by matching available enemy species to quest objective subspecies (that we know of)

        foreach (DatabaseQuestObjective questObjective in m_QuestManager.GetAllActiveObjectives(false))
        {
            // Because && binds before ||, an objective is skipped if its step exists and is
            // inactive, or if it is completed. A null step alone does not cause a skip.
            if (questObjective.GetStep() != null && !questObjective.GetStep().GetIsStepActive() || questObjective.GetIsObjectiveCompleted())
            {
                continue;
            }

            if (questObjective is DatabaseQuestObjectiveDefeat)
            {
                DatabaseQuestObjectiveDefeat defeatObjective = questObjective as DatabaseQuestObjectiveDefeat;
                foreach (DatabaseEnemySubSpecies subSpecies in a_CandidateSubspecies)
                {
                    if (defeatObjective.HasSpeciesTag(subSpecies.m_SpeciesName) && defeatObjective.HasSubSpeciesTag(subSpecies.m_SubSpeciesName))
                    {
                        a_CandidateQuestEnemies.Add(subSpecies);
                    }
                }
                
                // if no candidate quest enemies were found, check database to add a quest enemy
                if (a_CandidateQuestEnemies.Count == 0)
                {
                    foreach (DatabaseEnemySubSpecies subSpecies in m_QuestManager.GetQuestSubSpecies())
                    {
                        if (defeatObjective.HasSpeciesTag(subSpecies.m_SpeciesName) && defeatObjective.HasSubSpeciesTag(subSpecies.m_SubSpeciesName))
                        {
                            a_CandidateQuestEnemies.Add(subSpecies);
                        }
                    }
                }

                // lastly, if no candidate quest enemies were STILL found, check database list for generic enemies and the create candidate quest enemies out of them to force drops
                if (a_CandidateQuestEnemies.Count == 0)
                {
                    foreach (DatabaseEnemySubSpecies genericSubSpecies in m_QuestManager.GetGenericSubSpecies())
                    {
                        if (defeatObjective.HasSpeciesTag(genericSubSpecies.m_SpeciesName) && defeatObjective.HasSubSpeciesTag(genericSubSpecies.m_SubSpeciesName))
                        {
                            a_CandidateQuestEnemies.Add(genericSubSpecies);
                        }
                    }
                }

                if (a_CandidateQuestEnemies.Count == 0)
                {
                    Debug.LogError("EnemySpawnManager::PopulateCandidateQuestEnemies() - Couldnt find any appropriate quest enemies for objective [" + defeatObjective.GetObjectiveTag() + "].");
                }
            }
        }
    }

    public void SpawnSurvivalWave(int a_TileIndex, float a_Difficulty)
    {
        // This fresh instance is only kept when the tile has no data yet. Otherwise the existing
        // tile data is used and the wave's units are added to it.
        TileUnitSpawnData tileUnitSpawnData = new TileUnitSpawnData();
        SpawnPoint survivalSpawnPoint = null;

        if (m_TileUnitSpawnData.ContainsKey(a_TileIndex))
        {
            tileUnitSpawnData = m_TileUnitSpawnData[a_TileIndex];
        }
        else
        {
            m_TileUnitSpawnData.Add(a_TileIndex, tileUnitSpawnData);
        }

        if (m_SpawnPoints.ContainsKey(a_TileIndex))
        {
            // Any spawn point on the tile can be picked, whatever its enemy, boss or mini-boss
            // flags. A tile key with an empty list would make this index out of range.
            survivalSpawnPoint = m_SpawnPoints[a_TileIndex][PRNG.Range(0, m_SpawnPoints[a_TileIndex].Count)];

            // A difficulty of zero or below only registers the tile data and spawns nothing.
            if (a_Difficulty > 0.0f)
            {
                DatabaseUnitSpawnWave spawn = m_DifficultyManager.GetRandomSpawnWave(a_Difficulty);
                if (spawn != null)
                {
                    SpawnNewEnemyWave(spawn, survivalSpawnPoint, tileUnitSpawnData);
                }
                // The tile is marked active even when no wave was found, so RemoveDeadEnemy still
                // searches it.
                tileUnitSpawnData.SetTileUnitsActive(true);
            }
        }
    }

    /// <summary>
    /// Spawns a boss (or possibly a mini boss) baddy based on the quest. This gets called AFTER normal enemies are spawned, hence we add this baddy to the tile unit spawn data
    /// </summary>
    public bool SpawnBoss(SpawnPoint a_SpawnPoint, TileUnitSpawnData a_TileUnitSpawnData, DatabaseQuestObjectiveDefeat a_DefeatObjective)
    {
        bool spawnedBaddySuccessfully = false;

        if (a_TileUnitSpawnData != null)
        {
            // Only the first subspecies tag of the objective is used, so the objective must have
            // at least one.
            AIController enemy = m_EnemyManager.GetAvailableEnemyOfType(a_DefeatObjective.GetSubSpeciesTags()[0]);

            if (enemy != null)
            {
                // Adding 5 maps the objective's enemy type onto the SpawnArchetype values used for
                // bosses. The unit is recorded before SpawnEnemy runs, so it stays tracked even if
                // spawning fails.
                a_TileUnitSpawnData.AddNewSpawnedUnitData(a_DefeatObjective.GetSubSpeciesTags()[0], (SpawnArchetype)a_DefeatObjective.DefeatObjectiveEnemyType() + 5, enemy);

                if (SpawnEnemy(enemy, a_SpawnPoint.transform.position, a_SpawnPoint.transform.rotation, a_SpawnPoint.GetRadius()))
                {
                    spawnedBaddySuccessfully = true;

                    // reassign enemy data into unit
                    Combatant combatant = enemy.GetCombatant();
                    DatabaseEnemySubSpecies enemySubSpecies = m_QuestManager.GetSubSpeciesForTag(a_DefeatObjective.GetSubSpeciesTags()[0]);
                    // If the quest manager has no subspecies for the tag, the pooled enemy keeps
                    // its previous combatant data.
                    if (enemySubSpecies != null)
                    {
                        combatant.Reinitialise(enemySubSpecies, (SpawnArchetype)a_DefeatObjective.DefeatObjectiveEnemyType() + 5);
                    }
                }
                else
                {
                    Debug.LogWarning("EnemySpawnManager::SpawnBoss() - unit failed to spawn properly");
                }
            }
            else
            {
                Debug.LogWarning("EnemySpawnManager::SpawnBoss() - could not spawn enemy of type [ " + a_DefeatObjective.GetSubSpeciesTags()[0] + " ]: no valid prefab found");
            }
        }
        return spawnedBaddySuccessfully;
    }

    /// <summary>
    /// Use as a template to spawn an enemy wave at a spawn point (this is defined by a spawnwave for one spawn archetype)
    /// </summary>
    ///  <returns>
    /// true if enemies were sucessfully spawned
    /// </returns>
    public bool SpawnNewEnemyWave(DatabaseUnitSpawnWave a_SpawnWave, SpawnPoint a_SpawnPoint, TileUnitSpawnData a_TileUnitSpawnData)
    {
        // Each entry is a count of units, indexed by archetype minus one. Index 0 maps to
        // SpawnArchetype 1, so an entry of 3 at index 2 spawns three units of archetype 3.
        int[] lEnemyWaveTypes = a_SpawnWave.GetArchetypesToSpawn();
        bool unitsSpawned = false;

        if (a_TileUnitSpawnData != null)
        {
            for (int i = 0; i < lEnemyWaveTypes.Length; i++)
            {
                // get quest enemies if any are left (maybe use another list which should be updated once quests are done?
                if (lEnemyWaveTypes[i] > 0)
                {
                    List<DatabaseEnemySubSpecies> subEnemies = m_QuestManager.GetEnemiesForArchetype((SpawnArchetype)i + 1);

                    if (subEnemies.Count > 0)
                    {
                        List<DatabaseEnemySubSpecies> theEnemies = new List<DatabaseEnemySubSpecies>();
                        List<DatabaseEnemySubSpecies> candidateQuestEnemies = new List<DatabaseEnemySubSpecies>();
                        float percentageChanceToSpawnQuestEnemy = -1.0f;

                        PopulateCandidateEnemies((SpawnArchetype)i + 1, ref percentageChanceToSpawnQuestEnemy, ref subEnemies, ref candidateQuestEnemies, ref theEnemies);

                        for (int j = 0; j < lEnemyWaveTypes[i]; j++)
                        {
                            // This placeholder is always replaced by one of the branches below
                            // before it is used.
                            DatabaseEnemySubSpecies currentEnemyPrefabSpecies = new DatabaseEnemySubSpecies();

                            if (candidateQuestEnemies.Count > 0)
                            {
                                float randomNumber = PRNG.Range(0.0f, 100.0f);
                                // With no generic candidates left, quest enemies are always
                                // chosen. Otherwise PRNG.Range(0, 100) at or below 50 picks one,
                                // so roughly half the units are quest enemies.
                                if (theEnemies.Count == 0 || randomNumber <= percentageChanceToSpawnQuestEnemy)
                                {
                                    int randomQuestEnemyIndex = PRNG.Range(0, candidateQuestEnemies.Count);
                                    currentEnemyPrefabSpecies = candidateQuestEnemies[randomQuestEnemyIndex];
                                }
                                else
                                {
                                    int randomRelevantGenericEnemyIndex = PRNG.Range(0, theEnemies.Count);
                                    currentEnemyPrefabSpecies = theEnemies[randomRelevantGenericEnemyIndex];
                                }
                            }
                            else if(theEnemies.Count == 0) // we failed to find any relevant enemies for this archetype - spawn some generic ones
                            {
                                int randomEnemyIndex = PRNG.Range(0, subEnemies.Count);
                                currentEnemyPrefabSpecies = subEnemies[randomEnemyIndex];
                                Debug.LogError("EnemyManager::SpawnNewEnemyWave() - spawning out-of-range generic enemy [ " + currentEnemyPrefabSpecies.m_SubSpeciesName + " ]: no quest or generic relevant enemies for archetype " + i);
                                // A generic fallback that turns out to be a boss ends the whole
                                // wave early. Units already spawned for earlier archetypes stay,
                                // but the method returns false.
                                if (currentEnemyPrefabSpecies.m_SpeciesName == "Bosses")
                                {
                                    return false; // catch when the wrong thing is spawned on the initial quest tile and don't bother spawning anything else, as this method is called more than once per tile
                                }
                            }
                            else
                            {
                                // populate more candidates and spawn wave of generic enemies
                                int randomGenericEnemy = PRNG.Range(0, theEnemies.Count);
                                currentEnemyPrefabSpecies = theEnemies[randomGenericEnemy];
                            }

                            AIController enemy = m_EnemyManager.GetAvailableEnemyOfType(currentEnemyPrefabSpecies.m_SubSpeciesName);
                            if (enemy != null)
                            {
                                // The unit is recorded before it is placed, so a failed spawn
                                // still leaves a record that later respawns and despawns will use.
                                a_TileUnitSpawnData.AddNewSpawnedUnitData(currentEnemyPrefabSpecies.m_SubSpeciesName, (SpawnArchetype)i + 1, enemy);

                                if (SpawnEnemy(enemy, a_SpawnPoint.transform.position, a_SpawnPoint.transform.rotation, a_SpawnPoint.GetRadius()))
                                {
                                    // reassign enemy data into unit
                                    Combatant combatant = enemy.GetCombatant();
                                    combatant.Reinitialise(currentEnemyPrefabSpecies, (SpawnArchetype)i + 1);

                                    unitsSpawned = true;
                                }
                                else
                                {
                                    Debug.LogWarning("EnemyManager::SpawnNewEnemyWave() - unit failed to spawn properly");
                                }
                            }
                            else
                            {
                                Debug.LogWarning("EnemySpawnManager::SpawnNewEnemyWave() - could not spawn enemy of type [ " + currentEnemyPrefabSpecies.m_SubSpeciesName + " ]: no valid prefab found");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("EnemySpawnManager::SpawnNewEnemyWave() - could not find available enemies of archetype [ " + (SpawnArchetype)(i + 1) + " ]: unable to spawn units of this type. Please ensure that at least one of every archetype is available per quest");
                    }
                }

            }
        }
        return unitsSpawned;
    }

    /// <summary>
    /// This method respawns a list of units at a spawn position (this is defined by a list of AIControllers)
    /// </summary>
    public bool RespawnEnemyWave(SpawnPoint a_SpawnPoint, TileUnitSpawnData a_TileUnitSpawnData)
    {
        bool unitsSpawned = false;

        if (a_TileUnitSpawnData != null)
        {
            foreach (UnitSpawnData unitSpawnData in a_TileUnitSpawnData.GetUnitSpawnData())
            {
                AIController enemy = m_EnemyManager.GetAvailableEnemyOfType(unitSpawnData.GetUnitTag());
                if (enemy != null)
                {
                    if (SpawnEnemy(enemy, a_SpawnPoint.transform.position, a_SpawnPoint.transform.rotation, a_SpawnPoint.GetRadius()))
                    {
                        unitsSpawned = true;

                        // Respawned units come from the pool and may be new instances, so the
                        // record is pointed at the current controller. That keeps RemoveDeadEnemy
                        // and DespawnTileUnits working on the right object.
                        unitSpawnData.SetUnitController(enemy);

                        // reassign enemy data into unit
                        Combatant combatant = enemy.GetCombatant();
                        DatabaseEnemySubSpecies enemySubSpecies = m_QuestManager.GetSubSpeciesForTag(unitSpawnData.GetUnitTag());
                        if (enemySubSpecies != null)
                        {
                            combatant.Reinitialise(enemySubSpecies, unitSpawnData.GetUnitArchetype());
                        }
                    }
                    else
                    {
                        Debug.LogWarning("EnemyManager::RespawnEnemyWave() - unit failed to spawn properly");
                    }
                }
                else
                {
                    Debug.LogWarning("EnemySpawnManager::RespawnEnemyWave() - could not spawn enemy of type [ " + unitSpawnData.GetUnitTag() + " ]: no valid prefab found");
                }
            }
        }
        return unitsSpawned;
    }

    /// <summary>
    /// Spawns an enemy at a position offset by spawn radius
    /// </summary>
    private bool SpawnEnemy(AIController a_Enemy, Vector3 a_SpawnPosition)
    {
        return SpawnEnemy(a_Enemy, a_SpawnPosition, Quaternion.identity);
    }

    private bool SpawnEnemy(AIController a_Enemy, Vector3 a_SpawnPosition, Quaternion a_SpawnOrientation, float a_SpawnRadius = 0.01f)
    {
        // This adds a random offset within a disc of the given radius to the spawn position.
        // FromVector2 with true places the offset on the ground plane, so with a radius of 2 the
        // unit lands up to 2 units from the point.
        a_SpawnPosition += default(Vector3).FromVector2(PRNG.insideUnitCircle * a_SpawnRadius, true);
        return ReallySpawnEnemy(a_Enemy, a_SpawnPosition, a_SpawnOrientation);
    }

    /// <summary>
    /// Moves an enemy to his position (after randomisation if needed), sets him as active and calls reset() on his AIManager
    /// </summary>
    public bool ReallySpawnEnemy(AIController a_Enemy, Vector3 a_SpawnPosition, Quaternion a_SpawnOrientation, float a_SpawnRadius = 0.01f)
    {
        bool unitSpawnedSuccesfully = false;

        if (a_Enemy != null)
        {
            // The transform is placed and the combatant reset while the object is still inactive,
            // so it is in position with fresh stats when it activates.
            if (a_Enemy.GetUnitController() != null)
            {
                // just move into position first
                a_Enemy.GetUnitController().GetTransform().position = a_SpawnPosition;
                a_Enemy.GetUnitController().GetTransform().rotation = a_SpawnOrientation;
                a_Enemy.GetCombatant().Reset();
                // Get tile index from the tile manager
                if (m_TileManager == null)
                {
                    m_TileManager = FindObjectOfType(typeof(TileManager_2)) as TileManager_2;
                }
                if (m_TileManager == null)
                {
                    // A tile index of -1 means no TileManager_2 was found.
                    a_Enemy.SetTileIndex(-1);
                }
                else
                {
                    // The tile index comes from a_Enemy.transform, which is not the UnitController
                    // transform that was moved. If they are separate objects, the index may
                    // reflect the old position.
                    a_Enemy.SetTileIndex(m_TileManager.WorldSpaceToTileIndex(a_Enemy.transform.position));
                }
                
                // then set everything to active (ORDER IS IMPORTANT!!)
                a_Enemy.gameObject.SetActive(true);

                AIManager aiManager = a_Enemy.GetComponent<AIManager>();
                if (aiManager != null)
                {
                    aiManager.Reset();
                    // Success requires an AIManager. Without one the enemy stays active but the
                    // spawn counts as failed.
                    unitSpawnedSuccesfully = true;
                }
                else
                {
                    Debug.LogError("EnemySpawnManager::SpawnEnemy() - enemy object does not have an AIManager: [ " + a_Enemy.gameObject.name + " ]");
                }
            }
            else
            {
                Debug.LogError("EnemySpawnManager::SpawnEnemy() - enemy object does not have a UnitController: " + a_Enemy.gameObject.name);
            }
        }
        else
        {
            Debug.LogWarning("EnemySpawnManager::SpawnEnemy() - unable to spawn enemy as it is null");
        }

        return unitSpawnedSuccesfully;
    }

    /// <summary>
    /// Fires on enemy death.
    /// </summary>
    /// <param name="a_EnemyTag">
    /// The tag of the enemy object.
    /// </param>
    public void RemoveDeadEnemy(string a_EnemyTag, AIController a_AIController)
    {
        foreach (KeyValuePair<int, TileUnitSpawnData> pair in m_TileUnitSpawnData)
        {
            // Only active tiles are searched, and the search stops at the first tile that removes
            // the controller, so each death clears at most one record.
            if (pair.Value.GetTileUnitsActive())
            {
                if (pair.Value.RemoveDeadUnit(a_AIController))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Despawns all enemies on a tile
    /// </summary>
    public void DespawnTileUnits(int a_TileIndex)
    {
        if (m_TileUnitSpawnData.ContainsKey(a_TileIndex))
        {
            TileUnitSpawnData tileUnitSpawnData = m_TileUnitSpawnData[a_TileIndex];
            // Each recorded unit goes back to the enemy manager under its tag, and then the tile
            // data itself is marked despawned. The records are not cleared here, so
            // RespawnEnemyWave can restore them later.
            foreach (UnitSpawnData unitData in tileUnitSpawnData.GetUnitSpawnData())
            {
                m_EnemyManager.DespawnEnemy(unitData.GetUnitTag(), unitData.GetUnitController());
            }

            tileUnitSpawnData.DespawnTileUnitData();
        }
    }

    /// <summary>
    /// Instanstiates the initial pool for every subspecies, including quest specific ones
    /// </summary>
    private void InitialiseEnemyPools()
    {
        // just run through generic enemies and instantiate a pool for each one, instancing it at the start should serve to remove a lot of unnecessary delay
        foreach (DatabaseEnemySubSpecies questSubSpecies in m_QuestManager.GetQuestSubSpecies())
        {
            // Ordinary quest units get pools of 8, and bosses and mini-bosses get pools of 1,
            // since at most one of each is spawned per wave.
            if (questSubSpecies.m_BossType == BossTypes.UNIT)
            {
                m_EnemyManager.InstantiateSubSpeciesPool(questSubSpecies, questSubSpecies.m_3DAsset.Asset3DGameObject, false, 8, 8, false);
            }
            else
            {
                m_EnemyManager.InstantiateSubSpeciesPool(questSubSpecies, questSubSpecies.m_3DAsset.Asset3DGameObject, false, 1, 1, false);
            }
        }
        foreach (DatabaseEnemySubSpecies genericSubSpecies in m_QuestManager.GetGenericSubSpecies())
        {
            m_EnemyManager.InstantiateSubSpeciesPool(genericSubSpecies, genericSubSpecies.m_3DAsset.Asset3DGameObject, false, 8, 8, false);
        }

        // The event fires and the flag is set only after every pool has been created, so listeners
        // can rely on the pools being ready.
        if (DoneLoadingAllEnemies != null)
        {
            DoneLoadingAllEnemies();
        }

        m_EnemiesLoaded = true;
        // The loading screen is told about completion two frames later, so the newly created pools
        // get frames to settle before it hides.
        StartCoroutine(NotifyLoadingCompleteDelayed(2));
    }

    private IEnumerator NotifyLoadingCompleteDelayed(int numFrames)
    {
        for (int i = 0; i < numFrames; ++i)
        {
            yield return null;
        }
        // m_LoadingIndex is set only when a non-tutorial maze is about to load, so in the tutorial
        // this passes whatever value was left from before.
        LoadingScreen.NotifyLoadingComplete(m_LoadingIndex);
    }

    /// <summary>
    /// Shows the loading screen before a maze is loaded, except in the tutorial
    /// </summary>
    private void OnAboutToLoadMaze()
    {
        // The loading screen is skipped in the tutorial scene, but the later completion notice is
        // still sent.
        if (JALVIBEXApplication.loadedLevelName != "scTutorial")
        {
            m_LoadingIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
        }
    }
}
