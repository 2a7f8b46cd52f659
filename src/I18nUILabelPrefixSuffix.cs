/*
 * Builds a UILabel's text from an I18nKey, a prefix tag and a suffix tag, each looked up by name
 * through I18nManager. It also uses untranslated centre text and optional extra text set in the
 * inspector. ReloadKeyAndTagsFromFile stores all three lookups with refreshing suppressed, then
 * renders once. UpdateText translates both tags using the key's text case and blanks any tag that
 * is missing. It joins the pieces in the order named by the key's PrefixSuffixOrder, then applies
 * the key's size, spacing and play-mode offset in the same way as the plain label.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class I18nUILabelPrefixSuffix : I18nBaseText
{
    private I18nKey m_I18nKey;
    private I18nTag m_PrefixTag;
    private I18nTag m_SuffixTag;
    private UILabel m_UILabel;

    [HideInInspector]
    public string m_I18nKeyName;

    [HideInInspector]
    public string m_PrefixTagName;

    [HideInInspector]
    public string m_SuffixTagName;

    /// <summary>
    /// Centre text is used exactly as entered and is never passed through translation.
    /// </summary>
    [HideInInspector]
    public string m_Text;

    /// <summary>
    /// Extra literal text, inserted only when m_ShowPrefixText or m_ShowSuffixText is true.
    /// </summary>
    [HideInInspector]
    public string m_PrefixText;

    [HideInInspector]
    public string m_SuffixText;

    /// <summary>
    /// These flags default to true. Clearing one drops that translated tag from the output, while
    /// its literal text stays governed by the separate flag.
    /// </summary>
    [HideInInspector]
    public bool m_ShowPrefix = true;

    [HideInInspector]
    public bool m_ShowSuffix = true;

    [HideInInspector]
    public bool m_ShowPrefixText;

    [HideInInspector]
    public bool m_ShowSuffixText;

    /// <summary>
    /// Mirrors the last string passed to SetText, so the combined result is kept on this component
    /// as well as on the label.
    /// </summary>
    [HideInInspector]
    public string m_CombinedText;

    public I18nUILabelPrefixSuffix():
        base()
    {
    }

    public UILabel Label
    {
        get
        {
            if (m_UILabel == null)
            {
                m_UILabel = GetComponent<UILabel>();
            }

            return m_UILabel;
        }

        set
        {
            m_UILabel = value;
        }
    }

    protected override void InitialiseI18nText()
    {
        ReloadKeyAndTagsFromFile();
    }

    protected override void ReloadStringNewLanguage()
    {
        ReloadKeyAndTagsFromFile();
    }

    public void ReloadKeyAndTagsFromFile()
    {
        I18nKey key = I18nManager.GetI18nKey(m_I18nKeyName);
        I18nTag prefix = I18nManager.GetI18nTag(m_PrefixTagName);
        I18nTag suffix = I18nManager.GetI18nTag(m_SuffixTagName);

        // Each setter is told not to refresh, which avoids three renders while the key and tags
        // are only partly replaced. The single UpdateText call afterwards renders them all
        // together.
        SetI18nKey(key, false);
        SetI18nPrefixTag(prefix, false);
        SetI18nSuffixTag(suffix, false);

        UpdateText();
    }

    public void SetI18nKey(I18nKey a_Key, bool a_UpdateText = true)
    {
        m_I18nKey = a_Key;

        if (a_UpdateText)
        {
            UpdateText();
        }
    }

    public void SetI18nPrefixTag(I18nTag a_PrefixTag, bool a_UpdateText = true)
    {
        m_PrefixTag = a_PrefixTag;

        if (a_UpdateText)
        {
            UpdateText();
        }
    }

    public void SetI18nSuffixTag(I18nTag a_SuffixTag, bool a_UpdateText = true)
    {
        m_SuffixTag = a_SuffixTag;

        if (a_UpdateText)
        {
            UpdateText();
        }
    }

    /// <summary>
    /// A null key is logged but not returned from; the ordering switch below reads
    /// m_I18nKey.m_PrefixSuffixOrdering only when the key is set.
    /// </summary>
    public override void UpdateText()
    {
        // Without a key, the tags are still translated, using TextCase.None.
        TextCase textCase = TextCase.None;

        if (m_I18nKey != null)
        {
            textCase = m_I18nKey.m_TextCase;
        }
        else
        {
            Debug.LogError("I18nKey not set for I18nLabelPrefixSuffix [" + gameObject + "]!", gameObject);
        }

        string prefixString = I18nManager.GetTranslatedString(m_PrefixTag, textCase);
        string suffixString = I18nManager.GetTranslatedString(m_SuffixTag, textCase);

        // A missing tag comes back as the placeholder string. It is replaced with empty text so
        // the placeholder never appears inside the combined label.
        if (prefixString == "I18N_NULL_TAG")
        {
            Debug.Log("Prefix tag is null!");
            prefixString = string.Empty;
        }

        if (suffixString == "I18N_NULL_TAG")
        {
            Debug.Log("Suffix tag is null!");
            suffixString = string.Empty;
        }

        string translatedString = string.Empty;

        string prefix = string.Empty;
        string suffix = string.Empty;
        string centre = string.Empty;
        string prefixText = string.Empty;
        string suffixText = string.Empty;

        //Check whether or not we need to show the prefix, suffix or update new prefix or suffixtext.
        if (m_ShowPrefix)
        {
            prefix = prefixString;
        }

        if (m_ShowPrefixText)
        {
            prefixText = m_PrefixText;
        }

        if (m_ShowSuffixText)
        {
            suffixText = m_SuffixText;
        }

        if (m_ShowSuffix)
        {
            suffix = suffixString;
        }

        if (m_I18nKey == null)
        {
        }
        else if (m_I18nKey.m_PrefixSuffixOrdering == PrefixSuffixOrder.CentrePrefixSuffix)
        {
            // In every ordering, prefixText goes right after the first piece and suffixText right
            // after the second. For example, with PrefixCentreSuffix, the pieces "Lv", " ", "5", "
            // ", "max" give "Lv 5 max".
            translatedString = m_Text + prefixText + prefix + suffixText + suffix;
        }
        else if (m_I18nKey.m_PrefixSuffixOrdering == PrefixSuffixOrder.CentreSuffixPrefix)
        {
            translatedString = m_Text + prefixText + suffix + suffixText + prefix;
        }
        else if (m_I18nKey.m_PrefixSuffixOrdering == PrefixSuffixOrder.PrefixCentreSuffix)
        {
            translatedString = prefix + prefixText + m_Text + suffixText + suffix;
        }
        else if (m_I18nKey.m_PrefixSuffixOrdering == PrefixSuffixOrder.PrefixSuffixCentre)
        {
            translatedString = prefix + prefixText + suffix + suffixText + m_Text;
        }
        else if (m_I18nKey.m_PrefixSuffixOrdering == PrefixSuffixOrder.SuffixCentrePrefix)
        {
            translatedString = suffix + prefixText + m_Text + suffixText + prefix;
        }
        else if (m_I18nKey.m_PrefixSuffixOrdering == PrefixSuffixOrder.SuffixPrefixCentre)
        {
            translatedString = suffix + prefixText + prefix + suffixText + m_Text;
        }

        // If the key is missing or no ordering matches, the label is set to empty text.
        SetText(translatedString);

        // Reads the combined text back from the label to detect cases where the label did not keep
        // exactly what was assigned.
        if (GetText() != translatedString)
        {
            Debug.LogError("I18nUILabelPrefixSuffix's text on [" + gameObject + "] is not the same as the translation string! Is now [" + GetText() +
                "], should be [" + translatedString + "].", gameObject);
        }

        // Layout values come only from the key, so a missing key leaves the label's current size
        // and spacing unchanged.
        if (m_I18nKey != null)
        {
            SetCharacterSize(m_I18nKey.m_CharacterSize);
            SetCharacterSpacing(m_I18nKey.m_CharacterSpacing);
            SetLineSpacing(m_I18nKey.m_LineSpacing);
        }

        UpdateTextMesh();

        UpdateTextPosition();
    }

    public override void UpdateTextPosition()
    {
        // Offsets are applied from m_OriginalPosition only in play mode, so repeated calls do not
        // accumulate and edit-mode refreshes leave the transform alone.
        if (Application.isPlaying && m_I18nKey != null)
        {
            Vector3 position = m_OriginalPosition;

            position.x += m_I18nKey.m_XOffset;
            position.y += m_I18nKey.m_YOffset;

            transform.localPosition = position;
        }
    }

    public override void SetText(string a_Text)
    {
        Label.text = a_Text;
        // Keeps m_CombinedText in step with the label on every text change, including direct calls
        // from outside UpdateText.
        m_CombinedText = a_Text;
    }

    public override void SetCharacterSize(float a_CharacterSize)
    {
        // Same mapping as the plain label, size to x and y scale, but z is set to 1 here.
        Label.transform.localScale = new Vector3(a_CharacterSize, a_CharacterSize, 1.0f);
    }

    public override void SetCharacterSpacing(float a_CharacterSpacing)
    {
        Label.characterSpacing = a_CharacterSpacing;
    }

    public override void SetLineSpacing(float a_LineSpacing)
    {
        Label.lineSpacing = a_LineSpacing;
    }

    public override string GetText()
    {
        return Label.text;
    }

    public override float GetCharacterSize()
    {
        return Label.transform.localScale.x;
    }

    public override float GetCharacterSpacing()
    {
        return Label.characterSpacing;
    }

    public override float GetLineSpacing()
    {
        return Label.lineSpacing;
    }

    //UILabels automatically update, we don't need this function
    public override void UpdateTextMesh()
    {
    }
}
