/*
 * Keeps a single quest manager that owns active quest objects by ID and the set of completed IDs.
 * Adding a quest registers callbacks for its current objectives with the interact, kill and
 * dialogue callback managers, keyed by subject tag. Those managers fire the callbacks and then
 * call CleanWatches, which drains two queues: quests waiting for a step-completion check and
 * quests whose next objectives need registering. Static events report additions, completions and
 * step checks, split into hidden and visible variants. The manager also holds section and part
 * counters and saves or restores its state as JSON or as a <quests> XML fragment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SampleClassLibrary;
using JsonFx.Json;

[AddComponentMenu("Adventure Framework/Managers/Quest Manager")]
public class adv_QuestManager : adv_DialogueInterfaceType
{
	public static adv_QuestManager m_QuestManager;
	[HideInInspector]
	public bool m_TrackingQuest;
	/// <summary>
	/// Set when a quest is tracked and cleared to string.Empty when tracking stops.
	/// </summary>
	private string m_TrackedQuest;
	
	private Dictionary<string, adv_Quest> m_ActiveQuests;
	/// <summary>
	/// Used as a set of completed quest IDs; values are always string.Empty.
	/// </summary>
	private Dictionary<string, string> m_InactiveQuests;
	/// <summary>
	/// Queue of quest IDs to check in the next CleanWatches; AddQuestToCompleteCheck keeps each ID
	/// at most once.
	/// </summary>
	private List<string> m_CompleteChecks;
	private List<string> m_NewWatchChecks;
	
	public Dictionary<string,adv_Quest> ActiveQuests
	{
		get { return m_ActiveQuests; }
	}
	
	public static event Action<adv_Quest> QuestAddedDelegate;
	public static event Action<adv_Quest> HiddenQuestAddedDelegate;
	public static event Action<adv_Quest> QuestCompletedDelegate;
	public static event Action<adv_Quest> HiddenQuestCompletedDelegate;
	public static event Action<adv_Quest, int, bool> QuestStepCompletedDelegate;
	public static event Action<adv_Quest, int, bool> HiddenQuestStepCompletedDelegate;
	
	public static event Action<string> MedalCompleteDelegate;
	
	private int m_CurrentPart;
	/// <summary>
	/// Section starts at 1 and part at 0; the JSON save stores both, the XML save neither.
	/// </summary>
	private int m_CurrentSection = 1;
	
	/// <summary>
	/// Each raiser checks for null because invoking an event with no subscribers would throw
	/// NullReferenceException.
	/// </summary>
	private static void QuestAddedEvent(adv_Quest a_QuestAdded)
	{
		if(QuestAddedDelegate != null)
			QuestAddedDelegate(a_QuestAdded);
	}
	
	private static void HiddenQuestAddedEvent(adv_Quest a_QuestAdded)
	{
		if(HiddenQuestAddedDelegate != null)
			HiddenQuestAddedDelegate(a_QuestAdded);
	}
	
	private static void QuestCompletedEvent(adv_Quest a_QuestCompleted)
	{
		if(QuestCompletedDelegate != null)
			QuestCompletedDelegate(a_QuestCompleted);
	}
	
	private static void HiddenQuestCompletedEvent(adv_Quest a_QuestCompleted)
	{
		if(HiddenQuestCompletedDelegate != null)
			HiddenQuestCompletedDelegate(a_QuestCompleted);
	}
	
	private static void QuestStepCompletedEvent(adv_Quest a_Quest, int a_QuestStep, bool a_QuestStepComplete)
	{
		if(QuestStepCompletedDelegate != null)
			QuestStepCompletedDelegate(a_Quest, a_QuestStep, a_QuestStepComplete);
	}
	
	private static void HiddenQuestStepCompletedEvent(adv_Quest a_Quest, int a_QuestStep, bool a_QuestStepComplete)
	{
		if(HiddenQuestStepCompletedDelegate != null)
			HiddenQuestStepCompletedDelegate(a_Quest, a_QuestStep, a_QuestStepComplete);
	}
	
	private static void MedalCompleteEvent(string a_MedalID)
	{
		if(MedalCompleteDelegate != null)
			MedalCompleteDelegate(a_MedalID);
	}
	
	void Awake()
	{
		// A duplicate manager destroys its whole GameObject, not just this component.
		if(m_QuestManager != null && m_QuestManager != this)
		{
			Destroy(gameObject);
			return;
		}
		// The static reference is set before the dialogue interface is built, because that
		// constructor reads adv_QuestManager.m_QuestManager during play.
		m_QuestManager = this;
		adv_QuestDialogueInterface.m_QuestInterface = new adv_QuestDialogueInterface();
		m_ActiveQuests = new Dictionary<string, adv_Quest>();
		m_InactiveQuests = new Dictionary<string, string>();
		m_CompleteChecks = new List<string>();
		m_NewWatchChecks = new List<string>();
	}
	
	void OnDestroy()
	{
		// Only the live instance clears the reference, so a destroyed duplicate leaves it intact.
		if(m_QuestManager == this)
			m_QuestManager = null;
	}
	
	public void AddQuest(string a_QuestID)
	{
		if(CanAddQuest(a_QuestID))
		{
			Debug.Log("Adding Quest: " + a_QuestID);
			// Builds a new adv_Quest from the database entry. The callback managers must already
			// exist, or AddObjectiveWatches fails on their null static references.
			adv_Quest t_Quest = new adv_Quest(adv_QuestDatabase.m_QuestDatabase.GetQuest(a_QuestID));
			m_ActiveQuests.Add(a_QuestID, t_Quest);
			AddObjectiveWatches(t_Quest);
			t_Quest.RefreshObjectiveStrings();
			// The first quest added while nothing is tracked becomes the tracked quest.
			if(!m_TrackingQuest)
				TrackQuest(a_QuestID);
			
			if(!m_ActiveQuests[a_QuestID].GetIsHidden())
				QuestAddedEvent(m_ActiveQuests[a_QuestID]);
			else
				HiddenQuestAddedEvent(m_ActiveQuests[a_QuestID]);
		}
	}
	
	public void RemoveQuest(string a_QuestID)
	{
		// No event is raised and the ID is not marked completed, so CanAddQuest allows the quest
		// to be added again later.
		if(IsQuestActive(a_QuestID))
		{
			// Watches are removed while the quest object is still reachable.
			RemoveObjectiveWatches(m_ActiveQuests[a_QuestID]);
			m_ActiveQuests.Remove(a_QuestID);
			
			if(m_TrackedQuest == a_QuestID)
				StopTrackingQuest(a_QuestID);
		}
	}
	
	public void CompleteQuest(string a_QuestID)
	{	
		if(IsQuestActive(a_QuestID))
		{
			// Nothing happens unless the quest reports all steps done; otherwise the call is a
			// no-op.
			if(IsQuestCompleted(a_QuestID))
			{
				// The quest ID is sent as the medal tag.
				SendMedalTag(a_QuestID);

				Debug.Log("Completing Quest: " + a_QuestID);
				
				if(!m_ActiveQuests[a_QuestID].GetIsHidden())
					QuestCompletedEvent(m_ActiveQuests[a_QuestID]);
				else
					HiddenQuestCompletedEvent(m_ActiveQuests[a_QuestID]);
				
				if(!m_InactiveQuests.ContainsKey(a_QuestID))
					m_InactiveQuests.Add(a_QuestID, string.Empty);
				
				RemoveObjectiveWatches(m_ActiveQuests[a_QuestID]);
				// The follow-up ID is read before the quest is removed. Example: completing
				// tracked quest A whose next quest is B stops tracking A, then AddQuest(B) makes B
				// tracked.
				string NextQuest = m_ActiveQuests[a_QuestID].GetNextQuest();
				m_ActiveQuests.Remove(a_QuestID);
				
				if(m_TrackedQuest == a_QuestID)
					StopTrackingQuest(a_QuestID);
				
				// A next ID that is active or already completed is refused by AddQuest.
				if(NextQuest != null && NextQuest != string.Empty)
					AddQuest(NextQuest);
			}
		}
	}
	
	public bool IsQuestActive(string a_QuestID)
	{
		return m_ActiveQuests.ContainsKey(a_QuestID);
	}
	
	public bool IsQuestCompleted(string a_QuestID)
	{
		// Active quests answer from their own state; completed IDs give true; unknown IDs give
		// false.
		if(IsQuestActive(a_QuestID))
			return m_ActiveQuests[a_QuestID].isCompleted();
		else if(m_InactiveQuests.ContainsKey(a_QuestID))
			return true;
		else
			return false;
	}

	public bool CanAddQuest(string a_QuestID)
	{
		if(IsQuestActive(a_QuestID))
			return false;
		else if(m_InactiveQuests.ContainsKey(a_QuestID))
			return false;
		else
		{
			Debug.Log("Quest can be added: " + a_QuestID);
			return true;
		}
	}
	
	/// <summary>
	/// Only queues the check; nothing is evaluated until CleanWatches runs, which the callback
	/// managers do after each dispatch.
	/// </summary>
	public void CheckQuestStepComplete(string a_QuestID)
	{
		AddQuestToCompleteCheck(a_QuestID);
	}
	
	public void QueueNewWatches(string a_QuestID)
	{
		NewWatchCheck(a_QuestID);
	}
	
	/// <summary>
	/// Only the current step's objectives are registered, each under its subject tag. Both interact
	/// types use the interact manager, and other objective types get no watch.
	/// </summary>
	public void AddObjectiveWatches(adv_Quest a_Quest, bool a_isLoading = false)
	{
		List<adv_QuestObjective> t_QuestObjectives = a_Quest.GetCurrentObjectives();
		foreach(adv_QuestObjective t_Objective in t_QuestObjectives)
		{
			switch(t_Objective.m_Type)
			{
				case adv_QuestStructs.ObjectiveTypes.INTERACT_OBJECT:
					adv_InteractCallbackManager.m_InteractManager.AddWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
				case adv_QuestStructs.ObjectiveTypes.INTERACT_NPC:
					adv_InteractCallbackManager.m_InteractManager.AddWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
				case adv_QuestStructs.ObjectiveTypes.KILL_ENEMY:
					adv_KillCallbackManager.m_KillManager.AddWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
				case adv_QuestStructs.ObjectiveTypes.REACH_DIALOGUE:
					adv_DialogueCallbackManager.m_DlgCallbackManager.AddWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
			}
		}
	}
	
	public void RemoveObjectiveWatches(adv_Quest a_Quest)
	{
		// Removal uses GetCurrentObjectives at call time, so it must happen before the quest moves
		// to another step, or the old step's callbacks stay registered. List.Remove finds a
		// callback only if GetDelegate returns one equal to the registered delegate.
		List<adv_QuestObjective> t_QuestObjectives = a_Quest.GetCurrentObjectives();
		foreach(adv_QuestObjective t_Objective in t_QuestObjectives)
		{
			switch(t_Objective.m_Type)
			{
				case adv_QuestStructs.ObjectiveTypes.INTERACT_OBJECT:
					adv_InteractCallbackManager.m_InteractManager.RemoveWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
				case adv_QuestStructs.ObjectiveTypes.INTERACT_NPC:
					adv_InteractCallbackManager.m_InteractManager.RemoveWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
				case adv_QuestStructs.ObjectiveTypes.KILL_ENEMY:
					adv_KillCallbackManager.m_KillManager.RemoveWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
				case adv_QuestStructs.ObjectiveTypes.REACH_DIALOGUE:
					adv_DialogueCallbackManager.m_DlgCallbackManager.RemoveWatch(t_Objective.m_SubjectTag, t_Objective.GetDelegate());
					break;
			}
		}
	}
	
	public void CleanWatches()
	{
		// Processes queued IDs in order; a quest removed after it was queued is skipped.
		while(m_CompleteChecks.Count > 0)
		{
			string t_QuestCheck = m_CompleteChecks[0];
			m_CompleteChecks.RemoveAt(0);
			if(m_ActiveQuests.ContainsKey(t_QuestCheck))
			{
				adv_Quest t_Quest = m_ActiveQuests[t_QuestCheck];
				// The step index and its hidden flag are read before CheckStepComplete, so the
				// event describes the step that was checked.
				int t_QuestStepCheck = t_Quest.GetCurrentStep();
				
				bool t_isHidden = t_Quest.m_QuestSteps[t_QuestStepCheck].m_IsHidden;
				bool t_QuestStepComplete = t_Quest.CheckStepComplete();
				if(!t_isHidden)
					QuestStepCompletedEvent(t_Quest, t_QuestStepCheck, t_QuestStepComplete);//Only returns step that was checked for, not step after completion
				else
					HiddenQuestStepCompletedEvent(t_Quest, t_QuestStepCheck, t_QuestStepComplete);
			}
		}
		//Clear Complete Checks for next run through
		m_CompleteChecks.Clear();
		
		// Runs after all step checks, so AddObjectiveWatches registers the objectives of each
		// quest's step as those checks left it.
		while(m_NewWatchChecks.Count > 0)
		{
			string l_NewWatch = m_NewWatchChecks[0];
			m_NewWatchChecks.RemoveAt(0);
			// A quest removed after being queued is skipped.
			if(m_ActiveQuests.ContainsKey(l_NewWatch))
				AddObjectiveWatches(m_ActiveQuests[l_NewWatch]);
		}
	}
	
	private void AddQuestToCompleteCheck(string a_QuestID)
	{
		// Skipping IDs already queued means two objectives of one quest firing in the same
		// dispatch produce one check.
		if(m_ActiveQuests.ContainsKey(a_QuestID) && !m_CompleteChecks.Contains(a_QuestID))
		{
			Debug.Log("Adding QuestComplete Check for quest " + a_QuestID);
			m_CompleteChecks.Add(a_QuestID);
		}
	}
	
	private void NewWatchCheck(string a_QuestID)
	{
		if(m_ActiveQuests.ContainsKey(a_QuestID) && !m_NewWatchChecks.Contains(a_QuestID))
		{
			Debug.Log("Adding NewWatches Check for quest " + a_QuestID);
			m_NewWatchChecks.Add(a_QuestID);
		}
	}
	
	public adv_Quest[] GetActiveQuests()
	{
		// Returns a snapshot array; later changes to the dictionary do not affect it.
		List<adv_Quest> ActiveQuesties = new List<adv_Quest>();
		foreach(adv_Quest t_Quest in m_ActiveQuests.Values)
		{
			ActiveQuesties.Add(t_Quest);
		}
		return ActiveQuesties.ToArray();
	}
	
	public string[] GetInactiveQuests()
	{
		List<string> InactiveQuesties = new List<string>();
		foreach(string t_Key in m_InactiveQuests.Keys)
		{
			InactiveQuesties.Add(t_Key);
		}
		return InactiveQuesties.ToArray();
	}

	public int GetQuestCount(string a_Null)
	{
		// The argument is ignored; it only fits the string-keyed int table. Each list is logged
		// with a trailing ", ".
		Debug.Log("Quest Count: " + m_ActiveQuests.Count);
		string questTags = string.Empty;
		foreach(adv_Quest t_Value in m_ActiveQuests.Values)
			questTags += t_Value.m_QuestTag + ", ";
		Debug.Log("Active Quests: " + questTags);
		questTags = string.Empty;
		foreach(string t_Value in m_InactiveQuests.Keys)
			questTags += t_Value + ", ";
		Debug.Log("Inactive Quests: " + questTags);
		return m_ActiveQuests.Count;
	}
	
	public float GetGameProgress(string a_Null)
	{
		return 0.0f;
	}
	
	public int GetCurrentQuestStep(string a_Quest)
	{
		// Returns -1 for unknown IDs, completed IDs, and active quests whose steps are all done.
		if(IsQuestCompleted(a_Quest) || !IsQuestActive(a_Quest))
			return -1;
		else
			return m_ActiveQuests[a_Quest].m_CurrentStep;
	}
	
	public void TrackQuest(string a_ID)
	{
		m_TrackedQuest = a_ID;
		m_TrackingQuest = true;
	}
	
	public void StopTrackingQuest(string a_ID)
	{
		m_TrackedQuest = string.Empty;
		m_TrackingQuest = false;
	}
	
	public adv_Quest GetTrackedQuest()
	{
		// A null or empty ID returns null with a warning. Any other ID must be an active key, or
		// the indexer throws KeyNotFoundException.
		if(m_TrackedQuest == string.Empty || m_TrackedQuest == null)
		{
			Debug.LogWarning("Cannot find Key: " + m_TrackedQuest);
			return null;
		}
		return m_ActiveQuests[m_TrackedQuest];
	}

	// Save System (JSON)
	public string ReturnSaveJSONString()
	{
		// Keys "section", "part", "active" and "inactive" must match those read in
		// LoadFromSaveJSON.
		Dictionary<string, object> SaveData = new Dictionary<string, object>();
		//Retrieve Active Quests
		string[] ActiveQuests;
		string[] InactiveQuests;
		
		ActiveQuests = new string[m_ActiveQuests.Count];
		InactiveQuests = new string[m_InactiveQuests.Count];
		int i = 0;
		foreach(KeyValuePair<string,adv_Quest> t_Quest in m_ActiveQuests)
		{
			// Active quests are stored as each quest's own JSON string, so the array holds nested
			// JSON text rather than objects.
			ActiveQuests[i] = t_Quest.Value.ToJSON();
			i++;
		}
		i = 0;
		foreach(KeyValuePair<string, string> t_Quest in m_InactiveQuests)
		{
			InactiveQuests[i] = t_Quest.Key;
			i++;
		}
		// Remove saving of empty string array
		if(InactiveQuests.Length == 0)
		{
			InactiveQuests = null;
		}
		SaveData.Add("section", m_CurrentSection);
		SaveData.Add("part", m_CurrentPart);
		SaveData.Add("active", ActiveQuests);
		SaveData.Add("inactive", InactiveQuests);
		return JsonHelper.Serialize(SaveData,false);
	}
	
	public void LoadFromSaveJSON(string a_JSON)
	{
		// Loading replaces the existing active and inactive quests.
		Dictionary<string,object> SaveData = JsonHelper.Deserialize<Dictionary<string,object>>(a_JSON);
		// Defaults to empty arrays so the rebuild loops below run zero times when a list is
		// missing or empty.
		string[] ActiveQuests = new string[0];
		string[] InactiveQuests = new string[0];

		// These unboxing casts need the deserializer to produce boxed ints for the counters.
		m_CurrentSection = (int)SaveData["section"];
		m_CurrentPart = (int)SaveData["part"];
		if(SaveData["active"] != null && ((object[])SaveData["active"]).Length > 0)
		{
			ActiveQuests = (string[])SaveData["active"];
		}
			
		if(SaveData["inactive"] != null && ((object[])SaveData["inactive"]).Length > 0)
		{
			InactiveQuests = (string[])SaveData["inactive"];
		}
		
		
		// Old callbacks are unregistered while the old quest objects still exist, so the callback
		// managers keep no stale delegates.
		foreach(adv_Quest t_OldQuest in m_ActiveQuests.Values)
			RemoveObjectiveWatches(t_OldQuest);
		m_ActiveQuests.Clear();
		m_InactiveQuests.Clear();
		for(int i = 0; i < ActiveQuests.Length; i++)
		{
			// Each quest is rebuilt from its JSON string and keyed by its own m_QuestTag. No added
			// events are raised and tracking is not restarted.
			adv_Quest t_Quest = new adv_Quest(ActiveQuests[i]);
			m_ActiveQuests.Add(t_Quest.m_QuestTag, t_Quest);
			AddObjectiveWatches(t_Quest, true);
		}
		for(int i = 0; i < InactiveQuests.Length; i++)
		{
			m_InactiveQuests.Add(InactiveQuests[i], string.Empty);
		}
		// Tracking is dropped if the tracked quest is absent from the loaded set.
		if(m_TrackingQuest && !m_ActiveQuests.ContainsKey(m_TrackedQuest))
			StopTrackingQuest(m_TrackedQuest);
	}
		
	public string ReturnSaveXML()
	{
		// Builds a tab-indented <quests> fragment with no XML declaration, holding each active
		// quest's ToSaveXML output and one <quest> element per completed ID.
		string Save = string.Empty;

		Save += "\t<quests>\n";
		Save += "\t\t<active>\n";
		foreach(KeyValuePair<string,adv_Quest> t_Quest in m_ActiveQuests)
		{
			Save +=  t_Quest.Value.ToSaveXML();
		}
		Save += "\t\t</active>\n";
		Save += "\t\t<inactive>\n";
		foreach(KeyValuePair<string, string> t_Quest in m_InactiveQuests)
		{
			Save += "\t\t\t<quest>" + t_Quest.Key + "</quest>\n";
		}
		Save += "\t\t</inactive>\n";
		Save += "\t</quests>\n";
		return Save;
	}
	
	public void LoadFromSave(adv_Quest[] a_ActiveQuests, string[] a_InactiveQuests)
	{
		// Only active quests are cleared here; completed IDs from the save are merged into the
		// existing set.
		m_ActiveQuests.Clear();
		for(int i = 0; i < a_ActiveQuests.Length; i++)
		{
			m_ActiveQuests.Add(a_ActiveQuests[i].m_QuestTag, a_ActiveQuests[i]);
			AddObjectiveWatches(m_ActiveQuests[a_ActiveQuests[i].m_QuestTag], true);
			for(int j = 0; j < a_ActiveQuests[i].m_QuestSteps.Length; j++)
			{
				for(int k = 0; k < a_ActiveQuests[i].m_QuestSteps[j].m_Objectives.Length; k++)
				{
					// Every objective of every step gets SetCurrentNumber(0, false), and
					// CleanWatches runs right after each call so anything queued is handled
					// immediately.
					a_ActiveQuests[i].m_QuestSteps[j].m_Objectives[k].SetCurrentNumber(0, false);
					CleanWatches();
				}
			}
		}
		if(m_TrackingQuest && !m_ActiveQuests.ContainsKey(m_TrackedQuest))
			StopTrackingQuest(m_TrackedQuest);
		for(int i = 0; i < a_InactiveQuests.Length; i++)
		{
			// Completed IDs are checked against the database. Unknown ones are logged and skipped,
			// and duplicates are added once.
			adv_Quest inactiveQuest = adv_QuestDatabase.m_QuestDatabase.GetQuest(a_InactiveQuests[i]);
			if(inactiveQuest != null)
			{
				if(!m_InactiveQuests.ContainsKey(inactiveQuest.m_QuestTag))
				{
					m_InactiveQuests.Add(inactiveQuest.m_QuestTag, string.Empty);
					Debug.Log("Added Inactive Quest: " + inactiveQuest.m_QuestTag);
				}
			}
			else
			{
				Debug.LogWarning("Invalid Quest: " + a_InactiveQuests[i]);
			}
		}
	}
	
	// Medal integration
	public void SendMedalTag(string a_Tag)
	{
		MedalCompleteEvent(a_Tag);
	}
	
	/// <summary>
	/// The unused string parameter lets this and the methods below fit the dialogue interface's
	/// string-keyed tables.
	/// </summary>
	public void IncrementGameSection(string _Null = "")
	{
		m_CurrentSection ++;
	}
	
	public int GetGameSection(string _Null = "")
	{
		return m_CurrentSection;
	}
	
	public void IncrementGamePart(string _Null = "")
	{
		m_CurrentPart ++;
	}
	
	public int GetGamePart(string _Null = "")
	{
		return m_CurrentPart;
	}
}
