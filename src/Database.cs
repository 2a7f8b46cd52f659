/*
 * Plain data holders: enemy sub-species lists grouped by colour tier plus a boss list, and
 * serializable records of spawn points, player waypoints, and bells or archers tied to a section
 * number.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnWaveSpeciesData
{
  #region Public variables
  public List<DatabaseEnemySubSpecies> m_GreenSpecies;
  public List<DatabaseEnemySubSpecies> m_WhiteSpecies;
  public List<DatabaseEnemySubSpecies> m_YellowSpecies;
  public List<DatabaseEnemySubSpecies> m_OrangeSpecies;
  public List<DatabaseEnemySubSpecies> m_RedSpecies;
  public List<DatabaseEnemySubSpecies> m_BossSpecies;
  #endregion
}


[System.Serializable]
public class SpawnPointArray
{
  public SpawnPoint[] m_SpawnPoints;

  /// <summary>
  /// Reads m_SpawnPoints directly, so it throws if that array was never assigned.
  /// </summary>
  public int Length
  {
    get
    {
      return m_SpawnPoints.Length;
    }
  }
}

[System.Serializable]
public class SectionPlayerPoints
{
  public Transform[] m_PointsToGoTo;
}

[System.Serializable]
public class BellToActivate
{
  public BellBehaviour m_CurrentBell; 
  public float m_Section;
}

[System.Serializable]
public class ArcherToActivate
{
  public GreencloakCombatant m_CurrentArcher;
  public float m_Section;
}
