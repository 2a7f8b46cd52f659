using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;



/// <summary>
/// Courtyard lobby is the first scene. It handles all the logic for the menu of creating/joining/leaving rooms
/// </summary>
public class CourtyardLobbyManager : MonoBehaviour
{
	//Scene References
	public CourtyardMapManager m_MapManager = null;
	public LoadingPopup m_LoadingPopup = null;
	public GameObject m_LoadingPopupCloseButton = null;
	
	//Loading Popup Stuff
	protected bool m_DontHideLoadingPopup = false;						//Only allow the script to hide the loading popup if this is false
	protected float m_TimeSinceLoadingShown = 0.0f;						//How long the loading popup has been shown for (if its not hidden, override the message after a bit)
	public const float m_TimeTillCloseButtonShown = 5.0f;

	public static bool m_LoadingIntoGameInProgress	= false;
	public float m_TimeSinceReconnectAttempt		= 0.0f;
	public bool m_Disconnected						= false;
	public float m_TimeDisconnected					= 0.0f;

	//Server/User Load Data State
	public bool m_LocalPlayerJustJoined							= false;

	private bool m_TryJoinWhenRoomsReceived = false;

	public SimplePopupDisplay m_SimplePopup = null;

	public static bool m_IgnoreDisconnectMessage = false;

	//Need to keep track on whether its the first time courtyard has loaded, since it can be challenging to allow moving between scenes whilst in photon multiplayer rooms
	//Forcing to go to a main menu screen is pretty stable solution, minimises bugs
	private static bool	m_LoadedFirstTime = false;

	public UILabel m_PhotonStatusLabel = null;

	//The lobby manager needs to be a singleton so that the server manager happens
	#region Singleton Instance Accessor

	private static CourtyardLobbyManager m_Instance = null;
	public static CourtyardLobbyManager Instance
	{
		get
		{
			if(m_Instance == null) { m_Instance = FindObjectOfType(typeof(CourtyardLobbyManager)) as CourtyardLobbyManager; }
			return m_Instance;
		}
	}

	#endregion

	private bool m_IsActive = true;
	public bool IsActive
	{
		get
		{
			return m_IsActive;
		}
	}

	public void SetActive( bool active )
	{
		m_IsActive = active;
	}

	public void SetDontHideLoadingPopup( bool a_Active )
	{
		m_DontHideLoadingPopup = a_Active;
	}

	private TextAsset m_NamesTextFile;

	private string[] firstWords;
	private string[] secondWords;
	private bool m_CalledLaunch = false;

	#region Initialisation
	
	void Awake()
	{
		//Cache original position so we can reset when we go back to the lobby
		m_OriginalCameraPosition = m_MapManager.GetCorrectZoomedOutPos().position;

		//Subscribe to photon events so that we know when rooms get updated
		MultiplayerPhotonManager.AddPhotonEventListener( gameObject );
	}

	void OnDestroy()
	{
		//Unsubscribe to photon events so that we know when rooms get updated
		MultiplayerPhotonManager.RemovePhotonEventListener( gameObject );
	}

	/// <summary>
	/// Runs one frame late. When CourtyardNavManager forces a room join, all connection setup is
	/// skipped and only the name lists and labels are prepared.
	/// </summary>
	IEnumerator Start()
	{
		//Initialisation must be delayed as it causes "A Photon Chat instance already exists in the scene" if called immediately
		yield return null;

		if( !CourtyardNavManager.m_ForceRoomJoin )
		{
			m_Instance = this;

			//Connect to photon if offline mode was initially forced
			m_IgnoreDisconnectMessage = true;

			// On a return visit the saved council decides the mode: the private council stays
			// offline, any other name is joined once the room list arrives.
			if( m_LoadedFirstTime )
			{
				//Force joining the council that they selected last time
				if( SettingsHelper.SavedCouncilName == "Private Council" )
				{
					PhotonNetwork.offlineMode = true;
				}
				else
				{
					PhotonNetwork.offlineMode = false;
					m_TryJoinWhenRoomsReceived = true;
				}
			}
			else
			{
				PhotonNetwork.offlineMode = false;
			}

			m_IgnoreDisconnectMessage = false;

			//@Photon, Making up for a deficiency in PUN, they should just let you take an initial username, same as app id
			PhotonNetwork.playerName = CorePersistent.Instance.m_WebUsername;

			//If the player data is new or has changed in some way, update their data to Photon
			UpdatePlayerDataIfNew();

			//Connecting to server (if changing scene and have already connected to master server, should say "already connected")
			ConnectToPhoton();
		}

		m_PhotonStatusLabel.gameObject.SetActive( false );

		// The names file holds two groups separated by ';', each a ':'-separated word list. Line
		// breaks are removed first, so words must not rely on them as separators. A file with no
		// ';' throws on index 1.
		m_NamesTextFile = Resources.Load( "InitialDatabase/CouncilNames", typeof(TextAsset) ) as TextAsset;
		string namesText								= m_NamesTextFile.text.Replace( System.Environment.NewLine, string.Empty );

		string[] splitNameTypes							= namesText.Split( ';' );

		splitNameTypes[0] = splitNameTypes[0].Trim();
		string[] firstNames								= splitNameTypes[0].Split( ':' );
		firstWords = firstNames;

		splitNameTypes[1] = splitNameTypes[1].Trim();
		string[] secondNames									= splitNameTypes[1].Split( ':' );
		secondWords = secondNames;

		m_TotalNumPlayersLabel.text = string.Empty;

		m_LoadedFirstTime = true;
	}

