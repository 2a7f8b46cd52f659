/*
 * Holds one friend request (its id, the inviting user's id and the creation time) plus an optional
 * sender name used for display.
 */
using System;
using UnityEngine;

public class FriendRequestInfo {
	
	public int m_RequestId;
	public int m_InvitedByUserId;
	public DateTime m_CreatedAt;
	public string m_InvitedByUserName;
	
	public FriendRequestInfo() {}
	
	public FriendRequestInfo(int a_Id, int a_InvitedBy, DateTime a_CreatedAt) {
		m_RequestId = a_Id;
		m_InvitedByUserId = a_InvitedBy;
		m_CreatedAt = a_CreatedAt;
	}

	/// <summary>
	/// Falls back to the sender's numeric id when no name is set, so a request from user 42 with no
	/// name shows "42".
	/// </summary>
	public string UserNameToDisplay {
		get {
			if (string.IsNullOrEmpty(m_InvitedByUserName)) {
				return m_InvitedByUserId.ToString ();
			}
			return m_InvitedByUserName;
		}
	}
}
