/*
 * Holds all of one character's saved state and converts it to and from a dictionary of strings
 * keyed by section name. Start or Start(string) must run after construction: they hook the
 * appearance callback, fill in defaults or parse a save, raise OnPlayerDataLoaded, and request the
 * server profile when logged in. Saving builds a fresh m_SaveDict, lets OnAboutToSave handlers add
 * their own entries through AddToSaveDict(key, data), then serialises it. The result goes to
 * PlayerPrefs or, in server mode, together with derived combat stats to the server or the local
 * save manager. Items live in the shared adv_InventoryManager instance rather than in this object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;


public class PlayerData
{
	public PlayerAppearanceData m_PlayerAppearance;
	public PlayerEquipmentData m_PlayerEquipment;
	public adv_InventoryManager m_FullInventory;
	public PlayerBaseCombatData m_PlayerCombat;
	public PlayerProfileData m_PlayerProfile;
    public CurrentPetData m_CurrentPet;
    public LairData m_LairData;
    public MerchantSaveData m_MerchData;
    public TutorialScreensData m_TutorialData;
    public CharacterStatTrackingData m_CharacterStatTrackingData;
    public ExperienceMultiplierItemTrackingData m_ExperienceMultiplierItemTrackingData;
    private CharacterUniqueEventData m_CharacterUniqueEventData;

    public bool m_LoadedFromServer;

	/// <summary>
	/// Rebuilt on every save. Entries go in through Dictionary.Add, which throws on a key already
	/// present, so each save path must start from a new dictionary.
	/// </summary>
	private Dictionary<string,string> m_SaveDict = new Dictionary<string, string>();

	/// <summary>
	/// Creates an empty record on first access when no save supplied one, so callers never get
	/// null.
	/// </summary>
	public CharacterUniqueEventData CharacterUniqueEventData
	{
		get
		{
			//Handle backwards compatability where this would be null when older save data was loaded.
			if(m_CharacterUniqueEventData == null) m_CharacterUniqueEventData = CharacterUniqueEventData.CreateEmpty();
			return m_CharacterUniqueEventData;
		}
	}


	public event Action<PlayerData> OnAboutToSave;
	public event Action<Dictionary<string, string>> OnJustLoadedSaveGame;
	public event Action OnPlayerDataLoaded;



	/// <summary>
	/// Every section gets a fresh instance here. Start later replaces combat and merchant data with
	/// defaults, and FromSerialized replaces whichever sections the save contains.
	/// </summary>
	public PlayerData()
	{
		//Create all the sub-data things.
		m_PlayerEquipment = new PlayerEquipmentData();
		m_PlayerAppearance = new PlayerAppearanceData();
		m_PlayerCombat = new PlayerBaseCombatData();
		m_PlayerProfile = new PlayerProfileData();
	    m_CurrentPet = new CurrentPetData();
        m_LairData = new LairData();
        m_MerchData = new MerchantSaveData();
        m_TutorialData = new TutorialScreensData();
	    m_CharacterStatTrackingData = new CharacterStatTrackingData();
		m_ExperienceMultiplierItemTrackingData = new ExperienceMultiplierItemTrackingData();
	}

    /// <summary>
    /// This will return the name of the character model the player is using
    /// as their alt-version, if applicable. Otherwise it will return the regular name.
    /// </summary>
    public string AccountNameModelOverride
    {
        // When m_PlayerModelOverride differs from None, the stored int is cast back to the enum
        // and its member name is returned; an int matching no member comes back as its digits, per
        // Enum.ToString. A null appearance or None falls back to m_AccountName.
        get
        {
            //Handle backwards compat (if this is null, it means it was from an older save)
            if (m_PlayerAppearance != null && m_PlayerAppearance.m_PlayerModelOverride != (int) PlayerAppearanceData.CharacterModelOverride.None)
            {
                return ((PlayerAppearanceData.CharacterModelOverride) m_PlayerAppearance.m_PlayerModelOverride)
                    .ToString();
            }

            else
            {
                return m_PlayerProfile.m_AccountName;
            }
        }
    }

    /// <summary>
    /// This will return the name of the character model the player is using
    /// as their alt-version, if applicable. Otherwise it will return the regular name.
    /// </summary>
    public string DisplayNameModelOverride
    {
        // Same rule as AccountNameModelOverride, but the fallback is m_PlayerName.
        get
        {
            //Handle backwards compat (if this is null, it means it was from an older save)
            if (m_PlayerAppearance != null && m_PlayerAppearance.m_PlayerModelOverride != (int)PlayerAppearanceData.CharacterModelOverride.None)
            {
                return ((PlayerAppearanceData.CharacterModelOverride)m_PlayerAppearance.m_PlayerModelOverride)
                    .ToString();
            }
            else
            {
                return m_PlayerProfile.m_PlayerName;
            }
        }
    }

    /// <summary>
    /// Fresh-start path: subscribes SetAppearanceData, takes the shared inventory, defaults combat
    /// and merchant data and clears m_LoadedFromServer.
    /// </summary>
    public void Start()
    {
        CharacterCustomiser.SavedCharacterAppearanceDelegate += SetAppearanceData;
	    m_LoadedFromServer = false;

        
        //This is the first time the game has been run on this device.

        m_FullInventory = adv_InventoryManager.m_InventManager;

        //Default everything
        m_PlayerCombat = PlayerBaseCombatData.GetDefault();
        m_MerchData = MerchantSaveData.GetDefault();
        

	    // Raised before the profile request, so listeners see the default data first; the profile
	    // arrives later through CurrentUser's callback.
	    if (OnPlayerDataLoaded != null)
	    {
		    OnPlayerDataLoaded();
	    }

	    //If we are logged in, always load the profile from the server
	    if (CurrentUser.instance.isLoggedIn())
	    {
	        JALVIBEXServerManager.GetProfile(CurrentUser.instance.OnGetProfileResponse);
	    }
	}

    /// <summary>
    /// Reads gender from PersistentPlayerData.m_PlayerData rather than from this object, so that
    /// static instance must already be set and hold appearance data.
    /// </summary>
    public void ReadyDefaultInventory()
    {
        m_PlayerEquipment = PlayerEquipmentData.GetDefault( PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerIsMale);

        MakeDefaultInventory( PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerIsMale );
    }

    /// <summary>
    /// Each starter item is added only if missing, so repeated calls don't duplicate gear, but a
    /// bag is added on every call. For a female character the suffix turns "Chest_RoughCloth" into
    /// "Chest_RoughCloth_Female"; the weapons and cloak carry no suffix.
    /// </summary>
    protected void MakeDefaultInventory(bool a_isMale)
    {
        //Setup a default backpack but dont add the default gears.
        adv_InventoryManager.m_InventManager.AddBag(null, string.Empty);

        string genderextension = (a_isMale)
            ? string.Empty : "_Female";
        if (!adv_InventoryManager.m_InventManager.HasItem("Chest_RoughCloth" +  genderextension ))
            adv_InventoryManager.m_InventManager.AddItem("Chest_RoughCloth" + genderextension);
        if (!adv_InventoryManager.m_InventManager.HasItem("Boots_RoughCloth" + genderextension))
            adv_InventoryManager.m_InventManager.AddItem("Boots_RoughCloth" + genderextension);
        if (!adv_InventoryManager.m_InventManager.HasItem("Pants_RoughCloth" + genderextension))
            adv_InventoryManager.m_InventManager.AddItem("Pants_RoughCloth" + genderextension);

        if (!adv_InventoryManager.m_InventManager.HasItem("Weapon"))
            adv_InventoryManager.m_InventManager.AddItem("Weapon");

        if (!adv_InventoryManager.m_InventManager.HasItem("Weapon_600"))
            adv_InventoryManager.m_InventManager.AddItem("Weapon_600");

        if (!adv_InventoryManager.m_InventManager.HasItem("Weapon_610"))
            adv_InventoryManager.m_InventManager.AddItem("Weapon_610");

        if (!adv_InventoryManager.m_InventManager.HasItem("Cloak_01"))
            adv_InventoryManager.m_InventManager.AddItem("Cloak_01");
    }

	/// <summary>
	/// Saved-game path: the inventory reference has to be set before FromSerialized, which loads
	/// items into it.
	/// </summary>
	public void Start(string a_JSON)
	{
	    CharacterCustomiser.SavedCharacterAppearanceDelegate += SetAppearanceData;

		//Load the data from the save (and whatever random stuff needs to be derrived from the data.
		m_FullInventory = adv_InventoryManager.m_InventManager;

		FromSerialized(a_JSON);

        //This data was loaded from a save - because of this, we cannot destroy previous save with defaults.
		m_LoadedFromServer = true;

		

	    // Fires only after the whole save has been parsed and the version fix-up has run.
	    if (OnPlayerDataLoaded != null)
	    {
		    OnPlayerDataLoaded();
	    }

		//If we are logged in, always load the profile from the server
	    if (CurrentUser.instance.isLoggedIn())
	    {
	        JALVIBEXServerManager.GetProfile(CurrentUser.instance.OnGetProfileResponse);
	    }
	}

	/// <summary>
	/// Unhooks the appearance callback so a discarded instance stops receiving updates. It then
	/// serialises the full save before clearing fields, since GetSaveString reads every section.
	/// Returns that string; m_CharacterUniqueEventData is left in place.
	/// </summary>
	public string Destroy()
	{
		//Remove old events
		CharacterCustomiser.SavedCharacterAppearanceDelegate -= SetAppearanceData;

		//Create appearance string incase this is needed
		string saveString = GetSaveString();

		//Empty any class-level data (so GC can clear it as best it can)
		m_PlayerAppearance = null;
		m_PlayerEquipment = null;
		m_PlayerCombat = null;
		m_PlayerProfile = null;
	    m_CurrentPet = null;
		m_FullInventory = null;
        m_LairData = null;
        m_MerchData = null;
        m_TutorialData = null;
        m_CharacterStatTrackingData = null;
        m_ExperienceMultiplierItemTrackingData = null;
		return saveString;
	}
    /// <summary>
    /// This will reset all of the class-level instances of player data
    /// whilst retaining the character appearance. This is used when you activate
    /// a character from the character select screen.
    /// </summary>
    public void ResetInstance()
    {
        //Clear equipment.
        m_PlayerEquipment.m_EquippedItems = new adv_Equipment[0];

        // m_FullInventory was taken from adv_InventoryManager.m_InventManager in Start, so this
        // empties the inventory the rest of the game uses.
        m_FullInventory.ClearInventory();
        // Each section resets its own state in place; m_CurrentPet is left unchanged as well as
        // the appearance.
        m_PlayerCombat.ResetInstance();
        m_PlayerProfile.ResetInstance();
        m_LairData.ResetInstance();
        m_MerchData.ResetInstance();
        m_TutorialData.ResetInstance();
        m_CharacterStatTrackingData.ResetInstance();
        m_ExperienceMultiplierItemTrackingData.ResetInstance();

        m_LoadedFromServer = false;

		// A new empty record forgets completed unique events, so the level rewards in
		// PerformUniqueEventCheck can be granted again.
		m_CharacterUniqueEventData = CharacterUniqueEventData.CreateEmpty();
    }

    //Data Getters ----

    private void SetAppearanceData(PlayerAppearanceData a_Data, string a_Name)
	{
		// Runs through CharacterCustomiser.SavedCharacterAppearanceDelegate while this instance is
		// subscribed. The profile is created if still null so the name has somewhere to go.
		m_PlayerAppearance = a_Data;
		if (m_PlayerProfile == null)
			m_PlayerProfile = new PlayerProfileData();

		m_PlayerProfile.m_PlayerName = a_Name;

        //If this function is called, the data is from the server.
        //Make sure the save string is ready to be sabed to the server.
        m_LoadedFromServer = true;
    }

	public void AddToSaveDict()
	{
		// Full local save: eleven JSON sections plus the unique events as CSV, the same twelve
		// keys FromSerialized reads back.
		m_SaveDict.Add("Appearance", m_PlayerAppearance.ToJSON());
		m_SaveDict.Add("Equipment", m_PlayerEquipment.ToJSON());
		m_SaveDict.Add("CombatInfo", m_PlayerCombat.ToJSON());
		m_SaveDict.Add("ProfileInfo", m_PlayerProfile.ToJSON());
	    m_SaveDict.Add("PetInfo", m_CurrentPet.ToJSON());
	    m_SaveDict.Add("Inventory", m_FullInventory.ToJSON(false));
        m_SaveDict.Add("LairData", m_LairData.ToJSON());
        m_SaveDict.Add("Merchant", m_MerchData.ToJSON());
        m_SaveDict.Add("TutorialScreens", m_TutorialData.ToJSON());
        m_SaveDict.Add("CharacterStats", m_CharacterStatTrackingData.ToJSON());
        m_SaveDict.Add("ExpDoubler",m_ExperienceMultiplierItemTrackingData.ToJSON());
		m_SaveDict.Add("unique_event_data", CharacterUniqueEventData.ToCSVString());
	}
    //This saves everything that needs to exist on the save file that the server can read.
    public void PrepareSaveDictForServer()
    {
        // Only the sections that travel inside the server save string. Appearance, equipment,
        // profile, pet and inventory are sent as separate arguments in SaveToFile instead. Combat
        // uses ServerToJSON, the format FromServerSerialised reads with ServerGetFromJSON.
        m_SaveDict.Add("CombatInfo", m_PlayerCombat.ServerToJSON());
        m_SaveDict.Add("LairData", m_LairData.ToJSON());
        m_SaveDict.Add("Merchant", m_MerchData.ToJSON());
        m_SaveDict.Add("TutorialScreens", m_TutorialData.ToJSON());
        m_SaveDict.Add("CharacterStats", m_CharacterStatTrackingData.ToJSON());
        m_SaveDict.Add("ExpDoubler", m_ExperienceMultiplierItemTrackingData.ToJSON());
        m_SaveDict.Add("unique_event_data", CharacterUniqueEventData.ToCSVString());
    }


    /// <summary>
    /// Appearance, Equipment, CombatInfo, ProfileInfo and PetInfo are read with the indexer, so a
    /// save missing any of them throws KeyNotFoundException. When LairData, Merchant or
    /// TutorialScreens is absent, the current object is kept. When CharacterStats, ExpDoubler or
    /// unique event data is absent, that section is reset to its default.
    /// </summary>
    public void FromSerialized(string a_JSON)
	{
		//Load the save data
		Dictionary<string, string> loadedDic = JsonHelper.Deserialize<Dictionary<string, string>>(a_JSON);
	    
		//Let others know the save dict has been loaded
		if (OnJustLoadedSaveGame != null)
		{
			// Raised before any field is assigned, so handlers see the raw dictionary while the
			// sections still hold their previous values.
			OnJustLoadedSaveGame(loadedDic);
		}

		//Load the data from dict.
		
		m_PlayerAppearance = PlayerAppearanceData.GetFromJSON(loadedDic["Appearance"]);
		m_PlayerEquipment = PlayerEquipmentData.GetFromJSON(loadedDic["Equipment"]);
		m_PlayerCombat = PlayerBaseCombatData.GetFromJSON(loadedDic["CombatInfo"]);
		m_PlayerProfile = PlayerProfileData.GetFromJSON(loadedDic["ProfileInfo"]);
		m_CurrentPet = CurrentPetData.GetFromJSON(loadedDic["PetInfo"]);

        if (loadedDic.ContainsKey("LairData"))
            m_LairData = LairData.GetFromJSON(loadedDic["LairData"]);


        // m_FullInventory must already be assigned; Start(string) sets it before calling here.
        if (loadedDic.ContainsKey("Inventory"))
            m_FullInventory.FromSerialized(loadedDic["Inventory"]);

        if (loadedDic.ContainsKey("Merchant"))
        {
            m_MerchData = MerchantSaveData.GetFromJSON(loadedDic["Merchant"]);
        }

        if (loadedDic.ContainsKey("TutorialScreens"))
        {
            m_TutorialData = TutorialScreensData.GetFromJSON( loadedDic["TutorialScreens"]);
        }

	    if (loadedDic.ContainsKey("CharacterStats"))
	    {
	        m_CharacterStatTrackingData = CharacterStatTrackingData.GetFromJSON(loadedDic["CharacterStats"]);
	    }
	    else
	    {
	        m_CharacterStatTrackingData = CharacterStatTrackingData.GetDefault();
	    }

		if (loadedDic.ContainsKey("ExpDoubler"))
		{
			m_ExperienceMultiplierItemTrackingData = ExperienceMultiplierItemTrackingData.GetFromJSON(loadedDic["ExpDoubler"]);
		}
		else
		{
			m_ExperienceMultiplierItemTrackingData = ExperienceMultiplierItemTrackingData.GetDefault();
		}

		if (loadedDic.ContainsKey("unique_event_data"))
			m_CharacterUniqueEventData = CharacterUniqueEventData.FromCSVString(loadedDic["unique_event_data"]);
		else
			m_CharacterUniqueEventData = CharacterUniqueEventData.CreateEmpty();
		// Runs last so it sees the loaded combat class, pet index and appearance.
		ConfirmVersionConsistency();
	}

    /// <summary>
    /// Older saves have no class, so it is inferred from the pet; for example, a pet index equal to
    /// Pet.Chick gives Mage, and index 0 gives Rogue. The fix-up saves straight away, so the next
    /// load finds a known class and skips this. If the pet index matches none of the four cases,
    /// the class stays Unknown and this block runs again on each load.
    /// </summary>
    public void ConfirmVersionConsistency()
    {
        //Handle fix up of older save file (which did not have class specified)
        if (m_PlayerCombat.m_PlayerClass == (int) PlayerBaseCombatData.PlayerClass.Unknown)
        {
            if (m_CurrentPet.m_PetIndex == 0) m_PlayerCombat.m_PlayerClass = (int) PlayerBaseCombatData.PlayerClass.Rogue;
            if (m_CurrentPet.m_PetIndex == (int) CurrentPetData.Pet.Dove) m_PlayerCombat.m_PlayerClass = (int)PlayerBaseCombatData.PlayerClass.Tank;
            if (m_CurrentPet.m_PetIndex == (int) CurrentPetData.Pet.Chick) m_PlayerCombat.m_PlayerClass = (int)PlayerBaseCombatData.PlayerClass.Mage;
            if (m_CurrentPet.m_PetIndex == (int) CurrentPetData.Pet.Penguin ) m_PlayerCombat.m_PlayerClass = (int)PlayerBaseCombatData.PlayerClass.Support;

            //Generate a new pet scalar for the pets from before this was included
            m_PlayerAppearance.m_PetScalar = UnityEngine.Random.Range(0.3f,0.7f);
            SaveToFile();
        }
    }


    public string ServerInventoryToJSON()
    {
        return m_FullInventory.ToJSON(false);
    }

    public void ServerInventoryFromJSON(string a_JSON)
    {
        // Clears first so items already held are not kept alongside the server copy.
        m_FullInventory.ClearInventory();
        m_FullInventory.FromSerialized(a_JSON);
    }

    /// <summary>
    /// Counterpart of PrepareSaveDictForServer, reading only the sections that path writes.
    /// CombatInfo and Merchant are required here, so a missing one throws, whereas Merchant is
    /// optional in FromSerialized. No version fix-up runs.
    /// </summary>
    public void FromServerSerialised(string a_JSON)
    {
        //Load the save data
        Dictionary<string, string> loadedDic = JsonHelper.Deserialize<Dictionary<string, string>>(a_JSON);

        //Let others know the save dict has been loaded
        if (OnJustLoadedSaveGame != null)
        {
            OnJustLoadedSaveGame(loadedDic);
        }

        //Load the data from dict.
        m_PlayerCombat = PlayerBaseCombatData.ServerGetFromJSON(loadedDic["CombatInfo"]);
        if (loadedDic.ContainsKey("LairData"))
            m_LairData = LairData.GetFromJSON(loadedDic["LairData"]);
        m_MerchData = MerchantSaveData.GetFromJSON(loadedDic["Merchant"]);

        if (loadedDic.ContainsKey("TutorialScreens"))
        {
            m_TutorialData = TutorialScreensData.GetFromJSON(loadedDic["TutorialScreens"]);
        }

        if (loadedDic.ContainsKey("CharacterStats"))
        {
            m_CharacterStatTrackingData = CharacterStatTrackingData.GetFromJSON(loadedDic["CharacterStats"]);
        }
        else
        {
            m_CharacterStatTrackingData = CharacterStatTrackingData.GetDefault();
        }

		if (loadedDic.ContainsKey("ExpDoubler"))
		{
			m_ExperienceMultiplierItemTrackingData = ExperienceMultiplierItemTrackingData.GetFromJSON(loadedDic["ExpDoubler"]);
		}
		else
		{
			m_ExperienceMultiplierItemTrackingData = ExperienceMultiplierItemTrackingData.GetDefault();
		}

		if (loadedDic.ContainsKey("unique_event_data"))
			m_CharacterUniqueEventData = CharacterUniqueEventData.FromCSVString(loadedDic["unique_event_data"]);
		else
			m_CharacterUniqueEventData = CharacterUniqueEventData.CreateEmpty();
    }

    public void AddToSaveDict(string a_Key, string a_SerializedData)
    {
        // Lets OnAboutToSave handlers add their own sections; a key already written, such as
        // "CombatInfo", throws ArgumentException.
        m_SaveDict.Add(a_Key,a_SerializedData);
    }

    public string GetSaveStringForServer()
    {
        // Fresh dictionary first, so the fixed keys added next cannot collide with the previous
        // save's entries.
        m_SaveDict = new Dictionary<string, string>();
        PrepareSaveDictForServer();

        //Refresh all the subdata's save strings.
        //(check to assign things to savedict)
        if (OnAboutToSave != null)
        {
            OnAboutToSave(this);
        }

        // Always compact JSON, holding the server subset plus whatever the handlers added.
        return JsonHelper.Serialize(m_SaveDict, false);
    }

	/// <summary>
	/// Same sequence as GetSaveStringForServer, but with the full section set; a_Pretty only
	/// changes formatting.
	/// </summary>
	private string GetSaveString(bool a_Pretty = false)
	{
		//Create new save dictionary
		m_SaveDict = new Dictionary<string, string>();
		AddToSaveDict();

		//Refresh all the subdata's save strings.
		//(check to assign things to savedict)
		if (OnAboutToSave != null)
		{
			OnAboutToSave(this);
		}

		return JsonHelper.Serialize(m_SaveDict, a_Pretty);
	}

    /// <summary>
    /// Parameterless method handed to GameSaveBrokenPopup.ShowPopup as the retry action; it repeats
    /// the full save with compact output.
    /// </summary>
    public void SaveToFileAgain()
    {
        SaveToFile();
    }

	/// <summary>
	/// Server mode sends derived stats along with the save. Otherwise the full save string goes to
	/// PlayerPrefs under "saveString", the key PersistentPlayerData.Initialise reads, and a_Pretty
	/// applies only there.
	/// </summary>
	public void SaveToFile(bool a_Pretty = false)
    {
        if (Helper.IsUsingServer)
        {

            //Calculated variables
            KeyValuePair<float,float> wepch = PlayerCombatant.GetPlayerWeaponDamageAndSpeed();
            KeyValuePair<float, float> rwepch = PlayerCombatant.GetPlayerRangedWeaponDamageAndSpeed();

            Debug.Log("SAVINGDEBUG: About to save to server! Time is: " + DateTime.Now.ToLongTimeString());
            // Fetched once and reused for the health figure, which is rounded up, e.g. 120.2
            // becomes 121.
            int level = m_PlayerCombat.GetLevel();

            // Guest accounts go to the local save manager with identical arguments; only
            // non-guests make a network request.
            if (CorePersistent.Instance.IsGuestAccount == false)
            {
                //Save data to server
                ServerRequest sr = JALVIBEXServerManager.UpdateOnlyCharacterSave(m_PlayerProfile.m_CharacterId, //Character ID
                    level,
                    m_LairData.m_BondAmount,
                    m_LairData.m_MaxBondAmount,

                    Mathf.CeilToInt(PlayerCombatant.GetPlayerHealthStatic(level, null)),
                    wepch.Key,//Flat Damage
                    wepch.Value, //Speed
                    rwepch.Key,//Flat Damage
                    rwepch.Value, //Speed
                    PlayerCombatant.GetPlayerCriticalHit(),
                    PlayerCombatant.GetPlayerMovementSpeed(),
                    PlayerCombatant.GetPlayerArmour(),
                    GetSaveStringForServer(),

                    m_PlayerAppearance.ToJSON(),
                    m_PlayerEquipment.ToJSON(),
                    null,
                    m_PlayerCombat.ServerEquippedSkillsToJSON(),
                    m_PlayerCombat.ServerUnlockedSkillsToJSON(),
                    ServerInventoryToJSON(),
					CharacterUniqueEventData.ToCSVString(),
                    OnCharacterUpdateResponse);

                // Set on the request object after it is created; how retries run is up to
                // ServerRequest.
                sr.RetryCount = 3;
            }
            else
            {
                JALVIBEXLocalSaveManager.UpdateOnlyCharacterSave(m_PlayerProfile.m_CharacterId, //Character ID
                    level,
                    m_LairData.m_BondAmount,
                    m_LairData.m_MaxBondAmount,
                    Mathf.CeilToInt( PlayerCombatant.GetPlayerHealthStatic(level,null) ),
                    wepch.Key,//Flat Damage
                    wepch.Value, //Speed
                    rwepch.Key,//Flat Damage
                    rwepch.Value, //Speed
                    PlayerCombatant.GetPlayerCriticalHit(),
                    PlayerCombatant.GetPlayerMovementSpeed(),
                    PlayerCombatant.GetPlayerArmour(),
                    GetSaveStringForServer(),

                    m_PlayerAppearance.ToJSON(),
                    m_PlayerEquipment.ToJSON(),
                    null,
                    m_PlayerCombat.ServerEquippedSkillsToJSON(),
                    m_PlayerCombat.ServerUnlockedSkillsToJSON(),
                    ServerInventoryToJSON(),
					CharacterUniqueEventData.ToCSVString(),
                    OnCharacterUpdateResponse);
            }

            // Called right after the save is sent, not in the response callback, so it runs
            // whether or not the save later succeeds.
            CurrentUser.UpdateCurrency();
        }
        else
        {
            PlayerPrefs.SetString("saveString", GetSaveString(a_Pretty));
        }
    }

    /// <summary>
    /// Overload that receives a server response. On success it also closes an open save-retry
    /// popup. On failure it raises the failure event and shows the popup, whose retry calls
    /// SaveToFileAgain for a full resave.
    /// </summary>
    private void OnCharacterUpdateResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Character data updated successfully.");
            CharacterSavedToServerEvent(true);

            if (GameSaveBrokenPopup.Instance.gameObject.activeInHierarchy)
            {
                GameSaveBrokenPopup.Instance.FinishSaveRetry();
            }
        }
        else
        {
            Debug.LogError("Failed to update character data. Error: " + a_Response.m_Error);
            CharacterSavedToServerEvent(false);
            GameSaveBrokenPopup.ShowPopup(SaveToFileAgain);
        }
    }
    /// <summary>
    /// Overload without a response object, so the failure log has no server error text to report.
    /// </summary>
    private void OnCharacterUpdateResponse(bool a_Success)
    {
        if (a_Success)
        {
            Debug.Log("Character data updated successfully.");
            CharacterSavedToServerEvent(true);

            if (GameSaveBrokenPopup.Instance.gameObject.activeInHierarchy)
            {
                GameSaveBrokenPopup.Instance.FinishSaveRetry();
            }
        }
        else
        {
            Debug.LogError("Failed to update character data. Error: Unknown");
            CharacterSavedToServerEvent(false);
            GameSaveBrokenPopup.ShowPopup(SaveToFileAgain);
        }
    }


    /// <summary>
    /// Sends the whole server save string, not just tutorial data, and only in server mode;
    /// otherwise nothing is saved.
    /// </summary>
    public void SaveTutorialScreensServer(bool a_Pretty = false)
    {
        //Save to server
        if (Helper.IsUsingServer)
        {

            if (CorePersistent.Instance.IsGuestAccount == false)
            {
                //Save data to server
                JALVIBEXServerManager.UpdateOnlyTutorialScreenSave(m_PlayerProfile.m_CharacterId, //Character ID
                    GetSaveStringForServer(),
                    OnTutorialScreenSaveResponse);
            }
            else
            {
                JALVIBEXLocalSaveManager.UpdateOnlyTutorialScreenSave(GetSaveStringForServer(), OnTutorialScreenSaveResponse);
            }
        }
    }


    /// <summary>
    /// Unlike the character save, a failure here only logs: no retry popup and no failure event.
    /// </summary>
    private void OnTutorialScreenSaveResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Character data updated successfully.");
            CharacterSavedToServerEvent(true);

            if (GameSaveBrokenPopup.Instance.gameObject.activeInHierarchy)
            {
                GameSaveBrokenPopup.Instance.FinishSaveRetry();
            }
        }
        else
        {
            Debug.LogError("Tutorial screens update failed. Error: " + a_Response.m_Error);
        }
    }
    private void OnTutorialScreenSaveResponse(bool a_Success)
    {
        if (a_Success)
        {
            Debug.Log("Character data updated successfully.");
            CharacterSavedToServerEvent(true);
        }
        else
        {
            Debug.LogError("Tutorial screens update failed to save to local storage");
        }
    }

	/// <summary>
	/// Raised on success by every save response handler, and on failure only by the two character
	/// save handlers.
	/// </summary>
	protected void CharacterSavedToServerEvent(bool a_Success)
	{
		if (CharacterSavedToServer != null)
			CharacterSavedToServer(a_Success);
	}

	public event Action<bool> CharacterSavedToServer;


	//Return true if equipment is granted. False otherwise.
	public bool PerformUniqueEventCheck(out List<string> a_EquipmentAwarded)
	{
		// The list stays null when nothing is granted, so callers must check the return value
		// before using it.
		a_EquipmentAwarded = null;
		Debug.LogError("Performing unique event check");

		// Checks run in ascending level order and each grant returns at once, so at most one item
		// comes per call. For example, at level 72 with no events completed, the first call gives
		// the gauntlets, and later calls give the sabatons, greaves and platemail in turn; the
		// cloak waits for level 75.
		int currentLevel = m_PlayerCombat.GetLevel();
		bool receivedEquipment = false;

		if (currentLevel >= 55 && !CharacterUniqueEventData.IsEventCompleted(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainGloves))
		{
			// The event is marked complete before returning, so the award is recorded in memory
			// and kept only when the player data is next saved.
			CharacterUniqueEventData.MarkEventAsComplete(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainGloves);
			if (a_EquipmentAwarded == null) a_EquipmentAwarded = new List<string>();
			a_EquipmentAwarded.Add("Captains_Plate_Gauntlets");
			receivedEquipment = true;
			Debug.LogError("Granted armor: [" + "Captains_Plate_Gauntlets" + "]"); return receivedEquipment;
		}
		if (currentLevel >= 60 && !CharacterUniqueEventData.IsEventCompleted(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainBoots))
		{
			CharacterUniqueEventData.MarkEventAsComplete(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainBoots);
			if (a_EquipmentAwarded == null) a_EquipmentAwarded = new List<string>();
			a_EquipmentAwarded.Add("Captains_Plate_Sabatons");
			receivedEquipment = true;
			Debug.LogError("Granted armor: [" + "Captains_Plate_Sabatons" + "]"); return receivedEquipment;
		}
		if (currentLevel >= 65 && !CharacterUniqueEventData.IsEventCompleted(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainPants))
		{
			CharacterUniqueEventData.MarkEventAsComplete(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainPants);
			if (a_EquipmentAwarded == null) a_EquipmentAwarded = new List<string>();
			a_EquipmentAwarded.Add("Captains_Plate_Greaves");
			receivedEquipment = true;
			Debug.LogError("Granted armor: [" + "Captains_Plate_Greaves" + "]"); return receivedEquipment;
		}
		if (currentLevel >= 70 && !CharacterUniqueEventData.IsEventCompleted(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainChest))
		{
			CharacterUniqueEventData.MarkEventAsComplete(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainChest);
			if (a_EquipmentAwarded == null) a_EquipmentAwarded = new List<string>();
			a_EquipmentAwarded.Add("Captains_Platemail");
			receivedEquipment = true;
			Debug.LogError("Granted armor: [" + "Captains_Platemail" + "]"); return receivedEquipment;
		}
		if (currentLevel >= 75 && !CharacterUniqueEventData.IsEventCompleted(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainCloak))
		{
			CharacterUniqueEventData.MarkEventAsComplete(CharacterUniqueEventData.UniqueEvent.ReceivedCaptainCloak);
			if (a_EquipmentAwarded == null) a_EquipmentAwarded = new List<string>();
			a_EquipmentAwarded.Add("Captains_Cloak");
			receivedEquipment = true;
			Debug.LogError("Granted armor: [" + "Captains_Cloak" + "]"); return receivedEquipment;
		}
		return receivedEquipment;
	}
}
