/*
 * Bakes obstacle cell indices for the sibling path grid from every FootprintComponent in the
 * scene. Footprints are filtered by tag through m_SelectedTags and split into additive and
 * restrictive lists. Rasterize first collects the in-bounds cells of low additive footprints, then
 * strips every cell that any restrictive footprint covers. Rasterize calls Init itself, so callers
 * need no setup step.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleAI.Navigation;

[RequireComponent(typeof(PathGridComponent))]
public class a_FalseGridComponent : MonoBehaviour
{
    public enum FootprintTypes
    {
        ObstacleFootprint = 0,
        GroundFootprint,
        OtherFootprint,
        COUNT
    }

    /// <summary>
    /// These tags are indexed in step with m_SelectedTags and the FootprintTypes values. The
    /// default selection takes obstacle and ground footprints but not other footprints.
    /// </summary>
    public static string[] m_FootprintTags = new string[] { "ObstacleFootprint", "GroundFootprint", "OtherFootprint" };

    [HideInInspector]
    public bool[] m_SelectedTags = new bool[] { true, true, false };

    PathGridComponent m_pgComp;
    PathGrid m_pathGrid;

    private FootprintComponent[] footprintArray;

    public void Init()
    {
        m_pgComp = GetComponent<PathGridComponent>();
        m_pathGrid = m_pgComp.PathGrid;
    }

    public List<int> Rasterize()
    {
        Init();
        m_pgComp.Awake();
        List<int> collisionData = new List<int>();
        List<FootprintComponent> additiveFootPrintList = new List<FootprintComponent>();
        List<FootprintComponent> restrictiveFootPrintList = new List<FootprintComponent>();
        footprintArray = (FootprintComponent[])FindObjectsOfType(typeof(FootprintComponent));
        for (int ii = 0; ii < footprintArray.Length; ii++)
        {
            for (int tagIndex = 0; tagIndex < m_FootprintTags.Length; tagIndex++)
            {
                // The tags are distinct, so a footprint matches at most one index and lands in
                // exactly one of the two lists.
                if (footprintArray[ii].tag == m_FootprintTags[tagIndex] && m_SelectedTags[tagIndex])
                {
                    if (footprintArray[ii].m_Additive)
                        additiveFootPrintList.Add(footprintArray[ii]);
                    else
                        restrictiveFootPrintList.Add(footprintArray[ii]);
                }
            }
        }
        // These unlimited defaults apply only if no grid component is found, in which case cells
        // are not clipped by position.
        float minXCenter = float.MinValue;
        float maxXCenter = float.MaxValue;
        float minYCenter = float.MinValue;
        float maxYCenter = float.MaxValue;

        PathGridComponent pathGridComp = GetComponentInChildren<PathGridComponent>();
        if (pathGridComp != null)
        {
            // Bounds span half the grid each side of the origin. Columns give the X extent and
            // rows the Y extent; 10 columns of size 2 give −10 to 10.
            maxXCenter = ((float)pathGridComp.m_numberOfColumns * pathGridComp.m_cellSize) / 2.0f;
            minXCenter = -maxXCenter;
            maxYCenter = ((float)pathGridComp.m_numberOfRows * pathGridComp.m_cellSize) / 2.0f;
            minYCenter = -maxYCenter;
        }

        for (int i = 0; i < additiveFootPrintList.Count; i++)
        {
            // Only additive footprints whose object sits below y = 2 contribute. Restrictive
            // footprints are applied at any height.
            if (additiveFootPrintList[i].gameObject.transform.position.y < 2.0f)
            {
                int numObstructed = 0;
                int[] obstructedCells = additiveFootPrintList[i].GetObstructedCells(m_pathGrid, out numObstructed, minXCenter, maxXCenter, minYCenter, maxYCenter);
                // Only the first numObstructed entries of the returned array are read.
                for (int j = 0; j < numObstructed; j++)
                {
                    int cellIndex = obstructedCells[j];
                    if (m_pathGrid.IsInBounds(cellIndex))
                        collisionData.Add(cellIndex);
                }
            }

        }
        // The restrictive pass runs second so it wins: a cell listed by both kinds ends up absent
        // from the result.
        for (int i = 0; i < restrictiveFootPrintList.Count; i++)
        {
            int numObstructed = 0;
            int[] obstructedCells = restrictiveFootPrintList[i].GetObstructedCells(m_pathGrid, out numObstructed, minXCenter, maxXCenter, minYCenter, maxYCenter);
            for (int j = 0; j < numObstructed; j++)
            {
                int cellIndex = obstructedCells[j];
                if (m_pathGrid.IsInBounds(cellIndex))
                {
                    while (collisionData.Remove(cellIndex)) ;
                }
            }

        }
        // The result may hold a cell more than once when additive footprints overlap.
        return collisionData;
    }

    /// <summary>
    /// Copies the flags so later changes to the caller's array do not affect selection. The array
    /// must hold at least as many entries as m_FootprintTags, because Rasterize indexes it by tag.
    /// </summary>
    public void SetFootprintTags(bool[] a_Tags)
    {
        m_SelectedTags = new bool[a_Tags.Length];
        for (int i = 0; i < m_SelectedTags.Length; i++)
        {
            m_SelectedTags[i] = a_Tags[i];
        }
    }
}
