using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using System;

/// <summary>
/// DatabaseObjectiveDrivenEventTransition
/// A data container for all objective driven transition events
/// </summary>
public class DatabaseObjectiveDrivenEventTransition : DatabaseObjectiveDrivenEvent
{
	// scene transition json tag
	public const string EVENT_TRANSITION_JSON_TAG = "IsEventTransition";

	/// <summary>
	/// Empty by default, and also after a load with no "sceneToLoad" key.
	/// </summary>
	private string m_SceneToLoad = String.Empty;

	public DatabaseObjectiveDrivenEventTransition (): base()
	{

	}

	/// <summary>
	/// Copy constructor.
	/// </summary>
	/// <param name="other">Other <c>DatabaseObjectiveDrivenEventTransition</c> object.</param>
	public DatabaseObjectiveDrivenEventTransition (DatabaseObjectiveDrivenEventTransition other) : base (other)
	{
		m_SceneToLoad = other.m_SceneToLoad;
	}

	public string GetSceneToLoad ()
	{
		return this.m_SceneToLoad;
	}

	public override ObjectiveDrivenEventType GetType ()
	{
		return ObjectiveDrivenEventType.TRANSITION_EVENT;
	}

	public void SetSceneToLoad (string a_SceneTag)
	{
		this.m_SceneToLoad = a_SceneTag;
	}

	/// <summary>
	/// Executes the event by checking to see if the specified scene transition has been completed
	/// </summary>
	/// <returns><c>true</c>, if execute was actually executed and completed, <c>false</c> otherwise.</returns>
	public override bool Execute ()
	{
		Debug.Log ("DatabaseObjectiveDrivenEvent::Execute() - executing");
		bool objectiveCompleted = false;
		
		// find the quest manager
		QuestManager tempQuestManager = UnityEngine.Object.FindObjectOfType (typeof(QuestManager)) as QuestManager;
		// If no QuestManager exists in the scene, the objective stays incomplete and nothing is
		// logged.
		if (tempQuestManager) {
			Debug.Log ("DatabaseObjectiveDrivenEvent::Execute() - tempQuestManager is not null");
			// check if the objective has been completed
			if (tempQuestManager.TransitionReached (m_SceneToLoad)) {
				objectiveCompleted = true;
			} else {
				Debug.LogWarning ("DatabaseObjectiveDrivenEvent::Execute() - dungeon not yet completed");
			}
		}
		
		return objectiveCompleted;
	}

	#region Json Setup

	/// <summary>
	/// Saves to string dictionary.
	/// </summary>
	/// <returns>The dictionary object containing all required json data.</returns>
	public override Dictionary<string, object> SaveToDictionary ()
	{
		Dictionary<string, object> jsonDict = base.SaveToDictionary ();

		jsonDict ["sceneToLoad"] = m_SceneToLoad;

		// tag this as an event transition object
		jsonDict [EVENT_TRANSITION_JSON_TAG] = true;

		return jsonDict;
	}

	/// <summary>
	/// Loads from string dictionary.
	/// </summary>
	/// <param name="jsonDict">Json dictionary data container parsed by Reader.Deserialize.</param>
	/// <param name="mainThread">If set to <c>true</c> main thread.</param>
	public override void LoadFromDictionary (Dictionary<string, object> jsonDict, bool mainThread)
	{
		// If the base load throws, the scene name is not read and keeps its current value.
		try {
			base.LoadFromDictionary (jsonDict, mainThread);
			m_SceneToLoad = GetValueFromDict <string>(jsonDict, "sceneToLoad", String.Empty);
		} catch (Exception ex) {
			Debug.LogWarning ("Error parsing data from json dict for class [" + this.ToString () + "] with error:\n" + ex);
		}
	}

	#endregion

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="DatabaseObjectiveDrivenEventTransition"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="DatabaseObjectiveDrivenEventTransition"/>.</returns>
	public override string ToString ()
	{
		// Used in load error messages, so a failed parse shows both the tag and the scene name.
		return "Objective Driven Event Transition - {Tag = " + GetObjectiveDrivenEventTag () + ", Scene To Load = " + GetSceneToLoad () + "}";
	}

	/// <summary>
	/// Compares to the specified "other".
	/// </summary>
	/// <param name="a_Other">Other.</param>
	public override int CompareTo (object a_Other)
	{
		DatabaseObjectiveDrivenEventTransition compareTo = a_Other as DatabaseObjectiveDrivenEventTransition;

		// A null or non-transition object sorts before this one, since it returns 1.
		if (compareTo == null) {
			return 1;
		}
		
		// Culture-sensitive string order by scene name only; two events with the same scene
		// compare as 0 even when their tags differ.
		return (string.Compare (m_SceneToLoad, compareTo.m_SceneToLoad));
	}
}
