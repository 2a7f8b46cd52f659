/*
 * Shows the main quest's objectives in a dropdown box that opens and closes on click, scaling its
 * height, shifting its y position and fading its labels together over a quarter second. Objective
 * text is rebuilt when QuestManager raises its objective-started event, when the static
 * UpdateQuestText is called, or by a ten-second poll in Update that stops after the first rebuild.
 * In the tutorial scene Awake sets a title, blanks the labels and disables the component without
 * subscribing to anything.
 */
using UnityEngine;

public class CurrentQuestsDisplay : MonoBehaviour 
{
	public GameObject m_DropdownBox;
	public UILabel m_TitleLabel;
	public UILabel m_QuestLabelLeft;
	public UILabel m_QuestLabelRight;
	
	private UISprite m_BoxSprite;
	
	public const float m_TotalTransitionTime = 0.25f;
	private float m_TransitionTimeRemain = 0f;
	
	private bool m_SlidingDown = true;
	
	public Color m_ActiveColour = new Color(0.9f, 0.9f, 0.9f, 1.0f);
	public Color m_InactiveColour = new Color(0.7f, 0.7f, 0.7f, 1.0f);
	
	private const float m_CheckMaxTime = 10.0f;
	private float m_CheckTimeLeft = 10.0f;
	
	private float m_YPosClosed = -38.0f;
	private float m_InitialBoxYScale = 15.0f;
	private float m_YScaleIncrement = 21.0f;
	
	private PlayerCombatant m_PlayerCombatant;
	private bool m_UpdatedOnce = false;
	
