/*
 * Holds the stored data of a furniture item: footprint width and length, furniture type, bond,
 * level requirement, token cost, placeability and daily gold. SaveToDictionary adds these on top
 * of the base DatabaseItem keys, together with a true flag under FURNITURE_JSON_TAG.
 * LoadFromDictionary reads them back after the base fields. ToItem builds an adv_Furniture through
 * ToFurniture, which also supplies a default daily gold when none is stored. IsSameAs compares
 * every furniture field before the base comparison.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SampleClassLibrary;
using UserBundleItemHolder = adv_UserData.BundleItemHolder;

/*
 * DatabaseItem extension
 * 
 * Created for holding all meta data tied directly to the furniture classs
 * 
 */

[System.Serializable()]
public class DatabaseFurniture : DatabaseItem
{
    /// <summary>
    /// Every save of this class writes this key as true; nothing in this class reads it back.
    /// </summary>
    public const string FURNITURE_JSON_TAG = "IsFurniture";

    /// <summary>
    /// Width and length start at 1 on a new object, but LoadFromDictionary falls back to 0 when
    /// their keys are missing.
    /// </summary>
    private int m_Width = 1;
    private int m_Length = 1;
    private int m_FurnitureType;

    private int m_Bond;
    private int m_LevelReq;

    private bool m_CostTokens;

    private bool m_PlaceableFurniture = true;

    /// <summary>
    /// Zero counts as unset, and ToFurniture then derives the value from the buy price.
    /// </summary>
    private float m_GoldPerDay;

    public DatabaseFurniture()
    {
    }

	public DatabaseFurniture(DatabaseFurniture other) 
		: base(other)
	{
		this.m_Width = other.m_Width;
		this.m_Length = other.m_Length;
		this.m_LevelReq = other.m_LevelReq;
		this.m_FurnitureType = other.m_FurnitureType;
		this.m_Bond = other.m_Bond;
		this.m_CostTokens = other.m_CostTokens;
		this.m_PlaceableFurniture = other.m_PlaceableFurniture;
        this.m_GoldPerDay = other.m_GoldPerDay;
	}
	
    public override string ToString()
    {
        // An int with no matching FurnitureType member prints as the number itself.
        return "Furniture - {Tag = " + GetItemTag() + ", Type = " + (FurnitureType)m_FurnitureType + "}"; 
    }

    public override Dictionary<string, System.Object> SaveToDictionary()
    {
        Dictionary<string, System.Object> jsonDict = base.SaveToDictionary();

        jsonDict[FURNITURE_JSON_TAG] = true;

        jsonDict["width"] = m_Width;
        jsonDict["length"] = m_Length;
        jsonDict["type"] = m_FurnitureType;


        jsonDict["bond"] = m_Bond;
        jsonDict["lvlreq"] = m_LevelReq;

        jsonDict["costTokens"] = m_CostTokens;
        jsonDict["placeableFurniture"] = m_PlaceableFurniture;

        jsonDict["goldPerDay"] = m_GoldPerDay;

        return jsonDict;
    }

    public override void LoadFromDictionary(Dictionary<string, System.Object> jsonDict, bool mainThread)
    {
		// Exceptions are logged and swallowed, so a bad value leaves the fields read before it
		// updated and the rest unchanged.
		try
		{
	        base.LoadFromDictionary(jsonDict, mainThread);

	        m_Width = GetValueFromDict(jsonDict, "width", 0);

	        m_Length = GetValueFromDict(jsonDict, "length", 0);

	        m_FurnitureType = GetValueFromDict(jsonDict, "type", 0);

	        m_Bond = GetValueFromDict(jsonDict, "bond", 0);

	        m_LevelReq = GetValueFromDict(jsonDict, "lvlreq", 0);

	        m_CostTokens = GetValueFromDict(jsonDict, "costTokens", false);

            // Defaults to true when the key is absent, matching the field initializer.
            m_PlaceableFurniture = GetValueFromDict(jsonDict, "placeableFurniture", true);

            m_GoldPerDay = Convert.ToSingle(GetValueFromDict(jsonDict, "goldPerDay", 0.0f));
		}
		catch (Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n"+e.ToString());
		}
    }

