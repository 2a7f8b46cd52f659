using UnityEngine;

/*==================================
 * class: adv_NonPlayerCharacter
 * description: This class represents an individual npc, allowing integration with the adv dialogue system
 *================================*/
[AddComponentMenu("Adventure Framework/World Objects/NPC")]
public class adv_NonPlayerCharacter : adv_WorldObject
{
	public string m_CharacterID;			//id of the character
	[HideInInspector]
	public adv_CharacterData m_DlgData;		//Character's associated data container
	
	public adv_DialogueTree m_DialogueTree;				//The dialogue tree controlling this character's dialogues
	public Camera[] m_CameraPositions;		//Camera viewpoints during cutscene dialogues
	
	/*==================================
	 * method: start, called on first frame
	 * description: makes any initial references
	 *================================*/
	protected virtual void Start()
	{
		// Runs in Start, so m_DlgData stays unset until the first frame; another script's Awake
		// cannot use it.
		m_DlgData = adv_CharacterManager.m_CharManager.GetCharData(m_CharacterID);
	}

	/*==================================
	 *method: Talk
	 *description: Starts dialogue with this character
	 *================================*/
	public virtual void Talk()
	{
		// The same call has three roles: it starts a dialogue, moves speech on, or closes an open
		// choice menu.
		if(!adv_DialogueManager.m_DialogueManager.m_InDialogue)
		{
			adv_DialogueManager.m_DialogueManager.StartDialogue(m_DialogueTree, false);
		}
		else if(adv_DialogueManager.m_DialogueManager.m_SpeechGUI.gameObject.activeInHierarchy)
		{
			adv_DialogueManager.m_DialogueManager.DeactivateGUIs();
			adv_DialogueManager.m_DialogueManager.Continue();
		}
		else if(adv_DialogueManager.m_DialogueManager.m_ChoiceGUI != null && adv_DialogueManager.m_DialogueManager.m_ChoiceGUI.gameObject.activeInHierarchy)
		{
			// If a choice menu is open, it closes with its default option instead of moving speech
			// on.
			adv_DialogueManager.m_DialogueManager.m_ChoiceGUI.DefaultClose();
		}
	}

	/*==================================
	 *method: Talk
	 *description: Starts dialogue with this character
	 *param: a_DisableDlgBacks - Override settings in dialogue tree...
	 *================================*/
	public virtual void Talk(bool a_DisableDlgBacks)
	{
		// This overload is the same as Talk() except that it passes the flag to StartDialogue.
		if(!adv_DialogueManager.m_DialogueManager.m_InDialogue)
		{
			adv_DialogueManager.m_DialogueManager.StartDialogue(m_DialogueTree, a_DisableDlgBacks);
		}
		else if(adv_DialogueManager.m_DialogueManager.m_SpeechGUI.gameObject.activeInHierarchy)
		{
			adv_DialogueManager.m_DialogueManager.DeactivateGUIs();
			adv_DialogueManager.m_DialogueManager.Continue();
		}
		else if(adv_DialogueManager.m_DialogueManager.m_ChoiceGUI != null && adv_DialogueManager.m_DialogueManager.m_ChoiceGUI.gameObject.activeInHierarchy)
		{
			adv_DialogueManager.m_DialogueManager.m_ChoiceGUI.DefaultClose();
		}
	}
}
