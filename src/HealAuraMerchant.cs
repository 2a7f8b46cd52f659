/*
 * Sells a healing aura to the local player standing in this trigger, with a 90-second cooldown
 * after each purchase. Entering shows the buy button, or a countdown while on cooldown. Update
 * runs down the cooldown, keeps the countdown label current and switches back to the buy label
 * once it expires. AuraPurchased re-checks gold and cooldown before activating the aura and
 * charging the player.
 */
using UnityEngine;

public class HealAuraMerchant : MonoBehaviour
{
    public GameObject m_BuyButton = null;
    public GameObject m_BuyButtonBlocker = null;
    public UILabel m_BuyButtonLabel = null;
    public const int BUY_COST = 50;

    private bool m_IAmActive = false;
    public int m_MyAllegiance = 0;

    public bool CanPurchase
    {
        get
        {
            // Only the cooldown is tested here; gold is checked when the label is built and again
            // in AuraPurchased.
            return m_BuyTimeCooldown <= 0f;
        }
    }
    public float m_BuyTimeCooldown = 0f;

    private void Awake()
    {
        PlayerCombatant.MultiplayerPlayerDeath += this.OnPlayerDeath;
    }
    private void OnDestroy()
    {
        PlayerCombatant.MultiplayerPlayerDeath -= this.OnPlayerDeath;
    }

    private void Update()
    {
        if (m_BuyTimeCooldown > 0f)
        {
            // The cooldown keeps running even when nobody is at the merchant; the label is touched
            // only while the button is showing.
            m_BuyTimeCooldown -= scrTimeKeeper.Instance.f_deltaTime;
            if(m_IAmActive && m_BuyButton.activeInHierarchy)
            {
                if (m_BuyTimeCooldown > 0f)
                {
                    // CeilToInt rounds up, so 12.3 seconds left reads as 13, and the label never
                    // shows 0 while the cooldown is still running.
                    m_BuyButtonLabel.text = "[CCCCCC]Time left: " + Mathf.CeilToInt(m_BuyTimeCooldown) + " seconds[-]";
                }
                else
                {
                    SetUpBuyButton();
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

    private void OnTriggerEnter(Collider other)
    {
        PlayerCombatant player = other.GetComponent<PlayerCombatant>();
        if(player != null && player == PlayerCombatant.m_Instance && !player.m_InDeadZone && player.m_Allegiance == m_MyAllegiance)
        {
            if (CanPurchase)
            {
                SetUpBuyButton();
            }
            else
            {
                m_BuyButtonLabel.text = "[CCCCCC]Time left: " + Mathf.CeilToInt(m_BuyTimeCooldown) + " seconds";
                TurnOnBuyButton(true);
            }
            // Set even during the cooldown, so Update can replace the countdown with the buy
            // button once it reaches zero.
            m_IAmActive = true;
        }
    }

    private void SetUpBuyButton()
    {
        if (PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST)
        {
            m_BuyButtonLabel.text = "Purchase Healing Aura (50G)";
        }
        else
        {
            // The price shows in red when the player can't afford it; a click still reaches
            // AuraPurchased, which then does nothing.
            m_BuyButtonLabel.text = "Healing Aura [FF3333](50G)[-]";
        }
        TurnOnBuyButton(true);
        UIButtonMessage message = m_BuyButton.GetComponent<UIButtonMessage>();
        if (message != null)
        {
            message.target = this.gameObject;
            message.functionName = "AuraPurchased";
        }
        else
        {
            Debug.LogError("Couldn't find button message for Healing Aura Merchant!?");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PlayerCombatant player = other.GetComponent<PlayerCombatant>();
        if(player != null && player == PlayerCombatant.m_Instance && !player.m_InDeadZone)
        {
            TurnOnBuyButton(false);
            m_IAmActive = false;
        }
    }

    public void AuraPurchased()
    {
        if(m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST && CanPurchase)
        {
            MultiplayerRoomManager2.Instance.ActivateHealingAura(PhotonNetwork.player.ID, true);
            PlayerCombatant.m_Instance.MultiplayerGold -= BUY_COST;
            MultiplayerRoomManager2.Instance.UpdateGoldLabel();
            // After a purchase the button stays visible with the countdown, which Update keeps
            // current because m_IAmActive is still set.
            m_BuyTimeCooldown = 90f;
            m_BuyButtonLabel.text = "[CCCCCC]Time left: " + Mathf.CeilToInt(m_BuyTimeCooldown) + " seconds";
        }
    }

    private void TurnOnBuyButton(bool a_Active)
    {
        m_BuyButton.SetActive(a_Active);
        m_BuyButtonBlocker.SetActive(a_Active);
    }
}