	/// <summary>
	/// Should only be called once when entering 
	/// </summary>
	void ConnectToPhoton()
	{
		//If the user is a guest account, go straight to the private lobby mode.
		if( CorePersistent.Instance.IsGuestAccount )
		{
			CreateSinglePrivateRoom();

			return;
		}

		//If not connected, state will be loading. Connect to photon.
		if( !PhotonNetwork.connected )
		{
			//Version matches what we have in Photon website
			PhotonNetwork.ConnectUsingSettings( "1.9.0" );
		}
		else
		{
			ReconnectToLastRoom();
		}
	}

	/// <summary>
	/// Rooms marked "cy" are courtyard rooms. When in one, the level is resumed one frame later;
	/// otherwise any other room is left and the saved council is looked up in the next room list.
	/// </summary>
	public void ReconnectToLastRoom()
	{
		if( CourtyardNavManager.m_ForceRoomJoin )
		{
			Debug.LogWarning( "Not reconnecting to council room because you are joining a MP game!" );
			return;
		}

		//dont allow clicking because we are in strange state right now
		if( PlayerCombatant.m_Instance != null )
		{
			PlayerCombatant.AddMouseMovementBlocker( this, false );
		}

		//If the user is a guest account, go straight to the private lobby mode.
		if( CorePersistent.Instance.IsGuestAccount || SettingsHelper.SavedCouncilName == "Private Council" )
		{
			CreateSinglePrivateRoom();

			return;
		}

		if( PhotonNetwork.room == null || !PhotonNetwork.room.customProperties.ContainsKey( "cy" ) )
		{
			if( PhotonNetwork.room != null )
			{
				PhotonNetwork.LeaveRoom();
			}

			if( !string.IsNullOrEmpty( SettingsHelper.SavedCouncilName ) && SettingsHelper.SavedCouncilName != "Private Council" )
			{
				m_TryJoinWhenRoomsReceived = true;
			}
			else
			{
				ShowLobbyGUI();
			}

			// Called directly so a room list Photon already holds is acted on now rather than
			// waiting for the next update.
			OnReceivedRoomListUpdate();
		}
		else
		{
			m_LoadingIntoGameInProgress = true;
			StartCoroutine( DelayedResumeCourtyard() );
		}
	}

	public bool CourtyardLobbyManagerActive()
	{
		if( m_RoomListParent == null || m_LoadingPopup == null )
			return false;

		return m_RoomListParent.activeInHierarchy || m_LoadingPopup.gameObject.activeInHierarchy;
	}

	#endregion

	#region PhotonLobby Helpers

	private void ShowLobbyGUI()
	{
		if( PlayerCombatant.m_Instance != null )
		{
			PlayerCombatant.RemoveMouseMovementBlocker( this );
		}

		//Enable lobby list stuff
		m_RoomListParent.SetActive( true );
		UpdateRoomList();

		if( LoadingScreen.IsLoadingScreenActive )
		{
			LoadingScreen.ForciblyHideLoadingScreen();
		}

		AppMeasurementBinding.SpiritAnimals_Game_SelectCouncil();
	}
	
	private IEnumerator DelayedResumeCourtyard() 
	{
		yield return null;

		MultiplayerPhotonManager.Instance.CourtyardLevelReady();
	}

	public void JoinPublicGame()
	{
		if( PhotonNetwork.room == null )
		{
			JoinCourtyardRandomRoom();
		}
		else if( PhotonNetwork.offlineMode )
		{
			//This can only happen if we want to switch from offline->online
			Debug.Log( "Already in a room in offline mode. Hide room list gui." );

			m_RoomListParent.SetActive( false );
			PhotonNetwork.LeaveRoom();

			JoinCourtyardRandomRoom();
		}
		else if( PhotonNetwork.room != null )
		{
			Debug.LogError( "Cannot join a public game because you are already in a room! [" + PhotonNetwork.room.name + "]" );
			m_RoomListParent.SetActive( false );
		}
	}

	private void JoinCourtyardRandomRoom()
	{
		ExitGames.Client.Photon.Hashtable roomParameters = new ExitGames.Client.Photon.Hashtable();
		roomParameters["cy"] = true;

		//Use expected properties so randomly joining a game in progress will fail
		PhotonNetwork.JoinRandomRoom( GetPublicRoomParameters( roomParameters ), 0, MatchmakingMode.FillRoom, null, string.Empty );

		// JoinRandomRoom is asynchronous, so room is usually still null here and the status is
		// then only recorded on later join paths.
		if( PhotonNetwork.room != null )
		{
			//Track user's activity on server
			if( !CorePersistent.Instance.IsGuestAccount )
			{
				JALVIBEXServerManager.SetProfileGameStatus( PhotonNetwork.room.name, null );
			}
			else
			{
				JALVIBEXLocalSaveManager.SetProfileGameStatus( PhotonNetwork.room.name, null );
			}
		}
	}

	public void GoToHeroSelect()
	{
		if( PhotonNetwork.connected )
		{
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.Disconnect();
		}

		JALVIBEXApplication.LoadLevelThroughBlank( "scCharacterSelection" );
	}

	public void GoToMainMenu()
	{
		if( PhotonNetwork.connected )
		{
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.Disconnect();
		}

		QuestGUI.ResetFlag_HasShownGuestMaxLevelPopupThisLogin();
		JALVIBEXApplication.LoadLevelThroughBlank( "scMainMenu" );
	}

    /// <summary>
    /// Every room built here is flagged public. GetGameStartedRoomParameters currently sets the
    /// same single key.
    /// </summary>
    private static ExitGames.Client.Photon.Hashtable GetPublicRoomParameters(ExitGames.Client.Photon.Hashtable a_CurrentHashtable)
    {
    	if( a_CurrentHashtable == null )
    	{
    		a_CurrentHashtable = new ExitGames.Client.Photon.Hashtable();
    	}

    	a_CurrentHashtable[ "public" ] = "true";

        return a_CurrentHashtable;
    }

