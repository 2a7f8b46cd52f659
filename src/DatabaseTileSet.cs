/*
 * Holds a tile set: its tag, region tag, a cliff typing flag, the ordered tags of its tiles, and
 * lists of background and battle music tags. Only the tags are saved, loaded, copied and compared
 * by this class. The public m_Tiles list of tile objects is left out of all four, and AddTile and
 * RemoveTile keep it in step with the tag list. Getters hand out the live lists, so callers that
 * change them change the set. Sets sort by tile set tag.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class DatabaseTileSet : DatabaseBaseObject
{
    // Stored Data for the map
    private string m_TileSetTag = string.Empty;

    private string m_RegionTag = string.Empty;
    
    private bool m_UsesCliffTyping;

    /// <summary>
    /// Order matters: IsSameAs compares position by position, so the same tags in a different order
    /// count as different.
    /// </summary>
    private List<string> m_TileTags = new List<string>();

    private List<string> m_BackgroundMusic = new List<string>();

    private List<string> m_BattleMusic = new List<string>();

    /// <summary>
    /// Filled through AddTile and emptied through RemoveTile.
    /// </summary>
    public List<DatabaseTile> m_Tiles = new List<DatabaseTile>();

    public DatabaseTileSet()
    {
    }
    
    public DatabaseTileSet(DatabaseTileSet other) :
        base(other)
    {
        m_TileSetTag = other.m_TileSetTag;
        m_RegionTag = other.m_RegionTag;
        m_UsesCliffTyping = other.m_UsesCliffTyping;
        // Each list is rebuilt element by element, so the copy and the source share no list
        // instances, and a null source list yields an empty one. m_Tiles is not copied and stays
        // the empty list from its initializer.
        m_TileTags = new List<string>();
        if (other.m_TileTags != null)
        {
            foreach (string currentTag in other.m_TileTags)
            {
                m_TileTags.Add( currentTag );
            }
        }

        m_BackgroundMusic = new List<string>();
        if ( other.m_BackgroundMusic != null )
        {
            foreach ( string currentTag in other.m_BackgroundMusic )
            {
                m_BackgroundMusic.Add( currentTag );
            }
        }

        m_BattleMusic = new List<string>();
        if ( other.m_BattleMusic != null )
        {
            foreach ( string currentTag in other.m_BattleMusic )
            {
                m_BattleMusic.Add( currentTag );
            }
        }

        m_UsesCliffTyping = other.m_UsesCliffTyping;
    }

    public override bool IsSameAs(DatabaseBaseObject baseOther)
    {
        DatabaseTileSet other = baseOther as DatabaseTileSet;
        if (other == null)
        {
            return false;
        }

        if (m_TileSetTag != other.m_TileSetTag)
        {
            return false;
        }

        if ( m_RegionTag != other.m_RegionTag )
        {
            return false;
        }

        if (m_UsesCliffTyping != other.m_UsesCliffTyping)
        {
            return false;
        }

        // Tile Tags are the same
        if (m_TileTags != null && other.m_TileTags != null)
        {
            if (m_TileTags.Count != other.m_TileTags.Count)
            {
                return false;
            }
            for (int i = 0; i < m_TileTags.Count; ++i)
            {
                if (m_TileTags[i] != other.m_TileTags[i])
                {
                    return false;
                }
            }
        }
        else if (m_TileTags == null && other.m_TileTags != null ||
                m_TileTags != null && other.m_TileTags == null)
        {
            return false;
        }

        // Background Music Tags are the same
        if (m_BackgroundMusic != null && other.m_BackgroundMusic != null)
        {
            if (m_BackgroundMusic.Count != other.m_BackgroundMusic.Count)
            {
                return false;
            }
            for (int i = 0; i < m_BackgroundMusic.Count; ++i)
            {
                if (m_BackgroundMusic[i] != other.m_BackgroundMusic[i])
                {
                    return false;
                }
            }
        }
        else if (m_BackgroundMusic == null && other.m_BackgroundMusic != null ||
                m_BackgroundMusic != null && other.m_BackgroundMusic == null)
        {
            return false;
        }

        // Battle Music Tags are the same
        if (m_BattleMusic != null && other.m_BattleMusic != null)
        {
            if (m_BattleMusic.Count != other.m_BattleMusic.Count)
            {
                return false;
            }
            for ( int i = 0; i < m_BattleMusic.Count; ++i )
            {
                if ( m_BattleMusic[ i ] != other.m_BattleMusic[ i ] )
                {
                    return false;
                }
            }
        }
        else if ( m_BattleMusic == null && other.m_BattleMusic != null ||
                m_BattleMusic != null && other.m_BattleMusic == null )
        {
            return false;
        }

        return base.IsSameAs(baseOther);
    }

    public override string ToString()
    {
        // Needs m_TileTags to be non-null, since it reads Count directly.
        return "Tile Set - {Tag = " + m_TileSetTag + ", Region Tag = " + m_RegionTag + ", Num Tile Tags = " + m_TileTags.Count + "}";
    }

    public override Dictionary<string, object> SaveToDictionary()
    {
        Dictionary< string, object > dict = base.SaveToDictionary();
        dict["tileSetTag"] = m_TileSetTag;
        dict[ "regionTag" ] = m_RegionTag;
        // The live list itself is stored, so later changes to the tags show through in this
        // dictionary. The music entries, by contrast, are array snapshots taken at this point.
        dict["tileTags"] = m_TileTags;
        dict["usesTyping"] = m_UsesCliffTyping;
        dict[ "backgroundMusic" ] = m_BackgroundMusic.ToArray();
        dict[ "battleMusic" ] = m_BattleMusic.ToArray();
        return dict;
    }

    public override void LoadFromDictionary(Dictionary< string, object > jsonDict, bool mainThread)
    {
        try
        {
            base.LoadFromDictionary(jsonDict, mainThread);
            m_TileSetTag = GetValueFromDict<string>(jsonDict, "tileSetTag", string.Empty, true);
            m_RegionTag = GetValueFromDict<string>(jsonDict, "regionTag", string.Empty, true);
            string[] tileTags = GetValueFromDict<string[]>(jsonDict, "tileTags", new string[0], false);
            if (tileTags != null)
            {
                // The existing list is cleared and refilled in place, so references obtained
                // earlier from GetTileTags see the loaded tags.
                m_TileTags.Clear();
                for (int i = 0; i < tileTags.Length; ++i)
                {
                    m_TileTags.Add(tileTags[i]);
                }
            }
            m_UsesCliffTyping = GetValueFromDict<bool>(jsonDict, "usesTyping", false, true);

            string[] backgroundMusic = GetValueFromDict<string[]>( jsonDict, "backgroundMusic", null, false);
            // Each music list is replaced by a new list only when an array comes back. References
            // obtained earlier keep the old contents, and a null result leaves the current list
            // untouched.
            if (backgroundMusic != null)
            {
                m_BackgroundMusic = new List<string>();
                m_BackgroundMusic.AddRange(backgroundMusic);
            }
            string[] battleMusic = GetValueFromDict<string[]>( jsonDict, "battleMusic", null, false);
            if (battleMusic != null )
            {
                m_BattleMusic = new List<string>();
                m_BattleMusic.AddRange(battleMusic);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Error parsing data from json dict for class [" + ToString() + "] with error:\n" + e);
        }
    }

    /// <summary>
    /// Appends the tile and its tag at the end of both lists. Adding the same tile twice adds it
    /// and its tag twice.
    /// </summary>
    public void AddTile( DatabaseTile tile )
    {
        if (m_Tiles == null)
        {
            m_Tiles = new List<DatabaseTile>();
        }
        m_Tiles.Add(tile);
        m_TileTags.Add(tile.GetTileTag());
    }

    public void RemoveTile(DatabaseTile tile)
    {
        // The guard checks only the tag list. List.Remove drops the first matching entry from each
        // list and does nothing when there is none.
        if (m_TileTags.Count > 0)
        {
            m_Tiles.Remove(tile);
            m_TileTags.Remove(tile.GetTileTag());
        }
    }

    //  Getters
    
    public string GetTileSetTag()
    {
        return m_TileSetTag;
    }

    public string GetRegionTag()
    {
        return m_RegionTag;
    }

    public bool GetUsesTyping()
    {
        return m_UsesCliffTyping;
    }

    public List<string> GetTileTags()
    {
        return m_TileTags;
    }

    public List<string> GetBackgroundMusic()
    {
        return m_BackgroundMusic;
    }

    public List<string> GetBattleMusic()
    {
        return m_BattleMusic;
    }

    //  Setters

    public void SetTileSetTag(string a_TileSetTag)
    {
        m_TileSetTag = a_TileSetTag;
    }

    public void SetRegionTag(string a_RegionTag)
    {
        m_RegionTag = a_RegionTag;
    }

    public void SetUsesTyping(bool a_UsesTyping)
    {
        m_UsesCliffTyping = a_UsesTyping;
    }

    public override int CompareTo(object a_Other)
    {
        DatabaseTileSet other = a_Other as DatabaseTileSet;

        if ( other == null )
        {
            // Null or another type gives 1; otherwise sets are ordered by string.Compare of their
            // tile set tags.
            return 1;
        }

        return string.Compare( m_TileSetTag, other.m_TileSetTag );
    }
}
