using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// DatabaseObjectiveDrivenEvent
/// A data container for all objective driven events
/// </summary>
public class DatabaseObjectiveDrivenEvent : DatabaseBaseObject
{
	/// <summary>
	/// Defaults to an empty string so a load without the tag key, or an unsaved object, never
	/// returns null from the getter.
	/// </summary>
	private string m_ObjectiveDrivenEventTag = String.Empty;

	/// <summary>
	/// Constructor.
	/// </summary>
	public DatabaseObjectiveDrivenEvent ()
	{
	}

	/// <summary>
	/// Copy constructor.
	/// </summary>
	/// <param name="other">Other <c>DatabaseObjectiveDrivenEvent</c> object.</param>
	public DatabaseObjectiveDrivenEvent (DatabaseObjectiveDrivenEvent other) : base (other)
	{
		m_ObjectiveDrivenEventTag = other.m_ObjectiveDrivenEventTag;
	}

	public string GetObjectiveDrivenEventTag ()
	{
		return this.m_ObjectiveDrivenEventTag;
	}

	public void SetObjectiveDrivenEventTag (string a_Tag)
	{
		this.m_ObjectiveDrivenEventTag = a_Tag;
	}

	/// <summary>
	/// Hides object.GetType() rather than overriding it, so it returns this enum only when called
	/// through this class or a subclass.
	/// </summary>
	public virtual ObjectiveDrivenEventType GetType ()
	{
		return ObjectiveDrivenEventType.BASE_EVENT;
	}

	public virtual bool Execute ()
	{
		// The base type never completes an objective, so a subclass that does not override Execute
		// always reports false.
		Debug.LogWarning ("DatabaseObjectiveDrivenEvent::Execute() - doing it wrong: no overridden function for [ " + GetType () + " ] type");
		return false;
	}

	#region Json Setup

	/// <summary>
	/// Saves to string dictionary.
	/// </summary>
	/// <returns>The dictionary object containing all required json data.</returns>
	public override Dictionary<string, object> SaveToDictionary ()
	{
		// Base fields are written first so subclasses can add their own keys to the same
		// dictionary.
		Dictionary<string, object> jsonDict = base.SaveToDictionary ();

		jsonDict ["objectiveDrivenEventTag"] = m_ObjectiveDrivenEventTag;

		return jsonDict;
	}

	/// <summary>
	/// Loads from string dictionary.
	/// </summary>
	/// <param name="jsonDict">Json dictionary data container parsed by Reader.Deserialize.</param>
	/// <param name="mainThread">If set to <c>true</c> main thread.</param>
	public override void LoadFromDictionary (Dictionary<string, object> jsonDict, bool mainThread)
	{
		// A malformed field is logged and skipped, leaving the tag at its previous value instead
		// of throwing to the caller.
		try {
			base.LoadFromDictionary (jsonDict, mainThread);
			m_ObjectiveDrivenEventTag = GetValueFromDict <string>(jsonDict, "objectiveDrivenEventTag", String.Empty);
		} catch (Exception ex) {
			Debug.LogWarning ("Error parsing data from json dict for class [" + this.ToString () + "] with error:\n" + ex);
		}
	}

	#endregion
}
