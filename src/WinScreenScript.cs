/*
 * Builds the quest completion screen. InitWinScreen hides the listed UI objects and makes one
 * quest button per quest. For each completed quest it grants the rewards to the inventory and
 * saves. It then creates a pool of ten hidden reward buttons and shows the rewards for quest 0.
 * ChangeRewardsPanel totals coin rewards and hides unused buttons. CloseWinScreen saves and hands
 * control back to the DungeonManager.
 */
using UnityEngine;

public class WinScreenScript : MonoBehaviour
{
	public UIGrid				m_QuestList;
	public UIGrid				m_RewadsList;
	public WinScreenQuestButton m_QuestButtonPrefab;
	public WinScreenRewardsButton m_RewardButtonPrefab;
	public UILabel				m_CoinsText;
	public UILabel				m_XPText;
	public PopupDisplay			m_Popup;
	
	public System.Collections.Generic.List<GameObject> m_HideUIs;
	
	private System.Collections.Generic.List<DatabaseQuest>	m_Quests = new System.Collections.Generic.List<DatabaseQuest>();
	private WinScreenRewardsButton[]						m_RewardButtons = new WinScreenRewardsButton[10];
	/// <summary>
	/// -1 means no quest is selected, so the first ChangeRewardsPanel call after init always runs.
	/// </summary>
	private int												m_CurrentSelectedQuest = -1;
	private DungeonManager									m_DungeonManager;
	
	public void InitWinScreen(System.Collections.Generic.List<DatabaseQuest> a_Quests, DungeonManager a_DungeonManager = null)
	{
		foreach (GameObject g in m_HideUIs)
		{
			g.SetActive(false);
		}
		
		Debug.Log("WinScreenScript::InitWinScreen() - top");
		
		m_DungeonManager = a_DungeonManager;
		m_Quests.Clear();
		m_CurrentSelectedQuest = -1;
		if (!gameObject.active)
			gameObject.SetActiveRecursively(true);
		
		for (int i = 0; i < a_Quests.Count; i++)
		{
			DatabaseQuest quest = a_Quests[i];
			
			WinScreenQuestButton newButton = Instantiate(m_QuestButtonPrefab, Vector3.zero, Quaternion.identity) as WinScreenQuestButton;
			newButton.InitQuestButton(a_Quests[i].GetQuestName(), i, this);
			newButton.transform.parent = m_QuestList.transform;
			// A shared radioButtonRoot puts the quest buttons in one radio group. The first one is
			// checked to match the rewards shown for index 0.
			newButton.GetComponent<UICheckbox>().radioButtonRoot = m_QuestList.transform;
			
			if (i == 0)
				newButton.GetComponent<UICheckbox>().isChecked = true;
			
			newButton.transform.localScale = Vector3.one;
			m_Quests.Add(quest);
			
			// Rewards are added and saved once per completed quest, each time this method runs.
			if (quest.GetIsQuestCompleted())
			{
				System.Collections.Generic.List<DatabaseQuestReward> rewards = QuestManager.m_Instance.GetRewardsForQuest(quest);
				foreach (DatabaseQuestReward reward in rewards)
				{
					adv_InventoryManager.m_InventManager.AddItem(reward.GetItemTag(), reward.GetCount(), false, false);
				}
				
				PersistentPlayerData.m_PlayerData.SaveToFile(true);
			}
		}
		
		m_QuestList.Reposition();
		InitRewardButtons();
		// Needs at least one quest, since index 0 is read from m_Quests.
		ChangeRewardsPanel(0);
	}
	
	private void InitRewardButtons()
	{
		for (int i = 0; i < m_RewardButtons.Length; i++)
		{
			m_RewardButtons[i] = Instantiate(m_RewardButtonPrefab, Vector3.zero, Quaternion.identity) as WinScreenRewardsButton;
			m_RewardButtons[i].transform.parent = m_RewadsList.transform;
			m_RewardButtons[i].transform.localScale = Vector3.one;
			m_RewardButtons[i].gameObject.SetActiveRecursively(false);
		}
	}
	
	public void ChangeRewardsPanel(int a_QuestIndex)
	{
		// Choosing the quest already shown does nothing.
		if (a_QuestIndex != m_CurrentSelectedQuest)
		{
			System.Collections.Generic.List<DatabaseQuestReward> rewards = m_Quests[a_QuestIndex].GetQuestRewards();
			
			int currentCoins = 0;
			int counter = 0;
			for(int i = 0; i < rewards.Count; i++)
			{
				// Coin rewards are the exact tag "COIN_TEMP" or any tag starting with "COINSTACK".
				// Two coin rewards of 50 and 20 show 70. With no coin reward the label keeps its
				// previous text.
				if (rewards[i].GetItemTag() == "COIN_TEMP" || rewards[i].GetItemTag().StartsWith("COINSTACK", System.StringComparison.Ordinal))
				{
					currentCoins += rewards[i].GetCount();
					
					m_CoinsText.text = currentCoins.ToString();
				}
				// Every reward is counted, coin or not. Buttons from that count up to the last are
				// hidden: 3 rewards hide buttons 3 to 9, and 10 or more hide none.
				counter++;
			}
			m_CurrentSelectedQuest = a_QuestIndex;
			
			if (counter < m_RewardButtons.Length)
			{
				for (int i = counter; i < m_RewardButtons.Length; i++)
				{
					m_RewardButtons[i].gameObject.SetActiveRecursively(false);
				}
			}
			
			m_RewadsList.Reposition();
		}
	}
	
	public void ShowItemPopUp(string a_ItemName = "", string a_ItemLevel = "", DatabaseItem a_Item = null)
	{
		// A popup is shown only when no DatabaseItem is given, using generic description and type
		// text.
		if (a_Item == null)
		{
			m_Popup.InitPopup(a_ItemName, "An Item", null,
				string.Empty, "Item", a_ItemLevel);
		}
	}
	
	private void CloseWinScreen()
	{
		// Needs a DungeonManager passed to InitWinScreen, since the default is null.
		PersistentPlayerData.m_PlayerData.SaveToFile(true);
		m_DungeonManager.WinAcceptButtonPressed();
	}
}
