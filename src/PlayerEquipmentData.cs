//---------------------------------------------
//  Data class containing all the things we need to know about a
//  player's equipment (body, hat, shoulders, back, toy, pet, etc)
//
//  PlayerEquipmentData.cs
//---------------------------------------------
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using JsonFx.Json.Resolvers;


//need a data class so that I can use the JSONReader and the JSON writer, as we
//can't use method names as keys when using that tool, otherwise we
//can live without it and use PlayerPrefs

public class PlayerEquipmentData
{
    /// <summary>
    /// Indexed by ItemDatabase.EquipmentBodySlot cast to int, with one entry per slot up to COUNT.
    /// A null entry is an empty slot.
    /// </summary>
    public adv_Equipment[] m_EquippedItems;

    public PlayerEquipmentData()
    {
        m_EquippedItems = new adv_Equipment[(int)ItemDatabase.EquipmentBodySlot.COUNT];
    }

    /// <summary>
    /// Opens the database only if it is closed, and closes it only in that case, so a caller that
    /// already holds it open keeps it open. The JSON must be an array of at least COUNT strings;
    /// extra entries are ignored.
    /// </summary>
    public static PlayerEquipmentData GetFromJSON(string a_JSON)
    {
        bool _didOpenDatabase = false;
        if(!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
        {
            _didOpenDatabase = true;
            DatabaseManagerSpiritAnimals.OpenDatabase();
        }

        PlayerEquipmentData _LoadedData = new PlayerEquipmentData();

        string[] _ItemArray = JsonHelper.Deserialize<string[]>(a_JSON);

		_LoadedData.m_EquippedItems = new adv_Equipment[(int)ItemDatabase.EquipmentBodySlot.COUNT];

        //load in the equipped items
        for(int i=0;i<_LoadedData.m_EquippedItems.Length;i++)
        {
            //if there's an item in the equip slot - load it in
            if (_ItemArray[i] != "NULL")
            {
                // Each entry is itself JSON text for one item. If the loaded item is not an
                // adv_Equipment, "as" stores null, and LoadInBaseStat then matches neither type
                // and does nothing.
                Dictionary<string, object> _ItemDict = JsonHelper.Deserialize<Dictionary<string, object>>(_ItemArray[i]);
                _LoadedData.m_EquippedItems[i] = adv_Item.LoadFromDictionary(_ItemDict) as adv_Equipment;
                LoadInBaseStat(_LoadedData.m_EquippedItems[i]);
            }
            else
            {
                _LoadedData.m_EquippedItems[i] = null;
            }

        }

        if(_didOpenDatabase)
        {
            DatabaseManagerSpiritAnimals.CloseDatabase();
        }

        return _LoadedData;
    }


    /// <summary>
    /// Dispatches on the runtime type. Armour is checked before weapon, and any other equipment, or
    /// null, is left untouched.
    /// </summary>
    private static void LoadInBaseStat(adv_Equipment eq)
    {
        if (eq is adv_Armour)
        {
            BaseStatsManager.instance.LoadInArmourBaseStat(eq as adv_Armour);
        }
        else if(eq is adv_Weapon)
        {
            BaseStatsManager.instance.LoadInWeaponBaseStat(eq as adv_Weapon);
        }
    }

    /// <summary>
    /// Mirrors GetFromJSON by writing one string per slot in slot order: each item's own JSON, or
    /// the literal "NULL" for an empty slot.
    /// </summary>
    public string ToJSON()
    {
        List<string> _ItemArray = new List<string>();
        for (int i = 0; i < m_EquippedItems.Length; i++)
        {
            if (m_EquippedItems[i] != null)
            {
                _ItemArray.Add(m_EquippedItems[i].ToJSON());
            }
            else
            {
                _ItemArray.Add("NULL");
            }
        }

        return JsonHelper.Serialize(_ItemArray, false);
    }

    /// <summary>
    /// Unlike GetFromJSON, this opens and closes the database without first checking
    /// IsDatabaseOpen.
    /// </summary>
    public static PlayerEquipmentData GetDefault(bool a_isMale)
    {
        DatabaseManagerSpiritAnimals.OpenDatabase();

        SpiritAnimalsDatabaseData _database = DatabaseManagerSpiritAnimals.m_DatabaseData;
        // Only some item keys get this suffix. For example, with a_isMale false the body key
        // becomes "Chest_RoughCloth_Female", while "Cloak_01" stays the same for both.
        string _ClothesGenderString = a_isMale ? string.Empty : "_Female";

        PlayerEquipmentData _DefaultData = new PlayerEquipmentData();
        _DefaultData.m_EquippedItems = new adv_Equipment[(int)ItemDatabase.EquipmentBodySlot.COUNT];

        //save our player off with some rough cloth clothes
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Back] = _database.GetDatabaseItem("Cloak_01").ToItem() as adv_Equipment;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Body] = _database.GetDatabaseItem("Chest_RoughCloth"+_ClothesGenderString).ToItem() as adv_Equipment;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Feet] = _database.GetDatabaseItem("Boots_RoughCloth"+_ClothesGenderString).ToItem() as adv_Equipment;
        // Hat, Face and Accessory are set to null explicitly, which is the same value the fresh
        // array already held.
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Hat] = null;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Legs] = _database.GetDatabaseItem("Pants_RoughCloth"+_ClothesGenderString).ToItem() as adv_Equipment;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Weapon] = _database.GetDatabaseItem("Weapon").ToItem() as adv_Equipment;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Face] = null;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Shoulders] = _database.GetDatabaseItem("Weapon_600").ToItem() as adv_Equipment;
        _DefaultData.m_EquippedItems[(int)ItemDatabase.EquipmentBodySlot.Accessory] = null;

        DatabaseManagerSpiritAnimals.CloseDatabase();

        return _DefaultData;

    }
}
