/*
 * Polls the game server from Update, first for the player's friend count and then, once friends
 * exist, for received multiplayer invitations every m_ReceivedInvitesCheckTime seconds. While no
 * friends are found, it re-checks the friend count every m_TimeBetweenFriendsCheck seconds. Each
 * request goes through JALVIBEXServerManager with a callback here that parses the response
 * dictionaries into InvitationData, replaces the sent or received list, and raises the static
 * Action events. m_CurrentInvitation is set when a pending received invite is found, and the
 * accept and decline responses read it back. Sending pushes the friend id onto a FIFO queue that
 * each send response pops, which pairs a failed send with its friend.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Messaging;

/// <summary>
/// One invitation as parsed from a server dictionary; m_Status is compared with the STATUS_
/// constants, and GotMyInvitations matches m_GameData against the current Photon room name.
/// </summary>
[System.Serializable]
public class InvitationData
{
	public const string STATUS_PENDING = "pending";
	public const string STATUS_ACCEPTED= "accepted";
	public const string STATUS_DECLINED = "declined";
	public const string STATUS_EXPIRED = "expired";
	
	public int m_InvitationId;
    public int m_SenderId;
    public string m_SenderUsername;
    public int m_ReceiverId;
    public string m_ReceiverUsername;
    public string m_Message;
    public string m_GameData;
    public string m_Status;
	/// <summary>
	/// Parsed with DateTime.Parse from the "valid_until" string and compared with
	/// JALVIBEXServerManager.m_LastServerTime, not with the local clock.
	/// </summary>
	public DateTime m_ValidUntil;
}

[System.Serializable]
public class FriendProfileData
{
	public int m_UserId;
	public string m_UserName;
	public bool m_Favourite;
	/// <summary>
	/// NOT_SET here and DateTime.MinValue on m_LastActionAt mean unknown; SingleFriendBox adds no
	/// "ago" text when either holds.
	/// </summary>
	public JALVIBEXServerManager.GameStates m_GameStatus = JALVIBEXServerManager.GameStates.NOT_SET;
	public DateTime m_LastActionAt = DateTime.MinValue;
	public bool m_Online;
	public bool m_PlayingGameWebsite;
	
	/// <summary>
	/// Null means the friend has no active character; SingleFriendBox then disables the box's
	/// collider and ignores clicks.
	/// </summary>
	public FriendCharacterData m_ActiveCharacter = null;
	
	/// <summary>
	/// Kept out of Unity serialization; SingleFriendBox shows it instead of "Greenhaven" when it is
	/// non-empty, so it defaults to empty rather than null.
	/// </summary>
	[System.NonSerialized]
	public string m_CurrentRoom = string.Empty;
}

public class FriendCharacterData
{
	public int m_CharacterId;
	public string m_Name;
	public int m_Level;
	public string m_PetName;
	public string m_Region;
}

/// <summary>
/// Singleton that polls the server for friends and received invites, and sends, accepts and
/// declines invitations through JALVIBEXServerManager.
/// </summary>
public class MultiplayerInvitesManager : MonoBehaviour 
{
    //Action for when an invite is sent
    public static Action<InvitationData> OnInviteSent;
    /// <summary>
    /// Receives the friend id dequeued from friendsIdQueue for the send that failed.
    /// </summary>
    public static Action<int> OnInviteSendFailed;
    
    //Action for when an invite is accepted/declined
    public static Action<string> OnInviteAccepted;
    public static Action OnInviteAcceptedFailed;
    public static Action<string> OnInviteDeclined;
    
    //Actions for invites
    public static Action<InvitationData> OnInvitationReceived;    
    public static Action<InvitationData> OnInvitationTimedOut;
    public static Action<InvitationData> OnInvitationWasDeclined;
    public static Action<InvitationData> OnInvitationWasAccepted;


    /// <summary>
    /// Both lists are replaced wholesale by each poll response, not merged, so they hold only what
    /// the last response returned.
    /// </summary>
    public List<InvitationData> m_ActiveSentInvites = new List<InvitationData>();
    public List<InvitationData> m_ActiveReceivedInvites = new List<InvitationData>();

    /// <summary>
    /// Friend ids in send order; each send response dequeues one, so responses must come back in
    /// the order the sends were made.
    /// </summary>
    private System.Collections.Generic.Queue<int> friendsIdQueue = new System.Collections.Generic.Queue<int>();
	
	/// <summary>
	/// Seconds between received-invite polls once the player has friends.
	/// </summary>
	public const float m_ReceivedInvitesCheckTime = 30.0f;

	/// <summary>
	/// Seconds between friend-count re-checks while the player has no friends.
	/// </summary>
	public const float m_TimeBetweenFriendsCheck = 600.0f;
	
	/// <summary>
	/// Starts at 0, so the first invite poll can run on the first frame the other conditions allow.
	/// </summary>
	protected float m_TimeTillNextCheck = 0.0f;

	protected InvitationData m_CurrentInvitation;

    //Once we've checked our friends we don't need to check again... but we have to keep checking our list.
    protected bool m_InitialFriendsChecked = false;
    /// <summary>
    /// Stops Update from issuing a GetNumFriends request every frame while the first one is
    /// outstanding; it is not reset, because m_InitialFriendsChecked takes over once a response
    /// arrives.
    /// </summary>
    protected bool m_FriendCheckPending = false;
    
    //Set when the player has friends
    public static bool m_HasFriends = false;

    public static bool m_AlreadyAcceptedInvite = false;

    #region Singleton
    private static MultiplayerInvitesManager _instance = null;
    /// <summary>
    /// Falls back to FindObjectOfType when Awake has not run yet, and returns null if no instance
    /// exists in the scene.
    /// </summary>
    public static MultiplayerInvitesManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MultiplayerInvitesManager)) as MultiplayerInvitesManager;
            }
            return _instance;
        }
    }
    #endregion Singleton
	
    private void Awake()
    {
        // Overwrites any earlier instance, so the most recently awakened component becomes the
        // singleton.
        _instance = this;
    }
    /// <summary>
    /// Sends the accept, then declines every other invite in m_ActiveReceivedInvites with a null
    /// callback, so those declines raise no OnInviteDeclined and report no errors.
    /// </summary>
    public void AcceptInvitation(int a_InvitationId)
    {
        JALVIBEXServerManager.AcceptMultiplayerInvitation(a_InvitationId, OnAcceptInviteResponse);

        // auto reject any other invites when I accept one 
        foreach (InvitationData inv in m_ActiveReceivedInvites)
        {
            if (inv.m_InvitationId != a_InvitationId)
            {
                JALVIBEXServerManager.DeclineMultiplayerInvitation(inv.m_InvitationId, null);
            }
        }
    }
	    
    /// <summary>
    /// On success, records the analytics event and passes the game data of m_CurrentInvitation, the
    /// invite last raised by ReceivedInvites, to OnInviteAccepted.
    /// </summary>
    private void OnAcceptInviteResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            Debug.Log("Successfully accepted multiplayer invitation.");
            AppMeasurementBinding.SpiritAnimals_MultiplayerLobby_AcceptedInvite();

            if ( OnInviteAccepted != null )
                OnInviteAccepted( m_CurrentInvitation.m_GameData );
        }
        else
        {
            Debug.LogError("Accept Invitation Failed. Error: " + a_Response.m_Error);

            if( OnInviteAcceptedFailed != null )
                OnInviteAcceptedFailed();
        }
    }

	public void DeclineInvitation( int a_InvitationId )
	{
		JALVIBEXServerManager.DeclineMultiplayerInvitation(a_InvitationId, OnDeclineInviteResponse);
	}
    
    /// <summary>
    /// On success, passes the game data of m_CurrentInvitation to OnInviteDeclined; failures are
    /// only logged.
    /// </summary>
    private void OnDeclineInviteResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
			Debug.Log("Successfully declined multiplayer invitation.");

            if( OnInviteDeclined != null )
                OnInviteDeclined( m_CurrentInvitation.m_GameData );
        }
        else
        {
            Debug.LogError("Decline Invitation Failed. Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Recomputes after each scene load whether invites may be polled: only outside the
    /// multiplayer, character selection and tutorial scenes and while no loading screen shows. The
    /// field starts false, so no polling happens before the first load this object sees.
    /// </summary>
    private void OnLevelWasLoaded(int index)
    {
        m_SomeCheck = !Helper.InMultiplayerScene() && JALVIBEXApplication.loadedLevelName != "scCharacterSelection" && JALVIBEXApplication.loadedLevelName != "scTutorial" && !LoadingScreen.IsLoadingScreenActive;
    }

   
    // Update is called once per frame
	void Update () 
	{
        //This has to be in the update to deal with login timing issues
        //If we're not logged in skip this
        if(CurrentUser.instance.isLoggedIn())
        {
            // First branch: one GetNumFriends request is in flight until its response sets
            // m_InitialFriendsChecked.
            if(!m_InitialFriendsChecked && !m_FriendCheckPending)
            {
                m_FriendCheckPending = true;
                JALVIBEXServerManager.GetNumFriends(OnGotNumFriendsResponse);
            }
            //If we have friends, then check if we have active invites to get
            else if( m_InitialFriendsChecked && m_HasFriends )
            {
                // The timer is counted down with scrTimeKeeper's delta time and is clamped only by
                // the reset after a check.
                if (m_TimeTillNextCheck > 0.0f)
                    m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
                
                if ( m_TimeTillNextCheck <= 0.0f && m_SomeCheck)
                {
                    //First we need the current server time. This gets back to us right away.
                        if (!CorePersistent.Instance.IsGuestAccount)
                            JALVIBEXServerManager.GetServerTime(null);
                        else
                            JALVIBEXLocalSaveManager.GetServerTime(null);

                    // The timer resets only when a check actually runs, so while m_SomeCheck is
                    // false the timer sits at or below zero and the poll fires on the first frame
                    // it turns true.
                    CheckReceivedInvitations();
                    m_TimeTillNextCheck = m_ReceivedInvitesCheckTime;
                }
            }
            //This is for the case that you don't have friends, but may establish new friends you need to recheck!
            else if( m_InitialFriendsChecked && ! m_HasFriends)
            {
                // No-friends branch: refetches the count every m_TimeBetweenFriendsCheck. If that
                // response finds friends, the next frame switches to the branch above with about
                // 600 seconds still on the timer, so the first invite poll waits that long and
                // then runs every 30 seconds.
                if (m_TimeTillNextCheck > 0.0f)
                    m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
                
                if ( m_TimeTillNextCheck <= 0.0f )
                {
                    JALVIBEXServerManager.GetNumFriends(OnGotNumFriendsResponse);
                    m_TimeTillNextCheck = m_TimeBetweenFriendsCheck;
                }
            }
        }
	}

    /// <summary>
    /// Static, so failures add up over every GetNumFriends response handled, including the periodic
    /// re-checks.
    /// </summary>
    private static int m_NumFailedAttempts = 0;
    
    /// <summary>
    /// On success, hands the dictionary to ParseGetFriendsListResponseDict, then decides from
    /// "total_count" (0 when missing) whether the player has friends.
    /// </summary>
    private void OnGotNumFriendsResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            JALVIBEXServerManager.ParseGetFriendsListResponseDict(a_Response.m_ResponseDict);

            int lTotalFriends = DatabaseBaseObject.GetValueFromDict<int>(a_Response.m_ResponseDict,"total_count",0);

            if(lTotalFriends == 0)
            {
                m_HasFriends = false;

                Debug.Log("Player has no friends!");

                //If we don't have friends we need to check here for friends periodically
                m_TimeTillNextCheck = m_TimeBetweenFriendsCheck;
            }
            else
            {
                m_HasFriends = true;
                Debug.Log("Player has friends!");
            }

             m_InitialFriendsChecked = true;
        }
        else
        {
            m_NumFailedAttempts ++;

            // Retries at once for failures 1 to 10; the 11th gives up, treats the player as
            // friendless and falls back to the periodic re-check.
            if(m_NumFailedAttempts <= 10)
            {
                Debug.LogError("Couldn't retrieve friends list. trying again... Error: " + a_Response.m_Error);
                JALVIBEXServerManager.GetNumFriends(OnGotNumFriendsResponse);
            }
            else
            {
                Debug.LogError("Failed to get your friends ["+m_NumFailedAttempts+"] times, giving up.");
                m_HasFriends = false;
                m_TimeTillNextCheck = m_TimeBetweenFriendsCheck;
                m_InitialFriendsChecked = true;
            }
           
        }
    }

	public InvitationData GetCurrentInvitation()
	{
		return m_CurrentInvitation;
	}


    public void CheckReceivedInvitations()
    {
        JALVIBEXServerManager.GetMyReceivedMultiplayerInvitations(OnGetMyReceivedInvitationsResponse);
    }

    /// <summary>
    /// Parse errors are caught and logged, so a bad entry, such as a "valid_until" that
    /// DateTime.Parse rejects, leaves m_ActiveReceivedInvites unchanged because ReceivedInvites is
    /// never reached.
    /// </summary>
    private void OnGetMyReceivedInvitationsResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            Debug.Log("Successfully got my received multiplayer invitations!");

            try
            {
                Dictionary<string, object>[] lInvitations = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
                var invitationList = DecipherInvitationsList(lInvitations);
                ReceivedInvites(invitationList);

            }
            catch(Exception e)
            {
                Debug.LogError("Error parsing received multiplayer invitations from response dictionary. Exception: " + e.Message);
            }
        }
        else
        {
            Debug.LogError("Getting Received Invitations Failed for some reason... Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Keeps the last pending, unexpired invite in list order. For statuses [pending, declined,
    /// pending], both valid, lIndex ends at 2. m_CurrentInvitation is set only when
    /// OnInvitationReceived has a subscriber, and the event fires again on every poll while the
    /// invite stays pending.
    /// </summary>
    public void ReceivedInvites(List<InvitationData> a_Invites)
    {
        m_ActiveReceivedInvites = a_Invites;

        if( a_Invites.Count > 0)
        {
            bool lFoundInvite = false;
            int lIndex = -1;

            //Check which ones are still pending
            for(int i = 0; i < m_ActiveReceivedInvites.Count;i++)
            {
				if(m_ActiveReceivedInvites[i].m_Status == InvitationData.STATUS_PENDING && JALVIBEXServerManager.m_LastServerTime < m_ActiveReceivedInvites[i].m_ValidUntil)
                {
                    lFoundInvite = true;
                    lIndex = i;
                }
            }

            if(OnInvitationReceived != null && lFoundInvite)
            {
                m_CurrentInvitation = m_ActiveReceivedInvites[lIndex];
                OnInvitationReceived(m_CurrentInvitation);
            }

        }
    }

    /// <summary>
    /// On failure, the response handler calls this again at once with no retry limit.
    /// </summary>
    public void CheckMySentInvitations()
    {
        JALVIBEXServerManager.GetMySentMultiplayerInvitations(OnGetMySentInvitationsResponse);
    }

    private void OnGetMySentInvitationsResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            Debug.Log("Successfully got my sent multiplayer invitations!");

            try
            {
                Dictionary<string, object>[] lInvitations = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
                var invitationList = DecipherInvitationsList(lInvitations);
                GotMyInvitations(invitationList);

            }
            catch(Exception e)
            {
                Debug.LogError("Error parsing sent multiplayer invitations from response dictionary. Exception: " + e.Message);
            }
        }
        else
        {
            Debug.LogError("Couldn't get my sent invitations for some reason. Going to retry... Error: " + a_Response.m_Error);
            CheckMySentInvitations();
        }
    }

    /// <summary>
    /// Reports only invites whose m_GameData equals the current Photon room's name, so nothing
    /// fires outside a room. Accepted is tested first, then declined, then expired status or a
    /// server time past m_ValidUntil.
    /// </summary>
    public void GotMyInvitations(List<InvitationData> a_Invitations)
    {
        m_ActiveSentInvites = a_Invitations;

        foreach(InvitationData lInv in m_ActiveSentInvites)
        {
            if(PhotonNetwork.room != null && PhotonNetwork.room.name == lInv.m_GameData)
            {
                //If accepted
				if(lInv.m_Status == InvitationData.STATUS_ACCEPTED)
                {
                    if(OnInvitationWasAccepted != null)
                        OnInvitationWasAccepted(lInv);
                }
                //If declined
				else if(lInv.m_Status == InvitationData.STATUS_DECLINED)
                {
                    if(OnInvitationWasDeclined != null)
                        OnInvitationWasDeclined(lInv);
                }
				//If expired - or we're now past the automated expiry date - I timed out!
				else if(lInv.m_Status == InvitationData.STATUS_EXPIRED || ((JALVIBEXServerManager.m_LastServerTime > lInv.m_ValidUntil) && (lInv.m_Status != InvitationData.STATUS_ACCEPTED)))
				{
					if(OnInvitationTimedOut != null)
                        OnInvitationTimedOut(lInv);
				}
            }
        }
    }

    /// <summary>
    /// Missing ints become -1 and missing strings become empty. A missing "valid_until" becomes an
    /// empty string, which DateTime.Parse rejects with a FormatException that the callers catch.
    /// </summary>
    public List<InvitationData> DecipherInvitationsList( Dictionary<string, object>[] a_Invitations )
    {
        List<InvitationData> lReturnList = new List<InvitationData>();

        foreach(Dictionary<string,object> lNextInvite in a_Invitations)
        {
            InvitationData lData = new InvitationData();

            lData.m_InvitationId = DatabaseBaseObject.GetValueFromDict<int>(lNextInvite, "id", -1);
            lData.m_SenderId = DatabaseBaseObject.GetValueFromDict<int>(lNextInvite, "sender_id", -1);
            lData.m_SenderUsername = DatabaseBaseObject.GetValueFromDict<string>(lNextInvite, "sender_username", string.Empty);
            lData.m_ReceiverId = DatabaseBaseObject.GetValueFromDict<int>(lNextInvite, "receiver_id", -1);
            lData.m_ReceiverUsername = DatabaseBaseObject.GetValueFromDict<string>(lNextInvite, "receiver_username", string.Empty);
            lData.m_Message = DatabaseBaseObject.GetValueFromDict<string>(lNextInvite, "message", string.Empty);
            lData.m_GameData = DatabaseBaseObject.GetValueFromDict<string>(lNextInvite, "game_data", string.Empty);
            lData.m_Status = DatabaseBaseObject.GetValueFromDict<string>(lNextInvite, "status", string.Empty);
            string lRetrievedDateTime = DatabaseBaseObject.GetValueFromDict<string>(lNextInvite, "valid_until", string.Empty);
            lData.m_ValidUntil = DateTime.Parse(lRetrievedDateTime);

            lReturnList.Add(lData);

        }

        return lReturnList;
    }

    /// <summary>
    /// The wave number is sent as a string, so the default gives "-1". The room name is read from
    /// PhotonNetwork.room, so this needs to be called while in a room. The invite is given 120
    /// seconds before it expires.
    /// </summary>
    public void SendInvitation(int a_FriendId, int a_WaveNumber = -1)
    {
      
      
        JALVIBEXServerManager.SendMultiplayerInvitation(a_FriendId, 
                                                             a_WaveNumber.ToString(),
                                                             PhotonNetwork.room.name,
                                                             120, // 120 sec / 2 minutes in seconds
                                                             OnSendInvitationResponse);
        friendsIdQueue.Enqueue(a_FriendId);

    }

    /// <summary>
    /// On success, sets the lobby's sent flag, builds InvitationData from the same keys
    /// DecipherInvitationsList reads, raises OnInviteSent, then drops the oldest queued friend id.
    /// </summary>
    private void OnSendInvitationResponse(bool a_Success, ServerResponse a_Response)
    {
        if(a_Success)
        {
            MultiplayerLobbyManager.m_InviteSent = true;

            InvitationData lData = new InvitationData();

            lData.m_InvitationId = DatabaseBaseObject.GetValueFromDict<int>(a_Response.m_ResponseDict, "id", -1);
            lData.m_SenderId = DatabaseBaseObject.GetValueFromDict<int>(a_Response.m_ResponseDict, "sender_id", -1);
            lData.m_SenderUsername = DatabaseBaseObject.GetValueFromDict<string>(a_Response.m_ResponseDict, "sender_username", string.Empty);
            lData.m_ReceiverId = DatabaseBaseObject.GetValueFromDict<int>(a_Response.m_ResponseDict, "receiver_id", -1);
            lData.m_ReceiverUsername = DatabaseBaseObject.GetValueFromDict<string>(a_Response.m_ResponseDict, "receiver_username", string.Empty);
            lData.m_Message = DatabaseBaseObject.GetValueFromDict<string>(a_Response.m_ResponseDict, "message", string.Empty);
            lData.m_GameData = DatabaseBaseObject.GetValueFromDict<string>(a_Response.m_ResponseDict, "game_data", string.Empty);
            lData.m_Status = DatabaseBaseObject.GetValueFromDict<string>(a_Response.m_ResponseDict, "status", string.Empty);
            string lRetrievedDateTime = DatabaseBaseObject.GetValueFromDict<string>(a_Response.m_ResponseDict, "valid_until", string.Empty);
            lData.m_ValidUntil = DateTime.Parse(lRetrievedDateTime);

            if(OnInviteSent != null)
                OnInviteSent(lData);
            friendsIdQueue.Dequeue();
        }
        else
        {
            Debug.LogError("Couldn't send invitation for some reason... Error: " + a_Response.m_Error);
            if (OnInviteSendFailed != null)
                OnInviteSendFailed(friendsIdQueue.Dequeue());
        }
    }

    //Force quit quest if player disconnected
    public void ForceQuitQuest()
    {
        // Only while the dungeon is unfinished: credits the gold and experience gained so far to
        // the persistent player data.
        if (!DungeonStateManager.instance.m_DungeonFinished)
        {
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(DungeonStateManager.instance.goldGainedInDungeon, true);
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(DungeonStateManager.instance.expGainedInDungeon, true);
            Debug.Log("FORCE QUIT QUEST::: Saved exp, gold and items!");
            Debug.Log("Gold earned in quest so far = " + DungeonStateManager.instance.goldGainedInDungeon +", exp gained so far = " + DungeonStateManager.instance.expGainedInDungeon);

        }
    }

    /// <summary>
    /// Gate for invitation polling in Update; it is written only by OnLevelWasLoaded.
    /// </summary>
    private bool m_SomeCheck = false;
}
