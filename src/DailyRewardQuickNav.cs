using System;
using UnityEngine;

/// <summary>
/// Shows the reward message at most once per install, checked on every fourth courtyard entry and
/// only when more than a day has passed since the last daily reward.
/// </summary>
public class DailyRewardQuickNav : MonoBehaviour
{
	private DateTime m_ServerTime;
	
	public GameObject m_MessagePopup;
	
	private int m_NumEntriesTillShow = 3;
	
	void Awake()
	{
		Close();
		if (Helper.IsUsingServer == true)
		{
			// Check for guest account.
			if(CorePersistent.Instance.IsGuestAccount == false)
			{
				// Authed account, get the server time and run checks.
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				// Otherwize count as a member save.
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
			}	
		}
	}
	
	private void Close()
	{
		m_MessagePopup.SetActive(false);
	}
	
	private void OnGetServerTimeResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Success)
		{
			// grab server time
			m_ServerTime = JALVIBEXServerManager.ParseServerTimeFromResponseDict(a_Response.m_ResponseDict);
			
			int numEntry = PlayerPrefs.GetInt("quickNavEntryCount", 0);
			// The counter goes 0,1,2,3, then checks and resets at 3, so the check runs on the 4th
			// entry, the 8th entry and so on.
			if(numEntry >= m_NumEntriesTillShow)
			{
				// Reset.
				numEntry = 0;

				// first time opening - register in player prefs to stop it from showing again
				if (!PlayerPrefs.HasKey("quickNavRewardsPopup"))
				{
					PlayerPrefs.SetInt("quickNavRewardsPopup", 1);
					
					CheckToDisplayMessage();
				}				
			}
			else
			{
				// Increase count.
				numEntry ++;
			}
			PlayerPrefs.SetInt("quickNavEntryCount", numEntry);
		}
		else
		{
			// A failed fetch retries at once with no limit or delay.
			Debug.LogWarning("Couldn't get the server time (for Daily Reward checks) for some reason... Trying again! Error: " + a_Response.m_Error);
			// Guest account.
			if(CorePersistent.Instance.IsGuestAccount == false)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
			}
		}
	}
	
	private void OnGetServerTimeResponse(bool a_Success, DateTime a_ResponseDateTime)
	{
		if (a_Success)
		{
			// grab server time
			m_ServerTime = a_ResponseDateTime;
			
			int numEntry = PlayerPrefs.GetInt("quickNavEntryCount", 0);
			if(numEntry >= m_NumEntriesTillShow)
			{
				// Reset.
				numEntry = 0;

				// first time opening - register in player prefs to stop it from showing again
				if (!PlayerPrefs.HasKey("quickNavRewardsPopup"))
				{
					PlayerPrefs.SetInt("quickNavRewardsPopup", 1);
					
					CheckToDisplayMessage();
				}				
			}
			else
			{
				// Increase count.
				numEntry ++;
			}
			PlayerPrefs.SetInt("quickNavEntryCount", numEntry);
		}
		else
		{
			Debug.LogWarning("Couldn't get the server time (for Daily Reward checks) for some reason... Trying again! Error: Unknown");
			// Guest account.
			if(CorePersistent.Instance.IsGuestAccount == false)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
			}
		}
	}
	
	private void CheckToDisplayMessage()
	{
		// check when last entered courtyard
		if((m_ServerTime - PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward).TotalDays > 1 && m_MessagePopup != null)
		{	
			m_MessagePopup.SetActive(true);
		}
	}
}
