/*
 * Static front end for a single scene-wide error popup. Show fills the title, body and button
 * labels and stores a callback that the popup's button runs. Hide closes the popup. The static
 * calls do nothing when no instance has awoken.
 */
using UnityEngine;

public class MultiplayerErrorPopup : MonoBehaviour
{
    private static MultiplayerErrorPopup m_Instance;

    public UILabel m_TitleLabel;
    public UILabel m_BodyLabel;
    public UILabel m_ButtonLabel;

    public GameObject m_PopupParent;

    private System.Action m_OnButtonClicked;

    void Awake()
    {
        m_Instance = this;
        // The popup starts hidden when the scene loads.
        _Hide();
    }

    public static void Show(string a_Title, string a_Body, string a_ButtonText, System.Action a_OnButtonClicked)
    {
        if (m_Instance != null)
        {
            m_Instance._Show(a_Title, a_Body, a_ButtonText, a_OnButtonClicked);
        }
    }

    private void _Show(string a_Title, string a_Body, string a_ButtonText, System.Action a_OnButtonClicked)
    {
        m_TitleLabel.text = a_Title;
        m_BodyLabel.text = a_Body;
        m_ButtonLabel.text = a_ButtonText;
        m_OnButtonClicked = a_OnButtonClicked;

        m_PopupParent.SetActive(true);
    }

    public static void Hide()
    {
        if (m_Instance != null)
        {
            m_Instance._Hide();
        }
    }

    private void _Hide()
    {
        m_PopupParent.SetActive(false);
    }

    private void ButtonClicked()
    {
        if (m_OnButtonClicked != null)
        {
            m_OnButtonClicked();
        }
    }

    /// <summary>
    /// Returns false when no instance exists; otherwise it returns whether the popup parent is
    /// active in the hierarchy.
    /// </summary>
    public static bool IsVisible()
    {
        if (m_Instance != null)
        {
            return m_Instance.m_PopupParent.activeInHierarchy;
        }

        return false;
    }
}
