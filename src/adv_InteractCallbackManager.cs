/*
 * Maps object or NPC IDs to callback lists. Interacted calls each callback for that ID with (1,
 * false) and then asks the quest manager to process queued checks. The quest manager registers and
 * unregisters objective callbacks through AddWatch and RemoveWatch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Adventure Framework/Managers/Interact Callback Manager")]
public class adv_InteractCallbackManager : MonoBehaviour
{
	//Static Instance
	public static adv_InteractCallbackManager m_InteractManager;
	
	//Reach Watch Dictionary
	private Dictionary<string, List<Action<int, bool>>> m_CallbackDB;
	
	void Awake()
	{
		// A duplicate component returns before creating a dictionary and leaves the first instance
		// as the static reference.
		if(m_InteractManager != null && m_InteractManager != this)
			return;
		m_InteractManager = this;
		m_CallbackDB = new Dictionary<string, List<Action<int, bool>>>();
	}
	
	public void Interacted(string a_ObjectID)
	{
		// IDs nobody watches are ignored. CleanWatches is called after the loop, so watch changes
		// it makes never touch the list while it is being iterated.
		if(m_CallbackDB.ContainsKey(a_ObjectID))
		{
			foreach(Action<int, bool> t_Action in m_CallbackDB[a_ObjectID])
				t_Action(1, false);
			adv_QuestManager.m_QuestManager.CleanWatches();
		}
	}
	
	public void AddWatch(string a_ObjectID, Action<int, bool> a_Callback)
	{
		if(!m_CallbackDB.ContainsKey(a_ObjectID))
			m_CallbackDB.Add(a_ObjectID, new List<Action<int, bool>>());
		// Duplicate delegates (same target and method) are not added twice, so one interaction
		// calls each objective callback once.
		if(!m_CallbackDB[a_ObjectID].Contains(a_Callback))
			m_CallbackDB[a_ObjectID].Add(a_Callback);
	}
	
	public void RemoveWatch(string a_ObjectID, Action<int, bool> a_Callback)
	{
		if(m_CallbackDB.ContainsKey(a_ObjectID) && m_CallbackDB[a_ObjectID].Contains(a_Callback))
			m_CallbackDB[a_ObjectID].Remove(a_Callback);
	}
}
