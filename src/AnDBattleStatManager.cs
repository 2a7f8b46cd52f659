/*
 * Fills in the multiplayer end-of-match stat panel, with one WinScreenPlayer slot per player, and
 * shows each player's award. ShowEndScreen builds the slots from the room's health bars. On the
 * host it also picks each award and sends it to the other clients, which show a placeholder until
 * SetReward arrives. SetReward waits on m_Initiated, which ShowEndScreen sets only after filling
 * the slots, so an award that comes in early is not overwritten by SetupPlayer. After the slots
 * are filled, a friends-list request decides which add-friend buttons to show.
 */
using UnityEngine;
using System.Collections;

public class AnDBattleStatManager : MonoBehaviour {

    public GameObject m_Parent;
    public WinScreenPlayer[] m_PlayerUI;
    public GameObject m_PlayAgainButton;
    public UILabel m_ReadyText;

    /// <summary>
    /// Seconds between checks; Update reloads m_TimeTillNextCheck with this once the countdown
    /// reaches zero.
    /// </summary>
    private float m_TimeBetweenChecks = 5;
    protected float m_TimeTillNextCheck;

    private bool m_Initiated;
    /// <summary>
    /// Award of the local player. AnDWinScreenManager reads it right after ShowEndScreen, so on the
    /// host it already holds the picked award, and elsewhere it holds the placeholder until
    /// SetReward runs.
    /// </summary>
    public string m_HostAward = "Loading...";

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
        if (m_TimeTillNextCheck <= 0)
        {
            m_TimeTillNextCheck = m_TimeBetweenChecks;
        }
        else
        {
            m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
        }
    }

    /// <summary>
    /// Runs as a coroutine so it can wait for ShowEndScreen; calls made before that are held, not
    /// dropped.
    /// </summary>
    public void SetReward(string a_RewardName, int a_PlayerId)
    {
        StartCoroutine(DelayedSetReward(a_RewardName, a_PlayerId));

    }

    IEnumerator DelayedSetReward(string a_RewardName, int a_PlayerId)
    {
        // Polls once per frame until ShowEndScreen has filled m_PlayerRef in the slots.
        while (!m_Initiated)
        {
            yield return null;
        }
        for (int i = 0; i < m_PlayerUI.Length; i++)
        {
            // Slots are matched by Photon player ID; a slot with no player reference is skipped,
            // and every matching slot gets the award name.
            if (m_PlayerUI[i].m_PlayerRef != null && m_PlayerUI[i].m_PlayerRef.ID == a_PlayerId )
            {
                m_PlayerUI[i].m_AwardTitle.text = a_RewardName;
                //set host reward
                if (m_PlayerUI[i].m_PlayerRef.isLocal)
                {
                    m_HostAward = a_RewardName;
                    AnDWinScreenManager.m_Instance.m_VictoryOrDefeatManager.m_Award.text = a_RewardName;
                }
            }
        }
    }

    public void ShowEndScreen()
    {
        
        foreach (MultiplayerPlayerHealth playerHealth in MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars)
        {

            if (playerHealth.m_Player != null)
            {
                // Non-host clients keep this placeholder; the real award comes later through
                // SetReward.
                string award = "Loading...";
                if (MultiplayerPhotonManager.IsHost)
                {
                    award = DungeonStateManager.instance.GetRandomPlayerAward(playerHealth.m_PlayerName.text);
                    Debug.LogError("Sending");
                    // Sends the award tagged with the owner's Photon ID, which SetReward on the
                    // other clients matches against m_PlayerRef.ID.
                    MultiplayerPhotonManager.Instance.NotifyOthersOfPlayerReward(award, playerHealth.m_Player.m_MultiplayerController.m_PhotonPlayerOwner.ID);

                    if (playerHealth.m_Player == PlayerCombatant.m_Instance)
                    {
                        m_HostAward = award;
                        AnDWinScreenManager.m_Instance.m_VictoryOrDefeatManager.m_Award.text = award;
                    }
                }

                // The health bar's m_ID selects the slot, so slots and health bars share the same
                // numbering; bars with no player hide their slot.
                m_PlayerUI[playerHealth.m_ID].gameObject.SetActive(true);
                // Kill counts are unboxed from the owner's Photon custom properties, and the
                // add-friend button starts hidden until the friends list comes back.
                m_PlayerUI[playerHealth.m_ID].SetupPlayer(playerHealth.m_Player.m_MultiplayerController.m_PhotonPlayerOwner, (Texture2D)playerHealth.m_PlayerIcon.mainTexture, playerHealth.m_PlayerName.text, award, (int)playerHealth.m_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["CreepKills"], (int)playerHealth.m_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["PlayerKills"], (int)playerHealth.m_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["TowerKills"], false);
            }
            else
            {
                m_PlayerUI[playerHealth.m_ID].gameObject.SetActive(false);
            }
        }
        // Set only after all slots are filled, which releases any waiting DelayedSetReward.
        m_Initiated = true;
        JALVIBEXServerManager.GetFriendsList(0, OnGotFriendsListResponse, 0);
    }

    private void PlayAgain()
    {
        MultiplayerPhotonManager.Instance.m_ReplayMP2 = true;
        ExitMultiplayerLevel();
    }

    private void ExitMultiplayerLevel()
    {
        SettingsPanel.ExitMultiplayerLevel(true);
    }

    private void OnGotFriendsListResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            //If this object is deleted, because you've exited the scene then just return.
            if (gameObject == null)
            {
                // Unity's overloaded == reports a destroyed object as null, so a reply that
                // arrives after the scene is left stops here.
                return;
            }

			System.Collections.Generic.Dictionary<string, object>[] responseList = JALVIBEXServerManager.ParseGetFriendsListResponseDict(a_Response.m_ResponseDict);

            for (int i = 0; i < m_PlayerUI.Length; i++)
            {
                bool found = false;

                //If this is me, then hide the button. (Don't add myself as a friend!)
                if (m_PlayerUI[i].m_PlayerName.text == (PhotonNetwork.player.customProperties["charName"] as string))
                {
                    m_PlayerUI[i].m_AddToFriends.gameObject.SetActive(false);
                    found = true;
                }

                // A null parsed list leaves found false, so the button is shown for every slot
                // except the local player's.
                if (!found && responseList != null)
                {
                    //If the friend is in the list already, then hide the button.
                    foreach (System.Collections.Generic.Dictionary<string, object> friend in responseList)
                    {
                        if (friend.ContainsKey("username") && friend["username"].ToString() == m_PlayerUI[i].m_PlayerName.text.ToString())
                        {
                            m_PlayerUI[i].m_AddToFriends.gameObject.SetActive(false);
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    // This also runs for slots that ShowEndScreen hid, but their parent object
                    // stays inactive.
                    m_PlayerUI[i].m_AddToFriends.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            Debug.LogError("Couldn't get friends list, trying again... Error: " + a_Response.m_Error);
            // On failure the request is sent again with the same callback, so it repeats until a
            // request succeeds.
            JALVIBEXServerManager.GetFriendsList(0, OnGotFriendsListResponse, 0);
        }
    }
}
