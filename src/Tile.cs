using UnityEngine;
using System;

/// <summary>
/// One cell of the maze grid; m_Paths is a bit mask of opened walls: UP=1, DOWN=2, RIGHT=4, LEFT=8.
/// </summary>
public class Tile
{
	/// <summary>
	/// Indexed by (int)DungeonDirection; null means the edge of the grid.
	/// </summary>
	private Tile[] m_Neighbours = new Tile[4];

	private string m_TileSceneName;

	private byte m_Paths;

	private bool m_Checked;
	private int m_Index;
	private int m_TileSetIndex;

	public DungeonStructure m_TileType;

	bool m_Start;
	bool m_Finish;

	bool m_MainPath;

	private bool m_Setup;

	//actual rotation value
	private DungeonRotation m_Rotation;
	//rotation values in degrees
	private float[] m_Rotations = new float[] { 0, 90, 180, 270 };

	private TileSpawnPointData m_SpawnPointData;

	private bool m_CombatRoom;

	private Vector3 m_Position;

	public TileSpawnPointData SpawnPointData {
		get { return m_SpawnPointData; }
		set { m_SpawnPointData = value; }
	}

	public Vector3 Position 
	{
		set { m_Position = value; }
		get { return m_Position; }
	}

	public bool Checked
	{
		set { m_Checked = value; }
		get { return m_Checked; }
	}

	public bool Setup
	{
		set { m_Setup = value; }
		get { return m_Setup; }
	}

	public int Index
	{
		set { m_Index = value; }
		get { return m_Index; }
	}

	public int TileSetIndex
	{
		set { m_TileSetIndex = value; }
		get { return m_TileSetIndex; }
	}

	public int TileTypeInteger
	{
		get { return (int)m_TileType; }
	}

	public DungeonStructure TileType
	{
		get { return m_TileType; }
	}

	public bool Start
	{
		get { return m_Start; }
		set { m_Start = value; }
	}

	public bool Finish
	{
		set { m_Finish = value; }
		get { return m_Finish; }
	}

	public bool MainPath
	{
		set { m_MainPath = value; }
		get { return m_MainPath; }
	}

	public int MainPathInteger
	{
		get { return m_MainPath ? 1 : 0; }
	}

	public DungeonRotation DungeonRotation
	{
		set { m_Rotation = value; }
		get { return m_Rotation; }
	}

	public float Rotation
	{
		get 
		{
			// Indexes the 0/90/180/270 table by DungeonRotation, so that enum's values must stay
			// in the range 0 to 3.
			return m_Rotations[(int)m_Rotation];
		}
	}

	public bool CombatRoom
	{
		get { return m_CombatRoom; }
	}

	//returns the neighbouring tile of whatever index you provide it with.
	public Tile GetNeighbour(DungeonDirection a_Index)
	{
		return m_Neighbours[(int)a_Index];
	}

	public Tile[] GetNeighbours()
	{
		return m_Neighbours;
	}

	//sets neighbour for a tile.
	public void SetNeighbour(DungeonDirection a_Index, Tile a_NewNeighbour)
	{
		m_Neighbours[(int)a_Index] = a_NewNeighbour;
	}

	//gath randomy neighbour available that has not been assigned as yet.
	private int GetRandNeighbour()
	{
		//goes through neighbour to see if there are still neighbours left to be processed
		bool l_Unchecked = false;
		for (int l_Count = 0; l_Count < 4; l_Count++)
		{
			if (m_Neighbours[l_Count] != null && !m_Neighbours[l_Count].Checked)
			{
				l_Unchecked = true;
				break;
			}
		}

		if (!l_Unchecked)
		{
			return -1;
		}

		bool l_Found = false;
		do
		{
			// Retries random directions until it hits an unchecked neighbour; the pre-scan
			// guarantees one exists, so this ends.
			int l_Rand = PRNG.Range(0, 4);
			Tile l_Neighbour = m_Neighbours[l_Rand];
			if (l_Neighbour != null && !l_Neighbour.m_Checked)
			{
				l_Found = true;
				return l_Rand;
			}
		} while (!l_Found);

		return -1;
	}

