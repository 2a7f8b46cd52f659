using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MessageInfo
{
	public string text;
	public Color color;
	
	public override string ToString()
	{
		return "[" + RGBToHex(color) + "]" + text;
	}
	
	/// <summary>
	/// Builds the NGUI colour tag as RRGGBB. For red 1.0 (255) this gives "F" then "F".
	/// </summary>
	private string RGBToHex(Color colour)
    {
        float red = colour.r * 255.0f;
        float blue = colour.b * 255.0f;
        float green = colour.g * 255.0f;

        string hexCode = GetHex(Mathf.FloorToInt(red / 16.0f));
        // Rounding the remainder can reach 16. GetHex clamps that to "F".
        hexCode += GetHex(Mathf.RoundToInt(red % 16.0f));

        hexCode += GetHex(Mathf.FloorToInt(green / 16.0f));
        hexCode += GetHex(Mathf.RoundToInt(green % 16.0f));

        hexCode += GetHex(Mathf.FloorToInt(blue / 16.0f));
        hexCode += GetHex(Mathf.RoundToInt(blue % 16.0f));

        return hexCode;
    }

    private string GetHex(int index)
    {
        string hexCodes = "0123456789ABCDEF";
        
        if (index >= hexCodes.Length)
        {
            index = hexCodes.Length - 1;
        }
        
        string hexchar = string.Empty + hexCodes[index];
        
        return hexchar;
    }
}

/// <summary>
/// This class holds a single message that will be shown persistently
/// </summary>
public class Messages : MonoBehaviour 
{
	// the list of the text items
	public UITextList textList;
	
	// the actual text items have these labels attached
	public UILabel textLabel;
	
	// the alpha of the widgets on the objects they are shown
	public UISlicedSprite slicedSprite;
	
	// a link to the message manager
	public MessageManager m_MessageManager;
	
	// objects which will be faded in and out
	public List<UIWidget> m_ObjectsToFade;
	
	// the message
	public MessageInfo m_Message;
	
	// the time delay before start to fading out
	public float fadeDelay;
	// how long it takes to fade it out
	public float fadeSpeed;
	// the timer for fading the text out
	private float fadeTimer = 0.0f;
	
	// initially this is false so that the manager knows there is an unused message
	private bool m_BeingUsed = false;
	
	public float FadeTimer
	{
		get { return fadeTimer; } 
	}
	
	public bool BeingUsed 
	{
		get { return m_BeingUsed; }
		set { m_BeingUsed = value; }
	}
	
	// the coroutine for fading in and out messages
	private Coroutine m_FademessageCoroutine;
	
	void Start()
	{
		textLabel.lineWidth = 480;
	}
	
	void OnDestroy()
	{
		// Setting the property stops any fade still running on the persistent host.
		FademessageCoroutine = null;
	}
	
	public void UpdateMessages()
	{
		textLabel.text = m_Message.ToString();
	}
	
	public void Submit(string a_Text, Color a_Color)
	{
		if(!string.IsNullOrEmpty(a_Text)) 
		{
			// used
			m_BeingUsed = true;
			
			foreach(UIWidget fadeWidget in m_ObjectsToFade)
			{
				fadeWidget.alpha = 1.0f;
			}
			
			// set the message
			m_Message.text = a_Text;
			m_Message.color = a_Color;
			
			// The fade runs on a persistent object rather than on this one, so it survives this
			// object being deactivated.
			FademessageCoroutine = 
				MonoBehaviourSingletonPersistent<StaticMonoBehaviourEvents>.Instance.StartCoroutine(Fademessage(m_Message));
		}
	}
	
	/// <summary>
	/// The property FademessageCoroutine is the Coroutine created when fading a message.
	/// It also stops the coroutine, so that multiple Coroutines don't run when there is a conflict.
	/// </summary>
	private Coroutine FademessageCoroutine
	{
		get { return m_FademessageCoroutine; }
		set
		{
			// Stops the previous fade first. A resubmitted message then cannot be cleared by an
			// older timer.
			if(FademessageCoroutine != null)
			{
				MonoBehaviourSingletonPersistent<StaticMonoBehaviourEvents>.Instance.StopCoroutine(FademessageCoroutine);
			}
			
			m_FademessageCoroutine = value;
		}
	}
	
	IEnumerator Fademessage(MessageInfo a_Message) 
	{
		// wait a little bit before fading the message out
		yield return new WaitForSeconds(fadeDelay);
		
		// fade the message out
		fadeTimer = 0;
		
		while(fadeTimer < fadeSpeed) 
		{
			// set the objects alpha value
			foreach(UIWidget fadeWidget in m_ObjectsToFade)
			{
				// Alpha goes from 1 to 0 across fadeSpeed seconds.
				fadeWidget.alpha = Mathf.Lerp(0, 1, (fadeSpeed - fadeTimer) / fadeSpeed);
			}
			
			fadeTimer += Time.deltaTime;
			yield return null;
		}
		
		// clear the message
		if(a_Message != null) 
		{
			Clear();
		}
	}
	
	/// <summary>
	/// Also dequeues the manager's oldest active message. This relies on messages finishing in the
	/// order they were submitted.
	/// </summary>
	public void Clear()
	{
		gameObject.SetActiveRecursively(false);
		
		m_BeingUsed = false;
		
		m_MessageManager.RemoveOldestMessage();
	}
}
