using UnityEngine;

/*==================================
 * class: adv_QuestStep
 * description: This class represents a single step within a quest. A step defines a segment
 * to a quest. This can be a specific goal, or just texts that should be displayed in the journal.
 * Steps are intended to be used with the journal entries, rather than the HUD.
 *================================*/
public class adv_QuestStep
{
	/// <summary>
	/// Ties this step to its owning quest by tag; new objectives created here are given the same
	/// tag.
	/// </summary>
	private string m_QuestTag;
	                  //essentially lets us link a step to a quest, since we'll be seperating steps and quests out.
	                  //think of it as a tree path leading up to the root
	private string m_DisplayText;  //Text to be displayed in the HUD/journal
	private string m_CompletedText; //Text to be displayed when quest is complete
	public adv_QuestObjective[] m_Objectives; //List of objectives that need to be completed for this quest

	public bool m_IsHidden;

	/*==================================
	 * constructor: adv_QuestStep
	 * description: creates a new quest step, initialised to basic, base values
	 *   param: a_questTag - reference to the quest
	 *================================*/
	public adv_QuestStep(string a_QuestTag)
	{
		m_QuestTag = a_QuestTag;
		m_DisplayText = string.Empty;
		m_CompletedText = string.Empty;
		// A new step always starts with one objective, so GetProgress never divides by zero on a
		// default step.
		m_Objectives = new adv_QuestObjective[1];
		// The default objective has a target of 1, so the step is not complete until that
		// objective is met.
		m_Objectives[0] = new adv_QuestObjective(m_QuestTag, "COLLECT_ITEM", 1, string.Empty, string.Empty, string.Empty);
		m_IsHidden = false;
	}

	/*==================================
	 * constructor: adv_QuestStep
	 * description: creates a new quest step, initialised to basic, base values
	 *   param: a_questTag - reference to the quest
	 *   param: a_DispText - Text to be displayed in the HUD/journal
	 *   param: a_CompText - Text to be displayed when quest is complete
	 *   param: a_Objectives - The objectives for this quest step
	 *   param: a_IsHidden - Is this a hidden quest step?
	 *================================*/
	public adv_QuestStep(string a_QuestTag, string a_DispText, string a_CompText, adv_QuestObjective[] a_Objectives, bool a_IsHidden)
	{
		m_QuestTag = a_QuestTag;
		m_DisplayText = a_DispText;
		m_CompletedText = a_CompText;

		// Copies the array but not the objectives inside it, so both arrays share the same
		// objective objects.
		m_Objectives = new adv_QuestObjective[a_Objectives.Length];
		for(int a = 0; a < m_Objectives.Length; a++)
		{
			m_Objectives[a] = a_Objectives[a];
		}

		m_IsHidden = a_IsHidden;
	}

	/*==================================
	 *constructor: adv_QuestStep
	 *  description: sets up a step object with the same details as the given step (copy)
	 *  param: a_Copy - step to copy
	 *================================*/
	public adv_QuestStep(adv_QuestStep a_Copy)
	{
		m_QuestTag = a_Copy.m_QuestTag;
		m_DisplayText = a_Copy.m_DisplayText;
		m_CompletedText = a_Copy.m_CompletedText;

		// The array and its objectives are new copies of a_Copy's, so progress on one step does not
		// show on the other.
		m_Objectives = new adv_QuestObjective[a_Copy.m_Objectives.Length];
		for(int a = 0; a < m_Objectives.Length; a++)
		{
			adv_QuestObjective o = a_Copy.m_Objectives[a];
			m_Objectives[a] = new adv_QuestObjective(o.m_QuestID, o.m_Type.ToString("f"), o.m_TargetNumber, o.m_SubjectTag, o.m_LogContext, o.m_CompletedText);
		}

		m_IsHidden = a_Copy.m_IsHidden;
	}

