/*
 * Loads dungeon tile scenes additively, places them on a 10 by 10 grid around the player collider
 * and reports progress to the loading screen. InitTileManager builds a map from tile type to
 * tile-set indices, raises MazeGenerated, gives each maze cell a random index of its type, then
 * queues either every template at the start cell or one copy per main-path cell. Each finished
 * load renames and hides its scene root, then RefreshTileObjects re-places all loaded tiles.
 * Update waits until every queued slot in m_AllTileScenes has loaded, positions the player at the
 * spawn object and signals loading completion a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// The default constructor leaves one ERROR direction and a placeholder tag; the copy constructor
/// builds a new directions array and copies it element by element, so editing the copy's directions
/// leaves the source untouched.
/// </summary>
[System.Serializable]
public class TileConnections
{
	public string m_TileTag;

	public DungeonDirection[] m_Directions;

	public TileConnections()
	{
		m_TileTag = "<Need Tile Tag>";

		m_Directions = new DungeonDirection[1];
		m_Directions[0] = DungeonDirection.ERROR;
	}

	public TileConnections(TileConnections a_TileConnections)
	{
		m_TileTag = a_TileConnections.m_TileTag;

		m_Directions = new DungeonDirection[a_TileConnections.m_Directions.Length];
		for (int val = 0; val < a_TileConnections.m_Directions.Length; ++val)
			m_Directions[val] = a_TileConnections.m_Directions[val];
	}
}

/// <summary>
/// Template or per-cell copy of a tile scene: m_IsLoading is true while its additive load runs,
/// m_IsLoaded once it has finished, and m_InstCount counts copies made from a template and names
/// them.
/// </summary>
[System.Serializable]
public class TileScene
{
	public string m_TileTag;
	public TileConnections[] m_Connections = new TileConnections[4];

	public string m_SceneName;
	public bool m_IsLoading;
	public bool m_IsLoaded;
	public bool m_BeingUsed;

	public GameObject m_SceneRoot;

	public int m_InstCount;

	public bool m_Initialised;

	public DungeonStructure m_TileType;

	//keeping track of objects spawned in here might be useful
	public List<GameObject> m_TileInstances = new List<GameObject>();

	public TileSpawnPointData m_SpawnPointData;
	[HideInInspector] public DungeonRotation m_Rotation;

	/// <summary>
	/// Null until a load finds a TileSpawnPointData under the scene root.
	/// </summary>
	public SpawnPoint[] SpawnPoints {
		get {
			if (m_SpawnPointData != null) {
				return m_SpawnPointData.m_SpawnPoints;
			}
			return null;
		}
	}

	public TileScene()
	{
		m_IsLoading = false;
		m_IsLoaded = false;
		m_Initialised = false;
		for (int l_Iter = 0; l_Iter < 4; l_Iter++)
		{
			m_Connections[l_Iter] = new TileConnections();
		}
	}

	/// <summary>
	/// The copy starts unloaded with no root and a zero count; its connection slots stay the four
	/// nulls from the field initializer, and spawn point data is not copied.
	/// </summary>
	public TileScene(TileScene a_TileScene)
	{
		m_TileTag = a_TileScene.m_TileTag;
		m_IsLoading = false;
		m_IsLoaded = false;
		m_SceneName = a_TileScene.m_SceneName;
		m_SceneRoot = null;
		m_InstCount = 0;
		m_TileType = a_TileScene.m_TileType;
		m_Rotation = a_TileScene.m_Rotation;
		m_Initialised = false;
	}
}

public class TileManager : MonoBehaviour
{
	//used to signal to any functionality expecting the maze to have been fully seeded by the 
	//TileManager so that any logic attaching to these delegates knows it is safe to proceed in any way needed
	public static event Action MazeGenerated;

	//used to signal that a tile was deleted
	public static event Action TileWasDeleted;

	public static event Action MazeWasLoaded;

	//these delegates are called after the maze is successfully generated so the class explicitly subscribing to the delegate knows that its time to continue its own functionality
	public static event Action<int> MovedToNewTile;

	public static event Action RoomWasLoaded;

	public static event Action NewTileWasLoaded;

	public static event Action QueuedTilesWereLoaded;

	public static event Action QueuedTilesWereDeleted;

	public Collider m_PlayerCollider;

	public float m_LoadDelayTimer = 0.5f;

	//how close the player needs to be away from the tile before we decide to get rid of it...
	public float m_LoadNewTileDistance = 22;

	public TileScene[] m_TileSet;

	private float[] m_Rotations = new float[] { 0, 90, 180, 270 };

	/// <summary>
	/// Vector3.one * 10 converts to a Vector2 of (10, 10), so the grid holds 100 cells.
	/// </summary>
	private Vector2 m_TileGridSize = Vector3.one * 10;

	/// <summary>
	/// World units between neighbouring tile origins; grid coordinates are multiplied by this in
	/// SetupTileObject.
	/// </summary>
	private int m_TileSpacing = 22;
	private int m_LoadingIndex = -1;

	private float m_TimeThreshold = 1;

	/// <summary>
	/// One slot per grid cell, null where nothing was queued; Update compares loaded slots with
	/// non-null ones.
	/// </summary>
	private TileScene[] m_AllTileScenes;

	private float m_LoadTimer;

	private Tile[] m_Maze;

	private int m_StartingTileIndex = -1;
	private int m_EndTileIndex;
	private int m_CurrentTileIndex;
	private int m_TilePosCount;
	public bool m_DrawEntireMaze;

	private bool m_PlayerPositioned;

	//dictionary used to quickly access which tiles are functional types
	private Dictionary<DungeonStructure, List<int>> m_PieceDictionary;

	//store the info about the players colliders so we can use cheap AABB intersections between 
	//it and any relevant colliders queued for deletion..
	private Dictionary<DungeonStructure, KeyValuePair<int, GameObject>> m_ColliderData = new Dictionary<DungeonStructure, KeyValuePair<int, GameObject>>();
	/// <summary>
	/// When true, InitTileDictionary keeps only the first one or two tile-set indices per type.
	/// </summary>
	private bool m_LowerEndDevice;

	private bool m_IsTiming;

	private float m_TimeSinceLoad;

	// Use this for initialization
	private void Start()
	{
		InitTileManager();
	}

	private void OnDestroy()
	{
		// The event is static, so without this the loading screen would keep calling into a
		// destroyed manager.
		LoadingScreen.LoadingProgress -= CurrentTileLoadingProgress;
	}

	public void InitTileManager(TileScene[] a_TileSet = null)
	{
		m_AllTileScenes = new TileScene[(int)(m_TileGridSize.x * m_TileGridSize.y)];

		if (m_StartingTileIndex < 0)
		{
			// With a 10 by 10 grid this is 10 / 2 + 10 * (10 / 2) = 55, column 5 of row 5.
			m_StartingTileIndex = (int)(m_TileGridSize.x / 2 + m_TileGridSize.x * (m_TileGridSize.y / 2));
		}
		// Hidden until PositionPlayerAtStart moves it to the spawn object.
		m_PlayerCollider.gameObject.SetActiveRecursively(false);

		InitTileDictionary();

		m_LoadingIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup, LoadingStageCompleteCallback, LoadingFullyCompleteCallback);

		LoadingScreen.LoadingProgress += CurrentTileLoadingProgress;

		LoadingScreen.NUM_FRAMES_TO_WAIT = 0;

		// Handlers run synchronously here, before m_Maze is read below.
		if (MazeGenerated != null)
			MazeGenerated();

		for (int l_Level = 0; l_Level < (int)(m_TileGridSize.x * m_TileGridSize.y); l_Level++)
		{
			DungeonStructure l_TileType = m_Maze[l_Level].TileType;

			int l_Rand;
			// On lower-end devices with more than two candidates only the first two list entries
			// are drawn from. Each maze tile type needs a key in m_PieceDictionary, otherwise the
			// indexer throws KeyNotFoundException.
			if (m_LowerEndDevice && m_PieceDictionary[l_TileType].Count > 2)
				l_Rand = PRNG.Range(0, 2);
			else
				l_Rand = PRNG.Range(0, m_PieceDictionary[l_TileType].Count);

			m_Maze[l_Level].TileSetIndex = m_PieceDictionary[l_TileType][l_Rand];
		}

		GenerateMazeTiles();
	}

	private void GenerateMazeTiles()
	{
		// SetupTileObject does nothing until a scene root exists and loads finish asynchronously,
		// so actual placement comes from RefreshTileObjects after each load. Every template is
		// queued at the start cell, and that slot ends up holding the last one.
		if (!m_DrawEntireMaze)
		{
			for (int l_LevelStructure = 0; l_LevelStructure < m_TileSet.Length; l_LevelStructure++)
			{
				LoadTileScene(m_TileSet[l_LevelStructure], "_Preview");
				SetupTileObject(m_TileSet[l_LevelStructure], m_StartingTileIndex);
				m_AllTileScenes[m_StartingTileIndex] = m_TileSet[l_LevelStructure];
			}
		}
		else
		{
			// Only main-path cells get a copy; other cells stay null and do not count towards
			// loading.
			for (int l_MazeStructure = 0; l_MazeStructure < (int)(m_TileGridSize.x * m_TileGridSize.y); l_MazeStructure++)
			{
				if (!m_Maze[l_MazeStructure].MainPath)
					continue;
				TileScene l_TileScene = GetNewSpecificTile(m_Maze[l_MazeStructure].TileSetIndex);
				l_TileScene.m_Rotation = m_Maze[l_MazeStructure].DungeonRotation;
				SetupTileObject(l_TileScene, l_MazeStructure);
				m_AllTileScenes[l_MazeStructure] = l_TileScene;
			}
		}
	}

	/// <summary>
	/// Only logs how many colliders sit under the scene root.
	/// </summary>
	private void GrabColliderData(TileScene a_TileScene)
	{
		if (a_TileScene.m_SceneRoot != null)
		{
			Collider[] l_Colliders = a_TileScene.m_SceneRoot.GetComponentsInChildren<Collider>();
			Debug.Log("Colliders count: " + l_Colliders.Length);
		}
	}

	private void InitTileDictionary()
	{
		// Keys are tile types, values the tile-set indices of that type in array order. In
		// lower-end mode START, DEAD_END and FINISH keep their first index, STRAIGHT, CORNER and
		// THREE_WAY their first two, and other types get an empty list.
		m_PieceDictionary = new Dictionary<DungeonStructure, List<int>>();
		for (int l_TileSet = 0; l_TileSet < m_TileSet.Length; l_TileSet++)
		{
			if (!m_PieceDictionary.ContainsKey(m_TileSet[l_TileSet].m_TileType))
			{
				m_PieceDictionary.Add(m_TileSet[l_TileSet].m_TileType, new List<int>());
			}

			if (m_LowerEndDevice)
			{
				switch (m_TileSet[l_TileSet].m_TileType)
				{
					case DungeonStructure.START:
						if (m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Count < 1)
						{
							m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
						}
						break;
					case DungeonStructure.STRAIGHT:
						if (m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Count < 2)
						{
							m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
						}
						break;
					case DungeonStructure.CORNER:
						if (m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Count < 2)
						{
							m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
						}
						break;
					case DungeonStructure.THREE_WAY:
						if (m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Count < 2)
						{
							m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
						}
						break;
					case DungeonStructure.DEAD_END:
						if (m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Count < 1)
						{
							m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
						}
						break;
					case DungeonStructure.FINISH:
						if (m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Count < 1)
						{
							m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
						}
						break;
				}
			}
			else
			{
				m_PieceDictionary[m_TileSet[l_TileSet].m_TileType].Add(l_TileSet);
			}
		}
	}

	/// <summary>
	/// Moves the shared template of the first non-null neighbour whose type has a template to that
	/// neighbour's position and rotation, then stops.
	/// </summary>
	private void SetUpNeighbours(int a_MainTileIndex)
	{
		Tile[] l_Neighbours = m_Maze[a_MainTileIndex].GetNeighbours();
		TileScene l_NewSceneType;
		for (int l_Neighbour = 0; l_Neighbour < l_Neighbours.Length; l_Neighbour++)
		{
			if (l_Neighbours[l_Neighbour] == null)
				continue;

			l_NewSceneType = SearchTileSetForType(l_Neighbours[l_Neighbour].TileType);

			if (l_NewSceneType == null)
				continue;

			Debug.LogWarning("Setup neighbour: " + l_Neighbour);

			l_NewSceneType.m_SceneRoot.transform.position = l_Neighbours[l_Neighbour].Position;
			l_NewSceneType.m_SceneRoot.transform.localEulerAngles = new Vector3(0.0f, l_Neighbours[l_Neighbour].Rotation, 0.0f);
			break;
		}
	}

	private Vector3 InitTileWorldPosition(int positionIndex)
	{
		Vector3 l_PlayerPos = m_PlayerCollider.transform.position;
		// Returns grid coordinates, not world units, offset by the player's grid position. With
		// the player at the origin, index 55 gives x = 55 % 10 - 1 = 4 and z = 10 - 5 - 1 = 4;
		// index 0 gives x = -1, z = 9, so rows run downward in z.
		return new Vector3
				 {
					x = Mathf.RoundToInt(l_PlayerPos.x / m_TileSpacing) + Mathf.FloorToInt(positionIndex % m_TileGridSize.x - 1),
				 	z = Mathf.RoundToInt(l_PlayerPos.z / m_TileSpacing) + Mathf.FloorToInt((m_TileGridSize.x) - (int)(positionIndex / m_TileGridSize.x) - 1)
				};
	}

	/// <summary>
	/// Returns null for an index outside m_TileSet. Otherwise it loads a fresh copy and bumps the
	/// template's count, so a template at count 2 names this copy's root with "_2".
	/// </summary>
	private TileScene GetNewSpecificTile(int a_TileSetIndex)
	{
		if (a_TileSetIndex < 0 || a_TileSetIndex >= m_TileSet.Length)
		{
			Debug.Log("GetNewSpecificTile Error index! " + a_TileSetIndex);
			return null;
		}

		TileScene l_LoadedTileScene = m_TileSet[a_TileSetIndex];
		TileScene l_TileScene = null;

		l_TileScene = new TileScene(l_LoadedTileScene);

		LoadTileScene(l_TileScene, "_" + l_LoadedTileScene.m_InstCount);

		l_LoadedTileScene.m_InstCount++;
		return l_TileScene;
	}

	private void SetupTileObject(TileScene tile, int positionIndex)
	{
		if (tile == null)
			return;

		// Acts only once the scene is loaded; the rotation value must be 0 to 3 to index
		// m_Rotations.
		if (tile.m_SceneRoot != null)
		{
			tile.m_BeingUsed = true;

			GameObject l_TileRoot = tile.m_SceneRoot;

			Vector3 l_PosIndex = InitTileWorldPosition(positionIndex);

			// Grid (4, 4) becomes world (88, 0, 88) with a spacing of 22.
			l_TileRoot.transform.position = new Vector3(l_PosIndex.x * m_TileSpacing,
														0.0f,
														l_PosIndex.z * m_TileSpacing);

			l_TileRoot.transform.localEulerAngles = new Vector3(0.0f, m_Rotations[(int)tile.m_Rotation], 0.0f);

			l_TileRoot.SetActiveRecursively(true);

			if (!tile.m_Initialised)
			{
				tile.m_Initialised = true;
			}
		}
	}

	void GetSpawnPointData(int a_TileIndex)
	{
	}

	private void Update()
	{
		// Stops checking once the player has been placed.
		if (m_PlayerPositioned)
		{
			return;
		}


		int l_LoadedTileCount = 0;
		int l_QueuedTileCount = 0;
		foreach (TileScene tileSceneToCheck in m_AllTileScenes)
		{
			if (tileSceneToCheck != null && tileSceneToCheck.m_IsLoaded)
				l_LoadedTileCount++;

			if (tileSceneToCheck != null)
				l_QueuedTileCount++;
		}

		// Also true when nothing is queued, since both counts are zero. If no spawn object is
		// found the flag stays false and this branch runs again next frame.
		if (l_LoadedTileCount == l_QueuedTileCount)
		{
			PositionPlayerAtStart();

			for (int l_Tile = 0; l_Tile < m_TileSet.Length; l_Tile++)
			{
				GrabColliderData(m_TileSet[l_Tile]);
			}
		}
	}

	public void PositionPlayerAtStart()
	{
		GameObject l_PlayerPos = GameObject.FindGameObjectWithTag("PlayerSpawnPos");
		Debug.Log("Found SpawnPos!", l_PlayerPos);

		if (l_PlayerPos != null)
		{
			m_PlayerCollider.gameObject.transform.position = l_PlayerPos.transform.position;
			m_PlayerPositioned = true;
			Debug.Log("Player was positioned!");
			m_PlayerCollider.gameObject.SetActiveRecursively(true);
		}

		// Loading completion is signalled after one second whether or not a spawn object was
		// found.
		StartCoroutine(LoadingCompleteAfterDelay(1.0f));
	}

	/// <summary>
	/// Returns the first template of the type in array order, or null if none matches.
	/// </summary>
	private TileScene SearchTileSetForType(DungeonStructure a_TileType)
	{
		for (int l_TileSet = 0; l_TileSet < m_TileSet.Length; l_TileSet++)
		{
			if (m_TileSet[l_TileSet].m_TileType == a_TileType)
				return m_TileSet[l_TileSet];
		}

		return null;
	}

	void AdjustTilesAboutCurrent(DungeonDirection a_Direction)
	{
		Tile l_Up = m_Maze[m_StartingTileIndex].GetNeighbour(a_Direction);
		// A copy is made only for an existing neighbour whose Setup flag is false.
		if (l_Up != null && !l_Up.Setup)
		{
			TileScene l_NewScene = GetNewSpecificTile(l_Up.TileSetIndex);
			l_NewScene.m_Rotation = l_Up.DungeonRotation;
			SetupTileObject(l_NewScene, l_Up.Index);
			m_AllTileScenes[l_Up.Index] = l_NewScene;
		}
	}

	#region Loading Callbacks

	private void LoadingStageCompleteCallback(LoadingScreen.LoadingStage loadingStage)
	{
		Debug.Log("Finished loading stage [" + loadingStage + "]...");
	}

	private void LoadingFullyCompleteCallback()
	{
		Debug.Log("Tile manager now knows that loading is fully complete, time to continue with the game...");
	}

	#endregion

	private IEnumerator LoadingCompleteAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		LoadingScreen.NotifyLoadingComplete(m_LoadingIndex);
	}


	private void LoadTileScene(TileScene tileScene, string suffix)
	{
		// Keeps a second load from starting while one runs or after a root exists.
		if (tileScene.m_SceneRoot == null && !tileScene.m_IsLoading)
		{
			tileScene.m_IsLoading = true;
			StartCoroutine(StartLoadTileScene(tileScene, suffix));
		}
	}

	private IEnumerator StartLoadTileScene(TileScene tileScene, string suffix)
	{
		string sceneName = tileScene.m_SceneName;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
		yield return async;
		Debug.Log("Loading complete");
		tileScene.m_IsLoading = false;
		tileScene.m_IsLoaded = true;
		// The root is looked up by the bare scene name before the suffix is added; renaming it
		// below keeps a later load of the same scene from finding this root again.
		tileScene.m_SceneRoot = GameObject.Find("/" + sceneName);
		// Added even when the lookup returned null.
		tileScene.m_TileInstances.Add(tileScene.m_SceneRoot);

		if (tileScene.m_SceneRoot != null)
		{
			TileSpawnPointData l_TileSpawnPointData = tileScene.m_SceneRoot.GetComponentInChildren<TileSpawnPointData>();
			if (l_TileSpawnPointData != null)
			{
				tileScene.m_SpawnPointData = l_TileSpawnPointData;
				Debug.LogWarning("Tile spawn data found! is [" + l_TileSpawnPointData.name + "] with [" + l_TileSpawnPointData.m_SpawnPoints.Length + "].", l_TileSpawnPointData.gameObject);
			}
		}

		if (tileScene.m_SceneRoot != null)
		{
			tileScene.m_SceneRoot.name += suffix;
			// Kept inactive until SetupTileObject positions and activates it.
			tileScene.m_SceneRoot.SetActiveRecursively(false);
		}

		// Re-places every loaded tile each time any load finishes.
		RefreshTileObjects();
	}

	private void RefreshTileObjects()
	{
		for (int level = 0; level < (int)(m_TileGridSize.x * m_TileGridSize.y); level++)
		{
			if (m_AllTileScenes[level] != null && m_AllTileScenes[level].m_SceneRoot != null)
			{
				SetupTileObject(m_AllTileScenes[level], level);
			}
		}
	}

	/// <summary>
	/// Counts the per-cell copies when the full maze is drawn, otherwise the tile-set templates.
	/// </summary>
	private void CurrentTileLoadingProgress(ref float progressComplete, ref float totalAmount)
	{
		float loadedNumber = 0;
		totalAmount = 0;

		foreach (TileScene tilescene in (m_DrawEntireMaze ? m_AllTileScenes : m_TileSet))
		{
			if (tilescene != null && tilescene.m_IsLoaded)
				loadedNumber++;

			if (tilescene != null)
				totalAmount++;
		}

		// totalAmount is overwritten but progressComplete is added to; with 3 of 5 scenes loaded
		// the total becomes 5 and progress rises by 3.
		progressComplete += loadedNumber;
	}
}
