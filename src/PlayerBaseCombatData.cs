using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System;

/// <summary>
/// NOTE: Class cannot be static as it is saved to a JSON file and needs to be accessed
/// </summary>
public class PlayerBaseCombatData
{
	//----------------------------------------------------------------------------
	//-------------- These are public so they're adjustable via
	//									Script Editor Window
	//----------------------------------------------------------------------------

	//EXP and Gold
	public int m_CurrentEXP;
	int m_CurrentGold;
	int m_GreenheartTokens;
    public int m_GoldGainedThisLevel;
    public int m_GoldSpentThisLevel;
    public int m_TokensGainedThisLevel;
    public int m_TokensSpentThisLevel;
	/// <summary>
	/// Classes of saves made before the class was stored (PlayerData.ConfirmVersionConsistency);
	/// Unknown is the unset -1 of m_PlayerClass.
	/// </summary>
	public enum PlayerClass { Unknown = -1, Rogue, Tank, Mage, Support }

	/// <summary>
	/// The class is saved inside the AttainedSkills map under the key "PlayerClass" and not in the
	/// base data; -1 means no class has been loaded.
	/// </summary>
	public int m_PlayerClass = -1; // DO NOT SERIALIZE PLAYER CLASS DATA WITH THE PlayerBaseCombatData OBJECT! THIS IS A LEGACY FIX FOR A PLAYER CLASS BUG!


	//Player base data
	float m_PlayerHealthMax;

	//Skill inventory
	public string[] m_EquippedSkills;
	public Dictionary<string, int> m_AttainedSkills;
	public List<string> m_NotYetEquippedUnlockedSkills;

	// Dye colour choice (equipment name (tag) => dye colour)
	public Dictionary<string, int> m_DyeChoices;

	// Dye button inventory ( colour tag => count )
	public Dictionary<string, int> m_DyeInventory;


	// Medal data integers
	public int m_TotalCompletedQuests;
	public int m_TotalTokensGained;
	public int m_TotalGoldGained;
	public bool m_hasSetTotals;
	public int m_Tier5QuestsCompleted;
	public int m_Tier5QuestsCompletedSeries2;
	
	public PlayerBaseCombatData()
	{
		// Server mode loads the live balances here; the loaders depend on this when they decide
		// whether to use saved values.
		if (Helper.IsUsingServer)
		{
			m_CurrentGold = CurrentUser.m_GoldBalance;
			m_GreenheartTokens = CurrentUser.m_TokensBalance;
		}

		// Four skill slots. GetDefault fills them with empty strings.
		m_EquippedSkills = new string[4];
		m_AttainedSkills = new Dictionary<string, int>();
		m_NotYetEquippedUnlockedSkills = new List<string>();

		m_DyeChoices = new Dictionary<string, int>();
		m_DyeInventory = new Dictionary<string, int>();

		m_PlayerClass = -1;

		//Register the Handler
		RegisterCombatVariablesAsStatic();
		OnLevelUp += CheckLevelUpMedals;
	}

	public int m_Level
	{
		get{ return GetLevel(); }
	}



	#region Events
	public event Action OnLevelUp;
	public event Action<int> GoldSet;
	public event Action<int> TokensSet;
	#endregion Events


	public int GetTier5QuestsCompletedForSeries(QuestSeries a_QuestSeries)
	{
		if (a_QuestSeries == QuestSeries.Series1)
		{
			return m_Tier5QuestsCompleted;
		}
		else if (a_QuestSeries == QuestSeries.Series2)
		{
			return m_Tier5QuestsCompletedSeries2;
		}

		// Combined flag values fall back to the Series1 count.
		Debug.LogError("Trying to get the number of tier 5 quests completed but the QuestSeries value is not valid! Make sure the quest series is set to only ONE value for tier 5 quests. Bit flagged enum values are invalid for tier 5 quests.");
		return m_Tier5QuestsCompleted;
	}

	public void IncreaseTier5QuestCompleted(QuestSeries a_QuestSeries)
	{
		if (a_QuestSeries == QuestSeries.Series1)
		{
			m_Tier5QuestsCompleted += 1;
		}
		else if (a_QuestSeries == QuestSeries.Series2)
		{
			m_Tier5QuestsCompletedSeries2 += 1;
		}
		else
		{
			Debug.LogError("Trying to increase tier 5 quests complete but the QuestSeries value is not valid! Make sure the quest series is set to only ONE value. Bit flagged enum values are invalid for tier 5 quests.");
		}
	}

	#region Greenheart Tokens
	public int GetGreenheartTokens()
	{
		return m_GreenheartTokens;
	}

	public void SetGreenheartTokens( int a_Tokens)
	{
		m_GreenheartTokens = a_Tokens;
		if(TokensSet != null)
		{
			TokensSet(a_Tokens);
		}
	}
	
