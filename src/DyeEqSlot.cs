/*
 * Shows one equipped item as a slot in the dye screen and passes clicks on to the shop. On enable
 * it reads the item for its EquipmentSlot from the player's equipment and shows its icon and
 * colour overlay. It also raises a banner for common items, and click and hover check that
 * banner's active state as a lock. The shop drives the selection highlight through Reset and
 * SetAsSelected, and m_IsHighlighted stops hover from overriding that highlight.
 */
using UnityEngine;

public class DyeEqSlot : MonoBehaviour {

    public UISprite m_Highlight;
    public UITexture m_Icon;
	public UITexture m_IconColour;

    public EquipmentSlot m_Slot;

    public DyeShopScript m_DyeShop;

    public GameObject m_CantAlterBanner;

    protected bool m_IsHighlighted;
    /// <summary>
    /// Read again on every enable; null means the slot is empty, and then click and hover do
    /// nothing.
    /// </summary>
    protected adv_Equipment m_Equipment;

    protected void OnEnable()
    {
        m_Equipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)m_Slot];
        if (null != m_Equipment)
        {
            m_Icon.gameObject.SetActive(true);
            m_IconColour.gameObject.SetActive(true);
            m_Icon.mainTexture = bfsResources.Load(m_Equipment.GetFormatted2DString()) as Texture;
			m_IconColour.mainTexture = HoverTooltip.GetIconColour(m_Equipment);

			// Common items cannot be dyed, and OnClick and OnHover test this banner's active
			// state.
			if (m_Equipment.m_Rarity == adv_ItemStructs.Rarity.COMMON)
			{
				m_CantAlterBanner.SetActive(true);
			}
			else
			{
				m_CantAlterBanner.SetActive(false);
			}
        }
        else
        {
            m_Icon.gameObject.SetActive(false);
            m_IconColour.gameObject.SetActive(false);
			m_CantAlterBanner.SetActive(false);
        }
        // Clears any selection highlight left from the last time the screen was open.
        Reset();
    }

    protected void OnClick()
    {
        // Maps this EquipmentSlot to the shop's DyeSlot, and other slot values are ignored. The
        // shop toggles, so clicking the slot that is already selected deselects it.
        if (m_Equipment != null && !m_CantAlterBanner.activeInHierarchy)
        {
            if (m_Slot == EquipmentSlot.CHEST)
            {
                m_DyeShop.SelectedEquipmentSlot(DyeShopScript.DyeSlot.CHEST);
            }
            else if (m_Slot == EquipmentSlot.HANDS)
            {
                m_DyeShop.SelectedEquipmentSlot(DyeShopScript.DyeSlot.HANDS);
            }
            else if (m_Slot == EquipmentSlot.LEGS)
            {
                m_DyeShop.SelectedEquipmentSlot(DyeShopScript.DyeSlot.LEGS);
            }
            else if (m_Slot == EquipmentSlot.FEET)
            {
                m_DyeShop.SelectedEquipmentSlot(DyeShopScript.DyeSlot.FEET);
            }
            else if (m_Slot == EquipmentSlot.WEAPON)
            {
                m_DyeShop.SelectedEquipmentSlot(DyeShopScript.DyeSlot.MELEE);
            }
            else if (m_Slot == EquipmentSlot.RANGED_WEAPON)
            {
                m_DyeShop.SelectedEquipmentSlot(DyeShopScript.DyeSlot.RANGED);
            }
        }
    }

    protected void OnHover(bool isOver)
    {
        // Hover is ignored once the slot is selected, so the full-alpha selection highlight is
        // never hidden or dimmed by it.
        if (!m_IsHighlighted && m_Equipment != null && !m_CantAlterBanner.activeInHierarchy)
        {
            if (isOver)
            {
                m_Highlight.gameObject.SetActive(true);
                Color c = m_Highlight.color;
                // Hover shows the highlight at half alpha to tell it apart from selection.
                c.a = 0.5f;
                m_Highlight.color = c;
            }
            else
            {
                m_Highlight.gameObject.SetActive(false);
                // Alpha goes back to 1 so that a later SetAsSelected shows the highlight fully
                // opaque.
                RestoreHighlight();
            }
        }
    }

    public void Reset()
    {
        m_IsHighlighted = false;
        m_Highlight.gameObject.SetActive(m_IsHighlighted);
    }

    public void SetAsSelected()
    {
        // A hover may have left alpha at 0.5, so it is restored before the highlight is shown.
        RestoreHighlight();

        m_IsHighlighted = true;
        m_Highlight.gameObject.SetActive(m_IsHighlighted);
    }

    private void RestoreHighlight()
    {
        Color c = m_Highlight.color;
        c.a = 1.0f;
        m_Highlight.color = c;
    }
}
