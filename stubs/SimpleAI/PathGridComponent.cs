// Stand-in for the SimpleAI pathfinding library (PathGridComponent): puts a PathGrid of m_numberOfRows x
// m_numberOfColumns cells of m_cellSize with its corner at this object's position. Awake and Refresh lay the same grid
// object out again at the object's current position (all cells free), so whoever holds the grid sees the change.
using SimpleAI.Navigation;
using UnityEngine;

public class PathGridComponent : MonoBehaviour
{
	public int m_numberOfRows = 10;
	public int m_numberOfColumns = 10;
	public float m_cellSize = 1f;

	PathGrid m_PathGrid;

	public PathGrid PathGrid
	{
		get
		{
			if (m_PathGrid == null)
			{
				Awake();
			}
			return m_PathGrid;
		}
	}

	public void Awake()
	{
		if (m_PathGrid == null)
		{
			m_PathGrid = new PathGrid(transform.position, m_numberOfRows, m_numberOfColumns, m_cellSize);
		}
		else
		{
			m_PathGrid.Layout(transform.position, m_numberOfRows, m_numberOfColumns, m_cellSize);
		}
	}

	public void Refresh()
	{
		Awake();
	}
}
