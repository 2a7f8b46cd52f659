/*
 * Collects callbacks for enemy-kill objectives, keyed by subject ID. Killed(string) calls each
 * callback for that ID with (1, false) and then has the quest manager drain its queued step and
 * watch checks. The quest manager adds and removes callbacks through AddWatch and RemoveWatch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Adventure Framework/Managers/Kill Callback Manager")]
public class adv_KillCallbackManager : MonoBehaviour
{
	//Static Instance
	public static adv_KillCallbackManager m_KillManager;
	
	//Kill Watch Dictionary
	private Dictionary<string, List<Action<int, bool>>> m_CallbackDB;
	
	void Awake()
	{
		// Unlike the other callback managers, there is no duplicate check: the instance that wakes
		// last replaces the static reference.
		m_KillManager = this;
		m_CallbackDB = new Dictionary<string, List<Action<int, bool>>>();
	}
	
	public void Killed(UnitType a_UnitType)
	{
	}
	
	public void Killed(string a_ObjectID)//When calling, make sure a_ObjectID is capital
	{
		// The default string comparer is case-sensitive, so "Boss" and "BOSS" are separate keys
		// and only an exact match fires. CleanWatches runs after iteration, so watch changes it
		// makes never alter this list mid-loop.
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
		// A callback already in the list is skipped, and List.Contains matches delegates by target
		// and method.
		if(!m_CallbackDB[a_ObjectID].Contains(a_Callback))
			m_CallbackDB[a_ObjectID].Add(a_Callback);
	}
	
	public void RemoveWatch(string a_ObjectID, Action<int, bool> a_Callback)
	{
		if(m_CallbackDB.ContainsKey(a_ObjectID) && m_CallbackDB[a_ObjectID].Contains(a_Callback))
			m_CallbackDB[a_ObjectID].Remove(a_Callback);
	}
}
