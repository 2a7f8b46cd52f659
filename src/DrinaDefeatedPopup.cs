/*
 * When exactly 39 tier-5 quests are done and the popup is unseen, it is marked seen, saved, NPC
 * outlines are turned off and the popup is shown; ClosePopup restores outlines.
 */
using UnityEngine;

public class DrinaDefeatedPopup : MonoBehaviour
{
	public GameObject m_DrinaPopup;
	
	void Start()
	{
		if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted == 39 && PersistentPlayerData.m_PlayerData.m_TutorialData.m_SeenQuickNavDrinaPopup == false)
		{
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_SeenQuickNavDrinaPopup = true;
			PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
			NPCOutline.m_EnableNPCOutlines = false;
			m_DrinaPopup.SetActive(true);
		}
	}
	
	private void ClosePopup()
	{
		NPCOutline.m_EnableNPCOutlines = true;
		m_DrinaPopup.SetActive(false);
	}
}
