/*
 * Stores a medal record made of a tag, a name and a 2D asset name. The record is saved to and
 * loaded from string-keyed dictionaries, compared field by field and ordered by tag. Unlike the
 * item records, it keeps no resolved asset objects; the asset name stays a plain string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// DatabaseMedal
/// </summary>

[System.Serializable]
public class DatabaseMedal : DatabaseBaseObject
{
    // ============================================================================================================
    // |                                                                                                          |
    // | DatabaseMedal                                                                                            |
    // | Core Variables                                                                                           |
    // | Make sure you add new stuff in the required section, the copy constructor, save to dictionary, etc.      |
    // |                                                                                                          |
    // ============================================================================================================
    private string m_MedalTag                                   = string.Empty;
    private string m_MedalName                                  = string.Empty;
    /// <summary>
    /// Saved under the key "assetTag" and exposed through GetAssetTag and SetAssetName, so the key
    /// and accessor names differ from the field name.
    /// </summary>
    private string m_2DAssetName                                = string.Empty;

	// Constructors / Destructors
    // ==========================
    public DatabaseMedal() {}

    /// <summary>
    /// Copies all three medal fields after the base copy. A new field has to be added here, in both
    /// dictionary methods and in IsSameAs.
    /// </summary>
    public DatabaseMedal(DatabaseMedal other) : base(other)
    {
        this.m_MedalTag = other.m_MedalTag;
        this.m_MedalName = other.m_MedalName;
        this.m_2DAssetName = other.m_2DAssetName;
    }


	// Behavior
	// ========
	public override string ToString()
	{
		return "Medal - {Tag = " + this.m_MedalTag + "}";
	}


	// Public Methods
	// ==============


	/// <summary>
	/// Save To Dictionary must save a descendant of DatabaseBaseObject in a manner
	/// that is unique enough that the same data can be loaded back again via an api call
	/// of "LoadFromDictionary"
	/// </summary>
	public override Dictionary<string, object> SaveToDictionary()
	{
		// These keys must match the ones LoadFromDictionary reads.
		Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["medalTag"] = m_MedalTag;
        baseDict["medalName"] = m_MedalName;
        baseDict["assetTag"] = m_2DAssetName;

		return baseDict;
	}

    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            // Base fields load first. An exception skips the remaining reads and is logged as a
            // warning rather than propagating.
            base.LoadFromDictionary(jsonDict, mainThread);
            m_MedalTag = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "medalTag", string.Empty, true);
            m_MedalName = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "medalName", string.Empty, true);
            m_2DAssetName = DatabaseBaseObject.GetValueFromDict<string>(jsonDict, "assetTag", string.Empty, true);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + this.ToString() + "] with error:\n" + e.ToString());
        }
    }


	// Getters
	// =======
	public string GetMedalTag()
	{
		return this.m_MedalTag;
	}
	public string GetMedalName()
	{
		return this.m_MedalName;
	}
    public string GetAssetTag()
    {
        return this.m_2DAssetName;
    }


	// Setters
	// =======
	public void SetMedalTag( string a_Tag )
	{
		this.m_MedalTag = a_Tag;
	}
	public void SetMedalName( string a_Name )
	{
		this.m_MedalName = a_Name;
	}
    public void SetAssetName(string a_AssetTag)
    {
        this.m_2DAssetName = a_AssetTag;
    }
	/// <summary>
	/// Returns false for null or a non-medal argument. Otherwise it compares the three medal fields
	/// and then defers to the base class.
	/// </summary>
	public override bool IsSameAs(DatabaseBaseObject baseOther)
	{
		DatabaseMedal other = baseOther as DatabaseMedal;
		if(other == null)
			return false;

		if(this.m_MedalTag != other.m_MedalTag)
			return false;
		if(this.m_MedalName != other.m_MedalName)
			return false;
		if(this.m_2DAssetName != other.m_2DAssetName)
			return false;

		return base.IsSameAs(baseOther);
	}

	/// <summary>
    /// Compares medals by their tag.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        // Orders by medal tag. A null argument, or one that is not a medal, returns 1, placing
        // this medal after it.
        DatabaseMedal otherItem = (a_Other as DatabaseMedal);
        if (otherItem == null)
        {
            return 1;
        }
        return String.Compare(m_MedalTag, otherItem.m_MedalTag);
    }
}
