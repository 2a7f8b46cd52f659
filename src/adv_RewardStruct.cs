/*
 * Pairs an item tag with a count and writes both as reward element attributes that the database
 * reader parses.
 */
using UnityEngine;

public class adv_RewardStruct {

	public string 	itemTag;
	public int		count;
	
	public adv_RewardStruct(string a_tag, int a_count) {
		itemTag = a_tag;
		count = a_count;
	}
    
    public string ToXML() {
		string SaveString = string.Empty;
		SaveString += "\t\t\t<reward itemTag = \"" + itemTag + "\" count = \"" + count.ToString() + "\"/>\n";
		return SaveString;
	}

}