	#endregion

	/// <summary>
	/// The popup shows the detailed connection state while neither in the lobby nor in a room,
	/// unless a forced room join or its own popup is already showing.
	/// </summary>
	void Update()
	{
		//Hide loading popup if connected
		if( !m_IsActive )
			return;

		if( PhotonNetwork.connectionStateDetailed == PeerState.JoinedLobby || PhotonNetwork.connectionStateDetailed == PeerState.Joined )
		{
			//When updating the player list, this means that our player is already added to the room

			//If loading popup is needed for something else, like "No internet connection" then dont hide it
			if( !m_DontHideLoadingPopup )
			{
				m_LoadingPopup.gameObject.SetActive( false );
			}

			//This label shows the amount of people in courtyard from photon (may not be accurate if we are still going through the menu transition) 
			m_TimeUntilNextNumCheck -= scrTimeKeeper.Instance.f_deltaTime;
			// The player count is refreshed at most every 5 seconds while connected; starting at
			// zero makes the first refresh immediate.
			if( m_TimeUntilNextNumCheck <= 0.0f )
			{
				m_TimeUntilNextNumCheck = m_TimeBetweenNumPlayersChecks;

				UpdateNumPlayersLabel();
			}
		}
		else if( !CourtyardNavManager.m_ForceRoomJoin && !CourtyardNavManager.Instance.m_LoadingIntoRoomPopup.gameObject.activeInHierarchy )
		{
			string connectionStatus			= PhotonNetwork.connectionStateDetailed.ToString();
			string splitString				= DatabaseBaseObject.SplitCamelCase( connectionStatus );

			if( m_PhotonStatusLabel != null )
			{
				m_PhotonStatusLabel.text	= "STATUS: " + connectionStatus;
			}

			if( !PhotonNetwork.connected )
			{
				//Connecting to server
				if( !m_LoadingPopup.gameObject.activeInHierarchy )
				{
					m_LoadingPopup.Initialise( "Connecting to Multiplayer", splitString );
					m_LoadingPopupCloseButton.SetActive( false );
					m_TimeSinceLoadingShown = scrTimeKeeper.Instance.f_time;
				}
				else
				{
					m_LoadingPopup.m_Body.text = splitString;
				}
			}
			else
			{
				//Joining specific room
				if( !m_LoadingPopup.gameObject.activeInHierarchy )
				{
					m_LoadingPopup.Initialise( "Joining/Creating Room", splitString );
					m_LoadingPopupCloseButton.SetActive( false );
					m_TimeSinceLoadingShown = scrTimeKeeper.Instance.f_time;
				}
				else
				{
					m_LoadingPopup.m_Body.text = splitString;
				}
			}
		}

		// While the popup is up and fully disconnected online, a reconnect is tried every 1.5
		// seconds, using Time.deltaTime rather than scrTimeKeeper.
		if( m_LoadingPopup.gameObject.activeInHierarchy && PhotonNetwork.connectionState == ConnectionState.Disconnected && !PhotonNetwork.offlineMode )
		{
			//If we arent connected to the photon server, keep trying every now and then
			m_TimeSinceReconnectAttempt		+= Time.deltaTime;
			if( m_TimeSinceReconnectAttempt > 1.5f )
			{
				m_LoadingPopup.Initialise( "Server Connection Failed", "Reconnecting to server..." );

				// Connect to photon
            	PhotonNetwork.ConnectUsingSettings( "1.9.0" );
            	m_TimeSinceReconnectAttempt = 0;
			}
		}

		// A disconnect that stays unresolved for more than 45 seconds leaves the scene; regaining
		// the connection resets the timer.
		if( m_Disconnected )
		{
			if( PhotonNetwork.connectionState == ConnectionState.Connected )
			{
				m_Disconnected		= false;
				m_TimeDisconnected	= 0;
				return;
			}

			//If we have been disconnected for 45 seconds, return to MM
			m_TimeDisconnected		+= Time.deltaTime;
			if( m_TimeDisconnected > 45.0f )
			{
				GoToMainMenu();
			}
		}
	}

	private void LoadingPopupClosed()
	{
		m_LoadingPopup.gameObject.SetActive( false );
	}
	
	#region Networking

