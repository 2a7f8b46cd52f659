/*
 * Holds the stored data of one piece of equipment on top of the DatabaseItem fields: level, slot,
 * enchantment and perk as ints, plus lists of base and bonus stat mods. SaveToDictionary writes
 * each field into a string-keyed dictionary and turns each stat mod into its own nested
 * dictionary. LoadFromDictionary reads them back after the base class has loaded its part.
 * ToEquipment fills a runtime adv_Equipment from this data and scales weapon stat mods by rarity.
 * IsSameAs compares two records field by field before deferring to the base comparison.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SampleClassLibrary;
using UserBundleItemHolder = adv_UserData.BundleItemHolder;

/*
 * DatabaseItem extension
 * 
 * Created for holding meta data tied directly to each equipment instance
 * 
 */

[System.Serializable()]
public class DatabaseEquipment : DatabaseItem
{
	/// <summary>
	/// Stored as an int in m_EqPerk and cast back to this enum in ToEquipment; MAX_COUNT sits last,
	/// so its value, 16, equals the number of members before it.
	/// </summary>
	public enum UniquePerks
    {
        NONE,
        RANGED_TripleArrows,
        RANGED_SeekerArrow,
        RANGED_SpiritArrows,
        ARMOUR_ReflectProjectiles,
        ARMOUR_DamageAttackers,
        ARMOUR_BurningFootprints,
        ARMOUR_SlowAttackers,
        ARMOUR_AllyBonusXP,
        ARMOUR_AllyBonusHP,
        MELEE_WeakenTargetForAllies,
        MELEE_RegenHPOnPetAttacks,
        MELEE_ExplodeEnemiesOnKill,
        MELEE_MoreEnemiesMoreDamage,
        MELEE_LowHealthMoreDamage,
        MELEE_SameTargetDamageAccumulator,

        MAX_COUNT
    }
	
    /// <summary>
    /// MAX_COUNT sits last, so its value, 20, equals the number of options listed before it.
    /// </summary>
    public enum EnchantmentOptions
    {
        NONE,
        RANDOM_ENCHANTMENT,
        RANDOM_UNIQUE,
        RANDOM_ANY,
        ENCHANT_Health,
        ENCHANT_MeleeDamage,
        ENCHANT_RangedDamage,
        ENCHANT_MeleeSpeed,
        ENCHANT_RangedSpeed,
        ENCHANT_Critical,
        ENCHANT_MoveSpeed,
        ENCHANT_Armour,
        UNIQUE_Health,
        UNIQUE_MeleeDamage,
        UNIQUE_RangedDamage,
        UNIQUE_MeleeSpeed,
        UNIQUE_RangedSpeed,
        UNIQUE_Critical,
        UNIQUE_MoveSpeed,
        UNIQUE_Armour,
        
		MAX_COUNT,
    }

    /// <summary>
    /// Written to both OriginalLevel and m_Level of the runtime item in ToEquipment.
    /// </summary>
    private int m_EqLevel;

    /// <summary>
    /// Both lists start empty rather than null, yet SaveToDictionary still checks for null and
    /// writes an empty array in that case.
    /// </summary>
    private List<DatabaseStatMod> m_BaseStatMods = new List<DatabaseStatMod>();
    private List<DatabaseStatMod> m_BonusStatMods = new List<DatabaseStatMod>();

    /// <summary>
    /// Slot, enchantment and perk are kept as plain ints; slot is cast to EquipmentSlot and perk to
    /// UniquePerks only when a runtime item is built.
    /// </summary>
    private int m_EqSlot;
    private int m_EqEnchantment;
    private int m_EqPerk;

    public DatabaseEquipment()
    {
    }

	/// <summary>
	/// The copy takes level, slot, enchantment, perk and both stat mod lists.
	/// </summary>
	public DatabaseEquipment(DatabaseEquipment other) 
		: base(other)
	{
		this.m_EqLevel = other.m_EqLevel;
		
		this.m_EqSlot = other.m_EqSlot;
		
		this.m_EqEnchantment = other.m_EqEnchantment;
		
		// Fresh list objects are built, so adding or removing entries on the copy leaves the
		// source's lists untouched; a null source list yields an empty list here.
		this.m_BaseStatMods = new List<DatabaseStatMod>();
		if (other.m_BaseStatMods != null)
		{
			foreach (DatabaseStatMod otherBaseMod in other.m_BaseStatMods)
			{
				this.m_BaseStatMods.Add(otherBaseMod);
			}
		}
		
		this.m_BonusStatMods = new List<DatabaseStatMod>();
		if (other.m_BonusStatMods != null)
		{
			foreach (DatabaseStatMod otherBonusMod in other.m_BonusStatMods)
			{
				this.m_BonusStatMods.Add(otherBonusMod);
			}
		}
		
		this.m_EqPerk = other.m_EqPerk;
	}
	
