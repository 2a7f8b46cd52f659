using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// This class manages all the enemies within the dungeon:
/// The enemies are organised into pools (which can be refreshed at runtime as tiles are spawned) - see
///  InstantiateEnemyPool & GetAvailableEnemy
/// </summary>
public class EnemyManager : MonoBehaviour 
{
	/// <summary>
	/// Event that is triggered when an enemy dies - used primarily for unlocking doors/writing to mission info UI
	/// </summary>
	public static event Action<string, AIController> EnemyDefeated;
	
	// Event that is triggered when an enemy starts dying/ is killed
	public static event Action<string, AIController> EnemyStartedDeath;
	
    /// <summary>
    /// Refreshed roughly every 1.11 seconds by ActiveEnemiesCount, so readers see a value up to one
    /// period old.
    /// </summary>
    public static int m_ActiveEnemiesCount;
    /// <summary>
    /// True only when exactly one active enemy is in view of the main camera.
    /// </summary>
    public static bool m_isOnlyOneEnemyVisible;
    
	private Dictionary<string, GameObjectPool> m_EnemyPrefabPools = new Dictionary<string, GameObjectPool>();
    private Dictionary<string, List<AIController>> m_EnemyAIControllers = new Dictionary<string, List<AIController>>();

    public Dictionary<string, List<AIController>> GetEnemyAIControllers()
    {
        return m_EnemyAIControllers;
    }


    #region Unity extended methods	
    public void Awake() 
	{
		// Only the first instance subscribes and becomes the singleton; later copies destroy their
		// whole GameObject.
		if( m_Instance == null) 
		{
            DungeonManager.DestroyingDungeon += OnDungeonDestroyed;
            DungeonManager.AboutToLoadRoom += OnDungeonDestroyed;
            QuestManager.CleanUpQuestSystems += OnDungeonDestroyed;
            
            m_Instance = this;
            
            StartCoroutine( ActiveEnemiesCount() );
		}
        else
        {
            Destroy( gameObject);
        
        }
	}
	// Called when AIController reports its death
	public void UnitDied( AIController deadAI)
	{
		if( deadAI != null)
		{
			EnemyDefeatedEvent( deadAI.GetUnitTag(), deadAI);
		}
		else
		{
			Debug.LogWarning("EnemyManager::UnitDied() - a unit has died but the EnemyDefeatedEvent cannot be called: no AIController component on defeated unit");
		}
	}

	// call the event
	private static void EnemyDefeatedEvent( string a_EnemyTag, AIController a_DeadAI)
	{
		if ( EnemyDefeated != null)
		{
			EnemyDefeated( a_EnemyTag, a_DeadAI);
		}
	}

    public void OnDungeonDestroyed()
    {
        CleanUpEnemyManager();
    }
	
	// Called when AIController reports its start of death
	public void UnitStartDeath( AIController deadAI)
	{
		if( deadAI != null)
		{
			EnemyStartedDefeatEvent( deadAI.GetUnitTag(), deadAI);
		}
		else
		{
			Debug.LogWarning("EnemyManager::UnitStartDeath() - a unit has died but the EnemyStartedDeath cannot be called: no AIController component on defeated unit");
		}
	}

	// call the event
	private static void EnemyStartedDefeatEvent( string a_SubSpeciesTag, AIController a_DeadAI)
	{
		if ( EnemyStartedDeath != null)
		{
			EnemyStartedDeath( a_SubSpeciesTag, a_DeadAI);
		}
	}
	// call this to destroy the existing pools in the EnemyManager
	public void CleanUpEnemyManager( bool a_DestroyPoolGO = false)
	{
		m_EnemyAIControllers = new Dictionary<string, List<AIController>>();

        // Keys are copied first because DestroyPool removes entries, and the dictionary cannot be
        // changed while it is enumerated.
        List<string> _keys = new List<string>();
        foreach ( KeyValuePair<string, GameObjectPool> _Pool in m_EnemyPrefabPools)
        {
            _keys.Add(_Pool.Key);
        }
        
        foreach ( string _Key in _keys)
        {
            DestroyPool( _Key, a_DestroyPoolGO);
        }
        
        m_EnemyPrefabPools = new Dictionary<string, GameObjectPool>();
	}

