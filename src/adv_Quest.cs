/*
 * Holds one quest: text, an ordered array of steps whose objectives count progress, experience and
 * three currency amounts, item rewards and the next quest's ID. The database's XML reader builds
 * definitions through Initialise, and ToXML writes them back in the order that reader expects.
 * Play copies come from the copy constructor or from the JSON constructor, which copies the
 * database entry and restores counts saved by ToJSON. CheckStepComplete moves m_CurrentStep
 * forward, telling the quest manager to remove this quest's objective watches and then either
 * complete the quest or queue watches for the next step.
 */
using UnityEngine;
using System.Collections.Generic;

public class adv_Quest {

	#region VARIABLES
	public string m_QuestTag;
	public string m_Title = string.Empty;
	private string m_Desc = string.Empty;
	
	public adv_QuestStep[] m_QuestSteps;
	/// <summary>
	/// Index into m_QuestSteps; it reaches m_QuestSteps.Length after the last step, which
	/// GetCurrentObjectives and CheckStepComplete treat as past the end.
	/// </summary>
	public int m_CurrentStep;
	
	public bool m_IsSideQuest;
	
	private int m_EXPGain;
	//Currecy units
	private int m_BronzeCurrencyGain;
	private int m_SilverCurrencyGain;
	private int m_GoldCurrencyGain;
	
	/// <summary>
	/// Set true by the constructors and Initialise when there is at least one reward; only
	/// SetRewardsOn clears it.
	/// </summary>
	private bool m_GivesRewardItems;
	private adv_RewardStruct[] m_Rewards;
	
	private bool m_AutoComplete;
	private string m_NextQuestID;
		
	/// <summary>
	/// Initialise sets this true only when every step is hidden.
	/// </summary>
	private bool m_IsHidden;
	#endregion

	/// <summary>
	/// Leaves the arrays null; Initialise must run before the other members are used, as the
	/// database reader does.
	/// </summary>
	public adv_Quest() {

	}
	
	//copy constructor
	public adv_Quest(adv_Quest a_Copy) {
		// m_CurrentStep is not taken from a_Copy, so the copy begins at step 0.
		m_QuestTag = a_Copy.m_QuestTag;
		m_Title = a_Copy.m_Title;
		m_Desc = a_Copy.m_Desc;
		m_EXPGain = a_Copy.m_EXPGain;
		m_BronzeCurrencyGain = a_Copy.m_BronzeCurrencyGain;
		m_SilverCurrencyGain = a_Copy.m_SilverCurrencyGain;
		m_GoldCurrencyGain = a_Copy.m_GoldCurrencyGain;
				
		// Steps and their objectives are new copies of a_Copy's, so objective progress in one is
		// not seen by the other; the reward objects are shared with a_Copy.
		m_QuestSteps = new adv_QuestStep[a_Copy.m_QuestSteps.Length];
		m_Rewards = new adv_RewardStruct[a_Copy.m_Rewards.Length];
		for(int i = 0; i < m_QuestSteps.Length; i++) {
			this.m_QuestSteps[i] = new adv_QuestStep(a_Copy.m_QuestSteps[i]);
		}
		
		if(m_Rewards.Length > 0) {
			m_GivesRewardItems = true;
		}
		for(int i = 0; i < m_Rewards.Length; i++) {
			this.m_Rewards[i] = a_Copy.m_Rewards[i];
		}
		
		m_AutoComplete = a_Copy.m_AutoComplete;
		m_NextQuestID = a_Copy.m_NextQuestID;
		m_IsHidden = a_Copy.m_IsHidden;
		
		m_IsSideQuest = a_Copy.m_IsSideQuest;
	}
	
	//JSON load
	public adv_Quest(string a_JSON) {
		// a_JSON is the output of ToJSON; its questID must name a quest the database has loaded,
		// since everything except progress is copied from that entry.
		var ht_JSON = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);
		
		var id = ht_JSON["questID"].ToString();
		var step = (int)ht_JSON["currentStep"];
		
