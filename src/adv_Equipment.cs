/*
 * Equipment item data built on adv_Item: level, equip slot, perk, stat modifiers and pet
 * restriction. The copy constructor gives the copy its own arrays and records the source's current
 * level as the level to restore later. The helpers fold the base stat modifiers into an additive
 * total and a multiplier product, format modifiers for display, and map the perk enum to a display
 * name and a description.
 */
using UnityEngine;

public class adv_Equipment : adv_Item
{
    public int          m_Level;                    //  The item's level in a permanent residing earth.
    public string       m_Equipped3DDataID;          //  The data needed to load this as an equipped gameobject.
    public EquipmentSlot m_Slot;                     //  The slot(s) this item can be equipped into.

    public DatabaseEquipment.UniquePerks m_Perk;

    //  Individual stats and their intensities.
    public StatModifier[]    m_StatMods, m_BonusStatMods;

    public string[]            m_PassiveConditions;//  for weapons with a chance on hit, "CRIT_CHANCE_CHANCE"
    public int                m_PetRestriction;    //  If 0, all animals can use; otherwise, set to a pet index

    /// <summary>
    /// Defaults to 1. The copy constructor overwrites it with the source's current m_Level, not the
    /// source's m_OriginalLevel.
    /// </summary>
    protected int m_OriginalLevel = 1;

    public adv_Equipment() : base()
    {
    }

    // Copy Constructor
    public adv_Equipment(adv_Equipment a_Copy) : base(a_Copy)
    {
        m_OriginalLevel = a_Copy.m_Level;
        m_Level = a_Copy.m_Level;
        m_Equipped3DDataID = a_Copy.m_Equipped3DDataID;
        m_PetRestriction = a_Copy.m_PetRestriction;
        m_Slot = a_Copy.m_Slot;

        m_Perk = a_Copy.m_Perk;
        if (a_Copy.m_StatMods != null)
        {
            // Fresh arrays are built, so replacing an entry in the copy's array leaves the
            // source's array unchanged. A null source array leaves the copy's field null.
            m_StatMods = new StatModifier[a_Copy.m_StatMods.Length];
            for (int i = 0; i < m_StatMods.Length; i++)
            {
                m_StatMods[i] = a_Copy.m_StatMods[i];
            }
        }

        if (a_Copy.m_BonusStatMods != null)
        {
            m_BonusStatMods = new StatModifier[a_Copy.m_BonusStatMods.Length];
            for (int i = 0; i < m_BonusStatMods.Length; i++)
            {
                m_BonusStatMods[i] = a_Copy.m_BonusStatMods[i];
            }
        }

        if(a_Copy.m_PassiveConditions != null)
        {
            m_PassiveConditions = new string[a_Copy.m_PassiveConditions.Length];
            for (int i = 0; i < m_PassiveConditions.Length; ++i)
            {
                m_PassiveConditions[i] = a_Copy.m_PassiveConditions[i];
            }
        }
    }

