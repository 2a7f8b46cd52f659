using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class holds information about weapons
/// </summary>
[System.Serializable]
public class DatabaseWeapon : DatabaseEquipment
{
    /// <summary>
    /// The weapon json tag
    /// </summary>
    public const string WEAPON_JSON_TAG = "IsWeapon";
    
    /// <summary>
    /// The weapon type
    /// </summary>
    private int m_WeaponType;

    /// <summary>
    /// The base damage for the weapon
    /// </summary>
    private float m_BaseDamage;

    /// <summary>
    /// The attack speed of the weapon
    /// </summary>
    private float m_AttackSpeed;

    /// <summary>
    /// The weapon's damage spread (basically +/- its base damage) between this and negative this
    /// </summary>
    private float m_WeaponDmgSpread;

    /// <summary>
    /// The weapon's critical hit chance
    /// </summary>
    private float m_WeaponCritChance;

    /// <summary>
    /// The weapon asset tag that holds the weapon asset
    /// </summary>
    private DatabaseWeaponAsset m_ModularAsset;

    /// <summary>
    /// The 3D weapon asset tag 
    /// </summary>
    private string m_WeaponAssetTag3D = string.Empty;

    /// <summary>
    /// The 2D weapon asset tag 
    /// </summary>
    private string m_WeaponAssetTag2D = string.Empty;

    /// <summary>
    /// Shape shifted weapon asset tag
    /// </summary>
    private string m_ModWeaponAssetTag = string.Empty;

    /// <summary>
    /// The weapon swing sounds.
    /// </summary>
    private string[] m_WeaponSwingSounds = new string[0];

    /// <summary>
    /// The weapon hit sounds.
    /// </summary>
    private string[] m_WeaponHitSounds = new string[0];

    public DatabaseWeapon()
    {
    }

    public DatabaseWeapon(DatabaseWeapon other)
        : base(other)
    {
        m_WeaponType = other.m_WeaponType;
        m_WeaponDmgSpread = other.m_WeaponDmgSpread;
        m_AttackSpeed = other.m_AttackSpeed;
        m_BaseDamage = other.m_BaseDamage;
        m_WeaponCritChance = other.m_WeaponCritChance;
        m_ModularAsset = other.m_ModularAsset;
        m_WeaponSwingSounds = other.m_WeaponSwingSounds;
        m_WeaponHitSounds = other.m_WeaponHitSounds;
    }

    /// <summary>
    /// Override for ToString
    /// </summary>
    public override string ToString()
    {
        // This text is also used in the load warning, so it must not depend on fields that may be
        // half loaded.
        return "Weapon - {Tag = " + GetItemTag() + ", Type = " + m_WeaponType + ", DmgSpread = " + m_WeaponDmgSpread + "}";
    }

    /// <summary>
    /// Saves to dictionary.
    /// </summary>
    /// <returns><see cref="System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;"/>.</returns>
    public override Dictionary<string, object> SaveToDictionary()
    {
        // Get base class stats
        Dictionary<string, object> kDict = base.SaveToDictionary();

        // This flag marks the dictionary as a weapon when it is read back.
        kDict[WEAPON_JSON_TAG] = true;
        kDict["weaponType"] = m_WeaponType;
        kDict["weaponDmgSpread"] = m_WeaponDmgSpread;
        kDict["weaponBaseDmg"] = m_BaseDamage;
        kDict["weaponAtkSpeed"] = m_AttackSpeed;
        kDict["weaponCritChance"] = m_WeaponCritChance;
        // With no modular asset the key is left out, and loading then sets the asset back to null.
        if (m_ModularAsset != null)
            kDict["modularWeaponAssetDict"] = m_ModularAsset.SaveToDictionary();

        kDict["weaponSwingSounds"] = m_WeaponSwingSounds;
        kDict["weaponHitSounds"] = m_WeaponHitSounds;

        return kDict;
    }

    /// <summary>
    /// Loads from dictionary.
    /// </summary>
    /// <param name="jsonDict">The <see cref="System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;"/> to load values form</param>
    /// <param name="mainThread">If set to <c>true</c> main thread.</param>
    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            // The base fields load first. If anything throws, the fields read before it keep their
            // new values and the rest keep their old ones.
            base.LoadFromDictionary(jsonDict, mainThread);
            m_WeaponType = GetValueFromDict(jsonDict, "weaponType", 0, true);
            m_WeaponDmgSpread = GetFloatValueFromDict(jsonDict, "weaponDmgSpread", 0.0f, true);
            m_BaseDamage = GetFloatValueFromDict(jsonDict, "weaponBaseDmg", 0.0f, true);
            m_AttackSpeed = GetFloatValueFromDict(jsonDict, "weaponAtkSpeed", 0.0f, true);
            m_WeaponCritChance = GetFloatValueFromDict(jsonDict, "weaponCritChance", 0.0f, true);

