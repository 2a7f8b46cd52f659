// Stand-in for Photon PUN classic (RoomInfo, Room, TypedLobby): it holds one client in process, no cloud; rooms are kept in memory.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>What the lobby's room list tells about a room.</summary>
public class RoomInfo
{
	protected string nameField;
	protected int maxPlayersField;
	protected bool openField = true;
	protected bool visibleField = true;
	protected Hashtable customPropertiesField = new Hashtable();

	internal RoomInfo(string a_RoomName, Hashtable a_Properties)
	{
		nameField = a_RoomName;
		if (a_Properties != null)
		{
			PhotonNetwork.MergeProperties(customPropertiesField, a_Properties);
		}
	}

	public string name
	{
		get { return nameField; }
	}

	public virtual int playerCount { get; internal set; }

	public int maxPlayers
	{
		get { return maxPlayersField; }
	}

	public bool open
	{
		get { return openField; }
	}

	public bool visible
	{
		get { return visibleField; }
	}

	internal void SetListed(int a_MaxPlayers, bool a_Open, bool a_Visible)
	{
		maxPlayersField = a_MaxPlayers;
		openField = a_Open;
		visibleField = a_Visible;
	}

	public Hashtable customProperties
	{
		get { return customPropertiesField; }
	}

	public override bool Equals(object other)
	{
		RoomInfo otherRoom = other as RoomInfo;
		return otherRoom != null && name == otherRoom.name;
	}

	public override int GetHashCode()
	{
		return name == null ? 0 : name.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", maxPlayers, playerCount);
	}
}

/// <summary>The room this client is in (PhotonNetwork.room).</summary>
public class Room : RoomInfo
{
	internal readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
	internal readonly List<object[]> bufferedRpcs = new List<object[]>();
	internal string[] propertiesListedInLobby = new string[0];
	internal int masterClientId;
	internal int lastActorId;
	internal bool isOffline;

	internal Room(string a_RoomName, bool a_IsVisible, bool a_IsOpen, int a_MaxPlayers, Hashtable a_Properties, string[] a_PropsListedInLobby)
		: base(a_RoomName, a_Properties)
	{
		visibleField = a_IsVisible;
		openField = a_IsOpen;
		maxPlayersField = a_MaxPlayers;
		if (a_PropsListedInLobby != null)
		{
			propertiesListedInLobby = a_PropsListedInLobby;
		}
	}

	public override int playerCount
	{
		get { return players.Count; }
		internal set { }
	}

	/// <summary>
	/// Merges the string-keyed entries into customProperties (a null value removes its key) and
	/// reports OnPhotonCustomRoomPropertiesChanged(Hashtable changed).
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
		{
			return;
		}
		PhotonNetwork.MergeProperties(customPropertiesField, propertiesToSet);
		PhotonMessageQueue.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", PhotonNetwork.StringKeysOnly(propertiesToSet));
	}

	/// <summary>What the lobby list shows of this room: only the custom properties listed in the lobby.</summary>
	internal RoomInfo ToLobbyInfo()
	{
		Hashtable listed = new Hashtable();
		for (int i = 0; i < propertiesListedInLobby.Length; i++)
		{
			string key = propertiesListedInLobby[i];
			if (customPropertiesField.ContainsKey(key))
			{
				listed[key] = customPropertiesField[key];
			}
		}
		RoomInfo info = new RoomInfo(nameField, listed);
		info.playerCount = players.Count;
		info.SetListed(maxPlayersField, openField, visibleField);
		return info;
	}
}

/// <summary>A lobby by name and type; null means the default lobby.</summary>
public class TypedLobby
{
	public string Name;
	public LobbyType Type;
}
