/*
 * Stores baked obstacle cells from a_FalseGridComponent in one of two ways. A grid that fits a
 * room is kept as one flat list; otherwise the cells are split into 44-by-44 room blocks with
 * room-local indices. The static converters remap a room-local index for a dungeon rotation, which
 * the prebuilt grid uses when placing rooms.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Wraps a list so that an array of lists can be serialized; Unity does not serialize nested lists
/// directly.
/// </summary>
[System.Serializable]
public class RasterListInt
{
    public RasterListInt()
    {
        m_RasterData = new List<int>();
    }
    public List<int> m_RasterData;
};
public class a_PreRasterSystem : MonoBehaviour
{
    // required data
    [SerializeField]
    public List<int> m_RasterCells;

    [SerializeField]
    public RasterListInt[] m_RasterRooms;

    /// <summary>
    /// Room side length in cells. A room-local index is x + y * 44.
    /// </summary>
    public const int ROOM_SIZE = 44; 
    public int m_NumRows;
    public int m_NumColumns;

    public a_FalseGridComponent m_ObstacleGridComp;
    
    public int m_GridX;
    public int m_GridY;
    public bool m_IsSingleGrid = true;
    /// <summary>
    /// Returns whether any obstacle cell was found. The single-grid path is taken when no room
    /// dimensions are set and the grid is at most 44 by 44. It is also taken when both room
    /// dimensions are set and they cover the grid.
    /// </summary>
    public bool PopulateCollisionData()
    {
        PathGridComponent pathGridComp = m_ObstacleGridComp.gameObject.GetComponent<PathGridComponent>();
        if (m_NumRows == 0 && m_NumColumns == 0 && pathGridComp.m_numberOfColumns <= ROOM_SIZE && pathGridComp.m_numberOfRows <= ROOM_SIZE)
        {
            m_RasterRooms = null;
            m_IsSingleGrid = true;
            m_RasterCells = m_ObstacleGridComp.Rasterize();
            return m_RasterCells.Count > 0;
        }

        if (m_NumRows != 0 && m_NumColumns != 0 && pathGridComp.m_numberOfColumns <= m_NumColumns && pathGridComp.m_numberOfRows <= m_NumRows)
        {
            m_RasterRooms = null;
            m_IsSingleGrid = true;
            m_RasterCells =  m_ObstacleGridComp.Rasterize();
            return m_RasterCells.Count > 0;
        }
        m_RasterCells = new List<int>();
        m_IsSingleGrid = false;
        List<int> temp = m_ObstacleGridComp.Rasterize();

        // Integer division drops partial rooms. For example, a 100-column, 90-row grid gives
        // m_GridX 2, m_GridY 2 and 4 rooms, and cells past column or row 87 are skipped below.
        int numRooms = (pathGridComp.m_numberOfColumns / ROOM_SIZE)*(pathGridComp.m_numberOfRows / ROOM_SIZE);
        m_GridX = (pathGridComp.m_numberOfColumns / ROOM_SIZE);
        m_GridY = (pathGridComp.m_numberOfRows / ROOM_SIZE);

        m_RasterRooms = new RasterListInt[numRooms];
        for (int i = 0; i < numRooms; i++)
        {
            m_RasterRooms[i] = new RasterListInt();
        }
        
        for (int obs = 0; obs < temp.Count; obs++)
        {
            // Splits the flat index into column and row. For example, with 132 columns, cell 5000
            // is column 116, row 37.
            int indexIntoGrid = temp[obs] % pathGridComp.m_numberOfColumns;
            int indexIntoGridY = temp[obs] / pathGridComp.m_numberOfColumns;
            if (indexIntoGrid / ROOM_SIZE >= m_GridX || indexIntoGridY / ROOM_SIZE >= m_GridY)
                continue;

            // Rooms are numbered row-major. Continuing the example, column 116 is room column 2
            // and row 37 is room row 0, giving room 2 with local (28, 37), stored as 28 + 37*44 =
            // 1656.
            int indexOfRoom = (indexIntoGrid / ROOM_SIZE) + ((pathGridComp.m_numberOfColumns / ROOM_SIZE) * (indexIntoGridY / ROOM_SIZE));
            int localIndex = indexIntoGrid - ((indexIntoGrid / ROOM_SIZE) * ROOM_SIZE);
            int localIndexY = indexIntoGridY - ((indexIntoGridY / ROOM_SIZE) * ROOM_SIZE);
            m_RasterRooms[indexOfRoom].m_RasterData.Add(localIndex + (localIndexY * ROOM_SIZE));

        }
        return temp.Count > 0;
    }

    /// <summary>
    /// After a multi-room bake this list is empty rather than null, because the cells then live in
    /// m_RasterRooms.
    /// </summary>
    public List<int> GetCollisionData()
    {
        return m_RasterCells;
    }

    /// <summary>
    /// Maps a room-local index for the given rotation. An unrecognised rotation gives -1.
    /// </summary>
    public static int ConvertTo(int a_Index, DungeonRotation a_Rot)
    {
        switch (a_Rot)
        {
            case DungeonRotation.NONE: return a_Index;
            case DungeonRotation.CW: return ConvertCW(a_Index);
            case DungeonRotation.CCW: return ConvertCCW(a_Index);
            case DungeonRotation.INV: return ConvertINV(a_Index);
        }
        return -1;
    }

    /// <summary>
    /// (x, y) becomes (43 - x, 43 - y). For example, index 0 maps to 1935.
    /// </summary>
    private static int ConvertINV(int a_Index)
    {
        int worldX = a_Index % ROOM_SIZE;
        int worldY = a_Index / ROOM_SIZE;

        int revX = (ROOM_SIZE - 1) - worldX;
        int revY = (ROOM_SIZE - 1) - worldY;

        return revX + (ROOM_SIZE * revY);

    }

    /// <summary>
    /// (x, y) becomes (y, 43 - x). For example, index 1 (x 1, y 0) maps to 0 + 42*44 = 1848.
    /// </summary>
    private static int ConvertCW(int a_Index)
    {
        int worldX = a_Index % ROOM_SIZE;
        int worldY = a_Index / ROOM_SIZE;

        int revX = worldY;
        int revY = (ROOM_SIZE - 1) - worldX;

        return revX + (ROOM_SIZE * revY);
    }

    /// <summary>
    /// (x, y) becomes (43 - y, x), which undoes ConvertCW. For example, index 1 maps to 43 + 44 =
    /// 87.
    /// </summary>
    private static int ConvertCCW(int a_Index)
    {
        int worldX = a_Index % ROOM_SIZE;
        int worldY = a_Index / ROOM_SIZE;

        int revX = (ROOM_SIZE - 1) - worldY;
        int revY = worldX;

        return revX + (ROOM_SIZE * revY);
    }
}
