/*
 * Stores a tile ID and an array of spawn points, read back whole or by index.
 */
using UnityEngine;

public class TileSpawnPointData : MonoBehaviour {

    public SpawnPoint[] m_SpawnPoints;

    private int m_TileID;

    public int TileID { get { return m_TileID; } set { m_TileID = value; } }

    public void PopulateSpawnPointList()
    {
        // Gathers active SpawnPoint objects from the whole scene, not only this object's children.
        m_SpawnPoints = (SpawnPoint[])FindObjectsOfType(typeof(SpawnPoint));
    }

    public SpawnPoint[] GetSpawnPointList()
    {
        return m_SpawnPoints;
    }

    public SpawnPoint GetSpawnPoint( int a_SpawnPointIndex)
    {
        return m_SpawnPoints[a_SpawnPointIndex];
    }
}