	private static CurrentQuestsDisplay _instance;
	public static CurrentQuestsDisplay instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (CurrentQuestsDisplay)FindObjectOfType(typeof(CurrentQuestsDisplay));
			}
			
			return _instance;
		}
	}
	
	void Awake()
	{
		if(JALVIBEXApplication.loadedLevelName == "scTutorial")
		{
			m_TitleLabel.text = "Tutorial";
			
			m_QuestLabelLeft.text = string.Empty;
			m_QuestLabelRight.text = string.Empty;
			
			enabled = false;
			return;
		}
		
		if(PlayerCombatant.m_Instance == null)
		{
			m_PlayerCombatant = FindObjectOfType(typeof(PlayerCombatant)) as PlayerCombatant;
		}
		else
		{
			m_PlayerCombatant = PlayerCombatant.m_Instance;
		}
		
		// The box sprite's scale is later grown to fit the objective text.
		m_BoxSprite = m_DropdownBox.GetComponentInChildren<UISprite>();
		
		// The static UpdateQuestText reads this field directly, not the lazy getter, so it does
		// nothing until this line has run.
		_instance = this;
		
		SetHeightOfBox(1.0f);
		m_DropdownBox.SetActive (true);
		
		// Unsubscribed in OnDestroy; the tutorial branch returns before subscribing.
		QuestManager.QuestObjectiveStartedEvent += OnObjectiveStarted;
	}
	
	void OnDestroy()
	{
		QuestManager.QuestObjectiveStartedEvent -= OnObjectiveStarted;
	}
	
	void OnClick()
	{
		if(m_SlidingDown == false)
		{
			m_SlidingDown = true;
			
			// A click mid-transition only flips direction and keeps the timer running, so the
			// height jumps to the mirrored fraction. For example, with 0.1 s left, sliding down is
			// at 0.6 and after the flip it is at 0.4.
			if(m_TransitionTimeRemain == 0.0f)
			{
				m_TransitionTimeRemain = m_TotalTransitionTime;
				
				m_DropdownBox.SetActive (true);
				// The box starts from zero height because closing leaves it deactivated.
				SetHeightOfBox (0.0f);
			}
		}
		else
		{
			m_SlidingDown = false;
			
			if(m_TransitionTimeRemain == 0.0f)
			{
				m_TransitionTimeRemain = m_TotalTransitionTime;
				
				SetHeightOfBox (1.0f);
			}
		}
	}
	
	void Update()
	{
		if(m_TransitionTimeRemain > 0.0f)
		{
			m_TransitionTimeRemain -= scrTimeKeeper.Instance.f_deltaTime;
			
			if(m_SlidingDown)
			{
				// With 0.1 s of 0.25 left, the height is 1 - 0.4 = 0.6.
				SetHeightOfBox(1.0f - (m_TransitionTimeRemain / m_TotalTransitionTime));
			}
			else
			{
				SetHeightOfBox(m_TransitionTimeRemain / m_TotalTransitionTime);
			}
			
			// Overshoot below zero is clamped. Closing then deactivates the box, and opening snaps
			// the height to exactly 1.
			if(m_TransitionTimeRemain <= 0.0f)
			{
				m_TransitionTimeRemain = 0.0f;
				
				if(m_SlidingDown == false)
				{
					m_DropdownBox.SetActive (false);
				}
				else
				{
					SetHeightOfBox (1.0f);
				}
			}
		}
		
		// The counter starts at 10, so the first check comes after about ten seconds. It only
		// rebuilds when the main quest has an active step.
		if(m_UpdatedOnce == false)
		{
			if(m_CheckTimeLeft <= 0.0f)
			{
				m_CheckTimeLeft = m_CheckMaxTime;
				
				DatabaseQuest quest = QuestManager.m_Instance.GetMainQuest();
				
				bool found = false;
				foreach(DatabaseQuestStep step in quest.GetQuestSteps())
				{
					if(step.GetIsStepActive())
					{
						found = true;
						break;
					}
				}
				
				if(found)
				{
					UpdateQuestTextLocal();
				}
			}
			else
			{
				m_CheckTimeLeft -= scrTimeKeeper.Instance.f_deltaTime;
			}
		}
	}
	
	void SetHeightOfBox(float a_YValue)
	{
		Vector3 temp = m_DropdownBox.transform.localScale;
		temp.y = a_YValue;
		m_DropdownBox.transform.localScale = temp;
		
		temp = m_DropdownBox.transform.localPosition;
		// A value of 0 puts the box at -38 and 1 puts it at 0, so 0.5 gives -19. Both labels take
		// the left label's colour with this value as alpha.
		temp.y = m_YPosClosed * (1.0f - a_YValue);
		m_DropdownBox.transform.localPosition = temp;
		
		Color colourTemp = m_QuestLabelLeft.color;
		colourTemp.a = a_YValue;
		
		m_QuestLabelLeft.color = colourTemp;
		m_QuestLabelRight.color = colourTemp;
	}
	
	public static void UpdateQuestText()
	{
		if(_instance != null)
		{
			_instance.UpdateQuestTextLocal();
		}
	}
	
	private void UpdateQuestTextLocal()
	{
		m_QuestLabelLeft.text = string.Empty;
		m_QuestLabelRight.text = string.Empty;
			
		int numSteps = 0;
		
		DatabaseQuest quest = QuestManager.m_Instance.GetMainQuest();
		
		foreach(DatabaseQuestStep step in quest.GetQuestSteps())
		{
			foreach(DatabaseQuestObjective objective in step.GetObjectives())
			{
				// Each objective is wrapped in a colour tag chosen by its step's state (completed,
				// active or neither), and [-] closes the tag.
				if(step.GetIsStepCompleted())
				{
					m_QuestLabelLeft.text += 
						"[4DB34E]" + objective.GetObjectiveDescription() + "[-]";
					
					m_QuestLabelRight.text += 
						"[4DB34E]" + objective.GetFractionOfTask() + "[-]";
				}
				else if(step.GetIsStepActive())
				{
					m_QuestLabelLeft.text += 
						"[EDEDED]" + objective.GetObjectiveDescription() + "[-]";
					
					m_QuestLabelRight.text += 
						"[EDEDED]" + objective.GetFractionOfTask() + "[-]";
				}
				else
				{
					m_QuestLabelLeft.text += 
						"[B5B5B5]" + objective.GetObjectiveDescription() + "[-]";
					
					m_QuestLabelRight.text += 
						"[B5B5B5]" + objective.GetFractionOfTask() + "[-]";
				}
				
				m_QuestLabelRight.text += "\n";
				m_QuestLabelLeft.text += "\n";
				
				numSteps++;
				
				// If the left description wraps, blank lines are added to the right label and
				// numSteps is resynced so the fractions stay on the same rows. For example, with
				// numSteps 2 and a left height of 4, one newline is added and numSteps becomes 3.
				if(numSteps < Mathf.CeilToInt(m_QuestLabelLeft.relativeSize.y))
				{
					for(int fillInSteps = numSteps; 
					    fillInSteps < Mathf.CeilToInt(m_QuestLabelLeft.relativeSize.y) - 1; 
					    fillInSteps++)
					{
						m_QuestLabelRight.text += "\n";
					}
				}
				
				numSteps = Mathf.CeilToInt(m_QuestLabelLeft.relativeSize.y) - 1;
			}
		}
		
		// Removes the newline appended after the last objective.
		m_QuestLabelLeft.text = 
			m_QuestLabelLeft.text.Substring(0, m_QuestLabelLeft.text.Length - 1);

		m_QuestLabelRight.text = 
			m_QuestLabelRight.text.Substring(0, m_QuestLabelRight.text.Length - 1);
		
		Vector3 tempScale = m_BoxSprite.transform.localScale;
		
		// Three measured lines give 15 + 21 × 3 = 78.
		tempScale.y = m_InitialBoxYScale + 
			(m_YScaleIncrement * Mathf.CeilToInt(m_QuestLabelLeft.relativeSize.y));
		
		m_BoxSprite.transform.localScale = tempScale;
		
		// No sound plays once the quest is complete, without a player combatant, or while a
		// loading screen is up.
		if(quest.GetIsQuestCompleted() == false &&
		   m_PlayerCombatant != null && LoadingScreen.IsLoadingScreenActive == false)
		{
			m_PlayerCombatant.PlayQuestUpdateSound();
		}
		
		// Ends the polling in Update.
		m_UpdatedOnce = true;
	}
	
	private void OnObjectiveStarted(DatabaseQuestObjective a_Obj)
	{
		UpdateQuestTextLocal();
	}
}
