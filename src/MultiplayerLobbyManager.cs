/*
 * Runs the multiplayer lobby over Photon. It connects, joins a random public room or creates a
 * private friends room, shows who is in the room and on which team, and on start sends every
 * client into the match scene. ShowMenu and LoadIntoGameDelayed choose the join path. Photon
 * callbacks such as OnJoinedRoom and OnPhotonRandomJoinFailed then take over, while Update drives
 * the loading popup and timed lobby refreshes. Room properties (mt, started, public, rs, diff) and
 * player properties (tm, charName, userId, loadProgress) carry state between clients. A start goes
 * through ForceStartPublicQueue on the host, then LaunchGame or DelayedLaunch into
 * DoLaunchGameNow, which runs once.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MultiplayerLobbyManager : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Instance and assigned directly in Start; CheckInstance reads it without
    /// triggering the scene search, so it can report false while Instance would still find an
    /// object.
    /// </summary>
    private static MultiplayerLobbyManager m_Instance;
	/// <summary>
	/// Set only in ForceStartPublicQueue, just before the LaunchGame RPC is sent to all clients, so
	/// the host's own copy of that RPC is ignored and the host launches through DelayedLaunch
	/// instead.
	/// </summary>
	private bool m_CalledLaunch = false;

    public PhotonView m_PhotonView = null;

    public GameObject m_MultiplayerGUIParent = null;
    public GameObject m_MultiplayerMenuParent = null;
    public GameObject m_MultiplayerPublicSelection = null;
    public GameObject m_MultiplayerFriendsSelection = null;
    public GameObject m_MultiplayerPublicLobbyParent = null;
	public GameObject m_Multiplayer2PublicLobbyParent = null;
    public GameObject m_MultiplayerFriendsLobbyParent = null;
	public GameObject m_MP1FriendsLobbyButtons;
	public GameObject m_MP2FriendsLobbyButtons;
    public GameObject m_ForceStartButton = null;
	public GameObject m_ForceStartButtonMP2;
    public GameObject m_MultiplayerTestPanel = null;

    public UILabel m_PublicGameSearchStatusLabel = null;
    public GameObject m_FriendLobbyHostParent = null;
    public GameObject m_FriendLobbyNonHostParent = null;
    public string m_AverageWaitTime = string.Empty;

    public UIImageButton m_InviteFriendsImageButton = null;
    public MultiplayerLobbyPlayerSlot[] m_FriendsLobbyPlayerSlots = null;
    public MultiplayerLobbyPlayerSlot[] m_MP2FriendsLobbyPlayerSlots = null;
    public UILabel m_FriendsLobbyDetailsLabel = null;
    public UILabel m_FriendsLobbyStartGameLabel = null;
    public FriendsListGUI m_FriendsListGUI = null;

    public UILabel m_WaitTimeLabel = null;
    public UILabel m_PhotonStatusLabel = null;
    public UIGrid m_RoomListingGrid = null;
    public MultiplayerRoomListing m_RoomListingToClone = null;

    /// <summary>
    /// Rows cloned from m_RoomListingToClone by UpdateRoomList; each one is destroyed and the list
    /// emptied before the next room list is built.
    /// </summary>
    private List<MultiplayerRoomListing> m_ClonedRoomListings = new List<MultiplayerRoomListing>();

    /// <summary>
    /// Static choices read by ShowMenu and LoadIntoGameDelayed: m_ChoosingPublicGame false means a
    /// friends lobby is created, and m_ChoseMP1 selects map type 0 when true and 1 when false.
    /// </summary>
    public static bool m_ChoosingPublicGame = true;
    public static bool m_ChoseMP1 = true;

    public bool m_InFriendsLobby = false;
    /// <summary>
    /// Turned on by the first DoLaunchGameNow call so later calls do nothing; OnDisable also checks
    /// it, so the Photon room is kept while the client loads into the match.
    /// </summary>
    private bool m_StartingGame = false;

    public static bool m_JoiningRoomFromInvite = false;

    public QuestMultiplayerSelector m_QuestMultiplayerSelector = null;
    public LoadingPopup m_LoadingPopup = null;
    public GameObject m_LoadingPopupCloseButton = null;
    public static bool m_InviteSent = false;
	/// <summary>
	/// Time at which the loading popup was opened, compared in Update with
	/// m_TimeTillCloseButtonShown: opened at 10.0, the close button appears once scrTimeKeeper
	/// passes 15.0.
	/// </summary>
	protected float m_TimeSinceLoadingShown = 0.0f;
	public const float m_TimeTillCloseButtonShown = 5.0f;

	public static bool m_LoadingIntoGameInProgress = false;

    public SimplePopupDisplay m_FullInventPopup = null;

	/// <summary>
	/// Stays at -1 until a public search starts; DoLaunchGameNow and UpdatePublicLobbyDetails
	/// subtract it from Time.timeSinceLevelLoad to get the wait so far.
	/// </summary>
	private float m_StartedLookingForPublicGame = -1.0f;
	/// <summary>
	/// Seconds left until Update's next lobby refresh; the first refresh comes 2 seconds into a
	/// room, later ones 5 or 15 seconds apart depending on map type.
	/// </summary>
	private float m_TimeForNextLobbyUpdate = 2.0f;
	/// <summary>
	/// Delay that TryStartGameDelayed waits before checking again that a public room is still full.
	/// </summary>
	public float m_TimeForAutoStart = 2.5f;

    /// <summary>
    /// While true, Update leaves the loading popup open even once joined, so
    /// FailedToJoinRoomMessage can keep its error visible for its five seconds.
    /// </summary>
    protected bool m_DontHideLoadingPopup = false;

    /// <summary>
    /// When true and no room is being created, GetPublicRoomParameters asks for rooms whose started
    /// property is "true", so a random join looks for a game already in progress.
    /// </summary>
    public static bool m_JoinExistingGame = false;
    public GameObject m_HelpfulSection = null;
    public UILabel m_HelpfulLabel = null;
    private string m_NextHelpfulText = string.Empty;

	public UICheckbox m_MP1Checkbox;
	public UICheckbox m_MP2Checkbox;
	public UILabel m_MapTypeTitle;
	public UILabel m_InvitesTitle;
	
	public GameObject[] m_ShowInMap2;
	public UILabel[] m_SwitchTeamBtnLabels;

	public UILabel m_GCPlayersLabel;
	public UILabel m_CQPlayersLabel;
	public UILabel m_MP2LobbyBottomLabel;
	public UIImageButton m_MP2JoinCurrentGameBtn;
	public UIImageButton m_MP2JoinCurrentGameDisabledBtn;
	public UILabel m_ExistingGameButtonLabel;

	public bool m_InAMultiplayerGameLobby = false;
	/// <summary>
	/// Blocks a second join or create request; it is cleared on OnEnable, cancel, FriendLobbyCancel
	/// and the automatic reconnect in Update.
	/// </summary>
	private bool m_JoinCreatePressed = false;

	/// <summary>
	/// Fallback state for a public join with both maps ticked: 0 means only one map was chosen, 1
	/// or 2 means map type 0 or 1 was tried first, and 3 means the other type has also been tried.
	/// </summary>
	private int m_MapTypeJoins = 0;

    public static MultiplayerLobbyManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // The scene search can come back null when no such component is loaded, so callers
                // of Instance may still receive null.
                m_Instance = FindObjectOfType(typeof(MultiplayerLobbyManager)) as MultiplayerLobbyManager;
            }
            return m_Instance;
        }
    }

    public static bool CheckInstance()
	{
        return (m_Instance != null);
    }

    /// <summary>
    /// Reads the room's mt property, giving 0 when there is no room or no mt key; the setter sends
    /// the value to the room and does nothing outside a room.
    /// </summary>
    public static int MapType
    {
        get
        {
            if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("mt") == true)
            {
                // The stored value is cast straight to int, so every writer of mt in this class
                // stores an int.
                return (int)PhotonNetwork.room.customProperties["mt"];
            }

            return 0;
        }
        set
        {
            if(PhotonNetwork.room != null)
            {
                var newProps = new Hashtable();
                newProps["mt"] = value;

                PhotonNetwork.room.SetCustomProperties(newProps);
            }
        }
    }

	void Awake()
	{
		// Registration with MultiplayerPhotonManager is how Photon callbacks such as OnJoinedRoom
		// and OnPhotonRandomJoinFailed reach this object; OnDestroy removes it again.
		MultiplayerPhotonManager.AddPhotonEventListener(this.gameObject);
	}

	void OnDestroy()
	{
		MultiplayerPhotonManager.RemovePhotonEventListener(this.gameObject);
	}

	void Start()
	{
		if(CorePersistent.Instance.IsDev5Build() == true)
		{
            m_MultiplayerTestPanel.SetActive(true);
		}
		else
		{
			m_MultiplayerTestPanel.SetActive(false);
		}

        // Start also claims the singleton, replacing any instance found earlier by the scene
        // search.
        m_Instance = this;
		
		m_InviteSent = false;
		
		PhotonNetwork.playerName = CorePersistent.Instance.m_WebUsername;
		
		// When offline a fresh connection is opened with the game-version string; when already
		// connected the local player's pvID property is set to null instead.
		if(PhotonNetwork.connected == false)
		{
			PhotonNetwork.ConnectUsingSettings("1.9.0");
		}
		else
		{
			if(PhotonNetwork.player != null)
			{
				var hash = new Hashtable();
				hash["pvID"] = null;
				PhotonNetwork.player.SetCustomProperties(hash);
			}
		}
	}

    /// <summary>
    /// Runs from the component's context menu in the Unity editor and switches Photon to its most
    /// detailed logging.
    /// </summary>
    [ContextMenu("Full Photon Logging")]
    void EnableFullPhotonLogging()
    {
        PhotonNetwork.logLevel = PhotonLogLevel.Full;
        PhotonNetwork.networkingPeer.DebugOut = DebugLevel.ALL;

		Debug.LogError("FULL PHOTON LOGGING!");
    }

	void Update()
	{
		// Difficulty keys only work on a dev5 build while in a room; keys 1, 2 and 3 write diff 0,
		// 1 and 2 to the room and flash the choice in the helpful label.
		bool debugButtons = CorePersistent.Instance.IsDev5Build() == true && PhotonNetwork.room != null;

		if (debugButtons)
		{
			if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
			{
				Debug.LogWarning("MP2 Difficulty set to Easy!");
				ShowHelpfulText("MP2 Difficulty set to Easy!");

				var newHash = new Hashtable();
				newHash["diff"] = 0;
				PhotonNetwork.room.SetCustomProperties(newHash);
			}
			if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
			{
				Debug.LogWarning("MP2 Difficulty set to Medium!");
				ShowHelpfulText("MP2 Difficulty set to Medium!");

				var newHash = new Hashtable();
				newHash["diff"] = 1;
				PhotonNetwork.room.SetCustomProperties(newHash);
			}
			if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
			{
				Debug.LogWarning("MP2 Difficulty set to Hard!");
				ShowHelpfulText("MP2 Difficulty set to Hard!");

				var newHash = new Hashtable();
				newHash["diff"] = 2;
				PhotonNetwork.room.SetCustomProperties(newHash);
			}
		}

		// The raw state name goes to the status label, while the popup body shows the
		// camel-case-split form from SplitCamelCase.
		string connStatus = PhotonNetwork.connectionStateDetailed.ToString();
		string connStatusCS = DatabaseBaseObject.SplitCamelCase(connStatus);

        m_PhotonStatusLabel.text = "STATUS: " + connStatus;

		// Popup handling is skipped while joining from an invite or while the friends list is
		// open, so neither has its view covered by the connection popup.
		if(m_JoiningRoomFromInvite == false && m_FriendsListGUI.gameObject.activeInHierarchy == false)
		{
			if(PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby
            || PhotonNetwork.connectionStateDetailed == PeerState.Joined)
			{
                if (m_DontHideLoadingPopup == false)
                {
                    m_LoadingPopup.gameObject.SetActive(false);
                }
			}
			else
			{
				// When disconnected the popup says it is connecting; when connected but not yet in
				// a lobby or room it says it is joining or creating. Opening it hides the close
				// button and starts the timer; later frames only refresh the body and reveal the
				// button after five seconds.
				if(PhotonNetwork.connected == false)
				{
                    if(m_LoadingPopup.gameObject.activeInHierarchy == false)
                    {
                        m_LoadingPopup.Initialise("Connecting to Multiplayer", connStatusCS);
                        m_LoadingPopupCloseButton.SetActive(false);
						m_TimeSinceLoadingShown = scrTimeKeeper.Instance.f_time;
                    }
                    else
                    {
                        m_LoadingPopup.m_Body.text = connStatusCS;

						if(m_TimeSinceLoadingShown+m_TimeTillCloseButtonShown < scrTimeKeeper.Instance.f_time && m_LoadingPopupCloseButton.activeInHierarchy == false)
						{
							m_LoadingPopupCloseButton.SetActive(true);
						}
                    }
				}
				else
				{
	                if(m_LoadingPopup.gameObject.activeInHierarchy == false)
	                {
	                    m_LoadingPopup.Initialise("Joining/Creating Room", connStatusCS);
                        m_LoadingPopupCloseButton.SetActive(false);
						m_TimeSinceLoadingShown = scrTimeKeeper.Instance.f_time;
	                }
	                else
	                {
	                    m_LoadingPopup.m_Body.text = connStatusCS;

						if(m_TimeSinceLoadingShown+m_TimeTillCloseButtonShown < scrTimeKeeper.Instance.f_time && m_LoadingPopupCloseButton.activeInHierarchy == false)
						{
							m_LoadingPopupCloseButton.SetActive(true);
						}
	                }
				}
			}
		}

		// This check sits outside the invite and friends-list guard: any frame in which the popup
		// is visible and Photon is disconnected clears the join flag and starts a new connection.
		if(m_LoadingPopup.gameObject.activeInHierarchy == true
		&& PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
            m_JoinCreatePressed = false;
            PhotonNetwork.ConnectUsingSettings("1.9.0");
		}
		
		if(PhotonNetwork.room != null)
		{
			// The refresh countdown only advances while in a room. With 0.3 seconds left and a
			// 0.5-second frame it drops to -0.2, the refresh runs, and the timer is reset.
			m_TimeForNextLobbyUpdate -= Time.deltaTime;
	        if(m_TimeForNextLobbyUpdate < 0.0f)
	        {
				// On this timer MapType 1 counts as blue. Friends-lobby slots refresh only for map
				// type 1, while public lobby text refreshes for either map type.
				bool lobbyIsBlue = MultiplayerLobbyManager.MapType == 1;

                if(m_InFriendsLobby == true)
                {
					if(lobbyIsBlue == true)
					{
						UpdateFriendsLobbyDetails();
					}
                }
                else
                {
                    UpdatePublicLobbyDetails();
                }

                // While an invitation is outstanding, sent invitations are polled and the server
                // time is requested, from the local save manager for guest accounts and from the
                // server manager otherwise.
                if(m_InviteSent == true)
                {
                    MultiplayerInvitesManager.instance.CheckMySentInvitations();

                    if(CorePersistent.Instance.IsGuestAccount == false)
                    {
                        JALVIBEXServerManager.GetServerTime(null);
                    }
                    else
                    {
                        JALVIBEXLocalSaveManager.GetServerTime(null);
                    }
                }

				m_TimeForNextLobbyUpdate = (lobbyIsBlue == true ? 5.0f : 15.0f);
	        }
		}
	}

    void OnEnable()
    {
        // Player properties are refreshed before ShowMenu, because ShowMenu can start the
        // automatic join in LoadIntoGameDelayed, and other clients read charName, userId and tm
        // from those properties.
        UpdatePlayerDataIfNew();
        ShowMenu();

        m_JoinCreatePressed = false;
        
		m_StartingGame = false;
        
		JALVIBEXServerManager.GetGlobalWaitTime(OnGetWaitTimeResponse);
        m_WaitTimeLabel.text = "Retrieving average wait time...";

		// Slot indices are assigned by array position. MP2 slots from index 4 upward are hidden
		// and keep whatever index they had.
		for(int i = 0; i < m_FriendsLobbyPlayerSlots.Length; i++)
		{
			m_FriendsLobbyPlayerSlots[i].m_SlotIndex = i;
		}

		for(int i = 0; i < m_MP2FriendsLobbyPlayerSlots.Length; i++)
		{
			if(i >= 4)
			{
				m_MP2FriendsLobbyPlayerSlots[i].gameObject.SetActive(false);
			}
			else
			{
				m_MP2FriendsLobbyPlayerSlots[i].m_SlotIndex = i;
			}
		}
		
		// Check if player's inventory is full and show the popup if so.
		if(adv_InventoryManager.m_InventManager.IsFull(string.Empty) == true)
		{
			m_FullInventPopup.gameObject.SetActive(true);
		}
    }

    void OnDisable()
    {
        // The room is left only while this client is in a lobby and not launching, so the Photon
        // room stays open while the match scene loads.
        if(m_StartingGame == false
        && m_InAMultiplayerGameLobby == true)
        {
	        LeavePhotonRoom();
        }
    }

    /// <summary>
    /// Does nothing outside a room; the analytics call is made only for map types other than 0, and
    /// the lobby flag is cleared right after the leave request.
    /// </summary>
    void LeavePhotonRoom()
	{
		if(PhotonNetwork.room != null)
		{
			if(MultiplayerLobbyManager.MapType != 0)
			{
				AppMeasurementBinding.SpiritAnimals_PVP_VersusLobby_LeftLobby();
			}
			
            PhotonNetwork.LeaveRoom();
            m_InAMultiplayerGameLobby = false;
        }
    }

    /// <summary>
    /// A missing average_wait_time gives the -1 default and reads as "unknown.". Otherwise seconds
    /// are rounded up to whole minutes: 90 becomes 1.5 and then 2 minutes, 45 becomes 1 minute, and
    /// 0 stays 0 minutes. On failure the request is sent again straight away.
    /// </summary>
    void OnGetWaitTimeResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success == true)
        {
            float averageSecs = DatabaseBaseObject.GetFloatValueFromDict(a_Response.m_ResponseDict, "average_wait_time", -1.0f);
            if (averageSecs == -1.0f)
            {
                m_AverageWaitTime = "unknown.";
            }
            else
            {
                int roundedMins = Mathf.CeilToInt(averageSecs / 60.0f);
                m_AverageWaitTime = (roundedMins) + (roundedMins == 1 ? " minute." : " minutes.");
            }
            m_WaitTimeLabel.text = "Estimated wait time to join a team: [f3cb54]" + m_AverageWaitTime;
        }
        else
        {
            Debug.LogError("Couldn't get wait time for some reason...");
            JALVIBEXServerManager.GetGlobalWaitTime(OnGetWaitTimeResponse);
        }
    }

    public void ToggleGUIEnabled()
    {
        if(m_MultiplayerGUIParent.activeInHierarchy == true)
        {
            m_MultiplayerGUIParent.SetActive(false);
        }
        else
        {
			// If we're already in a room and joining / creating one, leave the room first.
            LeavePhotonRoom();

            m_MultiplayerGUIParent.SetActive(true);
        }
    }

    /// <summary>
    /// Serialises each part of the persistent player data and compares it with the local Photon
    /// player's current properties. Only keys that are missing or different go into one
    /// SetCustomProperties call, and nothing is sent when all of them match.
    /// </summary>
    void UpdatePlayerDataIfNew()
    {
        bool updateData = false;
        Hashtable _hashTable = new Hashtable();

        Hashtable currHash = PhotonNetwork.player.customProperties;

        string _profileJSON = PersistentPlayerData.m_PlayerData.m_PlayerProfile.ToJSON();
        string _appearanceJSON = PersistentPlayerData.m_PlayerData.m_PlayerAppearance.ToJSON();
        string _petJSON = PersistentPlayerData.m_PlayerData.m_CurrentPet.ToJSON();
        string _equipmentJSON = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.ToJSON();
        string _combatJSON = PersistentPlayerData.m_PlayerData.m_PlayerCombat.ToJSON();
        string _lairJSON = PersistentPlayerData.m_PlayerData.m_LairData.ToJSON();

        if (currHash.ContainsKey("profile") == false  
        || currHash["profile"].ToString() != _profileJSON)
        {
            updateData = true;
            _hashTable["profile"] = _profileJSON;
        }

        if (currHash.ContainsKey("appearance") == false 
        || currHash["appearance"].ToString() != _appearanceJSON)
        {
            updateData = true;
            _hashTable["appearance"] = _appearanceJSON;
        }

        if (currHash.ContainsKey("petData") == false 
        || currHash["petData"].ToString() != _petJSON)
        {
            updateData = true;
            _hashTable["petData"] = _petJSON;
        }

        if (currHash.ContainsKey("equipment") == false 
        || currHash["equipment"].ToString() != _equipmentJSON)
        {
            updateData = true;
            _hashTable["equipment"] = _equipmentJSON;
        }

        if (currHash.ContainsKey("combat") == false 
        || currHash["combat"].ToString() != _combatJSON)
        {
            updateData = true;
            _hashTable["combat"] = _combatJSON;
        }

        if (currHash.ContainsKey("lair") == false 
        || currHash["lair"].ToString() != _lairJSON)
        {
            updateData = true;
            _hashTable["lair"] = _lairJSON;
        }

        if (currHash.ContainsKey("charName") == false 
        || currHash["charName"].ToString() != PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
        {
            updateData = true;
            _hashTable["charName"] = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName;
        }

        // userId and level are compared as ints, so both properties are stored as ints by the
        // writes below.
        if (currHash.ContainsKey("userId") == false 
        || (int)currHash["userId"] != PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId)
        {
            updateData = true;
            _hashTable["userId"] = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId;
        }

        if (currHash.ContainsKey("level") == false 
        || (int)currHash["level"] != PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level)
        {
            updateData = true;
            _hashTable["level"] = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        }

        if (updateData)
        {
            PhotonNetwork.player.SetCustomProperties(_hashTable);
        }
    }

    /// <summary>
    /// Does nothing while a join or create is pending, or while already in a room. Otherwise it
    /// needs at least one map checkbox ticked, records the start of the search, and asks Photon for
    /// a random public room of the chosen map type.
    /// </summary>
    void JoinPublicGame()
	{
		if(m_JoinCreatePressed == false)
		{
			if(PhotonNetwork.room == null)
			{
				if(m_MP1Checkbox.isChecked == true || m_MP2Checkbox.isChecked == true)
                {
					// m_MapTypeJoins is reset here so that OnPhotonRandomJoinFailed only falls
					// back to the other map type when both boxes were ticked.
					m_MapTypeJoins = 0;

					// Check if they have a preference and set their MapType accordingly if so.
					var roomProps = new Hashtable();
					if(m_MP1Checkbox.isChecked == true && m_MP2Checkbox.isChecked == true)
					{
						// Range with int bounds excludes the upper bound. A result of 1 stores mt
						// 1 and sets m_MapTypeJoins to 2, so a failed join then retries with mt 0.
						int mt = UnityEngine.Random.Range(0,2); // 0 - 1
						roomProps["mt"] = mt;
						m_MapTypeJoins = (mt + 1);
					}
					else if(m_MP1Checkbox.isChecked == true)
					{
						roomProps["mt"] = 0;
					}
					else if(m_MP2Checkbox.isChecked == true)
					{
						roomProps["mt"] = 1;
					}
				

	                m_InFriendsLobby = false;
	                m_StartedLookingForPublicGame = Time.timeSinceLevelLoad;
	
	                // The expected properties filter the match, and a failure arrives in
	                // OnPhotonRandomJoinFailed. The join flag is set only after the request has
	                // been sent.
	                PhotonNetwork.JoinRandomRoom(GetPublicRoomParameters(roomProps), 0, MatchmakingMode.FillRoom, null, string.Empty);
	                m_JoinCreatePressed = true;
				}
				else
				{
					Debug.LogWarning("Will not join because no maps are selected!");
					// The helper label coroutine is started and stopped by name, because
					// StopCoroutine with a string only stops coroutines started by that same name;
					// restarting it gives a fresh three-second display.
					StopCoroutine("ShowSelectMapLabel");
					StartCoroutine("ShowSelectMapLabel");
				}
            }
            else
            {
                if(PhotonNetwork.room != null)
                {
                    Debug.LogError("Cannot join a public game because you are already in a room! [" + PhotonNetwork.room.name + "]");
                }
            }
        }
        else
        {
            Debug.LogWarning("Cannot join a public game because you are currently connecting/joining. State = " + 
                PhotonNetwork.connectionStateDetailed.ToString());
        }
    }

	/// <summary>
	/// Builds the room properties the same way as JoinPublicGame, but with no fallback tracking. It
	/// creates a visible, open room with no name passed, the given player cap, private not-started
	/// properties, and the lobby-listed keys.
	/// </summary>
	void CreateFriendsLobby(int a_PlayerCap)
	{
		if(m_JoinCreatePressed == false)
		{
            if(PhotonNetwork.room == null)
            {
				if(m_MP1Checkbox.isChecked == true || m_MP2Checkbox.isChecked == true)
                {
					// Check if they have a preference and set their MapType accordingly if so.
					var roomProps = new Hashtable();
					if(m_MP1Checkbox.isChecked == true && m_MP2Checkbox.isChecked == true)
					{
						roomProps["mt"] = UnityEngine.Random.Range(0,2); // 0 - 1
					}
					else if(m_MP1Checkbox.isChecked == true)
					{
						roomProps["mt"] = 0;
					}
					else if(m_MP2Checkbox.isChecked == true)
					{
						roomProps["mt"] = 1;
					}

	                m_InFriendsLobby = true;
	                PhotonNetwork.CreateRoom(null, true, true, a_PlayerCap, GetPrivateRoomParameters(roomProps), GetParametersToListInLobby());
	                m_JoinCreatePressed = true;
				}
				else
				{
					Debug.LogWarning("Will not create a friends lobby because no maps are selected!");
					StopCoroutine("ShowSelectMapLabel");
					StartCoroutine("ShowSelectMapLabel");
				}
            }
            else
            {
                if(PhotonNetwork.room != null)
                {
                    Debug.LogError("Cannot create a new private lobby because you are already in a room! [" + PhotonNetwork.room.name + "].");
                }
            }
        }
        else
        {
            Debug.LogWarning("Cannot create a public game because you are currently connecting/joining. State = " + 
                PhotonNetwork.connectionStateDetailed.ToString());
        }
    }

	/// <summary>
	/// ShouldShowMapSelection is false, so the room is not left here; only the join flag is cleared
	/// and ReturnToMenuFromLobby goes back through BackToMain.
	/// </summary>
	void CancelPublicQueue()
	{
		if(ShouldShowMapSelection == true)
        {
            LeavePhotonRoom();
        }

        m_JoinCreatePressed = false;
        ReturnToMenuFromLobby();
    }

    /// <summary>
    /// Host-side start. The seed is drawn from 0 to 9999998 and written as rs together with the
    /// current mt. The player index string is frozen from the current player list, and the room is
    /// marked started. Any player without a team is then assigned one, and the launch is sent.
    /// </summary>
    void ForceStartPublicQueue()
    {
        int randomSeed = UnityEngine.Random.Range(0, 9999999);

        var newProps = new Hashtable();
        newProps["rs"] = randomSeed;
		newProps["mt"] = MapType;
        PhotonNetwork.room.SetCustomProperties(newProps);
		
		MultiplayerPhotonManager.RoomIndexString = MultiplayerPhotonManager.CreatePlayerIndexString(PhotonNetwork.playerList);

        // Only a public map-type-1 room stays public once started; every other start marks the
        // room private and started.
        if(MapType == 1 && m_InFriendsLobby == false)
        {
            PhotonNetwork.room.SetCustomProperties(GetPublicGameStartedRoomParams(null));
        }
        else
        {
            PhotonNetwork.room.SetCustomProperties(GetGameStartedRoomParameters(null));
        }

        // Count allegience
		int noTeamCount = 0;
		int greencloakCount = 0;
		int curseMasterCount = 0;

		// Players without a tm property are not counted, and any tm value other than -1, 0 or 1 is
		// also left out of the counts.
		for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			if(PhotonNetwork.playerList[i].customProperties.ContainsKey("tm") == true)
			{
				switch((int)PhotonNetwork.playerList[i].customProperties["tm"])
				{
				case -1:
					noTeamCount++;
					break;
				case 0:
					greencloakCount++;
					break;
				case 1:
					curseMasterCount++;
					break;
				}
			}
		}

		// Each teamless player joins the smaller side, with ties going to team 0. With counts of 2
		// teamless, 1 on team 0 and 0 on team 1, the first goes to team 1 (1 > 0) and the second
		// to team 0 (1 <= 1).
		if(noTeamCount > 0)
		{
			for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
			{
				if(PhotonNetwork.playerList[i].customProperties.ContainsKey("tm") == true
				&& (int)PhotonNetwork.playerList[i].customProperties["tm"] == -1)
				{
					if(greencloakCount <= curseMasterCount)
					{
						// The local counters are raised straight away because the RPC changes
						// player data only after it is delivered, and later iterations still need
						// the updated balance.
						m_PhotonView.RPC("SetAllegience", PhotonTargets.All, PhotonNetwork.playerList[i].ID, 0);
						greencloakCount++;
					}
					else
					{
						m_PhotonView.RPC("SetAllegience", PhotonTargets.All, PhotonNetwork.playerList[i].ID, 1);
						curseMasterCount++;
					}
				}
			}
		}

		// The flag must be set before the RPC goes out, so that the copy of LaunchGame delivered
		// to the host is ignored; the host launches one second later through DelayedLaunch.
		m_CalledLaunch = true;
		m_PhotonView.RPC("LaunchGame", PhotonTargets.All, MapType, randomSeed);
		StartCoroutine(DelayedLaunch(MapType, randomSeed));
	}

	/// <summary>
	/// Finds the first slot of the current map type's slot array whose name label is empty, hands
	/// it to the friends list, and opens that list; when every slot is taken, nothing opens.
	/// </summary>
	void InviteAFriend()
	{
		bool foundEmptySlot = false;
		var targetSlots = (MapType == 0 ? m_FriendsLobbyPlayerSlots : m_MP2FriendsLobbyPlayerSlots);

		foreach(MultiplayerLobbyPlayerSlot playerSlot in targetSlots)
		{
			if(playerSlot.m_PlayerNameLabel.text == string.Empty)
			{
				foundEmptySlot = true;
				m_FriendsListGUI.m_CurrentPlayerSlot = playerSlot;
				break;
			}
		}

		if(foundEmptySlot == true)
		{
			m_FriendsListGUI.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A call without a source does nothing; otherwise only the first slot whose ButtonHelper is
	/// that source is cleared.
	/// </summary>
	public void CancelInviteAFriend(MultiplayerCancelInviteFriendButtonHelper a_Source = null)
	{
		if(a_Source == null)
		{
			return;
		}

		var targetSlots = (MapType == 0 ? m_FriendsLobbyPlayerSlots : m_MP2FriendsLobbyPlayerSlots);

		foreach(MultiplayerLobbyPlayerSlot playerSlot in targetSlots)
		{
			if(playerSlot.ButtonHelper != a_Source)
			{
				continue;
			}

			playerSlot.Clear(true, true);
			break;
		}
	}

	/// <summary>
	/// A host tells the other players, buffered so late joiners receive it too, and leaves one
	/// frame later. A non-host leaves and returns to the menu at once.
	/// </summary>
	void FriendLobbyCancel()
	{
		m_JoinCreatePressed = false;

		if(MultiplayerPhotonManager.IsHost == true)
		{
			m_InviteSent = false;
			m_PhotonView.RPC("FriendLobbyCancelled", PhotonTargets.OthersBuffered);
			StartCoroutine(LeaveRoomDelayed());
		}
		else
		{
			LeavePhotonRoom();
			ReturnToMenuFromLobby();
		}
	}

	/// <summary>
	/// A full room starts immediately; otherwise the room switches to public, not-started
	/// properties so random joins can fill it, and every client moves to the public lobby view.
	/// </summary>
	void FriendLobbyJoinQueue()
	{
		if(PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
		{
			ForceStartPublicQueue();
		}
		else
		{
			PhotonNetwork.room.SetCustomProperties(GetPublicRoomParameters(null));
			m_PhotonView.RPC("FriendLobbyEnteredQueue", PhotonTargets.All);
		}
	}

	void FriendLobbyStartNow()
	{
		ForceStartPublicQueue();
	}

	/// <summary>
	/// Hides the popup, sends the selector back to its main view and disconnects from Photon.
	/// </summary>
	void LoadingPopupClosed()
	{
		m_LoadingPopup.gameObject.SetActive(false);
		m_QuestMultiplayerSelector.BackToMain();
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Writes tm straight into each client's own copy of that player's property table instead of
	/// calling SetCustomProperties. Sending it to all targets is what keeps the copies in step.
	/// </summary>
	[PunRPC]
	public void SetAllegience(int a_PlayerID, int a_Allegience)
	{
		foreach(PhotonPlayer player in PhotonNetwork.playerList)
		{
			if(player.ID == a_PlayerID)
			{
				player.customProperties["tm"] = a_Allegience;
			}
		}
	}

	[PunRPC]
	public void LaunchGame(int a_MapType, int a_RandomSeed)
	{
		// Ignored on the host, which set m_CalledLaunch before sending; the other clients launch
		// as soon as the RPC arrives.
		if(m_CalledLaunch == false)
		{
			DoLaunchGameNow(a_MapType, a_RandomSeed);
		}
	}

	IEnumerator DelayedLaunch(int a_MapType, int a_RandomSeed)
	{
		// Runs on the host one second after the launch RPC is sent; if DoLaunchGameNow already
		// ran, m_StartingGame turns this call into a no-op.
		yield return new WaitForSeconds(1.0f);
		
		DoLaunchGameNow(a_MapType, a_RandomSeed);
	}

	/// <summary>
	/// Only the first call does anything. It raises Photon's disconnect timeout and send allowance
	/// for the scene load, reports the wait, seeds PRNG with the shared seed, lists the bundles to
	/// load, starts progress reporting, and loads the match scene through a blank scene.
	/// </summary>
	void DoLaunchGameNow(int a_MapType, int a_RandomSeed)
	{
		if(m_StartingGame == false)
		{
			PhotonNetwork.networkingPeer.DisconnectTimeout = 100000;
			PhotonNetwork.networkingPeer.SentCountAllowance = 50;
		    // A search started at 30.0 and a launch at 95.7 report 65 seconds. When no public
		    // search was started, the start value is -1, so the level time plus one second is
		    // reported.
		    int waitTimeSeconds = Mathf.FloorToInt(Time.timeSinceLevelLoad - m_StartedLookingForPublicGame);
			JALVIBEXServerManager.SubmitWaitTime(waitTimeSeconds, null);
	
			m_StartingGame = true;
			
			PRNG.SetSeed(a_RandomSeed);
        	Debug.LogWarning("Host has told me to start the game - loading into map type [" + a_MapType + "] with random seed of [" + a_RandomSeed + "]. My Player ID is [" + PhotonNetwork.player.ID + 
            "], and the roomPlayerIndex string is [" + MultiplayerPhotonManager.RoomIndexString + "] so my index is ["+MultiplayerPhotonManager.GetPhotonPlayerIndex(PhotonNetwork.player)+"].");
			
			// The seven shared bundles come first; map type 0 adds three region enemy sets and
			// five animal sound sets, and every map type then adds the five bundles after that
			// block.
			List<string> extraBundlesRequired = new List<string>()
			{
				// Always needed
				"BASE_ARMOUR",
				"BASE_ITEMS",
				"BASE_MODULAR_WEAPONS",
				"BASE_PLAYER_SOUNDS",
				"BASE_SKILLS",
				"BASE_SOUNDS",
				"BASE_WEAPONS",
			};

			// MapType 0 is Co-op and needs the extra enemies and sounds.
			if(a_MapType == 0)
			{
				extraBundlesRequired.Add("BASE_AMAYA_ENEMIES");
				extraBundlesRequired.Add("BASE_EURA_ENEMIES");
				extraBundlesRequired.Add("BASE_ZHONG_ENEMIES");

				extraBundlesRequired.Add("BASE_SHARED_SOUNDS_BEAR");
				extraBundlesRequired.Add("BASE_SHARED_SOUNDS_DEER");
				extraBundlesRequired.Add("BASE_SHARED_SOUNDS_JAGUAR");
				extraBundlesRequired.Add("BASE_SHARED_SOUNDS_RACOON");
				extraBundlesRequired.Add("BASE_SHARED_SOUNDS_SNAKE");
			}

			extraBundlesRequired.Add("BASE_BOSS_ENEMIES");
			extraBundlesRequired.Add("BASE_ENEMIES");
			extraBundlesRequired.Add("BASE_NILO_ENEMIES");
			extraBundlesRequired.Add("BASE_SHARED_SOUNDS_SPIDER");
			extraBundlesRequired.Add("BASE_MULTIPLAYER_ENEMIES");

			jalvibexAssetBundleManager.m_Instance.SetAdditionalBundlesRequiredForNextSceneLoad(extraBundlesRequired);
			
			// Don't load a new level or anything, just update our loading progress (percent) to be read by others
			StaticMono.GetInstance().StartCoroutine(UpdateLoadingProgressCoroutine());
			
			MultiplayerPhotonManager.SendDebugMessage("Now loading into Multiplayer scene through blank scene. " +
													  "Going to download required asset bundles before finishing load.");
			// Map type 0 loads Multiplayer01, and any other value sets the PvP loading flag and
			// loads Multiplayer03.
			if(a_MapType == 0)
			{
				JALVIBEXApplication.LoadLevelThroughBlank("Multiplayer01");
			}
			else
			{
				LoadingScreen.m_LoadingPvP = true;
				JALVIBEXApplication.LoadLevelThroughBlank("Multiplayer03");
			}
	    }
	}

    /// <summary>
    /// Started on the object from StaticMono.GetInstance() rather than on this component. It
    /// publishes loadProgress as 0, then every two seconds sends the asset bundle download
    /// progress, stopping once the room is gone or a multiplayer scene is loaded; the same table is
    /// reused for each send.
    /// </summary>
    IEnumerator UpdateLoadingProgressCoroutine()
    {
		if(PhotonNetwork.room != null)
        {
			Hashtable _hashTable = new Hashtable();
			_hashTable["loadProgress"] = 0.0f;
			PhotonNetwork.player.SetCustomProperties(_hashTable);

			while(PhotonNetwork.room != null
			   && !Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
			{
				yield return new WaitForSeconds(2.0f);
				
				_hashTable["loadProgress"] = jalvibexAssetBundleManager.GetDownloadProgress();
				PhotonNetwork.player.SetCustomProperties(_hashTable);
			}
        }
    }

    [PunRPC]
    void FriendLobbyCancelled()
    {
        Debug.LogWarning("A friend just cancelled their lobby - I should leave this room now...");
        // Each client that receives the buffered cancel leaves the room and goes back to the menu.
        LeavePhotonRoom();
        ReturnToMenuFromLobby();
    }
	
	[PunRPC]
	void TryStartGame()
	{
		// The RPC goes to everyone, but only the host schedules the delayed start, so a single
		// ForceStartPublicQueue runs.
		if(MultiplayerPhotonManager.IsHost == true)
		{
			StartCoroutine(TryStartGameDelayed(m_TimeForAutoStart));
		}
	}
	
	IEnumerator TryStartGameDelayed(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);
		
		// The delay allows the room to change before starting: if someone has left, or the room
		// has become a friends lobby, the start is dropped.
		if(m_InFriendsLobby == false && PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
		{
			ForceStartPublicQueue();
		}
	}
	
	IEnumerator LeaveRoomDelayed()
	{
		// Waits one frame after the cancel RPC is sent; with ShouldShowMapSelection false, only
		// the return to the menu runs afterwards.
		yield return null;
		
		if(ShouldShowMapSelection == true)
		{
			LeavePhotonRoom();
		}
		ReturnToMenuFromLobby();
	}

    [PunRPC]
    void FriendLobbyEnteredQueue()
    {
        Debug.LogWarning("We have just entered the public queue!");
        // Runs on every client: the room is treated as public from here on, each client restarts
        // its own wait timer, and the public view is shown and filled in.
        m_InFriendsLobby = false;
        m_StartedLookingForPublicGame = Time.timeSinceLevelLoad;

        ShowPublic();
        UpdatePublicLobbyDetails();
    }

    /// <summary>
    /// Rebuilds the visible room list from scratch: old rows are destroyed, then each RoomInfo gets
    /// a clone of the template row parented under the grid with unit scale and zero position, and
    /// the grid is laid out again.
    /// </summary>
    void UpdateRoomList()
    {
        for (int i = 0; i < m_ClonedRoomListings.Count; i++)
        {
            Destroy(m_ClonedRoomListings[i].gameObject);
        }
        m_ClonedRoomListings.Clear();

        RoomInfo[] roomList = PhotonNetwork.GetRoomList();
        for (int i = 0; i < roomList.Length; i++)
        {
            GameObject clonedGO = Instantiate(m_RoomListingToClone.gameObject) as GameObject;
            MultiplayerRoomListing clonedRoomListing = clonedGO.GetComponent<MultiplayerRoomListing>();
            clonedRoomListing.Initialise(roomList[i]);
            clonedRoomListing.transform.parent = m_RoomListingGrid.transform;
            clonedRoomListing.transform.localScale = Vector3.one;
            clonedRoomListing.transform.localPosition = Vector3.zero;
            clonedGO.SetActive(true);
            m_ClonedRoomListings.Add(clonedRoomListing);
        }

        m_RoomListingGrid.Reposition();
        m_RoomListingGrid.repositionNow = true;
    }
  
    /// <summary>
    /// A room counts as public only when its public property is the string "true"; anything else,
    /// including a missing key, opens the friends lobby view after the join.
    /// </summary>
    public void JoinRoomManually(RoomInfo a_RoomToJoin)
    {
        if (a_RoomToJoin.customProperties.ContainsKey("public") == true 
        && a_RoomToJoin.customProperties["public"].ToString() == "true")
        {
            m_InFriendsLobby = false;
        }
        else
        {
            m_InFriendsLobby = true;
        }

        PhotonNetwork.JoinRoom(a_RoomToJoin.name);
    }

    /// <summary>
    /// Redraws the friends lobby slots for the current map type. The host and non-host controls are
    /// toggled first. Slots showing Leader or Connected are cleared, so slots holding pending
    /// invites keep them. The master client then goes into slot 0, and each other player goes into
    /// the slot of an invite they accepted or else into the first free slot.
    /// </summary>
    void UpdateFriendsLobbyDetails()
    {
		m_FriendLobbyHostParent.SetActive(MultiplayerPhotonManager.IsHost == true);
		m_FriendLobbyNonHostParent.SetActive(MultiplayerPhotonManager.IsHost == false);

		var targetSlots = (MapType == 0 ? m_FriendsLobbyPlayerSlots : m_MP2FriendsLobbyPlayerSlots);

        foreach(MultiplayerLobbyPlayerSlot playerSlot in targetSlots)
        {
            if(playerSlot.m_PlayerStatusLabel.text == "Leader" || playerSlot.m_PlayerStatusLabel.text == "Connected")
            {   
	            playerSlot.Clear(false, false);
            }
        }
		
		// firstEmptySlotIndex starts at 1 because slot 0 belongs to the master client. After each
		// placement it moves past the slot used, and once the game has started the slots from
		// there on are cleared.
		int firstEmptySlotIndex = 1;
        for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {			
            int index = 0;
            string status = "Leader";
            if(PhotonNetwork.playerList[i].isMasterClient == false)
            {
                status = "Connected";
                index = firstEmptySlotIndex;
                firstEmptySlotIndex++;
            }

            string charName = PhotonNetwork.playerList[i].customProperties["charName"].ToString();
			
			// The name colour comes from tm: one colour for -1, which is also the default when tm
			// is missing, one for 0, and another for any other value. Names of players with tm 0
			// get " (G)" added, and other non -1 values get " (C)".
			var color = default(Color).FromHex("#840000");
			var playerIsGC = true;
			var playerIsCQ = true;
			if(PhotonNetwork.playerList[i].customProperties.ContainsKey("tm") == true)
			{
				playerIsGC = (int)PhotonNetwork.playerList[i].customProperties["tm"] == -1;
				playerIsCQ = (int)PhotonNetwork.playerList[i].customProperties["tm"] == 0;
				if(playerIsGC == true)
				{
					color = default(Color).FromHex("#840000");
				}
				else
				{
					color = (playerIsCQ == true ? default(Color).FromHex("#004900") : default(Color).FromHex("#600084"));
				}
			}

            if(status == "Leader")
            {
                targetSlots[index].UpdateLabels(charName, status, new Color(0.0f, 0.43f, 0.0f, 1.0f), false);
				targetSlots[index].m_PlayerNameLabel.color = color;
                if(playerIsGC == false)
				{
					targetSlots[index].m_PlayerNameLabel.text += (playerIsCQ == true ? " (G)" : " (C)");
				}
				
				targetSlots[index].NullifyFriendAndInvite();
				
				// Remove any invitations on my buttons!
				targetSlots[index].RemoveInvitationDataFromRoom();
            }
            else
            {              
				// If this is a new player
				string photonName = PhotonNetwork.playerList[i].name;
				bool matchesPreviousInvite = false;
				int playerUserId = -1;
				if(PhotonNetwork.playerList[i].customProperties.ContainsKey("userId") == true)
				{
					playerUserId = (int)PhotonNetwork.playerList[i].customProperties["userId"];
				}
				
				// Check if this player has accepted an invite!
				foreach(MultiplayerLobbyPlayerSlot playerSlot in targetSlots)
				{
					playerSlot.UpdateSlotFromRoomData(true);
					
					// Also check if the new player has accepted an invite!
					if(playerSlot.m_CurrentFriendData != null
					&& playerSlot.m_CurrentFriendData.m_UserId == playerUserId)
					{
						matchesPreviousInvite = true;
						break;
					}
				}

				// Chooses the first non-leader slot that either has no friend data (when the
				// player matched no invite) or holds this player's invite; after filling it, the
				// slot's invite data is removed from the room.
				for(int slotIndex = 0; slotIndex < targetSlots.Length; ++slotIndex)
				{
					var slot = targetSlots[slotIndex];
					
	                if(slot.m_PlayerStatusLabel.text != "Leader"
					&& ((slot.m_CurrentFriendData == null && matchesPreviousInvite == false)
					 || (slot.m_CurrentFriendData != null && slot.m_CurrentFriendData.m_UserId == playerUserId)))
	                {
                        slot.UpdateLabels(charName, status, Color.green, true);
                        slot.m_PlayerNameLabel.color = color;
						if(playerIsGC == false)
						{
							slot.m_PlayerNameLabel.text += (playerIsCQ == true ? " (G)" : " (C)");
						}
						
						slot.NullifyFriendAndInvite();
						
						// Remove any invitations on my buttons!
						slot.RemoveInvitationDataFromRoom();
						
						firstEmptySlotIndex = slotIndex+1;
						break;
					}
				}
            }
        }
		
		// If we've started the game, clear all remaining slots!
		if(PhotonNetwork.room != null)
		{
			// Casting a missing started key gives null here, which is not equal to "true", so the
			// trailing slots are left as they are.
			if((string)PhotonNetwork.room.customProperties["started"] == "true")
			{
				for(int i = firstEmptySlotIndex; i < targetSlots.Length; i++)
				{
					targetSlots[i].Clear(true, false);
				}
			}
		}
    }

    void UpdatePublicLobbyDetails()
    {
		// Here map type 0 selects the first public panel and anything else selects the map-type-2
		// panel; the force-start buttons appear only for the host on a dev5 build.
		bool lobbyIsBlue = MultiplayerLobbyManager.MapType == 0;

		if(MultiplayerPhotonManager.IsHost == true && CorePersistent.Instance.IsDev5Build() == true)
		{
			m_ForceStartButton.SetActive(true);
			if(m_ForceStartButtonMP2 != null)
			{
				m_ForceStartButtonMP2.SetActive(true);
			}
		}
		else
		{
			m_ForceStartButton.SetActive(false);
			if(m_ForceStartButtonMP2 != null)
			{
				m_ForceStartButtonMP2.SetActive(false);
			}
		}

		float timeLookingFor = Time.timeSinceLevelLoad - m_StartedLookingForPublicGame;

		// Minutes are rounded to the nearest whole number: 100 seconds is 1.67, which gives "2
		// minutes.", while anything that rounds to 0, such as 20 seconds, shows "< 1 minute.".
		int roundedMins = Mathf.RoundToInt(timeLookingFor / 60.0f);
		string waitTime = roundedMins + " minute" + (roundedMins != 1 ? "s" : string.Empty) + ".";
		if(roundedMins == 0)
		{
			waitTime = "< 1 minute.";
		}
		
		m_MultiplayerPublicLobbyParent.SetActive(lobbyIsBlue);
		m_Multiplayer2PublicLobbyParent.SetActive(!lobbyIsBlue);
		
		if(lobbyIsBlue == true)
		{
			// Update the currently selected public lobby bits
			string searchingText = "Olvan is searching for team members . . .\n" + PhotonNetwork.room.playerCount + " / " + PhotonNetwork.room.maxPlayers + " Greencloaks found:";
			searchingText += "\n\n" + PhotonNetwork.player.customProperties["charName"].ToString();
			for(int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
			{
				searchingText += "\n" + PhotonNetwork.otherPlayers[i].customProperties["charName"].ToString();
			}

			for(int i = PhotonNetwork.room.playerCount; i < PhotonNetwork.room.maxPlayers; i++)
			{
				searchingText += "\n" + "[Searching . . . ]";
			}
			
			searchingText += "\n\n" + "Average wait time: " + m_AverageWaitTime;
			searchingText += "\n" + "Your wait time so far: " + waitTime;

			m_PublicGameSearchStatusLabel.text = searchingText;
		}
		else
		{
			m_GCPlayersLabel.text = string.Empty;
			m_CQPlayersLabel.text = string.Empty;

			var gcCount = 0;
			var cqCount = 0;

			// Players with tm 0 are listed in m_GCPlayersLabel; all others, including tm -1 and a
			// missing tm, go to m_CQPlayersLabel. Only tm -1 names are written without a colour
			// tag.
			for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
			{
				bool playerIsGC = false;
				bool playerIsCQ = false;
				if(PhotonNetwork.playerList[i].customProperties.ContainsKey("tm") == true)
				{
					playerIsGC = (int)PhotonNetwork.playerList[i].customProperties["tm"] == -1;
					playerIsCQ = (int)PhotonNetwork.playerList[i].customProperties["tm"] == 0;
				}

				string text = string.Empty;
				if(playerIsGC == true)
				{
					text = PhotonNetwork.playerList[i].customProperties["charName"].ToString();
				}
				else
				{
					text = "[" 
						+ (playerIsCQ == true ? "#41CB41".Replace("#", string.Empty) : "#BF50E9".Replace("#", string.Empty)) 
						+ "]" + PhotonNetwork.playerList[i].customProperties["charName"].ToString()
						+ "[-]";
				}

				if(playerIsCQ == true)
				{
					if(m_GCPlayersLabel.text != string.Empty)
					{
						m_GCPlayersLabel.text += "\n";
					}
					m_GCPlayersLabel.text += text;
					gcCount++;
				}
				else
				{
					if(m_CQPlayersLabel.text != string.Empty)
					{
						m_CQPlayersLabel.text += "\n";
					}
					m_CQPlayersLabel.text += text;
					cqCount++;
				}
			}

			// The first label is padded up to half of maxPlayers rounded up, and the second up to
			// half rounded down: with 5 places that is 3 and 2. With 1 name already listed, one
			// "\n[Searching . . . ]" is added, and the newline is left out only when the list was
			// empty.
			for(int i = gcCount; i < Mathf.CeilToInt((float)PhotonNetwork.room.maxPlayers / 2.0f); i++)
			{
				m_GCPlayersLabel.text += (i == 0 ? string.Empty : "\n") + "[Searching . . . ]";
			}
			for(int i = cqCount; i < Mathf.FloorToInt((float)PhotonNetwork.room.maxPlayers / 2.0f); i++)
			{
				m_CQPlayersLabel.text += (i == 0 ? string.Empty : "\n") + "[Searching . . . ]";
			}
			
			m_MP2LobbyBottomLabel.text = "Greencloaks found: " + PhotonNetwork.room.playerCount + " / " + PhotonNetwork.room.maxPlayers;
			m_MP2LobbyBottomLabel.text += "\n" + "Average wait time: " + m_AverageWaitTime;
			m_MP2LobbyBottomLabel.text += "\n" + "Your wait time so far: " + waitTime;
		}
	}

    /// <summary>
    /// These keys are shown to the lobby listing, which is what lets JoinRandomRoom filter on
    /// public, started and mt, and lets JoinRoomManually read public from a RoomInfo.
    /// </summary>
    static string[] GetParametersToListInLobby()
    {
        return new string[] {
            "public",
            "started",
			"mt",
			"finished",
        };
    }

    /// <summary>
    /// Each builder fills the given table, or a new one when passed null, and returns it, so
    /// callers can pass in mt first. All values are the strings "true" and "false", which the
    /// checks elsewhere compare against.
    /// </summary>
    static Hashtable GetGameStartedRoomParameters(Hashtable a_CurrentHashtable)
    {
        if (a_CurrentHashtable == null)
        {
            a_CurrentHashtable = new Hashtable();
        }

        a_CurrentHashtable["public"] = "false";
        a_CurrentHashtable["started"] = "true";

        return a_CurrentHashtable;
    }

    static Hashtable GetPublicGameStartedRoomParams(Hashtable a_CurrentHashtable)
    {
        if (a_CurrentHashtable == null)
        {
            a_CurrentHashtable = new Hashtable();
        }

        a_CurrentHashtable["public"] = "true";
        a_CurrentHashtable["started"] = "true";

        return a_CurrentHashtable;
    }

    static Hashtable GetPrivateRoomParameters(Hashtable a_CurrentHashtable)
    {
        if (a_CurrentHashtable == null)
        {
            a_CurrentHashtable = new Hashtable();
        }

        a_CurrentHashtable["public"] = "false";
        a_CurrentHashtable["started"] = "false";

        return a_CurrentHashtable;
    }

    /// <summary>
    /// finished is set to "false" in every case. started is "false" when creating or when not
    /// joining an existing game, and "true" only for a random join into a game in progress.
    /// </summary>
    static Hashtable GetPublicRoomParameters(Hashtable a_CurrentHashtable, bool a_CreatingGame = false)
    {
        if (a_CurrentHashtable == null)
        {
            a_CurrentHashtable = new Hashtable();
        }

        a_CurrentHashtable["public"] = "true";
        a_CurrentHashtable["finished"] = "false";

        if (m_JoinExistingGame == false || a_CreatingGame == true)
        {
            a_CurrentHashtable["started"] = "false";
        }
        else
        {
            a_CurrentHashtable["started"] = "true";
        }

        return a_CurrentHashtable;
    }

    void OnDisconnectedFromPhoton()
	{
        // A disconnect sends the player back through ReturnToMenuFromLobby, which with
        // ShouldShowMapSelection false means BackToMain.
        ReturnToMenuFromLobby();
    }

    void OnPhotonJoinRoomFailed()
    {
        Debug.LogWarning("You just failed to join a room!");

        // The invite flag is cleared so that Update's popup handling resumes, while
        // m_DontHideLoadingPopup keeps the error popup from being hidden.
        m_JoiningRoomFromInvite = false;
        StartCoroutine(FailedToJoinRoomMessage());
    }

    IEnumerator FailedToJoinRoomMessage()
    {
        m_DontHideLoadingPopup = true;

        // The error stays for five seconds before the popup is hidden and Update is allowed to
        // manage it again.
        m_LoadingPopup.Initialise("Failed to Join Room", "Failed to join specified room. It may not exist anymore or is full.");

        yield return new WaitForSeconds(5.0f);

        m_LoadingPopup.gameObject.SetActive(false);

        m_DontHideLoadingPopup = false;
    }

    void OnReceivedRoomListUpdate()
    {
        UpdateRoomList();
    }

    /// <summary>
    /// An already-started room skips the lobby: the seed comes from rs (0 if missing), the titles
    /// are set, and DoLaunchGameNow runs at once. Otherwise the player is given a team, the friends
    /// or public view is shown, and the host publishes the test-bucket and enemy-scaling values
    /// into the room.
    /// </summary>
    void OnJoinedRoom()
    {
		m_InAMultiplayerGameLobby = true;

		if(Helper.InCourtyardScene() == true
		&& PhotonChatManager.Instance != null)
		{
			PhotonChatManager.Instance.DisconnectFromChat();
		}
		
		// The local player's Photon id is refreshed as soon as the room is joined, before either
		// the lobby or the launch path runs.
		Helper.RefreshLocalPlayerPhotonID();

		if(PhotonNetwork.room.customProperties.ContainsKey("started") == true
		&& PhotonNetwork.room.customProperties["started"].ToString() == "true")
		{
			int randomSeed = 0;
			if(PhotonNetwork.room.customProperties.ContainsKey("rs") == true)
			{
				randomSeed = (int)PhotonNetwork.room.customProperties["rs"];
			}
			Debug.LogWarning("You joined a game that is already in progress - jumping straight into the level now! MapType = [" + MapType + "], randomSeed = [" + randomSeed + "].");

			m_LoadingIntoGameInProgress = true;
			
			m_MapTypeTitle.text = (MapType == 0 ? "Cooperative Quest" : "Versus Quest");
			m_FriendsLobbyDetailsLabel.text = (MapType == 0 ? "Defend Greenhaven side by side with your friends! Invite friends to join, or let Olvan assign others players to your team." : "Compete against other Spirit Animals players in 2v2 combat! Invite friends to join or let Olvan assign others players to your team.");
			m_InvitesTitle.text = (MapType == 0 ? "Start a Team (Cooperative Quest)" : "Start a Team (Versus Quest)");

			DoLaunchGameNow(MapType, randomSeed);
		}
		else
		{
			Debug.LogWarning("You just joined the room [" + PhotonNetwork.room.name + "]!");

			m_LoadingIntoGameInProgress = false;

			m_MapTypeTitle.text = (MapType == 0 ? "Cooperative Quest" : "Versus Quest");
			m_FriendsLobbyDetailsLabel.text = (MapType == 0 ? "Defend Greenhaven side by side with your friends! Invite friends to join, or let Olvan assign others players to your team." : "Compete against other Spirit Animals players in 2v2 combat! Invite friends to join or let Olvan assign others players to your team.");
			m_InvitesTitle.text = (MapType == 0 ? "Start a Team (Cooperative Quest)" : "Start a Team (Versus Quest)");

			// Check what map the player should be running and activate the correct bits
			foreach(var block in m_ShowInMap2)
			{
				block.SetActive(MultiplayerLobbyManager.MapType == 1);
			}

			if(MapType == 1)
			{
				// Counts only the other players: tm 0 and tm 1 are tallied, a missing tm is
				// logged, and any other value is ignored.
				int m_GCCount = 0;
				int m_CQCount = 0;
				
				foreach(PhotonPlayer item in PhotonNetwork.otherPlayers)
				{
					if(item.customProperties.ContainsKey("tm") == true)
					{
						if((int)item.customProperties["tm"] == 0)
						{
							m_GCCount++;
						}
						else if((int)item.customProperties["tm"] == 1)
						{
							m_CQCount++;
						}
					}
					else
					{
						Debug.LogError("Photon player " + item.ID + " has not joined a team!?");
					}
				}
				
				// The new player joins the smaller side: with one other player on 0 and two on 1,
				// team 0 is chosen. Equal counts, including an empty room, pick 0 or 1 at random.
				int selectedTeam = 0;
				if(m_GCCount < m_CQCount)
				{
					selectedTeam = 0;
				}
				else if(m_CQCount < m_GCCount)
				{
					selectedTeam = 1;
				}
				else
				{
					selectedTeam = UnityEngine.Random.Range(0,2);
				}
				
				Hashtable _teamSelectedHash = new Hashtable();
				_teamSelectedHash["tm"] = selectedTeam;
				PhotonNetwork.player.SetCustomProperties(_teamSelectedHash);
			}
			else if(PhotonNetwork.player.customProperties.ContainsKey("tm") == true)
			{
				Hashtable _teamUpdatedHash = new Hashtable();
				_teamUpdatedHash["tm"] = -1;
				PhotonNetwork.player.SetCustomProperties(_teamUpdatedHash);
			}

			if(m_InFriendsLobby == true)
			{
				ShowFriendsLobby();
				UpdateFriendsLobbyDetails();
			}
			else
			{
				ShowPublic();
				UpdatePublicLobbyDetails();
			}

			m_LoadingPopup.gameObject.SetActive(false);
			m_JoiningRoomFromInvite = false;

			if(MultiplayerPhotonManager.IsHost == true && PhotonNetwork.room != null)
			{
				var newHash = new Hashtable();
				newHash["TestName"] = DatabaseUpdater.GetDatabaseABTestName();
				newHash["BucketNum"] = DatabaseUpdater.GetDatabaseABIndex();
				newHash["BucketName"] = DatabaseUpdater.GetDatabaseABBucketName();

				newHash["MPHealthMultiplier"] = ConstantsHolder.instance.GetByTag("Multiplayer_EnemyHPMult").m_Float;
				newHash["MPAttackMultiplier"] = ConstantsHolder.instance.GetByTag("Multiplayer_EnemyAtkMult").m_Float;
				newHash["MPHealthWaveIncrease"] = ConstantsHolder.instance.GetByTag("Multiplayer_HP_Wave_Increase").m_Float;
				newHash["MPAttackWaveIncrease"] = ConstantsHolder.instance.GetByTag("Multiplayer_ATK_Wave_Increase").m_Float;
				PhotonNetwork.room.SetCustomProperties(newHash);
			}
		}
	}

    void OnPhotonPlayerConnected(PhotonPlayer a_Player)
    {
        if (m_InFriendsLobby == true)
        {
            UpdateFriendsLobbyDetails();
        }
        else
        {
            UpdatePublicLobbyDetails();

            // Only the host sends the start request for a full public room, and TryStartGame
            // proceeds only on the host.
            if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers && MultiplayerPhotonManager.IsHost == true)
            {
				m_PhotonView.RPC("TryStartGame", PhotonTargets.All);
            }
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer a_Player)
    {
        if (m_InFriendsLobby == true)
        {
            UpdateFriendsLobbyDetails();
        }
        else
        {
            UpdatePublicLobbyDetails();
        }
    }

    /// <summary>
    /// With m_MapTypeJoins at 1 or 2, the other map type is tried once: 2 - 1 gives mt 1 after mt 0
    /// failed, and 2 - 2 gives mt 0 after mt 1 failed. After that, or when only one map was ticked,
    /// a new public room is created, with a random map type when both were tried.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
		if(m_MapTypeJoins > 0 && m_MapTypeJoins < 3)
		{
			PhotonNetwork.JoinRandomRoom(GetPublicRoomParameters(new Hashtable(){{"mt", (3-m_MapTypeJoins)-1}}), 0, MatchmakingMode.FillRoom, null, string.Empty);
			m_MapTypeJoins = 3;
		}
		else
		{
			var roomProps = new Hashtable();
			if(m_MapTypeJoins == 3)
			{
				roomProps["mt"] = UnityEngine.Random.Range(0,2);
			}
			else if(m_MP1Checkbox.isChecked == true)
			{
				roomProps["mt"] = 0;
			}
			else if(m_MP2Checkbox.isChecked == true)
			{
				roomProps["mt"] = 1;
			}

			// Both known map types give 4 places; the starting value of 2 is used only when mt is
			// something else.
			int maxPlayers = 2;
			if((int)roomProps["mt"] == 0)
			{
				maxPlayers = 4;
			}
			else if((int)roomProps["mt"] == 1)
			{
				maxPlayers = 4;
			}

			Debug.LogWarning("You just failed to join a random public game, going to create a new one instead!");
			// The true argument makes the room's started property "false" even when
			// m_JoinExistingGame is set, so other players searching for new games can find it.
			PhotonNetwork.CreateRoom(null, true, true, maxPlayers, GetPublicRoomParameters(roomProps, true), GetParametersToListInLobby());
		}
    }

    /// <summary>
    /// Raised from Photon callbacks: ConnectedToPhoton once the lobby is joined,
    /// FailedToConnectToPhoton on a failed connection, with the disconnect cause not passed on.
    /// </summary>
    public static event Action ConnectedToPhoton;
    public static event Action FailedToConnectToPhoton;

    void OnJoinedLobby()
    {
        if(ConnectedToPhoton != null)
        {
            ConnectedToPhoton();
        }
    }

    void OnFailedToConnectToPhoton(DisconnectCause a_Cause)
    {
        if(FailedToConnectToPhoton != null)
        {
            FailedToConnectToPhoton();
        }
    }

	/// <summary>
	/// Counts other players by team, where a tm of "0" counts for team 0 and any other value for
	/// team 1. The local player moves only when the target side has fewer than two others. A player
	/// with tm -1 tries team 1 first and then team 0. The lobby is redrawn and the button labels
	/// are reset either way.
	/// </summary>
	void SwitchTeams()
	{
		int myOldTeam = (int)PhotonNetwork.player.customProperties["tm"];
		int m_GCCount = 0;
		int m_CQCount = 0;

		foreach(PhotonPlayer item in PhotonNetwork.otherPlayers)
		{
			if(item.customProperties.ContainsKey("tm") == true)
			{
				var itemTm = item.customProperties["tm"];

				if(itemTm.ToString() == "0")
				{
					m_GCCount++;
				}
				else
				{
					m_CQCount++;
				}
			}
			else
			{
				Debug.LogError("Photon player " + item.ID + " has not joined a team!?");
			}
		}

		// A player on team 0 with only one other player on team 1 switches to team 1. With two
		// already there, the change is refused and logged.
		if((myOldTeam == 0 || myOldTeam == -1) && m_CQCount < 2)
		{
			Hashtable _teamUpdatedHash = new Hashtable();
			_teamUpdatedHash["tm"] = 1;
			PhotonNetwork.player.SetCustomProperties(_teamUpdatedHash);
		}
		else if((myOldTeam == 1 || myOldTeam == -1) && m_GCCount < 2)
		{
			Hashtable _teamUpdatedHash = new Hashtable();
			_teamUpdatedHash["tm"] = 0;
			PhotonNetwork.player.SetCustomProperties(_teamUpdatedHash);
		}
		else
		{
			Debug.Log("Can't switch teams because the other team is full!");
		}

		if(m_InFriendsLobby == true)
        {
            UpdateFriendsLobbyDetails();
        }
        else
        {
            UpdatePublicLobbyDetails();
        }

		foreach(var label in m_SwitchTeamBtnLabels)
		{
			label.text = "Switch Teams";
		}
	}

	/// <summary>
	/// Sets the local player's tm to -1, redraws whichever lobby is showing, and relabels the team
	/// buttons to offer joining again.
	/// </summary>
	void JumpOffTeam()
	{
		Hashtable _teamUpdatedHash = new Hashtable();
		_teamUpdatedHash["tm"] = -1;
		PhotonNetwork.player.SetCustomProperties(_teamUpdatedHash);

		if(m_InFriendsLobby == true)
        {
            UpdateFriendsLobbyDetails();
        }
        else
        {
            UpdatePublicLobbyDetails();
        }

		foreach(var label in m_SwitchTeamBtnLabels)
		{
			label.text = "Join a Team";
		}
	}

    IEnumerator ShowSelectMapLabel()
    {
        m_HelpfulSection.SetActive(true);
        yield return new WaitForSeconds(3.0f);
        m_HelpfulSection.SetActive(false);
    }

	void CreateFriendsLobbyMP1()
	{
		// The two wrappers tick exactly one checkbox before calling CreateFriendsLobby, so the
		// created room's mt is fixed: 0 for MP1 and 1 for MP2, with four places in both.
		m_MP1Checkbox.isChecked = true;
		m_MP2Checkbox.isChecked = false;
		CreateFriendsLobby(4);
	}
	
	void CreateFriendsLobbyMP2()
	{
		m_MP1Checkbox.isChecked = false;
		m_MP2Checkbox.isChecked = true;
		CreateFriendsLobby(4);
	}

    /// <summary>
    /// Constantly false, so every branch guarded by it takes its other path: no map selection
    /// panels, no room leave in the cancel paths, and BackToMain as the way back to the menu.
    /// </summary>
    bool ShouldShowMapSelection
    {
        get
        {
            return false;
        }
    }

    void ReturnToMenuFromLobby()
    {
        if(ShouldShowMapSelection == true)
        {
            ShowMenu();
        }
        else
        {
            m_QuestMultiplayerSelector.BackToMain();
        }
    }

    /// <summary>
    /// Resets the menu panels. With map selection off, the join starts automatically unless
    /// QuickNavPopupManager has forced a room join.
    /// </summary>
    void ShowMenu()
    {
        m_MultiplayerMenuParent.SetActive(true);
        m_MultiplayerFriendsLobbyParent.SetActive(false);
        m_MultiplayerPublicLobbyParent.SetActive(false);
		m_Multiplayer2PublicLobbyParent.SetActive(false);

        if(ShouldShowMapSelection == true)
        {
            m_MultiplayerPublicSelection.SetActive(m_ChoosingPublicGame);
            m_MultiplayerFriendsSelection.SetActive(!m_ChoosingPublicGame);
        }
        else
        {
            m_MultiplayerPublicSelection.SetActive(false);
            m_MultiplayerFriendsSelection.SetActive(false);

            if (QuickNavPopupManager.m_ForceRoomJoin == false)
            {
                StartCoroutine(LoadIntoGameDelayed());
            }
        }
    }

    IEnumerator LoadIntoGameDelayed()
    {
        // Waits until Photon reports being in the lobby, plus one more frame, before joining or
        // creating a room; it stops if CourtyardNavManager requests a forced room join for an
        // invitation.
        while (PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby)
        {
            yield return null;
        }
        yield return null;

        if (CourtyardNavManager.m_ForceRoomJoin == true)
        {
            Debug.LogWarning("Not joiing room because you are joining an invitation!");
            yield break;
        }

        if (m_ChoosingPublicGame == false)
        {
            if(m_ChoseMP1 == true)
			{
				CreateFriendsLobbyMP1();
			}
			else
			{
				CreateFriendsLobbyMP2();
			}
        }
        else
        {
			// The public path ticks exactly one checkbox from m_ChoseMP1, so JoinPublicGame takes
			// a single-map branch and m_MapTypeJoins stays 0, with no fallback to the other map
			// type.
			m_MP1Checkbox.isChecked = m_ChoseMP1;
			m_MP2Checkbox.isChecked = !m_ChoseMP1;
            JoinPublicGame();
        }
    }

    /// <summary>
    /// Enables only the first public panel; UpdatePublicLobbyDetails then switches between it and
    /// the map-type-2 panel by MapType. The lobby-type analytics call is made only for map type 0.
    /// </summary>
    void ShowPublic()
    {
        m_MultiplayerPublicLobbyParent.SetActive(true);
        m_MultiplayerFriendsLobbyParent.SetActive(false);
        m_MultiplayerMenuParent.SetActive(false);
		
		if(MapType == 0)
		{
			AppMeasurementBinding.SpiritAnimals_MultiplayerLobby_LobbyType(true);
		}
    }

    void ShowFriendsLobby()
    {
        m_MultiplayerFriendsLobbyParent.SetActive(true);
        m_MultiplayerMenuParent.SetActive(false);
        m_MultiplayerPublicLobbyParent.SetActive(false);
		m_Multiplayer2PublicLobbyParent.SetActive(false);

        m_MultiplayerFriendsSelection.SetActive(false);
		
		bool isGCParty = true;
		if(MapType == 1)
		{
			isGCParty = false;
		}

		// Map type 1 shows the MP2 friends buttons, and any other value shows the MP1 buttons.
		m_MP1FriendsLobbyButtons.SetActive(isGCParty);
		m_MP2FriendsLobbyButtons.SetActive(!isGCParty);
		
		if(MapType == 0)
		{
			AppMeasurementBinding.SpiritAnimals_MultiplayerLobby_LobbyType(false);
		}
    }

    /// <summary>
    /// The coroutine is stopped and restarted by name so that each new message restarts the
    /// one-second display; a coroutine started with a string can only be stopped with that same
    /// string.
    /// </summary>
    void ShowHelpfulText(string a_Text)
    {
        m_NextHelpfulText = a_Text;
        StopCoroutine("HelpfulTextSequence");
        StartCoroutine("HelpfulTextSequence");
    }

    IEnumerator HelpfulTextSequence()
    {
        m_HelpfulLabel.text = m_NextHelpfulText;
        m_HelpfulSection.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        m_HelpfulSection.SetActive(false);
    }
}
