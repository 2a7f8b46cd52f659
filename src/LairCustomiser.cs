/*
 * Lets the player place, select, move, rotate and delete lair furniture on a floor grid and a set
 * of wall mount points, and handles pointer input around the pet outside furniture mode.
 * FurnitureMode switches modes, and Update drives input each frame. Holding a list button spawns a
 * preview (SpawnFurniture), dragging moves it and releasing commits it (SetFurniture); placed
 * pieces are picked with SelectFurniture, then moved or rotated and released with
 * DeselectFurniture. Occupancy lives in m_Grid and m_WallGrid; SelectFurniture frees a piece's
 * squares and DeselectFurniture re-occupies them, so the two must be paired.
 * RecheckValidityOfFurniture fills m_LastFurniturePositions and m_LastFurnitureValid, which the
 * placement, highlight and release code then read. LoadInFurniture, SetFurnitureInInventory and
 * AddMoneyToFurniture rebuild pieces and prefabs from saved and database data and accrue and save
 * gold.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LairCustomiser : MonoBehaviour 
{

	/// <summary>
	/// The four quarter-turn facings. ChangeRotation steps Normal, RotatedLeft, OneEighty,
	/// RotatedRight, so the numeric values are not in rotation order.
	/// </summary>
	public enum FurnitureOrientation
	{
		Normal = 0,
		RotatedLeft = 1,
		RotatedRight = 2,
		OneEighty = 3,
	};
	
	/// <summary>
	/// Side of the room a wall piece hangs on, as returned by GetWhichWall, which yields only Left,
	/// Middle or Right.
	/// </summary>
	public enum WallOrientation
	{
		Left = 0,
		Middle = 1,
		Right = 2,
		COUNT = 3,
	};
	
	//Define variables here
	public Camera m_3DCamera;
	public GameObject m_SelectionCubePrefab;
	public GameObject m_SelectionCubeInvalid;
	public GameObject m_GridLines;
	public SingleFurniture m_ChairPrefab;
	/// <summary>
	/// Height bounds for the 3D camera. Update raises it toward m_CamMaxY in furniture mode and
	/// lowers it toward m_CamMinY otherwise, at 5 units per second.
	/// </summary>
	public float m_CamMaxY = 6.0f;
	public float m_CamMinY = 1.88f;

	/// <summary>
	/// Pitch limits in degrees. Update compares them with the signed pitch and tilts down to the
	/// first in furniture mode and back up to the second otherwise.
	/// </summary>
	public float m_CamLookDownAngle = 39.38f;
	public float m_CamLookUpAngle = 2.501f;

	public GameObject m_PetButtons;
	public UIButton m_FurnitureModeButton;

	public GameObject m_FurnitureButtons;
	public GameObject m_FurnitureEditButtons;
	
	public UIButton m_RotateFurnitureButton;

	/// <summary>
	/// Preview piece spawned from the list and not yet placed. It is created by SpawnFurniture and
	/// set to null by SetFurniture after a successful placement.
	/// </summary>
	private SingleFurniture m_CurrentChair;
	/// <summary>
	/// Rebuilt by SetFurnitureInInventory. SpawnFurniture and LoadInFurniture pick prefabs from it
	/// by matching m_FurnitureId.
	/// </summary>
	public SingleFurniture[] m_FurniturePrefabs;
	
	/// <summary>
	/// Facing that newly spawned floor pieces are turned to. It advances one step on every R key
	/// press in furniture mode.
	/// </summary>
	private FurnitureOrientation m_SetOrientation = FurnitureOrientation.Normal;

	/// <summary>
	/// Floor square (i, j) sits at world x = -4 + i, z = 0.5 + j, so x runs -4..6 and z 0.5..6.5.
	/// The 17 wall mounts are 7 per side wall plus 3 high spots.
	/// </summary>
	public const int m_GridWidth = 11;
	public const int m_GridDepth = 7;
	public const int m_MaxWallMounts = 17;

	/// <summary>
	/// Height at which the move and rotate paths place highlight cubes, just above the floor.
	/// </summary>
	private float m_SelectionCubeYVal = 0.02f;
	
	/// <summary>
	/// Camera pitch speed in degrees per second.
	/// </summary>
	private float m_RotateSpeed = 41.0f;

	private float m_ColorAddFactor = 0.5f;

	private Color m_SelectedSquareColour = Color.cyan;

	private bool m_FirstRotation = true;

	/// <summary>
	/// When true, SetFurnitureInInventory overwrites each prefab's grid size with the width and
	/// length from the database.
	/// </summary>
	public bool m_LoadSizeFromDB = true;

	[HideInInspector]
	public List<SingleFurniture> m_Furniture;
	public List<SingleFurniture> m_WallFurniture;
	/// <summary>
	/// One cube per square of the footprint being previewed or edited. The update loops index it
	/// alongside m_LastFurniturePositions, so it must hold at least that many entries.
	/// </summary>
	public List<GameObject> m_HighlightSquares;
	/// <summary>
	/// Indexed [GetXIndex(x), GetYIndex(z)], which inverts the layout used in InitialiseGrid.
	/// </summary>
	public LairSquare[,] m_Grid;
	/// <summary>
	/// Slots 0-6 are the left wall (x -6), 7-13 the right wall (x 6) and 14-16 the high spots at y
	/// 4.5. Lookups search it for exact coordinates rather than using an index.
	/// </summary>
	public LairSquare[] m_WallGrid;

	/// <summary>
	/// Result of the last validity check. DeselectFurniture and MoveSelected use it to choose
	/// between keeping a new spot and restoring the original pose.
	/// </summary>
	private bool m_LastFurnitureValid = false;
	/// <summary>
	/// True while the camera is still easing toward its target. Update clears it after the input
	/// handling and sets it again in the camera step, so input reads the previous frame's value and
	/// placement is skipped while it is set.
	/// </summary>
	private bool m_CameraMoving = false;
	private Vector2[] m_LastFurniturePositions;

	private bool m_FurnitureMode = false;

	public FurnitureButtonDisplay m_FurnitureButtonPrefab;
	/// <summary>
	/// Filled the first time furniture mode is entered. SetFurniture, SelectFurniture,
	/// DeselectFurniture and DeleteFurniture iterate it, so they rely on that first entry having
	/// happened.
	/// </summary>
	private FurnitureButtonDisplay[] m_FurnitureListButtons;

	public UIDraggablePanel	m_DraggablePanel;

	public UIGrid m_UIGrid;

	/// <summary>
	/// Normal, hover and pressed sprite names taken from the button prefab in Start. They are used
	/// to freeze and later restore the list buttons.
	/// </summary>
	private string[] m_FurnitureBtnSpriteStates;
	/// <summary>
	/// True while a list button is held and its preview is being dragged. Releasing the mouse in
	/// Update commits the preview and clears it.
	/// </summary>
	public static bool m_FurnitureButtonDown = false;

	public GameObject[] m_ButtonsHideWhenEditing;

	public PetMiniGameManager m_Manager;
	private NPCOutline m_LastNPCOutline;

	public Camera m_UICamera;
	public UIButton[] m_ButtonsToDisable;
	public UILabel m_CancelButtonLabel;
	public UIButtonMessage m_CancelButtonMessage;
	public AudioClip m_PlaceSuccessSound;
	public AudioClip m_PlaceFailureSound;
	public UILabel m_GoldAmountText;
	public AudioClip m_GainedGoldSound;
	private SingleFurniture m_SelectedFurniture;
	private IngameCursor m_Cursor;
	public Collider m_RadialMenuCollider;

	/// <summary>
	/// Pose captured at the end of SelectFurniture. DeselectFurniture and MoveSelected return the
	/// piece to it when its final spot is invalid.
	/// </summary>
	private FurnitureOrientation m_OriginalRotation;
	private Vector2 m_OriginalPosition;
	
	/// <summary>
	/// Each call flips between furniture mode and pet mode and swaps the visible button sets,
	/// camera blocker, grid lines and gold display to match.
	/// </summary>
	public void FurnitureMode()
	{
		m_Cursor.SetState(IngameCursor.State.STANDARD);
		UICursor.mInstance.HideCursor(true);
		m_FurnitureMode = !m_FurnitureMode;
		
		m_PetButtons.SetActive(!m_FurnitureMode);
		m_FurnitureButtons.SetActive(m_FurnitureMode);
		m_SlidingCameraBlocker.SetActive(m_FurnitureMode);
		m_GridLines.SetActive(m_FurnitureMode);

		// Banners for pieces already placed are set only on this first entry, when the list
		// buttons are cached. Later placements and deletions update banners themselves.
		if(m_FurnitureMode && m_FurnitureListButtons == null)
		{
			m_FurnitureListButtons = m_UIGrid.GetComponentsInChildren<FurnitureButtonDisplay>();
			
			foreach(SingleFurniture singFurniture in m_Furniture)
			{
				foreach(FurnitureButtonDisplay button in m_FurnitureListButtons)
				{
					if(singFurniture.m_FurnitureId == button.m_FurnitureTag)
					{
						button.ShowBanner(true);
					}
				}
			}
			
			foreach(SingleFurniture singFurniture in m_WallFurniture)
			{
				foreach(FurnitureButtonDisplay button in m_FurnitureListButtons)
				{
					if(singFurniture.m_FurnitureId == button.m_FurnitureTag)
					{
						button.ShowBanner(true);
					}
				}
			}
		}
		
		m_Manager.HideRadialMenu();
		m_Manager.m_RadialMenuTip.SetActive(true);

		if(m_FurnitureMode)
		{
			m_GoldAmountText.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_GoldAmountText.transform.parent.gameObject.SetActive(false);
		}

		m_Manager.m_TextParent.SetActive(false);
	}
	
	// Use this for initialization
	private void InitialiseGrid () 
	{
		// Both parts are built only when null, so a call from LoadInFurniture before Start and the
		// later one from Start do not rebuild or clear occupancy. For example, i = 0, j = 0 gives
		// (-4, 0.5), and i = 10, j = 6 gives (6, 6.5).
		if(m_Grid == null)
		{
			m_Grid = new LairSquare[m_GridWidth, m_GridDepth];
			for(int i = 0; i<m_GridWidth; i++)
			{
				for(int j = 0; j<m_GridDepth; j++)
				{
					m_Grid[i, j] = new LairSquare(-4.0f + i, 0.5f + j);
				}
			}
		}

		if(m_WallGrid == null)
		{
			m_WallGrid = new LairSquare[m_MaxWallMounts];
			// Left-wall mounts step down from y 2.5 to -3.5, one unit apart.
			for(int i = 0; i < m_GridDepth; ++i)
			{
				m_WallGrid[i] = new LairSquare(-6.0f, 2.5f - i);
			}
			// Right-wall mounts use the same heights. For example, i = 7 maps to y 2.5 and i = 13
			// to y -3.5.
			for(int i = m_GridDepth; i < m_GridDepth*2; ++i)
			{
				m_WallGrid[i] = new LairSquare(6.0f, 2.5f - (i - m_GridDepth));
			}
			
			//Above bed
			m_WallGrid[14] = new LairSquare(-5.0f, 4.5f);
			//Above fireplace
			m_WallGrid[15] = new LairSquare(2.0f, 4.5f);
			//above bookshelves
			m_WallGrid[16] = new LairSquare(5.0f, 4.5f);
		}
	}
	
	/// <summary>
	/// The grid is set up before anything else. Existing furniture lists are kept, so pieces added
	/// before Start survive.
	/// </summary>
	void Start ()
	{
		m_Manager = GetComponent<PetMiniGameManager>();
		m_Cursor = FindObjectOfType(typeof(IngameCursor)) as IngameCursor;
		InitialiseGrid();
		m_FurnitureButtons.SetActive(m_FurnitureMode);
		m_SlidingCameraBlocker.SetActive(m_FurnitureMode);

		m_PetButtons.SetActive(!m_FurnitureMode);
		
		m_FurnitureEditButtons.SetActive(false);
		
		if (m_Furniture == null) 
		{
			m_Furniture = new List<SingleFurniture>(); 
		}

		if (m_WallFurniture == null) 
		{
			m_WallFurniture = new List<SingleFurniture>(); 
		}
		
		m_HighlightSquares = new List<GameObject>();

		// Slot 0 is normal, 1 hover and 2 pressed. This order is read back by SelectFurniture and
		// DeselectFurniture.
		m_FurnitureBtnSpriteStates = new string[3];

		UIImageButton buttonImage = m_FurnitureButtonPrefab.GetComponent<UIImageButton>();
		if(buttonImage != null)
		{
			m_FurnitureBtnSpriteStates[0] = buttonImage.normalSprite;
			m_FurnitureBtnSpriteStates[1] = buttonImage.hoverSprite;
			m_FurnitureBtnSpriteStates[2] = buttonImage.pressedSprite;
		}

		// Records which NPC outline a hover turned on; OnDestroy removes the same handlers.
		foreach(HoverRemoteActivateHighlight hover in turnOnHovers)
		{
			hover.TurnedOn += OnTurnedOn;
		}

		if(m_FurnitureMode)
		{
			m_GoldAmountText.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_GoldAmountText.transform.parent.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		foreach(HoverRemoteActivateHighlight hover in turnOnHovers)
		{
			hover.TurnedOn -= OnTurnedOn;
		}
	}

	public GameObject m_SlidingCameraBlocker;
	public UILabel m_NoFurnitureLabel;
	public GameObject m_CollectGoldTip;
	public CoinChest m_CoinChest;
	/// <summary>
	/// The coin scan runs in both modes so the collect-gold tip follows any placed piece holding
	/// gold. The rest splits into furniture editing, pet interaction and a locked-camera branch,
	/// followed by the camera easing.
	/// </summary>
	void Update()
	{
		bool m_SetCoin = false;
		foreach(SingleFurniture furniture in m_Furniture)
		{
			if(furniture.CurrentGold() > 0)
			{
				m_SetCoin = true;
				break;
			}
		}
		if(m_SetCoin == false)
		{
			foreach(SingleFurniture furniture in m_WallFurniture)
			{
				if(furniture.CurrentGold() > 0)
				{
					m_SetCoin = true;
					break;
				}
			}
		}

		if(m_FurnitureMode)
		{
			// R turns the preview (wall pieces excepted) and always advances m_SetOrientation, so
			// later spawns start in the same facing.
			if(Input.GetKeyUp(KeyCode.R))
			{
				if(m_CurrentChair != null && m_CurrentChair.m_FurnitureType != FurnitureType.WallMount)
				{
					m_CurrentChair.RotateCounterClockwise();
					
					RecheckValidityOfFurniture(false);
				}
				ChangeRotation();
			}

			TouchInputManager.InputState inputState;
			// Picking a placed piece needs no drag in progress, no move mode and at least one
			// floor piece placed.
			if (!m_MoveMode &&!m_FurnitureButtonDown &&m_Furniture.Count > 0 && TouchInputManager.GetPressed(out inputState, true, LayerMask.NameToLayer("NGUI")))
			{
				RaycastHit hit = inputState.RayHitData;
				if(!m_CameraMoving)
				{
					Vector3 newPos = hit.point;
					// x = ceil(x - 0.5) rounds to the nearest whole number, with halves going
					// down: 2.7 gives 3 and 2.5 gives 2. z = floor(z) + 0.5 snaps to a square
					// centre, so 3.9 gives 3.5.
					newPos.x = Mathf.CeilToInt(newPos.x - 0.5f);
					newPos.z = Mathf.FloorToInt(newPos.z) + 0.5f;
					newPos.y = 0.0f;
					
					var furniture = hit.collider.GetComponent<SingleFurniture>();
					// A floor piece is selected only if its snapped hit point lies in the
					// placeable area. Wall pieces are selected wherever they are hit.
					if(furniture != null && PositionInGrid(newPos.x, newPos.z, furniture.m_FurnitureType))
					{
						var selected = furniture;
						if(selected != null)
						{
							SelectFurniture(selected);
						}
					}
					else if (furniture != null && furniture.m_FurnitureType == FurnitureType.WallMount)
					{
						SelectFurniture(furniture);
					}
					else
					{
						// A hit that is not furniture may be the coin chest, which is emptied on
						// selection.
						var chest = hit.collider.GetComponent<CoinChest>();
						if (chest != null)
						{
							SelectChest (chest);
						}
					}
				}

			}
			else if((m_FurnitureButtonDown && m_CurrentChair != null) || (m_MoveMode && m_SelectedFurniture != null))
			{
				if(TouchInputManager.GetDown(out inputState, true, (1 << LayerMask.NameToLayer("Ground")), false))
				{

					RaycastHit hit = inputState.RayHitData;
					if(!m_CameraMoving)
					{
						Vector3 newPos = hit.point;
						newPos.x = Mathf.CeilToInt(newPos.x - 0.5f);
						newPos.z = Mathf.FloorToInt(newPos.z) + 0.5f;
						newPos.y = 0.0f;

						if(m_MoveMode && newPos.z >= 0.5f)//When moving a furniture dont move them to the game floor
						{
							// Wall pieces are turned to face out from whichever wall the pointer
							// is over before they are moved.
							if (m_SelectedFurniture.m_FurnitureType == FurnitureType.WallMount)
							{
								WallOrientation orientation = GetWhichWall (newPos.x, newPos.z);
								if (orientation == LairCustomiser.WallOrientation.Middle)
								{
									WallRotateToOrientation (m_SelectedFurniture, FurnitureOrientation.Normal);
								}
								else if (orientation == LairCustomiser.WallOrientation.Left)
								{
									WallRotateToOrientation (m_SelectedFurniture, FurnitureOrientation.RotatedLeft);
								}
								else
								{
									WallRotateToOrientation (m_SelectedFurniture, FurnitureOrientation.RotatedRight);
								}
							}
							TemporarilySetFurniture(newPos.x, newPos.z);
						}
						else if(!m_MoveMode)
						{
							if (m_CurrentChair.m_FurnitureType == FurnitureType.WallMount)
							{
								WallOrientation orientation = GetWhichWall (newPos.x, newPos.z);
								if (orientation == LairCustomiser.WallOrientation.Middle)
								{
									WallRotateToOrientation (m_CurrentChair, FurnitureOrientation.Normal);
								}
								else if (orientation == LairCustomiser.WallOrientation.Left)
								{
									WallRotateToOrientation (m_CurrentChair, FurnitureOrientation.RotatedLeft);
								}
								else
								{
									WallRotateToOrientation (m_CurrentChair, FurnitureOrientation.RotatedRight);
								}
							}
							
							// The preview follows the pointer, then its footprint is rechecked and
							// the cubes and tint are refreshed from the result.
							m_CurrentChair.SetGridPosition(newPos.x, newPos.z);
							
							RecheckValidityOfFurniture(false);
							
							for(int i = 0; i < m_LastFurniturePositions.Length; i++)
							{
								// Cubes are swapped only when validity flips. The check tests
								// whether the current cube's name contains the valid or invalid
								// prefab's name, which Unity clones keep.
								if(!m_LastFurnitureValid && m_HighlightSquares[i].name.Contains(m_SelectionCubeInvalid.name) == false)
								{
									Destroy(m_HighlightSquares[i]);
									m_HighlightSquares[i] = (GameObject)Instantiate(m_SelectionCubeInvalid);
								}
								else if(m_LastFurnitureValid && m_HighlightSquares[i].name.Contains(m_SelectionCubePrefab.name) == false)
								{
									Destroy(m_HighlightSquares[i]);
									m_HighlightSquares[i] = (GameObject)Instantiate(m_SelectionCubePrefab);
								}
								m_HighlightSquares[i].transform.position = new Vector3(m_LastFurniturePositions[i].x, m_SelectionCubeYVal, m_LastFurniturePositions[i].y);
							}
							
							if(!m_LastFurnitureValid)
							{
								//Highlight in red
								SetRendererColour(m_CurrentChair, Color.red);
							}
							else
							{
								//Highlight in green
								SetRendererColour(m_CurrentChair, Color.green);
							}
							
							
							for(int i = 0; i < m_LastFurniturePositions.Length; i++)
							{
								m_HighlightSquares[i].transform.position = new Vector3(m_LastFurniturePositions[i].x, m_SelectionCubeYVal, m_LastFurniturePositions[i].y);
							}
						}
					}
				}
			}
			
			// Releasing the mouse commits or discards the preview in SetFurniture.
			if(m_FurnitureButtonDown && Input.GetMouseButtonUp(0))
			{
				SetFurniture();
				m_FurnitureButtonDown = false;
			}
		}
		else if(!m_Manager.m_LockCam)
		{
			// Pet mode when the camera is not locked: hovers are re-enabled and the pointer is
			// tested against the pet and the radial menu.
			for(int i = 0; i < turnOnHovers.Length; i++)
			{
				turnOnHovers[i].ToggleDisable(false);
			}

			// The same layer mask is raycast twice, once with the default camera for the 2D pet
			// collider and once with the UI camera for the radial menu collider.
			int enoughLayer = (1 << LayerMask.NameToLayer("Player")) |
				(1 << LayerMask.NameToLayer("NGUICursor"));
			
			TouchInputManager.InputState inputState2D;
			TouchInputManager.InputState inputState;
			TouchInputManager.Raycast(out inputState2D, enoughLayer, null);
			TouchInputManager.Raycast(out inputState, enoughLayer, m_UICamera);
			
			if(((inputState2D.Hit != null) || (inputState.Hit != null)) && m_Manager.m_State == PetMiniGameManager.State.NEUTRAL)
			{
				bool foundPet = false;
				Collider pet2DCollider = null;
				if(inputState2D.Hit != null)
				{
					pet2DCollider = inputState2D.Hit.GetComponent<Collider>();
				}
				Collider pet3DCollider = null;
				if(inputState.Hit != null)
				{
					pet3DCollider = inputState.Hit.GetComponent<Collider>();
				}
				
				// Either hitting the current pet's collider or hitting the radial menu collider
				// counts as finding the pet.
				if(pet2DCollider == m_Manager.GetCurrentPet().m_PetCollider)
				{
					foundPet = true;
				}
				
				if(pet3DCollider == m_RadialMenuCollider)
				{
					foundPet = true;
				}
				
				// The menu is shown only while hidden, so the hover, tip and outline steps below
				// run once per opening rather than every frame.
				if (foundPet && !m_RadialMenuCollider.gameObject.activeInHierarchy)
				{
					m_Manager.ShowRadialMenu();
					
					if (TouchInputManager.JustUp())
					{
						m_Manager.MobilePettingToggle (true);
					}
					
					m_Manager.m_RadialMenuTip.SetActive(false);
					if (!turnOnHovers[0].m_IsEnabled)//if its turned on its because an outline is on it which should remain on until we click it. if in hover, its being dragged and needs to be turned off
					{
						TurnOffHighlighting();
					}
					m_LastFrameRadialEnabled = true;
					foreach(HoverRemoteActivateHighlight hover in turnOnHovers)
					{
						hover.SetEnabled(true);
					}
				}
			}
			else
			{
				if (TouchInputManager.JustUp())
				{
					m_Manager.MobilePettingToggle (false);
				}
				
				// With the pet not under the pointer, an NGUI-layer hit on an NPC outline
				// highlights it. Any other result clears the highlight, and either way the radial
				// menu is hidden.
				TouchInputManager.Raycast(out inputState2D, (1 << LayerMask.NameToLayer ("NGUI")), null);
				if (inputState2D.Hit != null && !PetMiniGameManager.m_CamMoving)
				{
					NPCOutline outline = inputState2D.Hit.GetComponent<NPCOutline>();
					if(outline != null)
					{
						outline.TurnOnHighlighting();
						// Only one NPC stays highlighted: moving to a new outline switches the
						// previous one off.
						if(m_LastNPCOutline != null && m_LastNPCOutline != outline)
						{
							m_LastNPCOutline.TurnOffHighlighting();
						}
						m_LastNPCOutline = outline;
						m_Manager.HideRadialMenu();
						m_Manager.m_RadialMenuTip.SetActive(true);

						CheckIfRadialIsOff();
					}
					else
					{
						TurnOffHighlighting();
						m_Manager.HideRadialMenu();
						m_Manager.m_RadialMenuTip.SetActive(true);

						CheckIfRadialIsOff();
					}
				}
				else
				{
					TurnOffHighlighting();
					
					m_Manager.HideRadialMenu();
					m_Manager.m_RadialMenuTip.SetActive(true);

					CheckIfRadialIsOff();
				}
			}
		}
		else
		{
			// With the camera locked, all hovers are disabled.
			for(int i = 0; i < turnOnHovers.Length; i++)
			{
				turnOnHovers[i].ToggleDisable(true);
			}
		}
		
		// The input code above has already read the previous frame's value; the camera steps below
		// set it again if the camera is still easing.
		m_CameraMoving = false;
		
		if(m_FurnitureMode)
		{
			if(m_3DCamera.transform.position.y < m_CamMaxY)
			{
				m_3DCamera.transform.Translate(0, 5.0f*Time.deltaTime, 0);
				m_CameraMoving = true;
			}
			
			// DeltaAngle turns the 0..360 euler pitch into a signed angle, so 350 reads as -10 and
			// compares correctly with the limits.
			if(Mathf.DeltaAngle(0f, m_3DCamera.transform.localEulerAngles.x) < m_CamLookDownAngle)
			{
				m_3DCamera.transform.Rotate(m_RotateSpeed*Time.deltaTime, 0, 0);
				m_CameraMoving = true;
			}
		}
		else
		{
			if(m_3DCamera.transform.position.y > m_CamMinY)
			{
				m_3DCamera.transform.Translate(0, -5.0f*Time.deltaTime, 0);
				m_CameraMoving = true;
			}
			
			if(Mathf.DeltaAngle(0f, m_3DCamera.transform.localEulerAngles.x) > m_CamLookUpAngle)
			{
				m_3DCamera.transform.Rotate(-m_RotateSpeed*Time.deltaTime, 0, 0);
				m_CameraMoving = true;
			}
		}
		
		if(m_SetCoin)
		{
			m_CollectGoldTip.SetActive(true);
			m_Manager.m_RadialMenuTip.SetActive(false);
		}
		else
		{
			m_CollectGoldTip.SetActive(false);
		}
		
		// Translate moves along the camera's local up axis, which is tilted, so world z would
		// change. Pinning z to -7 every frame keeps the camera on one depth.
		Vector3 camPos = m_3DCamera.transform.position;
		camPos.z = -7.0f;
		m_3DCamera.transform.position = camPos;
	}
	
	/// <summary>
	/// Switches off the remembered NPC outline, if any, and forgets it.
	/// </summary>
	void TurnOffHighlighting()
	{
		if(m_LastNPCOutline)
		{
			m_LastNPCOutline.TurnOffHighlighting();
			m_LastNPCOutline = null;
		}
	}

	/// <summary>
	/// Set when the radial menu opens. CheckIfRadialIsOff then disables the hovers once, on the
	/// first frame the menu is no longer shown.
	/// </summary>
	bool m_LastFrameRadialEnabled = false;
	void CheckIfRadialIsOff()
	{
		if(m_LastFrameRadialEnabled == true)
		{
			m_LastFrameRadialEnabled = false;
			foreach(HoverRemoteActivateHighlight hover in turnOnHovers)
			{
				hover.SetEnabled(false);
			}
		}
	}

	public HoverRemoteActivateHighlight[] turnOnHovers;
	/// <summary>
	/// Remembers the outline on the parent of each object a hover turned on, so TurnOffHighlighting
	/// can switch it off later. If several carry outlines, the last one wins.
	/// </summary>
	void OnTurnedOn(GameObject[] gameobjects)
	{
		foreach(GameObject obj in gameobjects)
		{
			var outline = obj.transform.parent.GetComponent<NPCOutline>();
			if(outline != null)
			{
				m_LastNPCOutline = outline;
			}
		}
	}
	
	/// <summary>
	/// Pass true to check the selected piece and false for the preview. The whole footprint is
	/// valid only if every square passes PositionIsValid, and the positions are kept for the
	/// highlight and occupancy code.
	/// </summary>
	void RecheckValidityOfFurniture(bool a_SelectedFurniture)
	{
		if(!a_SelectedFurniture)
		{
			m_LastFurniturePositions = m_CurrentChair.GetGridPositions();
		}
		else
		{
			m_LastFurniturePositions = m_SelectedFurniture.GetGridPositions();
		}
		m_LastFurnitureValid = true;
		for(int i = 0; i < m_LastFurniturePositions.Length; i++)
		{
			FurnitureType type;
			if(a_SelectedFurniture)
			{
				type = m_SelectedFurniture.m_FurnitureType;
			}
			else
			{
				type = m_CurrentChair.m_FurnitureType;
			}
			if(PositionIsValid(m_LastFurniturePositions[i].x, m_LastFurniturePositions[i].y, type) == false)
			{
				m_LastFurnitureValid = false;
			}
		}
	}
	
	/// <summary>
	/// Floor squares must be in the placeable area and unoccupied in m_Grid. Wall positions must
	/// also exactly match an unoccupied entry in m_WallGrid. Exact float comparison works because
	/// snapped values are whole or half numbers.
	/// </summary>
	bool PositionIsValid(float xVal, float yVal, FurnitureType type)
	{
		bool l_InGrid = PositionInGrid(xVal, yVal, type);
		
		if (l_InGrid && type != FurnitureType.WallMount && m_Grid[GetXIndex(xVal), GetYIndex(yVal)].m_Occupied == true)
		{
			l_InGrid = false;
		}
		else if (l_InGrid && type == FurnitureType.WallMount)
		{
			bool foundpos = false;
			foreach (LairSquare square in m_WallGrid)
			{
				if (square.m_XValue == xVal && square.m_YValue == yVal)
				{
					foundpos = true;
					if(square.m_Occupied == true)
					{
						l_InGrid = false;
					}
					break;
				}
			}

			if (!foundpos)
			{
				l_InGrid = false;
			}
		}
		
		return l_InGrid;
	}
	
	//xVal X on grid
	//yVal Y on grid
	bool PositionInGrid(float xVal, float yVal, FurnitureType type)
	{
		bool l_InGrid = true;
		
		if(type == FurnitureType.WallMount)
		{
			l_InGrid = false;
			//Wall placement
			if(xVal == -6.0f || xVal == 6.0f)
			{
				if(yVal <= 2.5f && yVal >= -1.5f)
				{
					l_InGrid = true;
					if( ( m_SelectedFurniture != null && m_SelectedFurniture.m_FurnitureId.Contains("Fireplace") ) ||
					   (m_CurrentChair != null && m_CurrentChair.m_FurnitureId.Contains("Fireplace")) )
					{
						if (xVal != 6.0f)
						{
							l_InGrid = false;
						}
					}
				}
			}
			//middle placement
			if(yVal == 4.5f)
			{
				float relativeNum = xVal - (-4) + 1;
				if(relativeNum == 0 || relativeNum == 7 || relativeNum == 10)
				{
					l_InGrid = true;
				}
			}
		}
		else
		{
			if(yVal > 2.5f || yVal <= -0.5f)
			{
				l_InGrid = false;
			}
			
			//Else if this.Xposition -4 + i, is outside of grid width slots
			if(xVal == -4.0f || xVal == -5.0f)
			{
				l_InGrid = false;
			}
			if(xVal < -4.0f || xVal > 5.0f)
			{
				l_InGrid = false;
			}
		}
		return l_InGrid;
	}
	
	/// <summary>
	/// Inverts InitialiseGrid's x layout: x = -3 gives index 1 and x = 5 gives 9. Rounding absorbs
	/// small float error.
	/// </summary>
	int GetXIndex(float xVal)
	{
		return Mathf.RoundToInt(xVal + 4.0f);
	}
	
	/// <summary>
	/// Inverts the z layout: 0.5 gives row 0 and 2.5 gives row 2.
	/// </summary>
	int GetYIndex(float yVal)
	{
		return Mathf.RoundToInt(yVal - 0.5f);
	}
	
	/// <summary>
	/// Steps one quarter turn in the same cycle the preview follows. Four calls from Normal return
	/// to Normal.
	/// </summary>
	void ChangeRotation()
	{
		switch(m_SetOrientation)
		{
			case FurnitureOrientation.Normal:
				m_SetOrientation = FurnitureOrientation.RotatedLeft;
				break;
			case FurnitureOrientation.RotatedLeft:
				m_SetOrientation = FurnitureOrientation.OneEighty;
				break;
			case FurnitureOrientation.OneEighty:
				m_SetOrientation = FurnitureOrientation.RotatedRight;
				break;
			case FurnitureOrientation.RotatedRight:
				m_SetOrientation = FurnitureOrientation.Normal;
				break;
		}
	}
	
	/// <summary>
	/// Pressing once spawns the prefab at this index and starts a drag; pressing again only ends
	/// the drag state without spawning. The handlers below differ only in the index.
	/// </summary>
	public void FurnitureOnePressed()
	{
		if(m_FurnitureButtonDown == false)
		{
			m_FurnitureButtonDown = true;
			SpawnFurniture(0);
		}
		else
		{
			m_FurnitureButtonDown = false;
		}
	}
	
	public void FurnitureTwoPressed()
	{
		if(m_FurnitureButtonDown == false)
		{
			m_FurnitureButtonDown = true;
			SpawnFurniture(1);
		}
		else
		{
			m_FurnitureButtonDown = false;
		}
	}

	public void FurnitureThreePressed()
	{
		if(m_FurnitureButtonDown == false)
		{
			m_FurnitureButtonDown = true;
			SpawnFurniture(2);
		}
		else
		{
			m_FurnitureButtonDown = false;
		}
	}
	
	public void FurnitureFourPressed()
	{
		if(m_FurnitureButtonDown == false)
		{
			m_FurnitureButtonDown = true;
			SpawnFurniture(3);
		}
		else
		{
			m_FurnitureButtonDown = false;
		}
	}
	
	public void FurnitureFivePressed()
	{
		if(m_FurnitureButtonDown == false)
		{
			m_FurnitureButtonDown = true;
			SpawnFurniture(4);
		}
		else
		{
			m_FurnitureButtonDown = false;
		}
	}

	/// <summary>
	/// If a piece with this tag is already placed (floor or wall), it is selected instead of
	/// spawning a second copy; with several matches the last one found wins. Pressing while a drag
	/// is active only ends the drag.
	/// </summary>
	public void FurniturePressed(string a_Tag)
	{
		if(m_FurnitureButtonDown == false)
		{
			bool l_AlreadyOwnFurniture = false;
			SingleFurniture l_EncounteredFurniture = null;
			foreach(SingleFurniture furniture in m_Furniture)
			{
				if(furniture.m_FurnitureId == a_Tag)
				{
					l_AlreadyOwnFurniture = true;
					l_EncounteredFurniture = furniture;
				}
			}
			
			foreach(SingleFurniture furniture in m_WallFurniture)
			{
				if(furniture.m_FurnitureId == a_Tag)
				{
					l_AlreadyOwnFurniture = true;
					l_EncounteredFurniture = furniture;
				}
			}
			
			if(l_AlreadyOwnFurniture == false)
			{
				m_FurnitureButtonDown = true;
				SpawnFurniture(0, a_Tag);
			}
			else
			{
				SelectFurniture(l_EncounteredFurniture);
			}
		}
		else
		{
			m_FurnitureButtonDown = false;
		}
	}

	/// <summary>
	/// Spawns only while the pointer is down and the camera is still. Otherwise no preview appears,
	/// although the caller has already set m_FurnitureButtonDown.
	/// </summary>
	void SpawnFurniture(int a_Index, string a_Tag = "")
	{
		TouchInputManager.InputState inputState;
		if (TouchInputManager.GetDown(out inputState, true, false))
		{
			RaycastHit hit = inputState.RayHitData;
			
			if(!m_CameraMoving)
			{
				Vector3 newPos = hit.point;
				newPos.x = Mathf.CeilToInt(newPos.x - 0.5f);
				newPos.z = Mathf.FloorToInt(newPos.z) + 0.5f;
				newPos.y = 0.0f;
				
				// Any earlier unplaced preview is destroyed so only one exists at a time.
				if(m_CurrentChair != null)
				{
					Destroy(m_CurrentChair.gameObject);
				}

				// A matching tag overrides the index. If no prefab matches, the given index is
				// used.
				if(a_Tag != string.Empty)
				{
					for(int i = 0; i < m_FurniturePrefabs.Length; i++)
					{
						if(m_FurniturePrefabs[i].m_FurnitureId == a_Tag)
						{
							a_Index = i;
							break;
						}
					}
				}
				m_CurrentChair = (SingleFurniture)Instantiate(m_FurniturePrefabs[a_Index]);
				
				m_CurrentChair.SetGridPosition(newPos.x, newPos.z);
				
				// Floor previews turn to the current spawn facing; wall pieces keep the prefab's
				// facing here and are oriented when dragged onto a wall.
				while(m_CurrentChair.m_Orientation != m_SetOrientation && m_CurrentChair.m_FurnitureType != FurnitureType.WallMount)
				{
					m_CurrentChair.RotateCounterClockwise();
				}
				
				RecheckValidityOfFurniture(false);
				
				// The cube list is appended to here. SetFurniture clears it after each placement
				// attempt, so it matches this footprint.
				for(int i = 0; i < m_LastFurniturePositions.Length; i++)
				{
					GameObject newCube;
					if(m_LastFurnitureValid == false)
					{
						newCube = (GameObject)Instantiate(m_SelectionCubeInvalid);
					}
					else
					{
						newCube = (GameObject)Instantiate(m_SelectionCubePrefab);
					}
					newCube.transform.position = new Vector3(m_LastFurniturePositions[i].x, 0.0f, m_LastFurniturePositions[i].y);
					m_HighlightSquares.Add(newCube);
				}
				
				if(!m_LastFurnitureValid)
				{
					//Highlight in red
					SetRendererColour(m_CurrentChair, Color.red);
				}
				else
				{
					//Highlight in green
					SetRendererColour(m_CurrentChair, Color.green);
				}
				
				Debug.Log("hit spot = x:" + newPos.x + ", y:" + newPos.z);
				
			}
		}
	}
	
	/// <summary>
	/// A valid preview is registered in the floor or wall list, marks its squares occupied,
	/// untints, lights its list banner and is released. An invalid one is destroyed with a failure
	/// sound and a hint if no message is showing. Both cases clear the cubes.
	/// </summary>
	void SetFurniture()
	{
		if(m_CurrentChair != null)
		{
			if(m_LastFurnitureValid == true)
			{
				//Set furniture down
				if(m_CurrentChair.m_FurnitureType == FurnitureType.WallMount)
				{
					m_WallFurniture.Add(m_CurrentChair);
					for(int i = 0; i < m_LastFurniturePositions.Length; i++)
					{
						foreach (LairSquare square in m_WallGrid)
						{
							if (square.m_XValue == m_LastFurniturePositions [i].x && square.m_YValue == m_LastFurniturePositions [i].y)
							{
								SetRendererColour(m_CurrentChair, Color.white);
								square.SetOccupiedFurniture (m_CurrentChair);
							}
						}

					}
				}
				else
				{
					m_Furniture.Add(m_CurrentChair);
					for(int i = 0; i < m_LastFurniturePositions.Length; i++)
					{
						m_Grid[GetXIndex(m_LastFurniturePositions[i].x), GetYIndex(m_LastFurniturePositions[i].y)].SetOccupiedFurniture(m_CurrentChair);
						SetRendererColour(m_CurrentChair, Color.white);
					}
				}

				//Turn on the banner
				for(int i = m_FurnitureListButtons.Length-1; i >= 0; i--)
				{
					if(m_FurnitureListButtons[i].m_FurnitureTag == m_CurrentChair.m_FurnitureId)
					{
						m_FurnitureListButtons[i].ShowBanner(true);
					}
				}
				
				m_CurrentChair = null;


				NGUITools.PlaySound(m_PlaceSuccessSound);
			}
			else//If its not valid to place it
			{
				Destroy(m_CurrentChair.gameObject);

				NGUITools.PlaySound(m_PlaceFailureSound);

				if(MessageManager.Instance().NumMessagesShowing() == 0)
				{
					MessageManager.Instance().Submit("Drag to a green tile to place.", false);
				}
			}
			
			// The highlight cubes are destroyed and the list emptied, so the next spawn or
			// selection starts from no cubes.
			foreach(GameObject cube in m_HighlightSquares)
			{
				Destroy(cube);
			}
			
			m_HighlightSquares.Clear();
		}
		
		if(m_LastFurniturePositions != null && m_LastFurniturePositions.Length > 0)
		{
			Debug.Log("set spot = x:" + m_LastFurniturePositions[0].x + ", y:" + m_LastFurniturePositions[0].y);
		}

		// Bond is rescaled after placement and held in 0..max. For example, current 120 with max
		// 100 gives ratio 1, so current becomes 100.
		float ratio = m_Manager.m_CurrentBond / m_Manager.m_MaxBond;
		ratio = Mathf.Clamp01(ratio);
		m_Manager.RefreshBond();
		m_Manager.m_CurrentBond = ratio * m_Manager.m_MaxBond;
		m_Manager.RefreshBond();
	}
	
	/// <summary>
	/// Moves the selected piece to a snapped spot, rechecks its footprint and updates the cubes and
	/// tint (cyan if valid, red if not). The cubes must already exist from SelectFurniture.
	/// </summary>
	void TemporarilySetFurniture(float xVal, float yVal)
	{
		m_SelectedFurniture.SetGridPosition(xVal, yVal);
		
		RecheckValidityOfFurniture(true);
		
		for(int i = 0; i < m_LastFurniturePositions.Length; i++)
		{
			if(!m_LastFurnitureValid && m_HighlightSquares[i].name.Contains(m_SelectionCubeInvalid.name) == false)
			{
				Destroy(m_HighlightSquares[i]);
				m_HighlightSquares[i] = (GameObject)Instantiate(m_SelectionCubeInvalid);
			}
			else if(m_LastFurnitureValid && m_HighlightSquares[i].name.Contains(m_SelectionCubePrefab.name) == false)
			{
				Destroy(m_HighlightSquares[i]);
				m_HighlightSquares[i] = (GameObject)Instantiate(m_SelectionCubePrefab);	
			}
			m_HighlightSquares[i].transform.position = new Vector3(m_LastFurniturePositions[i].x, m_SelectionCubeYVal, m_LastFurniturePositions[i].y);
		}
		
		if(!m_LastFurnitureValid)
		{	
			//Highlight in red
			SetRendererColour(m_SelectedFurniture, Color.red);
		}
		else
		{
			//Highlight in cyan
			SetRendererColour(m_SelectedFurniture, Color.cyan);
		}
	}
	
	/// <summary>
	/// Any previous selection is released first so its squares are re-occupied. Selecting also
	/// collects the piece's gold, freezes the list buttons, hides the editing-hidden UI and frees
	/// the piece's own squares so it can move within them.
	/// </summary>
	public void SelectFurniture(SingleFurniture a_Selected)
	{
		if(m_SelectedFurniture != null)
		{
			DeselectFurniture();
		}
		
		m_SelectedFurniture = a_Selected;
		
		SetRendererColour(a_Selected, Color.cyan);
		
		a_Selected.PickUpMoney();
		
		m_FurnitureEditButtons.SetActive(true);

		//turn off rotate when a furniture is selected that can only be mounted to a wall
		if (a_Selected.m_FurnitureType == FurnitureType.WallMount) 
		{
			m_RotateFurnitureButton.gameObject.SetActive(false);
		}
		else
		{
			m_RotateFurnitureButton.gameObject.SetActive(true);
		}

		foreach(GameObject buttonOrListObj in m_ButtonsHideWhenEditing)
		{
			buttonOrListObj.SetActive(false);
		}

		// The selected piece's button shows its pressed sprite and every other button its normal
		// sprite. All are disabled until deselection.
		foreach(FurnitureButtonDisplay furnitureButton in m_FurnitureListButtons)
		{
			if(furnitureButton.m_FurnitureTag == a_Selected.m_FurnitureId)
			{
				UIImageButton imgButton = furnitureButton.GetComponent<UIImageButton>();
				if(imgButton != null)
				{
					FreezeImageButton(imgButton, m_FurnitureBtnSpriteStates[2]);
				}
			}
			else
			{
				UIImageButton imgButton = furnitureButton.GetComponent<UIImageButton>();
				if(imgButton != null)
				{
					FreezeImageButton(imgButton, m_FurnitureBtnSpriteStates[0]);
				}
			}
			furnitureButton.m_IsEnabled = false;
		}
		
		// The first check supplies the footprint for the cubes and the squares to free.
		RecheckValidityOfFurniture(true);
		
		for(int i = 0; i < m_LastFurniturePositions.Length; i++)
		{
			GameObject newCube = (GameObject)Instantiate(m_SelectionCubePrefab);
			newCube.transform.position = new Vector3(m_LastFurniturePositions[i].x, m_SelectionCubeYVal, m_LastFurniturePositions[i].y);
			m_HighlightSquares.Add(newCube);
		}
		
		//Remove cube from grid in case we put it down and need to remove it from one spot and set it to another position
		for(int i = 0; i < m_LastFurniturePositions.Length; i++)
		{
			if(a_Selected.m_FurnitureType == FurnitureType.WallMount)
			{
				foreach (LairSquare square in m_WallGrid)
				{
					if(square.m_XValue == m_LastFurniturePositions[i].x && square.m_YValue == m_LastFurniturePositions[i].y)
					{
						square.RemoveOccupiedFurniture();
					}
				}
			}
			else
			{
				m_Grid[GetXIndex(m_LastFurniturePositions[i].x), GetYIndex(m_LastFurniturePositions[i].y)].RemoveOccupiedFurniture();
			}
		}
		
		// Rechecking after the squares are freed makes the current spot read as valid. Without it,
		// an immediate deselect would see the piece's own squares as occupied and take the restore
		// branch.
		RecheckValidityOfFurniture(true);
		
		//Set original pos and rotation so we can set it back when we deselect
		m_OriginalPosition = m_SelectedFurniture.m_GridPosition;
		m_OriginalRotation = m_SelectedFurniture.m_Orientation;
	}
	
	public void DeselectFurniture()
	{
		// A valid final spot re-occupies the squares. On an invalid one, the piece rotates and
		// moves back to its original pose, and its original squares are marked occupied again.
		if(m_LastFurnitureValid == true)//If set down in valid position
		{
			if(m_SelectedFurniture.m_FurnitureType == FurnitureType.WallMount)
			{
				for(int i = 0; i < m_LastFurniturePositions.Length; i++)
				{
					foreach (LairSquare square in m_WallGrid)
					{
						if (square.m_XValue == m_LastFurniturePositions[i].x && square.m_YValue == m_LastFurniturePositions[i].y)
						{
							square.SetOccupiedFurniture(m_SelectedFurniture);
						}
					}
					
				}
			}
			else
			{
				for(int i = 0; i < m_LastFurniturePositions.Length; i++)
				{
					m_Grid[GetXIndex(m_LastFurniturePositions[i].x), GetYIndex(m_LastFurniturePositions[i].y)].SetOccupiedFurniture(m_SelectedFurniture);
				}
			}
		}
		else
		{
			while(m_SelectedFurniture.m_Orientation != m_OriginalRotation)
			{
				m_SelectedFurniture.RotateCounterClockwise();
			}
			m_SelectedFurniture.SetGridPosition(m_OriginalPosition.x, m_OriginalPosition.y);
			m_LastFurniturePositions = m_SelectedFurniture.GetGridPositions();
			for(int i = 0; i < m_LastFurniturePositions.Length; i++)
			{
				if(m_SelectedFurniture.m_FurnitureType == FurnitureType.WallMount)
				{
					foreach (LairSquare square in m_WallGrid)
					{
						if (square.m_XValue == m_LastFurniturePositions[i].x && square.m_YValue == m_LastFurniturePositions[i].y)
						{
							square.SetOccupiedFurniture(m_SelectedFurniture);
						}
					}
				}
				else
				{
					m_Grid[GetXIndex(m_LastFurniturePositions[i].x), GetYIndex(m_LastFurniturePositions[i].y)].SetOccupiedFurniture(m_SelectedFurniture);
				}
			}
		}

		// From here on, selection is cleared, the cubes are removed, the hidden UI returns, move
		// mode ends and the list buttons get their three sprites back. The caller must ensure a
		// piece is selected.
		SetRendererColour(m_SelectedFurniture, Color.white);
		
		m_SelectedFurniture = null;
		
		foreach(GameObject cube in m_HighlightSquares)
		{
			Destroy(cube);
		}
		
		m_HighlightSquares.Clear();

		foreach(GameObject buttonOrListObj in m_ButtonsHideWhenEditing)
		{
			buttonOrListObj.SetActive(true);
		}

		m_FurnitureEditButtons.SetActive(false);
		
		m_FirstRotation = true;
		
		m_MoveMode = false;

		foreach(FurnitureButtonDisplay furnitureButton in m_FurnitureListButtons)
		{
			UIImageButton imgButton = furnitureButton.GetComponent<UIImageButton>();
			if(imgButton != null)
			{
				imgButton.normalSprite = m_FurnitureBtnSpriteStates[0];
				imgButton.hoverSprite = m_FurnitureBtnSpriteStates[1];
				imgButton.pressedSprite = m_FurnitureBtnSpriteStates[2];
				// Disabling and re-enabling makes the button run its enable handling again with
				// the restored sprite names.
				imgButton.enabled = false;
				imgButton.enabled = true;
			}
			
			furnitureButton.m_IsEnabled = true;
		}
	}
	
	/// <summary>
	/// Deselecting first re-occupies squares and leaves m_LastFurniturePositions at the final
	/// footprint. Those same squares are then freed, so the grid ends empty where the piece was.
	/// The piece is also removed from its list, its banner cleared and its object destroyed.
	/// </summary>
	public void DeleteFurniture()
	{
		bool l_Wall = m_SelectedFurniture.m_FurnitureType == FurnitureType.WallMount;
		SingleFurniture l_DeletedFurniture = m_SelectedFurniture;
		DeselectFurniture();
		if(!l_Wall)
		{
			m_Furniture.Remove(l_DeletedFurniture);
		}
		else
		{
			m_WallFurniture.Remove(l_DeletedFurniture);
		}
		
		if (l_Wall)
		{
			for(int i = 0; i < m_LastFurniturePositions.Length; i++)
			{
				foreach (LairSquare square in m_WallGrid)
				{
					if (square.m_XValue == m_LastFurniturePositions [i].x && square.m_YValue == m_LastFurniturePositions [i].y)
					{
						square.RemoveOccupiedFurniture ();
					}
				}
				
			}
		}
		else
		{
			for(int i = 0; i < m_LastFurniturePositions.Length; i++)
			{
				m_Grid[GetXIndex(m_LastFurniturePositions[i].x), GetYIndex(m_LastFurniturePositions[i].y)].RemoveOccupiedFurniture();
			}
		}
		
		foreach(FurnitureButtonDisplay furnitureButton in m_FurnitureListButtons)
		{
			if(furnitureButton.m_FurnitureTag == l_DeletedFurniture.m_FurnitureId)
			{
				furnitureButton.ShowBanner(false);
			}
		}
		
		Destroy(l_DeletedFurniture.gameObject);
		
		// Bond is held in 0..max after removal, as in SetFurniture.
		float ratio = m_Manager.m_CurrentBond / m_Manager.m_MaxBond;
		ratio = Mathf.Clamp01(ratio);
		m_Manager.RefreshBond();
		m_Manager.m_CurrentBond = ratio * m_Manager.m_MaxBond;
		m_Manager.RefreshBond();
	}

	/// <summary>
	/// Releases any selected piece and collects the chest's gold without selecting the chest.
	/// </summary>
	public void SelectChest(CoinChest a_Chest)
	{
		if(m_SelectedFurniture != null)
		{
			DeselectFurniture();
		}

		m_SelectedFurniture = null;

		a_Chest.PickUpMoney ();
	}

	/// <summary>
	/// Uses one sprite for all three states so the button looks fixed. Toggling enabled applies the
	/// change at once.
	/// </summary>
	void FreezeImageButton(UIImageButton a_ImageBtn, string a_SpriteString)
	{
		a_ImageBtn.normalSprite = a_SpriteString;
		a_ImageBtn.hoverSprite = a_SpriteString;
		a_ImageBtn.pressedSprite = a_SpriteString;
		a_ImageBtn.enabled = false;
		a_ImageBtn.enabled = true;
	}
	
	/// <summary>
	/// Only tints the selected piece yellow.
	/// </summary>
	public void UpgradeFurniture()
	{
		SetRendererColour(m_SelectedFurniture, Color.yellow);
	}
	
	/// <summary>
	/// Shows the selected piece's description; a piece must be selected.
	/// </summary>
	public void FurnitureInfo()
	{
		MessageManager.Instance().Submit(m_SelectedFurniture.m_Description, false);
	}
	
	
	/// <summary>
	/// Turns the selected piece a quarter turn in its freed squares, then retints it and updates
	/// the cubes from the new footprint. SelectFurniture hides the rotate button for wall pieces.
	/// </summary>
	public void RotateSelected()
	{
		if(m_SelectedFurniture != null)
		{
			m_SelectedFurniture.RotateCounterClockwise();
			RecheckValidityOfFurniture(true);
			if (m_LastFurnitureValid)
			{
				SetRendererColour(m_SelectedFurniture, Color.cyan);
			}
			else
			{
				SetRendererColour(m_SelectedFurniture, Color.red);
			}
			for(int i = 0; i < m_LastFurniturePositions.Length; i++)
			{
				if(m_LastFurnitureValid == false && m_HighlightSquares[i].name.Contains(m_SelectionCubeInvalid.name) == false)
				{
					Destroy(m_HighlightSquares[i]);
					m_HighlightSquares[i] = (GameObject)Instantiate(m_SelectionCubeInvalid);
				}
				else if(m_LastFurnitureValid && m_HighlightSquares[i].name.Contains(m_SelectionCubePrefab.name) == false)
				{
					Destroy(m_HighlightSquares[i]);
					m_HighlightSquares[i] = (GameObject)Instantiate(m_SelectionCubePrefab);
				}
				m_HighlightSquares[i].transform.position = new Vector3(m_LastFurniturePositions[i].x, m_SelectionCubeYVal, m_LastFurniturePositions[i].y);
			}
		}
	}
	
	/// <summary>
	/// True between the two MoveSelected calls. In that span Update drags the selected piece
	/// instead of picking a new one.
	/// </summary>
	public static bool m_MoveMode = false;

	public LairFurnitureSelectList m_FurnitureDragList;
	/// <summary>
	/// The first call enters move mode, disables the listed buttons and turns Cancel into Done,
	/// routed back here. The second call moves an invalid piece back to its original spot, restores
	/// the Cancel button and deselects. If the piece is still invalid, DeselectFurniture also
	/// restores its facing.
	/// </summary>
	public void MoveSelected()
	{
		if(m_MoveMode == false)
		{
			m_MoveMode = true;

			foreach(UIButton button in m_ButtonsToDisable)
			{
				button.isEnabled = false;
			}

			m_CancelButtonLabel.text = "Done";
			m_CancelButtonMessage.functionName = "MoveSelected";
		}
		else
		{
			//After we set it down, check if the new position is valid, if it isnt, send it back to its original pos
			if(m_LastFurnitureValid == false)
			{
				TemporarilySetFurniture(m_OriginalPosition.x, m_OriginalPosition.y);
			}
			
			m_MoveMode = false;

			foreach(UIButton button in m_ButtonsToDisable)
			{
				button.isEnabled = true;
			}
			m_CancelButtonLabel.text = "Cancel";
			m_CancelButtonMessage.functionName = "DeselectFurniture";
			DeselectFurniture();
		}
	}
	
	/// <summary>
	/// Rebuilds placed furniture from saved data, returning early when both lists are null or both
	/// empty. Each entry is instantiated from the prefab with the same id (unknown ids are
	/// skipped), and its squares are marked occupied without a validity check. Saved gold is
	/// matched by list index; missing entries keep the prefab's gold.
	/// </summary>
	public void LoadInFurniture(List<FurnitureData> a_FurnitureData, List<FurnitureData> a_WallFurnitureData, List<float> a_FurnitureMoney, List<float> a_WallFurnitureMoney)
	{
		//Do this in case we load in a lair before mainmenu
		if(m_Grid == null)
		{
			InitialiseGrid();
		}
		
		if(a_FurnitureData == null && a_WallFurnitureData == null)
		{
			return;
		}
		else if(a_FurnitureData.Count == 0 && a_WallFurnitureData.Count == 0)
		{
			return;
		}
		
		for(int i = 0; i < a_FurnitureData.Count; i++)
		{
			var tempData = a_FurnitureData[i];
			foreach(SingleFurniture furniture in m_FurniturePrefabs)
			{
				if(tempData.m_FurnitureId == furniture.m_FurnitureId)
				{
					SingleFurniture newFurniture = (SingleFurniture)Instantiate(furniture);
					newFurniture.SetGridPosition(tempData.m_GridPosition.x, tempData.m_GridPosition.y);
					if(a_FurnitureMoney != null)
					{
						if(a_FurnitureMoney.Count > i)
						{
							newFurniture.m_CurrentGold = a_FurnitureMoney[i];
						}
					}
					
					while(newFurniture.m_Orientation != tempData.m_Orientation)
					{
						newFurniture.RotateCounterClockwise();
					}
					
					Vector2[] positions = newFurniture.GetGridPositions();
					
					for(int j = 0; j < positions.Length; j++)
					{
						m_Grid[GetXIndex(positions[j].x), GetYIndex(positions[j].y)].SetOccupiedFurniture(newFurniture);
					}

					m_Furniture.Add(newFurniture);
					break;
				}
			}
		}
		
		for(int i = 0; i < a_WallFurnitureData.Count; i++)
		{
			var tempData = a_WallFurnitureData[i];
			foreach(SingleFurniture furniture in m_FurniturePrefabs)
			{
				if(tempData.m_FurnitureId == furniture.m_FurnitureId)
				{
					SingleFurniture newFurniture = (SingleFurniture)Instantiate(furniture);
					
					newFurniture.SetGridPosition(tempData.m_GridPosition.x, tempData.m_GridPosition.y);

					// Saved wall pieces get their facing from the wall their x lies on, not from
					// saved orientation. RefreshPosition then applies the changed offset.
					WallOrientation orientation = GetWhichWall (newFurniture.m_GridPosition.x, newFurniture.m_GridPosition.y);
					if (orientation == LairCustomiser.WallOrientation.Middle)
					{
						WallRotateToOrientation (newFurniture, FurnitureOrientation.Normal);
					}
					else if (orientation == LairCustomiser.WallOrientation.Left)
					{
						WallRotateToOrientation (newFurniture, FurnitureOrientation.RotatedLeft);
					}
					else
					{
						WallRotateToOrientation (newFurniture, FurnitureOrientation.RotatedRight);
					}
					newFurniture.RefreshPosition();
					
					if(a_WallFurnitureMoney != null)
					{
						if(a_WallFurnitureMoney.Count > i)
						{
							newFurniture.m_CurrentGold = a_WallFurnitureMoney[i];
						}
					}

					Vector2[] positions = newFurniture.GetGridPositions();

					for(int x = 0; x < positions.Length; x++)
					{
						foreach (LairSquare square in m_WallGrid)
						{
							if (square.m_XValue == positions [x].x && square.m_YValue == positions [x].y)
							{
								square.SetOccupiedFurniture (newFurniture);
							}
						}
					}

					m_WallFurniture.Add(newFurniture);
					break;
				}
			}

		}

		//Once everything is loaded in, we can find how much gold they have generated let into it
		m_CoinChest.CalculateFurnitureGold(a_FurnitureMoney, a_WallFurnitureMoney);
		if(m_CoinChest.CurrentGold() > 0)
		{
			SpawnGoldLabelParticlesForCoinChest(m_CoinChest);
		}
	}

	/// <summary>
	/// Marks the lair-has-gold tutorial flag. Each piece gets at most one gold label, cloned from
	/// m_GoldAmountText, placed under the same parent and set to follow the piece's sparkle effect.
	/// </summary>
	protected void SpawnGoldLabelParticles(SingleFurniture a_Furn)
	{
		if (!PersistentPlayerData.m_PlayerData.m_TutorialData.m_LairHasGold)
		{
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_LairHasGold = true;
		}
		if(a_Furn.m_GoldAmountText == null)
		{
			var coinText = UILabel.Instantiate(m_GoldAmountText) as UILabel;
			coinText.transform.parent = m_GoldAmountText.transform.parent;
			coinText.transform.localScale = new Vector3(32, 32, 32);
			coinText.transform.localPosition = Vector3.zero;
			coinText.gameObject.SetActive (true);
			
			FollowTransformWithProjectionOffset followTransfFurn = coinText.GetComponent<FollowTransformWithProjectionOffset>();
			if(followTransfFurn != null)
			{
				followTransfFurn.m_TargetTransform = a_Furn.m_Sparklies.transform;
				followTransfFurn.m_ResetNextUpdate = true;
			}

			a_Furn.m_GoldAmountText = coinText;
		}

		a_Furn.MoneyIndicatorOn();
	}

	/// <summary>
	/// Same as SpawnGoldLabelParticles, but for the coin chest.
	/// </summary>
	protected void SpawnGoldLabelParticlesForCoinChest(CoinChest a_Chest)
	{
		if (!PersistentPlayerData.m_PlayerData.m_TutorialData.m_LairHasGold)
		{
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_LairHasGold = true;
		}
		if(a_Chest.m_GoldAmountText == null)
		{
			var coinText = UILabel.Instantiate(m_GoldAmountText) as UILabel;
			coinText.transform.parent = m_GoldAmountText.transform.parent;
			coinText.transform.localScale = new Vector3(32, 32, 32);
			coinText.transform.localPosition = Vector3.zero;
			coinText.gameObject.SetActive (true);
			
			FollowTransformWithProjectionOffset followTransfChest = coinText.GetComponent<FollowTransformWithProjectionOffset>();
			if(followTransfChest != null)
			{
				followTransfChest.m_TargetTransform = a_Chest.m_Sparklies.transform;
				followTransfChest.m_ResetNextUpdate = true;
			}
			a_Chest.m_GoldAmountText = coinText;
		}
		
		a_Chest.MoneyIndicatorOn();
	}

	//after database is loaded
	public void SetFurnitureInInventory(adv_Furniture[] a_Furniture)
	{
		bool closeDb = false;
		if(!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			DatabaseManagerSpiritAnimals.OpenDatabase();
			closeDb = true;
		}
		
		DatabaseItem[] itemsDatabase = DatabaseManagerSpiritAnimals.m_DatabaseData.m_ItemsDatabase.ToArray();
		Database3DAsset[] assets3DDatabase = DatabaseManagerSpiritAnimals.m_DatabaseData.m_3DAssetDatabase.ToArray();
		Database2DAsset[] assets2DDatabase = DatabaseManagerSpiritAnimals.m_DatabaseData.m_2DAssetDatabase.ToArray();
		List<DatabaseFurniture> itemsFurnitureDatabase = new List<DatabaseFurniture>();
		List<Texture2D> textureFurnitureDb = new List<Texture2D>();
		List<SingleFurniture> singleFurnitureList = new List<SingleFurniture>();
		foreach(adv_Furniture adv_furniture in a_Furniture)
		{
			var item = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(adv_furniture.m_ItemTag);
			DatabaseFurniture dbFurniture = item as DatabaseFurniture;
			
			if(dbFurniture != null)
			{
				if(dbFurniture.GetPlaceableFurniture() == false)
				{
					continue;
				}
				itemsFurnitureDatabase.Add(dbFurniture);
				textureFurnitureDb.Add(DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase2DAsset(dbFurniture.Get2DAssetTag()).Asset2DTexture);
				string str3D = dbFurniture.Get3DAssetTag();
				//Set furniture tag
				var singFurniture = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase3DAsset(str3D).Asset3DGameObject.GetComponent<SingleFurniture>();
				
				if(singFurniture != null)
				{
					singFurniture.m_FurnitureId = dbFurniture.GetItemTag();
					singFurniture.m_FurnitureType = (FurnitureType)dbFurniture.GetFurnitureType();
					singFurniture.m_GoldPerDay = adv_furniture.m_GoldPerDay;
					singFurniture.m_Value = adv_furniture.m_ItemValueBuy;

					if(m_LoadSizeFromDB)
					{
					singFurniture.m_GridSizeX = dbFurniture.GetWidth();
					singFurniture.m_GridSizeY = dbFurniture.GetLength();
					}

					singleFurnitureList.Add(singFurniture);
				}
				else
				{
					Debug.LogError("Furniture with tag [" + adv_furniture.m_ItemTag + "] did not have a 3d asset?");
				}
			}
			else
			{
				Debug.LogError("Furniture with tag [" + adv_furniture.m_ItemTag + "] was null in the db.");
			}
		}

		// An empty prefab list shows the no-furniture label instead of the list.
		m_FurniturePrefabs = singleFurnitureList.ToArray();
		if(m_FurniturePrefabs.Length == 0)
		{
			m_NoFurnitureLabel.gameObject.SetActive(true);
		}
		else
		{
			m_NoFurnitureLabel.gameObject.SetActive(false);
		}
		
		if(closeDb == true)
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
		}
		
		m_FurnitureDragList.SpawnButtonsFromInventoryFurniture(itemsFurnitureDatabase.ToArray(), textureFurnitureDb.ToArray());
	}
	
	/// <summary>
	/// Each interval adds gold per day / 288. For example, 144 per day over 6 intervals adds 3
	/// gold. Each piece is capped at its m_Value, the per-piece amounts are saved in list order,
	/// and the chest total is recalculated.
	/// </summary>
	public void AddMoneyToFurniture(float a_5MinIntervalsPassed)
	{
		// (24 hours in a day, 12 5 minutes in an hour)
		foreach(SingleFurniture furniture in m_Furniture)
		{
			furniture.m_CurrentGold += a_5MinIntervalsPassed * (furniture.m_GoldPerDay / 24f / 12f);
			
			furniture.m_CurrentGold = Mathf.Min(furniture.m_CurrentGold, furniture.m_Value);
		}
		
		foreach(SingleFurniture furniture in m_WallFurniture)
		{
			furniture.m_CurrentGold += a_5MinIntervalsPassed * (furniture.m_GoldPerDay / 24f / 12f);
			
			furniture.m_CurrentGold = Mathf.Min(furniture.m_CurrentGold, furniture.m_Value);
		}

		//Save Money to save data
		List<float> floorFurnitureMoney = new List<float>();
		List<float> wallFurnitureMoney = new List<float>();
		foreach(SingleFurniture furniture in m_Furniture)
		{
			floorFurnitureMoney.Add(furniture.m_CurrentGold);
		}
		
		foreach(SingleFurniture furniture in m_WallFurniture)
		{
			wallFurnitureMoney.Add(furniture.m_CurrentGold);
		}
		
		PersistentPlayerData.m_PlayerData.m_LairData.m_FurnitureMoney = floorFurnitureMoney;
		PersistentPlayerData.m_PlayerData.m_LairData.m_WallFurnitureMoney = wallFurnitureMoney;
		PersistentPlayerData.m_PlayerData.SaveToFile(true);


		m_CoinChest.CalculateFurnitureGold(floorFurnitureMoney, wallFurnitureMoney);
		if(m_CoinChest.CurrentGold() > 0)
		{
			SpawnGoldLabelParticlesForCoinChest(m_CoinChest);
		}
	}


	//#returns if in furniture mode
	public bool IsFurnitureMode()
	{
		return this.m_FurnitureMode;
	}

	/// <summary>
	/// Only the exact side-wall x values count as side walls; every other x, including floor
	/// positions, gives Middle.
	/// </summary>
	public WallOrientation GetWhichWall(float xVal, float yVal)
	{
		if (xVal == -6.0f) 
		{
			return WallOrientation.Left;
		}
		else if (xVal == 6.0f)
		{
			return WallOrientation.Right;
		}
		else
		{
			return WallOrientation.Middle;
		}
	}

	/// <summary>
	/// Turns the piece to the facing, then sets its offset from the original one. Left swaps x and
	/// z and negates both, so (0.3, z 0.1) becomes (-0.1, -0.3); right swaps without negating,
	/// giving (0.1, 0.3). OneEighty leaves the offset unchanged.
	/// </summary>
	void WallRotateToOrientation(SingleFurniture furniture, FurnitureOrientation orientation)
	{
		while(furniture.m_Orientation != orientation)
		{
			furniture.RotateCounterClockwise();
		}

		Vector3 originalOffset = furniture.GetOriginalOffset ();

		if (orientation == FurnitureOrientation.RotatedLeft || orientation == FurnitureOrientation.RotatedRight)
		{
			int val = (orientation == FurnitureOrientation.RotatedLeft ? -1 : 1);

			furniture.m_PositionOffset.x = originalOffset.z*val;
			furniture.m_PositionOffset.z = originalOffset.x*val;
		}
		else if (orientation == FurnitureOrientation.Normal)
		{
			furniture.m_PositionOffset.x = originalOffset.x;
			furniture.m_PositionOffset.z = originalOffset.z;
		}
	}

	/// <summary>
	/// A non-white colour swaps each non-particle renderer to the colourable shader and sets its
	/// rim colour. White puts back the remembered shader. The last step sets the rim colour on
	/// colourable shaders and the main colour on any other shader.
	/// </summary>
	private void SetRendererColour(MonoBehaviour a_Object, Color a_Color)
	{
		Renderer[] renderers = a_Object.GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers)
		{
			if(rend.gameObject.GetComponent<ParticleSystem>() == null && 
			   rend.material.shader != m_ColourableShader &&
			   a_Color != Color.white)
			{
				m_OriginalShader = rend.material.shader;
				rend.material.shader = m_ColourableShader;
				rend.material.SetColor("_RimColor", a_Color);
			}
			else if (m_OriginalShader != null &&
			         rend.material.shader != m_OriginalShader &&
			         a_Color == Color.white)
			{
				rend.material.color = a_Color;
				rend.material.shader = m_OriginalShader;
			}


			if (rend.material.shader == m_ColourableShader)
			{
				rend.material.SetColor("_RimColor", a_Color);
			}
			else
			{
				rend.material.color = a_Color;
			}
		}
	}

	/// <summary>
	/// A single field shared by all renderers and pieces. It holds the shader of the last renderer
	/// swapped to the colourable shader, and white restores that shader.
	/// </summary>
	private Shader m_OriginalShader;
	public Shader m_ColourableShader;
}