	public void AddGreenheartTokens(int a_Tokens, bool a_AutoUpdateCurrency = true)
	{
		m_GreenheartTokens += a_Tokens;
		
		if (a_AutoUpdateCurrency)
		{
			CurrentUser.UpdateCurrency();
		}

		// A negative amount counts as spending, and 0 changes nothing. Lifetime totals grow only
		// after m_hasSetTotals is true, so gains made before the totals are loaded are not
		// counted.
		if (a_Tokens > 0)
			m_TokensGainedThisLevel += a_Tokens;
		else
			m_TokensSpentThisLevel += Mathf.Abs(a_Tokens);

		// Medal posting is tied to a_AutoUpdateCurrency, so batch callers that pass false get no
		// medal update.
		if(m_hasSetTotals && a_Tokens > 0){
			m_TotalTokensGained += a_Tokens;
			if (a_AutoUpdateCurrency)
			{
				UpdateOnlyTotalTokenMedals();
			}
		}
	}
	public void UpdateOnlyTotalTokenMedals()
	{
		List<string> medalsToSend = new List<string>();
		// Each threshold unlocks its medal locally only once reached, but all five IDs are always
		// posted with the current total. Guests post to the local save.
		if(m_TotalTokensGained >= 2000) { MedalFramework.instance.GetMedal("SA_GAME_50", m_TotalTokensGained); } medalsToSend.Add("SA_GAME_50");
		if(m_TotalTokensGained >= 1000) { MedalFramework.instance.GetMedal("SA_GAME_49", m_TotalTokensGained); } medalsToSend.Add("SA_GAME_49");
		if(m_TotalTokensGained >= 500) { MedalFramework.instance.GetMedal("SA_GAME_48", m_TotalTokensGained); } medalsToSend.Add("SA_GAME_48");
		if(m_TotalTokensGained >= 250) { MedalFramework.instance.GetMedal("SA_GAME_47", m_TotalTokensGained); } medalsToSend.Add("SA_GAME_47");
		if(m_TotalTokensGained >= 10) { MedalFramework.instance.GetMedal("SA_GAME_46", m_TotalTokensGained); } medalsToSend.Add("SA_GAME_46");
		if(medalsToSend.Count > 0){
			if(!CorePersistent.Instance.IsGuestAccount)
				JALVIBEXServerManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), m_TotalTokensGained, null);
			else
				JALVIBEXLocalSaveManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), m_TotalTokensGained, null);
		}
	}
	#endregion Greenheart Tokens



	
	/// <summary>
	/// Does nothing until totals are loaded. The quest count is sent to the server even for guest
	/// accounts; only the medal post switches to the local save.
	/// </summary>
	public void QuestCompleted(){
		if(m_hasSetTotals){
			Debug.LogWarning("Incremented Quest Int");
			m_TotalCompletedQuests += 1;
			JALVIBEXServerManager.SendQuestCompleted(m_TotalCompletedQuests, null);
			List<string> medalsToSend = new List<string>();
			if(m_TotalCompletedQuests >= 1000) { MedalFramework.instance.GetMedal("SA_GAME_12", m_TotalCompletedQuests); } medalsToSend.Add("SA_GAME_12");
			if(m_TotalCompletedQuests >= 500) { MedalFramework.instance.GetMedal("SA_GAME_11", m_TotalCompletedQuests); } medalsToSend.Add("SA_GAME_11");
			if(m_TotalCompletedQuests >= 100) { MedalFramework.instance.GetMedal("SA_GAME_10", m_TotalCompletedQuests); } medalsToSend.Add("SA_GAME_10");
			if(m_TotalCompletedQuests >= 10) { MedalFramework.instance.GetMedal("SA_GAME_9", m_TotalCompletedQuests); } medalsToSend.Add("SA_GAME_9");
			if(medalsToSend.Count > 0){
				if(!CorePersistent.Instance.IsGuestAccount)
					JALVIBEXServerManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), m_TotalCompletedQuests, null);
				else
					JALVIBEXLocalSaveManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), m_TotalCompletedQuests, null);
			}
		}else{
			Debug.LogWarning("Cannot Send Quest Increment as Data has not been populated!");
		}
	}

	//------===============================--------------------========================
	#region Static_Methods

	/// <summary>
	/// Get an instance of the class from JSON data
	/// </summary>
	/// <param name="a_JSON"></param>
	/// <returns></returns>
	public static PlayerBaseCombatData GetFromJSON(string a_JSON)
	{
		PlayerBaseCombatData theInstance = new PlayerBaseCombatData();

		// We'll end up with multiple dictionaries in a_JSON - 1 for each custom type (except for string or primitive types, they can be in the base dictionary)

		// Deserialize the entire dictionary to make sure we have a base dictionary (it'll be <string, string> to account for our custom object
		// types of passing them through a serializer first)
		Dictionary<string, string> o = JsonHelper.Deserialize<Dictionary<string, string>>(a_JSON);

		// Now run each sub-dictionary through the deserializer
		Dictionary<string, object> baseDict = JsonHelper.Deserialize<Dictionary<string, object>>(o["Base"]);

		// CURRENT_EXP
		theInstance.m_CurrentEXP = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "CurrentEXP", theInstance.m_CurrentEXP);

		// [Tier 5 Quest Data]
		theInstance.m_Tier5QuestsCompleted = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "Tier5Completed", 0);
		theInstance.m_Tier5QuestsCompletedSeries2 = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "Tier5CompletedSeries2", 0);

		// If No server - get local data
		if (theInstance.m_CurrentGold == 0)
			theInstance.m_CurrentGold = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "Gold", 0);
		if (theInstance.m_GreenheartTokens == 0)
			theInstance.m_GreenheartTokens = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "Tokens", 0);

		// ATTAINED_SKILLS
		theInstance.m_AttainedSkills = JsonHelper.Deserialize<Dictionary<string, int> >(o["AttainedSkills"]);
		// Pull the class out of the skill map so skill counts and lookups see only skills.
		if (theInstance.m_AttainedSkills.ContainsKey("PlayerClass"))
		{
			theInstance.m_PlayerClass = theInstance.m_AttainedSkills["PlayerClass"];
			theInstance.m_AttainedSkills.Remove("PlayerClass");
		}
        else
        {
            Debug.LogError("---- No player class data in passed JSON string!");
        }

		// EQUIPPED_SKILLS
		theInstance.m_EquippedSkills = JsonHelper.Deserialize<string[]>(o["EquippedSkills"]);


		// NOT_YET_EQUIPPED_SKILLS - doesn't exist in all databases
		if (o.ContainsKey("NotYetEquippedSkills"))
		{
			theInstance.m_NotYetEquippedUnlockedSkills = new List<string>(JsonHelper.Deserialize<string[]>(o["NotYetEquippedSkills"]));
		}

		// DYE_CHOICES - doesn't exist in all databases
		if (o.ContainsKey("DyeChoices"))
		{
			theInstance.m_DyeChoices = JsonHelper.Deserialize<Dictionary<string, int> >(o["DyeChoices"]);
		}

        // DYE_INVENTORY - doesn't exist in all databases
		if (o.ContainsKey("DyeInventory"))
		{
			theInstance.m_DyeInventory = JsonHelper.Deserialize<Dictionary<string, int> >(o["DyeInventory"]);
		}

		//Register the Handler
		RegisterCombatVariablesAsStatic();
		theInstance.OnLevelUp -= theInstance.CheckLevelUpMedals;
		theInstance.OnLevelUp += theInstance.CheckLevelUpMedals;
		theInstance.OnLevelUp += theInstance.ApplyReward_LevelUpDuringQuest;
		return theInstance;
	}
		
	public float GetPlayerHealthMax()
	{
		return m_PlayerHealthMax;
	}

	public void SetPlayerHealthMax(float a_PlayerHealth)
	{
		m_PlayerHealthMax = a_PlayerHealth;
	}

	#region SAVING/LOADING
	/// <summary>
	/// Converts all the member vars to a JSON string for sending over the network.
	/// </summary>
	/// <returns></returns>
	public string ToJSON()
	{
		// Base object
		Dictionary<string, string> dictToRet = new Dictionary<string, string>();

		// Base data
		Dictionary<string, int> baseData = new Dictionary<string, int>();
		baseData.Add("CurrentEXP", m_CurrentEXP);
		baseData.Add("Gold", m_CurrentGold);
		baseData.Add("Tokens", m_GreenheartTokens);

		// Tier 5 quest data
		baseData.Add("Tier5Completed", m_Tier5QuestsCompleted);
		baseData.Add("Tier5CompletedSeries2", m_Tier5QuestsCompletedSeries2);

		dictToRet.Add("Base", JsonHelper.Serialize(baseData, false));

		// EQUIPPED_SKILLS
        dictToRet.Add("EquippedSkills", JsonHelper.Serialize(m_EquippedSkills, false));

		// ATTAINED_SKILLS
		if (!m_AttainedSkills.ContainsKey("PlayerClass"))
		{
			m_AttainedSkills["PlayerClass"] = m_PlayerClass;
		}
        dictToRet.Add("AttainedSkills", JsonHelper.Serialize(m_AttainedSkills, false));
		// If this removal is skipped, the class is counted as a skill and is written twice on the
		// next save.
		m_AttainedSkills.Remove("PlayerClass");

		// NOT_YET_EQUIPPED_SKILLS
		dictToRet.Add("NotYetEquippedSkills", JsonHelper.Serialize(m_NotYetEquippedUnlockedSkills.ToArray(), false));

		// DYE_CHOICES
		dictToRet.Add("DyeChoices", JsonHelper.Serialize(m_DyeChoices, false));

		// DYE_INVENTORY
		dictToRet.Add("DyeInventory", JsonHelper.Serialize(m_DyeInventory, false));

		return JsonHelper.Serialize(dictToRet, false);
	}



	//---------------------- SERVER -------------//


	public static PlayerBaseCombatData ServerGetFromJSON(string a_JSON)
	{
		PlayerBaseCombatData theInstance = new PlayerBaseCombatData();

		// We'll end up with multiple dictionaries in a_JSON - 1 for each custom type (except for string or primitive types, they can be in the base dictionary)

		// Deserialize the entire dictionary to make sure we have a base dictionary (it'll be <string, string> to account for our custom object
		// types of passing them through a serializer first)
		Dictionary<string, string> o = JsonHelper.Deserialize<Dictionary<string, string>>(a_JSON);

		// Now run each sub-dictionary through the deserializer
		Dictionary<string, object> baseDict = JsonHelper.Deserialize<Dictionary<string, object>>(o["Base"]);

		// CURRENT_EXP
		theInstance.m_CurrentEXP = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "CurrentEXP", theInstance.m_CurrentEXP);

		// [Tier 5 Quest Data]
		theInstance.m_Tier5QuestsCompleted = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "Tier5Completed", 0);
		theInstance.m_Tier5QuestsCompletedSeries2 = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "Tier5CompletedSeries2", 0);


		//Exception: Get the real-time balance from the user - the one from profile may not be updated due to coop gold sharing
		theInstance.m_CurrentGold = CurrentUser.m_GoldBalance;
		theInstance.m_GreenheartTokens = CurrentUser.m_TokensBalance;

		theInstance.m_GoldGainedThisLevel = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "goldGainedLvl", 0, false);
		theInstance.m_GoldSpentThisLevel = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "goldSpentLvl", 0, false);
		
		theInstance.m_TokensGainedThisLevel = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "tokensGainedLvl", 0, false);
		theInstance.m_TokensSpentThisLevel = DatabaseBaseObject.GetValueFromDict<int>(baseDict, "tokensSpentLvl", 0, false);


		// On the server format, this list sits inside the base data and not under its own key,
		// matching ServerToJSON. Equipped and attained skills are not in this payload; they arrive
		// through the ServerSet...FromJSON methods.
		theInstance.m_NotYetEquippedUnlockedSkills = new List<string>(DatabaseBaseObject.GetValueFromDict<string[]>(baseDict, "NotYetEquippedSkills", new string[0], false));

		// DYE_CHOICES - doesn't exist in all databases
		if (o.ContainsKey("DyeChoices"))
		{
			theInstance.m_DyeChoices = JsonHelper.Deserialize<Dictionary<string, int> >(o["DyeChoices"]);
		}

        // DYE_INVENTORY - doesn't exist in all databases
		if (o.ContainsKey("DyeInventory"))
		{
			theInstance.m_DyeInventory = JsonHelper.Deserialize<Dictionary<string, int> >(o["DyeInventory"]);
		}

		if (CurrentUser.instance.isLoggedIn())
		{
			// The profile request is asynchronous; its response is handled by CurrentUser, not by
			// this instance.
			JALVIBEXServerManager.GetProfile(CurrentUser.instance.OnGetProfileResponse);
		}

		//Register the Handler
		RegisterCombatVariablesAsStatic();
		theInstance.OnLevelUp -= theInstance.CheckLevelUpMedals;
		theInstance.OnLevelUp += theInstance.CheckLevelUpMedals;
		theInstance.OnLevelUp += theInstance.ApplyReward_LevelUpDuringQuest;
		return theInstance;
	}

	public string ServerToJSON()
	{
		// Base object
		Dictionary<string, string> dictToRet = new Dictionary<string, string>();

		// Base data
		Dictionary<string, object> baseData = new Dictionary<string, object>();
		baseData.Add("CurrentEXP", m_CurrentEXP);

		// Tier 5 quest data
		baseData.Add("Tier5Completed", m_Tier5QuestsCompleted);
		baseData.Add("Tier5CompletedSeries2", m_Tier5QuestsCompletedSeries2);

		baseData.Add("goldGainedLvl", m_GoldGainedThisLevel);
		baseData.Add("goldSpentLvl", m_GoldSpentThisLevel);

		baseData.Add("tokensGainedLvl", m_TokensGainedThisLevel);
		baseData.Add("tokensSpentLvl", m_TokensSpentThisLevel);

		// NOT_YET_EQUIPPED_SKILLS
		baseData.Add("NotYetEquippedSkills", m_NotYetEquippedUnlockedSkills.ToArray());

		// DYE_CHOICES
		dictToRet.Add("DyeChoices", JsonHelper.Serialize(m_DyeChoices, false));

		// DYE_INVENTORY
		dictToRet.Add("DyeInventory", JsonHelper.Serialize(m_DyeInventory, false));

		// NOTE: Gold will be updated over "wallet"
		dictToRet.Add("Base", JsonHelper.Serialize(baseData, false));

		return JsonHelper.Serialize(dictToRet, false);
	}


	public void ServerSetEquippedSkillsFromJSON(string a_JSON)
	{
		m_EquippedSkills = JsonHelper.Deserialize<string[]>(a_JSON);
	}
	
	public string ServerEquippedSkillsToJSON()
	{
		return JsonHelper.Serialize(m_EquippedSkills, false);
	}
	
	
	public void ServerSetUnlockedSkillsFromJSON(string a_JSON)
	{
		m_AttainedSkills = JsonHelper.Deserialize<Dictionary<string, int> >(a_JSON);
		// Same class extraction as the loaders; a payload without the key leaves m_PlayerClass
		// unchanged.
		if (m_AttainedSkills.ContainsKey("PlayerClass"))
		{
			m_PlayerClass = m_AttainedSkills["PlayerClass"];
			m_AttainedSkills.Remove("PlayerClass");
		}
	}
	
	public string ServerUnlockedSkillsToJSON()
	{
		// Same insert, serialise, remove pattern as ToJSON.
		if (!m_AttainedSkills.ContainsKey("PlayerClass"))
		{
			m_AttainedSkills["PlayerClass"] = m_PlayerClass;
		}
		string s = JsonHelper.Serialize(m_AttainedSkills, false);
		m_AttainedSkills.Remove("PlayerClass");

		return s;
	}
	#endregion SAVING/LOADING

	/// <summary>
	/// Give experience to the player and report level up if applicable.
	/// </summary>
	/// <param name="a_EXP"></param>
	public void AddExp(int a_EXP, bool a_InformOthers = true)
	{
		// Levels are compared before and after, so a gain that crosses several levels raises
		// OnLevelUp only once.
		int oldLevel = m_Level;
		m_CurrentEXP += a_EXP;
		int newLevel = m_Level;
		if (oldLevel != newLevel)
		{
			Debug.LogWarning("JUST LEVELLED UP!!!!");

			if (a_InformOthers)
			{
				if (OnLevelUp != null)
				OnLevelUp();


				// Analytics reads this level's gold and token counters before they are reset
				// below.
				AppMeasurementBinding.SpiritAnimals_LevelledUp(newLevel,
				                                               m_GoldGainedThisLevel,
				                                               m_GoldSpentThisLevel,
				                                               m_TokensGainedThisLevel,
				                                               m_TokensSpentThisLevel,
				                                               PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId,
				                                               PersistentPlayerData.m_PlayerData.m_CharacterStatTrackingData.m_TimePlayedInMinutes);
			}

			// The counters reset on every level change, even when a_InformOthers is false.
			m_GoldGainedThisLevel = 0;
			m_GoldSpentThisLevel = 0;
			
			m_TokensGainedThisLevel = 0;
			m_TokensSpentThisLevel = 0;
		}
	}


    /// <summary>
	/// Check the level of the player and award medals if applicable
	/// </summary>
	private void CheckLevelUpMedals()
	{
        List<string> medalsToSend = new List<string>();
		// Reads the level of the global player data and not of this instance. The value posted is
		// capped at 300.
		int level = Mathf.Min(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, Constants.MAX_LEVEL);
		// Each pet index (2, 1, 0, 4) has its own five medal IDs at levels 5, 10, 20, 30 and 40.
		// Any other index posts nothing.
		if(PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex == 2) {
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 5) { MedalFramework.instance.GetMedal("SA_GAME_51", level); }	medalsToSend.Add("SA_GAME_51");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 10) { MedalFramework.instance.GetMedal("SA_GAME_52", level); }	medalsToSend.Add("SA_GAME_52");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 20) { MedalFramework.instance.GetMedal("SA_GAME_53", level); }	medalsToSend.Add("SA_GAME_53");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 30) { MedalFramework.instance.GetMedal("SA_GAME_54", level); }	medalsToSend.Add("SA_GAME_54");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 40) { MedalFramework.instance.GetMedal("SA_GAME_55", level); }	medalsToSend.Add("SA_GAME_55");
		}else if(PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex == 1) {
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 5) { MedalFramework.instance.GetMedal("SA_GAME_61", level); }	medalsToSend.Add("SA_GAME_61");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 10) { MedalFramework.instance.GetMedal("SA_GAME_62", level); }	medalsToSend.Add("SA_GAME_62");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 20) { MedalFramework.instance.GetMedal("SA_GAME_63", level); }	medalsToSend.Add("SA_GAME_63");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 30) { MedalFramework.instance.GetMedal("SA_GAME_64", level); }	medalsToSend.Add("SA_GAME_64");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 40) { MedalFramework.instance.GetMedal("SA_GAME_65", level); }	medalsToSend.Add("SA_GAME_65");
		}else if(PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex == 0) {
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 5) { MedalFramework.instance.GetMedal("SA_GAME_56", level); }	medalsToSend.Add("SA_GAME_56");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 10) { MedalFramework.instance.GetMedal("SA_GAME_57", level); }	medalsToSend.Add("SA_GAME_57");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 20) { MedalFramework.instance.GetMedal("SA_GAME_58", level); }	medalsToSend.Add("SA_GAME_58");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 30) { MedalFramework.instance.GetMedal("SA_GAME_59", level); }	medalsToSend.Add("SA_GAME_59");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 40) { MedalFramework.instance.GetMedal("SA_GAME_60", level); }	medalsToSend.Add("SA_GAME_60");
		}else if(PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex == 4) {
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 5) { MedalFramework.instance.GetMedal("SA_GAME_66", level); }	medalsToSend.Add("SA_GAME_66");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 10) { MedalFramework.instance.GetMedal("SA_GAME_67", level); }	medalsToSend.Add("SA_GAME_67");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 20) { MedalFramework.instance.GetMedal("SA_GAME_68", level); }	medalsToSend.Add("SA_GAME_68");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 30) { MedalFramework.instance.GetMedal("SA_GAME_69", level); }	medalsToSend.Add("SA_GAME_69");
			if(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 40) { MedalFramework.instance.GetMedal("SA_GAME_70", level); }	medalsToSend.Add("SA_GAME_70");
		}
        if(medalsToSend.Count > 0){
			if(!CorePersistent.Instance.IsGuestAccount)
				JALVIBEXServerManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), level, null);
			else
				JALVIBEXLocalSaveManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), level, null);
		}
	}

	/// <summary>
	/// From level 41 onward, every level-up in a quest scene queues both a gear and a token award;
	/// guests never get them. Outside the listed scenes, nothing is queued.
	/// </summary>
	public void ApplyReward_LevelUpDuringQuest()
	{
		//Make sure they're level 41
		int thisLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

		// Level 41 gear award :
		if (!CorePersistent.Instance.IsGuestAccount && thisLevel >= 41)
		{
			// Scene kind 1 is coop and 2 is PvP, per the branch comments.
			if (Helper.InSoloQuestScene() || Helper.InTreasureRoomScene())
			{
				// LEVEL 41 EXCEPTION ONLY
				// Single player quest
				Debug.LogError("[PlayerBaseCombatData] Applying equipment award for leveling up during solo quest");
				MonoBehaviourSingleton<LootManager>.Instance.AddLevelUpItemDropTagToList(thisLevel);
			}
			else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
			{
				// LEVEL 41 EXCEPTION ONLY
				// coop quest
				Debug.LogError("[PlayerBaseCombatData] Applying equipment award for leveling up during co-op multiplayer game");
				MultiplayerRoomManager.Instance.AwardUniqueOrLegendaryLootOnNextWaveEnd();
			}
			else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
			{
				// LEVEL 41 EXCEPTION ONLY
				// PVP quest
				Debug.LogError("[PlayerBaseCombatData] Applying equipment award for leveling up during pvp multiplayer game");
				AnD_RoomManager.Instance.AwardUniqueOrLegendaryLootOnNextWaveEnd();
			}
		}

		// Level 41 token award :
		if (!CorePersistent.Instance.IsGuestAccount && thisLevel >= 41)
		{
			if (Helper.InSoloQuestScene() || Helper.InTreasureRoomScene())
			{
				// LEVEL 41 EXCEPTION ONLY
				// Single player quest
				Debug.LogError("[PlayerBaseCombatData] Applying greenheart tokens award for leveling up during solo quest");
				// The solo path queues a fixed 3 tokens; the multiplayer paths let their room
				// managers choose the amount.
				MonoBehaviourSingleton<LootManager>.Instance.AddLevelUpTokenAwardToList(3);
			}
			else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
			{
				// LEVEL 41 EXCEPTION ONLY
				// coop quest
				Debug.LogError("[PlayerBaseCombatData] Applying greenheart tokens award for leveling up during co-op multiplayer game");
				MultiplayerRoomManager.Instance.ApplyGreenheartTokensRewardOnNextWaveEnd();
			}
			else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
			{
				// LEVEL 41 EXCEPTION ONLY
				// PVP quest
				Debug.LogError("[PlayerBaseCombatData] Applying greenheart tokens award for leveling up during pvp multiplayer game");
				AnD_RoomManager.Instance.ApplyGreenheartTokensRewardOnNextWaveEnd();
			}
		}
	}

	/// <summary>
	/// Returns the total number of skills we have unlocked so far
	/// (might not include ALL OF THEM - needs to be active)
	/// </summary>
	/// <returns></returns>
	public int GetNumSkillsWeHaveUnlocked()
	{
		// Each entry counts as level + 1, and then one is taken off. With {a:1, b:2} this gives 2
		// + 3 - 1 = 4. An empty map gives -1.
		int numToRet = 0;
		foreach(KeyValuePair<string, int> pair in m_AttainedSkills)
		{
			numToRet += pair.Value + 1;
		}

		numToRet--; // Remove 1 for the player class skill
		return numToRet;
	}

	// Sets the level of a skill (level = 1 when skill is first unlocked)
	public void SetAttainedSkill(string a_SkillTag, int a_Level, bool a_AddToNewSkills = true, bool a_IgnoreLevel = false)
	{
		if (!m_AttainedSkills.ContainsKey(a_SkillTag))
		{
			// A new skill starts at 0 so the level check below applies. After that, levels only
			// rise unless a_IgnoreLevel is true.
			m_AttainedSkills.Add(a_SkillTag, 0);
			if (a_AddToNewSkills)
			{
				PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillUnlocked = true;
			}
		}

		if (m_AttainedSkills[a_SkillTag] < a_Level || a_IgnoreLevel)
		{	
			m_AttainedSkills[a_SkillTag] = a_Level;
			if (a_AddToNewSkills)
			{
				PersistentPlayerData.m_PlayerData.m_TutorialData.m_SkillUpgraded = true;
			}
		}
		
		// The tutorial tag and level are set on every call, even when nothing changed.
		PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillTag = a_SkillTag;
		PersistentPlayerData.m_PlayerData.m_TutorialData.m_NewSkillLevel = a_Level;

		if (a_AddToNewSkills)
		{
			bool bEquipped = false;
			// Only lists the skill as not yet equipped when no slot already holds it.
			foreach (string equippedTag in m_EquippedSkills)
			{
				if (equippedTag == a_SkillTag)
				{
					bEquipped = true;
					break;
				}
			}

			if (!bEquipped && !m_NotYetEquippedUnlockedSkills.Contains(a_SkillTag))
			{
				m_NotYetEquippedUnlockedSkills.Add(a_SkillTag);
			}
		}
	}


	// Player dye options
	public void AddDyeChange(string a_ItemTag, DyeColours a_DyeColour) {
		Debug.Log("PlayerBaseCombatData.AddDyeChange() : adding dye [" + a_DyeColour.ToString() + "] to equipment [" + a_ItemTag + "]");
		DyeColours wasStored = QueryDyeSetting(a_ItemTag);
		Debug.Log("-- current color [" + wasStored.ToString() + "]");
		// Picking the colour already stored does nothing.
		if (a_DyeColour == wasStored) {
			return;
		}
		if (m_DyeChoices.ContainsKey(a_ItemTag)) {
			// Overwrite existing entry from the same piece of gear.
			m_DyeChoices[a_ItemTag] = (int)a_DyeColour;
		} else {
			// new item
			m_DyeChoices.Add(a_ItemTag, ((int) a_DyeColour));
		}
	}
	public void RemoveDyeChoice(string a_ItemTag) {
		if (m_DyeChoices.ContainsKey(a_ItemTag)) {
			Debug.Log("Dye removed: Tag = " + a_ItemTag + ", with colour = " + m_DyeChoices[a_ItemTag]);
			m_DyeChoices.Remove(a_ItemTag);
		}
	}

	/// <summary>
	/// Find out what colour the player has dyed an item.
	/// If the player hasn't set the dye colour, then it will return the 'None' option (DyeColours.COUNT).
	/// </summary>
	/// <param name="a_ItemTag">The equipment you want to find out the player's dye choice for.</param>
	/// <returns>The player's chosen colour for the equipment, falls back to DyeColours.COUNT if no choice was made.</returns>
	public DyeColours QueryDyeSetting(string a_ItemTag) {
		string stringValue = "<none>";
		if (m_DyeChoices.ContainsKey(a_ItemTag)) {
			stringValue = ((DyeColours) m_DyeChoices[a_ItemTag]).ToString();
		}
		// DyeColours.COUNT stands for "no dye chosen".
		return m_DyeChoices.ContainsKey(a_ItemTag) ? ((DyeColours) m_DyeChoices[a_ItemTag]) : DyeColours.COUNT;
	}
	#endregion Static_Methods

	public int GetGold()
	{
		return m_CurrentGold;
	}

	public void SetGold( int a_Gold)
	{
		m_CurrentGold = a_Gold;
		if(GoldSet != null)
		{
			GoldSet(a_Gold);
		}
	}
	
	public void AddGold(int a_Gold, bool a_AutoUpdateCurrency = true)
	{
		m_CurrentGold += a_Gold;
		
		if (a_AutoUpdateCurrency)
		{
			CurrentUser.UpdateCurrency();
		}

		if (a_Gold > 0)
			m_GoldGainedThisLevel += a_Gold;
		else
			m_GoldSpentThisLevel += Mathf.Abs(a_Gold);
		
		if(m_hasSetTotals && a_Gold > 0){
			m_TotalGoldGained += a_Gold;
			if (a_AutoUpdateCurrency)
			{
				UpdateOnlyTotalGoldMedals();
			}
		}
	}
	
	public void AddDyeToInventory(DyeColours a_DyeColor, int a_Count = 1) {
		// The stock is keyed by the enum name, so renaming a DyeColours member leaves saved stock
		// under the old name.
		string dyeColorName = a_DyeColor.ToString();
		if (m_DyeInventory.ContainsKey(dyeColorName)) {
			m_DyeInventory[dyeColorName] += a_Count;
		} else {
			m_DyeInventory[dyeColorName] = a_Count;
		}
		Debug.Log("Adding " + a_Count + "x " + dyeColorName + " dye to inventory. Total in inventory = " + m_DyeInventory[dyeColorName]);
	}
	public bool RemoveDyeFromInventory(DyeColours a_DyeColor, int a_Count = 1) {
		string dyeColorName = a_DyeColor.ToString();
		// Fails without any change when the stock is below a_Count. An entry that reaches zero is
		// removed, so a missing key and a count of 0 mean the same.
		if (m_DyeInventory.ContainsKey(dyeColorName) && m_DyeInventory[dyeColorName] >= a_Count) {
			m_DyeInventory[dyeColorName] -= a_Count;
			Debug.Log("Removing " + a_Count + "x " + dyeColorName + " dye from inventory. Total remaining in inventory = " + m_DyeInventory[dyeColorName]);
			if (m_DyeInventory[dyeColorName] <= 0) {
				m_DyeInventory.Remove(dyeColorName);
			}
			return true;
		} else {
			return false;
		}
	}
	public int GetNumberOfDyeInInventory(DyeColours a_DyeColor) {
		string dyeColorName = a_DyeColor.ToString();
		if (m_DyeInventory.ContainsKey(dyeColorName)) {
			return m_DyeInventory[dyeColorName];
		} else {
			return 0;
		}
	}
	
	public void UpdateOnlyTotalGoldMedals()
	{
		List<string> medalsToSend = new List<string>();
    	if(m_TotalGoldGained >= 10000000) { MedalFramework.instance.GetMedal("SA_GAME_45", m_TotalGoldGained); } medalsToSend.Add("SA_GAME_45");
    	if(m_TotalGoldGained >= 1000000) { MedalFramework.instance.GetMedal("SA_GAME_44", m_TotalGoldGained); } medalsToSend.Add("SA_GAME_44");
    	if(m_TotalGoldGained >= 100000) { MedalFramework.instance.GetMedal("SA_GAME_43", m_TotalGoldGained); } medalsToSend.Add("SA_GAME_43");
    	if(m_TotalGoldGained >= 10000) { MedalFramework.instance.GetMedal("SA_GAME_42", m_TotalGoldGained); } medalsToSend.Add("SA_GAME_42");
    	if(m_TotalGoldGained >= 1000) { MedalFramework.instance.GetMedal("SA_GAME_41", m_TotalGoldGained); } medalsToSend.Add("SA_GAME_41");
        if(medalsToSend.Count > 0){
			if(!CorePersistent.Instance.IsGuestAccount)
				JALVIBEXServerManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), m_TotalGoldGained, null);
			else
				JALVIBEXLocalSaveManager.StartMultiMedalPostRequest(medalsToSend.ToArray(), m_TotalGoldGained, null);
		}
	}

	#region Scriptable_Object_Loader
	/// <summary>
	/// Register the vars in the database into the StaticVarAccessor 
	/// </summary>
	static void RegisterCombatVariablesAsStatic()
	{
		// If the database is not open yet, registration waits for OnDatabaseOpened.
		if(DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			DoRegisterCombatVariablesAsStatic();
		}
		else
		{
			DatabaseManagerSpiritAnimals.OnDatabaseOpened += DoRegisterCombatVariablesAsStatic;
		}
	}

	/// <summary>
	/// Call this when the database has been loaded
	/// </summary>
	static void DoRegisterCombatVariablesAsStatic()
	{
		// Unsubscribing first keeps repeated constructor calls from registering the handler more
		// than once.
		DatabaseManagerSpiritAnimals.OnDatabaseOpened -= DoRegisterCombatVariablesAsStatic; // Make sure we don't hook onto the database twice and double-assign

		//For assigning a static value, set it here in format:
		// StaticVarAccessor.SetVariable("[K]", DatabaseManagerSpiritAnimals.m_DatabaseData.[Searching the right field]);
		//where K = Key - like in the database
		//and [Searching field] is the defined target that you want to set, as specefied by the database. i.e: GetFloatField or GetIntField from DatabaseConstant<type>.cs
		try
		{
			StaticVarAccessor.SetVariable("BASE_PLAYER_HEALTH", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("BASE_PLAYER_HEALTH").GetIntValue());
			StaticVarAccessor.SetVariable("MODIFIER_PLAYER_HEALTH_LEVEL", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("MODIFIER_PLAYER_HEALTH_LEVEL").GetIntValue());
			StaticVarAccessor.SetVariable("Damage_Reduction_Gradient", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("Damage_Reduction_Gradient").GetFloatValue());
			StaticVarAccessor.SetVariable("Damage_Reduction_Intercept", DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("Damage_Reduction_Intercept").GetFloatValue());
			
		}
		catch (Exception)
		{
		}
	}
	#endregion Scriptable_Object_Loader



	public static float GetExpModifierForPlayerLevel()
	{
		return GetExpModifierForPlayerLevel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level);
	}


	/// <summary>
	/// Up to level 40 the modifier is 1.0; from level 41 onwards it drops by 1/259 per level, reaching 0 at level 300.
	/// </summary>
	/// <param name="a_Level">Level.</param>
	public static float GetExpModifierForPlayerLevel(int a_Level)
	{
		// At 300 or above, no EXP is granted.
		if (a_Level >= Constants.MAX_LEVEL)
		{
			return 0;
		}

		if (a_Level < 41)
		{
			return 1.0f;
		}

		// The divider drops by one step per level after 40. Level 41 gives 259/259 = 1.0, level
		// 100 gives 200/259 ≈ 0.772, and level 299 gives 1/259.
		int hightestStep = 259;
		int dividerOffset = hightestStep - (a_Level - 41);
		dividerOffset = Mathf.Clamp(dividerOffset, 0, hightestStep);
		float dividerModifier = (((float) dividerOffset) / ((float) hightestStep));

		dividerModifier = Mathf.Clamp01(dividerModifier);

		return dividerModifier;
	}

	/// <summary>
	/// Returns the Value "a_Value" parameter after getting modified by the current player level using modifier
	/// Ie: At level 260, the value will be modified to about 15% (up to level 40 it is 100% of exp value)
	/// </summary>
	/// <returns>The capped exp after diminishing returns.</returns>
	/// <param name="a_Value">Value.</param>
	/// <param name="a_Modifier">Additional modifier to be applied to the result value</param>
	public static int GetCappedExpAfterDiminishingReturns(int a_Value, float a_Modifier = 1.0f)
	{
		return GetCappedExpAfterDiminishingReturns(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, 
		                                           a_Value,
		                                           a_Modifier);
	}


	/// <summary>
	/// Returns the Value "a_Value" parameter after getting modified by the player level using modifier
	/// Ie: At level 260, the value will be modified to about 15% (up to level 40 it is 100% of exp value)
	/// </summary>
	/// <returns>The capped exp after diminishing returns.</returns>
	/// <param name="a_PlayerLevel">Player level.</param>
	/// <param name="a_Value">Value.</param>
	/// <param name="a_Modifier">Additional modifier to be applied to the result value</param>
	public static int GetCappedExpAfterDiminishingReturns(int a_PlayerLevel, int a_Value, float a_Modifier = 1.0f)
	{
		// Ensure modifier is never negative
		float additionalModifier = Mathf.Max(a_Modifier, 0);

		// Uses a_PlayerLevel instead of current player level
		int actualPlayerLevel = Mathf.Clamp(a_PlayerLevel, 1, Constants.MAX_LEVEL);
		float expModifier = GetExpModifierForPlayerLevel(actualPlayerLevel);

		// Apply additional modifier
		expModifier *= additionalModifier;

		// Apply modifier to incoming value
		int adjustedValue = Mathf.FloorToInt((float) a_Value * expModifier);

		Debug.LogError("Exp cap formula: Input value: [" + a_Value.ToString() + "], Adjusted value: [" + adjustedValue.ToString() + "]");
		return adjustedValue;
	}


	/// <summary>
	/// Returns the Exp cost to get from the "CurrentLevel" to the "CurrentLevel + 1",
	/// as defined in the constants asset.
	/// </summary>
	/// <returns>The additional exp to level.</returns>
	/// <param name="a_CurrentLevel">Current level.</param>
	public static int GetAdditionalExpToLevel(int a_CurrentLevel)
	{
		// Guests stop at level 40: a cost of 0 ends the GetLevel walk there.
		if (CorePersistent.Instance != null && CorePersistent.Instance.IsGuestAccount)
		{
			if (a_CurrentLevel >= 40)
			{
				return 0;
			}
		}

		// Asks for the cost of the next level, so a current level of 5 looks up "EXP_To_L6".
		string tag = "EXP_To_L" + (a_CurrentLevel + 1);
		adv_Constant value = ConstantsHolder.instance.GetByTag(tag);

		bool isVerbose = false;

		if (value != null)
		{
			if (isVerbose)
				Debug.Log("[PlayerBaseCombatData] GetAdditionalExpToLevel() found constant for tag [" + tag + "], value: [" + value.m_Integer.ToString() + "]");
			return value.m_Integer;
		}

		if (!isVerbose)
		{
			return 0;
		}

		string previousLevel = "EXP_To_L" + a_CurrentLevel;
		string nextLevel = "EXP_To_L" + (a_CurrentLevel + 2);

		adv_Constant prevLevelValue = ConstantsHolder.instance.GetByTag(previousLevel);
		adv_Constant nextLevelValue = ConstantsHolder.instance.GetByTag(nextLevel);

		string prevLevelMessage = null;
		if (prevLevelValue == null)
		{
			prevLevelMessage = "\nUnable to find data for level [" + previousLevel + "]";
		}
		else
		{
			prevLevelMessage = "\nData for level [" + prevLevelValue.m_ConstTag + "]: [" + prevLevelValue.m_Integer.ToString() + "]";
		}

		string nextLevelMessage = null;
		if (nextLevelValue == null)
		{
			nextLevelMessage = "\nUnable to find data for level [" + nextLevel + "]";
		}
		else
		{
			nextLevelMessage = "\nData for level [" + nextLevelValue.m_ConstTag + "]: [" + nextLevelValue.m_Integer.ToString() + "]";
		}

		string message = "[PlayerBaseCombatData] GetAdditionalExpToLevel() unable to find constant for tag [" + tag + "]" + prevLevelMessage + nextLevelMessage;

		Debug.LogError(message);
		return 0;
	}

	/// <summary>
	/// Starts at i = 0, so the first cost summed is "EXP_To_L1". A missing constant adds 0.
	/// </summary>
	public static int GetTotalExpToLevel(int a_CurrentLevel)
	{
		int totalExp = 0;
		for(int i = 0; i < a_CurrentLevel; i++)
		{
			totalExp += GetAdditionalExpToLevel(i);
		}
		
		return totalExp;
	}

	/// <summary>
	/// Walks the EXP table from level 1, adding each level's cost until the running total passes
	/// m_CurrentEXP. With EXP_To_L2 = 100 and EXP_To_L3 = 150, 120 EXP gives level 2, because 100
	/// &lt;= 120 and the next total of 250 is above it. A cost of 0 (a missing constant, or a guest
	/// at 40) stops the walk at the current level.
	/// </summary>
	public int GetLevel()
	{
		int level = 1;
		int nextLevelTotal = GetAdditionalExpToLevel(level);
		while(nextLevelTotal <= m_CurrentEXP)
		{
			level++;
			int nextLevel = GetAdditionalExpToLevel(level);
			if(nextLevel > 0)
			{
				nextLevelTotal += nextLevel;
			}
			else
			{
				break;
			}
		}

		// Levels above 300 are never reported, even if the table goes further.
		return Mathf.Min(level, Constants.MAX_LEVEL);
	}

	/// <summary>
	/// Uses the same walk as GetLevel, so the two must stay in step. With the table above and 120
	/// EXP, this returns 250 - 120 = 130. When the walk stops on a zero cost, the result can be
	/// zero or negative.
	/// </summary>
	public int GetExactExpRequiredToLevelUp()
	{
		int level = 1;
		int nextLevelTotal = GetAdditionalExpToLevel(level);
		while(nextLevelTotal <= m_CurrentEXP)
		{
			level++;
			int nextLevel = GetAdditionalExpToLevel(level);
			if(nextLevel > 0)
			{
				nextLevelTotal += nextLevel;
			}
			else
			{
				break;
			}
		}
		
		return nextLevelTotal - m_CurrentEXP;
	}

	/// <summary>
	/// Calculates the bonus attribute for a given level.
	/// </summary>
	/// <returns>Value of the bonus.</returns>
	/// <param name="a_Level">Level of the player.</param>
	/// <param name="a_Value">Base attribute value.</param>
	/// <param name="a_ModifierAtCap">Modifier at lvl 300 +.</param>
	public static int CalculateBonusForLevel(int a_Level, int a_Value, float a_ModifierAtCap)
	{
		int newAttributeVal = a_Value;

		//Between 40 and 300
		if(a_Level > 40)
		{
			//Return level cap
			if(a_Level >= Constants.MAX_LEVEL)
			{
                // Rounds the bonus up, so any positive fraction adds at least 1. Levels of 40 and
                // below return a_Value unchanged.
                newAttributeVal += (Mathf.CeilToInt(a_Value * a_ModifierAtCap));
			}
			else
			{
				//Work out percentage from 0
				float percent = (a_Level-40f)/260f;
                newAttributeVal += (Mathf.CeilToInt(a_Value * Mathf.Lerp(0f, a_ModifierAtCap, percent)));
			}
		}
		
		return newAttributeVal;
	}

	public static float CalculateBonusForLevel(int a_Level, float a_Value, float a_ModifierAtCap = 0.2f)
	{
		float newAttributeVal = a_Value;
		
		//Between 40 and 300
		if(a_Level > 40)
		{
			//Return level cap
			if(a_Level >= Constants.MAX_LEVEL)
			{
                newAttributeVal += (Mathf.Ceil(a_Value * a_ModifierAtCap));
			}
			else
			{
				//Work out percentage from 0
				float percent = (a_Level-40f)/260f;
                // Same curve as the int overload. The bonus is rounded up to a whole number even
                // though the result is a float.
                newAttributeVal += (Mathf.Ceil(a_Value * Mathf.Lerp(0f, a_ModifierAtCap, percent)));
			}
		}
		
		return newAttributeVal;
	}


	public static PlayerBaseCombatData GetDefault()
	{
		PlayerBaseCombatData defaultInstance = new PlayerBaseCombatData();
		
		// Setup defaults		
		defaultInstance.m_EquippedSkills = new string[]{"", "", "", ""};

		defaultInstance.m_CurrentEXP = 0;
		if (Helper.IsUsingServer)
		{
		    defaultInstance.m_CurrentGold = CurrentUser.m_GoldBalance;
            defaultInstance.m_GreenheartTokens = CurrentUser.m_TokensBalance;
		}
		
		// Gold is taken from CurrentUser whether or not the server is in use.
		defaultInstance.m_CurrentGold = CurrentUser.m_GoldBalance;
		defaultInstance.OnLevelUp -= defaultInstance.CheckLevelUpMedals;
		defaultInstance.OnLevelUp += defaultInstance.CheckLevelUpMedals; // These events need to be re-added here!
		defaultInstance.OnLevelUp += defaultInstance.ApplyReward_LevelUpDuringQuest;

		RegisterCombatVariablesAsStatic();

		return defaultInstance;
	}

	public void ResetInstance()
	{
		// Add in all default vars
		m_CurrentEXP = 0;
		m_CurrentGold = 0;
		m_GreenheartTokens = 0;
		m_GoldGainedThisLevel = 0;
		m_GoldSpentThisLevel = 0;
		m_TokensGainedThisLevel = 0;
		m_TokensSpentThisLevel = 0;
		m_PlayerHealthMax = 0.0f;
		m_EquippedSkills = new string[0];
		m_AttainedSkills = new Dictionary<string, int>();
		m_NotYetEquippedUnlockedSkills = new List<string>();
		m_DyeChoices = new Dictionary<string, int>();
		m_DyeInventory = new Dictionary<string, int>();
		m_TotalCompletedQuests = 0;
		m_TotalTokensGained = 0;
		m_TotalGoldGained = 0;
		m_hasSetTotals = false;
		m_Tier5QuestsCompleted = 0;
		m_Tier5QuestsCompletedSeries2 = 0;
		m_PlayerClass = -1;

		// Empty any invokes, because apparently we want to reset everything, invokes/action/whatever
		OnLevelUp = null;
		GoldSet = null;
		TokensSet = null;
	}
}