    protected IEnumerator ActiveEnemiesCount()
    {
        while ( enabled)
        {
            yield return new WaitForSeconds( 1.11f);
            
            // Reset each tick, so the fields are briefly zero and false until the loop finishes
            // counting.
            m_ActiveEnemiesCount = 0;
            m_isOnlyOneEnemyVisible = false;
            int visibleEnemiesCount = 0;

            foreach (KeyValuePair<string, GameObjectPool> _Pool in m_EnemyPrefabPools)
            {
                foreach (GameObject _AIController in _Pool.Value.GetAllObjects())
                {
                    if (_AIController != null && _AIController.activeSelf)
                    {
                        m_ActiveEnemiesCount++;
                        
                        // Visibility stops being counted at 2, because only the "exactly one" case
                        // is needed.
                        if (visibleEnemiesCount < 2 && ClassExtensions.CanSeePoint(Camera.main, _AIController.transform.position))
                        {
                            visibleEnemiesCount++;
                        }
                    }
                }
            }

            if (visibleEnemiesCount == 1)
            {
                m_isOnlyOneEnemyVisible = true;
            }
        }
    }
    #endregion 

    /// <summary>
	/// Instantiates the enemy pool - creates the game object pool and fills it with enemies
	/// </summary>
	/// <param name="a_EnemyGameObject">Where the InstantiatedEnemyPrefab will be created</param>
	/// <param name="a_IsPrefabInScene">Is there a prefab for this object in the scene?</param>
	/// <param name="a_Enemy">A_ enemy.</param>
	/// <param name="a_SizeMin">The minimum size of the pool</param>
	/// <param name="a_SizeMax">The maximum size of the pool .</param>
    public void InstantiateSubSpeciesPool(DatabaseEnemySubSpecies a_Enemy, GameObject a_EnemyGameObject, bool a_IsPrefabInScene, int a_SizeMin = 5, int a_SizeMax = 10, bool a_WithFrameDelay = false) 
	{
        StartCoroutine(InstantiateSubSpeciesPoolCoroutine(a_Enemy, a_EnemyGameObject, a_IsPrefabInScene, a_SizeMin, a_SizeMax, a_WithFrameDelay));
    }
    
	#region Get enemies out of pools
	
	public IEnumerator InstantiateSubSpeciesPoolCoroutine(DatabaseEnemySubSpecies a_Enemy, GameObject a_EnemyGameObject, bool a_IsPrefabInScene, int a_SizeMin, int a_SizeMax, bool a_WithFrameDelay)
    {
        GameObjectPool _NewPool = GameObjectPoolManager.CreateGameObjectPool( a_Enemy.m_SubSpeciesName);
        string _EnemyID = a_Enemy.m_SubSpeciesName;
        GameObject _InstantiatedEnemy = a_EnemyGameObject;
        // A minimum of zero or below becomes 1, so a pool always starts with at least one enemy.
        int _PoolSizeMin = a_SizeMin > 0 ? a_SizeMin : 1;
        int _PoolSizeMax = a_SizeMax;
        if ( _NewPool != null)
        {
            if ( _InstantiatedEnemy != null)
            {
                if ( a_WithFrameDelay)
                {
                    yield return StartCoroutine( _NewPool.InitCoroutine( _EnemyID, _InstantiatedEnemy, a_IsPrefabInScene, _PoolSizeMin, _PoolSizeMax, a_WithFrameDelay));
                }
                else
                {
                    // Without a frame delay, init is not awaited, so the pool may not be fully
                    // filled when its objects are listed below.
                    StartCoroutine( _NewPool.InitCoroutine( _EnemyID, _InstantiatedEnemy, a_IsPrefabInScene, _PoolSizeMin, _PoolSizeMax, a_WithFrameDelay));
                }

                // A duplicate name keeps the existing pool, and the newly created one is not
                // registered here.
                if ( ! AddPool( _NewPool, _EnemyID ) )
                {
                    Debug.LogWarning("EnemyManager::InstantiateEnemyPool() - cannot add new GameObjectPool to m_EnemyPrefabPools as it already exists");
                }
                else
                {
                    if( !m_EnemyAIControllers.ContainsKey( a_Enemy.m_SubSpeciesName))
                    {
                        List<AIController> _TempList = new List<AIController>();
                        m_EnemyAIControllers.Add( a_Enemy.m_SubSpeciesName, _TempList);
                    }
                    // The controller list order follows the pool's object order, and
                    // GetAvailableEnemyOfType relies on this to index by pool index.
                    foreach ( GameObject _EnemyPrefab in _NewPool.GetAllObjects())
                    {
                        AIController _TempAIController = _EnemyPrefab.GetComponent<AIController>();
                        if ( _TempAIController != null)
                        {
                            _TempAIController.SetUnitTag( a_Enemy.m_SubSpeciesName);
                            m_EnemyAIControllers[a_Enemy.m_SubSpeciesName].Add( _TempAIController);

                            if ( ! Helper.InMultiplayerScene( Helper.MultiPlayer.GAMEPLAY_AI))
                            {
                                // Outside multiplayer AI scenes, every pooled enemy is given
                                // the enemy allegiance.
                                _TempAIController.GetCombatant().m_Allegiance = Allegiance.ENEMY;
                            }

                            // This in ok, as MultiplayerPhotonManager is destroyed whenever new dungeon is generated so no need to remove combatant from it
                            if ( Helper.InMultiplayerScene( Helper.MultiPlayer.GLOBAL))
                            {
                                //save to the list
                                MultiplayerPhotonManager.Instance.AddNetworkedCombatant( _TempAIController.GetCombatant());
                            }
                        }

                        EnemyDatabaseManager _DBMan = _EnemyPrefab.GetComponent<EnemyDatabaseManager>();
                        if ( _DBMan != null)
                        {
                            _DBMan.Init( a_Enemy);
                        }
                    }   
                }
            }
            else
            {
                Debug.LogError("EnemyManager::InstantiateEnemyPool() - unable to instantiate GameObjectPool: cannot find the enemy prefab: [ " + a_Enemy.m_SubSpeciesName + " ]");
            }
        }
        else
        {
            Debug.LogWarning("EnemyManager::InstantiateEnemyPool() - unable to instantiate GameObjectPool: a pool of type [ " + a_Enemy.m_SubSpeciesName + " ] already exists");
        }
    }      
	
