/*
 * Exposes quest manager data and commands to the dialogue node system under string names. Parallel
 * arrays list the names, value types and editor windows for variables, methods and actions.
 * PopulateFunctions binds each name to a quest manager method in the base class's action, int,
 * float and bool tables. The quest manager's Awake sets its static reference and then builds this
 * object, so the binding finds a manager during play. Outside play mode only the name arrays are
 * filled.
 */
using System;
using UnityEngine;
using SampleClassLibrary;

public class adv_QuestDialogueInterface : adv_DialogueNodeInterface {
	public static adv_QuestDialogueInterface m_QuestInterface;

	/// <summary>
	/// Each entry lines up by index with _VariableTypes. "Game Progress" is FLOAT, so it goes into
	/// the float table rather than the int table.
	/// </summary>
	string[] _AvailableVariables = { "Quest Count", "Game Progress", "Game Section", "Game Part" }; //IntReturns on Quest Manager
	string[] _VariableTypes = { "INT", "FLOAT", "INT", "INT" }; //Available Variable Types on Quest Manager
	
	/// <summary>
	/// "GetCurrentStep" returns INT, so PopulateFunctions puts it in the int table even though the
	/// other three entries here go into the bool table.
	/// </summary>
	string[] _AvailableMethods = { "IsQuestActive", "IsQuestCompleted", "CanAddQuest", "GetCurrentStep" }; //BooleanReturns on Quest Manager
	string[] _MethodReturnTypes = { "BOOL", "BOOL", "BOOL", "INT" }; //Method Return Types on Quest Manager

	/// <summary>
	/// Index i is the window shown for _AvailableMethods[i]; adding a method without adding an
	/// entry here breaks the pairing.
	/// </summary>
	CustomWindows[] _OpenCustomWindowM = {CustomWindows.QUEST_PICKER, CustomWindows.QUEST_PICKER, CustomWindows.QUEST_PICKER, CustomWindows.QUEST_PICKER}; //1 for each method on quest


	string[] _Actions = { "GiveQuest", "RemoveQuest", "CompleteQuest", "SendMedalTag", "IncrementSection", "IncrementPart" };
	/// <summary>
	/// Only the first three actions take a quest ID picked in a window. The others pass no
	/// meaningful argument.
	/// </summary>
	CustomWindows[] _OpenCustomWindowA = { CustomWindows.QUEST_PICKER, CustomWindows.QUEST_PICKER, CustomWindows.QUEST_PICKER, CustomWindows.NONE, CustomWindows.NONE, CustomWindows.NONE }; //Match to _Actions
	
	public adv_QuestDialogueInterface()
		 : base()
	{
		m_AvailableVariables = _AvailableVariables;
		m_VariableTypes = _VariableTypes;
		m_AvailableMethods = _AvailableMethods;
		m_MethodReturnTypes = _MethodReturnTypes;
		m_ActionList = _Actions;
		m_OpenCustomWindowM = _OpenCustomWindowM;
		m_OpenCustomWindowA = _OpenCustomWindowA;

		m_QuestInterface = this;

		// In edit mode no quest manager exists, so binding is skipped and the tables stay
		// unpopulated.
		if (Application.isPlaying) {
			m_InterfaceObject = adv_QuestManager.m_QuestManager; //Set Manager
			PopulateFunctions();
		}
	}

	protected override void PopulateFunctions()
	{
		// The base call runs before any registration below.
		base.PopulateFunctions();
		//Check for sanity.
		if (m_InterfaceObject != null) {
			// The cast throws InvalidCastException if the interface object is anything other than
			// a quest manager.
			adv_QuestManager t_Manager = (adv_QuestManager)m_InterfaceObject;
			
			//Actions
			m_Actions.Add(_Actions[0], t_Manager.AddQuest);
			// Keys are the array entries, so renaming a name in _Actions changes the key that
			// dialogue nodes must use.
			m_Actions.Add(_Actions[1], t_Manager.RemoveQuest);
			m_Actions.Add(_Actions[2], t_Manager.CompleteQuest);
			m_Actions.Add(_Actions[3], t_Manager.SendMedalTag);
			m_Actions.Add(_Actions[4], t_Manager.IncrementGameSection);
			m_Actions.Add(_Actions[5], t_Manager.IncrementGamePart);
			//IntFunctions ({string} -> Int)
			m_IntFunctions.Add(_AvailableVariables[0], t_Manager.GetQuestCount);
			m_IntFunctions.Add(_AvailableVariables[2], t_Manager.GetGameSection);
			m_IntFunctions.Add(_AvailableVariables[3], t_Manager.GetGamePart);
			// The current step lookup goes in the int table because it returns an int; it returns
			// -1 for quests that are not active or are already complete.
			m_IntFunctions.Add(_AvailableMethods[3], t_Manager.GetCurrentQuestStep);
			//FloatFunctions ({string} -> Float)
			m_FloatFunctions.Add(_AvailableVariables[1], t_Manager.GetGameProgress);
			//BoolFunctions ({string} -> bool)
			m_BoolFunctions.Add(_AvailableMethods[0], t_Manager.IsQuestActive);
			m_BoolFunctions.Add(_AvailableMethods[1], t_Manager.IsQuestCompleted);
			m_BoolFunctions.Add(_AvailableMethods[2], t_Manager.CanAddQuest);

			// Marks binding done only when every table entry was added; a null manager logs an
			// error and leaves the flag false.
			m_Populated = true;
		} else {
			Debug.LogError("Population failed! InterfaceObject is null!");
			m_Populated = false;
		}
	}
}
