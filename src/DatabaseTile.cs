/*
 * Holds one dungeon tile entry: its tag, structure type, left and right piece flags, whether it is
 * required, the scene it uses and its region tag. The fields round-trip through the dictionary
 * save and load under matching keys, with the structure type and required flag converted as
 * needed. TileTypeInt and RequiredPieceInt expose two fields as integers. Tiles compare field by
 * field in IsSameAs and sort by tile tag in CompareTo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DungeonCrawler;

[System.Serializable]
public class DatabaseTile : DatabaseBaseObject 
{
	// Stored Data for the map
    private string m_TileTag = string.Empty;
    
    private DungeonStructure m_TileType;
    
    private bool m_IsLeftPiece;
    
    private bool m_IsRightPiece;
    
    // For required tiles we'll forcibly build a path to the next structure if one
    // doesn't exist in the level already
    private bool m_RequiredPiece = true;

    // For tiling layer
    private string m_SceneName = string.Empty;

    private string m_RegionTag = string.Empty;

    public DatabaseTile()
	{
	}
	
	/// <summary>
	/// Copies every field after the base copy; they are strings, flags and an enum, so the copy is
	/// independent of the source.
	/// </summary>
	public DatabaseTile( DatabaseTile other ) : base( other )
    {
        m_TileTag = other.m_TileTag;
        m_TileType = other.m_TileType;
        m_IsLeftPiece = other.m_IsLeftPiece;
        m_IsRightPiece = other.m_IsRightPiece;
        m_RequiredPiece = other.m_RequiredPiece;
        m_SceneName = other.m_SceneName;
        m_RegionTag = other.m_RegionTag;
    }
	
	public override bool IsSameAs( DatabaseBaseObject baseOther )
	{
        DatabaseTile other = baseOther as DatabaseTile;
		if ( other == null )
		{
			return false;
		}
		
		// Each field is checked in turn and the first difference returns false; the base
		// comparison runs only when all tile fields match.
		if ( m_TileTag != other.m_TileTag )
		{
			return false;
		}
		
        if ( m_TileType != other.m_TileType )
        {
            return false;
        }

        if ( m_IsLeftPiece != other.m_IsLeftPiece )
        {
            return false;
        }

        if ( m_IsRightPiece != other.m_IsRightPiece )
        {
            return false;
        }

        if ( m_RequiredPiece != other.m_RequiredPiece )
        {
            return false;
        }

        if ( m_SceneName != other.m_SceneName )
        {
            return false;
        }

        if ( m_RegionTag != other.m_RegionTag )
        {
            return false;
        }

        return base.IsSameAs( baseOther );
	}
    
    /// <summary>
    /// Reads and writes the structure type as its integer value. The setter casts without a range
    /// check, so any integer is stored.
    /// </summary>
    public int TileTypeInt
    {
        get
        {
            return (int)m_TileType;
        }
        set
        {
            m_TileType = (DungeonStructure)value;
        }
    }

    public int RequiredPieceInt
    {
        get
        {
            // Maps true to 1 and false to 0.
            return m_RequiredPiece ? 1 : 0;
        }
        set
        {
            // Only 0 gives false; any other value, such as 2 or -1, gives true.
            if (value == 0)
            {
                m_RequiredPiece = false;
            }
            else
            {
                m_RequiredPiece = true;
            }
        }
    }
	public override string ToString()
	{
        return "Tile - {Tag = " + m_TileTag + ", Tile Type = " + m_TileType + ", Is Left Piece = " + m_IsLeftPiece + ", Required Piece = " + m_RequiredPiece + ", Scene Name = " + m_SceneName + "}";
	}
	
	public override Dictionary<string, object> SaveToDictionary()
	{
		Dictionary< string, object > dict = base.SaveToDictionary();
        dict[ "tileTag" ] = m_TileTag;
        // Stored as an integer so that LoadFromDictionary can cast it back to DungeonStructure.
        dict[ "tileType" ] = (int)m_TileType;
        dict[ "leftPiece" ] = m_IsLeftPiece;
        dict[ "rightPiece" ] = m_IsRightPiece;
        dict[ "requiredPiece" ] = m_RequiredPiece;
        dict[ "sceneName" ] = m_SceneName;
        dict[ "regionTag" ] = m_RegionTag;
        return dict;
	}

	public override void LoadFromDictionary( Dictionary< string, object > jsonDict, bool mainThread )
	{
		try 
		{
			// All reads share one try block. A throw part-way keeps the earlier fields updated,
			// leaves the later ones as they were, and logs that partial state.
			base.LoadFromDictionary( jsonDict, mainThread );
            m_TileTag = GetValueFromDict<string>(jsonDict, "tileTag", string.Empty, true);
            m_TileType = (DungeonStructure)GetValueFromDict<int>(jsonDict, "tileType", 0, true);
            m_IsLeftPiece = GetValueFromDict<bool>(jsonDict, "leftPiece", false, true);
            m_IsRightPiece = GetValueFromDict<bool>(jsonDict, "rightPiece", false, true);
            // The fallback passed here is false, while a newly constructed tile starts with
            // m_RequiredPiece set to true.
            m_RequiredPiece = GetValueFromDict<bool>(jsonDict, "requiredPiece", false, true);
            m_SceneName = GetValueFromDict<string>(jsonDict, "sceneName", string.Empty, true);
            m_RegionTag = GetValueFromDict<string>(jsonDict, "regionTag", string.Empty, true);
		}
		catch ( Exception e )
		{
			Debug.LogWarning( "Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e );
		}
	}

    //  Getters
    
	public string GetTileTag()
	{
		return m_TileTag;
	}

    public DungeonStructure GetTileType()
    {
        return m_TileType;
    }

    public bool GetIsLeftPiece()
    {
        return m_IsLeftPiece;
    }

    public bool GetIsRightPiece()
    {
        return m_IsRightPiece;
    }

    public bool GetRequiredPiece()
    {
        return m_RequiredPiece;
    }

    public string GetSceneName()
    {
        return m_SceneName;
    }

    public string GetRegionTag()
    {
        return m_RegionTag;
    }

    //  Setters

	public void SetTileTag( string a_Tag )
	{
		m_TileTag = a_Tag;
	}

    public void SetTileType( DungeonStructure a_TileType )
    {
        m_TileType = a_TileType;
    }

    public void SetIsLeftPiece(bool a_IsLeftPiece)
    {
        m_IsLeftPiece = a_IsLeftPiece;
    }

    public void SetIsRightPiece(bool a_IsRightPiece)
    {
        m_IsRightPiece = a_IsRightPiece;
    }

    public void SetRequiredPiece(bool a_RequiredPiece)
    {
        m_RequiredPiece = a_RequiredPiece;
    }

    public void SetSceneName(string a_SceneName)
    {
        m_SceneName = a_SceneName;
    }

    public void SetRegionTag( string a_RegionTag )
    {
        m_RegionTag = a_RegionTag;
    }

    public override int CompareTo(object a_Other)
    {
        DatabaseTile other = a_Other as DatabaseTile;

        // Null or another type gives 1; otherwise tiles are ordered by string.Compare of their
        // tile tags.
        if ( other == null )
        {
            return 1;
        }

        return string.Compare( m_TileTag, other.m_TileTag );
    }
}
