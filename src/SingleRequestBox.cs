/*
 * Fills one row for an incoming friend request and forwards accept, reject or block choices to the
 * friends GUI by request id.
 */
using UnityEngine;

public class SingleRequestBox : MonoBehaviour
{
    public FriendRequestInfo m_RequestInfo;
    public CourtyardFriendsGUI      m_FriendsGUI;
    public UILabel m_FriendAccountName;

    public void InitialiseRequestBox(CourtyardFriendsGUI a_FriendsGUI, FriendRequestInfo a_RequestInfo)
    {
        m_RequestInfo = a_RequestInfo;
        m_FriendsGUI = a_FriendsGUI;
        m_FriendAccountName.text = a_RequestInfo.UserNameToDisplay;
        gameObject.SetActive(true);
    }

    public void AcceptPressed()
    {
        m_FriendsGUI.AcceptFriendRequest(m_RequestInfo.m_RequestId);
    }

    public void RemovePressed()
    {
        m_FriendsGUI.RejectFriendRequest(m_RequestInfo.m_RequestId);
    }

    public void BlockPressed()
    {
        // Blocking passes the inviter's user id together with the request id.
        m_FriendsGUI.BlockUser(m_RequestInfo.m_InvitedByUserId, m_RequestInfo.m_RequestId);
    }
}
