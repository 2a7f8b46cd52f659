/*
 * Draws one chat row and runs its per-row actions. Initialise builds the label from the sender
 * name, colour and message, or a blocked notice, and RestoreMessage reruns it; LockMessage and
 * ShowMessageAsReported overwrite the text later. The info button opens a friend or non-friend
 * action popup, or for blocked rows an unblock confirm. The report, friend and block actions close
 * the popup through HidePopup before passing the row's stored id, name and text to the owning
 * ChatBoxManager.
 */
using System;
using System.Text;
using UnityEngine;

public class SingleChatMessage : MonoBehaviour
{
    private ChatBoxManager m_BoxManager;

    /// <summary>
    /// Sender id, -1 for system text from AddGeneralMessage; block and unblock match rows by it.
    /// </summary>
    public int m_UserId;
    public string m_AccountName;
    public string m_Message;

    public UILabel m_Label;
    public GameObject m_InfoButton;
    public GameObject m_HiddenPopup;
    public GameObject m_FriendHiddenPopup;
    public UISprite m_MessageHighlight;

    /// <summary>
    /// When true, the info button opens the unblock confirm instead of the action popup.
    /// </summary>
    private bool m_Blocked;
    /// <summary>
    /// Chooses which of the two popups opens and closes; refreshed from the friends list each time
    /// the info button is pressed.
    /// </summary>
    private bool m_Friend;

    public void Initialise(ChatBoxManager a_Manager, int a_UserId, string a_AccountName, string a_Message, bool a_Blocked, bool a_MyChatMessage)
    {
        RefreshFriendStatus();

        m_BoxManager = a_Manager;
        m_UserId = a_UserId;
        m_AccountName = a_AccountName;
        m_Message = a_Message;
        m_Blocked = a_Blocked;

        StringBuilder t_SB = new StringBuilder();

        if (!string.IsNullOrEmpty(a_AccountName) && !a_Blocked)
        {
            string accountNameModel = m_AccountName;

            // get account name model if one is assigned
            foreach (PlayerCombatant combatant in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
            {
                // The displayed name becomes the override of a combatant with the same account
                // name; if several match, the last one wins.
                if (combatant != null && combatant.m_MultiplayerController.m_ProfileData.m_AccountName == m_AccountName)
                {
                    accountNameModel = combatant.AccountNameModelOverride;
                }
            }

            string t_Colour = "[FFFF00]";

            if (a_MyChatMessage)
            {
                // The player's own messages use a different name colour from everyone else's.
                t_Colour = "[78AB46]";
            }

            t_SB.Append("    ");
            t_SB.Append(t_Colour).Append(accountNameModel).Append(":[-] ");

            // No info button on the player's own messages, nor on rows with no sender name.
            if(a_UserId == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId)
            {
                m_InfoButton.SetActive(false);
            }
        }
        else if(!a_Blocked)
        {
            m_InfoButton.SetActive(false);
        }

        if (!a_Blocked)
        {
            t_SB.Append(a_Message);
        }
        else {
            t_SB.Append("[FFFF00]" +a_AccountName+"[-][990000] has sent a message, but you have them blocked.[-]");
        }

        m_Label.text = t_SB.ToString();

        // check if message ran out of lines and if so, remove the unnessesary spaces.
        if (m_Label.relativeSize.y >= 2)
        {
            m_Label.text = m_Label.text.Replace(":[-] ", ":[-]");
        }

        gameObject.SetActive(true);
    }

    private void RefreshFriendStatus()
    {
        if (CourtyardFriendsGUI.Instance != null)
        {
            if (CourtyardFriendsGUI.Instance.m_AllFriendNames.Contains(m_AccountName))
            {
                m_Friend = true;
            }
            else
            {
                m_Friend = false;
            }
        }
    }

    public void InfoButtonPressed()
    {
        // Acts only when the label lies in the panel's visible area, so rows scrolled out of view
        // ignore presses.
        if (m_Label.panel.IsVisible(m_Label))
        {
            RefreshFriendStatus();

            if (!m_Blocked)
            {
                if (!m_Friend)
                {
                    m_HiddenPopup.SetActive(true);
                }
                else
                {
                    m_FriendHiddenPopup.SetActive(true);
                }

                // Stopping the fade also makes the log fully visible; dragging and wheel scrolling
                // stay locked until HidePopup unlocks them.
                m_BoxManager.StopChatHiding();
                m_BoxManager.CloseAllOtherInfoBoxes(this);
                m_BoxManager.m_Draggable.m_AllowDrag_ = false;
                m_BoxManager.m_Draggable.m_AllowMouseScroll_ = false;
            }
            else
            {
                // pop up unblock message.
                m_BoxManager.m_SimplePopup.InitPopup("Unblock Player", "You cannot see this message because you have this player blocked.", "Unblock", "Cancel");
                // Both handlers unsubscribe both events on either answer, as in the manager's
                // popup flows.
                m_BoxManager.m_SimplePopup.OnAcceptButtonClicked += OnUnblock;
                m_BoxManager.m_SimplePopup.OnCancelButtonClicked += UnblockCancelled;

                if (PlayerCombatant.m_Instance != null)
                {
                    PlayerCombatant.AddMouseMovementBlocker(this, false);
                }
            }
        }
    }

    private void OnUnblock()
    {
        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }

        m_BoxManager.m_SimplePopup.OnAcceptButtonClicked -= OnUnblock;
        m_BoxManager.m_SimplePopup.OnCancelButtonClicked -= UnblockCancelled;
        Debug.LogError("Going to unblock userId: " + m_UserId +" with username: "+m_AccountName);
        m_BoxManager.RemoveBlockedPlayer(m_UserId);
    }

