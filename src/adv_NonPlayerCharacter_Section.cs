using UnityEngine;

/*==================================
 * class: adv_NonPlayerCharacter_Section
 * description: This class represents an individual npc, whose dialogue can be switched in and out,
 * 	to be able to integrate with a segmented gameplay (so long as you provide an interaction mechanism)
 * 	the dialogue trees are stored in an array, where the indexes are the same as game sections
 *================================*/
[AddComponentMenu("Adventure Framework/World Objects/NPC")]
public class adv_NonPlayerCharacter_Section : adv_NonPlayerCharacter
{
	public adv_DialogueTree[] m_DialogueTrees; //dialogue per section - sections are 0 indexed, so that section 1 = dialogue 0
	
	protected override void Start()
	{
		base.Start();
	}
	
	/*==================================
	 *method: Talk
	 *description: Starts dialogue with this character
	 *================================*/
	public override void Talk()
	{
		// Game sections start at 1 but the array starts at 0, so section 1 uses tree 0.
		int section = adv_QuestManager.m_QuestManager.GetGameSection(string.Empty) - 1; //section = current index
		// There is no lower bound check, so a section of 0 gives index -1, which throws. A missing
		// or null tree falls back to the base m_DialogueTree.
		if(section < m_DialogueTrees.Length && m_DialogueTrees[section] != null)
		{
			if(!adv_DialogueManager.m_DialogueManager.m_InDialogue)
			{
				adv_DialogueManager.m_DialogueManager.StartDialogue(m_DialogueTrees[section], false);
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
		else
		{
			// Falls back to the single dialogue tree on the base class.
			base.Talk();
		}
	}
}