	/*==================================
	 * method: isCompleted
	 * description: checks whether or not all objectives have been complete, and whether or
	 *  not the quest step is complete
	 *================================*/
	public bool isCompleted()
	{
		// An empty objectives array counts as complete, because the loop never runs.
		foreach(adv_QuestObjective a in m_Objectives)
		{
			if(!a.IsComplete())
			{
				return false;
			}
		}
		return true;
	}

	/*==================================
	 * method: GetProgress
	 * description: Get the progress of the quest step, from 0 to 1
	 *================================*/
	public float GetProgress()
	{
		float progress = 0f;
		
		foreach(adv_QuestObjective a in m_Objectives)
		{
			progress += a.GetProgress();
		}
		// Averages the objectives equally, whatever their targets. For example, 1.0 and 0.5 give
		// 0.75. With zero objectives this is 0/0, which gives NaN rather than an error.
		progress = progress / m_Objectives.Length;
		return progress;
	}

	/*==================================
	 *method: RefreshObjectiveStrings
	 *description: Recaches the strings for all objectives within this step
	 *================================*/
	public void RefreshObjectiveStrings()
	{
		foreach(adv_QuestObjective a in m_Objectives)
		{
			a.UpdateString();
		}
	}

	/*==================================
	 * method: Initialise
	 * description: Assigns the values of the quest step to the given values (equivalent of constructor)
	 *   param: a_QuestTage - Quest reference
	 *   param: a_DisplayText - Display text
	 *   param: a_CompText - Text to be displayed when quest is complete
	 *   param: a_Objectives - The objectives for this step
	 *   param: a_IsHidden - Is this a hidden step?
	 *================================*/
	public void Initialise(string a_QuestTag, string a_DisplayText, string a_CompletedText, adv_QuestObjective[] a_Objectives, bool a_IsHidden)
	{
		m_QuestTag = a_QuestTag;
		m_DisplayText = a_DisplayText;
		m_CompletedText = a_CompletedText;

		// Like the constructor, this replaces the array but keeps references to the given
		// objectives.
		m_Objectives = new adv_QuestObjective[a_Objectives.Length];
		for(int a = 0; a < m_Objectives.Length; a++)
		{
			m_Objectives[a] = a_Objectives[a];
		}

		m_IsHidden = a_IsHidden;
	}

	/*==================================
	 * method: ToXML()
	 * description: returns an XML formatted string of the current quest step
	 *================================*/
	public string ToXML()
	{
		string returns = string.Empty;

		returns += "\t\t\t<queststep>\n";
		// Text is escaped, so characters such as < or & in the display text are written as XML
		// entities.
		returns += "\t\t\t\t<disptext>" + System.Security.SecurityElement.Escape(m_DisplayText) + "</disptext>\n";
		returns += "\t\t\t\t<comptext>" + System.Security.SecurityElement.Escape(m_CompletedText) + "</comptext>\n";
		returns += "\t\t\t\t<hide>" + (m_IsHidden ? "y" : "n") + "</hide>\n";
		// The count attribute records the array length, which includes any trailing objectives
		// added by SetObjectivesLength.
		returns += "\t\t\t\t<objectives count = \"" + m_Objectives.Length + "\">\n";
		for(int a = 0; a < m_Objectives.Length; a++)
		{
			returns += m_Objectives[a].ToXML();
		}
		returns += "\t\t\t\t</objectives>\n";

		returns += "\t\t\t</queststep>\n";

		return returns;
	}

	/*==================================
	 *get/set methods
	 *================================*/
	public string GetQuestTag()
	{
		return m_QuestTag;
	}

	public void SetQuestTag(string a_Text)
	{
		m_QuestTag = a_Text;
	}

	public string GetDisplayText()
	{
		return m_DisplayText;
	}

	public void SetDisplayText(string a_Text)
	{
		m_DisplayText = a_Text;
	}

	public string GetCompletedText()
	{
		return m_CompletedText;
	}

	public void SetCompletedText(string a_Text)
	{
		m_CompletedText = a_Text;
	}

