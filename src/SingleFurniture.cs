using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Furniture piece on the home grid: tracks its grid cells and orientation, and holds gold that
/// builds up until it is collected.
/// </summary>
public class SingleFurniture : MonoBehaviour {
    public GameObject m_Sparklies;
    public float m_GoldPerDay;
    public float m_CurrentGold;
    public float m_Value = 0;

    public FurnitureType m_FurnitureType;

	//Offset the furniture from the point it sits on
	public Vector3 m_PositionOffset = Vector3.zero;
	
	//Cached Data
	private Vector3 m_OriginalOffset;

	//Grid Data
	public int m_GridSizeX = 1;					//How many spaces long x
	public int m_GridSizeY = 1;					//How many spaces long y
	public Vector2 m_GridPosition = Vector2.zero;	//Position of the furniture relative to the at home grid. Set on placement, saved, and used when resuming rooms
	public string m_FurnitureId;

	//Meta
	public string m_Description = string.Empty;		//If the furniture makes a difference in a combat, say what it is here when we set the menu tip visible
	[HideInInspector]
	public LairCustomiser.FurnitureOrientation m_Orientation;
	[HideInInspector]
	public UILabel m_GoldAmountText;

	public const float m_MaxX = 5f;
	public const float m_MinX = -4f;
	public const float m_BackY = 2.5f;
	public const float m_FrontY = 0.5f;

	public const float m_WallMaxX = 6f;
	public const float m_WallMinX = -6f;
	public const float m_WallHoriBackY = 2.5f;
	public const float m_WallHoriFrontY = -1.5f;
	public const float m_WallBackY = 4.5f;

	void Awake() {
		// Captures the inspector offset before any rotation changes it, so GetOriginalOffset can
		// still report the unrotated value.
		m_OriginalOffset = m_PositionOffset;

		Transform sparklies = transform.Find("particle-GoldSparklies");
		if (sparklies != null) {
			m_Sparklies = sparklies.gameObject;
		}
	}

	//Called by the StandardHome script when deciding where to spawn and then move the furniture piece
	public void SetGridPosition(float xVal, float yVal) {
		// Grid x maps to world x and grid y maps to world z; world height comes only from the
		// offset.
		transform.position = new Vector3(xVal + m_PositionOffset.x, m_PositionOffset.y, yVal + m_PositionOffset.z);
		
		//Save this to call back to it when this piece is destroyed (for instance if we wanna move it)
		m_GridPosition.x = xVal;
		m_GridPosition.y = yVal;
	}
	
	//Called after selecting a new furniture, so that the furniture sets to the current position of where the user is touching
	public void RefreshPosition() {
		transform.position = new Vector3(m_GridPosition.x + m_PositionOffset.x, m_PositionOffset.y /* Don't want to change Y when moving */, m_GridPosition.y + m_PositionOffset.z);
	}

	public Vector3 GetOriginalOffset() {
		return m_OriginalOffset;
	}

	//Rotates the furniture by 90 degrees, if there's an offset then we need to change the position as rotating would move the size by one grid square
	public void RotateCounterClockwise() {
		// Each call turns the piece a quarter turn and moves the orientation one step through
		// Normal, RotatedLeft, OneEighty, RotatedRight and back to Normal.
		transform.rotation *= Quaternion.AngleAxis(-90.0f, Vector3.up);
		switch (m_Orientation) {
		case LairCustomiser.FurnitureOrientation.Normal:
			m_Orientation = LairCustomiser.FurnitureOrientation.RotatedLeft;
			// An even length has no centre cell, so the offset is shifted one cell to keep the
			// footprint on whole squares.
			if (m_GridSizeY % 2 == 0) {
				m_PositionOffset.z -= 1;
			}
			break;
		case LairCustomiser.FurnitureOrientation.RotatedLeft:
			m_Orientation = LairCustomiser.FurnitureOrientation.OneEighty;
			if (m_GridSizeX % 2 == 0) {
				m_PositionOffset.z -= 1;
			}
			break;
		case LairCustomiser.FurnitureOrientation.OneEighty:
			m_Orientation = LairCustomiser.FurnitureOrientation.RotatedRight;
			if (m_GridSizeY % 2 == 0) {
				m_PositionOffset.z += 1;
			}
			break;
		case LairCustomiser.FurnitureOrientation.RotatedRight:
			m_Orientation = LairCustomiser.FurnitureOrientation.Normal;
			if (m_GridSizeX % 2 == 0) {
				m_PositionOffset.z += 1;
			}
			break;
		}
		// Offsets are only swapped for pieces with an even side; odd-by-odd pieces rotate about
		// their centre cell and keep their offset.
		if (m_GridSizeX % 2 == 0 || m_GridSizeY % 2 == 0) {
			Vector3 tempPositionOff = m_PositionOffset;
			m_PositionOffset.x = tempPositionOff.z;
			m_PositionOffset.z = tempPositionOff.x;

			RefreshPosition();
		}
	}

