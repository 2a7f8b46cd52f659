/*
 * Describes one possible drop in a loot table: an item tag with a drop chance, a drop count, and
 * per-level additional minimum and maximum values. These numbers are saved under short dictionary
 * keys. The referenced DatabaseItem is not saved; FullyPopulateData resolves it from the item tag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// DatabaseLootableItem
/// 
/// Database availible...
/// </summary>

[System.Serializable]
public class DatabaseLootableItem : DatabaseBaseObject
{
    // ============================================================================================================
    // |                                                                                                          |
    // | DatabaseLootableItem                                                                                             |
    // | Core Variables                                                                                           |
    // | Make sure you add new stuff in the required section, the copy constructor, save to dictionary, etc.      |
    // |                                                                                                          |
    // ============================================================================================================
    private string m_ItemTag                        = string.Empty;
	/// <summary>
	/// No range is enforced on the chance, either here or in its setter.
	/// </summary>
	private float m_DropChance						= 0.0f;
	/// <summary>
	/// An entry built in code starts with a count of 1.
	/// </summary>
	private int m_DropCount							= 1;
    /// <summary>
    /// Saved under "minDrop" and "maxDrop", whose names differ from the field names. Those keys
    /// must stay the same in SaveToDictionary and LoadFromDictionary.
    /// </summary>
    private int m_MinDropAdditionalPerLevel         = 0;
    private int m_MaxDropAdditionalPerLevel         = 0;

    // ============================================================================================================
    // |                                                                                                          |
    // | Other Variables                                                                                          |
    // |                                                                                                          |
    // ============================================================================================================
    private DatabaseItem m_Item = null;

	
	// Constructors / Destructors
    // ==========================
    public DatabaseLootableItem() {}
    /// <summary>
    /// Copies the five saved fields but not m_Item, so a copy needs FullyPopulateData before
    /// GetItem returns anything.
    /// </summary>
    public DatabaseLootableItem(DatabaseLootableItem other) : base(other)
    {
        this.m_ItemTag = other.m_ItemTag;
        this.m_DropChance = other.m_DropChance;
        this.m_DropCount = other.m_DropCount;
        this.m_MinDropAdditionalPerLevel = other.m_MinDropAdditionalPerLevel;
        this.m_MaxDropAdditionalPerLevel = other.m_MaxDropAdditionalPerLevel;
    }


	// Behavior
	// ========
	public override string ToString()
	{
		return "Lootable Item - {Item Tag = " + this.m_ItemTag + ", Drop Chance = " + this.m_DropChance + "}";
	}


	// Public Methods
	// ==============


	/// <summary>
	/// Save To Dictionary must save a descendant of DatabaseBaseObject in a manner
	/// that is unique enough that the same data can be loaded back again via an api call
	/// of "LoadFromDictionary"
	/// </summary>
	public override Dictionary<string, object> SaveToDictionary()
	{
		// Adds the entry's fields to the base dictionary. DatabaseLootTable stores the result as
		// one element of its "lootableItems" array.
		Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["itemTag"] = m_ItemTag;
		baseDict["dropChance"] = m_DropChance;
		baseDict["dropCount"] = m_DropCount;
        baseDict["minDrop"] = m_MinDropAdditionalPerLevel;
        baseDict["maxDrop"] = m_MaxDropAdditionalPerLevel;

		return baseDict;
	}

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            // Base fields load first. An exception skips the remaining reads, leaving those fields
            // as they were, and is logged rather than rethrown.
            base.LoadFromDictionary(jsonDict, mainThread);

            m_ItemTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "itemTag", string.Empty, true);
			m_DropChance = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "dropChance", 0.0f, true);
			m_DropCount = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "dropCount", 0, true);
            m_MinDropAdditionalPerLevel = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "minDrop", 0, true);
            m_MaxDropAdditionalPerLevel = DatabaseBaseObject.GetValueFromDict<int>(jsonDict, "maxDrop", 0, true);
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
	public float GetDropChance()
	{
		return this.m_DropChance;
	}
	public int GetDropCount()
	{
		return this.m_DropCount;
	}
    public int GetMinDropAdditionalPerLevel()
    {
        return this.m_MinDropAdditionalPerLevel;
    }
    public int GetMaxDropAdditionalPerLevel()
    {
        return this.m_MaxDropAdditionalPerLevel;
    }

    public DatabaseItem GetItem()
    {
        return m_Item;
    }


	// Setters
	// =======
	public void SetItemTag( string a_ItemTag )
	{
		this.m_ItemTag = a_ItemTag;
	}
	public void SetDropChance( float a_DropChance )
	{
		this.m_DropChance = a_DropChance;
	}
	public void SetDropCount( int a_DropCount )
	{
		this.m_DropCount = a_DropCount;
	}
    public void SetMinDropAdditionalPerLevel( int a_Min )
    {
        this.m_MinDropAdditionalPerLevel = a_Min;
    }
    public void SetMaxDropAdditionalPerLevel( int a_Max )
    {
        this.m_MaxDropAdditionalPerLevel = a_Max;
    }

    /// <summary>
    /// Sets only the reference; m_ItemTag is unchanged. The next FullyPopulateData overwrites this
    /// from the tag.
    /// </summary>
    public void SetDatabaseItem( DatabaseItem a_Item )
    {
        this.m_Item = a_Item;
    }

    /// <summary>
    /// Sees to it that all of an Item's data is filled by referencing the
    /// databases available here...
    /// </summary>
    public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
    {
        base.FullyPopulateData(a_Database);
        // Looks the item up by tag and populates it recursively, so its 2D and 3D assets resolve
        // too. An unmatched tag leaves m_Item null and GetItem returns null.
        m_Item = a_Database.GetDatabaseItem(m_ItemTag);
        if( m_Item != null )
        {
            m_Item.FullyPopulateData(a_Database);
        }
    }
}
