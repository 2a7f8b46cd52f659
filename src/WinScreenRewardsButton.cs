/*
 * Shows one reward's name and level, activates itself, and on click asks the owning QuestItemList
 * to show its item popup.
 */
using UnityEngine;

public class WinScreenRewardsButton : MonoBehaviour
{
	public UILabel	m_ItemName;
	public UILabel	m_ItemLevel;
	
	private QuestItemList	m_WinScreen;
	
	public void InitRewardButton(string a_ItemName, string a_ItemLevel, QuestItemList a_WinScreen)
	{
		m_WinScreen = a_WinScreen;
		
		m_ItemName.text = a_ItemName;
		m_ItemLevel.text = a_ItemLevel;
		gameObject.SetActiveRecursively(true);
	}
	
	void OnClick()
	{
		m_WinScreen.ShowItemPopUp();
	}
}
