/*
 * Collects spawn points into a table keyed by layer, then by tile index, and hands the relevant
 * layers to the enemy and interactive spawn managers. For a maze, OnMazeLoaded reads each tile's
 * spawn point list from MazeInfo and then assigns quest objectives. For a large room, OnRoomLoaded
 * clears the table, sorts every SpawnPoint in the scene by the tile its position maps to, and
 * passes the None layer to the enemy manager. Dungeon destruction and quest cleanup both discard
 * the table.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnManager : MonoBehaviour 
{	
	private static SpawnManager m_Instance;

	/// <summary>
	/// Layers and tiles only get entries once a point is added, so an absent key means no points
	/// rather than an empty list.
	/// </summary>
	private Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> m_SpawnPoints = new Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>>();
	private QuestManager m_QuestManager;
	private EnemySpawnManager m_EnemySpawnManager;
	private InteractiveSpawnManager m_InteractiveSpawnManager;

	public Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> GetSortedSpawnPoints()
	{
		// Returns the live table, not a copy; cleanup replaces it, so a reference held from before
		// keeps the old data.
		return m_SpawnPoints;
	}

	void Awake()
	{	
		// The most recent Awake sets the static instance used by PrepareForDrinaQuest.
		m_Instance = this;

		// Subscribe to DungeonManager events
		DungeonManager.MazeInfoInitialised += OnMazeLoaded;
		DungeonManager.DestroyingDungeon += OnDungeonDestroyed;
		// Clean up with quest manager
		QuestManager.CleanUpQuestSystems += OnDungeonDestroyed;

		Large_Room_Loader.RoomLoaded += OnRoomLoaded;

		// The other managers are looked up once here; a manager missing from the scene leaves its
		// field null.
		m_QuestManager = FindObjectOfType(typeof(QuestManager)) as QuestManager;
		m_EnemySpawnManager = FindObjectOfType(typeof(EnemySpawnManager)) as EnemySpawnManager;
		m_InteractiveSpawnManager = FindObjectOfType(typeof(InteractiveSpawnManager)) as InteractiveSpawnManager;
	}

	/// <summary>
	/// Unsubscribing mirrors Awake so the static events no longer call into this destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{
		// Unsubscribe from DungeonManager events
		DungeonManager.MazeInfoInitialised -= OnMazeLoaded;
		DungeonManager.DestroyingDungeon -= OnDungeonDestroyed;
		// Clean up with quest manager
		QuestManager.CleanUpQuestSystems -= OnDungeonDestroyed;

		Large_Room_Loader.RoomLoaded -= OnRoomLoaded; 
	}

	// Public
	public void OnDungeonDestroyed()
	{
		CleanUpSpawnManager();
	}
	public void CleanUpSpawnManager()
	{
		// A new table rather than Clear, so inner dictionaries already handed to other managers
		// are left as they were.
		m_SpawnPoints = new Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>>();
	}

	// Private
	private void OnMazeLoaded()
	{
		Debug.Log("SpawnManager::GetSpawnPoints() - should be getting the spawnPoints");
	
		// The table is not cleared here, so an earlier cleanup is needed to keep the same points
		// from being added twice.
		if (MazeInfo.TileInfo != null)
		{
			for (int i = 0; i < MazeInfo.TileInfo.Length; i++)
			{
				List<SpawnPoint> tilesSpawnPoints = new List<SpawnPoint>();
				// Tiles without spawn data are logged and skipped; i remains the tile's position
				// in TileInfo either way.
				if (MazeInfo.TileInfo[ i ].SpawnPointData != null)
				{
					foreach (SpawnPoint spawnPoint in MazeInfo.TileInfo[ i ].SpawnPointData.GetSpawnPointList())
					{
						tilesSpawnPoints.Add(spawnPoint);
					}
					AddSpawnPoints(i, tilesSpawnPoints);
				}
				else
				{
					Debug.LogWarning("SpawnManager::GetSpawnPoints() - NULL spawnPointData for tileIndex: " + i);
				}
			}
			// Assignment runs only after every tile has been added, since it reads the Enemy and
			// QuestInteractive layers.
			AssignSpawnPoints();
		}
		else
		{
			Debug.LogError("SpawnManager::GetSpawnPoints() - cannot find MazeInfo.TileInfo object");
		}
	}

	// Large Rooms
	private void OnRoomLoaded()
	{
		CleanUpSpawnManager();

		Room_Rasterise_Manager roomRasteriseManager = FindObjectOfType(typeof(Room_Rasterise_Manager)) as Room_Rasterise_Manager;
		if (roomRasteriseManager != null)
		{
			// Every scene SpawnPoint is tested against every tile, so the work grows with tiles ×
			// points; a point whose index falls outside 0 to the tile count minus one is never
			// added.
			SpawnPoint[] allSpawnPoints = (SpawnPoint[])FindObjectsOfType(typeof(SpawnPoint));
			for (int i = 0; i < roomRasteriseManager.GetTileCount(); i++)
			{
				List<SpawnPoint> tilesSpawnPoints = new List<SpawnPoint>();
				for (int j = 0; j < allSpawnPoints.Length; j++)
				{
					if (roomRasteriseManager.PosToTileIndex(allSpawnPoints[ j ].transform.position) == i)
					{
						tilesSpawnPoints.Add(allSpawnPoints[ j ]);
					}
				}
	
				AddSpawnPoints(i, tilesSpawnPoints);
			}
		}
		// The None layer only exists once one point has been added, so it is only referenced
		// when present.
		if (m_SpawnPoints.ContainsKey(SpawnLayer.None))
		{
			m_EnemySpawnManager.ReferenceEnemySpawnPoints(m_SpawnPoints[ SpawnLayer.None ]);
		}
	}

	public void AddSpawnPoints(int a_TileIndex, List<SpawnPoint> a_SpawnPoints)
	{
		foreach (SpawnPoint spawnPoint in a_SpawnPoints)
		{
			// Null entries in the list are skipped.
			if (spawnPoint == null) { continue; }

			// Every point goes into None first; the flags below are checked independently, so a
			// point flagged as both enemy and chest lands in three layers.
			AddSpawnPoint(SpawnLayer.None, a_TileIndex, spawnPoint);

			if (spawnPoint.IsBossSpawn)
			{
				AddSpawnPoint(SpawnLayer.Boss, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsMiniBossSpawn)
			{
				AddSpawnPoint(SpawnLayer.MiniBoss, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsEnemySpawn)
			{
				AddSpawnPoint(SpawnLayer.Enemy, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsCollectableNaturalSpawn)
			{
				AddSpawnPoint(SpawnLayer.CollectableNatural, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsCollectableUnnaturalSpawn)
			{
				AddSpawnPoint(SpawnLayer.CollectableUnnatural, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsQuestInteractiveSpawn)
			{
				AddSpawnPoint(SpawnLayer.QuestInteractive, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsChestSpawn)
			{
				AddSpawnPoint(SpawnLayer.Chest, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsFlavourObjectSpawn)
			{
				AddSpawnPoint(SpawnLayer.FlavourObject, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsQuestSpecialSpawn)
			{
				AddSpawnPoint(SpawnLayer.QuestSpecial, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsTransitionSpawn)
			{
				AddSpawnPoint(SpawnLayer.Transition, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsGenericTriggerSpawn)
			{
				AddSpawnPoint(SpawnLayer.GenericTrigger, a_TileIndex, spawnPoint);
			}
			if (spawnPoint.IsPassiveTriggerSpawn){
				
				AddSpawnPoint(SpawnLayer.PassiveTrigger, a_TileIndex, spawnPoint);
			}
		}
	}

	private void AddSpawnPoint(SpawnLayer a_SpawnLayer, int a_TileIndex, SpawnPoint a_SpawnPoint)
	{
		// Creates the layer and tile entries on first use; for example, adding to Boss tile 4 when
		// Boss is absent builds a new inner dictionary holding a one-item list.
		if (m_SpawnPoints.ContainsKey(a_SpawnLayer))
		{
			if (m_SpawnPoints[ a_SpawnLayer ].ContainsKey(a_TileIndex))
			{
				m_SpawnPoints[ a_SpawnLayer ][ a_TileIndex ].Add(a_SpawnPoint);
			}
			else
			{
				List<SpawnPoint> newTileSpawnList = new List<SpawnPoint>();
				newTileSpawnList.Add(a_SpawnPoint);

				m_SpawnPoints[ a_SpawnLayer ].Add(a_TileIndex, newTileSpawnList);
			}
		}
		else
		{
			List<SpawnPoint> newTileSpawnList = new List<SpawnPoint>();
			newTileSpawnList.Add(a_SpawnPoint);

			Dictionary<int, List<SpawnPoint>> newLayerSpawnDict = new Dictionary<int, List<SpawnPoint>>();
			newLayerSpawnDict.Add(a_TileIndex, newTileSpawnList);	

			m_SpawnPoints.Add(a_SpawnLayer, newLayerSpawnDict);
		}
	}

	/// <summary>
	/// Marks enemies as loaded and runs assignment again; does nothing if no SpawnManager has
	/// woken.
	/// </summary>
	public static void PrepareForDrinaQuest()
	{
		if (m_Instance != null)
		{
			m_Instance.m_EnemySpawnManager.m_EnemiesLoaded = true;
			m_Instance.AssignSpawnPoints();
		}
	}

	public void AssignSpawnPoints()
	{
		Debug.Log("SpawnManager::AssignSpawnPoints() - starting to assign all spawn points to dictionary type entries");

		// make ref to the objectives that must be spawned
		DodgyEnemySpawnPointAssignmentHack(m_QuestManager.GetSortedObjectivesOfType(QuestObjectiveType.Defeat));
	
		// The interactive manager is given this manager before any objective is added to it.
		m_InteractiveSpawnManager.SetSpawnManager(this);
		DodgyInteractiveSpawnPointAssignmentHack(m_QuestManager.GetSortedObjectivesOfType(QuestObjectiveType.Collect));
		DodgyInteractiveSpawnPointAssignmentHack(m_QuestManager.GetSortedObjectivesOfType(QuestObjectiveType.Interact));
	}

	private void DodgyEnemySpawnPointAssignmentHack(List<DatabaseQuestObjective> a_DefeatObjectives)
	{
		Debug.Log("SpawnManager::DodgyEnemySpawnPointAssignmentHack() - about to assign all of the enemy spawn points for the [ " + a_DefeatObjectives.Count + " ] defeat objectives");

		// Without an Enemy layer, the enemy manager gets no points and no objectives, and only a
		// warning is logged.
		if (m_SpawnPoints.ContainsKey(SpawnLayer.Enemy))
		{
			if (m_EnemySpawnManager != null)
			{
				// reference the dictionary of enemy spawn points
				m_EnemySpawnManager.ReferenceEnemySpawnPoints(m_SpawnPoints[ SpawnLayer.Enemy ]);

				// The foreach casts each objective to DatabaseQuestObjectiveDefeat, so an
				// objective of another type throws InvalidCastException.
				foreach (DatabaseQuestObjectiveDefeat defeatObjective in a_DefeatObjectives)
				{
					m_EnemySpawnManager.AddDefeatObjective(defeatObjective);
				}
			}
			else
			{
				Debug.LogError("SpawnManager::DodgyEnemySpawnPointAssignmentHack() - cannot find EnemySpawnManager");
			}
		}
		else
		{
			Debug.LogWarning("SpawnManager::DodgyEnemySpawnPointAssignmentHack() - There are no available spawn-friendly tiles");
		}
	}

	private void DodgyInteractiveSpawnPointAssignmentHack(List<DatabaseQuestObjective> a_InteractionObjectives)
	{
		Debug.Log("SpawnManager::DodgyInteractiveSpawnPointAssignmentHack() - about to assign all of the enemy spawn points for the [ " + a_InteractionObjectives.Count + " ] interact objectives");

		// Both Collect and Interact objectives pass through here, and both are gated on the
		// QuestInteractive layer alone.
		if (m_SpawnPoints.ContainsKey(SpawnLayer.QuestInteractive))
		{
			if (m_InteractiveSpawnManager != null)
			{
				foreach (DatabaseQuestObjective questObjective in a_InteractionObjectives)
				{
					m_InteractiveSpawnManager.AddInteractiveQuestObjective(questObjective);
				}
			}
			else
			{
				Debug.LogError("SpawnManager::DodgyInteractiveSpawnPointAssignmentHack() - cannot find InteractiveSpawnManager");
			}
		}
		else
		{
			Debug.LogWarning("SpawnManager::DodgyInteractiveSpawnPointAssignmentHack() - There are no available spawn-friendly tiles");
		}
	}
}
