/*
 * A speech node plays a run of text and audio tag pairs for one speaker, one pair per Process
 * call. The tree loader calls Initialise, which resolves the speaker string to character data and
 * copies the pairs. Each Process call shows the current pair through DisplaySpeechGUI and advances
 * m_CurrentSpeech until FinishedProcessing reports that every pair has been shown, and Reset
 * rewinds to the first pair. Tags are translated through I18nManager at display time, and ToXML
 * writes the node back in the layout ReadSpeechNode reads.
 */
using UnityEngine;
using System;

public class adv_DialogueSpeech : adv_DialogueNode
{
	//A class used to store text-audio key pair to support the description in constructors below.
	public class TextAndAudio
	{
		public string m_TextI18nTag;
		public string m_AudioTextTag;
	}
	
	//The character that will be speaking.
	private adv_CharacterData m_Speaker;
	//An array of text and audio tag pairs that contain the current line of dialogue to be spoken.
	public TextAndAudio[] m_TextAndAudio = new TextAndAudio[0];
	
	/// <summary>
	/// The speaker string exactly as given, kept so ToXML can write it back unchanged even when it
	/// was the #Self or #Player keyword.
	/// </summary>
	private String m_CharacterString;
	/// <summary>
	/// Index of the next pair to display, running from 0 up to the array length; once it reaches
	/// the length, FinishedProcessing returns true.
	/// </summary>
	private int m_CurrentSpeech;
	
	/// <summary>
	/// Display runs before the increment, so the first call shows pair 0. With two pairs, call one
	/// shows 0 and sets the index to 1, call two shows 1 and sets it to 2, and FinishedProcessing
	/// is then true.
	/// </summary>
	public override void Process()
	{	
		Display();
		m_CurrentSpeech ++;
	}
	
	private void Display()
	{
		adv_DialogueManager.m_DialogueManager.DisplaySpeechGUI(m_Speaker, GetTranslatedText(m_CurrentSpeech), GetAudioText(m_CurrentSpeech));
	}
	
	public override bool FinishedProcessing()
	{
		// With an empty pair array this is already true before any Process call.
		return (m_CurrentSpeech >= GetTextArrayLength());
	}
	
	public override void Reset()
	{
		m_CurrentSpeech = 0;
	}
	
	/// <summary>
	/// #Self looks up the character ID of the tree's owner, #Player takes the player data, and any
	/// other string is used directly as a character ID. A lookup that returns null leaves m_Speaker
	/// as it was.
	/// </summary>
	public void Initialise(String a_Speaker, TextAndAudio[] a_TextAndAudio, adv_DialogueTree a_Tree)
	{
		m_CharacterString = a_Speaker;
		if(a_Speaker == "#Self")
		{
			adv_CharacterData CD = adv_CharacterManager.m_CharManager.GetCharData(a_Tree.m_Owner.m_CharacterID);
			if(CD != null)
			{
				m_Speaker = CD;
			}
		}
		else if(a_Speaker == "#Player")
		{
			m_Speaker = adv_CharacterManager.m_CharManager.GetPlayerData();
		}
		else
		{
			adv_CharacterData CD = adv_CharacterManager.m_CharManager.GetCharData(a_Speaker);
			if(CD != null)
			{
				m_Speaker = CD;
			}
		}
		
		m_Tree = a_Tree;
		
		//Deep copy the list over, so that whenever this node is used, default values are restored to the TextAndAudio array.
		m_TextAndAudio = new TextAndAudio[a_TextAndAudio.Length];
		for(int i = 0; i < a_TextAndAudio.Length; i ++)
		{
			TextAndAudio TA = new TextAndAudio();
			TA.m_TextI18nTag = a_TextAndAudio[i].m_TextI18nTag;
			TA.m_AudioTextTag = a_TextAndAudio[i].m_AudioTextTag;
			m_TextAndAudio[i] = TA;
		}
	}
	
	/// <summary>
	/// Elements are written in the order ReadSpeechNode expects: actor, then the counted speeches,
	/// then next, which holds m_Sibling.
	/// </summary>
	public override string ToXML()
	{
		string s = String.Empty;
		s+= "\t<node type = \"speech\">\n";
		s+= "\t\t<actor>" + m_CharacterString + "</actor>\n";
		s+= "\t\t<speeches count = \"" + m_TextAndAudio.Length.ToString() + "\">\n";
		for(int i = 0; i < m_TextAndAudio.Length; i ++)
		{
			s+= "\t\t\t<speech>\n";
			s+= "\t\t\t\t<texttag>" + m_TextAndAudio[i].m_TextI18nTag + "</texttag>\n";
			s+= "\t\t\t\t<audiotag>" + m_TextAndAudio[i].m_AudioTextTag + "</audiotag>\n";
			s+= "\t\t\t</speech>\n";
		}
		s+="\t\t</speeches>\n";
		s+="\t\t<next>" + m_Sibling.ToString()  + "</next>\n";
		s+= "\t</node>\n";
		return s;	
	}
	
	//---------------------------------------------------------
	//GETTERS AND SETTERS
	//---------------------------------------------------------	
	//ACTOR
	public string GetActor()
	{
		return m_CharacterString;
	}
	
