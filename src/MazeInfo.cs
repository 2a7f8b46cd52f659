/*
 * Holds the generated maze and its metadata in static fields. They are written through instance
 * setters and read through static properties, so every instance writes the one shared copy.
 * Constructing an instance resets the start tile, end tile, region tag and extended flag for all
 * readers, but leaves the tile array and the length as they were.
 */
using UnityEngine;

public class MazeInfo
{
    public static Tile_2[] TileInfo { get { return m_TileInfo; } }
    public static int DungeonLength { get { return m_DungeonLength; } }
    public static int StartTile { get { return m_StartTile; } }
    public static int EndTile { get { return m_EndTile; } }
    public static string RegionTag { get { return m_RegionTag; } }
    public static bool IsExtendedRegion { get { return m_IsExtendedRegion; } }

    /// <summary>
    /// This is the information on the generated maze
    /// </summary>
    private static Tile_2[] m_TileInfo;
    private static int m_DungeonLength;
    private static int m_StartTile;
    private static int m_EndTile;
    /// <summary>
    /// Set to the dungeon tag being used
    /// </summary>
    private static string m_RegionTag;
    /// <summary>
    /// Whether to use the more extended version of the biome
    /// </summary>
    private static bool m_IsExtendedRegion;

    public MazeInfo()
    {
        // The start and end tiles stay -1 until their setters run.
        m_StartTile = -1;
        m_EndTile = -1;
        m_RegionTag = string.Empty;
        m_IsExtendedRegion = false;
    }

    public void SetStartTile(int a_NewStartTile)
    {
        m_StartTile = a_NewStartTile;
    }

    public void SetEndTile(int a_NewStartTile)
    {
        m_EndTile = a_NewStartTile;
    }

    public void SetTileInfo(Tile_2[] a_NewTileInfo)
    {
        m_TileInfo = a_NewTileInfo;
    }

    public void SetRegionTag(string a_NewRegionTag)
    {
        m_RegionTag = a_NewRegionTag;
    }

    public void SetIsExtendedRegion(bool a_IsExtendedRegion)
    {
        m_IsExtendedRegion = a_IsExtendedRegion;
    }

    public void SetDungeonLength(int a_DungeonLength)
    {
        m_DungeonLength = a_DungeonLength;
    }
}
