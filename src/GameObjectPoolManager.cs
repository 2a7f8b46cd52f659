/*
 * Keeps a registry of GameObjectPool components and builds each new pool by cloning a template
 * object that carries that component. Awake stores the instance, the template and the parent
 * transform in statics, so the static CreateGameObjectPool and RemoveAndDestroyGameObjectPool
 * depend on Awake having run first. Identifiers are unique across the registry.
 */
using UnityEngine;
using System.Collections.Generic;

// This is a Singleton
public class GameObjectPoolManager : MonoBehaviour
{
	///////////////////
	//
	// VARIABLES
	//
	///////////////////
	
	// SINGLETON CODE
	public static GameObjectPoolManager m_Instance;
	
	/// <summary>
	/// Static copy of m_Prefab so the static creator can clone it; an Awake with no m_Prefab logs
	/// an error and leaves any earlier value in place.
	/// </summary>
	protected static GameObject m_StPrefab = null;
	public GameObject m_Prefab = null;
	
	private static Transform m_Parent = null;
	
	private List<GameObjectPool> m_Pools = new List<GameObjectPool>();
	
	///////////////////
	//
	// FUNCTIONS
	//
	///////////////////
	
	public List<GameObjectPool> GetPools()
	{
		return m_Pools;
	}
	public void AddPool( GameObjectPool a_Pool )
	{
		m_Pools.Add( a_Pool );
	}
	
	void Awake()
	{
		// SINGLETON CODE
		if( m_Instance == null )
		{
			m_Instance = this;
		}
		
		if ( m_Prefab != null )
		{
			m_StPrefab = m_Prefab;
		}
		else
		{
			string _LevelName = Application.loadedLevelName;
			
			if ( string.IsNullOrEmpty( _LevelName ) )
			{
				_LevelName = "Unknown scene!";
			}
			
			Debug.LogError( "[" + _LevelName + "|" + gameObject.name + "]GameObjectPoolManager::Awake() - GameObjectPoolManager prefab is not assigned: this is a bad thing" );
		}
	
		// Set on every Awake, so the latest manager to wake becomes the parent of new pools, even
		// when m_Instance stays with the first.
		m_Parent = transform;
	}
	
	
	// creates an empty pool with the given identifier - the caller inits it with the prefab to clone
	public static GameObjectPool CreateGameObjectPool(	string a_Identifier )
	{
		// A pool whose identifier matches logs a warning and returns null instead of a second pool
		// with the same name.
		foreach ( GameObjectPool _Pool in m_Instance.GetPools() )
		{
			if ( _Pool.GetIdentifier() != null &&
				_Pool.GetIdentifier() == a_Identifier )
			{
				Debug.LogWarning( "GameObjectPoolManager::CreateGameObjectPool() - object pool of type [ " + a_Identifier + " ] already exists: another will NOT be created" );
				
				return null;
			}
		}
		
		// create our GameObject Pool
		GameObject _GoPoolObj = (GameObject)GameObject.Instantiate( m_StPrefab, Vector3.zero, Quaternion.identity );
		
		_GoPoolObj.transform.parent = m_Parent;
		_GoPoolObj.transform.localPosition = Vector3.zero;
		
		_GoPoolObj.name = "GameObjectPool_" + a_Identifier;
		
		// When the template lacks a GameObjectPool this returns null and nothing is registered.
		GameObjectPool _GoPool = _GoPoolObj.GetComponent<GameObjectPool>();
		
		if ( _GoPool != null )
		{
			m_Instance.AddPool( _GoPool );
			_GoPool.SetIdentifier( a_Identifier );
			
			return _GoPool;
		}
		else
		{
			return null;
		}
	}
	

	
	public static void RemoveAndDestroyGameObjectPool( GameObjectPool a_Pool, bool a_DestroyPoolGO = false )
	{
		// find the game object pool
		if ( m_Instance.m_Pools.Contains( a_Pool ) )
		{
			// Pools not in the registry are ignored; a registered pool leaves the list before it
			// destroys its objects and itself.
			m_Instance.m_Pools.Remove( a_Pool );
			
			// destroy object and its stuffs
			a_Pool.DestroyPool( a_DestroyPoolGO );
		}
	}
	
}
