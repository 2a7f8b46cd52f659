/*
 * Shows one reward or loot item in the end-screen rewards grid. SetItem fills the icon, name, sell
 * value and type, and shows the quest marker for quest rewards. OnHover opens the shared
 * HoverTooltip for the stored item while its background is visible in its panel.
 */
using UnityEngine;

public class QuestRewardItem : MonoBehaviour {
	public UITexture m_Icon;
	public UITexture m_IconColour;
	public UILabel m_ItemName;
	public UILabel m_Cost;
	public UILabel m_Type;
	public UIWidget m_Background;
	public GameObject m_QuestIcon;
	public UISprite m_BuffIcon;
	public UISprite m_PerkIcon;

	/// <summary>
	/// Set by SetItem and read by OnHover, so hovering before SetItem has no item to show.
	/// </summary>
	private adv_Item m_Item;
	// Display Hover OR normal information

	void OnHover(bool isOver) {
		if(isOver == true && m_Background.panel.IsVisible(m_Background)) {
			if(m_Item is adv_Equipment) {
				HoverTooltip.instance.InitEqItem(m_Item as adv_Equipment, m_Icon.mainTexture);
            } else {
                HoverTooltip.instance.InitGeneralItem(m_Item, m_Icon.mainTexture);
			}
        } else {
            HoverTooltip.instance.HideDelayed();
        }
	}

	public void SetItem(adv_Item item, bool a_IsQuest) {
        // Buff and perk icons are hidden first. Only equipment sets them again through
        // HoverTooltip, so other items show neither.
        if(m_BuffIcon != null) {
            m_BuffIcon.gameObject.SetActive(false);
        }
        if(m_PerkIcon != null) {
            m_PerkIcon.gameObject.SetActive(false);
        }
        m_Item = item;
		m_Icon.mainTexture = bfsResources.Load(item.GetFormatted2DString()) as Texture;
        m_Background.color = Color.white;
		m_ItemName.text = item.m_Name;
		m_Cost.text = item.m_ItemValueSell.ToString();
		m_Type.text = item.m_Type.ToString();

		if (item is adv_Equipment) {
			m_IconColour.mainTexture = HoverTooltip.GetIconColour(item as adv_Equipment);
            HoverTooltip.SetBuffSprite(m_BuffIcon, item as adv_Equipment);
            HoverTooltip.SetPerkSprite(m_PerkIcon, item as adv_Equipment);
        }

		if (a_IsQuest) {
            m_QuestIcon.SetActive(true);
		} else {
            m_QuestIcon.SetActive(false);
		}
	}
}
