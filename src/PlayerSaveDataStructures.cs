using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System;

/// <summary>
/// Stores the data related to the pets player has equipped
/// </summary>
[System.Serializable]
public class CurrentPetData
{
    /// <summary>
    /// Pets of saves made before the class was stored, by m_PetIndex after pet 0
    /// (PlayerData.ConfirmVersionConsistency).
    /// </summary>
    public enum Pet { Dove = 1, Chick, Penguin }

    // Variables

    public string m_PetID = null;//Keeps track if they currently have a pet in the pouch
    // Keeps track which pet in the keychain is in the pouch
    public int m_PetIndex = -1; //start it at -1

    // Loading
    /// <summary>
    /// Return a User Object from a JSON Object
    /// </summary>
    public static CurrentPetData GetFromJSON(string a_JSON)
    {
        Dictionary<string, object> l_JSONDict = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

        return Deserialize(l_JSONDict);
    }

    /// <summary>
    /// Deserializes JSON and creates a User object from the data.
    /// </summary>
    private static CurrentPetData Deserialize(Dictionary<string, object> a_JSONDict)
    {
        // Create a User Data instance.
        CurrentPetData l_PetData = new CurrentPetData();

        l_PetData.m_PetID = DatabaseBaseObject.GetValueFromDict<string>(a_JSONDict, "m_PetID", l_PetData.m_PetID);
        l_PetData.m_PetIndex = (int)DatabaseBaseObject.GetLongValueFromDict(a_JSONDict, "m_PetIndex", l_PetData.m_PetIndex);

        return l_PetData;
    }

    /// <summary>
    /// Converts object contents to a JSON string.
    /// </summary>
    public string ToJSON()
    {
        return JsonHelper.Serialize(Serialize(), false);
    }

    /// <summary>
    /// Serializes the contents of the instance and returns a dictionary with the data.
    /// </summary>
    private Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            { "m_PetID", m_PetID},
            { "m_PetIndex", m_PetIndex }
        };
    }
}

/// <summary>
/// Stores the lair data loaded from the server.
/// </summary>
[System.Serializable]
public class LairData
{
    /// <summary>
    /// Constructor. Sets default properties.
    /// </summary>
    public LairData()
    {
        m_Furniture = new List<FurnitureData>();
        m_WallFurniture = new List<FurnitureData>();
        m_FurnitureMoney = new List<float>();
        m_WallFurnitureMoney = new List<float>();

        // This runs inside the constructor, so with the database already open it sets
        // m_MaxBondAmount and m_BondAmount straight away. GetFromJSON then overwrites both from
        // the save data. With the database not yet open, the deferred handler later registers the
        // constants but keeps the loaded cap and bond.
        RegisterLairVariablesAsStatic();

        m_LastFedTime = System.DateTime.MinValue;
        m_LastLoggedInTime = System.DateTime.Now;
    }

    // Variables
	public List<FurnitureData>	m_Furniture;
	public List<float> m_FurnitureMoney;
	public List<FurnitureData>	m_WallFurniture;
	public List<float>	m_WallFurnitureMoney;
    /// <summary>
    /// Bond with Drina. Higher bond results in Drina doing better during combat.
    /// </summary>
    protected float _BondAmount = 0;
    [System.NonSerialized]
    private bool m_LoadedFromSave = false;
    public float m_BondAmount		
    {
        get
        {
            return _BondAmount;
        }
        set
        {
            // Sets without going under 0 and without going over the maximum amount.
            _BondAmount = value < 0 ? 0 : value > m_MaxBondAmount ? m_MaxBondAmount : value;
        }
    }
    public float m_MaxBondAmount;
    public System.DateTime m_LastFedTime;
    public System.DateTime m_LastLoggedInTime;

