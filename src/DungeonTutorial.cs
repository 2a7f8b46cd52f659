/*
 * Shows one dungeon help panel at a time through ShowHint, which hides all seven panels before
 * enabling the one asked for. The touch-control hints form a chain driven by the Next and Prev
 * methods. The last step stores a prefs value, runs the first-quest check and lifts this
 * component's mouse-movement blocker. Each first-time screen shows only when its persistent
 * tutorial flag is false and the loaded level name matches. It then sets the flag and saves it to
 * the server. The damage, objective and treasure-room screens pause time, and their matching Shown
 * methods must be called to resume it and clear the panels.
 */
using UnityEngine;

public class DungeonTutorial : MonoBehaviour
{
    public GameObject m_QuestStartHelp;
    public GameObject m_FirstDamageHelp;
    public GameObject m_FirstObjectiveHelp;
    public GameObject m_FirstTreasureRoomHelp;
    public GameObject m_AttackTouchHelp;
    public GameObject m_RangedTouchHelp;
	public GameObject m_SkillTouchHelp;

    /// <summary>
    /// Cached on first access via a scene search; if no instance exists, the getter returns null
    /// and searches again on the next call.
    /// </summary>
    static private DungeonTutorial _instance = null;
    static public DungeonTutorial instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DungeonTutorial)) as DungeonTutorial;
            }

            return _instance;
        }
    }

    public void AttackTouchNext()
	{
        ShowHint(m_RangedTouchHelp);
	}

    public void RangedTouchPrev()
	{
        ShowHint(m_AttackTouchHelp);
	}

    public void RangedTouchNext()
	{
        ShowHint(m_SkillTouchHelp);
	}

	public void SkillTouchPrev()
	{
        ShowHint(m_RangedTouchHelp);
	}

    public void SkillTouchNext()
    {
        // Clearing first means the touch hints disappear even when the quest-start check below
        // shows nothing.
        ShowHint(null);
        SecurePlayerPrefs.SetInt("ppQuestTouchTute", 1);
        FirstDungeonCheck(); //show quest start tute right after last controls tut
		PlayerCombatant.RemoveMouseMovementBlocker(this);
    }

    private void ShowHint(GameObject a_oGameObject)
    {
        // Every panel field must be assigned, since each is switched off here unconditionally;
        // passing null therefore leaves no panel visible.
        m_QuestStartHelp.SetActive(false);
        m_FirstDamageHelp.SetActive(false);
        m_FirstObjectiveHelp.SetActive(false);
        m_FirstTreasureRoomHelp.SetActive(false);
        
		m_AttackTouchHelp.SetActive(false);
        m_RangedTouchHelp.SetActive(false);
        m_SkillTouchHelp.SetActive(false);

        if (a_oGameObject != null)
        {
            a_oGameObject.SetActive(true);
        }
    }

    void Start()
	{
        // Start clears all panels, so none stays visible from the scene's saved state before the
        // level checks run.
        ShowHint(null);
        FirstDungeonCheck();

        // The only time this coach comes up before user enters the regular first dungeon
        // is if they start out in the treasue room.
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstTreasureRoom == false && JALVIBEXApplication.loadedLevelName == "TreasureRoom")
        {
            // This check needs the "TreasureRoom" level and FirstDungeonCheck needs
            // "scGameLevel_Dungeon", so at most one of the two screens appears in Start.
            scrTimeKeeper.Instance.PauseTime();
            ShowHint(m_FirstTreasureRoomHelp);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstTreasureRoom = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
        }
	}

    private void FirstDungeonCheck()
	{
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstQuest == false && JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon")
		{
            ShowHint(m_QuestStartHelp);
            // The flag is set and saved as soon as the screen shows, not when it is dismissed, so
            // the screen is not repeated on a later visit.
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstQuest = true;
			PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
		}
	}
	
    /// <summary>
    /// Pauses time, so FirstDamageShown must follow to resume it.
    /// </summary>
    public void ShowFirstDamageScreen()
	{
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstDamageTaken == false && JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon")
		{
            scrTimeKeeper.Instance.PauseTime();
			ShowHint(m_FirstDamageHelp);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstDamageTaken = true;
			PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
		}
	}

    public void FirstDamageShown()
	{
		scrTimeKeeper.Instance.ResumeTime();
		ShowHint(null);
	}

    public void ShowFirstObjectiveCompletedScreen()
	{
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstObjective == false && JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon")
		{
            scrTimeKeeper.Instance.PauseTime();
			ShowHint(m_FirstObjectiveHelp);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstObjective = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
		}
	}

	public void FirstObjectiveCompletedShown()
	{
        scrTimeKeeper.Instance.ResumeTime();
		ShowHint(null);
	}

	public void FirstTreasureRoomShown()
	{
		scrTimeKeeper.Instance.ResumeTime();
		ShowHint(null);
	}



}
