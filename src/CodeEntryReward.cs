/*
 * Holds one reward parsed from a server dictionary and derives a loadable icon address and a
 * player-facing name from its type, amount and name.
 */
using UnityEngine;
using System.Collections.Generic;

public class CodeEntryReward
{
	public string			m_Type;
	public string			m_IconURL;
	/// <summary>
	/// Stays -1 when the dictionary has no "amount" key.
	/// </summary>
	public int				m_Amount = -1;

	public string			m_Name;

	public CodeEntryReward()
	{
	}

	public CodeEntryReward(Dictionary<string, object> a_RewardDict)
	{
		// "type" and "icon_url" must be present or the indexer throws KeyNotFoundException; a
		// present value of another type fails the cast.
		this.m_Type = (string)a_RewardDict["type"];
		this.m_IconURL = (string)a_RewardDict["icon_url"];

		if (a_RewardDict.ContainsKey("amount"))
		{
			this.m_Amount = (int)a_RewardDict["amount"];
		}

		if (a_RewardDict.ContainsKey("name"))
		{
			this.m_Name = (string)a_RewardDict["name"];
		}
	}

	public string ProperIconURL {
		get {
			string properURL = this.m_IconURL.Replace("books-publisher.example/giveaways/", "books-publisher.example/assets/spiritanimals/giveaways/");
			properURL = properURL.Replace("books-publisher.example/medals/", "books-publisher.example/assets/spiritanimals/medals/");
			properURL = properURL.Replace(".dev5.", ".");
			properURL = properURL.Replace(".qa.", ".");

			if (properURL.StartsWith("http://") == false && properURL.StartsWith("https://") == false)
			{
				properURL = "http://" + properURL;
			}

			return properURL;
		}
	}

	public string DisplayName {
		get {
			// Starts from the raw name, so an unlisted type, or a spirit animal other than the two
			// named, shows the name unchanged. Gold with amount 50 gives "50 gold coins!", and an
			// absent amount shows as -1.
			string displayName = this.m_Name;

			if (this.m_Type == "medal")
			{
				displayName += " Medal!";
			}
			else if (this.m_Type == "gold")
			{
				displayName = this.m_Amount + " gold coins!";
			}
			else if (this.m_Type == "token")
			{
				displayName = this.m_Amount + " tokens!";
			}
			else if (this.m_Type == "hero slot")
			{
				displayName = "An additional hero slot!";
			}
			else if (this.m_Type == "spirit animal" && this.m_Name == "Penguin Spirit Animal")
			{
				displayName = "Penguin Spirit Animal! Create a new hero to choose the penguin.";
			}
			else if (this.m_Type == "spirit animal" && this.m_Name == "Komodo Dragon Spirit Animal")
			{
				displayName = "Komodo Dragon Spirit Animal! Create a new hero to choose the komodo dragon.";
			}

			return displayName;
		}
	}
}