	public GameObjectPool GetEnemyPrefabPool( string a_EnemyTag)
	{
        if (!m_EnemyPrefabPools.ContainsKey(a_EnemyTag))
        {
            Debug.LogError( "EnemyManager::GetEnemyPrefabPool() - unable to find initialised GameObjectPool of type [ " + a_EnemyTag + " ]: try creating one first");
            return null;
        }
        return m_EnemyPrefabPools[a_EnemyTag];
	}
	#endregion

	#region Helper methods
	/// <summary>
	/// Adds the pool to this object
	/// </summary>
	/// <param name="a_Pool">The GameObject pool to be added</param>
	/// <param name="a_Identifier">The pool identifier/name</param>
	/// <returns></returns>
	public bool AddPool( GameObjectPool a_Pool, string a_Identifier)
	{
		if( m_EnemyPrefabPools.ContainsKey( a_Identifier))
		{
			return false;
		}
		m_EnemyPrefabPools.Add( a_Identifier, a_Pool);
		return true;
	}
	
	
	public bool ReassignPoolID( GameObjectPool a_Pool, string a_OldIdentifier, string a_NewIdentifier)
	{
		if( m_EnemyPrefabPools.ContainsKey( a_NewIdentifier) || ! m_EnemyPrefabPools.ContainsKey( a_OldIdentifier))
		{
			return false;
		}
		m_EnemyPrefabPools.Remove( a_OldIdentifier);
		m_EnemyPrefabPools.Add( a_NewIdentifier, a_Pool);
		m_EnemyAIControllers[a_NewIdentifier] = GetEnemiesOfType( a_OldIdentifier);
		m_EnemyAIControllers.Remove( a_OldIdentifier);
		return true;	
	}
	
	public void DestroyPool( string a_Identifier, bool a_DestroyPoolGO = false)
	{
		if( m_EnemyPrefabPools.ContainsKey( a_Identifier))
		{
			GameObjectPoolManager.RemoveAndDestroyGameObjectPool( m_EnemyPrefabPools[a_Identifier], a_DestroyPoolGO);
			m_EnemyPrefabPools.Remove( a_Identifier);
		}
	}
    
    /// <summary>
    /// Finds the enemies of type enemy type in this object. Useful later when wanting to facilitate enemy types for difficulty rating, etc
    /// </summary>
    /// <returns>The enemies for index.</returns>
    /// <param name="a_Tag">Unit tag</param>
	public List<AIController> GetEnemiesOfType( string a_Tag)
	{
        // return our list for the tag if it exists and add it if it doesn't
        if( m_EnemyAIControllers.ContainsKey( a_Tag))
        {
            return m_EnemyAIControllers[a_Tag];
        }
        List<AIController> _UnitList = new List<AIController>();
        m_EnemyAIControllers.Add( a_Tag, _UnitList);
        return _UnitList;
	}