    // Loading
    /// <summary>
    /// Return a User Object from a JSON Object
    /// </summary>
    public static LairData GetFromJSON(string a_JSON)
    {
        Dictionary<string, object> l_JSONDict = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

        // Parse furniture data individually.
        string[] l_FurnitureToBeParsed = JsonHelper.Deserialize<string[]>((string)l_JSONDict["furniture"]);
		LairData l_LairData = new LairData();
        for (int i = 0; i < l_FurnitureToBeParsed.Length; i++)
        {
            if (l_FurnitureToBeParsed[i] != "NULL")
            {
                l_LairData.m_Furniture.Add(FurnitureData.GetFromJSON(l_FurnitureToBeParsed[i]));
            }
            else
            {
                Debug.LogError("Some furniture appears to be null.");
            }
        }

        // Parse wall furniture data individually.
        l_FurnitureToBeParsed = JsonHelper.Deserialize<string[]>((string)l_JSONDict["wallFurniture"]);
        for (int i = 0; i < l_FurnitureToBeParsed.Length; i++)
        {
            if (l_FurnitureToBeParsed[i] != "NULL")
            {
                l_LairData.m_WallFurniture.Add(FurnitureData.GetFromJSON(l_FurnitureToBeParsed[i]));
            }
            else
            {
                Debug.LogError("Some wall furniture appears to be null.");
            }
        }

        // Without this key the money lists stay as the empty lists the constructor made. With the
        // key present but decoding to null, they are reset to empty.
        if (l_JSONDict.ContainsKey("furniMoneyList"))
        {
            float[] temp = JsonHelper.Deserialize<float[]>((string)l_JSONDict["furniMoneyList"]);
            l_LairData.m_FurnitureMoney = new List<float>();
            if (temp != null)
            {
                l_LairData.m_FurnitureMoney = new List<float>(temp);
            }
        }


        if (l_JSONDict.ContainsKey("wallfurniMoneyList"))
        {
            float[] temp = JsonHelper.Deserialize<float[]>((string)l_JSONDict["wallfurniMoneyList"]);
            l_LairData.m_WallFurnitureMoney = new List<float>();
            if (temp != null)
            {
                l_LairData.m_WallFurnitureMoney = new List<float>(temp);
            }
        }

        // The cap must be set before the bond, because the m_BondAmount setter clamps to whatever
        // m_MaxBondAmount holds at that moment. Swapping these two lines would clamp the loaded
        // bond against the old cap.
        l_LairData.m_MaxBondAmount = DatabaseBaseObject.GetFloatValueFromDict(l_JSONDict, "maxBondAmount", 100f);
        l_LairData.m_BondAmount	= DatabaseBaseObject.GetFloatValueFromDict(l_JSONDict, "bondAmount", 0f);
        l_LairData.m_LoadedFromSave = true;

        string fromValue = DatabaseBaseObject.GetValueFromDict<string>(l_JSONDict, "lastFedTime", string.Empty);
        DateTime tester;
        // The value is parsed again after TryParse has succeeded, so this branch cannot throw. An
        // empty or unparsable value leaves MinValue from the constructor, which means never fed.
        if (fromValue != string.Empty && DateTime.TryParse(fromValue, out tester))
        {
            l_LairData.m_LastFedTime = System.DateTime.Parse(fromValue);
        }

        /// Set the last loged in time, doing a "dummy" try / catch because it can fail in the server sometimes for some reason.
        try
        {
            string l_LastLogTime = DatabaseBaseObject.GetValueFromDict<string>(l_JSONDict, "lastLogTime", string.Empty);
            if (l_LastLogTime != string.Empty)
            {
                l_LairData.m_LastLoggedInTime = System.DateTime.Parse(l_LastLogTime);
            }
        }
        catch
        {
        }

        return l_LairData;
    }

    /// <summary>
    /// Registers the lair variables as static. So when changing levels, it doesn't have to always set it up. Also if the database isn't intialized when this is called,
    /// it will register itself to register itself when it is initialized.
    /// </summary>
    public void RegisterLairVariablesAsStatic()
    {
        if (DatabaseManagerSpiritAnimals.IsDatabaseOpen() == true)
        {
            DoRegisterLairVariablesAsStatic();
        }
        else
        {
            // Until the database opens, the event keeps a reference to this instance, so the lair
            // constants get registered late instead of being lost.
            DatabaseManagerSpiritAnimals.OnDatabaseOpened += DoRegisterLairVariablesAsStatic; 
        }

    }

