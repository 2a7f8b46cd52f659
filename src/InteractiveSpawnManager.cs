using UnityEngine;
using System.Collections.Generic;

// The InteractiveSpawnManager is responsible for spawning the interactive objects/quest objects in the dungeon:
// passive quest triggers, scene transition points, quest collectables and loot chests. It keeps track of the
// interactive objects spawned on each tile so that they can be removed when a tile despawns and re-spawned when
// the tile is activated again while their quest objectives are still active.
public class InteractiveSpawnManager : MonoBehaviour
{
    // cached component and object references
    private QuestManager m_QuestManager;
    private SpawnManager m_SpawnManager;
    private TileManager_2 m_TileManager;
    private InteractiveObjectManager m_InteractiveObjectManager;
    private a_PrebuiltGridComponent m_GridComponent;

    // private member data
    private List<DatabaseQuestObjective> m_QuestObjectives = new List<DatabaseQuestObjective>();
    private Dictionary<int, TileInteractiveSpawnData> m_TileInterativeSpawnData = new Dictionary<int, TileInteractiveSpawnData>(); // each tile, the spawned interactive objects and the interactives in the quests they affect
    private int m_UniqueObjectID = 0; // a unique id for all objects spawned
    private int m_LastTileEntered = -1;

    // public members for spawning requirements for our interactive objects (the prefabs for all collectables etc)
    public GameObject lootChest;
    public GameObject m_GoldOnlyChest;
    public GameObject m_XPOnlyChest;
    public GameObject m_EquipmentChest;
    public GameObject m_MegaChest;
    public float arbitrarySpawnCoolDownDuration = 180.0f; // time in seconds before we can re-spawn the object(s) in the world

    #region PUBLIC FUNCTIONS

    // get a unique id and increment it to 'make it unique'
    private int GetNextUniqueID()
    {
        // Post-increment returns the current value, so ids start at 0 and rise by one per spawn.
        return m_UniqueObjectID++;
    }

    // set the spawn manager on the interactive spawn manager
    public void SetSpawnManager( SpawnManager a_SpawnManager )
    {
        m_SpawnManager = a_SpawnManager;
    }

    // add a quest objective to the array of quest objectives - called from our quest manager
    public void AddInteractiveQuestObjective( DatabaseQuestObjective a_Objective )
    {
        m_QuestObjectives.Add( a_Objective );
    }

    // called when the a quest objective has been completed
    public void OnObjectiveCompleted( DatabaseQuestObjective a_Objective )
    {
        // Completing an objective re-runs the respawn for the current tile so objects tied to
        // objectives still active there reappear.
        if( m_LastTileEntered >= 0 && m_TileInterativeSpawnData.ContainsKey( m_LastTileEntered ) )
        {
            RespawnObjectsForTile( m_TileInterativeSpawnData[ m_LastTileEntered ] );
        }
    }

    // called when a tile has activated
    public void OnTileActivated( int a_NewTile )
    {
        // keep track of the last tile that was entered
        m_LastTileEntered = a_NewTile;

        // The list is created at field initialisation and Clear never nulls it, so this check is
        // always true.
        if( m_QuestObjectives != null )
        {
            if( m_SpawnManager != null && m_TileInterativeSpawnData.ContainsKey( a_NewTile ) )
            {
                RespawnObjectsForTile( m_TileInterativeSpawnData[ a_NewTile ] );
            }
        }
    }

    // called when the dungeon has started loading
    public void OnDungeonDestroyed()
    {
        CleanUpInteractiveSpawnManager();
    }

    // called when the maze system finished initialising at start up
    public void OnMazeLoaded()
    {
        // grab the grid prefabs and initialise all of the spawn points for this tileset
        m_GridComponent = FindObjectOfType( typeof( a_PrebuiltGridComponent ) ) as a_PrebuiltGridComponent;

        // sort tiles by their distance from tile 0 - this is to find out where the quest objectives should spawn
        List<int> sortedTileIndices = SortTilesByDistance();
        List<int> occupiedTiles = new List<int>();

        // get all of the objectives for the maze
        List<DatabaseQuestObjective> objectives = new List<DatabaseQuestObjective>();
        objectives = m_QuestManager.GetAllObjectivesForMaze();

        // split the objectives into collect and interact objectives
        List<DatabaseQuestObjectiveCollect> collectionObjectives = new List<DatabaseQuestObjectiveCollect>();
        List<DatabaseQuestObjectiveInteract> passiveInteractiveObjectives = new List<DatabaseQuestObjectiveInteract>();
        foreach( DatabaseQuestObjective obj in objectives )
        {
            if( obj.ObjectiveType == QuestObjectiveType.Collect )
            {
                collectionObjectives.Add( (DatabaseQuestObjectiveCollect)( obj ) );
            }
            else if( obj.ObjectiveType == QuestObjectiveType.Interact )
            {
                passiveInteractiveObjectives.Add( (DatabaseQuestObjectiveInteract)( obj ) );
            }
        }

        // set up all of the passive and quest(s) interactive objects (i.e. non-collectable objects) for the current tile set
        SetupPassiveSpawners( passiveInteractiveObjectives, occupiedTiles );

        // this creates all of the collectable spawns for the tileset
        CreateCollectableObjectSpawners( sortedTileIndices, collectionObjectives, occupiedTiles );
		
        // create a chest at each 'section' of the dungeon i.e. the first third, the second third and the last third
        // as long as we actually have valid spawn points available
		SpawnLootChests( sortedTileIndices );

        // find a transition objective and spawn the transition point in the room
        DatabaseQuestObjectiveInteract transitionObjective = FindTransitionObjective( passiveInteractiveObjectives );
        if( transitionObjective != null )
        {
            SpawnTransitionPoint( transitionObjective );
        }
    }

