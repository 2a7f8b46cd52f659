/*
 * Shows a popup when the scene starts if tutorial data marks a new or upgraded skill. It fills in
 * the skill name, level and icon, disables NPC outlines while open, and clears the flag so the
 * popup appears only once.
 */
using UnityEngine;

public class SkillUnlockedPopup : MonoBehaviour
{
	public GameObject m_PopupParent;
	public GameObject m_WindowPopup;
	public UILabel m_WindowTitle;
	public UILabel m_WindowDesc;
	public SkillRewardDisplay m_SkillDisplay;

	void Start() 
    {
        int yourLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

		// A new skill takes precedence, so if both flags are set, the upgrade flag stays set for a
		// later start.
		if(PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillUnlocked)
		{	
			m_PopupParent.SetActive(true);
			m_WindowTitle.text = "New Skill Unlocked!";
			m_WindowDesc.text = "You've reached level "+ yourLevel +" and have unlocked a new skill! Visit [BCF5A9]Lenori[-] in the courtyard to equip it for your next quest, or whenever to want to change skills.";
			m_WindowPopup.SetActive(true);
			NPCOutline.m_EnableNPCOutlines = false;
			// The flag is cleared in memory here but saved only when the popup is closed.
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillUnlocked = false;
			ShowSkillInfo();
		}
		else if(PersistentPlayerData.m_PlayerData.m_TutorialData.m_SkillUpgraded)
		{
			m_PopupParent.SetActive(true);
			m_WindowTitle.text = "Skill Upgraded!";
			m_WindowDesc.text = "You've reached level " + yourLevel + " and you've upgraded one of your skills! Visit [BCF5A9]Lenori[-] in the courtyard to see how it has become more powerful.";		
			m_WindowPopup.SetActive(true);
			NPCOutline.m_EnableNPCOutlines = false;
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_SkillUpgraded = false;	
			ShowSkillInfo();
		}
	}
	
	private void ShowSkillInfo()
	{
		string skillTag = PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillTag;
		int skillLevel = PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillLevel;
		
		m_SkillDisplay.gameObject.SetActive(true);
		// The stored level is shown plus one, so a stored 0 reads as Level 1.
		m_SkillDisplay.m_SkillDescription.text = SkillRewardsManager.instance.GetSkillNameFromTag(skillTag) + ": Level " + (skillLevel + 1);
		m_SkillDisplay.m_Icon.spriteName = SkillRewardsManager.instance.GetSpriteNameFromTag(skillTag);
		m_SkillDisplay.m_Icon.depth = 5;
		m_SkillDisplay.m_DBSkill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetSkillByTag(skillTag);
	}

    /// <summary>
    /// Re-enables outlines and hides the popup. It then sends tutorial data to the server, which
    /// saves the cleared flag.
    /// </summary>
    public void SkillPopupClosed()
    {
		NPCOutline.m_EnableNPCOutlines = true;
		m_WindowPopup.SetActive(false);
		m_PopupParent.SetActive(false);
		PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
	}	
}
