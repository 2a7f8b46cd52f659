/*
 * Tracks a collect-type quest objective: it holds the tag of the item to gather and a quota,
 * resolves them into database records in FullyPopulateData, and counts pickups at runtime. While
 * its step is active, ItemCollected listens to the inventory's item-added delegate. It adds
 * matching quantities, posts a notification and completes the objective once the count reaches the
 * quota. Spawners and interactive scene objects registered on it are reactivated, deactivated or
 * destroyed along with the step's lifecycle. Only the tags and quota are saved, copied and
 * compared; the collected count and scene references live only in memory.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Data for a quest objective of the Quest.
/// </summary>
[Serializable]
public class DatabaseQuestObjectiveCollect : DatabaseQuestObjective
{
	//--VARIABLES-### CONSTRUCTOR ###---------------//

	private string m_ItemTag;
	/// <summary>
	/// Defaults to 1, so a new objective needs a single item; LoadFromDictionary falls back to the
	/// same value.
	/// </summary>
	private int m_QuotaRequired = 1;
	/// <summary>
	/// Runtime progress only: it is neither saved, loaded, copied nor compared, so every new or
	/// loaded objective starts from zero.
	/// </summary>
	private int m_QuantityCollected = 0;
	private string m_Spawner3DAssetTag;

	private string m_I18nCounter = "";

	/// <summary>
	/// Filled by FullyPopulateData from m_ItemTag and stays null if the tag is not in the database,
	/// a case ItemCollected and GetAllRequiredAssetBundleTags both handle.
	/// </summary>
	private DatabaseItem m_Item;
	private Database3DAsset m_Spawner3DAsset;
	/// <summary>
	/// Scene spawners registered through AddCollectableSpawner; the step lifecycle reactivates,
	/// deactivates and destroys them.
	/// </summary>
	private List<DestructibleObject> m_CollectableSpawners = new List<DestructibleObject>();

	/// <summary>
	/// Scene objects shown while the step is active; SetInteractivesForObjectives can replace the
	/// whole list, even with null, which SetAllInteractivesActive tolerates.
	/// </summary>
	List<InteractiveObject> m_InteractivesForObjectives = new List<InteractiveObject>();

	//--CONSTRUCTOR-------------------------------//
	public DatabaseQuestObjectiveCollect ()
	{
		m_I18nPrefixTag = "QuestObjective.Prefix.Collect"; ;
	}
	/// <summary>
	/// Copies only authored data (item tag, quota, spawner tag); the collected count, resolved
	/// records, spawners and interactives start fresh on the copy.
	/// </summary>
	public DatabaseQuestObjectiveCollect (DatabaseQuestObjectiveCollect other) : base(other)
	{
		m_ItemTag = other.m_ItemTag;
		m_QuotaRequired = other.m_QuotaRequired;
		m_Spawner3DAssetTag = other.m_Spawner3DAssetTag;
	}

	//--POPULATE-DATA-#####----------------------------++

	//--FULLY-POPULATE-DATA-------------------------------
	public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)

	{
		base.FullyPopulateData(a_Database);
		// SetItem runs even when this lookup fails, so an item left from an earlier population is
		// cleared to null.
		DatabaseItem item = a_Database.GetDatabaseItem( GetItemTag() );
		if (item != null)
		{
			item.FullyPopulateData( a_Database );
		}
		SetItem( item );

		// The spawner asset is optional; unlike the item, a failed lookup leaves any previously
		// set spawner asset in place.
		if ( !string.IsNullOrEmpty( GetSpawner3DAssetTag() ) )
		{
			Database3DAsset spawn3DAsset = a_Database.GetDatabase3DAsset( GetSpawner3DAssetTag() );
			if (spawn3DAsset != null)
			{
				spawn3DAsset.FullyPopulateData( a_Database );
				SetSpawner3DAsset( spawn3DAsset );
			}
		}
	}


	//--ASSERT-IS-SAME-AS--------------------------------
	public override bool IsSameAs( DatabaseBaseObject baseOther )
	{
		DatabaseQuestObjectiveCollect otherAsThis = baseOther as DatabaseQuestObjectiveCollect;

		if (otherAsThis==null)
		{
			return false;
		}

		// Only authored data is compared; the collected count and scene references never make two
		// objectives differ.
		if (m_ItemTag != otherAsThis.m_ItemTag) { return false; }
		if (m_QuotaRequired != otherAsThis.m_QuotaRequired) { return false; }
		if (m_Spawner3DAssetTag != otherAsThis.m_Spawner3DAssetTag) { return false; }

		return base.IsSameAs( baseOther );
	}

	//--GETTERS-&-SETTERS---------------------------
	//--------------------------------------------------
	//--------------------------------------------------

	public override QuestObjectiveType ObjectiveType { get { return QuestObjectiveType.Collect; } }

	/// <summary>
	/// Example: 2 items collected against a quota of 5 gives "2/5".
	/// </summary>
	public override string GetFractionOfTask()
	{
		return m_QuantityCollected+"/"+m_QuotaRequired;
	}

	//--TO-STRING----------------------------------------
	public override string ToString()
	{
		return "Quest Objective Collect - {Tag = " + this.m_QuestObjectiveTag + ", Objective Type = " + this.ObjectiveType + ", Item tag = " + this.m_ItemTag + ", Quota Required = " + this.m_QuotaRequired + "}";
	}

	//--SAVE-TO-DICTIONARY------------------------------
	public override Dictionary<string, object> SaveToDictionary()
	{
		// The base entries come first and the objective tag is written again on top; the collected
		// count is not persisted.
		Dictionary<string, object> jsonDict = base.SaveToDictionary();
		jsonDict[ "objectiveTag" ]	= m_QuestObjectiveTag;
		jsonDict[ "itemTag" ] 		= m_ItemTag;
		jsonDict[ "quota" ] 		= m_QuotaRequired;
		jsonDict[ "spawnerTag" ]	= m_Spawner3DAssetTag;
		return jsonDict;
	}

	//--LOAD-FROM-DICTIONARY-----------------------------
	public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);

			m_ItemTag			= GetValueFromDict<string>(jsonDict, "itemTag", "");
			// A missing quota loads as 1, the same as a newly created objective.
			m_QuotaRequired		= GetValueFromDict<int>(jsonDict, "quota", 1, true);
			m_Spawner3DAssetTag	= GetValueFromDict<string>(jsonDict, "spawnerTag", "");
		}
		catch (Exception exception)
		{
			// The error is only logged, not rethrown, so fields read before the failure keep their
			// new values and the rest keep their old ones.
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() +"] with error:\n"+exception.ToString());
		}
	}

	//--GETTERS-&-SETTERS-------------------------------
	public string GetItemTag() { return m_ItemTag; }
	public int GetQuanityCollected() { return m_QuantityCollected;	}
	public int GetQuotaRequired() {	return m_QuotaRequired;	}
	/// <summary>
	/// Becomes negative once pickups overshoot the quota, e.g. quota 3 with pickups of 2 and 2
	/// leaves -1.
	/// </summary>
	public int GetQuantityStillRequired() {	return m_QuotaRequired - m_QuantityCollected;	}
	public string GetSpawner3DAssetTag() { return m_Spawner3DAssetTag;	}

	public DatabaseItem GetItem() { return m_Item;	}
	public Database3DAsset GetSpawner3DAsset() { return m_Spawner3DAsset;	}

	/// <summary>
	/// Returns the live list, so changes made by the caller alter this objective's spawners.
	/// </summary>
	public List<DestructibleObject> GetCollectableSpawners() { return m_CollectableSpawners; }
	public List<DestructibleObject> GetActiveCollectableSpawnes()
	{
		// Builds a new list on each call, holding every spawner not in the DEAD state.
		List<DestructibleObject> activeSpawners = new List<DestructibleObject>();
		foreach (DestructibleObject spawner in m_CollectableSpawners)
		{
			if (spawner.GetState() != DestructibleObject.State.DEAD )
			{
				activeSpawners.Add( spawner );
			}
		}
		return activeSpawners;
	}

	//--------------------------------------------------
	public List<InteractiveObject> GetInteractivesForObjectives() { return m_InteractivesForObjectives; }

	//--GETTERS-&-SETTERS---------------------------
	public void SetItemTag(string a_Tag) { m_ItemTag = a_Tag;	}
	public void SetQuotaRequired(int a_Quota) { m_QuotaRequired = a_Quota; }
	public void IncrementQuantityCollected() { m_QuantityCollected++; }
	public void SetSpawner3DAssetTag(string a_Tag) { m_Spawner3DAssetTag = a_Tag; }
	
	public void SetItem( DatabaseItem a_Item) { m_Item = a_Item; }
	public void SetSpawner3DAsset( Database3DAsset a_SpawnerAsset) { m_Spawner3DAsset = a_SpawnerAsset; }

	public void AddCollectableSpawner( DestructibleObject a_CollectableSpawner ) { m_CollectableSpawners.Add( a_CollectableSpawner ); }

	//--------------------------------------------------
	public void SetInteractivesForObjectives( List<InteractiveObject> a_Interactives ) { m_InteractivesForObjectives = a_Interactives; }
	/// <summary>
	/// Appends to whatever list is current, which after SetInteractivesForObjectives is the
	/// caller's own list.
	/// </summary>
	public void AddToInteractivesForObjectives( List<InteractiveObject> a_Interactives ) { m_InteractivesForObjectives.AddRange(a_Interactives); }
	public void SetAllInteractivesActive( bool a_Active)
	{
		if ( m_InteractivesForObjectives != null )
		{
			foreach( InteractiveObject obj in m_InteractivesForObjectives )
			{
				if (obj != null)
				{
					obj.gameObject.SetActive( a_Active );
				}
			}
		}
	}

	//--I18NABLE OVERRIDES-------------------------------
	protected override string GetObjectiveCountAndType(SpiritAnimalsDatabaseData a_DatabaseData)
	{
		// Falls back to the raw tag when the item is not in the database; otherwise the name's
		// number follows the quota, singular only for exactly 1.
		string collectable = m_ItemTag;
		DatabaseItem item = a_DatabaseData.GetDatabaseItem( m_ItemTag );
		if ( item != null )
		{
			if (m_QuotaRequired == 1)
			{
				collectable = item.GetSingularName();
			}
			else
			{
				collectable = item.GetPluralName();	
			}
		}
		// Example: quota 3 with m_IncludeQuotaInName set gives "3 " followed by the plural name;
		// with it clear, only the name.
		string quantity = "";
		if (m_IncludeQuotaInName)
		{
			quantity += m_QuotaRequired + " ";
		}
		quantity += collectable;
		return quantity;
	}

	//--QUEST-EVENT-HANDLING-------------------------
	public override void OnStepWasActivated() 
	{
		base.OnStepWasActivated();
		// Subscribing here and unsubscribing in OnStepWasDeactivated and Destroy keeps
		// ItemCollected from counting pickups outside the active step.
		adv_InventoryManager.ItemAddedDelegate += this.ItemCollected;
		foreach ( DestructibleObject spawner in m_CollectableSpawners )
		{
			spawner.Reactivate();
		}
		SetAllInteractivesActive( true );
	}
	private System.Collections.IEnumerator DelayedSetActive()
	{
		yield return null;

		SetAllInteractivesActive( true );
	}
	
	//-----------------------------------------------
	public override void OnStepWasDeactivated() 
	{
		// Interactives are not hidden here; only the subscription and the spawners are turned off.
		adv_InventoryManager.ItemAddedDelegate -= this.ItemCollected;
		foreach ( DestructibleObject spawner in m_CollectableSpawners )
		{
			spawner.Deactivate();
		}
	}

	//--DESTROY---------------------------------
	public override void Destroy()
	{
		adv_InventoryManager.ItemAddedDelegate -= this.ItemCollected;
		foreach ( DestructibleObject spawner in m_CollectableSpawners )
		{
			// Object.Destroy on a component removes that component, not its GameObject; the list
			// is cleared afterwards so later lifecycle calls find no spawners.
			UnityEngine.Object.Destroy( spawner );
		}
		m_CollectableSpawners.Clear();
	}

	//--DETERMINE-IF-COMPLETED---------------
	protected override bool DetermineIfObjectiveCompleted() 
	{
		if (m_QuantityCollected >= m_QuotaRequired)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	//--COLLECT-EVENT-HANDLING------------------
	public void ItemCollected(string a_Tag, int a_Quantity)
	{
		// Each pickup event adds the full quantity picked up to the count.
		if ( !m_IsObjectiveCompleted && m_ItemTag == a_Tag )
		{
			// Example: with 2 collected and a quota of 5, a pickup of 3 gives 5/5, so the check
			// below completes the objective.
			m_QuantityCollected += a_Quantity;

			Texture2D assetTexture = null;
			// m_Item can be null when its tag never resolved in FullyPopulateData; the tag is
			// shown instead.
			if ( m_Item != null && m_Item.Get2DAsset() != null )
			{
				assetTexture = m_Item.Get2DAsset().Asset2DTexture;
			}

			// Reads e.g. "Collected <name>!" then a second line "Collected 5/5", posted with the
			// item's sprite when it has one.
			string notificationMessage = "Collected " + (m_Item != null ? m_Item.GetSingularName() : m_ItemTag) + "!" + "\n" + "Collected " + m_QuantityCollected + "/" + m_QuotaRequired;
			if ( assetTexture != null)
			{
				NotificationSystem.instance.SubmitSprite(notificationMessage, assetTexture);
			}
			else
			{
				NotificationSystem.instance.Submit(notificationMessage);
			}

			if ( DetermineIfObjectiveCompleted() )
			{
				CompleteObjective();
			}
			else
			{
			}
		}
		// The pickup sound and quest text refresh run for every item-added event, including items
		// this objective does not track and events after completion.
		adv_InventoryManager.m_InventManager.Player.PlayItemPickupSound();

		CurrentQuestsDisplay.UpdateQuestText();
	}

	//--ASSET-BUNDLE-TAGS--------------
	public override List<string> GetAllRequiredAssetBundleTags()
	{
		List<string> assetBundleTags = base.GetAllRequiredAssetBundleTags();

		// A missing item logs an error, but the remaining tags are still returned; the spawner
		// asset contributes its single bundle tag.
		if ( m_Item != null )
		{
			assetBundleTags.AddRange( m_Item.GetAllRequiredAssetBundleTags() );
		}
		else
		{
			Debug.LogError("Cannot get asset bundle tags as this Item is null!");
		}
		
		if (m_Spawner3DAsset != null)
		{
			assetBundleTags.Add( m_Spawner3DAsset.GetBelongsToAssetBundleTag() );
		}

		return assetBundleTags;
	}
	
	//--COMPLETE-OBJECTIVE------------------------
	protected override void CompleteObjective()
	{
		// Spawners are switched off before the base completion runs.
		foreach ( DestructibleObject spawner in m_CollectableSpawners )
		{
			spawner.Deactivate();
		}

		base.CompleteObjective();
	}


}