	public int GetObjectivesLength()
	{
		return m_Objectives.Length;
	}

	/// <summary>
	/// Zero or negative lengths are ignored, so a step always keeps at least the objectives it
	/// already has.
	/// </summary>
	public void SetObjectivesLength(int a_NewLength)
	{
		if(a_NewLength > 0)
		{
			adv_QuestObjective[] storedObjectives = m_Objectives;
			
			m_Objectives = new adv_QuestObjective[a_NewLength];
			
			// Keeps the first objectives in order. For example, shrinking from 3 to 2 keeps
			// indexes 0 and 1 and drops index 2.
			int minLength = Mathf.Min(a_NewLength, storedObjectives.Length);
			for(int a = 0; a < minLength; a++)
			{
				m_Objectives[a] = storedObjectives[a];
			}
			
			if(a_NewLength > storedObjectives.Length)
			{
				for(int a = minLength; a < a_NewLength; a++)
				{
					// Objectives added here have a target of 0, unlike the default step objective,
					// which has a target of 1.
					m_Objectives[a] = new adv_QuestObjective(m_QuestTag, "COLLECT_ITEM", 0, string.Empty, string.Empty, string.Empty);
				}
			}
		}
	}

	public adv_QuestStructs.ObjectiveTypes GetObjectiveType(int a_Index)
	{
		// A null entry returns COUNT as a marker. An index outside the array still throws.
		if(m_Objectives[a_Index] != null)
		{
			return m_Objectives[a_Index].m_Type;
		}
		else
		{
			return adv_QuestStructs.ObjectiveTypes.COUNT;
		}
	}

	/// <summary>
	/// The setters below do not check for null and expect a valid index and a non-null objective.
	/// </summary>
	public void SetObjectiveType(int a_Index, adv_QuestStructs.ObjectiveTypes a_Type)
	{
		m_Objectives[a_Index].m_Type = a_Type;
	}

	public void SetLogContext(int a_Index, string a_Context)
	{
		m_Objectives[a_Index].m_LogContext = a_Context;
	}

	public string GetLogContext(int a_Index)
	{
		return m_Objectives[a_Index].m_LogContext;
	}

	public void SetObjCompleteText(int a_Index, string a_Text)
	{
		m_Objectives[a_Index].m_CompletedText = a_Text;
	}

	public string GetObjCompleteText(int a_Index)
	{
		return m_Objectives[a_Index].m_CompletedText;
	}

	public int GetObjectiveTarget(int a_Index)
	{
		if(m_Objectives[a_Index] != null)
		{
			return m_Objectives[a_Index].m_TargetNumber;
		}
		else
		{
			return 0;
		}
	}

	public void SetObjectiveTarget(int a_Index, int a_Target)
	{
		m_Objectives[a_Index].m_TargetNumber = a_Target;
	}

	public string GetObjectiveTag(int a_Index)
	{
		if(m_Objectives[a_Index] != null)
		{
			return m_Objectives[a_Index].m_SubjectTag;
		}
		else
		{
			return string.Empty;
		}
	}

	public void SetObjectiveTag(int a_Index, string a_Tag)
	{
		m_Objectives[a_Index].m_SubjectTag = a_Tag;
	}

	/*==================================
	 * method: ToSaveXML()
	 * description: returns an XML formatted string of the current quest step, for save files
	 *================================*/
	public string ToSaveXML()
	{
		string returns = string.Empty;

		// The save data stores only each objective's current value, by position. Loading it
		// therefore depends on the objective order staying the same as when it was saved.
		returns += "\t\t\t\t<queststep>\n";
		for(int a = 0; a < m_Objectives.Length; a++)
		{
			returns += "\t\t\t\t\t<objective current = \"" + m_Objectives[a].GetCurrent().ToString() + "\"/>\n";
		}
		returns += "\t\t\t\t</queststep>\n";

		return returns;
	}

}
