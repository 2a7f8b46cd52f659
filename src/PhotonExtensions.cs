/*
 * Moves a PhotonView to a new owner by building its view ID from the owner's block of
 * PhotonNetwork.MAX_VIEW_IDS IDs plus its old position in that block.
 */
using UnityEngine;

public static class PhotonExtensions
{
    public static void SetOwnerIDAndUpdateViewID(this PhotonView a_PhotonView, int a_OwnerID)
    {
        int oldViewID = a_PhotonView.viewID;
        int oldOwnerID = a_PhotonView.ownerId;

        int legacySubID = a_PhotonView.GetLegacySubID();

        // For example, if MAX_VIEW_IDS were 1000, view 2005 given owner 3 becomes 3005.
        int newViewID = (a_OwnerID * PhotonNetwork.MAX_VIEW_IDS) + legacySubID;

        a_PhotonView.viewID = newViewID;
    }

    public static int GetLegacySubID(this PhotonView a_PhotonView)
    {
        return a_PhotonView.viewID % PhotonNetwork.MAX_VIEW_IDS;
    }
}
