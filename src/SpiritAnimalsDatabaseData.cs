/*
 * Holds every game-data table as a public list and answers tag lookups over them. Items, 2D, 3D,
 * sound and text assets and constants are looked up through string-keyed dictionaries; every other
 * table uses a linear scan. The static JSON loaders read a contents file that names the split
 * files, fill a fresh instance, and hand it back through the CopyData methods. Saving sorts every
 * list and writes one JSON file per table plus that contents file. InitialiseDictionaries, run
 * directly or by CopyData, must come before the dictionary-backed getters. Tile-joining rules,
 * tag-rename and delete-check helpers, and static progress counters shared by loader threads
 * complete it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using JsonFx.Json;
using System.Runtime.InteropServices;

/// <summary>
/// Each public list is one table. The private dictionaries are derived from these lists and are
/// rebuilt only by InitialiseDictionaries or CopyData. The cached equipment, armour, weapon and
/// furniture values are never rebuilt once computed.
/// </summary>
[Serializable]
public class SpiritAnimalsDatabaseData {
	
	/// <summary>
	/// The item table holds several kinds of item, which the methods below tell apart with type
	/// tests. It is the only table that can be spread over several files, one per piece of the
	/// split item storage, and the only one CopyDataPart1 merges.
	/// </summary>
	public List<DatabaseItem> m_ItemsDatabase = new List<DatabaseItem>();
	public List<DatabaseStatMod> m_ItemStatMods = new List<DatabaseStatMod>();

	/// <summary>
	/// Skills are looked up by a linear scan on their skill tag, in GetDatabaseSkill and
	/// GetSkillByTag alike.
	/// </summary>
	public List<DatabaseSkill> m_SkillsDatabase = new List<DatabaseSkill>();
	public List<DatabaseBehaviour> m_BehavioursDatabase = new List<DatabaseBehaviour>();

	/// <summary>
	/// Top-level species records. Each one's m_DerivedSubSpecies list holds the subspecies that the
	/// species and subspecies lookups below search, so subspecies are reached only through their
	/// parent species.
	/// </summary>
	public List<DatabaseEnemySubSpecies> m_EnemySpeciesDatabase = new List<DatabaseEnemySubSpecies>();
	/// <summary>
	/// Loot tables are looked up by the enemy tag they carry, not by a table tag of their own.
	/// </summary>
	public List<DatabaseLootTable> m_LootTableDatabase = new List<DatabaseLootTable>();
	
	public List<Database2DAsset> m_2DAssetDatabase = new List<Database2DAsset>();
	public List<Database3DAsset> m_3DAssetDatabase = new List<Database3DAsset>();
	public List<DatabaseSoundAsset> m_SoundAssetDatabase = new List<DatabaseSoundAsset>();
	public List<DatabaseTextAsset> m_TextAssetDatabase = new List<DatabaseTextAsset>();

	/// <summary>
	/// Constants are read through m_ConstantsDatabaseDict once InitialiseDictionaries has indexed
	/// them by their const tag.
	/// </summary>
	public List<DatabaseConst> m_ConstantsDatabase = new List<DatabaseConst>();

	/// <summary>
	/// Tag-keyed indexes over the matching lists, built by InitialiseDictionaries. They stay null
	/// until then, so any getter that reads one before that call fails with a
	/// NullReferenceException at ContainsKey.
	/// </summary>
	Dictionary<string, DatabaseItem> m_ItemsDatabaseDict;
	Dictionary<string, Database2DAsset> m_2DAssetDatabaseDict;
	Dictionary<string, Database3DAsset> m_3DAssetDatabaseDict;
	Dictionary<string, DatabaseSoundAsset> m_SoundAssetDatabaseDict;
	Dictionary<string, DatabaseTextAsset> m_TextAssetDatabaseDict;
	Dictionary<string, DatabaseConst> m_ConstantsDatabaseDict;

	public List<DatabaseMultiplayerEnemySpecies> m_MultiplayerEnemySpecies = new List<DatabaseMultiplayerEnemySpecies>();
	public List<DatabaseMultiplayerWaveComposition> m_MultiplayerWaveCompositions = new List<DatabaseMultiplayerWaveComposition>();
	
	/// <summary>
	/// The three quest objective tables below are kept apart by kind. GetAllDatabaseQuestObjectives
	/// joins them when a method must check every objective.
	/// </summary>
	public List<DatabaseQuest> m_QuestsDatabase = new List<DatabaseQuest>();
	public List<DatabaseQuestStep> m_QuestStepsDatabase = new List<DatabaseQuestStep>();
	public List<DatabaseQuestObjectiveCollect> m_QuestObjectivesCollectDatabase = new List<DatabaseQuestObjectiveCollect>();
	public List<DatabaseQuestObjectiveDefeat> m_QuestObjectivesDefeatDatabase = new List<DatabaseQuestObjectiveDefeat>();
	public List<DatabaseQuestObjectiveInteract> m_QuestObjectivesInteractDatabase = new List<DatabaseQuestObjectiveInteract>();
	
	public List<DatabaseAction> m_ActionsDatabase = new List<DatabaseAction>();
	
	public List<DatabaseRegion> m_Regions = new List<DatabaseRegion>();
	/// <summary>
	/// A tile set refers to its tiles by tag. GetAllValidConnectionsToDatabaseTile and
	/// TileTagChanged work through those tag lists rather than through object references.
	/// </summary>
	public List<DatabaseTileSet> m_TileSetsDatabase = new List<DatabaseTileSet>();
	public List<DatabaseTile> m_TilesDatabase = new List<DatabaseTile>();
	public List<DatabaseRoom> m_RoomDatabase = new List<DatabaseRoom>();
	
	public List<DatabaseObjectiveDrivenEventTransition> m_ObjectiveDrivenEventTransitions = new List<DatabaseObjectiveDrivenEventTransition>();
	public List<DatabaseDifficultyCurve> m_DifficultyCurves = new List<DatabaseDifficultyCurve>();
	public List<DatabaseUnitSpawnWave> m_UnitSpawnWaves = new List<DatabaseUnitSpawnWave>();
	
	public List<DatabaseArmourType> m_ArmourTypes = new List<DatabaseArmourType>();
	public List<DatabaseWeaponType> m_WeaponTypes = new List<DatabaseWeaponType>();
	
	public List<DatabaseMedal> m_MedalsDB = new List<DatabaseMedal>();

	/// <summary>
	/// Lazily filled caches for GetAllEquipment, GetAllArmour and GetAllWeapons. Once built they
	/// are returned as they are and never rebuilt, even if m_ItemsDatabase is replaced later.
	/// </summary>
	List<DatabaseEquipment> m_EqList;
	List<DatabaseArmour> m_ArmourList;
	List<DatabaseWeapon> m_WeaponList;

	/// <summary>
	/// -1 marks the furniture count as not yet computed. GetTotalNumberOfFurniture replaces it with
	/// the real count on its first call.
	/// </summary>
	private int m_TotalNumberOfFurniture = -1;
	
	// Constructor.
	public SpiritAnimalsDatabaseData ()
	{
	}

	/// <summary>
	/// Merges item data from another instance while holding a lock on the current item list, so
	/// several loader parts can add into one database. If this instance has no items yet, it takes
	/// over the other's list object itself. Otherwise the other's items are appended in their
	/// order. Dictionaries are not rebuilt here.
	/// </summary>
	public void CopyDataPart1( SpiritAnimalsDatabaseData other ) {
		lock(m_ItemsDatabase) {
			if( m_ItemsDatabase == null || m_ItemsDatabase.Count == 0 ) {
				m_ItemsDatabase = other.m_ItemsDatabase;
			} else {
				// Appending keeps the order in which the parts arrive, so items from a second part
				// follow those of the first in the merged list.
				for( int i=0; i<other.m_ItemsDatabase.Count; i++ ) {
					m_ItemsDatabase.Add( other.m_ItemsDatabase[i] );
				}
			}
		}
	}

	/// <summary>
	/// Takes every non-item table from another instance by reference, so both instances then share
	/// the same list objects. Items, dictionaries and caches are left as they are.
	/// InitialiseDictionaries must therefore run afterwards before any tag lookup, as
	/// CheckForSADatabaseLoaderFinished does in the multi-threaded branch.
	/// </summary>
	public void CopyDataPart2( SpiritAnimalsDatabaseData other ) {
		m_ActionsDatabase = other.m_ActionsDatabase;
		m_ItemStatMods = other.m_ItemStatMods;
		m_EnemySpeciesDatabase = other.m_EnemySpeciesDatabase;
		m_LootTableDatabase = other.m_LootTableDatabase;
		m_2DAssetDatabase = other.m_2DAssetDatabase;
		m_TextAssetDatabase = other.m_TextAssetDatabase;
		m_3DAssetDatabase = other.m_3DAssetDatabase;
		m_SoundAssetDatabase = other.m_SoundAssetDatabase;
		m_TextAssetDatabase = other.m_TextAssetDatabase;
		m_MultiplayerEnemySpecies = other.m_MultiplayerEnemySpecies;
		m_MultiplayerWaveCompositions = other.m_MultiplayerWaveCompositions;
		m_SkillsDatabase = other.m_SkillsDatabase;
		m_BehavioursDatabase = other.m_BehavioursDatabase;
		m_ConstantsDatabase = other.m_ConstantsDatabase;
		m_QuestsDatabase = other.m_QuestsDatabase;
		m_QuestStepsDatabase = other.m_QuestStepsDatabase;
		m_QuestObjectivesCollectDatabase = other.m_QuestObjectivesCollectDatabase;
		m_QuestObjectivesDefeatDatabase = other.m_QuestObjectivesDefeatDatabase;
		m_QuestObjectivesInteractDatabase = other.m_QuestObjectivesInteractDatabase;
		m_ObjectiveDrivenEventTransitions = other.m_ObjectiveDrivenEventTransitions;
		m_Regions = other.m_Regions;
		m_TileSetsDatabase = other.m_TileSetsDatabase;
		m_TilesDatabase = other.m_TilesDatabase;
		m_RoomDatabase = other.m_RoomDatabase;
		m_DifficultyCurves = other.m_DifficultyCurves;
		m_UnitSpawnWaves = other.m_UnitSpawnWaves;
		m_ArmourTypes = other.m_ArmourTypes;
		m_WeaponTypes = other.m_WeaponTypes;
		m_MedalsDB = other.m_MedalsDB;
	}

	/// <summary>
	/// Takes over every table of another instance by reference, items included, then rebuilds the
	/// lookup dictionaries so the tag getters work at once. The furniture count and the equipment,
	/// armour and weapon caches are not reset, so values computed before the copy persist.
	/// </summary>
	public void CopyData( SpiritAnimalsDatabaseData other ) {
		m_ItemsDatabase = other.m_ItemsDatabase;
		m_ActionsDatabase = other.m_ActionsDatabase;
		m_ItemStatMods = other.m_ItemStatMods;
		m_EnemySpeciesDatabase = other.m_EnemySpeciesDatabase;
		m_LootTableDatabase = other.m_LootTableDatabase;
		m_2DAssetDatabase = other.m_2DAssetDatabase;
		m_TextAssetDatabase = other.m_TextAssetDatabase;
		m_3DAssetDatabase = other.m_3DAssetDatabase;
		m_SoundAssetDatabase = other.m_SoundAssetDatabase;
		m_TextAssetDatabase = other.m_TextAssetDatabase;
		m_MultiplayerEnemySpecies = other.m_MultiplayerEnemySpecies;
		m_MultiplayerWaveCompositions = other.m_MultiplayerWaveCompositions;
		m_SkillsDatabase = other.m_SkillsDatabase;
		m_BehavioursDatabase = other.m_BehavioursDatabase;
		m_ConstantsDatabase = other.m_ConstantsDatabase;
		m_QuestsDatabase = other.m_QuestsDatabase;
		m_QuestStepsDatabase = other.m_QuestStepsDatabase;
		m_QuestObjectivesCollectDatabase = other.m_QuestObjectivesCollectDatabase;
		m_QuestObjectivesDefeatDatabase = other.m_QuestObjectivesDefeatDatabase;
		m_QuestObjectivesInteractDatabase = other.m_QuestObjectivesInteractDatabase;
		m_ObjectiveDrivenEventTransitions = other.m_ObjectiveDrivenEventTransitions;
		m_Regions = other.m_Regions;
		m_TileSetsDatabase = other.m_TileSetsDatabase;
		m_TilesDatabase = other.m_TilesDatabase;
		m_RoomDatabase = other.m_RoomDatabase;
		m_DifficultyCurves = other.m_DifficultyCurves;
		m_UnitSpawnWaves = other.m_UnitSpawnWaves;
		m_ArmourTypes = other.m_ArmourTypes;
		m_WeaponTypes = other.m_WeaponTypes;
		m_MedalsDB = other.m_MedalsDB;
		
		// Must follow the list assignments, because the dictionaries are built from whichever
		// lists are current at this point.
		InitialiseDictionaries();
	}

	// setup the dictionaries
	public void InitialiseDictionaries() {
		// Each table gets a fresh dictionary, so calling this again discards the earlier indexes.
		// Null list entries are skipped. When two entries share a tag the later one overwrites the
		// earlier, so two items with the same tag make GetDatabaseItem return the second.
		m_ItemsDatabaseDict = new Dictionary<string, DatabaseItem>();
		for( int i=0; i<m_ItemsDatabase.Count; i++ ) {
			if( m_ItemsDatabase[i] != null ) {
				// The indexer assigns instead of calling Add, which is why a duplicate tag
				// replaces the earlier entry instead of throwing.
				m_ItemsDatabaseDict[m_ItemsDatabase[i].GetItemTag()] = m_ItemsDatabase[i];
			}
		}
		
		m_2DAssetDatabaseDict = new Dictionary<string, Database2DAsset>();
		for( int i=0; i<m_2DAssetDatabase.Count; i++ ) {
			if( m_2DAssetDatabase[i] != null ) {
				m_2DAssetDatabaseDict[m_2DAssetDatabase[i].Get2DAssetTag()] = m_2DAssetDatabase[i];
			}
		}
		
		m_3DAssetDatabaseDict = new Dictionary<string, Database3DAsset>();
		for( int i=0; i<m_3DAssetDatabase.Count; i++ ) {
			if( m_3DAssetDatabase[i] != null ) {
				m_3DAssetDatabaseDict[m_3DAssetDatabase[i].Get3DAssetTag()] = m_3DAssetDatabase[i];
			}
		}
		
		m_SoundAssetDatabaseDict = new Dictionary<string, DatabaseSoundAsset>();
		for( int i=0; i<m_SoundAssetDatabase.Count; i++ ) {
			if( m_SoundAssetDatabase[i] != null ) {
				m_SoundAssetDatabaseDict[m_SoundAssetDatabase[i].GetSoundAssetTag()] = m_SoundAssetDatabase[i];
			}
		}
		
		m_TextAssetDatabaseDict = new Dictionary<string, DatabaseTextAsset>();
		for( int i=0; i<m_TextAssetDatabase.Count; i++ ) {
			if( m_TextAssetDatabase[i] != null ) {
				// Text assets are keyed by their GetTag value; GetDatabaseTextAsset looks them up
				// with the same key.
				m_TextAssetDatabaseDict[m_TextAssetDatabase[i].GetTag()] = m_TextAssetDatabase[i];
			}
		}
		
		m_ConstantsDatabaseDict = new Dictionary<string, DatabaseConst>();
		for( int i=0; i<m_ConstantsDatabase.Count; i++ ) {
			if( m_ConstantsDatabase[i] != null ) {
				m_ConstantsDatabaseDict[m_ConstantsDatabase[i].GetConstTag()] = m_ConstantsDatabase[i];
			}
		}
	}

	// return the medal with the given tag
	public DatabaseMedal GetDatabaseMedal( string medalTag ) {
		// Linear scan in list order, so the first medal with a matching tag wins. No match returns
		// null.
		foreach( DatabaseMedal medal in m_MedalsDB ) {
			if( medal.GetMedalTag() == medalTag ) {
				return medal;
			}
		}

		return null;
	}
	
	// returns the first DatabaseItem with the given itemTag if one exists, else returns null
	public DatabaseItem GetDatabaseItem( string itemTag ) {
		// A null or empty tag returns null before the dictionary is touched, so ContainsKey never
		// receives a null key here. The dictionary must already have been built by
		// InitialiseDictionaries.
		if( !string.IsNullOrEmpty(itemTag) && m_ItemsDatabaseDict.ContainsKey( itemTag )) {
			return m_ItemsDatabaseDict[itemTag];
		}
		return null;
	}
	
	// returns a list of DatabaseItems that share the given rarity and EQ level
	public DatabaseItem[] GetDatabaseItemRarity( adv_ItemStructs.Rarity a_ItemRarity, int a_Level)
	{
		// Scans every item and keeps only equipment whose rarity and EQ level both equal the
		// arguments. Rarity is compared as an int, so the enum's numeric value must match the
		// stored one. Asking for level 5 returns each matching non-talisman piece at exactly level
		// 5, in list order. No match gives an empty array, never null.
		List<DatabaseItem> result = new List<DatabaseItem>();
		foreach (DatabaseItem item in m_ItemsDatabase)
		{
			if (item is DatabaseEquipment)
			{
				DatabaseEquipment tmpEq = item as DatabaseEquipment;
				// Items in the TALISMAN slot are excluded, even when their rarity and
				// level match.
				if (item.GetItemRarity() == (int)a_ItemRarity && tmpEq.GetEQLevel() == a_Level && tmpEq.GetEQSlot() != (int)EquipmentSlot.TALISMAN)
					result.Add(item);
			}
		}
		
		// ToArray copies the matches into a new array, so the caller can change that array without
		// touching m_ItemsDatabase.
		return result.ToArray();
	}
	
	// gets an item with the given tag and fully populates it
	public DatabaseItem GetDatabaseItemFullyPopulated( string itemTag ) {
		// Uses the dictionary lookup, then calls FullyPopulateData on the stored record, passing
		// this database so it can resolve its references. A missing tag returns null without any
		// population call.
		DatabaseItem result = GetDatabaseItem( itemTag );
		if( result != null ) {
			result.FullyPopulateData( this );
		}
		return result;
	}
	
	// returns the DatabaseArmour with the given tag if it exists
	public DatabaseArmour GetDatabaseArmour( string armourTag )
	{
		// Returns null both when the tag is unknown and when it names an item that is not armour.
		DatabaseItem item = GetDatabaseItem(armourTag);
		if (item is DatabaseArmour)
			return (DatabaseArmour)item;
		return null;
	}
	
	// returns the DatabaseWeapon with the given tag if it exists
	public DatabaseWeapon GetDatabaseWeapon( string weaponTag )
	{
		// As with armour, an existing item of another kind yields null, the same as an unknown
		// tag.
		DatabaseItem item = GetDatabaseItem(weaponTag);
		if (item is DatabaseWeapon)
			return (DatabaseWeapon)item;
		return null;
	}

	/// <summary>
	/// Counts furniture once and caches the number. Later calls return the cached value even if
	/// items are added, removed or replaced afterwards, because CopyData and InitialiseDictionaries
	/// do not reset m_TotalNumberOfFurniture.
	/// </summary>
	public int GetTotalNumberOfFurniture() {
		if( m_TotalNumberOfFurniture < 0 ) {
			m_TotalNumberOfFurniture = 0;
			foreach( DatabaseItem _Item in m_ItemsDatabase ) {
				if( _Item is DatabaseFurniture ) {
					m_TotalNumberOfFurniture++;
				}
			}
		}
		
		return m_TotalNumberOfFurniture;
	}

	// returns the DatabaseEnemySubSpecies object with the given tag (fully populated) if it exists.
	public DatabaseEnemySubSpecies GetDatabaseEnemySpeciesFullyPopulated( string a_SpeciesName ) {
		// Matches on species name only and returns the first match, after calling
		// FullyPopulateData on that stored record. _Result refers to the same object as _Species,
		// not a copy.
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			if( _Species.m_SpeciesName == a_SpeciesName ) {
				DatabaseEnemySubSpecies _Result = _Species;
				_Result.FullyPopulateData( this );
				return _Result;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Searches subspecies only inside species whose name matches. If the first matching species
	/// lacks the subspecies, later species with the same name are still searched. FullyPopulateData
	/// is called on the stored subspecies before it is returned.
	/// </summary>
	public DatabaseEnemySubSpecies GetDatabaseEnemySubSpeciesFullyPopulated( string a_SpeciesName, string a_SubSpeciesName ) {
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			if( _Species.m_SpeciesName == a_SpeciesName ) {
				DatabaseEnemySubSpecies _Result = _Species;
				foreach( DatabaseEnemySubSpecies _SubSpecies in _Result.m_DerivedSubSpecies ) {
					if( _SubSpecies.m_SubSpeciesName == a_SubSpeciesName ) {
						DatabaseEnemySubSpecies _SubRes = _SubSpecies;
						_SubRes.FullyPopulateData( this );
						return _SubRes;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Searches the subspecies of every species regardless of parent. If two species each hold a
	/// subspecies with this name, the one under the earlier species is populated and returned.
	/// </summary>
	public DatabaseEnemySubSpecies GetDatabaseEnemySubSpeciesFullyPopulated( string a_SubSpeciesName ) {
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			DatabaseEnemySubSpecies _Result = _Species;
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Result.m_DerivedSubSpecies ) {
				if( _SubSpecies.m_SubSpeciesName == a_SubSpeciesName ) {
					DatabaseEnemySubSpecies _SubRes = _SubSpecies;
					_SubRes.FullyPopulateData( this );
					return _SubRes;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Plain lookup with no population step. It returns the top-level species record or null.
	/// </summary>
	public DatabaseEnemySubSpecies GetDatabaseEnemySpecies( string a_SpeciesName ) {
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			if( _Species.m_SpeciesName == a_SpeciesName ) {
				return _Species;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the parent species of the first subspecies with this name, for callers that only
	/// know the subspecies name.
	/// </summary>
	public DatabaseEnemySubSpecies GetDatabaseEnemySpeciesFromSubSpecies( string a_SubSpeciesName ) {
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				if( _SubSpecies.m_SubSpeciesName == a_SubSpeciesName ) {
					return _Species;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The same two-name search as the populated variant, but it returns the stored subspecies
	/// without calling FullyPopulateData.
	/// </summary>
	public DatabaseEnemySubSpecies GetDatabaseEnemySubSpecies( string a_SpeciesName, string a_SubSpeciesName ) {
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			if( _Species.m_SpeciesName == a_SpeciesName ) {
				DatabaseEnemySubSpecies _Result = _Species;
				foreach( DatabaseEnemySubSpecies _SubSpecies in _Result.m_DerivedSubSpecies ) {
					if( _SubSpecies.m_SubSpeciesName == a_SubSpeciesName ) {
						return _SubSpecies;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Name-only subspecies search with no population step; the first match across all species
	/// wins.
	/// </summary>
	public DatabaseEnemySubSpecies GetDatabaseEnemySubSpecies( string a_SubSpeciesName ) {
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			DatabaseEnemySubSpecies _Result = _Species;
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Result.m_DerivedSubSpecies ) {
				if( _SubSpecies.m_SubSpeciesName == a_SubSpeciesName ) {
					return _SubSpecies;
				}
			}
		} 
		return null;
	}
	
	// returns the DatabaseConst object with the given tag if it exists
	public DatabaseConst GetDatabaseConstant( string constantTag )
	{
		// Reads the dictionary without the null guard GetDatabaseItem has, so a null tag reaches
		// ContainsKey, which throws ArgumentNullException for a null key.
		if( m_ConstantsDatabaseDict.ContainsKey( constantTag ))
			return m_ConstantsDatabaseDict[constantTag];
		return null;
	}
	
	// returns the first DatabaseLootTable with the given enemyTag if one exists, else returns null
	public DatabaseLootTable GetDatabaseLootTable( string enemyTag )
	{
		// Linear scan comparing each loot table's enemy tag; the first match wins and no match
		// gives null.
		foreach (DatabaseLootTable dlt in m_LootTableDatabase)
		{
			if (dlt.GetEnemyTag() == enemyTag)
				return dlt;
		}
		return null;
	}
	
	// returns the first Database2DAsset with the given assetTag if one exists, else returns null
	public Database2DAsset GetDatabase2DAsset( string assetTag )
	{
		// Needs InitialiseDictionaries to have run. The key is the value each asset's
		// Get2DAssetTag returned when the dictionary was built.
		if( m_2DAssetDatabaseDict.ContainsKey( assetTag ) )
			return m_2DAssetDatabaseDict[assetTag];
		return null;
	}
	
	public DatabaseTextAsset GetDatabaseTextAsset( string assetTag )
	{
		// Keyed by GetTag, matching how InitialiseDictionaries indexes text assets. Unknown tags
		// return null.
		if( m_TextAssetDatabaseDict.ContainsKey( assetTag ) )
			return m_TextAssetDatabaseDict[assetTag];
		return null;
	}
	
	// returns the first Database3DAsset with the given assetTag if one exists, else returns null
	public Database3DAsset GetDatabase3DAsset( string assetTag )
	{
		// Dictionary lookup keyed by Get3DAssetTag at build time. Tags changed after the
		// dictionary was built are not reflected until it is rebuilt.
		if( m_3DAssetDatabaseDict.ContainsKey( assetTag ) )
			return m_3DAssetDatabaseDict[assetTag];
		return null;
	}
	
	// returns the first DatabaseSoundAsset with the given assetTag if one exists, else returns null
	public DatabaseSoundAsset GetDatabaseSoundAsset( string assetTag )
	{
		// Same dictionary pattern as the other asset getters, keyed by GetSoundAssetTag.
		if( m_SoundAssetDatabaseDict.ContainsKey( assetTag ) )
			return m_SoundAssetDatabaseDict[assetTag];
		return null;
	}
	
	// returns the DatabaseTileSet object with the given tag if it exists
	public DatabaseTileSet GetDatabaseTileSet( string tileSetTag )
	{
		// Linear scan over tile sets. GetAllValidConnectionsToDatabaseTile and GetRegionForTileset
		// both depend on it, and both treat null as an unknown tile set.
		foreach (DatabaseTileSet tile in m_TileSetsDatabase)
		{
			if (tile.GetTileSetTag() == tileSetTag)
				return tile;
		}
		return null;
	}
	
	// returns the DatabaseTile object with the given tag if it exists
	public DatabaseTile GetDatabaseTile( string tileTag )
	{
		// Linear scan by tile tag; the first tile in list order with the tag is returned.
		foreach (DatabaseTile tile in m_TilesDatabase)
		{
			if (tile.GetTileTag() == tileTag)
				return tile;
		}
		return null;
	}

	// returns the DatabaseRoom object with the given tag if it exists
	public DatabaseRoom GetDatabaseRoom ( string a_RoomTag )
	{
		// Linear scan by room tag; returns null when no room matches.
		foreach (DatabaseRoom room in m_RoomDatabase)
		{
			if (room.GetRoomTag() == a_RoomTag)
				return room;
		}
		return null;
	}
	
	// returns the DatabaseQuestStep with the given tag if one exists else returns null
	public DatabaseQuestStep GetDatabaseQuestStep( string questStepTag )
	{
		// Linear scan by quest step tag; first match wins.
		foreach (DatabaseQuestStep step in m_QuestStepsDatabase)
		{
			if (step.GetQuestStepTag() == questStepTag)
				return step;
		}
		return null;
	}

	// return skill with the given tag
	public DatabaseSkill GetDatabaseSkill( string assetTag ) {
		// Linear scan in list order. GetSkillByTag further down performs the same search.
		foreach( DatabaseSkill _Skill in m_SkillsDatabase ) {
			if( _Skill.GetSkillTag() == assetTag ) {
				return _Skill;
			}
		}
		
		return null;
	}
	
	// returns a list of ALL DatabaseQuestObjectives, including the Collect, Defeat and Interact type objectives
	public List<DatabaseQuestObjective> GetAllDatabaseQuestObjectives()
	{
		// Joins the three objective tables in a fixed order, collect then defeat then interact,
		// into a new list. Adding to or removing from the result leaves the tables alone, but the
		// objects in it are the stored ones.
		List<DatabaseQuestObjective> result = new List<DatabaseQuestObjective>();
		foreach (DatabaseQuestObjective obj in m_QuestObjectivesCollectDatabase)
		{
			result.Add(obj);
		}
		foreach (DatabaseQuestObjective obj in m_QuestObjectivesDefeatDatabase)
		{
			result.Add(obj);
		}
		foreach (DatabaseQuestObjective obj in m_QuestObjectivesInteractDatabase)
		{
			result.Add(obj);
		}
		return result;
	}
	
	// returns a list of all DatabaseObjectiveDrivenEvents, containing all the event references from all of the ObjectiveDrivenEventTransitions
	public List<DatabaseObjectiveDrivenEvent> GetAllDatabaseObjectiveDrivenEvents()
	{
		List<DatabaseObjectiveDrivenEvent> result = new List<DatabaseObjectiveDrivenEvent>();
		// The foreach casts each transition to DatabaseObjectiveDrivenEvent, so the result holds
		// the same transition objects seen as events.
		foreach (DatabaseObjectiveDrivenEvent obj in m_ObjectiveDrivenEventTransitions)
		{
			result.Add(obj);
		}
		return result;
	}
	
	// returns the first DatabaseQuestObjective with the given questObjectiveTag if one exists, else returns null
	public DatabaseQuestObjective GetDatabaseQuestObjective( string questObjectiveTag )
	{
		// Searches the collect, defeat and interact tables in that order. If one tag appears in
		// more than one table, the collect objective is returned.
		foreach (DatabaseQuestObjective obj in m_QuestObjectivesCollectDatabase)
		{
			if (obj.GetObjectiveTag() == questObjectiveTag)
				return obj;
		}
		foreach (DatabaseQuestObjective obj in m_QuestObjectivesDefeatDatabase)
		{
			if (obj.GetObjectiveTag() == questObjectiveTag)
				return obj;
		}
		foreach (DatabaseQuestObjective obj in m_QuestObjectivesInteractDatabase)
		{
			if (obj.GetObjectiveTag() == questObjectiveTag)
				return obj;
		}
		return null;
	}
	
	// returns the first DatabaseObjectiveDrivenEvent with the given objectiveDrivenTag if one exists, else returns null
	public DatabaseObjectiveDrivenEvent GetDatabaseObjectiveDrivenEvent( string objectiveDrivenTag )
	{
		// Matches transitions by their event tag; first match wins.
		foreach (DatabaseObjectiveDrivenEvent evt in m_ObjectiveDrivenEventTransitions)
		{
			if (evt.GetObjectiveDrivenEventTag() == objectiveDrivenTag)
				return evt;
		}
		return null;
	}
	
	// returns the DatabaseQuest for the given questTag if one exists, else returns null
	public DatabaseQuest GetDatabaseQuest( string questTag ) {
		// Linear scan by quest tag; returns null when nothing matches.
		foreach( DatabaseQuest _Quest in m_QuestsDatabase ) {
			if( _Quest.GetQuestTag() == questTag ) {
				return _Quest;
			}
		}
		return null;
	}
	
	// returns the DatabaseQuest for the given questTag if one exists, else returns null
	public DatabaseQuest GetDatabaseQuestFullyPopulated( string questTag ) {
		// FullyPopulateData runs on the stored quest only when one was found; a null result passes
		// straight through.
		DatabaseQuest _Result = GetDatabaseQuest( questTag );
		if( _Result != null ) {
			_Result.FullyPopulateData( this );
		}
		return _Result;
	}
	
	// gets a DatabaseTile belonging to tileset a_TileSetTag whose 'firstDirection' valid connectors allow it to connect to a tile with the other referenced properties
	public List<DatabaseTile> GetAllValidConnectionsToDatabaseTile( DatabaseTile firstTile, DungeonDirection firstDirection, DungeonStructure secondPieceType, DungeonDirection secondDirection, string a_TileSetTag ) {
		// Narrows the candidates in three passes: membership in the named tile set, then tile type
		// equal to secondPieceType, then whether each candidate can join firstTile on the given
		// sides. Order in m_TilesDatabase is kept throughout.
		List<DatabaseTile> result = new List<DatabaseTile>();
		List<DatabaseTile> bytype = new List<DatabaseTile>();
		List<DatabaseTile> validTiles = new List<DatabaseTile>();
		
		DatabaseTileSet tileSet = GetDatabaseTileSet( a_TileSetTag );
		// A missing tile set is logged and the whole tile table is used instead, so callers still
		// get candidates rather than an empty list.
		if( tileSet == null ) {
			Debug.LogError( "Couldnt find tile set with tag [" + a_TileSetTag + "], using all tiles instead!" );
			// validTiles then refers to m_TilesDatabase itself. The loops below only read it, so
			// the table is not changed.
			validTiles = m_TilesDatabase;
		} else {
			foreach( DatabaseTile tile in m_TilesDatabase ) {
				// Membership is tested by tag, as a linear Contains on the set's tag list for
				// every tile in the table.
				if( tileSet.GetTileTags().Contains( tile.GetTileTag() ) ) {
					validTiles.Add( tile );
				}
			}
		}
		
		foreach (DatabaseTile tile in validTiles)
		{
			// Only tiles of the requested type survive, so secondPieceType decides which
			// connection rules the later pass reaches.
			if (tile.GetTileType() == secondPieceType)
				bytype.Add(tile);
		}
		foreach (DatabaseTile tile in bytype)
		{
			// A null firstTile skips the connection test, so every tile of the requested type in
			// the set is returned.
			if( firstTile == null || CanTilePiecesConnect(firstTile, firstDirection, tile, secondDirection))
				result.Add(tile);
		}

		return result;
	}
	
	// checks if two tile pieces can connect
	public static bool CanTilePiecesConnect(DatabaseTile firstTile, DungeonDirection firstDirection, DatabaseTile secondTile, DungeonDirection secondDirection)
	{
		
		// Both sides must be open on their own tiles before any type-specific rule is consulted.
		// TileDirectionIsBlocked lists the open sides of each type, so the helpers below can
		// assume both directions are open.
		if (TileDirectionIsBlocked(firstTile, firstDirection))
			return false;
		if (TileDirectionIsBlocked(secondTile, secondDirection))
			return false;
		// Dispatch depends on the first tile's type only, so the rules need not be symmetric. A
		// DEAD_END first tile, for instance, joins only a THREE_WAY, whatever rules the second
		// tile's type would apply.
		switch (firstTile.GetTileType())
		{
		case DungeonStructure.THREE_WAY:
			return CanThreeWayConnect(firstTile, firstDirection, secondTile, secondDirection);
		case DungeonStructure.DEAD_END:
			return CanDeadEndConnect(firstTile, firstDirection, secondTile, secondDirection);
		case DungeonStructure.STRAIGHT:
			return CanStraightConnect(firstTile, firstDirection, secondTile, secondDirection);
		case DungeonStructure.START:
			return CanStartConnect(firstTile, firstDirection, secondTile, secondDirection);
		case DungeonStructure.FINISH:
			return CanFinishConnect(firstTile, firstDirection, secondTile, secondDirection);
		case DungeonStructure.CORNER:
			return CanCornerConnect(firstTile, firstDirection, secondTile, secondDirection);
		default:
		{
			// An unrecognised type is logged and treated as unable to connect.
			Debug.LogError("Unknown tile type of [" + firstTile.GetTileType() + "] - cant determine if it can connect!");
			return false;
		}
		}
	}
	
	// checks if a Three Way tile can connect
	private static bool CanThreeWayConnect(DatabaseTile threeWayTile, DungeonDirection threeWayDirection, DatabaseTile otherTile, DungeonDirection otherDirection)
	{
		// The left and right piece flags mark a tile's handedness. Most rules below pair a side
		// with matching or opposite handedness on the other tile.
		bool threeWayLeft = threeWayTile.GetIsLeftPiece();
		bool threeWayRight = threeWayTile.GetIsRightPiece();
		bool otherLeft = otherTile.GetIsLeftPiece();
		bool otherRight = otherTile.GetIsRightPiece();
		switch (otherTile.GetTileType())
		{
		case DungeonStructure.DEAD_END:
		{
			// A dead end joins only the three-way's DOWN side, and only when both pieces share
			// handedness, such as a left three-way with a left dead end.
			if (threeWayDirection == DungeonDirection.DOWN)
			{
				if ((threeWayLeft && otherLeft ) || (threeWayRight && otherRight))
					return true;
			}
			break;
		}
		case DungeonStructure.START:
		{
			// A start joins the three-way's LEFT side only when the three-way is right-handed, or
			// its RIGHT side when it is left-handed. The start's own handedness does not enter
			// this test.
			if ((threeWayDirection == DungeonDirection.LEFT && threeWayRight)
			    || (threeWayDirection == DungeonDirection.RIGHT && threeWayLeft))
				return true;
			break;
		}
		case DungeonStructure.FINISH:
		{
			// For a finish the required pairing flips with the finish's handedness. A left finish
			// needs the three-way side named like the three-way's handedness; a right finish needs
			// the opposite side.
			if( otherLeft ) {
				if ((threeWayDirection == DungeonDirection.LEFT && threeWayLeft)
				    || (threeWayDirection == DungeonDirection.RIGHT && threeWayRight))
					return true;
			}
			if( otherRight ) {
				if ((threeWayDirection == DungeonDirection.LEFT && threeWayRight)
				    || (threeWayDirection == DungeonDirection.RIGHT && threeWayLeft))
					return true;
			}
			break;
		}
		case DungeonStructure.STRAIGHT:
		{
			// A straight presents UP or DOWN. A left three-way's LEFT side takes a straight's DOWN
			// end and a right one's LEFT side its UP end; the RIGHT side reverses this.
			if( threeWayDirection == DungeonDirection.LEFT ) {
				if( (threeWayLeft && otherDirection == DungeonDirection.DOWN)
				   || (threeWayRight && otherDirection == DungeonDirection.UP) ) {
					return true;
				}
			} else if( threeWayDirection == DungeonDirection.RIGHT ) {
				if( (threeWayLeft && otherDirection == DungeonDirection.UP)
				   || (threeWayRight && otherDirection == DungeonDirection.DOWN) ) {
					return true;
				}
			} 
			break;
		}
		case DungeonStructure.CORNER:
		{
			// A corner presents LEFT or DOWN. On a left three-way's LEFT side, a left corner must
			// present DOWN and a right corner LEFT. The RIGHT side uses the same table with the
			// three-way's handedness swapped.
			if( threeWayDirection == DungeonDirection.LEFT ) {
				if( (threeWayLeft && ((otherLeft && otherDirection == DungeonDirection.DOWN)
				                      || (otherRight && otherDirection == DungeonDirection.LEFT) ))
				   || (threeWayRight && ((otherLeft && otherDirection == DungeonDirection.LEFT)
				                         || (otherRight && otherDirection == DungeonDirection.DOWN) ) ) ) {
					return true;
				}
			} else if( threeWayDirection == DungeonDirection.RIGHT ) {
				if( (threeWayRight && ((otherLeft && otherDirection == DungeonDirection.DOWN)
				                       || (otherRight && otherDirection == DungeonDirection.LEFT) ))
				   || (threeWayLeft && ((otherLeft && otherDirection == DungeonDirection.LEFT)
				                        || (otherRight && otherDirection == DungeonDirection.DOWN) ) ) ) {
					return true;
				}
			} 
			break;
		}
		case DungeonStructure.THREE_WAY:
		{
			// Two three-ways join only through LEFT or RIGHT sides. With the same side name on
			// both they need opposite handedness; with different names, such as LEFT to RIGHT,
			// they need the same handedness.
			if(threeWayDirection != DungeonDirection.DOWN
			   && otherDirection != DungeonDirection.DOWN)
			{
				if (threeWayDirection == otherDirection )
				{
					if( (threeWayLeft && otherRight)
					   || (threeWayRight && otherLeft) ) {
						return true;
					}
				} else {
					if( (threeWayLeft && otherLeft)
					   || (threeWayRight && otherRight) ) {
						return true;
					}
				}
			}
			break;
		}
		}
		return false;
	}
	
	// checks if a Dead End tile can connect
	private static bool CanDeadEndConnect(DatabaseTile deadEndTile, DungeonDirection deadEndDirection, DatabaseTile otherTile, DungeonDirection otherDirection)
	{
		// After the blocked check a dead end can only present DOWN, so only the three-way's side
		// and the two handedness flags decide.
		bool deadLeft = deadEndTile.GetIsLeftPiece();
		bool deadRight = deadEndTile.GetIsRightPiece();
		bool otherLeft = otherTile.GetIsLeftPiece();
		bool otherRight = otherTile.GetIsRightPiece();
		switch (otherTile.GetTileType())
		{
		case DungeonStructure.THREE_WAY:
		{
			// Mirrors the DEAD_END case of CanThreeWayConnect: the three-way must present DOWN,
			// with handedness matching the dead end's.
			if (otherDirection == DungeonDirection.DOWN)
			{
				if ((deadLeft && otherLeft ) || (deadRight && otherRight))
					return true;
			}
			break;
		}
		}
		return false;
	}
	
	// checks if a Straight tile can connect
	private static bool CanStraightConnect(DatabaseTile straightTile, DungeonDirection straightDirection, DatabaseTile otherTile, DungeonDirection otherDirection)
	{
		// Only the other tile's handedness and the two directions decide the straight cases below.
		bool otherLeft = otherTile.GetIsLeftPiece();
		bool otherRight = otherTile.GetIsRightPiece();
		switch (otherTile.GetTileType())
		{
		case DungeonStructure.STRAIGHT:
		{
			// Both directions are already UP or DOWN after the blocked check, so different
			// directions mean one UP and one DOWN, and the straights join end to end.
			if (straightDirection != otherDirection)
				return true;
			break;
		}
		case DungeonStructure.START:
		{
			// The start can only present DOWN by now; the straight must present its DOWN end as
			// well.
			if (straightDirection == DungeonDirection.DOWN)
				return true;
			break;
		}
		case DungeonStructure.FINISH:
		{
			// A left finish joins a straight's UP end and a right finish its DOWN end, as in
			// CanFinishConnect.
			if (otherLeft && straightDirection == DungeonDirection.UP)
				return true;
			if (otherRight && straightDirection == DungeonDirection.DOWN)
				return true;
			break;
		}
		case DungeonStructure.DEAD_END:
			// With a straight as the first tile a dead end is never accepted.
			break;
		case DungeonStructure.CORNER:
		{
			// Straight DOWN takes a left corner's LEFT side or a right corner's DOWN side;
			// straight UP takes the reverse pairing.
			if(straightDirection == DungeonDirection.DOWN)
			{
				if( (otherLeft && otherDirection == DungeonDirection.LEFT)
				   || (otherRight && otherDirection == DungeonDirection.DOWN) )
					return true;
			}
			else if (straightDirection == DungeonDirection.UP)
			{
				if( (otherLeft && otherDirection == DungeonDirection.DOWN)
				   || (otherRight && otherDirection == DungeonDirection.LEFT) )
					return true;
			}
			break;
		}
		case DungeonStructure.THREE_WAY:
		{
			// Straight DOWN takes a left three-way's LEFT side or a right three-way's RIGHT side;
			// straight UP takes the opposite sides.
			if(straightDirection == DungeonDirection.DOWN)
			{
				if( (otherLeft && otherDirection == DungeonDirection.LEFT)
				   || (otherRight && otherDirection == DungeonDirection.RIGHT) )
					return true;
			}
			else if (straightDirection == DungeonDirection.UP)
			{
				if( (otherLeft && otherDirection == DungeonDirection.RIGHT)
				   || (otherRight && otherDirection == DungeonDirection.LEFT) )
					return true;
			}
			break;
		}
		}
		
		return false;
	}
	
	// checks if a Start tile can connect
	private static bool CanStartConnect(DatabaseTile startTile, DungeonDirection startDirection, DatabaseTile otherTile, DungeonDirection otherDirection)
	{
		// Only the other tile's type, handedness and presented side decide. The start has already
		// been checked to present DOWN.
		bool startLeft = startTile.GetIsLeftPiece();
		bool startRight = startTile.GetIsRightPiece();
		bool otherLeft = otherTile.GetIsLeftPiece();
		bool otherRight = otherTile.GetIsRightPiece();
		switch (otherTile.GetTileType())
		{
		case DungeonStructure.STRAIGHT:
		{
			// A start joins a straight only at the straight's DOWN end.
			if (otherDirection == DungeonDirection.DOWN)
				return true;
			break;
		}
		case DungeonStructure.CORNER:
		{
			// A start joins a left corner's DOWN side or a right corner's LEFT side, as in the
			// START case of CanCornerConnect.
			if( (otherLeft && otherDirection == DungeonDirection.DOWN)
			   || (otherRight && otherDirection == DungeonDirection.LEFT) )
				return true;
			break;
		}
		case DungeonStructure.THREE_WAY:
		{
			// A start joins a left three-way's RIGHT side or a right three-way's LEFT side,
			// consistent with the START case of CanThreeWayConnect.
			if( (otherLeft && otherDirection == DungeonDirection.RIGHT)
			   || (otherRight && otherDirection == DungeonDirection.LEFT) )
				return true;
			break;
		}
		}
		return false;
	}
	
	// checks if a Finish tile can connect
	private static bool CanFinishConnect(DatabaseTile finishTile, DungeonDirection finishDirection, DatabaseTile otherTile, DungeonDirection otherDirection)
	{
		bool finishLeft = finishTile.GetIsLeftPiece();
		bool finishRight = finishTile.GetIsRightPiece();
		bool otherLeft = otherTile.GetIsLeftPiece();
		bool otherRight = otherTile.GetIsRightPiece();
		switch (otherTile.GetTileType())
		{
		case DungeonStructure.STRAIGHT:
		{
			// A left finish needs the straight's UP end, a right finish its DOWN end.
			if (finishLeft && otherDirection == DungeonDirection.UP)
				return true;
			if (finishRight && otherDirection == DungeonDirection.DOWN)
				return true;
			break;
		}
		case DungeonStructure.CORNER:
		{
			// A left finish accepts a left corner's LEFT side or a right corner's DOWN side.
			if (finishLeft)
			{
				if ((otherLeft && otherDirection == DungeonDirection.LEFT)
				    || (otherRight && otherDirection == DungeonDirection.DOWN))
					return true;
			}
			// A right finish swaps the corner pairing: a right corner's LEFT side or a left
			// corner's DOWN side.
			if (finishRight)
			{
				if ((otherRight && otherDirection == DungeonDirection.LEFT)
				    || (otherLeft && otherDirection == DungeonDirection.DOWN))
					return true;
			}
			break;
		}
		case DungeonStructure.THREE_WAY:
		{
			// A left finish accepts a three-way side named like its handedness: left on LEFT,
			// right on RIGHT.
			if (finishLeft)
			{
				if((otherLeft && otherDirection == DungeonDirection.LEFT)
				   || (otherRight && otherDirection == DungeonDirection.RIGHT))
					return true;
			}
			if (finishRight)
			{
				// A right finish accepts the crossed pairing: a right three-way's LEFT side or a
				// left three-way's RIGHT side.
				if( (otherRight && otherDirection == DungeonDirection.LEFT)
				   || (otherLeft && otherDirection == DungeonDirection.RIGHT) )
					return true;
			}
			break;
		}
		}
		return false;
	}
	
	// checks if a Corner tile can connect
	private static bool CanCornerConnect(DatabaseTile cornerTile, DungeonDirection cornerDirection, DatabaseTile otherTile, DungeonDirection otherDirection)
	{
		// Corner sides can only be LEFT or DOWN after the blocked check, so each rule below picks
		// one of the two by handedness.
		bool cornerLeft = cornerTile.GetIsLeftPiece();
		bool cornerRight = cornerTile.GetIsRightPiece();
		bool otherLeft = otherTile.GetIsLeftPiece();
		bool otherRight = otherTile.GetIsRightPiece();
		switch (otherTile.GetTileType())
		{
		case DungeonStructure.STRAIGHT:
		{
			// Against a straight's DOWN end the corner must be left-handed on LEFT or right-handed
			// on DOWN; against the UP end the pairing reverses.
			if(otherDirection == DungeonDirection.DOWN)
			{
				if((cornerLeft && cornerDirection == DungeonDirection.LEFT)
				   || (cornerRight && cornerDirection == DungeonDirection.DOWN))
					return true;
			}
			else if (otherDirection == DungeonDirection.UP)
			{
				if((cornerLeft && cornerDirection == DungeonDirection.DOWN)
				   || (cornerRight && cornerDirection == DungeonDirection.LEFT))
					return true;
			}
			break;
		}
		case DungeonStructure.CORNER:
		{
			// Same pattern as three-way to three-way: the same side name on both needs opposite
			// handedness, different names need the same handedness.
			if (otherDirection == cornerDirection)
			{
				if ((cornerLeft && otherRight) || (cornerRight && otherLeft))
					return true;
			}
			else
			{
				if ((cornerLeft && otherLeft) || (cornerRight && otherRight))
					return true;
			}
			break;
		}
		case DungeonStructure.THREE_WAY:
		{
			// On a three-way's LEFT side a left three-way needs a left corner on DOWN or a right
			// corner on LEFT; a right three-way needs the reverse. RIGHT swaps the three-way's
			// role.
			if(otherDirection == DungeonDirection.LEFT)
			{
				if( (otherLeft && ((cornerLeft && cornerDirection == DungeonDirection.DOWN)
				                   || (cornerRight && cornerDirection == DungeonDirection.LEFT)))
				   || (otherRight && ((cornerLeft && cornerDirection == DungeonDirection.LEFT)
				                      || (cornerRight && cornerDirection == DungeonDirection.DOWN))))
				{
					return true;
				}
			}
			else if (otherDirection == DungeonDirection.RIGHT)
			{
				if( (otherRight && ((cornerLeft && cornerDirection == DungeonDirection.DOWN)
				                    || (cornerRight && cornerDirection == DungeonDirection.LEFT)))
				   || (otherLeft && ((cornerLeft && cornerDirection == DungeonDirection.LEFT)
				                     || (cornerRight && cornerDirection == DungeonDirection.DOWN))) )
				{
					return true;
				}
			}
			break;
		}
		case DungeonStructure.START:
		{
			// A start joins a left corner's DOWN side or a right corner's LEFT side.
			if ((cornerLeft && cornerDirection == DungeonDirection.DOWN)
			    || (cornerRight && cornerDirection == DungeonDirection.LEFT))
				return true;
			break;
		}
		case DungeonStructure.FINISH:
		{
			// A left finish takes a left corner on LEFT or a right corner on DOWN; a right finish
			// takes a right corner on LEFT or a left corner on DOWN.
			if(otherLeft)
			{
				if( (cornerLeft && cornerDirection == DungeonDirection.LEFT)
				   || (cornerRight && cornerDirection == DungeonDirection.DOWN) )
					return true;
			}
			if (otherRight)
			{
				if( (cornerRight && cornerDirection == DungeonDirection.LEFT)
				   || (cornerLeft && cornerDirection == DungeonDirection.DOWN) )
					return true;
			}
			break;
		}
		}
		return false;
	}
	
	// checks if the passed Tile has the given direction blocked in any way
	public static bool TileDirectionIsBlocked( DatabaseTile tile, DungeonDirection direction )
	{
		// Lists the open sides of each type: STRAIGHT is open UP and DOWN, CORNER DOWN and LEFT,
		// THREE_WAY DOWN, LEFT and RIGHT, and DEAD_END, START and FINISH DOWN only. Handedness
		// does not change this, and any other type falls through to not blocked.
		switch (tile.GetTileType())
		{
		case DungeonStructure.STRAIGHT:
		{
			if (direction == DungeonDirection.LEFT || direction == DungeonDirection.RIGHT)
				return true;
			break;
		}
		case DungeonStructure.CORNER:
		{
			if (direction == DungeonDirection.RIGHT || direction == DungeonDirection.UP)
				return true;
			break;
		}
		case DungeonStructure.THREE_WAY:
		{
			if (direction == DungeonDirection.UP)
				return true;
			break;
		}
		case DungeonStructure.DEAD_END:
		case DungeonStructure.START:
		case DungeonStructure.FINISH:
		{
			if (direction != DungeonDirection.DOWN)
				return true;
			break;
		}
		}
		return false;
	}
	
	// returns a DatabaseItem with a value that is similar to the one passed in
	public DatabaseItem GetGearFromValue(int a_Value)
	{
		// Collects equipment whose sell value lies within 50 either side of a_Value, inclusive,
		// then picks one uniformly at random. For a_Value 200 the window is 150 to 250. If nothing
		// qualifies the result is null.
		List<DatabaseItem> potentialEq = new List<DatabaseItem>();
		foreach (DatabaseItem item in m_ItemsDatabase)
		{
			if (item is DatabaseEquipment)
			{
				if (item.ToItem().m_ItemValueSell <= a_Value + 50 && item.ToItem().m_ItemValueSell >= a_Value - 50)
					potentialEq.Add(item);
			}
		}
		if (potentialEq.Count > 0)
			return potentialEq[UnityEngine.Random.Range(0, potentialEq.Count)];
		return null;
	}
	
	// returns a list of all DatabaseItems that can be found in World Loot
	public DroppableLoot[] GetPossibleDrops(int a_Level, int a_MinRange, int a_MaxRange, int a_MaxValue = -1)
	{
		// Keeps droppable equipment whose sell value is at most a_MaxValue, or any value when it
		// is -1, and whose EQ level lies in a_Level+a_MinRange to a_Level+a_MaxRange inclusive.
		// For a_Level 10, a_MinRange -2 and a_MaxRange 3, levels 8 to 13 pass.
		List<DroppableLoot> result = new List<DroppableLoot>();
		foreach (DatabaseItem item in m_ItemsDatabase)
		{
			if (item is DatabaseEquipment && item.GetItemDroppable())
			{
				if (item.ToItem().m_ItemValueSell <= a_MaxValue || a_MaxValue == -1)
				{
					if (((DatabaseEquipment)item).GetEQLevel() >= a_Level + a_MinRange && ((DatabaseEquipment)item).GetEQLevel() <= a_Level + a_MaxRange)
					{
						// Talismans are excluded only when the item is armour. Equipment that is
						// not armour passes this test whatever its slot.
						if (!(item is DatabaseArmour) || ((DatabaseArmour)item).GetEQSlot() != (int)EquipmentSlot.TALISMAN)
						{
							((DatabaseEquipment)item).FixRangedWeaponSlot();
							// The call on the line above runs on the stored database record before
							// its loot info is read, so each result reflects the record after that
							// call.
							result.Add(item.GetLootInfo());
						}
					}
				}
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// Applies the same filter as GetPossibleDrops, spread over frames so a large item table does
	/// not stall one frame. Results arrive only through a_Callback once every item has been
	/// checked; a_MaxValue of -1 again removes the value cap.
	/// </summary>
	public IEnumerator GetPossibleDropsRoutine( int a_Level, int a_MinRange, int a_MaxRange, int a_MaxValue, Action<DroppableLoot[]> a_Callback ) {
		float timeThisFrame = 0f;
		float timeTotal = 0f;

		List<DroppableLoot> result = new List<DroppableLoot>();
		for( int i=0; i<m_ItemsDatabase.Count; i++) {
			// realtimeSinceStartup advances within a frame, unlike Time.time, so it can measure
			// how long each item's check takes.
			float startTime = Time.realtimeSinceStartup;
			DatabaseItem item = m_ItemsDatabase[i];
			if (item is DatabaseEquipment && item.GetItemDroppable())
			{
				if (item.ToItem().m_ItemValueSell <= a_MaxValue || a_MaxValue == -1)
				{
					DatabaseEquipment itemEquipment = (DatabaseEquipment)item;
					if ( itemEquipment.GetEQLevel() >= a_Level + a_MinRange && itemEquipment.GetEQLevel() <= a_Level + a_MaxRange)
					{
						DatabaseArmour itemArmour = item as DatabaseArmour;
						if ( itemArmour == null || itemArmour.GetEQSlot() != (int)EquipmentSlot.TALISMAN)
						{
							// Runs on the stored database record before GetLootInfo, matching the
							// synchronous version.
							itemEquipment.FixRangedWeaponSlot();
							result.Add(item.GetLootInfo());
						}
					}
				}
			}
			float dt = Time.realtimeSinceStartup-startTime;
			timeTotal+=dt;
			timeThisFrame+=dt;
			// Only time spent inside this loop counts toward the 0.2 second budget. After that
			// much work the routine waits one frame and starts a new budget, so several items are
			// usually checked per frame.
			if( timeThisFrame >= 0.2f ) {
				timeThisFrame = 0f;
				yield return null;
			}
		}
		// The callback runs on whichever frame the loop ends, with an empty array if nothing
		// qualified.
		a_Callback( result.ToArray() );
	}
	
	// returns a list of every DatabaseItem that references the given 2DAsset tag
	public List<DatabaseItem> GetAllItemsReferencing2DAsset( string asset2DTag ) {
		// Compares every item's 2D asset tag; the asset editor uses the result to see which items
		// depend on an asset.
		List<DatabaseItem> _Result = new List<DatabaseItem>();
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			if( _Item.Get2DAssetTag() == asset2DTag ) {
				_Result.Add( _Item );
			}
		}
		return _Result;
	}
	
	// returns a list of every DatabaseItem that references the given 3DAsset tag
	public List<DatabaseItem> GetAllItemsReferencing3DAsset( string asset3DTag ) {
		// Same scan as the 2D version, over 3D asset tags.
		List<DatabaseItem> _Result = new List<DatabaseItem>();
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			if( _Item.Get3DAssetTag() == asset3DTag ) {
				_Result.Add( _Item );
			}
		}
		return _Result;
	}

	// returns a list of every DatabaseEnemySubSpecies that references the given 2DAsset tag
	public List<DatabaseEnemySubSpecies> GetAllEnemiesReferencing2DAsset( string asset2DTag ) {
		List<DatabaseEnemySubSpecies> _Result = new List<DatabaseEnemySubSpecies>();
		
		// Only subspecies are checked; the tags on the top-level species records themselves are
		// not compared.
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				if( _SubSpecies.m_2DAssetTag == asset2DTag ) {
					_Result.Add( _SubSpecies );
				}
			}
		}
		return _Result;
	}
	
	// returns a list of every DatabaseEnemySubSpecies that references the given 3DAsset tag
	public List<DatabaseEnemySubSpecies> GetAllEnemiesReferencing3DAsset( string asset3DTag ) {
		List<DatabaseEnemySubSpecies> _Result = new List<DatabaseEnemySubSpecies>();
		
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				// A subspecies holds several 3D asset tags, so it is added once for each tag that
				// matches, and can appear more than once.
				foreach( string _Tag in _SubSpecies.m_3DAssetTags ) {
					if( _Tag == asset3DTag ) {
						_Result.Add( _SubSpecies );
					}
				}
			}
		}
		return _Result;
	}

	// returns a list of every Database2DAsset that references the given assetBundleTag
	public List<Database2DAsset> GetAll2DAssetsReferencingAssetBundle( string assetBundleTag ) {
		List<Database2DAsset> _Result = new List<Database2DAsset>();
		foreach( Database2DAsset _Asset in m_2DAssetDatabase ) {
			// Bundle membership is read from each asset's GetBelongsToAssetBundleTag and compared
			// by string equality.
			if( _Asset.GetBelongsToAssetBundleTag() == assetBundleTag ) {
				_Result.Add( _Asset );
			}
		}
		return _Result;
	}
	
	// returns a list of every Database3DAsset that references the given assetBundleTag
	public List<Database3DAsset> GetAll3DAssetsReferencingAssetBundle( string assetBundleTag ) {
		List<Database3DAsset> _Result = new List<Database3DAsset>();
		foreach( Database3DAsset _Asset in m_3DAssetDatabase ) {
			// Linear filter in list order over the 3D asset table.
			if( _Asset.GetBelongsToAssetBundleTag() == assetBundleTag ) {
				_Result.Add( _Asset );
			}
		}
		return _Result;
	}
	
	// returns a list of every DatabaseSoundAsset that references the given assetBundleTag
	public List<DatabaseSoundAsset> GetAllSoundAssetsReferencingAssetBundle( string assetBundleTag ) {
		List<DatabaseSoundAsset> _Result = new List<DatabaseSoundAsset>();
		foreach( DatabaseSoundAsset _Asset in m_SoundAssetDatabase ) {
			// Same bundle filter over the sound asset table.
			if( _Asset.GetBelongsToAssetBundleTag() == assetBundleTag ) {
				_Result.Add( _Asset );
			}
		}
		return _Result;
	}
	public List<DatabaseTextAsset> GetAllTextAssetsReferencingAssetBundle( string assetBundleTag ) {
		List<DatabaseTextAsset> _Result = new List<DatabaseTextAsset>();
		// Same bundle filter over the text asset table.
		foreach( DatabaseTextAsset _Asset in m_TextAssetDatabase ) {
			if( _Asset.GetBelongsToAssetBundleTag() == assetBundleTag ) {
				_Result.Add( _Asset );
			}
		}
		return _Result;
	}
	public List<DatabaseEquipment> GetAllEquipment() {
		// Built on the first call from the current items. Later calls return this same list
		// object, so callers that change it change the cache.
		if( m_EqList == null ) {
			m_EqList = new List<DatabaseEquipment>();
			foreach( DatabaseItem _Item in m_ItemsDatabase ) {
				if( _Item is DatabaseEquipment ) {
					m_EqList.Add( (DatabaseEquipment)_Item );
				}
			}
		}
		return m_EqList;
	}
	public List<DatabaseArmour> GetAllArmour() {
		// Cached like GetAllEquipment; armour added to m_ItemsDatabase later does not appear until
		// a new instance builds its own cache.
		if( m_ArmourList == null ) {
			m_ArmourList = new List<DatabaseArmour>();
			foreach( DatabaseItem _Item in m_ItemsDatabase ) {
				if( _Item is DatabaseArmour ) {
					m_ArmourList.Add( (DatabaseArmour)_Item );
				}
			}
		}
		return m_ArmourList;
	}
	public List<DatabaseWeapon> GetAllWeapons() {
		// Weapon cache, built once from whichever item list is current on first use.
		if( m_WeaponList == null ) {
			m_WeaponList = new List<DatabaseWeapon>();
			foreach( DatabaseItem _Item in m_ItemsDatabase ) {
				if( _Item is DatabaseWeapon ) {
					m_WeaponList.Add( (DatabaseWeapon)_Item );
				}
			}
		}
		return m_WeaponList;
	}

	// update all references relating to an item tag.
	// Be sure the new item tag is as desired when you call this function.
	public void ItemTagChanged( string previousItemTag, string newItemTag ) {
		// update Lootable Item references
		foreach( DatabaseLootTable _Table in m_LootTableDatabase ) {
			// Rewrites item-tag references in loot tables, collect objectives and interact
			// objectives. Neither the item record nor m_ItemsDatabaseDict is changed here.
			foreach( DatabaseLootableItem _Item in _Table.GetLootableItems() ) {
				if( _Item.GetItemTag() == previousItemTag ) {
					_Item.SetItemTag( newItemTag );
				}
			}
		}
		
		// update Quest Objective Collect References
		foreach( DatabaseQuestObjectiveCollect _Collect in m_QuestObjectivesCollectDatabase ) {
			// A collect objective holds a single item tag, so it is replaced through its setter.
			if( _Collect.GetItemTag() == previousItemTag ) {
				_Collect.SetItemTag( newItemTag );
			}
		}
		
		// update Quest Objective Interact References
		foreach( DatabaseQuestObjectiveInteract _Interact in m_QuestObjectivesInteractDatabase ) {
			// Interact objectives hold a list of item tags. Each matching slot is overwritten by
			// index in the list that GetItemTags returns, so every occurrence is replaced.
			List<string> _ItemTags = _Interact.GetItemTags();
			for( int i=0; i<_ItemTags.Count; i++ ) {
				if( _ItemTags[i] == previousItemTag ) {
					_ItemTags[i] = newItemTag;
				}
			}
		}
	}

	// update all references relating to an 2DAsset Tag
	// Be sure the new 2D Asset tag is as desired when you call this function.
	public void Asset2DTagChanged( string previousAsset2DTag, string newAsset2DTag ) {
		// update Item tag references
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			// Items carry one 2D asset tag each, updated through the setter.
			if( _Item.Get2DAssetTag() == previousAsset2DTag ) {
				_Item.Set2DAssetTag( newAsset2DTag );
			}
		}
		
		// update enemy references
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				// Enemy references live only on subspecies, in the public m_2DAssetTag field,
				// which is written directly.
				if( _SubSpecies.m_2DAssetTag == previousAsset2DTag ) {
					_SubSpecies.m_2DAssetTag = newAsset2DTag;
				}
			}
		}
	}

	// update all references relating to an 3DAsset Tag
	// Be sure the new 3D Asset tag is as desired when you call this function.
	public void Asset3DTagChanged( string previousAsset3DTag, string newAsset3DTag ) {
		// update Item tag references
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			// Item 3D references are updated through Set3DAssetTag, mirroring the 2D version.
			if( _Item.Get3DAssetTag() == previousAsset3DTag ) {
				_Item.Set3DAssetTag( newAsset3DTag );
			}
		}
		
		// update enemy references
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				// m_3DAssetTags is an array, so it is walked by Length and each matching element
				// is overwritten in place.
				for( int i=0; i<_SubSpecies.m_3DAssetTags.Length; i++ ) {
					if( _SubSpecies.m_3DAssetTags[i] == previousAsset3DTag ) {
						_SubSpecies.m_3DAssetTags[i] = newAsset3DTag;
					}
				}
			}
		}
	}

	// update all references relating to an TextAsset Tag
	// Be sure the new TextAsset tag is as desired when you call this function.
	public void TextAssetTagChanged( string previousAsset3DTag, string newAsset3DTag ) {

	}

	// update all references relating to an SoundAsset Tag
	// Be sure the new SoundAsset tag is as desired when you call this function.
	public void SoundAssetTagChanged( string previousSoundAssetTag, string newSoundAssetTag ) {

	}

	// update all references relating to a QuestStep tag
	// Be sure the new QuestStep tag is as desired when you call this function.
	public void QuestStepTagChanged( string previousQuestStepTag, string newQuestStepTag ) {
		// update Quest references
		foreach( DatabaseQuest _Quest in m_QuestsDatabase ) {
			// Each quest's step tags come back as a list; matching entries are replaced by index,
			// so a step listed twice is renamed in both places.
			List<string> _QuestSteps = _Quest.GetQuestStepTags();
			for( int i=0; i<_QuestSteps.Count; i++ ) {
				if( _QuestSteps[i] == previousQuestStepTag ) {
					_QuestSteps[i] = newQuestStepTag;
				}
			}
		}
	}

	// update all references relating to an QuestObjective tag
	// Be sure the new QuestObjective tag is as desired when you call this function.
	public void QuestObjectiveTagChanged( string previousQuestObjectiveTag, string newQuestObjectiveTag ) {
		// update QuestStep references
		foreach( DatabaseQuestStep _Step in m_QuestStepsDatabase ) {
			// Quest steps refer to objectives by tag, and every matching slot is rewritten.
			List<string> _QuestObjectives = _Step.GetObjectiveTags();
			for( int i=0; i<_QuestObjectives.Count; i++ ) {
				if( _QuestObjectives[i] == previousQuestObjectiveTag ) {
					_QuestObjectives[i] = newQuestObjectiveTag;
				}
			}
		}
	}
	
	// update all references relating to an ObjectiveDrivenEvent tag
	// Be sure the new ObjectiveDrivenEvent tag is as desired when you call this function.
	public void ObjectiveDrivenEventTagChanged( string previousEventTag, string newEventTag ) {
		// need to check ALL objectives
		List<DatabaseQuestObjective> _Objectives = GetAllDatabaseQuestObjectives();
		
		// update QuestObjective references
		foreach( DatabaseQuestObjective _Objective in _Objectives ) {
			// Both the pre-event and post-event tag lists of every objective of every kind are
			// scanned, since an event may be referenced from either.
			List<string> _PostEventTags = _Objective.GetObjectivePostEventTags();
			List<string> _PreEventTags = _Objective.GetObjectivePreEventTags();
			for( int i=0; i<_PreEventTags.Count; i++ ) {
				if( _PreEventTags[i] == previousEventTag ) {
					_PreEventTags[i] = newEventTag;
				}
			}
			for( int i=0; i<_PostEventTags.Count; i++ ) {
				if( _PostEventTags[i] == previousEventTag ) {
					_PostEventTags[i] = newEventTag;
				}
			}
		}
		
		// There are no subsequent references to update
	}
	
	// update all references relating to an TileSet tag
	// Be sure the new TileSet tag is as desired when you call this function.
	public void TileSetTagChanged( string previousTileSetTag, string newTileSetTag ) {
		// update Quest references
		foreach( DatabaseQuest _Quest in m_QuestsDatabase ) {
			// Quests, quest steps and objectives each keep their own tile set tag list, and all
			// three are passed through UpdateBecauseTagChanged.
			UpdateBecauseTagChanged( _Quest.GetTileSetTags(), previousTileSetTag, newTileSetTag );
		}
		
		// update QuestStep references
		foreach( DatabaseQuestStep _Step in m_QuestStepsDatabase ) {
			UpdateBecauseTagChanged( _Step.GetStepTilesetTags(), previousTileSetTag, newTileSetTag );
		}
		
		// need to check ALL objectives
		List<DatabaseQuestObjective> _Objectives = GetAllDatabaseQuestObjectives();
		
		// update QuestObjective references
		foreach( DatabaseQuestObjective _Objective in _Objectives ) {
			UpdateBecauseTagChanged( _Objective.GetObjectiveTileSetTags(), previousTileSetTag, newTileSetTag );
		}
	}
	
	// used when I dont know what's referencing an object. Updates all instances of the previous tag to the new tag.
	public void UpdateBecauseTagChanged( List<string> a_CurrentTagsList, string a_PreviousTag, string a_NewTag ) {
		// Replaces every occurrence, not only the first: with previous a and new c, the list [a,
		// b, a] becomes [c, b, c]. A null list throws at Count.
		for( int i=0; i<a_CurrentTagsList.Count; i++ ) {
			if( a_CurrentTagsList[i] == a_PreviousTag ) {
				a_CurrentTagsList[i] = a_NewTag;
			}
		}
	}
	
	// update all references relating to an Tile tag
	// Be sure the new Tile tag is as desired when you call this function.
	public void TileTagChanged( string previousTileTag, string newTileTag ) {
		// update TileSet references
		foreach( DatabaseTileSet _Set in m_TileSetsDatabase ) {
			// GetTileTags is called again for every test and every write, and the write goes into
			// the list that call returns.
			for( int i=0; i<_Set.GetTileTags().Count; i++ ) {
				if( _Set.GetTileTags()[i] == previousTileTag ) {
					_Set.GetTileTags()[i] = newTileTag;
				}
			}
		}
	}
	
	// update all references relating to an Region tag
	// Be sure the new Region tag is as desired when you call this function.
	public void RegionTagChanged( string previousRegionTag, string newRegionTag ) {
		// update Quest references
		foreach( DatabaseQuest _Quest in m_QuestsDatabase ) {
			// Region tags are rewritten on quests, quest steps and all objectives through the same
			// list helper as tile sets.
			UpdateBecauseTagChanged( _Quest.GetRegionTags(), previousRegionTag, newRegionTag );
		}
		
		// update QuestStep references
		foreach( DatabaseQuestStep _Step in m_QuestStepsDatabase ) {
			UpdateBecauseTagChanged( _Step.GetStepRegionTags(), previousRegionTag, newRegionTag );
		}
		
		// need to check ALL objectives
		List<DatabaseQuestObjective> _Objectives = GetAllDatabaseQuestObjectives();
		
		// update QuestObjective references
		foreach( DatabaseQuestObjective _Objective in _Objectives ) {
			UpdateBecauseTagChanged( _Objective.GetObjectiveRegionTags(), previousRegionTag, newRegionTag );
		}
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteItemTag( string itemTag ) {
		// Each hit appends a label followed by a comma and a space; the last two characters are
		// cut off at the end. A loot table is listed once per matching lootable entry, so the same
		// table can appear more than once.
		string _Result = string.Empty;
		
		foreach( DatabaseLootTable _Table in m_LootTableDatabase ) {
			foreach( DatabaseLootableItem _Item in _Table.GetLootableItems() ) {
				if( _Item.GetItemTag() == itemTag ) {
					_Result += "Lootable Item [" + _Table.GetEnemyTag() + "], ";
				}
			}
		}
		
		foreach( DatabaseQuestObjectiveCollect _Collect in m_QuestObjectivesCollectDatabase ) {
			if( _Collect.GetItemTag() == itemTag ) {
				_Result += "Quest Objective Collect [" + _Collect.GetObjectiveTag() + "], ";
			}
		}
		
		if( !string.IsNullOrEmpty(_Result) ) {
			// Substring drops exactly the trailing comma and space, so Lootable Item [x], followed
			// by a space becomes Lootable Item [x]. An empty result is left as it is, which is
			// what signals that deletion is possible.
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDelete2DAssetTag( string asset2DTag ) {
		// Checks items, medals and enemy subspecies for the 2D tag and names each referrer.
		string _Result = string.Empty;
		
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			if( _Item.Get2DAssetTag() == asset2DTag ) {
				_Result += "Item [" + _Item.GetItemTag() + "], ";
			}
		}
		
		foreach( DatabaseMedal _Medal in m_MedalsDB ) {
			// Medals are checked through GetAssetTag, so a medal using the asset blocks its
			// deletion.
			if( _Medal.GetAssetTag() == asset2DTag ) {
				_Result += "Medal [" + _Medal.GetMedalTag() + "], ";
			}
		}
		
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				if( _SubSpecies.m_2DAssetTag == asset2DTag ) {
					_Result += "Enemy [ " + _SubSpecies.m_SubSpeciesName + " ], ";
				}
			}
		}
		
		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDelete3DAssetTag( string asset3DTag ) {
		string _Result = string.Empty;
		
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			if( _Item.Get3DAssetTag() == asset3DTag ) {
				_Result += "Item [" + _Item.GetItemTag() + "], ";
			}
		}
		
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {
				// One entry per matching tag, so a subspecies using the asset twice is listed
				// twice.
				foreach( string tag in _SubSpecies.m_3DAssetTags ) {
					if( tag == asset3DTag ) {
						_Result += "Enemy [ " + _SubSpecies.m_SubSpeciesName + " ], ";
					}
				}
			}
		}
		
		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteSoundAssetTag( string soundAssetTag ) {
		string _Result = string.Empty;

		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteQuestStepTag( string questStepTag ) {
		string _Result = string.Empty;
		
		foreach( DatabaseQuest _Quest in m_QuestsDatabase ) {
			List<string> _QuestSteps = _Quest.GetQuestStepTags();
			foreach( string _StepTag in _QuestSteps ) {
				// The break after the first hit lists each quest at most once, even if it names
				// the step several times.
				if( questStepTag == _StepTag ) {
					_Result += "Quest [" + _Quest.GetQuestTag() + "], ";
					break;
				}
			}
		}

		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteQuestObjectiveTag( string questObjectiveTag ) {
		string _Result = string.Empty;
		
		foreach( DatabaseQuestStep _Step in m_QuestStepsDatabase ) {
			List<string> _QuestObjectives = _Step.GetObjectiveTags();
			foreach( string _StepTag in _QuestObjectives ) {
				// The same once-per-step rule applies here through the break.
				if( questObjectiveTag == _StepTag ) {
					_Result += "Quest Step [" + _Step.GetQuestStepTag() + "], ";
					break;
				}
			}
		}

		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteObjectiveDrivenEventTag( string eventTag ) {
		string _Result = string.Empty;
		
		// need to check ALL objectives
		List<DatabaseQuestObjective> _Objectives = GetAllDatabaseQuestObjectives();
		
		foreach( DatabaseQuestObjective _Objective in _Objectives ) {
			// Pre and post events are checked separately, each loop stopping at its first hit. An
			// objective that uses the event in both lists therefore appears twice.
			List<DatabaseObjectiveDrivenEvent> _Events = _Objective.GetObjectivePreEvents();
			foreach( DatabaseObjectiveDrivenEvent _Event in _Events ) {
				if( _Event.GetObjectiveDrivenEventTag() == eventTag ) {
					_Result += "Quest Objective [" + _Objective.GetObjectiveTag() + "], ";
					break;
				}
			}

			_Events = _Objective.GetObjectivePostEvents();
			foreach( DatabaseObjectiveDrivenEvent _Event in _Events ) {
				if( _Event.GetObjectiveDrivenEventTag() == eventTag ) {
					_Result += "Quest Objective [" + _Objective.GetObjectiveTag() + "], ";
					break;
				}
			}
		}
		
		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteTileSetTag( string tileSetTag ) {
		string _Result = string.Empty;
		
		foreach( DatabaseQuest _Quest in m_QuestsDatabase ) {
			// ExplicitlyHasTileSetTag decides for each quest whether it counts as a reference.
			if( _Quest.ExplicitlyHasTileSetTag( tileSetTag ) ) {
				_Result += "Quest [" + _Quest.GetQuestTag() + "], ";
			}
		}

		foreach( DatabaseQuestStep _Step in m_QuestStepsDatabase ) {
			if( _Step.ExplicitlyHasTileSetTag( tileSetTag ) ) {
				_Result += "Quest Step [" + _Step.GetQuestStepTag() + "], ";
			}
		}
		
		// need to check ALL objectives
		List<DatabaseQuestObjective> _Objectives = GetAllDatabaseQuestObjectives();
		
		foreach( DatabaseQuestObjective _Objective in _Objectives ) {
			// Objectives of all three kinds are checked through the combined list.
			if( _Objective.ExplicitlyHasTileSetTag( tileSetTag ) ) {
				_Result += "Quest Objective [" + _Objective.GetObjectiveTag() + "], ";
			}
		}

		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteTileTag( string tileTag ) {
		string _Result = string.Empty;
		
		foreach( DatabaseTileSet _Set in m_TileSetsDatabase ) {
			// A tile set is listed once no matter how often it names the tile, because of the
			// break.
			foreach( string _TileTag in _Set.GetTileTags() ) {
				if( tileTag == _TileTag ) {
					_Result += "Tile Set [" + _Set.GetTileSetTag() + "], ";
					break;
				}
			}
		}

		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// return a string with a list of all datamembers referencing the given tag name, 
	// if it is empty no references so you can delete it
	public string CanDeleteRegionTag( string regionTag ) {
		string _Result = string.Empty;

		if( !string.IsNullOrEmpty(_Result) ) {
			_Result = _Result.Substring(0, _Result.Length-2);
		}
		return _Result;
	}
	
	// Returns all instances of DatabaseBaseObject in the Items, Asset and Enemy databases
	public List<DatabaseBaseObject> GetAllDatabaseData()
	{
		// Concatenates most tables into one list of base objects. Regions, actions, rooms,
		// difficulty curves, spawn waves and the armour and weapon type tables are not included.
		List<DatabaseBaseObject> result = new List<DatabaseBaseObject>();
		foreach (DatabaseItem item in m_ItemsDatabase)
			result.Add(item);
		foreach (DatabaseStatMod item in m_ItemStatMods)
			result.Add(item);
		foreach (DatabaseSkill item in m_SkillsDatabase)
			result.Add(item);
		foreach (DatabaseBehaviour item in m_BehavioursDatabase)
			result.Add(item);
		foreach (DatabaseEnemySubSpecies item in m_EnemySpeciesDatabase)
			result.Add(item);
		foreach (DatabaseMultiplayerEnemySpecies item in m_MultiplayerEnemySpecies)
			result.Add(item);
		foreach (DatabaseMultiplayerWaveComposition item in m_MultiplayerWaveCompositions)
			result.Add(item);
		foreach (DatabaseConst item in m_ConstantsDatabase)
			result.Add(item);
		foreach (DatabaseLootTable item in m_LootTableDatabase)
			result.Add(item);
		foreach (Database2DAsset item in m_2DAssetDatabase)
			result.Add(item);
		foreach (Database3DAsset item in m_3DAssetDatabase)
			result.Add(item);
		foreach (DatabaseTextAsset item in m_TextAssetDatabase)
			result.Add(item);
		foreach (DatabaseSoundAsset item in m_SoundAssetDatabase)
			result.Add(item);
		foreach (DatabaseQuest item in m_QuestsDatabase)
			result.Add(item);
		foreach (DatabaseQuestStep item in m_QuestStepsDatabase)
			result.Add(item);
		foreach (DatabaseQuestObjectiveCollect item in m_QuestObjectivesCollectDatabase)
			result.Add(item);
		foreach (DatabaseQuestObjectiveDefeat item in m_QuestObjectivesDefeatDatabase)
			result.Add(item);
		foreach (DatabaseQuestObjectiveInteract item in m_QuestObjectivesInteractDatabase)
			result.Add(item);
		foreach (DatabaseObjectiveDrivenEventTransition item in m_ObjectiveDrivenEventTransitions)
			result.Add(item);
		foreach (DatabaseTileSet item in m_TileSetsDatabase)
			result.Add(item);
		foreach (DatabaseTile item in m_TilesDatabase)
			result.Add(item);
		foreach (DatabaseMedal item in m_MedalsDB)
			result.Add(item);
		return result;
	}

	// return skill with the given tag
	public DatabaseSkill GetSkillByTag( string a_SkillTag ) {
		// Same linear search as GetDatabaseSkill; the first skill with the tag wins.
		foreach( DatabaseSkill _Skill in m_SkillsDatabase ) {
			if( _Skill.GetSkillTag() == a_SkillTag ) {
				return _Skill;
			}
		}
		return null;
	}

	// return script behaviour from its class
	public DatabaseBehaviour GetBehaviourByClass( DatabaseBehaviour.BehaviourClassNames a_ClassName ) {
		// Behaviours are matched on the enum value their GetComponentName returns; the first match
		// wins.
		foreach( DatabaseBehaviour _Behaviour in m_BehavioursDatabase ) {
			if( _Behaviour.GetComponentName() == a_ClassName ) {
				return _Behaviour;
			}
		}
		return null;
	}

	// returns a List of sub species from an appropriate region
	public List<DatabaseEnemySubSpecies> GetAllSubspeciesForRegion( string a_Region, bool a_FullyPopulated = false ) {
		Debug.LogError("SpiritAnimalsDatabaseData::GetAllSubspeciesForRegion() - function has not been populated");
		return null;
	}

	// returns a List of sub species from an appropriate tileset
	public List<DatabaseEnemySubSpecies> GetAllSubspeciesForTileset( string a_TilesetTag, int a_LevelMin = -1, int a_LevelMax = -1 ) {
		Debug.LogError("SpiritAnimalsDatabaseData::GetAllSubspeciesForTileset() - function has not been populated");
		return null;
	}

	// returns all enemy subspecies with the given species tag
	public List<DatabaseEnemySubSpecies> GetAllDatabaseSubSpeciesForSpecies( string a_SpeciesTag, int a_LevelMin = -1, int a_LevelMax = -1, bool a_FullyPopulated = false ) {
		// Collects the subspecies of every species whose name matches. The level filter applies
		// only when a_LevelMax is above 0, so the default of -1 returns all of them.
		List<DatabaseEnemySubSpecies> _ReturnSubSpecies = new List<DatabaseEnemySubSpecies>();
		foreach( DatabaseEnemySubSpecies _Species in m_EnemySpeciesDatabase ) {
			if( _Species.m_SpeciesName == a_SpeciesTag ) {
				foreach( DatabaseEnemySubSpecies _SubSpecies in _Species.m_DerivedSubSpecies ) {

					// ignore the level check if we dont specify a correct maximum
					if( a_LevelMax > 0 ) {
						// A subspecies is skipped only when its level range misses the query
						// entirely. Range 5 to 10 is kept for a query of 8 to 12 but skipped for
						// 11 to 15, because its maximum 10 is below 11.
						if( _SubSpecies.m_LevelMaximum < a_LevelMin || _SubSpecies.m_LevelMinimum > a_LevelMax ) {
							continue;
						}

						if( a_FullyPopulated ) {
							DatabaseEnemySubSpecies _AppropriateOne = new DatabaseEnemySubSpecies( _SubSpecies );
							// FullyPopulateData runs on the stored subspecies, and that stored
							// object is what the next line adds.
							_SubSpecies.FullyPopulateData( this );
						}
						_ReturnSubSpecies.Add( _SubSpecies );
					} else {
						if( a_FullyPopulated ) {
							DatabaseEnemySubSpecies _AppropriateOne = new DatabaseEnemySubSpecies( _SubSpecies );
							_SubSpecies.FullyPopulateData( this );
						}
						_ReturnSubSpecies.Add( _SubSpecies );
					}
				}
			}
		}
		return _ReturnSubSpecies;
	}

	// gets the appropriate region from the tileset tag
	public DatabaseRegion GetRegionForTileset( string a_TilesetTag ) {
		// Resolves the tile set first, so an unknown tile set tag returns null before the regions
		// are searched.
		DatabaseTileSet _TileSet = GetDatabaseTileSet( a_TilesetTag );
		if( _TileSet == null ) {
			return null;
		}
		foreach( DatabaseRegion _Region in m_Regions ) {
			// The region tag is compared with the region tag stored on the tileset.
			if( _Region.GetRegionTag() == _TileSet.GetRegionTag() ) {
				// The first region whose tag equals the tile set's region tag is returned.
				return _Region;
			}
		}
		return null;
	}

	// returns all tilesets that belong to the given region
	public List<DatabaseTileSet> GetTileSetsForRegion( string a_RegionTag ) {
		// Linear filter keeping every tile set whose region tag equals a_RegionTag, in list order.
		List<DatabaseTileSet> _Sets = new List<DatabaseTileSet>();
		
		foreach( DatabaseTileSet _Set in m_TileSetsDatabase ) {
			if( _Set.GetRegionTag() == a_RegionTag ) {
				_Sets.Add( _Set );
			}
		}
		
		return _Sets;
	}

	// gets the number of items in the item database that arent equipment
	public int NumberOfNonEqItems() {
		// Counted fresh on every call, unlike the cached furniture count.
		int _Num = 0;
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			if( !(_Item is DatabaseEquipment ) ) {
				_Num++;
			}
		}
		return _Num;
	}

	// gets the number of armour in the item database
	public int NumberOfArmour() {
		int _Num = 0;
		// Counted fresh on every call; GetAllArmour's cached list can differ if items changed
		// after it was built.
		foreach( DatabaseItem _Item in m_ItemsDatabase ) {
			if( _Item is DatabaseArmour ) {
				_Num++;
			}
		}
		return _Num;
	}

	// gets the number of weapons in the item database
	public int NumberOfWeapons() {
		int _Num = 0;
		// Fresh count by type test over the whole item table.
		foreach ( DatabaseItem _Item in m_ItemsDatabase ) {
			if( _Item is DatabaseWeapon ) {
				_Num++;
			}
		}
		return _Num;
	}

	/// <summary>
	/// Weapon types are matched on their integer type code; the first match wins and no match gives
	/// null.
	/// </summary>
	public DatabaseWeaponType BaseStatsFromWeaponType( int a_WeaponType ) {
		foreach( DatabaseWeaponType _WeaponType in m_WeaponTypes ) {
			if( _WeaponType.GetWeaponType() == a_WeaponType ) {
				return _WeaponType;
			}
		}
		return null;
	}

	/// <summary>
	/// An armour type matches only when both its slot and its weight class equal the armour's.
	/// </summary>
	public DatabaseArmourType BaseStatsFromArmourType( DatabaseArmour a_Armour ) {
		foreach( DatabaseArmourType _ArmourType in m_ArmourTypes ) {
			if( _ArmourType.GetEqType() == a_Armour.GetEQSlot() && _ArmourType.GetArmourWeightClass() == a_Armour.GetArmourWeightClass() ) {
				return _ArmourType;
			}
		}
		return null;
	}

	/// <summary>
	/// Sorts every table so saved files have a stable order.
	/// </summary>
	private void SortAllData() {
		try {
			// List.Sort with the default comparer needs its elements to be comparable. If one list
			// throws, the remaining sorts are skipped, leaving earlier lists sorted and later ones
			// in their old order.
			m_ItemsDatabase.Sort();
			m_ItemStatMods.Sort();
			m_SkillsDatabase.Sort();
			m_BehavioursDatabase.Sort();
			m_EnemySpeciesDatabase.Sort();
			m_LootTableDatabase.Sort();
			m_2DAssetDatabase.Sort();
			m_3DAssetDatabase.Sort();
			m_SoundAssetDatabase.Sort();
			m_TextAssetDatabase.Sort();
			m_ConstantsDatabase.Sort();
			m_MultiplayerEnemySpecies.Sort();
			m_MultiplayerWaveCompositions.Sort();
			m_QuestsDatabase.Sort();
			m_QuestStepsDatabase.Sort();
			m_QuestObjectivesCollectDatabase.Sort();
			m_QuestObjectivesDefeatDatabase.Sort();
			m_QuestObjectivesInteractDatabase.Sort();
			m_ActionsDatabase.Sort();
			m_Regions.Sort();
			m_TileSetsDatabase.Sort();
			m_TilesDatabase.Sort();
			m_RoomDatabase.Sort();
			m_ObjectiveDrivenEventTransitions.Sort();
			m_DifficultyCurves.Sort();
			m_UnitSpawnWaves.Sort();
			m_ArmourTypes.Sort();
			m_WeaponTypes.Sort();
			m_MedalsDB.Sort();
		} catch( System.Exception _Exc ) {
			Debug.LogError( "Error sorting lists! Exception was: " + _Exc );
		}
	}

	public bool ExportDatabaseToDisk( DatabaseUpdateDetails a_DatabaseUpdateDetails ) {
		// Refuses to save when any checked list is null or when all checked lists are empty at
		// once, returning false without writing. Only the lists named in this condition are
		// checked.
		if( m_2DAssetDatabase == null ||
		   m_3DAssetDatabase == null ||
		   m_SoundAssetDatabase == null ||
		   m_ItemsDatabase == null ||
		   m_SkillsDatabase == null ||
		   m_BehavioursDatabase == null ||
		   m_EnemySpeciesDatabase == null ||
		   m_LootTableDatabase == null ||
		   m_QuestsDatabase == null ||
		   m_QuestStepsDatabase == null ||
		   m_QuestObjectivesCollectDatabase == null ||
		   m_QuestObjectivesInteractDatabase == null ||
		   m_MultiplayerEnemySpecies == null ||
		   m_MultiplayerWaveCompositions == null ||
		   m_QuestObjectivesDefeatDatabase == null ||
		   m_ObjectiveDrivenEventTransitions == null ||
		   m_TilesDatabase == null ||
		   m_TileSetsDatabase == null ||
		   ( m_2DAssetDatabase.Count == 0 &&
		    m_3DAssetDatabase.Count == 0 &&
		    m_SoundAssetDatabase.Count == 0 &&
		    m_ItemsDatabase.Count == 0 &&
		    m_SkillsDatabase.Count == 0 &&
		    m_BehavioursDatabase.Count == 0 &&
		    m_EnemySpeciesDatabase.Count == 0 &&
		    m_LootTableDatabase.Count == 0 &&
		    m_QuestsDatabase.Count == 0 &&
		    m_QuestStepsDatabase.Count == 0 &&
		    m_QuestObjectivesCollectDatabase.Count == 0 &&
		    m_QuestObjectivesInteractDatabase.Count == 0 &&
		    m_QuestObjectivesDefeatDatabase.Count == 0 &&
		    m_ObjectiveDrivenEventTransitions.Count == 0 &&
		    m_TilesDatabase.Count == 0 &&
		    m_TileSetsDatabase.Count == 0 ) 
		   )
		{
			Debug.LogError( "Error saving database data - scripts were recompiling while the editor window was open, so you lost all your data!\nThis is an issue with Unity3D, and to prevent complete loss of the database any changes you made since the last save have been LOST!" );
			return false;
		}
		
		// Sorting before writing gives the JSON files a stable order across saves.
		SortAllData();
		
		try {
			// The first pass writes to the split storage path and keeps all items in one file,
			// because SaveToJsonSplitFiles defaults to a single piece.
			string _StorageFolder = DatabaseConstants.EDITOR_DATABASE_SPLIT_STORAGE_PATH;
			EditorStorage.CreateFolder( _StorageFolder );
			// split storage of databases
			List<string> _FileNames = SaveToJsonSplitFiles( _StorageFolder + "Database_", this );
			List<string> _ContainsFiles = new List<string>();
			for( int i=0; i<_FileNames.Count; i++ ) {
				// Stored names drop the folder and the .txt extension, so folder plus
				// Database_items_003.txt becomes Database_items_003. LoadSplitDatabaseFile adds
				// the extension back and the loaders add the folder.
				string _NewStr = _FileNames[i].Replace( _StorageFolder, string.Empty ).Replace(".txt", string.Empty);
				_ContainsFiles.Add( _NewStr );
			}
			// The contents file is a JSON array of those names. The loaders read it first to find
			// the item files.
			string _ContentsStr = JsonHelper.Serialize( _ContainsFiles, false );
			string _ContentsLoc = _StorageFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME;
			EditorStorage.SaveString( _ContentsLoc, _ContentsStr );

			// also save the database to the full resources folder, with the items split into many files
			_StorageFolder = DatabaseConstants.EDITOR_DATABASE_SPLIT_FULL_RESOURCES_PATH;
			EditorStorage.CreateFolder( _StorageFolder );
			// The second pass splits the items into at most 100 files with three-digit suffixes;
			// every other table still gets a single file.
			_FileNames = SaveToJsonSplitFiles( _StorageFolder + "Database_", this, 100 );
			_ContainsFiles = new List<string>();
			for( int i=0; i<_FileNames.Count; i++ ) {
				string _NewStr = _FileNames[i].Replace( _StorageFolder, string.Empty ).Replace(".txt", string.Empty);
				_ContainsFiles.Add( _NewStr );
			}
			_ContentsStr = JsonHelper.Serialize( _ContainsFiles, false );
			_ContentsLoc = _StorageFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME;
			EditorStorage.SaveString( _ContentsLoc, _ContentsStr );

			return true;
		} catch( Exception _Exc ) {
			// Any storage or serialization error ends up here. Files written earlier in this call
			// stay on disk.
			Debug.LogError( "Error trying to save databases to disk. Error: " + _Exc );
			return false;
		}
	}

	public static void DebugHeapChange( string a_Prefix, ref float heapAlloc, ref float heapUsed, bool mainThread ) {
	}

	/// <summary>
	/// Reports the values passed in, converted to megabytes by dividing by 1,000,000, then
	/// overwrites both refs with the current Mono heap and used sizes. A heapAlloc of 52000000
	/// prints as ALLOC: 52mB. Off the main thread nothing is read and the refs are left unchanged.
	/// </summary>
	public static string GetHeapChange( ref float heapAlloc, ref float heapUsed, bool mainThread ) {
		string _HeapChange = "DISABLED (not on main thread)";
		if( mainThread ) {
			float _HeapSize = (float)UnityEngine.Profiling.Profiler.GetMonoHeapSize();
			float _UsedSize = (float)UnityEngine.Profiling.Profiler.GetMonoUsedSize();
			_HeapChange = string.Format("PROFILE_OUTPUT: [ALLOC: {0}mB] [USED: {1}mB]", ( heapAlloc/1000000.0f ), ( heapUsed/1000000.0f ) );
			heapAlloc = _HeapSize;
			heapUsed = _UsedSize;
		}
		return _HeapChange;
	}

	/// <summary>
	/// Progress counters shared between loader threads and the code that reads progress. Each has
	/// its own lock object so the two parts can advance independently.
	/// </summary>
	public static volatile int m_AsyncLoadingPart1ProgressValue = 0;
	public static volatile int m_AsyncLoadingPart2ProgressValue = 0;
	static object m_AsyncLoadingLockObject1 = new object();
	static object m_AsyncLoadingLockObject2 = new object();

	static private void IncrementLoadingPart1() {
		lock( m_AsyncLoadingLockObject1 ) {
			// The lock makes the read-increment-write of the counter atomic between threads;
			// volatile on its own would not.
			m_AsyncLoadingPart1ProgressValue++;
		}
	}

	static private void IncrementLoadingPart2() {
		lock( m_AsyncLoadingLockObject2 ) {
			m_AsyncLoadingPart2ProgressValue++;
		}
	}

	/// <summary>
	/// 28 equals the number of non-item files each loader reads after the items.
	/// </summary>
	static readonly private int m_MaxLoadingPart2 = 28; // one per non-item database file
	/// <summary>
	/// A starting guess. LoadFromJsonSplitFiles and LoadFromJsonSplitFilesPart1SplitUp overwrite it
	/// with the real number of item files.
	/// </summary>
	static private int m_MaxLoadingPart1 = 100; // changed during the loading process, which is why it cant be static readonly

	static public float GetAsyncDatabaseLoadingProgress() {
		float _Progress = 0;
		
		// both normal and multi-threaded have these values now, which makes the viualisation easier!
		lock( m_AsyncLoadingLockObject1 ) {
			lock( m_AsyncLoadingLockObject2 ) {
				int _ValueReached = m_AsyncLoadingPart1ProgressValue + m_AsyncLoadingPart2ProgressValue;
				int _MaxValue = m_MaxLoadingPart1 + m_MaxLoadingPart2;

				// With 100 item files and 28 other files the maximum is 128, so 64 finished loads
				// give 0.5. Clamp01 keeps the result between 0 and 1.
				_Progress = Mathf.Clamp01( _ValueReached/(float)_MaxValue );
			}
		}
		
		return _Progress;
		
	}

	/// <summary>
	/// Loader jobs for the single-threaded and the multi-threaded branch. Only the branch chosen in
	/// LoadDatabasesFromDiskAsync is created, and CheckForSADatabaseLoaderFinished polls the same
	/// branch.
	/// </summary>
	SADatabaseLoaderJob m_DatabaseLoaderJob;
	SADatabaseLoaderJobPart1[] m_DatabaseLoaderJobsPart1;
	SADatabaseLoaderJobPart2 m_DatabaseLoaderJobPart2;

	/// <summary>
	/// Stored so the polling coroutine can report completion after this method has returned.
	/// </summary>
	private Action<SpiritAnimalsDatabaseData> m_OnDatabaseLoadedAsync;

	/// <summary>
	/// Starts the loader jobs on background threads and returns at once. A coroutine on a_MB polls
	/// the jobs and calls a_Callback with this instance once they have finished.
	/// </summary>
	public void LoadDatabasesFromDiskAsync( MonoBehaviour a_MB, Action<SpiritAnimalsDatabaseData> a_Callback ) {
		Debug.LogError("Time to load the databases on another thread! Starting at time [" + LogTimeString() + "]..." );

		m_OnDatabaseLoadedAsync = a_Callback;

		// All file manipulation should be done on the main thread, for safety?
		string _Folder = DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER;
		if( Constants.LOAD_DATABASE_ON_MULTIPLE_THREADS ) {
			// One part-1 job is created. Each job receives its 1-based part number and the total,
			// the same values LoadFromJsonSplitFilesPart1SplitUp takes to divide the item files.
			int _NumberOfThreadJobs1 = 1;
			m_DatabaseLoaderJobsPart1 = new SADatabaseLoaderJobPart1[_NumberOfThreadJobs1];
			for( int i=0; i<m_DatabaseLoaderJobsPart1.Length; i++ ) {
				m_DatabaseLoaderJobsPart1[i] = new SADatabaseLoaderJobPart1();
				// Every job is given this instance, so results can be delivered into the database
				// that started them.
				m_DatabaseLoaderJobsPart1[i].m_DatabaseData = this;
				m_DatabaseLoaderJobsPart1[i].m_FileLoadFolder = _Folder;
				m_DatabaseLoaderJobsPart1[i].m_ThisPartNumber = i+1;
				m_DatabaseLoaderJobsPart1[i].m_NumParts = _NumberOfThreadJobs1;
			}

			m_DatabaseLoaderJobPart2 = new SADatabaseLoaderJobPart2();
			m_DatabaseLoaderJobPart2.m_DatabaseData = this;
			m_DatabaseLoaderJobPart2.m_FileLoadFolder = _Folder;

			for( int i=0; i<m_DatabaseLoaderJobsPart1.Length; i++ ) {
				// All jobs are started before polling begins, so they run at the same time.
				m_DatabaseLoaderJobsPart1[i].Start( System.Threading.ThreadPriority.Normal );
			}
			m_DatabaseLoaderJobPart2.Start( System.Threading.ThreadPriority.Normal );
		} else {
			m_DatabaseLoaderJob = new SADatabaseLoaderJob();
			m_DatabaseLoaderJob.m_DatabaseData = this;
			m_DatabaseLoaderJob.m_FileLoadFolder = _Folder;
			m_DatabaseLoaderJob.Start( System.Threading.ThreadPriority.Normal );
		}

		// a_MB must stay active for the coroutine to keep running; the callback fires only from
		// that coroutine.
		a_MB.StartCoroutine( CheckForSADatabaseLoaderFinished() );
	}

	IEnumerator CheckForSADatabaseLoaderFinished() {
		// wait for our job to finish
		if( Constants.LOAD_DATABASE_ON_MULTIPLE_THREADS ) {
			for( int i=0; i<m_DatabaseLoaderJobsPart1.Length; i++ ) {
				// Update returns true once a job has finished. Jobs are awaited one after another,
				// so a slow first job delays checking the rest but not their running.
				while( !m_DatabaseLoaderJobsPart1[i].Update() ) {
					yield return null;
				}
			}
			while(!m_DatabaseLoaderJobPart2.Update())
			{
				yield return null;
			}

			// Dictionaries are rebuilt only in the multi-threaded branch, after every job reports
			// finished.
			InitialiseDictionaries();

		} else {
			while(!m_DatabaseLoaderJob.Update())
			{
				yield return null;
			}
		}
		
		Debug.LogError("Database Loader Job(s) are finished! Time is now [" + LogTimeString() + "].");

		if( m_OnDatabaseLoadedAsync != null ) {
			// The callback receives this instance, not a new one.
			m_OnDatabaseLoadedAsync( this );
		}
	}

	/// <summary>
	/// Loads every table on the calling thread and takes them over into this instance. Returns
	/// false instead of throwing when loading fails.
	/// </summary>
	public bool ImportDatabasesFromDisk() {
		try {
			try
			{
				float _HeapSize = (float)UnityEngine.Profiling.Profiler.GetMonoHeapSize();
				float _UsedSize = (float)UnityEngine.Profiling.Profiler.GetMonoUsedSize();
				DebugHeapChange( ">BEFORE LOADING FROM JSON SPLIT ", ref _HeapSize, ref _UsedSize, true );

				// All file manipulation should be done on the main thread, for safety?
				string _Folder = DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER;
				// Loads with mainThread set to true, so inside the editor outside play mode the
				// files come through EditorStorage. CopyData then takes over the new lists and
				// rebuilds the dictionaries. LoadFromJsonSplitFiles rethrows on failure, and that
				// lands in the catch below.
				CopyData( LoadFromJsonSplitFiles( _Folder, true ) );
				DebugHeapChange( ">COPYING DATA ", ref _HeapSize, ref _UsedSize, true );

				return true;
			}
			catch (Exception _Exc)
			{
				Debug.LogError("Error - trying to load web player database from [" + DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + "], but data does not exist! Error: " + _Exc );
				return false;
			}
		} catch( Exception _Exc ) {
			Debug.LogError( "Error loading databases from disk. Error was: " + _Exc );
			return false;
		}
	}

	/// <summary>
	/// Marked obsolete; it returns at once without writing anything.
	/// </summary>
	[Obsolete( "Dont do Database backups anymore!" )]
	public void SaveBackupJson( string a_BackupPrefix ) {
		return;
	}

	/// <summary>
	/// Produces one dictionary per object through SaveToDictionary, in list order. An empty list
	/// gives an empty array.
	/// </summary>
	public static Dictionary<string,object>[] CreateJsonDictArrayFromDatabaseBaseObject<T> ( List<T> baseObjects ) where T : DatabaseBaseObject {
		Dictionary<string,object>[] result = new Dictionary<string, object>[baseObjects.Count];
		for( int i=0; i<baseObjects.Count; i++ ) {
			result[i] = baseObjects[i].SaveToDictionary();
		}
		return result;
	}

	// creates the data member list of baseObject type with dictArrayKey corresponding to the data in the jsonDict
	public static void PopulateListFromObject<T>( Dictionary<string, object> jsonDict, string jsonKey, List<T> databaseList, bool mainThread ) where T : DatabaseBaseObject, new() {
		object value;
		// A missing key leaves databaseList unchanged and logs nothing; only a key holding null is
		// reported.
		if( jsonDict.TryGetValue(jsonKey, out value)){
			if( value != null ) {
				// The JSON reader may return an array either as object[] or as List<object>. Both
				// forms are converted to dictionaries and loaded the same way.
				if( value is object[] ) {
					object[] _Values = value as object[];
					PopulateListFromObjectArray<T>( _Values, databaseList, mainThread );
				} else if( value is List<object> ) {
					List<object> _Values = value as List<object>;
					PopulateListFromListArray<T>( _Values, databaseList, mainThread );
				} else {
					Debug.LogError("Error parsing JSON with json value type of: " + value.GetType() );
				}
			} else {
				Debug.LogError("Error parsing JSON. json value is null!" );
			}
		}
	}


	public static void PopulateListFromListArray<T>( List<object> jsonValues, List<T> databaseList, bool mainThread ) where T : DatabaseBaseObject, new() {
		// The array matches the input length. A slot whose element is null or not a dictionary
		// keeps null after the error is logged.
		Dictionary<string, object>[] jsonDictArray = new Dictionary<string, object>[jsonValues.Count];
		for( int i=0; i<jsonValues.Count; i++ ) {
			object _Value = jsonValues[i];
			if( _Value == null ) {
				Debug.LogError("Error parsing JSON. json value is null!" );
			} else if( _Value is IDictionary<string,object> ) {
				jsonDictArray[i] = _Value as Dictionary<string, object>;
			} else {
				Debug.LogError("Json object array is not a dictionary - it is of type: " + _Value.GetType() );
			}
		}
		
		PopulateListFromDictionaryArray<T>( jsonDictArray, databaseList, mainThread );
	}

	public static void PopulateListFromObjectArray<T>( object[] jsonValues, List<T> databaseList, bool mainThread ) where T : DatabaseBaseObject, new() {
		// Same conversion as the List overload, for the object[] form.
		Dictionary<string, object>[] jsonDictArray = new Dictionary<string, object>[jsonValues.Length];
		for( int i=0; i<jsonValues.Length; i++ ) {
			object _Value = jsonValues[i];
			if( _Value == null ) {
				Debug.LogError("Error parsing JSON. json value is null!" );
			} else if( _Value is IDictionary<string,object> ){
				jsonDictArray[i] = _Value as Dictionary<string, object>;
			} else {
				Debug.LogError("Json object array is not a dictionary - it is of type: " + _Value.GetType() );
			}
		}
		
		PopulateListFromDictionaryArray<T>( jsonDictArray, databaseList, mainThread );
	}

	/// <summary>
	/// Chooses the concrete type from marker keys, checked in the order IsWeapon, IsArmour,
	/// IsFurniture. A dictionary with none of them becomes a plain T. The first marker found wins,
	/// so a record with both IsWeapon and IsArmour loads as a weapon.
	/// </summary>
	public static void PopulateListFromDictionaryArray<T>( Dictionary<string, object>[] jsonDictArray, List<T> databaseList, bool mainThread ) where T : DatabaseBaseObject, new() {
		for( int i=0; i<jsonDictArray.Length; i++ ) {
			if( jsonDictArray[i].ContainsKey( "IsWeapon" ) ) {
				DatabaseWeapon _Weapon = new DatabaseWeapon();
				_Weapon.LoadFromDictionary( jsonDictArray[i], mainThread );
				// The as T conversion lets the subtype go into a list typed by T.
				databaseList.Add( _Weapon as T );
			} else if( jsonDictArray[i].ContainsKey( "IsArmour" ) ) {
				DatabaseArmour _Armour = new DatabaseArmour();
				_Armour.LoadFromDictionary( jsonDictArray[i], mainThread );
				databaseList.Add( _Armour as T );
			} else if( jsonDictArray[i].ContainsKey( "IsFurniture" ) ) {
				DatabaseFurniture _Furniture = new DatabaseFurniture();
				_Furniture.LoadFromDictionary( jsonDictArray[i], mainThread );
				databaseList.Add( _Furniture as T );
			} else {
				T baseObject = new T();
				baseObject.LoadFromDictionary( jsonDictArray[i], mainThread );
				databaseList.Add( baseObject );
			}
		}
	}

	// saves the AssetDatabase as a JSON file to the given a_DatabaseFilePath
	static private void SaveDatabaseToDiskSplit<T> ( string a_DatabaseFilePath, string a_DatabaseName, List<T> a_BaseObjects, List<string> a_FileNames, int a_NumPieces ) where T : DatabaseBaseObject {
		// With one piece the table goes into a single file with no suffix, named like
		// Database_items.
		if( a_NumPieces == 1 ) {
			a_FileNames.Add( SaveDatabaseToDisk<T>( a_DatabaseFilePath, a_DatabaseName, a_BaseObjects ) );
		} else {
			// number to split at:
			int _BaseObjectsPerNewFile = Mathf.CeilToInt( (float)(a_BaseObjects.Count)/(float)(a_NumPieces) );

			for( int i=0; i<a_NumPieces; i++ ) {
				bool _DoneEarly = false;
				List<T> _SplitList = new List<T>();

				for( int j=0; j<_BaseObjectsPerNewFile; j++ ) {
					int _Index = j + _BaseObjectsPerNewFile*i;
					// Running past the end marks the last file. An empty table gives 0 items per
					// file, so this check never runs and each of the a_NumPieces passes writes an
					// empty file.
					if( _Index >= a_BaseObjects.Count ) {
						_DoneEarly = true;
						break;
					}
					_SplitList.Add( a_BaseObjects[_Index] );
				}

				// Stops without writing when a pass starts exactly past the end, so no empty
				// trailing file appears for non-empty tables.
				if( _DoneEarly && _SplitList.Count == 0 ) {
					break;
				}

				// The suffix is the pass index padded to three digits, so files sort in load order
				// by name.
				a_FileNames.Add( SaveDatabaseToDisk<T>( a_DatabaseFilePath, a_DatabaseName, _SplitList, "_" + i.ToString("000") ));

				if( _DoneEarly ) {
					break;
				}
			}
		}
	}

	// saves the AssetDatabase as a JSON file to the given a_DatabaseFilePath as part of the split up database storage method
	static private string SaveDatabaseToDisk<T>( string a_DatabaseFilePath, string a_DatabaseName, List<T> a_BaseObjects, string a_FileNameSuffix = "" ) where T : DatabaseBaseObject {
		// Builds the path from folder prefix, table name and optional suffix, writes the JSON, and
		// returns the full path with .txt so the caller can record it.
		string _Data = SaveDatabaseDataListToJSONString<T>( a_DatabaseName, a_BaseObjects );
		string _FileNameWithPath = ( a_DatabaseFilePath + a_DatabaseName + a_FileNameSuffix );
		EditorStorage.SaveString( _FileNameWithPath + ".txt", _Data );
		return _FileNameWithPath + ".txt";
	}

	// saves a database list as json string
	static private string SaveDatabaseDataListToJSONString<T>( string a_DictionaryKey, List<T> a_BaseObjects ) where T : DatabaseBaseObject {
		// Wraps the list in a one-key object named after the table, as in {"items": [...]}.
		// LoadSplitDatabaseFile reads the array back under the same key, so the name used to save
		// must match the one used to load.
		return JsonHelper.Serialize( new Dictionary<string, object>(){ { a_DictionaryKey, CreateJsonDictArrayFromDatabaseBaseObject<T>(a_BaseObjects) } }, false );
	}

	// split file method saving
	static public List<string> SaveToJsonSplitFiles( string a_FileSavePath, SpiritAnimalsDatabaseData a_Database, int a_NumPiecesForItems = 1 ) {
		// Sorts again so direct callers also get ordered output.
		a_Database.SortAllData();
		// Names are collected in write order, items first, for the contents file built by
		// ExportDatabaseToDisk.
		List<string> _FileNames = new List<string>(); // store files names to create a "contains" file once done!
		// Only the item table can be split; every call below writes exactly one file per table.
		SaveDatabaseToDiskSplit<DatabaseItem> ( a_FileSavePath, "items", a_Database.m_ItemsDatabase, _FileNames, a_NumPiecesForItems );

		_FileNames.Add( SaveDatabaseToDisk<DatabaseStatMod> ( a_FileSavePath, "itemStatMods", a_Database.m_ItemStatMods ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseEnemySubSpecies> ( a_FileSavePath, "enemySpecies", a_Database.m_EnemySpeciesDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseSkill> ( a_FileSavePath, "skills", a_Database.m_SkillsDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseBehaviour> ( a_FileSavePath, "behaviours", a_Database.m_BehavioursDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseConst> ( a_FileSavePath, "constants", a_Database.m_ConstantsDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseLootTable> ( a_FileSavePath, "lootTable", a_Database.m_LootTableDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<Database2DAsset> ( a_FileSavePath, "asset2D", a_Database.m_2DAssetDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<Database3DAsset> ( a_FileSavePath, "asset3D", a_Database.m_3DAssetDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseSoundAsset> ( a_FileSavePath, "soundAssets", a_Database.m_SoundAssetDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseTextAsset> ( a_FileSavePath, "textAssets", a_Database.m_TextAssetDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseMultiplayerEnemySpecies> ( a_FileSavePath, "multiplayerEnemyWaves", a_Database.m_MultiplayerEnemySpecies ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseMultiplayerWaveComposition> ( a_FileSavePath, "mpWaveComp", a_Database.m_MultiplayerWaveCompositions ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseQuest> ( a_FileSavePath, "quests", a_Database.m_QuestsDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseQuestStep> ( a_FileSavePath, "questSteps", a_Database.m_QuestStepsDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseQuestObjectiveCollect> ( a_FileSavePath, "questObjectiveCollect", a_Database.m_QuestObjectivesCollectDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseQuestObjectiveDefeat> ( a_FileSavePath, "questObjectiveDefeat", a_Database.m_QuestObjectivesDefeatDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseQuestObjectiveInteract> ( a_FileSavePath, "questObjectiveInteract", a_Database.m_QuestObjectivesInteractDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseObjectiveDrivenEventTransition> ( a_FileSavePath, "objectiveDrivenEventsTransition", a_Database.m_ObjectiveDrivenEventTransitions ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseRegion> ( a_FileSavePath, "databaseRegions", a_Database.m_Regions ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseTileSet> ( a_FileSavePath, "tileSets", a_Database.m_TileSetsDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseTile> ( a_FileSavePath, "tiles", a_Database.m_TilesDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseAction> ( a_FileSavePath, "actions", a_Database.m_ActionsDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseRoom> ( a_FileSavePath, "rooms", a_Database.m_RoomDatabase ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseDifficultyCurve> ( a_FileSavePath, "difficultyCurves", a_Database.m_DifficultyCurves ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseUnitSpawnWave> ( a_FileSavePath, "spawnWaves", a_Database.m_UnitSpawnWaves ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseArmourType> ( a_FileSavePath, "armourTypesBaseStats", a_Database.m_ArmourTypes ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseWeaponType> ( a_FileSavePath, "weaponTypesBaseStats", a_Database.m_WeaponTypes ) );
		_FileNames.Add( SaveDatabaseToDisk<DatabaseMedal> ( a_FileSavePath, "medalsDB", a_Database.m_MedalsDB ) );
		return _FileNames;
	}

	static void LoadSplitDatabaseFile<T>( string a_Folder, string a_DatabaseName, List<T> a_BaseObjects, bool mainThread, string a_FileName = null ) where T : DatabaseBaseObject, new() {
		if( a_FileName == null ) {
			// Without an explicit file name the file is the table name with a Database_ prefix,
			// matching what SaveToJsonSplitFiles writes when its prefix ends in Database_.
			a_FileName = "Database_" + a_DatabaseName;
		}

		string _FilePath = a_Folder + a_FileName + ".txt";

		string _DataString;
		// EditorStorage is used only on the main thread in the editor outside play mode; otherwise
		// LocalStorage reads the file.
		if( mainThread && Application.isEditor && !Application.isPlaying ) {
			_DataString = EditorStorage.ReadString( _FilePath );
		} else {
			_DataString = LocalStorage.ReadString( _FilePath );
		}

		Dictionary<string, object> _DataDictionary = JsonHelper.Deserialize<Dictionary<string, object>>( _DataString );
		// The table name doubles as the JSON key, so each item piece file is read under items.
		PopulateListFromObject<T>( _DataDictionary, a_DatabaseName, a_BaseObjects, mainThread );
		_DataString = null;
	}

	private const bool DO_DEBUG_TIMES = false;

	static private void DebugTimeStamp( string a_Message ) {
	}

	static private string LogTimeString() {
		System.DateTime _Date = System.DateTime.Now;
		// Local time of day in the long format, followed by an apostrophe and the millisecond
		// count.
		return _Date.ToLongTimeString() + "\'" + _Date.Millisecond;
	}

	// For multi-threaded application
	static public SpiritAnimalsDatabaseData LoadFromJsonSplitFilesPart1SplitUp( string a_RootFolder, bool mainThread, int a_ThisPart, int a_NumParts ) {
		// Loads one share of the item files into a new instance and returns it; non-item tables
		// stay empty. Errors are logged and the partly filled instance is returned instead of
		// thrown.
		DebugTimeStamp("Now loading from JSON Split files PART 1 - " + a_ThisPart + " from root folder [" + a_RootFolder + "]..." );
		SpiritAnimalsDatabaseData databaseData = new SpiritAnimalsDatabaseData();
		
		try
		{
			// Load the Contents File
			string _ContentsJSONString;
			if( mainThread && Application.isEditor && !Application.isPlaying ) {
				_ContentsJSONString = EditorStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
			} else {
				_ContentsJSONString = LocalStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
			}
			
			// Split it into the string lines
			IList<string> _DatabaseFiles = JsonHelper.Deserialize<IList<string>>( _ContentsJSONString );
			// Item files are found by name in the contents list, not by position, so they can
			// appear anywhere in it.
			List<string> _Files = new List<string>();
			for( int i=0; i<_DatabaseFiles.Count; i++ ) {
				if( _DatabaseFiles[i].Contains( "Database_items" ) ) {
					_Files.Add( _DatabaseFiles[i] );
				}
			}

			// Overwrites the shared part-1 maximum with the real number of item files so the
			// progress fraction becomes exact. Several jobs write the same value.
			m_MaxLoadingPart1 = _Files.Count;
			
			// work out how many to load for this job
			int _StartIndex = 0;
			int _EndIndex = 0;
			
			// Each part gets a rounded share, and the last part takes everything left. For 10
			// files in 3 parts the share is 3, so part 1 loads 0 to 2, part 2 loads 3 to 5 and
			// part 3 loads 6 to 9.
			int _NumPartsNeeded = Mathf.RoundToInt( (float)(_Files.Count)/(float)(a_NumParts) );
			_StartIndex = ((a_ThisPart-1)*_NumPartsNeeded);
			_EndIndex = (a_ThisPart)*_NumPartsNeeded;
			if( a_ThisPart == 1 ) {
				_StartIndex = 0;
			}
			if( a_ThisPart == a_NumParts ) {
				_EndIndex = _Files.Count;
			}
			DebugTimeStamp("Part 1 - " + a_ThisPart + " / " + a_NumParts +" is loading items from [" + _StartIndex + " to " + _EndIndex + "].");
			
			// only load the relevant forst part
			for( int i=_StartIndex; i<_EndIndex; i++ ) {
				string _FileName = _Files[i];
				LoadSplitDatabaseFile<DatabaseItem> ( a_RootFolder, "items", databaseData.m_ItemsDatabase, mainThread, _FileName );
				// Counts one step per item file so progress rises while the items load.
				IncrementLoadingPart1();
				DebugTimeStamp("Finished loading file in part [" + a_ThisPart + " / " + a_NumParts + "] - items " + i );
			}
			DebugTimeStamp("Finished loading database files Part 1 - " + a_ThisPart + "! Now doing sorting...");
			DebugTimeStamp("Finished sorting Database files Part 1 - " + a_ThisPart + "! Now doing GC...");
			// A forced full collection right after loading frees the large JSON strings and
			// dictionaries parsed along the way.
			System.GC.Collect( System.GC.MaxGeneration, System.GCCollectionMode.Forced );
			DebugTimeStamp("Finished GC Part 1 - " + a_ThisPart + "!");
			return databaseData;
		}
		catch (Exception _Exc)
		{
			Debug.LogError("Error deserializing SA Database Data from json split files part 1. Error: " + _Exc );
			return databaseData;
		}
	}

	/// <summary>
	/// Loads the 28 non-item tables into a new instance, raising the part-2 counter once per file.
	/// The order matches the one SaveToJsonSplitFiles writes them in.
	/// </summary>
	static public SpiritAnimalsDatabaseData LoadFromJsonSplitFilesPart2( string a_RootFolder, bool mainThread ) {
		DebugTimeStamp("Now loading from JSON Split files PART 2 from root folder [" + a_RootFolder + "]..." );
		SpiritAnimalsDatabaseData databaseData = new SpiritAnimalsDatabaseData();
		
		try
		{
			// Load the Contents File
			string _ContentsJSONString;
			if( mainThread && Application.isEditor && !Application.isPlaying ) {
				_ContentsJSONString = EditorStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
			} else {
				_ContentsJSONString = LocalStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
			}

			// Each table is loaded from the file named after it, with the table name as the JSON
			// key.
			LoadSplitDatabaseFile<DatabaseStatMod> ( a_RootFolder, "itemStatMods", databaseData.m_ItemStatMods, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #2");
			
			LoadSplitDatabaseFile<DatabaseEnemySubSpecies> ( a_RootFolder, "enemySpecies", databaseData.m_EnemySpeciesDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #3");
			
			LoadSplitDatabaseFile<DatabaseSkill> ( a_RootFolder, "skills", databaseData.m_SkillsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #4");
			
			LoadSplitDatabaseFile<DatabaseBehaviour> ( a_RootFolder, "behaviours", databaseData.m_BehavioursDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #5");
			
			LoadSplitDatabaseFile<DatabaseConst> ( a_RootFolder, "constants", databaseData.m_ConstantsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #6");
			
			LoadSplitDatabaseFile<DatabaseLootTable> ( a_RootFolder, "lootTable", databaseData.m_LootTableDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #7");
			
			LoadSplitDatabaseFile<Database2DAsset> ( a_RootFolder, "asset2D", databaseData.m_2DAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #8");
			
			LoadSplitDatabaseFile<Database3DAsset> ( a_RootFolder, "asset3D", databaseData.m_3DAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #9");
			
			LoadSplitDatabaseFile<DatabaseSoundAsset> ( a_RootFolder, "soundAssets", databaseData.m_SoundAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #10");
			
			LoadSplitDatabaseFile<DatabaseTextAsset> ( a_RootFolder, "textAssets", databaseData.m_TextAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #11");
			
			LoadSplitDatabaseFile<DatabaseMultiplayerEnemySpecies> ( a_RootFolder, "multiplayerEnemyWaves", databaseData.m_MultiplayerEnemySpecies, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #12");
			
			LoadSplitDatabaseFile<DatabaseMultiplayerWaveComposition> ( a_RootFolder, "mpWaveComp", databaseData.m_MultiplayerWaveCompositions, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #13");
			
			LoadSplitDatabaseFile<DatabaseQuest> ( a_RootFolder, "quests", databaseData.m_QuestsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #14");
			
			LoadSplitDatabaseFile<DatabaseQuestStep> ( a_RootFolder, "questSteps", databaseData.m_QuestStepsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #15");
			
			LoadSplitDatabaseFile<DatabaseQuestObjectiveCollect> ( a_RootFolder, "questObjectiveCollect", databaseData.m_QuestObjectivesCollectDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #16");
			
			LoadSplitDatabaseFile<DatabaseQuestObjectiveDefeat> ( a_RootFolder, "questObjectiveDefeat", databaseData.m_QuestObjectivesDefeatDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #17");
			
			LoadSplitDatabaseFile<DatabaseQuestObjectiveInteract> ( a_RootFolder, "questObjectiveInteract", databaseData.m_QuestObjectivesInteractDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #18");
			
			LoadSplitDatabaseFile<DatabaseObjectiveDrivenEventTransition> ( a_RootFolder, "objectiveDrivenEventsTransition", databaseData.m_ObjectiveDrivenEventTransitions, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #19");
			
			LoadSplitDatabaseFile<DatabaseRegion> ( a_RootFolder, "databaseRegions", databaseData.m_Regions, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #20");
			
			LoadSplitDatabaseFile<DatabaseTileSet> ( a_RootFolder, "tileSets", databaseData.m_TileSetsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #21");
			
			LoadSplitDatabaseFile<DatabaseTile> ( a_RootFolder, "tiles", databaseData.m_TilesDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #22");
			
			LoadSplitDatabaseFile<DatabaseAction> ( a_RootFolder, "actions", databaseData.m_ActionsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #23");
			
			LoadSplitDatabaseFile<DatabaseRoom> ( a_RootFolder, "rooms", databaseData.m_RoomDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #24");
			
			LoadSplitDatabaseFile<DatabaseDifficultyCurve> ( a_RootFolder, "difficultyCurves", databaseData.m_DifficultyCurves, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #25");
			
			LoadSplitDatabaseFile<DatabaseUnitSpawnWave> ( a_RootFolder, "spawnWaves", databaseData.m_UnitSpawnWaves, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #26");
			
			LoadSplitDatabaseFile<DatabaseArmourType> ( a_RootFolder, "armourTypesBaseStats", databaseData.m_ArmourTypes, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #27");
			
			LoadSplitDatabaseFile<DatabaseWeaponType> ( a_RootFolder, "weaponTypesBaseStats", databaseData.m_WeaponTypes, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #28");
			
			LoadSplitDatabaseFile<DatabaseMedal> ( a_RootFolder, "medalsDB", databaseData.m_MedalsDB, mainThread );
			// The last of the 28 increments, after which part 2 reaches its maximum.
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #29");

			DebugTimeStamp("Finished loading database files Part 2! Now doing sorting...");
			DebugTimeStamp("Finished sorting Database files Part 2! Now doing GC...");
			System.GC.Collect( System.GC.MaxGeneration, System.GCCollectionMode.Forced );
			DebugTimeStamp("Finished GC Part 2!");
			return databaseData;
		}
		catch (Exception _Exc)
		{
			Debug.LogError("Error deserializing SA Database Data from json split files part 2. Error: " + _Exc );
			// Failure returns the tables loaded so far; later tables stay empty.
			return databaseData;
		}
	}

	// update file for split file method
	static public SpiritAnimalsDatabaseData LoadFromJsonSplitFiles( string a_RootFolder, bool mainThread ) {
		// Loads every item piece and every other table into a new instance in one pass, raising
		// both progress counters as it goes. Unlike the part loaders, it rethrows on failure.
		DebugTimeStamp("Now loading from JSON Split files from root folder [" + a_RootFolder + "]..." );
		SpiritAnimalsDatabaseData databaseData = new SpiritAnimalsDatabaseData();
		
		try
		{
			// Load the Contents File
			string _ContentsJSONString;
			if( mainThread && Application.isEditor && !Application.isPlaying ) {
				_ContentsJSONString = EditorStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
			} else {
				_ContentsJSONString = LocalStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
			}
			
			// Split it into the string lines
			IList<string> _DatabaseFiles = JsonHelper.Deserialize<IList<string>>( _ContentsJSONString );
			List<string> _Files = new List<string>();
			for( int i=0; i<_DatabaseFiles.Count; i++ ) {
				if( _DatabaseFiles[i].Contains( "Database_items" ) ) {
					_Files.Add( _DatabaseFiles[i] );
				}
			}
			
			// Sets the part-1 maximum before any item loads so the progress fraction uses the real
			// file count.
			m_MaxLoadingPart1 = _Files.Count;
			
			// only load the relevant forst part
			for( int i=0; i<_Files.Count; i++ ) {
				string _FileName = _Files[i];
				// Every piece is read under the items key and appended to the same item list, so
				// the split files rebuild one table in file order.
				LoadSplitDatabaseFile<DatabaseItem> ( a_RootFolder, "items", databaseData.m_ItemsDatabase, mainThread, _FileName );
				IncrementLoadingPart1();
				DebugTimeStamp("Finished loading file items " + i );
			}

			// The non-item tables follow in the same order as in LoadFromJsonSplitFilesPart2.
			LoadSplitDatabaseFile<DatabaseStatMod> ( a_RootFolder, "itemStatMods", databaseData.m_ItemStatMods, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #2");

			LoadSplitDatabaseFile<DatabaseEnemySubSpecies> ( a_RootFolder, "enemySpecies", databaseData.m_EnemySpeciesDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #3");

			LoadSplitDatabaseFile<DatabaseSkill> ( a_RootFolder, "skills", databaseData.m_SkillsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #4");

			LoadSplitDatabaseFile<DatabaseBehaviour> ( a_RootFolder, "behaviours", databaseData.m_BehavioursDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #5");

			LoadSplitDatabaseFile<DatabaseConst> ( a_RootFolder, "constants", databaseData.m_ConstantsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #6");

			LoadSplitDatabaseFile<DatabaseLootTable> ( a_RootFolder, "lootTable", databaseData.m_LootTableDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #7");

			LoadSplitDatabaseFile<Database2DAsset> ( a_RootFolder, "asset2D", databaseData.m_2DAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #8");

			LoadSplitDatabaseFile<Database3DAsset> ( a_RootFolder, "asset3D", databaseData.m_3DAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #9");

			LoadSplitDatabaseFile<DatabaseSoundAsset> ( a_RootFolder, "soundAssets", databaseData.m_SoundAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #10");

			LoadSplitDatabaseFile<DatabaseTextAsset> ( a_RootFolder, "textAssets", databaseData.m_TextAssetDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #11");

			LoadSplitDatabaseFile<DatabaseMultiplayerEnemySpecies> ( a_RootFolder, "multiplayerEnemyWaves", databaseData.m_MultiplayerEnemySpecies, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #12");

			LoadSplitDatabaseFile<DatabaseMultiplayerWaveComposition> ( a_RootFolder, "mpWaveComp", databaseData.m_MultiplayerWaveCompositions, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #13");

			LoadSplitDatabaseFile<DatabaseQuest> ( a_RootFolder, "quests", databaseData.m_QuestsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #14");

			LoadSplitDatabaseFile<DatabaseQuestStep> ( a_RootFolder, "questSteps", databaseData.m_QuestStepsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #15");

			LoadSplitDatabaseFile<DatabaseQuestObjectiveCollect> ( a_RootFolder, "questObjectiveCollect", databaseData.m_QuestObjectivesCollectDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #16");

			LoadSplitDatabaseFile<DatabaseQuestObjectiveDefeat> ( a_RootFolder, "questObjectiveDefeat", databaseData.m_QuestObjectivesDefeatDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #17");

			LoadSplitDatabaseFile<DatabaseQuestObjectiveInteract> ( a_RootFolder, "questObjectiveInteract", databaseData.m_QuestObjectivesInteractDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #18");

			LoadSplitDatabaseFile<DatabaseObjectiveDrivenEventTransition> ( a_RootFolder, "objectiveDrivenEventsTransition", databaseData.m_ObjectiveDrivenEventTransitions, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #19");

			LoadSplitDatabaseFile<DatabaseRegion> ( a_RootFolder, "databaseRegions", databaseData.m_Regions, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #20");

			LoadSplitDatabaseFile<DatabaseTileSet> ( a_RootFolder, "tileSets", databaseData.m_TileSetsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #21");

			LoadSplitDatabaseFile<DatabaseTile> ( a_RootFolder, "tiles", databaseData.m_TilesDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #22");

			LoadSplitDatabaseFile<DatabaseAction> ( a_RootFolder, "actions", databaseData.m_ActionsDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #23");

			LoadSplitDatabaseFile<DatabaseRoom> ( a_RootFolder, "rooms", databaseData.m_RoomDatabase, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #24");

			LoadSplitDatabaseFile<DatabaseDifficultyCurve> ( a_RootFolder, "difficultyCurves", databaseData.m_DifficultyCurves, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #25");

			LoadSplitDatabaseFile<DatabaseUnitSpawnWave> ( a_RootFolder, "spawnWaves", databaseData.m_UnitSpawnWaves, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #26");

			LoadSplitDatabaseFile<DatabaseArmourType> ( a_RootFolder, "armourTypesBaseStats", databaseData.m_ArmourTypes, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #27");

			LoadSplitDatabaseFile<DatabaseWeaponType> ( a_RootFolder, "weaponTypesBaseStats", databaseData.m_WeaponTypes, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #28");

			LoadSplitDatabaseFile<DatabaseMedal> ( a_RootFolder, "medalsDB", databaseData.m_MedalsDB, mainThread );
			IncrementLoadingPart2();
			DebugTimeStamp("Finished loading file #29");

			DebugTimeStamp("Finished loading database files! Now doing sorting...");
			DebugTimeStamp("Finished sorting Database files! Now doing GC...");
			System.GC.Collect( System.GC.MaxGeneration, System.GCCollectionMode.Forced );
			DebugTimeStamp("Finished GC!");
			return databaseData;
		}
		catch (Exception _Exc)
		{
			Debug.LogError("Error deserializing SA Database Data from json split files. Error: " + _Exc );
			// Rethrows after logging, so ImportDatabasesFromDisk's catch reports the failure and
			// returns false.
			throw;
		}
	}

	/// <summary>
	/// Loads the same files as LoadFromJsonSplitFiles but waits one frame after each file. It
	/// raises neither progress counter and builds no dictionaries.
	/// </summary>
	public static IEnumerator LoadFromJsonSplitFilesCoroutine( string a_RootFolder, bool mainThread ) {

		DebugTimeStamp("Now loading from JSON Split files from root folder [" + a_RootFolder + "]..." );
		SpiritAnimalsDatabaseData _Data = new SpiritAnimalsDatabaseData();

		// Load the Contents File
		string _SplitContentsJSON;
		if( mainThread && Application.isEditor && !Application.isPlaying ) {
			_SplitContentsJSON = EditorStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
		} else {
			_SplitContentsJSON = LocalStorage.ReadString( a_RootFolder + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME );
		}
		
		// Split it into the string lines
		IList<string> _DBFileNames = JsonHelper.Deserialize<IList<string>>( _SplitContentsJSON );
		List<string> _ItemsFileNames = new List<string>();
		for( int i=0; i<_DBFileNames.Count; i++ ) {
			if( _DBFileNames[i].Contains( "Database_items" ) ) {
				_ItemsFileNames.Add( _DBFileNames[i] );
			}
		}

		for( int i=0; i<_ItemsFileNames.Count; i++ ) {
			string _ItemsFileName = _ItemsFileNames[i];
			LoadSplitDatabaseFile<DatabaseItem> ( a_RootFolder, "items", _Data.m_ItemsDatabase, mainThread, _ItemsFileName );
			DebugTimeStamp("Finished loading file items " + i);
			// One frame's wait per item piece keeps each frame's work to a single file.
			yield return null;
		}
		
		LoadSplitDatabaseFile<DatabaseStatMod> ( a_RootFolder, "itemStatMods", _Data.m_ItemStatMods, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #2");
		
		LoadSplitDatabaseFile<DatabaseEnemySubSpecies> ( a_RootFolder, "enemySpecies", _Data.m_EnemySpeciesDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #3");
		
		LoadSplitDatabaseFile<DatabaseSkill> ( a_RootFolder, "skills", _Data.m_SkillsDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #4");
		
		LoadSplitDatabaseFile<DatabaseBehaviour> ( a_RootFolder, "behaviours", _Data.m_BehavioursDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #5");
		
		LoadSplitDatabaseFile<DatabaseConst> ( a_RootFolder, "constants", _Data.m_ConstantsDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #6");
		
		LoadSplitDatabaseFile<DatabaseLootTable> ( a_RootFolder, "lootTable", _Data.m_LootTableDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #7");
		
		LoadSplitDatabaseFile<Database2DAsset> ( a_RootFolder, "asset2D", _Data.m_2DAssetDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #8");
		
		LoadSplitDatabaseFile<Database3DAsset> ( a_RootFolder, "asset3D", _Data.m_3DAssetDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #9");
		
		LoadSplitDatabaseFile<DatabaseSoundAsset> ( a_RootFolder, "soundAssets", _Data.m_SoundAssetDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #10");
		
		LoadSplitDatabaseFile<DatabaseTextAsset> ( a_RootFolder, "textAssets", _Data.m_TextAssetDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #11");
		
		LoadSplitDatabaseFile<DatabaseMultiplayerEnemySpecies> ( a_RootFolder, "multiplayerEnemyWaves", _Data.m_MultiplayerEnemySpecies, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #12");
		
		LoadSplitDatabaseFile<DatabaseMultiplayerWaveComposition> ( a_RootFolder, "mpWaveComp", _Data.m_MultiplayerWaveCompositions, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #13");
		
		LoadSplitDatabaseFile<DatabaseQuest> ( a_RootFolder, "quests", _Data.m_QuestsDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #14");
		
		LoadSplitDatabaseFile<DatabaseQuestStep> ( a_RootFolder, "questSteps", _Data.m_QuestStepsDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #15");
		
		LoadSplitDatabaseFile<DatabaseQuestObjectiveCollect> ( a_RootFolder, "questObjectiveCollect", _Data.m_QuestObjectivesCollectDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #16");
		
		LoadSplitDatabaseFile<DatabaseQuestObjectiveDefeat> ( a_RootFolder, "questObjectiveDefeat", _Data.m_QuestObjectivesDefeatDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #17");
		
		LoadSplitDatabaseFile<DatabaseQuestObjectiveInteract> ( a_RootFolder, "questObjectiveInteract", _Data.m_QuestObjectivesInteractDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #18");
		
		LoadSplitDatabaseFile<DatabaseObjectiveDrivenEventTransition> ( a_RootFolder, "objectiveDrivenEventsTransition", _Data.m_ObjectiveDrivenEventTransitions, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #19");
		
		LoadSplitDatabaseFile<DatabaseRegion> ( a_RootFolder, "databaseRegions", _Data.m_Regions, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #20");
		
		LoadSplitDatabaseFile<DatabaseTileSet> ( a_RootFolder, "tileSets", _Data.m_TileSetsDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #21");
		
		LoadSplitDatabaseFile<DatabaseTile> ( a_RootFolder, "tiles", _Data.m_TilesDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #22");
		
		LoadSplitDatabaseFile<DatabaseAction> ( a_RootFolder, "actions", _Data.m_ActionsDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #23");
		
		LoadSplitDatabaseFile<DatabaseRoom> ( a_RootFolder, "rooms", _Data.m_RoomDatabase, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #24");
		
		LoadSplitDatabaseFile<DatabaseDifficultyCurve> ( a_RootFolder, "difficultyCurves", _Data.m_DifficultyCurves, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #25");
		
		LoadSplitDatabaseFile<DatabaseUnitSpawnWave> ( a_RootFolder, "spawnWaves", _Data.m_UnitSpawnWaves, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #26");
		
		LoadSplitDatabaseFile<DatabaseArmourType> ( a_RootFolder, "armourTypesBaseStats", _Data.m_ArmourTypes, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #27");
		
		LoadSplitDatabaseFile<DatabaseWeaponType> ( a_RootFolder, "weaponTypesBaseStats", _Data.m_WeaponTypes, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #28");
		
		LoadSplitDatabaseFile<DatabaseMedal> ( a_RootFolder, "medalsDB", _Data.m_MedalsDB, mainThread );
		yield return null;
		DebugTimeStamp("Finished loading file #29");
		
		DebugTimeStamp("Finished loading database files! Now doing sorting...");
		yield return null;
		yield return null;
		DebugTimeStamp("Finished sorting Database files! Now doing GC...");
		// The same forced collection as the synchronous loaders, after the last file.
		System.GC.Collect( System.GC.MaxGeneration, System.GCCollectionMode.Forced );
		DebugTimeStamp("Finished GC!");
		// The last value yielded is the loaded instance, so a caller must read it from the
		// enumerator's Current. Every earlier value is null.
		yield return _Data;
	}

	// returns true if the callback will be
	// called async when they become available
	// false if they are already loaded
	// if there are >=1 assets required and all are not loaded, we asynchronously
	// load them
	public static bool FireCallbackWhenAssetsAreAvailable( List<DatabaseBaseObject> a_Objects, Action<bool> a_Callback ) {

		// gather all the required asset bundles from the objects
		List<string> _RequiredAssetBundleTags = new List<string>();
		// Gathers the bundle tags each object reports as required.
		foreach( DatabaseBaseObject _Object in a_Objects ) {
			List<string> _RequiredTags = _Object.GetAllRequiredAssetBundleTags();
			foreach( string _Tag in _RequiredTags ) {
				// Tags are deduplicated with a linear Contains, so each bundle is requested once
				// however many objects need it.
				if( !_RequiredAssetBundleTags.Contains( _Tag ) ) {
					_RequiredAssetBundleTags.Add( _Tag );
				}
			}
		}

		return FireCallbackWhenAssetsAreAvailable( _RequiredAssetBundleTags, a_Callback );
	}

	public static bool FireCallbackWhenAssetsAreAvailable( List<string> a_AssetBundleTags, Action<bool> a_Callback ) {
		// The tags go to jalvibexAssetBundleManager as an array, and its answer is returned
		// unchanged.
		return jalvibexAssetBundleManager.m_Instance.LoadAssetBundlesForTags ( a_AssetBundleTags.ToArray(), a_Callback );
	}
}