            // A missing sound list loads as an empty array rather than null, so length checks stay
            // valid.
            m_WeaponSwingSounds = GetValueFromDict(jsonDict, "weaponSwingSounds", new string[]{}, false);
            m_WeaponHitSounds = GetValueFromDict(jsonDict, "weaponHitSounds", new string[]{}, false);

            Dictionary<string, object> kModularAssetDict = GetValueFromDict<Dictionary<string, object>>(jsonDict, "modularWeaponAssetDict", null, false);
            if (kModularAssetDict != null)
            {
                m_ModularAsset = new DatabaseWeaponAsset();
                m_ModularAsset.LoadFromDictionary(kModularAssetDict, mainThread);
            }
            else
            {
                m_ModularAsset = null;
            }
        }
        catch(Exception kException)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + kException);
        }
    }

    /// <summary>
    /// Returns the weapon type
    /// </summary>
    public int GetWeaponType()
    {
        return m_WeaponType;
    }

    /// <summary>
    /// Returns the weapon damage spread. This defines the weapon damage range between
    /// this and negative this
    /// </summary>
    public float GetWeaponDmgSpread()
    {
        return m_WeaponDmgSpread;
    }

    /// <summary>
    /// Returns the weapon base damage 
    /// </summary>
    public float GetBaseDamage()
    {
        return m_BaseDamage;
    }

    /// <summary>
    /// Returns the weapon attack speed
    /// </summary>
    public float GetAttackSpeed()
    {
        return m_AttackSpeed;
    }

    /// <summary>
    /// Returns the weapon crit chance
    /// </summary>
    public float GetWeaponCritChance()
    {
        return m_WeaponCritChance;
    }

    /// <summary>
    /// Returns the modular weapon asset
    /// </summary>
    public DatabaseWeaponAsset GetModularWeaponAsset()
    {
        return m_ModularAsset;
    }
    
    /// <summary>
    /// Gets the item swing sounds.
    /// </summary>
    /// <returns>The weapon swing sounds.</returns>
    public string[] GetWeaponSwingSounds()
    {
        return m_WeaponSwingSounds;
    }

    /// <summary>
    /// Gets the weapon hit sounds.
    /// </summary>
    /// <returns>The weapon hit sounds.</returns>
    public string[] GetWeaponHitSounds()
    {
        return m_WeaponHitSounds;
    }

    /// <summary>
    /// Sets the weapon type
    /// </summary>
    public void SetWeaponType(int a_WeaponType)
    {
        m_WeaponType = a_WeaponType;
    }

    /// <summary>
    /// Sets the weapon damage spread
    /// </summary>
    public void SetWeaponDmgSpread(float a_WeaponDmgSpread)
    {
        m_WeaponDmgSpread = a_WeaponDmgSpread;
    }

    /// <summary>
    /// Sets the base damage
    /// </summary>
    public void SetBaseDamage(float a_BaseDmg)
    {
        m_BaseDamage = a_BaseDmg;
    }

    /// <summary>
    /// Sets the attack speed
    /// </summary>
    public void SetAttackSpeed(float a_AttackSpeed)
    {
        m_AttackSpeed = a_AttackSpeed;
    }

    /// <summary>
    /// Sets the weapon crit chance
    /// </summary>
    public void SetWeaponCritChance(float a_WeaponCritChance)
    {
        m_WeaponCritChance = a_WeaponCritChance;
    }

    /// <summary>
    /// Sets the modular weapon asset
    /// </summary>
    public void SetModularWeaponAsset(DatabaseWeaponAsset a_dbwa)
    {
        m_ModularAsset = a_dbwa;
    }
    
    /// <summary>
    /// Sets the weapon swing sounds
    /// </summary>
    public void SetWeaponSwingSounds(string[] a_SwingSounds)
    {
        m_WeaponSwingSounds = a_SwingSounds;
    }

    /// <summary>
    /// Sets the weapon hit sounds
    /// </summary>
    public void SetWeaponHitSounds(string[] a_HitSounds)
    {
        m_WeaponHitSounds = a_HitSounds;
    }

    /// <summary>
    /// Returns the asset name to use based upon the item
    /// </summary>
    private string Get2DAssetName()
    {
        // Modular head icons are used for any rarity other than UNIQUE, which uses them only below
        // equipment level 40 and outside slot 7. Every other case falls through to the plain 2D
        // asset tag.
        if (GetItemRarity() != (int)adv_ItemStructs.Rarity.UNIQUE || (GetItemRarity() == (int)adv_ItemStructs.Rarity.UNIQUE && GetEQLevel() < 40 && GetEQSlot() != 7))
        {
            // Only override with modular head icon in this case
            if (m_ModularAsset != null)
            {
                // Default value
                string sHeadAsset = "01";

                // The first component whose tag contains "head" decides the icon. This also
                // matches "heads_left" and "heads_right", so list order picks between them.
                List<DatabaseWeaponComponent> kComponents = m_ModularAsset.GetWeaponComponents();
                foreach(DatabaseWeaponComponent kComponent in kComponents)
                {
                    if (kComponent.GetComponentTag().Contains("head"))
                    {
                        string[] splitArray = kComponent.GetDatabase3DAsset().Get3DAssetTag().Split(new char[] { '_' }); 
                        // Takes the last two characters of the 3D asset tag before its first
                        // underscore. Example: "AxeHead07_LOD" splits to "AxeHead07", giving "07"
                        // and an icon name of "Icon_" + type + "07".
                        sHeadAsset = splitArray[0].Substring(splitArray[0].Length - 2);

                        break;
                    }
                }

                // Without a head component the name keeps the default "01" suffix.
                return "Icon_" + ((WeaponClassFormattedString) m_WeaponType) + sHeadAsset;
            }
        }
        
        return Get2DAssetTag();
    }

    public override adv_ItemStructs.ItemType GetAdvItemType()
    {
        return adv_ItemStructs.ItemType.WEAPON;
    }

    public override adv_Item ToItem()
    {
        adv_Weapon weapon = new adv_Weapon();
        ToEquipment(weapon);

        weapon.m_Type = GetAdvItemType();
        weapon.m_WeaponType = (WeaponClass) m_WeaponType;

        // Bows and crossbows always go to the secondary slot and every other weapon to the primary
        // slot, whatever slot the base equipment data set.
        weapon.m_Slot = (weapon.m_WeaponType == WeaponClass.BOW || weapon.m_WeaponType == WeaponClass.CROSSBOW) ? EquipmentSlot.RANGED_WEAPON : EquipmentSlot.WEAPON; // Weapon types should always override any equipment slot

        // Spread, speed and crit are limited by rarity when turned into an item. Base damage is
        // not copied here.
        weapon.m_DamageSpread = ClampStatValueByRarity(m_WeaponDmgSpread, GetItemRarity());
        weapon.m_SpeedFactor = ClampStatValueByRarity(m_AttackSpeed, GetItemRarity());
        weapon.m_CritFactor = ClampStatValueByRarity(m_WeaponCritChance, GetItemRarity());
        // The same name from Get2DAssetName picks the asset bundle in
        // GetAllRequiredAssetBundleTags, so the icon path and the bundle list stay matched.
        weapon.m_2DDataID = "2D-Assets/Weapons/PNG/" + Get2DAssetName();
        weapon.m_WeaponModularAsset = m_ModularAsset;

        return weapon;
    }

    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseWeapon other = baseOther as DatabaseWeapon;

        if (other == null)
            return false;

        // Floats are compared exactly, so values that differ only by rounding count as different.
        if (m_WeaponType != other.m_WeaponType)
            return false;
        if (m_WeaponDmgSpread != other.m_WeaponDmgSpread)
            return false;
        if (m_BaseDamage != other.m_BaseDamage)
            return false;
        if (m_AttackSpeed != other.m_AttackSpeed)
            return false;
        if (m_WeaponCritChance != other.m_WeaponCritChance)
            return false;
        if (m_ModWeaponAssetTag != other.m_ModWeaponAssetTag)
            return false;

        // Sound arrays are compared in order, so the same names in another order are not equal.
        if ( m_WeaponSwingSounds.Length != other.m_WeaponSwingSounds.Length )
            return false;

        for (int i = 0; i < m_WeaponSwingSounds.Length; ++i )
        {
            if ( m_WeaponSwingSounds[i] != other.m_WeaponSwingSounds[i] )
                return false;
        }

        if ( m_WeaponHitSounds.Length != other.m_WeaponHitSounds.Length )
            return false;

        for ( int i = 0; i < m_WeaponHitSounds.Length; ++i )
        {
            if ( m_WeaponHitSounds[i] != other.m_WeaponHitSounds[i] )
                return false;
        }

        // The base comparison runs last, after every weapon field has matched.
        return base.IsSameAs(baseOther);
    }

    public override List<string> GetAllRequiredAssetBundleTags()
    {
        List<string> kAssetBundleList = base.GetAllRequiredAssetBundleTags();

        // No bundle tag is added when no 2D asset is registered under that name.
        Database2DAsset aTwoDAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase2DAsset(Get2DAssetName());
        if ( aTwoDAsset != null )
        {
            kAssetBundleList.Add(aTwoDAsset.GetBelongsToAssetBundleTag());
        }

        return kAssetBundleList;
    }
}
