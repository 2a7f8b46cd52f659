/*
 * Shows one tag's translation, found by tag name, in a UILabel using a configured TextCase. There
 * is no key, so no size, spacing or offset is ever applied. Initialisation and language changes
 * both just call UpdateText.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[ExecuteInEditMode]
public class I18nUILabelTextOnly : I18nBaseText
{
    [HideInInspector]
    public string m_I18nTagName;

    [HideInInspector]
    public TextCase m_TextCase;

    private UILabel m_UILabel;

    public I18nUILabelTextOnly():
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
        UpdateText();
    }

    protected override void ReloadStringNewLanguage()
    {
        UpdateText();
    }

    public override void UpdateText()
    {
        // The returned string is shown exactly as received, with no placeholder check or
        // key-driven layout afterwards.
        string text = I18nManager.GetTranslatedString(m_I18nTagName, m_TextCase);

        SetText(text);

        // Reads the text back from the label to detect cases where the label did not keep the
        // assigned string.
        if ( GetText() != text )
        {
            Debug.LogError("I18nUILabel's text on [" + gameObject.name + "] is not the same as the translation string! Is now [" + GetText() + "], should be [" + text + "].",
                gameObject);
        }

        UpdateTextMesh();
    }

    public override void SetText(string text)
    {
        Label.text = text;
    }

    public override string GetText()
    {
        return Label.text;
    }
}