    void DoRegisterLairVariablesAsStatic()
    {
        // Unsubscribes first so the handler runs only once per instance, even when it was hooked
        // to OnDatabaseOpened. It is also safe to call when it was never subscribed.
        DatabaseManagerSpiritAnimals.OnDatabaseOpened -= DoRegisterLairVariablesAsStatic;

        // If the database has no constant under one of these names, the exception goes to the
        // empty catch. Every SetVariable call after it is skipped, and so are the cap and starting
        // bond, with no log.
        try
        {
            StaticVarAccessor.SetVariable("BOND_LOSS_PER_QUEST_%", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("BOND_LOSS_PER_QUEST_%").GetFloatValue());
            StaticVarAccessor.SetVariable("TOTAL_BOND_LOSS_OVER_HOURS", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("TOTAL_BOND_LOSS_OVER_HOURS").GetFloatValue());
            StaticVarAccessor.SetVariable("BOND_GAIN_%_PER_ACTIVITY", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("BOND_GAIN_%_PER_ACTIVITY").GetFloatValue());
            StaticVarAccessor.SetVariable("MAXIMUM_CDR_FROM_BOND", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MAXIMUM_CDR_FROM_BOND").GetFloatValue());
            StaticVarAccessor.SetVariable("MINIMUM_CDR_FROM_BOND", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MINIMUM_CDR_FROM_BOND").GetFloatValue());
            StaticVarAccessor.SetVariable("#_CDR_STAGES", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("#_CDR_STAGES").GetIntValue());
            StaticVarAccessor.SetVariable("TIER_1_BOND_MAX", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("TIER_1_BOND_MAX").GetIntValue());
            StaticVarAccessor.SetVariable("TIER_FINAL_BOND_MAX", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("TIER_FINAL_BOND_MAX").GetIntValue());
            StaticVarAccessor.SetVariable("FEED_COOLDOWN", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("FEED_COOLDOWN").GetFloatValue());

            if (m_LoadedFromSave)
            {
                return;
            }

            object l_TheValue = StaticVarAccessor.GetVariable("TIER_1_BOND_MAX");
            // The cap is taken back from StaticVarAccessor and unboxed as int, so it only holds
            // while TIER_1_BOND_MAX is registered with GetIntValue above. Storing it as a float
            // there would make this cast throw, and the empty catch would then skip the cap and
            // starting bond.
            m_MaxBondAmount = (int)l_TheValue;
            // The starting bond is three quarters of the tier-one cap, rounded up; with a cap of
            // 40 that is CeilToInt(30.0) = 30, and with 25 it is CeilToInt(18.75) = 19. The setter
            // still clamps the result to m_MaxBondAmount.
            m_BondAmount = Mathf.CeilToInt(m_MaxBondAmount * 0.75f);
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Converts object contents to a JSON string.
    /// </summary>
    public string ToJSON()
    {
        Dictionary<string, object> l_JSON = new Dictionary<string, object>();

        List<string> l_Furniture = new List<string>();
        List<string> l_WallFurniture = new List<string>();

        for (int i = 0; i < m_Furniture.Count; i++)
        {
            l_Furniture.Add(m_Furniture[i].ToJSON());
        }

        for (int i = 0; i < m_WallFurniture.Count; i++)
        {
            l_WallFurniture.Add(m_WallFurniture[i].ToJSON());
        }

        l_JSON["furniture"] = JsonHelper.Serialize(l_Furniture, false);
        l_JSON["wallFurniture"] = JsonHelper.Serialize(l_WallFurniture, false);
        l_JSON["bondAmount"] = m_BondAmount;
        // DateTime.ToString and the parse on load both use the current culture. A save written
        // under one culture may not parse under another.
        l_JSON["lastFedTime"] = m_LastFedTime.ToString();
        l_JSON["maxBondAmount"] = m_MaxBondAmount;
        l_JSON["lastLogTime"] = m_LastLoggedInTime.ToString();
        l_JSON["furniMoneyList"] = JsonHelper.Serialize(m_FurnitureMoney, false);
        l_JSON["wallfurniMoneyList"] = JsonHelper.Serialize(m_WallFurnitureMoney, false);

        return JsonHelper.Serialize(l_JSON, false);
    }

    /// <summary>
    /// Add Bond (Drina and Navi to User
    /// </summary>
    public void AddBond(float a_BondToAdd)
    {
        // Only the upper bound is applied here; a negative amount is still caught by the setter's
        // lower clamp at 0.
        m_BondAmount = Mathf.Min(a_BondToAdd + m_BondAmount, m_MaxBondAmount);
    }

	public void ResetInstance()
	{
		m_Furniture = new List<FurnitureData>();
		m_FurnitureMoney = new List<float>();
		m_WallFurniture = new List<FurnitureData>();
		m_WallFurnitureMoney = new List<float>();
		// m_MaxBondAmount is still the old value at this point, but the setter can never raise 0
		// above the floor, so the order here does not matter.
		m_BondAmount = 0.0f;
		_BondAmount = 0.0f;
		m_MaxBondAmount = 0.0f;
		m_LastFedTime = System.DateTime.MinValue;
		m_LastLoggedInTime = System.DateTime.MinValue;
	}
}

/// <summary>
/// Merchant save data.
/// </summary>
[System.Serializable]
public class MerchantSaveData
{
    // Variables
    public string[] m_CurrentlyStoredListing;
    private long m_LastRestockedTime;
    public int m_StoredLevel;
    public int m_RemainingRestocks;

    // Loading
    /// <summary>
    /// Return a User Object from a JSON Object
    /// </summary>
    public static MerchantSaveData GetFromJSON(string a_JSON)
    {
        MerchantSaveData l_MerchantData = new MerchantSaveData();
        
        // Grab the JSON dictionary.
        Dictionary<string, object> l_JSONDictionary = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

        // Store the item names.
        string l_LocalStringList = DatabaseBaseObject.GetValueFromDict<string>(l_JSONDictionary, "currentItems", string.Empty);
        // When "currentItems" is missing, an empty string is deserialized here; ToJSON writes an
        // empty array when the listing is null.
        l_MerchantData.m_CurrentlyStoredListing = JsonHelper.Deserialize<string[]>(l_LocalStringList);

        /// ONLY AVAILABLE IN V1.XX
        // Store the restocked time.
        l_MerchantData.m_LastRestockedTime = DatabaseBaseObject.GetLongValueFromDict(l_JSONDictionary, "restockedTime", -1, true);
        Debug.Log("restockedTime = " + l_MerchantData.m_LastRestockedTime);

        /// ONLY AVAILABLE IN V1.XX
        // Store the merchant level.
        l_MerchantData.m_StoredLevel = (int)DatabaseBaseObject.GetLongValueFromDict(l_JSONDictionary, "storedlevel", 1, true);
        
        /// ONLY AVAILABLE IN V1.XX
        // Store the number of restocks they have remaining.
        l_MerchantData.m_RemainingRestocks = (int)DatabaseBaseObject.GetLongValueFromDict(l_JSONDictionary, "remainingRestocks", 0);

        return l_MerchantData;
    }

    /// <summary>
    /// Converts object contents to a JSON string.
    /// </summary>
    public string ToJSON()
    {
        // Set up the dictionary to be stored.
        Dictionary<string, object> l_JSONDict = new Dictionary<string, object>();

        // Create the storeable item names.
        if (m_CurrentlyStoredListing != null)
        {
            l_JSONDict["currentItems"] = JsonHelper.Serialize(new List<string>(m_CurrentlyStoredListing), false);
        }
        else
        {
            l_JSONDict["currentItems"] = JsonHelper.Serialize(new List<string>(), false);
        }

        /// ONLY AVAILABLE IN V1.XX
        // Store the restocked time.
        l_JSONDict["restockedTime"] = m_LastRestockedTime;

        /// ONLY AVAILABLE IN V1.XX
        // Store the stored merchant level.
        l_JSONDict["storedlevel"] = m_StoredLevel;

        /// ONLY AVAILABLE IN V1.XX
        // Store the number of restocks the player has remaining.
        l_JSONDict["remainingRestocks"] = m_RemainingRestocks;

        return JsonHelper.Serialize(l_JSONDict, false);
    }

    /// <summary>
    /// Gets the default merchant save data.
    /// </summary>
    public static MerchantSaveData GetDefault()
    {
        MerchantSaveData l_DefaultData = new MerchantSaveData();

        // Set default data.
        l_DefaultData.m_StoredLevel = 1;
        l_DefaultData.m_CurrentlyStoredListing = new string[0];
        l_DefaultData.m_LastRestockedTime = -1;
        l_DefaultData.m_RemainingRestocks = 0;

        return l_DefaultData;
    }

    public System.DateTime GetLastRestockedTime()
    {
        // -1 is the sentinel for never restocked and maps to DateTime.MinValue. ResetInstance
        // stores 0 instead, and FromBinary(0) also gives MinValue.
        if (m_LastRestockedTime == -1)
        {
            return System.DateTime.MinValue;
        }

        return System.DateTime.FromBinary(m_LastRestockedTime);
    }

    public void SetLastRestockedTime(System.DateTime a_Time)
    {
        // ToBinary keeps the DateTimeKind, so FromBinary gives back the same instant and kind.
        m_LastRestockedTime = a_Time.ToBinary();
    }

    public void ResetInstance()
    {
        m_CurrentlyStoredListing = new string[0];
        m_LastRestockedTime = 0;
        m_StoredLevel = 0;
        m_RemainingRestocks = 0;
    }
}

/// <summary>
/// Tutorial screens data.
/// </summary>
[System.Serializable]
public class TutorialScreensData
{
    // Variables
    public bool m_FirstGreenhaven;
    public bool m_FirstMerchant;
    public bool m_FirstArmoury;
    public bool m_FirstQuestBoard;
    public bool m_FirstSkillsMenu;
    public bool m_FirstLair;
    public bool m_FirstLairGold;
    public bool m_FirstQuest;
    public bool m_FirstDamageTaken;
    public bool m_FirstObjective;
    public bool m_FirstTreasureRoom;
    public bool m_FirstQuestBoard_2;
    public bool m_FirstLoginAfterv2Update;
    public bool m_SeenQuickNavDrinaPopup;
    public bool m_NewSkillUnlocked;
    public string m_NewSkillTag;
    public int m_NewSkillLevel;
    public bool m_SkillUpgraded;
    public bool m_LegendaryUnlocked;
    public bool m_NewDyeUnlocked;
    public string m_NewDyeTag;
    public bool m_MP2HelpActive;
    /// <summary>
    /// This flag is neither saved nor loaded; only ResetInstance sets it.
    /// </summary>
    public bool m_LairHasGold;
    // Loading
    /// <summary>
    /// Return a User Object from a JSON Object
    /// </summary>
    public static TutorialScreensData GetFromJSON(string a_JSON)
    {
        TutorialScreensData l_TutorialScreensData = new TutorialScreensData();

        // Grab the JSON dictionary.
        Dictionary<string, object> l_JSONDictionary = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

        l_TutorialScreensData.m_FirstGreenhaven = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutGreenhaven", false);
        l_TutorialScreensData.m_FirstMerchant = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutMerchant", false);
        l_TutorialScreensData.m_FirstArmoury = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutArmoury", false);
        l_TutorialScreensData.m_FirstQuestBoard = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutQuestMaster", false);
        l_TutorialScreensData.m_FirstSkillsMenu = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutSkills", false);
        l_TutorialScreensData.m_FirstLair = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutLair", false);
        l_TutorialScreensData.m_FirstLairGold = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutLairGold", false);
        l_TutorialScreensData.m_FirstQuest = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutDungeonQuest", false);
        l_TutorialScreensData.m_FirstDamageTaken = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutFirstDamage", false);
        l_TutorialScreensData.m_FirstObjective = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutFirstObjective", false);
        l_TutorialScreensData.m_FirstTreasureRoom = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutTreasureRoom", false);
        l_TutorialScreensData.m_SeenQuickNavDrinaPopup = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "QuickNavDrina", false);
        l_TutorialScreensData.m_NewSkillUnlocked = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "QuickNavNewSkill", false);
        l_TutorialScreensData.m_SkillUpgraded = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "QuickNavSkillUpgrade", false);
        l_TutorialScreensData.m_LegendaryUnlocked = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "QuickNavLegendary", false);
        l_TutorialScreensData.m_MP2HelpActive = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "MP2HelpActive", false);
        l_TutorialScreensData.m_FirstQuestBoard_2 = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutQuestMaster_2", false);
        l_TutorialScreensData.m_FirstLoginAfterv2Update = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "TutFirstLoginAfterv2Update", false);
        l_TutorialScreensData.m_NewSkillTag = DatabaseBaseObject.GetValueFromDict<string>(l_JSONDictionary, "QuickNavNewSkillTag", string.Empty);
        // -1 is the default used when the key is missing; ResetInstance uses 0 instead.
        l_TutorialScreensData.m_NewSkillLevel = DatabaseBaseObject.GetValueFromDict<int>(l_JSONDictionary, "QuickNavNewSkillLevel", -1);
        l_TutorialScreensData.m_NewDyeUnlocked = DatabaseBaseObject.GetValueFromDict<bool>(l_JSONDictionary, "QuickNavNewDye", false);
        l_TutorialScreensData.m_NewDyeTag = DatabaseBaseObject.GetValueFromDict<string>(l_JSONDictionary, "QuickNavNewDyeTag", string.Empty);

        return l_TutorialScreensData;
    }

    /// <summary>
    /// Converts object contents to a JSON string.
    /// </summary>
    public string ToJSON()
    {
        Dictionary<string, object> l_JSON = new Dictionary<string, object>();

        l_JSON["TutGreenhaven"] = m_FirstGreenhaven;
        l_JSON["TutMerchant"] = m_FirstMerchant;
        l_JSON["TutArmoury"] = m_FirstArmoury;
        l_JSON["TutQuestMaster"] = m_FirstQuestBoard;
        l_JSON["TutSkills"] = m_FirstSkillsMenu;
        l_JSON["TutLair"] = m_FirstLair;
        l_JSON["TutLairGold"] = m_FirstLairGold;
        l_JSON["TutDungeonQuest"] = m_FirstQuest;
        l_JSON["TutFirstDamage"] = m_FirstDamageTaken;
        l_JSON["TutFirstObjective"] = m_FirstObjective;
        l_JSON["TutTreasureRoom"] = m_FirstTreasureRoom;
        l_JSON["QuickNavDrina"] = m_SeenQuickNavDrinaPopup;
        l_JSON["QuickNavNewSkill"] = m_NewSkillUnlocked;
        l_JSON["QuickNavSkillUpgrade"] = m_SkillUpgraded;
        l_JSON["QuickNavLegendary"] = m_LegendaryUnlocked;
        l_JSON["MP2HelpActive"] = m_MP2HelpActive;
        l_JSON["TutQuestMaster_2"] = m_FirstQuestBoard_2;
        l_JSON["TutFirstLoginAfterv2Update"] = m_FirstLoginAfterv2Update;
        l_JSON["QuickNavNewSkillTag"] = m_NewSkillTag;
        l_JSON["QuickNavNewSkillLevel"] = m_NewSkillLevel;
        l_JSON["QuickNavNewDye"] = m_NewDyeUnlocked;
        l_JSON["QuickNavNewDyeTag"] = m_NewDyeTag;

        return JsonHelper.Serialize(l_JSON, false);
    }

    /// <summary>
    /// Gets the default tutorial screen data.
    /// </summary>
    public static TutorialScreensData GetDefault()
    {
        TutorialScreensData l_DefaultData = new TutorialScreensData();

        // Set the default values.
        l_DefaultData.m_FirstGreenhaven = false;
        l_DefaultData.m_FirstMerchant = false;
        l_DefaultData.m_FirstArmoury = false;
        l_DefaultData.m_FirstQuestBoard = false;
        l_DefaultData.m_FirstSkillsMenu = false;
        l_DefaultData.m_FirstLair = false;
        l_DefaultData.m_FirstLairGold = false;
        l_DefaultData.m_FirstQuest = false;
        l_DefaultData.m_FirstDamageTaken = false;
        l_DefaultData.m_FirstObjective = false;
        l_DefaultData.m_FirstTreasureRoom = false;
        l_DefaultData.m_SeenQuickNavDrinaPopup = false;
        l_DefaultData.m_NewSkillUnlocked = false;
        l_DefaultData.m_SkillUpgraded = false;
        l_DefaultData.m_LegendaryUnlocked = false;
        l_DefaultData.m_MP2HelpActive = false;
        l_DefaultData.m_FirstQuestBoard_2 = false;
        l_DefaultData.m_FirstLoginAfterv2Update = false;
        l_DefaultData.m_NewSkillTag = string.Empty;
        l_DefaultData.m_NewSkillLevel = -1; //full re-set
        l_DefaultData.m_NewDyeUnlocked = false;
        l_DefaultData.m_NewDyeTag = string.Empty;

        return l_DefaultData;
    }

	public void ResetInstance()
	{
		m_FirstGreenhaven = false;
        m_FirstMerchant = false;
        m_FirstArmoury = false;
        m_FirstQuestBoard = false;
        m_FirstSkillsMenu = false;
        m_FirstLair = false;
        m_FirstLairGold = false;
        m_FirstQuest = false;
        m_FirstDamageTaken = false;
        m_FirstObjective = false;
        m_FirstTreasureRoom = false;
        m_FirstQuestBoard_2 = false;
        m_FirstLoginAfterv2Update = false;
        m_SeenQuickNavDrinaPopup = false;
        m_NewSkillUnlocked = false;
        m_NewSkillTag = string.Empty;
        m_NewSkillLevel = 0;
        m_SkillUpgraded = false;
        m_LegendaryUnlocked = false;
        m_NewDyeUnlocked = false;
        m_NewDyeTag = string.Empty;
        m_MP2HelpActive = false;
        m_LairHasGold = false;
	}
}

