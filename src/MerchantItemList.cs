/*
 * Builds and manages the rows of a merchant item list under a grid. Instantiate clones the prefab
 * for each item, parents it under the grid, hands it the merchant script and sets warning banners
 * from the player's level and currency. ClearList destroys every row and RepositionList lays the
 * rows out again. The merchant script is null until SetMerchantScript is called, so rows created
 * before that receive null.
 */
using UnityEngine;
using System.Collections.Generic;

public class MerchantItemList : MonoBehaviour
{
    MerchantScript merchantScript;

	#region Variables

	public UIGrid m_Grid;
	public UIDraggablePanel m_Draggable;

	public MerchantItemDisplay m_ItemPrefab;
	public List<MerchantItemDisplay> m_ItemsList = new List<MerchantItemDisplay>();

	#endregion

	#region Methods

	public void RefreshDisplay()
	{

	}

	/// <summary>
	/// Searches in order and returns the first row whose item tag matches, or null when none match
	/// or the list is empty.
	/// </summary>
	public MerchantItemDisplay GetItem (string itemTag)
	{
		for (int i = 0; i < m_ItemsList.Count; i++)
		{
			if (itemTag == m_ItemsList[i].m_Item.m_ItemTag)
			{
				return m_ItemsList[i];
			}
		}

		return null;
	}

	public void ClearList()
	{
		if (m_ItemsList.Count > 0)
		{
			foreach (MerchantItemDisplay item in m_ItemsList)
			{
				// Destroy takes effect at the end of the frame, so the list is cleared below to
				// stop lookups returning rows being removed.
				Destroy(item.gameObject);
			}

			m_ItemsList.Clear();
		}
	}

	public void Instantiate (adv_Item newItem, bool a_IsBuying)
	{
		// With a single prefab argument, this resolves to the base Unity Instantiate rather than
		// this two-argument method.
		MerchantItemDisplay newMerchant = (MerchantItemDisplay)Instantiate(m_ItemPrefab);
		newMerchant.transform.parent = m_Grid.transform;
		newMerchant.transform.localPosition = Vector2.zero;
		newMerchant.transform.localScale = Vector3.one;

		//Spawns the new item prefab into the list
		newMerchant.SetItem(newItem, m_ItemsList.Count, a_IsBuying);

        newMerchant.SetMerchantScript(merchantScript);

		//Resets the banners
		newMerchant.m_Background.color = Color.white;
		newMerchant.HideBothBanners();

		//Checks if the item is worth reflecting
		if (newItem is adv_Equipment)
		{
			//Resets the banners to reflect player stats
			bool isLevelTooLow = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < (newItem as adv_Equipment).m_Level;

			bool tooExpensive;
			// Tokens and gold are both compared against the buy value; 90 gold against a price of
			// 100 is too expensive.
			if (newItem.m_CostsTokens)
			{
				tooExpensive = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() < newItem.m_ItemValueBuy;
			}
			else
			{
				tooExpensive = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() < newItem.m_ItemValueBuy;
			}

			if (a_IsBuying) //For when the player is buying
			{
				// If both checks pass, the banners stay hidden from the reset above.
				if (tooExpensive && isLevelTooLow)
				{
					newMerchant.SetTopBanner(true, true, "CAN'T BUY");
					newMerchant.SetMidBanner(true, false, "REQ. LVL. " + (newItem as adv_Equipment).m_Level);
				}
				else if (tooExpensive)
				{
					newMerchant.SetTopBanner (true, true, "CAN'T BUY");
					newMerchant.SetMidBanner(false, false, string.Empty);
				}
				else if (isLevelTooLow)
				{
					newMerchant.SetTopBanner(true, false, "REQ. LVL. " + (newItem as adv_Equipment).m_Level);
					newMerchant.SetMidBanner(false, false, string.Empty);
				}
			}
			else //For showing the level requirement if the player is selling
			{
				// When selling, only the level requirement is shown and cost is ignored.
				if (isLevelTooLow)
				{
					newMerchant.SetTopBanner(true, false, "REQ. LVL. " + (newItem as adv_Equipment).m_Level);
					newMerchant.SetMidBanner(false, false, string.Empty);
				}
			}
		}
		else if (newItem is adv_Furniture)
		{
			// Furniture uses its own requirement field, and selling furniture sets no banners.
			bool isLevelTooLow = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < (newItem as adv_Furniture).m_LevelReq;
			bool tooExpensive;
			
			if (newItem.m_CostsTokens)
			{
				tooExpensive = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens() < newItem.m_ItemValueBuy;
			}
			else
			{
				tooExpensive = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() < newItem.m_ItemValueBuy;
			}

			//Resets the banners to reflect player stats
			if (a_IsBuying)
			{
				//Resets the banners to reflect player stats
				//Has to be connected to player level & gold
				if (tooExpensive && isLevelTooLow)
				{
					newMerchant.SetTopBanner(true, true, "CAN'T BUY");
					newMerchant.SetMidBanner(true, false, "REQ. LVL. " + (newItem as adv_Furniture).m_LevelReq);
				}
				else if (tooExpensive)
				{
					newMerchant.SetTopBanner (true, true, "CAN'T BUY");
					newMerchant.SetMidBanner(false, false, string.Empty);
				}
				else if (isLevelTooLow)
				{
					newMerchant.SetTopBanner(true, false, "REQ. LVL. " + (newItem as adv_Furniture).m_LevelReq);
					newMerchant.SetMidBanner(false, false, string.Empty);
				}
			}
		}

		m_ItemsList.Add(newMerchant);
	}

    public void SetMerchantScript(MerchantScript ms)
    {
        merchantScript = ms;
    }

	public void RepositionList()
	{
		m_Grid.Reposition();
		m_Draggable.verticalScrollBar.scrollValue = 0f;
	}

	public MerchantItemDisplay GetLastItem()
	{
		// Throws if the list is empty.
		return m_ItemsList[m_ItemsList.Count - 1];
	}

	#endregion
}
