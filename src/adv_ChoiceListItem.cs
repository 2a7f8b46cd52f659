/*
 * Clickable entry in a dialogue choice list. A click sends its index to whichever choice panel is
 * active, and each frame its label is rebuilt from the stored text, brighter while hovered.
 */
using UnityEngine;

public class adv_ChoiceListItem : MonoBehaviour 
{
	//Editor variables
	public int m_ChoiceIndex;
	public UILabel m_Text;
	public UIButtonState m_Button;
	public string m_OriginalText;
	public GameObject m_ActiveOverlay;
	
	private void Start()
	{
		DeactivateOverlay();
	}
		
	private void OnClick()
	{
		// The full choice panel takes the click while its object is active; otherwise the basic
		// choice panel gets it.
		if(adv_DialogueManager.m_DialogueManager.m_ChoiceGUI.gameObject.active)
		{
			adv_DialogueManager.m_DialogueManager.m_ChoiceGUI.MakeChoice(m_ChoiceIndex);			
		}
		else
		{
			adv_DialogueManager.m_DialogueManager.m_BasicChoiceGUI.MakeChoice(m_ChoiceIndex);	
		}
	}
	
	private void Update()
	{
		if(m_Button.m_State == ButtonState.OVER)
		{
			// The colour prefix is added to m_OriginalText fresh each frame, so prefixes never
			// pile up in the label.
			m_Text.text = "[#FFFFFF]" + m_OriginalText;
		}
		else
		{
			m_Text.text = "[#878787]" + m_OriginalText;
		}
	}
	
	public void DeactivateOverlay()
	{
		m_ActiveOverlay.SetActiveRecursively(false);
	}
	
	public void ActivateOverlay()
	{
		m_ActiveOverlay.SetActiveRecursively(true);
	}
}
