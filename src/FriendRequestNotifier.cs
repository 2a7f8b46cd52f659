/*
 * Shows a badge with the number of pending friend requests, updated from the
 * CourtyardFriendsGUI.FriendRequestsReceived event. The badge starts hidden in Awake. OnEnable and
 * OnDisable subscribe and unsubscribe, so the handler only runs while this component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendRequestNotifier : MonoBehaviour
{
    public GameObject friendsRequestBadge;
	// Use this for initialization
	void Awake ()
    {
        
        if(friendsRequestBadge != null)
        {
            friendsRequestBadge.SetActive(false);
        }
	}

    private void OnEnable()
    {
        CourtyardFriendsGUI.FriendRequestsReceived += HandleFriendRequestsReceived;
    }

    private void HandleFriendRequestsReceived(List<FriendRequestInfo> friendRequests)
    {
        if(friendsRequestBadge != null)
        {
            if(friendRequests.Count > 0)
            {
                if(!friendsRequestBadge.activeInHierarchy)
                {
                    friendsRequestBadge.SetActive(true);
                }

                // The displayed count is capped. For example, 150 requests show "99" and 7
                // requests show "7".
                if (friendRequests.Count > 99)
                {
                    friendsRequestBadge.GetComponentInChildren<UILabel>().text = "99";
                }
                else
                {
                    friendsRequestBadge.GetComponentInChildren<UILabel>().text = friendRequests.Count.ToString();
                }
            }
            else
            {
                // With no requests, the label is reset to "0" and the badge hidden, but only if it
                // is currently active.
                if(friendsRequestBadge.activeInHierarchy)
                {
                    friendsRequestBadge.GetComponentInChildren<UILabel>().text = "0";
                    friendsRequestBadge.SetActive(false);
                }
            }
        }
    }

    private void OnDisable()
    {
        CourtyardFriendsGUI.FriendRequestsReceived -= HandleFriendRequestsReceived;
    }
}
