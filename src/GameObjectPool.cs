///////////////////////////////////////////////////////////
//
//  GameObjectPool.cs
//  - Source class for all GameObjectPools. One of these is created per type of object that
//  needs to be pooled.
//  - This class has been designed in such a way that it should be easy to convert it to other
//  game engines.
//  - The singleton GameObjectPoolManager is responsible for tracking all GameObjectPools in the
//  scene.
//
///////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the clones of one prefab and hands them out by activation state: an inactive entry counts
/// as free, an active one as in use.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
	///////////////////
	//
	// VARIABLES
	//
	///////////////////
	
	protected List<GameObject> m_Pool;
	
	public	GameObject	m_Prefab = null;
	
	public	int	m_MinPoolSize;
	public	int	m_MaxPoolSize;
	
	public	bool	m_BuildPool = false;			// set in editor for object you wish to call init on immediately
	
	public	Transform	m_ParentTransform = null;
	
	protected	int	m_FreeObjectIndex = 0;
	
	protected	string	m_Identifier = null;
	
	protected	bool	m_PopulatedSpawnPool = false;
	
	/// <summary>
	/// When true, the prefab itself is a scene object and becomes the last pool entry, so the pool
	/// never clones more than MinPoolSize-1 copies at build time.
	/// </summary>
	public bool m_IsPrefabInScene = false;			// is the prefab also what's initially in the scene - this information is used for the case when we need to ONLY pool the object from the scene, and never delete it

	///////////////////
	//
	// FUNCTIONS
	//
	///////////////////
	
	public List<GameObject> GetAllObjects(){
		return m_Pool;
	}
	public GameObject GetPrefab(){
		return m_Prefab;
	}
	public string GetIdentifier(){
		return m_Identifier;
	}
	public void SetIdentifier( string a_Identifier ){
		m_Identifier = a_Identifier;
	}
	
	void Awake()
	{
		if ( m_BuildPool == true )
		{	
			// Built with no frame delay, but the body still runs inside a coroutine started from
			// Awake.
			StartCoroutine( PopulateSpawnPool( false ) );
		}
	}
	
	
	public void Init( string a_Identifier, GameObject a_PrefabToClone, bool a_IsPrefabInScene, 
						int a_MinPoolSize, int a_MaxPoolSize, bool a_WithFrameDelay = false )
	{
		StartCoroutine( InitCoroutine( a_Identifier, a_PrefabToClone, a_IsPrefabInScene, a_MinPoolSize, a_MaxPoolSize, a_WithFrameDelay ) );
	}

	
	// coroutine wrapper for initting this pool once it's been created
	public IEnumerator InitCoroutine( string a_Identifier, GameObject a_PrefabToClone, bool a_IsPrefabInScene, int a_MinPoolSize, int a_MaxPoolSize, bool a_WithFrameDelay )
	{
		// spawn prefabs and build pool
		m_Prefab = a_PrefabToClone;
		m_MinPoolSize = a_MinPoolSize;
		m_MaxPoolSize = a_MaxPoolSize;
		
		m_Identifier = a_Identifier;
		
		m_IsPrefabInScene = a_IsPrefabInScene;
		
		if ( a_WithFrameDelay == true )
		{
			// Only the delayed build is awaited, so the caller's coroutine resumes after every
			// clone exists; the undelayed build finishes inside this call anyway.
			yield return StartCoroutine( PopulateSpawnPool( a_WithFrameDelay ) );
		}
		else
		{
			StartCoroutine( PopulateSpawnPool( a_WithFrameDelay ) );
		}
	}

	
	IEnumerator PopulateSpawnPool( bool a_WithFrameDelay )
	{
		// Runs once per pool; with MinPoolSize of 0 or less m_Pool stays null, and DeactivateAll,
		// GetFreeGameObject and DestroyPool then throw.
		if ( m_PopulatedSpawnPool == false &&
			m_MinPoolSize > 0 )
		{
			if ( m_ParentTransform == null )
			{
				m_ParentTransform = transform;
			}
			
			m_Pool = new List<GameObject>();

			int _NumMod = 0;
			if ( m_IsPrefabInScene == true )
			{
				_NumMod = 1;
			}
			
			// Example: MinPoolSize 5 with an in-scene prefab clones 4 and adds the prefab as entry
			// 4, giving 5 entries.
			for ( int i = 0; i < m_MinPoolSize - _NumMod; i++ )
			{
				m_Pool.Add( (GameObject)GameObject.Instantiate( m_Prefab ) );
				// Both branches of this index resolve to the entry just added, because
				// m_Pool.Count-1 is 0 on the first pass.
				m_Pool[i != 0 || _NumMod > 0 ? m_Pool.Count-1 : 0].transform.parent = m_ParentTransform;
				m_Pool[i != 0 || _NumMod > 0 ? m_Pool.Count-1 : 0].transform.localPosition = Vector3.zero;
				// set a more descriptive name
				m_Pool[i != 0 || _NumMod > 0 ? m_Pool.Count-1 : 0].gameObject.name = m_Identifier + "_" + (i != 0 || _NumMod > 0 ? (m_Pool.Count-1) : 0).ToString();
				
				if ( a_WithFrameDelay == true )
				{
					yield return null;
				}
			}
			
			// add our original in-the-scene game object as well - we can't delete it... MUST keep it
			if ( m_IsPrefabInScene == true )
			{
				m_Pool.Add( m_Prefab );
				m_Pool[m_Pool.Count-1].transform.parent = m_ParentTransform;
				m_Pool[m_Pool.Count-1].transform.localPosition = Vector3.zero;
				// set a more descriptive name
				m_Pool[m_Pool.Count-1].gameObject.name = m_Identifier + "_" + (m_Pool.Count-1).ToString();
			}
			
			m_FreeObjectIndex = 0;
			
			m_PopulatedSpawnPool = true;
			
			// Every entry starts inactive, so all of them are free after the build.
			DeactivateAll();
		}
	}
	
	
	IEnumerator DeactivateAfterFrame()
	{
		yield return 0;
		
		DeactivateAll();
	}

	
	public void DeactivateAll()
	{
		foreach ( GameObject go in m_Pool )
		{
			go.gameObject.SetActive( false );
		}
		
		m_FreeObjectIndex = 0;
	}

	
	// this will NEVER instanciate new objects
	public List<GameObject> GetCurrentObjects ()
	{
		List<GameObject> _ReturnList = new List<GameObject>();
		
		if ( m_Pool != null &&
			m_Pool.Count > 0 )
		{
			foreach ( GameObject _GO in m_Pool )
			{
				if ( _GO != null &&
					_GO.activeInHierarchy == true )
				{
					_ReturnList.Add( _GO );
				}
			}
		}
		
		return _ReturnList;
	}
	
	
	public void DeactivateGameObject( GameObject go )
	{
		// Objects not in this pool are left active, but the free index is still rescanned.
		if ( m_Pool.Contains( go ) )
		{
			go.SetActive( false );
		}
		
		// set FreeObjectIndex to the last free game object we can find
		for ( int i = 0; i < m_Pool.Count; i++ )
		{
			if ( m_Pool[i] != null &&
				m_Pool[i].activeInHierarchy == false )
			{
				// Keeps the highest inactive index, not the lowest.
				m_FreeObjectIndex = i;
			}
		}
	}
	
	
	public GameObject GetFreeGameObject ()
	{
		int _Index = -1;
		return GetFreeGameObject( false, out _Index );
	}
	
	public GameObject GetFreeGameObject ( out int a_ReturnedIndex )
	{
		return GetFreeGameObject( false, out a_ReturnedIndex );
	}
	
	
	/// <summary>
	/// With mustReturn true the search is skipped and the entry at the cached index is returned
	/// whether or not it is active.
	/// </summary>
	public GameObject GetFreeGameObject ( bool mustReturn, out int a_ReturnedIndex )
	{
		// Local copy; if it still equals m_FreeObjectIndex after the scan, no free entry was
		// found.
		int _FreeObjectIndex = m_FreeObjectIndex;
		
		// NOTE: we can cache out to m_FreeObjectIndex, because we can always just loop through the game objects
		// to find one that's available - then assign m_FreeObjectIndex to that location
		
		if ( mustReturn == false &&
			m_Pool[_FreeObjectIndex] != null &&
			m_Pool[_FreeObjectIndex].activeInHierarchy == true )
		{
			// Walks the ring once, starting after the cached index. Example: 4 entries and index 2
			// checks 3, 0, 1.
			for ( int i = 1; i < m_Pool.Count; i++ )
			{
				// b) try the next few
				int _CurrentObjectToCheck = ( m_FreeObjectIndex + i ) % m_Pool.Count;
				
				// Entries destroyed from outside are rebuilt in place as inactive clones, which
				// then count as free.
				if ( m_Pool[_CurrentObjectToCheck] == null )
				{
					m_Pool[_CurrentObjectToCheck] = (GameObject)GameObject.Instantiate( m_Prefab );
					m_Pool[_CurrentObjectToCheck].transform.parent = m_ParentTransform;
					m_Pool[_CurrentObjectToCheck].SetActive( false );
					
					// set a more descriptive name
					m_Pool[_CurrentObjectToCheck].gameObject.name = m_Identifier + "_" + _CurrentObjectToCheck.ToString();
				}
				
				if ( m_Pool[_CurrentObjectToCheck] != null &&
					m_Pool[_CurrentObjectToCheck].activeInHierarchy == false )
				{
					_FreeObjectIndex = _CurrentObjectToCheck;
					
					break;
				}
			}
			
			// d) if we found nothing free in the pool, instantiate a new one at the end of the list
			// this will return null if our pool is full
			if ( _FreeObjectIndex == m_FreeObjectIndex )
			{
				// Growth stops at MaxPoolSize; past that the caller gets null and index -1.
				if ( m_Pool.Count < m_MaxPoolSize )
				{
					m_Pool.Add( (GameObject)GameObject.Instantiate( m_Prefab ) );
					m_Pool[m_Pool.Count-1].transform.parent = m_ParentTransform;
					m_Pool[m_Pool.Count-1].SetActive( false );
					
					// set a more descriptive name
					m_Pool[m_Pool.Count-1].gameObject.name = m_Identifier + "_" + (m_Pool.Count-1).ToString();
					
					// set our _FreeObjectIndex to what we just returned
					_FreeObjectIndex = m_Pool.Count-1;
				}
				else
				{					
					a_ReturnedIndex = -1;
					
					Debug.LogWarning( "GameObjectPool::GetFreeGameObject() - maximum number of [ " + m_Prefab.name + " ] are already active" );

					return null;
				}
			}
		}
		
		
		// set our free object index to the next spot in the pool
		m_FreeObjectIndex = ( _FreeObjectIndex + 1 ) % m_Pool.Count;
		
		
		// if that object was null, create a new object!!! this should NEVER happen on the first object in the pool since it gets spawned immediately...
		// all this should never be able to be called unless we exceed pool size
		if ( m_Pool[_FreeObjectIndex] == null )
		{
			m_Pool[_FreeObjectIndex] = (GameObject)GameObject.Instantiate( m_Prefab );
			m_Pool[_FreeObjectIndex].transform.parent = m_ParentTransform;
			m_Pool[_FreeObjectIndex].SetActive( false );
			
			// set a more descriptive name
			m_Pool[_FreeObjectIndex].gameObject.name = m_Identifier + "_" + _FreeObjectIndex.ToString();
		}
		
		// The object is returned inactive; the caller activates it, and until then repeated calls
		// may return the same entry.
		GameObject _objectToReturn = m_Pool[_FreeObjectIndex];
		
		a_ReturnedIndex = _FreeObjectIndex;
		
		// return object
		return _objectToReturn;
	}
	
	
	/// <summary>
	/// Only deactivates; the object stays in the pool to be handed out again.
	/// </summary>
	public void FreeObject( GameObject oldObj )
	{
		oldObj.gameObject.SetActive( false );
	}

	
	// set a_DestroyPoolGO to true if you don't need the GameObjectPool's GameObject for anything else
	public void DestroyPool( bool a_DestroyPoolGO = false )
	{
		// decativate all pool objects
		foreach ( GameObject go in m_Pool )
		{
			if ( go != null )
			{
				go.gameObject.SetActive( false );
			}
		}

		m_FreeObjectIndex = 0;
		
		// delete
		while ( m_Pool.Count > 0 )
		{
			if ( m_Pool[0] != null )
			{
				// Null entries are still removed from the list, so the loop always ends with an
				// empty pool.
				Destroy( m_Pool[0] );
			}
			
			m_Pool.RemoveAt( 0 );
		}
		
		if ( a_DestroyPoolGO == true )
		{
			Destroy( this.gameObject );
		}
		else
		{
			// Only the component goes when a_DestroyPoolGO is false; the host GameObject stays.
			Destroy( this );
		}
	}
	
}