/// <summary>
/// Character stat tracking data. Used to track things we want to keep track of for specific characters where the data should not be 
/// set in the user profile.
/// </summary>
[System.Serializable]
public class CharacterStatTrackingData
{
    public int m_TimePlayedInMinutes;

	// Loading
	/// <summary>
	/// Return a User Object from a JSON Object
	/// </summary>
	public static CharacterStatTrackingData GetFromJSON(string a_JSON)
	{
		CharacterStatTrackingData l_CharacterStatTrackingData = new CharacterStatTrackingData();

		// Grab the JSON dictionary.
		Dictionary<string, object> l_JSONDictionary = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

		// The value is kept as a long in JSON and narrowed to int here.
		l_CharacterStatTrackingData.m_TimePlayedInMinutes = (int)DatabaseBaseObject.GetLongValueFromDict(l_JSONDictionary, "timePlayed", 0, true);

		return l_CharacterStatTrackingData;
	}
		
	/// <summary>
	/// Converts object contents to a JSON string.
	/// </summary>
	public string ToJSON()
	{
		Dictionary<string, object> l_JSON = new Dictionary<string, object>();

        l_JSON["timePlayed"] = m_TimePlayedInMinutes;

		return JsonHelper.Serialize(l_JSON, false);
	}

	/// <summary>
	/// Gets the default character stat tracking data.
	/// </summary>
	public static CharacterStatTrackingData GetDefault()
	{
		CharacterStatTrackingData l_DefaultData = new CharacterStatTrackingData();

		// Set default data.
        l_DefaultData.m_TimePlayedInMinutes = 0;

		return l_DefaultData;
	}

