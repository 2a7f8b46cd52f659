/*
 * Holds a region's tag and carries it through copy, save and load under "regionTag", equality and
 * sort order, on top of the base class behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DatabaseRegion : DatabaseBaseObject
{
    private string m_RegionTag = string.Empty;



    public DatabaseRegion()
    {
    }


    public DatabaseRegion(DatabaseRegion other) : base(other)
    {
        m_RegionTag = other.m_RegionTag;
    }

	public string GetRegionTag()
    {
		return m_RegionTag;
	}

	public void SetRegionTag(string a_RegionTag)
    {
		m_RegionTag = a_RegionTag;
	}

    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseRegion other = baseOther as DatabaseRegion;
        if (other == null)
        {
            return false;
        }

        // The tag is compared first, so base.IsSameAs runs only when the tags match.
        if (m_RegionTag != other.m_RegionTag)
        {
            return false;
        }

        return base.IsSameAs(baseOther);
    }


    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary<string, object> baseDict = base.SaveToDictionary();

        baseDict["regionTag"] = m_RegionTag;

        return baseDict;
    }


    public override void LoadFromDictionary(Dictionary<string, object> jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);

            m_RegionTag = GetValueFromDict<string>(jsonDict, "regionTag", string.Empty, true);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [ " + this.ToString() + " ] with error:\n" + e.ToString());
        }
    }

    
    /// <summary>
    /// Also supplies the text that names this object in LoadFromDictionary's warning; the tag shown
    /// there is whatever was set before the failure.
    /// </summary>
    public override string ToString()
    {
        return "Region - { Tag = " + m_RegionTag + "}";
    }


    /// <summary>
    /// Other types and null return 1; regions otherwise sort by string.Compare on their tags, so
    /// differing base data does not affect order.
    /// </summary>
    public override int CompareTo(object a_Other)
    {
        DatabaseRegion otherSelf = a_Other as DatabaseRegion;

        if (otherSelf == null)
        {
            return 1;
        }

        return string.Compare(m_RegionTag, otherSelf.m_RegionTag);
    }
}
