/*
 * Sells upgrades for one tower to a local player of the matching allegiance, each priced at
 * m_UpgradeCost: first an HP upgrade, then a timed speed-up. While the player stays, Update
 * relabels the button with speed-up or cooldown seconds worked out from the tower's boost start
 * time. Clicks reach TowerUpgraded through UIButtonMessage; it deducts gold, notifies
 * MultiplayerPhotonManager, then calls UpgradeTower on the tower. When the tower dies, the
 * merchant hides its button if shown and destroys itself.
 */
using UnityEngine;

public class TowerMerchant : MonoBehaviour
{
    public GameObject m_BuyButton;
    public GameObject m_BuyButtonBlocker;
    public UILabel m_BuyButtonLabel;
    bool m_IAmActive = false;
    public TowerCombatant m_MyTower;
    public int m_MyAllegiance;
    public int m_UpgradeCost = 50;

    void Awake()
    {
        // Dereferences m_MyTower, so it must be assigned before Awake runs.
        m_MyTower.JustDied += OnTowerDeath;
        PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
    }

    void OnDestroy()
    {
        m_MyTower.JustDied -= OnTowerDeath;
        PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
    }

    void Update()
    {
        if (m_IAmActive)
        {
            if (m_MyTower.IsSpedUp)
            {
                // Elapsed seconds since the boost began; the labels treat the first 45 as speed-up
                // and the next 25 as cooldown.
                float speedBoostTime = scrTimeKeeper.Instance.f_time - m_MyTower.GetSpeedBoostStartTime;
                if (speedBoostTime > 45f)
                {
                    // At 50 elapsed seconds this shows 25 - (50 - 45) = 20 seconds of cooldown
                    // left.
                    m_BuyButtonLabel.text = "Cooling down: " + SecondsToString(25f - (speedBoostTime - 45f)) + " secs left";
                }
                else
                {
                    // At 12.3 elapsed seconds this shows 45 - 12.3 = 32.7, rounded up to 33.
                    m_BuyButtonLabel.text = "Speed Up Left: " + SecondsToString(45f - speedBoostTime) + " secs left";
                }
            }
            else if (m_MyTower.IsUpgraded)
            {
                // Rewritten every frame without the gold check, so the red price set on entry is
                // replaced by this plain label.
                m_BuyButtonLabel.text = "Speed Up Tower [45 secs] (" + m_UpgradeCost + "G)";
            }
        }
    }

    void OnTowerDeath()
    {
        if (m_IAmActive)
        {
            TurnOnBuyButton(false);
        }
        // Destroys the merchant whether or not the player was here; OnDestroy then removes both
        // subscriptions.
        Destroy(gameObject);
    }

    void OnPlayerDeath(PlayerCombatant player)
    {
        //make buy button unactive if we were you
        if (player == PlayerCombatant.m_Instance && m_IAmActive)
        {
            TurnOnBuyButton(false);
            m_IAmActive = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone && combatant.m_Allegiance == m_MyAllegiance)
        {
            if (m_MyTower.IsSpedUp)
            {
                float speedBoostTime = scrTimeKeeper.Instance.f_time - m_MyTower.GetSpeedBoostStartTime;
                if (speedBoostTime > 45f)
                {
                    // Same timing as Update, so the label is correct from the first frame of
                    // entry.
                    m_BuyButtonLabel.text = "Cooling down: " + SecondsToString(25f - (speedBoostTime - 45f)) + " secs left";
                }
                else
                {
                    m_BuyButtonLabel.text = "Speed Up Left: " + SecondsToString(45f - speedBoostTime) + " secs left";
                }
            }
            else if (m_MyTower.IsUpgraded)
            {
                //set up button's label for the speed up, marking the price red if we don't have enough money
                if (combatant.MultiplayerGold >= m_UpgradeCost) { m_BuyButtonLabel.text = "Speed Up Tower [45 secs] (" + m_UpgradeCost + "G)"; }
                else { m_BuyButtonLabel.text = "Speed Up Tower [45 secs] [FF3333](" + m_UpgradeCost + "G)[-]"; }
            }
            else
            {
                //set up button's label for the upgrade, marking the price red if we don't have enough money
                if (combatant.MultiplayerGold >= m_UpgradeCost) { m_BuyButtonLabel.text = "Upgrade Tower [+HP] (" + m_UpgradeCost + "G)"; }
                else { m_BuyButtonLabel.text = "Upgrade Tower [+HP] [FF3333](" + m_UpgradeCost + "G)[-]"; }
            }
            TurnOnBuyButton(true);
            //send the appropriate message to the red button
            UIButtonMessage buttonMessage = m_BuyButton.GetComponent<UIButtonMessage>();
            if (buttonMessage != null)
            {
                buttonMessage.target = this.gameObject;
                buttonMessage.functionName = "TowerUpgraded";

                // Set only when the button message exists, so clicks need a correctly wired
                // button.
                m_IAmActive = true;
            }
            else { Debug.LogError("Couldn't find button message for Tower Merchant!?"); }
        }
    }

    string SecondsToString(float a_Seconds)
    {
        // Rounds up, so 0.1 seconds shows as 1.
        return Mathf.CeilToInt(a_Seconds).ToString();
    }

    void OnTriggerExit(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone)
        {
            TurnOnBuyButton(false);

            m_IAmActive = false;
        }
    }

    public void TowerUpgraded()
    {
        // No purchase while the tower reports IsSpedUp, even if the label shows the cooldown.
        if (m_IAmActive && !m_MyTower.IsSpedUp)
        {
            if (PlayerCombatant.m_Instance.MultiplayerGold >= m_UpgradeCost)
            {
                PlayerCombatant.m_Instance.MultiplayerGold -= m_UpgradeCost;
                // Checked before UpgradeTower, so only the first, HP upgrade hides the button; a
                // speed-up purchase leaves it visible for the countdown.
                if (!m_MyTower.IsUpgraded)
                {
                    TurnOnBuyButton(false);
                }
                MultiplayerRoomManager2.Instance.UpdateGoldLabel();
                // The network is told about the upgrade before it is applied to the local tower.
                MultiplayerPhotonManager.Instance.TowerUpgraded(m_MyTower.m_MultiplayerCombatantID);
                m_MyTower.UpgradeTower();
            }
        }
    }

    void TurnOnBuyButton(bool a_Active)
    {
        m_BuyButton.SetActive(a_Active);
        m_BuyButtonBlocker.SetActive(a_Active);
    }
}
