/*
 * Shows one friend-invitation slot in a multiplayer lobby and keeps it in step across clients
 * through a room custom property named by the slot index. The client that sends an invite writes a
 * RoomInvitationData record into that property each time the invites manager reports progress.
 * After a decline, timeout or failed send, it marks the record empty a few seconds later. Every
 * client polls the property from Update and redraws the name, status and "Invited by" labels from
 * it. Handlers are subscribed in OnEnable and removed in OnDisable, and room access assumes a
 * joined room.
 */
using System.Collections;
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Invitation state for one lobby slot, flattened to a seven-field comma-separated string so that
/// it fits in a single room property value.
/// </summary>
[System.Serializable]
public class RoomInvitationData
{
	public int m_UserId;
	public string m_UserName;
	public string m_CharName;
	public MultiplayerLobbyPlayerSlot.InvitationStatus m_Status;
	public DateTime m_InvitationValidUntil;
	/// <summary>
	/// Set once the invitation is over or the invited player has taken the slot; the property stays
	/// in the room with this flag instead of being removed.
	/// </summary>
	public bool m_SlotIsEmpty;

	public string m_InviterName;

	/// <summary>
	/// Field count that FromString and IsSlotEmpty require after splitting on commas; it must match
	/// the number of fields ToString writes.
	/// </summary>
	public const int NUM_VARS = 7;
	
	/// <summary>
	/// Writes the fields in this order: user id, user name, character name, status as its integer,
	/// valid-until time in invariant culture, "t" or "f" for the empty flag, and inviter name.
	/// </summary>
	public override string ToString()
	{
		string result = m_UserId.ToString() + "," + m_UserName + "," + m_CharName;
		result += "," + ((int)m_Status).ToString() 
				+ "," + m_InvitationValidUntil.ToString(CultureInfo.InvariantCulture) 
				+ "," + (m_SlotIsEmpty ? "t" : "f")
				+ "," + m_InviterName;
		Debug.Log("Room Invitation data string: " + result);		
		return result;
	}
	
	/// <summary>
	/// Reads the fields back by position. A string that does not split into exactly seven parts is
	/// only logged, and every field keeps its old value. The id and status go through int.Parse and
	/// the time through invariant DateTime.Parse, so malformed text throws. Any flag other than "t"
	/// reads as not empty.
	/// </summary>
	public void FromString(string a_String)
	{
		string[] values = a_String.Split(',');
		if(values.Length == NUM_VARS)
		{
			m_UserId = int.Parse(values[0]);
			m_UserName = values[1];
			m_CharName = values[2];
			int statusInt = int.Parse(values[3]);
			m_Status = (MultiplayerLobbyPlayerSlot.InvitationStatus)statusInt;
			m_InvitationValidUntil = DateTime.Parse(values[4], CultureInfo.InvariantCulture);
			if(values[5] == "t")
			{
				m_SlotIsEmpty = true;
			}
			else
			{
				m_SlotIsEmpty = false;
			}
			m_InviterName = values[6];
		}
		else
		{
			Debug.LogError("Error couldn't parse string about RoomInvitationData: " + a_String);
		}
	}
	
	/// <summary>
	/// Checks the empty flag without building an object; a string with the wrong field count counts
	/// as not empty.
	/// </summary>
	public static bool IsSlotEmpty(string a_String)
	{
		string[] values = a_String.Split(',');
		if(values.Length == NUM_VARS && values[5] == "t")
		{
			return true;
		}
		return false;
	}
}

public class MultiplayerLobbyPlayerSlot : MonoBehaviour 
{
	public enum InvitationStatus
	{
		NONE,
		SENDING,
		PENDING,
		SENDING_FAILED,
		TIMED_OUT,
		DECLINED,
		ACCEPTED
	}
	
	public UISprite m_BackgroundSprite;
	
	public UIImageButton m_ImageButton;
	/// <summary>
	/// Sprite names cached in OnEnable so that ResetImageButton and FreezeImageButton can restore
	/// or reuse them.
	/// </summary>
	private string m_NormalSprite;
	private string m_HoverSprite;
	private string m_OnHitSprite;
	[SerializeField]
	private MultiplayerCancelInviteFriendButtonHelper m_ButtonHelper;
	public MultiplayerCancelInviteFriendButtonHelper ButtonHelper
	{
		get{ return m_ButtonHelper;}
	}
	/// <summary>
	/// Receiver id of the last invite sent from this slot; OnInviteSent matches incoming events
	/// against it.
	/// </summary>
	protected int m_FriendId;