		//Get quest from database
		var qd = adv_QuestDatabase.m_QuestDatabase.GetQuest(id);
		
		//Copy it locally
		m_QuestTag = qd.m_QuestTag;
		m_Title = qd.m_Title;
		m_Desc = qd.m_Desc;
		m_EXPGain = qd.m_EXPGain;
		m_BronzeCurrencyGain = qd.m_BronzeCurrencyGain;
		m_SilverCurrencyGain = qd.m_SilverCurrencyGain;
		m_GoldCurrencyGain = qd.m_GoldCurrencyGain;
		// Steps and their objectives are new copies of the database quest's, so restoring progress
		// below starts each count from zero and leaves that entry as it is.
		m_QuestSteps = new adv_QuestStep[qd.m_QuestSteps.Length];
		m_Rewards = new adv_RewardStruct[qd.m_Rewards.Length];
		for(int i = 0; i < m_QuestSteps.Length; i++) {
			this.m_QuestSteps[i] = new adv_QuestStep(qd.m_QuestSteps[i]);
		}
		
		if(m_Rewards.Length > 0) {
			m_GivesRewardItems = true;
		}
		for(int i = 0; i < m_Rewards.Length; i++) {
			this.m_Rewards[i] = qd.m_Rewards[i];
		}
		
		m_AutoComplete = qd.m_AutoComplete;
		m_NextQuestID = qd.m_NextQuestID;
		m_IsHidden = qd.m_IsHidden;
		m_IsSideQuest = qd.m_IsSideQuest;
		
