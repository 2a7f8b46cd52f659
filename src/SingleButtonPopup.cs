/*
 * A shared one-button popup reached through Instance. InitPopup fills it and shows m_Parent, and
 * the accept handler runs the subscribers once, clears them and hides m_Parent again.
 */
using UnityEngine;

public class SingleButtonPopup : MonoBehaviour
{	
	private static SingleButtonPopup m_Instance;
	public static SingleButtonPopup Instance
	{
		get
		{
			if( m_Instance == null )
			{
				// FindObjectOfType returns only active objects, so the lookup needs this
				// component's own object to stay active; showing and hiding go through m_Parent
				// instead.
				m_Instance = FindObjectOfType(typeof(SingleButtonPopup)) as SingleButtonPopup;
			}
			return m_Instance;
		}
	}

	public GameObject m_Parent = null;

	public UILabel m_Title = null;
	public UILabel m_Description = null;
	
	public UILabel m_ButtonText = null;

	public event System.Action OnAcceptButtonClicked;

	public void InitPopup( string a_Title, string a_Description, string a_ButtonText = "" )
	{
		m_Title.text = a_Title;
		m_Description.text = a_Description;
		
		m_ButtonText.text = a_ButtonText;
		
		m_Parent.SetActive( true );
		
		if( a_ButtonText == string.Empty )
		{
			m_ButtonText.transform.parent.gameObject.SetActive( false );
		}
		else
		{
			m_ButtonText.transform.parent.gameObject.SetActive( true );
		}
	}

	private void OnAcceptButtonClick()
	{
		if( OnAcceptButtonClicked != null )
		{	
			OnAcceptButtonClicked();
		}

		// Removes every subscriber, so the next InitPopup caller starts with no handlers left over
		// from the last one.
		OnAcceptButtonClicked = null;

		m_Parent.SetActive( false );
	}
}