    // called when a room has been loaded
    public void OnRoomLoaded()
    {
        // this will get us ALL of the unique tile indices that have collectable spawn points in the room
        List<int> uniqueTileIndices = new List<int>();

        // Collect tiles from both collectable layers without duplicates; the order is dictionary
        // order, not distance from the start.
        if( m_SpawnManager.GetSortedSpawnPoints().ContainsKey( SpawnLayer.CollectableNatural ) )
        {
            foreach( KeyValuePair<int, List<SpawnPoint>> indexInList in m_SpawnManager.GetSortedSpawnPoints()[ SpawnLayer.CollectableNatural ] )
            {
                if( !uniqueTileIndices.Contains( indexInList.Key ) )
                {
                    uniqueTileIndices.Add( indexInList.Key );
                }
            }
        }

        if( m_SpawnManager.GetSortedSpawnPoints().ContainsKey( SpawnLayer.CollectableUnnatural ) )
        {
            foreach( KeyValuePair<int, List<SpawnPoint>> indexInList in m_SpawnManager.GetSortedSpawnPoints()[ SpawnLayer.CollectableUnnatural ] )
            {
                if( !uniqueTileIndices.Contains( indexInList.Key ) )
                {
                    uniqueTileIndices.Add( indexInList.Key );
                }
            }
        }

        // get all of the objectives for the room
        List<DatabaseQuestObjective> objectives = new List<DatabaseQuestObjective>();
        objectives = m_QuestManager.GetAllObjectivesForRoom();

        // split the objectives into collect and interact objectives
        List<int> occupiedTiles = new List<int>();
        List<DatabaseQuestObjectiveCollect> collectionObjectives = new List<DatabaseQuestObjectiveCollect>();
        List<DatabaseQuestObjectiveInteract> passiveInteractiveObjectives = new List<DatabaseQuestObjectiveInteract>();
        foreach( DatabaseQuestObjective obj in objectives )
        {
            if( obj.ObjectiveType == QuestObjectiveType.Collect )
            {
                collectionObjectives.Add( (DatabaseQuestObjectiveCollect)( obj ) );
            }
            else if( obj.ObjectiveType == QuestObjectiveType.Interact )
            {
                passiveInteractiveObjectives.Add( (DatabaseQuestObjectiveInteract)( obj ) );
            }
        }

        // set up all of the passive and quest(s) interactive objects (i.e. non-collectable objects) for the current tile set
        SetupPassiveSpawners( passiveInteractiveObjectives, occupiedTiles );

        // this creates all of the collectable spawns for each tile in the room
        CreateCollectableObjectSpawners( uniqueTileIndices, collectionObjectives, occupiedTiles );

        // create a chest at each 'section' of the dungeon i.e. the first third, the second third and the last third
        // as long as we actually have valid spawn points available
        SpawnLootChests( uniqueTileIndices );

        // find a transition objective and spawn the transition point in the room
        DatabaseQuestObjectiveInteract transitionObjective = FindTransitionObjective( passiveInteractiveObjectives );
        if( transitionObjective != null )
        {
            SpawnTransitionPoint( transitionObjective );
        }
    }

    // called to spawn the transition point if there is one required
    public void SpawnTransitionPoint( DatabaseQuestObjectiveInteract a_InteractionObjective )
    {
        if( m_SpawnManager.GetSortedSpawnPoints().ContainsKey( SpawnLayer.Transition ) )
        {
            // search through to find a transition spawn of some sort but they should all be in the same 'tile/space'
            int spawnIndex = -1;
            SpawnPoint spawnPoint = null;
            foreach( KeyValuePair<int, List<SpawnPoint>> indexToPoint in m_SpawnManager.GetSortedSpawnPoints()[ SpawnLayer.Transition ] )
            {
                if( indexToPoint.Value.Count > 0 )
                {
                    spawnIndex = indexToPoint.Key;
                    spawnPoint = indexToPoint.Value[ 0 ];
                    break;
                }
            }

            if( spawnIndex >= 0 && spawnPoint != null )
            {
                // get a unique id for this interactive object (all spawned objects have a unique id within the dungeon)
                int uniqueObjectID = GetNextUniqueID();

                // generate a position for this interactive object
                Vector3 position = DetermineSpawnPosition( spawnPoint.transform.position, spawnPoint.GetRadius() );

                // add an entry (invalid) for this tile index into the tile interactive spawn data structure in case we need to
                // delete and respawn this interactive object later
                TileInteractiveSpawnData spawnData = new TileInteractiveSpawnData();
                if( m_TileInterativeSpawnData.ContainsKey( spawnIndex ) )
                {
                    spawnData = m_TileInterativeSpawnData[ spawnIndex ];
                }
                else
                {
                    m_TileInterativeSpawnData.Add( spawnIndex, spawnData );
                }
                

                // spawn this interactive object
                InteractiveObject spawnObject = SpawnNewInteractiveObject( uniqueObjectID, a_InteractionObjective.GetItemTags()[ 0 ], a_InteractionObjective.GetItems()[ 0 ].Get3DAsset().Asset3DGameObject, InteractionTypes.SCENE_TRANSITION, spawnData, position, Quaternion.identity );
                if( spawnObject != null )
                {
                    // initialise this interactive object
                    InitialiseInteractiveObject( uniqueObjectID, a_InteractionObjective.GetItemTags()[ 0 ], spawnObject, InteractionTypes.SCENE_TRANSITION );
                    a_InteractionObjective.AddInteraction( spawnObject );
                    a_InteractionObjective.AddObjectiveTransform( spawnPoint.transform );

                    // despawn the tile at this 'tile index' so the object is stored away and respawned when the tile activates
                    OnTileDespawned( spawnIndex );
                }
            }
        }
    }

    public DestructibleObject SpawnTreasureRoomSuperChest( SpawnPoint a_SpawnPoint )
    {
        // generate a position for this spawning chest
        Vector3 position = DetermineSpawnPosition( a_SpawnPoint.GetTransform().position, a_SpawnPoint.GetRadius() );

        GameObject chestPrefab = m_MegaChest;

        // spawn the chest here
        DestructibleObject chestObject = Instantiate( chestPrefab, position, a_SpawnPoint.GetTransform().rotation ).GetComponent<DestructibleObject>();
        if( chestObject != null )
        {
            // init the object
            chestObject.Init();
            FootprintComponent footprint = chestObject.GetComponentInChildren<FootprintComponent>();
            if( footprint != null )
            {
                // Registering the footprint with the grid makes the chest block that part of the
                // grid.
                m_GridComponent.AddFootprint( footprint );
            }
        }
        else
        {
            Debug.LogError( "InteractiveSpawnManager::SpawnTreasureRoomSuperChest() - cannot find DestructibleObject on instantiated collectable spawner" );
        }

        return chestObject;
    }
	
