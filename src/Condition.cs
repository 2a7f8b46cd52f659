/*
 * Represents an effect attached to an AttackableObject2 that runs a list of ConditionAction
 * objects on it, with a compact JSON form for whole arrays of conditions. Init records the start
 * time from scrTimeKeeper, stores the target and calls the virtual StartCondition hook. Subclasses
 * override StartCondition, Update, UpdateWithCondition and RemoveEffectsFromCombatant to decide
 * when CallActions runs and when RemoveSelf detaches the condition. LoadFromJSONDict picks the
 * subclass from whichever single-letter marker key is present, then the virtual LoadFromDictionary
 * fills the fields, with subclasses reading their own keys before the base ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Condition
{
	public string m_ConditionID;
	public bool m_isHidden;
	public bool m_IsBuff;
	public ConditionAction[] m_Actions;
	public bool m_DoesStack;
	public bool m_StacksInPower;
	public bool m_RefreshDuration;
	public float m_ConditionIntensity;
	public AttackableObject2 m_Target;

	protected float m_StartTime;
	protected bool m_Enabled;


	public Condition()
	{

	}

	/// <summary>
	/// Call this after the fields are loaded, since subclass StartCondition overrides read them;
	/// Update checks in subclasses measure elapsed time from the start time set here.
	/// </summary>
	public void Init(AttackableObject2 a_Target)
	{
		m_Enabled = true;
		m_StartTime = scrTimeKeeper.Instance.f_time;
		m_Target = a_Target;
		if(m_Target == null)
		{
			Debug.LogWarning("Condition just added to non-Combatant object! Bad things will happen!");
		}
		GetActions();

		StartCondition();
	}
	
	protected virtual void InitFromData(DatabaseCondition a_Data)
	{

	}
	
	public virtual void Update()
	{
		
	}

	protected virtual void StartCondition()
	{

	}

	public virtual void CallActions()
	{
		// The first test uses Unity's object truthiness, so a destroyed target counts as absent;
		// each action is then called in array order with the target cast to Combatant.
		if(m_Target && m_Target is Combatant && m_Actions != null)
		{
			foreach(ConditionAction a in m_Actions)
			{
				a.CallEffect(m_Target as Combatant);
			}
		}
	}

	protected bool GetActions()
	{
		return false;
	}
	
	/// <summary>
	/// Clears m_Enabled first so Update overrides that test it stop acting, asks the target to drop
	/// this condition by its ID, then lets the subclass undo its effects.
	/// </summary>
	public virtual void RemoveSelf()
	{
		m_Enabled = false;
		m_Target.RemoveCondition(m_ConditionID);
		RemoveEffectsFromCombatant();
	}

	public virtual void RemoveEffectsFromCombatant()
	{

	}

	public virtual void UpdateWithCondition(Condition a_NewCondition)
	{
	}


	
	public static string SaveToJSONString(Condition[] a_Conditions)
	{
		// A null array saves as an empty string, which LoadFromJSONString turns back into null
		// rather than an empty array.
		if(a_Conditions == null)
		{
			return string.Empty;
		}
		
		Dictionary<string, object>[] conditionList = new Dictionary<string, object>[a_Conditions.Length];
		
		for (int i = 0; i < conditionList.Length; i++) 
		{
			conditionList[i] = a_Conditions[i].SaveToDictionary();
		}
		
		return JsonHelper.Serialize(conditionList);
	}

	public static Condition[] LoadFromJSONString(string a_JSONString)
	{
		// Null or empty input yields null, whereas JSON that deserializes to null yields an empty
		// array, so callers must handle both.
		if(string.IsNullOrEmpty(a_JSONString))
		{
			return null;
		}
		
		Dictionary<string, object>[] parsedArray = JsonHelper.Deserialize<Dictionary<string, object>[]>(a_JSONString);

		//no conditions
		if(parsedArray == null)
		{
			return new Condition[0];
		}

		Condition[] conditions = new Condition[parsedArray.Length];
		
		for (int i = 0; i < parsedArray.Length; i++) 
		{
			Condition condition = Condition.LoadFromJSONDict(parsedArray[i]);
			conditions[i] = condition;
		}

		return conditions;
	}

	public static Condition LoadFromJSONDict(Dictionary<string, object> jsonDict)
	{
		Condition newCondition;
		// Order matters: DurationCondition subclasses save both their own marker and "l", so their
		// markers are tested before "l". Example: a KnockbackStunCondition saves "k" and "l" and
		// is matched by the "k" test.
		if(jsonDict.ContainsKey("g"))  newCondition = new OnEventCondition();
		else if(jsonDict.ContainsKey("t"))  newCondition = new OnTickCondition();
		else if(jsonDict.ContainsKey("k"))  newCondition = new KnockbackStunCondition();
		else if(jsonDict.ContainsKey("v"))  newCondition = new SlowDownCondition();
		else if(jsonDict.ContainsKey("l"))  newCondition = new DurationCondition();
		else  newCondition = new Condition();

		// Virtual call, so the chosen subclass's override runs and chains to
		// base.LoadFromDictionary for the shared keys.
		newCondition.LoadFromDictionary(jsonDict);
		
		return newCondition;
	}
	
	public virtual Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonString = new Dictionary<string, object>();
		// Subclasses add their own single-letter keys to this same dictionary, so a new key must
		// not reuse any letter written here or by another subclass.
		jsonString["i"] = m_ConditionID;
		jsonString["h"] = m_isHidden;
		jsonString["b"] = m_IsBuff;
		jsonString["d"] = m_DoesStack;
		jsonString["s"] = m_StacksInPower;
		jsonString["r"] = m_RefreshDuration;
		jsonString["c"] = m_ConditionIntensity;
		// The "a" key is written only when m_Actions is set; on load a missing "a" leaves
		// m_Actions unchanged.
		if(m_Actions != null)
		{
			Dictionary<string, object>[] actionsList = new Dictionary<string, object>[m_Actions.Length];
			for (int i = 0; i < actionsList.Length; i++) 
			{
				actionsList[i] = m_Actions[i].SaveToDictionary();
			}
			jsonString["a"] = actionsList;
		}
		
		return jsonString;
	}
	
	public virtual void LoadFromDictionary(Dictionary<string, object> jsonDict)
	{
		try
		{
			m_ConditionID = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "i", null, false);
			m_isHidden = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "h", false);
			m_IsBuff = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "b", false);
			m_DoesStack = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "d", false);
			m_StacksInPower = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "s", false);
			m_RefreshDuration = DatabaseBaseObject.GetValueFromDict<bool>(jsonDict, "r", false);
			m_ConditionIntensity = DatabaseBaseObject.GetFloatValueFromDict(jsonDict, "c", 0);

			// Each saved action dictionary is rebuilt through ConditionAction.LoadFromJSONDict,
			// which picks the action subclass from its own marker keys.
			Dictionary<string, object>[] jsonMonsters = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>[]>(jsonDict, "a", null);
			
			if(jsonMonsters != null)
			{
				m_Actions = new ConditionAction[jsonMonsters.Length];
				for (int i = 0; i < jsonMonsters.Length; i++) 
				{
					ConditionAction action = ConditionAction.LoadFromJSONDict(jsonMonsters[i]);
					m_Actions[i] = action;
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for base class [" + this.ToString() + "] with error:\n" + e.ToString());
		}
	}
}
