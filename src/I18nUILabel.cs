/*
 * Drives a UILabel's text from an I18nKey that I18nManager looks up by the stored key name.
 * Initialisation and language changes both go through ReloadKeyFromFile, which fetches the key,
 * stores it and then calls UpdateText. UpdateText writes the translated string, or a placeholder
 * when there is no key. It then applies the key's size and spacing values and, in play mode,
 * offsets the label from m_OriginalPosition.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class I18nUILabel : I18nBaseText
{
    private I18nKey m_I18nKey;
    private UILabel m_UILabel;

    [HideInInspector]
    public string m_I18nKeyName;

    public I18nUILabel():
        base()
    {
    }

    /// <summary>
    /// Looks up the UILabel on first use and caches it. RequireComponent makes Unity keep a UILabel
    /// on the same object.
    /// </summary>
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
        ReloadKeyFromFile();
    }

    protected override void ReloadStringNewLanguage()
    {
        ReloadKeyFromFile();
    }

    public void ReloadKeyFromFile()
    {
        I18nKey key = I18nManager.GetI18nKey(m_I18nKeyName);

        SetI18nKey(key);
    }

    /// <summary>
    /// Passing false stores the key without refreshing, so the caller must call UpdateText later
    /// for the label to change.
    /// </summary>
    public void SetI18nKey(I18nKey a_Key, bool a_UpdateText = true)
    {
        m_I18nKey = a_Key;

        if ( a_UpdateText )
        {
            UpdateText();
        }
    }

    public override void UpdateText()
    {
        string line = string.Empty;

        // With no key, the placeholder is shown and the size, spacing and offset steps below are
        // skipped.
        if (m_I18nKey == null)
        {
            line = "I18N_NULL_KEY";

            Debug.LogError("I18n Key not configured for I18nUILabel [" + gameObject + "]!", gameObject);
        }
        else
        {
            line = I18nManager.GetTranslatedString(m_I18nKey);
        }

        // The text is still set even when the lookup returns the tag placeholder; the error log
        // only points at the misconfigured label.
        if (line == "I18N_NULL_TAG")
        {
            Debug.LogError("TAG Not configured for this I18nUILabel!", gameObject);
        }

        SetText(line);

        // Reads the text back from the label to detect cases where the label did not keep exactly
        // what was assigned.
        if (GetText() != line)
        {
            Debug.LogError("I18nUILabel's text on [" + gameObject.name + "] is not the same as the translation string! Is now [" + GetText() + "], should be [" + line + "].",
                gameObject);
        }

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
        // The position is rebuilt from m_OriginalPosition each time, so repeated calls do not add
        // up. For example, an original x of 2 and an m_XOffset of 0.5 gives 2.5 on every call.
        // Edit-mode refreshes leave the transform alone.
        if ( Application.isPlaying && m_I18nKey != null )
        {
            Vector3 position = m_OriginalPosition;

            position.x += m_I18nKey.m_XOffset;
            position.y += m_I18nKey.m_YOffset;

            transform.localPosition = position;
        }
    }

    public override void SetText(string text)
    {
        Label.text = text;
    }

    public override void SetCharacterSize(float characterSize)
    {
        // Character size is stored as the label transform's x and y scale, and GetCharacterSize
        // reads back x. Here z is set to 0.
        Label.transform.localScale = new Vector3(characterSize, characterSize, 0.0f);
    }

    public override void SetCharacterSpacing(float characterSpacing)
    {
        Label.characterSpacing = characterSpacing;
    }

    public override void SetLineSpacing(float lineSpacing)
    {
        Label.lineSpacing = lineSpacing;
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

    public I18nKey GetKey()
    {
        return m_I18nKey;
    }

    //UILabels automatically update, we don't need this function
    public override void UpdateTextMesh()
    {
    }
}