	public UILabel m_PlayerNameLabel;
	public UILabel m_PlayerStatusLabel;
	
	public UILabel m_InvitedByLabel;
	
	public FriendsListGUI m_FriendsList;
	
	public bool m_IsLocalPlayer;
	
	public FriendProfileData m_CurrentFriendData;
	public InvitationData m_CurrentInvitation;
	
	/// <summary>
	/// Last record read from the room for this slot; null when the slot's key is absent.
	/// </summary>
	public RoomInvitationData m_RoomPropertiesInvitation;

	/// <summary>
	/// Counts down once per frame. At zero, Update reads the room and reloads the counter from
	/// m_FramesPerCheck. With 10, the room is read on the first frame, since the counter starts at
	/// 0, and then on every eleventh frame.
	/// </summary>
	protected int m_FramesLeftTillCheck;
	protected int m_FramesPerCheck = 10;
	
	public int m_SlotIndex;
	
	public GameObject m_InviteFriendButton;
	
	/// <summary>
	/// Resets the slot to its empty look with the invite button shown. Unless a_Force is set, it
	/// does nothing while the status label contains "Sending" or "pending" (case-sensitive), so the
	/// polling in Update does not wipe an invite in progress.
	/// </summary>
	public void Clear(bool a_Nullify = true, bool a_Force = false)
	{
		if(a_Force || (!m_PlayerStatusLabel.text.Contains("Sending") && !m_PlayerStatusLabel.text.Contains("pending")))
		{
			m_PlayerNameLabel.text = string.Empty;
			m_PlayerStatusLabel.text = string.Empty;
			m_InvitedByLabel.text = string.Empty;
			if(a_Nullify)
			{
				NullifyFriendAndInvite();
			}
			m_InviteFriendButton.SetActive(true);
			if(ButtonHelper != null)
			{
				ButtonHelper.gameObject.SetActive(false);
				// The helper was just deactivated, so this line always turns the status label on.
				m_PlayerStatusLabel.gameObject.SetActive(!ButtonHelper.gameObject.activeSelf);
			}
		}
		
	}
	
	/// <summary>
	/// Fills the slot with a player and hides both the invite button and the helper button. An
	/// empty name is ignored unless a_Force is true. Expects ButtonHelper to be assigned.
	/// </summary>
	public void UpdateLabels(string a_PlayerName, string a_PlayerStatus, Color a_StatusColor, bool a_Force = false)
	{
		if(a_PlayerName != string.Empty || a_Force)
		{
			m_PlayerNameLabel.text = a_PlayerName;
			m_PlayerStatusLabel.text = a_PlayerStatus;
			m_PlayerStatusLabel.color = a_StatusColor;
			m_InviteFriendButton.SetActive(false);
			ButtonHelper.gameObject.SetActive(false);
			m_PlayerStatusLabel.gameObject.SetActive(!ButtonHelper.gameObject.activeSelf);
		}
	}
	
	
	/// <summary>
	/// A forced clear, so a re-enabled slot starts empty even if old status text remains; the
	/// sprites are cached here, before ResetImageButton needs them.
	/// </summary>
	void OnEnable () 
	{
		Clear(true, true);
		
		m_NormalSprite = m_ImageButton.normalSprite;
		m_HoverSprite = m_ImageButton.hoverSprite;
		m_OnHitSprite = m_ImageButton.pressedSprite;
		
		LinkInvitationEvents();
	}
	
	/// <summary>
	/// Drops all local invitation state and unsubscribes, so a disabled slot stops reacting to
	/// manager events; the room property itself is left unchanged.
	/// </summary>
	void OnDisable()
	{
		ResetImageButton();		
		NullifyFriendAndInvite();
		m_RoomPropertiesInvitation = null;
		
		DelinkInvitationEvents();
	}
	
