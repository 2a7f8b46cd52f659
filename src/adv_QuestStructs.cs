/*
 * Names each objective kind; COUNT follows them and equals their number.
 */
using UnityEngine;

public class adv_QuestStructs {

	public enum ObjectiveTypes
	{
		KILL_ENEMY,
		COLLECT_ITEM,
		INTERACT_OBJECT,
		INTERACT_NPC,
		USE_ITEM,
		REACH_DIALOGUE,
		COUNT
	}
	
	
}
