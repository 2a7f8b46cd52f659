/*
 * Holds an enemy's drop list: an enemy tag plus a list of DatabaseLootableItem entries, each saved
 * as its own nested dictionary. Loading rebuilds the entries from an array of dictionaries.
 * FullyPopulateData resolves the enemy tag and every entry's item against the database, and
 * GetEnemy and the entries' GetItem stay null until it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// DatabaseLootTable
/// 
/// Database availible...
/// </summary>

[System.Serializable]
public class DatabaseLootTable : DatabaseBaseObject
{
    // ============================================================================================================
    // |                                                                                                          |
    // | DatabaseLootTable                                                                                             |
    // | Core Variables                                                                                           |
    // | Make sure you add new stuff in the required section, the copy constructor, save to dictionary, etc.      |
    // |                                                                                                          |
    // ============================================================================================================
    private string m_EnemyTag                        = string.Empty;
    /// <summary>
    /// The table owns this list, but the entries can be shared: the copy constructor copies entry
    /// references, and GetLootableItems returns the live list.
    /// </summary>
    private List<DatabaseLootableItem> m_LootableItems = new List<DatabaseLootableItem>();

    // ============================================================================================================
    // |                                                                                                          |
    // | Other Variables                                                                                          |
    // |                                                                                                          |
    // ============================================================================================================
    private DatabaseEnemySubSpecies m_Enemy = null;

	
	// Constructors / Destructors
    // ==========================
    public DatabaseLootTable() {}
    /// <summary>
    /// Builds a new list, so adding or removing entries on the copy leaves the original's list
    /// alone. The DatabaseLootableItem objects are the same instances, though, so editing one entry
    /// changes both tables. m_Enemy is not copied.
    /// </summary>
    public DatabaseLootTable(DatabaseLootTable other) : base(other)
    {
        this.m_EnemyTag = other.m_EnemyTag;
        this.m_LootableItems = new List<DatabaseLootableItem>();
        if( other.m_LootableItems != null )
        {
            foreach( DatabaseLootableItem item in other.m_LootableItems )
            {
                this.m_LootableItems.Add(item);
            }
        }
    }


	// Behavior
	// ========
	public override string ToString()
	{
		return "Loot Table - {Enemy Tag = " + this.m_EnemyTag + ", Lootable Items Count = " + this.m_LootableItems.Count + "}";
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
		Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["enemyTag"] = m_EnemyTag;

        // Each entry writes its own dictionary into an array stored under "lootableItems". An
        // empty table saves a zero-length array.
        Dictionary<string, object>[] lootableItemDicts = new Dictionary<string, object>[m_LootableItems.Count];
        for( int i = 0; i < m_LootableItems.Count; i++ )
        {
            lootableItemDicts[i] = m_LootableItems[i].SaveToDictionary();
        }
        baseDict["lootableItems"] = lootableItemDicts;

		return baseDict;
	}

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            m_EnemyTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "enemyTag", string.Empty, true);

            // A missing key gives null and leaves the current entries untouched. A present array,
            // even an empty one, clears the list first, so entries are replaced rather than
            // appended. Each element is cast to a dictionary and loaded into a new entry.
            object[] allLootableItemDicts = DatabaseBaseObject.GetValueFromDict<object[]>(jsonDict, "lootableItems", null, true);
            if( allLootableItemDicts != null )
            {
                m_LootableItems.Clear();
                for( int i = 0; i < allLootableItemDicts.Length; i ++ )
                {
                    DatabaseLootableItem itemLootInfo = new DatabaseLootableItem();
                    itemLootInfo.LoadFromDictionary(allLootableItemDicts[i] as Dictionary<string, object>, mainThread);
                    m_LootableItems.Add(itemLootInfo);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }


	// Getters
	// =======
	public string GetEnemyTag()
	{
		return this.m_EnemyTag;
	}
	public List<DatabaseLootableItem> GetLootableItems()
	{
		// Returns the live list rather than a copy, so callers' changes alter this table directly.
		return this.m_LootableItems;
	}

    public DatabaseEnemySubSpecies GetEnemy()
    {
        return m_Enemy;
    }


	// Setters
	// =======
	public void SetEnemyTag( string a_EnemyTag )
	{
		this.m_EnemyTag = a_EnemyTag;
	}
	/// <summary>
	/// Sets only the reference; m_EnemyTag is unchanged. The next FullyPopulateData replaces this
	/// with whatever the tag resolves to.
	/// </summary>
	public void SetEnemy( DatabaseEnemySubSpecies a_Enemy )
	{
		this.m_Enemy = a_Enemy;
	}

    /// <summary>
    /// Sees to it that all of an Item's data is filled by referencing the
    /// databases available here...
    /// </summary>
    public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
    {
        base.FullyPopulateData(a_Database);
        // The enemy is resolved from its tag and populated recursively. Then each entry resolves
        // its own item, with null entries skipped.
        m_Enemy = a_Database.GetDatabaseEnemySubSpecies(m_EnemyTag);
        if( m_Enemy != null )
        {
            m_Enemy.FullyPopulateData(a_Database);
        }
        foreach( DatabaseLootableItem i in m_LootableItems )
        {
            if( i != null )
            {
                i.FullyPopulateData(a_Database);
            }
        }
    }
}
