/*
 * Runs a trigger-zone shop where the local player buys a strength aura or a healing aura for gold,
 * each with its own cooldown timer. Entering the trigger shows both buy buttons, labelled with the
 * price or with the seconds left, and points each button's UIButtonMessage at
 * StrengthAuraPurchased or HealAuraPurchased. Update counts both cooldowns down every frame. While
 * the player is inside and a button is visible, it refreshes that button's countdown text, or
 * resets the button when its time runs out. Leaving the trigger, or the local player's death,
 * hides both buttons and clears m_IAmActive, which every purchase checks first.
 */
using UnityEngine;

public class ShadyMerchant : MonoBehaviour
{
    /// <summary>
    /// Seconds left before strength can be bought again; zero or less means available, and each
    /// purchase sets it to 90.
    /// </summary>
    public float m_SBuyTimeCooldown;
    public float m_HBuyTimeCooldown;
    public GameObject m_SBuyButton;
    public GameObject m_HBuyButton;
    public GameObject m_BuyButtonBlocker;
    public UILabel m_SBuyButtonLabel;
    public UILabel m_HBuyButtonLabel;
    public const int STRENGTH_BUY_COST = 50;
    public const int HEAL_BUY_COST = 50;
    /// <summary>
    /// True only while the local player is inside the trigger; it gates both purchases and the
    /// per-frame label refresh.
    /// </summary>
    bool m_IAmActive = false;

    /// <summary>
    /// A timer that has overshot below zero also counts as available.
    /// </summary>
    public bool CanPurchaseStrength
    {
        get { return m_SBuyTimeCooldown <= 0; }
    }
    public bool CanPurchaseHealing
    {
        get { return m_HBuyTimeCooldown <= 0; }
    }

    public SimplePopupDisplay m_NotEnoughMoneyPopup;

    void Awake()
    {
        // Subscribed here and removed in OnDestroy, so a destroyed merchant no longer receives
        // death events.
        PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
    }

    void Update()
    {
        //run our cooldown timer for the strength aura button
        if (m_SBuyTimeCooldown > 0)
        {
            // Counts down even while the player is away, so the cooldown keeps running; the last
            // step can overshoot below zero by up to one frame's delta.
            m_SBuyTimeCooldown -= scrTimeKeeper.Instance.f_deltaTime;
            if (m_IAmActive && m_SBuyButton.activeInHierarchy)
            {
                if (m_SBuyTimeCooldown <= 0)
                {

                    // Reached on the frame the timer crosses zero, for example 0.3 left minus a
                    // 0.5 delta gives -0.2, which restores the priced label and re-points the
                    // button.
                    SetUpStrengthBuyButton();
                }
                else
                {
                    // CeilToInt rounds up, so 0.2 seconds left shows as 1 second, never 0.
                    m_SBuyButtonLabel.text = "[CCCCCC]Time left: " + (Mathf.CeilToInt(m_SBuyTimeCooldown)) + " seconds[-]";
                }
            }
        }
        //run our cooldown timer for the healing aura button
        if (m_HBuyTimeCooldown > 0)
        {
            m_HBuyTimeCooldown -= scrTimeKeeper.Instance.f_deltaTime;
            if (m_IAmActive && m_HBuyButton.activeInHierarchy)
            {
                if (m_HBuyTimeCooldown <= 0)
                {

                    SetUpHealBuyButton();
                }
                else
                {
                    m_HBuyButtonLabel.text = "[CCCCCC]Time left: " + (Mathf.CeilToInt(m_HBuyTimeCooldown)) + " seconds[-]";
                }
            }
        }
    }

    void OnDestroy()
    {
        PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
    }

    /// <summary>
    /// Hides the buttons and clears m_IAmActive only when the local player dies while standing
    /// here.
    /// </summary>
    void OnPlayerDeath(PlayerCombatant player)
    {
        //make buy button unactive if we were you
        if (player == PlayerCombatant.m_Instance && m_IAmActive)
        {
            TurnOnStrengthBuyButton(false);
            TurnOnHealBuyButton(false);
            m_IAmActive = false;
        }
    }

    public void StrengthAuraPurchased()
    {
        // Needs presence, enough gold and a finished cooldown; with 60 gold a purchase leaves 10.
        if (m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold >= STRENGTH_BUY_COST && CanPurchaseStrength)
        {
            // The aura is activated for this client's Photon player ID before the gold is deducted
            // and the gold label refreshed.
            MultiplayerRoomManager2.Instance.ActivateStrengthAura(PhotonNetwork.player.ID, true);
            PlayerCombatant.m_Instance.MultiplayerGold -= STRENGTH_BUY_COST;
            MultiplayerRoomManager2.Instance.UpdateGoldLabel();
            m_SBuyTimeCooldown = 90;
            m_SBuyButtonLabel.text = "[CCCCCC]Strength Time left: " + (Mathf.CeilToInt(m_SBuyTimeCooldown)) + " seconds";
        }
        else if (m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold < STRENGTH_BUY_COST)
        {
            m_NotEnoughMoneyPopup.InitPopup("Not Enough Money", "You need more money for this purchase." + 
                " You can get money from freeing jungles in the forest or from defending.", "Okay", string.Empty);
        }
    }

