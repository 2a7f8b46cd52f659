/*
 * Switches the board between the solo quest panel and the multiplayer lobby. Awake saves each
 * button's normal, hover and pressed sprite names, so the highlight methods can force the pressed
 * look and the restore methods can undo it. Each multiplayer entry point first turns guest
 * accounts away, then sets static choice flags on MultiplayerLobbyManager and calls
 * MultiplayerPressed. Its coroutine leaves any Photon room, waits for it to close and clears
 * networked players in the courtyard, and only then opens the lobby GUI.
 */
using UnityEngine;
using System.Collections;

// this class is responsible for making the choice between choosing a quest or a multiplayer game
public class QuestMultiplayerSelector : MonoBehaviour 
{
    public GameObject m_QuestsParent;
    public MultiplayerLobbyManager m_MultiplayerLobbyManager;

    public UIImageButton m_QuestsSprite;
    public UIImageButton m_MultiplayerSprite;
    public GameObject m_SingleMultiGroup;

    /// <summary>
    /// Original sprite names cached in Awake; the highlight methods overwrite the buttons' own
    /// fields, so these are the only copies left to restore from.
    /// </summary>
    private string m_NormalQuestSprite;
    private string m_HoverQuestSprite;
    private string m_HitQuestSprite;

    private string m_NormalMultiSprite;
    private string m_HoverMultiSprite;
    private string m_HitMultiSprite;

    /// <summary>
    /// Caching must come before HighlightQuestsButton, which replaces the normal and hover sprites.
    /// </summary>
    void Awake()
    {
        m_NormalQuestSprite = m_QuestsSprite.normalSprite;
        m_HoverQuestSprite = m_QuestsSprite.hoverSprite;
        m_HitQuestSprite = m_QuestsSprite.pressedSprite;

        m_NormalMultiSprite = m_MultiplayerSprite.normalSprite;
        m_HoverMultiSprite = m_MultiplayerSprite.hoverSprite;
        m_HitMultiSprite = m_MultiplayerSprite.pressedSprite;

        RestoreMultiButton();
        HighlightQuestsButton();
    }

    void OnEnable()
    {
        // Each enable shows the mode chooser again and hides the quest panel and the lobby GUI.
        BackToMain();
    }

    public void QuestsPressed()
    {
        // Default delay of 0.1 seconds before the quest panel opens.
        QuestsPressed(0.1f);
    }

    public void QuestsPressed(float a_fDelay)
    {
        AppMeasurementBinding.SpiritAnimals_QuestBoard_SoloQuest();

        // Invoke finds the method by name, so renaming DoQuestsPressed would quietly stop the
        // panel from opening.
        Invoke("DoQuestsPressed", a_fDelay);
    }

    void OnApplicationFocus(bool focus)
    {
        // Losing focus hides the Android progress dialog, as opening the quest panel also does.
        if (!focus)
        {
            EtceteraAndroid.hideProgressDialog();
        }
    }

    void DoQuestsPressed()
    {
        RestoreMultiButton();
        HighlightQuestsButton();
        m_QuestsParent.SetActive(true);
        m_SingleMultiGroup.SetActive(false);

        EtceteraAndroid.hideProgressDialog();
    }

    void MultiplayerPressedPublic()
    {
        // Checks if current account is a guest account; guest accounts cannot play multiplayers.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open();
            return;
        }

        // Passes the dungeon scene name to the music manager before any lobby starts.
        LevelMusicManager.instance.SetLastLoadedLevelForCourtyard("scGameLevel_Dungeon");

        AppMeasurementBinding.SpiritAnimals_QuestBoard_QuickPlay();

