/*
 * A quest log panel that polls the quest manager every frame. While a quest is tracked, it
 * rebuilds its text from that quest's steps and shows itself; when tracking stops, it clears the
 * text and hides its children.
 */
using UnityEngine;

public class adv_QuestLogGUI : Generic_GUI 
{
	public UILabel m_TitleText;
	public UILabel m_ObjectivesText;
	private bool m_GUIActive = false;
	
	private void Start()
	{
		gameObject.SetActiveRecursively(false);
		// Deactivating recursively and then reactivating only the root hides the children but
		// keeps this object active, so Update keeps running and can show the log again.
		gameObject.active = true;
	}
	
	private void Update()
	{
		if(adv_QuestManager.m_QuestManager.m_TrackingQuest)
		{
			if(m_GUIActive)
			{
				GetText();
			}
			else
			{
				GetText();
				gameObject.SetActiveRecursively(true);
				m_GUIActive = true;
			}
		}
		else if(m_GUIActive)
		{
			Deactivate();
		}
	}

	public void Deactivate()
	{
		Debug.Log("De-activating Quest Log!");
		m_TitleText.text = string.Empty;
		m_ObjectivesText.text = string.Empty;
		gameObject.SetActiveRecursively(false);
		gameObject.active = true;
		m_GUIActive = false;
	}
	
	private void GetText()
	{
		adv_Quest q = adv_QuestManager.m_QuestManager.GetTrackedQuest();
		string notFinished = string.Empty, finished = string.Empty;
		// Steps before m_CurrentStep list their completed text in grey. The current step lists
		// each objective, grey if complete and yellow if not. Later steps are left out.
		for(int i = 0; i < q.m_QuestSteps.Length; i ++)
		{
			//Add headings
			if(i < q.m_CurrentStep)
			{
				finished += "[#777777]";
				finished += " - " + q.m_QuestSteps[i].GetCompletedText() + "\n";
			}
			else if(i == q.m_CurrentStep)
			{
				for(int j = 0; j < q.m_QuestSteps[i].m_Objectives.Length; j ++)
				{
					if(q.m_QuestSteps[i].m_Objectives[j].IsComplete())
					{
						notFinished += "[#777777]";
					}
					else
					{
						notFinished += "[#FBEC5D]";
					}
					notFinished += " - " + q.m_QuestSteps[i].m_Objectives[j].ToString() + "\n";
				}
			}
		}
		m_ObjectivesText.text = finished + notFinished;
	}
}
