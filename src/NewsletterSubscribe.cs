/*
 * A form that collects the player's and a parent's email addresses and submits them for newsletter
 * sign-up. Opening it clears both fields and the error text and hides the main menu's loading
 * popup. DonePressed checks both addresses, shows the loading popup and sends the request. The
 * response callback either closes the form and awards a medal, or shows an error popup.
 */
using UnityEngine;
using System;

/// <summary>
/// Newsletter subscribe.
/// </summary>
public class NewsletterSubscribe : MonoBehaviour
{
    public UIInput m_YourEmail;
    public UIInput m_ParentsEmail;
    public UILabel m_ErrorMessage;

    public MedalGUI m_MedalGUI;

    /// <summary>
    /// Static, so the value persists across scenes; MainMenuManager skips the newsletter window
    /// while it is true.
    /// </summary>
    public static bool m_NewsletterRegistered = false;

    void Initialise()
    {
        MainMenuManager.Instance.HideLoadingPopup();
        m_YourEmail.ClearInput();
        m_ParentsEmail.ClearInput();
        m_ErrorMessage.text = string.Empty;
    }

    void OnEnable()
    {
        Initialise();
    }

    public void DonePressed() // Button Function
    {
        // Rejects empty fields and any address missing '@' or '.'; no other format check is made.
        if (m_YourEmail.text == string.Empty ||
            m_ParentsEmail.text == string.Empty ||
            !m_YourEmail.text.ToLower().Contains("@") ||
            !m_YourEmail.text.ToLower().Contains(".") ||
            !m_ParentsEmail.text.ToLower().Contains("@") ||
            !m_ParentsEmail.text.ToLower().Contains("."))
        {
            SingleButtonPopup.Instance.InitPopup("Error", "Please enter valid email addresses.", "Okay");
            return;
        }

        MainMenuManager.Instance.m_LoadingPopup.Initialise("Subscribing", "Subscribing to Spirit Animals Newsletter, please wait...");
        JALVIBEXServerManager.RegisterForNewsletter(m_YourEmail.text, m_ParentsEmail.text, OnSubscribeToNewsletterResponse);
    }

    void OnSubscribeToNewsletterResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Successfully registered for newsletter!");
            MainMenuManager.Instance.HideLoadingPopup();

            gameObject.SetActive(false);

            m_MedalGUI.MainMenuNewsletterMedal();
        }
        else
        {
            Debug.LogError("Failed to subscribe to newsletter...");
            MainMenuManager.Instance.HideLoadingPopup();
            SingleButtonPopup.Instance.InitPopup("Error", "There was an error subscribing to the newsletter. Please check your details or try again later.", "Okay");
        }
    }
}