        // Public co-op game: both the public flag and the MP1 flag are set. The friends variant
        // differs only in the public flag.
        MultiplayerLobbyManager.m_ChoosingPublicGame = true;
        MultiplayerLobbyManager.m_ChoseMP1 = true;
        MultiplayerPressed();
    }

    void MultiplayerPressedFriends()
    {
        // Checks if current account is a guest account; guest accounts cannot play multiplayers.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open(); 
            return;
        }

        LevelMusicManager.instance.SetLastLoadedLevelForCourtyard("scGameLevel_Dungeon");

        AppMeasurementBinding.SpiritAnimals_QuestBoard_InviteFriends();

        MultiplayerLobbyManager.m_ChoosingPublicGame = false;
        MultiplayerLobbyManager.m_ChoseMP1 = true;
        MultiplayerPressed();
    }

    void MultiplayerPvPPressedPublic()
    {
        // Checks if current account is a guest account; guest accounts cannot play multiplayers.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open();
            return;
        }

        LevelMusicManager.instance.SetLastLoadedLevelForCourtyard("scGameLevel_Dungeon");

        // Analytics failures from the Android bridge are logged and do not stop the join.
        try
        {
            AppMeasurementBinding.SpiritAnimals_PVP_VersusLobby_Joined(false);
        }
        catch (UnityEngine.AndroidJavaException e)
        {
            UnityEngine.Debug.LogError("Appmeasurementbindging.SpiritAnimals_PVP_VersusLobby_Joined() failed [" + e.Message + "]");
        }

        // PvP clears the MP1 flag; this variant starts a new public game, while the
        // join-in-progress variant sets m_JoinExistingGame to true.
        MultiplayerLobbyManager.m_ChoosingPublicGame = true;
        MultiplayerLobbyManager.m_ChoseMP1 = false;
        MultiplayerLobbyManager.m_JoinExistingGame = false;
        MultiplayerPressed();
    }

    void MultiplayerPvPPressedJoinInProgress()
    {
        // Checks if current account is a guest account; guest accounts cannot play multiplayers.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open();
            return;
        }

        LevelMusicManager.instance.SetLastLoadedLevelForCourtyard("scGameLevel_Dungeon");

        try
        {
            AppMeasurementBinding.SpiritAnimals_PVP_VersusLobby_Joined(false);
        }
        catch (UnityEngine.AndroidJavaException e)
        {
            UnityEngine.Debug.LogError("Appmeasurementbindging.SpiritAnimals_PVP_VersusLobby_Joined() failed [" + e.Message + "]");
        }

        MultiplayerLobbyManager.m_ChoosingPublicGame = true;
        MultiplayerLobbyManager.m_ChoseMP1 = false;
        MultiplayerLobbyManager.m_JoinExistingGame = true;
        MultiplayerPressed();
    }

    void MultiplayerPvPPressedFriends()
    {
        // Checks if current account is a guest account; guest accounts cannot play multiplayers.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open();
            return;
        }

        LevelMusicManager.instance.SetLastLoadedLevelForCourtyard("scGameLevel_Dungeon");

        try
        {
            AppMeasurementBinding.SpiritAnimals_PVP_VersusLobby_Joined(true);
        }
        catch (UnityEngine.AndroidJavaException e)
        {
            UnityEngine.Debug.LogError("Appmeasurementbindging.SpiritAnimals_PVP_VersusLobby_Joined() failed [" + e.Message + "]");
        }

        MultiplayerLobbyManager.m_ChoosingPublicGame = false;
        MultiplayerLobbyManager.m_ChoseMP1 = false;
        MultiplayerPressed();
    }

    public void MultiplayerPressed()
    {
        // The ignore flag is raised only while offlineMode is switched off, then cleared right
        // after.
        CourtyardLobbyManager.m_IgnoreDisconnectMessage = true;

        PhotonNetwork.offlineMode = false;

        CourtyardLobbyManager.m_IgnoreDisconnectMessage = false;

        // Runs in a coroutine because the room can still be set after LeaveRoom, so it is polled
        // frame by frame.
        StartCoroutine(WaitTillNoRoom());
    }

    IEnumerator WaitTillNoRoom()
    {
        if (CourtyardLobbyManager.Instance != null)
        {
            CourtyardLobbyManager.Instance.SetActive(false);
        }
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }
        // Polls every frame, with no time limit, until the room is gone.
        while (PhotonNetwork.room != null)
        {
            yield return null;
        }

        // JUST DELETE IT (The local player will be responsible for constructing the local copies... hopefully)
        if (Helper.InCourtyardScene())
        {
            // In the courtyard, null entries and networked players are removed from the shared
            // list, and the networked controller objects are destroyed. i-- stops the loop from
            // skipping the entry that shifts into place.
            for (int i = 0; i < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count; i++)
            {
                PlayerCombatant player = MultiplayerPhotonManager.Instance.m_PlayerCombatants[i];
                
                if (player == null)
                {
                    MultiplayerPhotonManager.Instance.m_PlayerCombatants.RemoveAt(i);
                    i--;
                }
                else
                {
                    if (player.IsNetworkedPlayer)
                    {
                        Destroy(player.m_MultiplayerController.gameObject);
                        MultiplayerPhotonManager.Instance.m_PlayerCombatants.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        // The UI is switched and the lobby GUI toggled only after the room is gone.
        RestoreQuestsButton();
        HighlightMultiButton();
        m_QuestsParent.SetActive(false);
        m_SingleMultiGroup.SetActive(false);
        m_MultiplayerLobbyManager.ToggleGUIEnabled();
    }

    public void BackToMain()
    {
        m_SingleMultiGroup.SetActive(true);
        // ToggleGUIEnabled flips the state, so it is called only when the lobby is active in the
        // hierarchy.
        if (m_MultiplayerLobbyManager.gameObject.activeInHierarchy)
        {
            m_MultiplayerLobbyManager.ToggleGUIEnabled();
        }
        m_QuestsParent.SetActive(false);
    }

    void HighlightQuestsButton()
    {
        // Puts the pressed sprite in all three states so the button keeps its pressed look.
        m_QuestsSprite.normalSprite = m_HitQuestSprite;
        m_QuestsSprite.hoverSprite = m_HitQuestSprite;
        m_QuestsSprite.pressedSprite = m_HitQuestSprite;
        m_QuestsSprite.target.spriteName = m_HitQuestSprite;
    }

    void HighlightMultiButton()
    {
        m_MultiplayerSprite.normalSprite = m_HitMultiSprite;
        m_MultiplayerSprite.hoverSprite = m_HitMultiSprite;
        m_MultiplayerSprite.pressedSprite = m_HitMultiSprite;
        m_MultiplayerSprite.target.spriteName = m_HitMultiSprite;
    }

    void RestoreQuestsButton()
    {
        m_QuestsSprite.normalSprite = m_NormalQuestSprite;
        m_QuestsSprite.hoverSprite = m_HoverQuestSprite;
        // The pressed sprite stays the hit sprite; normal and hover get their cached names back.
        m_QuestsSprite.pressedSprite = m_HitQuestSprite;
        m_QuestsSprite.target.spriteName = m_NormalQuestSprite;
    }

    void RestoreMultiButton()
    {
        m_MultiplayerSprite.normalSprite = m_NormalMultiSprite;
        m_MultiplayerSprite.hoverSprite = m_HoverMultiSprite;
        m_MultiplayerSprite.pressedSprite = m_HitMultiSprite;
        m_MultiplayerSprite.target.spriteName = m_NormalMultiSprite;
    }
}
