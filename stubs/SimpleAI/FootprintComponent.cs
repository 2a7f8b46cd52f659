// Stand-in for the SimpleAI pathfinding library (FootprintComponent): the patch of ground an object covers, given to a
// grid as the cells it obstructs. The patch is the XZ extent of the object's Collider bounds, or, without a collider, a
// box of the object's scale around its position. m_Additive and m_IsStatic are read by src/'s grid code.
using System.Collections.Generic;
using SimpleAI.Navigation;
using UnityEngine;

public class FootprintComponent : MonoBehaviour
{
	public bool m_Additive;
	public bool m_IsStatic;

	/// <summary>
	/// The cells of the grid whose centres lie under the footprint and inside [minX, maxX] x [minZ, maxZ] (world X and
	/// Z of the centre); their count is also given out.
	/// </summary>
	public int[] GetObstructedCells(PathGrid grid, out int numObstructed, float minX, float maxX, float minZ, float maxZ)
	{
		List<int> cells = new List<int>();
		if (grid != null && grid.NumberOfCells > 0)
		{
			Vector3 low;
			Vector3 high;
			Collider footprintCollider = GetComponent<Collider>();
			if (footprintCollider != null)
			{
				Bounds bounds = footprintCollider.bounds;
				low = bounds.min;
				high = bounds.max;
			}
			else
			{
				Vector3 half = transform.lossyScale * 0.5f;
				half = new Vector3(Mathf.Abs(half.x), 0f, Mathf.Abs(half.z));
				low = transform.position - half;
				high = transform.position + half;
			}

			float size = grid.CellSize;
			Vector3 origin = grid.Origin;
			int firstColumn = Mathf.Max(0, Mathf.FloorToInt((low.x - origin.x) / size));
			int lastColumn = Mathf.Min(grid.NumberOfColumns - 1, Mathf.FloorToInt((high.x - origin.x) / size));
			int firstRow = Mathf.Max(0, Mathf.FloorToInt((low.z - origin.z) / size));
			int lastRow = Mathf.Min(grid.NumberOfRows - 1, Mathf.FloorToInt((high.z - origin.z) / size));
			for (int row = firstRow; row <= lastRow; row++)
			{
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					int index = column + row * grid.NumberOfColumns;
					Vector3 centre = grid.GetCellCenter(index);
					if (centre.x < low.x || centre.x > high.x || centre.z < low.z || centre.z > high.z
						|| centre.x < minX || centre.x > maxX || centre.z < minZ || centre.z > maxZ)
					{
						continue;
					}
					cells.Add(index);
				}
			}
		}
		numObstructed = cells.Count;
		return cells.ToArray();
	}
}
