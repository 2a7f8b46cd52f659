// Stand-in for Photon PUN classic (PhotonNetwork, NetworkingPeer): it holds one client in process, no cloud. This
// process is the only client; the stand-in keeps the rooms it creates and answers every operation on a later frame
// with the callbacks the real client would send (autoJoinLobby on, as PUN's default).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using ExitGames.Client.Photon;
using Debug = UnityEngine.Debug;

/// <summary>Detailed client state, as PhotonNetwork.connectionStateDetailed reports it.</summary>
public enum PeerState
{
	PeerCreated,
	ConnectingToNameServer,
	Authenticating,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	ConnectingToMasterserver,
	Disconnecting,
	Disconnected
}

/// <summary>Why a connection failed or was lost (OnFailedToConnectToPhoton, OnConnectionFail).</summary>
public enum DisconnectCause
{
	ExceptionOnConnect = 1023,
	Exception = 1026,
	TimeoutDisconnect = 1040,
	DisconnectByServer = 1041
}

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	// Operation error codes, as the server returns them.
	private const short ErrorGameFull = 32765;
	private const short ErrorGameClosed = 32764;
	private const short ErrorGameIdAlreadyExists = 32766;
	private const short ErrorGameDoesNotExist = 32758;
	private const short ErrorNoRandomMatchFound = 32760;

	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

	public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;

	/// <summary>When set, callbacks go only to these objects instead of to every object of the scene.</summary>
	public static HashSet<GameObject> SendMonoMessageTargets;

	private static PeerState s_State = PeerState.PeerCreated;
	private static bool s_OfflineMode;
	private static bool s_IsMessageQueueRunning = true;
	private static Room s_OnlineRoom;
	private static Room s_OfflineRoom;
	private static readonly Dictionary<string, Room> s_Rooms = new Dictionary<string, Room>();
	private static RoomInfo[] s_RoomList = new RoomInfo[0];
	private static readonly PhotonPlayer s_Player = new PhotonPlayer(true, -1, string.Empty);
	private static readonly List<int> s_ManuallyAllocatedViewIds = new List<int>();
	private static int s_LastUsedViewSubId;
	private static readonly Stopwatch s_ServerClock = Stopwatch.StartNew();

	/// <summary>Counts connects and disconnects; an answer queued before one of them is dropped.</summary>
	private static int s_Session;

	public static PhotonPlayer player
	{
		get { return s_Player; }
	}

	public static string playerName
	{
		get { return s_Player.name; }
		set
		{
			if (string.IsNullOrEmpty(value) || value.Equals(s_Player.name))
			{
				return;
			}
			s_Player.name = value;
		}
	}

	public static Room room
	{
		get { return s_OfflineMode ? s_OfflineRoom : s_OnlineRoom; }
	}

	public static PhotonPlayer masterClient
	{
		get
		{
			PhotonPlayer master = null;
			Room current = room;
			if (current != null)
			{
				current.players.TryGetValue(current.masterClientId, out master);
			}
			return master;
		}
	}

	public static bool isMasterClient
	{
		get { return s_OfflineMode || (s_OnlineRoom != null && s_OnlineRoom.masterClientId == s_Player.ID); }
	}

	/// <summary>Everyone in the room (outside a room only the local player), ordered by ID.</summary>
	public static PhotonPlayer[] playerList
	{
		get
		{
			Room current = room;
			if (current == null)
			{
				return new PhotonPlayer[] { s_Player };
			}
			List<PhotonPlayer> players = new List<PhotonPlayer>(current.players.Values);
			players.Sort(delegate(PhotonPlayer a, PhotonPlayer b) { return a.ID.CompareTo(b.ID); });
			return players.ToArray();
		}
	}

	public static PhotonPlayer[] otherPlayers
	{
		get
		{
			List<PhotonPlayer> others = new List<PhotonPlayer>();
			PhotonPlayer[] all = playerList;
			for (int i = 0; i < all.Length; i++)
			{
				if (!all[i].isLocal)
				{
					others.Add(all[i]);
				}
			}
			return others.ToArray();
		}
	}

	public static bool connected
	{
		get
		{
			if (s_OfflineMode)
			{
				return true;
			}
			switch (s_State)
			{
				case PeerState.PeerCreated:
				case PeerState.Disconnected:
				case PeerState.Disconnecting:
				case PeerState.ConnectingToNameServer:
				case PeerState.Authenticating:
					return false;
			}
			return true;
		}
	}

	/// <summary>Connected and not between servers, so operations can be called.</summary>
	public static bool connectedAndReady
	{
		get
		{
			if (!connected)
			{
				return false;
			}
			if (s_OfflineMode)
			{
				return true;
			}
			return s_State == PeerState.ConnectedToMaster || s_State == PeerState.JoinedLobby || s_State == PeerState.Joined;
		}
	}

	public static ConnectionState connectionState
	{
		get
		{
			if (s_OfflineMode)
			{
				return ConnectionState.Connected;
			}
			switch (s_State)
			{
				case PeerState.PeerCreated:
				case PeerState.Disconnected:
					return ConnectionState.Disconnected;
				case PeerState.ConnectingToNameServer:
				case PeerState.Authenticating:
					return ConnectionState.Connecting;
				case PeerState.Disconnecting:
					return ConnectionState.Disconnecting;
			}
			return ConnectionState.Connected;
		}
	}

	public static PeerState connectionStateDetailed
	{
		get
		{
			if (s_OfflineMode)
			{
				return s_OfflineRoom != null ? PeerState.Joined : PeerState.ConnectedToMaster;
			}
			return s_State;
		}
	}

	/// <summary>
	/// Offline mode: connected at once without a server; rooms are made locally. Can't be started
	/// while connected.
	/// </summary>
	public static bool offlineMode
	{
		get { return s_OfflineMode; }
		set
		{
			if (value == s_OfflineMode)
			{
				return;
			}
			if (value && connected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			if (s_State != PeerState.PeerCreated && s_State != PeerState.Disconnected)
			{
				DisconnectOnline();
			}
			s_OfflineMode = value;
			s_OfflineRoom = null;
			s_Player.ChangeLocalID(-1);
			if (s_OfflineMode)
			{
				// PUN calls OnConnectedToMaster at once, inside the offlineMode setter. This stub
				// queues it, so it comes at the start of a later frame while the message queue
				// runs.
				PhotonMessageQueue.SendMonoMessage("OnConnectedToMaster");
			}
		}
	}

	/// <summary>While false, nothing received is dispatched: callbacks, answers and serialization wait.</summary>
	public static bool isMessageQueueRunning
	{
		get { return s_IsMessageQueueRunning; }
		set { s_IsMessageQueueRunning = value; }
	}

	/// <summary>Server time in seconds (offline: Time.time).</summary>
	public static double time
	{
		get
		{
			if (s_OfflineMode)
			{
				return Time.time;
			}
			return s_ServerClock.ElapsedMilliseconds / 1000.0;
		}
	}

	/// <summary>Players on the server: this client when it is connected online.</summary>
	public static int countOfPlayers
	{
		// PUN adds up the player counts that the master server reports for rooms and for the
		// master server; this stub counts only itself, so the result is 1 or 0.
		get { return (!s_OfflineMode && connected) ? 1 : 0; }
	}

	/// <summary>Round trip time in ms; the server is in this process.</summary>
	public static int GetPing()
	{
		// PUN returns the measured round trip time of the connection to the server; this stub
		// always returns 0.
		return 0;
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (s_State != PeerState.PeerCreated && s_State != PeerState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + s_State);
			return false;
		}
		if (s_OfflineMode)
		{
			offlineMode = false;
			Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
		}

		// gameVersion is ignored here. In PUN it is sent with the connection, and only clients
		// with the same version can meet.
		int session = ++s_Session;
		s_State = PeerState.ConnectingToNameServer;
		PhotonMessageQueue.Enqueue(delegate
		{
			if (session != s_Session)
			{
				return;
			}
			s_State = PeerState.Authenticating;
			PhotonMessageQueue.Send("OnConnectedToPhoton");
			EnterLobbyLater(session);
		});
		return true;
	}

	public static void Disconnect()
	{
		if (s_OfflineMode)
		{
			s_OfflineMode = false;
			s_OfflineRoom = null;
			s_Player.ChangeLocalID(-1);
			s_State = PeerState.Disconnected;
			// PUN sends OnDisconnectedFromPhoton at once when offline mode is left this way. Here
			// it is queued for a later frame.
			PhotonMessageQueue.SendMonoMessage("OnDisconnectedFromPhoton");
			return;
		}
		if (s_State == PeerState.PeerCreated || s_State == PeerState.Disconnected)
		{
			Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed. State: " + s_State);
			return;
		}
		DisconnectOnline();
	}

	private static void DisconnectOnline()
	{
		if (s_State == PeerState.Disconnecting)
		{
			return;
		}
		int session = ++s_Session;
		s_State = PeerState.Disconnecting;
		PhotonMessageQueue.Enqueue(delegate
		{
			if (session != s_Session)
			{
				return;
			}
			bool wasInRoom = LeftRoomCleanup();
			s_State = PeerState.Disconnected;
			if (wasInRoom)
			{
				PhotonMessageQueue.Send("OnLeftRoom");
			}
			PhotonMessageQueue.Send("OnDisconnectedFromPhoton");
		});
	}

	/// <summary>Creates and joins a room; a null name gets a unique one.</summary>
	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (s_OfflineMode)
		{
			if (s_OfflineRoom != null)
			{
				Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another.");
				return false;
			}
			EnterOfflineRoom(new Room(roomName, isVisible, isOpen, maxPlayers, customRoomProperties, propsToListInLobby));
			return true;
		}
		if (!ReadyForMatchmaking("CreateRoom"))
		{
			return false;
		}

		int session = s_Session;
		s_State = PeerState.Joining;
		PhotonMessageQueue.Enqueue(delegate
		{
			if (session != s_Session)
			{
				return;
			}
			string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
			if (s_Rooms.ContainsKey(name))
			{
				s_State = PeerState.JoinedLobby;
				PhotonMessageQueue.Send("OnPhotonCreateRoomFailed", new object[] { new object[] { ErrorGameIdAlreadyExists, "A game with the specified id already exist." } });
				return;
			}
			Room created = new Room(name, isVisible, isOpen, maxPlayers, customRoomProperties, propsToListInLobby);
			s_Rooms[name] = created;
			EnterRoom(created);
			s_State = PeerState.Joined;
			PhotonMessageQueue.Send("OnCreatedRoom");
			PhotonMessageQueue.Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (s_OfflineMode)
		{
			if (s_OfflineRoom != null)
			{
				Debug.LogError("JoinRoom failed. In offline mode you still have to leave a room to enter another.");
				return false;
			}
			EnterOfflineRoom(new Room(roomName, true, true, 0, null, null));
			return true;
		}
		if (!ReadyForMatchmaking("JoinRoom"))
		{
			return false;
		}
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}

		int session = s_Session;
		s_State = PeerState.Joining;
		PhotonMessageQueue.Enqueue(delegate
		{
			if (session != s_Session)
			{
				return;
			}
			Room target;
			short errorCode = 0;
			string message = null;
			if (!s_Rooms.TryGetValue(roomName, out target))
			{
				errorCode = ErrorGameDoesNotExist;
				message = "Game does not exist";
			}
			else if (!target.open)
			{
				errorCode = ErrorGameClosed;
				message = "Game closed";
			}
			else if (target.maxPlayers > 0 && target.playerCount >= target.maxPlayers)
			{
				errorCode = ErrorGameFull;
				message = "Game full";
			}
			if (message != null)
			{
				s_State = PeerState.JoinedLobby;
				PhotonMessageQueue.Send("OnPhotonJoinRoomFailed", new object[] { new object[] { errorCode, message } });
				return;
			}
			EnterRoom(target);
			s_State = PeerState.Joined;
			PhotonMessageQueue.Send("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>
	/// Joins an open, visible, not full room whose lobby-listed properties hold the expected values
	/// (and whose size is expectedMaxPlayers unless that is 0); fails when there is none.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
	{
		if (s_OfflineMode)
		{
			if (s_OfflineRoom != null)
			{
				Debug.LogError("JoinRandomRoom failed. In offline mode you still have to leave a room to enter another.");
				return false;
			}
			EnterOfflineRoom(new Room("offline room", true, true, 0, null, null));
			return true;
		}
		if (!ReadyForMatchmaking("JoinRandomRoom"))
		{
			return false;
		}

		// matchingType, typedLobby and sqlLobbyFilter are ignored. In PUN they pick the filling
		// order, the lobby to search and the SQL filter. Here the first room in s_Rooms that
		// passes RoomMatches is taken.
		Hashtable expected = expectedCustomRoomProperties == null ? new Hashtable() : StringKeysOnly(expectedCustomRoomProperties);
		int session = s_Session;
		s_State = PeerState.Joining;
		PhotonMessageQueue.Enqueue(delegate
		{
			if (session != s_Session)
			{
				return;
			}
			foreach (Room candidate in s_Rooms.Values)
			{
				if (RoomMatches(candidate, expected, expectedMaxPlayers))
				{
					EnterRoom(candidate);
					s_State = PeerState.Joined;
					PhotonMessageQueue.Send("OnJoinedRoom");
					return;
				}
			}
			s_State = PeerState.JoinedLobby;
			PhotonMessageQueue.Send("OnPhotonRandomJoinFailed", new object[] { new object[] { ErrorNoRandomMatchFound, "No match found" } });
		});
		return true;
	}

	private static bool RoomMatches(Room a_Room, Hashtable a_Expected, byte a_ExpectedMaxPlayers)
	{
		if (!a_Room.open || !a_Room.visible)
		{
			return false;
		}
		if (a_Room.maxPlayers > 0 && a_Room.playerCount >= a_Room.maxPlayers)
		{
			return false;
		}
		if (a_ExpectedMaxPlayers != 0 && a_Room.maxPlayers != a_ExpectedMaxPlayers)
		{
			return false;
		}
		foreach (KeyValuePair<object, object> entry in a_Expected)
		{
			string key = (string)entry.Key;
			if (Array.IndexOf(a_Room.propertiesListedInLobby, key) < 0 || !a_Room.customProperties.ContainsKey(key) || !Equals(a_Room.customProperties[key], entry.Value))
			{
				return false;
			}
		}
		return true;
	}

	public static bool LeaveRoom()
	{
		if (s_OfflineMode)
		{
			s_OfflineRoom = null;
			s_Player.ChangeLocalID(-1);
			// PUN calls OnLeftRoom at once, inside an offline LeaveRoom. This stub queues it for a
			// later frame, so room is already null before the callback arrives.
			PhotonMessageQueue.SendMonoMessage("OnLeftRoom");
			return true;
		}
		if (s_OnlineRoom == null)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + connectionStateDetailed);
		}
		if (s_State != PeerState.Joined)
		{
			Debug.LogWarning("Not sending leave operation. State is not 'Joined': " + s_State);
			return false;
		}

		int session = s_Session;
		s_State = PeerState.Leaving;
		PhotonMessageQueue.Enqueue(delegate
		{
			if (session != s_Session)
			{
				return;
			}
			LeftRoomCleanup();
			s_State = PeerState.ConnectingToMasterserver;
			PhotonMessageQueue.Send("OnLeftRoom");
			EnterLobbyLater(session);
		});
		return true;
	}

	/// <summary>The lobby's room list as last received (nothing offline).</summary>
	public static RoomInfo[] GetRoomList()
	{
		if (s_OfflineMode)
		{
			return new RoomInfo[0];
		}
		return s_RoomList;
	}

	/// <summary>Hands the master client role to a player of the room; only the master client may.</summary>
	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		Room current = room;
		if (current == null || !connected)
		{
			Debug.LogError("SetMasterClient failed: not in a room.");
			return false;
		}
		if (!isMasterClient)
		{
			Debug.LogError("SetMasterClient failed: only the master client can hand over its role.");
			return false;
		}
		if (masterClientPlayer == null || !current.players.ContainsKey(masterClientPlayer.ID))
		{
			Debug.LogError("SetMasterClient failed: that player is not in the room.");
			return false;
		}
		if (current.masterClientId != masterClientPlayer.ID)
		{
			current.masterClientId = masterClientPlayer.ID;
			PhotonMessageQueue.SendMonoMessage("OnMasterClientSwitched", current.players[masterClientPlayer.ID]);
		}
		return true;
	}

	/// <summary>A new viewID in the local player's range, not used by any view or earlier allocation.</summary>
	public static int AllocateViewID()
	{
		int ownerIdOffset = s_Player.ID * MAX_VIEW_IDS;
		int subId = s_LastUsedViewSubId;
		for (int i = 1; i < MAX_VIEW_IDS; i++)
		{
			subId = (subId + 1) % MAX_VIEW_IDS;
			if (subId == 0)
			{
				continue;
			}
			int viewId = subId + ownerIdOffset;
			if (!networkingPeer.HasPhotonView(viewId) && !s_ManuallyAllocatedViewIds.Contains(viewId))
			{
				s_LastUsedViewSubId = subId;
				s_ManuallyAllocatedViewIds.Add(viewId);
				return viewId;
			}
		}
		throw new Exception("AllocateViewID() failed. User " + s_Player.ID + " is out of subIds, as all viewIDs are used.");
	}

	private static bool ReadyForMatchmaking(string a_Operation)
	{
		if (s_State != PeerState.JoinedLobby && s_State != PeerState.ConnectedToMaster)
		{
			Debug.LogError(a_Operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster. State: " + s_State);
			return false;
		}
		return true;
	}

	/// <summary>On the next frame: in the lobby, with its room list.</summary>
	private static void EnterLobbyLater(int a_Session)
	{
		PhotonMessageQueue.Enqueue(delegate
		{
			if (a_Session != s_Session)
			{
				return;
			}
			s_State = PeerState.JoinedLobby;
			List<RoomInfo> listed = new List<RoomInfo>();
			foreach (Room listedRoom in s_Rooms.Values)
			{
				if (listedRoom.visible)
				{
					listed.Add(listedRoom.ToLobbyInfo());
				}
			}
			s_RoomList = listed.ToArray();
			PhotonMessageQueue.Send("OnJoinedLobby");
			PhotonMessageQueue.Send("OnReceivedRoomListUpdate");
		});
	}

	private static void EnterRoom(Room a_Room)
	{
		a_Room.lastActorId++;
		s_Player.ChangeLocalID(a_Room.lastActorId);
		a_Room.players[s_Player.ID] = s_Player;
		if (!a_Room.players.ContainsKey(a_Room.masterClientId))
		{
			a_Room.masterClientId = s_Player.ID;
		}
		if (a_Room.isOffline)
		{
			s_OfflineRoom = a_Room;
		}
		else
		{
			s_OnlineRoom = a_Room;
		}
	}

	/// <summary>Offline, the room is there at once and its callbacks come at once, inside the call, as PUN's offline mode gives them.</summary>
	private static void EnterOfflineRoom(Room a_Room)
	{
		a_Room.isOffline = true;
		a_Room.lastActorId = 0;
		EnterRoom(a_Room);
		PhotonMessageQueue.Send("OnCreatedRoom");
		PhotonMessageQueue.Send("OnJoinedRoom");
	}

	/// <summary>Takes the local player out of the online room; an empty room is gone. True if it was in one.</summary>
	private static bool LeftRoomCleanup()
	{
		if (s_OnlineRoom == null)
		{
			return false;
		}
		s_OnlineRoom.players.Remove(s_Player.ID);
		if (s_OnlineRoom.players.Count == 0)
		{
			s_Rooms.Remove(s_OnlineRoom.name);
		}
		s_OnlineRoom = null;
		if (!s_OfflineMode)
		{
			s_Player.ChangeLocalID(-1);
			s_ManuallyAllocatedViewIds.Clear();
		}
		return true;
	}

	/// <summary>Copies the string-keyed entries into a_Target; a null value removes its key.</summary>
	internal static void MergeProperties(Hashtable a_Target, Hashtable a_Changes)
	{
		foreach (KeyValuePair<object, object> entry in a_Changes)
		{
			if (!(entry.Key is string))
			{
				continue;
			}
			if (entry.Value == null)
			{
				a_Target.Remove(entry.Key);
			}
			else
			{
				a_Target[entry.Key] = entry.Value;
			}
		}
	}

	/// <summary>A copy of the string-keyed entries (what the server passes on).</summary>
	internal static Hashtable StringKeysOnly(Hashtable a_Properties)
	{
		Hashtable copy = new Hashtable();
		foreach (KeyValuePair<object, object> entry in a_Properties)
		{
			if (entry.Key is string)
			{
				copy[entry.Key] = entry.Value;
			}
		}
		return copy;
	}
}

/// <summary>The client peer behind PhotonNetwork: its settings, the registered PhotonViews and the interest groups.</summary>
public class NetworkingPeer
{
	public int DisconnectTimeout = 10000;
	public int SentCountAllowance = 5;
	public DebugLevel DebugOut = DebugLevel.ERROR;

	private readonly Dictionary<int, PhotonView> photonViewList = new Dictionary<int, PhotonView>();
	private readonly HashSet<int> receivingGroups = new HashSet<int>();

	public void RegisterPhotonView(PhotonView netView)
	{
		int viewId = netView.viewID;
		if (viewId == 0)
		{
			Debug.Log("PhotonView register is ignored, because viewID is 0. No id assigned yet to: " + netView);
			return;
		}
		PhotonView listed;
		if (photonViewList.TryGetValue(viewId, out listed))
		{
			if (ReferenceEquals(listed, netView))
			{
				return;
			}
			if (listed != null)
			{
				Debug.LogError("PhotonView ID duplicate found: " + viewId + ". New: " + netView + " old: " + listed + ". Maybe one wasn't destroyed on scene load?!");
			}
		}
		photonViewList[viewId] = netView;
		PhotonMessageQueue.EnsureSubscribed();
	}

	internal void RemovePhotonView(PhotonView a_View, int a_ViewId)
	{
		PhotonView listed;
		if (photonViewList.TryGetValue(a_ViewId, out listed) && ReferenceEquals(listed, a_View))
		{
			photonViewList.Remove(a_ViewId);
		}
	}

	internal bool HasPhotonView(int a_ViewId)
	{
		return photonViewList.ContainsKey(a_ViewId);
	}

	/// <summary>Group 0 is always received; other interest groups once enabled.</summary>
	public bool GetReceivingEnabled(int group)
	{
		return group == 0 || receivingGroups.Contains(group);
	}

	/// <summary>Receives from exactly these interest groups (besides group 0).</summary>
	public void SetReceivingArrayEnabled(byte[] enableGroups)
	{
		receivingGroups.Clear();
		if (enableGroups != null)
		{
			for (int i = 0; i < enableGroups.Length; i++)
			{
				receivingGroups.Add(enableGroups[i]);
			}
		}
	}

	/// <summary>Each send interval while online in a room: the local views write their observed state.</summary>
	internal void RunViewUpdate()
	{
		if (PhotonNetwork.offlineMode || !PhotonNetwork.connected || PhotonNetwork.room == null)
		{
			return;
		}
		List<PhotonView> views = new List<PhotonView>(photonViewList.Values);
		for (int i = 0; i < views.Count; i++)
		{
			PhotonView view = views[i];
			if (view == null || view.synchronization == ViewSynchronization.Off || !view.isMine || !view.gameObject.activeInHierarchy)
			{
				continue;
			}
			view.SerializeView();
		}
	}
}