	public void ResetInstance()
	{
		m_TimePlayedInMinutes = 0;
	}
}

/// <summary>
/// Experience multiplier item tracking data. Used to track if we have the experience doubler active.
/// </summary>
[System.Serializable]
public class ExperienceMultiplierItemTrackingData
{

    public DateTime m_LastTimeAddedExperienceDoubler;
    public float m_NumHoursToLastFor;
    public float m_ExperienceMultiplier;

    // Loading
    /// <summary>
    /// Return a User Object from a JSON Object
    /// </summary>
    public static ExperienceMultiplierItemTrackingData GetFromJSON(string a_JSON)
    {
        ExperienceMultiplierItemTrackingData l_ExperienceMultiplierItemTrackingData = new ExperienceMultiplierItemTrackingData();
        l_ExperienceMultiplierItemTrackingData.m_LastTimeAddedExperienceDoubler = DateTime.MinValue;
        // Grab the JSON dictionary.
        Dictionary<string, object> l_JSONDictionary = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

        string l_DateTimeString = DatabaseBaseObject.GetValueFromDict<string>(l_JSONDictionary, "lastTimeDoubler", null, true);

        if(string.IsNullOrEmpty(l_DateTimeString) == false)
        {
            // On a failed parse, TryParse writes DateTime.MinValue into the field.
            DateTime.TryParse(l_DateTimeString, out l_ExperienceMultiplierItemTrackingData.m_LastTimeAddedExperienceDoubler);
        }

        l_ExperienceMultiplierItemTrackingData.m_NumHoursToLastFor = DatabaseBaseObject.GetFloatValueFromDict(l_JSONDictionary, "hoursToLast", 0, true);
        l_ExperienceMultiplierItemTrackingData.m_ExperienceMultiplier = DatabaseBaseObject.GetFloatValueFromDict(l_JSONDictionary, "multiplier", 2, true);
        return l_ExperienceMultiplierItemTrackingData;
    }

