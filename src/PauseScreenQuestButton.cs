/*
 * Serves both as a quest button and as a step or objective line. InitButton fills its label, its
 * optional icon and its objective count, and a click asks the panel to show the quest's steps.
 */
using UnityEngine;

public class PauseScreenQuestButton : MonoBehaviour 
{
	private PauseQuestPanel m_PauseQuestPanel;

	private DatabaseQuest m_Quest;

	public UILabel m_QuestName;
	public UITexture m_QuestIcon;
	/// <summary>
	/// RepositionSteps reads this to know how many following rows to indent.
	/// </summary>
	private int m_NumOfObjectives = 0;
	private bool m_Ready = true;

	public int NumberOfObjectives
	{
		get { return m_NumOfObjectives; }
		set{m_NumOfObjectives = value;}
	}



	public void InitButton(PauseQuestPanel a_PauseQuestPanel, string a_Name, DatabaseQuest a_Quest = null, int a_NumOfObjectives = 0, Texture a_Icon = null)
	{
		m_PauseQuestPanel = a_PauseQuestPanel;

		m_QuestName.text = a_Name;


		
		if(a_Icon != null)
		{
			m_QuestIcon.mainTexture=a_Icon;
		}

		m_NumOfObjectives = a_NumOfObjectives;

		m_Quest = a_Quest;


		transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y,0);

		gameObject.SetActiveRecursively(true);
	}

	public void OnClick()
	{
		// Rows built without a quest ignore clicks, and m_Ready blocks repeated rebuilds until
		// OnEnable resets it.
		if(m_Ready && m_Quest != null && m_PauseQuestPanel != null)
		{
			m_PauseQuestPanel.PopulateSteps(m_Quest);
			m_Ready = false;
		}
	}
	public void OnEnable()
	{
		m_Ready = true;
	}

}