    public override string ToString()
    {
        return "Equipment - {Tag = " + GetItemTag() + ", EqLevel = " + m_EqLevel + "}";
    }

    /// <summary>
    /// eqEnchantment is written with the other equipment fields.
    /// </summary>
    public override Dictionary<string, System.Object> SaveToDictionary()
    {
        // Base fields come first and the keys below go into the same dictionary, so a base key
        // with the same name would be overwritten.
        Dictionary<string, System.Object> jsonDict = base.SaveToDictionary();

        jsonDict["eqLevel"] = m_EqLevel;
        jsonDict["eqSlot"] = m_EqSlot;
        jsonDict["eqEnchantment"] = m_EqEnchantment;
        jsonDict["eqPerk"] = m_EqPerk;

        Dictionary<string, System.Object>[] baseMods;
        // Each stat mod becomes its own nested dictionary in list order; a null list is saved as
        // an empty array, so reloading gives an empty list rather than null.
        if(m_BaseStatMods != null)
        {
            baseMods = new Dictionary<string,object>[m_BaseStatMods.Count];

            for (int index = 0; index < m_BaseStatMods.Count; index++)
            {
                baseMods[index] = m_BaseStatMods[index].SaveToDictionary();
            }
        }
        else
        {
            baseMods = new Dictionary<string, object>[0];
        }

        Dictionary<string, System.Object>[] bonusMods;
        if (m_BonusStatMods != null)
        {
            bonusMods = new Dictionary<string, object>[m_BonusStatMods.Count];

            for (int index = 0; index < m_BonusStatMods.Count; index++)
            {
                bonusMods[index] = m_BonusStatMods[index].SaveToDictionary();
            }
        }
        else
        {
            bonusMods = new Dictionary<string, object>[0];
        }

        jsonDict["baseStatMods"] = baseMods;
        jsonDict["bonusStatMods"] = bonusMods;
        
        return jsonDict;
    }

    public override void LoadFromDictionary(Dictionary<string, System.Object> jsonDict, bool mainThread)
    {
		// Any exception inside is logged and swallowed, so fields read before the failure keep
		// their new values and the later ones keep their old ones.
		try
		{
	        base.LoadFromDictionary(jsonDict, mainThread);

	        // If a key is missing, 0 is used.
	        m_EqLevel = GetValueFromDict(jsonDict, "eqLevel", 0);

	        m_EqSlot = GetValueFromDict(jsonDict, "eqSlot", 0);

	        m_EqEnchantment = GetValueFromDict(jsonDict, "eqEnchantment", 0, false);

            m_EqPerk = GetValueFromDict(jsonDict, "eqPerk", 0);

            // The list is replaced only when the key yields an array; when the key is absent the
            // null default leaves the current list as it was, such as the empty list from the
            // field initializer.
            Dictionary<string, System.Object>[] baseMods = GetValueFromDict<Dictionary<string, System.Object>[]>(jsonDict, "baseStatMods", null, false);
            if (baseMods != null)
            {
                m_BaseStatMods = new List<DatabaseStatMod>();

                for (int index = 0; index < baseMods.Length; index++)
                {
                    DatabaseStatMod baseMod = new DatabaseStatMod();
                    baseMod.LoadFromDictionary(baseMods[index], mainThread);
                    m_BaseStatMods.Add(baseMod);
                }
            }

            Dictionary<string, System.Object>[] bonusMods = GetValueFromDict<Dictionary<string, System.Object>[]>(jsonDict, "bonusStatMods", null, false);
            if (bonusMods != null)
            {
                m_BonusStatMods = new List<DatabaseStatMod>();

                for (int index = 0; index < bonusMods.Length; index++)
                {
                    DatabaseStatMod bonusMod = new DatabaseStatMod();
                    bonusMod.LoadFromDictionary(bonusMods[index], mainThread);
                    m_BonusStatMods.Add(bonusMod);
                }
            }

		}
		catch (Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n"+e.ToString());
		}
    }

