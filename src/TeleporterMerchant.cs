/*
 * Runs teleporter pads: a greencloak pad sells a one-time unlock for BUY_COST gold, after which
 * pads of the matching allegiance offer a button that teleports the local player. The unlock flag
 * is static, so one purchase unlocks every instance, and each Awake resets it. Entry shows the
 * unlock or teleport button and points its UIButtonMessage at TeleporterPurchased. OnTriggerStay
 * shows the teleport button again when the player is still inside after the unlock hid it. Leaving
 * or the local player's death hides the button.
 */
using UnityEngine;

public class TeleporterMerchant : MonoBehaviour
{
    public GameObject m_BuyButton;
    public GameObject m_BuyButtonBlocker;
    public UILabel m_BuyButtonLabel;
    public const int BUY_COST = 100;
    bool m_IAmActive = false;
    public GameObject[] m_TeleporterFX;
    public int m_MyAllegiance;
    public bool m_IsGreencloakTeleporter = true;
    /// <summary>
    /// Shared by all instances; any instance's Awake sets it false again, relocking every pad.
    /// </summary>
    static bool m_TeleporterUnlocked = false;

    void Awake()
    {
        m_TeleporterUnlocked = false;
        PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
    }

    void OnDestroy()
    {
        PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
    }

    void OnTriggerStay(Collider other)
    {
        // Runs on every physics step while a collider stays; the cheap layer, unlock and
        // visibility checks come before GetComponent, and the hidden-button check stops setup
        // repeating once shown.
        if(other.gameObject.layer == 12 && m_TeleporterUnlocked && !m_BuyButton.activeSelf)
        {
            PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
            if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone && combatant.m_Allegiance == m_MyAllegiance)
            {
                m_BuyButtonLabel.text = "Click to Teleport!";
                TurnOnBuyButton(true);
                //send the appropriate message to the red button
                UIButtonMessage buttonMessage = m_BuyButton.GetComponent<UIButtonMessage>();
                if (buttonMessage != null)
                {
                    buttonMessage.target = this.gameObject;
                    buttonMessage.functionName = "TeleporterPurchased";

                    // Set only when the button message exists, so a pad without one never accepts
                    // clicks.
                    m_IAmActive = true;
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone && combatant.m_Allegiance == m_MyAllegiance)
        {
            // A locked non-greencloak pad gets no label and, at the next check, no button at all.
            if(!m_TeleporterUnlocked && m_IsGreencloakTeleporter)
            {
                //set up button's label for how much money this will cost
                if (combatant.MultiplayerGold >= BUY_COST) { m_BuyButtonLabel.text = "Unlock Teleporter (100G)"; }
                else { m_BuyButtonLabel.text = "Unlock Teleporter [FF3333](100G)[-]"; }
            }
            //send the appropriate text to the red button if the teleporter has been unlocked
            else if(m_TeleporterUnlocked)
            {
                m_BuyButtonLabel.text = "Click to Teleport!";
            }
            // Only an unlocked pad or a greencloak pad shows the button.
            if(m_TeleporterUnlocked || m_IsGreencloakTeleporter)
            {
                TurnOnBuyButton(true);
                //send the appropriate message to the red button
                UIButtonMessage buttonMessage = m_BuyButton.GetComponent<UIButtonMessage>();
                if (buttonMessage != null)
                {
                    buttonMessage.target = this.gameObject;
                    buttonMessage.functionName = "TeleporterPurchased";

                    m_IAmActive = true;
                }
                else { Debug.LogError("Couldn't find button message for Teleporter Merchant!?", gameObject); }
            }
        }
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

    void OnTriggerExit(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone)
        {
            TurnOnBuyButton(false);
            m_IAmActive = false;
        }
    }

    public void TeleporterPurchased()
    {
        if (m_IAmActive)
        {
            // The same button either buys the unlock or teleports, chosen by the shared flag at
            // click time.
            if(!m_TeleporterUnlocked)
            {
                // With too little gold the click does nothing and the button stays up.
                if (PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST)
                {
                    PlayerCombatant.m_Instance.MultiplayerGold -= BUY_COST;
                    // The button is hidden after unlocking; since the player is still inside,
                    // OnTriggerStay shows it again as the teleport button on a later physics step.
                    TurnOnBuyButton(false);
                    MultiplayerRoomManager2.Instance.UpdateGoldLabel();
                    m_TeleporterUnlocked = true;
                    // Every effect object in m_TeleporterFX is turned on once the pads are
                    // unlocked.
                    foreach (GameObject effect in m_TeleporterFX)
                    {
                        effect.SetActive(true);
                    }
                }
            }
            else
            {
                // Passes the negation of the greencloak flag; what it selects is decided inside
                // TeleportPlayer.
                MultiplayerRoomManager2.Instance.TeleportPlayer(!m_IsGreencloakTeleporter);
            }
        }
    }

    void TurnOnBuyButton(bool a_Active)
    {
        m_BuyButton.SetActive(a_Active);
        m_BuyButtonBlocker.SetActive(a_Active);
    }
}