	/// <summary>
	/// Finds and initialises the AvailableEnemy of type a_Tag
	/// </summary>
	/// <returns>The AIController of the available enemy</returns>
	/// <param name="a_Tag">Unit tag associated with subspecies</param>
	public AIController GetAvailableEnemyOfType( string a_Tag)
	{
		GameObjectPool _PrefabPool = GetEnemyPrefabPool( a_Tag);
		if( _PrefabPool != null)
		{
			GameObject _Enemy;
			
			int _Index = -1;
			_Enemy = _PrefabPool.GetFreeGameObject( out _Index);
			
			if( _Index >= 0 )
			{
				
				// The pool index and the controller list index are expected to match one to one.
				if( _Index < m_EnemyAIControllers[a_Tag].Count)
				{
					return m_EnemyAIControllers[a_Tag][_Index];
				}
				else if( _Index == m_EnemyAIControllers[a_Tag].Count) // we should be 1 value above where our AIControllers should be if we just extended our pool
				{
					AIController _NewAI = _Enemy.GetComponent<AIController>();
					if( _NewAI != null)
					{
						// Index 0 with an empty list is not added here and falls through to return
						// null.
						if( _Index > 0)
						{
							m_EnemyAIControllers[a_Tag].Add( _NewAI);
							return _NewAI;
						}
					}
					else
					{
						Debug.LogError("EnemyManager::GetAvailableEnemyOfType() - cannot find AIController component on enemy object: [ " + a_Tag + " ]");
					}
				}
				else // skipped a value!!! (we will be out of sync)
				{
					Debug.LogError("EnemyManager::GetAvailableEnemyOfType() - enemy data arrays out of synch: this is a bad thing");
				}
			}
		}
		else
		{
			Debug.LogError("EnemyManager::GetAvailableEnemyOfType() - cannot find specified enemy pool for [ " + a_Tag + " ]: check that the tags and prefabs are correct");
		}
		Debug.LogWarning("EnemyManager::GetAvailableEnemyOfType() - cannot find available enemy of type: [ " + a_Tag + " ]");
		return null;
	}

    /// <summary>
    /// Despawn the enemy from the scene (sets as inactive)
    /// </summary>
    /// <param name="a_UnitTag">Unit tag</param>
    /// <param name="a_AIController">AI controller</param>
    public void DespawnEnemy(string a_UnitTag, AIController a_AIController)
    {
        if ( m_EnemyAIControllers.ContainsKey(a_UnitTag))
        {
            foreach (AIController _AIController in m_EnemyAIControllers[a_UnitTag])
            {
                // Reference comparison; an enemy not in the tag's list is ignored silently.
                if (_AIController == a_AIController)
                {
                    if ( ! TryDespawnInvisibleEnemy(_AIController))
                    {
                        // While the enemy stays on screen, the check is repeated every second
                        // until it is off screen, so enemies never vanish in view.
                        StartCoroutine( RetryDespawnCoroutine( _AIController, 1f));
                    }
                    break;
                }
            }
        }
    }

    private bool TryDespawnInvisibleEnemy(AIController a_AIController)
    {
        // Visibility is tested against the world GUI camera's view of the body mesh, not against
        // the main camera.
        if ( ! ClassExtensions.CanSeeRenderer( ScriptReferenceConnector.Get3DWorldGUICamera(), a_AIController.GetAIManager().m_BodyMesh))
        
        {
            a_AIController.DeactivateAI();

            // also turns off the combatant script which will also have a smoke puff on it, turn it off
            if ( a_AIController.GetAIManager().m_Combatant.m_GameObject != null)
            {
                a_AIController.GetAIManager().m_Combatant.m_GameObject.SetActive( false);
            }
            return true;
        }

        return false;
    }
    private IEnumerator RetryDespawnCoroutine(AIController a_AIController, float a_CheckEverySeconds = 1.0f)
    {
        do
        {
            yield return new WaitForSeconds( a_CheckEverySeconds);
        }
        while ( ! TryDespawnInvisibleEnemy( a_AIController));
    }
	#endregion // Helper methods

	public static EnemyManager m_Instance = null;
}