    /// <summary>
    /// Converts object contents to a JSON string.
    /// </summary>
    public string ToJSON()
    {
        Dictionary<string, object> l_JSON = new Dictionary<string, object>();

        l_JSON["lastTimeDoubler"] = m_LastTimeAddedExperienceDoubler.ToString();
        l_JSON["hoursToLast"] = m_NumHoursToLastFor;
        l_JSON["multiplier"] = m_ExperienceMultiplier;

        return JsonHelper.Serialize(l_JSON, false);
    }

    /// <summary>
    /// Gets the default experience multiplier item tracking data.
    /// </summary>
    public static ExperienceMultiplierItemTrackingData GetDefault()
    {
        ExperienceMultiplierItemTrackingData l_DefaultData = new ExperienceMultiplierItemTrackingData();

        // Set default data.
        l_DefaultData.m_LastTimeAddedExperienceDoubler = DateTime.MinValue;
        l_DefaultData.m_NumHoursToLastFor = 0;
        l_DefaultData.m_ExperienceMultiplier = 2;
        
        return l_DefaultData;
    }
    
    /// <summary>
    /// Mark that they just purhcased the multiplier
    /// </summary>
    public void JustPurchasedMultiplier(float a_NumHoursToLastFor, float a_ExperienceMultiplierAmount)
    {
        m_LastTimeAddedExperienceDoubler = JALVIBEXServerManager.m_LastServerTime;
        m_NumHoursToLastFor = a_NumHoursToLastFor;
        m_ExperienceMultiplier = a_ExperienceMultiplierAmount;
    }

