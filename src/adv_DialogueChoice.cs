/*
 * Presents a speaker line with a set of choices as a dialogue node and serializes it as a choice
 * node. Initialise resolves the speaker string to character data and copies choice texts and child
 * indexes into parallel arrays. Process hands these to the dialogue manager's choice GUI, and the
 * accessors let the arrays be edited while keeping both the same length.
 */
using UnityEngine;

public class adv_DialogueChoice : adv_DialogueNode
{	
	private adv_CharacterData m_Speaker;
	private string m_Text;
	private string m_AudioName;
	private string m_CharacterString;
	private string[] m_ChoiceText;
	private int[] m_Children;
	private int m_Default;
	
	/// <summary>
	/// Starts with empty arrays so the count getters and ToXML work before Initialise.
	/// </summary>
	public adv_DialogueChoice()
	{
		m_ChoiceText = new string[0];
		m_Children = new int[0];
		m_Default = 0;
	}
	
	public override void Process ()
	{
		Display();
	}
	
	void Display()
	{
		adv_DialogueManager.m_DialogueManager.DisplayChoiceGUI(m_Speaker, m_Text, m_ChoiceText, m_Default, m_AudioName);
	}
	
	public void Initialise(string _Speaker, string _Text, string _AudioName, string[] _ChoiceText, int[] _Children, int _Default, adv_DialogueTree _Tree)
	{
		m_CharacterString = _Speaker;
		// "#Self" resolves to the tree owner's character and "#Player" to the player; any other
		// string is looked up as a character name. A null lookup leaves m_Speaker as it was, while
		// m_CharacterString keeps the raw string for ToXML.
		if(_Speaker == "#Self")
		{
			adv_CharacterData character = adv_CharacterManager.m_CharManager.GetCharData(_Tree.m_Owner.m_CharacterID);
			if(character != null)
				m_Speaker = character;
		}
		else if(_Speaker == "#Player")
		{
			m_Speaker = adv_CharacterManager.m_CharManager.GetPlayerData();
		}
		else
		{
			adv_CharacterData character = adv_CharacterManager.m_CharManager.GetCharData(_Speaker);
			if(character != null)
				m_Speaker = character;
		}
		
		m_Tree = _Tree;
		m_Text = _Text;
		m_Default = _Default;
		m_AudioName = _AudioName;
		// Both arrays take the choice-text length, so _Children must have at least that many
		// entries.
		m_ChoiceText = new string[_ChoiceText.Length];
		m_Children = new int[_ChoiceText.Length];
		
		for(int count = 0; count < _ChoiceText.Length; count++)
		{
			m_ChoiceText[count] = _ChoiceText[count];
			m_Children[count] = _Children[count];
		}
	}
	
	public override string ToXML ()
	{
		string XMLString = string.Empty;
		XMLString += "\t<node type = \"choice\">\n";
		XMLString += "\t\t<speech>\n";
		XMLString += "\t\t\t<actor>" + m_CharacterString +  "</actor>\n";
		XMLString += "\t\t\t<text>" + m_Text + "</text>\n";
		XMLString += "\t\t\t<audio>" + m_AudioName + "</audio>\n";
		XMLString += "\t\t</speech>\n";
		XMLString += "\t\t<choices count = \"" + m_Children.Length.ToString() + "\" default = \"" + m_Default.ToString() +"\">\n";
		for(int count = 0; count < m_Children.Length; count++)
		{
			XMLString += "\t\t\t<choice>\n";
			XMLString += "\t\t\t\t<text>" + m_ChoiceText[count] + "</text>\n";
			XMLString += "\t\t\t\t<child>" + m_Children[count] + "</child>\n";
			XMLString += "\t\t\t</choice>\n";
		}
		XMLString += "\t\t</choices>\n";
		XMLString += "\t</node>\n";
		return XMLString;
	}
	
	public string GetActor()
	{
		return m_CharacterString;
	}
	
	public void SetActor(string _Actor)
	{
		m_CharacterString = _Actor;
	}
	
	public string GetText()
	{
		return m_Text;
	}
	
	public void SetText(string _NewText)
	{
		m_Text = _NewText;
	}
	
	public string GetAudioText()
	{
		return m_AudioName;
	}
	
	public void SetAudioText(string _NewText)
	{
		m_AudioName = _NewText;
	}
	
	public int GetChoiceNumber()
	{
		return m_Children.Length;
	}
	
	public void SetChoiceNumber(int _Number)
	{
		// Counts of zero or less are ignored. The first min(old, new) pairs are kept; growing from
		// 2 to 3 gives texts [t0, t1, null] and children [c0, c1, 0].
		if(_Number > 0)
		{
			int[] tempChildren = m_Children;
			m_Children = new int[_Number];
			int length = Mathf.Min(_Number, tempChildren.Length);
			string[] tempChoice = m_ChoiceText;
			m_ChoiceText = new string[_Number];
			for(int count = 0; count < length; count++)
			{
				m_ChoiceText[count] = tempChoice[count];
				m_Children[count] = tempChildren[count];
			}
		}
	}
	
	public int GetChild(int _Index)
	{
		// Indexes past the end return -1.
		if(_Index < m_Children.Length)
		{
			return m_Children[_Index];
		}
		return -1;
	}
	
	public void SetChild(int _Index, int _Value)
	{
		if(_Index < m_Children.Length)
		{
			m_Children[_Index] = _Value;
		}
	}
	
	public string GetChoiceText(int _Index)
	{
		// Null entries, such as slots added by SetChoiceNumber, read back as empty strings.
		if(_Index < m_ChoiceText.Length && m_ChoiceText[_Index] != null)
		{
			return m_ChoiceText[_Index];
		}
		else
		{
			return string.Empty;
		}
	}
	
	public void SetChoiceText(int _Index, string _Value)
	{	
		if(_Index < m_ChoiceText.Length)
		{
			m_ChoiceText[_Index] = _Value;
		}
	}
	
	public int GetDefault()
	{
		return m_Default;
	}
	
	public void SetDefault(int _Default)
	{
		// Only indexes of existing choices are accepted; any other value leaves the default
		// unchanged.
		if(_Default >= 0 && _Default < m_ChoiceText.Length)
		{
			m_Default = _Default;
		}
	}
}
