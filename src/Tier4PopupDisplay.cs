/*
 * Extends PopupDisplay with a token button: SetTokensInfo sets its label, and its click handler
 * raises OnTokensButtonClicked and then hides the popup.
 */
using UnityEngine;

public class Tier4PopupDisplay : PopupDisplay 
{
	public UISprite m_GoldGreyedSprite;
	public UISprite m_TokensGreyedSprite;

	public UILabel m_TokensButtonText = null;

	public event System.Action OnTokensButtonClicked;

	public void SetTokensInfo( string a_ButtonText )
	{
		m_TokensButtonText.text = a_ButtonText;
	}

	private void OnTokensButtonClick()
	{
		if( OnTokensButtonClicked != null )
		{
			OnTokensButtonClicked();
		}
		
		gameObject.SetActive( false );
	}
}
