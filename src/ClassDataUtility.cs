/*
 * Static lookups from a player class to its two skill tags and to a display name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClassDataUtility 
{
	////SKILLS/TREE
	//getting the player skill tree
	public static List<string> GetSkillTagsForClass(EPlayerClass a_eClass)
	{
		// A new list is built on each call; a class not matched below returns it empty.
		List<string> skillTags = new List<string>();
		
		if (a_eClass == EPlayerClass.TRICKSTER)
		{
			skillTags.Add("foxspeed");
			skillTags.Add("foxtail");
		}
		else if (a_eClass == EPlayerClass.BRAWLER)
		{
			skillTags.Add("getoverhere");
			skillTags.Add("tigerclaw");
		}
		else if (a_eClass == EPlayerClass.ICE_MYSTIC)
		{
			skillTags.Add("cascade");
			skillTags.Add("iceberg");
		}
		else if (a_eClass == EPlayerClass.REAVER)
		{
			skillTags.Add("poisonchain");
			skillTags.Add("emberseed");
		}
		else if (a_eClass == EPlayerClass.HUNTER)
		{
			skillTags.Add("aimedshot");
			skillTags.Add("bananatoss");
		}
		else if (a_eClass == EPlayerClass.RAIN_DANCER)
		{
			skillTags.Add("thunderstorm");
			skillTags.Add("lifeleech");
		}
		return skillTags;
	}
	
	public static string GetNameOfClass(EPlayerClass a_eClass)
	{
		// Underscores in the enum name become spaces before the text is passed to ToTitleCase.
		return BinaryStringUtility.ToTitleCase(a_eClass.ToString().Replace('_', ' '));
	} 
}
