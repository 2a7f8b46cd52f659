/*
 * Shows a titled confirmation popup with a description and an optional button; accept and cancel
 * each raise their event, if any listener is attached, before hiding the popup.
 */
using UnityEngine;
using System;

public class DeletePopup : MonoBehaviour 
{
	public UILabel m_Title;
	public UIInput m_InputField;
	public UILabel m_Description;
	public UILabel m_ButtonText;

	public event Action OnAcceptButtonClicked;
	public event Action OnCancelButtonClicked;

	string m_TextToType;
	string m_OriginalDescription;

	public void InitPopup(string a_Title, string a_Description, string a_ButtonText = "")
	{
		m_Title.text = a_Title;
		m_Description.text = m_OriginalDescription = a_Description;
		m_ButtonText.text = a_ButtonText;

		gameObject.SetActive(true);

		// An empty button text hides the button's parent object.
		if(a_ButtonText == string.Empty)
		{
			//disable the button gameobject
			m_ButtonText.transform.parent.gameObject.SetActive(false);
		}
	}

	void OnAcceptButtonClick()
	{
		if(OnAcceptButtonClicked != null)
		{
			OnAcceptButtonClicked();
		}
		gameObject.SetActive(false);
	}

	void OnCancelButtonClick()
	{
		if(OnCancelButtonClicked != null)
		{
			OnCancelButtonClicked();
		}
		gameObject.SetActive(false);
	}
}
