/*
 * Builds the pause screen quest view. PopulateQuests makes or reuses one radio-style button per
 * quest, and clicking one calls PopulateSteps, which rebuilds the scrollable list of step headers,
 * each followed by its visible objective rows. RepositionSteps then indents those objective rows.
 * RemoveAllDisplays destroys every row before each rebuild, so the list holds only the last shown
 * quest.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseQuestPanel : MonoBehaviour
{
	public UIGrid m_QuestList;
	public UIGrid m_QuestStepsList;
	public UIDraggablePanel m_QuestStepsDraggablePanel;
	public UIDraggablePanel m_QuestsDraggablePanel;
	public PauseScreenQuestButton m_PauseQuestButtonPrefab;
	public PauseScreenQuestButton m_PauseScreenStepDisplay;

	/// <summary>
	/// Start looks this up with FindObjectOfType when it is unset; if none exists, no quests are
	/// listed.
	/// </summary>
	private QuestManager  m_QuestManager;

	private List<PauseScreenQuestButton> m_QuestObjectives = new List<PauseScreenQuestButton>();

	private DatabaseQuest m_FirstQuest;
	
	private float m_ObjectivesIndentation = 20f;

	private string m_FirstQuestTag = string.Empty;

	private Dictionary<string, PauseScreenQuestButton> m_Quests = new Dictionary<string,PauseScreenQuestButton>();

	void Start()
	{
		if(m_QuestManager == null)
		{
			m_QuestManager = FindObjectOfType(typeof(QuestManager)) as QuestManager;
		}
		
		RemoveAllDisplays();

		if(m_QuestManager != null)
		{
			PopulateQuests(m_QuestManager.GetQuests());
		}
	}

	void OnEnable()
	{
		// On the first enable this runs before Start, while m_Quests is still empty, so nothing is
		// clicked; later enables reselect the first quest.
		if(m_Quests.ContainsKey(m_FirstQuestTag))
		{
			m_Quests[m_FirstQuestTag].OnClick();
		}

	}

	// For positioning subobjectives
	private void RepositionSteps()
	{
		// Counts the objective rows still left under the current header, and zero means the next
		// row is a header. Example: a header with NumberOfObjectives 2 sets step to 2, so the next
		// two rows shift right by 20. A header with 0 objectives keeps step at 0, so the row after
		// it is also read as a header.
		int step = 0;
		
		for(int i = 0; i < m_QuestObjectives.Count; i++)
		{
			if(step == 0)
			{
				step = m_QuestObjectives[i].NumberOfObjectives;
			}
			else
			{
				m_QuestObjectives[i].transform.localPosition = new Vector3(m_QuestObjectives[i].transform.localPosition.x 
				                                                           + m_ObjectivesIndentation,
				                                                           m_QuestObjectives[i].transform.localPosition.y,
				                                                           m_QuestObjectives[i].transform.localPosition.z);
				step--;
			}
		}
	}

	private void PopulateQuests(List<DatabaseQuest> a_QuestList)
	{

		RemoveAllDisplays();
		
		bool firstQuest = true;

		foreach(DatabaseQuest quest in a_QuestList)
		{
			PauseScreenQuestButton button;
			// Buttons are keyed by quest tag, so a quest seen before keeps its button and is only
			// reinitialised.
			if(m_Quests.ContainsKey(quest.GetQuestTag()))
			{
				button = m_Quests[quest.GetQuestTag()];
			}
			else
			{
				button = Instantiate(m_PauseQuestButtonPrefab) as PauseScreenQuestButton;
				m_Quests.Add(quest.GetQuestTag(),button.GetComponent<PauseScreenQuestButton>());
				button.transform.parent = m_QuestList.transform;
				button.transform.localScale = Vector3.one;

			}

			// This list should not be scrollable since it has maxed amount of quests
			button.InitButton(this,quest.GetQuestName(),quest,0);
			// Sharing one radioButtonRoot makes the quest checkboxes behave as a single radio
			// group.
			button.GetComponent<UICheckbox>().radioButtonRoot = m_QuestList.transform;

			if(firstQuest)
			{
				m_FirstQuestTag = quest.GetQuestTag();
				button.GetComponent<UICheckbox>().startsChecked = true;
				m_FirstQuest = quest;
				firstQuest = false;
			}
		}

		m_QuestList.Reposition();
		m_QuestsDraggablePanel.ResetPosition();
	}

	public void PopulateSteps(DatabaseQuest a_Quest)
	{
		m_QuestStepsDraggablePanel.ResetPosition();

		RemoveAllDisplays();
		
		List<DatabaseQuestStep> steps = a_Quest.GetQuestSteps();

		if(steps != null)
		{

			int stepsAndObjCount = 0;

			for(int i = 0; i < steps.Count; i++)
			{
				// Each step takes one header row plus one row per objective, so two steps with 3
				// and 1 objectives need 6 rows.
				stepsAndObjCount += steps[i].GetObjectives().Count + 1;
			}

			//This list should be scrollable since it contains dinamic amount of steps and objectives, so there could 
			//be more steps and objectives than can fit and therefore we need to scroll!
			if(m_QuestObjectives.Count < stepsAndObjCount)
			{
				
				// RemoveAllDisplays has just emptied the list, so every needed row is created
				// here.
				for(int i = m_QuestObjectives.Count; i < stepsAndObjCount; i++)
				{
					PauseScreenQuestButton requirenments = Instantiate(m_PauseScreenStepDisplay) as PauseScreenQuestButton;
					requirenments.transform.parent = m_QuestStepsList.transform;
					requirenments.transform.localScale = Vector3.one;
					m_QuestObjectives.Add(requirenments);
				}
			}
						
			int objectiveCount = 0;

			for(int i = 0; i < steps.Count; i++)
			{
				// Steps that are neither active nor completed get no rows; objectiveCount is the
				// index of the next free row.
				if(steps[i].GetIsStepActive() || steps[i].GetIsStepCompleted())
				{
					m_QuestObjectives[objectiveCount].InitButton(this,steps[i].GetQuestStepTag(),null,steps[i].GetObjectives().Count);
					objectiveCount++;

					PopulateObjectives(steps[i],ref objectiveCount);
				}
			}
			
			// The grid sets each row's position first, and the indentation then offsets that
			// position.
			m_QuestStepsList.Reposition();
			RepositionSteps();
			m_QuestStepsDraggablePanel.ResetPosition();
		}
	}
	
	private void PopulateObjectives(DatabaseQuestStep a_QuestStep,ref int a_UsedCount)
	{
		List<DatabaseQuestObjective> objectives = a_QuestStep.GetObjectives();
		
		if(objectives != null)
		{			
			for(int i = 0; i < objectives.Count; i++)
			{
				// An objective gets a row only if it is neither permahidden nor hidden at start.
				// a_UsedCount advances by ref, so the caller's next header lands after these rows.
				if(!objectives[i].GetIsPermahidden() && !objectives[i].GetIsHiddenAtStart())
				{
					if(objectives[i].GetIsObjectiveCompleted())
					{
						m_QuestObjectives[a_UsedCount].InitButton(this,objectives[i].GetObjectiveTag());
					}
					else
					{
						m_QuestObjectives[a_UsedCount].InitButton(this,objectives[i].GetObjectiveTag());
					}
					
					a_UsedCount += 1;        
				}
			}
		}
	}

	public void RemoveAllDisplays()
	{
		// Removes all display objects so we are clean before we start filling in the displays with new ones
		for(int i = 0; i < m_QuestObjectives.Count; i++)
		{
			// Destroy takes effect at end of frame, so rows are detached first to keep them out
			// of the Reposition below.
			m_QuestObjectives[i].transform.parent = null;
			Destroy(m_QuestObjectives[i].gameObject);
		}

		m_QuestObjectives = new List<PauseScreenQuestButton>();

		m_QuestStepsList.Reposition();
	}

	public void ShowFirstSteps()
	{
	}


}
