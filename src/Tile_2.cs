/*
 * A placed dungeon tile for the running level, built from a finished WorkingTile and tied to a
 * TileManager_2. The constructor copies the tile's type, rotation, flags and distance, and derives
 * a world position from its grid cell. PopulateSceneData fetches the collider, spawn point and
 * barrier instances by scene name. Activate and Deactivate then switch the heavy scene root on and
 * off. Neighbour queries check the copied direction bits and ask the manager for the tile in the
 * adjacent cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tile_2 {

	public TilePoint m_TilePos = new TilePoint(0, 0);

	public bool m_Start = false;
	public bool m_Finish = false;


	/// <summary>
	/// The key passed to every manager lookup. It is read and written through TileSceneTag.
	/// </summary>
	private string m_TileSceneName;
	private string m_TileDBTag;

	/// <summary>
	/// One flag per direction, indexed by casting DungeonDirection values 0 to 3 to int.
	/// </summary>
	private bool[] m_HasNeighbours = new bool[4];

	/// <summary>
	/// -1 until the constructor copies the generator's step count.
	/// </summary>
	private int m_DistFromStart = -1;
	
	private DungeonStructure m_TileType = DungeonStructure.ERROR;
	public DungeonDirection m_EnterDir = DungeonDirection.ERROR;

	private DungeonRotation m_Rotation = DungeonRotation.ERROR;
	public DungeonRotation DungeonRotation {
		get { return m_Rotation; }
		set { m_Rotation = value; }
	}

	public string TileSceneTag {
		get { return m_TileSceneName; }
		set { m_TileSceneName = value; }
	}
	public string TileDBTag {
		get { return m_TileDBTag; }
		set { m_TileDBTag = value; }
	}

	private bool m_IsActive = false;

	public bool isActive {
		get { return m_IsActive; }
	}

	private TileSpawnPointData		m_SpawnPointData = null;
	private GameObject				m_ColliderData = null;
	private GameObject				m_LoadedScene = null;
	private GameObject				m_Barrier = null;
	private Vector3					m_Position = Vector3.zero;
	private TileManager_2			m_Manager;

	public TileSpawnPointData SpawnPointData {
		get { return m_SpawnPointData; }
		set { m_SpawnPointData = value; }
	}

	public int DistFromStart { get { return m_DistFromStart; } }

	public Vector3 Position {
		get { return m_Position; }
		set { m_Position = value; }
	}
	
	public DungeonStructure TileType { get { return m_TileType; } }
	public bool Start { get { return m_Start; } set { m_Start = value; } }
	public bool Finish { get { return m_Finish; } set { m_Finish = value; } }

	public GameObject Barrier { get { return m_Barrier; } }

	public Tile_2( WorkingTile a_GeneratedData, TileManager_2 a_Manager ) {

		m_Rotation = a_GeneratedData.m_Rotation;
		m_TileType = a_GeneratedData.m_TileType;
		m_Start = a_GeneratedData.m_Start;
		m_Finish = a_GeneratedData.m_Finish;
		m_DistFromStart = a_GeneratedData.m_DistFromStart;

		m_TilePos = a_GeneratedData.m_TilePos;
		// Grid z grows away from world z, so it is negated. For example, if TileSize were 10, cell
		// (2,3) would sit at (20, 0, -30).
		m_Position = new Vector3( m_TilePos.x * TileManager_2.TileSize, 0, -m_TilePos.z * TileManager_2.TileSize );
		m_Manager = a_Manager;

		m_EnterDir = a_GeneratedData.m_EnterDirection;
		
		// Tests each direction's bit in the generator's mask. Only the first four DungeonDirection
		// values are treated as directions.
		for( int i = 0; i < 4; i++ ) {
			if( ( a_GeneratedData.m_Neighbours & (int)DungeonLevelGenerator_2.DungeonDirToDirBits( (DungeonDirection)i ) ) > 0 ) {
				m_HasNeighbours[i] = true;
			} else {
				m_HasNeighbours[i] = false;
			}
		}
	}

	public void SetManager( TileManager_2 a_Manager ) {
		m_Manager = a_Manager;
	}

	/// <summary>
	/// Needs m_Manager and TileSceneTag set first. Each instance is skipped if the manager returns
	/// null. Each one is moved to the tile and turned about the up axis by the angle that
	/// m_Rotations gives for this tile's rotation, after Deg2Rad conversion.
	/// </summary>
	public void PopulateSceneData() {
		m_ColliderData		= m_Manager.GetColliderInstance( m_TileSceneName );
		m_SpawnPointData	= m_Manager.GetSpawnDataInstance( m_TileSceneName );
		m_Barrier			= m_Manager.GetBarrierInstance( m_TileSceneName );

		if( m_ColliderData != null ) {
			m_ColliderData.transform.position = m_Position;
			m_ColliderData.transform.RotateAround( Vector3.up, Mathf.Deg2Rad * TileManager_2.m_Rotations[(int)m_Rotation] );
		}

		if( m_SpawnPointData != null ) {
			m_SpawnPointData.transform.position = m_Position;
			m_SpawnPointData.transform.RotateAround( Vector3.up, Mathf.Deg2Rad * TileManager_2.m_Rotations[(int)m_Rotation] );
		}
		
		if( m_Barrier != null ) {
			m_Barrier.transform.position = m_Position;
			m_Barrier.transform.RotateAround( Vector3.up, Mathf.Deg2Rad * TileManager_2.m_Rotations[(int)m_Rotation] );
		}
	}

	/// <summary>
	/// Places a scene instance the same way as the collider data. It hides the barrier because the
	/// full scene now fills the tile. The instance is not kept, so Deactivate does not release it.
	/// </summary>
	public void LoadFullScene() {
		GameObject t_Scene = m_Manager.GetSceneInstance( m_TileSceneName );

		if( t_Scene != null ) {
			t_Scene.transform.position = m_Position;
			t_Scene.transform.RotateAround( Vector3.up, Mathf.Deg2Rad * TileManager_2.m_Rotations[(int)m_Rotation] );
		}

		if( m_Barrier != null ) {
			m_Barrier.SetActive( false );
		}
	}

	public void Activate() {
		// The guard makes repeated calls harmless and pairs each activation with one Deactivate.
		if( !m_IsActive ) {

			if( m_ColliderData != null ) {
				m_ColliderData.SetActiveRecursively( true );
			}

			// The root comes from the manager, so the same object may have been placed by another
			// tile before.
			m_LoadedScene = m_Manager.GetTileScene( m_TileSceneName ).m_SceneRoot;

			m_LoadedScene.transform.position = m_Position;
			// RotateAround adds to the current orientation. Zeroing the angles first keeps a
			// reused root from stacking rotations left by an earlier tile.
			m_LoadedScene.transform.eulerAngles = Vector3.zero;
			m_LoadedScene.transform.RotateAround( Vector3.up, Mathf.Deg2Rad * TileManager_2.m_Rotations[(int)m_Rotation]);

			m_LoadedScene.SetActiveRecursively( true );

			if( m_Barrier != null ) {
				m_Barrier.SetActive( false );
			}

			m_IsActive = true;
		}
	}

	public void Deactivate() {
		if( m_IsActive ) {
			if( m_ColliderData != null ) {
				m_ColliderData.SetActiveRecursively( false );
			}

			ReleaseTileScene();


			m_IsActive = false;
		}
	}

	/// <summary>
	/// Only reached from Deactivate while active, so m_LoadedScene was set by Activate. The angles
	/// are zeroed again before the root is handed back.
	/// </summary>
	private void ReleaseTileScene() {
		m_LoadedScene.transform.eulerAngles = Vector3.zero;
		m_LoadedScene.SetActiveRecursively( false );
		m_LoadedScene = null;
	}

	public string Serialize() {
		return ( string.Empty );
	}

	public bool HasNeighbourAt( DungeonDirection a_Dir ) {
		return m_HasNeighbours[(int)a_Dir];
	}

	/// <summary>
	/// Returns only the neighbours that exist, in direction order, so an index does not tell the
	/// direction.
	/// </summary>
	public Tile_2[] GetNeighbours() {
		List<Tile_2> t_Data = new List<Tile_2>();

		for( int i = 0; i < 4; i++ ) {
			if( HasNeighbourAt( (DungeonDirection)i ) ) {
				TilePoint t_Pos = DungeonLevelGenerator_2.AddDirToPos( m_TilePos, (DungeonDirection)i );
				if( m_Manager.GetTile( t_Pos ) != null ) {
					t_Data.Add( m_Manager.GetTile( t_Pos ) );
				}
			}
		}

		return ( t_Data.ToArray() );
	}

	/// <summary>
	/// Always returns four entries indexed by direction. An entry is null where there is no link or
	/// the manager holds no tile at that cell.
	/// </summary>
	public Tile_2[] GetFullNeighbours() {
		List<Tile_2> t_Data = new List<Tile_2>();
		
		for( int i = 0; i < 4; i++ ) {
			if( HasNeighbourAt( (DungeonDirection)i ) ) {
				TilePoint t_Pos = DungeonLevelGenerator_2.AddDirToPos( m_TilePos, (DungeonDirection)i );
				if( m_Manager.GetTile( t_Pos ) != null ) {
					t_Data.Add( m_Manager.GetTile( t_Pos ) );
				} else {
					t_Data.Add( null );
				}
			} else {
				t_Data.Add( null );
			}
		}
		
		return ( t_Data.ToArray() );
	}

	public Tile_2 GetTileNeighbourInDir( DungeonDirection a_Dir ) {
		if( HasNeighbourAt( a_Dir ) ) {
			TilePoint t_Pos = DungeonLevelGenerator_2.AddDirToPos( m_TilePos, a_Dir );
			if( m_Manager.GetTile( t_Pos ) != null ) {
				return ( m_Manager.GetTile( t_Pos ) );
			}
		}

		return ( null );
	}

	/// <summary>
	/// Joins the DB tag with the grid cell. For example, tag "room" at (2,3) gives "roomX2Z3".
	/// </summary>
	public string TileSerial() {
		string t_ReturnString = m_TileDBTag;
		t_ReturnString += "X" + m_TilePos.x.ToString() + "Z" + m_TilePos.z.ToString();
		return ( t_ReturnString );
	}

}