    public int GetWidth()
    {
        return m_Width;
    }

    public int GetLength()
    {
        return m_Length;
    }

    public int GetFurnitureType()
    {
        return m_FurnitureType;
    }

    public int GetBond()
    {
        return m_Bond;
    }

    public int GetLevelRequirements()
    {
        return m_LevelReq;
    }

    public bool GetCostTokens()
    {
        return m_CostTokens;
    }

    public bool GetPlaceableFurniture() { return m_PlaceableFurniture; }

    public float GetGoldPerDay() { return m_GoldPerDay; }

    public void SetWidth(int a_Width)
    {
        m_Width = a_Width;
    }

    public void SetLength(int a_Length)
    {
        m_Length = a_Length;
    }

    public void SetFurnitureType(int a_FurnitureType)
    {
        m_FurnitureType = a_FurnitureType;
    }

    public void SetBond(int a_Bond)
    {
        m_Bond = a_Bond;
    }
    
    public void SetLevelRequirements(int a_LevelReq)
    {
        m_LevelReq = a_LevelReq;
    }

    public void SetCostTokens(bool a_CostTokens)
    {
        m_CostTokens = a_CostTokens;
    }

    public void SetPlaceableFurniture(bool a_PlaceableFurniture)
    {
        m_PlaceableFurniture = a_PlaceableFurniture;
    }

    public void SetGoldPerDay(float a_GoldPerDay)
    {
        m_GoldPerDay = a_GoldPerDay;
    }

    public override adv_ItemStructs.ItemType GetAdvItemType() { return adv_ItemStructs.ItemType.FURNITURE; }

    public override adv_Item ToItem()
    {
        adv_Furniture _furn = new adv_Furniture();
        ToFurniture(_furn);
        return _furn;
    }

    protected adv_Item ToFurniture(adv_Furniture a_ClassToPopulate)
    {
        // The base populate runs first; the daily gold fallback below reads m_ItemValueBuy as it
        // stands after this call.
        ToItem(a_ClassToPopulate);

        //Populate any other furnitures values here
        a_ClassToPopulate.m_Width = m_Width;
        a_ClassToPopulate.m_Length = m_Length;

        a_ClassToPopulate.m_FurnitureType = (FurnitureType)m_FurnitureType;

        // Set from GetAdvItemType, so every runtime item built here is tagged FURNITURE.
        a_ClassToPopulate.m_Type = GetAdvItemType();

        //Final Furniture Vars
        a_ClassToPopulate.m_BondAmount = m_Bond;
        a_ClassToPopulate.m_LevelReq = m_LevelReq;
        a_ClassToPopulate.m_CostsTokens = m_CostTokens;

        a_ClassToPopulate.m_PlaceableFurniture = m_PlaceableFurniture;

        // Example: with no stored daily gold and an m_ItemValueBuy of 200, m_GoldPerDay becomes
        // 200*0.05 = 10.
        if (m_GoldPerDay != 0.0f)
            a_ClassToPopulate.m_GoldPerDay = m_GoldPerDay;
        else
            a_ClassToPopulate.m_GoldPerDay = a_ClassToPopulate.m_ItemValueBuy * 0.05f;

        return a_ClassToPopulate;
    }
	
    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseFurniture other = baseOther as DatabaseFurniture;

        if (other == null)
            return false;

        // Every furniture field must match, the float daily gold by exact equality, before the
        // base comparison runs.
        if (this.m_Bond != other.m_Bond)
            return false;
        if (this.m_FurnitureType != other.m_FurnitureType)
            return false;
        if (this.m_Length != other.m_Length)
            return false;
        if (this.m_Width != other.m_Width)
            return false;
        if (this.m_LevelReq != other.m_LevelReq)
            return false;
        if (this.m_CostTokens != other.m_CostTokens)
            return false;
        if (this.m_PlaceableFurniture != other.m_PlaceableFurniture)
            return false;
        if (this.m_GoldPerDay != other.m_GoldPerDay)
            return false;

        return base.IsSameAs(baseOther);
    }
}
