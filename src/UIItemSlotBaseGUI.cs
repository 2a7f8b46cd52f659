/*
 * Shared behaviour for an equipment slot. Replace fills the label, icon, cost, type, comparison,
 * weight, buff, perk and rarity particles from an adv_Equipment, and OnEnable hides the icon and
 * extras until then. Clicking opens the armoury popup, with an equip button only when the item is
 * usable and not already equipped. Hovering shows or hides the shared tooltip, and press state
 * drives a running press timer. Static drag events tell listeners when a drag starts, ends on an
 * equipment slot, or fails; subclasses raise them through the protected helpers.
 */
using UnityEngine;
using System;

/// <summary>
/// This class holds common powerups functions across both the list and items in the powerups panel
/// </summary>
public abstract class UIItemSlotBaseGUI : MonoBehaviour
{
	// Icon associated with the powerup item
	public UITexture icon;
	public UITexture iconColour;
	
	// Background texture for the powerup
	public UIWidget background;
	
	// Powerup label(name) and cost
	public UILabel label;
	public UILabel cost;
	public UILabel type;
    public UISprite m_CoinSprite;
    public UISprite m_ComparisonIcon;
    public UISprite m_WeightIcon;
    public UISprite m_BuffIcon;
    public UISprite m_PerkIcon;

    public GameObject m_UniqueParticles;

    // Item slot audio definitions
    public AudioClip grabSound;
	public AudioClip placeSound;
	public AudioClip errorSound;

    protected adv_Equipment mItem;
	
	// Static: monobehaviour cannot readily do this
	protected static InvGameItem mDraggedItem;
	
	// If true, the powerup icon will be made pixel-perfect on start
	public bool makePixelPerfect = false;

    /// <summary>
    /// These events are static and shared by every slot instance, so a listener subscribes once for
    /// all slots.
    /// </summary>
    public static event Action<UIItemSlotGUI> JustStartedItemDrag;
    public static event Action<UIEquipmentSlotGUI> JustSuccessfullyEndedItemDrag;
    public static event Action JustFailedItemDrag;

	public bool draggable                 = true;
	float m_fPressDuration;
	public float m_fActivateTooltipAfterPressedTime;

    protected string mText                = string.Empty;

	/// <summary>
	/// This starts as true, so the press timer runs from the first Update until the first release.
	/// </summary>
	bool m_bPressed                       = true;

    #region Events
    protected void JustStartedItemDragEvent(UIItemSlotGUI a_Item)
    {
        if( JustStartedItemDrag != null )
            JustStartedItemDrag( a_Item );
    }
    protected void JustSuccessfullyEndedItemDragEvent( UIEquipmentSlotGUI a_Slot )
    {
        if( JustSuccessfullyEndedItemDrag != null )
            JustSuccessfullyEndedItemDrag( a_Slot );
    }
    protected void JustFailedItemDragEvent()
    {
        if( JustFailedItemDrag != null )
            JustFailedItemDrag();
    }
    #endregion

    public adv_Equipment Item
	{
		get { return mItem; }
		set { mItem = value; }
	}

    public void OnEnable()
    {
        if (icon != null)
            icon.enabled = false;

        if (iconColour != null)
            iconColour.enabled = false;

        if (m_BuffIcon != null)
            m_BuffIcon.gameObject.SetActive(false);

        if (m_PerkIcon != null)
            m_PerkIcon.gameObject.SetActive(false);

        if (m_UniqueParticles != null)
            m_UniqueParticles.SetActive(false);
    }

