/*
 * Spawns one of three brush prefabs under a parent transform when the scene starts, choosing it by
 * which brush items the player's inventory holds.
 */
using UnityEngine;

public class BrushMaterialChanger : MonoBehaviour
{
    public GameObject m_Brush1;
    public GameObject m_Brush2;
    public GameObject m_Brush3;
    public Transform m_ParentTransform;

	// Use this for initialization
	void Start() 
    {
	    // Checked from highest tier down, so AnimalBrush03 wins over AnimalBrush02. Owning neither
	    // falls back to the first brush.
	    if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalBrush03") > 0)
        {
            GameObject newAgent = (GameObject)Instantiate(m_Brush3, Vector3.zero, Quaternion.identity);
            newAgent.transform.parent = m_ParentTransform;
            newAgent.transform.localPosition = Vector3.zero;
            newAgent.transform.localRotation = Quaternion.identity;
            // Both upgraded tiers are scaled to 1.25, while the base brush keeps unit scale. Each
            // clone is zeroed in local position and rotation after parenting, so it sits exactly
            // on the parent.
            newAgent.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        }
        else if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalBrush02") > 0)
        {
            GameObject newAgent = (GameObject) Instantiate(m_Brush2, Vector3.zero, Quaternion.identity);
            newAgent.transform.parent = m_ParentTransform;
            newAgent.transform.localPosition = Vector3.zero;
            newAgent.transform.localRotation = Quaternion.identity;
            newAgent.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        }
        else
        {
            GameObject newAgent = (GameObject)Instantiate(m_Brush1, Vector3.zero, Quaternion.identity);
            newAgent.transform.parent = m_ParentTransform;
            newAgent.transform.localPosition = Vector3.zero;
            newAgent.transform.localRotation = Quaternion.identity;
            newAgent.transform.localScale = Vector3.one;
        }
	}
}
