/*
 * Holds one translation key's display settings (tag, size, spacing, offsets, text case,
 * prefix/suffix order) together with its language. It converts these settings to and from a
 * JSON-style dictionary. The dictionary constructor reads the same key names that ToJSON writes,
 * so settings round-trip. PopulateFromKey copies settings from another key but keeps this key's
 * own name.
 */
using System.Collections.Generic;
using System;

[System.Serializable]
public class I18nKey 
{
	public string m_KeyName;

	public string m_TagName;
	public float m_CharacterSize;
	public float m_CharacterSpacing;
	public float m_LineSpacing;
	public float m_XOffset;
	public float m_YOffset;
	public TextCase m_TextCase;
	/// <summary>
	/// This inline default also applies in the dictionary constructor, so PrefixCentreSuffix
	/// remains when that entry is absent or does not parse.
	/// </summary>
	public PrefixSuffixOrder m_PrefixSuffixOrdering = PrefixSuffixOrder.PrefixCentreSuffix;

	public I18nLanguage m_Language;
 
	/// <summary>
	/// Sizes and spacings start at 1 and offsets at 0; language and locale are wrapped in a new
	/// I18nLanguage.
	/// </summary>
	public I18nKey(string keyName, string tagName, string language, string locale)
	{
		m_KeyName = keyName; 
		 
		m_TagName = tagName;
		m_CharacterSize = 1.0f;
		m_CharacterSpacing = 1.0f;
		m_LineSpacing = 1.0f;
		m_XOffset = 0f; 
		m_YOffset = 0f;
		m_TextCase = TextCase.None;
		m_PrefixSuffixOrdering = PrefixSuffixOrder.PrefixCentreSuffix;


		m_Language = new I18nLanguage(language, locale);
	}

	/// <summary>
	/// Missing or unparsable entries leave a field at its type default: 0 for the floats, not the 1
	/// the other constructor sets. A null jsonDict yields a key with only the language and the
	/// prefix/suffix order set.
	/// </summary>
	public I18nKey(Dictionary<string, object> jsonDict, I18nLanguage language)
	{
		m_Language = language;

		if (jsonDict != null)
		{
			float parsedFloat = 0f;

			if (jsonDict.ContainsKey("keyName"))
			{
				m_KeyName = jsonDict["keyName"].ToString();
			}

			if (jsonDict.ContainsKey("tagName"))
			{
				m_TagName = jsonDict["tagName"].ToString();
			}

			if (jsonDict.ContainsKey("characterSize"))
			{
				// Each value is passed through ToString and then TryParse, so a boxed float and a
				// numeric string are both accepted. parsedFloat is reused across fields and only
				// copied into a field when parsing succeeds.
				if (float.TryParse(jsonDict["characterSize"].ToString(), out parsedFloat))
				{
					m_CharacterSize = parsedFloat;
				}
			}

            if (jsonDict.ContainsKey("characterSpacing"))
            {
                if (float.TryParse(jsonDict["characterSpacing"].ToString(), out parsedFloat))
                {
                    m_CharacterSpacing = parsedFloat;
                }
            }

            if (jsonDict.ContainsKey("lineSpacing"))
            {
                if (float.TryParse(jsonDict["lineSpacing"].ToString(), out parsedFloat))
                {
                    m_LineSpacing = parsedFloat;
                }
            }

			if (jsonDict.ContainsKey("xOffset"))
			{
				if (float.TryParse(jsonDict["xOffset"].ToString(), out parsedFloat))
				{
					m_XOffset = parsedFloat;
				}
			}

			if (jsonDict.ContainsKey("yOffset"))
			{
				if (float.TryParse(jsonDict["yOffset"].ToString(), out parsedFloat))
				{
					m_YOffset = parsedFloat;
				}
			}

			if (jsonDict.ContainsKey("textCaseInt"))
			{
				int parsedInt = 0;

				if (int.TryParse(jsonDict["textCaseInt"].ToString(), out parsedInt))
				{
					// The cast accepts any integer, including one that matches no TextCase member.
					m_TextCase = (TextCase) parsedInt;
				}
			}

			if (jsonDict.ContainsKey("prefixSuffixOrderInt"))
			{
				int parsedInt = 0;

				if (int.TryParse(jsonDict["prefixSuffixOrderInt"].ToString(), out parsedInt))
				{
					m_PrefixSuffixOrdering = (PrefixSuffixOrder) parsedInt;
				}
			}
		}
	}


	/// <summary>
	/// m_KeyName is not copied, and m_Language ends up shared by reference with a_Other rather than
	/// duplicated.
	/// </summary>
	public void PopulateFromKey(I18nKey a_Other)
	{
		m_TagName = a_Other.m_TagName;
		m_CharacterSize = a_Other.m_CharacterSize;
		m_CharacterSpacing = a_Other.m_CharacterSpacing;
		m_LineSpacing = a_Other.m_LineSpacing;
		m_XOffset = a_Other.m_XOffset;
		m_YOffset = a_Other.m_YOffset;
		m_TextCase = a_Other.m_TextCase;
		m_PrefixSuffixOrdering = a_Other.m_PrefixSuffixOrdering;
		m_Language = a_Other.m_Language;
	}

	public override string ToString ()
	{
		// The prefix/suffix order and the language are left out of this text.
		return "[" + m_KeyName + " = {"+ m_TagName+", "+ m_CharacterSize + ", "+ m_CharacterSpacing + ", " + m_LineSpacing + ", " + m_XOffset + ", " + m_YOffset + ", " + m_TextCase.ToString() + "}]";
	}

	/// <summary>
	/// m_Language is not written; the dictionary constructor takes the language as a separate
	/// argument instead.
	/// </summary>
	public Dictionary<String, object> ToJSON()
	{
		return new Dictionary<String, object>() 
		{
			{"keyName", m_KeyName},
			{"tagName", m_TagName},
            {"characterSize", m_CharacterSize},
			{"characterSpacing", m_CharacterSpacing},
			{"lineSpacing", m_LineSpacing},
			{"xOffset", m_XOffset},
			{"yOffset", m_YOffset},
			{"textCaseInt", (int) m_TextCase},
			{"prefixSuffixOrderInt", (int) m_PrefixSuffixOrdering}
		};
	}

}
