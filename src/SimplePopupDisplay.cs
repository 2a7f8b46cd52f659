/*
 * A two-button popup: InitPopup sets the title, description and button labels and activates the
 * object, and each button handler raises its event and then deactivates it. The cancel label is
 * optional, and when it is unassigned the cancel button is left untouched.
 */
using UnityEngine;

public class SimplePopupDisplay : MonoBehaviour
{
	public UILabel m_Title = null;
	public UILabel m_Description = null;
	
	public UILabel m_ButtonText = null;
	public UILabel m_CancelButtonText = null;
	
	public event System.Action OnAcceptButtonClicked;
	public event System.Action OnCancelButtonClicked;

	/// <summary>
	/// Reports this object's own active flag, which InitPopup sets and the handlers clear.
	/// </summary>
	public bool Active
	{
		get{ return gameObject.activeSelf; }
	}

	public void InitPopup( string a_Title, string a_Description, string a_ButtonText = "", string a_CancelButtonText = "" )
	{
		m_Title.text = a_Title;
		m_Description.text = a_Description;
		
		m_ButtonText.text = a_ButtonText;
		if( m_CancelButtonText != null )
		{
			m_CancelButtonText.text = a_CancelButtonText;
		}
		
		gameObject.SetActive( true );
		
		// An empty label hides that button's parent object, while null text is not equal to
		// string.Empty and keeps the button shown.
		if( a_ButtonText == string.Empty )
		{
			m_ButtonText.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			m_ButtonText.transform.parent.gameObject.SetActive( true );
		}

		if( m_CancelButtonText != null )
		{
			if( a_CancelButtonText == string.Empty )
			{
				m_CancelButtonText.transform.parent.gameObject.SetActive( false );
			}
			else
			{
				m_CancelButtonText.transform.parent.gameObject.SetActive( true );
			}
		}
	}

	private void Close()
	{
		gameObject.SetActive( false );
	}

	private void OnAcceptButtonClick()
	{
		if( OnAcceptButtonClicked != null )
		{	
			OnAcceptButtonClicked();
		}

		gameObject.SetActive( false );
	}
	
	public void OnCancelButtonClick()
	{
		if( OnCancelButtonClicked != null )
		{
			OnCancelButtonClicked();
		}
		
		gameObject.SetActive( false );
	}
}
