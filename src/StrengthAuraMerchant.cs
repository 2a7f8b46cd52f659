/*
 * Sells a single strength aura in a trigger zone to a local player of the matching allegiance, for
 * BUY_COST gold and then a 90-second lockout held in m_BuyTimeCooldown. Entering sets up the
 * button label and points its UIButtonMessage at AuraPurchased. Update runs the countdown and
 * restores the priced button when it reaches zero. Leaving the trigger or the local player's death
 * hides the button and clears m_IAmActive.
 */
using UnityEngine;

public class StrengthAuraMerchant : MonoBehaviour
{
    public float m_BuyTimeCooldown;
    public GameObject m_BuyButton;
    public GameObject m_BuyButtonBlocker;
    public UILabel m_BuyButtonLabel;
    public const int BUY_COST = 50;
    bool m_IAmActive = false;
    /// <summary>
    /// Compared with the combatant's allegiance on entry only; exit does not check it.
    /// </summary>
    public int m_MyAllegiance;

    public bool CanPurchase
    {
        get { return m_BuyTimeCooldown <= 0; }
    }

    void Awake()
    {
        PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
    }

    void OnDestroy()
    {
        PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
    }

    void Update()
    {
        //run our cooldown timer for the aura button
        if (m_BuyTimeCooldown > 0)
        {
            // Keeps counting while no player is present, so the lockout expires on schedule.
            m_BuyTimeCooldown -= scrTimeKeeper.Instance.f_deltaTime;
            // activeInHierarchy is false if the button or any parent is inactive, so no label work
            // happens while it is hidden.
            if(m_IAmActive && m_BuyButton.activeInHierarchy)
            {
                if (m_BuyTimeCooldown <= 0)
                {

                    SetUpBuyButton();
                }
                else
                {
                    m_BuyButtonLabel.text = "[CCCCCC]Time left: " + (Mathf.CeilToInt(m_BuyTimeCooldown)) + " seconds[-]";
                }
            }
        }
    }

    void OnPlayerDeath(PlayerCombatant player)
    {
        //make buy button unactive if we were you
        if ( player == PlayerCombatant.m_Instance && m_IAmActive)
        {
            TurnOnBuyButton(false);
            m_IAmActive = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        // A combatant of another allegiance, another player, or one in a dead zone never opens the
        // shop.
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone && combatant.m_Allegiance == m_MyAllegiance)
        {
            if (CanPurchase)
            {
                SetUpBuyButton(); 
            }
            //still cooling down, so show the time left
            else
            {
                m_BuyButtonLabel.text = "[CCCCCC]Time left: " + (Mathf.CeilToInt(m_BuyTimeCooldown)) + " seconds";
                TurnOnBuyButton(true);
            }

            m_IAmActive = true;
        }
    }

    void SetUpBuyButton()
    {
        //set up button's label for how much money this will cost then turn on the red buy button
        if (PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST) { m_BuyButtonLabel.text = "Purchase Strength Aura (50G)"; }
        else { m_BuyButtonLabel.text = "Strength Aura [FF3333](50G)[-]"; }
        TurnOnBuyButton(true);
        //send the appropriate message to the red button
        UIButtonMessage buttonMessage = m_BuyButton.GetComponent<UIButtonMessage>();
        if (buttonMessage != null)
        {
            buttonMessage.target = this.gameObject;
            // The button message calls AuraPurchased by name, so renaming that method needs this
            // string changed too.
            buttonMessage.functionName = "AuraPurchased";
        }
        else { Debug.LogError("Couldn't find button message for Strength Aura Merchant!?"); }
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

    public void AuraPurchased()
    {
        // A shortfall gives no popup here; the call simply does nothing.
        if (m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold >= BUY_COST && CanPurchase)
        {
            MultiplayerRoomManager2.Instance.ActivateStrengthAura(PhotonNetwork.player.ID, true);
            PlayerCombatant.m_Instance.MultiplayerGold -= BUY_COST;
            MultiplayerRoomManager2.Instance.UpdateGoldLabel();
            // Starts the 90-second lockout; the next frames of Update take over the label.
            m_BuyTimeCooldown = 90;
            m_BuyButtonLabel.text = "[CCCCCC]Time left: " +(Mathf.CeilToInt(m_BuyTimeCooldown)) + " seconds";
        }
    }

    void TurnOnBuyButton(bool a_Active)
    {
        m_BuyButton.SetActive(a_Active);
        m_BuyButtonBlocker.SetActive(a_Active);
    }
}
