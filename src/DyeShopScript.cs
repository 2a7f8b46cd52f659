/*
 * Runs the dye screen, where the player previews new colours on equipped items and then pays for
 * the changed ones or cancels to get the old colours back. OnEnable swaps the paper doll and
 * avatar rotation cameras to the dye camera and copies equipment into six DyeShopSlot entries. It
 * also records each slot's starting colour and builds a colour-to-button map. Slot clicks reach
 * SelectedEquipmentSlot and colour clicks reach ColourSelected, which writes the choice into the
 * player's dye choices for a live preview and reprices. BuyDyeChanges charges gold and saves,
 * while CancelDyeChanges writes the recorded colours back. Both deactivate this object, so
 * OnDisable restores the cameras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// "Merchant" GUI logic.
public class DyeShopScript : MonoBehaviour
{
    public ScreenshotTaker m_ScreenshotTaker;

	public GameObject m_MerchantParent;
    public GameObject m_PlayerPetParent;
    public Camera m_DyeShopCamera;
	public RotateAvatar m_RotateAvatar;
	public PaperDollMaker m_PaperDollRef;

    /// <summary>
    /// Seconds the locked-dye popup stays fully opaque before it starts to fade.
    /// </summary>
    public float m_DyeLockedPopupDelay = 2.0f;
    /// <summary>
    /// Seconds over which the popup fades out after the delay.
    /// </summary>
    public float m_DyeLockedPopupFadeTime = 2.0f;

    public const int DYE_COST = 1;
    /// <summary>
    /// Camera the paper doll used before this screen opened. OnDisable puts it back, and
    /// DelayedShowPlayer turns it off.
    /// </summary>
    protected Camera m_OriginalDollCamera;
	/// <summary>
	/// Sum of twice the sell value of every slot whose colour changed.
	/// </summary>
	protected int m_TotalCost;
	/// <summary>
	/// False when nothing changed or when a changed slot uses a dye that is not in the inventory.
	/// It drives the Buy button.
	/// </summary>
	protected bool m_CanBuy;
	public DyeShopSlot[] m_DyeShopSlots;
    public UIButton m_BuyButton;
	public UILabel m_CostLabel;
    public UISprite m_DyeLockedPopupBackground;
    public UILabel m_DyeLockedPopupLabel;
    /// <summary>
    /// Counts down from delay plus fade time; Update derives the popup alpha from it.
    /// </summary>
    private float m_DyeLockedPopupTimer;
    private bool m_ShowDyeLockedPopup;

    /// <summary>
    /// Indexes m_DyeShopSlots. COUNT is the number of real slots and bounds the loops, and NONE,
    /// placed after COUNT, means no slot is selected.
    /// </summary>
    public enum DyeSlot
    {
        CHEST = 0,
        HANDS,
        LEGS,
        FEET,
        MELEE,
        RANGED,
        COUNT,

        NONE
    };

    public DyeSlot m_CurrentSlot;
    public DyeColourButton[] m_DyeButtons;
    /// <summary>
    /// Built in OnEnable from m_DyeButtons; null entries are skipped, and the first button for each
    /// colour wins.
    /// </summary>
    public Dictionary<DyeColours, DyeColourButton> m_mapDyeButtons;
    /// <summary>
    /// DyeColours.COUNT serves as the no-colour value throughout this class.
    /// </summary>
    protected DyeColours m_CurrentHighlightedDyeColour;

    /// <summary>
    /// Covers the colour buttons while no slot is selected.
    /// </summary>
    public GameObject m_DyeButtonBlocker;
    public AudioClip m_BuySound;

    public GameObject m_NotEnoughTokensPopup;

	// The parents are so we can rotate in the demonstration.
	public GameObject m_PlayerParent;
	public GameObject m_PetParent;

    /// <summary>
    /// Save a screenshot of the player avatar to the scrapbook.
    /// </summary>
	private void TakeScreenshot()
    {
		// Ignore if we are too early after the level load
		if (Time.timeSinceLevelLoad > 2f)
		{
			UploadScreenShot();
		}
    }

	/// <summary>
    /// Upload the newly created screenshot to the server.
    /// </summary>
    private void UploadScreenShot()
    {
        if (m_ScreenshotTaker != null)
        {
            // Saves the capture under the persistent data path and uploads the returned bytes.
            byte[] bytes = m_ScreenshotTaker.SaveScreenshot(Application.persistentDataPath + "/ScreenshotArmory.png");

            // Guest accounts go through the local save manager instead of the server, and both
            // paths report back through an UploadAvatarImageResponse overload.
            if (!CorePersistent.Instance.IsGuestAccount)
            {
                // Send image upload request.
                ServerRequest request = JALVIBEXServerManager.UploadAvatarImage
                (bytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
                // Only the server path gets a retry count.
                request.RetryCount = 3;
            }
            else
            {
                JALVIBEXLocalSaveManager.UploadAvatarImage(bytes, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, UploadAvatarImageResponse);
            }
        }
    }

    /// <summary>
    /// Callback to be run, when the upload image request succeeds or fails.
    /// </summary>
    /// <param name="a_Success"></param>
    /// <param name="a_Response"></param>
    private void UploadAvatarImageResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Image upload succeeded!");
        }
        else
        {
            // Something went wrong, report debug info for now.
            Debug.LogError("Image upload failed. Error: " + a_Response.m_Error);
        }
    }

    /// <summary>
    /// Callback to be run, when the upload image request succeeds or fails.
    /// </summary>
    /// <param name="a_Success"></param>
    private void UploadAvatarImageResponse(bool a_Success)
    {
        // Overload for callers that pass only a success flag, so the failure text is fixed.
        if (a_Success)
        {
            Debug.Log("Image upload succeeded!");
        }
        else
        {
            // Something went wrong, report debug info for now.
            Debug.LogError("Image upload failed. Error: Unknown");
        }
    }

    protected void OnEnable()
    {
        // The colour buttons start blocked because m_CurrentSlot is set to NONE below.
        m_DyeButtonBlocker.SetActive(true);

        m_PlayerPetParent.gameObject.SetActive(true);
        // The old camera must be stored before the swap so that OnDisable and DelayedShowPlayer
        // can reach it.
        m_OriginalDollCamera = m_PaperDollRef.m_PlayerCamera;
        m_PaperDollRef.m_PlayerCamera = m_DyeShopCamera;
		m_RotateAvatar.m_Camera = m_DyeShopCamera;

        m_CurrentSlot = DyeSlot.NONE;

        // The two enums are mapped by hand: WEAPON fills MELEE and RANGED_WEAPON fills RANGED.
        // These slots must be filled before SaveOriginalColours reads them.
        m_DyeShopSlots[(int)DyeSlot.CHEST].m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.CHEST];
        m_DyeShopSlots[(int)DyeSlot.HANDS].m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.HANDS];
        m_DyeShopSlots[(int)DyeSlot.LEGS].m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.LEGS];
        m_DyeShopSlots[(int)DyeSlot.FEET].m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.FEET];
        m_DyeShopSlots[(int)DyeSlot.MELEE].m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.WEAPON];
        m_DyeShopSlots[(int)DyeSlot.RANGED].m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.RANGED_WEAPON];
        m_PaperDollRef.UpdateArmorColors();

        // The dye camera turns on one frame later and the old camera turns off two frames after
        // that.
        StartCoroutine(DelayedShowPlayer());

        // The colours recorded here are what pricing and cancelling compare against.
        SaveOriginalColours();

        m_TotalCost = 0;
        m_CostLabel.text = m_TotalCost.ToString();

        // we need to make the avatar face us, not the default direction
		MakePlayerPetFaceCamera();

        // create our completed mapping
        m_mapDyeButtons = new Dictionary<DyeColours, DyeColourButton>();
        for (int i = 0; i < m_DyeButtons.Length; i++)
        {
            DyeColourButton btn = m_DyeButtons[i];
            if (btn == null)
            {
                continue;
            }
            // A duplicate colour keeps its first button, because Dictionary.Add throws on a
            // repeated key.
            if (m_mapDyeButtons.ContainsKey(btn.m_DyeColour))
            {
                continue;
            }
            m_mapDyeButtons.Add(btn.m_DyeColour, btn);
        }

        m_BuyButton.defaultColor = Color.white;
        // With nothing changed yet, every slot's original colour equals its current one, so this
        // shows 0 and disables Buy.
        RecalculateCost();

        // The popup starts hidden, and Update animates it only after ShowDyeLockedPopup.
        m_DyeLockedPopupBackground.enabled = false;
        m_DyeLockedPopupLabel.enabled = false;

        QuickNavDialogueManager.instance.PlayDyeShopArriveVO();
	}

    void OnDisable()
    {
        // Puts back the cameras swapped in OnEnable. This runs after both buy and cancel, because
        // each one deactivates this object.
        m_PaperDollRef.m_PlayerCamera = m_OriginalDollCamera;
		m_RotateAvatar.m_Camera = m_OriginalDollCamera;
    }

    void Update()
    {
        if (m_ShowDyeLockedPopup)
        {
            // Counts down with scrTimeKeeper's delta time.
            m_DyeLockedPopupTimer = m_DyeLockedPopupTimer - scrTimeKeeper.Instance.f_deltaTime;

            // Example with the defaults of 2 and 2: the timer starts at 4 and alpha stays 1 until
            // it reaches 2. Alpha is then timer/2, for example 0.5 with 1 second left, and at 0 or
            // below the widgets are disabled and the popup stops.
            if (m_DyeLockedPopupTimer >= m_DyeLockedPopupFadeTime)
            {
                m_DyeLockedPopupBackground.alpha = 1.0f;
                m_DyeLockedPopupLabel.alpha = 1.0f;
            }
            else if (m_DyeLockedPopupTimer > 0.0f)
            {
                float currTimer = m_DyeLockedPopupTimer / m_DyeLockedPopupFadeTime;
                m_DyeLockedPopupBackground.alpha = currTimer;
                m_DyeLockedPopupLabel.alpha = currTimer;
            }
            else
            {
                m_DyeLockedPopupBackground.enabled = false;
                m_DyeLockedPopupLabel.enabled = false;
                m_ShowDyeLockedPopup = false;
            }
        }
    }

    void SaveOriginalColours()
    {
        // Each pair of EquipmentSlot and index must match the assignments in OnEnable.
        SaveOriginalColour(EquipmentSlot.CHEST, (int)DyeSlot.CHEST);
        SaveOriginalColour(EquipmentSlot.HANDS, (int)DyeSlot.HANDS);
        SaveOriginalColour(EquipmentSlot.LEGS, (int)DyeSlot.LEGS);
        SaveOriginalColour(EquipmentSlot.FEET, (int)DyeSlot.FEET);
        SaveOriginalColour(EquipmentSlot.WEAPON, (int)DyeSlot.MELEE);
        SaveOriginalColour(EquipmentSlot.RANGED_WEAPON, (int)DyeSlot.RANGED);
    }

    void SaveOriginalColour(EquipmentSlot a_Slot, int a_Index)
    {
        adv_Equipment equip = m_DyeShopSlots[a_Index].m_Equipment;
        // Only items with a stat mod or a unique perk are dyeable. Others get COUNT, and
        // IsColourChanged is false for them.
        if (equip != null && ( (equip.m_StatMods.Length > 0) || (equip.m_Perk != DatabaseEquipment.UniquePerks.NONE) ) )
        {
            // When a choice is already stored, cancelling writes it back; without one, cancelling
            // removes the entry. m_HasPreviousColour records which case applies.
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_DyeChoices.ContainsKey(equip.m_ItemTag))
            {
                m_DyeShopSlots[a_Index].m_OriginalColour = (DyeColours)PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_DyeChoices[equip.m_ItemTag];
                m_DyeShopSlots[a_Index].m_CurrentColour = m_DyeShopSlots[a_Index].m_OriginalColour;
                m_DyeShopSlots[a_Index].m_HasPreviousColour = true;
            }
            else
            {
                // With no stored choice, the slot starts from the colour derived from the item's
                // enchantment or perk.
                m_DyeShopSlots[a_Index].m_OriginalColour = GetEquipmentDyedColour(equip);
                m_DyeShopSlots[a_Index].m_CurrentColour = m_DyeShopSlots[a_Index].m_OriginalColour;
                m_DyeShopSlots[a_Index].m_HasPreviousColour = false;
            }
        }
        else
        {
            m_DyeShopSlots[a_Index].m_OriginalColour = DyeColours.COUNT;
        }
    }

    IEnumerator DelayedShowPlayer()
    {
        // Waits one frame, turns on the dye camera and starts the idle animation, then waits two
        // more frames before turning off the original doll camera.
        yield return null;
        m_DyeShopCamera.gameObject.SetActive(true);

        PlayPaperDollIdle();
        yield return null;
        yield return null;
        m_OriginalDollCamera.gameObject.SetActive(false);
 
    }

    void PlayPaperDollIdle()
    {
        this.m_PaperDollRef.PlayAnim("Idle", "idle");
    }

    public void SelectedEquipmentSlot(DyeSlot a_Slot)
    {
        // Read before the branch because the else path queries this item's saved dye.
        adv_Equipment equip = m_DyeShopSlots[(int)a_Slot].m_Equipment;
		if (a_Slot == m_CurrentSlot)
        {
            // Clicking the slot that is already current toggles it off and blocks the colour
            // buttons.
            m_CurrentSlot = DyeSlot.NONE;
            m_CurrentHighlightedDyeColour = DyeColours.COUNT;
            m_DyeButtonBlocker.SetActive(true);
        }
        else
        {
            m_CurrentSlot = a_Slot;
            m_DyeButtonBlocker.SetActive(false);
            DyeColours savedDye = PersistentPlayerData.m_PlayerData.m_PlayerCombat.QueryDyeSetting(equip.m_ItemTag);
            // The newly current slot highlights the colour saved for its item.
            m_CurrentHighlightedDyeColour = savedDye;
        }

        // Only the current slot's button stays selected. With NONE, which lies past COUNT, no
        // index matches, so every button is reset.
        for (int i = 0; i < (int)DyeSlot.COUNT; ++i)
        {
            if (i != (int)m_CurrentSlot)
            {
                m_DyeShopSlots[i].m_Button.Reset();
            }
            else
            {
                m_DyeShopSlots[i].m_Button.SetAsSelected();
            }
        }
        HighlightProperDyeButton();
    }

    private void ShowDyeLockedPopup()
    {
        m_DyeLockedPopupBackground.enabled = true;
        m_DyeLockedPopupBackground.alpha = 1.0f;
        m_DyeLockedPopupLabel.enabled = true;
        m_DyeLockedPopupLabel.alpha = 1.0f;
        // With the defaults this is 4 seconds: 2 seconds at full alpha, then 2 seconds of fading.
        m_DyeLockedPopupTimer = m_DyeLockedPopupDelay + m_DyeLockedPopupFadeTime;
        m_ShowDyeLockedPopup = true;
    }

    private void HideDyeLockedPopup()
    {
        // During the hold phase, this jumps the timer to the start of the fade so the popup fades
        // out at once. A popup that is already fading is left alone.
        if (m_ShowDyeLockedPopup && m_DyeLockedPopupTimer > m_DyeLockedPopupFadeTime)
        {
            m_DyeLockedPopupTimer = m_DyeLockedPopupFadeTime;
        }
    }

    public void ColourSelected(DyeColours a_Colour)
    {
        // Picking the colour that is already highlighted does nothing.
        if (m_CurrentHighlightedDyeColour != a_Colour)
        {
            m_CurrentHighlightedDyeColour = a_Colour;
            HighlightProperDyeButton();

            adv_Equipment equip = m_DyeShopSlots[(int)m_CurrentSlot].m_Equipment;
            if (equip != null)
            {
                // The choice goes into the player's dye choices straight away so the doll refresh
                // can show it. RestoreOriginalColour undoes this on cancel.
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddDyeChange(equip.m_ItemTag, m_CurrentHighlightedDyeColour);
                m_DyeShopSlots[(int) m_CurrentSlot].m_CurrentColour = m_CurrentHighlightedDyeColour;
            }
            StartCoroutine(m_PaperDollRef.DoRefresh(false));

            // Runs after m_CurrentColour is updated, since pricing compares current colours with
            // original ones.
            RecalculateCost();

            // The camera goes off here, and DelayedShowPlayer turns it back on a frame later.
            m_DyeShopCamera.gameObject.SetActive(false);
            StartCoroutine(DelayedShowPlayer());

            // A preview is allowed even for a dye the player has none of. The popup warns about
            // it, and RecalculateCost disables Buy.
            if (!IsDyeUnlocked(a_Colour))
            {
                ShowDyeLockedPopup();
            }
            else
            {
                HideDyeLockedPopup();
            }
        }
    }

    public bool IsDyeUnlocked(DyeColours a_Color)
    {
        // COUNT, meaning no colour, always counts as unlocked. Any other dye needs at least one in
        // the inventory.
        if (a_Color == DyeColours.COUNT)
        {
            return true;
        }

        return PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetNumberOfDyeInInventory(a_Color) > 0;
    }

    /// <summary>
    /// Use the current dye colour to show the proper "selected" icon on the right of this GUI.
    /// </summary>
    private void HighlightProperDyeButton()
    {
        Debug.Log("DyeShopScript.HighlightProperDyeButton() : Highlighting button [" + m_CurrentHighlightedDyeColour.ToString() + "]");
        // Keys are unique, so at most one button ends up selected and all others are reset.
        foreach (KeyValuePair<DyeColours, DyeColourButton> entry in m_mapDyeButtons)
        {
            if (entry.Key != m_CurrentHighlightedDyeColour)
            {
                entry.Value.Reset();
            }
            else
            {
                entry.Value.SetAsSelected();
            }
        }
    }

    /// <summary>
    /// Used to calculate the cost of the dye job.
    /// </summary>
    private void RecalculateCost()
    {
        m_TotalCost = 0;
		m_CanBuy = true;
        for (int i = 0; i < (int)DyeSlot.COUNT; ++i)
        {
			if (m_DyeShopSlots[i].IsColourChanged())
			{
            	// Example: if the chest (sell value 10) and the feet (sell value 5) both changed,
            	// the total is 2*10 + 2*5 = 30.
            	m_TotalCost += 2 * m_DyeShopSlots[i].m_Equipment.m_ItemValueSell;
				if (!IsDyeUnlocked(m_DyeShopSlots[i].m_CurrentColour))
				{
					// One changed slot using a dye that is not in the inventory disables Buy,
					// whatever the cost.
					m_CanBuy = false;
				}
			}
		}

		// A zero total also disables Buy, so a purchase needs at least one change that is worth
		// something.
		if (m_TotalCost == 0 )
		{
			m_CanBuy = false;
		}
		 
        m_CostLabel.text = m_TotalCost.ToString();
		m_BuyButton.isEnabled = m_CanBuy;
    }

    public static Color GetColour(DyeColours a_DyeColour, bool a_IsWeapon = false)
    {
        // Any value without a case, including COUNT, stays white.
        Color retval = Color.white;
        switch (a_DyeColour)
        {
            case DyeColours.GREEN:
                retval = Color.green;
                break;
            case DyeColours.RED:
                retval = Color.red;
                break;
            case DyeColours.YELLOW:
                retval = Color.yellow;
                break;
            case DyeColours.BLUE:
                retval = Color.blue;
                break;
            case DyeColours.PINK:
                retval = new Color(1.0f, 0.2f, 0.7f);
                break;
            case DyeColours.PURPLE:
                // Weapons get a purple with every component halved: (0.2, 0, 0.4) instead of (0.4,
                // 0, 0.8).
                if (a_IsWeapon)
                {
                    retval = new Color(0.2f, 0.0f, 0.4f);
                }
                else
                {
                    retval = new Color(0.4f, 0.0f, 0.8f);
                    retval = retval;
                }
                break;
            case DyeColours.CYAN:
                retval = Color.cyan;
                break;
            case DyeColours.BLACK:
                retval = Color.black;
                break;
            case DyeColours.WHITE:
                retval = Color.white;
                break;
            case DyeColours.BROWN:
                retval = new Color(0.54f, 0.27f, 0.07f);
                break;
        }
        return retval;
    }

    public static DyeColours GetDyeColourEnum(Color a_Colour)
    {
        // Matching uses Color's == operator against fixed constants. Purple and cyan each accept
        // two values, and anything unmatched returns COUNT.
        if (a_Colour == Color.green)
        {
            return DyeColours.GREEN;
        }
        else if (a_Colour == Color.red)
        {
            return DyeColours.RED;
        }
        else if (a_Colour == Color.yellow)
        {
            return DyeColours.YELLOW;
        }
        else if (a_Colour == Color.blue)
        {
            return DyeColours.BLUE;
        }
        else if (a_Colour == new Color(1.0f, 0.0f, 0.45f))
        {
            return DyeColours.PINK;
        }
        else if (a_Colour == new Color(1.0f, 0.0f, 1.0f) || a_Colour == new Color(0.2f, 0.0f, 1.0f))
        {
            return DyeColours.PURPLE;
        }
        else if (a_Colour == Color.cyan || a_Colour == new Color(0.0f, 1.0f, 0.6f))
        {
            return DyeColours.CYAN;
        }
        else if (a_Colour == Color.black)
        {
            return DyeColours.BLACK;
        }
        else if (a_Colour == Color.white)
        {
            return DyeColours.WHITE;
        }
        else if (a_Colour == new Color(0.54f, 0.27f, 0.07f))
        {
            return DyeColours.BROWN;
        }
        return DyeColours.COUNT;
    }

    private DyeColours GetEquipmentDyedColour(adv_Equipment a_Equip)
    {
        // Order of precedence: a stored dye choice, then the first stat mod's enchantment colour,
        // then the perk colour. Each colour is turned back into a DyeColours through
        // GetDyeColourEnum.
        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_DyeChoices.ContainsKey(a_Equip.m_ItemTag))
        {
            return (DyeColours)PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_DyeChoices[a_Equip.m_ItemTag];
        }
        if (a_Equip.m_StatMods.Length > 0)
        {
            return GetDyeColourEnum(PaperDollMaker.GetEnchantmentColour(a_Equip.m_StatMods[0].m_StatID, false));
        }
		return GetDyeColourEnum(PaperDollMaker.GetPerkColour(a_Equip.m_Perk));
    }

    protected string GetTaggingItemTag()
    {
		// Builds a purchase label from the changed slots in DyeSlot order, for example
		// Varnish-<slot name>(<camel-cased colour>) for one change. With no changes it stays
		// Varnish.
		string itemTag = "Varnish";
		for (int i = 0; i < (int)DyeSlot.COUNT; ++i)
		{
			if (m_DyeShopSlots[i].IsColourChanged())
			{
				itemTag = itemTag + "-" + ((FormattedSlotString)m_DyeShopSlots[i].m_Equipment.m_Slot).ToString();
				itemTag = itemTag + "(" + DatabaseBaseObject.ToCamelCase(m_DyeShopSlots[i].m_CurrentColour.ToString()) + ")";
			}
		}
		return itemTag;
    }

    public void BuyDyeChanges()
    {
		// Nothing to pay, always have enough tokens or not.
		if ((0 != m_TotalCost) && (m_CanBuy))
		{
        	// Dye choices were already written during the preview, so a purchase only takes gold,
        	// reports and saves; it does not apply colours here.
        	if( m_TotalCost <= PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold())
			{
                TakeScreenshot();
				NGUITools.PlaySound(this.m_BuySound);
                QuickNavDialogueManager.instance.PlayDyeShopBuyVO();

                PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(-m_TotalCost, true);

                // Reports the purchase with the label from GetTaggingItemTag and the gold spent.
                AppMeasurementBinding.SpiritAnimals_Merchant_ItemPurchased(GetTaggingItemTag(), m_TotalCost, 0);

				m_TotalCost = 0;
				m_DyeShopCamera.gameObject.SetActive(false);
				m_PlayerPetParent.gameObject.SetActive(false);
				m_MerchantParent.gameObject.SetActive(true);
				m_PaperDollRef.m_PlayerCamera.gameObject.SetActive(false);

				// Deactivating this object triggers OnDisable, which restores the cameras.
				this.gameObject.SetActive(false);
				// Persists the gold change and the dye choices written during the preview.
				PersistentPlayerData.m_PlayerData.SaveToFile(false);

				// If we're in the courtyard, respawn the player on buying the dye.
				if (Helper.InCourtyardScene())
				{
					// In the courtyard scene the player is also respawned.
					PlayerCombatant.m_Instance.m_MultiplayerController.RespawnPlayer();
				}
			}
			else
			{
				// Not enough gold: the dye camera is hidden behind the popup. The popup's button
				// message is pointed at PopupDisabled so it can bring the camera back.
				m_DyeShopCamera.gameObject.SetActive(false);
				m_NotEnoughTokensPopup.SetActive(true);
				UIButtonMessage messager = m_NotEnoughTokensPopup.GetComponentInChildren<UIButtonMessage>();
				messager.target = this.gameObject;
				messager.functionName = "PopupDisabled";
			}
		}
		else
		{
			// Nothing to pay or a locked dye was chosen: this is treated as a cancel, so the
			// previewed colours are rolled back.
			CancelDyeChanges();
		}
    }

    public void CancelDyeChanges()
    {
        // Rolls back every slot, then closes the screen the same way a purchase does, but without
        // saving.
        RestoreOriginalColour(EquipmentSlot.CHEST, (int)DyeSlot.CHEST);
        RestoreOriginalColour(EquipmentSlot.HANDS, (int)DyeSlot.HANDS);
        RestoreOriginalColour(EquipmentSlot.LEGS, (int)DyeSlot.LEGS);
        RestoreOriginalColour(EquipmentSlot.FEET, (int)DyeSlot.FEET);
        RestoreOriginalColour(EquipmentSlot.WEAPON, (int)DyeSlot.MELEE);
        RestoreOriginalColour(EquipmentSlot.RANGED_WEAPON, (int)DyeSlot.RANGED);
        m_DyeShopCamera.gameObject.SetActive(false);
        m_PlayerPetParent.gameObject.SetActive(false);
        m_MerchantParent.gameObject.SetActive(true);
        m_PaperDollRef.m_PlayerCamera.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    private void PopupDisabled()
    {
        // Called by name through UIButtonMessage, so renaming this method breaks the popup's
        // button.
        m_DyeShopCamera.gameObject.SetActive(true);
        m_NotEnoughTokensPopup.SetActive(false);
    }

    void RestoreOriginalColour(EquipmentSlot a_Slot, int index)
    {
        adv_Equipment equip = m_DyeShopSlots[index].m_Equipment;
        if (equip != null)
        {
            // An item that had no stored choice when the screen opened loses its entry. Otherwise
            // the recorded original colour is written back.
            if (!m_DyeShopSlots[index].m_HasPreviousColour)
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.RemoveDyeChoice(equip.m_ItemTag);
            }
            else
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddDyeChange(equip.m_ItemTag, m_DyeShopSlots[index].m_OriginalColour);
            }
        }
    }

    private void MakePlayerPetFaceCamera()
    {
		// Player
		m_PlayerParent.transform.LookAt(m_DyeShopCamera.transform);
		// LookAt may tilt the model, so only the yaw is kept, which keeps it upright.
		m_PlayerParent.transform.localEulerAngles = new Vector3(0.0f, m_PlayerParent.transform.localRotation.eulerAngles.y, 0.0f);

		// Pet
		m_PetParent.transform.LookAt(m_DyeShopCamera.transform);
		// The pet is turned a further 25 degrees about its up axis before the same flattening.
		m_PetParent.transform.Rotate(Vector3.up, -25.0f);
		m_PetParent.transform.localEulerAngles = new Vector3(0.0f, m_PetParent.transform.localRotation.eulerAngles.y, 0.0f);
    }
}


[System.Serializable]
public class DyeShopSlot
{
    public DyeEqSlot m_Button;
    public DyeColours m_OriginalColour;
    public DyeColours m_CurrentColour;
    public adv_Equipment m_Equipment;

    public bool m_HasPreviousColour;

    public DyeShopSlot()
    {
        // COUNT in both fields means no colour until SaveOriginalColour fills them.
        m_OriginalColour = DyeColours.COUNT;
        m_CurrentColour = DyeColours.COUNT;
    }

    public bool IsColourChanged()
    {
        // Empty or undyeable items never count as changed, whatever their colour fields hold.
        if (m_Equipment == null || ((m_Equipment.m_StatMods.Length == 0) && (m_Equipment.m_Perk == DatabaseEquipment.UniquePerks.NONE)))
        {
            return false;
        }

        return m_OriginalColour != m_CurrentColour;
    }
}
