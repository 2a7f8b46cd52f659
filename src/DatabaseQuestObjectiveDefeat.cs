/*
 * Tracks a defeat-type quest objective: it names target enemies by species tags, optionally
 * narrows them to sub-species tags, and counts kills against a quota. While its step is active,
 * EnemyWasDefeated listens to the enemy manager's death event. It maps the dying enemy's
 * sub-species name to its species through the quest manager's list and checks both against the
 * tags. It then counts the kill, notifies, and completes the objective once the quota is met. The
 * same tags are resolved through the database to rank the targets as boss, mini-boss or unit and
 * to build the localised target name. Only the quota and tags are saved, copied and compared; the
 * kill count is runtime state.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Data for a quest objective of the Quest.
/// </summary>
[Serializable]
public class DatabaseQuestObjectiveDefeat : DatabaseQuestObjective
{
	//--VARIABLES-& CONSTRUCTOR ###---POPULATE-DATA-#####----------------------------++
	protected int m_QuantityDefeated = 0;
	/// <summary>
	/// Defaults to 1, the same fallback LoadFromDictionary uses for a missing quota.
	/// </summary>
	protected int m_QuotaRequired = 1;
	/// <summary>
	/// Species the objective accepts; a kill of a species outside this list never counts, and a
	/// null or empty list accepts none.
	/// </summary>
	protected List<string> m_SpeciesTags = new List<string>();
	/// <summary>
	/// Narrows the accepted species to these sub-species; when null or empty, any sub-species of an
	/// accepted species counts.
	/// </summary>
	protected List<string> m_SubSpeciesTags = new List<string>();


	//--CONSTRUCTOR-------------------------------//
	public DatabaseQuestObjectiveDefeat ()
	{
		m_I18nPrefixTag = "QuestObjective.Prefix.Free"; ;
	}
	/// <summary>
	/// The kill count is not copied, so the copy starts at zero.
	/// </summary>
	public DatabaseQuestObjectiveDefeat (DatabaseQuestObjectiveDefeat other) : base(other)
	{
		m_QuotaRequired = other.m_QuotaRequired;
		// The tag lists are new copies of the source's, so editing one copy's lists leaves the
		// other's as they are.
		m_SpeciesTags = new List<string>(other.m_SpeciesTags);
		m_SubSpeciesTags = new List<string>(other.m_SubSpeciesTags);
	}

	//--ASSERT-IS-SAME-AS--------------------------------
	public override bool IsSameAs( DatabaseBaseObject baseOther )
	{
		DatabaseQuestObjectiveDefeat otherAsThis = baseOther as DatabaseQuestObjectiveDefeat;
		
		if (otherAsThis==null)
		{
			return false;
		}
		
		if (m_QuotaRequired != otherAsThis.m_QuotaRequired) { return false; }
		// Lists are compared through Helper.ListsAreSame; the kill count is ignored.
		if ( !Helper.ListsAreSame( m_SpeciesTags, otherAsThis.m_SpeciesTags ) ) { return false; }
		if ( !Helper.ListsAreSame( m_SubSpeciesTags, otherAsThis.m_SubSpeciesTags ) ) { return false; }
		
		return base.IsSameAs( baseOther );
	}


	//--GETTERS-& SETTERS-------------------------------
	public override QuestObjectiveType ObjectiveType { get { return QuestObjectiveType.Defeat; } }

	public override string GetFractionOfTask()
	{
		// Example: 1 defeated against a quota of 3 gives "1/3".
		return m_QuantityDefeated+"/"+m_QuotaRequired;
	}

	/// <summary>
	/// Example: tags A and B give "[A, B]", an empty list "[]" and a null list "[NULL]"; used by
	/// ToString and log messages.
	/// </summary>
	private string SpeciesDebugString
	{
		get { 
			string containts = "[";
			if (m_SpeciesTags != null)
			{
				for (int i=0; i<m_SpeciesTags.Count; ++i)
				{
					containts += m_SpeciesTags[i];
					if ( i != m_SpeciesTags.Count-1)
					{
						containts += ", ";
					}
				}
			}
			else
			{
				containts += "NULL";
			}
			containts += "]";
			return containts;
		}
	}

	private string SubSpeciesDebugString
	{
		get { 
			string containts = "[";
			if (m_SubSpeciesTags != null)
			{
				for (int i=0; i<m_SubSpeciesTags.Count; ++i)
				{
					containts += m_SubSpeciesTags[i];
					if ( i != m_SubSpeciesTags.Count-1)
					{
						containts += ", ";
					}
				}
			}
			else
			{
				containts += "NULL";
			}
			containts += "]";
			return containts;
		}
	}

	/// <summary>
	/// Joins species tags with "/", e.g. "A/B"; only when that yields an empty string are the
	/// sub-species tags joined instead.
	/// </summary>
	private string SpeciesOrSubPrettyString
	{
		get {
			string pretty = "";
			if (m_SpeciesTags != null)
			{
				for (int i=0; i<m_SpeciesTags.Count; ++i)
				{
					pretty += m_SpeciesTags[i];
					if ( i != m_SpeciesTags.Count-1)
					{
						pretty += "/";
					}
				}
			}
			if (pretty == "")
			{
				string prettyPlural = "";
				if (m_SubSpeciesTags != null)
				{
					for (int i=0; i<m_SubSpeciesTags.Count; ++i)
					{
						prettyPlural += m_SubSpeciesTags[i];
						if ( i != m_SubSpeciesTags.Count-1)
						{
							prettyPlural += "/";
						}
					}
				}
				return prettyPlural;
			}
			return pretty;
		}
	}
	//--TO-STRING----------------------------------------
	public override string ToString()
	{
		return "Quest Objective Defeat - {Tag = " + this.m_QuestObjectiveTag + ", Objective Type = " + this.ObjectiveType + ", Quota Required = " + this.m_QuotaRequired + ", Species = " + this.SpeciesDebugString + ", SubSpecies = " + this.SubSpeciesDebugString + "}";
	}

	//--SAVE-TO-DICTIONARY------------------------------
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary<string, object> jsonDict = base.SaveToDictionary();
		jsonDict [ "objectiveTag" ]	= m_QuestObjectiveTag;
		jsonDict [ "quota" ] = m_QuotaRequired;
		// The lists themselves go into the dictionary, not copies.
		jsonDict [ "speciesTags" ] = m_SpeciesTags;
		jsonDict [ "subSpeciesTags" ] = m_SubSpeciesTags;
		return jsonDict;
	}


	//--LOAD-FROM-DICTIONARY-----------------------------
	public override void LoadFromDictionary (Dictionary<string, object> jsonDict, bool mainThread)
	{
		try
		{
			base.LoadFromDictionary(jsonDict, mainThread);

			// A missing quota loads as 1, the same as a newly created objective.
			m_QuotaRequired 		= GetValueFromDict<int>(jsonDict, "quota", 1, true);

			// An absent key reads as null and leaves an empty list rather than a null one; each
			// element is turned into a string with ToString.
			object[] speciesObj = GetValueFromDict<object[]>(jsonDict, "speciesTags", null, true);
			m_SpeciesTags = new List<string>();
			if (speciesObj != null)
			{
				for (int i =0; i < speciesObj.Length; i++)
				{
					m_SpeciesTags.Add(speciesObj[i].ToString());
				}
			}

			object[] subSpeciesObj = GetValueFromDict<object[]>(jsonDict, "subSpeciesTags", null, true);
			m_SubSpeciesTags = new List<string>();
			if (subSpeciesObj != null)
			{
				for (int i =0; i < subSpeciesObj.Length; i++)
				{
					m_SubSpeciesTags.Add(subSpeciesObj[i].ToString());
				}
			}
		}
		catch (Exception exception)
		{
			// Errors are only logged; a quota or list already replaced before the failure keeps
			// its new value.
			Debug.LogWarning("Error parsing data from json dict for class [" + ToString() +"] with error:\n"+exception.ToString());
		}
	}

	//--GETTERS-&-SETTERS-------------------------------
	public int GetQuanityDefeated() {	return m_QuantityDefeated;	}
	public int GetQuotaRequired() {	return m_QuotaRequired;	}
	public List<string> GetSpeciesTags() { return m_SpeciesTags;	}
	public List<string> GetSubSpeciesTags() { return m_SubSpeciesTags;	}

	public bool HasSpeciesTag( string a_SpeciesTag )
	{
		if (m_SpeciesTags != null)
		{
			foreach( string species in m_SpeciesTags )
			{
				if (species == a_SpeciesTag)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HasSubSpeciesTag( string a_SubSpeciesTag )
	{
		// Empty means no narrowing, so any sub-species passes; in contrast, an empty list in
		// HasSpeciesTag matches nothing.
		if ( m_SubSpeciesTags == null || m_SubSpeciesTags.Count == 0 )
		{
			return true;
		}
		foreach( string tag in m_SubSpeciesTags )
		{
			if (tag == a_SubSpeciesTag)
			{
				return true;
			}
		}
		return false;
	}

	public List<DatabaseEnemySubSpecies> GetAllValidSubSpecies()
	{
		// Resolves against the global database data.
		return GetAllValidSubSpecies( DatabaseManagerSpiritAnimals.m_DatabaseData );
	}

	public List<DatabaseEnemySubSpecies> GetAllValidSubSpecies( SpiritAnimalsDatabaseData a_Database )
	{
		List<DatabaseEnemySubSpecies> validSubSpecies = new List<DatabaseEnemySubSpecies>();
		// With no sub-species tags, every sub-species derived from each listed species is valid;
		// a species tag the database does not hold gives none.
		if ( m_SubSpeciesTags == null || m_SubSpeciesTags.Count == 0 )
		{
			if (m_SpeciesTags != null)
			{
				foreach( string species in m_SpeciesTags )
				{
					DatabaseEnemySubSpecies enemySubSpecies = a_Database.GetDatabaseEnemySpecies(species);
					if (enemySubSpecies == null) { continue; }
					foreach(DatabaseEnemySubSpecies subSpecies in enemySubSpecies.m_DerivedSubSpecies)
					{
						validSubSpecies.Add( subSpecies );
					}

				}
			}
		}
		else
		{
			// Each sub-species tag is looked up directly, and m_SpeciesTags plays no part in this
			// branch.
			foreach( string tag in m_SubSpeciesTags )
			{
				DatabaseEnemySubSpecies subSpecies = a_Database.GetDatabaseEnemySubSpecies(tag);
				// A tag the database does not hold gives no entry.
				if (subSpecies != null) { validSubSpecies.Add( subSpecies); }
			}
		}
		return validSubSpecies;
	}

	/// <summary>
	/// Resolves all valid sub-species and ranks them: any BOSS makes the result BOSS, otherwise any
	/// MINIBOSS gives MINIBOSS, otherwise UNIT. For example, one UNIT and one MINIBOSS give
	/// MINIBOSS. With no database available, or no valid sub-species, the result is UNIT.
	/// </summary>
	public BossTypes DefeatObjectiveEnemyType( SpiritAnimalsDatabaseData a_Data=null )
	{
		if (a_Data == null)
		{
			a_Data = DatabaseManagerSpiritAnimals.m_DatabaseData;
		}
		if (a_Data != null)
		{
			List<DatabaseEnemySubSpecies> validSubSpecies = GetAllValidSubSpecies( a_Data );
			bool foundBoss = false;
			bool foundMiniBoss = false;
			foreach( DatabaseEnemySubSpecies enemy in validSubSpecies )
			{
				if (enemy.m_BossType == BossTypes.BOSS)
				{
					foundBoss = true;
				}
				else if (enemy.m_BossType == BossTypes.MINIBOSS)
				{
					foundMiniBoss = true;
				}
			}
			if (foundBoss)
			{
				return BossTypes.BOSS;
			}
			else if ( foundMiniBoss )
			{
				return BossTypes.MINIBOSS;
			}
			else
			{
				return BossTypes.UNIT;
			}
		}
		return BossTypes.UNIT;
	}

	/// <summary>
	/// Each of these three checks resolves the sub-species list again through
	/// DefeatObjectiveEnemyType.
	/// </summary>
	public bool IsBossObjective( SpiritAnimalsDatabaseData a_Data=null )
	{
		return (DefeatObjectiveEnemyType( a_Data ) == BossTypes.BOSS);
	}

	public bool IsMiniBossObjective( SpiritAnimalsDatabaseData a_Data=null )
	{
		return (DefeatObjectiveEnemyType( a_Data ) == BossTypes.MINIBOSS);
	}

	public bool IsUnitObjective( SpiritAnimalsDatabaseData a_Data=null )
	{
		return (DefeatObjectiveEnemyType( a_Data ) == BossTypes.UNIT);
	}

	//--GETTERS-&-SETTERS---------------------------
	public void SetQuotaRequired(int a_Quota) { m_QuotaRequired = a_Quota; }
	public void IncrementQuantityDefeated() { m_QuantityDefeated++; }
	/// <summary>
	/// Stores the caller's list itself, so later changes made by the caller alter the objective.
	/// </summary>
	public void SetSpeciesTags( List<string> a_Tags ) { m_SpeciesTags = a_Tags;	}
	public void SetSubSpeciesTags( List<string> a_Tags ) { m_SubSpeciesTags = a_Tags;	}

	//--I18NABLE OVERRIDES-------------------------------
	protected override string GetObjectiveCountAndType(SpiritAnimalsDatabaseData a_DatabaseData)
	{
		string prettyName = "";
		// Sub-species tags take priority, and species tags are named only when there are none.
		// Names are singular only for a quota of 1, and entries are joined so three become "A, B
		// or C" and two "A or B".
		if (this.m_SubSpeciesTags.Count>0)
		{
			for (int i=0; i<m_SubSpeciesTags.Count; ++i)
			{
				DatabaseEnemySubSpecies subSpecies = a_DatabaseData.GetDatabaseEnemySubSpecies( m_SubSpeciesTags[i] );
				// A tag the database does not hold is named by the tag itself.
				if (subSpecies == null)
				{
					prettyName += m_SubSpeciesTags[i];
				}
				else if (m_QuotaRequired == 1)
				{
					prettyName += subSpecies.GetSingularName();
				}
				else
				{
					prettyName += subSpecies.GetPluralName();
				}
				
				if ( i < m_SubSpeciesTags.Count-1 )
				{
					if (i == m_SubSpeciesTags.Count -2)
					{
						prettyName += " or ";
					}
					else
					{
						prettyName += ", ";
					}

				}
			}
		}
		else
		{
			for (int i=0; i<m_SpeciesTags.Count; ++i)
			{
				DatabaseEnemySubSpecies enemySpec = a_DatabaseData.GetDatabaseEnemySpecies( m_SpeciesTags[i] );
				// A tag the database does not hold is named by the tag itself.
				if (enemySpec == null)
				{
					prettyName += m_SpeciesTags[i];
				}
				else if (m_QuotaRequired == 1)
				{
					prettyName += enemySpec.GetSingularName();
				}
				else
				{
					prettyName += enemySpec.GetPluralName();
				}

				if ( i < m_SpeciesTags.Count-1 )
				{
					if (i == m_SpeciesTags.Count -2)
					{
						prettyName += " or ";
					}
					else
					{
						prettyName += ", ";
					}
				}
			}
		}
		// With m_IncludeQuotaInName set, a quota of 3 adds the prefix "3 ", e.g. "3 A or B".
		string quantity = "";
		if (m_IncludeQuotaInName)
		{
			quantity += m_QuotaRequired + " ";
		}
		quantity += prettyName;
		return quantity;
	}

	//--QUEST-EVENT-HANDLING-------------------------
	public override void OnStepWasActivated() 
	{
		UnityEngine.Debug.Log("DatabaseQuestObjectiveDefeat::QuestWasStarted() - starting objective [ "+m_QuestObjectiveTag+" ]");

		base.OnStepWasActivated();
		// The subscription lasts until deactivation, Destroy, or reaching the quota, at which
		// point DetermineIfObjectiveCompleted removes it.
		EnemyManager.EnemyStartedDeath += this.EnemyWasDefeated;
	}
	
	//-----------------------------------------------
	public override void OnStepWasDeactivated()
	{
		EnemyManager.EnemyStartedDeath -= this.EnemyWasDefeated;
	}

	//--DESTROY---------------------------------
	public override void Destroy()
	{
		EnemyManager.EnemyStartedDeath -= this.EnemyWasDefeated;
	}

	//--DETERMINE-IF-COMPLETED---------------
	protected override bool DetermineIfObjectiveCompleted() 
	{
		// Calling this has a side effect: once the quota is met it also unsubscribes from the
		// death event, so later deaths are no longer seen.
		if (m_QuantityDefeated >= m_QuotaRequired)
		{
			EnemyManager.EnemyStartedDeath -= this.EnemyWasDefeated;
			return true;
		}
		else
		{
			return false;
		}
	}
	
	// --ASSET-BUNDLE-TAGS--------------
	public override List<string> GetAllRequiredAssetBundleTags()
	{
		return base.GetAllRequiredAssetBundleTags();
	}

	//--DEFEAT-EVENT-HANDLING------------------
	public virtual void EnemyWasDefeated(string a_SubSpeciesTag, AIController a_AIController)
	{
		if (!m_IsObjectiveCompleted)
		{
			DatabaseEnemySubSpecies enemySubSpecies = null;
			string speciesType = null;
			// The dying enemy is matched by sub-species name in the quest manager's list. The
			// first match supplies the record used for the message and sprite, and the first match
			// with a species name supplies the species.
			List<DatabaseEnemySubSpecies> enemySubSpeciesLocal = QuestManager.m_Instance.GetEnemySubSpecies();
			foreach (DatabaseEnemySubSpecies enemySubSpec in enemySubSpeciesLocal)
			{
				if( enemySubSpecies == null )
				{
					if ( enemySubSpec.m_SubSpeciesName == a_SubSpeciesTag)
					{
						enemySubSpecies = enemySubSpec;
					}						
				}
				if ( speciesType == null )
				{
					if(enemySubSpec.m_SubSpeciesName == a_SubSpeciesTag)
					{
						speciesType = enemySubSpec.m_SpeciesName;
					}
				}
			}
			if (speciesType != null)
			{
				// Both checks must pass: the species must be listed, and the sub-species must be
				// listed unless the sub-species list is empty.
				if ( HasSpeciesTag( speciesType ) )
				{
					if (HasSubSpeciesTag( a_SubSpeciesTag ) )
					{
						IncrementQuantityDefeated();

						CurrentQuestsDisplay.UpdateQuestText();
						UnityEngine.Debug.Log("DatabaseQuestObjectiveDefeat::EnemyWasDefeated() - objective ["+GetObjectiveTag()+"] registered EnemySubSpecies of type [ "+a_SubSpeciesTag+" ] died: incrementing the kill count");

						// The default reads e.g. "Freed 2/5 <species>!"; certain species and
						// sub-species names switch to a "Defeated" or "Freed the" message naming
						// the single enemy instead.
						string notificationMessage = "Freed " + m_QuantityDefeated + "/" + m_QuotaRequired + " " + speciesType + "!";
						if (speciesType == "Conqueror" || a_SubSpeciesTag == "Drina" || a_SubSpeciesTag == "Devin" )
						{
							notificationMessage = "Defeated " + enemySubSpecies.GetSingularName();
						}
						else if (speciesType == "Bosses" || speciesType == "Multiplayer Bosses")
						{
							notificationMessage = "Freed the " + enemySubSpecies.GetSingularName();
						}

						// The enemy's sprite is attached when it has one; otherwise the message is
						// posted as text alone.
						if ( enemySubSpecies != null && enemySubSpecies.m_2DAsset != null && enemySubSpecies.m_2DAsset.Asset2DTexture != null)
						{
							NotificationSystem.instance.SubmitSprite(notificationMessage, enemySubSpecies.m_2DAsset.Asset2DTexture);
						}
						else
						{
							NotificationSystem.instance.Submit(notificationMessage);
						}
						
						// When the quota is reached, this both unsubscribes from the death event
						// and completes the objective.
						if ( DetermineIfObjectiveCompleted() )
						{
							CompleteObjective();
						}
						else
						{
						}
					}
					else
					{
						UnityEngine.Debug.Log("Unit of species ["+speciesType+"], SubSpecies ["+a_SubSpeciesTag+"] was just killed, but doesnt match quest objective ["+GetObjectiveTag()+"] looking for species ["+this.SpeciesDebugString+"] and subspecies ["+this.SubSpeciesDebugString+"].");		
					}
				}
				else
				{
					UnityEngine.Debug.Log("Unit of Species ["+speciesType+"], SubSpecies ["+a_SubSpeciesTag+"] was just killed, but doesnt match quest objective ["+GetObjectiveTag()+"] looking for species ["+this.SpeciesDebugString+"].");		
				}
			}
			else
			{
				// A sub-species name missing from the quest manager's list adds nothing to the
				// count and only logs a warning pointing at the enemy.
				UnityEngine.Debug.LogWarning("Couldnt find species tag for defeated enemy with tag ["+a_SubSpeciesTag+"] on object ["+a_AIController.gameObject.name+"].", a_AIController);
			}

		}
	}

}
