/*
 * Forwards a button click to the lobby manager's cancel-invite handler, passing this helper.
 */
using UnityEngine;

public class MultiplayerCancelInviteFriendButtonHelper : MonoBehaviour 
{
	[Header("MultiplayerCancelInviteFriendButtonHelper")]
	[SerializeField]
	private MultiplayerLobbyManager m_MultiplayerLobbyManager;
	
	void OnButtonWasClicked()
	{
        m_MultiplayerLobbyManager.CancelInviteAFriend(this);
	}
}
