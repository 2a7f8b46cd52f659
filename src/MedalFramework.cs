/*
 * Loads the player's earned medals once after login, from the server or, for guest accounts, from
 * local save, and records their IDs in m_AttainedMedals. Server responses are parsed into
 * MedalStruct entries keyed by ID, and both load paths raise FinishedLoadingMedals on success.
 * GetMedal awards a medal not yet held, posts it to the backend chosen by account type, and raises
 * OnMedalGained, which MedalGUI listens to.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;


public class MedalStruct
{
	public string m_ID;
	public int m_Progress;
	public bool m_Completed;
	public int m_GameID;
}

public class MedalFramework : MonoBehaviour
{
	/// <summary>
	/// Set as soon as a request is issued, so the medal request goes out at most once per
	/// component, even if it fails.
	/// </summary>
	private bool m_HasInitialised = false;
	public static MedalFramework instance;
	public List<string> m_AttainedMedals = new List<string>();

	public static event Action<string> OnMedalGained;
	public static event Action FinishedLoadingMedals;
	
	private void Awake()
	{
		if(instance==null)
		{
			instance = this;
		}
	}

	private void Update()
	{
		if(m_HasInitialised == false && CurrentUser.instance.isLoggedIn())
		{
			if(CorePersistent.Instance.IsGuestAccount == false)
			{
				JALVIBEXServerManager.GetMedalsRequest(OnGetMedalsResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetMedalsRequest(OnGetMedalsLocallyResponse);
			}
			m_HasInitialised = true;
		}
	}

	private void OnGetMedalsResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			Debug.Log("Successfully got medals!");
			// Any parse exception, such as a missing key or a value of another type, is logged and
			// FinishedLoadingMedals is not raised.
			try
			{
				Dictionary<string, object>[] _data = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);
	
				Dictionary<string, object> medalData = ParseGetMedalsResponseDict(_data);
				GotMedalsList(medalData);
			}
			catch (Exception e)
			{
				Debug.LogError("Error parsing get medals response dictionry. Exception: " + e.Message);
			}
		}
		else
		{
			Debug.LogError("Error getting medals. Error: " + a_Response.m_Error);
		}
	}
	
	private void OnGetMedalsLocallyResponse(bool a_Result, Dictionary<string, object> a_MedalsDict)
	{
		if (a_Result)
		{
			// An empty or null local result still raises FinishedLoadingMedals.
			if (a_MedalsDict != null && a_MedalsDict.Count > 0)
			{
				GotMedalsList(a_MedalsDict);
			}
			else if (FinishedLoadingMedals != null)
			{
				FinishedLoadingMedals();
			}
		}
		else
		{
			Debug.LogError("Error getting medals from local storage");
		}
	}
	
	private Dictionary<string, object> ParseGetMedalsResponseDict(Dictionary<string, object>[] _data)
	{
		int numberOfMedals = _data.Length;
		
		Dictionary<string, object> medalsDict = new Dictionary<string, object>();
		for (int i = 0; i < numberOfMedals; i++)
		{
			Dictionary<string, object> medalDict = _data [i];
			// achievable_id and completed are required; a missing key or a value of another type
			// throws, and the caller catches it.
			string achievableID = (string)medalDict["achievable_id"];
			
			// progress stays -1 when it is absent or null, and gameID stays 0 in the same case.
			int progress = -1;
			bool completed = (bool)medalDict["completed"];
			if (medalDict.ContainsKey("progress") && medalDict["progress"] != null)
			{
				progress = (int)medalDict["progress"];
			}
			
			int gameID = 0;
			if (medalDict.ContainsKey("game_id") && medalDict["game_id"] != null)
			{
				gameID = (int)medalDict["game_id"];
			}
			
			
			MedalStruct medalEntry = new MedalStruct();
			medalEntry.m_ID = achievableID;
			medalEntry.m_Progress = progress;
			medalEntry.m_Completed = completed;
			medalEntry.m_GameID = gameID;
			// An ID that appears twice overwrites the earlier entry, so the last one wins.
			medalsDict[medalEntry.m_ID] = medalEntry;
		}
		
		return medalsDict;
	}
	
	private void GotMedalsList(Dictionary<string, object> a_List)
	{
		// Only the keys are kept here; the parsed values are not read.
		foreach (KeyValuePair<string, object> pair in a_List)
		{
			if(pair.Key == "SA_WEB_6")
			{
				NewsletterSubscribe.m_NewsletterRegistered = true;
			}
			m_AttainedMedals.Add(pair.Key);
		}
		if (FinishedLoadingMedals != null) FinishedLoadingMedals();
	}

	public void GetMedal(string a_MedalTag, int a_Progress = -1)
	{
		// A tag already in the list does nothing, so each medal is posted and announced at most
		// once while the list holds it.
		if(m_AttainedMedals.Contains(a_MedalTag) == false)
		{
			m_AttainedMedals.Add(a_MedalTag);
			
			if(CorePersistent.Instance.IsGuestAccount == false)
			{
				// A progress of -1, the default, or lower posts without a progress value.
				if (a_Progress > -1)
				{
					JALVIBEXServerManager.StartMedalPostRequest(a_MedalTag, a_Progress, null);
				}
				else
				{
					JALVIBEXServerManager.StartMedalPostRequest(a_MedalTag, null);
				}
			}
			else
			{
				if (a_Progress > -1)
				{
					JALVIBEXLocalSaveManager.StartMedalPostRequest(a_MedalTag, a_Progress, null);
				}
				else
				{
					JALVIBEXLocalSaveManager.StartMedalPostRequest(a_MedalTag, null);
				}
			}
			
			// Raised right after the post starts, without waiting for a response, since no
			// callback is passed.
			if(OnMedalGained != null) OnMedalGained(a_MedalTag);
		}
	}
}
