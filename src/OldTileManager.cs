/***
 * OldTileManager.cs
 *
 * TileManager is responsible for keeping track of all the TileScenes.
 * This includes:
 * -Loading and Destroying
 * -Updating and Repositioning
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the maze layout, a pool of loaded tile scenes and a 3x3 window of active tiles centred on
/// the player. Window slots run 0-8 row by row, with 4 as the centre; GetTileIndexFromCurrent maps
/// slots 0-2 to layout index + grid width, and slots 6-8 to index - grid width.
/// </summary>
public class OldTileManager : MonoBehaviour
{
	public static OldTileManager m_TileManager;
    public static event System.Action MazeGenerated;
    public static event System.Action TileWasDeleted;
    public static event System.Action MazeWasLoaded;
    public static event System.Action<int> MovedToNewTile;
    public static event System.Action RoomWasLoaded;
	public static event System.Action NewTileWasLoaded;
    public static event System.Action QueuedTilesWereLoaded;
    public static event System.Action QueuedTilesWereDeleted;
    public Dictionary<string, List<ushort>> tileLibraryCollision;

	// Player Spawn
	// -1 means start/end spawns in middle tile (so level is 4)
	public int m_PlayerStart = -1;
	public int m_PlayerEnd = -1;
	public Collider m_PlayerCollider;

	// tile vars / tile manager settings
	public TileScene[] m_TileSet;
	public Vector2 m_TileGridSize = Vector2.one * 10;
	private int m_PreviousTileIndex = 55;
	public float m_TileSpacing = 42; // xz
	public float m_TileLoadingDistance = 11; //how close does player need to be to the border to load new tiles
	
	// current tiles being used
	private int m_NextTileIndex;
	private int m_CurrTileIndex;
	private TileScene[] m_CurrTiles;
	private TileScene[] m_CurrTileSet;
	private GameObject[] m_CurrTileObjects;
	private Vector3[] m_CurrTileObjectPositions;
	private float[] m_Rotations = new float[] {0,90,180,270};
	
	private Tile[] m_TileLayout;
	
	// collider stuff
	private GameObject[] m_CurrTileColliderObjects;
	private GameObject[] m_AllTileColliderObjects;
	
    private Dictionary<DungeonStructure, List<int>> m_PieceDictionary;

	public bool m_DrawWholeMap = false;
	public bool m_DrawColliders = false;
    
    private bool m_LoadedNewTile = false;
    
    private List<TileScene> m_ActiveTiles = new List<TileScene>();
    private List<TileScene> m_InactiveTiles = new List<TileScene>();
    private bool m_LowerEndDevice = false;
	
	// tile loading var
	private bool m_IsTiming = false;
	private float m_TimeSinceLoad = 0;
	private float m_TimeThreshold = 1f;
	public bool m_NewTileLoaded = false;
	
	public float m_LoadDelayTimer = 0.5f;
	
	// used if drawing whole map
	private TileScene[] m_AllTiles;
	private GameObject[] m_AllTileObjects;
	private Vector3[] m_AllTileObjectPositions;
	
	// player spawns when false, tries to spawn when everything is loaded
	private bool m_PlayerPositioned = false;
	
	// ios memory management
	private float m_LoadTimer;
	private int m_DeviceTileLimit;
	
	// ios loading screen bar
	private int m_LoadingIndex = -1;
	
	void Awake()
	{
		m_TileManager = this;
		m_DeviceTileLimit = 5;
	}
	
	// This method handles the low memory callback events from the IOSMemoryManager 
	private void LowMemoryWarning()
	{
		Debug.Log("Low memory warning received, ditch inactive tiles now!");
		DestroyAllInactiveTiles();
	}
	
	// Enable memory management and register for events
	private void OnEnable()
	{
		IOSMemoryManager.e_LowMemoryWarningReceived += LowMemoryWarning;
	}
	
	// Disable memory management and unregister from events
	private void OnDisable()
	{
		IOSMemoryManager.e_LowMemoryWarningReceived -= LowMemoryWarning;
	}
	
	void Start()
	{
		InitTileManager();
	}
	
	public void InitTileManager(TileScene[] a_TileSet = null)
	{
		// new structures to hold current tiles
		m_CurrTiles = new TileScene[9];
		m_CurrTileObjects = new GameObject[9];
		m_CurrTileObjectPositions = new Vector3[9];
		m_CurrTileColliderObjects = new GameObject[9];
		
		// setting up current tileset to be copies of orig array
		if(a_TileSet != null)
		{
			m_TileSet = new TileScene[a_TileSet.Length];
			for(int i = 0; i < a_TileSet.Length; i++)
			{
				m_TileSet[i] = a_TileSet[i];
			}
		}
		
		m_CurrTileSet = new TileScene[m_TileSet.Length];
		if(m_DrawWholeMap)
		{		
			// Whole-map arrays are indexed by layout index, 0 to width*height-1.
			m_AllTiles = new TileScene[(int)(m_TileGridSize.x * m_TileGridSize.y)];
			m_AllTileObjects = new GameObject[(int)(m_TileGridSize.x * m_TileGridSize.y)];
			m_AllTileObjectPositions = new Vector3[(int)(m_TileGridSize.x * m_TileGridSize.y)];
		}
		
		if(m_DrawColliders)
		{
			m_AllTileColliderObjects = new GameObject[(int)(m_TileGridSize.x * m_TileGridSize.y)];
			m_AllTileObjectPositions = new Vector3[(int)(m_TileGridSize.x * m_TileGridSize.y)];
			// collider data is gathered per tile set scene, not per window slot
			m_CurrTileColliderObjects = new GameObject[m_TileSet.Length];
		}
				
		// default start/end to middle
		if(m_PlayerStart < 0)
			m_PlayerStart = (int)((m_TileGridSize.x / 2) + (m_TileGridSize.x * (m_TileGridSize.y / 2)));
		
		// spawn collider at start
		m_PlayerCollider.gameObject.SetActiveRecursively(false);	
		
		InitTileLibrary();
		
		// Must run after InitTileLibrary, because tile indices are drawn from m_PieceDictionary.
		InitLayout();
		
		// Needs the layout from InitLayout, because positions and rotations are read from
		// m_TileLayout.
		InitCurrentLayout();
	}
	
	// create dictionary that links tile types with tile library index (m_TileSet)
	// library index is random pick from m_TileSet index of like tiles
	private void InitTileLibrary()
	{
		m_PieceDictionary = new Dictionary<DungeonStructure, List<int>>();
		for(int i = 0; i < m_TileSet.Length; i++)
		{
			if(!m_PieceDictionary.ContainsKey(m_TileSet[i].m_TileType))
			{
				m_PieceDictionary.Add(m_TileSet[i].m_TileType, new List<int>());
			}
			m_PieceDictionary[m_TileSet[i].m_TileType].Add(i);
		}
	}
	
	// init layout which will hold index to Tile Library
	private void InitLayout()
	{
		// make sure loading is complete before teh loading screen isn't finished...
		m_LoadingIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup,
			LoadingStageCompleteCallback,LoadingFullyCompleteCallback);
		
		// Subscribe so we can get the progress of the tiles as they load
		LoadingScreen.LoadingProgress += this.CurrentTileLoadingProgress;
		
		// number of frames to wait for before updating the progressbar
		LoadingScreen.NUM_FRAMES_TO_WAIT = 0;
		
		int levelEnd = (int)((m_TileGridSize.x * m_TileGridSize.y)-1);
		
		Tile[] tiles = DungeonLevelGenerator.Generate((int)m_TileGridSize.x, (int)m_TileGridSize.y, 
			(int)m_TileGridSize.x, (int)m_TileGridSize.y, m_PlayerStart);
		
		m_TileLayout = tiles;
        
        if(MazeGenerated != null)
            MazeGenerated();
		
		// add in randomized generation for start/end tiles
		// set up tilesetindex equal to library chosen index for instantiation
		for(int i = 0; i < (int)(m_TileGridSize.x * m_TileGridSize.y); i++)
		{
			DungeonStructure curr = m_TileLayout[i].TileType;
			int rand;
			
			// choose only 1 or 2 (to dark) straight tile types
			if(m_LowerEndDevice && m_PieceDictionary[curr].Count > 2)
			{
				rand = Random.Range(0, 2);
			}
			else
			{
				rand = Random.Range(0, m_PieceDictionary[curr].Count);
			}
			
			// keep maze segments consistent with the generator
			if(m_TileLayout[i].TileSetIndex > m_PieceDictionary[curr].Count)
			{
				rand = m_TileLayout[i].TileSetIndex % m_PieceDictionary[curr].Count;
			}
			
			m_TileLayout[i].TileSetIndex = m_PieceDictionary[curr][rand];
			
			// With isDrawAll true, the position depends on the player's current position and on
			// width only.
			m_TileLayout[i].Position = GetAbsolutePositionIndex(i, true);
		}
		
		Debug.Log("Mine Player Starts on: "+
			m_TileSet[m_TileLayout[m_PlayerStart].TileSetIndex].m_SceneName);
	}
	
	// callback for sequentially loaded stages (supports single stage loading right now, not multiple simultaneous stages)
	private void LoadingStageCompleteCallback(LoadingScreen.LoadingStage loadingStage)
	{
		Debug.Log("Finished loading stage ["+loadingStage+"]...");	
	}
	
	// overall callback for complete loading of scene
	private void LoadingFullyCompleteCallback()
	{
		// allow callbacks
		if(MazeWasLoaded != null)
		MazeWasLoaded();
		
		Debug.Log("Tile manager now knows that loading is fully complete, time to continue with the game...");
	}
	
	// initial init of the tile manager structures
	private void InitCurrentLayout()
	{
		// draw all tiles at once for all tiles
		if(m_DrawWholeMap)
		{
			for(int i = 0; i < m_TileGridSize.x * m_TileGridSize.y; i++)
			{
				int tileSetIndex = 0;
				TileScene ts = GetNewSpecificTile(GetTileLibraryIndex(i));
				ts.m_Rotation = GetTileRotation(i);
				m_AllTileObjectPositions[i] = GetAbsolutePositionIndex(i, true);
				m_AllTileObjects[i] = GetNewTileObject(ts, i, GetTileRotation(i), true);
				m_AllTiles[i] = ts;
			}
		
			m_CurrTileIndex = m_PlayerStart;
		}
		else
		{
			// get all tiles - but inactive
			for(int i = 0; i < m_TileSet.Length; i++)
			{
				TileScene ts = GetNewSpecificTile(i);	
				m_CurrTileSet[i] = ts;
			}
			
			// get start tile
			int tileIndex = GetTileIndexFromCurrent(4, m_PlayerStart);
			
			for(int i = 0; i < m_CurrTileSet.Length; i++)
			{
				if(m_CurrTileSet[i].m_TileType == DungeonStructure.START)
				{
					// starting point
					m_CurrTileObjects[4] = GetNewTileObject(m_CurrTileSet[i], 4, GetTileRotation(tileIndex), false);
					m_CurrTiles[4] = m_CurrTileSet[i];
					m_CurrTileSet[i].m_BeingUsed = true;
					break;
				}
			}
			
			// set current index
			m_CurrTileIndex = m_PlayerStart;
			Vector3 currentPos = m_TileLayout[m_CurrTileIndex].Position;
			
			int temp;
			for(int i = 0; i < m_CurrTileObjectPositions.Length; i++)
			{
				temp = GetTileIndexFromCurrent(i, m_CurrTileIndex);
				m_CurrTileObjectPositions[i] = GetAbsolutePositionIndex(temp, true);
			}
		}
	}
	
	public void PositionPlayerAtStart()
	{
		GameObject startPosition = GameObject.FindGameObjectWithTag("PlayerSpawnPos");
		Debug.Log("Found SpawnPos!", startPosition);
		m_PlayerCollider.gameObject.transform.position = startPosition.transform.position;
		
		// begin checking for updates now
		m_PlayerPositioned = true;
		Debug.Log("Player was positioned!");
		
		// activate player collider
		m_PlayerCollider.gameObject.SetActiveRecursively(true);
		
		// notify the loading screen after a short delay
		StartCoroutine(LoadingCompleteAfterDelay(1.0f));
	}
	
	IEnumerator LoadingCompleteAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		LoadingScreen.NotifyLoadingComplete(m_LoadingIndex);
	}
	
	// store all tilescene colliders (gameobjects) to copy later when positioning overall collider
	// gets so we can copy when positioning collider for build game
	private void GetColliderData(TileScene a_TileScene, int a_Index)
	{
		// Collider data exists only when the scene has finished loading; otherwise the slot keeps
		// its old value.
		if(a_TileScene.m_SceneRoot != null)
		{
			a_TileScene.m_SceneRoot.SetActiveRecursively(true);
			GameObject colliderObjectParent = GameObject.Find(a_TileScene.m_SceneName+"_ColliderParent");
			GameObject colliderObject = (GameObject)Instantiate(colliderObjectParent);
			// The original collider parent is removed so that only the instantiated copy stays in
			// the scene.
			Destroy(colliderObjectParent);
			TileSpawnPointData spData = a_TileScene.m_SceneRoot.GetComponentInChildren<TileSpawnPointData>();
			
			if(spData != null)
			{
				TileSpawnPointData tempSpData = (TileSpawnPointData)Instantiate(spData);
				Destroy(spData.gameObject);
			
				int index = System.Array.FindIndex(m_TileLayout, t => t != null && t.TileSetIndex == a_Index);
			
				tempSpData.TileID = index;
				tempSpData.transform.parent = colliderObject.transform;
			
				// link the spawn data up with the dungeon level structure (tiles)
				if(index >= 0)
					m_TileLayout[index].SpawnPointData = tempSpData;
			}
			
			m_CurrTileColliderObjects[a_Index] = colliderObject;
			a_TileScene.m_SceneRoot.SetActiveRecursively(false);
		}
	}
    
    public void UpdateMazeInfo(ref MazeInfo a_MazeInfo)
    {
    }
    
	void OnDrawGizmos()
	{
	}
    
	// update with timer
	void Update()
	{
		if(m_IsTiming)
			m_TimeSinceLoad += Time.deltaTime;
		
		// if we haven't confirmed positioning, wait until array is confed loaded
		if(!m_PlayerPositioned)
		{
			// The player is placed only after every pooled scene has loaded and the settle delay
			// has passed, because the spawn point is found by tag inside a loaded scene.
			if(CurrTilesLoaded())
			{
				PositionPlayerAtStart();
				if(m_DrawColliders)
				{
					GameObject colliderObject = new GameObject();
					colliderObject.name = "All Tile Colliders";
					for(int i = 0; i < m_CurrTileSet.Length; i++)
					{
						// collider data
						GetColliderData(m_CurrTileSet[i], i);
					
						// Every layout cell that uses pool scene i gets its own collider copy, but
						// the copy is stored in slot i. Later copies replace the earlier
						// reference, although all of them stay parented under colliderObject.
						for(int j = 0; j < m_TileLayout.Length; j++)
						{
							if(m_TileLayout[j].TileSetIndex == i)
							{
								m_AllTileColliderObjects[i] = (GameObject)Instantiate(m_CurrTileColliderObjects[i]);
							
								// aligns to different spaced grid, but not critical
								m_AllTileColliderObjects[i].transform.position = new Vector3(m_TileLayout[j].Position.x * m_TileSpacing, 0, m_TileLayout[j].Position.z * m_TileSpacing);
								m_AllTileColliderObjects[i].transform.localEulerAngles = new Vector3(0, m_Rotations[(int)m_TileLayout[j].DungeonRotation], 0);
								m_AllTileColliderObjects[i].transform.parent = colliderObject.transform;
								
								TileSpawnPointData test = m_AllTileColliderObjects[i].GetComponentInChildren<TileSpawnPointData>();
								if(test != null)
								{
									test.TileID = j;
									m_TileLayout[j].SpawnPointData = test;
									if(m_TileLayout[j].SpawnPointData != null && 
										m_TileLayout[j].SpawnPointData.GetSpawnPointList() != null)
									{
									}
								}
								else
								{
									Debug.LogError("OldTileManager::Update() - tile["+j+"] has no TileSpawnPointData component");
								}
							}
						}
						// destroy, since we have saved it off (has extra collider objects else)
						Destroy(m_CurrTileColliderObjects[i]);
					}
					
					// turn on centerpiece
					m_CurrTileSet[m_TileLayout[m_CurrTileIndex].TileSetIndex].m_SceneRoot.SetActiveRecursively(true);			
				}
			}
		}
		else
		{
			// if in centerish position, then break loop
			if(m_PlayerCollider.transform.position.z < m_CurrTileObjectPositions[4].z * m_TileSpacing + (m_TileLoadingDistance * 0.7f)
				&& m_PlayerCollider.transform.position.z > m_CurrTileObjectPositions[4].z * m_TileSpacing - (m_TileLoadingDistance * 0.7f))
			{
				if(m_PlayerCollider.transform.position.x < m_CurrTileObjectPositions[4].x * m_TileSpacing + (m_TileLoadingDistance * 0.7f)
					&& m_PlayerCollider.transform.position.x > m_CurrTileObjectPositions[4].x * m_TileSpacing - (m_TileLoadingDistance * 0.7f))
				{
					m_NewTileLoaded = false;
				}
			}
			
			// down -- indexed - 1
			if(m_PlayerCollider.transform.position.z < m_CurrTileObjectPositions[4].z * m_TileSpacing - (m_TileLoadingDistance * 0.7f))
			{
				Tile t = m_TileLayout[m_CurrTileIndex].GetNeighbour(DungeonDirection.DOWN);
				int tileIndex = GetTileIndexFromCurrent(1, m_CurrTileIndex);	
				if(!m_DrawWholeMap && t != null && (!m_NewTileLoaded) && t.Index != m_PreviousTileIndex)
				{
					Vector3 currentPos = m_TileLayout[tileIndex].Position;
					m_CurrTileObjectPositions[1] = new Vector3(currentPos.x * m_TileSpacing, 0, currentPos.z * m_TileSpacing);
					m_CurrTileObjects[1] = GetNewTileObject(m_CurrTileSet[t.TileSetIndex], 1, GetTileRotation(tileIndex), false);
					m_CurrTiles[1] = m_CurrTileSet[t.TileSetIndex];
						
					// ensure that we keep our straight tile in our selection (since length 2)
					int tempUsed = 0;
					for(int i = 0; i < m_CurrTileSet.Length; i++)
					{
						if(m_CurrTileSet[i].m_BeingUsed)
							tempUsed++;
					}
					
					// reserve a spot
					if(tempUsed < 2)
						m_CurrTileSet[t.TileSetIndex].m_BeingUsed = true;
					
					m_NewTileLoaded = true;
					m_NextTileIndex = tileIndex;
				}
				
				if(m_PlayerCollider.transform.position.z < m_CurrTileObjectPositions[4].z * m_TileSpacing - (m_TileSpacing * 0.6f))
				{
					ExpandLayout(0);
					if(MovedToNewTile != null)
					    MovedToNewTile(m_CurrTileIndex);
				}
			}
			
			// up -- index + 1
			if(m_PlayerCollider.transform.position.z > m_CurrTileObjectPositions[4].z * m_TileSpacing + (m_TileLoadingDistance * 0.7f))
			{
				Tile t = m_TileLayout[m_CurrTileIndex].GetNeighbour(DungeonDirection.UP);
				int tileIndex = GetTileIndexFromCurrent(7, m_CurrTileIndex);
				
				if(!m_DrawWholeMap && t != null && (!m_NewTileLoaded) && t.Index != m_PreviousTileIndex)
				{
					Vector3 currentPos = m_TileLayout[tileIndex].Position;
					m_CurrTileObjectPositions[7] = new Vector3(currentPos.x * m_TileSpacing, 0, currentPos.z * m_TileSpacing);
					m_CurrTileObjects[7] = GetNewTileObject(m_CurrTileSet[t.TileSetIndex], 7, GetTileRotation(tileIndex), false);
					m_CurrTiles[7] = m_CurrTileSet[t.TileSetIndex];
					
					// ensure that we keep our straight tile in our selection (since length 2)
					int tempUsed = 0;
					for(int i = 0; i < m_CurrTileSet.Length; i++)
					{
						if(m_CurrTileSet[i].m_BeingUsed)
							tempUsed++;
					}
					
					// reserve a spot
					if(tempUsed < 2)
						m_CurrTileSet[t.TileSetIndex].m_BeingUsed = true;

					m_NewTileLoaded = true;
					m_NextTileIndex = tileIndex;
				}
				
				if(m_PlayerCollider.transform.position.z > m_CurrTileObjectPositions[4].z * m_TileSpacing + (m_TileSpacing * 0.6f))
				{
					ExpandLayout(1);
					if(MovedToNewTile != null)
					    MovedToNewTile(m_CurrTileIndex);
				}
			}
			
			// left -- index - 3
			if(m_PlayerCollider.transform.position.x < m_CurrTileObjectPositions[4].x * m_TileSpacing - (m_TileLoadingDistance * 0.7f))
			{
				Tile t = m_TileLayout[m_CurrTileIndex].GetNeighbour(DungeonDirection.LEFT);
				int tileIndex = GetTileIndexFromCurrent(3, m_CurrTileIndex);				
				if(!m_DrawWholeMap && t != null)
				{
					Vector3 currentPos = m_TileLayout[tileIndex].Position;
					m_CurrTileObjectPositions[3] = new Vector3(currentPos.x * m_TileSpacing, 0, currentPos.z * m_TileSpacing);
					// Unlike the other directions, the slot position here is updated even when the
					// load is skipped by the latch or by the previous-tile check.
					if(!m_NewTileLoaded && t.Index != m_PreviousTileIndex)
					{				
						m_CurrTileObjects[3] = GetNewTileObject(m_CurrTileSet[t.TileSetIndex], 3, GetTileRotation(tileIndex), false);
						m_CurrTiles[3] = m_CurrTileSet[t.TileSetIndex];
						
						// ensure that we keep our straight tile in our selection (since length 2)
						int tempUsed = 0;
						for(int i = 0; i < m_CurrTileSet.Length; i++)
						{
							if(m_CurrTileSet[i].m_BeingUsed)
								tempUsed++;
						}
						
						// reserve a spot
						if(tempUsed < 2)
							m_CurrTileSet[t.TileSetIndex].m_BeingUsed = true;
					
						m_NewTileLoaded = true;
						m_NextTileIndex = tileIndex;
					}
				}
				
				if(m_PlayerCollider.transform.position.x < m_CurrTileObjectPositions[4].x * m_TileSpacing - (m_TileSpacing * 0.6f))
				{
					ExpandLayout(3);
					if(MovedToNewTile != null)
					    MovedToNewTile(m_CurrTileIndex);
				}
			}
			
			// right -- index + 3
			if(m_PlayerCollider.transform.position.x > m_CurrTileObjectPositions[4].x * m_TileSpacing + (m_TileLoadingDistance * 0.7f))
			{
				Tile t = m_TileLayout[m_CurrTileIndex].GetNeighbour(DungeonDirection.RIGHT);
				int tileIndex = GetTileIndexFromCurrent(5, m_CurrTileIndex);			
				if(!m_DrawWholeMap && t != null && (!m_NewTileLoaded) && t.Index != m_PreviousTileIndex)
				{
					Vector3 currentPos = m_TileLayout[tileIndex].Position;
					m_CurrTileObjectPositions[5] = new Vector3(currentPos.x * m_TileSpacing, 0, currentPos.z * m_TileSpacing);
					m_CurrTileObjects[5] = GetNewTileObject(m_CurrTileSet[t.TileSetIndex], 5, GetTileRotation(tileIndex), false);
					m_CurrTiles[5] = m_CurrTileSet[t.TileSetIndex];
					
					// ensure that we keep our straight tile in our selection (since length 2)
					int tempUsed = 0;
					for(int i = 0; i < m_CurrTileSet.Length; i++)
					{
						if(m_CurrTileSet[i].m_BeingUsed)
							tempUsed++;
					}
					
					// reserve a spot
					if(tempUsed < 2)
						m_CurrTileSet[t.TileSetIndex].m_BeingUsed = true;
		
					m_NewTileLoaded = true;
					m_NextTileIndex = tileIndex;
				}
				
				if(m_PlayerCollider.transform.position.x > m_CurrTileObjectPositions[4].x * m_TileSpacing + (m_TileSpacing * 0.6f))
				{
					ExpandLayout(2);
					if(MovedToNewTile != null)
					    MovedToNewTile(m_CurrTileIndex);
				}
			}
		}
	}
    
	// this will take the selected tileset index and return a tile object that is inactive (ready to load)
	// this method is called once directly in the initlayout method
	private TileScene GetNewSpecificTile(int a_TileSetIndex)
	{	
		if(a_TileSetIndex < 0 || a_TileSetIndex >= m_TileSet.Length)
		{
			Debug.Log("GetNewSpecificTile Error index! "+a_TileSetIndex);
			return null;
		}
		
		// The library entry acts as a template; instances are copies with a numbered suffix so
		// that several loads of one scene get different root names.
		TileScene _newTile = m_TileSet[a_TileSetIndex];
		// Attempt to find inactive tile of same type first
		TileScene _inactiveTile = null;
		
		// Reuses a pooled instance with the same scene name before loading another copy of the
		// scene.
		foreach(TileScene _inactive in m_InactiveTiles)
		{
			if(_inactive.m_SceneName == _newTile.m_SceneName)
			{
				_inactiveTile = _inactive;
				break;
			}
		}
			
		// if inactive tile exists, reuse it for respawn
		if(_inactiveTile != null)
		{
			m_InactiveTiles.Remove(_inactiveTile);
			m_ActiveTiles.Add(_inactiveTile);
			// return inactive tilescene
			return _inactiveTile;
		}

		_inactiveTile = new TileScene(_newTile);
		m_ActiveTiles.Add(_inactiveTile);
		
		LoadTileScene(_inactiveTile, "_"+_newTile.m_InstCount);
		
		// use suffix for instancing of scenes
		_newTile.m_InstCount++;

		return _inactiveTile;
	}
    
	// absolute position index - this is representative of a 3x3 grid position with the current tile as the center
	private Vector3 GetAbsolutePositionIndex(int positionIndex, bool isDrawAll = false)
	{
		Vector3 pos = m_PlayerCollider.transform.position;
		
		Vector3 index = new Vector3();
		if(!isDrawAll)
		{
			// The 3x3 offset is -1..1 on each axis, centred on the player's rounded grid cell.
			index.x = Mathf.RoundToInt(pos.x / m_TileSpacing) + (positionIndex % 3 - 1);
			index.z = Mathf.RoundToInt(pos.z / m_TileSpacing) + Mathf.FloorToInt(positionIndex / 3 - 1);
		}
		else
		{
			index.x = Mathf.RoundToInt(pos.x / m_TileSpacing) + (positionIndex % m_TileGridSize.x - 1);
			// z is flipped so that higher layout rows get smaller z. With width 10, index 0 gives
			// +9 and index 90 gives 0.
			index.z = Mathf.RoundToInt(pos.z / m_TileSpacing) + Mathf.FloorToInt(m_TileGridSize.x - ((int)(positionIndex / m_TileGridSize.x)) - 1);
		}
		
        return index;
	}
    
	// this function does 2 things - positions the tilescene with position/rotation, and returns handle to tilescene (for use in the generate methods)
	private GameObject GetNewTileObject(TileScene tile, int positionIndex, DungeonRotation rotation = DungeonRotation.NONE, bool isAllTiles = false)
	{
		// tile is null
		if(tile == null)
		{
			return null;
		}
		
		if(tile.m_SceneRoot != null)
		{
			GameObject newTileObject = tile.m_SceneRoot;
			
			// position
			if(isAllTiles)
			{
				// Whole-map mode indexes the layout directly by positionIndex.
				newTileObject.transform.position = 
				new Vector3(	m_TileLayout[positionIndex].Position.x * m_TileSpacing, 
								0, 
								m_TileLayout[positionIndex].Position.z * m_TileSpacing);
			}
			else
			{
				// this should already have the index adjusted from the highest level function call
				int index = GetTileIndexFromCurrent(positionIndex, m_CurrTileIndex);
				    
				newTileObject.transform.position = 
					new Vector3(
					m_TileLayout[index].Position.x * m_TileSpacing, 
					0, 
					m_TileLayout[index].Position.z * m_TileSpacing);
			}
			
			// DungeonRotation is used as an index into 0/90/180/270 degrees, so its values must
			// stay within 0-3.
			newTileObject.transform.localEulerAngles = new Vector3(0, m_Rotations[(int)rotation], 0);
			newTileObject.SetActiveRecursively(true);
			
			return newTileObject;
		}
		
		return null;
	}
	
	// returns index to the tile library placement
	public int GetTileLibraryIndex(int a_TileLayoutIndex)
	{
		// checking bounds
		if(a_TileLayoutIndex < 0 || a_TileLayoutIndex >= (int)(m_TileGridSize.x * m_TileGridSize.y))
		{
			Debug.Log("GetTileLibraryIndex Error index! "+a_TileLayoutIndex);
			return -1;
		}
		
		return m_TileLayout[a_TileLayoutIndex].TileSetIndex;
	}
	
	public DungeonRotation GetTileRotation(int a_TileLayoutIndex)
    {
		// checking bounds
		if(a_TileLayoutIndex < 0 || a_TileLayoutIndex >= (int)(m_TileGridSize.x * m_TileGridSize.y))
		{
			return DungeonRotation.NONE;
		}
		
        return m_TileLayout[a_TileLayoutIndex].DungeonRotation;
    }
    
    /// <summary>
    /// Inverse of GetTileIndexFromCurrent. With width 10, current tile 55 and abs index 44, col
    /// diff -1 and row diff -1 give -1 + 3 + 4 = 6. It returns -1 when the index is more than one
    /// row or column away.
    /// </summary>
    public int GetCurrIndexFromAbs(int a_AbsIndex)
    {
        int CurrCol = m_CurrTileIndex % (int)m_TileGridSize.x;
        int AbsCol = a_AbsIndex % (int)m_TileGridSize.x;
        
        int CurrRow = m_CurrTileIndex / (int)m_TileGridSize.x;
        int AbsRow = a_AbsIndex / (int)m_TileGridSize.x;
        
        if(Mathf.Abs(AbsCol - CurrCol) > 1 || Mathf.Abs(AbsRow - CurrRow) > 1)
        {
            return -1;
        }
        
        // Row difference is negated because slot rows 0-2 sit at the higher layout row.
        return ((AbsCol - CurrCol) + ((-(AbsRow - CurrRow)) * 3) + 4);
    }
    
	/// <summary>
	/// Converts a window slot (0-8) around a_CurrentTile into a layout index. It returns -1 only
	/// when the result falls outside the whole grid. Left and right moves do not check row wrap, so
	/// with width 10 slot 3 of tile 20 gives 19, which is the end of the row above.
	/// </summary>
	private int GetTileIndexFromCurrent(int a_IndexFromCurrentTiles, int a_CurrentTile)
	{
		int indexFromAll = a_CurrentTile;
		
		// get left and right positions
		if(a_IndexFromCurrentTiles % 3 == 2)
		{
			indexFromAll += 1;
		}
		
		if(a_IndexFromCurrentTiles % 3 == 0)
		{
			indexFromAll -= 1;
		}
		
		// get up and down positions
		if(a_IndexFromCurrentTiles < 3)
		{
			indexFromAll += (int)m_TileGridSize.x;
		}
		
		if(a_IndexFromCurrentTiles > 5)
		{
			indexFromAll -= (int)m_TileGridSize.x;
		}
		
		// out of bounds
		if(indexFromAll < 0 || indexFromAll >= (int)(m_TileGridSize.x * m_TileGridSize.y))
		{
			return -1;
		}
		
		return indexFromAll;
	}
	
	// deactivates the tile and moves it to the inactive list
	private void ReleaseTile(TileScene tileScene, GameObject tileObject)
	{
		if(tileScene != null && tileScene.m_SceneRoot)
		{
			m_ActiveTiles.Remove(tileScene);
			m_InactiveTiles.Add(tileScene);
			tileScene.m_SceneRoot.SetActiveRecursively(false);
			
			CheckForTileDestroy();
		}
	}
	
	private void ReleaseTileObject(GameObject tileObject)
	{
	}
	
	private void CheckForTileDestroy()
	{
		Debug.Log("Inactive Tiles: "+m_InactiveTiles.Count);
		// At most m_DeviceTileLimit (5) inactive scenes are kept. The oldest one, at the front of
		// the list, is destroyed first.
		if(m_InactiveTiles.Count > m_DeviceTileLimit)
		{
			TileScene tsDestroy = m_InactiveTiles[0];
			m_InactiveTiles.RemoveAt(0);
			DestroyTile(tsDestroy);
			tsDestroy = null;
		}
	}
	
	// destroy all inactive tiles method (for low memory callback)
	private void DestroyAllInactiveTiles()
	{	
		foreach(TileScene invScene in m_InactiveTiles)
		{
			DestroyTile(invScene);
		}
		
		m_InactiveTiles.Clear();	
	}
	
	private void DestroyTile(TileScene tileScene)
	{
		// unload
		DestroyImmediate(tileScene.m_SceneRoot);		
		Resources.UnloadUnusedAssets();
	}
	
	// expand layout moves player from 3x3 to new 3x3 grid, releasing old tiles
	private void ExpandLayout(int direction)
	{	
		TileScene[] _newTiles = new TileScene[9];
		GameObject[] _newTileObjects = new GameObject[9];
		
		if(direction == 0)
		{
			// move positions ------------------
			for(int i = 0; i < m_CurrTiles.Length; i++)
			{
				m_CurrTileObjectPositions[i] = 
					new Vector3(
					m_CurrTileObjectPositions[i].x, 
					0, 
					m_CurrTileObjectPositions[i].z - 1);
			}
			
			// Down: old slots 0-5 move to 3-8, and the old bottom row (6-8) is dropped.
			for(int i = 0; i < m_CurrTileObjects.Length-3; i++)
			{
				_newTiles[8-i] = m_CurrTiles[5-i];
				_newTileObjects[8-i] = m_CurrTileObjects[5-i];
			}	
			
			// The tile being left is remembered so that stepping back toward it does not load it a
			// second time, until the window shifts again.
			m_PreviousTileIndex = m_CurrTileIndex;
			m_CurrTileIndex += (int)m_TileGridSize.x;
		}
		else if(direction == 1)
		{
			for(int i = 0; i < m_CurrTiles.Length; i++)
			{
				m_CurrTileObjectPositions[i] = 
					new Vector3(
					m_CurrTileObjectPositions[i].x, 
					0, 
					m_CurrTileObjectPositions[i].z + 1);
			}
			
			// Up: old slots 3-8 move to 0-5.
			for(int i = 0; i < m_CurrTileObjects.Length-3; i++)
			{
				_newTiles[i] = m_CurrTiles[3+i];
				_newTileObjects[i] = m_CurrTileObjects[3+i];
			}
			
			m_PreviousTileIndex = m_CurrTileIndex;
			m_CurrTileIndex -= (int)m_TileGridSize.x;
		}
		else if(direction == 2)
		{
			for(int i = 0; i < m_CurrTiles.Length; i++)
			{
				m_CurrTileObjectPositions[i] = 
					new Vector3(
					m_CurrTileObjectPositions[i].x + 1, 
					0, 
					m_CurrTileObjectPositions[i].z);
			}
			
			// left side elements
			for(int i = 0; i < m_CurrTileObjects.Length-1; i++)
			{
				_newTiles[i] = m_CurrTiles[1+i];
				_newTileObjects[i] = m_CurrTileObjects[1+i];
			}
			
			m_PreviousTileIndex = m_CurrTileIndex;
			m_CurrTileIndex += 1;
		}
		else if(direction == 3)
		{
			for(int i = 0; i < m_CurrTiles.Length; i++)
			{
				m_CurrTileObjectPositions[i] = 
					new Vector3(
					m_CurrTileObjectPositions[i].x - 1, 
					0, 
					m_CurrTileObjectPositions[i].z);
			}
			
			// right side elements
			for(int i = 0; i < m_CurrTileObjects.Length-1; i++)
			{
				_newTiles[8-i] = m_CurrTiles[7-i];
				_newTileObjects[8-i] = m_CurrTileObjects[7-i];
			}
			
			m_PreviousTileIndex = m_CurrTileIndex;
			m_CurrTileIndex -= 1;
		}
		
		// do nothing if direction is incorrect
		if(direction >= 0 && direction <= 3)
		{
			m_CurrTileObjects = _newTileObjects;
			m_CurrTiles = _newTiles;
		}
		
		// Clears the one-load-per-move latch so the next border crossing can load a tile.
		m_NewTileLoaded = false;
	}
	
	// pass ref array for pass by reference tile generation with instantiation
	private void GenerateNewTile(int a_IndexFromCurrentTiles, ref TileScene[] a_NewTileLayout, ref GameObject[] a_NewTileObjects)
	{
		TileScene ts;
		int tileIndex = GetTileIndexFromCurrent(a_IndexFromCurrentTiles, m_CurrTileIndex);
		if(tileIndex != -1)
		{
			ts = GetNewSpecificTile(GetTileLibraryIndex(tileIndex));
			// Only a valid layout index reaches here; the resulting library index is not checked
			// again before use.
			ts.m_Rotation = GetTileRotation(tileIndex);
			a_NewTileObjects[a_IndexFromCurrentTiles] = GetNewTileObject(ts, a_IndexFromCurrentTiles, GetTileRotation(tileIndex), false);
			a_NewTileLayout[a_IndexFromCurrentTiles] = ts;
            
            if(NewTileWasLoaded != null)
                NewTileWasLoaded();
		}
		else
		{
			// null indicates edge portion of the tile layout (or if null values in DLG)
			a_NewTileObjects[a_IndexFromCurrentTiles] = null;	
		}
	}
    
	// queue tilescene
    private void LoadTileScene(TileScene tileScene, string suffix)
	{	
        // Guards against starting a second async load while the root is still missing.
        if(tileScene.m_SceneRoot == null && !tileScene.m_IsLoading)
        {
            tileScene.m_IsLoading = true;
            StartCoroutine(StartLoadTileScene(tileScene, suffix));
        }
	}

    private IEnumerator StartLoadTileScene(TileScene tileScene, string suffix)
    {
        string sceneName = tileScene.m_SceneName;
        // Low background priority keeps the async load from stalling frame rendering.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
        yield return async;
        Debug.Log("Loading complete");
        // An additively loaded scene is expected to have a root object with the scene's own name.
        // The name gets a suffix right afterward, so later loads of the same scene do not find
        // this root.
        tileScene.m_SceneRoot = GameObject.Find("/" + sceneName);

        if (tileScene.m_SceneRoot != null)
        {
            tileScene.m_IsLoading = false;
            tileScene.m_IsLoaded = true;
            tileScene.m_TileInstances.Add(tileScene.m_SceneRoot);
            
            TileSpawnPointData tempSpawnPointData = tileScene.m_SceneRoot.GetComponentInChildren<TileSpawnPointData>();
            if(tempSpawnPointData != null)
            {
                tileScene.m_SpawnPointData = tempSpawnPointData;
                
                Debug.LogWarning("Tile spawn data found! is ["+tempSpawnPointData.name
                    +"] with ["+tempSpawnPointData.m_SpawnPoints.Length+"].", tempSpawnPointData.gameObject);
            }
        }
        
        if(tileScene.m_SceneRoot != null)
        {
            tileScene.m_SceneRoot.name += suffix;
            // Loaded scenes start inactive and only show once GetNewTileObject places them.
            tileScene.m_SceneRoot.SetActiveRecursively(false);
        }

        // Fills any window or whole-map slot that was waiting for this scene to finish loading.
        RefreshTileObjects();
    }

    // Micro load scene tileset loading 
    private void RefreshTileObjects()
    {
		Debug.Log("Current player tile: "+m_CurrTileIndex);
		
		if(m_DrawWholeMap)
		{
			for(int i = 0; i < (int)(m_TileGridSize.x * m_TileGridSize.y); i++)
			{
				if(m_AllTileObjects[i] == null && m_AllTiles[i].m_SceneRoot != null)
				{
					m_AllTileObjects[i] = GetNewTileObject(m_AllTiles[i], i, GetTileRotation(i), true);
				}
			}
		}
		else
		{
        	// micro load scenes
        	for (int i = 0; i < m_CurrTiles.Length; i++)
       	 	{
        	    // Event hooked when a tile is actually instantiated and finished loading into scene
            	if (m_CurrTileObjects[i] == null && m_CurrTiles[i] != null && m_CurrTiles[i].m_SceneRoot != null)
            	{
                	m_CurrTiles[i].m_IsLoading = false;
                	m_CurrTiles[i].m_IsLoaded = true;
                	m_CurrTiles[i].m_TileInstances.Add(m_CurrTiles[i].m_SceneRoot);
					m_CurrTileObjects[i] =
                    	GetNewTileObject(m_CurrTiles[i], i, GetTileRotation(GetTileIndexFromCurrent(i, m_CurrTileIndex)));
            	}
        	}
		}
    }
	
	// CallBack method subscribed to LoadingScreen.LoadingProgress delegate 
	private void CurrentTileLoadingProgress(ref float progressComplete, ref float totalAmount)
	{
		// Each scene counts as one unit of work, so for a tile set of 12 this adds 12 to
		// totalAmount and 0-12 to progressComplete. Other subscribers add their own work to the
		// same totals.
		float completeCount = 0.0f;
		if(m_DrawWholeMap)
		{
			totalAmount += m_AllTiles.Length;
			foreach(TileScene ts in m_AllTiles)
			{
				if(ts != null && ts.m_IsLoaded)
				{
					completeCount++;
				}
			}
		}
		else
		{
			totalAmount += m_CurrTileSet.Length;
			foreach(TileScene ts in m_CurrTileSet)
			{
				if(ts != null && ts.m_IsLoaded)
				{
					completeCount++;
				}
			}
		}
		
		progressComplete += completeCount;
	}
	
	// confirms that all tiles are loaded into their current position
	public bool CurrTilesLoaded()
	{	
		// have we confirmed loaded yet?
		if(!m_IsTiming)
		{
			// On the first call this only arms the timer and returns false. True comes only once
			// every pooled scene is loaded and m_TimeThreshold seconds have then passed in Update.
			if(m_DrawWholeMap)
			{
				foreach(TileScene ts in m_AllTiles)
				{
					if(ts != null && !ts.m_IsLoaded)
					{
						return false;
					}
				}
				
				/***
				 * we need a delay here so we don't cut off loading prematurely
				 */
				m_IsTiming = true;
				return false;
			}
			else
			{
				foreach(TileScene ts in m_CurrTileSet)
				{
					if(ts != null && !ts.m_IsLoaded)
					{
						return false;
					}
				}
				
				/***
				 * we need a delay here so we don't cut off loading prematurely
				 */
				m_IsTiming = true;
				return false;
			}
		}
		
		// if we have, wait so more stuff has time to load
		if(m_TimeSinceLoad < m_TimeThreshold)
		{
			return false;
		}
		
		return true;
	}

}
