/*
 * Holds a character's ids, names, region and the login and daily-reward times, and round-trips
 * them through a JSON object keyed by field name. GetFromJSON parses into a dictionary and
 * Deserialize copies each key, falling back to a new instance's own values; ToJSON does the
 * reverse through Serialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using JsonFx.Json;

public class PlayerProfileData
{
    public int m_UserId;
    public string m_PlayerName;
    public int m_CharacterId;
    public string m_AccountName;
    public string m_PetName;
    public DateTime m_LastLoggedIn;
    public DateTime m_LastDailyReward;
    public string m_Region;

    public PlayerProfileData()
    {

    }

    public static PlayerProfileData GetFromJSON(string a_JSON)
    {
        return Deserialize(JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON));
    }



    private static PlayerProfileData Deserialize(Dictionary<string, object> a_JSONDict)
    {
        PlayerProfileData loadedData = new PlayerProfileData();

        // Missing keys keep the new instance's defaults: 0 for the ids, null for the strings.
        loadedData.m_UserId = (int)DatabaseBaseObject.GetLongValueFromDict( a_JSONDict, "m_UserId", loadedData.m_UserId);
        loadedData.m_PlayerName = DatabaseBaseObject.GetValueFromDict<string>( a_JSONDict, "m_PlayerName", loadedData.m_PlayerName);
        loadedData.m_CharacterId = (int)DatabaseBaseObject.GetValueFromDict<long>( a_JSONDict, "m_CharacterId", loadedData.m_CharacterId);
        loadedData.m_AccountName = DatabaseBaseObject.GetValueFromDict<string>( a_JSONDict, "m_AccountName", loadedData.m_AccountName);
        loadedData.m_PetName = DatabaseBaseObject.GetValueFromDict<string>( a_JSONDict, "m_PetName", loadedData.m_PetName);
        // A missing date defaults to the current local time as text, so it parses back to roughly
        // now.
        string loggedinvar = DatabaseBaseObject.GetValueFromDict( a_JSONDict, "m_LastLoggedIn", DateTime.Now.ToString() );
        string rewardvar = DatabaseBaseObject.GetValueFromDict( a_JSONDict, "m_LastDailyReward", DateTime.Now.ToString());
        // On a failed parse, TryParse leaves DateTime.MinValue in the field and only an error is
        // logged.
        if (!DateTime.TryParse(loggedinvar, out loadedData.m_LastLoggedIn))
        {
            Debug.LogError("Couldnt parse [" + loggedinvar + "].");
        }
        if (!DateTime.TryParse(rewardvar, out loadedData.m_LastDailyReward))
        {
            Debug.LogError("Couldnt parse [" + rewardvar + "].");
        }
        // Converted to UTC after parsing; a value whose Kind is Local or Unspecified is treated as
        // local time and shifted by the local offset.
        loadedData.m_LastLoggedIn = loadedData.m_LastLoggedIn.ToUniversalTime();
        loadedData.m_LastDailyReward = loadedData.m_LastDailyReward.ToUniversalTime();

	    loadedData.m_Region = DatabaseBaseObject.GetValueFromDict(a_JSONDict, "m_Region", loadedData.m_Region);
        

        return loadedData;
    }

    public string ToJSON()
    {
        return JsonHelper.Serialize(Serialize());
    }

    private Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> saveDict = new Dictionary<string, object>();

        saveDict.Add("m_UserId", m_UserId);
        saveDict.Add("m_PlayerName", m_PlayerName);
        saveDict.Add("m_CharacterId", m_CharacterId);
        saveDict.Add("m_AccountName", m_AccountName);
        saveDict.Add("m_PetName", m_PetName);
        // DateTime values are written as they are; their text form depends on JsonHelper, and
        // Deserialize reads it back with DateTime.TryParse.
        saveDict.Add("m_LastLoggedIn", m_LastLoggedIn);
        saveDict.Add("m_LastDailyReward", m_LastDailyReward);
	    saveDict.Add("m_Region", m_Region);
        

        return saveDict;
    }

    /// <summary>
    /// Sets explicit values rather than the constructor's defaults: user id -1, character id 1,
    /// empty strings and DateTime.MinValue for both times.
    /// </summary>
    public void ResetInstance()
    {
        m_UserId = -1;
        m_PlayerName = string.Empty;
        m_CharacterId = 1;
        m_AccountName = string.Empty;
        m_PetName = string.Empty;
        m_LastLoggedIn = DateTime.MinValue;
        m_LastDailyReward = DateTime.MinValue;
        m_Region = string.Empty;
    }
}