	public List<DestructibleObject> SpawnTreasureRoomChests( List<SpawnPoint> a_SpawnPoints, int a_NumChestsToSpawn )
    {
        // list to return to the caller so it can set up the solo spawner appropriately
        List<DestructibleObject> chestsToReturn = new List<DestructibleObject>();

        // The count is capped by the points available, and each chosen point is removed so no two
        // chests share a point; the caller's list is changed.
        a_NumChestsToSpawn = Mathf.Min( a_NumChestsToSpawn, a_SpawnPoints.Count );

        for( int spawnerSpawnIter = 0; spawnerSpawnIter < a_NumChestsToSpawn; spawnerSpawnIter++ )
        {
            // get a random spawn point
            int spawnPointIndex = Random.Range( 0, a_SpawnPoints.Count );
            SpawnPoint spawnPoint = a_SpawnPoints[ spawnPointIndex ];
            a_SpawnPoints.RemoveAt( spawnPointIndex );

            // generate a position for this spawning chest
            Vector3 position = DetermineSpawnPosition( spawnPoint.GetTransform().position, spawnPoint.GetRadius() );

            // weighted chance of spawning each type of special chest
            GameObject chestPrefab = m_GoldOnlyChest;
            {
                float goldWeight = ConstantsHolder.instance.GetByTag( "GoldOnlyChestWeight" ).m_Float;
                float xpWeight = ConstantsHolder.instance.GetByTag( "XPOnlyChestWeight" ).m_Float;
                float equipmentWeight = ConstantsHolder.instance.GetByTag( "EquipmentOnlyChestWeight" ).m_Float;
                float megaChestWeight = ConstantsHolder.instance.GetByTag( "MegaChestWeight" ).m_Float;

                float weightCumulative = goldWeight + xpWeight + equipmentWeight + megaChestWeight;
                // Weights come from the constants holder on every spawn; if they sum to zero the
                // value is zero and the gold chest always wins unless its weight is negative.
                float randomValue = Random.value * weightCumulative;
                if( randomValue < goldWeight )
                {
                    chestPrefab = m_GoldOnlyChest;
                }
                else if( randomValue < ( goldWeight + xpWeight ) && PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < Constants.MAX_LEVEL )
                {
                    chestPrefab = m_XPOnlyChest;
                }
                else if( randomValue < ( goldWeight + xpWeight + equipmentWeight ) )
                {
                    chestPrefab = m_EquipmentChest;
                }
                else
                {
                    chestPrefab = m_MegaChest;
                }
            }            

            // spawn the chest here
            DestructibleObject chestObject = Instantiate( chestPrefab, position, spawnPoint.GetTransform().rotation ).GetComponent<DestructibleObject>();
            if( chestObject != null )
            {
                chestsToReturn.Add( chestObject );

                // init the object
                chestObject.Init();
                FootprintComponent footprint = chestObject.GetComponentInChildren<FootprintComponent>();
                if( footprint != null )
                {
                    m_GridComponent.AddFootprint( footprint );
                }
            }
            else
            {
                Debug.LogError( "InteractiveSpawnManager::SpawnTreasureRoomChests() - cannot find DestructibleObject on instantiated collectable spawner" );
            }
        }

        return chestsToReturn;
    }

    #endregion

    #region PRIVATE INIT FUNCTIONS

    // called to spawn the specified numbers of loot chests in the dungeon
    private void SpawnLootChests( List<int> a_SortedTileIndices )
    {
        if( a_SortedTileIndices != null )
        {
            // the sorted spawn points for every spawn layer
            Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> sortedPoints = m_SpawnManager.GetSortedSpawnPoints();

            // the layer of spawning we're interested in - loot chests are on the chest layer
            SpawnLayer spawningSpawnLayer = SpawnLayer.Chest;

            // try and divide the dungeon into three sections
            int numPortals = 3;
            // Fewer than three tiles gives a size of zero, so the early sections get empty or
            // inverted ranges and log a warning instead of spawning a chest.
            int sizePerSection = a_SortedTileIndices.Count / numPortals;
            int remainder = a_SortedTileIndices.Count % numPortals;
            int remainderDivision = remainder;
            for( int currentPortalIter = 0; currentPortalIter < numPortals; currentPortalIter++ )
            {
                // The first 'remainder' sections each take one extra tile.
                int remainderFix = remainderDivision > 0 ? 1 : 0;
                // Once the remainder has been handed out, later sections are offset by the whole
                // remainder instead of growing by one.
                int remainderSecondFix = remainderFix == 1 ? 0 : remainder;

                // the range of sorted tiles for this section
                int rangeMin = ( currentPortalIter * ( sizePerSection + Mathf.Min( remainderFix, remainder ) ) ) + remainderSecondFix;
                int rangeMax = ( ( currentPortalIter + 1 ) * ( sizePerSection + Mathf.Min( remainderFix, remainder ) ) ) - 1 + remainderSecondFix;

                remainderDivision--;

                // determine the candidate tile indices for the current spawning range
                List<int> candidateTileIndices = new List<int>();
                DetermineCandidateTiles( rangeMin, rangeMax, a_SortedTileIndices, spawningSpawnLayer, sortedPoints, candidateTileIndices, new List<int>() );

                if( candidateTileIndices.Count > 0 )
                {
                    // determine a random spawn point
                    SpawnPoint spawnPoint = DetermineRandomSpawnPoint( candidateTileIndices, sortedPoints, spawningSpawnLayer );

                    // determine the position based on the position from the spawn point
                    if( spawnPoint != null )
                    {
                        // generate a position for this chest
                        Vector3 position = DetermineSpawnPosition( spawnPoint.GetTransform().position, spawnPoint.GetRadius() );

                        // pick the chest type by weight (XP chests only below the level cap)
                        GameObject lootChestToSpawn = m_GoldOnlyChest;
                        {
                            float goldWeight = ConstantsHolder.instance.GetByTag( "GoldOnlyChestWeight" ).m_Float;
                            float xpWeight = ConstantsHolder.instance.GetByTag( "XPOnlyChestWeight" ).m_Float;
                            float equipmentWeight = ConstantsHolder.instance.GetByTag( "EquipmentOnlyChestWeight" ).m_Float;
                            float megaChestWeight = ConstantsHolder.instance.GetByTag( "MegaChestWeight" ).m_Float;

                            float weightCumulative = goldWeight + xpWeight + equipmentWeight + megaChestWeight;
                            float randomValue = ( Random.value * weightCumulative );
                            if( randomValue < goldWeight )
                            {
                                lootChestToSpawn = m_GoldOnlyChest;
                            }
                            else if( randomValue < ( goldWeight + xpWeight ) && PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < Constants.MAX_LEVEL )
                            {
                                lootChestToSpawn = m_XPOnlyChest;
                            }
                            else if( randomValue < ( goldWeight + xpWeight + equipmentWeight ) )
                            {
                                lootChestToSpawn = m_EquipmentChest;
                            }
                            else
                            {
                                lootChestToSpawn = m_MegaChest;
                            }
                        }

                        // spawn the chest here
                        DestructibleObject chestObject = Instantiate( lootChestToSpawn, position, spawnPoint.GetTransform().rotation ).GetComponent<DestructibleObject>();
                        if( chestObject != null )
                        {
                            // init the object
                            chestObject.Init();
                            FootprintComponent footprint = chestObject.GetComponentInChildren<FootprintComponent>();
                            if( footprint != null )
                            {
                                m_GridComponent.AddFootprint( footprint );
                            }
                        }
                        else
                        {
                            Debug.LogError( "InteractiveSpawnManager::SpawnLootChests() - cannot find DestructibleObject on instantiated collectable spawner" );
                        }
                    }
                }
                else
                {
                    Debug.LogWarning( "InteractiveSpawnManager::SpawnLootChests() - no valid spawn points for section: you won't have enough collectable spawners" );
                }
            }
        }
    }

