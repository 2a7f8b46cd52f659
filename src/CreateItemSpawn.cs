using UnityEngine;
using com.BelteMex.SpiritAnimals.AddOnGames.Multiplayer.MiniGames.FindTheGoldenBeast;

/// <summary>
/// this is a temporary script to prefab clone an item spawn
/// </summary>
public class CreateItemSpawn : MonoBehaviour
{
    public GameObject m_ItemSpawnPrefab;
    public Transform m_PlayerTransform;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
