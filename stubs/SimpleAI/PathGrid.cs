// Stand-in for the SimpleAI pathfinding library (SimpleAI.Navigation.PathTerrain, PathGrid): a grid of square cells
// laid on the XZ plane from its origin (the corner of cell 0), numbered row by row (index = column + row * columns, the
// column along X, the row along Z), each cell blocked or free. Paths are found by A* over the free cells (8 directions;
// a diagonal step only where both side cells are free).
// A new or refreshed grid is all free. ClearSolidity marks every cell blocked: src/ (a_PrebuiltGridComponent.Rasterize)
// calls it before marking the baked walkable cells free (SetSolidity(cell, false)) and its obstacle footprints blocked
// (SetSolidity(cell, true)), so the space outside the rasterised tiles stays blocked.
using System.Collections.Generic;
using UnityEngine;

namespace SimpleAI.Maths
{
}

namespace SimpleAI.Navigation
{
	public abstract class PathTerrain
	{
		/// <summary>
		/// The node (cell) index under a position, or -1 when it is outside the terrain.
		/// </summary>
		public abstract int GetPathNodeIndex(Vector3 position);

		/// <summary>
		/// True for a blocked node, and for an index that is not a node of the terrain.
		/// </summary>
		public abstract bool IsNodeBlocked(int index);

		public abstract bool IsInBounds(Vector3 position);

		/// <summary>
		/// The nearest position on a free node (a_AllowBlocked: any node) at the terrain's floor height.
		/// </summary>
		public abstract Vector3 GetValidPathFloorPos(Vector3 position, bool a_AllowBlocked);

		/// <summary>
		/// The points to walk through from one position to another, ending at the goal; null when no path exists.
		/// </summary>
		public abstract List<Vector3> FindPath(Vector3 from, Vector3 to);
	}

	public class PathGrid : PathTerrain
	{
		static readonly int[] s_StepX = { 1, -1, 0, 0, 1, 1, -1, -1 };
		static readonly int[] s_StepZ = { 0, 0, 1, -1, 1, -1, 1, -1 };
		const float Diagonal = 1.41421356f;

		Vector3 m_Origin;
		int m_NumberOfRows;
		int m_NumberOfColumns;
		float m_CellSize;
		bool[] m_Blocked;

		public PathGrid(Vector3 origin, int numberOfRows, int numberOfColumns, float cellSize)
		{
			Layout(origin, numberOfRows, numberOfColumns, cellSize);
		}

		/// <summary>
		/// Lays the grid out again (same object, so holders of it see the change); every cell free.
		/// </summary>
		internal void Layout(Vector3 origin, int numberOfRows, int numberOfColumns, float cellSize)
		{
			m_Origin = origin;
			m_NumberOfRows = Mathf.Max(0, numberOfRows);
			m_NumberOfColumns = Mathf.Max(0, numberOfColumns);
			m_CellSize = cellSize > 0f ? cellSize : 1f;
			m_Blocked = new bool[m_NumberOfRows * m_NumberOfColumns];
		}

		internal Vector3 Origin { get { return m_Origin; } }
		internal int NumberOfRows { get { return m_NumberOfRows; } }
		internal int NumberOfColumns { get { return m_NumberOfColumns; } }
		public float CellSize { get { return m_CellSize; } }
		public int NumberOfCells { get { return m_Blocked.Length; } }

		public void SetSolidity(int index, bool solid)
		{
			if (IsInBounds(index))
			{
				m_Blocked[index] = solid;
			}
		}

		public void ClearSolidity()
		{
			for (int i = 0; i < m_Blocked.Length; i++)
			{
				m_Blocked[i] = true;
			}
		}

		public bool IsBlocked(int index)
		{
			return !IsInBounds(index) || m_Blocked[index];
		}

		public override bool IsNodeBlocked(int index)
		{
			return IsBlocked(index);
		}

		public bool IsInBounds(int index)
		{
			return index >= 0 && index < m_Blocked.Length;
		}

		public override bool IsInBounds(Vector3 position)
		{
			return GetCellIndex(position) >= 0;
		}

		public int GetCellIndex(Vector3 position)
		{
			int column = Mathf.FloorToInt((position.x - m_Origin.x) / m_CellSize);
			int row = Mathf.FloorToInt((position.z - m_Origin.z) / m_CellSize);
			if (column < 0 || row < 0 || column >= m_NumberOfColumns || row >= m_NumberOfRows)
			{
				return -1;
			}
			return column + row * m_NumberOfColumns;
		}

		public override int GetPathNodeIndex(Vector3 position)
		{
			return GetCellIndex(position);
		}

		public Vector3 GetCellCenter(int index)
		{
			int column = index % m_NumberOfColumns;
			int row = index / m_NumberOfColumns;
			return m_Origin + new Vector3((column + 0.5f) * m_CellSize, 0f, (row + 0.5f) * m_CellSize);
		}