	//Called from:	CourtyardLobbyManager::Start
	public void UpdatePlayerDataIfNew()
	{
		bool dataDifferent							= false;

		//Only the entries that changed are sent to the server
		ExitGames.Client.Photon.Hashtable changedData	= new ExitGames.Client.Photon.Hashtable();

		//Get current profile saved on the photon server (database)
		ExitGames.Client.Photon.Hashtable customData 	= PhotonNetwork.player.customProperties;
		
		//Convert the current data to JSON strings for comparison
		string profileToCompare					= PersistentPlayerData.m_PlayerData.m_PlayerProfile.ToJSON();
		string	appearanceToCompare				= PersistentPlayerData.m_PlayerData.m_PlayerAppearance.ToJSON();
		string petDataToCompare					= PersistentPlayerData.m_PlayerData.m_CurrentPet.ToJSON();
		string equipmentToCompare				= PersistentPlayerData.m_PlayerData.m_PlayerEquipment.ToJSON();
		string combatToCompare					= PersistentPlayerData.m_PlayerData.m_PlayerCombat.ToJSON();
		string lairDataToCompare				= PersistentPlayerData.m_PlayerData.m_LairData.ToJSON();

		if( !customData.ContainsKey( "profile" ) || customData["profile"].ToString() != profileToCompare )
		{
			dataDifferent									= true;
			changedData["profile"]							= profileToCompare;
		}
		
		if( !customData.ContainsKey( "appearance" ) || customData["appearance"].ToString() != appearanceToCompare )
		{
			dataDifferent									= true;
			changedData["appearance"]						= appearanceToCompare;
		}
		
		if( !customData.ContainsKey( "petData" ) || customData["petData"].ToString() != petDataToCompare )
		{
			dataDifferent									= true;
			changedData["petData"]							= petDataToCompare;
		}
		
		if( !customData.ContainsKey( "equipment" ) || customData["equipment"].ToString() != equipmentToCompare )
		{
			dataDifferent									= true;
			changedData["equipment"]						= equipmentToCompare;
		}
		
		if( !customData.ContainsKey( "combat" ) || customData["combat"].ToString() != combatToCompare )
		{
			dataDifferent									= true;
			changedData["combat"]							= combatToCompare;
		}

		if( !customData.ContainsKey( "lair" ) || customData["lair"].ToString() != lairDataToCompare )
		{
			dataDifferent									= true;
			changedData["lair"]								= lairDataToCompare;
		}

		//Send account name information since photon only takes *one* username at the momment
		if( !customData.ContainsKey( "charName" ) || customData["charName"].ToString() != PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName )
		{
			dataDifferent									= true;
			changedData["charName"]							= PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName;
		}

		// The cast assumes "userId" and "level" were stored as ints; any other stored type throws
		// here.
		if( !customData.ContainsKey( "userId" ) || (int)customData["userId"] != PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId )
		{
			dataDifferent									= true;
			changedData["userId"]							= PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId;
		}
		
		//Player level, used for comparison on server
		if( !customData.ContainsKey( "level" ) || (int)customData["level"] != PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level )
		{
			dataDifferent									= true;
			changedData["level"]							= PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		}

		//Client data must be different, notify the server
		if( dataDifferent )
		{
			PhotonNetwork.player.SetCustomProperties( changedData );
		}
	}

	public string GetCurrentRoomNameForTopLabel()
	{
		if( PhotonNetwork.room != null )
		{
			return PhotonNetwork.room.name;
		}

		return string.Empty;
	}

	/// <summary>
	/// Only marks the start of a disconnect; Update decides when to give up. Repeated callbacks do
	/// not restart the timer.
	/// </summary>
	private void OnDisconnectedFromPhoton()
	{
		if( m_IgnoreDisconnectMessage )
		{
			return;
		}

		//when connection goes from active state to disconnected, looks like the OS is trying wifi. Occurs in Android 4.2, iOS
		//This is messy in the middle of a room, work around is to wait until NetworkConnected is called
		if( !m_Disconnected )
		{
			m_Disconnected			= true;
			m_TimeDisconnected		= 0.0f;
		}
	}

	private void OnPhotonJoinRoomFailed()
	{
		//if not currently loading, show room list gui again
		if( m_IsActive )
		{
			Debug.LogWarning( "You just failed to join a room!" );

			StartCoroutine( FailedToJoinRoomMessage() );
		}
	}

	/// <summary>
	/// The popup is held up for 3 seconds against Update hiding it once the lobby is joined, then
	/// released.
	/// </summary>
	private IEnumerator FailedToJoinRoomMessage() 
	{
		m_DontHideLoadingPopup = true;
		m_LoadingPopup.Initialise( "Failed to Join Room", "Failed to join specified room. It may not exist anymore or is full." );

		ShowLobbyGUI();

		//Courtyard can take a few seconds to load
		yield return new WaitForSeconds( 3.0f );

		m_LoadingPopup.gameObject.SetActive( false );
		m_DontHideLoadingPopup = false;

		ShowLobbyGUI();
	}

	//Handled when the server gets our rooms
	private void OnReceivedRoomListUpdate() 
	{
		//NOTE: If not in an online mode, we dont want to show the room listing, it may overlap with menu switch transitions etc.
		if( PhotonNetwork.connectionState != ConnectionState.Connected )
		{
			return;
		}

		//If we are inside of a room (and it is not a courtyard SS room), don't process it. especially PUN RC is called
		if( PhotonNetwork.room != null && !PhotonNetwork.room.customProperties.ContainsKey( "cy" ) )
		{
			return;
		}

		if( m_TryJoinWhenRoomsReceived )
		{
			m_TryJoinWhenRoomsReceived = false;

			RoomInfo targetRoom = null;
			RoomInfo[] rooms = PhotonNetwork.GetRoomList();
			for( int i = 0; i < rooms.Length; i++ )
			{
				if( rooms[i].name == SettingsHelper.SavedCouncilName )
				{
					targetRoom = rooms[i];
					break;
				}
			}

			// When the saved council is missing, a new room takes its name, so the player returns
			// to the same council name.
			if( targetRoom != null && targetRoom.playerCount < targetRoom.maxPlayers )
			{
				m_RoomListParent.SetActive( false );
				JoinRoomManually( targetRoom );
			}
			else
			{
				if( targetRoom == null )
				{
					CreateNewRoom( SettingsHelper.SavedCouncilName );
				}
				else
				{
					JoinCourtyardRandomRoom();
				}
			}
		}
		else
		{
			UpdateRoomList();
		}
	}

