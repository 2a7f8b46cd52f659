/*
 * Holds the tag, archetype and AI controller of one spawned unit. DespawnUnit clears only the
 * controller, so the tag and archetype stay available and SetUnitController can attach a new
 * controller later.
 */
using UnityEngine;

public class UnitSpawnData
{
	private string m_UnitTag;
	private SpawnArchetype m_UnitArchetype;
	private AIController m_AIController;

	public UnitSpawnData()
	{
	}

	public UnitSpawnData(string a_UnitTag, SpawnArchetype a_UnitArchetype, AIController a_AIController)
	{
		m_UnitTag = a_UnitTag;
		m_UnitArchetype = a_UnitArchetype;
		m_AIController = a_AIController;
	}

	public string GetUnitTag()               { return m_UnitTag; }
	public SpawnArchetype GetUnitArchetype() { return m_UnitArchetype; }
	public AIController GetUnitController()  { return m_AIController; }

	public void SetUnitController(AIController a_AIController) { m_AIController = a_AIController; }

	public void DespawnUnit()
	{
		m_AIController = null;
	}
}
