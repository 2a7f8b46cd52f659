/*
 * Fills one friends-list entry from FriendProfileData: account name, active character and pet,
 * online state, last activity with its age, and region icon. Clicks go to whichever friends list
 * is set. Ages are measured from JALVIBEXServerManager.m_LastServerTime.
 */
using UnityEngine;
using System;

public class SingleFriendBox : MonoBehaviour
{
    public FriendProfileData m_CurrentFriend;
    public FriendsListGUI m_FriendsList;
    public CourtyardFriendsGUI m_CourtyardFriendsGUI;

    public UILabel m_FriendAccountName;
    public UILabel m_ActiveCharName;
    public UILabel m_ActiveCharPet;
    public UILabel m_OnlineStatus;
    public UILabel m_LastActivity;

    public UISprite m_RegionIcon;

    public void InitialiseFriendBox( FriendProfileData a_Profile, FriendsListGUI a_FriendsList )
    {
        m_CurrentFriend = a_Profile;
        m_FriendsList = a_FriendsList;
        m_FriendAccountName.text = a_Profile.m_UserName;

        if(a_Profile.m_ActiveCharacter != null)
        {
            m_ActiveCharName.text = a_Profile.m_ActiveCharacter.m_Name;
            m_ActiveCharPet.text = "Spirit Animal: " + a_Profile.m_ActiveCharacter.m_PetName;
        }
        else
        {
            m_ActiveCharName.text = "<No Active Characters>";
            m_ActiveCharPet.text = string.Empty;
            // Without an active character, the collider is disabled so the box takes no clicks.
            this.GetComponent<Collider>().enabled = false;
        }
       

        if(a_Profile.m_Online)
        {
           m_OnlineStatus.text = "[89FF13]Online[-]";
        }
        else
        {
           m_OnlineStatus.text = "[CCCCCC]Offline[-]";
        }


        string lLastSeenIn = "Unknown";

        switch(a_Profile.m_GameStatus)
        {
            case JALVIBEXServerManager.GameStates.NOT_SET:
            m_LastActivity.text = "Last activity unknown";
            break;
            // Shows the friend's current room when one is known, otherwise "Greenhaven".
            case JALVIBEXServerManager.GameStates.GREENHAVEN:
            m_LastActivity.text = "Last seen in "+ (a_Profile.m_CurrentRoom.Length > 0 ? a_Profile.m_CurrentRoom: "Greenhaven");
            break;
            case JALVIBEXServerManager.GameStates.MULTIPLAYER:
            m_LastActivity.text = "Last seen in Multiplayer";
            break;
            case JALVIBEXServerManager.GameStates.MY_ROOM:
             m_LastActivity.text = "Last seen in their Room";
            break;
            case JALVIBEXServerManager.GameStates.QUESTING:
            m_LastActivity.text = "Last seen Questing";
            break;
            case JALVIBEXServerManager.GameStates.RUNNER:
            m_LastActivity.text = "Last seen in Training";
            break;
        }

        //Pick the appropriate sprite
		string lCharacterRegion = a_Profile.m_ActiveCharacter != null ? a_Profile.m_ActiveCharacter.m_Region : null;
        // Null or empty regions hide the icon; an unrecognised region shows the icon with whatever
        // sprite name it already had.
        if (string.IsNullOrEmpty(lCharacterRegion))
			m_RegionIcon.gameObject.SetActive(false);
		else
		{
			if (lCharacterRegion == "Amaya")
				m_RegionIcon.spriteName = "clanIcon-amaya";
			else if(lCharacterRegion == "Eura")
				m_RegionIcon.spriteName = "clanIcon-eura";
			else if(lCharacterRegion == "Zhong")
				m_RegionIcon.spriteName = "clanIcon-zhong";
			else if(lCharacterRegion == "Nilo")
				m_RegionIcon.spriteName = "clanIcon-nilo";

			m_RegionIcon.gameObject.SetActive(true);
		}

		//Work out how LONG AGO the game status last changed
		// * you have to have been SEEN ELSEWHERE to show when they left the game to see you
		if((a_Profile.m_GameStatus != JALVIBEXServerManager.GameStates.NOT_SET) && (a_Profile.m_LastActionAt != DateTime.MinValue))
		{
			TimeSpan lDifference = JALVIBEXServerManager.m_LastServerTime - a_Profile.m_LastActionAt;

			// Each unit is floored. 1 day 20 hours gives "1 day ago"; 5 hours 40 minutes gives 0
			// days and "5 hours ago"; 50 seconds gives "a few moments ago". A last action after
			// the cached server time gives a negative span: -12 hours floors to -1 days and -12
			// hours, and the minutes are clamped to 0.
			int lDays = Mathf.FloorToInt((float)lDifference.TotalDays);
			if(lDays == 1)
			{
				m_LastActivity.text += " 1 day ago";
			}
			else if (lDays > 1)
			{
				m_LastActivity.text += " " + lDays + " days ago";
			}
			else
			{
				//We must be LESS than a day
				int lHours = Mathf.FloorToInt((float)lDifference.TotalHours);
				
				if(lHours == 1)
				{
					m_LastActivity.text += " 1 hour ago";
				}
				else if (lHours > 1)
				{
					m_LastActivity.text += " " + lHours + " hours ago";
				}
				else
				{
					//We are less than an hour
					int lMins = Mathf.FloorToInt((float)lDifference.TotalMinutes);
					if (lMins < 0)
						lMins = 0;

					if(lMins == 0)
					{
						m_LastActivity.text += " a few moments ago";
					}
					else if (lMins == 1)
					{
						m_LastActivity.text += " 1 minute ago";
					}
					else
					{
						m_LastActivity.text += " " + lMins + " minutes ago";
					}
				}
			}
		}

       // The box is activated only after all fields are filled.
       gameObject.SetActive(true);
    }
    /// <summary>
    /// Ignores clicks on friends without an active character; m_FriendsList is preferred over
    /// m_CourtyardFriendsGUI.
    /// </summary>
    private void OnClick()
    {
        if( m_CurrentFriend.m_ActiveCharacter != null )
        {
            if( m_FriendsList != null )
                m_FriendsList.FriendSelected(m_CurrentFriend);
            else if(m_CourtyardFriendsGUI != null )
                m_CourtyardFriendsGUI.FriendSelected(m_CurrentFriend);
        }
    }
}
