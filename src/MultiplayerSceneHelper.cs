using UnityEngine;

public class MultiplayerSceneHelper : MonoBehaviour { 

	/// <summary>
	/// Gets the singleton instance of the manager class.
	/// </summary>
	private static MultiplayerSceneHelper m_Instance;
	/// <summary>
	/// Lazily found with FindObjectOfType and cached; returns null if no instance is in the scene.
	/// </summary>
	public static MultiplayerSceneHelper Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(MultiplayerSceneHelper)) as MultiplayerSceneHelper;
			}
			return m_Instance;
		}
	}

    public scrFollower_TransformOffset m_CameraFollowTransform;
    public MultiplayerPlayerCharacter m_NetworkPlayerToClone;

    //In the courtyard scene, this is the location of spawn points that will be randomly chosen by the host.
    //In the other game scenes, these are the starting locations of the players.
    public Transform[] m_PlayerSpawnPositions;

    /// <summary>
    /// With no spawn points set, this object's own transform is returned. In the courtyard the
    /// player index is ignored and a point is picked with Unity's Random, so peers need not agree;
    /// elsewhere the index wraps, e.g. index 5 with 4 points gives point 1.
    /// </summary>
    public Transform GetPlayerSpawnPosition(int a_PlayerIndex)
    {
        if (m_PlayerSpawnPositions == null || m_PlayerSpawnPositions.Length == 0)
            return transform;

        if (Helper.InCourtyardScene())
            return m_PlayerSpawnPositions[Random.Range(0, m_PlayerSpawnPositions.Length)];
        else
            return m_PlayerSpawnPositions[a_PlayerIndex%m_PlayerSpawnPositions.Length];
    }

}
