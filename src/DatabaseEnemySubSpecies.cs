/*
 * Holds one enemy species or subspecies record: names, translation tags, asset tags, level range,
 * boss type, base stats, stat multipliers, sound tags, behaviour overrides and child subspecies,
 * which form a tree through m_DerivedSubSpecies. SaveToDictionary and LoadFromDictionary move the
 * record, and recursively its children, to and from a string-keyed dictionary. The constructors
 * build a species from fixed default values or a subspecies by copying a parent. Stored tags stay
 * plain strings until FullyPopulateData looks them up in a SpiritAnimalsDatabaseData and fills the
 * asset and sound fields. GetAllRequiredAssetBundleTags reads those filled fields, so it gives a
 * full list only after FullyPopulateData has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A species and its subspecies share this one type and are told apart by m_isSpecies; CompareTo
/// orders records by subspecies name.
/// </summary>
public class DatabaseEnemySubSpecies : DatabaseBaseObject
{
	// Editing bools for GUI
	public bool m_editingOnHitSFX = false;
	public bool m_editingOnAttackSFX = false;
	public bool m_editingOnDefeatedSFX = false;
    public bool m_editingOtherSFX = false;
    /// <summary>
    /// Saved as its int value; loading turns zero or a negative number into BossTypes.UNIT.
    /// </summary>
    public BossTypes m_BossType;
    /// <summary>
    /// Resolved from m_2DAssetTag by FullyPopulateData; CopySpecies copies the reference, so a copy
    /// and its source point at the same asset object.
    /// </summary>
    public Database2DAsset m_2DAsset = null;
    /// <summary>
    /// Resolved from the first entry of m_3DAssetTags only; the other entries live in m_3DAssets.
    /// </summary>
    public Database3DAsset m_3DAsset = null;

    // New data
    public int m_LevelMinimum = -5;
    /// <summary>
    /// These field values apply only to the parameterless constructor; LoadFromDictionary uses 0
    /// for a missing level key, so a record saved without them loads as 0 to 0, not -5 to 50.
    /// </summary>
    public int m_LevelMaximum = 50;
    /// <summary>
    /// Built by FullyPopulateData with one entry per m_3DAssetTags entry, in the same order, and
    /// null where a tag did not resolve.
    /// </summary>
    private List<Database3DAsset> m_3DAssets = null;

    // Sounds
    public List<string> m_OnHitSoundTags = new List<string>();
    /// <summary>
    /// The tag lists are what gets saved, loaded and copied; the DatabaseSoundAsset lists below are
    /// built from them.
    /// </summary>
    public List<string> m_OnAttackSoundTags = new List<string>();
    public List<string> m_OnDefeatedSoundTags = new List<string>();
    public List<string> m_OtherSoundTags = new List<string>();
    /// <summary>
    /// Null until FullyPopulateData runs, which is why GetAllRequiredAssetBundleTags checks them
    /// for null; entries are null for tags that did not resolve.
    /// </summary>
    private List<DatabaseSoundAsset> m_OnHitSounds = null;
    private List<DatabaseSoundAsset> m_OnAttackSounds = null;
    private List<DatabaseSoundAsset> m_OnDefeatedSounds = null;
    private List<DatabaseSoundAsset> m_OtherSounds = null;

    /// <summary>
    /// Plain string lists that are saved, loaded and copied as they are; nothing in this class
    /// resolves them.
    /// </summary>
    public List<string> m_AssociatedRegions = new List<string>();
    public List<string> m_AssociatedTileSets = new List<string>();
    /// <summary>
    /// Reached through GetBehaviours and SetBehaviours; each override's sound tags feed into
    /// GetAllRequiredAssetBundleTags.
    /// </summary>
    private List<BehaviourOverrideClass> m_Behaviours = new List<BehaviourOverrideClass>();
    /// <summary>
    /// CopySpecies gives each copy its own CombatantStats through the copy constructor, so editing
    /// a subspecies' stats leaves the parent unchanged.
    /// </summary>
    public CombatantStats m_Stats = new CombatantStats();

	// Derived Subspecies!
	public List<DatabaseEnemySubSpecies> m_DerivedSubSpecies = new List<DatabaseEnemySubSpecies>();

	public string m_SpeciesName { get; set; }
	public string m_SubSpeciesName { get; set; }
	public string m_I18nTagSingular { get; set; }
	public string m_I18nTagPlural { get; set; }
	public string m_2DAssetTag { get; set; }
	/// <summary>
	/// Must not be null when CopySpecies or FullyPopulateData runs, since Clone and Length are
	/// called on it directly; CopySpecies clones the array, so a copy can change it without
	/// touching the parent.
	/// </summary>
	public string[] m_3DAssetTags { get; set; }
	public float m_HP_Multiplier { get; set; }
	public float m_RegenAmount_Multiplier { get; set; }
	public float m_CombatRegenAmount_Multiplier { get; set; }
	public float m_Damage_Multiplier { get; set; }
	public float m_Armour_Multiplier { get; set; }
	public bool m_isSpecies { get; set; }
	/// <summary>
	/// Only the bool constructor sets this; it is not saved, loaded or taken over by the copy
	/// constructor.
	/// </summary>
	public bool m_isCollapsed { get; set; }
	
	// ################################
	// ######   CONSTRUCTORS    #######
	// ################################

	public DatabaseEnemySubSpecies()
	{
	}

	/// <summary>
	/// The child subspecies are added as the same object references, so a change to a child shows
	/// in both trees, while names, tags, stats and lists come through CopySpecies as fresh copies.
	/// </summary>
	public DatabaseEnemySubSpecies(DatabaseEnemySubSpecies other) : base(other)
	{
		m_isSpecies	= other.m_isSpecies;
		for( int n = 0; n < other.m_DerivedSubSpecies.Count; n++ )
		{
			m_DerivedSubSpecies.Add( other.m_DerivedSubSpecies[n] );
		}
		CopySpecies( other );
	}

	/// <summary>
	/// A species starts from DefaultValues and never reads a_ParentSpecies, which may then be null;
	/// a subspecies copies a_ParentSpecies, which must not be null.
	/// </summary>
	public DatabaseEnemySubSpecies(bool a_isSpecies, DatabaseEnemySubSpecies a_ParentSpecies, bool a_isCollapsed = false)
	{
		m_isCollapsed		= a_isCollapsed;
		m_isSpecies			= a_isSpecies;
		// Replaces the list made by the field initializer, so a new record always starts with no
		// children.
		m_DerivedSubSpecies	= new List<DatabaseEnemySubSpecies>();
		if(m_isSpecies)
		{
			DefaultValues();
		}
		else
		{
			CopySpecies( a_ParentSpecies );
		}
	}

	/// <summary>
	/// Take a copy of the specified parent Species and use it as this subSpecies details
	/// </summary>
	private void CopySpecies(DatabaseEnemySubSpecies p)
	{
		// Strings and the 2D and 3D asset references are copied as references, while the tag
		// array, stats, every non-null list and each behaviour override get new instances.
		m_SpeciesName		= p.m_SpeciesName;
		m_SubSpeciesName	= p.m_SubSpeciesName;
		// Example: a parent with species name "Wolf" and an empty subspecies name gives this
		// record the subspecies name "Wolf"; a null name is not equal to string.Empty and stays
		// null.
		if( m_SubSpeciesName == string.Empty )
		{
			m_SubSpeciesName = m_SpeciesName;
		}
        m_I18nTagSingular = p.m_I18nTagSingular;
        m_I18nTagPlural = p.m_I18nTagPlural;
        m_2DAssetTag = p.m_2DAssetTag;
        
		m_3DAssetTags		= (string[])p.m_3DAssetTags.Clone();
        m_2DAsset = p.m_2DAsset;
        m_3DAsset = p.m_3DAsset;
        m_Stats				= new CombatantStats( p.m_Stats );
		m_HP_Multiplier		= p.m_HP_Multiplier;
		m_RegenAmount_Multiplier		= p.m_RegenAmount_Multiplier;
		m_CombatRegenAmount_Multiplier	= p.m_CombatRegenAmount_Multiplier;
		m_Damage_Multiplier				= p.m_Damage_Multiplier;
		m_Armour_Multiplier				= p.m_Armour_Multiplier;

        // Each list is copied only when the source list is non-null; otherwise this record keeps
        // the list it already had.
        if (p.m_OnHitSoundTags != null)
        {
            m_OnHitSoundTags = new List<string>(p.m_OnHitSoundTags);
        }
        if (p.m_OnAttackSoundTags != null)
        {
            m_OnAttackSoundTags = new List<string>(p.m_OnAttackSoundTags);
        }
        if (p.m_OnDefeatedSoundTags != null)
        {
            m_OnDefeatedSoundTags = new List<string>(p.m_OnDefeatedSoundTags);
        }
        if (p.m_OtherSoundTags != null)
        {
            m_OtherSoundTags = new List<string>(p.m_OtherSoundTags);
        }

        if (p.m_Behaviours != null)
        {
            // Each override is copied through its own copy constructor rather than shared with the
            // parent.
            m_Behaviours = new List<BehaviourOverrideClass>();
            for (int i = 0; i < p.m_Behaviours.Count; i++)
            {
                m_Behaviours.Add(new BehaviourOverrideClass(p.m_Behaviours[i]));
            }
        }
        if (p.m_AssociatedRegions != null)
        {
            m_AssociatedRegions = new List<string>(p.m_AssociatedRegions);
        }
        if(p.m_AssociatedTileSets != null)
        {
            m_AssociatedTileSets = new List<string>(p.m_AssociatedTileSets);
        }
	}

    /// <summary>
    /// Set all the default values in here
    /// </summary>
    private void DefaultValues()
	{
		// Gives a new species a complete starting record: empty names and translation tags, fixed
		// asset tags, fixed base stats, every multiplier at 2 and empty lists.
		m_SpeciesName		= string.Empty;
		m_SubSpeciesName	= string.Empty;

        m_I18nTagSingular = string.Empty;
        m_I18nTagPlural = string.Empty;
        m_2DAssetTag = "WOLF_TEMP";
        // Five identical tags, so FullyPopulateData resolves the same 3D asset into all five slots
        // of m_3DAssets.
        m_3DAssetTags = new string[] { "WOLF_VERY_EASY", "WOLF_VERY_EASY", "WOLF_VERY_EASY", "WOLF_VERY_EASY", "WOLF_VERY_EASY" };

        m_Stats = new CombatantStats();
        m_Stats.m_Health		= 45f;
		m_Stats.m_RegenAmount	= 1f;
		m_Stats.m_RegenDelay 	= 5f;
		m_Stats.m_CombatRegenAmount	= 2f;
		m_Stats.m_CombatRegenDelay	= 7f;
		m_Stats.m_Damage			= 10f;
		m_Stats.m_Armour			= 10f;
		m_Stats.m_MoveSpeed			= 2f;
		m_Stats.m_AttackSpeed		= 2f;
		// All five multipliers start at 2 and are stored beside the base stats; nothing in this
		// class applies them to the stats.
		m_HP_Multiplier				= 2f;
		m_RegenAmount_Multiplier	= 2f;
		m_CombatRegenAmount_Multiplier	= 2f;
		m_Damage_Multiplier				= 2f;
		m_Armour_Multiplier				= 2f;

        m_OnHitSoundTags = new List<string>();
        m_OnAttackSoundTags = new List<string>();
        m_OnDefeatedSoundTags = new List<string>();
        m_OtherSoundTags = new List<string>();
        m_Behaviours = new List<BehaviourOverrideClass>();
        m_AssociatedRegions = new List<string>();
        m_AssociatedTileSets = new List<string>();
	}

    /// <summary>
    /// Returns the live list, so a caller that adds or removes entries changes this record
    /// directly.
    /// </summary>
    public List<BehaviourOverrideClass> GetBehaviours()
    {
        return m_Behaviours;
    }

    /// <summary>
    /// Stores the given list itself, not a copy, so the caller and this record then share it.
    /// </summary>
    public void SetBehaviours(List<BehaviourOverrideClass> a_Behaviours)
    {
        m_Behaviours = a_Behaviours;
    }

    /// <summary>
    /// Stores the chosen translation tag, which GetSingularName then prefers over the raw
    /// subspecies name.
    /// </summary>
    public void OnSingularTagSelected(string newTag, object a_Reference)
    {
        m_I18nTagSingular = newTag;
    }

    public void OnPluralTagSelected(string newTag, object a_Reference)
    {
        m_I18nTagPlural = newTag;
    }

    /// <summary>
    /// Example: with m_I18nTagSingular empty and m_SubSpeciesName "Grey", the raw name "Grey" comes
    /// back untranslated.
    /// </summary>
    public string GetSingularName()
    {        
        if (!string.IsNullOrEmpty(m_I18nTagSingular))
        {
            return I18nManager.GetTranslatedString(m_I18nTagSingular, TextCase.None);
        }
        else
        {
            return m_SubSpeciesName;
        }
    }

    /// <summary>
    /// Prefers the plural translation tag; otherwise Helper.GetPluralString is applied to
    /// GetSingularName's result, which may itself already be translated.
    /// </summary>
    public string GetPluralName()
    {        
        if (!string.IsNullOrEmpty(m_I18nTagPlural))
        {
            return I18nManager.GetTranslatedString(m_I18nTagPlural, TextCase.None);
        }
        else
        {
            return Helper.GetPluralString(GetSingularName());
        }
    }

	/// <summary>
	/// Save all the data for this Enemy.
	/// Mainly, this means...
	/// 	- isSpecies
	/// 	- speciesName
	/// 	- subSpeciesName
	/// 	- asset2DTag
	/// 	- asset3DTags
	/// 	- HP_Multiplier
	/// 	- RegenAmount_Multiplier
	/// 	- CombatRegenAmount_Multiplier
	/// 	- Damage_Multiplier
	/// 	- Armour_Multiplier
	/// 	- Stats (health, regenAmount, regenDelay, combatRegenAmount, combatRegenDelay, damage, armour, moveSpeed, attackSpeed)
	/// </summary>
	public override Dictionary<string, object> SaveToDictionary()
	{
		// Starts from the base class's dictionary and adds this record's keys, which are the same
		// keys LoadFromDictionary reads; the tag lists and the 3D tag array go in by reference,
		// not as copies.
		Dictionary<string, object> returnDict = base.SaveToDictionary();
		
		// Specifics
		returnDict["isSpecies"]					= m_isSpecies;
		returnDict["speciesName"]				= m_SpeciesName;
		returnDict["subSpeciesName"]			= m_SubSpeciesName;
        returnDict["levelMinimum"]              = m_LevelMinimum;
        returnDict["levelMaximum"]              = m_LevelMaximum;
        // Stored as an int; on load zero or a negative value becomes BossTypes.UNIT again.
        returnDict["bossType"]                  = (int)m_BossType;
        returnDict["asset2DTag"]                = m_2DAssetTag;	        
        returnDict["asset3DTags"]               = m_3DAssetTags;

        returnDict["HPMultiplier"]              = m_HP_Multiplier;
		returnDict["RegenMultiplier"]           = m_RegenAmount_Multiplier;
		returnDict["CombatRegenMultiplier"]     = m_CombatRegenAmount_Multiplier;
		returnDict["DamageMultiplier"]          = m_Damage_Multiplier;
		returnDict["ArmourMultiplier"]          = m_Armour_Multiplier;		
		// Nested dictionary produced by CombatantStats itself.
		returnDict["baseStats"]                 = m_Stats.SaveToDictionary();
        returnDict["i18nTagSingular"]           = m_I18nTagSingular;
        returnDict["i18nTagPlural"]             = m_I18nTagPlural;

        returnDict["onAttackSoundTags"]         = m_OnAttackSoundTags;
        returnDict["onHitSoundTags"]            = m_OnHitSoundTags;
        returnDict["onDefeatedSoundTags"]       = m_OnDefeatedSoundTags;
        returnDict["otherSoundTags"]            = m_OtherSoundTags;

        // Array of Behaviour Overrides
        Dictionary<string, object>[] behaviours = new Dictionary<string, object>[m_Behaviours.Count];
        // Behaviours become an array of dictionaries, one per override, in list order.
        for (int i = 0; i < m_Behaviours.Count; i++)
        {
            behaviours[i] = m_Behaviours[i].SaveToDictionary();
        }
        returnDict["behaviours"] = behaviours;

        returnDict["associatedRegions"] = m_AssociatedRegions;
        returnDict["associatedTileSets"] = m_AssociatedTileSets;


		// Array of derived species
		Dictionary<string, object>[] arrDerived = new Dictionary<string, object>[	m_DerivedSubSpecies.Count ];
		// Recurses into each child, so the whole subspecies tree below this record ends up nested
		// in the result.
		for( int n = 0; n < m_DerivedSubSpecies.Count; n++ )
		{
			arrDerived[n] = m_DerivedSubSpecies[n].SaveToDictionary();
		}
		returnDict["derivedSubSpecies"] = arrDerived;
					
		// Done!
		return returnDict;
	}

    /// <summary>
    /// All steps run inside one try block: if any step throws, fields read before it keep their new
    /// values, the rest keep what they had, and only a warning is logged.
    /// </summary>
    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);
            m_isSpecies = GetValueFromDict<bool>(jsonDict, "isSpecies", false, true);
            m_SpeciesName = GetValueFromDict<string>(jsonDict, "speciesName", string.Empty, true);
            m_SubSpeciesName = GetValueFromDict<string>(jsonDict, "subSpeciesName", string.Empty, true);

            // A missing level key loads as 0, not as the field defaults of -5 and 50.
            m_LevelMinimum = GetValueFromDict<int>(jsonDict, "levelMinimum", 0, true);
            m_LevelMaximum = GetValueFromDict<int>(jsonDict, "levelMaximum", 0, true);

            // Example: a stored 0 or -2 becomes BossTypes.UNIT; a stored 3 is cast as it is to
            // (BossTypes)3.
            int bossType = GetValueFromDict<int>(jsonDict, "bossType", 0, true);
            if (bossType <= 0)
            {
                m_BossType = BossTypes.UNIT;
            }
            else
            {
                m_BossType = (BossTypes)bossType;
            }
            m_2DAssetTag = GetValueFromDict<string>(jsonDict, "asset2DTag", string.Empty, true);            
            m_3DAssetTags = GetValueFromDict<string[]>(jsonDict, "asset3DTags", new string[0], false);
			m_HP_Multiplier					= GetFloatValueFromDict( jsonDict, "HPMultiplier", 0f, true);
			m_RegenAmount_Multiplier		= GetFloatValueFromDict( jsonDict, "RegenMultiplier", 0f, true);
			m_CombatRegenAmount_Multiplier	= GetFloatValueFromDict( jsonDict, "CombatRegenMultiplier", 0f, true);
			m_Damage_Multiplier				= GetFloatValueFromDict( jsonDict, "DamageMultiplier", 0f, true);
			m_Armour_Multiplier				= GetFloatValueFromDict( jsonDict, "ArmourMultiplier", 0f, true);

            // When baseStats is missing the current m_Stats is kept; when present a fresh
            // CombatantStats replaces it.
            Dictionary<string, object> baseStats = GetValueFromDict<Dictionary<string, object>>(jsonDict, "baseStats", null, true);
            if (baseStats != null)
            {
                m_Stats = new CombatantStats();
                m_Stats.LoadFromDictionary(baseStats);
            }
            m_I18nTagSingular = GetValueFromDict<string>(jsonDict, "i18nTagSingular", string.Empty, true);
            m_I18nTagPlural = GetValueFromDict<string>(jsonDict, "i18nTagPlural", string.Empty, true);

            // For each tag list, a non-null array clears the existing list and refills it, so
            // loading replaces rather than appends; a null array leaves the list untouched.
            string[] onHitSoundTags = GetValueFromDict<string[]>(jsonDict, "onHitSoundTags", new string[0], false);
            if (onHitSoundTags != null)
            {
                m_OnHitSoundTags.Clear();
                for (int i = 0; i < onHitSoundTags.Length; i++)
                {
                    m_OnHitSoundTags.Add(onHitSoundTags[i]);
                }
            }

            string[] onAttackSoundTags = GetValueFromDict<string[]>(jsonDict, "onAttackSoundTags", new string[0], false);
            if (onAttackSoundTags != null)
            {
                m_OnAttackSoundTags.Clear();
                for (int i = 0; i < onAttackSoundTags.Length; i++)
                {
                    m_OnAttackSoundTags.Add(onAttackSoundTags[i]);
                }
            }

            string[] onDefeatedSoundTags = GetValueFromDict<string[]>(jsonDict, "onDefeatedSoundTags", new string[0], false);
            if (onDefeatedSoundTags != null)
            {
                m_OnDefeatedSoundTags.Clear();
                for (int i = 0; i < onDefeatedSoundTags.Length; i++)
                {
                    m_OnDefeatedSoundTags.Add(onDefeatedSoundTags[i]);
                }
            }

            string[] otherSoundTags = GetValueFromDict<string[]>(jsonDict, "otherSoundTags", new string[0], false);
            if (otherSoundTags != null)
            {
                m_OtherSoundTags.Clear();
                for (int i = 0; i < otherSoundTags.Length; i++)
                {
                    m_OtherSoundTags.Add(otherSoundTags[i]);
                }
            }

            // Overrides are appended to m_Behaviours without clearing it, so loading twice into
            // the same object keeps both sets.
            if (jsonDict.ContainsKey("behaviours"))
            {
                // Behaviour Overrides
                object[] subDict = GetValueFromDict<object[]>(jsonDict, "behaviours", new object[0], false);
                // The foreach casts each element to a dictionary; an element of another type
                // throws, which the catch below turns into a warning and which ends the load at
                // this point.
                foreach (Dictionary<string, object> data in subDict)
                {
                    BehaviourOverrideClass behaviourOverride = new BehaviourOverrideClass();
                    behaviourOverride.LoadFromDictionary(data);
                    m_Behaviours.Add(behaviourOverride);
                }
            }

            string[] associatedRegions = GetValueFromDict<string[]>(jsonDict, "associatedRegions", new string[0], false);
            if (associatedRegions != null)
            {
                m_AssociatedRegions.Clear();
                for (int i = 0; i < associatedRegions.Length; i++)
                {
                    m_AssociatedRegions.Add(associatedRegions[i]);
                }
            }

            string[] associatedTileSets = GetValueFromDict<string[]>(jsonDict, "associatedTileSets", new string[0], false);
            if (associatedTileSets != null)
            {
                m_AssociatedTileSets.Clear();
                for (int i = 0; i < associatedTileSets.Length; i++)
                {
                    m_AssociatedTileSets.Add(associatedTileSets[i]);
                }
            }

            // Derived subspecies is an array of dictionaries
            if (jsonDict.ContainsKey("derivedSubSpecies"))	
			{
				// Children are appended after any existing ones, each loaded recursively with the
				// same mainThread flag.
				object[] subDict = GetValueFromDict<object[]>( jsonDict, "derivedSubSpecies", new object[0], false );
				foreach( Dictionary<string, object> data in subDict )
				{
                    // Uses the parameterless constructor, so a child's fields come only from field
                    // defaults and its own dictionary, never from this parent.
                    DatabaseEnemySubSpecies deriv = new DatabaseEnemySubSpecies();
					deriv.LoadFromDictionary( data, mainThread );
					m_DerivedSubSpecies.Add ( deriv );
				}
			}			
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e.ToString());
        }
    }

    /// <summary>
    /// Reads only fields filled by FullyPopulateData; if called before it, both asset checks log
    /// errors and all sound lists are skipped. Tags are added without removing duplicates, so two
    /// sounds from one bundle add that bundle's tag twice. Only m_3DAsset counts here, not the
    /// other entries of m_3DAssets.
    /// </summary>
    public override List<string> GetAllRequiredAssetBundleTags()
    {
        List<string> requiredAssetBundleTags = base.GetAllRequiredAssetBundleTags();

        // 2D assetBundle
        if (m_2DAsset != null)
        {
            requiredAssetBundleTags.Add(m_2DAsset.GetBelongsToAssetBundleTag());
        }
        else
        {
            // Logs an error and carries on, so the returned list simply lacks that bundle's tag.
            Debug.LogError("Enemy does not have a populated 2D asset! Cant get asset bundle tag!");
        }

        if (m_3DAsset != null)
        {
            requiredAssetBundleTags.Add(m_3DAsset.GetBelongsToAssetBundleTag());
        }
        else
        {
            Debug.LogError("Enemy does not have a populated 3D asset! Cant get asset bundle tag!");
        }

        // Sounds
        if (m_OnHitSounds != null)
        {
            // Null entries, left by FullyPopulateData where a tag did not resolve, are skipped.
            foreach (DatabaseSoundAsset soundAsset in m_OnHitSounds)
            {
                if (soundAsset != null)
                {
                    requiredAssetBundleTags.Add(soundAsset.GetBelongsToAssetBundleTag());                    
                }
            }
        }

        if (m_OnAttackSounds != null)
        {
            foreach (DatabaseSoundAsset soundAsset in m_OnAttackSounds)
            {
                if (soundAsset != null)
                {
                    requiredAssetBundleTags.Add(soundAsset.GetBelongsToAssetBundleTag());                    
                }
            }
        }

        if (m_OnDefeatedSounds != null)
        {
            foreach (DatabaseSoundAsset soundAsset in m_OnDefeatedSounds)
            {
                if (soundAsset != null)
                {
                    requiredAssetBundleTags.Add(soundAsset.GetBelongsToAssetBundleTag());                    
                }
            }
        }

        if (m_OtherSounds != null)
        {
            foreach (DatabaseSoundAsset soundAsset in m_OtherSounds)
            {
                if (soundAsset != null)
                {
                    requiredAssetBundleTags.Add(soundAsset.GetBelongsToAssetBundleTag());                    
                }
            }
        }

        // Behaviour Overrides
        foreach (BehaviourOverrideClass behaviour in m_Behaviours)
        {
            List<string> tags = behaviour.GetAllSoundTagsInUse();
            foreach (string tag in tags)
            {
                // Behaviour sound tags are resolved here through the static database rather than
                // in FullyPopulateData; when that database is null or a tag is unknown, the tag
                // adds nothing.
                if (DatabaseManagerSpiritAnimals.m_DatabaseData != null)
                {
                    DatabaseSoundAsset item = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(tag);
                    if (item != null)
                    {
                        requiredAssetBundleTags.Add(item.GetBelongsToAssetBundleTag());
                    }
                }
            }
        }
        return requiredAssetBundleTags;
    }

    /// <summary>
    /// Turns stored tags into database objects and populates each one found. Every list is rebuilt
    /// from scratch, so a second call refreshes rather than appends. Tags that are not found leave
    /// null entries, keeping each list index-aligned with its tag list.
    /// </summary>
    public override void FullyPopulateData(SpiritAnimalsDatabaseData a_Database)
    {
        // Populate base data
        base.FullyPopulateData(a_Database);

        m_2DAsset = a_Database.GetDatabase2DAsset(m_2DAssetTag);
        if (m_2DAsset != null)
        {
            m_2DAsset.FullyPopulateData(a_Database);
        }

        // Only the first tag fills m_3DAsset, and an empty m_3DAssetTags leaves it null.
        // Loading defaults it to an empty array when "asset3DTags" is absent.
        m_3DAsset = m_3DAssetTags.Length > 0 ? a_Database.GetDatabase3DAsset(m_3DAssetTags[0]) : null;
        if (m_3DAsset != null)
        {
            m_3DAsset.FullyPopulateData(a_Database);
        }
        // The first tag is looked up again in the loop below, so FullyPopulateData runs twice on
        // that asset.
        m_3DAssets = new List<Database3DAsset>();
        // Example: tags {A, missing, A} give m_3DAssets {asset A, null, asset A}.
        foreach (string tag in m_3DAssetTags)
        {
            Database3DAsset item = a_Database.GetDatabase3DAsset(tag);
            if (item != null)
            {
                item.FullyPopulateData(a_Database);
            }
            m_3DAssets.Add(item);
        }

        // Populate all the sound data
        m_OnAttackSounds = new List<DatabaseSoundAsset>();
        // Each sound category follows the same pattern: one entry per tag, in tag order, with null
        // for tags not found.
        foreach (string tag in m_OnAttackSoundTags)
        {
            DatabaseSoundAsset item = a_Database.GetDatabaseSoundAsset(tag);
            if (item != null)
            {
                item.FullyPopulateData(a_Database);
            }
            m_OnAttackSounds.Add(item);
        }
        m_OnDefeatedSounds = new List<DatabaseSoundAsset>();
        foreach (string tag in m_OnDefeatedSoundTags)
        {
            DatabaseSoundAsset item = a_Database.GetDatabaseSoundAsset(tag);
            if (item != null)
            {
                item.FullyPopulateData(a_Database);
            }
            m_OnDefeatedSounds.Add(item);
        }
        m_OnHitSounds = new List<DatabaseSoundAsset>();
        foreach (string tag in m_OnHitSoundTags)
        {
            DatabaseSoundAsset item = a_Database.GetDatabaseSoundAsset(tag);
            if (item != null)
            {
                item.FullyPopulateData(a_Database);
            }
            m_OnHitSounds.Add(item);
        }
        m_OtherSounds = new List<DatabaseSoundAsset>();
        foreach (string tag in m_OtherSoundTags)
        {
            DatabaseSoundAsset item = a_Database.GetDatabaseSoundAsset(tag);
            if (item != null)
            {
                item.FullyPopulateData(a_Database);
            }
            m_OtherSounds.Add(item);
        }
    }

    /// <summary>
    /// Any object that is not a DatabaseEnemySubSpecies, null included, returns 1, so this record
    /// sorts after it; otherwise string.Compare orders the subspecies names culture-sensitively,
    /// with a null name before any string.
    /// </summary>
    public override int CompareTo(object a_Other)
	{
		DatabaseEnemySubSpecies other = a_Other as DatabaseEnemySubSpecies;
		if (other == null) return 1;
		return string.Compare(this.m_SubSpeciesName, other.m_SubSpeciesName);
	}

}