    /// <summary>
    /// Does the character have experience doubler active?
    /// </summary>
    public bool HasExperienceDoublerActive()
    {
        DateTime l_CurServerTime = JALVIBEXServerManager.m_LastServerTime;
        // A duration of 0 counts as no booster, even right after purchase. Elapsed time is
        // measured against the last known server time, not the device clock. Example: added at
        // 10:00 for 2 hours, so it stays active through 12:00 inclusive.
        if ((l_CurServerTime - m_LastTimeAddedExperienceDoubler).TotalHours <= m_NumHoursToLastFor && m_NumHoursToLastFor != 0.0f)
        {
            return true;
        }

        return false;
    }

	public TimeSpan GetExperienceDoubleRemainingTime()
	{
        DateTime l_CurServerTime = JALVIBEXServerManager.m_LastServerTime;
        TimeSpan l_ObjectiveTimeSpan = System.TimeSpan.FromHours(m_NumHoursToLastFor);
        TimeSpan l_TimeElapsed = l_CurServerTime - m_LastTimeAddedExperienceDoubler;
        // This goes negative once the booster has expired; callers must clamp it themselves.
        l_ObjectiveTimeSpan = l_ObjectiveTimeSpan - l_TimeElapsed;
        return l_ObjectiveTimeSpan;
    }

    public void ResetInstance()
    {
        m_LastTimeAddedExperienceDoubler = System.DateTime.MinValue;
        m_NumHoursToLastFor = 0;
        // The reset multiplier is 1, while GetDefault and loading default to 2.
        m_ExperienceMultiplier = 1;
    }
}

[Serializable]
public sealed class CharacterUniqueEventData
{
    private const string SEPARATOR = ",";

    // Variables.

    /// <summary>
    /// Hash table containing the unique events completed. To save space,
    /// only events that are completed are stored in here.
    /// </summary>
    private HashSet<UniqueEvent> m_CompletedEvents;

