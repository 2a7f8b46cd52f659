/*
 * Offers followers to the local player while they stand in this trigger. Entering with matching
 * allegiance and fewer than two followers shows a buy button whose label reflects what the current
 * gold affords, and wires the button to FollowerPurchased. Leaving the trigger or dying hides the
 * button. The purchase re-checks follower count and gold itself, since both can change between
 * showing the button and clicking it.
 */
using UnityEngine;

public class FollowerMerchant : MonoBehaviour
{
    public GameObject m_BuyButton = null;
    public GameObject m_BuyButtonBlocker = null;
    public UILabel m_BuyButtonLabel = null;
    public const int BUY_COST_ONE = 35;

    private bool m_IAmActive = false;
    public int m_MyAllegiance = 0;

    public bool CanPurchase
    {
        get
        {
            // A null follower list counts as zero followers; at two or more followers nothing is
            // offered.
            return MultiplayerRoomManager2.Instance.m_CurrentFollowers == null || MultiplayerRoomManager2.Instance.m_CurrentFollowers.Count < 2;
        }
    }

    private void Awake()
    {
        PlayerCombatant.MultiplayerPlayerDeath += this.OnPlayerDeath;
    }
    private void OnDestroy()
    {
        PlayerCombatant.MultiplayerPlayerDeath -= this.OnPlayerDeath;
    }
    private void OnTriggerEnter(Collider other)
    {
        PlayerCombatant player = other.GetComponent<PlayerCombatant>();
        // Only the local player's own combatant reacts, and only outside the dead zone and on this
        // merchant's side.
        if(player != null && player == PlayerCombatant.m_Instance && !player.m_InDeadZone && player.m_Allegiance == m_MyAllegiance)
        {
            if (CanPurchase)
            {
                int followerAmount = MultiplayerRoomManager2.Instance.m_CurrentFollowers == null ? 0 : MultiplayerRoomManager2.Instance.m_CurrentFollowers.Count;
                // With no followers and 50 gold, 50 < 70 fails the first test and 50 ≥ 35 passes
                // the second, so one follower is offered; below 35 gold the price is shown in red.
                if (player.MultiplayerGold >= (BUY_COST_ONE * 2)
                    && followerAmount == 0)
                {
                    m_BuyButtonLabel.text = "Purchase 2 Followers (70G)";
                }
                else if (player.MultiplayerGold >= BUY_COST_ONE
                    && followerAmount < 2)
                {
                    m_BuyButtonLabel.text = "Purchase 1 Follower (35G)";
                }
                else
                {
                    m_BuyButtonLabel.text = "Follower [FF3333](35G)[-]";
                }
				TurnOnBuyButton (true);
                UIButtonMessage message = m_BuyButton.GetComponent<UIButtonMessage>();
                if (message != null)
                {
                    message.target = this.gameObject;
                    message.functionName = "FollowerPurchased";
                    // Purchases are accepted only after the button has been wired to this
                    // merchant.
                    m_IAmActive = true;
                }
                else
                {
                    Debug.LogError("Couldn't find button message for Follower Merchant!?");
                }
            }
        }
    }

    private void OnPlayerDeath(PlayerCombatant player)
    {
        if (player == PlayerCombatant.m_Instance && m_IAmActive)
        {
            TurnOnBuyButton(false);
            m_IAmActive = false;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PlayerCombatant player = other.GetComponent<PlayerCombatant>();
        // Allegiance is not checked on exit, so the local player leaving always hides the button.
        if(player != null && player == PlayerCombatant.m_Instance && !player.m_InDeadZone)
        {
            TurnOnBuyButton(false);
            m_IAmActive = false;
        }
    }

    public void FollowerPurchased()
    {
        if(m_IAmActive)
        {
            // Cheeky extra bit of validation here
            int numFollowers = MultiplayerRoomManager2.Instance.m_CurrentFollowers == null ? 0 : MultiplayerRoomManager2.Instance.m_CurrentFollowers.Count;
            // Two followers are bought only from zero followers with at least 70 gold; otherwise
            // one is bought if there are fewer than two and 35 gold is available. With one
            // follower and 100 gold, one is bought for 35.
            if (numFollowers == 0
                && PlayerCombatant.m_Instance.MultiplayerGold >= (BUY_COST_ONE * 2))
            {
                MultiplayerRoomManager2.Instance.SpawnFollowers(2);
                PlayerCombatant.m_Instance.MultiplayerGold -= (BUY_COST_ONE * 2);
				TurnOnBuyButton(false);
                MultiplayerRoomManager2.Instance.UpdateGoldLabel();
            }
            else if (numFollowers < 2 && PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST_ONE
                && numFollowers != 2)
            {
                MultiplayerRoomManager2.Instance.SpawnFollowers(1);
                PlayerCombatant.m_Instance.MultiplayerGold -= BUY_COST_ONE;
				TurnOnBuyButton(false);
                MultiplayerRoomManager2.Instance.UpdateGoldLabel();
            }
        }
    }

    private void TurnOnBuyButton(bool a_Active)
    {
        m_BuyButton.SetActive(a_Active);
        m_BuyButtonBlocker.SetActive(a_Active);
    }
}
