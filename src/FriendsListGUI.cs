/*
 * Shows one page of the player's friends as a scrolling grid of boxes, from which a friend can be
 * invited into the current multiplayer room or lobby slot. Enabling the panel requests page 1 from
 * the server. The response callback then parses, sorts and filters the friends and spawns one box
 * for each friend not already present. Disabling destroys the boxes again. Choosing a box opens a
 * confirmation popup whose accept handler sends the invite one of two ways, depending on whether a
 * multiplayer scene is loaded, and then closes the panel. Page changes destroy the old boxes
 * before the next page is requested.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class FriendsListGUI : MonoBehaviour
{
    /// <summary>
    /// Replaced as a whole by each response in GotFriendsList and emptied by ClearFriendsList.
    /// </summary>
    public List<FriendProfileData> m_FriendsData = new List<FriendProfileData>();
    /// <summary>
    /// Boxes spawned for the current page; ClearFriendsList destroys their game objects and empties
    /// this list, so every spawned box must be added here.
    /// </summary>
    protected List<SingleFriendBox> m_ListSpawns = new List<SingleFriendBox>(); 
    private static FriendsListGUI _instance;
    /// <summary>
    /// Static total read by MaxPages to size the page count.
    /// </summary>
    public static int m_NumberOfTotalFriends;
    public UIDraggablePanel m_Draggable;
    public UIGrid m_Grid;
    /// <summary>
    /// Static flag that is true from OnEnable until OnDisable.
    /// </summary>
    public static bool m_FriendsListGUIEnabled = false;
    public SingleFriendBox m_FriendBoxPrefab;
    public MultiplayerLobbyPlayerSlot m_CurrentPlayerSlot;
    public LoadingPopup m_LoadingScreen;
    public UILabel m_NoFriendsLabel;
    public SimplePopupDisplay m_SimplePopup;
    public UILabel m_CurrentPageNumber;
    public UILabel m_MaxPageNumbers; 
   
    public const int NUMBER_OF_FRIENDS_PER_PAGE = 20;
    protected int m_CurrentPage = 1;
    protected FriendProfileData m_CurrentFriendData;
    /// <summary>
    /// Health bar slot index that OnPopupAccepted fills with the pending invitee in a multiplayer
    /// scene; -1 means no slot, and it is reset to -1 after use and on disable.
    /// </summary>
    public int m_InviteID = -1;

    /// <summary>
    /// Finds a scene instance lazily if Awake has not run yet; Awake overwrites it with the latest
    /// awakened instance.
    /// </summary>
    public static FriendsListGUI instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (FriendsListGUI)FindObjectOfType(typeof(FriendsListGUI));
            }
            return _instance;
        }
    }

    public static int MaxPages
    {
        get
        {
            // Rounds up so a partial page counts: 41 friends gives 41 / 20 = 2.05, ceiling 3; zero
            // friends gives 0 pages.
            return Mathf.CeilToInt((float)m_NumberOfTotalFriends / NUMBER_OF_FRIENDS_PER_PAGE);
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    void OnEnable()
    {
        // Each opening starts again at page 1, matching the request below.
        m_CurrentPage = 1;

        JALVIBEXServerManager.GetFriendsList(1, OnGotFriendListResponse, NUMBER_OF_FRIENDS_PER_PAGE);
        // The loading popup stays up until the response handler or the error coroutine hides it.
        m_LoadingScreen.Initialise("Loading Friends List", "Retrieving your friends, please wait...");
        m_NoFriendsLabel.gameObject.SetActive(false);
        m_FriendsListGUIEnabled = true;
    }

    void OnDisable()
    {
        // Destroying the boxes here means the next OnEnable rebuilds the grid from a fresh
        // response.
        ClearFriendsList();
        m_InviteID = -1;
        m_FriendsListGUIEnabled = false;
    }

    private void ClearFriendsList()
    {
        m_FriendsData.Clear();

        foreach (SingleFriendBox singleFriendBox in m_ListSpawns)
        {
            Destroy(singleFriendBox.gameObject);
        }

        m_ListSpawns.Clear();     
    }

    void OnGotFriendListResponse(bool a_Success, ServerResponse a_Response)
    {
        // A response can arrive after the panel was closed; such late responses are dropped so no
        // boxes are spawned into a hidden grid.
        if (!enabled || !gameObject.activeInHierarchy)
            return;

        if (a_Success)
        {
            Debug.Log("Successfully loaded all friends!");

            Dictionary<string, object>[] FriendListDict = JALVIBEXServerManager.ParseGetFriendsListResponseDict(a_Response.m_ResponseDict);
            var friendProfiles = JALVIBEXServerManager.DecipherFriendsList(FriendListDict);
            GotFriendsList(friendProfiles);
            m_LoadingScreen.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("Couldn't get friends data. Error: " + a_Response.m_Error);
            // The coroutine shows the error for three seconds and then deactivates this whole
            // panel, which runs OnDisable.
            StartCoroutine(ShowErrorMessage());
        }
    }

    IEnumerator ShowErrorMessage()
    {
    	m_LoadingScreen.Initialise("Error loading Friends List", "There was an error loading your friends list, please try again.");
    	yield return new WaitForSeconds(3.0f);
    	m_LoadingScreen.gameObject.SetActive(false);
    	this.gameObject.SetActive(false);
    }

    public void GotFriendsList(List<FriendProfileData> a_Friends)
    {
        m_FriendsData = a_Friends;
        m_CurrentPageNumber.text = m_CurrentPage.ToString();
        
        // An empty result shows 0 as the current page instead of 1.
        if (a_Friends.Count == 0)
        {
         	m_CurrentPageNumber.text = "0";
        }
        
        m_MaxPageNumbers.text = MaxPages.ToString();
        InitialiseFriendsList(m_FriendsData);
    }

    void InitialiseFriendsList(List<FriendProfileData> a_FriendsData)
    {
        if(a_FriendsData.Count > 0)
        {
            //Sort online friends first, then by most recent activity
            a_FriendsData.Sort(delegate(FriendProfileData p1, FriendProfileData p2) 
            { 
                if(p1.m_Online != p2.m_Online) 
                {
                    if(p1.m_Online)
                        return -1; 
                    
                    else
                        return 1; 
                }               
                
                // A larger m_LastActionAt comes first: p1 at 50 and p2 at 30 returns -1, putting
                // p1 ahead. Ties return 0, and List.Sort is not stable, so tied friends may appear
                // in any order.
                if (p1.m_LastActionAt != p2.m_LastActionAt)
                {
                    return (p1.m_LastActionAt > p2.m_LastActionAt) ? -1 : 1;               
                }
                
                return 0; 
            });

            // A friend is skipped if a Photon player with the same name is already in the room, or
            // if FriendAlreadyInRoom finds their id; only the remaining friends get a box.
            foreach (var item in a_FriendsData)
            {
                bool nameMatchFound = false;
                foreach (var playerItem in PhotonNetwork.otherPlayers)
                {
                    if (playerItem.name == item.m_UserName)
                    {
                        nameMatchFound = true;
                        break;
                    }
                }
                if (!nameMatchFound && !FriendAlreadyInRoom(item.m_UserId))
                    m_ListSpawns.Add(InstantiateFriendBox(item));
            }
        }
        else
        {
            m_NoFriendsLabel.gameObject.SetActive(true);
        }

        // Both calls run even when no boxes were added: the grid lays out its new children and the
        // draggable panel returns to its starting scroll position.
        m_Grid.Reposition();      
        m_Draggable.ResetPosition();
        m_LoadingScreen.gameObject.SetActive(false);
    }

    SingleFriendBox InstantiateFriendBox(FriendProfileData a_Profile)
    {
        SingleFriendBox Item = Instantiate(m_FriendBoxPrefab);

        Item.InitialiseFriendBox(a_Profile, this);
        // Assigning the parent keeps the world transform, so local position and scale are reset
        // afterwards to put the box at unit scale under the grid.
        Item.transform.parent = m_Grid.transform;
        
        Item.transform.localPosition = Vector3.zero;
        Item.transform.localScale = Vector3.one;

        UIDragPanelContents dragContent = Item.GetComponent<UIDragPanelContents>();
        // Linking the draggable panel lets a drag on a box scroll the list; prefabs without this
        // component are left as they are.
        if (dragContent != null)
        {
            dragContent.draggablePanel = m_Draggable;
        }

        return Item;
    }

    bool FriendAlreadyInRoom(int a_FriendId)
    {
        // In a multiplayer scene a friend counts as present if they are a combatant or their id is
        // in the room's comma-separated invitedPlayers property; elsewhere only occupied lobby
        // slots holding an invitation for that id count.
        if (Helper.InMultiplayerScene())
        {
            foreach (var player in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
            {
                if (player.PlayerProfile.m_UserId == a_FriendId)
                    return true;
            }

            List<string> playerIDsAndNames = new List<string>();

            if (PhotonNetwork.room.customProperties.ContainsKey("invitedPlayers"))
            { 
                // Entries are split on commas and compared whole, so id 12 does not match an entry
                // of 123.
                playerIDsAndNames = new List<string>(PhotonNetwork.room.customProperties["invitedPlayers"].ToString().Split(','));
                if(playerIDsAndNames.Contains(a_FriendId.ToString()))
                {
                    return true;
                }
            }
        }
        else
        {
            foreach (MultiplayerLobbyPlayerSlot slot in MultiplayerLobbyManager.Instance.m_FriendsLobbyPlayerSlots)
            {
                if (slot.m_RoomPropertiesInvitation != null 
                    && !slot.m_RoomPropertiesInvitation.m_SlotIsEmpty
                    && slot.m_RoomPropertiesInvitation.m_UserId == a_FriendId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void FriendSelected(FriendProfileData a_Profile)
    {
        m_CurrentFriendData = a_Profile;
        // Both handlers are removed again in OnPopupAccepted and OnPopupCancelled, so one choice
        // detaches them before the next selection.
        m_SimplePopup.OnAcceptButtonClicked += OnPopupAccepted;
        m_SimplePopup.OnCancelButtonClicked += OnPopupCancelled;
        m_SimplePopup.InitPopup("Invitation Confirmation", "Are you sure you want to invite your friend: [FFFFFF]" + a_Profile.m_ActiveCharacter.m_Name + " (" + a_Profile.m_UserName + ")[-] to join your multiplayer room?", "Invite" , "Cancel");
    }

    void OnPopupAccepted()
    {
        m_SimplePopup.OnAcceptButtonClicked -= OnPopupAccepted;
        m_SimplePopup.OnCancelButtonClicked -= OnPopupCancelled;
        if (Helper.InMultiplayerScene())
        {
            // If a health bar slot was chosen, that slot shows the invitee's name with a spinner,
            // and the name is also stored in a room property keyed by the slot index, which Photon
            // shares with the room's other clients.
            MultiplayerRoomManager_Base.Instance.InvitePlayer(m_CurrentFriendData.m_UserId);

            if (m_InviteID != -1)
            {
                MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars[m_InviteID].m_PendingPlayer = m_CurrentFriendData.m_UserName;
                MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars[m_InviteID].m_SpinnerIcon.gameObject.SetActive(true);

                ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
                table.Add("PS" + m_InviteID, m_CurrentFriendData.m_UserName);
                PhotonNetwork.room.SetCustomProperties(table);

                m_InviteID = -1;
            }           
        }
        else
        {
            // Outside a multiplayer scene, the lobby slot held in m_CurrentPlayerSlot sends the
            // invite.
            m_CurrentPlayerSlot.SendFriendInvite(m_CurrentFriendData);            
        }

        // Logs an analytics event: the lobby event when MapType is 0, otherwise the versus event.
        if (MultiplayerLobbyManager.MapType == 0)
            AppMeasurementBinding.SpiritAnimals_MultiplayerLobby_InvitedFriend();
        else AppMeasurementBinding.SpiritAnimals_PVP_VersusLobby_InvitedFriend();

        // Closing the panel runs OnDisable, which clears the boxes and resets m_InviteID.
        gameObject.SetActive(false);
    }

    void OnPopupCancelled()
    {
        m_SimplePopup.OnAcceptButtonClicked -= OnPopupAccepted;
        m_SimplePopup.OnCancelButtonClicked -= OnPopupCancelled;
        // The panel stays open after a cancel, so another friend can be chosen.
        m_CurrentFriendData = null;
    }
    
    void NextPage()
    {
        // Pages are 1-based and capped at MaxPages; on the last page this does nothing.
        if(m_CurrentPage < MaxPages)
        {
            ClearFriendsList();
            m_CurrentPage += 1;
            JALVIBEXServerManager.GetFriendsList(m_CurrentPage, OnGotFriendListResponse, NUMBER_OF_FRIENDS_PER_PAGE);
            m_LoadingScreen.Initialise("Loading Friends List", "Retrieving your friends, please wait...");
            m_NoFriendsLabel.gameObject.SetActive(false);
        }
    }

    void PreviousPage()
    {
        // Page 1 is the lower bound; on it this does nothing.
        if(m_CurrentPage > 1)
        {
            ClearFriendsList();
            m_CurrentPage -= 1;
            JALVIBEXServerManager.GetFriendsList(m_CurrentPage, OnGotFriendListResponse, NUMBER_OF_FRIENDS_PER_PAGE);
            m_LoadingScreen.Initialise("Loading Friends List", "Retrieving your friends, please wait...");
            m_NoFriendsLabel.gameObject.SetActive(false);
        }
    }
}