    public int GetEQLevel()
    {
        return m_EqLevel;
    }

    public List<DatabaseStatMod> GetBaseStatMods()
    {
        return m_BaseStatMods;
    }

    public List<DatabaseStatMod> GetBonusStatMods()
    {
        return m_BonusStatMods;
    }

    public int GetEQSlot()
    {
        return m_EqSlot;
    }

    public int GetEQEnchantment()
    {
        return m_EqEnchantment;
    }


    public int GetEQPerk() { return m_EqPerk; }
    public void SetEQLevel(int a_EqLevel) 
    { 
        m_EqLevel = a_EqLevel; 
    }

    public void SetEQSlot(int a_EqSlot) 
    { 
        m_EqSlot = a_EqSlot; 
    }

    public void SetEQEnchantment(int a_EqEnchantment) 
    { 
        m_EqEnchantment = a_EqEnchantment; 
    }

    public void SetEQPerk(int a_EqPerk)
    {
        m_EqPerk = a_EqPerk;
    }


    public override adv_Item ToItem()
    {
        // Only logs a warning and hands back whatever the base ToItem builds; ToEquipment is the
        // method that writes the equipment fields onto a runtime item.
        Debug.LogWarning("WARNING: Trying to instantiate an abstract class of type [ adv_Equipment ]. Will return type [ adv_CommonItem ]");
        return base.ToItem();
    }

    /// <summary>
    /// LEGENDARY returns 1.1 whatever the input, so it is the only rarity that can go above 1.0.
    /// </summary>
    protected float ClampStatValueByRarity(float a_CurrentValue, int a_ItemRarity)
    {
        // Maps the input onto the rarity's range as value*(max-min)+min. A COMMON input of 0.5
        // gives 0.5*0.4+0.5 = 0.7, and a RARE input of 1.0 gives 0.9. A rarity not listed keeps
        // min 0 and max 1, so its input comes back unchanged.
        float min = 0;
        float max = 1;

        switch(a_ItemRarity)
        {
            case (int)adv_ItemStructs.Rarity.COMMON:
                {
                    min=0.5f;
                    max=0.9f;

                    break;
                }
            case (int) adv_ItemStructs.Rarity.RARE:
                {
                    min = 0.7f;
                    max=0.9f;

                    break;
                }
            case (int) adv_ItemStructs.Rarity.UNIQUE:
                {
                    min = 0.85f;
                    max = 1.0f;

                    break;
                }
            case (int)adv_ItemStructs.Rarity.LEGENDARY:
                {
                    //Always return the same value for epic items
                    return 1.1f;
                }
            
        }

        a_CurrentValue = a_CurrentValue * (max - min);
        a_CurrentValue = a_CurrentValue + min;

        return a_CurrentValue;
    }