	/// <summary>
	/// When the player successfully joins a room
	/// </summary>
	private void OnJoinedRoom()
	{
		if( PhotonNetwork.offlineMode || PhotonNetwork.room.customProperties.ContainsKey( "cy" ) )
		{
			if( PlayerCombatant.m_Instance != null )
			{
				PlayerCombatant.RemoveMouseMovementBlocker( this );
			}
		}
		
		//NOTE: This gets called before we check if we are meant to be in courtyard
		if( m_IsActive )
		{
			m_LoadingIntoGameInProgress	= true;

			// Online rooms whose name does not start with a known first word are left and treated
			// as a failed join.
			if( !IsRoomNameValid() && !PhotonNetwork.offlineMode )
			{
				//If the name isnt valid, then leave the room, not a valid courtyard room
				PhotonNetwork.LeaveRoom();
				OnPhotonJoinRoomFailed();
				return;
			}

			//Save custom data of player being in a level
			if( PhotonNetwork.player != null )
			{
				// Resets per-level player properties on entering the courtyard; "pvID" set to null
				// removes that property.
				ExitGames.Client.Photon.Hashtable customData = new ExitGames.Client.Photon.Hashtable();
				customData[ "pvID" ] = null;
				customData[ "npc" ] = 0;

				PhotonNetwork.player.SetCustomProperties( customData );
			}

			//Make sure we aren't consider in a level many other photon objected deems us to be level ready
			Helper.RefreshLocalPlayerPhotonID();

			//Clear Hashset that says we are in level with others
			MultiplayerPhotonManager.Instance.RemoveAllFromPlayersLoadedLevelButMe();

			//Other clients were disabled when the local player was still in the lobby & room, have to manually enable
			MultiplayerPhotonManager.Instance.CourtyardLevelReady();

			//Player has joined the room, dont show room listing gui anymore
			m_RoomListParent.SetActive( false );

			//Show the loading blocker until the local player is ready
			StartCoroutine( DisableLoadBlockerWhenPlayerIsReady() );

			//Set the first room to be created as the courtyard they chose to create
			if( PhotonNetwork.room != null && !PhotonNetwork.offlineMode && PhotonNetwork.room.customProperties.ContainsKey( "cy" ) )
			{
				// The first courtyard joined becomes the saved council. Joining a different one
				// later only shows a notice and does not overwrite the saved name.
				if( String.IsNullOrEmpty( SettingsHelper.SavedCouncilName ) )
				{
					SettingsHelper.SavedCouncilName = PhotonNetwork.room.name;

					//Track user's activity on server
					if( !CorePersistent.Instance.IsGuestAccount )
					{
						JALVIBEXServerManager.SetProfileGameStatus( PhotonNetwork.room.name, null );
					}
					else
					{
						JALVIBEXLocalSaveManager.SetProfileGameStatus( PhotonNetwork.room.name, null );
					}
				}
				else if( PhotonNetwork.room.name != SettingsHelper.SavedCouncilName )
				{
					AnotherCouncilNotification.Show();
				}
			}

			//We need to update the top title of the window
			CourtyardNavManager.Instance.SetTopTitle( CourtyardNavManager.Instance.FirstMenuTitle );

			CourtyardRoomManager.Instance.ResetInitialMerge();
		}
	}

	private IEnumerator DisableLoadBlockerWhenPlayerIsReady()
	{
		if( m_PlayerLoadingBlockerParent != null )
		{
			m_LocalPlayerJustJoined = true;
			m_PlayerLoadingBlockerParent.SetActive( true );
		}

		// Waits until the local player's paper doll is built. The null check on this ends the wait
		// if the scene unloads first.
		while( PlayerCombatant.m_Instance == null 
			|| PlayerCombatant.m_Instance.m_MultiplayerController == null 
			|| PlayerCombatant.m_Instance.m_MultiplayerController.m_PaperDollMaker == null
			|| !PlayerCombatant.m_Instance.m_MultiplayerController.m_PaperDollMaker.IsReady )
		{
			if( this == null )
			{
				//it can happen that the courtyard is unloaded as we wait in offline mode
				yield break;
			}

			yield return null;
		}

		// One extra frame before hiding the blocker, so the first frame drawn after hiding shows
		// the ready player.
		yield return null;

		if( m_PlayerLoadingBlockerParent != null )
		{
			m_PlayerLoadingBlockerParent.SetActive( false );
			m_LocalPlayerJustJoined = false;
		}
	}

	void OnApplicationFocus( bool focus )
	{
		if( !focus )
		{
			EtceteraAndroid.hideProgressDialog();
		}
	}

	private void OnPhotonPlayerConnected( PhotonPlayer a_Player )
	{
	}

	private void OnPhotonPlayerDisconnected( PhotonPlayer a_Player )
	{
	}

	/// <summary>
	/// Called when no public room could be joined
	/// </summary>
	private void OnPhotonRandomJoinFailed()
	{
		//If not currently in a scene, show
		if( m_IsActive )
		{
			ExitGames.Client.Photon.Hashtable courtyard = new ExitGames.Client.Photon.Hashtable();
			courtyard["cy"] = true;

			int maxPlayers = ConstantsHolder.instance.GetByTag( "Courtyard_MaxPlayers" ).m_Integer;

			//Create a room, since there is no next available room
			Debug.LogWarning( "You just failed to join a random public game of Courtyard, going to create a new one instead!" );
			m_LoadingIntoGameInProgress	= false;
			// The fallback room gets a fresh generated name and lists "public" and "cy" in the
			// lobby so others can find and filter it.
			PhotonNetwork.CreateRoom( GetNextAvailableRoomName(), true, true, maxPlayers, GetPublicRoomParameters( courtyard ), GetParametersToListInLobby() );
		}
	}
	
	public static event Action ConnectedToPhoton;
	public static event Action FailedToConnectToPhoton;

