/*
 * One player's slot on the match-end stat panel. SetupPlayer fills the icon, name, award and
 * capture counts and stores the Photon player that later award messages are matched against.
 * AddFriend sends a friend request by the displayed name and hides the button at once, whatever
 * the reply; the reply is only logged.
 */
using UnityEngine;


public class WinScreenPlayer : MonoBehaviour 
{
	public UITexture m_PlayerIcon;
	public UILabel m_PlayerName;
	public UILabel m_AwardTitle;

	public UILabel m_CreepsCaptured;
	public UILabel m_PlayersCaptured;
	public UILabel m_TowersDestroyed;

	public GameObject m_ReadyLabel;
	public GameObject m_LeftRoomLabel;

    public UIButton m_AddToFriends;
    public PhotonPlayer m_PlayerRef;

    public void SetupPlayer(PhotonPlayer a_PlayerRef, Texture2D a_PlayerTexture, string a_PlayerName, string a_AwardTitle, int a_CreepsCaptured, int a_PlayersCaptured, int a_TowersDestroyed, bool a_CanAddFriend)
    {
        m_PlayerRef = a_PlayerRef;
        m_PlayerIcon.mainTexture = a_PlayerTexture;
        m_PlayerName.text = a_PlayerName;
        m_AwardTitle.text = a_AwardTitle;
        m_CreepsCaptured.text = a_CreepsCaptured.ToString();
        m_PlayersCaptured.text = a_PlayersCaptured.ToString();
        m_TowersDestroyed.text = a_TowersDestroyed.ToString();
        m_AddToFriends.gameObject.SetActive(a_CanAddFriend);
    }

    public void AddFriend()
    {
        // The request uses the name label text, so it depends on SetupPlayer having run.
        JALVIBEXServerManager.AddAsFriend(m_PlayerName.text, OnAddFriendResponse);
        m_AddToFriends.gameObject.SetActive(false);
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
}
