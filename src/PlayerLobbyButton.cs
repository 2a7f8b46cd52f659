/*
 * Lobby list entry holding name and status labels plus the friend and invitation it stands for.
 */
using UnityEngine;

public class PlayerLobbyButton : MonoBehaviour 
{
	public UILabel m_PlayerNameLabel;
	public UILabel m_StatusLabel;
	
	[HideInInspector]
	public FriendProfileData m_CurrentFriendData = null;
    [HideInInspector]
    public InvitationData m_CurrentInvitation = null;
	
	/// <summary>
	/// Clears the friend each time the object is enabled; m_CurrentInvitation is kept.
	/// </summary>
	private void OnEnable()
	{
		m_CurrentFriendData = null;
	}
	
	private void OnClick()
	{
        
	}
	
	private void OnInvited()
	{
        
	}
    
    private void OnInviteAccepted( InvitationData a_Invitation )
    {
        // Matches by invitation id, not by reference.
        if ( m_CurrentInvitation != null && a_Invitation.m_InvitationId == m_CurrentInvitation.m_InvitationId)
        {
            
        }
    }
}
