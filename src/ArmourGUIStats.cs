/*
 * Fills one armour tooltip panel from an adv_Armour. For a null item it shows the none-equipped
 * label; otherwise it writes name, icon, rarity, level, value, weight class, armour, speed, slot,
 * bonus and perk text into NGUI labels, coloured with inline NGUI colour tags. The icon colour,
 * comparison arrow, weight, buff and perk sprites come from static HoverTooltip helpers.
 */
using UnityEngine;

public class ArmourGUIStats : MonoBehaviour 
{
	//Armour Stats
    public UILabel m_NameLabel;
    public UITexture m_Icon;
    public UITexture m_IconColour;
    public UILabel m_RarityText;
    public UILabel m_LevelText;
    public UILabel m_Cost;
	//weight class
    public UILabel m_ItemType;
	//armour value
    public UILabel m_Armour;
	//Blink percent or delta stamina
    public UILabel m_SpeedModifier;
    public UILabel m_Slot;
    public UILabel m_Bonuses;
	public UISprite m_CoinSprite;
    public UISprite m_ComparisonIcon;
    public UISprite m_WeightIcon;
    public UISprite m_BuffIcon;
    public UISprite m_PerkIcon;

    public GameObject m_ValidParent;
	public UILabel m_NoneEquippedLabel;

	//item is the armour we were passed in, equipped is true if it's not going to show as a comparison
	public void PopulateGUI(adv_Armour a_Armour, Texture a_Icon, bool a_Equipped)
	{
        // Both icons are hidden first so a null armour returns with them hidden; for a real item
        // the HoverTooltip setters at the end set them again.
        if (m_BuffIcon != null)
            m_BuffIcon.gameObject.SetActive(false);

        if (m_PerkIcon != null)
            m_PerkIcon.gameObject.SetActive(false);

        // A null armour means an empty slot: only the none-equipped label is shown and the other
        // fields keep their old values.
        if (a_Armour == null)
		{
			m_ValidParent.SetActive(false);
			m_NoneEquippedLabel.gameObject.SetActive(true);
			return;
		}

		m_ValidParent.SetActive(true);
        m_NoneEquippedLabel.gameObject.SetActive(false);
        
        m_NameLabel.text = a_Armour.m_Name;
        m_Icon.mainTexture = a_Icon;

		//Player is lower level than item, color level red
		string _RedText = string.Empty;
		// For example, a level 9 player viewing a level 10 item gets the [FF2222] tag, which has
		// no closing [-], so the whole level label turns red.
		if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < a_Armour.OriginalLevel)
		{
			_RedText = "[FF2222]";
		}

		//Compare to armourrarity enum values
		if(a_Armour.m_Rarity == adv_ItemStructs.Rarity.UNIQUE || a_Armour.m_Slot == EquipmentSlot.TALISMAN)
		{
			// The TALISMAN slot test wins over rarity, so a talisman reads Unique whatever its
			// m_Rarity; a rarity no branch matches leaves the label's previous text in place.
			m_RarityText.text = "[FFFE00]Unique[-]";
		}
		else if(a_Armour.m_Rarity == adv_ItemStructs.Rarity.COMMON)
		{
			m_RarityText.text = "[888888]Common[-]";//White
		}
		else if(a_Armour.m_Rarity == adv_ItemStructs.Rarity.RARE)
		{
			m_RarityText.text = "[53D4FF]Rare[-]";//Blue
		}
		else if(a_Armour.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY)
		{
			m_RarityText.text = "[C879FF]Legendary[-]";//Purple
		}
		else if(a_Armour.m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT)
		{
			m_RarityText.text = "[D8BF00]Unique[-]";
		}

		m_LevelText.text = _RedText + "Level: " + a_Armour.OriginalLevel.ToString("N0");

		m_Cost.text = a_Armour.m_ItemValueSell.ToString("N0");

        m_ItemType.text = a_Armour.m_WeightClass.ToString();

        // The armour total is rounded up before formatting, so 12.2 shows as 13.
        m_Armour.text = "Armor: [FFFFFF]" + Mathf.CeilToInt(a_Armour.OverallArmour()).ToString("N0") + "[-]";
        
        m_SpeedModifier.text = "Speed Mod: [FFFFFF]" + a_Armour.GetSpeedModString() + "[-]";

        m_Slot.text = "Slot: [FFFFFF]" + a_Armour.m_Slot.ToString() + "[-]";

		bool _HasStatMods = false;

        // If neither stat mod array has entries, the line uses the default font and no gold
        // heading; any entry in either array switches to the bold, gold-headed form.
        if (a_Armour.m_StatMods.Length == 0 && a_Armour.m_BonusStatMods.Length == 0)
        {
            m_Bonuses.font = HoverTooltip.instance.m_DefaultFont;
            m_Bonuses.text = "Bonuses: [FFFFFF]" + a_Armour.ReturnBonusStatsString(", ") + "[-]";
        }
        else
        {
			_HasStatMods = true;
            m_Bonuses.font = HoverTooltip.instance.m_BoldFont;
            m_Bonuses.text = "[FFC000]Bonuses: [FFFFFF]" + a_Armour.ReturnBonusStatsString(", ") + "[-]";
        }

        //Check to see if we have any perks on this item to append at the end of the Bonuses: section
        if (a_Armour.m_Perk != DatabaseEquipment.UniquePerks.NONE)
        {
			//We have no stats, put bonuses in bonus space
			if(!_HasStatMods)
			{
				// With no stat mods the plain bonus line is dropped, so the perk line stands
				// alone; with stat mods the perk line is appended after a line break.
				m_Bonuses.text = string.Empty;
			}
            m_Bonuses.font = HoverTooltip.instance.m_BoldFont;
            m_Bonuses.text += (_HasStatMods ? "\n" : string.Empty) + "[FFC000]Perks: [FFFFFF]" + a_Armour.ReturnPerksString() + "[-]";
        }

        m_IconColour.mainTexture = HoverTooltip.GetIconColour(a_Armour);
        m_CoinSprite.spriteName = "Icon_Coin";

        if (m_ComparisonIcon != null)
        {
            // An equipped panel hides the comparison arrow; a comparison panel shows the sprite
            // HoverTooltip picks for this armour.
            if (a_Equipped)
                m_ComparisonIcon.gameObject.SetActive(false);
            else
            {
                m_ComparisonIcon.gameObject.SetActive(true);
                m_ComparisonIcon.spriteName = HoverTooltip.GetComparisonSpriteName(a_Armour);
            }
        }

        if (m_WeightIcon != null)
        {
            m_WeightIcon.spriteName = HoverTooltip.GetArmourWeightSpriteName(a_Armour);
        }

        HoverTooltip.SetBuffSprite(m_BuffIcon, a_Armour);
        HoverTooltip.SetPerkSprite(m_PerkIcon, a_Armour);
	}
}
