using UnityEngine;

/*==================================
 * class: adv_CharacterData
 * description: simple (data) class containing information about a specific character
 *================================*/
[System.Serializable]
public class adv_CharacterData
{	
	public string m_CharacterID;  //unique ID for this character
	public string m_CharacterName; //this characters name and title (Chewey, the brave Wookiee)
	public string m_CharacterTexture; //reference to character's texture, to fetch from materials below
	
	/* constructors */
	public adv_CharacterData(string a_ID, string a_CharName, string a_MaterialName)
	{
		m_CharacterID = a_ID;
		m_CharacterName = a_CharName;
		m_CharacterTexture = a_MaterialName;
	}
	
	/* methods */
	public Texture GetPortrait()
	{
		// Looks up the portrait through the shared character manager using the texture name, so
		// that manager must already exist.
		return adv_CharacterManager.m_CharManager.GetPortrait(m_CharacterTexture);
	}

	public string ToXML()
	{
		string ouput = string.Empty;
		
		// Fields are escaped for XML text content.
		ouput += "\t<CharData>\n";
		ouput += "\t\t<id>" + System.Security.SecurityElement.Escape(m_CharacterID) + "</id>\n";
		ouput += "\t\t<name>" + System.Security.SecurityElement.Escape(m_CharacterName) + "</name>\n";
		ouput += "\t\t<material>" + System.Security.SecurityElement.Escape(m_CharacterTexture) + "</material>\n";
		ouput += "\t</CharData>\n";
		
		return ouput;
	}
}
