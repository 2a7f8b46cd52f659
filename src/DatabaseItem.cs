/*
 * Defines a serializable item record that is saved to and loaded from string-keyed dictionaries,
 * compared field by field, and converted into runtime game objects. The saved data is plain tags
 * and numbers. The 2D and 3D asset objects are filled in only by FullyPopulateData, which looks
 * the tags up in a SpiritAnimalsDatabaseData, so the asset getters and bundle-tag collection
 * depend on that lookup having run. Display names come from a temporary name, a translated i18n
 * tag or the raw tag, in that order. ToItem copies the record into an adv_Item, swapping asset
 * tags for asset paths while the shared database is open. GetLootInfo builds a drop summary from
 * that conversion.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// DatabaseItem
/// 
/// Database availible... YEAH.
/// </summary>
/// 


[System.Serializable]
public class DatabaseItem : DatabaseBaseObject
{
    // ============================================================================================================
    // |                                                                                                          |
    // | DatabaseItem                                                                                             |
    // | Core Variables                                                                                           |
    // | Make sure you add new stuff in the required section, the copy constructor, save to dictionary, etc.      |
    // |                                                                                                          |
    // ============================================================================================================
    private string m_ItemTag                    = string.Empty;
    /// <summary>
    /// Per-instance display name. When it is non-empty it takes precedence over the translated
    /// singular name in GetSingularName. It is saved, loaded, copied and compared like the other
    /// core fields.
    /// </summary>
    private string m_TempItemName               = string.Empty;
    private int m_ItemValue                     = 0;
    private float m_ItemWeight                  = 0.0f;
    private int m_ItemDurability                = 0;
    private int m_ItemStacksIn                  = 0;
    private bool m_ItemUsable                   = false;
    private bool m_ItemDroppable                = true;
    private bool m_ItemDestroyOnUse             = false;
    /// <summary>
    /// Kept as an int but cast to adv_ItemStructs.Rarity in ToItem and GetLootInfo, so stored
    /// values are read as that enum's underlying numbers.
    /// </summary>
    private int m_ItemRarity                    = 0;
    /// <summary>
    /// Lookup key into the database's 2D assets. FullyPopulateData resolves it into m_2DAsset.
    /// ToItem may put an asset path on the converted item, but this field always keeps the tag.
    /// </summary>
    private string m_2DAssetTag                 = string.Empty;
    private string m_3DAssetTag                 = string.Empty;
    /// <summary>
    /// These i18n keys go to I18nManager.GetTranslatedString. An empty singular or plural key makes
    /// the name getters fall back instead of translating.
    /// </summary>
    private string m_ItemNameSingularI18nTag    = string.Empty;
    private string m_ItemNamePluralI18nTag      = string.Empty;
    private string m_ItemDescriptionI18nTag     = string.Empty;

    // ============================================================================================================
    // |                                                                                                          |
    // | Other Variables                                                                                          |
    // |                                                                                                          |
    // ============================================================================================================
    private Database2DAsset m_2DAsset = null;
    private Database3DAsset m_3DAsset = null;

	
	// Constructors / Destructors
    // ==========================
    public DatabaseItem() {}

    /// <summary>
    /// Copies every saved core field after the base copy, but leaves the resolved 2D and 3D asset
    /// references at null. A copy therefore needs FullyPopulateData before Get2DAsset or Get3DAsset
    /// return anything. A new core field has to be added here, in SaveToDictionary, in
    /// LoadFromDictionary and in IsSameAs to survive copying, saving and comparison.
    /// </summary>
    public DatabaseItem(DatabaseItem other) : base(other)
    {
        this.m_ItemTag = other.m_ItemTag;
        this.m_ItemValue = other.m_ItemValue;
        this.m_ItemWeight = other.m_ItemWeight;
        this.m_ItemDurability = other.m_ItemDurability;
        this.m_ItemStacksIn = other.m_ItemStacksIn;
        this.m_ItemUsable = other.m_ItemUsable;
        this.m_ItemDroppable = other.m_ItemDroppable;
        this.m_ItemDestroyOnUse = other.m_ItemDestroyOnUse;
        this.m_ItemRarity = other.m_ItemRarity;
        this.m_2DAssetTag = other.m_2DAssetTag;
        this.m_3DAssetTag = other.m_3DAssetTag;
        this.m_ItemNameSingularI18nTag = other.m_ItemNameSingularI18nTag;
        this.m_ItemNamePluralI18nTag = other.m_ItemNamePluralI18nTag;
        this.m_ItemDescriptionI18nTag = other.m_ItemDescriptionI18nTag;
        this.m_TempItemName = other.m_TempItemName;
    }

    /// <summary>
    /// Value comparison. It returns false for null or for an object that is not a DatabaseItem. It
    /// then checks each saved field, including the temporary name, and finally defers to the base
    /// class for its own fields. Weight uses exact float equality, so 1.0f and 1.0000001f count as
    /// different. The resolved asset objects play no part.
    /// </summary>
    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseItem other = baseOther as DatabaseItem;
        if(other == null)
            return false;

        if(this.m_ItemTag != other.m_ItemTag)
            return false;
        if(this.m_TempItemName != other.m_TempItemName)
            return false;
        if(this.m_ItemValue != other.m_ItemValue)
            return false;
        if(this.m_ItemWeight != other.m_ItemWeight)
            return false;
        if(this.m_ItemDurability != other.m_ItemDurability)
            return false;
        if(this.m_ItemStacksIn != other.m_ItemStacksIn)
            return false;
        if(this.m_ItemUsable != other.m_ItemUsable)
            return false;
        if(this.m_ItemDroppable != other.m_ItemDroppable)
            return false;
        if(this.m_ItemDestroyOnUse != other.m_ItemDestroyOnUse)
            return false;
        if(this.m_ItemRarity != other.m_ItemRarity)
            return false;
        if(this.m_2DAssetTag != other.m_2DAssetTag)
            return false;
        if(this.m_3DAssetTag != other.m_3DAssetTag)
            return false;
        if(this.m_ItemNameSingularI18nTag != other.m_ItemNameSingularI18nTag)
            return false;
        if(this.m_ItemNamePluralI18nTag != other.m_ItemNamePluralI18nTag)
            return false;
        if(this.m_ItemDescriptionI18nTag != other.m_ItemDescriptionI18nTag)
            return false;

        return base.IsSameAs(baseOther);
    }


	// Behavior
	// ========
    public override string ToString()
    {
        // Concatenation turns a null tag into empty text rather than throwing. LoadFromDictionary
        // calls this in its warning even after a load has failed partway.
        return "Item - {Tag = " + this.m_ItemTag + ", Value = " + this.m_ItemValue + ", 2D Asset = " + this.m_2DAssetTag + ", 3D Asset = " + this.m_3DAssetTag + "}";
    }


	// Public Methods
	// ==============
    // Tempzone:  Things Get Done Here~
    public void SetItemName( string a_TempName )
    {
        // A name set here overrides the translated singular name. Passing null or an empty string
        // restores the fallback chain in GetSingularName.
        this.m_TempItemName = a_TempName;
    }

    public string GetItemName()
    {
        return this.m_TempItemName;
    }

    /// <summary>
    /// Null until FullyPopulateData resolves m_2DAssetTag, or until Set2DAsset assigns an object
    /// directly.
    /// </summary>
    public Database2DAsset Get2DAsset()
    {
        return m_2DAsset;
    }

    public Database3DAsset Get3DAsset()
    {
        return m_3DAsset;
    }

    /// <summary>
    /// Replaces only the object reference; m_2DAssetTag is not changed. The next FullyPopulateData
    /// overwrites this with whatever the tag resolves to.
    /// </summary>
    public void Set2DAsset(Database2DAsset a_2DAsset)
    {
        m_2DAsset = a_2DAsset;
    }

    /// <summary>
    /// Same as Set2DAsset: the tag is untouched, so a later FullyPopulateData replaces this
    /// reference.
    /// </summary>
    public void Set3DAsset(Database3DAsset a_3DAsset)
    {
        m_3DAsset = a_3DAsset;
    }

    /// <summary>
    /// Get the singular name of an item.  First option is the temp name is on
    /// the database item, which is usually filled in if the item should apear
    /// as [name]_EQUIPPED (instead of like "Sword_3" or something).
    /// </summary>
    public virtual string GetSingularName()
    {
        // Example of the fallback order: temp name "Blade" returns "Blade". With no temp name and
        // singular key "ITEM_BLADE", the translation of that key is returned. With both empty, the
        // raw item tag is returned, which may itself be empty.
        if( !string.IsNullOrEmpty(m_TempItemName) )
        {
            return m_TempItemName;
        }
        else if( !string.IsNullOrEmpty(m_ItemNameSingularI18nTag) )
        {
            return I18nManager.GetTranslatedString(m_ItemNameSingularI18nTag);
        }
        else
        {
            return m_ItemTag;
        }
    }

    public string GetPluralName()
    {
        // A translated plural key wins. Otherwise the plural is built from GetSingularName's
        // result, so a temp name also shapes the fallback plural.
        if( !string.IsNullOrEmpty(m_ItemNamePluralI18nTag) )
        {
            return I18nManager.GetTranslatedString(m_ItemNamePluralI18nTag);
        }
        else
        {
            return Helper.GetPluralString( GetSingularName() );
        }
    }

    public string GetItemDescription()
    {
        // Unlike the name getters, this has no emptiness check: an empty description key is passed
        // to the translator as is.
        return I18nManager.GetTranslatedString(m_ItemDescriptionI18nTag);
    }

    /// <summary>
    /// Save To Dictionary must save a descendant of DatabaseBaseObject in a manner
    /// that is unique enough that the same data can be loaded back again via an api call
    /// of "LoadFromDictionary"
    /// </summary>
    public override Dictionary<string, object> SaveToDictionary()
    {
        // Starts from the base class's dictionary, so base keys are kept and the item keys are
        // added to the same object. Each key string must match the one read in LoadFromDictionary.
        // Only the asset tags are written, never the resolved asset objects.
        Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["itemTag"] = m_ItemTag;
        baseDict["itemValue"] = m_ItemValue;
        baseDict["itemWeight"] = m_ItemWeight;
        baseDict["itemDurability"] = m_ItemDurability;
        baseDict["itemStacksIn"] = m_ItemStacksIn;
        baseDict["itemUsable"] = m_ItemUsable;
        baseDict["itemDroppable"] = m_ItemDroppable;
        baseDict["destroyOnUse"] = m_ItemDestroyOnUse;
        baseDict["rarity"] = m_ItemRarity;
        baseDict["asset2D"] = m_2DAssetTag;
        baseDict["asset3D"] = m_3DAssetTag;
        baseDict["itemNameSingularTag"] = m_ItemNameSingularI18nTag;
        baseDict["itemNamePluralTag"] = m_ItemNamePluralI18nTag;
        baseDict["itemDescriptionTag"] = m_ItemDescriptionI18nTag;
        baseDict["tempItemName"] = m_TempItemName;

        return baseDict;
    }

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            // Base fields load first. An exception at any point skips the remaining assignments,
            // leaving those fields with their previous values. The exception is logged as a
            // warning instead of propagating to the caller.
            base.LoadFromDictionary(jsonDict, mainThread);

            // Each read uses the key SaveToDictionary writes and supplies the value to use when
            // that key is absent.
            m_ItemTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "itemTag", string.Empty, true);
            m_ItemValue = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "itemValue", 0, true);
            // Weight goes through the float-specific reader, while the other numbers use the
            // generic reader.
            m_ItemWeight = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "itemWeight", 0.0f, true);
            m_ItemDurability = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "itemDurability", 0, true);
            m_ItemStacksIn = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "itemStacksIn", 0, true);
            m_ItemUsable = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "itemUsable", false, true);
            m_ItemDroppable = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "itemDroppable", false, true);
            m_ItemDestroyOnUse = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "destroyOnUse", false, true);
            m_ItemRarity = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "rarity", 0, true);
            m_2DAssetTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "asset2D", string.Empty, true);
            m_3DAssetTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "asset3D", string.Empty, false);
            m_ItemNameSingularI18nTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "itemNameSingularTag", string.Empty, true);
            m_ItemNamePluralI18nTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "itemNamePluralTag", string.Empty, true);
            m_ItemDescriptionI18nTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "itemDescriptionTag", string.Empty, true);
            m_TempItemName = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "tempItemName", string.Empty, false);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }


    // Getters
    // =======
    public string GetItemTag()
    {
        return this.m_ItemTag;
    }
    public int GetItemValue()
    {
        return this.m_ItemValue;
    }
    public float GetItemWeight()
    {
        return this.m_ItemWeight;
    }
    public int GetItemDurability()
    {
        return this.m_ItemDurability;
    }
    public int GetItemStacksIn()
    {
        return this.m_ItemStacksIn;
    }
    public bool GetItemUsable()
    {
        return this.m_ItemUsable;
    }
    public bool GetItemDroppable()
    {
        return this.m_ItemDroppable;
    }
    public bool GetItemDestroyOnUse()
    {
        return this.m_ItemDestroyOnUse;
    }
    public int GetItemRarity()
    {
        return this.m_ItemRarity;
    }
    public string Get2DAssetTag()
    {
        return this.m_2DAssetTag;
    }
    public string Get3DAssetTag()
    {
        return this.m_3DAssetTag;
    }
    public string GetItemNameSingularI18nTag()
    {
        return this.m_ItemNameSingularI18nTag;
    }
    public string GetItemNamePluralI18nTag()
    {
        return this.m_ItemNamePluralI18nTag;
    }
    public string GetItemDescriptionI18nTag()
    {
        return this.m_ItemDescriptionI18nTag;
    }


    // Setters
    // =======
    public void SetItemTag(string a_ItemTag)
    {
        this.m_ItemTag = a_ItemTag;
    }
    public void SetItemValue(int a_ItemValue)
    {
        this.m_ItemValue = a_ItemValue;
    }
    public void SetItemWeight(float a_ItemWeight)
    {
        this.m_ItemWeight = a_ItemWeight;
    }
    public void SetItemDurability(int a_Durability)
    {
        this.m_ItemDurability = a_Durability;
    }
    public void SetItemStacksIn(int a_StacksIn)
    {
        this.m_ItemStacksIn = a_StacksIn;
    }
    public void SetItemUsable(bool a_Usable)
    {
        this.m_ItemUsable = a_Usable;
    }
    public void SetItemDroppable(bool a_Droppable)
    {
        this.m_ItemDroppable = a_Droppable;
    }
    public void SetItemDestroyOnUse(bool a_DestroyOnUse)
    {
        this.m_ItemDestroyOnUse = a_DestroyOnUse;
    }
    public void SetItemRarity(int a_ItemRarity)
    {
        this.m_ItemRarity = a_ItemRarity;
    }
    public void Set2DAssetTag(string a_2DAssetTag)
    {
        // Only the tag changes. m_2DAsset keeps its previously resolved object until
        // FullyPopulateData runs again.
        this.m_2DAssetTag = a_2DAssetTag;
    }
    public void Set3DAssetTag(string a_3DAssetTag)
    {
        // As with the 2D tag, m_3DAsset is not re-resolved here.
        this.m_3DAssetTag = a_3DAssetTag;
    }
    public void SetItemNameSingularI18nTag(string a_Tag)
    {
        this.m_ItemNameSingularI18nTag = a_Tag;
    }
    public void SetItemNamePluralI18nTag(string a_Tag)
    {
        this.m_ItemNamePluralI18nTag = a_Tag;
    }
    public void SetItemDescriptionI18nTag(string a_Tag)
    {
        this.m_ItemDescriptionI18nTag = a_Tag;
    }


    // Add any required actions here
    // =============================
    public void OnItemNameSingularTagSelected(string newTag, object a_Reference)
    {
        // Tag-picker callback: stores the chosen tag as the singular i18n key. Only newTag affects
        // state.
        m_ItemNameSingularI18nTag = newTag;
    }

    public void OnItemNamePluralTagSelected(string newTag, object a_Reference)
    {
        m_ItemNamePluralI18nTag = newTag;
    }

    public void OnItemDescriptionTagSelected(string newTag, object a_Reference)
    {
        m_ItemDescriptionI18nTag = newTag;
    }

    /// <summary>
    /// Gets all required asset bundle tags.
    /// </summary>
    /// <returns>The all required asset bundle tags.</returns>
    public override List<string> GetAllRequiredAssetBundleTags()
    {
        // Resolves assets against the shared static database before reading them, so this call
        // also overwrites m_2DAsset and m_3DAsset. The base class's tags then form the start of
        // the returned list.
        FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
        List<string> rtn = base.GetAllRequiredAssetBundleTags();
		
		if( m_2DAsset != null )
        {
			string bundleTag2D = m_2DAsset.GetBelongsToAssetBundleTag();
			// A 2D bundle tag equal to this one constant is left out. Every other 2D bundle tag is
			// added without a duplicate check, so a tag can appear twice if both assets share a
			// bundle or the base list already holds it.
			if( bundleTag2D != "BASE_AMAYA_ENEMIES" )
			{
				rtn.Add( bundleTag2D );
			}
		}
		else
		{
			// A missing asset is logged and skipped rather than aborting, so the list can come
			// back shorter.
			Debug.LogError( "Item does not have a populated 2D asset! Cant get asset bundle tag!" );
		}
		
        if( m_3DAsset != null )
        {
            // The 3D bundle tag is added with no exclusion, unlike the 2D tag.
            rtn.Add( m_3DAsset.GetBelongsToAssetBundleTag() );
        }
        else
        {
            Debug.LogError( "Item does not have a populated 3D asset! Cant get asset bundle tag!" );
        }

        return rtn;
    }

    /// <summary>
    /// Sees to it that all of an Item's data is filled by referencing the
    /// databases available here...
    /// </summary>
    public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
    {
        // Base data resolves first, then each asset tag is looked up. The null checks skip
        // recursion when a lookup returns nothing, leaving that field null. Found assets are
        // populated recursively so that their own references resolve too.
        base.FullyPopulateData(a_Database);
        m_2DAsset = a_Database.GetDatabase2DAsset( m_2DAssetTag );
        if( m_2DAsset != null )
        {
            m_2DAsset.FullyPopulateData(a_Database);
        }
        m_3DAsset = a_Database.GetDatabase3DAsset( m_3DAssetTag );
        if( m_3DAsset != null )
        {
            m_3DAsset.FullyPopulateData(a_Database);
        }
    }

    /// <summary>
    /// The adv_Item type this database item converts into.
    /// </summary>
    public virtual adv_ItemStructs.ItemType GetAdvItemType()
    {
        // Base items report COMMON. Subclasses override this to choose the type that ToItem(null)
        // sets on a newly created adv_CommonItem.
        return adv_ItemStructs.ItemType.COMMON;
    }

    /// <summary>
    /// Converts a database item into an adv_Item, omg!
    /// </summary>
    public virtual adv_Item ToItem()
    {
        // Passing null makes the protected overload create a fresh adv_CommonItem. Subclasses can
        // instead pass their own adv_Item subtype to have these shared fields filled in.
        return ToItem(null);
    }

    /// <summary>
    /// Converts a database item into an adv_Item, omg!
    /// </summary>
    protected adv_Item ToItem(adv_Item a_ClassToPopulate)
    {
        // Only a freshly created object gets its type here. A caller-supplied object keeps
        // whatever m_Type it already had.
        if( a_ClassToPopulate == null )
        {
            a_ClassToPopulate = new adv_CommonItem();
            a_ClassToPopulate.m_Type = GetAdvItemType();
        }

        // Copies the display name as it is at call time, so a later temp name or language change
        // does not update an item already converted.
        a_ClassToPopulate.m_Name = GetSingularName();
        a_ClassToPopulate.m_ItemTag = GetItemTag();
        a_ClassToPopulate.m_Usable = GetItemUsable();
        a_ClassToPopulate.m_StacksIn = GetItemStacksIn();
        a_ClassToPopulate.m_ItemValue = GetItemValue();
        a_ClassToPopulate.m_DestroyOnUse = GetItemDestroyOnUse();
        // The stored int is cast straight to the enum; for example, rarity 2 becomes the Rarity
        // member whose underlying value is 2.
        a_ClassToPopulate.m_Rarity = (adv_ItemStructs.Rarity)GetItemRarity();
        a_ClassToPopulate.m_Droppable = GetItemDroppable();
        a_ClassToPopulate.m_Weight = GetItemWeight();
        // Runtime state starts fresh, independent of the record: an empty stack here and current
        // durability 1 further down.
        a_ClassToPopulate.m_CurrentStack = 0;
        a_ClassToPopulate.m_Description = GetItemDescription();
        a_ClassToPopulate.m_2DDataID = Get2DAssetTag();
        a_ClassToPopulate.m_3DDataID = Get3DAssetTag();

        // Asset IDs start as tags. They are swapped for asset paths only when the shared database
        // is open and the tag resolves. For example, a 2D tag with no match stays a tag in
        // m_2DDataID, while a matching 3D tag becomes that asset's 3D path. The lookups use the
        // static database rather than m_2DAsset and m_3DAsset, so they work without
        // FullyPopulateData.
        if( DatabaseManagerSpiritAnimals.IsDatabaseOpen() )
        {
            Database2DAsset a_fullAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase2DAsset(a_ClassToPopulate.m_2DDataID);
            Database3DAsset a_3DAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase3DAsset(a_ClassToPopulate.m_3DDataID);
            if( a_fullAsset != null )
            {
                a_ClassToPopulate.m_2DDataID = a_fullAsset.Get2DAssetPath();
            }
            if( a_3DAsset != null )
            {
                a_ClassToPopulate.m_3DDataID = a_3DAsset.Get3DAssetPath();
            }
        }

        a_ClassToPopulate.m_Durability = GetItemDurability();
        a_ClassToPopulate.m_CurrentDurability = 1;

        return a_ClassToPopulate;
    }



    public DroppableLoot GetLootInfo()
    {
        DroppableLoot rtn = new DroppableLoot();
        rtn.m_ItemTag = m_ItemTag;
        // The value comes from a freshly converted item's m_ItemValueSell rather than from
        // m_ItemValue. Each call therefore runs the virtual ToItem and builds a whole adv_Item.
        rtn.m_Value = ToItem().m_ItemValueSell;
        rtn.m_Rarity = (adv_ItemStructs.Rarity)m_ItemRarity;

        // Slot and weapon class are filled only for these subclasses. The two checks are
        // independent, so an object that is both gets both fields.
        if( this is DatabaseEquipment )
        {
            rtn.m_Slot = (EquipmentSlot)((DatabaseEquipment)this).GetEQSlot();
        }
        if( this is DatabaseWeapon )
        {
            rtn.m_WeapClass = (WeaponClass)((DatabaseWeapon)this).GetWeaponType();
        }

        return rtn;
    }

    /// <summary>
    /// Compares items by their tag.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        // Orders by tag. A null argument, or one that is not a DatabaseItem, returns 1, placing
        // this item after it. String.Compare is culture-sensitive and sorts a null tag before any
        // non-null one.
        DatabaseItem otherItem = (a_Other as DatabaseItem);
        if (otherItem == null)
        {
            return 1;
        }
        return String.Compare(m_ItemTag, otherItem.m_ItemTag);
    }
}
