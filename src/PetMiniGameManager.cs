/*
 * Runs the pet room scene: it loads the saved bond values and furniture, spawns the chosen pet,
 * and handles each frame's input for grooming, petting, ball throwing and sideways camera drags.
 * Activities go through m_State: a Start* method enters a mode, Update reads input in that mode
 * and then awards bond and sets LOCKED, and CheckIfLocked returns to NEUTRAL once the pet can take
 * orders again, marking the current thought task done. Server time is requested in Start, and
 * again when bond first reaches its maximum, either to grant the daily reward or to show a
 * countdown, and to pay furniture money for each elapsed 5 minutes. Leaving the room or starting
 * training uploads a screenshot and saves furniture and bond before another scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Other components reach this controller through the m_Manager references set on the pet, the lair
/// customiser and the ball.
/// </summary>
public class PetMiniGameManager : MonoBehaviour 
{
	public enum CamPosition
	{
		LEFT,
		CENTRE,
		RIGHT,
	};

	/// <summary>
	/// LOCKED blocks new activities until CheckIfLocked sees the pet able to take orders again;
	/// CancelCurrentAction leaves LOCKED and NEUTRAL untouched.
	/// </summary>
	public enum State
	{
		NEUTRAL,
		GROOMING_MODE,
        PETTING_MODE,
		PLAY_MODE,
		EATING,
		SELECTING_MINIGAME,
		LOCKED,
	};

	/// <summary>
	/// Static so other code can read it without a reference; Update clears it at the start of every
	/// frame and sets it only in the frame a drag moved the camera.
	/// </summary>
	public static bool m_CamMoving = false;

    public State m_State;
	/// <summary>
	/// m_IsScratching is true while the press is moving over the pet; m_WasScratching remembers
	/// that a stroke happened, so the end of the hold finishes the activity and awards bond only
	/// once.
	/// </summary>
	private bool m_IsScratching, m_WasScratching;
	private Collider m_PetCollider;

	/// <summary>
	/// Kept in the range 0 to m_MaxBond by AddToBond and RefreshBond.
	/// </summary>
	public float m_CurrentBond;
	/// <summary>
	/// Floored from the saved maximum in Awake and rebuilt from furniture by RefreshBond.
	/// </summary>
	public int m_MaxBond;

	public scrGui_BarGraph m_BondBar;

	private DateTime m_LastFed;
	private float m_FeedingCooldown; // In hours
	private CamPosition m_CamPosition = CamPosition.CENTRE;
	private const float m_CameraXMax = 2.4f; // Max if camera is right side.
	private const float m_CameraXMin = -2.3f; // Max if camera is left side.
	public Camera m_CameraToRotate;
	public float m_CameraDragMult;
	/// <summary>
	/// m_RotateSpeed scales drag distance into camera movement in MoveCamLeft and MoveCamRight;
	/// m_CurrCameraVelocity drives the decaying rotation in Update.
	/// </summary>
	private float m_RotateSpeed = 50.0f, m_CurrCameraVelocity;
	public float m_MaxSpeed;
	public float m_Damping;
	/// <summary>
	/// Set during a drag of more than one unit of delta so the velocity rotation pauses, and
	/// cleared when the press is released.
	/// </summary>
	public bool m_LockCam ;
	private bool m_CamMovingLeft = false;
    public LairPetManager[] m_PetPrefabs;
	public LairCustomiser m_LairCustomiser;
	private LairPetManager m_CurrentPet;

	/// <summary>
	/// Read from StaticVarAccessor in Start; m_BondIncreasePerActivity is a percentage of
	/// m_MaxBond.
	/// </summary>
	private float m_HoursForTotalBondLoss, m_BondIncreasePerActivity;
	private float m_MaxCDRFromBond, m_MinCDRFromBond;
	private int m_CDRStageNum;
	
	/// <summary>
	/// Base maximum that RefreshBond starts from before adding each furniture piece's bond amount.
	/// </summary>
	private int m_Tier1BondMax;
	private int m_FinalTierBondMax;

	private IngameCursor m_Cursor;

	private bool m_IsThrowing = false;
	public BallTossBehaviour m_BallRef;
	/// <summary>
	/// Seconds WaitToThrow waits after StartPlaying before throw input is accepted.
	/// </summary>
	private float m_ThrowDelay = 0.2f;

	/// <summary>
	/// m_AllowThrow gates throw input in play mode; m_BallThrown stays true from the throw until
	/// Update sees the ball stop and hands its position to the pet.
	/// </summary>
	private bool m_AllowThrow = false;
	private bool m_BallThrown = false;

    public UILabel m_GoldLabel;
	public UILabel m_TokensLabel;

	public Camera m_WorldCam;
	public FoodManager m_FoodManager;
	public GameObject m_FoodBowl;
	public GameObject m_InGameBrush;
	public GameObject m_InGameToy;

	/// <summary>
	/// Ensures the full-bond server time request goes out at most once for this scene instance,
	/// whether from Start or AddToBond.
	/// </summary>
	private bool m_SentMaxBondServerCheck = false;

	public ParticleSystem m_BondParticleSys;

	public FollowTransformWithProjectionOffset m_RadialMenuFollow;
	public GameObject m_RadialMenuTip;

    public GameObject m_TextParent;
	/// <summary>
	/// Latest time from either server time callback; SaveFurnitureAndBond writes it as the last
	/// daily reward when IsGuestAccount is set.
	/// </summary>
	private DateTime m_LastServerTime;
	public GameObject m_ReceivedTokensMessage;
	
	public ScreenshotTaker m_ScreenshotTaker;
	public bool m_hasLoadedFurniture = false;

	public SimplePopupDisplay m_AskingPopup;
	public GameObject m_UploadingPopup;

    /// <summary>
    /// Set in OnDestroy so server callbacks that arrive after the scene has gone return before
    /// touching any scene objects.
    /// </summary>
    private bool m_Destroyed = false;

	[Header("Audio Clips")]
	public AudioClip[] m_Hearts;
	public AudioClip[] m_Fox;
	public AudioClip[] m_Tiger;
	public AudioClip[] m_Penguin;
	public AudioClip m_BondIncrease;
	public AudioClip m_Food;
	public AudioClip m_Groom;
	public AudioClip m_BallThrow;
	public AudioClip m_BallHitFloor;

	[Header("End of Day UI")]
	public UISprite m_LargeRewardIcon;
	public float m_LargeRewardIconAlpha = 0.4f;

	public UILabel m_RewardNotificationLabel;

	public ParticleSystem m_TopBadgeParticles;

	// Pet thought bubbles
	public ParticleSystem[] m_BubbleParticles;


	// Thought bubbles
	private float m_TimeLeftTillCheck;
	/// <summary>
	/// Seconds between periodic thought checks, counted down in Update with scrTimeKeeper's delta
	/// time.
	/// </summary>
	public const float m_TimeBetweenChecks = 20;
	public scrFollower_Transform m_ThoughtBubblesFollow;
	public UISprite m_TaskSprite;

	/// <summary>
	/// Task.COUNT means no thought is showing. The Start* methods overwrite it only while a thought
	/// is active, so the activity the player actually picks is the one marked done, even if it
	/// differs from the shown thought.
	/// </summary>
	private Task m_CurrentThought = Task.COUNT;
	/// <summary>
	/// One flag per Task below COUNT, indexed by (int)Task; once all four are set, NewThought shows
	/// nothing.
	/// </summary>
	private bool[] m_TaskDone = new bool[4] { false, false, false, false };

	/// <summary>
	/// Set only when the daily reward is not yet due; it turns on the periodic thought timer in
	/// Update and stops CheckIfLocked from chaining a new thought straight after a finished task.
	/// </summary>
	private bool m_StartNoRewardThoughts;

	public enum Task
	{
		FOOD = 0,
		PET = 1,
		GROOM = 2,
		PLAY = 3,
		COUNT
	}

	/// <summary>
	/// Indexed by (int)Task, so the order must match the Task enum.
	/// </summary>
	private string[] m_TaskSpriteNames = new string[4] { "Lair_IconFood", "Lair_Icon_Petting", "Lair_Icon_Groom", "Lair_Icon_Play" };

	/// <summary>
	/// Set by ToggleAction and HideRadialMenu; Update clears it once the state is NEUTRAL, the
	/// radial menu is inactive and furniture mode is off, restoring the text and hiding the cursor
	/// and cancel button.
	/// </summary>
	public bool m_ActionToggled = false;
	private bool m_RadialActive = false;

	public GameObject m_CancelActionButton;

	/// <summary>
	/// The field default and any inspector value are overwritten in Awake.
	/// </summary>
	public float SCROLL_SPEED = 0.01f;

	/// <summary>
	/// Reads the saved bond and maximum before Start and the per-frame code use them; the bar's
	/// range is set before its value so the value falls inside it. As elsewhere in this class, the
	/// profile status goes through the server manager unless IsGuestAccount is set, in which case
	/// it goes through the local save manager.
	/// </summary>
	void Awake ()
	{
		SCROLL_SPEED = 0.0045f;
        // For example, a saved maximum of 120.7 becomes 120.
        m_MaxBond = Mathf.FloorToInt(PersistentPlayerData.m_PlayerData.m_LairData.m_MaxBondAmount);
        m_BondBar.rangeMax = m_MaxBond;
        m_CurrentBond = PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount;
        m_BondBar.initValue = m_CurrentBond;
        m_BondBar.CurrValue = m_CurrentBond;

		// The bubble stays hidden until NewThought shows it.
		HideThoughtBubble (true);
		if (!CorePersistent.Instance.IsGuestAccount)
		{
			JALVIBEXServerManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MY_ROOM, null);
		}
		else
		{
			JALVIBEXLocalSaveManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MY_ROOM, null);
		}
	}

	/// <summary>
	/// If bond is already full and the server is in use, server time is requested with the reward
	/// callback; otherwise the no-reward callback only updates the countdown and thought timer.
	/// Labels, configuration and the furniture asset load follow.
	/// </summary>
	private void Start () 
	{
		// Float equality works for a full bar because AddToBond clamps m_CurrentBond to exactly
		// m_MaxBond.
		if(!m_SentMaxBondServerCheck && m_CurrentBond == m_MaxBond && Helper.IsUsingServer)
		{
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
			}
			m_SentMaxBondServerCheck = true;
		}
		else
		{
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
		}
        m_GoldLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
		m_TokensLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens().ToString();
		m_Cursor = FindObjectOfType(typeof(IngameCursor)) as IngameCursor;
		
		// The database is opened only if it was closed and is closed again only in that case, so
		// its open state is the same afterwards.
		bool wasClosed = false;
		if(!DatabaseManagerSpiritAnimals.IsDatabaseOpen())
		{
			wasClosed = true;
			DatabaseManagerSpiritAnimals.OpenDatabase();
		}
		m_HoursForTotalBondLoss = (float)StaticVarAccessor.GetVariable("TOTAL_BOND_LOSS_OVER_HOURS");
		m_BondIncreasePerActivity = (float)StaticVarAccessor.GetVariable("BOND_GAIN_%_PER_ACTIVITY");
		m_MaxCDRFromBond = (float)StaticVarAccessor.GetVariable("MAXIMUM_CDR_FROM_BOND");
		m_MinCDRFromBond = (float)StaticVarAccessor.GetVariable("MINIMUM_CDR_FROM_BOND");
		m_CDRStageNum = (int)StaticVarAccessor.GetVariable("#_CDR_STAGES");
		m_Tier1BondMax = (int)StaticVarAccessor.GetVariable("TIER_1_BOND_MAX");
		m_FinalTierBondMax = (int)StaticVarAccessor.GetVariable("TIER_FINAL_BOND_MAX");
		m_FeedingCooldown = (float)StaticVarAccessor.GetVariable("FEED_COOLDOWN");

		// Database entries for owned furniture are gathered, skipping tags with no entry;
		// AssetsLoaded then runs SetupLair once those assets are available.
		List<DatabaseBaseObject> __FurnitureInRoom = new List<DatabaseBaseObject>();
		adv_Furniture[] list = PersistentPlayerData.m_PlayerData.m_FullInventory.GetAllFurniture();
		foreach (adv_Furniture f in list)
		{
			DatabaseItem databaseItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(f.m_ItemTag);
			if (databaseItem != null)
			{
				__FurnitureInRoom.Add(databaseItem);
			}
		}
		// m_CurrentPet stays null until SetupLair runs from this callback, which is why
		// CheckIfLocked checks for null.
		SpiritAnimalsDatabaseData.FireCallbackWhenAssetsAreAvailable(__FurnitureInRoom, AssetsLoaded);

		if(wasClosed)
		{
			DatabaseManagerSpiritAnimals.CloseDatabase();
		}
		// m_LastFed is only refreshed from saved data when the server is in use.
		if(Helper.IsUsingServer)
		{
			m_LastFed = PersistentPlayerData.m_PlayerData.m_LairData.m_LastFedTime;
		}


		// The reward icon is dimmed and the badge particles hidden until a server time callback
		// decides whether the reward is due.
		Color c = m_LargeRewardIcon.color;
		c.a = m_LargeRewardIconAlpha;
		m_LargeRewardIcon.color = c;
		m_TopBadgeParticles.gameObject.SetActive(false);

		// Placeholder text until a server time callback writes the countdown or prompt.
		if (m_RewardNotificationLabel.text == string.Empty)
		{
			m_RewardNotificationLabel.text = "Loading time...";
		}

		HideRadialMenu();
		m_RadialMenuTip.SetActive(true);

	}

	/// <summary>
	/// Flags the instance so pending server time callbacks return early.
	/// </summary>
	private void OnDestroy()
	{
		m_Destroyed = true;
		if (UICursor.mInstance != null)
		{
			UICursor.mInstance.HideCursor(true);
		}
	}

	/// <summary>
	/// Setup runs whether or not the asset load reported success.
	/// </summary>
	private void AssetsLoaded (bool a_Success)
	{
		SetupLair();
	}

	/// <summary>
	/// Works only from an active mode; LOCKED is left alone so the pet can finish its action and
	/// CheckIfLocked can unlock it. Restores the cursor, outlines, ball, brush and stroke flags.
	/// </summary>
	private void CancelCurrentAction()
	{
		if (m_State != State.LOCKED && m_State != State.NEUTRAL)
		{
			m_Cursor.SetState(IngameCursor.State.STANDARD);
			UICursor.mInstance.HideCursor(true);
			m_State = State.NEUTRAL;
			NPCOutline.m_EnableNPCOutlines = true;
			m_BallRef.BallTossFinished();
			m_InGameBrush.SetActive(true);
			m_IsScratching = false;
			m_WasScratching = false;
		} 
	}
	 
	/// <summary>
	/// With saved player data it loads furniture and instantiates the pet at the saved pet index,
	/// wiring the manager, thought bubble and radial menu to it; without saved data it instantiates
	/// the prefab at index 2 and only runs ConnectPet.
	/// </summary>
	void SetupLair()
	{
		LoadingScreen.ForciblyHideLoadingScreen();

		if (PersistentPlayerData.m_PlayerData != null && PersistentPlayerData.m_PlayerData.m_LairData != null)
		{
			m_LairCustomiser.m_Manager = this;
			m_LairCustomiser.SetFurnitureInInventory(PersistentPlayerData.m_PlayerData.m_FullInventory.GetAllFurniture());
			m_LairCustomiser.LoadInFurniture(PersistentPlayerData.m_PlayerData.m_LairData.m_Furniture, PersistentPlayerData.m_PlayerData.m_LairData.m_WallFurniture, PersistentPlayerData.m_PlayerData.m_LairData.m_FurnitureMoney, PersistentPlayerData.m_PlayerData.m_LairData.m_WallFurnitureMoney);
			// Furniture money in the server time callbacks is paid only after this flag is set, so
			// a response that arrives earlier pays nothing and leaves m_LastLoggedInTime
			// unchanged.
			m_hasLoadedFurniture = true;

			int index = PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex;
			// A null prefab slot logs an error and returns, leaving m_CurrentPet null.
			if (m_PetPrefabs[index] == null)
			{
				Debug.LogError("[" + gameObject.name + "] PetMiniGameManager.Setup() : Pet prefab indexed at [" + index + "] is null! Did you forget to link the pet in the inspector?", gameObject);
				return;
			}
			m_CurrentPet = Instantiate(m_PetPrefabs[index]);
			m_ThoughtBubblesFollow.target = m_CurrentPet.m_HeartParticles.transform;
			m_ThoughtBubblesFollow.enabled = true;
			m_CurrentPet.m_Manager = this;
			m_RadialMenuFollow.m_TargetTransform = m_CurrentPet.transform;
			ConnectPet();
		}
		else
		{
			m_CurrentPet = Instantiate(m_PetPrefabs[2]);
			ConnectPet();
		}
	}

	/// <summary>
	/// Each frame it unlocks a finished activity, handles input for the current mode (stroking,
	/// throwing, or camera drag and ball landing when neutral or locked), clamps the camera, runs
	/// the thought timer and handles the right-click cancel and the UI restore.
	/// </summary>
	void Update () 
	{
		// Keep showing cursor if there's a reward message up
		if(m_Cursor.m_State != IngameCursor.State.STANDARD && m_ReceivedTokensMessage.activeInHierarchy)
		{
			m_Cursor.SetState(IngameCursor.State.STANDARD);
			UICursor.mInstance.HideCursor(true);
		}

		// Runs first so a pet that has finished its action is unlocked before this frame's input
		// is read.
		CheckIfLocked ();

		m_CamMoving = false;

        if(m_IsScratching)
        {
        }
		else if(!m_LairCustomiser.IsFurnitureMode())
		{
			
		}

		// While the press is held and moving over the pet's collider, the pet is stroked; when the
		// press is still held but GetDown reports false after a stroke, the activity ends, bond is
		// awarded and the state locks.
		if (m_State == State.GROOMING_MODE ||m_State == State.PETTING_MODE)
		{
			if(TouchInputManager.GetHeld())
			{
				TouchInputManager.InputState inputState;
				if(TouchInputManager.GetDown(out inputState))
				{
					if(inputState.PositionDelta.sqrMagnitude > 0.0f) // ignore if the cursor's stuck
					{
						// StartPetting(true) is used for grooming and StartPetting(false) for
						// petting.
						if(inputState.Hit == m_PetCollider)
						{
							if (m_State == State.GROOMING_MODE)
							{
								m_CurrentPet.StartPetting (true);
							}
							else
							{
								m_CurrentPet.StartPetting (false);
							}
							m_IsScratching = true;
							m_WasScratching = true;
						}
						else if (m_WasScratching)
						{
							m_IsScratching = false;
						}
					}
					else if (m_WasScratching)
					{
						m_IsScratching = false;
					}
				} 
				else if (m_WasScratching)
				{
					if (m_State == State.GROOMING_MODE)
					{
						m_InGameBrush.SetActive(true);
					}
					m_IsScratching = false;
					m_State = State.LOCKED;
					// The award is m_MaxBond times the percentage times 0.01, truncated to an int:
					// a maximum of 200 at 5 gives 10, while a maximum of 30 at 5 gives 1.5, which
					// becomes 1.
					AddToBond((int)(m_MaxBond * m_BondIncreasePerActivity * 0.01f));
					m_Cursor.SetState(IngameCursor.State.STANDARD);
					UICursor.mInstance.HideCursor(true);
					m_WasScratching = false;
				}
			}
		}
		else if (m_State == State.EATING)
		{
		}
		else if (m_State == State.PLAY_MODE)
		{
			// Holding arms the throw; the throw fires in the first frame GetDown reports false
			// while armed, using that frame's position delta and the mouse's world position.
			if(m_AllowThrow)
			{
			   	if(TouchInputManager.GetHeld())
				{
					m_IsThrowing = true;
				}
				
				TouchInputManager.InputState inputState;
				if (!TouchInputManager.GetDown(out inputState) && m_IsThrowing)
				{
					m_CancelActionButton.SetActive(false);
					Vector2 direction = inputState.PositionDelta.normalized;
					// The ball goes opposite to the drag delta: a delta of (0, -10) normalises to
					// (0, -1) and becomes (0, 1).
					direction = new Vector2(-direction.x, -direction.y);

					Vector3 mousePos = m_WorldCam.ScreenToWorldPoint(Input.mousePosition);
					mousePos = new Vector3(mousePos.x, mousePos.y, -4.5f); // Make sure that the z coord is constant as we always want the ball coming from the player


					m_BallRef.Init (mousePos, direction);

					m_BallRef.m_Manager = this;
					m_Cursor.SetState (IngameCursor.State.STANDARD);
					UICursor.mInstance.HideCursor (true);
					// LOCKED sends later frames to the neutral branch, where m_BallThrown makes
					// Update watch for the ball landing.
					m_State = State.LOCKED;
					m_AllowThrow = false;
					m_BallThrown = true;
					m_IsThrowing = false;
					NGUITools.PlaySound(m_BallThrow);
					AddToBond((int)(m_MaxBond * m_BondIncreasePerActivity * 0.01f));
				}
			}
		}
		else
		{
			// Once the thrown ball stops flying, its position goes to the pet a single time,
			// because m_BallThrown is cleared here.
			if(!m_BallRef.m_IsFlying && m_BallThrown && !m_AllowThrow)
			{
				m_CurrentPet.SendBallCoords(m_BallRef.transform.position);
				m_BallThrown = false;
				NGUITools.PlaySound(m_BallHitFloor);
			}

			// A new press stops the velocity rotation, and a release unlocks it again; camera drag
			// is read only in frames that are neither.
			if (TouchInputManager.JustDown ())
			{
				m_CurrCameraVelocity = 0.0f;
			}
			else if (TouchInputManager.JustUp ())
			{
				m_LockCam = false;
			}
			else
			{
				TouchInputManager.InputState inputState;

				// A drag is ignored while a furniture button is down or furniture move mode is on,
				// or if the camera already moved this frame.
				if (!LairCustomiser.m_FurnitureButtonDown && !LairCustomiser.m_MoveMode && TouchInputManager.GetHeld() && TouchInputManager.GetDown(out inputState, true, false) && !m_CamMoving)
				{
					if (inputState.PositionDelta.magnitude > 1.0f)
					{
						m_LockCam = true;
					}

					// cam movement
					if (Vector2.Angle(Vector2.up, inputState.PositionDelta) > 45.0f && inputState.Hit != null && inputState.Hit.gameObject.layer != LayerMask.NameToLayer("NGUI"))
					{
						if (Vector2.Angle(Vector2.right, inputState.PositionDelta) < 45.0f && inputState.PositionDelta.magnitude > 0.1f)
						{
							// A move is started only while the camera is inside its bound; any
							// overshoot is clamped after the branches.
							if (m_CameraToRotate.transform.position.x < m_CameraXMax)
							{
								MoveCamRight(inputState.PositionDelta.magnitude * SCROLL_SPEED);

								m_CamMoving = true;
							}
						}
						if (Vector2.Angle(-Vector2.right, inputState.PositionDelta) < 45.0f && inputState.PositionDelta.magnitude > 0.1f)
						{
							if (m_CameraToRotate.transform.position.x > m_CameraXMin)
							{
								MoveCamLeft(inputState.PositionDelta.magnitude * SCROLL_SPEED);

								m_CamMoving = true;
							}
						}

					}
				}
			}

			// While not locked, the camera turns around the up axis by velocity times frame time,
			// and the velocity is multiplied by m_Damping each frame and snapped to zero when
			// close to it.
			if (!m_LockCam)
			{
				m_CameraToRotate.transform.RotateAround (Vector3.up, m_CurrCameraVelocity * Time.deltaTime);
				m_CurrCameraVelocity *= m_Damping;
				if (m_CurrCameraVelocity.IsRoughlyEqualTo (0.0f))
				{
					m_CurrCameraVelocity = 0.0f;
				}
			}
		}

		if(m_CurrentBond <= 0.0f)
		{
		}

		// Clamps every frame, whatever moved the camera: x of 2.5 becomes 2.4 and x of -2.6
		// becomes -2.3.
		Vector3 temp = m_CameraToRotate.transform.position;
		if(temp.x > m_CameraXMax)
		{
			temp.x = m_CameraXMax; 
		}
		else if (temp.x < m_CameraXMin)
		{
			temp.x = m_CameraXMin; 
		}
		m_CameraToRotate.transform.position = temp;


		// The timer restarts every 20 seconds regardless, but a new thought appears only if the
		// bubble is hidden and the state is NEUTRAL.
		if (m_StartNoRewardThoughts)
		{
			m_TimeLeftTillCheck -= scrTimeKeeper.Instance.f_deltaTime;
			if (m_TimeLeftTillCheck <= 0.0f)
			{
				m_TimeLeftTillCheck = m_TimeBetweenChecks;

				if (!m_ThoughtBubblesFollow.gameObject.activeInHierarchy && m_State == State.NEUTRAL)
				{
					NewThought();
				}
			}
		}

		if (Input.GetMouseButtonDown(1))
		{
			CancelCurrentAction();
		}
		// Restores the idle UI once an action has ended and the radial menu is not open.
		if (m_State == State.NEUTRAL && !m_RadialActive && m_ActionToggled && !m_LairCustomiser.IsFurnitureMode())
		{
			m_TextParent.SetActive(true);
			UICursor.mInstance.HideCursor(true);
			m_CancelActionButton.SetActive(false);
			m_ActionToggled = false;
		}

	}

	/// <summary>
	/// Movement per frame is amount times m_RotateSpeed times frame time: a delta of 20 times
	/// 0.0045 gives 0.09, and times 50 at 1/60 s gives about 0.075 units.
	/// </summary>
	private void MoveCamRight (float amount = 0.1f)
	{
		Vector3 temp = m_CameraToRotate.transform.position;
		temp.x += amount * m_RotateSpeed * Time.deltaTime;
		m_CameraToRotate.transform.position = temp;
	}

	private void MoveCamLeft (float amount = 0.1f)
	{
		Vector3 temp = m_CameraToRotate.transform.position;
		temp.x -= amount * m_RotateSpeed * Time.deltaTime;
		m_CameraToRotate.transform.position = temp;
	}

	/// <summary>
	/// Called before each Start* method checks LOCKED or furniture mode, so the action UI switches
	/// on even when the action is refused; Update switches it back once the state is NEUTRAL.
	/// </summary>
	private void ToggleAction()
	{
		m_TextParent.SetActive(false);
		UICursor.mInstance.ShowCursor();
		m_CancelActionButton.SetActive(true);
		m_ActionToggled = true;
	}

	/// <summary>
	/// Ignored while LOCKED or in furniture mode. The room's brush object is hidden while grooming
	/// and shown again when the stroke ends or the action is cancelled.
	/// </summary>
	void StartGrooming ()
	{
		ToggleAction();

		if (m_State != State.LOCKED && !m_LairCustomiser.IsFurnitureMode())
		{
			HideThoughtBubble(true);
			if (m_CurrentThought != Task.COUNT)
			{
				m_CurrentThought = Task.GROOM;
			}
			NPCOutline.m_EnableNPCOutlines = false;
			m_State = State.GROOMING_MODE;
			m_Cursor.SetState(IngameCursor.State.GROOMING);
			m_InGameBrush.SetActive(false);
			HideRadialMenu();
			m_RadialMenuTip.SetActive(true);
		}
	}


	void StartPetting()
	{
		ToggleAction();
		if (m_State != State.LOCKED && !m_LairCustomiser.IsFurnitureMode())
		{
			HideThoughtBubble(true);
			if (m_CurrentThought != Task.COUNT)
			{
				m_CurrentThought = Task.PET;
			}
			m_State = State.PETTING_MODE;
			m_Cursor.SetState(IngameCursor.State.PETTING);
			HideRadialMenu();
			m_RadialMenuTip.SetActive(true);
			NPCOutline.m_EnableNPCOutlines = false;
		}
	}


	/// <summary>
	/// Ignored while LOCKED or in furniture mode; throwing starts only after WaitToThrow sets
	/// m_AllowThrow, and m_BallThrown is cleared so a previous ball does not trigger a landing.
	/// </summary>
	void StartPlaying ()
	{
		ToggleAction();

		if (m_State != State.LOCKED && !m_LairCustomiser.IsFurnitureMode())
		{
			m_InGameToy.SetActive(false);
			HideThoughtBubble(true);
			if (m_CurrentThought != Task.COUNT)
			{
				m_CurrentThought = Task.PLAY;
			}
			m_Cursor.SetState (IngameCursor.State.PLAYING);
			m_Cursor.gameObject.SetActive(true);
			m_AllowThrow = false;
			m_State = State.PLAY_MODE;
			NPCOutline.m_EnableNPCOutlines = false;
			m_CurrentPet.StartPlaying();
			HideRadialMenu();
			m_RadialMenuTip.SetActive(true);

			m_BallThrown = false;
			StartCoroutine(WaitToThrow());
		}
	}

	/// <summary>
	/// Turning on enters petting only from NEUTRAL and marks the radial menu active so Update's UI
	/// restore waits; turning off only leaves petting mode.
	/// </summary>
	public void MobilePettingToggle(bool a_ActiveState)
	{
		if(a_ActiveState)
		{
			if(m_State == State.NEUTRAL)
			{
				m_State = State.PETTING_MODE;
				m_Cursor.SetState(IngameCursor.State.PETTING);
				UICursor.mInstance.ShowCursor();
				m_RadialActive = true;
			}
		}
		else if(m_State == State.PETTING_MODE)
		{
			m_State = State.NEUTRAL;
			UICursor.mInstance.HideCursor(false);
		}
	}
	public void ShowRadialMenu()
	{
	}

    /// <summary>
    /// Setting m_ActionToggled lets Update restore the idle UI on the next NEUTRAL frame.
    /// </summary>
    public void HideRadialMenu()
	{
		m_RadialMenuFollow.gameObject.SetActive(false);
		m_RadialActive = false;
		m_ActionToggled = true;
	}

	/// <summary>
	/// Run as a coroutine by StartPlaying.
	/// </summary>
	public IEnumerator WaitToThrow()
	{
		yield return new WaitForSeconds(m_ThrowDelay);
		m_AllowThrow = true;
	}

	/// <summary>
	/// The screenshot and save run before the runner game loads, so saved data is current; the
	/// result is applied through the static callback.
	/// </summary>
	private void TrainButtonPressed ()
	{
		TakeScreenshot();

		SaveFurnitureAndBond();
        RunnerGameLoader __Loader = new RunnerGameLoader();
        __Loader.LoadMiniGame(MiniGameDifficulty.Medium, OnRunnerMiniGameComplete);
	}

    /// <summary>
    /// Static, so it uses no scene state: it adds gold and bond to the saved player data and writes
    /// it.
    /// </summary>
    private static void OnRunnerMiniGameComplete(int a_CoinsGained, int a_BondGained, bool a_GameWon)
    {
        Debug.Log("RunnerMiniGame Complete adding [" + a_CoinsGained + "] coins, [" + a_BondGained + "] bond.");
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(a_CoinsGained, true);
        PersistentPlayerData.m_PlayerData.m_LairData.AddBond(a_BondGained);
        PersistentPlayerData.m_PlayerData.SaveToFile(false);
    }

	/// <summary>
	/// Furniture mode returns after the action UI has already been switched on; canEat is always
	/// true here.
	/// </summary>
	private void EatButtonPressed()
	{
		ToggleAction();
		UICursor.mInstance.ShowCursor();
		if (m_LairCustomiser.IsFurnitureMode())
		{
			return;
		}

		bool canEat = true;
		DoEatIfCan(canEat);
	}

	/// <summary>
	/// Nothing happens when LOCKED or already EATING; otherwise the food goes to the bowl's
	/// position.
	/// </summary>
	private void DoEatIfCan(bool a_CanEat)
	{
		if (m_State == State.LOCKED || !a_CanEat)
		{
			return;
		}
		
		if (m_State == State.EATING)
		{
		}
		else
		{
			HideThoughtBubble(true);
			NPCOutline.m_EnableNPCOutlines = false;
			if (m_CurrentThought != Task.COUNT)
			{
				m_CurrentThought = Task.FOOD;
			}
			m_State = State.EATING;
			HideRadialMenu();
			m_RadialMenuTip.SetActive(true);

			FoodPlaced(m_FoodBowl.transform.position);
		}
	}
	 
    /// <summary>
    /// StartEating locks the state before the bowls fill and the cursor returns to standard.
    /// </summary>
    private void FoodPlaced(Vector3 a_Position)
    {
        StartEating(a_Position);
        m_FoodManager.FillBowls();
        NGUITools.PlaySound(m_Food);
        
        m_Cursor.SetState(IngameCursor.State.STANDARD);
        UICursor.mInstance.HideCursor(true);
    }

    /// <summary>
    /// Awards the same percentage-based bond as the other activities, then locks until
    /// CheckIfLocked sees the pet free.
    /// </summary>
    private void StartEating(Vector3 a_FoodPos)
	{
		m_CurrentPet.StartEating(a_FoodPos);
		AddToBond ((int)(m_MaxBond * m_BondIncreasePerActivity * 0.01f));
		m_State = State.LOCKED;
	}

	/// <summary>
	/// Ignored while LOCKED.
	/// </summary>
	private void OpenMinigameSelection()
	{
		if (m_State != State.LOCKED)
		{
			m_State = State.SELECTING_MINIGAME;
		}
	}

	/// <summary>
	/// Returns to NEUTRAL one frame after being started as a coroutine.
	/// </summary>
	IEnumerator StartAnimation (string a_Animation) 
	{
		yield return 0;
		
		m_State = State.NEUTRAL;
	}

	/// <summary>
	/// Clamps to 0 to m_MaxBond, so negative amounts cannot go below zero, and shows the value on
	/// the bar rounded to two decimals (12.3456 shows as 12.35). The first time bond reaches its
	/// maximum while the server is in use, it requests server time with the reward callback.
	/// </summary>
	public void AddToBond(float a_Add)
	{
		Debug.Log ("Adding amount [" + a_Add + "} to bond!");
		m_CurrentBond += a_Add;
		m_CurrentBond = Mathf.Max (0, Mathf.Min (m_CurrentBond, m_MaxBond));
        m_BondBar.CurrValue = Mathf.Round(m_CurrentBond * 100.0f) / 100.0f;

		m_BondParticleSys.Play();
		NGUITools.PlaySound(m_BondIncrease);

		if(!m_SentMaxBondServerCheck && m_CurrentBond == m_MaxBond && Helper.IsUsingServer)
		{
			m_SentMaxBondServerCheck = true;
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeResponse);
			}
		}
	}

	/// <summary>
	/// On success the time is parsed from the response and handled by OnGetServerTime; on failure
	/// the error is logged and the time is requested again.
	/// </summary>
	private void OnGetServerTimeResponse(bool a_Success, ServerResponse a_Response)
	{
		if (m_Destroyed)
		{
			Debug.LogWarning("Just got server time, but then you left the lair - no longer valid.");
			return;
		}
		if (a_Success)
		{
			DateTime responseDT = JALVIBEXServerManager.ParseServerTimeFromResponseDict(a_Response.m_ResponseDict);
			OnGetServerTime(responseDT);
		}
		else
		{
			Debug.LogError("Couldn't get the server time (for Daily Reward checks) for some reason... Trying again! Error: " + a_Response.m_Error);
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
		}
	}
	/// <summary>
	/// Overload taking a DateTime result; which overload binds depends on the callback type each
	/// GetServerTime expects.
	/// </summary>
	private void OnGetServerTimeResponse(bool a_Success, DateTime a_ResponseDateTime)
	{
		if (m_Destroyed)
		{
			Debug.LogWarning("Just got server time, but then you left the lair - no longer valid.");
			return;
		}
		if (a_Success)
		{
			DateTime responseDT = a_ResponseDateTime;
			OnGetServerTime(responseDT);
		}
		else
		{
			Debug.LogError("Couldn't get the server time (for Daily Reward checks) for some reason... Trying again! Error: Unknown");
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
		}
	}

	/// <summary>
	/// The reward path, used when bond is full. It first pays furniture money, then grants the
	/// reward if at least a day has passed since the last one; otherwise it shows the time left.
	/// </summary>
	private void OnGetServerTime(DateTime a_ServerTime)
	{
		if (m_Destroyed)
		{
			Debug.LogWarning("Just got server time, but then you left the lair - no longer valid.");
			return;
		}

		m_LastServerTime = a_ServerTime;

		// Give player funds in the lair every 5 minutes!
        if (m_hasLoadedFurniture)
        {
            // Whole minutes since the last payout, truncated: 17.9 minutes becomes 17, which pays
            // 17 / 5 = 3.4 and resets the timestamp; exactly 5 minutes pays nothing.
            int minutesInLair = (int)m_LastServerTime.Subtract(PersistentPlayerData.m_PlayerData.m_LairData.m_LastLoggedInTime).TotalMinutes;
            if (minutesInLair > 5)
            {
                PersistentPlayerData.m_PlayerData.m_LairData.m_LastLoggedInTime = m_LastServerTime;
                m_LairCustomiser.AddMoneyToFurniture(minutesInLair / 5f);
            }
        }


		// When due, it grants 3 tokens and 200 gold, cancels any action, refreshes the labels,
		// saves, records the reward time through the server or local save manager, and resets the
		// UI to the 24-hour message.
		TimeSpan timeSince = m_LastServerTime - PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward;
		if (timeSince.TotalDays >= 1.0d)
		{
			// They get the reward now

			PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward = m_LastServerTime;
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(3, true);
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGold(200, true);
			m_ReceivedTokensMessage.SetActive(true);
			CancelCurrentAction();
			HideThoughtBubble(true);
			m_TokensLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens().ToString();
			m_GoldLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString();
            PersistentPlayerData.m_PlayerData.SaveToFile(false);
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.UpdateProfileLastReward(m_LastServerTime);
			}
			else
			{
				JALVIBEXLocalSaveManager.UpdateProfileLastReward(m_LastServerTime, m_CurrentBond, m_MaxBond);
			}

			AppMeasurementBinding.SpiritAnimals_Lair_DailyBonusEarned(200, 3);

			// Reset UI
			m_RewardNotificationLabel.text = "Your daily bonding bonus will be available in [FFFFFF]24[-] hours.";

			Color c = m_LargeRewardIcon.color;
			c.a = m_LargeRewardIconAlpha;
			m_LargeRewardIcon.color = c;
			m_TopBadgeParticles.gameObject.SetActive(false);
		}
		else
		{
			// Time left is last reward plus 24 hours minus now: 10 hours 30 minutes gives 0 whole
			// days and 10 whole hours, so the text reads 10 hours; anything under a minute gives 0
			// minutes.
			timeSince = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward + TimeSpan.FromHours(24.0d) - m_LastServerTime;
			string remainderString = string.Empty;
			int wholeDays = Mathf.FloorToInt((float)timeSince.TotalDays);
			if (wholeDays == 1)
			{
				remainderString = "1[-] day";
			}
			else if (wholeDays > 1)
			{
				remainderString = wholeDays + "[-] days";
			}
			else
			{
				int wholeHours = Mathf.FloorToInt((float)timeSince.TotalHours);
				if (wholeHours == 1)
				{
					remainderString = "1[-] hour";
				}
				else if (wholeHours > 1)
				{
					remainderString = wholeHours + "[-] hours";
				}
				else
				{
					int wholeMinutes = Mathf.FloorToInt((float)timeSince.TotalMinutes);
					if (wholeMinutes == 1)
					{
						remainderString = "1[-] minute";
					}
					else
					{
						remainderString = wholeMinutes + "[-] minutes";
					}
				}
			}

			m_RewardNotificationLabel.text = "Your daily bonding bonus will be available in [FFFFFF]" + remainderString + ".";

			Color c = m_LargeRewardIcon.color;
			c.a = m_LargeRewardIconAlpha;
			m_LargeRewardIcon.color = c;
			m_TopBadgeParticles.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Failure logs a warning and requests again with this same callback.
	/// </summary>
	private void OnGetServerTimeNoRewardResponse(bool a_Success, ServerResponse a_Response)
	{
		if (m_Destroyed)
		{
			Debug.LogWarning("Just got server time, but then you left the lair - no longer valid.");
			return;
		}
		if (a_Success)
		{
			DateTime responseDT = JALVIBEXServerManager.ParseServerTimeFromResponseDict(a_Response.m_ResponseDict);
			OnGetServerTimeNoReward(responseDT);
		}
		else
		{
			Debug.LogWarning("Couldn't get the server time (for Daily Reward notification checks) for some reason... Trying again! Error: " + a_Response.m_Error);
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
		}
	}
	private void OnGetServerTimeNoRewardResponse(bool a_Success, DateTime a_ResponseDateTime)
	{
		if (m_Destroyed)
		{
			Debug.LogWarning("Just got server time, but then you left the lair - no longer valid.");
			return;
		}
		if (a_Success)
		{
			DateTime responseDT = a_ResponseDateTime;
			OnGetServerTimeNoReward(responseDT);
		}
		else
		{
			Debug.LogWarning("Couldn't get the server time (for Daily Reward notification checks) for some reason... Trying again! Error: Unknown");
			if (!CorePersistent.Instance.IsGuestAccount)
			{
				JALVIBEXServerManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
			else
			{
				JALVIBEXLocalSaveManager.GetServerTime(OnGetServerTimeNoRewardResponse);
			}
		}
	}
	/// <summary>
	/// Pays furniture money like OnGetServerTime. If the reward is due, it prompts the player to
	/// fill the bond bar, lights the icon and shows a thought; otherwise it shows the countdown and
	/// starts the periodic thought timer.
	/// </summary>
	private void OnGetServerTimeNoReward(DateTime a_ServerTime)
	{
		if (m_Destroyed)
		{
			Debug.LogWarning("Just got server time, but then you left the lair - no longer valid.");
			return;
		}

		m_LastServerTime = a_ServerTime;

		// Give player funds in the lair every 5 minutes!
        if (m_hasLoadedFurniture)
        {
            int minutesInLair = (int)m_LastServerTime.Subtract(PersistentPlayerData.m_PlayerData.m_LairData.m_LastLoggedInTime).TotalMinutes;
            if (minutesInLair > 5)
            {
                PersistentPlayerData.m_PlayerData.m_LairData.m_LastLoggedInTime = m_LastServerTime;
                m_LairCustomiser.AddMoneyToFurniture(minutesInLair / 5f);
            }
        }

		TimeSpan timeSince = m_LastServerTime - PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward;
		if (timeSince.TotalDays >= 1.0d)
		{
			m_RewardNotificationLabel.text = "Bring your bond meter up to full to receive a special reward!";
			m_LargeRewardIcon.color = Color.white;
			m_TopBadgeParticles.gameObject.SetActive(true);
			NewThought();
		}
		else
		{
			timeSince = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward + TimeSpan.FromHours(24.0d) - m_LastServerTime;
			string remainderString = string.Empty;
			int wholeDays = Mathf.FloorToInt((float)timeSince.TotalDays);
			if (wholeDays == 1)
			{
				remainderString = "1[-] day";
			}
			else if (wholeDays > 1)
			{
				remainderString = wholeDays + "[-] days";
			}
			else
			{
				int wholeHours = Mathf.FloorToInt((float)timeSince.TotalHours);
				if (wholeHours == 1)
				{
					remainderString = "1[-] hour";
				}
				else if (wholeHours > 1)
				{
					remainderString = wholeHours + "[-] hours";
				}
				else
				{
					int wholeMinutes = Mathf.FloorToInt((float)timeSince.TotalMinutes);
					if (wholeMinutes == 1)
					{
						remainderString = "1[-] minute";
					}
					else
					{
						remainderString = wholeMinutes + "[-] minutes";
					}
				}
			}
			
			m_RewardNotificationLabel.text = "Your daily bonding bonus will be available in [FFFFFF]" + remainderString + ".";

			Color c = m_LargeRewardIcon.color;
			c.a = m_LargeRewardIconAlpha;
			m_LargeRewardIcon.color = c;
			if (m_TopBadgeParticles != null)
			{
				m_TopBadgeParticles.gameObject.SetActive(false);
			}
			
			m_StartNoRewardThoughts = true;
			m_TimeLeftTillCheck = m_TimeBetweenChecks;
		}

	}

	/// <summary>
	/// Sets the pet's walk box and places it at a random point within x -2 to 3 and z -2.5 to -0.5
	/// at y 0, then caches its collider for the stroke hit test in Update.
	/// </summary>
	void ConnectPet ()
	{
		m_CurrentPet.m_MaxWalkBounds = new Vector3(3.0f, 0.0f, -0.5f);
		m_CurrentPet.m_MinWalkBounds = new Vector3(-2.0f, 0.0f, -2.5f);
        float x = UnityEngine.Random.Range(m_CurrentPet.m_MinWalkBounds.x, m_CurrentPet.m_MaxWalkBounds.x);
        float y = 0.0f;
        float z = UnityEngine.Random.Range(m_CurrentPet.m_MinWalkBounds.z, m_CurrentPet.m_MaxWalkBounds.z);
		m_CurrentPet.transform.position = new Vector3 (x, y, z);

		m_PetCollider = m_CurrentPet.m_PetCollider;
		m_CurrentPet.gameObject.SetActive (true);
	}
  
	/// <summary>
	/// Skipped during the first 2 seconds after the level loads.
	/// </summary>
	private void TakeScreenshot()
	{
		if (Time.timeSinceLevelLoad > 2)
		{
			UploadScreenShot();
		}
	}

	/// <summary>
	/// Saves the image under the persistent data path and uploads the returned bytes; the server
	/// request is given a retry count of 3.
	/// </summary>
	private void UploadScreenShot()
	{
		if (m_ScreenshotTaker != null)
		{
			byte[] screenshot = m_ScreenshotTaker.SaveScreenshot(Application.persistentDataPath + "/ScreenshotLair.png");
			if (!CorePersistent.Instance.IsGuestAccount)
			{
                ServerRequest __Request = JALVIBEXServerManager.UploadLairImage(screenshot, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId, OnUploadImageResponse);
                __Request.RetryCount = 3;
			}
            else
            {
                JALVIBEXLocalSaveManager.UploadLairImage(screenshot, OnUploadImageResponse);
            }
		}
	}

    private void OnUploadImageResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            Debug.Log("Image upload succeeded!");
        }
        else
        {
            Debug.LogError("Image upload failed. Error: " + a_Response.m_Error);
        }
    }
	private void OnUploadImageResponse(bool a_Success)
	{
		if (a_Success)
		{
			Debug.Log("Image upload succeeded!");
		}
		else
		{
			Debug.LogError("Image upload failed. Error: Unknown");
		}
	}

	/// <summary>
	/// Removes itself from the popup's cancel event so it runs once per subscription.
	/// </summary>
	private void CancelledImageUpload()
	{
		NPCOutline.m_EnableNPCOutlines = true;
		m_AskingPopup.OnCancelButtonClicked -= CancelledImageUpload;
	}

	/// <summary>
	/// Snapshots each floor and wall piece's id, grid position and orientation, writes furniture
	/// and bond into the saved data, saves, then pushes the last reward time through the server or
	/// local save manager.
	/// </summary>
	private void SaveFurnitureAndBond ()
	{
        List<FurnitureData> __Furniture = new List<FurnitureData>();
        foreach (SingleFurniture furn in m_LairCustomiser.m_Furniture)
        {
            __Furniture.Add(new FurnitureData(furn.m_FurnitureId, furn.m_GridPosition, furn.m_Orientation));
        }
        List<FurnitureData> __WallFurniture = new List<FurnitureData>();
        foreach (SingleFurniture furn in m_LairCustomiser.m_WallFurniture)
        {
            __WallFurniture.Add(new FurnitureData(furn.m_FurnitureId, furn.m_GridPosition, furn.m_Orientation));
            
        }

		if (CorePersistent.Instance.IsGuestAccount)
		{
			PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward = m_LastServerTime;
		}
        PersistentPlayerData.m_PlayerData.m_LairData.m_Furniture = __Furniture;
        PersistentPlayerData.m_PlayerData.m_LairData.m_WallFurniture = __WallFurniture;
        PersistentPlayerData.m_PlayerData.m_LairData.m_MaxBondAmount = m_MaxBond;
        PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount = m_CurrentBond;
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.UpdateOnlyTotalGoldMedals();
        PersistentPlayerData.m_PlayerData.SaveToFile(true);

		if (!CorePersistent.Instance.IsGuestAccount)
		{
			JALVIBEXServerManager.UpdateProfileLastReward(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward);
		}
		else
		{
			JALVIBEXLocalSaveManager.UpdateProfileLastReward(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_LastDailyReward, m_CurrentBond, m_MaxBond);
		}
	}

	public void ExitGame()
	{
		StartCoroutine(ExitGameDelayed());
	}

    /// <summary>
    /// Two frames pass after the loading screen is shown before the screenshot and save run; the
    /// loading screen is marked complete after the courtyard load is requested.
    /// </summary>
    private IEnumerator ExitGameDelayed()
    {
        int _LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);
        yield return null;
        yield return null;

        TakeScreenshot();
        SaveFurnitureAndBond();

        m_Cursor.SetState(IngameCursor.State.STANDARD);
        UICursor.mInstance.HideCursor(true);
        Helper.LoadCourtyardScene();

        LoadingScreen.NotifyLoadingComplete(_LoadingScreenID);
    }

	/// <summary>
	/// The maximum becomes the tier 1 base plus each floor and wall piece's bond amount: a base of
	/// 100 with three pieces of 10 gives 130. Current bond is lowered if it now exceeds the
	/// maximum.
	/// </summary>
	public void RefreshBond() // Call when adding or removing furniture
	{
		m_MaxBond = m_Tier1BondMax;

		foreach (SingleFurniture furn in m_LairCustomiser.m_Furniture)
		{
			m_MaxBond += ((adv_Furniture)DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(furn.m_FurnitureId).ToItem()).m_BondAmount;
		}
		foreach (SingleFurniture furn in m_LairCustomiser.m_WallFurniture)
		{
			m_MaxBond += ((adv_Furniture)DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(furn.m_FurnitureId).ToItem()).m_BondAmount;
		}

		m_BondBar.rangeMax = m_MaxBond;
		m_CurrentBond = Mathf.Min(m_CurrentBond, m_MaxBond);
		m_BondBar.CurrValue = m_CurrentBond;
	}

	/// <summary>
	/// Unlocks once the pet can take orders, marks the active thought's task done, and shows the
	/// next thought at once unless the periodic timer is running.
	/// </summary>
	public void CheckIfLocked()
	{
		if (m_CurrentPet == null)
        {
			return;
		}
        if (m_CurrentPet.CanIssueOrders() && m_State == State.LOCKED)
		{
			m_State = State.NEUTRAL;
            NPCOutline.m_EnableNPCOutlines = true;

			if (m_CurrentThought != Task.COUNT)
			{
				m_TaskDone[(int)m_CurrentThought] = true;
				m_CurrentThought = Task.COUNT;
				if (!m_StartNoRewardThoughts)
				{
					NewThought();
				}
			}
		}
	}

	/// <summary>
	/// Null until SetupLair has instantiated a pet.
	/// </summary>
	public LairPetManager GetCurrentPet ()
	{
		return m_CurrentPet;
	}

	private void HideThoughtBubble(bool a_Hide)
	{
		m_ThoughtBubblesFollow.gameObject.SetActive(!a_Hide);
		m_TaskSprite.gameObject.SetActive(!a_Hide);
	}

	/// <summary>
	/// Picks a random task not yet done, sets its icon at 80 percent of pixel-perfect size, shows
	/// the bubble, plays its particles and fades the icon in after 0.8 seconds. If every task is
	/// done, nothing is shown.
	/// </summary>
	private void NewThought()
	{
		List<int> remainingTasks = new List<int>();
		for (int i = 0; i < (int)Task.COUNT; i++)
		{
			if (!m_TaskDone[i])
			{
				remainingTasks.Add(i);
			}
		}

		if (remainingTasks.Count > 0)
		{
			m_CurrentThought = (Task)remainingTasks[UnityEngine.Random.Range(0, remainingTasks.Count)];
			m_TaskSprite.spriteName = m_TaskSpriteNames[(int)m_CurrentThought];
			m_TaskSprite.MakePixelPerfect();
			m_TaskSprite.transform.localScale *= 0.8f;
			m_ThoughtBubblesFollow.gameObject.SetActive(true);

			ParticleSystem[] particles = m_ThoughtBubblesFollow.GetComponentsInChildren<ParticleSystem>();
			if (particles != null && particles.Length > 0)
			{
				foreach (ParticleSystem p in particles)
				{
					p.Play();
				}
			}
			StartCoroutine(DelayedShowThoughtIcon(0.8f));
		}
	}

	/// <summary>
	/// Alpha rises by 0.01 per frame from 0, so the fade takes about 100 frames, roughly 1.7
	/// seconds at 60 frames per second.
	/// </summary>
	private IEnumerator DelayedShowThoughtIcon(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);
		m_TaskSprite.gameObject.SetActive(true);
		m_TaskSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		while (m_TaskSprite.color.a < 1.0f)
		{
			Color c = m_TaskSprite.color;
			c.a += 0.01f;
			m_TaskSprite.color = c;
			yield return null;
		}
	}
}
