/*
 * Shows one item in a merchant list and opens the shop popup when clicked. SetMerchantScript must
 * be called before clicks do anything. SetItem fills the icon, name, price, and type label, and
 * for equipment also the colour overlay and the comparison, weight, buff and perk icons. Clicks
 * and hover only act while the background widget is visible in its panel. The top and middle
 * banners are separate overlays that the caller toggles.
 */
using UnityEngine;

public class MerchantItemDisplay : MonoBehaviour {
    /// <summary>
    /// Null until SetMerchantScript is called, and OnClick ignores clicks while it is null.
    /// </summary>
    private MerchantScript merchantScript;
    public UITexture m_Icon;
    public UITexture m_IconColour;
    public UIWidget m_Background;
    public UILabel m_Label;
    public UILabel m_Cost;
    public UILabel m_Type;
    [HideInInspector]
    public adv_Item m_Item;
    public int slotNum;

    public UILabel m_TopLbl;
    public UITexture m_TopBanner;
    public UILabel m_Midlbl;
    public UITexture m_MidBanner;
    public Texture m_RedBannerTex;
    public Texture m_OrangeBannerTex;

	public UISprite m_CoinSprite;
    public UISprite m_ComparisonIcon;
	public UISprite m_WeightIcon;
	public UISprite m_BuffIcon;
	public UISprite m_PerkIcon;

    public AudioClip m_OnClickSound;

    protected void OnClick()
    {
        if (merchantScript != null)
        {
            if (m_Background.panel.IsVisible(m_Background))
            {
                merchantScript.ShowPopup(m_Item, m_Icon.mainTexture);
                // The click sound is optional.
                if (m_OnClickSound != null)
                {
                    NGUITools.PlaySound(m_OnClickSound);
                }
            }
        }
    }

    public void SetMerchantScript(MerchantScript ms)
    {
        merchantScript = ms;
    }

    public void SetItem(adv_Item item, int a_SlotNum, bool a_IsBuying)
    {
        m_Item = item;
        m_Icon.mainTexture = bfsResources.Load(item.GetFormatted2DString()) as Texture;
        m_Background.color = Color.white;
        m_Label.text = item.m_Name;

		// Stays empty unless the player cannot afford the item, in which case this tag is put in
		// front of the price text.
		string formatColor = string.Empty;
        // The sell price is shown by default, and buying switches to the buy price.
        int itemValue = item.m_ItemValueSell;

        m_CoinSprite.spriteName = "Icon_Coin";

        // Every optional icon is hidden first so icons from an earlier item do not stay when
        // SetItem is called again. Equipment turns the relevant ones back on below.
        if (m_ComparisonIcon != null)
        {
            m_ComparisonIcon.gameObject.SetActive(false);
        }

        if (m_WeightIcon != null)
        {
            m_WeightIcon.gameObject.SetActive(false);
        }

        if (m_BuffIcon != null)
        {
            m_BuffIcon.gameObject.SetActive(false);
        }

        if (m_PerkIcon != null)
        {
            m_PerkIcon.gameObject.SetActive(false);
        }

		if(a_IsBuying)
		{
        	itemValue = item.m_ItemValueBuy;
            // check tokens vs gold, if we cost tokens, show the tokens in the label
            if (m_Item.m_CostsTokens)
            {
                // Example: a 50-token item when the player holds 40 tokens gets the tag, while a
                // price equal to the player's balance does not.
                if (itemValue > PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens())
                {
                    formatColor = "[ED3232]";
                }

                m_CoinSprite.spriteName = "Icon_GreenToken";
            }
            else
            {
                if (itemValue > PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold())
                {
                    formatColor = "[ED3232]";
                }

                m_CoinSprite.spriteName = "Icon_Coin";
            }
		}
        m_Cost.text = formatColor + itemValue.ToString();

        // SPECIAL items show their rarity instead of their type.
        if (item.m_Rarity == adv_ItemStructs.Rarity.SPECIAL)
        { m_Type.text = DatabaseBaseObject.ToCamelCase(item.m_Rarity.ToString()); }
        else
        { m_Type.text = DatabaseBaseObject.ToCamelCase(item.m_Type.ToString()); }

        slotNum = a_SlotNum;

        if(item is adv_Equipment)
        {
            adv_Equipment eq = item as adv_Equipment;
            m_IconColour.mainTexture = HoverTooltip.GetIconColour(eq);

            if (m_ComparisonIcon != null)
            {
                m_ComparisonIcon.gameObject.SetActive(true);
                m_ComparisonIcon.spriteName = HoverTooltip.GetComparisonSpriteName(eq);
            }

			// Only armour gets a weight icon.
			if (item is adv_Armour && m_WeightIcon != null)
			{
				m_WeightIcon.gameObject.SetActive(true);
				m_WeightIcon.spriteName = HoverTooltip.GetArmourWeightSpriteName(item as adv_Armour);
			}

			// Buff and perk icons are passed on to HoverTooltip to set.
			HoverTooltip.SetBuffSprite(m_BuffIcon, eq);
			HoverTooltip.SetPerkSprite(m_PerkIcon, eq);
        }
    }

    public void SetTopBanner(bool a_Show, bool a_Red = true, string a_Text = "" )
    {
        // The banner and its label are shown or hidden together. Texture and text change only when
        // shown.
        m_TopBanner.gameObject.SetActive(a_Show);
        m_TopLbl.gameObject.SetActive(a_Show);
        if (a_Show)
        {
            if (a_Red)
            {
                m_TopBanner.mainTexture = m_RedBannerTex;
            }
            else
            {
                m_TopBanner.mainTexture = m_OrangeBannerTex;
            }
            m_TopLbl.text = a_Text;
        }
    }

    public void SetMidBanner(bool a_Show, bool a_Red = false, string a_Text = "")
    {
        // Unlike the top banner, the middle banner defaults to orange.
        m_MidBanner.gameObject.SetActive(a_Show);
        m_Midlbl.gameObject.SetActive(a_Show);
        if (a_Show)
        {
            if (a_Red)
            {
                m_MidBanner.mainTexture = m_RedBannerTex;
            }
            else
            {
                m_MidBanner.mainTexture = m_OrangeBannerTex;
            }
            m_Midlbl.text = a_Text;
        }
    }

    public void HideBothBanners()
    {
        SetTopBanner(false);
        SetMidBanner(false);
    }

    private void OnHover(bool isOver)
    {
        // Leaving the entry, or hovering one the panel does not show, schedules the tooltip to
        // hide.
        if (isOver && m_Background.panel.IsVisible(m_Background))
        {
            // Equipment gets the equipment tooltip, and any other item gets the general one.
            if (m_Item is adv_Equipment)
            {
                HoverTooltip.instance.InitEqItem(m_Item as adv_Equipment, m_Icon.mainTexture);
            }
            else
            {
                HoverTooltip.instance.InitGeneralItem(m_Item, m_Icon.mainTexture);
            }
        }
        else
        {
            HoverTooltip.instance.HideDelayed();
        }
    }
}