	/// <summary>
	/// When connected to the courtyard lobby, initialise the GUIs
	/// </summary>
	private void OnJoinedLobby()
	{
		//(Courtyard nav is the delegate)
		if( m_IsActive && !CourtyardNavManager.m_ForceRoomJoin )
		{
			if( ConnectedToPhoton != null )
			{
				ConnectedToPhoton();
			}

			//Only show gui if the player isn't trying to join/create a room
			if( !m_TryJoinWhenRoomsReceived )
			{
				ShowLobbyGUI();
			}

			//Force initial population of the number in council
			UpdateNumPlayersLabel();
		}
	}

	private void OnFailedToConnectToPhoton( DisconnectCause a_Cause )
	{
		if( FailedToConnectToPhoton != null && IsActive )
		{
			FailedToConnectToPhoton();
		}
	}

	private static string[] GetParametersToListInLobby()
	{
		return new String[]{ "public", "cy" };
	}

	//Sets the given room to show in the lobby whilst in progress. Hides a game from being created whilst another maybe has already started
	private static ExitGames.Client.Photon.Hashtable GetGameStartedRoomParameters(ExitGames.Client.Photon.Hashtable a_CurrentHashtable)
	{
		if( a_CurrentHashtable == null )
		{
			a_CurrentHashtable = new ExitGames.Client.Photon.Hashtable();
		}

		a_CurrentHashtable[ "public" ] = "true";

		return a_CurrentHashtable;
	}

	/// <summary>
	/// Both handlers are added on each call and removed only by accept or cancel; calling again
	/// before either would subscribe them twice.
	/// </summary>
	public void ReturnToLobby()
	{
		m_SimplePopup.InitPopup( "Leave Council", "Are you sure you want to leave this council?", "Leave", "Cancel" );
		m_SimplePopup.OnAcceptButtonClicked += ForceGoToLobby;
		m_SimplePopup.OnCancelButtonClicked += GoToLobbyCancel;

		//dont allow clicking because we are in strange state right now
		if( PlayerCombatant.m_Instance != null )
		{
			PlayerCombatant.m_Instance.CancelMouseInputOrders();
			PlayerCombatant.AddMouseMovementBlocker( this, false );
		}
	}

	private void ForceGoToLobby()
	{
		m_SimplePopup.OnAcceptButtonClicked -= ForceGoToLobby;
		m_SimplePopup.OnCancelButtonClicked -= GoToLobbyCancel;
		
		if( PlayerCombatant.m_Instance != null )
		{
			PlayerCombatant.RemoveMouseMovementBlocker( this );
		}

		CourtyardNavManager.Instance.LeaveNPC();

		if( PhotonNetwork.room != null )
		{
			PhotonNetwork.LeaveRoom();
		}
		MultiplayerPhotonManager.Instance.DestroyAllPlayersInCourtyard( PhotonNetwork.offlineMode );

		//need to leave room before return to offline mode
		m_IgnoreDisconnectMessage	= true;
		PhotonNetwork.offlineMode	= false;
		m_IgnoreDisconnectMessage	= false;

		//Show the lobby list gui
		m_RoomListParent.SetActive( true );

		//Reset camera position
		MultiplayerSceneHelper.Instance.m_CameraFollowTransform.target = null;
		MultiplayerSceneHelper.Instance.m_CameraFollowTransform.transform.position = m_OriginalCameraPosition;

		//Hide options button
		OptionsButtonPopup.Instance.HidePopup();

		UpdateRoomList();

		//We need to update the top title of the window
		CourtyardNavManager.Instance.SetTopTitle( CourtyardNavManager.Instance.FirstMenuTitle );

		AppMeasurementBinding.SpiritAnimals_Game_SelectCouncil();
	}

	private void GoToLobbyCancel()
	{
		m_SimplePopup.OnAcceptButtonClicked -= ForceGoToLobby;
		m_SimplePopup.OnCancelButtonClicked -= GoToLobbyCancel;
		
		if( PlayerCombatant.m_Instance != null )
		{
			PlayerCombatant.RemoveMouseMovementBlocker( this );
		}
	}

	/// <summary>
	/// Listings are rebuilt from scratch each time. Guests get no list and no create or hero
	/// buttons.
	/// </summary>
	private void UpdateRoomList()
	{
		if( CorePersistent.Instance.IsGuestAccount )
		{
			m_CreatePublicRoomButton.SetActive( false );
			m_SelectHeroButton.SetActive( false );
		}
		else
		{
			m_CreatePublicRoomButton.SetActive( true );
		}

		if( m_RoomListParent.activeInHierarchy && !CorePersistent.Instance.IsGuestAccount ) 
		{
			// Possibly ineffecient method of instantiation, destroying every time we refresh, but notification of rooms arent too offen
			for( int i = 0; i < m_ClonedRoomListings.Count; ++i )
			{
				GameObject.DestroyImmediate( m_ClonedRoomListings[i].gameObject );
			}
			m_ClonedRoomListings.Clear();

			RoomInfo[] rooms		= PhotonNetwork.GetRoomList();

			// List all the following rooms from photon, or prior created.
			bool savedRoomFoundedOnServer = false;
			// With no saved council, or the private one, no placeholder is needed.
			if( string.IsNullOrEmpty( SettingsHelper.SavedCouncilName ) || SettingsHelper.SavedCouncilName == "Private Council" )
			{
				savedRoomFoundedOnServer = true;
			}
			for( int i = 0; i < rooms.Length; ++i )
			{
				// The cast assumes "cy" holds a bool; it is always stored as true here.
				bool isCourtyard = rooms[i].customProperties.ContainsKey( "cy" ) && (bool)rooms[i].customProperties[ "cy" ] == true;
				if( isCourtyard )
				{
					GameObject newPhotonRoom		= GameObject.Instantiate( m_RoomListingToClone.gameObject ) as GameObject;
					MultiplayerRoomListing listing	= newPhotonRoom.GetComponent<MultiplayerRoomListing>();
					
					listing.Initialise( rooms[i] );
					
					listing.transform.parent		= m_Table.transform;
					listing.transform.localPosition = m_PrivateRoomButton.transform.localPosition;
					listing.transform.localScale	= Vector3.one;
					newPhotonRoom.SetActive( true );
					
					m_ClonedRoomListings.Add( listing );

					if( rooms[ i ].name == SettingsHelper.SavedCouncilName )
					{
						savedRoomFoundedOnServer = true;
					}
				}
			}

			//If we havent found the saved room listed on the server, show a placeholder listing for it
			if( !savedRoomFoundedOnServer )
			{
				GameObject newPhotonRoom		= GameObject.Instantiate( m_RoomListingToClone.gameObject ) as GameObject;
				MultiplayerRoomListing listing	= newPhotonRoom.GetComponent<MultiplayerRoomListing>();

				//Give special UI for the saved room which isn't on the server right now
				listing.InitialiseFakeCourtyardSavedRoom();

				listing.transform.parent		= m_Table.transform;
				listing.transform.localPosition = m_PrivateRoomButton.transform.localPosition;
				listing.transform.localScale	= Vector3.one;
				newPhotonRoom.SetActive( true );

				m_ClonedRoomListings.Add( listing );
			}

			//Reposition table
			m_Table.Reposition();
		}
	}

