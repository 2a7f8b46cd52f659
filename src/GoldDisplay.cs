/*
 * Keeps a label showing the player's gold. It fills the label in Start, subscribes to the static
 * money-received event, and on each event re-reads the total from persistent data, ignoring the
 * amount passed in.
 */
using UnityEngine;

public class GoldDisplay : MonoBehaviour
{
	public UILabel            m_UILabel;
	public adv_InventoryManager m_InventManager;

	private void Start()
	{
		if(m_InventManager == null)
		{
			m_InventManager = adv_InventoryManager.m_InventManager;
		}
		adv_InventoryManager.MoneyReceivedDelegate += OnMoneyReceived;

		m_UILabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
	}

	private void OnDestroy()
	{
		adv_InventoryManager.MoneyReceivedDelegate -= OnMoneyReceived;
	}

	protected void OnMoneyReceived( int a_Count )
	{
		m_UILabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
	}
}
