/*
 * Identifies a language by its name and locale and compares by value, so two instances with the
 * same pair are equal under ==, Equals and hashing. It also reads and writes a dictionary using
 * the keys "language" and "locale".
 */
using System.Collections.Generic;
using System;

[System.Serializable]
public class I18nLanguage 
{
	public string m_Language;
	public string m_Locale;

	public I18nLanguage(string a_Language, string a_Locale)
	{
		m_Language = a_Language; 
		m_Locale = a_Locale; 
	}

	public I18nLanguage(Dictionary<string, object> a_JSONDict)
	{
		m_Language = I18nManager.GetValueFromDict<string>(a_JSONDict, "language", null, true);
		m_Locale = I18nManager.GetValueFromDict<string>(a_JSONDict, "locale", null, true);
	}

	public static bool operator==(I18nLanguage a, I18nLanguage b)
	{
		if (object.ReferenceEquals(a,b))
		{
			return true;
		}
		
		// The casts to object avoid recursing into this operator. Reaching this point with one
		// side null means the other side is not null.
		if ((object) a == null || (object) b == null)
		{
			return false;
		}
		
		return (a.m_Language == b.m_Language) && (a.m_Locale == b.m_Locale);
	}
	
	public static bool operator!=(I18nLanguage a, I18nLanguage b) 
	{
		return !(a == b);
	}
	
	public override int GetHashCode() 
	{
		int hash = 17;
		// Starts at 17 and folds in each string with multiplier 23, so equal pairs always give
		// equal hashes; a null string adds 0.
		hash = hash * 23 + (m_Language != null ? m_Language.GetHashCode () : 0); 
		hash = hash * 23 + (m_Locale != null ? m_Locale.GetHashCode () : 0); 
		return hash;
	}
	
	public override bool Equals(object o)
	{
		if (o == null)
		{
			return false;
		}
		
		I18nLanguage a = o as I18nLanguage;
		
		if ((object) a == null)
		{
			return false;
		}
		
		return (m_Language == a.m_Language) && (m_Locale == a.m_Locale);
	}


	public override string ToString ()
	{
		return m_Language + " ("+m_Locale+")";
	}

	public bool IsEmptyLanguage
	{
		get
		{
			// True only when both parts are null or empty; a language with just a locale does not
			// count as empty.
			return (string.IsNullOrEmpty(m_Language) && string.IsNullOrEmpty(m_Locale));
		}
	}

	public Dictionary<string, object> ToJSON()
	{
		return new Dictionary<string, object>()
		{
			{"language", m_Language},
			{"locale", m_Locale}
		};
	}
}
