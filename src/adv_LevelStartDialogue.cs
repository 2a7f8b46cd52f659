using UnityEngine;

public class adv_LevelStartDialogue : adv_NonPlayerCharacter
{
	/// <summary>
	/// The quest text is loaded before GetOpeningDialogue, which the fallback load below relies on.
	/// </summary>
	protected override void Start()
	{
        base.Start();
		QuestManager.m_Instance.LoadText();
		/*If the tree is empty, dialogue has not yet been loaded, 
		because all transition zones have not been spawned when NPCs 
		are initialised.
		Load it from the quest manager here.*/
		if(m_DialogueTree.GetRoot() == null)
		{
			m_DialogueTree.m_Dialogue = QuestManager.m_Instance.GetOpeningDialogue(); 
			m_DialogueTree.LoadTree();
		}
		
		/*Make sure opening dialogue quote has been found,
		 * if not, transition zones were not generated, so subscribe the 
		 * talk function to scene data populated.*/
		if(m_DialogueTree.GetRoot() != null && m_DialogueTree.m_LoadSuccessful)
		{
			TileManager_2.SceneDataWasPopulated += Talk;
			
			/*If there is no closing dialogue, then the quest has an objective
			 * that triggers auto narration at the end of the level.
			 * Subscribe talk back to Transition Reached too. 
			 * (Talk will randomise between 1 call from each event, so it will not fire twice)
			 */
			if(QuestManager.m_Instance.GetClosingDialogue() == null)
			{
				QuestManager.TransitionReachedEvent += Talk;
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes from the static events, which would otherwise keep a reference to a destroyed
	/// object.
	/// </summary>
	private void OnDestroy()
	{
		if(m_DialogueTree.GetRoot() != null && m_DialogueTree.m_LoadSuccessful)
		{
			TileManager_2.SceneDataWasPopulated -= Talk;
			if(QuestManager.m_Instance.GetClosingDialogue() == null)
			{
				QuestManager.TransitionReachedEvent -= Talk;
			}
		}
	}
}
