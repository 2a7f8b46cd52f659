/*
 * Formats scores with comma-separated thousands and holds game-service hooks. Start checks a
 * stored refusal flag when gcLogin is set, and ShowLeaderboard clears that flag.
 */
using UnityEngine;

public class scrScoreKeeper : MonoBehaviour
{
	public bool gcLogin = true;
	
	void Start()
	{
		if (gcLogin)
		{
			if (PlayerPrefs.GetInt("player.refused.gamecenter", 0) == 0)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
				}
			}
		}
	}
	
	// return a string formatted score
	public static string FormatScore(int score)
	{
		if(score == 0)
			return "0";
			
		string retscore = string.Empty;
			
		// Peels three digits at a time from the right, zero-padding inner groups but not the
		// leading one. For 1234005 the groups are 5 → ",005", then 234 → ",234", then 1 → "1",
		// giving "1,234,005". A negative score skips the loop and returns an empty string.
		for(; score > 0; score /= 1000)
		{
			int digitGroup = score % 1000;
			
			if(score < 1000)
			{
				retscore = digitGroup + retscore;
			}
			else if(digitGroup < 10)
			{
				retscore = ",00" + digitGroup + retscore;
			}
			else if(digitGroup < 100)
			{
				retscore = ",0" + digitGroup + retscore;
			}
			else
			{
				retscore = "," + digitGroup + retscore;
			}
		}
		return retscore;
	}
	
	
	
	public void ShowLeaderboard()
	{
		
		PlayerPrefs.SetInt("player.refused.gamecenter", 0);
	}
	
	
	
	public void SetAchievement( string key )
	{
		
	}
	
	public void ShowLorriTec()
	{
		// Returns without action on iPhone; on other platforms it opens a fixed web page.
		if (Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return;
		}
		else
		{
			Application.OpenURL("http://publisher.example/wordpress/other-games/");
	   }
   	}
}
