/*
 * Tracks a tile while the level generator builds its path, before it becomes a Tile_2. Each tile
 * picks the action that leads to the next tile, filtered against occupied cells and the
 * generator's limits. A tile may also branch off one dead end. Once its start or finish flags,
 * chosen action and any dead end are set, CalculateIndex turns the links into a direction bitmask.
 * From that mask it picks a structure type and rotation. All tiles share one static counter of
 * tiles created by CreateNextTile.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorkingTile {
	
	/// <summary>
	/// Static, so it counts across every generator and level in the process. CreateDeadEnd does not
	/// add to it.
	/// </summary>
	static public int m_TilesProcessed = 0;
	public TilePoint m_TilePos = new TilePoint(0, 0);

	public bool m_Start = false;
	public bool m_Finish = false;

	public DungeonAction m_ThisAction = DungeonAction.ERROR;
	public DungeonAction m_ActionTaken = DungeonAction.ERROR;

	public DungeonDirection m_EnterDirection = DungeonDirection.ERROR;

	private DungeonLevelGenerator_2 m_Gen = null;

	/// <summary>
	/// The direction from this tile to its dead-end branch. It stays ERROR when there is none and
	/// blocks a second branch.
	/// </summary>
	private DungeonDirection m_AddedEndToDir = DungeonDirection.ERROR;

	/// <summary>
	/// The bitmask read by Tile_2's constructor. It is filled only by FindNeighbours.
	/// </summary>
	public byte	m_Neighbours = 0;
	public DungeonRotation m_Rotation;
	public DungeonStructure m_TileType;
	
	public int m_DistFromStart = -1;

	public WorkingTile( DungeonLevelGenerator_2 a_Generator, DungeonDirection a_EnterDir, DungeonAction a_CurrentAction, TilePoint a_TilePos, int a_DistFromStart ) {
		m_TilePos = a_TilePos;
		
		m_Gen = a_Generator;

		m_ThisAction = a_CurrentAction;
		m_EnterDirection = a_EnterDir;

		m_DistFromStart = a_DistFromStart;
	}

	/// <summary>
	/// Builds a new TilePoint rather than changing the existing one in place.
	/// </summary>
	public void AddToPos( TilePoint a_PosDelta ) {
		m_TilePos = new TilePoint(m_TilePos.x + a_PosDelta.x, m_TilePos.z + a_PosDelta.z);
	}

	public DungeonDirection GetNextTilesEnterDir() {
		return ( GetTilesEnterDir( m_ActionTaken ) );
	}

	public TilePoint GetNextTilesPos() {
		return ( GetTilesPos( m_ActionTaken ) );
	}

	/// <summary>
	/// Gives the direction of travel after the action, which becomes the next tile's entry
	/// direction. FindNeighbours inverts it to point back here.
	/// </summary>
	public DungeonDirection GetTilesEnterDir( DungeonAction a_TakenAction ) {
		return ( DungeonLevelGenerator_2.GetActionAddedToDir( m_EnterDirection, a_TakenAction ) );
	}

	public TilePoint GetTilesPos( DungeonAction a_TakenAction ) {
		return ( DungeonLevelGenerator_2.GetActionAdditionToPos( m_TilePos, m_EnterDirection, a_TakenAction ) );
	}

	/// <summary>
	/// Candidates come from the action this tile was entered with. An action is kept only if its
	/// target cell is free and, when m_DisableTurningBack is on, it doesn't head DOWN. A turn must
	/// also stay under m_MaxCornerString, and FORWARD under m_MaxStraightString. A limit of zero or
	/// less means unlimited. Returns null if nothing survives, so the caller must handle a path
	/// that is boxed in.
	/// </summary>
	public WorkingTile CreateNextTile( int a_CurrentStraightString, int a_CurrentCornerString ) {
		
		List<DungeonAction> t_Actions	= new List<DungeonAction>( DungeonLevelGenerator_2.GetPossibleActions( m_ThisAction ) );
		List<DungeonAction> t_Pool		= new List<DungeonAction>();

		foreach( DungeonAction t_Action in t_Actions ) {
			if( !m_Gen.HasTileAtPos( DungeonLevelGenerator_2.GetActionAdditionToPos( m_TilePos, m_EnterDirection, t_Action ) ) ) {
				if( !m_Gen.m_DisableTurningBack || DungeonLevelGenerator_2.GetActionAddedToDir( m_EnterDirection, t_Action ) != DungeonDirection.DOWN ) {
					if( t_Action != DungeonAction.FORWARD ) {
						if( m_Gen.m_MaxCornerString <= 0 || a_CurrentCornerString < m_Gen.m_MaxCornerString ) {
							t_Pool.Add( t_Action );
						}
					} else {
						if( m_Gen.m_MaxStraightString <= 0 || a_CurrentStraightString < m_Gen.m_MaxStraightString ) {
							t_Pool.Add( t_Action );
						}
					}
				}
			}
		}

		if( t_Pool.Count == 0 ) {
			return ( null );
		} else {
			
			DungeonAction t_ThisPick = DungeonAction.ERROR;

			if( t_Pool.Count == 1 ) {
				t_ThisPick = t_Pool[0];
			} else {
				
				// With FORWARD favoured at 0.7 in the pool {FORWARD, LEFT, RIGHT}, a roll of 0.4
				// picks FORWARD. A roll of 0.9 removes FORWARD and chooses between LEFT and RIGHT
				// with Range(0, 2).
				if( t_Pool.Contains( DungeonAction.FORWARD ) ) {
					if( m_Gen.m_ForwardFavour > 0 ) {
						if( PRNG.value <= m_Gen.m_ForwardFavour ) {
							t_ThisPick = DungeonAction.FORWARD;
						} else {
							t_Pool.Remove( DungeonAction.FORWARD );
							int t_Rand = PRNG.Range( 0, t_Pool.Count );
							t_ThisPick = t_Pool[t_Rand];
						}
					} else {
						int t_RandPick = PRNG.Range( 0, t_Pool.Count );
						t_ThisPick = t_Pool[t_RandPick];
					}
				} else {
					int t_RandPick = PRNG.Range( 0, t_Pool.Count );
					t_ThisPick = t_Pool[t_RandPick];
				}
			}
			
			// Must be set before the two GetNextTiles calls below, which read it.
			m_ActionTaken = t_ThisPick;

			m_TilesProcessed++;

			WorkingTile t_ReturnTile = new WorkingTile( m_Gen, GetNextTilesEnterDir(), t_ThisPick, GetNextTilesPos(), m_DistFromStart + 1 );
			return ( t_ReturnTile );
		}
	}
	
	/// <summary>
	/// For example, {LEFT, FORWARD} gives "LEFT, FORWARD, " with a trailing separator.
	/// </summary>
	private string ReturnActionPoolString( List<DungeonAction> a_Pool ) {
		string t_ReturnString = string.Empty;

		foreach( DungeonAction t_Action in a_Pool ) {
			t_ReturnString += t_Action.ToString() + ", ";
		}

		return ( t_ReturnString );
	}

	/// <summary>
	/// Start tiles have no back link and finish tiles no forward link. The dead-end bit is added as
	/// well, whether or not a branch was made.
	/// </summary>
	private void FindNeighbours() {
		m_Neighbours = 0;
		
		if( !m_Start ) {
			m_Neighbours += (byte)DungeonLevelGenerator_2.DungeonDirToDirBits( DungeonLevelGenerator_2.InvertDir( m_EnterDirection ) );
		}
		
		m_Neighbours += (byte)DungeonLevelGenerator_2.DungeonDirToDirBits( m_AddedEndToDir );
		
		if( !m_Finish ) {
			m_Neighbours += (byte)DungeonLevelGenerator_2.DungeonDirToDirBits( DungeonLevelGenerator_2.GetActionAddedToDir( m_EnterDirection, m_ActionTaken ) );
		}
	}

	/// <summary>
	/// Call only after m_Start, m_Finish, m_ActionTaken and any dead end are final, since the mask
	/// is rebuilt from them. Returns true on every path. A mask matching no case leaves the type
	/// and rotation as they were.
	/// </summary>
	public bool CalculateIndex() {
		
		FindNeighbours();
		
		// A start or finish tile keeps its own type. Its single link only chooses the rotation.
		if( m_Start ) {
			if( m_Neighbours == (int)DirBits.UP ) {
				m_Rotation = DungeonRotation.INV;
			} else if( m_Neighbours == (int)DirBits.DOWN ) {
				m_Rotation = DungeonRotation.NONE;
			} else if( m_Neighbours == (int)DirBits.LEFT ) {
				m_Rotation = DungeonRotation.CW;
			} else if( m_Neighbours == (int)DirBits.RIGHT ) {
				m_Rotation = DungeonRotation.CCW;
			}
			
			m_TileType = DungeonStructure.START;
			return ( true );
		}
		
		if( m_Finish ) {
			if( m_Neighbours == (int)DirBits.UP ) {
				m_Rotation = DungeonRotation.INV;
			} else if( m_Neighbours == (int)DirBits.DOWN ) {
				m_Rotation = DungeonRotation.NONE;
			} else if( m_Neighbours == (int)DirBits.LEFT ) {
				m_Rotation = DungeonRotation.CW;
			} else if( m_Neighbours == (int)DirBits.RIGHT ) {
				m_Rotation = DungeonRotation.CCW;
			}
			
			m_TileType = DungeonStructure.FINISH;
			return ( true );
		}
		
		if( m_Neighbours == (int)DirBits.UP ) {
			m_Rotation = DungeonRotation.INV;
			m_TileType = DungeonStructure.DEAD_END;
			return ( true );
		}
		
		if( m_Neighbours == (int)DirBits.DOWN ) {
			m_Rotation = DungeonRotation.NONE;
			m_TileType = DungeonStructure.DEAD_END;
			return ( true );
		}
		
		if( m_Neighbours == (int)DirBits.LEFT ) {
			m_Rotation = DungeonRotation.CW;
			m_TileType = DungeonStructure.DEAD_END;
			return ( true );
		}
		
		if( m_Neighbours == (int)DirBits.RIGHT ) {
			m_Rotation = DungeonRotation.CCW;
			m_TileType = DungeonStructure.DEAD_END;
			return ( true );
		}
		
		// A crossing looks the same from every side, so any of the four rotations is picked at
		// random.
		if( m_Neighbours == ( (int)DirBits.UP | (int)DirBits.DOWN | (int)DirBits.LEFT | (int)DirBits.RIGHT ) ) {
			m_TileType = DungeonStructure.FOUR_WAY;
			m_Rotation = (DungeonRotation)( PRNG.Range( 0, 4 ) );
			return ( true );
		}
		
		// For a three-way tile, the missing side sets the rotation: no UP gives NONE, no DOWN INV,
		// no LEFT CCW, and no RIGHT CW.
		if( m_Neighbours == ( (int)DirBits.DOWN | (int)DirBits.LEFT | (int)DirBits.RIGHT ) ) {
			m_Rotation = DungeonRotation.NONE;
			m_TileType = DungeonStructure.THREE_WAY;
			return ( true );
		}
		
		if( m_Neighbours == ( (int)DirBits.UP | (int)DirBits.LEFT | (int)DirBits.RIGHT ) ) {
			m_Rotation = DungeonRotation.INV;
			m_TileType = DungeonStructure.THREE_WAY;
			return ( true );
		}
		
		if( m_Neighbours == ( (int)DirBits.UP | (int)DirBits.DOWN | (int)DirBits.RIGHT ) ) {
			m_Rotation = DungeonRotation.CCW;
			m_TileType = DungeonStructure.THREE_WAY;
			return ( true );
		}
		
		if( m_Neighbours == ( (int)DirBits.UP | (int)DirBits.DOWN | (int)DirBits.LEFT ) ) {
			m_Rotation = DungeonRotation.CW;
			m_TileType = DungeonStructure.THREE_WAY;
			return ( true );
		}
		
		// Three and four links were handled above, so these bit tests only see exactly two links.
		// Opposite links pick one of two equal rotations at random.
		if( ( m_Neighbours & (int)DirBits.UP ) != 0 && ( m_Neighbours & (int)DirBits.DOWN ) != 0 ) {
			m_Rotation = (DungeonRotation)( ( PRNG.Range( 0, 2 ) == 0 ) ? 0 : 2 );
			m_TileType = DungeonStructure.STRAIGHT;
			return ( true );
		}
		
		if( ( m_Neighbours & (int)DirBits.LEFT ) != 0 && ( m_Neighbours & (int)DirBits.RIGHT ) != 0 ) {
			m_Rotation = (DungeonRotation)( ( PRNG.Range( 0, 2 ) == 0 ) ? 3 : 1 );
			m_TileType = DungeonStructure.STRAIGHT;
			return ( true );
		}
		
		//We don't have a straight so we HAVE to construct a corner!
		
		if( ( m_Neighbours & (int)DirBits.UP ) != 0 && ( m_Neighbours & (int)DirBits.LEFT ) != 0 ) {
			m_TileType = DungeonStructure.CORNER;
			m_Rotation = DungeonRotation.CW;
		}
		
		else if( ( m_Neighbours & (int)DirBits.UP ) != 0 && ( m_Neighbours & (int)DirBits.RIGHT ) != 0 ) {
			m_TileType = DungeonStructure.CORNER;
			m_Rotation = DungeonRotation.INV;
		}
		
		else if( ( m_Neighbours & (int)DirBits.DOWN ) != 0 && ( m_Neighbours & (int)DirBits.LEFT ) != 0 ) {
			m_TileType = DungeonStructure.CORNER;
			m_Rotation = DungeonRotation.NONE;
		}
		
		else if( ( m_Neighbours & (int)DirBits.DOWN ) != 0 && ( m_Neighbours & (int)DirBits.RIGHT ) != 0 ) {
			m_TileType = DungeonStructure.CORNER;
			m_Rotation = DungeonRotation.CCW;
		}
		
		return ( true );
	}
	
	/// <summary>
	/// A branch is allowed only on a middle tile whose path went straight on and which has no
	/// branch yet. At least one action from its entry action must reach a free cell.
	/// </summary>
	public bool CanHaveDeadEnd() {
		
		if( m_Start || m_Finish ) {
			return ( false );
		}
		
		if( m_ActionTaken != DungeonAction.FORWARD ) {
			return ( false );
		}
		
		if( m_AddedEndToDir != DungeonDirection.ERROR ) {
			return ( false );
		}
		
		List<DungeonAction> t_Actions = new List<DungeonAction>( DungeonLevelGenerator_2.GetPossibleActions( m_ThisAction ) );
		List<DungeonAction> t_Pool = new List<DungeonAction>();
		
		foreach( DungeonAction t_Action in t_Actions ) {
			if( !m_Gen.HasTileAtPos( DungeonLevelGenerator_2.GetActionAdditionToPos( m_TilePos, m_EnterDirection, t_Action ) ) ) {
				t_Pool.Add( t_Action );
			}
		}
		
		return ( t_Pool.Count > 0 );
	}
	
	/// <summary>
	/// Unlike CreateNextTile, this ignores the turning-back and string limits. It leaves
	/// m_ActionTaken alone, so the main path is unchanged. Only m_AddedEndToDir records the branch
	/// for FindNeighbours.
	/// </summary>
	public WorkingTile CreateDeadEnd() {
		
		List<DungeonAction> t_Actions = new List<DungeonAction>( DungeonLevelGenerator_2.GetPossibleActions( m_ThisAction ) );
		List<DungeonAction> t_Pool = new List<DungeonAction>();
		
		foreach( DungeonAction t_Action in t_Actions ) {
			if( !m_Gen.HasTileAtPos( DungeonLevelGenerator_2.GetActionAdditionToPos( m_TilePos, m_EnterDirection, t_Action ) ) ) {
				t_Pool.Add( t_Action );
			}
		}
		
		// Warns and falls through to return null when CanHaveDeadEnd was not checked first.
		if( t_Pool.Count == 0 ) {
			Debug.LogWarning( "Attempted to add Dead End to tile that couldn't??? Crap." );
		} else {
			DungeonAction t_ThisPick = DungeonAction.ERROR;
			
			if( t_Pool.Count == 1 ) {
				t_ThisPick = t_Pool[0];
			} else {
				int t_RandPick = PRNG.Range( 0, t_Pool.Count );
				t_ThisPick = t_Pool[t_RandPick];
			}
			m_AddedEndToDir = GetTilesEnterDir( t_ThisPick );
			return ( new WorkingTile( m_Gen, GetTilesEnterDir( t_ThisPick ), t_ThisPick, GetTilesPos( t_ThisPick ), m_DistFromStart + 1 ) );
		}
		
		return ( null );
	}

}
