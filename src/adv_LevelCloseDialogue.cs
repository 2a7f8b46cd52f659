using UnityEngine;

public class adv_LevelCloseDialogue : adv_NonPlayerCharacter 
{
	private void Start()
	{
        base.Start();

	    /*If the tree is empty, dialogue has not yet been loaded, 
		because all transition zones have not been spawned when NPCs 
		are initialised.
		Load it from the quest manager here.*/
		if(m_DialogueTree.GetRoot() == null)
		{
			m_DialogueTree.m_Dialogue = QuestManager.m_Instance.GetClosingDialogue(); 
			m_DialogueTree.LoadTree();
		}
		
		/*Make sure closing dialogue quote has been found,
		 * if not, transition zones were not generated, so subscribe the 
		 * talk function to scene data populated.*/
		if(m_DialogueTree.GetRoot() != null && m_DialogueTree.m_LoadSuccessful)
		{
			QuestManager.TransitionReachedEvent += Talk;
		}
	}

	private void OnDestroy()
	{
		QuestManager.TransitionReachedEvent -= Talk;
	}
}
