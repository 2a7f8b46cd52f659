/*
 * Per-tile record of spawned interactive objects, where each entry holds an ID, a tag, the object,
 * an interaction type and a pose. Objects are added once, detached on despawn while their entries
 * stay, then matched back by ID when respawned. Entries are removed when their object is activated
 * or when the tile is reset. A spawn timestamp and an active flag are kept alongside for callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileInteractiveSpawnData
{
	private bool m_TileInteractiveObjectsActive;
	/// <summary>
	/// Set from scrTimeKeeper's f_time by ResetSpawnTimer, or set directly by InitSpawnTimer.
	/// </summary>
	private float m_TimeLastNewInteractiveObjectSpawned;

	private List<InteractiveSpawnData> m_InteractiveSpawnData;

	public TileInteractiveSpawnData()
	{
		m_InteractiveSpawnData = new List<InteractiveSpawnData>();
	}

	public bool GetTileInteractiveObjectsActive()               { return m_TileInteractiveObjectsActive; }
	public float GetTimeLastNewInteractiveObjectSpawned()       { return m_TimeLastNewInteractiveObjectSpawned; }
	/// <summary>
	/// Returns the live list, so a caller's changes affect this tile.
	/// </summary>
	public List<InteractiveSpawnData> GetInteractiveSpawnData() { return m_InteractiveSpawnData; }

	public List<InteractiveObject> GetAllInteractiveObjects()
	{
		// Despawned entries contribute null, so the result has one item per entry and may hold
		// nulls.
		List<InteractiveObject> interactiveObjects = new List<InteractiveObject>();
		foreach (InteractiveSpawnData interactiveSpawnData in m_InteractiveSpawnData)
		{
			interactiveObjects.Add(interactiveSpawnData.GetInteractiveObject());
		}

		return interactiveObjects;
	}

	public void SetTileInteractiveObjectsActive(bool a_SetActive)  { m_TileInteractiveObjectsActive = a_SetActive; }

	public void ResetSpawnTimer()
	{
		m_TimeLastNewInteractiveObjectSpawned = scrTimeKeeper.Instance.f_time; // reset the spawn timer
	}

	public void InitSpawnTimer(float a_InitialTime)
	{
		m_TimeLastNewInteractiveObjectSpawned = a_InitialTime;
	}

	public bool AddNewSpawnedInteractiveObjectData(int a_ID, string a_InteractiveObjectTag, InteractiveObject a_InteractiveObject, InteractionTypes a_InteractionType, Vector3 a_Position, Quaternion a_Orientation)
	{
		bool addedSpawnData = false;

		// check if unit object already exists and has been added
		foreach (InteractiveSpawnData interactiveSpawnData in m_InteractiveSpawnData)
		{
			// Objects are compared as references; a duplicate is logged and false is returned
			// without adding it.
			if (interactiveSpawnData.GetInteractiveObject() == a_InteractiveObject)
			{
				Debug.LogWarning("TileInteractiveSpawnData::AddNewSpawnedInteractiveObjectData() - [ " + a_InteractiveObject.gameObject.name + " ] already exists for this tile");
				return addedSpawnData;
			}
		}

		m_InteractiveSpawnData.Add(new InteractiveSpawnData(a_ID, a_InteractiveObjectTag, a_InteractiveObject, a_InteractionType, a_Position, a_Orientation));
		addedSpawnData = true;

		return addedSpawnData;
	}

	public bool RepopulateSpawnInteractiveObjectData(int a_ID, InteractiveObject a_InteractiveObject)
	{
		bool repopulateSuccessful = false;
		
		foreach (InteractiveSpawnData interactiveSpawnData in m_InteractiveSpawnData)
		{
			// Only the first entry with this ID is updated; false means no entry has the ID.
			if (interactiveSpawnData.GetInteractiveObjectID() == a_ID)
			{
				// reinit the object with the current
				interactiveSpawnData.SetInteractiveObject(a_InteractiveObject);
				Debug.Log("TileInteractiveSpawnData::RepopulateSpawnInteractiveObjectData() - repopulating InteractiveObject [ " + a_InteractiveObject.gameObject.name + " ]");
				repopulateSuccessful = true;
				break;
			}
		}

		return repopulateSuccessful;
	}

	public void DespawnTileUnitData()
	{
		foreach (InteractiveSpawnData interactiveSpawnData in m_InteractiveSpawnData)
		{
			// Entries are kept with their object cleared, so RepopulateSpawnInteractiveObjectData
			// can attach respawned objects by ID.
			interactiveSpawnData.SetInteractiveObject(null);
		}
		
		m_TileInteractiveObjectsActive = false;
	}

	public void ResetTileInteractiveObjectData()
	{
		// Unlike DespawnTileUnitData, this drops the entries entirely; the spawn time is left
		// unchanged.
		m_InteractiveSpawnData.Clear();
		m_TileInteractiveObjectsActive = false;
	}

	public bool RemoveActivatedObject(InteractiveObject a_ActivatedObject)
	{
		bool objectFound = false;
		for (int i = 0; i < m_InteractiveSpawnData.Count; i++)
		{
			if (m_InteractiveSpawnData[ i ].GetInteractiveObject() == a_ActivatedObject)
			{
				// Only the first match is removed; breaking out right away also keeps the loop
				// from skipping the element that shifts into index i.
				m_InteractiveSpawnData.RemoveAt(i);
				objectFound = true;
				break;
			}
		}
		return objectFound;
	}

	/// <summary>
	/// Returns the first entry whose tag matches, whether or not its object is set; if none
	/// matches, it logs a warning and returns null.
	/// </summary>
	public InteractiveSpawnData GetVacantObjectType(string a_ObjectTag)
	{
		foreach (InteractiveSpawnData interactiveSpwanData in m_InteractiveSpawnData)
		{
			if (interactiveSpwanData.GetInteractiveObjectTag() == a_ObjectTag)
			{
				return interactiveSpwanData;
			}
		}

		Debug.LogWarning("TileInteractiveSpawnData::GetIndexOfVacantObjectType() - failed to find vacant object of type [ " + a_ObjectTag + " ]");
		return null;
	}
}
