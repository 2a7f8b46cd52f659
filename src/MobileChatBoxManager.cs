/*
 * Keeps the on-screen chat log: each incoming player or system message becomes a prefab instance
 * under a grid, capped at a maximum count, renamed so the newest is "01", and scrolled into view.
 * A local list of blocked user ids is loaded from the server at start and updated on block or
 * unblock. It decides which new messages are dropped and which rows already shown are locked or
 * restored. Rows call back into the single instance to open confirm popups for reporting,
 * friending and blocking; each flow subscribes an accept/cancel pair that removes both on either
 * answer. A coroutine fades the log out a few seconds after activity, and each new message stops
 * and restarts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class ChatBoxManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, not Awake, so until Start runs this is null and IsPlayerBlocked reports
    /// false for everyone.
    /// </summary>
    public static ChatBoxManager Instance { get { return m_Instance; } }
    private static ChatBoxManager m_Instance = null;

    public SingleChatMessage m_MessagePrefab;
    public UICenterOnChild m_Centerer;
    public UIDraggablePanel m_Draggable;
    public UIGrid m_Grid;
    public UISprite m_Background;
    public UISprite m_ChatCloseButton;
    public UIScrollBar m_ScrollBar;
    /// <summary>
    /// Set when rows are added while the grid is inactive; SetActive(true) then repositions and
    /// scrolls once and clears it.
    /// </summary>
    public bool m_RefreshOnEnable = false;
    public SimplePopupDisplay m_SimplePopup;
    public GameObject m_TopChatCollider;

    public List<SingleChatMessage> m_SpawnedMessages = new List<SingleChatMessage>();
    /// <summary>
    /// Upper bound on rows kept; SpawnListCleanup destroys the oldest rows past it.
    /// </summary>
    public int m_MaxMessages = 30;
    /// <summary>
    /// Used as the Scroll amount whenever the log should jump to its newest row after a reposition.
    /// </summary>
    public float m_ScrollToBottomAmount = -999.0f;

    /// <summary>
    /// Replaced wholesale by DecipherBlocksList and edited in place by the add and remove methods;
    /// AddBlockedPlayer does not check for an existing entry, so an id can appear more than once.
    /// </summary>
    private List<BlockInfo> blockedProfiles = new List<BlockInfo>();

    public List<BlockInfo> BlockedProfiles
    {
        get { return blockedProfiles; }
    }

    /// <summary>
    /// Unread flag: raised by AddMessage only while the background is hidden, cleared by
    /// MessagesViewed and at Start.
    /// </summary>
    public bool m_bNewMessageReceived { get; protected set; }
    /// <summary>
    /// While true, every added message hides the log instead of showing it, and the fade-out timer
    /// is not started.
    /// </summary>
    public bool m_KeepChatHiddenOnNewMessages { get; protected set; }
    /// <summary>
    /// One-shot callback run by HideChat when a fade completes; cleared there and by
    /// StopChatHiding, so an interrupted fade never fires it.
    /// </summary>
    event System.Action m_OnComplete;

    void Awake()
    {
        m_Grid.hideInactive = false;
        SetChatHiddenOnNewMessageReceive(false);
    }

    // Use this for initialization
    void Start()
    {
        m_Instance = this;

        // Guests and offline play never fetch a block list; the whole manager object is turned off
        // instead.
        if (Helper.IsUsingServer && !CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.GetBlockedList(OnGetBlockedListResponse);
        }
        else
        {
            // local mode, disable chat manager
            gameObject.SetActive(false);
        }

        m_bNewMessageReceived = false;
    }

    public void SetChatHiddenOnNewMessageReceive(bool a_bState)
    {
        m_KeepChatHiddenOnNewMessages = a_bState;
    }

    public void MessagesViewed()
    {
        m_bNewMessageReceived = false;
    }

    /// <summary>
    /// Server callback for the block-list request. On failure the previous list stays; if
    /// DecipherBlocksList throws partway, the new list keeps only the entries read before the
    /// exception, which is logged here.
    /// </summary>
    public void OnGetBlockedListResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            try
            {
                // read the response into an array of block dictionaries
                Dictionary<string, object>[] blocks = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
                Debug.Log("Get Blocked List Call Successful!");

                DecipherBlocksList(blocks);
            }
            catch (Exception ex)
            {
                Debug.LogError("An error occured while parsing blocked list response dictionary. Exception: " + ex.Message);
            }

        }
        else
        {
            Debug.LogError("Couldn't get blocked list. Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Linear scan by user id; returns false when there is no instance yet or the list is empty, so
    /// messages arriving before Start or before the server reply are shown.
    /// </summary>
    public static bool IsPlayerBlocked(int a_UserId)
    {
        if(Instance != null)
        {
            if(Instance.blockedProfiles != null && Instance.blockedProfiles.Count > 0)
            {
                for(int i = 0; i < Instance.blockedProfiles.Count; i++)
                {
                    if(Instance.blockedProfiles[i].m_BlockedUserId == a_UserId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Removes only the first matching entry and sends nothing to the server, unlike
    /// RemoveBlockedPlayer, which removes every match and calls the server.
    /// </summary>
    public void RemoveBlockedPlayerFromList(int a_UserId)
    {
        for (int i = 0; i < Instance.blockedProfiles.Count; i++)
        {
            if (blockedProfiles[i].m_BlockedUserId == a_UserId)
            {
                // remove user from list
                blockedProfiles.RemoveAt(i);
                break;
            }
        }
    }

    public void AddMessage(int a_UserId, string a_UserName, string a_Message, bool a_MyOwnMessage)
    {
        // Visibility is settled first: the keep-hidden flag wins over the chat setting; otherwise
        // a hidden log is shown when chat is enabled, and any log is hidden when chat is disabled.
        // With chat enabled and the log already visible nothing changes.
        if (m_KeepChatHiddenOnNewMessages)
        {
            SetActive(false);
        }
        else if (!IsActive && SettingsHelper.EnableChat)
        {
            SetActive(true);
        }
        else if (!SettingsHelper.EnableChat)
        {
            SetActive(false);
        }

        // Messages from blocked senders are dropped outright, so the blocked flag passed to
        // Initialise is false whenever it is reached; rows already shown from a newly blocked
        // sender are locked by BlockRequestAccepted instead.
        bool messageIsBlocked = IsPlayerBlocked(a_UserId);

        if (!messageIsBlocked)
        {
            SingleChatMessage spawnedMessage = GetMessageInstance();
            spawnedMessage.Initialise(this, a_UserId, a_UserName, a_Message, messageIsBlocked, a_MyOwnMessage);
            m_SpawnedMessages.Add(spawnedMessage);
            // Must follow the Add so the new row counts against the cap and is included in the
            // renaming and repositioning.
            SpawnListCleanup();

            // self fadeout if we are not keeping it hidden at new message receive (after login)
            if (!m_KeepChatHiddenOnNewMessages && SettingsHelper.EnableChat)
            {
                // Stopping first cancels any pending fade and restores full opacity, so the
                // six-second countdown restarts from this message.
                StopChatHiding();
                StartChatHiding();
            }

            // Raises the unread marker only when the player cannot see the log.
            if (m_Background != null && m_Background.gameObject != null && !m_Background.gameObject.activeSelf)
            {
                m_bNewMessageReceived = true;
            }
        }
    }

    /// <summary>
    /// Same visibility and fade handling as AddMessage, but for text with no sender: user id -1 and
    /// no name, so the row gets no name prefix and no info button, and no block check is made.
    /// </summary>
    public void AddGeneralMessage(string a_Message)
    {
        if (m_KeepChatHiddenOnNewMessages)
        {
            SetActive(false);
        }
        else if (!IsActive && SettingsHelper.EnableChat)
        {
            SetActive(true);
        }
        else if (!SettingsHelper.EnableChat)
        {
            SetActive(false);
        }

        SingleChatMessage spawnedMessage = GetMessageInstance();
        spawnedMessage.Initialise(this, -1, null, a_Message, false, false);
        m_SpawnedMessages.Add(spawnedMessage);
        SpawnListCleanup();

        // self fadeout if we are not keeping it hidden at new message receive (after login)
        if (!m_KeepChatHiddenOnNewMessages && SettingsHelper.EnableChat)
        {
            StopChatHiding();
            StartChatHiding();
        }
    }

    /// <summary>
    /// Position and scale are reset so the grid's layout, not the prefab's transform, decides where
    /// the row appears.
    /// </summary>
    SingleChatMessage GetMessageInstance()
    {
        SingleChatMessage spawnedMessage = GameObject.Instantiate(m_MessagePrefab) as SingleChatMessage;
        spawnedMessage.transform.parent = m_Grid.transform;
        spawnedMessage.transform.localPosition = Vector3.zero;
        spawnedMessage.transform.localScale = Vector3.one;
        return spawnedMessage;
    }

    void SpawnListCleanup()
    {
        // clear out excess messages
        if (m_SpawnedMessages.Count > m_MaxMessages)
        {
            for (int i = 0; i < m_SpawnedMessages.Count - m_MaxMessages; ++i)
            {
                // Index 0 is always the oldest row; DestroyImmediate removes its object before the
                // grid repositions below.
                GameObject.DestroyImmediate(m_SpawnedMessages[0].gameObject);
                m_SpawnedMessages.RemoveAt(0);
            }
        }

        // name all remaining messages
        for (int i = 0; i < m_SpawnedMessages.Count; ++i)
        {
            // Names count down from the newest: with three rows the oldest is "03" and the newest
            // "01"; the "00" format pads single digits, so 7 becomes "07".
            m_SpawnedMessages[i].gameObject.name = (m_SpawnedMessages.Count - i).ToString("00");
        }

        m_Grid.Reposition();

        // No scroll while any row's info popup is open, so the view stays on the message the
        // player is acting on.
        if (!PopupIsOpen())
        {
            m_Draggable.Scroll(m_ScrollToBottomAmount);
        }

        // An inactive grid defers the layout to the next SetActive(true).
        if (!IsActive)
        {
            m_RefreshOnEnable = true;
        }
        else
        {
            ForceRepositionOfGrid();
        }

        // Passing null closes every row's info popup and highlight after each new row.
        CloseAllOtherInfoBoxes(null);
    }

    /// <summary>
    /// Temporarily activates the grid so the reposition and scroll take effect, then deactivates it
    /// and clears the pending-refresh flag; it always ends with the grid inactive.
    /// </summary>
    void ForceRepositionOfGrid()
    {
        m_Grid.gameObject.SetActive(true);
        m_Grid.Reposition();
        m_Draggable.Scroll(m_ScrollToBottomAmount);
        m_Grid.gameObject.SetActive(false);
        m_RefreshOnEnable = false;
    }

    /// <summary>
    /// Tracks the grid only; SetActive switches the background, close button and scroll bar
    /// together with it.
    /// </summary>
    bool IsActive
    {
        get { return m_Grid.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// The close button is optional; the grid, background and scroll bar must be assigned.
    /// </summary>
    public void SetActive(bool active)
    {
        m_Grid.gameObject.SetActive(active);
        m_Background.gameObject.SetActive(active);
        if (m_ChatCloseButton != null){
            m_ChatCloseButton.gameObject.SetActive(active);
        }
        m_ScrollBar.gameObject.SetActive(active);

        if (active && m_RefreshOnEnable)
        {
            m_Grid.Reposition();
            m_Draggable.Scroll(m_ScrollToBottomAmount);
            m_RefreshOnEnable = false;
        }
    }

    /// <summary>
    /// Finds the row's index (the last match if listed twice) and tests whether it is among the
    /// newest a_LastCount rows. With 30 rows and a_LastCount 4, indexes 26 to 29 return true; a row
    /// not in the list gets index -1 and returns true only when fewer than a_LastCount rows exist.
    /// </summary>
    public bool IsLastXMessage(SingleChatMessage a_ChatMessage, int a_LastCount)
    {
        int index = -1;
        for (int i = 0; i < m_SpawnedMessages.Count; ++i)
        {
            if (m_SpawnedMessages[i] == a_ChatMessage)
            {
                index = i;
            }
        }

        if (index >= m_SpawnedMessages.Count - a_LastCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pending report target, held between ReportPlayer and the popup answer; BlockPlayer also
    /// writes the account name here for its log line.
    /// </summary>
    string m_NextAccountToReport;
    string m_NextMessageToReport;
    SingleChatMessage m_NextChatMessage;
    /// <summary>
    /// Opens the shared popup and subscribes both answer handlers; each handler unsubscribes both,
    /// so no stale handler fires in the next flow. The mouse movement blocker added here is removed
    /// on either answer.
    /// </summary>
    public void ReportPlayer(string a_Account, string a_Message, SingleChatMessage a_ChatMessage)
    {
        m_NextAccountToReport = a_Account;
        m_NextMessageToReport = a_Message;
        m_NextChatMessage = a_ChatMessage;

        m_SimplePopup.InitPopup("Report Player", "Are you sure you want to report the message [FFFFFF]" + a_Message + "[-] from [93bb6a]" + a_Account + "[-]?", "Report", "Cancel");
        m_SimplePopup.OnAcceptButtonClicked += ReportRequestAccepted;
        m_SimplePopup.OnCancelButtonClicked += ReportRequestCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.AddMouseMovementBlocker(this, false);
        }
    }

    private void ReportRequestAccepted()
    {
        m_SimplePopup.OnAcceptButtonClicked -= ReportRequestAccepted;
        m_SimplePopup.OnCancelButtonClicked -= ReportRequestCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }

        Debug.LogError("Going to submit report for msg: " + m_NextMessageToReport + " from player: " + m_NextAccountToReport);
        ChatMP.Instance.ReportMessage(m_NextAccountToReport, m_NextMessageToReport, m_NextChatMessage);

        // send analytics event
        AppMeasurementBinding.SpiritAnimals_Chat_Report();
    }

    private void ReportRequestCancelled()
    {
        m_SimplePopup.OnAcceptButtonClicked -= ReportRequestAccepted;
        m_SimplePopup.OnCancelButtonClicked -= ReportRequestCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }
    }

    private string m_NextPlayerToFriend;
    /// <summary>
    /// Only the account name is kept; the friend request is sent by name once the player confirms.
    /// </summary>
    public void AddPlayerToFriendsList(int a_UserId, string a_Account)
    {
        m_NextPlayerToFriend = a_Account;

        m_SimplePopup.InitPopup("Add Friend", "Are you sure you want to add [93bb6a]" + a_Account + "[-]?", "Add Friend", "Cancel");
        m_SimplePopup.OnAcceptButtonClicked += AddFriendAccepted;
        m_SimplePopup.OnCancelButtonClicked += AddFriendCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.AddMouseMovementBlocker(this, false);
        }
    }

    private void AddFriendAccepted()
    {
        m_SimplePopup.OnAcceptButtonClicked -= AddFriendAccepted;
        m_SimplePopup.OnCancelButtonClicked -= AddFriendCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }

        if (m_NextPlayerToFriend != null || m_NextPlayerToFriend != string.Empty)
        {
            JALVIBEXServerManager.AddAsFriend(m_NextPlayerToFriend, OnAddFriendResponse);
        }

        // Cleared on both answers so a later confirm cannot resend to the same account.
        m_NextPlayerToFriend = string.Empty;
    }

    private void AddFriendCancelled()
    {
        m_SimplePopup.OnAcceptButtonClicked -= AddFriendAccepted;
        m_SimplePopup.OnCancelButtonClicked -= AddFriendCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }

        m_NextPlayerToFriend = string.Empty;
    }

    private void OnAddFriendResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Successfully added friend!");
        }
        else
        {
            Debug.LogError("Error adding friend: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Pending block target, read by BlockRequestAccepted.
    /// </summary>
    private int m_NextUserToBlock;
    public void BlockPlayer(int a_UserId, string a_Account, string a_Message)
    {
        m_NextAccountToReport = a_Account;
        m_NextUserToBlock = a_UserId;

        m_SimplePopup.InitPopup("Block Player", "Are you sure you want to block [93bb6a]" + a_Account + "[-]?", "Block", "Cancel");
        m_SimplePopup.OnAcceptButtonClicked += BlockRequestAccepted;
        m_SimplePopup.OnCancelButtonClicked += BlockRequestCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.AddMouseMovementBlocker(this, false);
        }
    }

    private void BlockRequestAccepted()
    {
        m_SimplePopup.OnAcceptButtonClicked -= BlockRequestAccepted;
        m_SimplePopup.OnCancelButtonClicked -= BlockRequestCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }

        Debug.LogError("Going to block player: " + m_NextAccountToReport);
        AddBlockedPlayer(m_NextUserToBlock);

        // Rows already on screen from this user switch to the blocked text; LockMessage also marks
        // them blocked, so their info button then opens the unblock popup.
        for (int i = 0; i < m_SpawnedMessages.Count; i++)
        {
            if (m_SpawnedMessages[i].m_UserId == m_NextUserToBlock)
            {
                m_SpawnedMessages[i].LockMessage();
            }
        }

        // send analytics event
        AppMeasurementBinding.SpiritAnimals_Chat_Block();
    }

    private void BlockRequestCancelled()
    {
        m_SimplePopup.OnAcceptButtonClicked -= BlockRequestAccepted;
        m_SimplePopup.OnCancelButtonClicked -= BlockRequestCancelled;

        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }
    }

    /// <summary>
    /// With null, every row's popup and highlight close; with a row, all others close and that row
    /// is left as it is.
    /// </summary>
    public void CloseAllOtherInfoBoxes(SingleChatMessage me)
    {
        for(int i = 0; i < m_SpawnedMessages.Count; i++)
        {
            if (me == null || m_SpawnedMessages[i] != me)
            {
                m_SpawnedMessages[i].SwitchHidePopup();
                m_SpawnedMessages[i].m_MessageHighlight.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Checks only each row's non-friend popup; an open friend popup does not count.
    /// </summary>
    bool PopupIsOpen()
    {
        for (int i = 0; i < m_SpawnedMessages.Count; ++i)
        {
            if (m_SpawnedMessages[i].m_HiddenPopup.activeInHierarchy)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shows the log and restores full opacity on every active widget under the manager and its
    /// scroll bar; the background and close button are set to plain white, resetting their tint as
    /// well as their alpha.
    /// </summary>
    public void ResetChatAlphas()
    {
        SetActive(true);
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        UIWidget[] scrollWidgets = m_ScrollBar.GetComponentsInChildren<UIWidget>();

        if (widgets != null)
        {
            foreach (UIWidget widget in widgets)
            {
                widget.color = ChatMP.SetWidgetAlpha(widget, 1.0f);
            }

            m_Background.color = Color.white;
            if (m_ChatCloseButton != null)
            {
                m_ChatCloseButton.color = Color.white;
            }
        }

        if (scrollWidgets != null && scrollWidgets.Length > 0)
        {
            foreach (UIWidget widget in scrollWidgets)
            {
                widget.color = ChatMP.SetWidgetAlpha(widget, 1.0f);
            }
        }
    }

    /// <summary>
    /// After a six-second pause, alpha drops by 0.15 per unit of delta, so a full fade takes about
    /// 1 / 0.15 ≈ 6.7 seconds of time-keeper time. It then closes popups, runs and clears the
    /// callback, and hides the log.
    /// </summary>
    IEnumerator HideChat()
    {
        yield return new WaitForSeconds(6);

        // Widgets are collected once after the wait; rows destroyed during the fade compare equal
        // to null, hence the checks below.
        UIWidget[] widgets = m_Grid.GetComponentsInChildren<UIWidget>();
        UIWidget[] scrollWidgets = m_ScrollBar.GetComponentsInChildren<UIWidget>();

        if (widgets != null)
        {
            float alpha = 0.0f;
            alpha = 1f;
            while (alpha > 0.0f)
            {
                // use the time keeper's delta so a large time scale doesn't make the chat vanish too quickly
                alpha -= scrTimeKeeper.Instance.f_deltaTime * 0.15f;

                foreach (UIWidget widget in widgets)
                {
                    if (widget != null)
                    {
                        widget.color = ChatMP.SetWidgetAlpha(widget, alpha);
                    }
                }

                if (m_Background != null)
                {
                    m_Background.color = ChatMP.SetWidgetAlpha(m_Background, alpha);
                }

                if (m_ChatCloseButton != null)
                {
                    m_ChatCloseButton.color = ChatMP.SetWidgetAlpha(m_ChatCloseButton, alpha);
                }

                if (scrollWidgets != null && scrollWidgets.Length > 0)
                {
                    foreach (UIWidget widget in scrollWidgets)
                    {
                        if (widget != null)
                        {
                            widget.color = ChatMP.SetWidgetAlpha(widget, alpha);
                        }
                    }
                }

                yield return null;
            }

            CloseAllOtherInfoBoxes(null);

            if (m_OnComplete != null)
            {
                m_OnComplete();
            }

            m_OnComplete = null;

            SetActive(false);
        }
    }

    /// <summary>
    /// Stopping by name cancels only coroutines started by name, which StartChatHiding does;
    /// resetting alphas also makes the log visible again.
    /// </summary>
    public void StopChatHiding()
    {
        m_OnComplete = null;
        StopCoroutine("HideChat");
        ResetChatAlphas();
    }

    /// <summary>
    /// Does not stop a running fade, so callers pair it with StopChatHiding to keep a single fade
    /// running.
    /// </summary>
    public void StartChatHiding(System.Action a_cbOnComplete = null)
    {
        m_OnComplete = a_cbOnComplete;
        StartCoroutine("HideChat");
    }

    /// <summary>
    /// Replaces the list with fresh entries; a missing blocked_user_id gives -1, and a blocked_at
    /// value DateTime.Parse cannot read throws, leaving only the entries before it.
    /// </summary>
    public void DecipherBlocksList(Dictionary<string, object>[] a_Blocks)
    {
        blockedProfiles = new List<BlockInfo>();

        if (a_Blocks != null)
        {
            foreach (Dictionary<string, object> block in a_Blocks)
            {
                BlockInfo info = new BlockInfo();
                info.m_BlockedUserId = DatabaseBaseObject.GetValueFromDict<int>(block, "blocked_user_id", -1, false);

                string unparsedDate = DatabaseBaseObject.GetValueFromDict<string>(block, "blocked_at", string.Empty, false);
                info.m_BlockedAt = System.DateTime.Parse(unparsedDate);

                // finally, add this block to main block list
                blockedProfiles.Add(info);
            }
        }
    }

    /// <summary>
    /// The local list changes at once without waiting for the server; a failed server call is only
    /// logged and the local entry stays for this session.
    /// </summary>
    public void AddBlockedPlayer(int a_UserId)
    {
        JALVIBEXServerManager.BlockUser(a_UserId, OnBlockUserResponse);

        if (blockedProfiles == null)
        {
            blockedProfiles = new List<BlockInfo>();
        }

        blockedProfiles.Add(new BlockInfo(a_UserId, System.DateTime.Now));
        Debug.Log("Successfully added user id: " + a_UserId + " to local block list!");
    }

    private void OnBlockUserResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
        }
        else
        {
            Debug.LogError("Error blocking player. Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Sends the unblock request, removes every entry for the id, restores the user's rows, and
    /// restarts the fade so the restored text is fully visible before fading again.
    /// </summary>
    public void RemoveBlockedPlayer(int a_UserId)
    {
        JALVIBEXServerManager.UnBlockUser(a_UserId, OnUnblockUserResponse);

        for (int i = 0; i < blockedProfiles.Count; i++)
        {
            if (blockedProfiles[i].m_BlockedUserId == a_UserId)
            {
                // remove user from list
                blockedProfiles.RemoveAt(i);
                // Steps back so the entry that slid into index i is checked too, which removes
                // duplicate entries for the same id.
                i--;
            }
        }

        for (int i = 0; i < m_SpawnedMessages.Count; i++)
        {
            if (m_SpawnedMessages[i].m_UserId == a_UserId)
            {
                m_SpawnedMessages[i].RestoreMessage();
            }
        }

        StopChatHiding();
        StartChatHiding();
    }

    private void OnUnblockUserResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
        }
        else
        {
            Debug.LogError("Error unblocking player. Error: " + a_Response.m_Error);
        }
    }
}

/// <summary>
/// One entry of the local block list: the blocked user's id and when the block was made, read from
/// the server or taken from the local clock when added here.
/// </summary>
public class BlockInfo
{
    public int m_BlockedUserId;
    public DateTime m_BlockedAt;

    public BlockInfo() { }

    public BlockInfo(int a_BlockedUserId, DateTime a_BlockedAt)
    {
        m_BlockedUserId = a_BlockedUserId;
        m_BlockedAt = a_BlockedAt;
    }
}
