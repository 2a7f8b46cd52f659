/*
 * A speech panel shows one line of dialogue, either as a narrator caption or as character speech
 * with a frame, portrait and name. Initialise enables and fills the panel. Pressing Space, or
 * calling DefaultClose, hides it, tells the dialogue manager to continue, and raises m_OnClosed.
 */
using UnityEngine;
using System.Collections;

public class adv_DlgSpeechGUI : Generic_GUI 
{
	public UILabel m_Text;
	public UILabel m_NarratorText;
	public UILabel m_NameText;
	public UITexture m_CharPortrait;
	public UISprite m_CharFrame;
	
	//events
	public event System.Action m_OnClosed;
	
	//Methods
	public override void Initialise()
	{
		Debug.Log("You cannot use a default constructor for a DialogueSpeechGUI");
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
		// GetKeyUp is true only on the frame the key is released, so holding Space closes just one
		// line.
		if(Input.GetKeyUp(KeyCode.Space))
		{
			DefaultClose();
		}
	}
	
	public void Initialise(adv_CharacterData a_Character, string a_Text)
	{
		Enable();
		
		//narration
		if(a_Character.m_CharacterName == "Narrator")
		{
			// A character named exactly Narrator gets only the caption label; the frame, portrait,
			// name and speech label are hidden.
			m_CharFrame.gameObject.SetActive(false);
			m_CharPortrait.gameObject.SetActive(false);
			m_NameText.gameObject.SetActive(false);
			m_Text.gameObject.SetActive(false);
			m_NarratorText.gameObject.SetActive(true);
			m_NarratorText.text = a_Text;
		}
		else
		{
			// Each element toggled in the narrator branch is set back here, so a panel reused
			// after narration shows character speech correctly.
			m_CharFrame.gameObject.SetActive(true);
			m_CharPortrait.gameObject.SetActive(true);
			m_NameText.gameObject.SetActive(true);
			m_Text.gameObject.SetActive(true);
			m_NarratorText.gameObject.SetActive(false);
			m_Text.text = a_Text;
			if(m_NameText != null)
			{
				m_NameText.text = a_Character.m_CharacterName;
			}
			if(m_CharPortrait != null)
			{
				m_CharPortrait.mainTexture = a_Character.GetPortrait();
			}
		}
		
	}
	
	private IEnumerator SetActiveDelayed(GameObject a_Target)
	{
		yield return null;
		if(a_Target != null)
		{
			a_Target.SetActive(true);
		}
	}
	
	public override void DefaultClose()
	{
		Disable();
		// Continue is called before m_OnClosed, so listeners run after the manager has been told
		// to move on.
		adv_DialogueManager.m_DialogueManager.Continue();
		if(m_OnClosed != null)
		{
			m_OnClosed();
		}
	}
	
	public void Close()
	{
		Disable();
	}
	
}