    protected void OnClick()
    {
        // Clicks are ignored while the slot's background is missing or clipped out of its panel.
        if (background == null || !background.panel.IsVisible(background)) return;

        
        ArmouryItemListManager popUpManager = UnityEngine.Object.FindObjectOfType(typeof(ArmouryItemListManager)) as ArmouryItemListManager;
        int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

        if (popUpManager != null && Item != null)
        {
            bool bEquipButton = true;
            // The equip button is withheld when the player already has an item with the same tag
            // in this item's slot, or when the item's level exceeds the player's. For example, a
            // level 7 item at player level 5 shows no button.
            if (PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)mItem.m_Slot] != null && PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)mItem.m_Slot].m_ItemTag == mItem.m_ItemTag)
            {
                bEquipButton = false;
            }
            else if (mItem.m_Level > playerLevel)
            {
                bEquipButton = false;
            }

            popUpManager.ShowPopup(this, mItem, (bfsResources.Load(mItem.GetFormatted2DString()) as Texture), bEquipButton);
        }
    }

    public void Replace(adv_Equipment item)
	{
        if (m_BuffIcon != null)
            m_BuffIcon.gameObject.SetActive(false);

        if (m_PerkIcon != null)
            m_PerkIcon.gameObject.SetActive(false);

        if (m_UniqueParticles != null)
            m_UniqueParticles.SetActive(false);

		mItem = item;
		
		if (label != null)
		{
			string text = (item != null && item.m_Name != null) ? item.m_Name : null;
			
			// mText keeps the label's original text, captured on the first Replace that finds
			// mText still empty.
			if (string.IsNullOrEmpty(mText)) mText = label.text;
			label.text = (text != null) ? text : string.Empty;
		}

		if (icon != null)
		{
			if (item == null || (item.m_2DDataID == null || item.m_2DDataID == string.Empty))
			{
                icon.enabled = false;
			}
			else
			{
                icon.mainTexture = (bfsResources.Load(item.GetFormatted2DString()) as Texture);
				
                // Toggling enabled off and then on sends the widget through its disable and enable
                // handlers after the texture change.
                icon.enabled = false;
                icon.enabled = true;
				

				if (iconColour != null)
				{
                    iconColour.mainTexture = HoverTooltip.GetIconColour(item);
					
                    iconColour.enabled = false;
                    iconColour.enabled = true;
				}
				
				if (makePixelPerfect) icon.MakePixelPerfect();
			}
		}
		if (item != null)
		{

            if (cost != null)
            {
                cost.text = item.m_ItemValueSell.ToString();
                m_CoinSprite.spriteName = "Icon_Coin";
            }
            if (type != null)
                type.text = DatabaseBaseObject.ToCamelCase(item.m_Slot.ToString());
            if (m_ComparisonIcon != null)
            {
                m_ComparisonIcon.spriteName = HoverTooltip.GetComparisonSpriteName(item);
            }

            if (m_WeightIcon != null)
            {
                // Weapons hide the weight icon; any other item shows it with the armour weight
                // sprite.
                if (item is adv_Weapon)
                {
                    m_WeightIcon.gameObject.SetActive(false);
                }
                else
                {
                    m_WeightIcon.gameObject.SetActive(true);

                    m_WeightIcon.spriteName = HoverTooltip.GetArmourWeightSpriteName(item as adv_Armour);
                }
            }


            // buffsssss
            HoverTooltip.SetBuffSprite( m_BuffIcon, item );

            if( m_PerkIcon != null )
            {
                HoverTooltip.SetPerkSprite( m_PerkIcon, item );
            }

            if( m_UniqueParticles != null )
            {
                // Particles play only for UNIQUE and CAPTAIN_EQUIPMENT items.
                if( item.m_Rarity == adv_ItemStructs.Rarity.UNIQUE ||
                    item.m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT )
                {
                    m_UniqueParticles.SetActive(true);
                }
                else
                {
                    m_UniqueParticles.SetActive(false);
                }
            }
		}


		// Reset the color
	    if (background != null) background.color = Color.white;
	}
	
    void OnPress(bool a_bIsPressed)
    {
        // A press resets the duration to zero. A release stops Update from adding to it, so the
        // last duration stays in place.
        if (a_bIsPressed == true)
        {
            Debug.Log("pressed yay");
            m_bPressed = true;
            m_fPressDuration = 0.0f;
        }
        else
        {
            Debug.Log("released yay");
            m_bPressed = false;
        }
    }

    protected virtual void Update()
    {
        if (m_bPressed == true)
        {
            // The timer accumulates using scrTimeKeeper's delta time.
            m_fPressDuration += scrTimeKeeper.Instance.f_deltaTime;
        }
    }

	void OnHover(bool isOver)
	{
        // The tooltip appears only while the pointer is over a visible slot that holds an item.
        // Any other hover change, including leaving, hides it after a delay.
        if (mItem != null && background != null && isOver && background.panel.IsVisible(background))
		{
            HoverTooltip.instance.InitEqItem(mItem, icon.mainTexture);
		}
		else
		{
            HoverTooltip.instance.HideDelayed();
		}

	}
}