	/// <summary>
	/// Returns every cell the piece covers, always GridSizeX * GridSizeY entries. Example: a 3x1
	/// piece at (2,0) in Normal covers (1,0), (2,0) and (3,0).
	/// </summary>
	public Vector2[] GetGridPositions() {
		//setup the positional layout of the furniture
		Vector2[] positions = new Vector2[m_GridSizeX * m_GridSizeY];

		if (m_Orientation == LairCustomiser.FurnitureOrientation.Normal) {
			int xOff = 0;
			int yOff = 0;

			// Odd sizes above 1 are centred on the grid position: a size of 3 gives an offset of
			// -1, so the cells run -1 to +1.
			if (m_GridSizeX %2 != 0 && m_GridSizeX > 1) {
				xOff = -Mathf.FloorToInt((float)m_GridSizeX / 2f);
			}
			if (m_GridSizeY %2 != 0 && m_GridSizeY > 1) {
				yOff = -Mathf.FloorToInt((float)m_GridSizeY / 2f);
			}

			int posIndex = 0;
			for (int x = 0; x < m_GridSizeX; x++) {
				for (int y = 0; y < m_GridSizeY; y++) {
					positions[posIndex++] = new Vector2(m_GridPosition.x + x + xOff, m_GridPosition.y + y + yOff);
				}
			}
		} else if (m_Orientation == LairCustomiser.FurnitureOrientation.RotatedLeft) {
			int xOff = 0;
			int yOff = 0;

			if (m_GridSizeX %2 != 0 && m_GridSizeX > 1) {
				xOff = -Mathf.FloorToInt((float)m_GridSizeX / 2f);
			}
			if (m_GridSizeY %2 != 0 && m_GridSizeY > 1) {
				yOff = -Mathf.FloorToInt((float)m_GridSizeY / 2f);
			} else if (m_GridSizeY % 2 == 0) {
				yOff = -m_GridSizeY / 2;
			}

			int posIndex = 0;
			for (int x = 0; x < m_GridSizeX; x++) {
				for (int y = 0; y < m_GridSizeY; y++) {
					// Rotated a quarter turn, so x and y are swapped: the Y size runs along grid
					// x.
					positions[posIndex++] = new Vector2(m_GridPosition.x + y + yOff, m_GridPosition.y + x + xOff);
				}
			}
		} else if (m_Orientation == LairCustomiser.FurnitureOrientation.OneEighty) { 
			int xOff = 0;
			int yOff = 0;

			if (m_GridSizeX %2 != 0 && m_GridSizeX > 1) {
				xOff = -Mathf.FloorToInt((float)m_GridSizeX / 2f);
			} else {
				// For even or size-1 sides the footprint extends backwards from the grid position.
				// Example: size 2 gives an offset of -1, covering -1 and 0.
				xOff = -(m_GridSizeX - 1);
			}
			if (m_GridSizeY %2 != 0 && m_GridSizeY > 1) {
				yOff = -Mathf.FloorToInt((float)m_GridSizeY / 2f);
			} else {
				yOff = -(m_GridSizeY - 1); 
			}

			int posIndex = 0;
			for (int x = 0; x < m_GridSizeX; x++) {
				for (int y = 0; y < m_GridSizeY; y++) {
					positions[posIndex++] = new Vector2(m_GridPosition.x +  x + xOff, m_GridPosition.y + y + yOff);
				}
			}
		} else {
			int xOff = 0;
			int yOff = 0;

			if (m_GridSizeX %2 != 0 && m_GridSizeX > 1) {
				xOff = -Mathf.FloorToInt((float)m_GridSizeX / 2f);
			} else if (m_GridSizeX % 2 == 0) {
				xOff = -m_GridSizeX / 2;
			}
			if (m_GridSizeY %2 != 0 && m_GridSizeY > 1) {
				yOff = -Mathf.FloorToInt((float)m_GridSizeY / 2f);
			}

			int posIndex = 0;
			for (int x = 0; x < m_GridSizeX; x++) {
				for (int y = 0; y < m_GridSizeY; y++) {
					positions[posIndex++] = new Vector2(m_GridPosition.x + y + yOff, m_GridPosition.y + x + xOff);
				}
			}
		}

		return positions;
	}

	public void PickUpMoney()
	{
		// Collection needs at least one whole gold; the fraction stays behind and keeps building.
		if (m_CurrentGold >= 1)
		{
			//Pick up gold of each furniture units that's been sitting there, resetting the counters
			int goldPickedUp = CurrentGold();
			// Removes only the whole part. Example: 3.7 leaves 0.7.
			m_CurrentGold -= (int)m_CurrentGold;

			//update the counter in the custom
			LairCustomiser _LairCustomiser = FindObjectOfType(typeof(LairCustomiser)) as LairCustomiser;

			if (_LairCustomiser != null) {
				//Save the current gold to the system, May not be the best way of doing it...?
				List<float> tempGoldList = new List<float>();
				List<float> tempWallGoldList = new List<float>();
				// The saved money lists follow the customiser's furniture order, so this order
				// must match the order used when loading.
				foreach(SingleFurniture temp in _LairCustomiser.m_Furniture) {
					tempGoldList.Add(temp.m_CurrentGold);
				}
				foreach(SingleFurniture temp2 in _LairCustomiser.m_WallFurniture) {
					tempWallGoldList.Add(temp2.m_CurrentGold);
				}
				PersistentPlayerData.m_PlayerData.m_LairData.m_FurnitureMoney = tempGoldList;
				PersistentPlayerData.m_PlayerData.m_LairData.m_WallFurnitureMoney = tempWallGoldList;

				_LairCustomiser.m_Manager.m_GoldLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
			}
		}
	}

    public void MoneyIndicatorOn()
    {
        // The gold label is only updated when the piece has a sparkle effect.
        if (m_Sparklies != null) {
            m_Sparklies.SetActive(true);

            if (m_GoldAmountText != null) {
                m_GoldAmountText.gameObject.SetActive(true);
                int goldPickedUp = CurrentGold();
				//show the gold amount
				if (goldPickedUp >= 1) {
					m_GoldAmountText.text = "+ " + goldPickedUp + " Gold!";
				} else {
					m_GoldAmountText.text = string.Empty;
				}
            }
        }
    }

	public int CurrentGold() {
		// Reported gold is capped at 100, even if more has built up.
		return Mathf.Min((int)m_CurrentGold, 100);
	}
}
