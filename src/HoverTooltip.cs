/*
 * Shows one hover tooltip at a time, for a general item, weapon, armour or skill, beside the
 * cursor. InitGeneralItem, InitEqItem and InitSkill each call Hide, fill a panel, record its type
 * in m_LastType and arm the m_CurrentTime countdown. Update activates that type's parent object
 * once the countdown ends, or on the next frame for an instant skill. While a panel is shown,
 * Update keeps placing it beside the last recorded cursor position and hides it on a left or right
 * click. HideDelayed starts a short countdown, and Update hides the tooltip when it ends.
 */
using UnityEngine;

/// <summary>
/// Four reference points per tooltip type. Update picks the one diagonally opposite the cursor's
/// screen quadrant and offsets the tooltip by that point's distance from the position saved in
/// Start.
/// </summary>
[System.Serializable]
public class HoverAnchors
{
    public Transform m_TopLeft;
    public Transform m_TopRight;
    public Transform m_BottomLeft;
    public Transform m_BottomRight;
}

public class HoverTooltip : MonoBehaviour
{
    /// <summary>
    /// Screen quadrant holding the cursor, which Update works out each frame from the recorded
    /// mouse position; Update only ever assigns the first four values.
    /// </summary>
    public enum CornerOfScreen
    {
        TopLeft = 0,
        TopRight = 1,
        BotLeft = 2,
        BotRight = 3,
        COUNT = 4,
    }

    /// <summary>
    /// Chooses which parent object Update activates and which anchors it uses. COUNT is the
    /// starting value of m_LastType and matches no case in Update's switch, so nothing is shown
    /// until an Init method sets a real type.
    /// </summary>
    public enum TooltipTypes
    {
        GeneralItem= 0,
        Weapon,
        WeaponSingle,
        Armour,
        ArmourSingle,
        Skill,
        COUNT,
    }

    /// <summary>
    /// Init methods set eDisplayAfterDelay or eDisplayInstantly, Update moves to eVisible once a
    /// panel is active, HideDelayed sets eHideAfterDelay, and Hide returns to eHidden. Only
    /// eVisible enables click-to-hide, and only eDisplayInstantly bypasses the countdown.
    /// </summary>
    private enum EInternalState
    {
        eHidden = 0,
        eDisplayAfterDelay,
        eDisplayInstantly,
        eVisible,
        eHideAfterDelay,
    }




	/// <summary>
	/// Converts the cursor's viewport position into world space. If it is left unassigned, Start
	/// looks one up for this object's layer; if it is still null, Update falls back to pixel-based
	/// local positioning.
	/// </summary>
	public Camera uiCamera;
	/// <summary>
	/// Cached in Start and moved by Update.
	/// </summary>
	private Transform mTrans;

    public GameObject m_WeaponsHoverParent;
    public GameObject m_ArmourHoverParent;
    public GameObject m_GeneralItemsHoverParent;

    public GameObject m_SingleWeaponsHoverParent;
    public GameObject m_SingleArmourHoverParent;

    /// <summary>
    /// Single panels show one item. The arrays hold a comparison pair, with index 0 for the hovered
    /// item and index 1 for the equipped one, so each array needs at least two entries.
    /// </summary>
    public WeaponGUIStats m_SingleWeaponHover;
    public WeaponGUIStats[] m_WeaponHovers;

    public ArmourGUIStats m_SingleArmourHover;
    public ArmourGUIStats[] m_ArmourHovers;

    public ItemGUIStats m_GeneralItemHover;

    public GameObject m_SkillHoverParent;
    public SkillGUIStats m_SkillHover;

    /// <summary>
    /// Seconds the cursor must rest before a tooltip appears; Start clamps it between 0 and 60.
    /// </summary>
    public float m_TooltipStartDelay = 0.2f;
    /// <summary>
    /// Countdown length used by HideDelayed; Start fixes it at 0.1 seconds and nothing else here
    /// writes it.
    /// </summary>
    public float m_TooltipEndDelay { get; private set; }
    /// <summary>
    /// True while a show is pending, false after HideDelayed or Hide(false). Update restarts the
    /// countdown on mouse movement, and shows a panel after the countdown, only while this is true.
    /// </summary>
    private bool m_StartDelay = true;
    /// <summary>
    /// Countdown in seconds shared by the show and hide delays; m_StartDelay decides which of the
    /// two it is timing.
    /// </summary>
    private float m_CurrentTime = 0f;
    /// <summary>
    /// Updated only while the show countdown runs. Positioning uses this value rather than the live
    /// cursor, so a shown tooltip stays where the cursor last moved during the wait.
    /// </summary>
    private Vector3 m_LastMousePos;
    private TooltipTypes m_LastType = TooltipTypes.COUNT;