	public void JoinRoomManually( RoomInfo a_RoomToJoin )
	{
		//Connect to chat when joining room manually
		ConnectToChat();
		PhotonNetwork.JoinRoom( a_RoomToJoin.name );

		//Track user's activity on server
		if( !CorePersistent.Instance.IsGuestAccount )
		{
			JALVIBEXServerManager.SetProfileGameStatus( a_RoomToJoin.name, null );
		}
		else
		{
			JALVIBEXLocalSaveManager.SetProfileGameStatus( a_RoomToJoin.name, null );
		}
	}

	public void CreatePublicCouncilClicked()
	{
		AppMeasurementBinding.SpiritAnimals_Council_PublicCreated();
		CreateNewRoom();
	}

	/// <summary>
	/// Saving the name first means a later return tries to rejoin this council.
	/// </summary>
	public void CreateNewRoom()
	{
		string roomName				= GetNextAvailableRoomName();
		SettingsHelper.SavedCouncilName = roomName;

		//Track the creation of the room as the user's activity.
		if( !CorePersistent.Instance.IsGuestAccount )
		{
			JALVIBEXServerManager.SetProfileGameStatus( roomName, null );
		}
		else
		{
			JALVIBEXLocalSaveManager.SetProfileGameStatus( roomName, null );
		}

		CreateNewRoom( roomName );
	}
	
	public void CreateNewRoom( string a_RoomName )
	{
		// Creation is refused while in any room, including an offline one, so callers must leave
		// first.
		if( PhotonNetwork.room == null )
		{
			//Connect to chat when joining room manually
			ConnectToChat();

			ExitGames.Client.Photon.Hashtable courtyard = new ExitGames.Client.Photon.Hashtable();
			courtyard["cy"] = true;

			int maxPlayers = ConstantsHolder.instance.GetByTag( "Courtyard_MaxPlayers" ).m_Integer;

			Debug.Log( "Creating a new room on user request!" );
			m_LoadingIntoGameInProgress	= false;
			PhotonNetwork.CreateRoom( a_RoomName, true, true, maxPlayers, GetPublicRoomParameters( courtyard ), GetParametersToListInLobby() );

			//Track user's activity on server
			if( !CorePersistent.Instance.IsGuestAccount )
			{
				JALVIBEXServerManager.SetProfileGameStatus( a_RoomName, null );
			}
			else
			{
				JALVIBEXLocalSaveManager.SetProfileGameStatus( a_RoomName, null );
			}
		}
		else
		{
			Debug.LogError( "Not creating room [" + a_RoomName + "] because you are already in room [" + PhotonNetwork.room.name + "]." );
		}
	}