	//adjusts tile to be assigned as certain structure, 
	//and what rotation it should be based on its neighbours.
	public bool CalculateIndex()
	{
		// A start tile with more than one opening keeps its earlier rotation, because only the
		// single-bit masks are matched here.
		if (m_Start)
		{
			//adjust to fit based on neighbour
			if (m_Paths == 1) //INV
			{
				m_Rotation = DungeonRotation.INV;
			}
			else if (m_Paths == 2) //NONE
			{
				m_Rotation = DungeonRotation.NONE;
			}
			else if (m_Paths == 8) //CW
			{
				m_Rotation = DungeonRotation.CW;
			}
			else if (m_Paths == 4) // CCW
			{
				m_Rotation = DungeonRotation.CCW;
			}

			m_TileType = DungeonStructure.START;

			return true;
		}

		//if end is arrived at adjust to fit based on neighbour
		if (m_Finish)
		{
			//if end is arrived at adjust to fit based on neighbour
			if (m_Paths == 1) //INV
			{
				m_Rotation = DungeonRotation.INV;
			}
			else if (m_Paths == 2) //NONE
			{
				m_Rotation = DungeonRotation.NONE;
			}
			else if (m_Paths == 8) //CW
			{
				m_Rotation = DungeonRotation.CW;
			}
			else if (m_Paths == 4) // CCW
			{
				m_Rotation = DungeonRotation.CCW;
			}

			m_TileType = DungeonStructure.FINISH;

			return true;
		}

		if (m_Paths == 1) //(UP)
		{
			m_Rotation = DungeonRotation.INV;
			m_TileType = DungeonStructure.DEAD_END;
			return true;
		}
		else if (m_Paths == 2) //(DOWN)
		{
			m_Rotation = DungeonRotation.NONE;
			m_TileType = DungeonStructure.DEAD_END;
			return true;
		}
		else if (m_Paths == 8) // LEFT
		{
			m_Rotation = DungeonRotation.CW;
			m_TileType = DungeonStructure.DEAD_END;
			return true;
		}
		else if (m_Paths == 4) //RIGHT
		{
			m_Rotation = DungeonRotation.CCW;
			m_TileType = DungeonStructure.DEAD_END;
			return true;
		}
		else if (m_Paths == 8 + 4 + 2 + 1) //FourWay
		{
			m_TileType = DungeonStructure.FOUR_WAY;

			m_Rotation = (DungeonRotation)PRNG.Range(0, 4);
			return true;
		}
		else if (m_Paths == 8 + 4 + 2)
		{
			m_Rotation = DungeonRotation.NONE;
			m_TileType = DungeonStructure.THREE_WAY;
			return true;
		}
		else if (m_Paths == 8 + 4 + 1)
		{
			m_Rotation = DungeonRotation.INV;          
			m_TileType = DungeonStructure.THREE_WAY;
			return true;
		}
		else if (m_Paths == 4 + 2 + 1)
		{
			m_Rotation = DungeonRotation.CCW;         
			m_TileType = DungeonStructure.THREE_WAY;
			return true;
		}
		else if (m_Paths == 8 + 2 + 1)
		{
			m_Rotation = DungeonRotation.CW;  
			m_TileType = DungeonStructure.THREE_WAY;
			return true;
		}
		else if ((m_Paths & 1) != 0 && (m_Paths & 2) != 0)//STRAIGHT PIECE
		{
			m_Rotation = PRNG.Range(0, 2) == 0 ? DungeonRotation.NONE : DungeonRotation.INV;
			m_TileType = DungeonStructure.STRAIGHT;
			return true;
		}
		else if ((m_Paths & 8) != 0 && (m_Paths & 4) != 0)
		{
			m_Rotation = PRNG.Range(0, 2) == 0 ? DungeonRotation.CCW : DungeonRotation.CW;
			m_TileType = DungeonStructure.STRAIGHT;
			return true;
		}
		else //CORNER PIECE
		{
			if ((m_Paths & 1) != 0 && (m_Paths & 8) != 0)
			{
				m_TileType = DungeonStructure.CORNER;
				m_Rotation = DungeonRotation.CW;
			}
			else if ((m_Paths & 1) != 0 && (m_Paths & 4) != 0)
			{
				m_TileType = DungeonStructure.CORNER;
				m_Rotation = DungeonRotation.INV;
			}
			else if ((m_Paths & 2) != 0 && (m_Paths & 8) != 0)
			{
				m_TileType = DungeonStructure.CORNER;
				m_Rotation = DungeonRotation.NONE;
			}
			else if ((m_Paths & 2) != 0 && (m_Paths & 4) != 0)
			{
				m_TileType = DungeonStructure.CORNER;
				m_Rotation = DungeonRotation.CCW;
			}
		}

		return true;
	}

