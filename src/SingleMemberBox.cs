/*
 * Fills one row of a member list with a player's name, friend state, block state, report option
 * and region icon. Its buttons forward actions to the owning CourtyardFriendsGUI and flash a
 * fading status message.
 */
using UnityEngine;

public class SingleMemberBox : MonoBehaviour
{
    public PlayerCombatant			m_Player;
    public CourtyardFriendsGUI      m_FriendsGUI;
    public UILabel                  m_FriendAccountName;
    public GameObject				m_AddFriendButton;
    public bool                     m_PlayerIsFriend;
    public UILabel                  m_AddFriendLabel;

	public GameObject               m_ReportButton;
	
    public GameObject				m_BlockButton;
	public UILabel                  m_BlockButtonLabel;
    public bool                     m_PlayerIsBlocked;

	public UILabel				    m_LastActivity;

    public UISprite                 m_RegionIcon;

    /// <summary>
    /// Must run before any button method, since they use the stored GUI and player. The row stays
    /// hidden until the end of this method.
    /// </summary>
    public void InitialiseMemberBox(CourtyardFriendsGUI a_FriendsGUI, PlayerCombatant a_Player)
    {
        m_FriendsGUI = a_FriendsGUI;

		m_Player = a_Player;
        m_FriendAccountName.text = a_Player.PlayerProfile.m_AccountName;

        // see if the player is in our friends list
        m_PlayerIsFriend = false;
        // Friendship is matched by exact account name, and the loop stops at the first hit.
        for (int i = 0; i < a_FriendsGUI.m_AllFriendNames.Count; i++)
        {
            if (a_FriendsGUI.m_AllFriendNames[i] == a_Player.PlayerProfile.m_AccountName)
            {
                m_PlayerIsFriend = true;
                break;
            }
        }
        RefreshButton();

        // see if we've blocked this user
        m_PlayerIsBlocked = false;
        // Blocking is matched by user id, unlike friendship, which uses the account name.
        for (int i = 0; i < ChatBoxManager.Instance.BlockedProfiles.Count; i++)
        {
            if (ChatBoxManager.Instance.BlockedProfiles[i].m_BlockedUserId == a_Player.PlayerProfile.m_UserId)
            {
                m_PlayerIsBlocked = true;
                break;
            }
        }

		m_BlockButtonLabel.text = m_PlayerIsBlocked ? "Unblock" : "Block";

		// remove option to report if already reported
		m_ReportButton.SetActive(!a_FriendsGUI.ReportedThisPlayer(m_FriendAccountName.text));

        // An unrecognised region still shows the icon, keeping whatever sprite it had before. An
        // empty region hides the icon.
        if (!string.IsNullOrEmpty(a_Player.PlayerProfile.m_Region))
        {
            string region = a_Player.PlayerProfile.m_Region;
            if (region == "Amaya")
            {
                m_RegionIcon.spriteName = "clanIcon-amaya";
            }
            else if (region == "Eura")
            {
                m_RegionIcon.spriteName = "clanIcon-eura";
            }
            else if (region == "Zhong")
            {
                m_RegionIcon.spriteName = "clanIcon-zhong";
            }
            else if (region == "Nilo")
            {
                m_RegionIcon.spriteName = "clanIcon-nilo";
            }
            m_RegionIcon.gameObject.SetActive(true);
        }
        else
        {
            m_RegionIcon.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public void AddFriendPressed()
    {
        // The button is hidden before branching. If a request was already sent this login, nothing
        // else happens and the button stays hidden.
        m_AddFriendButton.SetActive(false);
        if (m_PlayerIsFriend)
        {
            m_FriendsGUI.RemoveFriend(this);
			m_LastActivity.alpha = 1f;
			m_LastActivity.text = m_FriendAccountName.text + " Unfriended.";
			// Alpha is reset to 1 before the 4-second fade to 0, so repeated presses show the
			// message again.
			TweenAlpha.Begin(m_LastActivity.gameObject, 4, 0);
        }
        else
        {
            // User cannot be a friend and have sent a request this login

            if ( !(CourtyardFriendsGUI.FriendRequestSentThisLogin(m_Player.PlayerProfile.m_AccountName)) )
            {
                m_FriendsGUI.AddMemberFriend(this);
				m_LastActivity.alpha = 1f;
				m_LastActivity.text = "Friend Request Sent.";
				TweenAlpha.Begin(m_LastActivity.gameObject, 4, 0);
            }
        }
    }

    /// <summary>
    /// Has three states. A friend gets a Remove button. A player with a pending request this login
    /// gets no button. Anyone else gets an Add button.
    /// </summary>
    public void RefreshButton()
    {
        if (m_PlayerIsFriend)
        {
            if (!m_AddFriendButton.activeSelf)
            {
                m_AddFriendButton.SetActive(true);
            }
            m_AddFriendLabel.text = "Remove\nFriend";
        }
        else if (CourtyardFriendsGUI.FriendRequestSentThisLogin(m_Player.PlayerProfile.m_AccountName))
        {
            if (m_AddFriendButton.activeSelf)
            {
                m_AddFriendButton.SetActive(false);
            }
        }
        else
        {
            if (!m_AddFriendButton.activeSelf)
            {
                m_AddFriendButton.SetActive(true);
            }
            m_AddFriendLabel.text = "Add\nFriend";
        }
    }

	public void ReportPressed()
	{
		m_FriendsGUI.ReportMember( this );
		// Unlike the other actions, this also activates the status label before showing the
		// message.
		m_LastActivity.gameObject.SetActive(true);
		m_LastActivity.alpha = 1f;
		m_LastActivity.text = m_FriendAccountName.text + " Reported.";
		TweenAlpha.Begin(m_LastActivity.gameObject, 4, 0);
	}
	
    public void BlockPressed()
    {
        if (m_PlayerIsBlocked)
        {
            m_FriendsGUI.UnBlockUser( this );
			m_LastActivity.alpha = 1f;
			m_LastActivity.text = m_FriendAccountName.text + " Unblocked.";
			TweenAlpha.Begin(m_LastActivity.gameObject, 4, 0);
        }
        else
        {
            m_FriendsGUI.BlockMember(this);
			m_LastActivity.alpha = 1f;
			m_LastActivity.text = m_FriendAccountName.text + " Blocked.";
			TweenAlpha.Begin(m_LastActivity.gameObject, 4, 0);
        }
    }
}
