/*
 * Tracks one objective's count toward a target and keeps a display string built from a template.
 * The constructor maps the type name to ObjectiveTypes, SetCurrentNumber applies count changes and
 * asks the quest manager to check the step once the target is met, and UpdateString refreshes the
 * text that ToString returns. ToXML writes the fields in the order the database reader expects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class adv_QuestObjective {

	public 	adv_QuestStructs.ObjectiveTypes	m_Type;
	public 	string							m_QuestID;
	public 	int								m_TargetNumber;
	protected int							m_CurrentNumber;
	public	string							m_SubjectTag;
	public	string							m_LogContext;
	public	string							m_CompletedText;
	private	string							m_FormattedString = string.Empty;
	protected Action<int, bool> 			m_Delegate;
	
	/// <summary>
	/// Built on the first construction from every enum value below COUNT, keyed by its name.
	/// </summary>
	private static Dictionary<string, adv_QuestStructs.ObjectiveTypes> m_TypeStrings;

	public adv_QuestObjective( string a_QuestID, string a_Type, int a_Target, string a_SubjectTag, string a_Context, string a_CompText  ) 
	{
		if(m_TypeStrings == null) {
            m_TypeStrings = new Dictionary<string, adv_QuestStructs.ObjectiveTypes>();
            
            for( int i = 0; i < (int)adv_QuestStructs.ObjectiveTypes.COUNT; i++ )
            {
            	m_TypeStrings.Add(((adv_QuestStructs.ObjectiveTypes)i).ToString("f"), (adv_QuestStructs.ObjectiveTypes)i);
            }
        }

		// On an unknown name TryGetValue leaves m_Type at its default, the first enum value, after
		// the error is logged.
		if( !m_TypeStrings.TryGetValue( a_Type, out m_Type) )
		{
			Debug.LogError("Could not get type: " + a_Type);
		}
		m_TargetNumber = a_Target;
		m_SubjectTag = a_SubjectTag;
		m_LogContext = a_Context;
		m_CurrentNumber = 0;
		m_QuestID = a_QuestID;
		
		m_Delegate = SetCurrentNumber;
		m_CompletedText = a_CompText;
		
	}

	public float GetProgress() {
		return Mathf.Min((float)m_CurrentNumber / (float)m_TargetNumber, 1);
	}

	/// <summary>
	/// a_Number is a change, not a total: with target 5 and current 3, adding 2 gives 5 and
	/// triggers the manager check, while adding -4 clamps to 0. Loading skips the check.
	/// </summary>
	public void SetCurrentNumber(int a_Number, bool a_isLoading = false) {
		m_CurrentNumber += a_Number;
		m_CurrentNumber = Mathf.Max(0,m_CurrentNumber);
		if( !a_isLoading && IsComplete() )
		{
			adv_QuestManager.m_QuestManager.CheckQuestStepComplete( m_QuestID );
		}
		UpdateString();
	}
	
	public bool IsComplete() {
		return m_CurrentNumber >= m_TargetNumber;
	}
	
	public Action<int, bool> GetDelegate() {
		return m_Delegate;
	}
	
	/// <summary>
	/// Placeholders are replaced in the template: with target 4 and current 1, "#Cur/#Tar (#Pct%)"
	/// becomes "1/4 (25%)", and #Rem would give 3.
	/// </summary>
	public void UpdateString() {
		if(!IsComplete()) {
			var l_Text = m_LogContext.Replace("#Cur", Mathf.Min(m_CurrentNumber, m_TargetNumber).ToString());
			l_Text = l_Text.Replace("#Tar", m_TargetNumber.ToString());
			l_Text = l_Text.Replace("#Rem", Mathf.Max((m_TargetNumber - m_CurrentNumber),0).ToString());
			l_Text = l_Text.Replace("#Pct", ((int)(GetProgress() * 100)).ToString());
			m_FormattedString = l_Text;
		}
		else {
			m_FormattedString = m_CompletedText;
		}
	}
	
	public override string ToString() {
		return m_FormattedString;
	}
	
	public string ToXML() {
		string l_XMLString = string.Empty;
		l_XMLString += "\t\t\t\t\t<objective>\n";
		
		l_XMLString += "\t\t\t\t\t\t<type>" + m_Type.ToString("f") + "</type>\n";
		l_XMLString += "\t\t\t\t\t\t<count>" + m_TargetNumber.ToString() + "</count>\n";
		l_XMLString += "\t\t\t\t\t\t<subjectTag>" + m_SubjectTag + "</subjectTag>\n";
		l_XMLString += "\t\t\t\t\t\t<context>" + System.Security.SecurityElement.Escape(m_LogContext) + "</context>\n";
		l_XMLString += "\t\t\t\t\t\t<comptext>" + System.Security.SecurityElement.Escape(m_CompletedText) + "</comptext>\n";
		
		l_XMLString += "\t\t\t\t\t</objective>\n";
		return l_XMLString;
	}
	
	public int GetCurrent() {
		return m_CurrentNumber;
	}
	
}
