/*
 * Parses one chapter-and-word request from a server dictionary; "name", "id" and "position" must
 * all be present with matching types, or the constructor throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class WordCombinationRequest
{
	#region Public Members

	public string m_ChapterName;
	public int m_ID;
  public int m_Position;

	#endregion

	public WordCombinationRequest()
	{
	}

	public WordCombinationRequest(Dictionary<string, object> a_CombinationsDict)
	{
		this.m_ChapterName = (string)a_CombinationsDict["name"];
		this.m_ID = (int)a_CombinationsDict["id"];
		this.m_Position = (int)a_CombinationsDict["position"];
	}

	public string DisplayString {
		get {
			// Position is zero-based, so "Chapter 2" at position 4 reads "Go to Chapter 2", then
			// "Find word 5." on the next line.
			return "Go to " + this.m_ChapterName + "\nFind word " + (this.m_Position + 1) + ".";
		}
	}
}