    // Constructors and Destructors.

    private CharacterUniqueEventData(
        HashSet<UniqueEvent> a_CompletedEvents = null)
    {
        // NOTE: The string to array operations occur when storing a database here,
        // so they are stable as long as we do not re-order things. During
        // deserialization, any invalid indices are ignored.
        m_CompletedEvents = a_CompletedEvents ?? new HashSet<UniqueEvent>();
    }

    // Properties.

    public string JSON_DICT_KEY
    {
        get
        {
            return "unique_event_data";
        }
    }

    public int Count
    {
        get
        {
            return m_CompletedEvents.Count;
        }
    }

    // Functions.

    /// <summary>
    /// Marks the indicated event as Complete, assuming it is in a valid state,
    /// (e.g. not marked as Complete at the moment).
    /// </summary>
    /// <returns>True if marking the event was successful, false otherwise.</returns>
    public bool MarkEventAsComplete(UniqueEvent a_Event)
    {
        // Default (0) is reserved and never stored, so it always reads as not completed.
        if (a_Event == UniqueEvent.Default)
        {
            return false;
        }

        if (m_CompletedEvents.Contains(a_Event))
        {
            return false;
        }

        m_CompletedEvents.Add(a_Event);
        return true;
    }

    public bool IsEventCompleted(UniqueEvent a_Event)
    {
        if (a_Event == UniqueEvent.Default)
        {
            return false;
        }

        return m_CompletedEvents.Contains(a_Event);
    }

    public string ToCSVString()
    {
        if (m_CompletedEvents == null ||
            m_CompletedEvents.Count < 1)
        {
            // An empty set serializes to null, not to an empty string; FromCSVString treats both
            // as empty.
            return null;
        }

        string l_String = null;

        foreach (CharacterUniqueEventData.UniqueEvent l_Event in m_CompletedEvents)
        {
            if (l_Event == CharacterUniqueEventData.UniqueEvent.Default)
            {
                continue;
            }

            if (!string.IsNullOrEmpty(l_String))
            {
                // Not the first iteration.
                l_String += (SEPARATOR + l_Event.ToString());
            }
            else
            {
                // First iteration.
                l_String = l_Event.ToString();
            }
        }

        return l_String;
    }

    public static CharacterUniqueEventData FromCSVString(string a_String)
    {
        string[] l_ParsedStrings = null;

        HashSet<UniqueEvent> l_CompletedEvents = null;
        if (!string.IsNullOrEmpty(a_String))
        {
            l_ParsedStrings = a_String.Split(SEPARATOR.ToCharArray(),
                                             System.StringSplitOptions.RemoveEmptyEntries);

            if (l_ParsedStrings != null  &&
                l_ParsedStrings.Length > 0)
            {
                l_CompletedEvents = new HashSet<CharacterUniqueEventData.UniqueEvent>();

                for (var i = 0; i < l_ParsedStrings.Length; i += 1)
                {
                    // Names that are not defined are skipped. Enum.IsDefined also accepts numeric
                    // strings only when they match a defined value.
                    if (!Enum.IsDefined(
                            typeof(CharacterUniqueEventData.UniqueEvent),
                            l_ParsedStrings[i]))
                    {
                        continue;
                    }

                    CharacterUniqueEventData.UniqueEvent l_CurrEvent = (CharacterUniqueEventData.UniqueEvent)Enum.Parse(
                        typeof(CharacterUniqueEventData.UniqueEvent),
                        l_ParsedStrings[i]);

                    if (l_CurrEvent == CharacterUniqueEventData.UniqueEvent.Default)
                    {
                        continue;
                    }

                    l_CompletedEvents.Add(l_CurrEvent);
                }
            }
        }

        // A null set makes the constructor create an empty one, so m_CompletedEvents is never
        // null.
        return new CharacterUniqueEventData(l_CompletedEvents);
    }

    // Static experts.

    public static CharacterUniqueEventData CreateEmpty()
    {
        return new CharacterUniqueEventData();
    }

    public void Cheat_ResetAllUniqueEventData()
    {
    }

    // Definitions.

    public enum UniqueEvent : uint
    {
        /// <summary>
        /// DO NOT USE: Signifies a default value.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Equipped captain gloves for the first time.
        /// </summary>
        ReceivedCaptainGloves = 1,

        /// <summary>
        /// Equipped captain boots for the first time.
        /// </summary>
        ReceivedCaptainBoots = 2,

        /// <summary>
        /// Equipped captain pants for the first time.
        /// </summary>
        ReceivedCaptainPants = 3,

        /// <summary>
        /// Equipped captain chest armour for the first time.
        /// </summary>
        ReceivedCaptainChest = 4,
        
        /// <summary>
        /// Equipped captain cloak for the first time.
        /// </summary>
        ReceivedCaptainCloak = 5
    }
}