    protected adv_Item ToEquipment(adv_Equipment a_ClassToPopulate)
    {

        // The base populate runs first, so the generic item fields are in place before the
        // equipment fields are written on top.
        ToItem(a_ClassToPopulate);

        a_ClassToPopulate.OriginalLevel = m_EqLevel;

        a_ClassToPopulate.m_Level = m_EqLevel;

        // Both arrays are sized from the lists here and filled in the loops below, one modifier
        // per list entry at the same index.
        a_ClassToPopulate.m_BonusStatMods = new StatModifier[m_BonusStatMods.Count]; //These are populated in the equipment class

        a_ClassToPopulate.m_StatMods = new StatModifier[m_BaseStatMods.Count]; //These are populated in the equipment class

        a_ClassToPopulate.m_Perk = (UniquePerks)m_EqPerk;

        // RARE, UNIQUE and LEGENDARY equipment costs tokens; COMMON leaves m_CostsTokens at whatever
        // ToItem set.
        if (this.GetItemRarity() == (int)adv_ItemStructs.Rarity.RARE ||
            this.GetItemRarity() == (int)adv_ItemStructs.Rarity.LEGENDARY ||
            this.GetItemRarity() == (int)adv_ItemStructs.Rarity.UNIQUE)
        {
            a_ClassToPopulate.m_CostsTokens = true;
        }

        a_ClassToPopulate.m_Slot = (EquipmentSlot)m_EqSlot;

        // Example: if a base mod converts to intensity 4, a RARE weapon ends with 12, while a
        // COMMON weapon or any non-weapon equipment keeps 4.
        for (int i = 0; i < m_BaseStatMods.Count; i++ )
        {
            a_ClassToPopulate.m_StatMods[i] = m_BaseStatMods[i].ToStatModifier();
            if (this is DatabaseWeapon)
            {
                if (this.GetItemRarity() == (int)adv_ItemStructs.Rarity.RARE ||
                    this.GetItemRarity() == (int)adv_ItemStructs.Rarity.LEGENDARY ||
                    this.GetItemRarity() == (int)adv_ItemStructs.Rarity.UNIQUE)
                {
                    // Only weapons get this: base stat intensity is tripled for RARE, UNIQUE and
                    // LEGENDARY, and COMMON is left as it is.
                    a_ClassToPopulate.m_StatMods[i].m_Intensity = a_ClassToPopulate.m_StatMods[i].m_Intensity * 3;
                }
            }
        }

		// Example: if a bonus mod converts to intensity 4, a RARE weapon ends with 12, while a
		// UNIQUE or LEGENDARY weapon keeps 4.
		for (int i=0; i<m_BonusStatMods.Count; i++)
        {
            a_ClassToPopulate.m_BonusStatMods[i] = m_BonusStatMods[i].ToStatModifier();
            if (this is DatabaseWeapon)
            {
                // Bonus stat mods are tripled only for RARE weapons, unlike base mods, where
                // UNIQUE and LEGENDARY are tripled as well.
                if (this.GetItemRarity() == (int)adv_ItemStructs.Rarity.RARE)
                {
                    a_ClassToPopulate.m_BonusStatMods[i].m_Intensity = a_ClassToPopulate.m_BonusStatMods[i].m_Intensity * 3;
                }
            }
        }

        return a_ClassToPopulate;
    }

    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        // A null argument, or one that isn't equipment, fails the 'as' cast and compares unequal.
        DatabaseEquipment other = baseOther as DatabaseEquipment;

        if (other == null)
            return false;

        // IsSameAs compares enchantment along with the other equipment fields.
        if (this.m_EqLevel != other.m_EqLevel)
            return false;
        if (this.m_EqSlot != other.m_EqSlot)
            return false;
        if (this.m_EqEnchantment != other.m_EqEnchantment)
            return false;
        if (this.m_EqPerk != other.m_EqPerk)
            return false;
        if (SameStatMods(m_BaseStatMods, other.m_BaseStatMods) == false)
            return false;
        if (SameStatMods(m_BonusStatMods, other.m_BonusStatMods) == false)
            return false;

        // The base comparison runs only after every equipment field and both stat mod lists have
        // matched.
        return base.IsSameAs(baseOther);
    }

    /// <summary>
    /// Only the counts and the stat tag at each index are compared. Order therefore matters, and
    /// two lists with the same tags in the same order count as equal even if other mod values
    /// differ.
    /// </summary>
    private bool SameStatMods(List<DatabaseStatMod> a_StatMods, List<DatabaseStatMod> a_OtherStatMods)
    {
        if (a_StatMods.Count != a_OtherStatMods.Count)
            return false;
        for (int i = 0; i < a_StatMods.Count; i++)
        {
            if (a_StatMods[i].GetStatTag() != a_OtherStatMods[i].GetStatTag())
                return false;
        }
        return true;
    }
	
	/* 
	 * previous builds had a bug where they would not give the ranged weapons
	 * their apporpriate 'RangedWeapon' EquipmentSlot. 
	 * 
	 * This fixes that.
	 */
    public void FixRangedWeaponSlot()
	{
		// Only bows and crossbows are moved to RANGED_WEAPON; other weapon types and non-weapon
		// equipment keep their slot, and running it again changes nothing.
		if (this is DatabaseWeapon)
		{
			DatabaseWeapon weaponThis = this as DatabaseWeapon;
			int weaponType = weaponThis.GetWeaponType();
			if (weaponType == (int) WeaponClass.BOW
				|| weaponType == (int) WeaponClass.CROSSBOW)
			{
				this.SetEQSlot((int) EquipmentSlot.RANGED_WEAPON);
			}                                                                               
		}
	}
	
}
