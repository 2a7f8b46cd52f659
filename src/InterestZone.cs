using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class will be defined as a collider that we use to trigger activation of the player's interest area
/// </summary>
public class InterestZone : MonoBehaviour
{
	/// <summary>
	/// Stays false until something else sets it; the next local-player refresh then clears it
	/// again.
	/// </summary>
	public static bool m_DoRefreshFromTriggerStay = false;

	//--------------------------------------------------------------------------------
	// Variables
	public bool m_IsDefault	= false;
    public static InterestZone m_DefaultInterestZone = null;

    public int m_MyGroupID = 1;
    public InterestZone[] m_AdjacentInterestZones = null;

    /// <summary>
    /// Clamps the group into Photon's byte range: 0 or less gives 0, 255 or more gives 255, e.g.
    /// 300 becomes 255.
    /// </summary>
    public byte GroupIDByte
    {
        get
        {
            if (m_MyGroupID <= 0)
                return 0;
            else if (m_MyGroupID >= byte.MaxValue)
                return byte.MaxValue;
            return (byte)m_MyGroupID;
        }
    }

    /// <summary>
    /// Own group first, then adjacent groups with duplicates removed; clamping can merge two zones
    /// into one ID, e.g. 255 and 400.
    /// </summary>
    public byte[] m_GroupIDsToReceiveFrom
    {
        get
        {
            List<byte> groupIDS = new List<byte>();
            groupIDS.Add(GroupIDByte);
            if (m_AdjacentInterestZones != null)
            {
                for (int i = 0; i < m_AdjacentInterestZones.Length; ++i)
                {
                    if (m_AdjacentInterestZones[i] != null)
                    {
                        byte id = m_AdjacentInterestZones[i].GroupIDByte;
                        if (!groupIDS.Contains(id))
                        {
                            groupIDS.Add(id);
                        }
                    }
                }
            }
            return groupIDS.ToArray();
        }
    }

    //--------------------------------------------------------------------------------
    // UnityEngine.MonoBehaviour overrides

    public void OnTriggerEnter(Collider a_Collider)
    {
        MultiplayerPlayerCharacter mpc = a_Collider.GetComponentInParent<MultiplayerPlayerCharacter>();
        ProcessInterestZoneEntryForPlayer(mpc);
    }

    public void OnTriggerStay(Collider a_Collider)
    {
        // I've disabled this so that the local player has their receiving array refreshed before instantiating any networked objects (like monsters) which would otherwise spawn them in twice. 
        //This just means that we'll have to stay disabled until the local trigger call updates the flags
        if (m_DoRefreshFromTriggerStay)
        {
            MultiplayerPlayerCharacter mpc = a_Collider.GetComponentInParent<MultiplayerPlayerCharacter>();
            if (ProcessInterestZoneEntryForPlayer(mpc))
            {
                m_DoRefreshFromTriggerStay = false;
            }
        }
    }

    /// <summary>
    /// Only acts for the local player online; returns whether the receiving groups were changed,
    /// which OnTriggerStay uses to clear its flag.
    /// </summary>
    public bool ProcessInterestZoneEntryForPlayer(MultiplayerPlayerCharacter a_MPC)
    {
        if (!PhotonNetwork.offlineMode && a_MPC != null && a_MPC.IsLocalPlayer)
        {
            byte[] byteArrayToReceiveFrom = m_GroupIDsToReceiveFrom;

            // This string is built but never logged.
            string bytes = string.Empty;
            for (int i = 0; i < byteArrayToReceiveFrom.Length; ++i)
            {
                bytes += byteArrayToReceiveFrom[i] + ", ";
            }
            // Sets the group this player's view sends in, then the groups it listens to, so the
            // player is heard in its own zone.
            a_MPC.m_PhotonView.group = m_MyGroupID;
            PhotonNetwork.networkingPeer.SetReceivingArrayEnabled(byteArrayToReceiveFrom);
            return true;
        }
        return false;
    }

    private void Awake()
    {
        if (m_IsDefault)
        {
            m_DefaultInterestZone = this;
        }
    }
}