	public void SetActor(String a_Actor)
	{
		m_CharacterString = a_Actor;
	}
	
	//TextAndAudio ARRAY
	public int GetTextArrayLength()
	{
		return m_TextAndAudio.Length;
	}
	
	/// <summary>
	/// Existing pairs are kept by reference up to the smaller of the two lengths, and new slots get
	/// empty pairs. Zero or negative lengths are ignored. Example: going from 3 to 5 keeps entries
	/// 0 to 2 and adds two blank ones; going from 3 to 1 keeps only entry 0.
	/// </summary>
	public void SetTextArrayLength(int a_NewLength)
	{
		if(a_NewLength > 0)
		{
			TextAndAudio[] oldArray = m_TextAndAudio;
			m_TextAndAudio = new TextAndAudio[a_NewLength];
			int min = Mathf.Min(a_NewLength, oldArray.Length);
			for(int i = 0; i < min; i++)
			{
				m_TextAndAudio[i] = oldArray[i];
			}
			for(int i = min; i < m_TextAndAudio.Length; i ++)
			{
				m_TextAndAudio[i] = new TextAndAudio();
			}
		}
	}
	
	//TextAndAudio pairs
	public TextAndAudio GetTextAndAudio(int a_Index)
	{
		// A negative or too-large index logs a warning and returns null, which the tag getters
		// pass on as null and the tag setters treat as a no-op.
		if(m_TextAndAudio == null || a_Index < 0 || a_Index >= m_TextAndAudio.Length)
		{
			Debug.LogWarning("Index [" + a_Index + "] out of range for m_TextAndAudio [" + m_TextAndAudio + "].");
			return null;
		}
		return m_TextAndAudio[a_Index];
	}
	
	public void SetTextAndAudio(int a_Index, TextAndAudio a_TA)
	{
		if(m_TextAndAudio == null || a_Index < 0 || a_Index >= m_TextAndAudio.Length)
		{
			Debug.LogWarning("Index [" + a_Index + "] out of range for m_TextAndAudio [" + m_TextAndAudio + "].");
			return;
		}
		m_TextAndAudio[a_Index] = a_TA;
	}
	
	//Text
	public String GetTextI18nTag(int a_Index)
	{
		TextAndAudio TA = GetTextAndAudio(a_Index);
		if(TA == null)
		{
			return null;
		}
		else
		{
			return TA.m_TextI18nTag;
		}
	}
	
	public void SetTextI18nTag(int a_Index, String a_Tag)
	{
		TextAndAudio TA = GetTextAndAudio(a_Index);
		if(TA != null)
		{
			TA.m_TextI18nTag = a_Tag;
		}
		
	}
	
	/// <summary>
	/// Loads the current language's keys before every lookup, then maps the tag to an I18nTag and
	/// returns its translated string.
	/// </summary>
	public String GetTranslatedText(int a_Index)
	{
		string tag = GetTextI18nTag(a_Index);
		I18nManager.LoadKeysAndTagsForLanguage(I18nManager.StaticLanguage, false, false);
		I18nTag translation = I18nManager.GetI18nTag(tag);
		return I18nManager.GetTranslatedString(translation);
	}
	
	//Audio
	public void SetAudioTextTag(int a_Index, String a_Tag)
	{
		TextAndAudio TA = GetTextAndAudio(a_Index);
		if(TA != null)
		{
			TA.m_AudioTextTag = a_Tag;
		}
	}
	
	public String GetAudioTextTag(int a_Index)
	{
		TextAndAudio TA = GetTextAndAudio(a_Index);
		if(TA == null)
		{
			return null;
		}
		else
		{
			return TA.m_AudioTextTag;
		}
	}
	
	/// <summary>
	/// Same lookup as GetTranslatedText, but for the audio tag; the result is the audio text that
	/// Display passes to DisplaySpeechGUI.
	/// </summary>
	public String GetAudioText(int a_Index)
	{
		string tag = GetAudioTextTag(a_Index);
		I18nManager.LoadKeysAndTagsForLanguage(I18nManager.StaticLanguage, false, false);
		I18nTag translation = I18nManager.GetI18nTag(tag);
		return I18nManager.GetTranslatedString(translation);
	}
	
	//---------------------------------------------------------
	//STATIC METHODS
	//---------------------------------------------------------	
	public static String GetDefaultNode()
	{
		// Template for a new speech node: spoken by #Self, with one empty pair and next set to 0.
		String xml = String.Empty;
		xml+= "\t<node type = \"speech\">\n";
		xml+= "\t\t<actor>#Self</actor>\n";
		xml+= "\t\t<speeches count = \"1\">\n";
		for(int i = 0; i < 1; i ++)
		{
			xml+= "\t\t\t<speech>\n";
			xml+= "\t\t\t\t<texttag></texttag>\n";
			xml+= "\t\t\t\t<audiotag></audiotag>\n";
			xml+= "\t\t\t</speech>\n";
		}
		xml+="\t\t</speeches>\n";
		xml+="\t\t<next>0</next>\n";
		xml+= "\t</node>\n";
		return xml;	
	}
}
