/*
 * Controls food and water bowl visuals. It swaps full and empty bowl objects, and sets both trough
 * and bucket renderers to the material tier that matches the food dish items the player owns.
 */
using UnityEngine;

public class FoodManager : MonoBehaviour
{
	public GameObject m_FoodBowlFull;
	public GameObject m_FoodBowlEmpty;
	
	public GameObject m_WaterBowlFull;
	public GameObject m_WaterBowlEmpty;

	public Material m_FoodBowl_MatL1;
	public Material m_FoodBowl_MatL2;
	public Material m_FoodBowl_MatL3;
	
	public Material m_WaterBowl_MatL1;
	public Material m_WaterBowl_MatL2;
    public Material m_WaterBowl_MatL3;

    public Renderer m_TroughVisual;
    public Renderer m_BucketVisual;

	public Renderer m_TroughVisual2;
	public Renderer m_BucketVisual2;

    /// <summary>
    /// Bowls always start empty. Materials are chosen once here and are not re-checked afterwards.
    /// </summary>
    void Start()
    {
        EmptyBowls();
		SetupMaterials();
    }

    void Update() 
    {

    }

	/// <summary>
	/// Each bowl has a full and an empty object. This method and EmptyBowls always flip both
	/// objects of a pair together, so only one of them shows at a time.
	/// </summary>
	public void FillBowls()
	{
		m_FoodBowlFull.SetActive(true);
		m_FoodBowlEmpty.SetActive(false);
		
		m_WaterBowlFull.SetActive(true);
		m_WaterBowlEmpty.SetActive(false);
	}
	
	public void EmptyBowls()
	{
		m_FoodBowlFull.SetActive(false);
		m_FoodBowlEmpty.SetActive(true);
		
		m_WaterBowlFull.SetActive(false);
		m_WaterBowlEmpty.SetActive(true);
	}

	/// <summary>
	/// Checks from highest tier down, so FoodDish03 wins over FoodDish02. Both trough and bucket
	/// pairs always get the same tier.
	/// </summary>
	private void SetupMaterials()
	{
		if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("FoodDish03") > 0)
		{
			m_TroughVisual.material = m_FoodBowl_MatL3;
			m_BucketVisual.material = m_WaterBowl_MatL3;

			m_TroughVisual2.material = m_FoodBowl_MatL3;
			m_BucketVisual2.material = m_WaterBowl_MatL3;
		}
		else if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("FoodDish02") > 0)
		{
			m_TroughVisual.material = m_FoodBowl_MatL2;
			m_BucketVisual.material = m_WaterBowl_MatL2;

			m_TroughVisual2.material = m_FoodBowl_MatL2;
			m_BucketVisual2.material = m_WaterBowl_MatL2;
		}
		else
		{
			m_TroughVisual.material = m_FoodBowl_MatL1;
			m_BucketVisual.material = m_WaterBowl_MatL1;

			m_TroughVisual2.material = m_FoodBowl_MatL1;
			m_BucketVisual2.material = m_WaterBowl_MatL1;
		}
	}
}