    private void UnblockCancelled()
    {
        if (PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.RemoveMouseMovementBlocker(this);
        }

        m_BoxManager.m_SimplePopup.OnAcceptButtonClicked -= OnUnblock;
        m_BoxManager.m_SimplePopup.OnCancelButtonClicked -= UnblockCancelled;
    }

    /// <summary>
    /// Closes this row's popup, then restarts the fade only when ChatMP's background is hidden,
    /// passing HideInputArea as the callback when ChatMP asks for it. It unlocks dragging,
    /// repositions the grid, and centres on this row unless it is among the newest four.
    /// </summary>
    public void HidePopup()
    {
        if (!m_Friend)
        {
            m_HiddenPopup.SetActive(false);
        }
        else
        {
            m_FriendHiddenPopup.SetActive(false);
        }
        m_BoxManager.StopChatHiding();

        if (!ChatMP.Instance.m_Background.gameObject.activeInHierarchy)
        {
            System.Action t_Action = null;
            if(ChatMP.Instance.m_bHideInputOnChatLogFadeout) t_Action = ChatMP.Instance.HideInputArea;
            m_BoxManager.StartChatHiding(t_Action);
        }
        m_BoxManager.m_Draggable.m_AllowMouseScroll_ = true;
        m_BoxManager.m_Draggable.m_AllowDrag_ = true;

        m_BoxManager.m_Grid.Reposition();
        if (!m_BoxManager.IsLastXMessage(this, 4))
        {
            m_BoxManager.m_Centerer.CenterOnTransform(transform);
        }
    }

    /// <summary>
    /// Closes the popup without touching the fade, dragging or layout; CloseAllOtherInfoBoxes uses
    /// it.
    /// </summary>
    public void SwitchHidePopup()
    {
        if (!m_Friend)
        {
            m_HiddenPopup.SetActive(false);
        }
        else
        {
            m_FriendHiddenPopup.SetActive(false);
        }
    }

    /// <summary>
    /// Each action closes the popup first, restoring drag and fade state, before the manager opens
    /// its confirm popup.
    /// </summary>
    public void ReportPlayer()
    {
        HidePopup();
        m_BoxManager.ReportPlayer(m_AccountName, m_Message, this);
    }

    public void AddPlayer()
    {
        HidePopup();
        m_BoxManager.AddPlayerToFriendsList(m_UserId, m_AccountName);
    }

    public void BlockPlayer()
    {
        HidePopup();
        m_BoxManager.BlockPlayer(m_UserId, m_AccountName, m_Message);
    }

    /// <summary>
    /// Rebuilds the row as unblocked with a_MyChatMessage false, so the name takes the other-player
    /// colour even on the player's own message.
    /// </summary>
    public void RestoreMessage()
    {
        Initialise(m_BoxManager, m_UserId, m_AccountName, m_Message, false, false);
    }

    /// <summary>
    /// Replaces only the text and sets the blocked flag; the info button is left as it was.
    /// </summary>
    public void LockMessage()
    {
        StringBuilder t_SB = new StringBuilder();
        m_Blocked = true;

        t_SB.Append("[78AB46]" + m_AccountName + "[-][990000] has sent a message, but you have them blocked.[-]");

        m_Label.text = t_SB.ToString();
    }

    public void ShowMessageAsReported()
    {
        StringBuilder t_SB = new StringBuilder();

        t_SB.Append("[78AB46]").Append(m_AccountName).Append(":[-]\n");
        t_SB.Append("[FFFF00]").Append("MESSAGE REPORTED").Append("[-]");
        m_Label.text = t_SB.ToString();
        // Hides the info button, so the row offers no further actions.
        m_InfoButton.SetActive(false);
    }
}