	/// <summary>
	/// Polls this slot's room property. A slot already showing "Leader" or "Connected" is not
	/// redrawn from room data, so a joined player stays displayed once set.
	/// </summary>
	void Update()
	{
		if(PhotonNetwork.room == null)
		{
			return;
		}
		
		if(m_FramesLeftTillCheck == 0)
		{	// Save on cpu usage
			m_FramesLeftTillCheck = m_FramesPerCheck;
			
			
			UpdateSlotFromRoomData(false);
			
			// UpdateSlotFromRoomData has just loaded m_RoomPropertiesInvitation from the same key,
			// so it is non-null whenever the key exists.
			if(PhotonNetwork.room.customProperties.ContainsKey(HashtableKey) && !m_RoomPropertiesInvitation.m_SlotIsEmpty)
			{
                    if (m_PlayerStatusLabel.text != "Leader" && m_PlayerStatusLabel.text != "Connected")
                    {
                        RoomInvitationData data = new RoomInvitationData();
                        data.FromString((string)PhotonNetwork.room.customProperties[HashtableKey]);

                        m_RoomPropertiesInvitation = data;

                        // Runs only while this slot holds no friend data of its own; the sending
                        // client keeps its data until the invite ends.
                        if (m_CurrentFriendData == null)
                        {
                            m_CurrentFriendData = new FriendProfileData();
                            m_CurrentFriendData.m_UserId = data.m_UserId;
                            m_CurrentFriendData.m_UserName = data.m_UserName;

                            // If the invitation is for the local player
                            if (m_CurrentFriendData.m_UserId == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId)
                            {
                                // The invited player has arrived and sees its own slot. The
                                // display is cleared and the shared record is marked empty for
                                // every client. The slot then shows the local player's name as
                                // Leader on the host or Connected otherwise, and the switch below
                                // is skipped.
                                Clear(true, false);
                                RemoveInvitationDataFromRoom();

                                if (MultiplayerPhotonManager.IsHost)
                                {
                                    UpdateLabels(
                                        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName,
                                        "Leader",
                                        Color.green);
                                }
                                else
                                {
                                    UpdateLabels(
                                        PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName,
                                        "Connected",
                                        Color.green);
                                }
                                return;

                            }
                        }

                        // Failure statuses show no inviter. NONE has no case and leaves the labels
                        // as they were.
                        switch (data.m_Status)
                        {
                            case InvitationStatus.ACCEPTED:
                                {
                                    UpdateLabels(data.m_CharName, "<Invitation accepted!>\nJoining...", Color.black);
                                    m_InvitedByLabel.text = "Invited by\n[FFFFFF]" + data.m_InviterName + "[-]";
                                }
                                break;

                            case InvitationStatus.DECLINED:
                                {
                                    UpdateLabels(data.m_CharName, "<Invitation declined>", Color.black);
                                    m_InvitedByLabel.text = "Invited by\n[FFFFFF]" + data.m_InviterName + "[-]";
                                }
                                break;

                            case InvitationStatus.PENDING:
                                {
                                    UpdateLabels(data.m_CharName, "<Invitation pending...>", Color.black);
                                    m_InvitedByLabel.text = "Invited by\n[FFFFFF]" + data.m_InviterName + "[-]";
                                }
                                break;

                            case InvitationStatus.SENDING:
                                {
                                    UpdateLabels(data.m_CharName, "<Sending Invitation...>", Color.black);
                                    m_InvitedByLabel.text = "Invited by\n[FFFFFF]" + data.m_InviterName + "[-]";
                                }
                                break;

                            case InvitationStatus.SENDING_FAILED:
                                {
                                    UpdateLabels(data.m_CharName, "<Sending of Invitation failed!>", Color.black);
                                    m_InvitedByLabel.text = string.Empty;
                                }
                                break;

                            case InvitationStatus.TIMED_OUT:
                                {
                                    UpdateLabels(data.m_CharName, "<Invitation timed out>", Color.black);
                                    m_InvitedByLabel.text = string.Empty;
                                }
                                break;
                        }
                    }
			}
            else
            {
                    // The key is missing or the slot is marked empty, so the slot is reset unless
                    // a joined player is shown; Clear still keeps any "Sending" or "pending" text.
                    if (m_PlayerStatusLabel.text != "Connected" && m_PlayerStatusLabel.text != "Leader")
                    {
                        Clear(true, false);
                    }
            }
		}
		else
		{
			m_FramesLeftTillCheck--;
		}
	}
	
	private void LinkInvitationEvents()
	{
		MultiplayerInvitesManager.OnInvitationWasAccepted += OnInviteAccepted;
		MultiplayerInvitesManager.OnInviteSent += OnInviteSent;
		MultiplayerInvitesManager.OnInvitationWasDeclined += OnInviteDeclined;
		MultiplayerInvitesManager.OnInvitationTimedOut += OnInviteTimedOut;
		MultiplayerInvitesManager.OnInviteSendFailed += OnInviteSendFailed;
	}
	
