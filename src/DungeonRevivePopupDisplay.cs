/*
 * Shows a popup with a title, a description and up to three buttons, then reports which button was
 * pressed. InitPopup fills the labels and activates the popup, which is what makes it visible. It
 * also shows or hides each button by whether that button's text is empty. Each click handler first
 * raises its own event and then deactivates the popup, so listeners must subscribe before a button
 * can be clicked.
 */
using System;
using UnityEngine;

public class DungeonRevivePopupDisplay : MonoBehaviour
{
	public UILabel m_Title;
	public UILabel m_Description;
	public UILabel m_ButtonText;

	public UILabel m_MiddleButtonText;
	public UILabel m_CancelButtonText;
	
	public event Action OnReviveButtonClicked;
	public event Action OnRestartButtonClicked;
	public event Action OnAbandonButtonClicked;

	public void InitPopup(string a_Title, string a_Description, string a_ButtonText = "",string a_MiddleButtonText = "", string a_CancelButtonText = "")
	{
		m_Title.text = a_Title;
		m_Description.text = a_Description;
	
		// Set the confirmation button to confirm.
		m_ButtonText.text = a_ButtonText;

		// If we have a cancel button,
		if(m_CancelButtonText != null)
		{
			// Set the cancel button to cancel.
			m_CancelButtonText.text = a_CancelButtonText;
		}
		
		// Activate our popup,
		gameObject.SetActive(true);
		
		// Each label's parent object is treated as the whole button, so an empty caption hides the
		// button rather than showing it blank; with the default arguments only the confirmation
		// button can appear.
		if(a_ButtonText == string.Empty)
		{
			m_ButtonText.transform.parent.gameObject.SetActive(false);		
		}
		else
		{
			m_ButtonText.transform.parent.gameObject.SetActive(true);
		}

		// Unlike the cancel label, the middle label is used without a null check, so it must be
		// assigned before InitPopup is called.
		if(a_MiddleButtonText == string.Empty)
		{
			m_MiddleButtonText.transform.parent.gameObject.SetActive(false);		
		}
		else
		{
			m_MiddleButtonText.transform.parent.gameObject.SetActive(true);
		}
		
		// The cancel label is optional: when it is unassigned, both its text and its visibility
		// are left untouched.
		if(m_CancelButtonText != null)
		{
			if(a_CancelButtonText == string.Empty)
			{
				m_CancelButtonText.transform.parent.gameObject.SetActive(false);		
			}
			else
			{
				m_CancelButtonText.transform.parent.gameObject.SetActive(true);
			}
		}
	}

    private void OnReviveButtonClick()
	{
        // An event with no subscribers is null, so invoking it without this check would throw.
        if (OnReviveButtonClicked != null)
        {
            OnReviveButtonClicked();
        }

		// Deactivating after the event is raised means listeners still see the popup as active
		// while they run.
		gameObject.SetActive(false);
	}
	
	// Deactivate this popup after notifying restart listeners.
    private void OnRestartButtonClick()
	{
        if (OnRestartButtonClicked != null)
        {
            OnRestartButtonClicked();
        }

        gameObject.SetActive(false);
	}
	
    /// <summary>
    /// Button pressed to abandon dungeon without winning or losing.
    /// </summary>
    void OnAbandonButtonClick()
    {
        if (OnAbandonButtonClicked != null)
        {
            OnAbandonButtonClicked();
        }

        gameObject.SetActive(false);
    }
}