	private string GetNextAvailableRoomName()
	{
		Dictionary<string, int> nextPossibleRoomIndex	= new Dictionary<string, int>();

		List<string> possibleRoomNames					= new List<string>();
		foreach( string first in firstWords )
		{
			foreach( string second in secondWords )
			{
				possibleRoomNames.Add( first + " " + second );
			}
		}
		
		for( int i = 0; i < possibleRoomNames.Count; i++ )
		{
			string possibilityToTest = possibleRoomNames[i];	
			
			//Find what number the new room should be (start at 1) based on the rooms we have loaded
			List<int> roomNumbers = new List<int>();
			// Names are taken from the listing labels on screen, not from the server list, so this
			// only sees rooms shown by the last UpdateRoomList, including the placeholder for the
			// saved room.
			for( int j = 0; j < m_ClonedRoomListings.Count; j++ )
			{
				string roomNameAndNumber	= m_ClonedRoomListings[j].m_RoomNameLabel.text;
				
				//Regex expression removes any numerical symbol
				string roomNameWithoutNumber	= Regex.Replace( roomNameAndNumber, @"[0-9]", string.Empty );
				
				//If the room name matches the possible name, save the number
				if( roomNameWithoutNumber == possibilityToTest )
				{
					string numberInName							= Regex.Replace( roomNameAndNumber, @"[^0-9]", string.Empty );
					
					//If the number is empty, assume its room 1. Otherwise save the string as an integer
					if( string.IsNullOrEmpty( numberInName ) )
					{
						roomNumbers.Add( 1 );
					}
					else
					{
						// The digits are joined before parsing, so a base name containing digits
						// would merge them into one number; a very long digit run would make
						// int.Parse throw on overflow.
						roomNumbers.Add( int.Parse( numberInName ) );
					}
				}
			}

			//We want the lowest roomNumber which isnt in the room numbers list.. sort room numbers list, then go up in steps
			roomNumbers.Sort();
			
			// Lowest free suffix for this word pair; unnumbered listings count as 1. Examples:
			// none found gives 1, [1] gives 2, [1,2,5] gives 3, [2,3] gives 4 because a gap below
			// the first entry is not looked for.
			int newRoomNumber = 1;
			for( int rnIter = 0; rnIter < roomNumbers.Count; rnIter++ )
			{
				//If we're at the end, just use the last roomnumber + 1 (eg. [1,2,3]->4)
				if( rnIter == roomNumbers.Count - 1 )
				{
					newRoomNumber = roomNumbers[rnIter] + 1;
					break;
				}

				//If there is a gap, use the number after the current one (eg. [1,2,5]->3)
				if( roomNumbers[rnIter+1] - roomNumbers[rnIter] > 1 )
				{
					newRoomNumber = roomNumbers[rnIter] + 1;
					break;
				}
			}

			nextPossibleRoomIndex.Add( possibilityToTest, newRoomNumber );
		}

		//Room name to use.. min value from the dictionary
		int minIndex				= int.MaxValue;
		List<string> possibleRooms	= new List<string>();
		foreach( KeyValuePair<string, int> pair in nextPossibleRoomIndex )
		{
			if( pair.Value < minIndex )
			{
				minIndex			= pair.Value;
			}
		}

		//Pair room with the lowest room number possible
		foreach( KeyValuePair<string, int> pair in nextPossibleRoomIndex )
		{
			if( pair.Value == minIndex )
			{
				possibleRooms.Add( pair.Key );
			}
		}

		// Only reached when firstWords or secondWords is empty, because every combined name gets
		// an entry in the dictionary.
		if( possibleRooms.Count == 0 )
		{
			Debug.LogError( "Error couldn't find a possible name for new room..." );
			return "Grand Council" + UnityEngine.Random.Range( 1, 9999 );
		}

		//If room number is set to the default of 1, don't bother appending the number
		if( minIndex == 1 )
		{
			return possibleRooms[ UnityEngine.Random.Range( 0, possibleRooms.Count ) ];
		}
		else
		{
			return possibleRooms[ UnityEngine.Random.Range( 0, possibleRooms.Count ) ] + minIndex;
		}
	}

    /// <summary>
    /// Case-insensitive prefix match against the first words only. Returns true when the name list
    /// has not loaded yet, and false when there is no room.
    /// </summary>
    public bool IsRoomNameValid()
    {
        if (PhotonNetwork.room != null)
        {
            string roomName = PhotonNetwork.room.name.ToLower();
            if (firstWords != null)
            {
                // Compare length of first names to current room name, if matched, continue.
                foreach (string name in firstWords)
                {
                    // If valid name.
                    if (roomName.StartsWith(name.ToLower()))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }

	public void CreatePrivateCouncilOnClick()
	{
		AppMeasurementBinding.SpiritAnimals_Council_PrivateCreated();
		CreateSinglePrivateRoom();
	}

	/// <summary>
	/// Disconnect from photon's network, sets mode to private council, and creates a new offline lobby for the user
	/// </summary>
	public void CreateSinglePrivateRoom()
	{
		Debug.Log( "Going to create a new offline room!" );
		PhotonNetwork.Disconnect();

		//Allow single player version of courtyard, notification of players by name will disappear though
		PhotonNetwork.offlineMode			= true;

		//Set up the room to load
		SettingsHelper.SavedCouncilName		= "Private Council";
		JoinPublicGame();

		DisconnectFromChat();
	}
	
	private void DisconnectFromChat()
	{
		//Disconnect from chat as well
		if( PhotonChatManager.Instance != null )
		{
			PhotonChatManager.Instance.DisconnectFromChat();
		}
	}

	private void ConnectToChat()
	{
		//Connect to chat
		if( PhotonChatManager.Instance != null )
		{
			PhotonChatManager.Instance.ConnectToChat();
		}
	}

	public const float m_TimeBetweenNumPlayersChecks	= 5.0f;
	private float m_TimeUntilNextNumCheck				= 0.0f;
	private void UpdateNumPlayersLabel()
	{
		//Show the number of players online
		int totalPlayersInServer			= PhotonNetwork.countOfPlayers;
		// Uses thousand separators and the singular only for exactly 1, e.g. 1,204 Players Online,
		// 1 Player Online.
		m_TotalNumPlayersLabel.text			= totalPlayersInServer.ToString( "N0" ) + " Player" + (totalPlayersInServer == 1 ? String.Empty : "s") + " Online";
	}

	#endregion

	#region Looseends
    private Vector3 m_OriginalCameraPosition;
	public MultiplayerRoomListing m_RoomListingToClone = null;
	private List<MultiplayerRoomListing> m_ClonedRoomListings = new List<MultiplayerRoomListing>();
	public float m_TimeForAutoStart = 2.5f;
	public GameObject m_PlayerLoadingBlockerParent = null;
	public GameObject m_RoomListParent = null;
	public GameObject m_CreatePublicRoomButton = null;
	public GameObject m_FriendsButton = null;
	public GameObject m_ChatButton = null;
	public GameObject m_SelectHeroButton = null;
	public GameObject m_SelectHeroButton2 = null;
	public UIDraggablePanel m_Draggable = null;
	public UITable m_Table = null;
	public UILabel m_NoRoomsLabel = null;
	public GameObject m_LeaveRoomLabel = null;
	public GameObject m_PrivateRoomButton = null;
	public UILabel m_TotalNumPlayersLabel = null;
	#endregion
}