		//Update quest progress
		m_CurrentStep = step;
		// Keys Step0, Step1 and so on match ToJSON; a missing key leaves that step's counts at
		// zero, and a saved array needs one entry per objective in the current definition.
		for(int i = 0; i < m_QuestSteps.Length; i++){
			var key = "Step" + i;
			if(ht_JSON.ContainsKey(key)) {
				var current = (int[])ht_JSON[key];
				for(int j = 0; j < m_QuestSteps[i].m_Objectives.Length; j++) {
					// SetCurrentNumber adds to the current count, which starts from zero here, so
					// the saved value lands as the total; the loading flag stops completion checks
					// while restoring.
					m_QuestSteps[i].m_Objectives[j].SetCurrentNumber(current[j], true);
				}
			}
		}
	}
	
	/// <summary>
	/// With no steps this returns true, since the loop has nothing to reject.
	/// </summary>
	public bool isCompleted() {
		foreach(adv_QuestStep qs in m_QuestSteps) {
			if(!qs.isCompleted()) {
				return false;
			}
		}
		return true;
	}
	
	public bool IsMainQuest {
		get { return !m_IsHidden && !m_IsSideQuest; }
	}
	
	/// <summary>
	/// Averages the steps' progress: two steps at 1 and 0.5 give 0.75.
	/// </summary>
	public float GetProgress() {
		float total = 0;
		foreach(adv_QuestStep qs in m_QuestSteps) {
			total += qs.GetProgress();
		}
		return (total / m_QuestSteps.Length);
	}
	
	public void RefreshObjectiveStrings() {
		foreach(adv_QuestStep qs in m_QuestSteps) {
			qs.RefreshObjectiveStrings();
		}
	}
	
	/// <summary>
	/// Returns a new list, so callers can change it without touching the step; it is empty once
	/// m_CurrentStep has passed the last step.
	/// </summary>
	public List<adv_QuestObjective> GetCurrentObjectives() {
		List<adv_QuestObjective> l_Objectives = new List<adv_QuestObjective>();
		if(m_CurrentStep >= m_QuestSteps.Length)
			return l_Objectives;
		
		foreach(adv_QuestObjective qo in m_QuestSteps[m_CurrentStep].m_Objectives) {
			l_Objectives.Add(qo);
		}
		return l_Objectives;
	}
	
	/// <summary>
	/// Returns true only when the current step was complete and the quest advanced; on an
	/// unfinished step, or past the end, it does nothing and returns false.
	/// </summary>
	public bool CheckStepComplete() {
		if(m_CurrentStep < m_QuestSteps.Length) {
			if(m_QuestSteps[m_CurrentStep].isCompleted()) {
				// Called before the increment, so the manager sees this quest while m_CurrentStep
				// still points at the finished step.
				adv_QuestManager.m_QuestManager.RemoveObjectiveWatches(this);
				
				IncrementCurrentStep();
				
				// After the last step the quest completes here only when m_AutoComplete is set;
				// otherwise no further manager call is made.
				if(m_CurrentStep == m_QuestSteps.Length) {
					if(m_AutoComplete) {
						adv_QuestManager.m_QuestManager.CompleteQuest(m_QuestTag);
					}
				}
				else {
					adv_QuestManager.m_QuestManager.QueueNewWatches(m_QuestTag);
				}
				return true;
			}
		}
		return false;
	}
	
	//Edit Tool Functions
	//Initialises the quest with all the required given parameters
	public void Initialise(string a_Tag, string a_Title, string a_Desc, adv_QuestStep[] a_QuestSteps, int a_EXPGain, int a_BronzeCurrencyGain, int a_SilverCurrencyGain, int a_GoldCurrencyGain, adv_RewardStruct[] a_Rewards, bool a_AutoComp, string a_NextQuest, bool a_isSideQuest) {
		m_CurrentStep = 0;
		m_QuestTag = a_Tag;
		m_Title = a_Title;
		m_Desc = a_Desc;
		m_EXPGain = a_EXPGain;
		m_BronzeCurrencyGain = a_BronzeCurrencyGain;
		m_SilverCurrencyGain = a_SilverCurrencyGain;
		m_GoldCurrencyGain = a_GoldCurrencyGain;
		m_QuestSteps = new adv_QuestStep[a_QuestSteps.Length];
		m_Rewards = new adv_RewardStruct[a_Rewards.Length];
		
		// Starts true and is ANDed with each step's flag, so one visible step makes the quest
		// visible; with no steps it stays true.
		m_IsHidden = true;
		for(int i = 0; i < m_QuestSteps.Length; i++) {
			this.m_QuestSteps[i] = a_QuestSteps[i];
			m_IsHidden = m_IsHidden && m_QuestSteps[i].m_IsHidden;
		}
		
		if(m_Rewards.Length > 0) {
			m_GivesRewardItems = true;
		}
		for(int i = 0; i < m_Rewards.Length; i++) {
			this.m_Rewards[i] = a_Rewards[i];
		}
		
		m_AutoComplete = a_AutoComp;
		m_NextQuestID = a_NextQuest;
		m_IsSideQuest = a_isSideQuest;
	}
	
	/// <summary>
	/// Writes the definition in the element order ReadQuest reads: tag, title, description,
	/// isSideQuest, queststeps, expgain, currencygain, rewards, autocomp, nextQuest.
	/// </summary>
	public string ToXML() {
		string l_XMLString = string.Empty;
		l_XMLString += "\t<quest>\n";
		
		l_XMLString += "\t\t<tag>" + m_QuestTag + "</tag>\n";
		l_XMLString += "\t\t<title>" + m_Title + "</title>\n";
		l_XMLString += "\t\t<description>" + m_Desc + "</description>\n";
		// Booleans are written as 'y' or 'n'; the reader treats only "y" as true.
		l_XMLString += "\t\t<isSideQuest>" + (m_IsSideQuest ? 'y' : 'n') + "</isSideQuest>\n";
		l_XMLString += "\t\t<queststeps count = \"" + m_QuestSteps.Length.ToString() + "\">\n";
		for(int i = 0; i < m_QuestSteps.Length; i++) {
			l_XMLString += m_QuestSteps[i].ToXML();
		}
		l_XMLString += "\t\t</queststeps>\n";
		l_XMLString += "\t\t<expgain>" + m_EXPGain.ToString() + "</expgain>\n";
		l_XMLString += "\t\t<currencygain bronze = \"" + m_BronzeCurrencyGain.ToString() + "\" silver = \"" + m_SilverCurrencyGain.ToString() + "\" gold = \"" + m_GoldCurrencyGain.ToString() + "\"/>\n";
		
		l_XMLString += "\t\t<rewards count = \"" + m_Rewards.Length.ToString() + "\">\n";
		for(int i = 0; i < m_Rewards.Length; i++) {
			l_XMLString += m_Rewards[i].ToXML();
		}
		l_XMLString += "\t\t</rewards>\n";
		
		l_XMLString += "\t\t<autocomp>" + (m_AutoComplete ? 'y' : 'n') + "</autocomp>\n";
		l_XMLString += "\t\t<nextQuest>" + m_NextQuestID + "</nextQuest>\n";
		
		l_XMLString += "\t</quest>\n";
		
		return l_XMLString;
	}
	
	public bool GetIsHidden() {
		return m_IsHidden;
	}
	
	public bool GetAutoComplete() {
		return m_AutoComplete;
	}
	
	public void SetAutoComplete(bool a_Autocomp) {
		m_AutoComplete = a_Autocomp;
	}
	
	public string GetNextQuest() {
		return m_NextQuestID;
	}
	
	public void SetNextQuest(string a_ID) {
		m_NextQuestID = a_ID;
	}
	
	public int GetCurrentStep() {
		return m_CurrentStep;
	}
	
	public void SetCurrentStep(int a_NewStep) {
		m_CurrentStep = a_NewStep;
	}
	
	public void IncrementCurrentStep() {
		m_CurrentStep++;
	}
	
	public string GetTag() {
		return m_QuestTag;
	}
	
	public void SetTag(string a_Tag) {
		m_QuestTag = a_Tag;
	}
	
	public string GetTitle() {
		return m_Title;
	}
	
	public void SetTitle(string a_Title) {
		m_Title = a_Title;
	}
	
	public string GetDesc() {
		return m_Desc;
	}
	
	public void SetDesc(string a_Desc) {
		m_Desc = a_Desc;
	}
	
	public int GetEXPGain() {
		return m_EXPGain;
	}
	
	public void SetEXPGain(int a_EXP) {
		m_EXPGain = a_EXP;
	}
	
	public int GetBronzeGain() {
		return m_BronzeCurrencyGain;
	}
	
	public void SetBronzeGain(int a_Units) {
		m_BronzeCurrencyGain = a_Units;
	}
	
	public int GetSilverGain() {
		return m_SilverCurrencyGain;
	}
	
	public void SetSilverGain(int a_Units) {
		m_SilverCurrencyGain = a_Units;
	}
	
	public int GetGoldGain() {
		return m_GoldCurrencyGain;
	}
	
	public void SetGoldGain(int a_Units) {
		m_GoldCurrencyGain = a_Units;
	}
	
	public int GetRewardLength() {
		return m_Rewards.Length;
	}
	
	/// <summary>
	/// Resizes while keeping the leading entries and filling new slots with blank rewards; for
	/// example 3 to 5 keeps entries 0 to 2 and adds two with an empty tag and count 0. A length of
	/// zero or less is ignored, and m_GivesRewardItems is left as it is.
	/// </summary>
	public void SetRewardLength(int a_NewLength) {
		if(a_NewLength > 0) {
			adv_RewardStruct[] temp = this.m_Rewards;
			m_Rewards = new adv_RewardStruct[a_NewLength];
			int min = Mathf.Min(a_NewLength, temp.Length);
			for(int i = 0; i < min; i++) {
				m_Rewards[i] = temp[i];
			}
			for(int i = min; i < a_NewLength; i++) {
				m_Rewards[i] = new adv_RewardStruct(string.Empty, 0);
			}
		}
	}
	
	public int GetStepsLength() {
		return m_QuestSteps.Length;
	}
	
	/// <summary>
	/// Same resize rule as SetRewardLength; new steps are made with this quest's tag.
	/// </summary>
	public void SetStepsLength(int a_NewLength) {
		if(a_NewLength > 0) {
			adv_QuestStep[] temp = this.m_QuestSteps;
			m_QuestSteps = new adv_QuestStep[a_NewLength];
			int min = Mathf.Min(a_NewLength, temp.Length);
			for(int i = 0; i < min; i++) {
				m_QuestSteps[i] = temp[i];
			}
			for(int i = min; i < a_NewLength; i++) {
				m_QuestSteps[i] = new adv_QuestStep(m_QuestTag);
			}
		}
	}
	
	/// <summary>
	/// Shifts later steps down one place: removing index 1 from four steps leaves old steps 0, 2
	/// and 3 in a three-slot array.
	/// </summary>
	public void RemoveStep(int a_index) {
		adv_QuestStep[] temp = this.m_QuestSteps;
		m_QuestSteps = new adv_QuestStep[m_QuestSteps.Length-1];
		for(int i = 0; i < a_index; i++) {
			m_QuestSteps[i] = temp[i];
		}
		
		for(int i = (a_index+1); i <= m_QuestSteps.Length; i++) {
			m_QuestSteps[i-1] = temp[i];
		}
	}
	
	public void SwapSteps(int a_Index1, int a_Index2) {
		adv_QuestStep temp = m_QuestSteps[a_Index1];
		m_QuestSteps[a_Index1] = m_QuestSteps[a_Index2];
		m_QuestSteps[a_Index2] = temp;
	}
	
	/// <summary>
	/// A null slot yields an empty string rather than an exception.
	/// </summary>
	public string GetRewardID(int a_Index) {
		if(m_Rewards[a_Index] != null) {
			return m_Rewards[a_Index].itemTag;
		}
		return string.Empty;
	}
	
	public void SetRewardID(int a_Index, string a_Tag) {
		m_Rewards[a_Index].itemTag = a_Tag;
	}
	
	public int GetRewardCount(int a_Index) {
		return m_Rewards[a_Index].count;
	}
	
	public void SetRewardCount(int a_Index, int a_Count) {
		m_Rewards[a_Index].count = a_Count;
	}
	
	public bool GetRewardsOn() {
		return m_GivesRewardItems;
	}
	
	/// <summary>
	/// Acts only when the flag changes. Turning rewards off replaces the array with an empty one,
	/// since SetRewardLength ignores zero; turning them on from empty leaves one blank reward.
	/// </summary>
	public void SetRewardsOn(bool a_Set) {
		if(m_GivesRewardItems != a_Set) {
			m_GivesRewardItems = a_Set;
			if(!a_Set) {
				m_Rewards = new adv_RewardStruct[0];
			}
			else {
				SetRewardLength(1);
			}
		}
	}
	
	/// <summary>
	/// Saves progress only: the quest tag, m_CurrentStep, and for each step i a key "Step" + i
	/// holding every objective's current count, which the JSON constructor reads back.
	/// </summary>
	public string ToJSON() {		
		//Construct a mini version of the quest for saving
		var ht_JSON = new Dictionary<string, object>();
		ht_JSON.Add("questID", m_QuestTag);
		ht_JSON.Add("currentStep", m_CurrentStep);
		for(int i = 0; i < m_QuestSteps.Length; i++) {
			var current = new int[m_QuestSteps[i].m_Objectives.Length];
			for(int j = 0; j < current.Length; j++) {
				current[j] = m_QuestSteps[i].m_Objectives[j].GetCurrent();
			}
			ht_JSON.Add("Step" + i, current);
		}
		return JsonHelper.Serialize(ht_JSON, false);
	}
	
	/// <summary>
	/// Writes a quest element with QuestID and currentstep attributes, followed by each step's own
	/// save markup.
	/// </summary>
	public string ToSaveXML() {
		string SaveString = string.Empty;
		SaveString += "\t\t\t<quest QuestID = \"" + m_QuestTag + "\" "
						+ "currentstep = \"" + m_CurrentStep + "\">\n";
		for(int i = 0; i < m_QuestSteps.Length; i++) {
			SaveString += m_QuestSteps[i].ToSaveXML();
		}
		SaveString += "\t\t\t</quest>\n";
		
		return SaveString;
	}
}