    // called to create the collectable objects in the room
    private void CreateCollectableObjectSpawners( List<int> a_SortedTileIndices, List<DatabaseQuestObjectiveCollect> a_CollectionObjectives, List<int> a_OccupiedTileIndices )
    {
        if( a_CollectionObjectives.Count > 0 && a_SortedTileIndices != null )
        {
            // the sorted spawn points for every spawn layer
            Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> sortedSpawnPoints = m_SpawnManager.GetSortedSpawnPoints();
            
            // for each collection quest objective
            foreach( DatabaseQuestObjectiveCollect collectionObjective in a_CollectionObjectives )
            {
                // the layer of spawning we're interested in
                GameObject collectablePrefab = collectionObjective.GetItem().Get3DAsset().Asset3DGameObject;
                InteractiveObject componentOnPrefab = collectablePrefab.GetComponent<InteractiveObject>();
                SpawnLayer spawningSpawnLayer = SpawnLayer.CollectableNatural;
                if( componentOnPrefab != null )
                {
                    spawningSpawnLayer = componentOnPrefab.GetSpawnLayer();
                }

                // with a quota above one we use half as many spawn points as items (rounded up) and divide
                // the sorted tiles evenly between those spawn points, each spawn point spawning an equal share
                int numSpawnPointsPerItem = collectionObjective.GetQuotaRequired();
                int tileIndicesPerSpawnPoint = a_SortedTileIndices.Count;
                int remainder = 0;
                int remainderDivision = 0;
                if( collectionObjective.GetQuotaRequired() > 1 )
                {
                    // A quota of 5 gives 3 spawn points and 2 items per point; the quota of 1
                    // keeps a single spawn point covering every sorted tile.
                    numSpawnPointsPerItem = Mathf.CeilToInt( ( (float)collectionObjective.GetQuotaRequired() / 2.0f ) );
                    tileIndicesPerSpawnPoint /= numSpawnPointsPerItem;
                    remainder = ( a_SortedTileIndices.Count ) % numSpawnPointsPerItem;
                    remainderDivision = remainder;
                }
                // Rounding up can ask for more than the quota in total, so the spawn count below
                // is capped by what is still left.
                int requirementPerSpawnPoint = Mathf.CeilToInt( (float)( collectionObjective.GetQuotaRequired() ) / (float)( numSpawnPointsPerItem ) );

                // we keep track of how many we've spawned so far for this objective
                int numIngredientsSpawned = 0;

                for( int spawnPointIter = 0; spawnPointIter < numSpawnPointsPerItem; spawnPointIter++ )
                {
                    int remainderFix = remainderDivision > 0 ? 1 : 0;
                    int remainderSecondFix = remainderFix == 1 ? 0 : remainder;

                    // the range of sorted tiles for this spawn point
                    int rangeMin = ( spawnPointIter * ( tileIndicesPerSpawnPoint + Mathf.Min( remainderFix, remainder ) ) ) + remainderSecondFix;
                    int rangeMax = ( ( spawnPointIter + 1 ) * ( tileIndicesPerSpawnPoint + Mathf.Min( remainderFix, remainder ) ) ) - 1 + remainderSecondFix;

                    remainderDivision--;

                    // determine the candidate tile indices for the current spawning range
                    List<int> candidateTileIndices = new List<int>();
                    // Tiles already taken by passive triggers are left out so collectables do not
                    // share a tile with them.
                    DetermineCandidateTiles( rangeMin, rangeMax, a_SortedTileIndices, spawningSpawnLayer, sortedSpawnPoints, candidateTileIndices, a_OccupiedTileIndices );

                    if( candidateTileIndices.Count > 0 )
                    {
                        // determine a random spawn point
                        SpawnPoint spawnPoint = DetermineRandomSpawnPoint( candidateTileIndices, sortedSpawnPoints, spawningSpawnLayer );

                        // determine the position based on the position from the spawn point
                        if( spawnPoint != null )
                        {
                            // generate a position for this spawning point
                            Vector3 position = DetermineSpawnPosition( spawnPoint.GetTransform().position, spawnPoint.GetRadius() );

                            // determine how many should be spawned - never more than remain for the quota
                            int spawnCount = Mathf.Min( requirementPerSpawnPoint, ( collectionObjective.GetQuotaRequired() - numIngredientsSpawned ) );

                            // spawn the required number of objects for this spawn point
                            List<InteractiveObject> spawnedObjects = SpawnCollectable( collectionObjective, position, spawnCount );
                            numIngredientsSpawned += spawnedObjects.Count;

                            // for each of these objects...
                            foreach( InteractiveObject interactiveObject in spawnedObjects )
                            {
                                if( interactiveObject != null )
                                {
                                    collectionObjective.AddObjectiveTransform( interactiveObject.transform );
                                }
                            }

                            // if the step is not active then make sure all of our collectables are NOT active
                            collectionObjective.AddToInteractivesForObjectives( spawnedObjects );
                            DatabaseQuestStep step = collectionObjective.GetStep();
                            // Collectables for a step that is not yet active are spawned but
                            // switched off straight away.
                            if( !step.GetIsStepActive() )
                            {
                                collectionObjective.SetAllInteractivesActive( false );
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning( "InteractiveSpawnManager::CreateCollectableObjectSpawners() - no valid spawn points for section: you won't have enough collectable spawners" );
                    }
                }

                if( !collectionObjective.GetStep().GetIsStepActive() )
                {
                    List<DestructibleObject> spawnerList = collectionObjective.GetCollectableSpawners();
                    foreach( DestructibleObject collectableSpawner in spawnerList )
                    {
                        collectableSpawner.Deactivate();
                    }
                }
            }
        }
    }

    // called to determine the candidate tile indices from the current range of sorted tiles
    private void DetermineCandidateTiles( int a_RangeMin, int a_RangeMax, List<int> a_SortedTileIndices, SpawnLayer a_SpawnLayer, Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> a_SortedSpawnPoints, List<int> a_CandidateTiles, List<int> a_OccupiedTileIndices )
    {
        // Both bounds are inclusive positions into the sorted list, not tile indices.
        for( int tileIter = a_RangeMin; tileIter <= a_RangeMax; tileIter++ )
        {
            DetermineCandidateTileOfType( a_SpawnLayer, a_SortedTileIndices[ tileIter ], a_SortedSpawnPoints, a_CandidateTiles, a_OccupiedTileIndices );
        }
    }

    // called to determine candidate tiles which have spawn points in them and they're not occupied
    private void DetermineCandidateTileOfType( SpawnLayer a_SpawnLayer, int a_TileArrayIndex, Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> a_SortedSpawnPoints, List<int> a_CandidateTiles, List<int> a_OccupiedTileIndices )
    {
        // A tile qualifies only if the layer exists, the tile has points on that layer and it is
        // not already occupied.
        if( a_SortedSpawnPoints.ContainsKey( a_SpawnLayer ) && a_SortedSpawnPoints[ a_SpawnLayer ].ContainsKey( a_TileArrayIndex ) && !a_OccupiedTileIndices.Contains( a_TileArrayIndex ) )
        {
            a_CandidateTiles.Add( a_TileArrayIndex );
        }
    }

    // called to determine a valid spawn point from the array of candidate tiles
    private SpawnPoint DetermineRandomSpawnPoint( List<int> a_CandidateTiles, Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> a_SortedSpawnPoints, SpawnLayer a_SpawnLayer )
    {
        // choose a random tile index candidate
        int randomCandidate = PRNG.Range( 0, ( a_CandidateTiles.Count - 1 ) );

        // and build a temporary list from this but only with spawn points available
        List<SpawnPoint> tempList = new List<SpawnPoint>();
        foreach( SpawnPoint spawnPoint in a_SortedSpawnPoints[ a_SpawnLayer ][ a_CandidateTiles[ randomCandidate ] ] )
        {
            tempList.Add( spawnPoint );
        }

        if( tempList.Count > 0 )
        {
            // get a random spawn point for the candidate tile
            int randomTempListIndex = PRNG.Range( 0, ( tempList.Count - 1 ) );

            // determine the position based on the position from the spawn point
            return tempList[ randomTempListIndex ];
        }

        return null;
    }

    // called to check to see whether this quest objective is active or not
    private bool QuestObjectiveIsActive( DatabaseQuestObjective a_Objective )
    {
        if( a_Objective != null )
        {
            List<DatabaseQuestObjective> activeObjectives = m_QuestManager.GetAllActiveObjectives( true );
            foreach( DatabaseQuestObjective activeObjective in activeObjectives )
            {
                if( activeObjective == a_Objective )
                {
                    return true;
                }
            }
        }

        return false;
    }

    // respawn the interactive objects required for this tile
    private bool RespawnObjectsForTile( TileInteractiveSpawnData a_TileInteractiveSpawnData )
    {    
        bool bSpawnSomething = false;

        // for each item in the list from here - respawn it
        if( a_TileInteractiveSpawnData.GetInteractiveSpawnData().Count > 0 )
        {
            foreach( InteractiveSpawnData respawnData in a_TileInteractiveSpawnData.GetInteractiveSpawnData() )
            {
                if( respawnData != null )
                {
                    GameObject reSpawnObject = null;
                    DatabaseQuestObjective reSpawnObjective = null;
                    // The prefab and objective are found from the stored interaction type:
                    // collectables by item tag, passive triggers and transitions by unique id.
                    PopulateInteractiveObjectReferences( respawnData, ref reSpawnObject, ref reSpawnObjective );

                    if( reSpawnObject != null )
                    {
                        if( QuestObjectiveIsActive( reSpawnObjective ) )
                        {
                            InteractiveObject spawnedObject = null;
                            spawnedObject = RespawnInteractiveObject( respawnData.GetInteractiveObjectID(), reSpawnObject, a_TileInteractiveSpawnData, respawnData.GetInteractiveObjectPosition(), respawnData.GetInteractiveObjectOrientation() );
                            if( spawnedObject != null )
                            {
                                // init the interactive object and populate the quest objectives
                                InitialiseInteractiveObject( respawnData.GetInteractiveObjectID(), respawnData.GetInteractiveObjectTag(), spawnedObject, respawnData.GetInteractionType() );
                                m_QuestManager.RePopulateObjectiveInteractiveObject( reSpawnObjective, respawnData.GetInteractiveObjectID(), spawnedObject );

                                spawnedObject.SetIsFinishedSpawning( true );

                                a_TileInteractiveSpawnData.SetTileInteractiveObjectsActive( true );
                                a_TileInteractiveSpawnData.ResetSpawnTimer();

                                bSpawnSomething = true;
                            }
                        }
                    }
                }
            }
        }

        return bSpawnSomething;
    }

    // called to handle interactive object spawning
    private InteractiveObject SpawnNewInteractiveObject( int a_ID, string a_InteractiveObjectTag, GameObject a_Prefab, InteractionTypes a_InteractionType, TileInteractiveSpawnData a_TileInteractiveSpawnData, Vector3 a_Position, Quaternion a_Orientation )
    {
        // spawn this interactive object
        InteractiveObject interactiveObject = SpawnInteractiveObject( a_Prefab, a_Position, a_Orientation );
        if( interactiveObject != null )
        {
            // if we successfully add the new spawner to the spawn data, good, register it with the interactive object manager
            if( a_TileInteractiveSpawnData.AddNewSpawnedInteractiveObjectData( a_ID, a_InteractiveObjectTag, interactiveObject, a_InteractionType, a_Position, a_Orientation ) )
            {
                // do not call init on the interactive object instance if we're going to get rid of it without using it...
                m_InteractiveObjectManager.AddInteractiveObject( interactiveObject );
            }
            // otherwise get rid of this object
            else
            {
                // This destroys the component, not its GameObject, so the instance stays in the
                // scene; callers still receive the reference.
                Destroy( interactiveObject );
            }
        }

        return interactiveObject;
    }

    // called to re-populate the interactive spawning data
    private InteractiveObject RespawnInteractiveObject( int a_ID, GameObject a_Prefab, TileInteractiveSpawnData a_TileInteractiveSpawnData, Vector3 a_Position, Quaternion a_Orientation )
    {
        // spawn this interactive object
        InteractiveObject interactiveObject = SpawnInteractiveObject( a_Prefab, a_Position, a_Orientation );
        if( interactiveObject != null )
        {
            // if we successfully add the new spawner to the spawn data, good, register it with the interactive object manager
            if( a_TileInteractiveSpawnData.RepopulateSpawnInteractiveObjectData( a_ID, interactiveObject ) )
            {
                // do not call init on the interactive object instance if we're going to get rid of it without using it...
                m_InteractiveObjectManager.AddInteractiveObject( interactiveObject );
            }
            // otherwise get rid of this object
            else
            {
                Destroy( interactiveObject );
            }
        }

        return interactiveObject;
    }

    // called to handle interactive object spawning
    private InteractiveObject SpawnInteractiveObject( GameObject a_Object, Vector3 a_Position, Quaternion a_Orientation )
    {
        // if we were able to assign the interactive object from the quest, spawn the object at the correct
        // position in the dungeon
        if( a_Object != null )
        {
            GameObject spawnedObject = Instantiate( a_Object, a_Position, a_Orientation );
            InteractiveObject spawnedInteractiveObject = spawnedObject.GetComponent<InteractiveObject>();
            if( spawnedInteractiveObject == null )
            {
                spawnedInteractiveObject = spawnedObject.AddComponent<InteractiveObject>();
            }
            return spawnedInteractiveObject;
        }

        return null;
    }

    // called when a tile despawns - removes the tile's interactive objects, keeping their data so they can be respawned
    public void OnTileDespawned( int a_TileIndex )
    {
        // deal with any quest objective interactive objects
        if( m_TileInterativeSpawnData.ContainsKey( a_TileIndex ) )
        {
            // for every interactive object on this tile...
            TileInteractiveSpawnData tileSpawnData = m_TileInterativeSpawnData[ a_TileIndex ];
            foreach( InteractiveObject spawnedChildObject in tileSpawnData.GetAllInteractiveObjects() )
            {
                m_InteractiveObjectManager.RemoveAndDestroyInteractiveObject( spawnedChildObject );
            }
            
            // despawn the only instance of the data we have for this object (gets re-populated when requested) to get rid of the array of null values
            // that is all that's left from object deletion and removal on despawn of the tile
            tileSpawnData.DespawnTileUnitData();
        }
    }

    // called to handle the activation of an interactive object
    public void OnInteractiveObjectActivated( InteractiveObject a_InteractiveObject, int a_Quantity )
    {
        foreach( KeyValuePair<int, TileInteractiveSpawnData> tileSpawnObjects in m_TileInterativeSpawnData )
        {
            if( tileSpawnObjects.Value.GetTileInteractiveObjectsActive() )
            {
                // Only tiles with active objects are searched and the first one that removes the
                // object ends the search, since each object belongs to one tile.
                if( tileSpawnObjects.Value.RemoveActivatedObject( a_InteractiveObject ) )
                {
                    break;
                }
            }
        }
    }

    // called to initialise the interactive object with quest 
    private void InitialiseInteractiveObject( int a_ID, string a_ObjectTag, InteractiveObject a_InteractiveObject, InteractionTypes a_InteractionType, float a_Range = -1.0f )
    {
        a_InteractiveObject.SetUniqueID( a_ID );
        a_InteractiveObject.SetInteractiveObjectTag( a_ObjectTag );
        a_InteractiveObject.SetInteractionType( a_InteractionType );
        // -1 means no range given, leaving the prefab's own range.
        if( a_Range != -1.0f )
        {
            a_InteractiveObject.SetRange( a_Range );
        }
    }

    // called to find the prefab and the quest objective that stored interactive spawn data belongs to
    public void PopulateInteractiveObjectReferences( InteractiveSpawnData a_SpawnData, ref GameObject a_SpawnObject, ref DatabaseQuestObjective a_QuestObjective )
    {
        if( a_SpawnData != null )
        {
            switch( a_SpawnData.GetInteractionType() )
            {
                case InteractionTypes.COLLECTABLE_OBJECT:
                {
                    // match the collect objective by its item tag
                    foreach( DatabaseQuestObjectiveCollect collectObjective in m_QuestManager.GetSortedObjectivesOfType( QuestObjectiveType.Collect ) )
                    {
                        if( collectObjective.GetItemTag() == a_SpawnData.GetInteractiveObjectTag() )
                        {
                            a_SpawnObject = collectObjective.GetItem().Get3DAsset().Asset3DGameObject;
                            a_QuestObjective = collectObjective;
                            break;
                        }
                    }
                    break;
                }

                // Lootable objects have no quest objective, so both references stay null and they
                // are never respawned.
                case InteractionTypes.LOOTABLE_OBJECT:
                    break;

                case InteractionTypes.SCENE_TRANSITION:
                case InteractionTypes.PASSIVE_TRIGGER:
                {
                    // match the interact objective by the unique id of the spawned object
                    bool bFound = false;
                    foreach( DatabaseQuestObjectiveInteract interactObjective in m_QuestManager.GetSortedObjectivesOfType( QuestObjectiveType.Interact ) )
                    {
                        for( int itemIter = 0; itemIter < interactObjective.GetItemTags().Count; itemIter++ )
                        {
                            // Item tags and items can differ in length, so only positions present
                            // in both lists are checked.
                            if( itemIter < interactObjective.GetItems().Count && interactObjective.GetInteractiveObjectIDs()[ itemIter ] == a_SpawnData.GetInteractiveObjectID() )
                            {
                                a_SpawnObject = interactObjective.GetItems()[ itemIter ].Get3DAsset().Asset3DGameObject;
                                a_QuestObjective = interactObjective;
                                bFound = true;
                                break;
                            }
                        }

                        if( bFound )
                        {
                            break;
                        }
                    }
                    break;
                }
            }
        }
    }

    private void Awake()
    {
        // cache off references to the manager classes (faster)
        m_QuestManager = FindObjectOfType( typeof( QuestManager ) ) as QuestManager;
        m_TileManager = FindObjectOfType( typeof( TileManager_2 ) ) as TileManager_2;
        m_InteractiveObjectManager = FindObjectOfType( typeof( InteractiveObjectManager ) ) as InteractiveObjectManager;
        m_GridComponent = FindObjectOfType( typeof( a_PrebuiltGridComponent ) ) as a_PrebuiltGridComponent;

        // register dungeon system callback handlers
        DungeonManager.MazeInfoInitialised += OnMazeLoaded;
        DungeonManager.DestroyingDungeon += OnDungeonDestroyed;
        // Loading a room also clears state, so OnRoomLoaded always starts with no tile spawn data.
        DungeonManager.AboutToLoadRoom += OnDungeonDestroyed;

        // cleanup quest systems on dungeon destruction
        QuestManager.CleanUpQuestSystems += OnDungeonDestroyed;

        // register our room load callback
        Large_Room_Loader.RoomLoaded += OnRoomLoaded;

        // register tile loading/unloading callbacks
        TileManager_2.ActivatedTile += OnTileActivated;
        TileManager_2.DisabledTile += OnTileDespawned;

		// UGRID
		Room_Rasterise_Manager.TileActivated += OnTileActivated;
		Room_Rasterise_Manager.TileDeactivated += OnTileDespawned;

        // register interactive object activation
        InteractiveObjectManager.InteractionFound += OnInteractiveObjectActivated;

        // register quest callbacks
        QuestManager.QuestObjectiveCompletedEvent += OnObjectiveCompleted;
    }

    // called on destruction of the class - unsubscribe from all the dungeon 
    // system callback handlers we've subscribed to in the awake function
    private void OnDestroy()
    {
        // unregister dungeon system callback handlers
        DungeonManager.MazeInfoInitialised -= OnMazeLoaded;
        DungeonManager.DestroyingDungeon -= OnDungeonDestroyed;
        DungeonManager.AboutToLoadRoom -= OnDungeonDestroyed;

        // cleanup quest systems on dungeon destruction
        QuestManager.CleanUpQuestSystems -= OnDungeonDestroyed;

        // unregister our room load callback
        Large_Room_Loader.RoomLoaded -= OnRoomLoaded;

        // unregister tile loading/unloading callbacks
        TileManager_2.ActivatedTile -= OnTileActivated;
        TileManager_2.DisabledTile -= OnTileDespawned;

		// UGRID
		Room_Rasterise_Manager.TileActivated -= OnTileActivated;
		Room_Rasterise_Manager.TileDeactivated -= OnTileDespawned;

        // unregister interactive object activation
        InteractiveObjectManager.InteractionFound -= OnInteractiveObjectActivated;

        // unregister quest callbacks
        QuestManager.QuestObjectiveCompletedEvent -= OnObjectiveCompleted;
    }
    #endregion

    #region PUBLIC SPAWNING FUNCTIONALITY

    // called to clean up when needed (quest completed or quest reroute etc.)
    public void CleanUpInteractiveSpawnManager()
    {
        // clear the registered objectives and start over with fresh tile spawn data
        m_QuestObjectives.Clear();
        // A new dictionary replaces the old one, so lists still held elsewhere are not cleared;
        // the unique id counter is not reset, so ids stay unique across dungeons.
        m_TileInterativeSpawnData = new Dictionary<int, TileInteractiveSpawnData>( );
    }

    // called as a method from within other scope to spawn quest collectables
    public List<InteractiveObject> SpawnCollectable( DatabaseQuestObjectiveCollect a_Objective, Vector3 a_SpawnerPosition, int a_NumToSpawn )
    {
        List<InteractiveObject> spawnedInteractiveObjects = new List<InteractiveObject>();

        // spawn the objective's item in the specified quantity
        for( int iter = 0; iter < a_NumToSpawn; iter++ )
        {
            // determine the index of the tile for this spawn from the tile manager
            int tileIndex = 0;
            // Tile lookup runs on every pass of the loop though the position never changes; the
            // last matching entry wins, and zero is kept when none matches.
            Tile_2 tile = m_TileManager.GetTile( m_TileManager.WorldSpaceToTileXY( a_SpawnerPosition ) );
            for( int index = 0; index < m_TileManager.GetTileArray().Length; index++ )
            {
                if( m_TileManager.GetTileArray()[ index ] == tile )
                {
                    tileIndex = index;
                }
            }
            // A fresh spawn data record per collectable, not stored in the per-tile dictionary, so
            // collectables are not removed or respawned with tiles.
            TileInteractiveSpawnData tileInteractiveSpawnData = new TileInteractiveSpawnData();

            // spawn the ingredients within a certain radius of the pad - space them out
            Vector3 position = DetermineSpawnPosition( a_SpawnerPosition, 1.0f );
            
            // a unique id for our interactive object spawn
            int uniqueObjectID = GetNextUniqueID();

            // spawn the specified asset from the quest objective
            InteractiveObject spawnObject = SpawnNewInteractiveObject( uniqueObjectID, 
                                                                       a_Objective.GetItemTag(), 
                                                                       a_Objective.GetItem().Get3DAsset().Asset3DGameObject, 
                                                                       InteractionTypes.COLLECTABLE_OBJECT, 
                                                                       tileInteractiveSpawnData, 
                                                                       position, 
                                                                       Quaternion.identity );
            if( spawnObject != null )
            {
                // initialise the interactive object
                InitialiseInteractiveObject( uniqueObjectID, a_Objective.GetItemTag(), spawnObject, InteractionTypes.COLLECTABLE_OBJECT );

                // set up the tile interactive spawn data for the spawner so that we can
                // activate (and deactivate it if required)
                tileInteractiveSpawnData.SetTileInteractiveObjectsActive( true );

                // we can reset the spawn timer but we don't really care...
                tileInteractiveSpawnData.ResetSpawnTimer();

                // play the spawning animation for the collectables
                StartCoroutine( spawnObject.PlaySpawnAnimation() );

                // add this interactive object to the list returned to the caller
                spawnedInteractiveObjects.Add( spawnObject );
            }
        }

        return spawnedInteractiveObjects;
    }

    #endregion

    #region PRIVATE SPAWNING FUNCTIONALITY

    // called to generate a spawn position for the interactive objects
    private Vector3 DetermineSpawnPosition( Vector3 a_SpawnPosition, float a_Radius )
    {
        // determine a random vector, normalise and scale within the bounds of a_Radius
        Vector3 position = a_SpawnPosition + ( Vector3.zero.FromVector2( PRNG.insideUnitCircle * a_Radius, true ) ) + new Vector3( 0.0f, 1.0f, 0.0f );

        // see if we can fire a ray down and hit something blocking and if so use that as our spawn position
        RaycastHit hit = new RaycastHit();

        // do we have an alternative...
        if( Physics.Raycast( position, Vector3.down, out hit, 10.0f, ( 1 << 17 ) ) )
        {
            position = hit.point;
        }
        else if( Physics.Raycast( position, Vector3.down, out hit, 10.0f ) )
        {
            position = hit.point;
        }

        return position;
    }

    // called to sort the tiles in order away from tile zero (in terms of distance from start point)
    private List<int> SortTilesByDistance()
    {
        // a temporary return value we can pick up on in the callers scope (may be more tiles than we have sections - we just want to be redundant)
        List<int> sortedIndices = new List<int>();

        // ensure we've grabbed off the tile manager and failing that we get it
        if( m_TileManager == null )
        {
            m_TileManager = FindObjectOfType( typeof( TileManager_2 ) ) as TileManager_2;
        }

            // copy the tile array into a list so we can sort the tile array my min distance to tile 0
            List<Tile_2> workingList = new List<Tile_2>();
            workingList.AddRange( m_TileManager.GetTileArray() );

            // copy the tileArray into a temporary to iterate with later...
            List<Tile_2> tempList = new List<Tile_2>();
            tempList.AddRange( m_TileManager.GetTileArray() );

            if( workingList != null )
            {
                // transform into a 'sorted' array of tiles (sorted by their distance away from tile 0)
                for( int iter1 = 0; iter1 < workingList.Count - 1; iter1++ )
                {
                    for( int iter2 = iter1 + 1; iter2 < workingList.Count; iter2++ )
                    {
                        if( workingList[ iter1 ].DistFromStart > workingList[ iter2 ].DistFromStart )
                        {
                            Tile_2 swapTile = workingList[ iter1 ];
                            workingList[ iter1 ] = workingList[ iter2 ];
                            workingList[ iter2 ] = swapTile;
                        }
                    }
                }

                // Each sorted tile is mapped back to its position in the unsorted array, which is
                // the tile index used elsewhere.
                foreach( Tile_2 tile in workingList )
                {
                    for( int iter2 = 0; iter2 < tempList.Count; iter2++ )
                    {
                        if( tile == tempList[ iter2 ] )
                        {
                            sortedIndices.Add( iter2 );
                        }
                    }
                }
            }

        return sortedIndices;
    }

    // called to find a transition objective (scene transitions are a special case for now)
    private DatabaseQuestObjectiveInteract FindTransitionObjective( List<DatabaseQuestObjectiveInteract> a_Objectives )
    {
        // for all passive trigger objectives in the system...
        foreach( DatabaseQuestObjectiveInteract interactiveObjective in a_Objectives )
        {
            if( interactiveObjective.GetInteractionType() == InteractionTypes.SCENE_TRANSITION )
            {
                return interactiveObjective;
            }
        }
        return null;
    }

    // called to set up spawners from passive triggers
    private void SetupPassiveSpawners( List<DatabaseQuestObjectiveInteract> a_Objectives, List<int> a_OccupiedTileIndices )
    {
        // set up passive trigger spawners from here...
        Dictionary<SpawnLayer, Dictionary<int, List<SpawnPoint>>> sortedSpawnPoints = m_SpawnManager.GetSortedSpawnPoints();
        Dictionary<int, List<SpawnPoint>> spawnPointsForLayer = null;
        if( sortedSpawnPoints.ContainsKey( SpawnLayer.PassiveTrigger ) )
        {
            spawnPointsForLayer = sortedSpawnPoints[ SpawnLayer.PassiveTrigger ];
        }
        else
        {
            Debug.LogWarning( "InteractiveSpawnManager::SetupPassiveSpawners() - no passive triggers available for this tile set! Unable to spawn any interactive objects!" );
            return;
        }
        int spawnSpawnPointer = 0;

        // for all passive trigger objectives in the system...
        foreach( DatabaseQuestObjectiveInteract interactiveObjective in a_Objectives )
        {
            if( interactiveObjective.GetInteractionType() == InteractionTypes.PASSIVE_TRIGGER || interactiveObjective.GetInteractionType() == InteractionTypes.NPC )
            {
                int tileIndex = -1;
                SpawnPoint spawnPoint = null;

                // cycle from 0 to the max index of spawn points available in the level (in terms of tile indices)
                // we're basically rotating each object in the order we spawn them around the tile indices
                List<int> indicesList = new List<int>();
                foreach( KeyValuePair<int, List<SpawnPoint>> indexToSpawnList in spawnPointsForLayer )
                {
                    indicesList.Add( indexToSpawnList.Key );
                }

                // restart the rotation from the first tile if the objective asks to spawn from the start
                if( interactiveObjective.GetSpawnFromStart() )
                {
                    spawnSpawnPointer = 0;
                }
                // The pointer wraps over the tile keys, so with 3 tiles and 5 objectives the tiles
                // used are keys 0,1,2,0,1 of the list order; an empty layer dictionary makes Count
                // zero and this modulo throws.
                int index = spawnSpawnPointer % indicesList.Count;
                
                // choose the next index in the cyclic ordering
                tileIndex = indicesList[ index ];

                // choose a random spawn point from the array of spawn points at the determined index
                List<SpawnPoint> spawnPoints = spawnPointsForLayer[ tileIndex ];
                if( spawnPoints != null && spawnPoints.Count > 0 )
                {
                    // Random.Range with ints excludes the upper bound, so any point in the list
                    // can be chosen.
                    spawnPoint = spawnPoints[ UnityEngine.Random.Range( 0, spawnPoints.Count ) ];
                }

                // increment the rotator
                spawnSpawnPointer++;

                if( tileIndex >= 0 && spawnPoint != null )
                {
                    // mark the tile as occupied so other types of spawn objects keep clear of it
                    if( !a_OccupiedTileIndices.Contains( tileIndex ) )
                    {
                        a_OccupiedTileIndices.Add( tileIndex );
                    }

                    // determine an id for this unique object
                    int uniqueObjectID = GetNextUniqueID();

                    // generate a position for this interactive object - on this level we want the object
                    // ON THE SPAWN POINT
                    Vector3 position = DetermineSpawnPosition( spawnPoint.transform.position, 0.0f );

                    // add an entry (invalid) for this tile index into the tile interactive spawn data structure in case we need to
                    // delete and respawn this interactive object later
                    TileInteractiveSpawnData spawnData = new TileInteractiveSpawnData();
                    if( m_TileInterativeSpawnData.ContainsKey( tileIndex ) )
                    {
                        spawnData = m_TileInterativeSpawnData[ tileIndex ];
                    }
                    else
                    {
                        m_TileInterativeSpawnData.Add( tileIndex, spawnData );
                    }

                    // spawn this interactive object
                    InteractiveObject spawnObject = SpawnNewInteractiveObject( uniqueObjectID, 
                                                                               interactiveObjective.GetItemTags()[ 0 ], 
                                                                               interactiveObjective.GetItems()[ 0 ].Get3DAsset().Asset3DGameObject, 
                                                                               InteractionTypes.PASSIVE_TRIGGER, 
                                                                               spawnData, 
                                                                               position, 
                                                                               Quaternion.identity );
                    if( spawnObject != null )
                    {
                        // initialise this interactive object
                        InitialiseInteractiveObject( uniqueObjectID, interactiveObjective.GetItemTags()[ 0 ], spawnObject, InteractionTypes.PASSIVE_TRIGGER );

                        // add this spawned object to the quest as an interactive component referencing the quest objective
                        interactiveObjective.AddInteraction( spawnObject );

                        // add the spawn point transform as a spawn point for the quest system
                        interactiveObjective.AddObjectiveTransform( spawnPoint.transform );

                        // despawn the tile at this 'tile index' so the object is stored away and respawned when the tile activates
                        OnTileDespawned( tileIndex );
                    }
                }
                else
                {
                    Debug.LogError( "InteractiveSpawnManager::SetupPassiveSpawners() - invalid tile index or null spawn point!" );
                }
            }
        }
    }
	#endregion
}
