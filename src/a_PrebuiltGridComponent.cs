/*
 * Rebuilds path-grid solidity from baked per-room collision lists plus live footprints. Rasterize
 * clears the grid and passes false for each baked cell placed into a three-wide layout of 44-cell
 * rooms. It then passes false for cells under active additive footprints and true for cells under
 * active restrictive ones, pruning inactive footprints after each pass. Awake must run before
 * footprints can be stored, and Start must run before Rasterize.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleAI.Navigation;

[RequireComponent(typeof(PathGridComponent))]
public class a_PrebuiltGridComponent : MonoBehaviour
{
    public enum FootprintTypes
    {
        ObstacleFootprint = 0,
        GroundFootprint,
        OtherFootprint,
        COUNT
    }

    public static string[] m_FootprintTags = new string[] { "ObstacleFootprint", "GroundFootprint", "OtherFootprint" };

    [HideInInspector]
    public bool[] m_SelectedTags = new bool[] { true, true, false };

    public bool m_show = false;
    public bool m_rasterizeEveryFrame = false;
    public int m_rasterizeEveryNthFrame = 0;
    int ticker = 0;
    PathGrid m_pathGrid;
    public Color m_obstructedCellColor = Color.red;

    private FootprintComponent[] footprintArray;
	
	private List<FootprintComponent> m_FootPrintList;
	private List<FootprintComponent> m_FootPrintListAdditive;

    void Awake()
    {
        m_FootPrintList = new List<FootprintComponent>();
        m_FootPrintListAdditive = new List<FootprintComponent>();
    }

    void Start()
    {
        m_pathGrid = GetComponent<PathGridComponent>().PathGrid;
    }

    /// <summary>
    /// Both arrays are indexed by room slot; a_TileRotations must be at least as long as
    /// a_CollisionData, and null slots are skipped.
    /// </summary>
    public void Rasterize(List<ushort>[] a_CollisionData, DungeonRotation[] a_TileRotations)
    {
        m_pathGrid.ClearSolidity();
        for (int i = 0; i < a_CollisionData.Length; i++)
        {
            if (a_CollisionData[i] == null)
            {
                continue;
            }
            for (int j = 0; j < a_CollisionData[i].Count; j++)
            {
                // TransformPoint turns the room-local index into a cell index on the whole grid.
                m_pathGrid.SetSolidity(TransformPoint(a_CollisionData[i][j], a_TileRotations[i], i), false);
            }
           
        }

        // Later passes overwrite earlier ones, so a restrictive footprint's true wins over an
        // additive or baked false on the same cell.
        for(int i = 0; i < m_FootPrintListAdditive.Count; i++)
                {
                    if (!m_FootPrintListAdditive[i].gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    int numObstructed = 0;
                    // The limits are unbounded, so clipping is left to IsInBounds below.
                    int[] obstructedCells = m_FootPrintListAdditive[i].GetObstructedCells(m_pathGrid, out numObstructed, float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);
                    for (int j = 0; j < numObstructed; j++)
                    {
                        int cellIndex = obstructedCells[j];
                        if (m_pathGrid.IsInBounds(cellIndex))
                        {
                            m_pathGrid.SetSolidity(cellIndex, false);                           
                        }
                    }
                }

        // Walks backward so that RemoveAt does not shift entries still to be checked. Dropped
        // footprints must be added again through AddFootprint.
        for (int i = m_FootPrintListAdditive.Count - 1; i > -1; i--)
        {
                if (!m_FootPrintListAdditive[i].gameObject.activeInHierarchy)
                {
                    m_FootPrintListAdditive.RemoveAt(i);
                }
        }

        for (int i = 0; i < m_FootPrintList.Count; i++)
        {
            if (!m_FootPrintList[i ].gameObject.activeInHierarchy)
            {
                continue;
            }
            int numObstructed = 0;
            int[] obstructedCells = m_FootPrintList[i].GetObstructedCells(m_pathGrid, out numObstructed, float.MinValue, float.MaxValue, float.MinValue, float.MaxValue);
            for (int j = 0; j < numObstructed; j++)
            {
                int cellIndex = obstructedCells[j];
                if (m_pathGrid.IsInBounds(cellIndex))
                {
					m_pathGrid.SetSolidity(cellIndex, true);
                }
            }
        }
        
		for (int i = m_FootPrintList.Count - 1; i > -1; i--)
		{
			if (!m_FootPrintList[i].gameObject.activeInHierarchy)
			{
				m_FootPrintList.RemoveAt(i);
			}
		} 
		    
    }

    /// <summary>
    /// Rotates the local index, then offsets it by room slot in a three-wide layout of 44-cell
    /// rooms on a 132-column grid. For example, point 0 with no rotation in slot 4 gives x 44, y 44
    /// and index 44 + 132*44 = 5852.
    /// </summary>
    public static int TransformPoint(ushort a_Point, DungeonRotation a_Rotation, int a_GridIndex)
    {
          a_Point =(ushort) a_PreRasterSystem.ConvertTo(a_Point, a_Rotation);

          int worldX = a_Point % 44;
          int worldY = a_Point / 44;

          worldX += ((a_GridIndex % 3) * 44);
          worldY += ((a_GridIndex / 3) * 44);

          return worldX + (132 * worldY);
    }
    /// <summary>
    /// Static footprints are ignored here; the others go to the list matching m_Additive. Nothing
    /// is stored before Awake creates the lists.
    /// </summary>
    public void AddFootprint(FootprintComponent a_Footprint)
    {
        if (!a_Footprint.m_IsStatic)
        {
            if (!a_Footprint.m_Additive)
            {
				if(m_FootPrintList != null)
				{
					m_FootPrintList.Add(a_Footprint);
				}
            }
            else
            {
				if(m_FootPrintListAdditive != null)
				{
					m_FootPrintListAdditive.Add(a_Footprint);
				}
            }
       }
    }

    /// <summary>
    /// The static flag is not checked, so removing a static footprint simply finds nothing to
    /// remove.
    /// </summary>
    public void RemoveFootprint(FootprintComponent a_Footprint)
    {
        if (!a_Footprint.m_Additive)
        {
			if(m_FootPrintList != null)
			{
				m_FootPrintList.Remove(a_Footprint);
			}
        }
        else
        {
			if(m_FootPrintListAdditive != null)
			{
				m_FootPrintListAdditive.Remove(a_Footprint);
			}
        }
    }

    /// <summary>
    /// Draws a flat cube over every blocked cell when m_show is set and Start has fetched the grid.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = m_obstructedCellColor;
        if (m_show && m_pathGrid != null)
        {
            for (int i = 0; i < m_pathGrid.NumberOfCells; i++)
            {
                if (m_pathGrid.IsBlocked(i))
                {                    
                    Vector3 cellLocation = m_pathGrid.GetCellCenter(i);
                    Vector3 cellSize = new Vector3(m_pathGrid.CellSize, 0.5f, m_pathGrid.CellSize);
                    Gizmos.DrawCube(cellLocation,  cellSize);
                }
            }
        }
    }

    public void SetFootprintTags(bool[] a_Tags)
    {
        m_SelectedTags = new bool[a_Tags.Length];
        for (int i = 0; i < m_SelectedTags.Length; i++)
        {
            m_SelectedTags[i] = a_Tags[i];
        }
    }
}
