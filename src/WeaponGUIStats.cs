/*
 * Fills one weapon tooltip panel from a weapon: name, icon, rarity, level, sell value, combat
 * stats, bonuses and perks. It then calls HoverTooltip's static helpers for the rarity background,
 * the comparison icon and the buff and perk sprites. HoverTooltip calls PopulateGUI on its single
 * and comparison weapon panels.
 */
using UnityEngine;

public class WeaponGUIStats : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UITexture m_Icon;
    public UITexture m_IconColour;

    public UILabel m_RarityText;

    public UILabel m_LevelText;

    public UILabel m_Cost;
    public UILabel m_WeaponType;
    public UILabel m_DPS;
    public UILabel m_Damage;
    public UILabel m_AttackSpeed;
    public UILabel m_CriticalChance;
    public UILabel m_Bonuses;

    public UISprite m_CoinSprite;
    public UISprite m_ComparisonIcon;

    public UISprite m_BuffIcon;
    public UISprite m_PerkIcon;

    public void PopulateGUI(adv_Weapon a_Weapon, Texture a_Icon, bool a_Equipped)
    {
        // Both icons are hidden first because SetBuffSprite and SetPerkSprite only switch them on;
        // otherwise a reused panel would keep the previous weapon's icons.
        if (m_BuffIcon != null)
        {
            m_BuffIcon.gameObject.SetActive(false);
        }
        if (m_PerkIcon != null)
        {
            m_PerkIcon.gameObject.SetActive(false);
        }

        m_NameLabel.text = a_Weapon.m_Name;
        m_Icon.mainTexture = a_Icon;

        string tempstring = string.Empty;
        // The level text gets a colour tag in front when the player's combat level is below the
        // weapon's OriginalLevel.
        if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level < a_Weapon.OriginalLevel)
        {
            tempstring = "[FF2222]";
        }

        // Only these five rarities write the rarity label; any other rarity leaves its current
        // text.
        if (a_Weapon.m_Rarity == adv_ItemStructs.Rarity.COMMON)
        {
            m_RarityText.text = "[888888]Common[-]";
        }
        else if (a_Weapon.m_Rarity == adv_ItemStructs.Rarity.RARE)
        {
            m_RarityText.text = "[53D4FF]Rare[-]";
        }
        else if (a_Weapon.m_Rarity == adv_ItemStructs.Rarity.LEGENDARY)
        {
            m_RarityText.text = "[C879FF]Legendary[-]";
        }
        else if (a_Weapon.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
        {
            m_RarityText.text = "[FFFE00]Unique[-]";
        }
        else if (a_Weapon.m_Rarity == adv_ItemStructs.Rarity.CAPTAIN_EQUIPMENT)
        {
           m_RarityText.text = "[D8BF00]Unique[-]";
        }

        m_LevelText.text = tempstring + "Level: " + a_Weapon.OriginalLevel.ToString("N0");

        m_Cost.text = a_Weapon.m_ItemValueSell.ToString("N0");
        m_WeaponType.text = a_Weapon.m_WeaponType.ToString();

        m_DPS.text = "DPS: [FFFFFF]" + a_Weapon.GetDPS().ToString("F1") + "[-]";
        m_Damage.text = "Damage: [FFFFFF]" + Mathf.CeilToInt(a_Weapon.DamagePerHit).ToString() + "[-]";

        // Attack speed is shown as 100 divided by the swing duration: 0.8 gives 125, and 1.5 gives
        // 66.7, printed as 67.
        m_AttackSpeed.text = "Attack Spd: [FFFFFF]" + (100.0f / a_Weapon.SwingDuration).ToString("N0") + "[-]";

        // Crit chance is a fraction scaled to a percentage and rounded up: 0.051 gives 5.1, shown
        // as 6%.
        int critChance = Mathf.CeilToInt(a_Weapon.CalculateCriticalValue() * 100);
        m_CriticalChance.text = "Crit Chance: [FFFFFF]" + critChance.ToString("F0") + "%[-]";

        // Bonuses
        bool bHasBonus = false;

        // Without any stat mods the bonuses line uses the plain font; with any mods it uses the
        // bold font and a highlighted caption.
        if (a_Weapon.m_StatMods.Length == 0
            && a_Weapon.m_BonusStatMods.Length == 0)
        {
            m_Bonuses.font = HoverTooltip.instance.m_DefaultFont;
            m_Bonuses.text = "Bonuses: [FFFFFF]" + a_Weapon.ReturnBonusStatsString(", ") + "[-]";
        }
        else
        {
            bHasBonus = true;
            m_Bonuses.font = HoverTooltip.instance.m_BoldFont;
            m_Bonuses.text = "[FFC000]Bonuses: [FFFFFF]" + a_Weapon.ReturnBonusStatsString(", ") + "[-]";
        }
        // A perk adds a perks line in bold. If there were no mods, the plain bonuses line is
        // cleared so only the perks line remains; otherwise the perks follow on a new line.
        if (a_Weapon.m_Perk != DatabaseEquipment.UniquePerks.NONE)
        {
            if (!bHasBonus)
            {
                m_Bonuses.text = string.Empty;
            }

            m_Bonuses.font = HoverTooltip.instance.m_BoldFont;
            m_Bonuses.text += (bHasBonus ? "\n" : string.Empty) + "[FFC000]Perks: [FFFFFF]" + a_Weapon.ReturnPerksString() + "[-]";
        }

        m_IconColour.mainTexture = HoverTooltip.GetIconColour(a_Weapon);
        m_CoinSprite.spriteName = "Icon_Coin";

        if (m_ComparisonIcon != null)
        {
            // The equipped item hides its comparison icon; any other weapon compares itself with
            // the item currently in its slot.
            if (a_Equipped)
            {
                m_ComparisonIcon.gameObject.SetActive(false);
            }
            else
            {
                m_ComparisonIcon.gameObject.SetActive(true);
                m_ComparisonIcon.spriteName = HoverTooltip.GetComparisonSpriteName(a_Weapon);
            }
        }

        HoverTooltip.SetBuffSprite(m_BuffIcon, a_Weapon);
        HoverTooltip.SetPerkSprite(m_PerkIcon, a_Weapon);
    }
}