	private void DelinkInvitationEvents()
	{
		MultiplayerInvitesManager.OnInvitationWasAccepted -= OnInviteAccepted;
		MultiplayerInvitesManager.OnInviteSent -= OnInviteSent;
		MultiplayerInvitesManager.OnInvitationWasDeclined -= OnInviteDeclined;
		MultiplayerInvitesManager.OnInvitationTimedOut -= OnInviteTimedOut;
		MultiplayerInvitesManager.OnInviteSendFailed -= OnInviteSendFailed;
	}
	
	private void ResetImageButton()
	{
		m_ImageButton.normalSprite = m_NormalSprite;
		m_ImageButton.hoverSprite = m_HoverSprite;
		m_ImageButton.pressedSprite = m_OnHitSprite;
	}
	
	/// <summary>
	/// Makes hover and press show the normal sprite, so the button gives no visual response.
	/// </summary>
	private void FreezeImageButton()
	{
		m_ImageButton.normalSprite = m_NormalSprite;
		m_ImageButton.hoverSprite = m_NormalSprite;
		m_ImageButton.pressedSprite = m_NormalSprite;

	}
	
	/// <summary>
	/// Refreshes m_RoomPropertiesInvitation from the room. With a_ReplaceFriendData true, it also
	/// replaces m_CurrentFriendData with a profile holding only the record's user id and name.
	/// Needs PhotonNetwork.room to be non-null.
	/// </summary>
	public void UpdateSlotFromRoomData(bool a_ReplaceFriendData = true)
	{
		if(PhotonNetwork.room.customProperties.ContainsKey(HashtableKey))
		{
			RoomInvitationData data = new RoomInvitationData();
			data.FromString((string)PhotonNetwork.room.customProperties[HashtableKey]);
			m_RoomPropertiesInvitation = data;
			if(a_ReplaceFriendData)
			{// Fill in stuff we dont get from the Room Properties, only whats necessary to show the user
				m_CurrentFriendData = new FriendProfileData();
				m_CurrentFriendData.m_UserId = data.m_UserId;
				m_CurrentFriendData.m_UserName = data.m_UserName;
			}
			
		}
		else
		{
			m_RoomPropertiesInvitation = null;
		}
	}
	
	/// <summary>
	/// Matches by receiver id because no invitation id is known yet; after this,
	/// m_CurrentInvitation lets the other handlers match by invitation id.
	/// </summary>
	private void OnInviteSent(InvitationData a_Invitation)
	{
		if(a_Invitation.m_ReceiverId == m_FriendId)
		{
			Debug.Log("Invite successfully sent!");
			m_PlayerStatusLabel.text = "<Invitation pending...>";
			m_CurrentInvitation = a_Invitation;
			
			UpdateInvitationDataForRoom(InvitationStatus.PENDING, m_CurrentFriendData, a_Invitation);
		}

	}
	
	private void OnInviteAccepted(InvitationData a_Invitation)
	{
		if(m_CurrentInvitation != null && a_Invitation.m_InvitationId == m_CurrentInvitation.m_InvitationId)
		{
            // Ignored once the slot shows a joined player or its label has been cleared to empty.
            if (m_PlayerStatusLabel.text != "Connected" && m_PlayerStatusLabel.text != string.Empty)
            {
                m_PlayerStatusLabel.text = "<Invitation accepted!>\nJoining...";
                UpdateInvitationDataForRoom(InvitationStatus.ACCEPTED, m_CurrentFriendData, a_Invitation);
            }
		}
	}

	/// <summary>
	/// Publishes DECLINED before nullifying, because the record is built from m_CurrentFriendData.
	/// The 4-second delay lets every client show the message before the slot is marked empty.
	/// </summary>
	private void OnInviteDeclined(InvitationData a_Invitation)
	{
		if(m_CurrentInvitation != null && a_Invitation.m_InvitationId == m_CurrentInvitation.m_InvitationId)
		{
			m_PlayerStatusLabel.text = "<Invitation declined>";
			UpdateInvitationDataForRoom(InvitationStatus.DECLINED, m_CurrentFriendData, a_Invitation);
			NullifyFriendAndInvite();
			StartCoroutine(DelayedRemoveInvitationDataFromRoom(4f));
		}
	}

	
	/// <summary>
	/// Same steps as a decline. The coroutine reads the room property, not this slot's fields, so
	/// nullifying after starting it does not change what it writes.
	/// </summary>
	private void OnInviteTimedOut(InvitationData a_Invitation)
	{
		if(m_CurrentInvitation != null && a_Invitation.m_InvitationId == m_CurrentInvitation.m_InvitationId)
		{
			m_PlayerStatusLabel.text = "<Invitation timed out>";
			UpdateInvitationDataForRoom(InvitationStatus.TIMED_OUT, m_CurrentFriendData, a_Invitation);
			StartCoroutine(DelayedRemoveInvitationDataFromRoom(4f));
			NullifyFriendAndInvite();
		}
	}
	
