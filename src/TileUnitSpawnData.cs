/*
 * Per-tile record of spawned AI units, with an active flag, an initial-spawn flag and the time of
 * the last wave. Despawning clears each unit's controller but keeps the entries, and removing the
 * last unit resets the whole tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileUnitSpawnData
{
	private bool m_TileUnitsActive;
	private bool m_IsInitialSpawn;
	private float m_TimeLastNewWaveSpawned;

	private List<UnitSpawnData> m_UnitSpawnData;

	public TileUnitSpawnData()
	{
		m_UnitSpawnData = new List<UnitSpawnData>();
	}

	public bool GetTileUnitsActive()              { return m_TileUnitsActive; }
	public bool GetIsInitialSpawn()               { return m_IsInitialSpawn; }
	public float GetTimeLastNewWaveSpawned()      { return m_TimeLastNewWaveSpawned; }
	public List<UnitSpawnData> GetUnitSpawnData() { return m_UnitSpawnData; }

	public void SetTileUnitsActive(bool a_SetActive)  { m_TileUnitsActive = a_SetActive; }

	/// <summary>
	/// The initial-spawn flag is set only here and cleared only by ResetTileUnitData.
	/// </summary>
	public void InitialiseSpawnData()
	{
		m_IsInitialSpawn = true;
	}

	public void ResetSpawnTimer()
	{
		m_TimeLastNewWaveSpawned = scrTimeKeeper.Instance.f_time; // reset the spawn timer
	}

	public void AddNewSpawnedUnitData(string a_UnitTag, SpawnArchetype a_Archetype, AIController a_AIController)
	{
		m_UnitSpawnData.Add(new UnitSpawnData(a_UnitTag, a_Archetype, a_AIController));
	}

	public void DespawnTileUnitData()
	{
		foreach (UnitSpawnData unitSpawnData in m_UnitSpawnData)
		{
			unitSpawnData.DespawnUnit();
		}
		
		m_TileUnitsActive = false;
	}

	public void ResetTileUnitData()
	{
		m_UnitSpawnData.Clear();
		m_TileUnitsActive = false;
		m_IsInitialSpawn = false;
	}

	public bool RemoveDeadUnit(AIController a_DeadUnit)
	{
		bool unitFound = false;
		for (int i = 0; i < m_UnitSpawnData.Count; i++)
		{
			if (m_UnitSpawnData[ i ].GetUnitController() == a_DeadUnit)
			{
				m_UnitSpawnData.RemoveAt(i);
				unitFound = true;
				break;
			}
		}
		// This check runs even when the unit was not found, so a call on an empty list also clears
		// both flags; the wave time is kept.
		if (m_UnitSpawnData.Count == 0)
		{
			ResetTileUnitData();
		}

		return unitFound;
	}
}
