using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug helper that recolours every BileManager under this enemy when m_eArchetype is changed, and
/// only once per change.
/// </summary>
public class EnemyDebugUtility : MonoBehaviour
{
	// ========== PUBLIC VARIABLES ==========

	// Enemy's SpawnArchetype (for species-specific debugging)
	public SpawnArchetype m_eArchetype;

	// ========== PRIVATE VARIABLES ==========

	// Stores the previous value of m_eArchetype, to determine when that variable changes (Update() depends on it)
	private SpawnArchetype	m_eLastArchetype;

	// Enemy's component BileManagers (there could be several)
	List<BileManager> m_listBileMgrs;





	// ========== INIT ==========

	void Start()
	{
		// Both start at SA_MAX, so Update does nothing until m_eArchetype is changed away from
		// SA_MAX, typically from the inspector.
		m_eLastArchetype = m_eArchetype = SpawnArchetype.SA_MAX;
	}

	// ========== PopulateBileManagers() ==========

	private void PopulateBileManagers()
	{
		// Cleared first so a search that finds no BileManagers leaves the list null, and Update
		// then skips recolouring.
		m_listBileMgrs = null;

		// Searches this object and its children, so an enemy with several bile parts gets every
		// one recoloured.
		BileManager[] bileManagers = gameObject.GetComponentsInChildren<BileManager>();
		if (bileManagers == null) return;
		if (bileManagers.Length < 1) return;

		// Allocate new list
		m_listBileMgrs = new List<BileManager>();

		// Bleh, iterate through the array using an index...
		for (int i=0; i<bileManagers.Length; ++i)
		{
			BileManager bileManager = bileManagers[i];
			if (bileManager == null) continue;

			// Add to list
			m_listBileMgrs.Add(bileManager);
		}
	}



	// ========== UPDATE ==========

	void Update()
	{
		// If local variables correspond to public variables, all is well. Exit out.
		if (m_eArchetype == m_eLastArchetype) return;


		// Synchronize local and public variables
		m_eLastArchetype = m_eArchetype;

		// Populate local variables
		PopulateBileManagers();
		// Null means no BileManager was found; the archetype still counts as synced, so no search
		// is retried until it changes again.
		if (m_listBileMgrs == null) return;


		// **** Adjust and synch each BileManager's color ****
		foreach (BileManager bileMgr in m_listBileMgrs)
		{
			if (bileMgr == null) continue;

			// The list is rebuilt on every change, so BileManagers added since the last change are
			// picked up too.
			bileMgr.SetColorByArchetype(m_eArchetype);
		}
	}
}
