/*
 * Caches adv_Item objects built from database records, keyed by ID, and wraps Resources loads for
 * item textures and prefabs. Records come from the DatabaseManagerSpiritAnimals data, and every ID
 * shares one converted instance.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

[AddComponentMenu("Adventure Framework/Databases/Item Database")]
public class adv_ItemDatabaseInterface : MonoBehaviour
{
    /// <summary>
    /// Static, so it lasts for the whole session and is shared by all callers. Entries are never
    /// removed.
    /// </summary>
    static Dictionary<string, adv_Item> m_AdvItems = new Dictionary<string, adv_Item>();
    
    public static DatabaseItem GetDatabaseItem(string a_ItemTag)
    {
        return DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(a_ItemTag);
    }

    static public adv_Item GetItem(string a_ID)
    {
        // Null or empty IDs return null before any lookup.
        if (string.IsNullOrEmpty(a_ID))
        {
            return null;
        }

        if (!m_AdvItems.ContainsKey(a_ID))
        {
            DatabaseItem dbItem = GetDatabaseItem(a_ID);
            if(dbItem == null)  
            {
                // Failed lookups are not cached, so every later call for that ID queries again and
                // logs again.
                Debug.LogError("Could not find item: " + a_ID);
                return null;
            }
            // ToItem runs once per ID. Every later caller gets this same object, so changes to it
            // are visible to all of them.
            m_AdvItems[a_ID] = dbItem.ToItem();
            return m_AdvItems[a_ID];
        }
        else
        {
            return m_AdvItems[a_ID];
        }
    }

    static public adv_ItemStructs.ItemType GetItemType(string a_ItemTag)
    {
        DatabaseItem item = GetDatabaseItem(a_ItemTag);
        if(item != null)
        {
            return item.GetAdvItemType();
        }
        // COUNT stands for "no such item" here.
        return adv_ItemStructs.ItemType.COUNT;
    }

    public static Texture GetItemTexture(string a_TexturePath)
    {
        Texture texture = Resources.Load(a_TexturePath) as Texture;
        if(texture == null)
        {
            Debug.LogError("Could not find resource " + a_TexturePath);
        }
        return texture;
    }

    public static GameObject GetItemPrefab(string a_PrefabPath)
    {
        // The explicit cast throws InvalidCastException if the path holds a non-GameObject asset.
        // A missing asset gives null and logs an error.
        GameObject prefab = (GameObject)Resources.Load(a_PrefabPath);
		if(prefab == null)
		{
            Debug.LogError("Could not find resource " + a_PrefabPath);
		}
		return prefab;
    }
}