	//gets next tile in line based off the current 
	//tiles neighbour until it hits dead end. should only
	//be used on original traversing path to get the main path
	//of the maze
	public int GetNextTile(int a_PreviousTile)
	{
		for (int l_Neighbour = 0; l_Neighbour < m_Neighbours.Length; l_Neighbour++)
		{
			if (m_Neighbours[l_Neighbour] == null)
				continue;

			if (m_Neighbours[l_Neighbour].TileType == DungeonStructure.DEAD_END ||
				m_Neighbours[l_Neighbour].TileType == DungeonStructure.START ||
				m_Neighbours[l_Neighbour].TileType == DungeonStructure.FINISH)
				continue;

			if (m_Neighbours[l_Neighbour].Index != a_PreviousTile)
				return l_Neighbour;
		}

		return -1;
	}

	//process tile as part of main path if required and assign neighbours
	public int ProcessTile(bool a_MainPath, DungeonDirection a_PrevDirection)
	{
		m_Checked = true;
		int l_NewTile = 0;
		int l_RandNeighbour = GetRandNeighbour();

		//If this is already assigned as a main part of the path then it shouldnt change
		if (!m_MainPath)
			m_MainPath = a_MainPath;

		if (l_RandNeighbour == -1)
		{
			return -1;
		}

		l_NewTile = m_Neighbours[l_RandNeighbour].m_Index;

		switch ((DungeonDirection)l_RandNeighbour)
		{
			case DungeonDirection.UP:
				// Both sides open the shared wall so that the two masks stay in step.
				BreakDownWall(DungeonDirection.UP);
				m_Neighbours[l_RandNeighbour].BreakDownWall(DungeonDirection.DOWN);
				break;
			case DungeonDirection.DOWN:
				BreakDownWall(DungeonDirection.DOWN);
				m_Neighbours[l_RandNeighbour].BreakDownWall(DungeonDirection.UP);
				break;
			case DungeonDirection.RIGHT:
				BreakDownWall(DungeonDirection.RIGHT);
				m_Neighbours[l_RandNeighbour].BreakDownWall(DungeonDirection.LEFT);
				break;
			case DungeonDirection.LEFT:
				BreakDownWall(DungeonDirection.LEFT);
				m_Neighbours[l_RandNeighbour].BreakDownWall(DungeonDirection.RIGHT);
				break;
		}

		return l_NewTile;
	}

	/// <summary>
	/// Adds the bit instead of OR-ing it, so opening the same wall twice would give a different
	/// mask, e.g. UP twice gives 2, which reads as DOWN.
	/// </summary>
	public void BreakDownWall(DungeonDirection a_Dir)
	{
		switch (a_Dir)
		{
			case DungeonDirection.UP:
				m_Paths += 1;
				break;
			case DungeonDirection.DOWN:
				m_Paths += 2;
				break;
			case DungeonDirection.LEFT:
				m_Paths += 8;
				break;
			case DungeonDirection.RIGHT:
				m_Paths += 4;
				break;
		}
	}
}
