/*
 * Label, icon and sprite references that HoverTooltip's InitGeneralItem fills for the general item
 * tooltip.
 */
using UnityEngine;

public class ItemGUIStats : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UITexture m_Icon;

    public UILabel m_LevelText;

    public UILabel m_Cost;
    public UILabel m_ItemType;
    public UILabel m_Description;

    public UISprite m_CoinSprite;

    public UILabel m_SellText;
}