    /// <summary>
    /// Set once Update activates a panel and cleared by Hide. It stops the activation from
    /// repeating every frame and switches on per-frame positioning.
    /// </summary>
    private bool m_ShowingOne = false;

    /// <summary>
    /// Subtracted from the chosen anchor's position to get that anchor's offset.
    /// </summary>
    private Vector3 m_OriginalPos;
    public HoverAnchors m_WeaponAnchors, m_ArmourAnchors, m_GeneralItemAnchors, m_SkillAnchors, m_SingleWeaponAnchors, m_SingleArmourAnchors;
    private CornerOfScreen m_Corner = CornerOfScreen.BotLeft;

    /// <summary>
    /// Background textures that GetIconColour chooses between by rarity.
    /// </summary>
    public Texture m_CommonTexture, m_EnchantedTexture, m_LegendaryTexture, m_UniqueTexture;

    /// <summary>
    /// Fonts that WeaponGUIStats switches between for its bonuses label.
    /// </summary>
    public UIFont m_DefaultFont, m_BoldFont;

    private static HoverTooltip _instance;
    /// <summary>
    /// Found lazily and also assigned in Start. The static helpers read textures and fonts through
    /// it, so a HoverTooltip must exist in the scene before they are called.
    /// </summary>
    public static HoverTooltip instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(HoverTooltip)) as HoverTooltip;
            }

            return _instance;
        }
    }

    private EInternalState m_eCurrentState;

    // Use this for initialization
    void Start () 
    {
        // Clamped before first use, so an inspector value outside 0 to 60 seconds cannot give a
        // negative wait.
        m_TooltipStartDelay = Mathf.Clamp(m_TooltipStartDelay, 0f, 60f);

        m_TooltipEndDelay = 0.1f;
        // Overrides whatever the lazy getter found, so the last HoverTooltip to start becomes the
        // instance.
        _instance = this;
		mTrans = transform;
		
		if (uiCamera == null)
        {
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }

        // Read once, before Update first moves the tooltip, as the reference point for the anchor
        // offsets.
        m_OriginalPos = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
    {

        // A left or right click closes a shown tooltip. Hide(false) leaves m_StartDelay false, so
        // the tooltip is not shown again until an Init call, and the return skips positioning for
        // this frame.
        if (m_eCurrentState == EInternalState.eVisible)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                Hide(false);
                return;
            }
        }

        // While the show countdown runs, any cursor movement restarts it and records the new
        // position, so the tooltip appears only after a full rest. With a 0.2 s delay, moving at
        // 0.15 s resets the timer to 0.2 s. The hide countdown is never restarted here.
        if (m_CurrentTime > 0
            && m_LastMousePos != Input.mousePosition
            && m_StartDelay)
        {
            m_CurrentTime = m_TooltipStartDelay;

            m_LastMousePos = Input.mousePosition;
        }

        // The timer can end slightly below zero; the checks below use <= 0, so this is allowed.
        if (m_CurrentTime > 0)
        {
            m_CurrentTime -= Time.deltaTime;
        }

        // An instant request shows regardless of the timer. Otherwise a panel shows once the start
        // countdown has finished and none is shown yet.
        bool bShouldDisplay = (m_eCurrentState == EInternalState.eDisplayInstantly);

        if (!bShouldDisplay)
        {
            bShouldDisplay = (m_CurrentTime <= 0)
                            && m_StartDelay
                            && !m_ShowingOne;
        }
        
        if (bShouldDisplay)
        {
            // Activates only the parent for m_LastType; the Hide call inside each Init method has
            // already switched off every other parent.
            switch (m_LastType)
            {
                case TooltipTypes.GeneralItem:
                    m_GeneralItemsHoverParent.SetActive(true);
                    m_ShowingOne = true;
                    break;
                case TooltipTypes.Weapon:
                    m_WeaponsHoverParent.SetActive(true);
                    m_ShowingOne = true;
                    break;
                case TooltipTypes.WeaponSingle:
                    m_SingleWeaponsHoverParent.SetActive(true);
                    m_ShowingOne = true;
                    break;
                case TooltipTypes.Armour:
                    m_ArmourHoverParent.SetActive(true);
                    m_ShowingOne = true;
                    break;
                case TooltipTypes.ArmourSingle:
                    m_SingleArmourHoverParent.SetActive(true);
                    m_ShowingOne = true;
                    break;
                case TooltipTypes.Skill:
                    m_SkillHoverParent.SetActive(true);
                    m_ShowingOne = true;
                    break;
                default:
                    break;
            }
        }
        else if (m_eCurrentState == EInternalState.eHideAfterDelay
                && m_CurrentTime <= 0
                && !m_StartDelay && m_ShowingOne)
        {
            // Runs when a HideDelayed countdown has ended. If no panel was shown yet, nothing is
            // hidden, but the pending show stays blocked because m_StartDelay is false.
            Hide(false);
        }

        if (m_ShowingOne)
        {
            // Any state except a pending delayed hide becomes eVisible, which enables
            // click-to-hide; keeping eHideAfterDelay lets the hide countdown finish.
            if (m_eCurrentState != EInternalState.eHideAfterDelay)
            {
                m_eCurrentState = EInternalState.eVisible;
            }
            Vector3 mousepos = m_LastMousePos;

            // Input.mousePosition counts from the bottom-left, so a y below half the height is in
            // the lower half. On a 1920x1080 screen a cursor at (300, 200) is left and low, which
            // gives BotLeft.
            if (mousepos.x < Screen.width / 2f
                && mousepos.y < Screen.height / 2f)
            {
                m_Corner = CornerOfScreen.BotLeft;
            }
            else if (mousepos.x < Screen.width / 2f)
            {
                m_Corner = CornerOfScreen.TopLeft;
            }
            else if (mousepos.y < Screen.height / 2f)
            {
                m_Corner = CornerOfScreen.BotRight;
            }
            else
            {
                m_Corner = CornerOfScreen.TopRight;
            }

            if (uiCamera != null)
            {
                // Viewport coordinates for ViewportToWorldPoint, clamped to 0–1; the example
                // cursor becomes (0.15625, about 0.185).
                mousepos.x = Mathf.Clamp01(mousepos.x / Screen.width);
                mousepos.y = Mathf.Clamp01(mousepos.y / Screen.height);

                HoverAnchors anchors = GetToolTipAnchors(m_LastType);

                Vector3 pos = m_OriginalPos;
                // Uses the anchor on the side opposite the cursor's quadrant: BotLeft takes
                // m_TopRight, TopRight takes m_BottomLeft, TopLeft takes m_BottomRight and
                // BotRight takes m_TopLeft.
                switch (m_Corner)
                {
                    case CornerOfScreen.TopLeft:
                        pos = anchors.m_BottomRight.position;
                        break;
                    case CornerOfScreen.TopRight:
                        pos = anchors.m_BottomLeft.position;
                        break;
                    case CornerOfScreen.BotLeft:
                        pos = anchors.m_TopRight.position;
                        break;
                    case CornerOfScreen.BotRight:
                        pos = anchors.m_TopLeft.position;
                        break;
                    default:
                        break;
                }

                // Adds the chosen anchor's offset from the Start position to the cursor's world
                // point. The anchors for the shown type must be assigned for this to work.
                mTrans.position = pos - m_OriginalPos + uiCamera.ViewportToWorldPoint(mousepos);
                // Only with an orthographic camera does the resulting local position also get
                // NGUI's half-pixel offset, based on the transform's scale.
                if (uiCamera.orthographic)
                {
                    mTrans.localPosition = NGUIMath.ApplyHalfPixelOffset(mTrans.localPosition, mTrans.localScale);
                }
            }
            else
            {
				// Without a camera, the pixel position is made relative to the screen centre and
				// used directly as the local position, with no anchor offset. The example cursor
				// gives (-660, -340).
				mousepos.x -= Screen.width * 0.5f;
				mousepos.y -= Screen.height * 0.5f;
				mTrans.localPosition = NGUIMath.ApplyHalfPixelOffset(mousepos, mTrans.localScale);
            }
        }
	}

    /// <summary>
    /// ArmourSingle and any unlisted value, including COUNT, fall through to the single armour
    /// anchors.
    /// </summary>
    public HoverAnchors GetToolTipAnchors(TooltipTypes a_Type)
    {
        switch (a_Type)
        {
            case TooltipTypes.Weapon:
                return m_WeaponAnchors;
            case TooltipTypes.Armour:
                return m_ArmourAnchors;
            case TooltipTypes.Skill:
                return m_SkillAnchors;
            case TooltipTypes.GeneralItem:
                return m_GeneralItemAnchors;
            case TooltipTypes.WeaponSingle:
                return m_SingleWeaponAnchors;
            default:
                return m_SingleArmourAnchors;
        }
    }

    /// <summary>
    /// Delays the hide instead of hiding at once. Clearing m_StartDelay stops mouse movement from
    /// restarting the timer and stops Update from showing a pending panel; Update calls Hide(false)
    /// when the timer reaches zero. A later Init call cancels this through its own Hide call.
    /// </summary>
    public void HideDelayed()
    {
        m_CurrentTime = m_TooltipEndDelay;
        m_StartDelay = false;
        m_eCurrentState = EInternalState.eHideAfterDelay;
    }

    /// <summary>
    /// Deactivates every panel parent, zeroes the timer and clears m_ShowingOne. a_StartDelay
    /// becomes m_StartDelay, and Update only activates a non-instant panel while that is true, so
    /// passing false keeps the tooltip closed until the next Init call.
    /// </summary>
    public void Hide(bool a_StartDelay = true)
    {
        m_StartDelay = a_StartDelay;
        m_CurrentTime = 0;
        m_WeaponsHoverParent.SetActive(false);
        m_ArmourHoverParent.SetActive(false);
        m_SkillHoverParent.SetActive(false);
        m_GeneralItemsHoverParent.SetActive(false);
        m_SingleWeaponsHoverParent.SetActive(false);
        m_SingleArmourHoverParent.SetActive(false);
        m_ShowingOne = false;
        m_eCurrentState = EInternalState.eHidden;
    }

    /// <summary>
    /// Fills the general item panel, then arms the start countdown so Update shows the panel after
    /// the cursor has rested for m_TooltipStartDelay.
    /// </summary>
    public void InitGeneralItem(adv_Item a_Item, Texture a_Icon)
    {
        Hide();

        m_GeneralItemHover.m_NameLabel.text = a_Item.m_Name;
        m_GeneralItemHover.m_Icon.mainTexture = a_Icon;

        // Only furniture shows a level requirement, with a colour tag in front when the player's
        // combat level is below it. Other items clear the label so an earlier item's level does
        // not stay on the panel.
        if (a_Item is adv_Furniture)
        {
            string levelColourTag = string.Empty;
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < (a_Item as adv_Furniture).m_LevelReq)
            {
                levelColourTag = "[FF2222]";
            }
            m_GeneralItemHover.m_LevelText.text = levelColourTag + "Level: " + (a_Item as adv_Furniture).m_LevelReq.ToString();
        }
        else
        {
            m_GeneralItemHover.m_LevelText.text = string.Empty;
        }

        // SPECIAL items show no price: the cost, sell caption and coin sprite are cleared, and the
        // rarity name takes the type label's place. Other items show their sell value with N0
        // grouping, so 12345 prints as 12,345 under an English culture.
        if (a_Item.m_Rarity == adv_ItemStructs.Rarity.SPECIAL)
        {
            m_GeneralItemHover.m_Cost.text = string.Empty;
            m_GeneralItemHover.m_SellText.text = string.Empty;
            m_GeneralItemHover.m_ItemType.text = a_Item.m_Rarity.ToString();
            m_GeneralItemHover.m_CoinSprite.enabled = false;
        }
        else
        {
            m_GeneralItemHover.m_Cost.text = a_Item.m_ItemValueSell.ToString("N0");
            m_GeneralItemHover.m_ItemType.text = a_Item.m_Type.ToString();
            m_GeneralItemHover.m_CoinSprite.enabled = true;
            m_GeneralItemHover.m_SellText.text = "Sell Value";
        }

        // Furniture replaces its description with its bond bonus; a bond amount of 1500 reads "+
        // 1,500 Max Bond Strength" under an English culture.
        if (a_Item is adv_Furniture)
        {
            m_GeneralItemHover.m_Description.text = "+ " + (a_Item as adv_Furniture).m_BondAmount.ToString("N0") + " Max Bond Strength";
        }
        else
        {
            m_GeneralItemHover.m_Description.text = a_Item.m_Description;
        }

        m_CurrentTime = m_TooltipStartDelay;

        m_LastType = TooltipTypes.GeneralItem;
        m_StartDelay = true;
        m_eCurrentState = EInternalState.eDisplayAfterDelay;
    }

    /// <summary>
    /// Compares against whatever is equipped in the same slot. The same item tag counts as the
    /// equipped item and uses the single panel, as does a weapon whose slot is empty.
    /// </summary>
    public void InitEqItem(adv_Equipment a_Equip, Texture a_Icon)
    {
        Hide();

        // For a null item, no panel is filled and no countdown is armed.
        if (a_Equip != null)
        {

            if (a_Equip is adv_Weapon)
            {
                adv_Weapon hoveredWeapon = a_Equip as adv_Weapon;
                // Casting the slot's entry with as turns an item of another kind into null, so it
                // is handled like an empty slot.
                adv_Weapon equippedWeapon = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)a_Equip.m_Slot] as adv_Weapon;

                if (equippedWeapon == null
                    || hoveredWeapon.m_ItemTag == equippedWeapon.m_ItemTag)
                {
                    // The third argument is true only when something is equipped. A weapon for an
                    // empty slot therefore shows its comparison icon (if the panel has one), and
                    // GetComparisonSpriteName reports it as better.
                    m_SingleWeaponHover.PopulateGUI(hoveredWeapon, a_Icon, equippedWeapon != null);
                    m_LastType = TooltipTypes.WeaponSingle;
                }
                else
                {
                    // Index 0 shows the hovered weapon with its comparison icon. Index 1 shows the
                    // equipped weapon, flagged as equipped, with its icon loaded through
                    // bfsResources using the string from GetFormatted2DString.
                    m_WeaponHovers[0].PopulateGUI(hoveredWeapon, a_Icon, false);

                    m_WeaponHovers[1].PopulateGUI(equippedWeapon,
                        bfsResources.Load(equippedWeapon.GetFormatted2DString()) as Texture,
                        true);

                    m_LastType = TooltipTypes.Weapon;
                }
            }
            else
            {
                adv_Armour hoveredArmour = a_Equip as adv_Armour;
                adv_Armour equippedArmour = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)a_Equip.m_Slot] as adv_Armour;

                // An empty armour slot still uses the pair, and the second panel then receives a
                // null item and a null icon.
                if (equippedArmour != null
                    && hoveredArmour.m_ItemTag == equippedArmour.m_ItemTag)
                {
                    m_SingleArmourHover.PopulateGUI(hoveredArmour, a_Icon, true);
                    m_LastType = TooltipTypes.ArmourSingle;
                }
                else
                {
                    m_ArmourHovers[0].PopulateGUI(hoveredArmour, a_Icon, false);
                    Texture equippedIcon = null;
                    if (equippedArmour != null)
                    {
                        equippedIcon = bfsResources.Load(equippedArmour.GetFormatted2DString()) as Texture;
                    }
                    m_ArmourHovers[1].PopulateGUI(equippedArmour,
                        equippedIcon,
                        true);
                    m_LastType = TooltipTypes.Armour;
                }

            }
           
            // Every non-null item arms the standard start countdown; equipment has no instant
            // option.
            m_CurrentTime = m_TooltipStartDelay;
            m_StartDelay = true;
            m_eCurrentState = EInternalState.eDisplayAfterDelay;
        }
    }

    /// <summary>
    /// a_bShowInstantly skips the countdown, so the panel appears on the next Update.
    /// </summary>
    public void InitSkill(DatabaseSkill a_Skill, bool a_bShowInstantly = false)
    {
        Hide();

        if (a_Skill != null)
        {
            string skilltag = a_Skill.GetSkillTag();

            m_SkillHover.m_NameLabel.text = a_Skill.GetSkillName();

            // Without an icon name the sprite is disabled, so the previous skill's icon is not
            // left showing.
            if(a_Skill == null || a_Skill.Get2DIconName() == null || a_Skill.Get2DIconName() == string.Empty)
            {
                m_SkillHover.m_SkillIcon.enabled = false;
            }
            else
            {
                m_SkillHover.m_SkillIcon.spriteName = a_Skill.Get2DIconName();
                m_SkillHover.m_SkillIcon.enabled = true;
            }
            int skillLevel = 0;
            // The shown level is the stored value for this tag plus one. An unknown tag shows 4 in
            // the tutorial scene and 0 elsewhere.
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills.ContainsKey(skilltag))
            {
                skillLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_AttainedSkills[skilltag] + 1;
            }
            else if (Application.loadedLevelName == "scTutorial")   //Hard coded for the tutorial
            {
                skillLevel = 4;
            }
                

            m_SkillHover.m_LevelText.text = "Level: " + skillLevel;
            DatabaseSkill.SkillType sktype = a_Skill.GetSkillType();
            m_SkillHover.m_SkillType.text = I18nConstants.GetTranslatedSkillType(sktype);

            string descriptiontext = a_Skill.GetSkillDesc();
            // The description holds one ';'-separated segment per level. Segment 0 always shows;
            // from level 2, segments 1 up to min(level, 4) - 1 follow on new lines inside a colour
            // tag closed by "[-]". Level 3 shows segments 0, 1 and 2, while level 6 stops at
            // segment 3. The text needs at least min(level, 4) segments.
            string[] splitDesc = descriptiontext.Split(';');

            descriptiontext = splitDesc[0] + "[90908D]";        // Level 1
            if (skillLevel > 1)
            {
                for (int i = 1; i < Mathf.Min(skillLevel, 4); ++i)
                {
                    descriptiontext += ("\n" + splitDesc[i]);   //Concatinate descriptions for text
                }
            }

            descriptiontext += "[-]";

            // Assigned here so the label measures this text before the spacing check below.
            m_SkillHover.m_Description.text = descriptiontext;

            // Count number of lines
            if (Mathf.CeilToInt(m_SkillHover.m_Description.relativeSize.y) <= 9)        //Lines less than or equal to 9
            {
                // Doubling every line break puts a blank line between entries in short
                // descriptions; longer ones keep single breaks.
                string[] lines = descriptiontext.Split(new string[] { "\n" }, System.StringSplitOptions.None);
                descriptiontext = string.Join("\n\n", lines);
            }

            m_SkillHover.m_Description.text = descriptiontext;

            m_LastType = TooltipTypes.Skill;

            // Instant display sets eDisplayInstantly with a zero timer, which Update honours even
            // though m_StartDelay is false; otherwise the normal countdown is armed.
            m_StartDelay = !a_bShowInstantly;

            if (m_StartDelay)
            {
                m_CurrentTime = m_TooltipStartDelay;
                m_eCurrentState = EInternalState.eDisplayAfterDelay;
            }
            else
            {
                m_CurrentTime = 0f;
                m_eCurrentState = EInternalState.eDisplayInstantly;
            }
        }
    }

    /// <summary>
    /// Returns the rarity background from the shared instance. UNIQUE and CAPTAIN_EQUIPMENT share
    /// one texture, and other rarities, such as SPECIAL, give null.
    /// </summary>
    public static Texture GetIconColour(adv_Equipment a_Equipment)
    {
        switch (a_Equipment.m_Rarity)
        {
            case adv_ItemStructs.Rarity.COMMON:
                return instance.m_CommonTexture;
            case adv_ItemStructs.Rarity.RARE:
                return instance.m_EnchantedTexture;
            case adv_ItemStructs.Rarity.LEGENDARY:
                return instance.m_LegendaryTexture;
            case adv_ItemStructs.Rarity.UNIQUE:
                return instance.m_UniqueTexture;
            case adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT:
                return instance.m_UniqueTexture;
            default:
                return null;
        }
    }

    /// <summary>
    /// Compares an item with whatever is equipped in its slot and returns a better, worse or equal
    /// sprite name; an empty slot counts as better.
    /// </summary>
    public static string GetComparisonSpriteName(adv_Equipment a_Equipment)
    {
        string ToReturn = "Item_BetterIcon";

        adv_Equipment slot = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)a_Equipment.m_Slot];
        if (slot != null)
        {
            if (a_Equipment is adv_Weapon)
            {
                adv_Weapon itemAsWeapon = a_Equipment as adv_Weapon;
                adv_Weapon slotAsWeapon = slot as adv_Weapon;

                // DPS is rounded to one decimal first, so small differences count as a tie. For
                // example, 12.34 and 12.31 both become 12.3 and the item values decide; equal DPS
                // and equal value give the equal icon.
                float weaponDPS = (float)System.Math.Round(itemAsWeapon.GetDPS(), 1);
                float slotDPS = (float)System.Math.Round(slotAsWeapon.GetDPS(), 1);

                if (slotDPS < weaponDPS  //If new weapon has better dps or
                    || (slotDPS == weaponDPS && slotAsWeapon.m_ItemValue < itemAsWeapon.m_ItemValue))//Same DPS but belter value
                {
                    ToReturn = "Item_BetterIcon";
                }
                else if (slotDPS > weaponDPS 
                    || (slotDPS == weaponDPS && slotAsWeapon.m_ItemValue > itemAsWeapon.m_ItemValue))
                {
                    ToReturn = "Item_WorseIcon";
                }
                else
                {
                    ToReturn = "Item_EqualIcon";
                }
            }
            else
            {
                adv_Armour itemAsArmour = a_Equipment as adv_Armour;
                adv_Armour slotAsArmour = slot as adv_Armour;

                // Armour is rounded up, divided by 1.4 if heavy, and rounded up again. Heavy 15.2
                // becomes 16, then 11.43, then 12; a light 11.6 becomes 12, so the two tie and
                // item value decides.
                float armourOnItem = Mathf.Ceil(itemAsArmour.OverallArmour());
                float armourOnSlot = Mathf.Ceil(slotAsArmour.OverallArmour());
                if(itemAsArmour.m_WeightClass == ArmourWeight.HEAVY)
                {
                    armourOnItem /= 1.4f;
                }
                if(slotAsArmour.m_WeightClass == ArmourWeight.HEAVY)
                {
                    armourOnSlot /= 1.4f;
                }
                armourOnItem = Mathf.CeilToInt(armourOnItem);
                armourOnSlot = Mathf.CeilToInt(armourOnSlot);

                if (armourOnSlot < armourOnItem  //If new Armour has better armour or
                    || (armourOnSlot == armourOnItem && slotAsArmour.m_ItemValue < itemAsArmour.m_ItemValue))//Same armour but belter value
                {
                    ToReturn = "Item_BetterIcon";
                }
                else if (armourOnSlot > armourOnItem
                    || (armourOnSlot == armourOnItem && slotAsArmour.m_ItemValue > itemAsArmour.m_ItemValue))
                {
                    ToReturn = "Item_WorseIcon";
                }
                else
                {
                    ToReturn = "Item_EqualIcon";
                }
            }
        }

        return ToReturn;
    }

    /// <summary>
    /// Any weight class other than LIGHT gets the heavy sprite.
    /// </summary>
    public static string GetArmourWeightSpriteName(adv_Armour a_Armour)
    {
        if (a_Armour.m_WeightClass == ArmourWeight.LIGHT)
        {
            return "armourWeightLite";
        }
        
        return "armourWeightHeavy";
    }

    /// <summary>
    /// Uses the first stat mod, or the first bonus mod when there are no stat mods. It only ever
    /// activates the sprite and never hides it, so callers hide it first. A null sprite is ignored,
    /// but a_Equip must not be null.
    /// </summary>
    public static void SetBuffSprite(UISprite a_Sprite, adv_Equipment a_Equip)
    {
        if (a_Sprite != null)
        {
            if (a_Equip.m_StatMods.Length > 0 || a_Equip.m_BonusStatMods.Length > 0)
            {
                a_Sprite.gameObject.SetActive(true);
                if (a_Equip.m_StatMods.Length > 0)
                {
                    a_Sprite.spriteName = GetBuffSpriteName(a_Equip.m_StatMods[0].m_StatType);
                }
                else if (a_Equip.m_BonusStatMods.Length > 0)
                {
                    a_Sprite.spriteName = GetBuffSpriteName(a_Equip.m_BonusStatMods[0].m_StatType);
                }
            }
        }
    }

    /// <summary>
    /// Melee and general damage share one icon, as do melee and general attack speed, and health
    /// and max health; unlisted stats give an empty name.
    /// </summary>
    public static string GetBuffSpriteName(Stats a_StatType)
    {
        switch (a_StatType)
        {
            case Stats.DAMAGE:
            case Stats.MELEE_DAMAGE:
                return "Icon_WeapDmg";
            case Stats.ATK_SPEED:
            case Stats.MELEE_SPEED:
                return "Icon_WeapSpeed";
            case Stats.RANGED_DAMAGE:
                return "Icon_RangeDmg";
            case Stats.RANGED_SPEED:
                return "Icon_RangeSpeed";
            case Stats.HEALTH:
            case Stats.MAX_HEALTH:
                return "Icon_Health";
            case Stats.CRIT_CHANCE:
                return "Icon_Crit";
            case Stats.ARMOUR:
                return "Icon_Armor";
            case Stats.MOVE_SPEED:
                return "Icon_MoveSpeed";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Like SetBuffSprite, it never hides the sprite, and a perk with no case here gets an empty
    /// sprite name.
    /// </summary>
    public static void SetPerkSprite(UISprite a_Sprite, adv_Equipment a_Equip)
    {
        if (a_Sprite != null && a_Equip.m_Perk != DatabaseEquipment.UniquePerks.NONE)
        {
            a_Sprite.gameObject.SetActive(true);

            switch (a_Equip.m_Perk)
            {
                case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusHP:
                    a_Sprite.spriteName = "Icon_AllyBonusHP";
                    break;
                case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusXP:
                    a_Sprite.spriteName = "Icon_AllyBonusXP";
                    break;
                case DatabaseEquipment.UniquePerks.ARMOUR_BurningFootprints:
                    a_Sprite.spriteName = "Icon_BurningFootprints";
                    break;
                case DatabaseEquipment.UniquePerks.ARMOUR_DamageAttackers:
                    a_Sprite.spriteName = "Icon_DamageAttackers";
                    break;
                case DatabaseEquipment.UniquePerks.ARMOUR_ReflectProjectiles:
                    a_Sprite.spriteName = "Icon_ReflectProjectile";
                    break;
                case DatabaseEquipment.UniquePerks.ARMOUR_SlowAttackers:
                    a_Sprite.spriteName = "Icon_TeleportAttackers";
                    break;
                case DatabaseEquipment.UniquePerks.MELEE_ExplodeEnemiesOnKill:
                    a_Sprite.spriteName = "Icon_ExplodeEnemiesOnKill";
                    break;
                case DatabaseEquipment.UniquePerks.MELEE_LowHealthMoreDamage:
                    a_Sprite.spriteName = "Icon_LowHealthMoreDamage";
                    break;
                case DatabaseEquipment.UniquePerks.MELEE_MoreEnemiesMoreDamage:
                    a_Sprite.spriteName = "Icon_MoreEnemiesMoreDamage";
                    break;
                case DatabaseEquipment.UniquePerks.MELEE_RegenHPOnPetAttacks:
                    a_Sprite.spriteName = "Icon_RegenHPOnPetAttack";
                    break;
                case DatabaseEquipment.UniquePerks.MELEE_SameTargetDamageAccumulator:
                    a_Sprite.spriteName = "Icon_SameTargetDamageAccumulate";
                    break;
                case DatabaseEquipment.UniquePerks.MELEE_WeakenTargetForAllies:
                    a_Sprite.spriteName = "Icon_WeakenTargetForAllies";
                    break;
                case DatabaseEquipment.UniquePerks.RANGED_SeekerArrow:
                    a_Sprite.spriteName = "Icon_SeekerArrow";
                    break;
                case DatabaseEquipment.UniquePerks.RANGED_SpiritArrows:
                    a_Sprite.spriteName = "Icon_SpiritArrow";
                    break;
                case DatabaseEquipment.UniquePerks.RANGED_TripleArrows:
                    a_Sprite.spriteName = "Icon_TripleArrow";
                    break;
                default:
                    a_Sprite.spriteName = string.Empty;
                    break;
            }
        }
    }
}
