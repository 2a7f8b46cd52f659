/*
 * Toggles an options popup each time its button is clicked, hiding the chat log first. The scene's
 * instance is exposed through a static accessor that finds it on first use. The popup starts
 * hidden.
 */
using UnityEngine;

public class OptionsButtonPopup : MonoBehaviour 
{
    private static OptionsButtonPopup m_Instance;
    public static OptionsButtonPopup Instance
    {
        get 
        {
            if (m_Instance == null)
            {
                // The instance is looked up with a scene search on first access and cached after
                // that.
                m_Instance = FindObjectOfType(typeof(OptionsButtonPopup)) as OptionsButtonPopup;
            }

            return m_Instance;
        }
    }
	public GameObject m_Popup;
    public ChatMP m_ChatPopup;

    public void HidePopup()
    {
        m_Popup.SetActive(false);
    }

	void Start()
	{
        m_Popup.SetActive(false);
	}

	void OnClick()
	{
        m_ChatPopup.HideChatLog();
		m_Popup.SetActive(!m_Popup.activeSelf);
	}
}