    public void HealAuraPurchased()
    {
        if (m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold >= HEAL_BUY_COST && CanPurchaseHealing)
        {
            MultiplayerRoomManager2.Instance.ActivateHealingAura(PhotonNetwork.player.ID, true);
            PlayerCombatant.m_Instance.MultiplayerGold -= HEAL_BUY_COST;
            MultiplayerRoomManager2.Instance.UpdateGoldLabel();
            m_HBuyTimeCooldown = 90;
            m_HBuyButtonLabel.text = "[CCCCCC]Healing Time left: " + (Mathf.CeilToInt(m_HBuyTimeCooldown)) + " seconds";
        }
        else if (m_IAmActive && PlayerCombatant.m_Instance.MultiplayerGold < HEAL_BUY_COST)
        {
            m_NotEnoughMoneyPopup.InitPopup("Not Enough Money", "You need more money for this purchase." +
                " You can get money from freeing jungles in the forest or from defending.", "Okay", string.Empty);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        // Reacts only to this client's own combatant, and ignores it while it is in a dead zone,
        // so other players entering change nothing here.
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone)
        {
            if (CanPurchaseStrength)
            {
                SetUpStrengthBuyButton();
            }
            //still cooling down, so show the time left
            else
            {
                m_SBuyButtonLabel.text = "[CCCCCC]Strength Time left: " + (Mathf.CeilToInt(m_SBuyTimeCooldown)) + " seconds";
                TurnOnStrengthBuyButton(true);
            }
            if(CanPurchaseHealing)
            {
                SetUpHealBuyButton();
            }
            //still cooling down, so show the time left
            else
            {
                m_HBuyButtonLabel.text = "[CCCCCC]Healing Time left: " + (Mathf.CeilToInt(m_HBuyTimeCooldown)) + " seconds";
                TurnOnHealBuyButton(true);
            }

            // Set after the buttons are set up, so clicks are honoured only once entry has been
            // processed.
            m_IAmActive = true;
        }
    }

    void SetUpStrengthBuyButton()
    {
        //set up button's label for how much money this will cost then turn on the red buy button
        if (PlayerCombatant.m_Instance.MultiplayerGold >= STRENGTH_BUY_COST) { m_SBuyButtonLabel.text = "Purchase Strength Aura (" + STRENGTH_BUY_COST + "G)"; }
        else { m_SBuyButtonLabel.text = "Strength Aura [FF3333](" + STRENGTH_BUY_COST + "G)[-]"; }
        TurnOnStrengthBuyButton(true);
        //send the appropriate message to the red button
        UIButtonMessage buttonMessage = m_SBuyButton.GetComponent<UIButtonMessage>();
        if (buttonMessage != null)
        {
            // Target and function name are assigned on every setup, so the button message calls
            // back into this merchant.
            buttonMessage.target = this.gameObject;
            buttonMessage.functionName = "StrengthAuraPurchased";
        }
        else { Debug.LogError("Couldn't find button message for Strength Aura Merchant!?"); }
    }

    void SetUpHealBuyButton()
    {
        //set up button's label for how much money this will cost then turn on the red buy button
        if (PlayerCombatant.m_Instance.MultiplayerGold >= HEAL_BUY_COST) { m_HBuyButtonLabel.text = "Purchase Healing Aura (" + HEAL_BUY_COST + "G)"; }
        else { m_HBuyButtonLabel.text = "Healing Aura [FF3333](" + HEAL_BUY_COST + "G)[-]"; }
        TurnOnHealBuyButton(true);
        //send the appropriate message to the red button
        UIButtonMessage buttonMessage = m_HBuyButton.GetComponent<UIButtonMessage>();
        if (buttonMessage != null)
        {
            buttonMessage.target = this.gameObject;
            buttonMessage.functionName = "HealAuraPurchased";
        }
        else { Debug.LogError("Couldn't find button message for Heal Aura Merchant!?"); }
    }

    void OnTriggerExit(Collider other)
    {
        PlayerCombatant combatant = other.GetComponent<PlayerCombatant>();
        if (combatant != null && combatant == PlayerCombatant.m_Instance && !combatant.m_InDeadZone)
        {
            TurnOnStrengthBuyButton(false);
            TurnOnHealBuyButton(false);
            m_IAmActive = false;
        }
    }

    void TurnOnStrengthBuyButton(bool a_Active)
    {
        m_SBuyButton.SetActive(a_Active);
        // The blocker is shared with the healing button, so its state follows whichever toggle ran
        // last.
        m_BuyButtonBlocker.SetActive(a_Active);
    }
    void TurnOnHealBuyButton(bool a_Active)
    {
        m_HBuyButton.SetActive(a_Active);
        m_BuyButtonBlocker.SetActive(a_Active);
    }
}
