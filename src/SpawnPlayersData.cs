/*
 * Bundles a spawn position, a Photon view ID and an owner, all set together by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class SpawnPlayersData
{

	public Vector3 m_Position;
	public int m_PhotonViewID;
	public PhotonPlayer m_Owner;

	public SpawnPlayersData(Vector3 a_Position, int a_PhotonViewID, PhotonPlayer a_Owner)
	{
		m_Position = a_Position;
		m_PhotonViewID = a_PhotonViewID;
		m_Owner = a_Owner;
	}

}
