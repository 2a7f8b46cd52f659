/*
 * Holds one stat modifier record: a tag, an id, a stat type stored as an integer, whether it
 * multiplies or adds, and an intensity. The dictionary save and load use matching keys layered
 * over the base class's data. ToStatModifier turns the record into a StatModifier, casting the
 * integer type to Stats, and records sort by tag.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

[System.Serializable]
public class DatabaseStatMod : DatabaseBaseObject
{
	// The tag for this stat mod
	private string m_StatTag = string.Empty;
	
	// The id name of this mod
    private string m_StatId = string.Empty;

    // The stat that this stat modifier effects
    private int m_StatType = 0;

    // Whether this is a multiplier (other wise it's additive)
    private bool m_IsMultiplier = false;

    // The intensity of the mod
    private float m_StatIntensity = 0.0f;

   	public DatabaseStatMod()
	{
	}
	
	/// <summary>
	/// Copies each field after the base copy; all of them are strings or value types, so the copy
	/// shares no mutable state.
	/// </summary>
	public DatabaseStatMod( DatabaseStatMod other ) : base( other )
	{
		m_StatTag = other.m_StatTag;
		m_StatId = other.m_StatId;
        m_StatType = other.m_StatType;
        m_IsMultiplier = other.m_IsMultiplier;
        m_StatIntensity = other.m_StatIntensity;
	}

	public override string ToString()
	{
        return "StatMod - {Tag = " + m_StatTag + ", ID = " + m_StatId + ", isMultiplier = " + m_IsMultiplier + ", StatIntensity" + m_StatIntensity + "}";
	}
	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary< string, object > dict = base.SaveToDictionary();
		dict[ "statTag" ] = m_StatTag;
		dict[ "statId" ] = m_StatId;
		// The stat type is already an integer, so it is stored and read back without conversion.
		dict[ "statType" ] = m_StatType;
		dict[ "isMultiplier" ] = m_IsMultiplier;
		dict[ "statIntensity" ] = m_StatIntensity;
		return dict;
	}

	public override void LoadFromDictionary( Dictionary< string, object > jsonDict, bool mainThread )
	{
		try 
		{
			// One try block covers every read. A throw part-way leaves the earlier fields updated
			// and the later ones untouched, and the warning logs that state.
			base.LoadFromDictionary( jsonDict, mainThread );
            m_StatTag = GetValueFromDict<string>(jsonDict, "statTag", string.Empty, true);
            m_StatId = GetValueFromDict<string>(jsonDict, "statId", string.Empty, true);
            m_StatType = GetValueFromDict<int>(jsonDict, "statType", 0, true);
            m_IsMultiplier = GetValueFromDict<bool>(jsonDict, "isMultiplier", false, true);
            m_StatIntensity = GetFloatValueFromDict(jsonDict, "statIntensity", 0.0f, true);
		}
		catch ( Exception e )
		{
			Debug.LogWarning( "Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e );
		}
	}

	//  Getters
    
	public string GetStatTag()
	{
		return m_StatTag;
	}
	
	public string GetStatID()
	{
		return m_StatId;
	}

    public int GetStatType()
    {
        return m_StatType;
    }

    public bool GetIsMultiplier()
    {
        return m_IsMultiplier;
    }

    public float GetStatIntensity()
    {
        return m_StatIntensity;
    }

    //  Setters

	public void SetStatTag( string a_StatTag )
	{
		m_StatTag = a_StatTag;
	}

    public void SetStatID( string a_StatId )
    {
        m_StatId = a_StatId;
    }

    public void SetStatType( int a_StatType )
    {
        m_StatType = a_StatType;
    }

    public void SetIsMultiplier(bool a_IsMultiplier)
    {
        m_IsMultiplier = a_IsMultiplier;
    }

    public void SetStatIntensity(float a_StatIntensity)
    {
        m_StatIntensity = a_StatIntensity;
    }

    public StatModifier ToStatModifier()
    {
        // The cast to Stats does not check that the integer names a defined member, so any stored
        // value passes through unchanged.
        return new StatModifier() { m_StatID = m_StatId, m_StatType = (Stats)m_StatType, m_IsMultiplier = m_IsMultiplier, m_Intensity = m_StatIntensity };
    }

    public override int CompareTo(object a_Other)
    {
        DatabaseStatMod other = a_Other as DatabaseStatMod;

        // Null or a different type gives 1; otherwise records are ordered by string.Compare of
        // their stat tags.
        if ( other == null )
        {
            return 1;
        }

        return string.Compare( m_StatTag, other.m_StatTag );
    }
}
