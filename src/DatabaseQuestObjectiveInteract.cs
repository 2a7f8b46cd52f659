/*
 * Describes a quest objective that is completed by triggering one of a set of in-scene interactive
 * objects, optionally playing a randomly chosen dialogue at that moment. Item and dialogue tags,
 * the interaction type and the spawn flag are serialized; FullyPopulateData resolves the item tags
 * into items. While the objective's step is active it listens to the static
 * InteractiveObjectManager.InteractionFound event. TriggerActivated matches the reported object
 * against the runtime interaction list, completes the objective, runs the post events and marks
 * that interaction active. Deactivation, destruction and completion each unsubscribe the listener
 * and hand the interaction list back to the manager for removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class DatabaseQuestObjectiveInteract : DatabaseQuestObjective
{
	//////////////////////////////////////
	//////// Start Public Members - MUST BE POPULATED BY parent ///////
	/////////////////////////////////////
	
	//////////////////////////////////////
	//////// Start Private Members ///////
	/////////////////////////////////////
	private InteractionTypes m_InteractionType;
	/// <summary>
	/// Serialized under "spawnFromStart"; this class only stores, compares and copies it.
	/// </summary>
	private bool m_SpawnFromStart = false;
	
	private List<string> m_ItemTags = new List<string>();
	/// <summary>
	/// Tags of DatabaseTextAssets; one is picked at random each time an interaction triggers.
	/// </summary>
	private string[] m_DialogueTags = new string[0];
	
	// Updated
	private List<bool> m_InteractionsActive = new List<bool>();		// does not need saving - just generate a list of the same length as the objective IDs
	private List<int> m_InteractionObjectiveIDs = new List<int>();
	private List<InteractiveObject> m_Interactions = new List<InteractiveObject>();
	
	/// <summary>
	/// Resolved from m_ItemTags by FullyPopulateData, in the same order; it can hold null entries
	/// for tags the database did not resolve.
	/// </summary>
	private List<DatabaseItem> m_Items = new List<DatabaseItem>();
	
	//////////////////////////////////////
	//////// Start Public Methods  ///////
	/////////////////////////////////////
	public DatabaseQuestObjectiveInteract()
	: base()
	{
		// This has to be set before the object is populated (before CreateSubclassInstance is called)
		m_I18nPrefixTag = "QuestObjective.Prefix.Interact";
	}

	public DatabaseQuestObjectiveInteract( DatabaseQuestObjectiveInteract other ) : base( other )
	{
		// Copies the tags into a new list so that editing one objective's tags does not change the
		// other's; a null source list yields an empty list.
		m_ItemTags = new List<string>();
		if( other.m_ItemTags != null )
		{
			foreach(string tag in other.m_ItemTags)
			{
				m_ItemTags.Add(tag);	
			}
		}
		
		// The array clone is shallow, which is enough for immutable strings. m_Items and the
		// runtime interaction lists are not copied, so the copy needs FullyPopulateData before its
		// items can be used.
		m_DialogueTags = other.m_DialogueTags.Clone() as string[];
		m_InteractionType = other.GetInteractionType();
		m_SpawnFromStart = other.m_SpawnFromStart;
	}
	
	public override void FullyPopulateData( SpiritAnimalsDatabaseData a_Database )
	{
		// pass in all that is done in both base classes
		base.FullyPopulateData( a_Database );
		
		// A null result is still added, so o_Items[i] always corresponds to m_ItemTags[i].
		List<DatabaseItem> o_Items = new List<DatabaseItem>();
		for( int i = 0; i < m_ItemTags.Count; ++i )
		{
			DatabaseItem resultItem = a_Database.GetDatabaseItem( m_ItemTags[i] );
			if( resultItem != null )
			{
				resultItem.FullyPopulateData( a_Database );
			}
			
			o_Items.Add( resultItem );
		}
		
		SetItems( o_Items );
	}
	
	/// <summary>
	/// Only serialized data is compared: type, item tags, dialogue tags and spawn flag, then the
	/// base fields. Resolved items and runtime interactions are ignored.
	/// </summary>
	public override bool IsSameAs( DatabaseBaseObject baseOther )
	{
		DatabaseQuestObjectiveInteract other = baseOther as DatabaseQuestObjectiveInteract;
		if( other == null )
			return false;
		
		if( m_InteractionType != other.m_InteractionType )
			return false;
		if( Helper.ListsAreSame(m_ItemTags, other.m_ItemTags) == false )
			return false;
		if( Helper.ListsAreSame(m_DialogueTags, other.m_DialogueTags) == false )
			return false;
		if( m_SpawnFromStart != other.m_SpawnFromStart )
			return false;
			
		return base.IsSameAs(baseOther);
	}
	
	
	//////////////////////////////////////
	//////// Start Basic Get / Set ///////
	/////////////////////////////////////
	public override QuestObjectiveType ObjectiveType
	{
		get { return QuestObjectiveType.Interact; }
	}

	//////////////////////////////////////////////////
	//////// Start IDatabaseClass Implimentation /////
	//////////////////////////////////////////////////
	public override string GetFractionOfTask()
	{		
		// Returns one of three states: "inactive" while the step is inactive, otherwise "done" or
		// "not done".
		if( m_Step.GetIsStepActive() == false )
			return "inactive";
		
		return ((m_IsObjectiveCompleted)? "done" : "not done");
	}
	
	public override string ToString()
	{
		return "Quest Objective Interact - {Tag = "+m_QuestObjectiveTag+", Objective Type = "+ObjectiveType+", Interaction Type = "+m_InteractionType+"}";
	}
	
	/// <summary>
	/// Joins the first word of each item's singular name with "/". For example, items named "Red
	/// Apple" and "Blue Feather" give "Red/Blue". No items gives an empty string.
	/// </summary>
	public string GetObjectName()
	{
		string objectName = string.Empty;
		
		for( int i = 0; i < m_Items.Count; ++i )
		{
			objectName += (m_Items[i]).GetSingularName().Split(' ')[0];
			if( i != m_Items.Count-1 )
				objectName += "/";
		}
		
		return objectName;
	}

	public InteractionTypes GetInteractionType()
	{ return m_InteractionType; }
	
	public List<string> GetItemTags()
	{ return m_ItemTags; }
	
	public List<bool> GetInteractionsActive()
	{ return m_InteractionsActive; }
	
	public List<int> GetInteractiveObjectIDs()
	{ return m_InteractionObjectiveIDs; }
	
	public List<InteractiveObject> GetInteractions()
	{ return m_Interactions; }

	public List<DatabaseItem> GetItems()
	{ return m_Items; }
	
	public string[] GetDialogueTags()
	{ return m_DialogueTags; }
	
	public bool GetSpawnFromStart()
	{ return m_SpawnFromStart; }
	
	///////////////////////////////////////
	public void SetInteractionType( InteractionTypes a_Type )
	{ m_InteractionType = a_Type; }
	
	public void SetItemTags( List<string> a_ItemTags )
	{ m_ItemTags = a_ItemTags; }
	
	public void SetItems( List<DatabaseItem> a_Items )
	{ m_Items = a_Items; }
	
	public void SetDialogueTags( string[] a_Tags )
	{ m_DialogueTags = a_Tags; }
	
	public void SetSpawnFromStart( bool a_SpawnFromStart )
	{ m_SpawnFromStart = a_SpawnFromStart; }
	
	/// <summary>
	/// Appends one false flag per interaction to the existing active list. It does not touch
	/// m_InteractionObjectiveIDs.
	/// </summary>
	public void SetInteractions( List<InteractiveObject> a_Interactions )
	{
		m_Interactions = a_Interactions;
		for( int i = 0; i < m_Interactions.Count; ++i )
		{
			m_InteractionsActive.Add( false );
		}
	}
	
	/// <summary>
	/// Keeps the three parallel lists in step: the object, its unique ID for later re-linking, and
	/// an inactive flag.
	/// </summary>
	public void AddInteraction( InteractiveObject a_InteractiveObject )
	{
		m_Interactions.Add( a_InteractiveObject );
		m_InteractionObjectiveIDs.Add( a_InteractiveObject.GetUniqueID() );
		m_InteractionsActive.Add( false );
	}
	
	//////////////////////////////////////
	//////// Start Serialization /////////
	//////////////////////////////////////
	public override System.Collections.Generic.Dictionary<string, object> SaveToDictionary()
	{
		System.Collections.Generic.Dictionary<string, object> JSONObject = base.SaveToDictionary();
		
		JSONObject["itemTags"] = m_ItemTags; 
		// The enum is stored as its int value; LoadFromDictionary casts it back.
		JSONObject["interactionType"] = (int)m_InteractionType;
		JSONObject["dialogue"] = m_DialogueTags;
		JSONObject["spawnFromStart"] = m_SpawnFromStart;
		
		return JSONObject;
		
	}
	
	public override void LoadFromDictionary(System.Collections.Generic.Dictionary<string, object> jsonDict, bool mainThread = false)
	{
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);
						
			m_ItemTags = new List<string>();
			
			// Read as object because the tags may arrive either as a List<string> or as a
			// string[]. Any other type leaves m_ItemTags empty.
			object tmp = GetValueFromDict<object>(jsonDict, "itemTags", null, true);
			
			if( tmp is List<string> )
			{
				// The loaded list is used directly, not copied.
				m_ItemTags = tmp as List<string>;
			}
			else if( tmp is string[] )
			{
				for( int i = 0; i < (tmp as string[]).Length; ++i )
				{
					m_ItemTags.Add((tmp as string[])[i]);
				}
			}
			
			// A missing key gives 0 cast to InteractionTypes.
			m_InteractionType = (InteractionTypes)GetValueFromDict<int>(jsonDict, "interactionType", 0);
			m_DialogueTags = GetValueFromDict<string[]>(jsonDict, "dialogue", new string[0], false);
			m_SpawnFromStart = GetValueFromDict<bool>(jsonDict, "spawnFromStart", false, false);
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("Error parsing data from json dict for class ["+ToString()+"] with error:\n"+e.ToString());
		}
	}

	/// <summary>
	/// Uses only the first item tag's singular name, resolved fresh from the database. It returns
	/// an empty string if there are no tags or the first tag is unknown.
	/// </summary>
	protected override string GetObjectiveCountAndType( SpiritAnimalsDatabaseData a_DatabaseData )
	{
		string returnObjName = string.Empty;
		
		// get the first objective tag
		if( m_ItemTags != null && m_ItemTags.Count > 0 )
		{
			DatabaseItem resultItem = a_DatabaseData.GetDatabaseItem( m_ItemTags[0] );
			if( resultItem != null )
				returnObjName = resultItem.GetSingularName();
		}
		
		return returnObjName;
	}

	//////////////////////////////////////
	//////// Start Delegates /////////
	//////////////////////////////////////
	public override void OnStepWasActivated()
	{
		base.OnStepWasActivated();
		
		// A static event, so the subscription outlives this step until one of the -= calls below
		// removes it.
		InteractiveObjectManager.InteractionFound += new System.Action<InteractiveObject, int>(TriggerActivated);
	}

	public override void OnStepWasDeactivated()
	{
		// remove listener
		InteractiveObjectManager.InteractionFound -= new System.Action<InteractiveObject, int>(TriggerActivated);
		
		InteractiveObjectManager.m_Instance.RemoveAndDestroyInteractiveObjects( m_Interactions );
	}
	
	public override void Destroy()
	{
		// remove listener
		InteractiveObjectManager.InteractionFound -= new System.Action<InteractiveObject, int>(TriggerActivated);
		
		InteractiveObjectManager.m_Instance.RemoveAndDestroyInteractiveObjects( m_Interactions );
	}
	
	protected override bool DetermineIfObjectiveCompleted()
	{
		Debug.LogWarning("DatabaseQuestObjectiveInteract::DetermineIfCompleted() - cannot determine if [ "+m_QuestObjectiveTag+" ] objective completed: the function doesn't do anything");

		// Make c-sharp happy
		return false;
	}

	protected override void CompleteObjective()
	{
		base.CompleteObjective();
		
		InteractiveObjectManager.InteractionFound -= new System.Action<InteractiveObject, int>(TriggerActivated);
		
		// Called before the post events run in TriggerActivated, so the objects are handed to the
		// manager at completion time rather than when the step deactivates.
		InteractiveObjectManager.m_Instance.RemoveInteractiveObjectsAndScripts( m_Interactions );
	}
	
	//////////////////////////////////////
	//////// Start Trigger Code //////////
	//////////////////////////////////////
	public void TriggerActivated( InteractiveObject a_InteractiveObject, int a_Count )
	{
		// Stays -1 unless the triggered object is in m_Interactions, has a paired flag and is not
		// yet active. Events for other objectives' objects are therefore ignored. If the same
		// object appears twice, the last eligible index wins.
		int activatedIndex = -1;
		
		// find interactive object that has been triggered
		for( int i = 0; i < m_Interactions.Count; ++i )
		{
			if( m_Interactions[i] == a_InteractiveObject )
			{
				if( i < m_InteractionsActive.Count )
				{
					if( m_InteractionsActive[i] == false )
					{
						if( m_Interactions[i] != null )
							Debug.Log("DatabaseQuestObjectiveInteract::TriggerActivated() - interaction [ "+m_Interactions[i].gameObject.name+" ] found ");
						activatedIndex = i;
					}
					else
					{
						Debug.LogWarning("DatabaseQuestObjectiveInteract::TriggerActivated() - interaction [ "+m_Interactions[i].gameObject.name+" ] is already set to active");
					}
				}
				else
				{
					Debug.LogError("DatabaseQuestObjectiveInteract::TriggerActivated() - interaction [ "+m_Interactions[i].gameObject.name+" ] does not have a paired active boolean entry");
				}
			}
		}
		
		if( activatedIndex >= 0 )
		{
			if( m_DialogueTags != null && m_DialogueTags.Length > 0 )
			{
				// Random.Range with int arguments excludes the upper bound, so any index from 0 to
				// Length-1 can be chosen. With three tags, 0, 1 or 2 can be picked.
				string chosentDialogueTag = m_DialogueTags[Random.Range(0, m_DialogueTags.Length)];
				DatabaseTextAsset resultTextAsset = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTextAsset( chosentDialogueTag );
				if( resultTextAsset != null )
				{
					if( adv_InteractionDialogue.m_Instance != null )
					{
						TextAsset dialogueTextAsset = resultTextAsset.TextAssetTyped;
						if( dialogueTextAsset != null )
						{	
							// Pauses game time while the dialogue runs; ResumeTime restores it
							// when the dialogue manager reports completion.
							Time.timeScale = 0.0f;
							
							adv_InteractionDialogue.m_Instance.LoadNewTree( dialogueTextAsset );
							adv_InteractionDialogue.m_Instance.Talk();
							
							// The handler removes itself in ResumeTime, so each dialogue pause is
							// undone once.
							adv_DialogueManager.DialogueCompleteDelegate += ResumeTime;
						}
					}
				}
				else
				{
					Debug.LogError("Tried to get dialogue ["+chosentDialogueTag+"] for interact objective ["+m_QuestObjectiveTag+"] but the Database text asset is null!");
				}
			}
		
		
			// trigger all post events
			if( a_InteractiveObject != null )
				Debug.Log("DatabaseQuestObjectiveInteract::TriggerActivated() - executing all [ "+m_PostEvents.Count+" ] ObjectiveDrivenEvents for interaction [ "+a_InteractiveObject.gameObject.name+" ]");
			// Completion happens even when the dialogue could not be loaded, since only the
			// active-flag checks gate this block.
			CompleteObjective();
			
			foreach( DatabaseObjectiveDrivenEvent s_Event in m_PostEvents )
			{
				s_Event.Execute();
			}
			
			// Set last, so a repeated trigger for the same object is rejected by the check above.
			m_InteractionsActive[activatedIndex] = true;
		}
	}
	
	private void ResumeTime( adv_DialogueTree a_Tree )
	{
		adv_DialogueManager.DialogueCompleteDelegate -= ResumeTime;
		
		// Restores to 1 regardless of what the scale was before the pause.
		Time.timeScale = 1.0f;	// set back the time scale to adjust for the pause in the dialogue
	}
	
	//////////////////////////////////////
	//////// Start Helper Functions //////
	//////////////////////////////////////
	public override List<string> GetAllRequiredAssetBundleTags()
	{
		List<string> assetBundleTags = base.GetAllRequiredAssetBundleTags();
		
		// Items
		if( m_Items != null )
		{
			foreach( DatabaseItem item in m_Items )
			{
				if( item != null )
				{
					// Each item can contribute several bundle tags, and duplicates across items
					// are not removed.
					assetBundleTags.AddRange( item.GetAllRequiredAssetBundleTags() );
				}
				else
				{
					Debug.LogError("Cannot get asset bundle tags as this Item is null!!");
				}
			}
		}
		
		// Dialogue
		foreach( string dialogueTag in m_DialogueTags )
		{
			// Looks up each dialogue tag in the global database, and unknown tags are skipped.
			DatabaseTextAsset textData = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseTextAsset( dialogueTag );
			if( textData != null )
			{
				assetBundleTags.Add( textData.GetBelongsToAssetBundleTag() );
			}
		}
		
		return assetBundleTags;
	}
	
	// won't save the other element as it will be generated at runtime
	public void RePopulateInteractiveObject( int a_ID, InteractiveObject a_InteractiveObject )
	{
		// After loading, only the IDs are known. This re-links each matching ID's slot to the live
		// object, and every index with that ID is replaced. It assumes m_Interactions is at least
		// as long as the ID list.
		for( int i = 0; i < m_InteractionObjectiveIDs.Count; ++i )
		{
			if( m_InteractionObjectiveIDs[i] == a_ID )
				m_Interactions[i] = a_InteractiveObject;
		}
	}
}
