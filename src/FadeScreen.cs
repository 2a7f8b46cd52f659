using UnityEngine;

public class FadeScreen : MonoBehaviour 
{
	public UISprite m_BlackSprite;
	public UILabel m_FadeLabel;
	public TweenColor m_TweenColour;

	Color m_FromColor;
	Color m_ToColor;
	
	private float m_FadeDelay = 2.0f;
	private float m_FadeDuration = 3.0f;
	private string m_FadeText = "YOU DIED!!!";

	public void TestFadeScreen()
	{
		InitFadeScreen(m_FadeDelay, m_FadeDuration, string.Empty, null, string.Empty);
	}

	private void Awake()
	{
		// Caches the inspector colours once, because both fade methods overwrite the tween's from
		// and to.
		m_FromColor = m_TweenColour.from;
		m_ToColor = m_TweenColour.to;
	}

	/// <summary>
	/// Do the fade sequence. Will make the sprite amd label visible and fade out to the background color. Then call a function
	/// on the a_EventReceiver object with the string as the call function on it.
	/// </summary>
	/// <param name="a_FadeText">Text for fade. Can be left empty if you don't want any text.</param>
	/// <param name="a_EventReceiver">The call back object. If this is left null, it will not call anything.</param>
	/// <param name="a_FunctionToCall">The call back function. This is case sensitive.</param>
	public void InitFadeScreen(float a_FadeDelay, float a_FadeDuration, string a_FadeText = "", GameObject a_EventReceiver = null, string a_FunctionToCall = "")
	{
		m_BlackSprite.color = m_FromColor;
		m_BlackSprite.gameObject.SetActive(true);
		m_FadeLabel.text = a_FadeText;
		m_TweenColour.Reset();
		
		// Set again after Reset, so the sprite starts at the from colour before the tween's delay
		// ends.
		m_BlackSprite.color = m_FromColor;
		
		m_TweenColour.from = m_FromColor;
		m_TweenColour.to = m_ToColor;
		m_TweenColour.enabled = true;
		
		
		m_TweenColour.delay = a_FadeDelay;
		m_TweenColour.duration = a_FadeDuration;
		// The receiver is set only when both a receiver and a function name are given. Otherwise
		// the receiver is cleared and callWhenFinished keeps its previous value.
		if(a_EventReceiver != null && a_FunctionToCall != string.Empty)
		{
			m_TweenColour.eventReceiver = a_EventReceiver;
			m_TweenColour.callWhenFinished = a_FunctionToCall;
		}
		else
		{
			m_TweenColour.eventReceiver = null;
		}
	}
	
	/// <summary>
	/// Does the fade back sequence.
	/// </summary>
	/// <param name="a_FadeText">Text for fade. Can be left empty if you don't want any text.</param>
	/// <param name="a_EventReceiver">The call back object. If this is left null, it will not call anything.</param>
	/// <param name="a_FunctionToCall">The call back function. This is case sensitive.</param>
	public void InitFadeback(float a_FadeDelay, float a_FadeDuration, string a_FadeText = "", GameObject a_EventReceiver = null, string a_FunctionToCall = "")
	{
		// The fade-back starts at the cached end colour.
		m_BlackSprite.color = m_ToColor;
		m_BlackSprite.gameObject.SetActive(true);
		m_FadeLabel.text = a_FadeText;
		m_TweenColour.Reset();
		
		m_BlackSprite.color = m_ToColor;
		
		m_TweenColour.from = m_ToColor;
		// From and to are swapped compared with InitFadeScreen, so this plays the fade in reverse.
		m_TweenColour.to = m_FromColor;
		m_TweenColour.delay = a_FadeDelay;
		m_TweenColour.duration = a_FadeDuration;    
		m_TweenColour.enabled = true;
		
		if(a_EventReceiver != null && a_FunctionToCall != string.Empty)
		{
			m_TweenColour.eventReceiver = a_EventReceiver;
			m_TweenColour.callWhenFinished = a_FunctionToCall;
		}
		else
		{
			m_TweenColour.eventReceiver = null;
		}
	}
}
