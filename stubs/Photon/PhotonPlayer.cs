// Stand-in for Photon PUN classic (PhotonPlayer): it holds one client in process, no cloud; the local player is the only one.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	private int actorID = -1;
	private string nameField = string.Empty;

	public readonly bool isLocal;

	internal PhotonPlayer(bool a_IsLocal, int a_ActorID, string a_Name)
	{
		customProperties = new Hashtable();
		isLocal = a_IsLocal;
		actorID = a_ActorID;
		nameField = a_Name;
	}

	/// <summary>Actor number in the current room; -1 while not in one.</summary>
	public int ID
	{
		get { return actorID; }
	}

	public string name
	{
		get { return nameField; }
		set
		{
			if (!isLocal)
			{
				UnityEngine.Debug.LogError("Error: Cannot change the name of a remote player!");
				return;
			}
			nameField = value;
		}
	}

	public bool isMasterClient
	{
		get { return PhotonNetwork.masterClient == this; }
	}

	public Hashtable customProperties { get; internal set; }

	internal void ChangeLocalID(int a_NewID)
	{
		actorID = a_NewID;
	}

	/// <summary>
	/// Merges the string-keyed entries into customProperties (a null value removes its key), keeps
	/// them for the room and reports OnPhotonPlayerPropertiesChanged(object[] { player, changed }).
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
		{
			return;
		}
		PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
		Hashtable changed = PhotonNetwork.StringKeysOnly(propertiesToSet);
		PhotonMessageQueue.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } });
	}

	public override bool Equals(object p)
	{
		PhotonPlayer pp = p as PhotonPlayer;
		return pp != null && GetHashCode() == pp.GetHashCode();
	}

	public override int GetHashCode()
	{
		return ID;
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'", ID, name);
	}
}
