/*
 * Shows first-visit help panels for town locations, each at most once per player. Each Show method
 * checks its persistent tutorial flag, enables its panel, sets and saves the flag, and turns off
 * the shared static NPC outline switch. The matching Close method hides the panel and turns the
 * outlines back on. Because one static switch serves all panels, closing any panel re-enables
 * outlines even if another is still open. The second quest board intro works differently:
 * CheckQuest2IntroCompleted starts a dialogue whose end callback sets the flag, saves it and
 * switches to the second quest master.
 */
using UnityEngine;

public class QuickNavTutorial : MonoBehaviour
{
    public GameObject m_GreenhavenHelp;
    public GameObject m_MerchantHelp;
    public GameObject m_ArmouryHelp;
    public GameObject m_QuestBoardHelp;
    public GameObject m_SkillsHelp;
    public GameObject m_FirstLoginAfterv2UpdateHelp;

    public SimpleDialogueManager m_QuestBoard2_IntroDialogue;

    /// <summary>
    /// Found by a scene search on first access and cached; if none exists, the getter returns null
    /// and searches again next time.
    /// </summary>
    static private QuickNavTutorial _instance = null;
    static public QuickNavTutorial instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(QuickNavTutorial)) as QuickNavTutorial;
            }

            return _instance;
        }
    }

    public void ShowFirstGreenhavenScreen()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstGreenhaven == false)
        {
            // The panel is enabled before the flag is saved, and the flag is never cleared here,
            // so each screen shows at most once however often this is called.
            m_GreenhavenHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstGreenhaven = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);

            NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        }
    }

    public void ShowFirstMerchantScreen()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstMerchant == false)
        {
            m_MerchantHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstMerchant = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);

            NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        }
    }

    public void ShowFirstArmouryScreen()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstArmoury == false)
        {
            m_ArmouryHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstArmoury = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);

            NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        }
    }

    public void ShowFirstQuestBoardScreen()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstQuestBoard == false)
        {
            m_QuestBoardHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstQuestBoard = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);

            NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        }
    }

    public bool CheckQuest2IntroCompleted()
    {
        // Returning true tells the caller the intro was already seen; false means the dialogue
        // below has just been started instead.
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstQuestBoard_2 == true)
        {
            return true;
        }

        // The dialogue object is activated before BeginDialogue so that it can run.
        m_QuestBoard2_IntroDialogue.gameObject.SetActive(true);
        // CloseQuestBoard2IntroScreen is passed as the end callback, so the flag save and quest
        // master switch happen only when the dialogue finishes.
        m_QuestBoard2_IntroDialogue.BeginDialogue(CloseQuestBoard2IntroScreen);
        NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        return false;
    }
    
    public void ShowFirstSkillsScreen()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstSkillsMenu == false)
        {
            m_SkillsHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstSkillsMenu = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);

            NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        }
    }

    /// <summary>
    /// Follows the same show-once pattern as the other screens, keyed on its own flag.
    /// </summary>
    public void ShowFirstLoginAfterV2UpdateScreen()
    {
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstLoginAfterv2Update == false)
        {
            m_FirstLoginAfterv2UpdateHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstLoginAfterv2Update = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);

            NPCOutline.m_EnableNPCOutlines = false; // Disable the outlines while we are trying to do tutorials
        }
    }

    /// <summary>
    /// Close methods do not check whether their panel is open; calling one still turns the outlines
    /// back on.
    /// </summary>
    public void CloseFirstGreenhavenScreen()
    {
        m_GreenhavenHelp.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
    }

    public void CloseFirstMerchantScreen()
    {
        m_MerchantHelp.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
    }

    public void CloseFirstArmouryScreen()
    {
        m_ArmouryHelp.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
    }

    public void CloseFirstQuestBoardScreen()
    {
        m_QuestBoardHelp.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
    }

    public void CloseQuestBoard2IntroScreen()
    {
        m_QuestBoard2_IntroDialogue.gameObject.SetActive(false);
        // Unlike the other screens, this flag is set only on close, so if the dialogue never
        // finishes, the intro starts again on the next check.
        PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstQuestBoard_2 = true;
        PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
        // Outlines come back before the switch to the second quest master.
        NPCOutline.m_EnableNPCOutlines = true;

        // Switch to second questmaster
        CourtyardNavManager.Instance.SwitchToQuestMaster2();
    }
    
    public void CloseFirstSkillsScreen()
    {
        m_SkillsHelp.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
    }

    public void CloseFirstLoginAfterV2UpdateScreen()
    {
        m_FirstLoginAfterv2UpdateHelp.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
    }
}
