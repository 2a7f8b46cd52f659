/*
 * Spawns one of three ball prefabs under a parent transform when the scene starts, choosing the
 * prefab by which animal toy items the player's inventory holds. It can also make the spawned ball
 * track another transform.
 */
using UnityEngine;

public class BallMaterialChanger : MonoBehaviour 
{
	public GameObject m_BallMat1;
	public GameObject m_BallMat2;
    public GameObject m_BallMat3;
	public Transform m_parentTransform;
    public Transform m_TransformToFollow;
	
	void Start () 
	{
        GameObject clone;
        
        // Tiers are checked from highest down, so owning AnimalToy03 wins even if AnimalToy02 is
        // also held. Owning neither falls back to the first prefab.
        if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalToy03") > 0)
		{
            clone = (GameObject)Instantiate(m_BallMat3, Vector3.zero, Quaternion.identity);
			clone.transform.parent = m_parentTransform;	
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localRotation = Quaternion.identity;
			// Only the top-tier ball is enlarged to 2.5; the other two keep unit scale.
			clone.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
		}
		else if (PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalToy02") > 0)
		{
            clone = (GameObject)Instantiate(m_BallMat2, Vector3.zero, Quaternion.identity);
			clone.transform.parent = m_parentTransform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localRotation = Quaternion.identity;
            clone.transform.localScale = Vector3.one;
		}
		else
		{
            clone = (GameObject)Instantiate(m_BallMat1, Vector3.zero, Quaternion.identity);
			clone.transform.parent = m_parentTransform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localRotation = Quaternion.identity;
			clone.transform.localScale = Vector3.one;
		}

        // The follower goes on the clone, not on this object. It is switched to fixed-step updates
        // before its target is set.
        if(m_TransformToFollow != null)
        {
            scrFollower_Transform follower = clone.AddComponent<scrFollower_Transform>();
            follower.m_UseFixedUpdate = true;
            follower.SetTarget(m_TransformToFollow);
        }
	}

}
