/*
 * Turns a pre-generated array of dungeon tiles into loaded scenery. It streams each distinct tile
 * scene in additively and keeps parts of those scenes as templates that tiles clone. It then shows
 * only the tiles near the player and rebuilds obstacle collision as the player moves. Control
 * passes through static events in a fixed order: InitDungeon, GenerateDungeon, the load coroutine,
 * Update polling until every scene is loaded, OnTilesetLoadComplete, InstantiateRepeatedObjects,
 * LoadImmediateScenery and FinishLoading. After that, Update calls ProcessClosestTile each frame.
 * The template dictionaries and tile lookups are filled once, early in this chain, and read by
 * every later step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TileManager_2 : MonoBehaviour
{
    public static event Action MazeGenerated;
    public static float[] m_Rotations = { 0, 90, 180, 270 };

    /// <summary>
    /// Set true only at the end of FinishLoading; until then Update skips ProcessClosestTile,
    /// because m_PlayerTile and the active tiles do not exist yet.
    /// </summary>
    private bool m_FinishedInit;

    public Transform m_Player;
    public Transform m_Pet;

    /// <summary>
    /// In the default mode, the one neighbour kept active beside the player's tile; replaced when
    /// the player drifts toward another side.
    /// </summary>
    private Tile_2 m_NearestNeighbour;
    public Tile_2 m_PlayerTile;

    /// <summary>
    /// Rebuilt in GenerateDungeon with one entry per distinct scene tag; load progress and load
    /// completion both iterate this list.
    /// </summary>
    public List<TileScene> m_TileSet;
    private string m_TileSetString;
    /// <summary>
    /// Filled only in OnTilesetLoadComplete, so scene lookups return null before the tile set has
    /// finished loading.
    /// </summary>
    private Dictionary<string, TileScene> m_TileSetDict = new Dictionary<string, TileScene>();
    private Dictionary<DungeonStructure, List<TileScene>> m_TileSetPieceDict = new Dictionary<DungeonStructure, List<TileScene>>();
    /// <summary>
    /// Tag most recently picked for each structure type, so GetAppropriateTilePiece can avoid
    /// placing the same piece twice in a row.
    /// </summary>
    private Dictionary<DungeonStructure, string> m_LastUsedTileTagForStructure = new Dictionary<DungeonStructure, string>();

    private Dictionary<string, int> m_TileTagUsage = new Dictionary<string,int>();

    /// <summary>
    /// Taken over from PreDungeonGenerator; index 0 is treated as the start tile, where the player
    /// spawns and the first activation happens.
    /// </summary>
    private Tile_2[] m_Tiles;
    private int m_DungeonLength;

    private int m_StartTileIndex;
    /// <summary>
    /// Stays -1 if no tile has m_Finish set; if several do, the last index found wins.
    /// </summary>
    private int m_EndTileIndex = -1;

    private bool m_LowerEndDevice;
    public DungeonLevelGenerator_2 m_Generator;

    /// <summary>
    /// Both lookups keep the first tile found at a grid position and skip later duplicates. Both
    /// get the same keys, so a point found in one is also in the other.
    /// </summary>
    private Dictionary<TilePoint, Tile_2> m_TilePosDictionary = new Dictionary<TilePoint, Tile_2>();
    private Dictionary<TilePoint, int> m_TilePosToIndex = new Dictionary<TilePoint, int>();
    
    /// <summary>
    /// Polled by Update; cleared once, right before TileSetLoadFinished is raised, so that event
    /// fires a single time.
    /// </summary>
    private bool m_isLoadingTileSet;

    public Transform m_TileParent;
    public Transform m_ColliderParent;
    public Transform m_SpawnDataParent;

    /// <summary>
    /// Handle returned by ShowLoadingScreen and handed back to NotifyLoadingComplete in
    /// FinishLoading.
    /// </summary>
    private int m_LoadingIndex = -1;

    /// <summary>
    /// World units per tile edge. WorldSpaceToTileXY offsets by half of it (11), so tile centers
    /// sit on multiples of 22.
    /// </summary>
    private static int m_TileSpacing = 22;
    /// <summary>
    /// Point in 0..1 tile space that GetClosestNeighbour remaps to -1..1; the default (0.65, 0.35)
    /// becomes (0.3, -0.3).
    /// </summary>
    public Vector2 m_TileCenter = new Vector2(0.65f, 0.35f);
    public int DungeonLength
    {
        get
        {
            return m_DungeonLength;
        }
    }

    public static int TileSize
    {
        get
        {
            return m_TileSpacing;
        }
    }

    public int StartTileIndex
    {
        get
        {
            return m_StartTileIndex;
        }
    }
    public int EndTileIndex
    {
        get
        {
            return m_EndTileIndex;
        }
    }

    public PathGridComponent m_PlayerGrid;
    /// <summary>
    /// Fetched from m_PlayerGrid's GameObject in Awake, so both components must sit on the same
    /// object; it receives the footprints in RasterizeCollision.
    /// </summary>
    private a_PrebuiltGridComponent m_ObstacleGrid;

    /// <summary>
    /// Inactive collider template per scene name, cloned by GetColliderInstance.
    /// </summary>
    private Dictionary<string, GameObject> m_ColliderData = new Dictionary<string, GameObject>();

    private Dictionary<string, TileSpawnPointData> m_SpawnPointData = new Dictionary<string, TileSpawnPointData>();

    private Dictionary<string, GameObject> m_BarrierData = new Dictionary<string, GameObject>();

    /// <summary>
    /// Raster cells copied from each scene's a_PreRasterSystem as ushort values. RasterizeCollision
    /// reads it with the indexer, so every scene used by a tile near the player needs an entry.
    /// </summary>
    private Dictionary<string, List<ushort>> m_TileFootprintLibrary = new Dictionary<string,List<ushort>>();

    /// <summary>
    /// Raised from ProcessClosestTile with the new tile's index and the player position; Awake
    /// subscribes RasterizeCollision to it.
    /// </summary>
    public static event Action<int, Vector3> EnteredTile;
    /// <summary>
    /// Public wrapper so other code can raise ActivatedTile; the null check covers the case with no
    /// subscribers.
    /// </summary>
    public static void ActivatedTileEvent(int a_TileIndex)
    {
        if (ActivatedTile != null)
            ActivatedTile(a_TileIndex);
    }
    public static event Action<int> ActivatedTile;
    public static event Action<int> DisabledTile;

    public static event Action TileSetLoadStarted;
    public static event Action TileSetLoadFinished;

    public static event Action SceneDataWasPopulated;

    /// <summary>
    /// When set, every tile loads its full scene up front and the per-frame activate and disable
    /// calls are skipped.
    /// </summary>
    public bool m_LoadAll;

    /// <summary>
    /// Activates every neighbour instead of only the nearest one; Awake forces it off when
    /// m_LoadAll is also set.
    /// </summary>
    public bool m_RenderAnyConnected;

    /// <summary>
    /// Allocated only in RenderAnyConnected mode; holds the neighbours activated for the current
    /// tile so they can be disabled on the next tile change.
    /// </summary>
    private List<Tile_2> m_CurrentlyLoadedTiles;

    /// <summary>
    /// Outside the dungeon level the component deactivates itself and returns before subscribing
    /// any handler.
    /// </summary>
    private void Awake()
    {
        if (JALVIBEXApplication.loadedLevelName != "scGameLevel_Dungeon")
        {
            gameObject.SetActive(false);
            return;
        }

        // The events are static, so these subscriptions outlive nothing but this instance;
        // OnDisable removes the same three handlers.
        EnteredTile += RasterizeCollision;

        TileSetLoadFinished += OnTilesetLoadComplete;
        SceneDataWasPopulated += LoadImmediateScenery;

        m_ObstacleGrid = m_PlayerGrid.GetComponent<a_PrebuiltGridComponent>();

        if (m_LoadAll && m_RenderAnyConnected)
        {
            m_RenderAnyConnected = false;
            Debug.LogWarning("TileManager set to both LoadAll and RenderAnyConnected. That's a bit silly.");
        }

        if (m_RenderAnyConnected)
        {
            m_CurrentlyLoadedTiles = new List<Tile_2>();
        }

        if (JALVIBEXApplication.loadedLevelName != "scTutorial")
        {
            // Both callbacks only log; the screen is closed through m_LoadingIndex in
            // FinishLoading.
            m_LoadingIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup, LoadingStageCompleteCallback, LoadingFullyCompleteCallback);
        }
    }

    /// <summary>
    /// External entry point. It starts generation and scene loading, then hooks the loading
    /// screen's progress query and sets its frame wait to zero.
    /// </summary>
    public void InitDungeon(int a_MinLength, int a_MaxLength, int a_NumDeadEnds, string a_TileSet)
    {
        m_TileSetString = a_TileSet;
        GenerateDungeon(a_MinLength, a_MaxLength, a_NumDeadEnds);
        LoadingScreen.LoadingProgress += CurrentTileLoadingProgress;
        LoadingScreen.NUM_FRAMES_TO_WAIT = 0;
    }

    private void OnDisable()
    {
        TileSetLoadFinished -= OnTilesetLoadComplete;
        SceneDataWasPopulated -= LoadImmediateScenery;
        EnteredTile -= RasterizeCollision;
    }

    /// <summary>
    /// Counts loaded and total non-null tile scenes. The loaded count is added to progressComplete,
    /// while totalAmount is overwritten. For example, with 5 scenes of which 3 are loaded, progress
    /// grows by 3 and the total becomes 5.
    /// </summary>
    private void CurrentTileLoadingProgress(ref float progressComplete, ref float totalAmount)
    {
        float actualComplete = 0;
        totalAmount = 0;

        foreach (TileScene tileScene in m_TileSet)
        {
            if (tileScene != null && tileScene.m_IsLoaded)
            {
                actualComplete++;
            }
            if (tileScene != null)
            {
                totalAmount++;
            }
        }

        progressComplete += actualComplete;
    }

    private void GenerateDungeon(int a_MinLength, int a_MaxLength, int a_NumDeadEnds)
    {
        // Takes over the static array and clears it, so the same tiles are not picked up again by
        // a later manager.
        m_Tiles = PreDungeonGenerator.m_Tiles;
        PreDungeonGenerator.m_Tiles = null;
        m_DungeonLength = PreDungeonGenerator.m_DungeonLength;

        if (m_Tiles != null)
        {
            // Links each tile back to this manager, finds the finish tile and builds the
            // grid-to-tile and grid-to-index lookups.
            for (int i = 0; i < m_Tiles.Length; i++)
            {
                m_Tiles[i].SetManager(this);

                if (m_Tiles[i].m_Finish)
                    m_EndTileIndex = i;

                if (!m_TilePosDictionary.ContainsKey(m_Tiles[i].m_TilePos))
                    m_TilePosDictionary.Add(m_Tiles[i].m_TilePos, m_Tiles[i]);

                if (!m_TilePosToIndex.ContainsKey(m_Tiles[i].m_TilePos))
                    m_TilePosToIndex.Add(m_Tiles[i].m_TilePos, i);
            }

            // One TileScene per distinct TileSceneTag; the tag doubles as the scene name. For
            // example, tiles tagged A, B, A yield two entries.
            m_TileSet.Clear();
            for (int i = 0; i < m_Tiles.Length; i++)
            {
                // Compares against m_SceneName, which holds the same tag set below, so the check
                // removes duplicates correctly.
                if (!m_TileSet.Exists(obj => obj.m_SceneName == m_Tiles[i].TileSceneTag))
                {
                    TileScene newTileScene = new TileScene();
                    newTileScene.m_TileTag = m_Tiles[i].TileSceneTag;
                    newTileScene.m_SceneName = m_Tiles[i].TileSceneTag;
                    newTileScene.m_TileType = m_Tiles[i].TileType;
                    m_TileSet.Add(newTileScene);
                }
            }

            // Loading only starts when a tile array was provided; with none, Update never begins
            // polling and the loading chain stops here.
            StartLoadTileSet();
        }
    }

    private void StartLoadTileSet()
    {
        // Set before the coroutine starts so that Update begins polling on the next frame.
        m_isLoadingTileSet = true;
        LoadTileScenesLinearly();
        if (TileSetLoadStarted != null)
            TileSetLoadStarted();
    }

    /// <summary>
    /// Runs once every scene reports loaded. Add throws on duplicate scene names, which the dedupe
    /// in GenerateDungeon prevents.
    /// </summary>
    private void OnTilesetLoadComplete()
    {
        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            m_TileSetDict.Add(m_TileSet[i].m_SceneName, m_TileSet[i]);

            if (!m_TileSetPieceDict.ContainsKey(m_TileSet[i].m_TileType))
                m_TileSetPieceDict.Add(m_TileSet[i].m_TileType, new List<TileScene>());

            m_TileSetPieceDict[m_TileSet[i].m_TileType].Add(m_TileSet[i]);
        }

        InstantiateRepeatedObjects();
    }

    /// <summary>
    /// Turns the freshly loaded scenes into templates. Collider parents are cloned and the
    /// originals destroyed, raster cells are copied, spawn data is recorded and barriers are moved.
    /// Tiles then populate, and every scene root is deactivated. The GameObject.Find lookups only
    /// see active objects, so they must run before the roots are deactivated.
    /// </summary>
    private void InstantiateRepeatedObjects()
    {
        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            GameObject originalColliderParent = GameObject.Find(m_TileSet[i].m_SceneName + "_ColliderParent");
            if (originalColliderParent != null)
            {
                // The clone is taken before Destroy, which Unity defers to the end of the frame,
                // and is kept inactive under m_ColliderParent.
                GameObject cloneParent = (GameObject)Instantiate(originalColliderParent);
                Destroy(originalColliderParent);
                m_ColliderData.Add(m_TileSet[i].m_SceneName, cloneParent);

                cloneParent.transform.parent = m_ColliderParent;
                cloneParent.SetActiveRecursively(false);
            }

            a_PreRasterSystem rasterSystem = m_TileSet[i].m_SceneRoot.GetComponentInChildren<a_PreRasterSystem>();
            if (rasterSystem != null)
            {
                m_TileFootprintLibrary.Add(m_TileSet[i].m_SceneName, new List<ushort>());
                for (int j = 0; j < rasterSystem.m_RasterCells.Count; ++j)
                    m_TileFootprintLibrary[m_TileSet[i].m_SceneName].Add((ushort)rasterSystem.m_RasterCells[j]);

                // The raster object is only needed for its cells, which were copied above.
                Destroy(rasterSystem.gameObject);
            }

            TileSpawnPointData pointData = m_TileSet[i].m_SceneRoot.GetComponentInChildren<TileSpawnPointData>();
            if (pointData != null)
            {
                // Stores the component inside the loaded scene itself; it is deactivated further
                // down, after the tiles have populated.
                m_SpawnPointData.Add(m_TileSet[i].m_SceneName, pointData);
            }

            GameObject barrierData = GameObject.Find(m_TileSet[i].m_SceneName + "_Barrier");
            if (barrierData != null) 
            {
                m_BarrierData.Add(m_TileSet[i].m_SceneName, barrierData);

                barrierData.transform.parent = m_ColliderParent;
                barrierData.SetActive(false);
            }
        }
            
        // Runs only after every template dictionary above is filled.
        for (int i = 0; i < m_Tiles.Length; ++i)
        {
            m_Tiles[i].PopulateSceneData();
            
            if(m_LoadAll)
                m_Tiles[i].LoadFullScene();
        }

        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            TileSpawnPointData pointData = m_TileSet[i].m_SceneRoot.GetComponentInChildren<TileSpawnPointData>();
            if (pointData != null)
                pointData.gameObject.SetActiveRecursively(false);
        }

        // Deactivated roots stay in memory as the source that GetSceneInstance clones.
        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            m_TileSet[i].m_SceneRoot.SetActiveRecursively(false);
        }

        // Triggers LoadImmediateScenery, which continues the start-up chain.
        if (SceneDataWasPopulated != null)
            SceneDataWasPopulated();
    }

    private void LoadImmediateScenery()
    {
        // Only the start tile is activated here; in m_LoadAll mode every tile already loaded its
        // full scene.
        if(!m_LoadAll)
            ActivateTile(m_Tiles[0]);

        FinishLoading();
    }

    private void FinishLoading()
    {
        // Falls back to the start tile's position when no object is tagged PlayerSpawnPos.
        Vector3 tilePos = m_Tiles[0].Position;
        GameObject spawn = GameObject.FindGameObjectWithTag("PlayerSpawnPos");
        if (spawn != null)
        {
            tilePos = spawn.transform.position;
        }

        m_Player.position = tilePos;
        // The pet is placed 0.1 units up and 1.5 units ahead of the player. For example, a player
        // at the origin facing +z puts the pet at (0, 0.1, 1.5).
        m_Pet.position = tilePos + Vector3.up * 0.1f + (m_Player.forward * 1.5f);

        PetManager petManager = m_Pet.GetComponentInChildren<PetManager>();
        if (petManager != null)
        {
            petManager.transform.localPosition = Vector3.zero;
            petManager.ResetAI();
        }

        // Set to the start tile regardless of where the spawn object puts the player; the first
        // ProcessClosestTile call corrects it from the real position.
        m_PlayerTile = m_Tiles[0];

        TilePoint playerTilePoint = WorldSpaceToTileXY(m_Player.position);
        Debug.Log("Player is at tile: " + playerTilePoint.x + "," + playerTilePoint.z);

        // In this mode, all non-null neighbours of the start tile are activated and tracked for
        // later disabling.
        if(m_RenderAnyConnected)
        {
            Tile_2[] neighbourArray = GetNeighboursToTile(m_PlayerTile);

            for (int i = 0; i < neighbourArray.Length; ++i)
            {
                if (neighbourArray[i] != null)
                {
                    ActivateTile(neighbourArray[i]);
                    m_CurrentlyLoadedTiles.Add(neighbourArray[i]);
                }
            }
        }

        LoadingScreen.NotifyLoadingComplete(m_LoadingIndex);

        // Builds the first collision raster around m_PlayerTile before per-frame tracking starts;
        // the arguments do not affect the result.
        RasterizeCollision(0, Vector3.zero);
        m_FinishedInit = true;
    }

    private void LoadingStageCompleteCallback(LoadingScreen.LoadingStage loadingStage)
    {
        Debug.Log("Finished loading stage [" + loadingStage + "]...");
    }

    private void LoadingFullyCompleteCallback()
    {
        Debug.Log("Tile manager now knows that loading is fully complete, time to continue with the game...");
    }

    #region Tile_Loading
    /// <summary>
    /// Loads the scenes one after another; each load waits for the previous one to finish.
    /// </summary>
    private void LoadTileScenesLinearly()
    {
        StartCoroutine(LoadTileScenesLinearlyRoutine());
    }

    private IEnumerator LoadTileScenesLinearlyRoutine()
    {
        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            TileScene tileScene = m_TileSet[i];

            // Skips scenes that already have a root or are already loading.
            if (tileScene.m_SceneRoot == null && !tileScene.m_IsLoading)
            {
                tileScene.m_IsLoading = true;
                string name = tileScene.m_SceneName;
                Application.backgroundLoadingPriority = ThreadPriority.Low;
                AsyncOperation op = Application.LoadLevelAdditiveAsync(name);

                yield return op;

                FinishedLoadingTileScene(tileScene);
            }
        }
    }

    /// <summary>
    /// Starts one coroutine per scene, so these loads run at the same time rather than in sequence.
    /// </summary>
    private void LoadTileScenesAsync()
    {
        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            TileScene tileScene = m_TileSet[i];

            if (tileScene.m_SceneRoot == null && !tileScene.m_IsLoading)
            {
                tileScene.m_IsLoading = true;
                StartCoroutine(LoadTileAsyncRoutine(tileScene));
            }
        }
    }

    private List<AsyncOperation> asyncOps = new List<AsyncOperation>();

    private IEnumerator LoadTileAsyncRoutine(TileScene tileScene)
    {
        Debug.LogError("Started async level loading for scene: " + tileScene.m_SceneName);
        string name = tileScene.m_SceneName;
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        AsyncOperation op = Application.LoadLevelAdditiveAsync(name);
        asyncOps.Add(op);

        yield return op;

        Debug.LogError("Finished async level loading for scene: " + tileScene.m_SceneName);
        FinishedLoadingTileScene(tileScene);
    }

    /// <summary>
    /// Looks up a top-level object named after the scene. If none exists, the scene stays marked as
    /// loading and not loaded, so IsTileSetLoadFinished keeps returning false.
    /// </summary>
    private void FinishedLoadingTileScene(TileScene tileScene)
    {
        tileScene.m_SceneRoot = GameObject.Find("/" + tileScene.m_SceneName);

        if (tileScene.m_SceneRoot != null)
        {
            tileScene.m_SceneRoot.transform.parent = m_TileParent;
            tileScene.m_IsLoading = false;
            tileScene.m_IsLoaded = true;
        }
    }

    public TileScene GetTileScene(string a_SceneName)
    {
        if (m_TileSetDict.ContainsKey(a_SceneName))
            return m_TileSetDict[a_SceneName];

        return null;
    }

    /// <summary>
    /// Returns true for an empty list, so an empty tile set counts as finished at once.
    /// </summary>
    public bool IsTileSetLoadFinished()
    {
        for (int i = 0; i < m_TileSet.Count; ++i)
        {
            if (!m_TileSet[i].m_IsLoaded)
                return false;
        }
        return true;
    }
    #endregion

    public Tile_2[] GetTileArray()
    {
        return m_Tiles;
    }

    private void Update()
    {
        if (m_isLoadingTileSet)
        {
            if (IsTileSetLoadFinished())
            {
                m_isLoadingTileSet = false;
                if (TileSetLoadFinished != null)
                    TileSetLoadFinished();
            }
        }

        if (m_FinishedInit)
        {
            ProcessClosestTile();
        }
    }

    /// <summary>
    /// Maps the player position to a grid point and activates that tile if needed. On a tile
    /// change, it raises EnteredTile and retires the tiles loaded for the old tile. It then keeps
    /// either the nearest neighbour or all neighbours active. Points outside the dungeon only log
    /// an error.
    /// </summary>
    public void ProcessClosestTile()
    {
        TilePoint playerTilePoint = WorldSpaceToTileXY(m_Player.position);

        Tile_2 newPlayerTile = GetTile(playerTilePoint);
        if (newPlayerTile != null)
        {
            if (!newPlayerTile.isActive && !m_LoadAll)
                ActivateTile(newPlayerTile);
        }

        if (newPlayerTile != null)
        {
            Tile_2 oldPlayerTile = m_PlayerTile;
            if (newPlayerTile != m_PlayerTile)
            {
                m_PlayerTile = newPlayerTile;

                if (EnteredTile != null)
                    EnteredTile(m_TilePosToIndex[playerTilePoint], m_Player.transform.position);

                if (m_RenderAnyConnected)
                {
                    for (int i = 0; i < m_CurrentlyLoadedTiles.Count; ++i)
                    {
                        if (m_CurrentlyLoadedTiles[i] != m_PlayerTile)
                            DisableTile(m_CurrentlyLoadedTiles[i]);
                    }
                    m_CurrentlyLoadedTiles.Clear();
                }
            }
            Tile_2[] neighbourArray = GetNeighboursToTile(m_PlayerTile);

            if (!m_RenderAnyConnected)
            {

                // Needs at least one non-null neighbour; otherwise the returned index is -1.
                int closestNeighbourIndex = GetClosestNeighbour(neighbourArray);
                if (neighbourArray[closestNeighbourIndex] != m_NearestNeighbour)
                {
                    // Moving from tile A into its nearest neighbour B usually makes A the new
                    // nearest neighbour, while m_NearestNeighbour is still B. The check on
                    // oldPlayerTile keeps B, now the player's tile, from being disabled.
                    if (m_NearestNeighbour != null && neighbourArray[closestNeighbourIndex] != oldPlayerTile)
                    {
                        if(DisabledTile != null)
                            DisabledTile(m_TilePosToIndex[m_NearestNeighbour.m_TilePos]);

                        if(!m_LoadAll)
                            DisableTile(m_NearestNeighbour);
                    }

                    m_NearestNeighbour = neighbourArray[closestNeighbourIndex];

                    // The tile just left is already active, so no ActivatedTile event is raised
                    // for it.
                    if (neighbourArray[closestNeighbourIndex] != oldPlayerTile)
                    {
                        ActivatedTileEvent(m_TilePosToIndex[neighbourArray[closestNeighbourIndex].m_TilePos]);
                    }

                    if(!m_LoadAll)
                        ActivateTile(m_NearestNeighbour);
                }
            }
            else
            {
                // Neighbours shared by the old and new tile were disabled above and are
                // re-activated here.
                if (m_PlayerTile != oldPlayerTile)
                {
                    for (int i = 0; i < neighbourArray.Length; ++i)
                    {
                        if (neighbourArray[i] != null)
                        {
                            ActivateTile(neighbourArray[i]);
                            m_CurrentlyLoadedTiles.Add(neighbourArray[i]);
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogError("_PlayerTile is null!");
        }
    }

    /// <summary>
    /// Scales the player's XZ offset from the tile position by half a tile (11), so edges map to
    /// about ±1. Each side direction is the sum of two center-to-corner vectors, and the non-null
    /// neighbour whose direction makes the smallest angle with the player's offset wins. With a
    /// centered m_TileCenter, index 2 is +x and index 0 is +y. An offset of (8, 1) becomes (0.73,
    /// 0.09), about 7° from index 2. The side indices must match the order of GetFullNeighbours.
    /// </summary>
    private int GetClosestNeighbour(Tile_2[] a_Neighbours)
    {
        Vector3 from = m_Player.position - m_PlayerTile.Position;
        Vector2 fromNormalized = new Vector2(from.x, from.z);

        fromNormalized = fromNormalized /(TileSize / 2f);

        // Remaps 0..1 to -1..1. For example, 0.65 becomes 0.3.
        Vector2 tilecenter = (m_TileCenter * 2f) - new Vector2(1, 1);
        Vector2 br = (new Vector2(1, 1) - tilecenter).normalized;
        Vector2 tr = (new Vector2(1, -1) - tilecenter).normalized;
        Vector2 tl = (new Vector2(-1, -1) - tilecenter).normalized;
        Vector2 bl = (new Vector2(-1, 1) - tilecenter).normalized;
        Vector2[] cornerVectors = new Vector2[4];
        cornerVectors[2] = (br + tr).normalized;
        cornerVectors[1] = (tr + tl).normalized;
        cornerVectors[3] = (tl + bl).normalized;
        cornerVectors[0] = (bl + br).normalized;

        
        int minAngleIndex = -1;
        float minAngle = float.MaxValue;
        Vector2 closeness = (fromNormalized - tilecenter);
        for (int i = 0; i < 4; ++i)
        {
            if (a_Neighbours[i] != null)
            {
                float angle = Vector2.Angle(closeness, cornerVectors[i]);
                if (angle < minAngle)
                {
                    minAngleIndex = i;
                    minAngle = angle;
                }
            }
        }

        return minAngleIndex;
    }

    private void ActivateTile(Tile_2 a_Tile)
    {
        a_Tile.Activate();
    }

    private void DisableTile(Tile_2 a_Tile)
    {
        a_Tile.Deactivate();
    }

    /// <summary>
    /// Returns -1 for positions that map to no tile.
    /// </summary>
    public int WorldSpaceToTileIndex(Vector3 a_WorldPos)
    {
        TilePoint tilePoint = WorldSpaceToTileXY(a_WorldPos);
        if (m_TilePosToIndex.ContainsKey(tilePoint))
            return m_TilePosToIndex[tilePoint];

        return -1;
    }

    /// <summary>
    /// Adds half a tile, divides by the tile size and truncates; z is negated. For example, (30, 0,
    /// -40) gives x = 41/22, truncated to 1, and z = 51/22, truncated to 2. Because the int cast
    /// truncates toward zero, x from -33 up to 11 all map to column 0.
    /// </summary>
    public TilePoint WorldSpaceToTileXY(Vector3 a_WorldPos)
    {
        float offset = 11f;

        return new TilePoint((int)((a_WorldPos.x + offset) / TileSize), (int)-((a_WorldPos.z - offset) / TileSize));
    }

    /// <summary>
    /// Inverse scaling without the half-tile offset. For non-negative coordinates, feeding the
    /// result back through WorldSpaceToTileXY returns the same point, since 22x + 11 divided by 22
    /// truncates to x.
    /// </summary>
    public Vector3 TileXYToWorldPos(TilePoint a_Pos)
    {
        return new Vector3((float)(a_Pos.x * TileSize), 0f, (float)(-a_Pos.z * TileSize));
    }

    private static string TilePosToString(TilePoint a_Pos)
    {
        return "<" + a_Pos.x.ToString() + ", " + a_Pos.z.ToString() + ">";
    }

    public Tile_2 GetTile(TilePoint a_TilePos)
    {
        if (m_TilePosDictionary.ContainsKey(a_TilePos))
            return m_TilePosDictionary[a_TilePos];

        return null;
    }

    /// <summary>
    /// Each call makes a new clone of the stored template under m_ColliderParent; unknown names
    /// return null.
    /// </summary>
    public GameObject GetColliderInstance(string a_TileName)
    {
        if (!m_ColliderData.ContainsKey(a_TileName)) return null;
        GameObject newInstance = (GameObject)Instantiate(m_ColliderData[a_TileName]);
        newInstance.transform.parent = m_ColliderParent;

        return newInstance;
    }

    public GameObject GetSceneInstance(string a_TileName)
    {
        if (!m_TileSetDict.ContainsKey(a_TileName))
            return null;

        // Clones the deactivated scene root kept after loading.
        GameObject newInstance = (GameObject)Instantiate(m_TileSetDict[a_TileName].m_SceneRoot);
        newInstance.transform.parent = m_TileParent;

        return newInstance;
    }

    public TileSpawnPointData GetSpawnDataInstance(string a_TileName)
    {
        if (!m_SpawnPointData.ContainsKey(a_TileName)) return null;
        TileSpawnPointData newInstance = (TileSpawnPointData)Instantiate(m_SpawnPointData[a_TileName]);
        newInstance.transform.parent = m_SpawnDataParent;

        return newInstance;
    }

    public GameObject GetBarrierInstance(string a_TileName)
    {
        if (!m_BarrierData.ContainsKey(a_TileName)) return null;
        GameObject newInstance = (GameObject)Instantiate(m_BarrierData[a_TileName]);
        // The barrier template lives under m_ColliderParent, but its clones are parented to
        // m_TileParent.
        newInstance.transform.parent = m_TileParent;

        return newInstance;
    }

    public Tile_2[] GetNeighboursToTile(Tile_2 a_Tile)
    {
        return a_Tile.GetFullNeighbours();
    }

    private Tile_2 GetTileNeighbourInDir(Tile_2 a_Tile, DungeonDirection a_Dir)
    {
        return a_Tile.GetTileNeighbourInDir(a_Dir);
    }

    /// <summary>
    /// Chooses a database tile for a_ThisTile that connects to the previous tile. The travel
    /// direction is mapped back to each piece's unrotated side first. Low-end devices keep only
    /// required pieces. The last tag used for the structure type is removed, except when one
    /// candidate remains for dead ends, three-ways, or corners in typed sets. The pick is recorded
    /// on the tile.
    /// </summary>
    private void GetAppropriateTilePiece(Tile_2 a_PreviousTile, Tile_2 a_ThisTile, DungeonDirection a_PrevDirToThis, bool a_SecondTry = false)
    {
        DungeonDirection originalPrevConnection = DungeonDirection.ERROR;
        DungeonDirection originalConnection = DungeonDirection.ERROR;

        if (a_PreviousTile != null)
        {
            // Without a previous tile, both connections stay ERROR and the query is made with a
            // null database tile.
            originalPrevConnection = DungeonLevelGenerator_2.GetOriginalDirection(a_PrevDirToThis, a_PreviousTile.DungeonRotation);
            originalConnection = DungeonLevelGenerator_2.GetOriginalDirection(DungeonLevelGenerator_2.InvertDir(a_PrevDirToThis), a_ThisTile.DungeonRotation);
        }

        SpiritAnimalsDatabaseData dbData = DatabaseManagerSpiritAnimals.m_DatabaseData;
        List<DatabaseTile> validConnections = null;
        if (a_PreviousTile != null)
        {
            validConnections = dbData.GetAllValidConnectionsToDatabaseTile(dbData.GetDatabaseTile(a_PreviousTile.TileDBTag), originalPrevConnection, a_ThisTile.TileType, originalConnection, m_TileSetString);
        }
        else
        {
            validConnections = dbData.GetAllValidConnectionsToDatabaseTile(null, originalPrevConnection, a_ThisTile.TileType, originalConnection, m_TileSetString);
        }

        List<string> validTileTags = new List<string>();
        for (int i = 0; i < validConnections.Count; ++i)
        {
            if (m_LowerEndDevice && (validConnections[i].GetRequiredPiece() == false))
                continue;

            validTileTags.Add(validConnections[i].GetTileTag());
        }

        bool usesTypeSystem = dbData.GetDatabaseTileSet(m_TileSetString).GetUsesTyping();

        if (validTileTags.Count == 1)
        {
            if (a_ThisTile.TileType == DungeonStructure.DEAD_END || a_ThisTile.TileType == DungeonStructure.THREE_WAY)
            {
            }
            else
            {
                if (a_ThisTile.TileType == DungeonStructure.CORNER && usesTypeSystem)
                {
                }
                else
                {
                    // The first use for a structure type seeds the entry so the indexer below
                    // cannot throw.
                    if (!m_LastUsedTileTagForStructure.ContainsKey(a_ThisTile.TileType))
                    {
                        m_LastUsedTileTagForStructure.Add(a_ThisTile.TileType, string.Empty);
                    }
                    validTileTags.Remove(m_LastUsedTileTagForStructure[a_ThisTile.TileType]);
                }
            }
        }
        else
        {
            if (!m_LastUsedTileTagForStructure.ContainsKey(a_ThisTile.TileType))
            {
                m_LastUsedTileTagForStructure.Add(a_ThisTile.TileType, string.Empty);
            }
            validTileTags.Remove(m_LastUsedTileTagForStructure[a_ThisTile.TileType]);
        }

        if (validTileTags.Count == 0)
        {
            // The a_SecondTry flag limits this to a single retry with the dead end's inverse
            // rotation.
            if (a_ThisTile.TileType == DungeonStructure.DEAD_END && !a_SecondTry)
            {
                a_ThisTile.DungeonRotation = DungeonLevelGenerator_2.GetInverseRotation(a_ThisTile.DungeonRotation);
                GetAppropriateTilePiece(a_PreviousTile, a_ThisTile, a_PrevDirToThis, true);
                return;
            }

            Debug.LogWarning("No tile connections for Tile: " + a_ThisTile.TileType + "'s (" + a_ThisTile.DungeonRotation + ") " + originalConnection + " side from " + a_PreviousTile.TileType + "'s (" + a_PreviousTile.TileSceneTag + ", " + a_PreviousTile.DungeonRotation + ") " + originalPrevConnection + " side. Direction of Travel: " + a_PrevDirToThis);
            Debug.LogWarning("Check that your tileset has enough pieces, with regards to whether it uses the Cliff Typing System or not.");
        }

        // Picks one remaining candidate at random through PRNG.
        string validTileTag = validTileTags[PRNG.Range(0, validTileTags.Count)];
        string validTileScene = dbData.GetDatabaseTile(validTileTag).GetSceneName();

        // Recorded so the next piece of the same structure type avoids this tag.
        m_LastUsedTileTagForStructure[a_ThisTile.TileType] = validTileTag;
        a_ThisTile.TileDBTag = validTileTag;

        a_ThisTile.TileSceneTag = validTileScene;
    }

    /// <summary>
    /// Places the grid one and a half tiles (33 units) before the player tile so it covers the 3×3
    /// block around it. Slot 4 is the player's tile; each neighbour goes to slot 4 - dx + dz*3,
    /// where dx and dz are player minus neighbour. For example, a neighbour at x+1 lands in slot 5,
    /// and one at z+1 lands in slot 1. Slots without a neighbour stay null.
    /// </summary>
    private void RasterizeCollision(int a_NewTile, Vector3 a_PlayerPos)
    {
        m_PlayerGrid.transform.position = m_PlayerTile.Position - new Vector3(33, 0, 33);
        m_PlayerGrid.Refresh();

        DungeonRotation[] rotations = new DungeonRotation[9];
        List<ushort>[] footprints = new List<ushort>[9];
        for (int i = 0; i < footprints.Length; ++i) footprints[i] = null;

        rotations[4] = m_PlayerTile.DungeonRotation;
        footprints[4] = m_TileFootprintLibrary[m_PlayerTile.TileSceneTag];

        Tile_2[] neighbours = m_PlayerTile.GetNeighbours();
        foreach (Tile_2 traverse in neighbours)
        {
            TilePoint traversePoint = new TilePoint(m_PlayerTile.m_TilePos.x - traverse.m_TilePos.x, m_PlayerTile.m_TilePos.z - traverse.m_TilePos.z);
            int index = 4 - traversePoint.x + (traversePoint.z * 3);
            rotations[index] = traverse.DungeonRotation;
            footprints[index] = m_TileFootprintLibrary[traverse.TileSceneTag];
        }

        m_ObstacleGrid.Rasterize(footprints, rotations);
    }
}
