/*
 * Tracks which room tile of a square grid the player is standing in, and raises static events when
 * that tile changes. It also feeds raster data from the rooms around a central tile into an
 * obstacle grid. Init must run before Update does anything: it finds the raster system if none is
 * set, copies the cell size and grid dimensions, records the starting tile and rasterises. Tile
 * indices are row-major with m_GridSizeY as the row stride, and PosToTileIndex, TileIndexToPos and
 * GetNeighboursToIndex all share that layout.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public struct TilePoint 
{
    public int x;
	public int z;

    public TilePoint(int a_X, int a_Z)
    {
        x = a_X;
        z = a_Z;
    }
}

public class Room_Rasterise_Manager : MonoBehaviour
{
	public Transform m_Player;

	public PathGridComponent m_PathGrid;
	public a_PrebuiltGridComponent m_ObstacleGrid;

	public a_PreRasterSystem m_RasterData;

	public Vector3 m_GridStartPos;
	float m_GridCellSize;

	int m_GridSizeX;
	int m_GridSizeY;

	int m_CurrentPlayerTile;

	/// <summary>
	/// Number of grid cells along one side of a tile; multiplied by m_GridCellSize it gives the
	/// tile width in world units.
	/// </summary>
	int m_RoomSize = 44;

	bool m_HasInitialised = false;

	public static event Action<int> TileActivated;
	public static event Action<int> TileDeactivated;
    public static event Action<int, Vector3> TileEntered;

    public int GetTileCount()
    {
        return m_GridSizeX * m_GridSizeY;
    }

	void Awake () 
	{
		if ( JALVIBEXApplication.loadedLevelName != "scGameLevel_Room" ) 
		{
			this.gameObject.SetActive( false );
			return;
		}
	}

	public void Init()
	{
        if (m_RasterData == null)
        {
		    m_RasterData = FindObjectOfType(typeof(a_PreRasterSystem)) as a_PreRasterSystem;
        }

        m_GridCellSize = m_PathGrid.m_cellSize;
		m_GridSizeX = m_RasterData.m_GridX;
		m_GridSizeY = m_RasterData.m_GridY;

		// Seeding the current tile here means the first Update raises no events unless the player
		// has already crossed into another tile.
		m_CurrentPlayerTile = PosToTileIndex( m_Player.position );

        RasteriseCollisions();
		m_HasInitialised = true;
	}

	void Update()
	{
		if ( m_HasInitialised )
		{		
			int curTile = PosToTileIndex( m_Player.transform.position );
				
			if ( curTile != m_CurrentPlayerTile )
			{
				// The old tile is deactivated before the new one is activated, and the entered
				// event comes last with the player's position.
				TileDeactivatedEvent ( m_CurrentPlayerTile );
				
				m_CurrentPlayerTile = curTile;
				
				TileActivatedEvent( m_CurrentPlayerTile );
				TileEnteredEvent( curTile, m_Player.transform.position );
			}
		}
	}
	
	public void RasteriseCollisions()
	{
		m_PathGrid.transform.position = (Vector3.zero - new Vector3(33,0,33));
		m_PathGrid.Refresh();
	
		Debug.Log("Rasterizing Grid.");
		
		// Nine default rotations are passed along, one per slot of the 3x3 neighbourhood.
		DungeonRotation[] dungeonRotations = new DungeonRotation[9];

		List<ushort>[] neighbours = new List<ushort>[9];
		// The neighbourhood is always centred on tile index 4, not on the player's tile; slots
		// marked -1 stay null in neighbours.
		int[] validNbs = GetNeighboursToIndex(4);

		for (int i = 0; i < validNbs.Length; i++)
		{
			if ( validNbs[i] != -1 )
			{
				neighbours[i] = new List<ushort>();

				for ( int j = 0 ; j < m_RasterData.m_RasterRooms[validNbs[i]].m_RasterData.Count ; j ++ )
				{
					// Each value is cast to ushort, so values outside 0 to 65535 wrap.
					neighbours[i].Add( (ushort)(m_RasterData.m_RasterRooms[validNbs[i]].m_RasterData[j]) );
				}
			}
		}

		m_ObstacleGrid.Rasterize(neighbours, dungeonRotations);
	}
	
	public int PosToTileIndex( Vector3 a_Position )
	{
		// The width is truncated to an int; a width of 0 leaves both indices at 0, so the result
		// is tile 0.
		int tileWidth = (int)( m_RoomSize * m_GridCellSize );
		int tileMapIndexX = 0;
		int tileMapIndexZ = 0;

		if ( tileWidth > 0 )
		{
			// The difference is cast before the integer division, and the cast truncates toward
			// zero. For example, an offset of 100 with a tile width of 44 gives column 2, and an
			// offset of -10 gives 0, not -1.
			tileMapIndexX = (int)( a_Position.x - m_GridStartPos.x) / tileWidth;
			tileMapIndexZ = (int)( a_Position.z - m_GridStartPos.z) / tileWidth;
		}
		
		return tileMapIndexX + tileMapIndexZ * m_GridSizeY;
	}

	public Vector3 TileIndexToPos( int a_TileIndex )
	{
		// This inverts PosToTileIndex: with m_GridSizeY 3, index 7 gives column 1, row 2.
		// m_RoomSize/4 is integer division (11) and is added in world units regardless of the cell
		// size.
		int tileIndexX = a_TileIndex % m_GridSizeY;
		int tileIndexZ = a_TileIndex / m_GridSizeY;

		float posX = (float)(tileIndexX) * m_RoomSize * m_GridCellSize + m_GridStartPos.x + m_RoomSize/4;
		float posZ = (float)(tileIndexZ) * m_RoomSize * m_GridCellSize + m_GridStartPos.z + m_RoomSize/4;

		return new Vector3( posX, 0.0f, posZ );
	}
	
	public int[] GetNeighboursToIndex( int a_CentralIndex )
	{
		// The 3x3 block is stored row by row, so slot 4 is the centre itself.
		int[] retVal = {a_CentralIndex - m_GridSizeY - 1, a_CentralIndex - m_GridSizeY, a_CentralIndex - m_GridSizeY + 1,
						a_CentralIndex -              1, a_CentralIndex, a_CentralIndex + 1,
						a_CentralIndex + m_GridSizeY - 1, a_CentralIndex + m_GridSizeY, a_CentralIndex + m_GridSizeY + 1};

						
		int indexZ = a_CentralIndex % m_GridSizeY;
		int indexX = a_CentralIndex / m_GridSizeY;
		
		// Slots that would fall off the first or last column or row are set to -1. For example,
		// index 0 keeps only slots 4, 5, 7 and 8.
		if ( ( indexZ - 1 ) < 0 )
		{
			retVal[0] = -1;
			retVal[3] = -1;
			retVal[6] = -1;
		}

		if ( ( indexZ + 1 ) >= m_GridSizeY ) 
		{
			retVal[2] = -1;
			retVal[5] = -1;
			retVal[8] = -1;
		}

		if ( ( indexX - 1 ) < 0 )
		{
			retVal[0] = -1;
			retVal[1] = -1;
			retVal[2] = -1;
		}

		if ( ( indexX + 1 ) >= m_GridSizeX ) 
		{
			retVal[6] = -1;
			retVal[7] = -1;
			retVal[8] = -1;
		}
		
		return retVal;
	}
	
	void TileActivatedEvent( int tileIndex ) 
	{
    	if (TileActivated != null) 
		{
        	TileActivated( tileIndex );
    	}
  	}

	void TileDeactivatedEvent( int tileIndex ) 
	{
		if (TileDeactivated != null) 
		{
			TileDeactivated( tileIndex );
		}
	}

    void TileEnteredEvent(int a_TileIndex, Vector3 a_Position)
    {
        if (TileEntered != null)
        {
            TileEntered(a_TileIndex, a_Position);
        }
    }

	void OnDrawGizmos()
	{
		// Each loop draws one more line than there are tiles on that axis, which closes the outer
		// edges of the grid.
		for ( int i = 0 ; i <= m_GridSizeX ; i ++ )
		{
			Debug.DrawLine( m_GridStartPos + Vector3.forward * (i * ( m_GridCellSize * m_RoomSize ) ), m_GridStartPos + Vector3.forward * (i * ( m_GridCellSize * m_RoomSize) ) + Vector3.right * (m_GridSizeY * (m_GridCellSize * m_RoomSize)), Color.red );
		}

		for ( int i = 0 ; i <= m_GridSizeY ; i ++ )
		{
			Debug.DrawLine( m_GridStartPos + (Vector3.right * (i * ( m_GridCellSize * m_RoomSize) ) ), m_GridStartPos + (Vector3.right * (i * ( m_GridCellSize * m_RoomSize) ) ) + (Vector3.forward * (m_GridSizeX * ( m_GridCellSize * m_RoomSize)) )  , Color.red );
		}

	}
}