    public int OriginalLevel
    {
        // A stored 0 falls back to the current m_Level. For example, m_OriginalLevel 0 and m_Level
        // 7 read as 7.
        get { return m_OriginalLevel != 0 ? m_OriginalLevel : m_Level; }
        // Writes the field directly. Setting 0 re-enables the fallback to m_Level.
        set { m_OriginalLevel = value; }
    }
    public int GetAdditionBaseMods()
    {
        float retValue = 0.0f;
        // m_StatMods must be non-null, or the foreach throws. Multiplier entries are skipped here
        // and handled by GetMultipleBaseMods.
        foreach (StatModifier mod in m_StatMods)
        {
            if (!mod.m_IsMultiplier)
            {
                retValue += mod.m_Intensity;
            }
        }
        // Intensities 2.4 and 3.3 sum to 5.7, which rounds to 6. Mathf.RoundToInt sends exact
        // halves to the even integer, so 2.5 gives 2.
        return Mathf.RoundToInt(retValue);
    }
    public float GetMultipleBaseMods()
    {
        // Starts at 1, so no multiplier entries gives 1. Entries 1.5 and 1.2 give 1.8.
        float retValue = 1.0f;
        foreach (StatModifier mod in m_StatMods)
        {
            if (mod.m_IsMultiplier)
            {
                retValue *= mod.m_Intensity;
            }
        }
        return retValue;
    }
    //  Returns the bonus stats of this item as a well formatted string, with each on a new line.
    public string ReturnBonusStatsString(string a_Separator = "\n")
    {
        string retValue = string.Empty;
        // Both m_StatMods and m_BonusStatMods must be non-null, since their Length is read. The
        // separator goes only between entries, never after the last one.
        for (int i = 0; i < m_StatMods.Length; i++)
        {
            StatModifier mod = m_StatMods[i];
            if (i < m_StatMods.Length - 1)
            {
                retValue += DatabaseBaseObject.ToCamelCase(mod.ToString()) + a_Separator;
            }
            else
            {
                retValue += DatabaseBaseObject.ToCamelCase(mod.ToString());
            }
        }
        // Joins the two groups with one separator, only when both have entries. Base [A, B] and
        // bonus [C] give "A\nB\nC".
        if (retValue != string.Empty && m_BonusStatMods.Length > 0)
            retValue += a_Separator;
        for (int i = 0; i < m_BonusStatMods.Length; i++)
        {
            StatModifier mod = m_BonusStatMods[i];
            if (i < m_BonusStatMods.Length - 1)
            {
                retValue += DatabaseBaseObject.ToCamelCase(mod.ToString()) + a_Separator;
            }
            else
            {
                retValue += DatabaseBaseObject.ToCamelCase(mod.ToString());
            }
        }

        // Both arrays empty gives "None".
        if (retValue == string.Empty)
            retValue = "None";
        return retValue;
    }
    public void RestoreEquipmentLevel()
    {
        // Uses the field rather than the OriginalLevel property, so a stored 0 sets the level to 0
        // instead of falling back.
        m_Level = m_OriginalLevel;
    }
    public string ReturnPerksString()
    {
        // Any perk value not listed, including an unset one, gives "None".
        switch (m_Perk)
        {
            case DatabaseEquipment.UniquePerks.RANGED_SeekerArrow:
                return "Seeker";
            case DatabaseEquipment.UniquePerks.RANGED_SpiritArrows:
                return "Spirit Bolt";
            case DatabaseEquipment.UniquePerks.RANGED_TripleArrows:
                return "Tri-shot";
            case DatabaseEquipment.UniquePerks.MELEE_WeakenTargetForAllies:
                return "Synergistic Bond";
            case DatabaseEquipment.UniquePerks.MELEE_RegenHPOnPetAttacks:
                return "Symbiotic Bond";
            case DatabaseEquipment.UniquePerks.MELEE_ExplodeEnemiesOnKill:
                return "Cleansing Burst";
            case DatabaseEquipment.UniquePerks.MELEE_MoreEnemiesMoreDamage:
                return "Undaunting";
            case DatabaseEquipment.UniquePerks.MELEE_LowHealthMoreDamage:
                return "Unyielding";
            case DatabaseEquipment.UniquePerks.MELEE_SameTargetDamageAccumulator:
                return "Unrelenting";
            case DatabaseEquipment.UniquePerks.ARMOUR_ReflectProjectiles:
                return "Reflective";
            case DatabaseEquipment.UniquePerks.ARMOUR_DamageAttackers:
                return "Spiked";
            case DatabaseEquipment.UniquePerks.ARMOUR_BurningFootprints:
                return "Friction burn";
            case DatabaseEquipment.UniquePerks.ARMOUR_SlowAttackers:
                return "Frost Armor";
            case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusXP:
                return "Boost XP";
            case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusHP:
                return "Boost Health";
			default:
				return "None";
        }
    }
    public string GetPerkDescription()
    {
        switch (m_Perk)
        {
            case DatabaseEquipment.UniquePerks.RANGED_SeekerArrow:
                // The bracketed codes around the name are left in the text for the UI to
                // interpret.
                return "[FFFFFF]Seeker:[-] Ranged attacks have a guaranteed hit!";
            case DatabaseEquipment.UniquePerks.RANGED_SpiritArrows:
                return "[FFFFFF]Spirit Bolt:[-] Ranged weapon fires one or more additional mystical projectiles, which seek enemies other than the one you're targeting and do minor damage.";
            case DatabaseEquipment.UniquePerks.RANGED_TripleArrows:
                return "[FFFFFF]Tri-shot:[-] Ranged weapon fires two additional arrows at slightly offset angles, allowing you to hit multiple targets.";
            case DatabaseEquipment.UniquePerks.MELEE_WeakenTargetForAllies:
                return "[FFFFFF]Synergistic Bond:[-] The target is marked for 3 seconds. A marked target takes 15% extra damage from spirit animals or allies. Targets can only have one mark at a time. Each hit renews the mark.";
            case DatabaseEquipment.UniquePerks.MELEE_RegenHPOnPetAttacks:
                return "[FFFFFF]Symbiotic Bond:[-] When your spirit animal attacks an enemy, you receive a small portion of health.";
            case DatabaseEquipment.UniquePerks.MELEE_ExplodeEnemiesOnKill:
                return "[FFFFFF]Cleansing Burst:[-] Animals freed from enslavement expel its evil effects in a small burst that damages nearby enemies.";
            case DatabaseEquipment.UniquePerks.MELEE_MoreEnemiesMoreDamage:
                return "[FFFFFF]Undaunting:[-] Weapon does more damage based on how many enemies are attacking you, with 5% more damage done for every enemy after the first.";
            case DatabaseEquipment.UniquePerks.MELEE_LowHealthMoreDamage:
                return "[FFFFFF]Unyielding:[-] Weapon does increased damage if your health is low. At 5% health, the weapon does 90% extra damage!";
            case DatabaseEquipment.UniquePerks.MELEE_SameTargetDamageAccumulator:
                return "[FFFFFF]Unrelenting:[-] Weapon damage increases by 10% each time the same enemy is struck, up to a 50% total. The bonus resets to 0% if a different enemy is struck.";
            case DatabaseEquipment.UniquePerks.ARMOUR_ReflectProjectiles:
                return "[FFFFFF]Reflective:[-] Enemy ranged attacks have a 50% chance of reflecting off you and striking another enemy.";
            case DatabaseEquipment.UniquePerks.ARMOUR_DamageAttackers:
                return "[FFFFFF]Spiked:[-] Enemy melee attackers are damaged for 25% of your attack strength.";
            case DatabaseEquipment.UniquePerks.ARMOUR_BurningFootprints:
                return "[FFFFFF]Friction burn:[-] While it motion, leaves a short-lived burning trail that damages enemies on contact.";
            case DatabaseEquipment.UniquePerks.ARMOUR_SlowAttackers:
                return "[FFFFFF]Frost Armor:[-] Enemies that attack you from close range have a 20% chance of being slown";
            case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusXP:
                return "[FFFFFF]Boost XP:[-] You and your allies gain 5% more XP. The more allies who have this perk, the higher the bonus--up to 20%!";
            case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusHP:
                return "[FFFFFF]Boost Health:[-] You and your allies gain 5% to your max health. The more allies who have this perk, the higher the bonus--up to 20%!";
            default:
                // Unlisted perks give an empty string here, unlike the "None" from
                // ReturnPerksString.
                return string.Empty;
        }
    }
}
