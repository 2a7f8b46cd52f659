/*
 * Serializable record that pairs a tag name with its text and an I18nLanguage built from a
 * language and a locale string.
 */
using UnityEngine;

[System.Serializable]
public class I18nTag
{
    public const char I18N_TAG_SEPARATING_CHAR = '=';
    public const string I18N_TAG_REPRESENTS_SEPARATING_CHAR = "_EQ_";

    public string m_TagName;
    public string m_Text;
    public I18nLanguage m_Language;

    public I18nTag()
    {
    }

    public I18nTag(string tagName, string text, string language, string locale)
    {
        m_TagName = tagName;
        m_Text = text;
        m_Language = new I18nLanguage(language, locale);
    }

    /// <summary>
    /// Copies only the text and language, so this tag keeps its own m_TagName while taking another
    /// tag's content.
    /// </summary>
    public void PopulateFromTag(I18nTag a_Other)
    {
        m_Text = a_Other.m_Text;
        m_Language = a_Other.m_Language;
    }
}