	/// <summary>
	/// Matched by friend id, since a failed send yields no invitation. It is published without
	/// InvitationData, so the expiry comes from server time.
	/// </summary>
	private void OnInviteSendFailed(int a_FriendId)
	{
		if(m_CurrentFriendData != null && a_FriendId == m_CurrentFriendData.m_UserId)
		{
			m_PlayerStatusLabel.text = "<Sending of Invitation failed>";
			UpdateInvitationDataForRoom(InvitationStatus.SENDING_FAILED, m_CurrentFriendData);
			StartCoroutine(DelayedRemoveInvitationDataFromRoom(4f));
			NullifyFriendAndInvite();
		}
	}
	
	/// <summary>
	/// Starts an invite from this slot. The id is stored for OnInviteSent, the manager is asked to
	/// send, and SENDING is published before any reply arrives. The slot shows the friend's active
	/// character name locally, while the record carries the user name in both name fields.
	/// </summary>
	public void SendFriendInvite(FriendProfileData a_ProfileData)		
	{
		m_FriendId = a_ProfileData.m_UserId;
		MultiplayerInvitesManager.instance.SendInvitation(a_ProfileData.m_UserId, -1);
		m_CurrentFriendData = a_ProfileData;
		m_PlayerNameLabel.text = a_ProfileData.m_ActiveCharacter.m_Name;
		m_PlayerStatusLabel.color = Color.black;
		m_PlayerStatusLabel.text = "<Sending invitation...>";
 		UpdateInvitationDataForRoom(InvitationStatus.SENDING, a_ProfileData);
		
	}
	
	public void NullifyFriendAndInvite()
	{
		m_CurrentFriendData = null;
		m_CurrentInvitation = null;
	}
	
	/// <summary>
	/// Writes this slot's record to the room. The expiry comes from the invitation when one exists,
	/// otherwise from the last known server time plus two minutes, so 10:00:00 gives 10:02:00. Only
	/// this slot's key is sent, so other slots' keys are left as they are.
	/// </summary>
	private void UpdateInvitationDataForRoom(InvitationStatus a_Status, FriendProfileData a_Profile, InvitationData a_Data = null)
	{
		
		RoomInvitationData data = new RoomInvitationData();
		data.m_UserId = a_Profile.m_UserId;
		data.m_UserName = a_Profile.m_UserName;
        data.m_CharName = a_Profile.m_UserName;
		data.m_Status = a_Status;
		data.m_SlotIsEmpty = false;
		data.m_InviterName = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName;
		if(a_Data == null)
		{
			data.m_InvitationValidUntil = JALVIBEXServerManager.m_LastServerTime + TimeSpan.FromMinutes(2);
		}
		else
		{
			data.m_InvitationValidUntil = a_Data.m_ValidUntil;
		}
		
		ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable();
		customProps[HashtableKey] = data.ToString();
		
		PhotonNetwork.room.SetCustomProperties(customProps);
	}
	
	private IEnumerator DelayedRemoveInvitationDataFromRoom(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);
		RemoveInvitationDataFromRoom();
	}
	
	/// <summary>
	/// Keeps the key and rewrites it with the empty flag set, so clients see the slot as finished
	/// rather than missing; the other fields keep their last values. Does nothing when the key is
	/// absent.
	/// </summary>
	public void RemoveInvitationDataFromRoom()
	{
		
		if(PhotonNetwork.room.customProperties.ContainsKey(HashtableKey))
		{
			RoomInvitationData data = new RoomInvitationData();
			data.FromString((string)PhotonNetwork.room.customProperties[HashtableKey]);
			
			data.m_SlotIsEmpty = true;
			
			ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable();
			customProps[HashtableKey] = data.ToString();
			
			PhotonNetwork.room.SetCustomProperties(customProps);
		}
	}
	
	/// <summary>
	/// Property name for this slot, "friendSlot2" for slot index 2; slots that share an index would
	/// share one record.
	/// </summary>
	public string HashtableKey
	{
		get{return "friendSlot" + m_SlotIndex.ToString();}
	}
}