		public override Vector3 GetValidPathFloorPos(Vector3 position, bool a_AllowBlocked)
		{
			if (m_Blocked.Length == 0)
			{
				return position;
			}
			float epsilon = m_CellSize * 0.001f;
			Vector3 clamped = new Vector3(
				Mathf.Clamp(position.x, m_Origin.x, m_Origin.x + m_NumberOfColumns * m_CellSize - epsilon),
				m_Origin.y,
				Mathf.Clamp(position.z, m_Origin.z, m_Origin.z + m_NumberOfRows * m_CellSize - epsilon));
			int index = GetCellIndex(clamped);
			if (a_AllowBlocked || !m_Blocked[index])
			{
				return clamped;
			}

			// Rings of cells further and further out; the nearest free centre found wins.
			int column = index % m_NumberOfColumns;
			int row = index / m_NumberOfColumns;
			int maxRing = Mathf.Max(m_NumberOfColumns, m_NumberOfRows);
			for (int ring = 1; ring <= maxRing; ring++)
			{
				int best = -1;
				float bestDistance = float.MaxValue;
				for (int dz = -ring; dz <= ring; dz++)
				{
					for (int dx = -ring; dx <= ring; dx++)
					{
						if (Mathf.Abs(dx) != ring && Mathf.Abs(dz) != ring)
						{
							continue;
						}
						int c = column + dx;
						int r = row + dz;
						if (c < 0 || r < 0 || c >= m_NumberOfColumns || r >= m_NumberOfRows || m_Blocked[c + r * m_NumberOfColumns])
						{
							continue;
						}
						float distance = (GetCellCenter(c + r * m_NumberOfColumns) - clamped).sqrMagnitude;
						if (distance < bestDistance)
						{
							bestDistance = distance;
							best = c + r * m_NumberOfColumns;
						}
					}
				}
				if (best >= 0)
				{
					return GetCellCenter(best);
				}
			}
			return clamped;
		}

		/// <summary>
		/// A* from the cell under 'from' (which may itself be blocked) to the free cell under 'to'. The points are the
		/// centres of the cells passed through, at the height of 'from', then 'to' itself.
		/// </summary>
		public override List<Vector3> FindPath(Vector3 from, Vector3 to)
		{
			int start = GetCellIndex(from);
			int goal = GetCellIndex(to);
			if (start < 0 || goal < 0 || m_Blocked[goal])
			{
				return null;
			}

			List<Vector3> path = new List<Vector3>();
			if (start != goal)
			{
				List<int> cells = Search(start, goal);
				if (cells == null)
				{
					return null;
				}
				// The start cell and the goal cell are left out: the walk begins where the agent stands and ends at 'to'.
				for (int i = 1; i < cells.Count - 1; i++)
				{
					Vector3 centre = GetCellCenter(cells[i]);
					centre.y = from.y;
					path.Add(centre);
				}
			}
			path.Add(new Vector3(to.x, from.y, to.z));
			return path;
		}

		List<int> Search(int start, int goal)
		{
			int count = m_Blocked.Length;
			float[] cost = new float[count];
			int[] cameFrom = new int[count];
			bool[] closed = new bool[count];
			for (int i = 0; i < count; i++)
			{
				cost[i] = float.MaxValue;
				cameFrom[i] = -1;
			}

			int goalColumn = goal % m_NumberOfColumns;
			int goalRow = goal / m_NumberOfColumns;
			PriorityQueue<int, float> open = new PriorityQueue<int, float>();
			cost[start] = 0f;
			open.Enqueue(start, Estimate(start, goalColumn, goalRow));

			while (open.Count > 0)
			{
				int current = open.Dequeue();
				if (closed[current])
				{
					continue;
				}
				if (current == goal)
				{
					List<int> cells = new List<int>();
					for (int cell = goal; cell != -1; cell = cameFrom[cell])
					{
						cells.Add(cell);
					}
					cells.Reverse();
					return cells;
				}
				closed[current] = true;

				int column = current % m_NumberOfColumns;
				int row = current / m_NumberOfColumns;
				for (int d = 0; d < 8; d++)
				{
					int c = column + s_StepX[d];
					int r = row + s_StepZ[d];
					if (c < 0 || r < 0 || c >= m_NumberOfColumns || r >= m_NumberOfRows)
					{
						continue;
					}
					int next = c + r * m_NumberOfColumns;
					if (m_Blocked[next] || closed[next])
					{
						continue;
					}
					bool diagonal = d >= 4;
					if (diagonal && (m_Blocked[c + row * m_NumberOfColumns] || m_Blocked[column + r * m_NumberOfColumns]))
					{
						continue;
					}
					float nextCost = cost[current] + (diagonal ? Diagonal : 1f);
					if (nextCost < cost[next])
					{
						cost[next] = nextCost;
						cameFrom[next] = current;
						open.Enqueue(next, nextCost + Estimate(next, goalColumn, goalRow));
					}
				}
			}
			return null;
		}

		float Estimate(int index, int goalColumn, int goalRow)
		{
			int dx = Mathf.Abs(index % m_NumberOfColumns - goalColumn);
			int dz = Mathf.Abs(index / m_NumberOfColumns - goalRow);
			int straight = Mathf.Abs(dx - dz);
			return straight + Diagonal * Mathf.Min(dx, dz);
		}
	}
}
