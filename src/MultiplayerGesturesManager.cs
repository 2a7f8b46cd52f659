/*
 * Drives the gesture chat wheel and the speech-bubble popups in multiplayer scenes. Update watches
 * the C key: pressing it opens the wheel at the cursor, holding it lets WorkOutSelectedGesture map
 * the drag direction to a gesture that gets highlighted, and releasing it shows a local popup,
 * notifies other players and plays an animation. A shared cooldown in m_TimeRemaining gates new
 * gestures. Incoming gestures pass through ReceiveGesture to ShowPlayerGesturePopup, which finds
 * the sender's bubble by player index before GesturePopupShowFade fades it in and out. The click
 * menu, chat and emote entry points reuse the same coroutine and lookup tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class MultiplayerGesturesManager : MonoBehaviour
{
	public GameObject m_ChatWheelParent;
	/// <summary>
	/// Depth of the wheel parent, captured in Awake outside the courtyard; both drag end points are
	/// pinned to it so z never adds to the drag distance. It stays 0 in the courtyard.
	/// </summary>
	protected float m_OriginalZValue = 0f;

	// Use this for Chat Buttons
	public SingleGestureGUI[] m_GestureGUIOptions;

	/// <summary>
	/// While the wheel is open, Update rewrites this every frame; NONE means the cursor is in the
	/// centre dead area.
	/// </summary>
	public GestureType m_CurrentGesture = GestureType.NONE;
	public Camera m_NGUICamera = null;
	public PlayerGesturePopup m_LocalPlayerGesturePopup;
	
	/// <summary>
	/// The index at which a player's popup sits here is reused to index m_PlayerFollowingArrows,
	/// and in the dead-zone mode also the room manager's health bars, so those collections must
	/// line up by position.
	/// </summary>
	public List<PlayerGesturePopup> m_PlayerGesturePopups = null;
	public List<PlayerFollowingArrow> m_PlayerFollowingArrows = null;
	/// <summary>
	/// Cooldown in seconds. Each sent gesture sets it to m_TimeBetweenGestures, and Update counts
	/// it down, so it can end slightly below zero, which is why checks use &lt;= 0. Update returns
	/// before the countdown in the courtyard scene.
	/// </summary>
	protected float m_TimeRemaining = 0f;
	/// <summary>
	/// Doubles as the popup's total show time in GesturePopupShowFade: outside the courtyard, 1.5
	/// minus two 0.1 s fades leaves 1.3 s fully visible; in the courtyard, 3 leaves 2.8 s.
	/// </summary>
	public float m_TimeBetweenGestures
	{
		get
		{
			if (Helper.InCourtyardScene())
				return 3f;
			return 1.5f;
		}
	}
	
	protected IngameCursor m_Cursor = null;
	protected Vector3 m_InitialMousePos = Vector3.zero;
	/// <summary>
	/// Length of each of the fade-in and fade-out phases, which is why the linger time subtracts it
	/// twice.
	/// </summary>
	private float m_FadeInOutTime = 0.1f;

	// For MMORPG clickable gestures
	public GameObject[] m_ToEnableForClickGestures;
	public UILabel[] m_GestureButtons;
	/// <summary>
	/// These three widths are used only by the courtyard text-wrapping branch of
	/// GesturePopupShowFade.
	/// </summary>
	public const float m_ExtraTextWidth = 50f;
	public const float m_MinimumTextWidth = 35f;
	public const float m_ExtraWidthForBubble = 35f;

	// For Singleton
	private static MultiplayerGesturesManager _instance;
	/// <summary>
	/// Falls back to a scene search when read before Awake has run; Awake then sets the field
	/// directly.
	/// </summary>
	public static MultiplayerGesturesManager instance
	{
		
		get
		{
			if( _instance == null ) {
				_instance = FindObjectOfType( typeof(MultiplayerGesturesManager)) as MultiplayerGesturesManager;
			}
			return _instance;
		}
		
	}

	public void ResetCurrentGesture()
	{
		m_CurrentGesture = GestureType.NONE;
	}

	public void SetCurrentGesture(GestureType a_GestureType)
	{
		m_CurrentGesture = a_GestureType;
	}
	
	/// <summary>
	/// The popup and arrow lists are created here, replacing whatever the fields held, so entries
	/// may only be added after Awake.
	/// </summary>
	void Awake()
    {
		_instance = this;

		if (!Helper.InCourtyardScene())
		{
			SetToRegularGestures();
			m_OriginalZValue = m_ChatWheelParent.transform.position.z;
		}

		if (m_Cursor == null)
		{
			m_Cursor = FindObjectOfType(typeof(IngameCursor)) as IngameCursor;
		}
		
		m_PlayerGesturePopups = new List<PlayerGesturePopup>();
		m_PlayerFollowingArrows = new List<PlayerFollowingArrow>();
    }
	
	void Update()
	{
		// Skip this behaviour if in the Courtyard scene
		if (Helper.InCourtyardScene())
			return;

		// Runs before the key checks, so a cooldown that expires this frame already allows opening
		// the wheel.
		if (m_TimeRemaining > 0f)
		{
			m_TimeRemaining -= scrTimeKeeper.Instance.f_deltaTime;
		}

		// The wheel is handled only while the chat window is hidden. When ChatMP.Instance is null,
		// nothing below runs, including the highlight refresh of an already open wheel.
		if (ChatMP.Instance != null && !ChatMP.Instance.m_IsVisible)
		{
			// Open gestures wheel features
			if (Input.GetKeyDown(KeyCode.C) && m_TimeRemaining <= 0f && (Helper.InMultiplayerScene((int)Helper.GameMode.MMORPG)
			   || (!MultiplayerRoomManager.Instance.m_IsWaiting && !MultiplayerRoomManager.Instance.m_GameOver)))
			{
				m_ChatWheelParent.SetActive(true);
				// The cursor is converted into the NGUI camera's world space and given the wheel's
				// depth; that point becomes both the wheel centre and the anchor for measuring the
				// drag.
				Vector3 a_MousePos = m_NGUICamera.ScreenToWorldPoint(Input.mousePosition);
				a_MousePos.z = m_OriginalZValue;
				m_ChatWheelParent.transform.position = m_InitialMousePos = a_MousePos;
				m_Cursor.SetState(IngameCursor.State.CHATTING);
			}
			else if (Input.GetKeyUp(KeyCode.C) && m_ChatWheelParent.activeInHierarchy)
			{
				// Determine which gesture was sent…
				m_CurrentGesture = WorkOutSelectedGesture(m_InitialMousePos, m_NGUICamera.ScreenToWorldPoint(Input.mousePosition));
				m_Cursor.SetState(IngameCursor.State.STANDARD);
				m_ChatWheelParent.SetActive(false);
				
				// A release near the centre yields NONE: nothing is sent and the cooldown isn't
				// restarted, but the wheel still closes and its highlights are cleared below.
				if (m_CurrentGesture != GestureType.NONE)
				{
					Debug.Log("Gesture selected = " + m_CurrentGesture.ToString());
					m_TimeRemaining = m_TimeBetweenGestures;
					
					// The local bubble is shown without a player lookup, then other players are
					// told and the local animation plays.
					StartCoroutine(GesturePopupShowFade(GetGestureString(m_CurrentGesture), m_LocalPlayerGesturePopup));
					PlayerCombatant.m_Instance.m_MultiplayerController.NotifiedOthersOfGesture(m_CurrentGesture, PlayerCombatant.m_Instance);
					PlayerCombatant.m_Instance.m_AnimManager.PlayGestureAnimation(GetAnimationName(m_CurrentGesture));
				}
				foreach (SingleGestureGUI a_Gesture in m_GestureGUIOptions)
				{
					a_Gesture.HoveredOffOf();
				}
			}
			
			// Also runs in the frame the wheel opens, so a highlight appears at once; after a
			// release the wheel is inactive and this is skipped.
			if (m_ChatWheelParent.activeInHierarchy)
			{
				m_CurrentGesture = WorkOutSelectedGesture(m_InitialMousePos, m_NGUICamera.ScreenToWorldPoint(Input.mousePosition));
				HighlightProperGestureText(m_CurrentGesture);
			}
		}
	}
	
	/// <summary>
	/// The direction points from the cursor back to the anchor, and its angle to up lies in 0–180,
	/// split into three 60° sectors per side. Example: anchor (0,0), cursor (-0.1,-0.3) gives
	/// direction (0.1,0.3), squared length 0.1 over the threshold, angle about 18°, a_Right true,
	/// so WATCH_OUT. A cursor straight above the anchor gives 180° and GOGOGO.
	/// </summary>
	private GestureType WorkOutSelectedGesture(Vector3 a_InitialPos, Vector3 m_FinalPos)
	{
		m_FinalPos.z = m_OriginalZValue;
		Vector3 a_Direction = a_InitialPos - m_FinalPos;
		// a_Right stays true unless the cursor ended to the right of the anchor, so a purely
		// vertical drag counts as this side.
		bool a_Right = true;
		if (a_InitialPos.x < m_FinalPos.x)
		{
			a_Right = false;
		}
		GestureType a_Result = GestureType.NONE;
		
		// A squared distance of 0.032 means the cursor must move about 0.18 world units before any
		// gesture is chosen.
		if (a_Direction.sqrMagnitude > 0.032f)
		{
			float a_Angle = Vector3.Angle(a_Direction.normalized, Vector3.up);
			
			// The local player's dead-zone flag chooses the second gesture set. An angle of
			// exactly 60 or 120 matches the earlier branch first.
			if (!PlayerCombatant.m_Instance.m_InDeadZone)
			{
				if (a_Right)
				{
					if (a_Angle >= 0f && a_Angle <= 1f * 60f)
					{
						a_Result = GestureType.WATCH_OUT;
					}
					else if (a_Angle >= 1f * 60f && a_Angle <= 2f * 60f)
					{
						a_Result = GestureType.THANKS;
					}
					else if (a_Angle >= 2f * 60f && a_Angle <= 3f * 60f)
					{
						a_Result = GestureType.GOGOGO;
					}
				}
				else
				{
					if (a_Angle >= 0f && a_Angle <= 1f * 60f)
					{
						a_Result = GestureType.OVER_HERE;
					}
					else if (a_Angle >= 1f * 60f && a_Angle <= 2f * 60f)
					{
						a_Result = GestureType.HELP;
					}
					else if (a_Angle >= 2f * 60f && a_Angle <= 3f * 60f)
					{
						a_Result = GestureType.FOLLOW_ME;
					}
				}
			}
			else
			{
				if (a_Right)
				{
					if (a_Angle >= 0f && a_Angle <= 1f * 60f)
					{
						a_Result = GestureType.KEEP_IT_UP;
					}
					else if (a_Angle >= 1f * 60f && a_Angle <= 2f * 60f)
					{
						a_Result = GestureType.GOOD_JOB;
					}
					else if (a_Angle >= 2f * 60f && a_Angle <= 3f * 60f)
					{
						a_Result = GestureType.COME_ON;
					}
				}
				else
				{
					if (a_Angle >= 0f && a_Angle <= 1f * 60f)
					{
						a_Result = GestureType.WOW;
					}
					else if (a_Angle >= 1f * 60f && a_Angle <= 2f * 60f)
					{
						a_Result = GestureType.UH_OH;
					}
					else if (a_Angle >= 2f * 60f && a_Angle <= 3f * 60f)
					{
						a_Result = GestureType.SUPER;
					}
				}
			}
		}
		
		return a_Result;
	}
	
	/// <summary>
	/// Both gesture sets map to the same six slots, matching the slot order that
	/// SetToRegularGestures and SetToDeadZoneGestures assign. NONE or any other value leaves the
	/// index at -1, so every option is un-hovered. The loop needs at least six options.
	/// </summary>
	private void HighlightProperGestureText(GestureType a_CurrentGesture)
	{
		int a_HighlightIndex = -1;
		
		switch (a_CurrentGesture)
		{
		case GestureType.WATCH_OUT:
		case GestureType.KEEP_IT_UP:
			a_HighlightIndex = 2;
			break;
		case GestureType.THANKS:
		case GestureType.GOOD_JOB:
			a_HighlightIndex = 1;
			break;
		case GestureType.GOGOGO:
		case GestureType.COME_ON:
			a_HighlightIndex = 0;
			break;
		case GestureType.OVER_HERE:
		case GestureType.WOW:
			a_HighlightIndex = 3;
			break;
		case GestureType.HELP:
		case GestureType.UH_OH:
			a_HighlightIndex = 4;
			break;
		case GestureType.FOLLOW_ME:
		case GestureType.SUPER:
			a_HighlightIndex = 5;
			break;
		default:
			break;
		}
		
		for (int i = 0; i < 6; i++)
		{
			if (i == a_HighlightIndex)
			{
				m_GestureGUIOptions[i].HoveredOnto();
			}
			else
			{
				m_GestureGUIOptions[i].HoveredOffOf();
			}
		}
	}

	/// <summary>
	/// The slot order here must agree with HighlightProperGestureText and the SelectedGesture1–6
	/// handlers. Both arrays need at least six entries.
	/// </summary>
	public void SetToRegularGestures()
	{
		m_GestureGUIOptions[0].Initialise(this, GestureType.GOGOGO, GetGestureString(GestureType.GOGOGO));
		m_GestureGUIOptions[1].Initialise(this, GestureType.THANKS, GetGestureString(GestureType.THANKS));
		m_GestureGUIOptions[2].Initialise(this, GestureType.WATCH_OUT, GetGestureString(GestureType.WATCH_OUT));
		m_GestureGUIOptions[3].Initialise(this, GestureType.OVER_HERE, GetGestureString(GestureType.OVER_HERE));
		m_GestureGUIOptions[4].Initialise(this, GestureType.HELP, GetGestureString(GestureType.HELP));
		m_GestureGUIOptions[5].Initialise(this, GestureType.FOLLOW_ME, GetGestureString(GestureType.FOLLOW_ME));

		m_GestureButtons[0].text = GetGestureString(GestureType.GOGOGO);
		m_GestureButtons[1].text = GetGestureString(GestureType.THANKS);
		m_GestureButtons[2].text = GetGestureString(GestureType.WATCH_OUT);
		m_GestureButtons[3].text = GetGestureString(GestureType.OVER_HERE);
		m_GestureButtons[4].text = GetGestureString(GestureType.HELP);
		m_GestureButtons[5].text = GetGestureString(GestureType.FOLLOW_ME);
	}
	
	/// <summary>
	/// Same six slots as the regular set, filled with the dead-zone counterparts in matching
	/// positions.
	/// </summary>
	public void SetToDeadZoneGestures()
	{
		m_GestureGUIOptions[0].Initialise(this, GestureType.COME_ON, GetGestureString(GestureType.COME_ON));
		m_GestureGUIOptions[1].Initialise(this, GestureType.GOOD_JOB, GetGestureString(GestureType.GOOD_JOB));
		m_GestureGUIOptions[2].Initialise(this, GestureType.KEEP_IT_UP, GetGestureString(GestureType.KEEP_IT_UP));
		m_GestureGUIOptions[3].Initialise(this, GestureType.WOW, GetGestureString(GestureType.WOW));
		m_GestureGUIOptions[4].Initialise(this, GestureType.UH_OH, GetGestureString(GestureType.UH_OH));
		m_GestureGUIOptions[5].Initialise(this, GestureType.SUPER, GetGestureString(GestureType.SUPER));

		m_GestureButtons[0].text = GetGestureString(GestureType.COME_ON);
		m_GestureButtons[1].text = GetGestureString(GestureType.GOOD_JOB);
		m_GestureButtons[2].text = GetGestureString(GestureType.KEEP_IT_UP);
		m_GestureButtons[3].text = GetGestureString(GestureType.WOW);
		m_GestureButtons[4].text = GetGestureString(GestureType.UH_OH);
		m_GestureButtons[5].text = GetGestureString(GestureType.SUPER);
	}

	/// <summary>
	/// Returns an empty string for NONE and for any type not listed, such as CHAT.
	/// </summary>
	public string GetGestureString(GestureType a_Gesture)
	{
		switch (a_Gesture)
		{
		case GestureType.GOGOGO:
			return "By the Four Fallen!";
		case GestureType.THANKS:
			return "Thanks!";
		case GestureType.WATCH_OUT:
			return "Watch out!";
		case GestureType.OVER_HERE:
			return "Over here!";
		case GestureType.HELP:
			return "Help!";
		case GestureType.FOLLOW_ME:
			return "On my way!";
		case GestureType.COME_ON:
			return "By Ninani's grace";
		case GestureType.GOOD_JOB:
			return "Great job!";
		case GestureType.KEEP_IT_UP:
			return "Hang in there!";
		case GestureType.WOW:
			return "Wow!";
		case GestureType.UH_OH:
			return "Uh oh...";
		case GestureType.SUPER:
			return "For the love of Mulop!";
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// The default case catches NONE, CHAT and anything unlisted, so every gesture gets some
	/// animation.
	/// </summary>
	public static string GetAnimationName(GestureType a_Gesture)
	{
		switch (a_Gesture)
		{
		case GestureType.OVER_HERE:
		case GestureType.HELP:
			return "GestureWave";
		case GestureType.GOOD_JOB:
		case GestureType.KEEP_IT_UP:
		case GestureType.WOW:
			return "GesturePunchAir";
		case GestureType.UH_OH:
		case GestureType.SUPER:
			return "GestureFacePalm";
		case GestureType.WATCH_OUT:
		case GestureType.FOLLOW_ME:
			return "GesturePoint";
		case GestureType.GOGOGO:
		case GestureType.THANKS:
		default:
			return "GestureThanks";
		}
	}

	public static string GetAnimationNameFromEmote(EmoteType a_Emote)
	{
		switch (a_Emote)
		{
		case EmoteType.DANCE1:
			return "GestureDanceA";
		case EmoteType.DANCE2:
			return "GestureDanceB";
		case EmoteType.BOW:
			return "GestureBow";
		case EmoteType.WAVE:
			return "GestureWave";
		case EmoteType.JUMP:
			return "GestureJump";
		case EmoteType.CLAP:
			return "GestureClap";
		case EmoteType.LAUGH:
			return "GestureLaugh";
		case EmoteType.ROFL:
			return "GestureROFL";
		case EmoteType.CHEER:
			return "GestureCheer";
		case EmoteType.POINT:
			return "GesturePoint";
		case EmoteType.AIR_PUNCH:
			return "GesturePunchAir";
		case EmoteType.FACE_PALM:
			return "GestureFacePalm";
		default:
			return "GestureThanks";
		}
	}

	/// <summary>
	/// The spaces at both ends are needed because ReceiveEmote places the verb directly between two
	/// account names.
	/// </summary>
	public static string GetAnimationVerbFromEmote(EmoteType a_Emote)
	{
		switch (a_Emote)
		{
		case EmoteType.DANCE1:
			return " breakdances with ";
		case EmoteType.DANCE2:
			return " serves ";
		case EmoteType.BOW:
			return " bows to ";
		case EmoteType.WAVE:
			return " waves at ";
		case EmoteType.JUMP:
			return " jumps for ";
		case EmoteType.CLAP:
			return " claps for ";
		case EmoteType.LAUGH:
			return " laughs with ";
		case EmoteType.ROFL:
			return " ROFL's with ";
		case EmoteType.CHEER:
			return " cheers for ";
		case EmoteType.POINT:
			return " points at ";
		case EmoteType.AIR_PUNCH:
			return " celebrates with ";
		case EmoteType.FACE_PALM:
			return " face palms at ";
		default:
			return " thanks ";
		}
	}

	/// <summary>
	/// Without an explicit index, a dead-zone player is looked up among the health bars' static
	/// bubbles, and that happens only in the DEADZONE mode. Any other player is looked up in
	/// m_PlayerGesturePopups. If no index is found, nothing is shown.
	/// </summary>
	private void ShowPlayerGesturePopup(PlayerCombatant a_PlayerCombatant, string a_Message, int playerIndex = -1)
	{
		// Get player index and proper arrow off them…
		if (playerIndex == -1)
		{
			if (a_PlayerCombatant.m_InDeadZone)
			{
				if (Helper.InMultiplayerScene((int)Helper.GameMode.DEADZONE))
				{
					for (int i = 0; i < MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars.Length; i++)
					{
						if (MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars[i].m_StaticGestureBubble.m_PlayerCombatant == a_PlayerCombatant)
						{
							playerIndex = i;
							break;
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < m_PlayerGesturePopups.Count; i++)
				{
					if (m_PlayerGesturePopups[i].m_PlayerCombatant == a_PlayerCombatant)
					{
						playerIndex = i;
						break;
					}
				}
			}
		}

		if (playerIndex != -1) // Found a player combatant to attach speech bubble to...
		{
			PlayerGesturePopup selectedPopup = null;

			PlayerGesturePopup playerPopup = null;
			foreach (PlayerGesturePopup popup in m_PlayerGesturePopups)
			{
				if (popup.m_PlayerCombatant == a_PlayerCombatant)
				{
					playerPopup = popup;
					break;
				}
			}

			// Dead-zone bubbles use the smaller text scale in GesturePopupShowFade.
			bool a_IsSmallBubble = false;
			if (a_PlayerCombatant.m_InDeadZone)
			{
				if (Helper.InMultiplayerScene((int)Helper.GameMode.DEADZONE))
				{
					selectedPopup = MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars[playerIndex].m_StaticGestureBubble;
				}
				a_IsSmallBubble = true;

				// The world-space popup is hidden, so only one of the player's two bubbles shows
				// at a time.
				if (playerPopup != null)
				{
					playerPopup.TurnOn(false);
				}
			}
			else
			{
				selectedPopup = playerPopup;

				// Make sure we're not displaying a speech bubble up in the DZ as well.
				if (Helper.InMultiplayerScene((int)Helper.GameMode.DEADZONE))
				{
					MultiplayerRoomManager_Base.Instance.m_PlayerHealthBars[playerIndex].m_StaticGestureBubble.TurnOn(false);
				}
			}

			// The index must also be valid for the arrow list. Otherwise an error is logged and no
			// popup is shown at all.
			if (m_PlayerFollowingArrows != null
			    && m_PlayerFollowingArrows.Count > playerIndex && m_PlayerFollowingArrows[playerIndex] != null)
			{
				StartCoroutine(GesturePopupShowFade(a_Message, selectedPopup, m_PlayerFollowingArrows[playerIndex], a_IsSmallBubble));
			}
			else
			{
				Debug.LogError("Some error caught! Player Following Arrows size is ["
				               + (m_PlayerFollowingArrows == null ? -1 : m_PlayerFollowingArrows.Count)
				               + "], playerIndex = [" + playerIndex + "].");
			}
		}
	}

	// For the courtyard! – Use and attach popup to the player health bar
	private void ShowPlayerGesturePopupCourtyard(PlayerCombatant a_PlayerCombatant, string a_Message, int playerIndex = -1)
	{
		// Uses the bubble on the player's health bar instead of any list lookup. A null player or
		// health bar shows nothing.
		if (a_PlayerCombatant != null)
		{
			if (a_PlayerCombatant.healthBar != null)
			{
				// Show gesture text
				PlayerGesturePopup selectedPopup = a_PlayerCombatant.healthBar.m_PlayerChatBubble;
				StartCoroutine(GesturePopupShowFade(a_Message, selectedPopup));
			}
		}
	}

	/// <summary>
	/// The setup runs inside a try block, because a coroutine can't yield inside a try that has a
	/// catch. If the setup throws, the error is logged and the fades still run with startTime still
	/// 0.
	/// </summary>
	private IEnumerator GesturePopupShowFade(string a_Message, PlayerGesturePopup selectedPopup,
	                                         PlayerFollowingArrow followingArrow = null, bool a_IsSmallBubble = false)
	{
		float startTime = 0f;
		try
		{
			selectedPopup.m_GestureText.text = a_Message;
			// Outside the courtyard, the text shrinks as its measured height grows. Example: a
			// relative height of 2 gives 20 − 2×2 = 16, or 15 − 1.5×2 = 12 for a small bubble. A
			// height of 1 or less keeps the full size.
			if (!Helper.InCourtyardScene())
			{
				// Set to a new text size (getting smaller as text gets longer...)
				float adjustSize = selectedPopup.m_GestureText.relativeSize.y;
				float a_Size = 20f;
				float modifySize = 2f;
				if (a_IsSmallBubble)
				{
					a_Size = 15f;
					modifySize = 1.5f;
				}
				if (adjustSize > 1f)
				{
					a_Size -= modifySize * adjustSize;
				}
				selectedPopup.m_GestureText.transform.localScale = new Vector3(a_Size, a_Size, a_Size);
			}
			else
			{
				// Clearing the line width first makes the measurement below use the unwrapped
				// text. Since 2.66 > 1.82, the first width is always the smaller one. Example: a
				// rough width of 80 gives 30.1 (not over 35) and then 44.0, so the line width
				// becomes ceil(94.0) = 94 and the background 129. A width of 200 takes the first
				// branch: ceil(125.2) = 126.
				selectedPopup.m_GestureText.lineWidth = 0;
				float roughlenWidth = (selectedPopup.m_GestureText.relativeSize.x * selectedPopup.m_GestureText.relativeSize.y * selectedPopup.m_GestureText.transform.localScale.x);
				// Looks like there are two thresholds for which we start wrapping the text...
				float lineWidthAt2LinesThreshold = roughlenWidth / 2.66f;
				float lineWidthAt3LinesThreshold = roughlenWidth / 1.82f;
				if (lineWidthAt2LinesThreshold > m_MinimumTextWidth)
				{
					selectedPopup.m_GestureText.lineWidth = Mathf.CeilToInt(lineWidthAt2LinesThreshold + m_ExtraTextWidth);
					
					// Stretch out the Selected BG to accommodate new size
					if (selectedPopup.m_SelectedBG != null)
					{
						Vector3 a_Scale = selectedPopup.m_SelectedBG.transform.localScale;
						a_Scale.x = selectedPopup.m_GestureText.lineWidth + m_ExtraWidthForBubble;
						selectedPopup.m_SelectedBG.transform.localScale = a_Scale;
					}
				}
				else if (lineWidthAt3LinesThreshold > m_MinimumTextWidth)
				{
					selectedPopup.m_GestureText.lineWidth = Mathf.CeilToInt(lineWidthAt3LinesThreshold + m_ExtraTextWidth);
					
					// Stretch out the Selected BG to accommodate new size
					if (selectedPopup.m_SelectedBG != null)
					{
						Vector3 a_Scale = selectedPopup.m_SelectedBG.transform.localScale;
						a_Scale.x = selectedPopup.m_GestureText.lineWidth + m_ExtraWidthForBubble;
						selectedPopup.m_SelectedBG.transform.localScale = a_Scale;
					}
				}
				else
				{
					// Stretch out the Selected BG to accommodate new size
					if (selectedPopup.m_SelectedBG != null)
					{
						Vector3 a_Scale = selectedPopup.m_SelectedBG.transform.localScale;
						// Unwrapped text still gets a background at least 70 wide. Example: a
						// rough width of 40 gives max(75, 70) = 75.
						a_Scale.x = Mathf.Max(roughlenWidth + m_ExtraWidthForBubble, 70f);
						selectedPopup.m_SelectedBG.transform.localScale = a_Scale;
					}
				}
				
				// Move text's local position so that it's on the very left!
				if (selectedPopup.m_SelectedBG != null)
				{
					// Aligns the text's x with the background's left edge, which is its centre
					// minus half its width.
					Vector3 a_LocalPos = selectedPopup.m_GestureText.transform.localPosition;
					a_LocalPos.x = selectedPopup.m_SelectedBG.transform.localPosition.x
						- selectedPopup.m_SelectedBG.transform.localScale.x / 2f;
					selectedPopup.m_GestureText.transform.localPosition = a_LocalPos;
				}
			}
			
			// The fade clock starts only after the layout is done. The arrow is turned off for as
			// long as the bubble is up.
			startTime = scrTimeKeeper.Instance.f_time;
			selectedPopup.TurnOn(true);
			
			if (followingArrow != null)
			{
				followingArrow.m_IsEnabled = false;	// Disable Following arrow so as to make all UI for it disappear
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("Exception caught trying to show gesture! Exception: " + e);
		}
		
		// FADE IN
		float alpha = 0f;
		// The fades use scrTimeKeeper time, so alpha rises linearly from 0 to 1 over
		// m_FadeInOutTime. Example: 0.05 s into the fade gives 0.5.
		while (scrTimeKeeper.Instance.f_time < startTime + m_FadeInOutTime)
		{
			alpha = (scrTimeKeeper.Instance.f_time - startTime) / m_FadeInOutTime;
			if (selectedPopup != null)
				selectedPopup.SetAlpha(alpha);
			yield return null;
		}
		// Alpha is forced to exactly 1, because the last loop frame usually stops short of it.
		alpha = 1f;
		if (selectedPopup != null)
			selectedPopup.SetAlpha(alpha);
		
		// Linger
		yield return new WaitForSeconds(m_TimeBetweenGestures - m_FadeInOutTime * 2f);
		
		// See if we should terminate here...
		if (selectedPopup == null || selectedPopup.m_GestureText.text != a_Message)
			yield break;
		
		// FADE OUT
		startTime = scrTimeKeeper.Instance.f_time;
		// Before this loop, the coroutine stops if the popup has gone or now shows a different
		// message, which leaves a newer popup on the same bubble untouched. The loop repeats that
		// check each frame and restores full alpha if the text changed.
		while (scrTimeKeeper.Instance.f_time < startTime + m_FadeInOutTime)
		{
			if (selectedPopup.m_GestureText.text != a_Message)
			{
				selectedPopup.SetAlpha(1f);
				yield break;
			}
			
			// Runs from 1 down to 0 over the fade. Example: 0.025 s in gives (0.1 − 0.025) / 0.1 =
			// 0.75.
			alpha = (startTime - scrTimeKeeper.Instance.f_time + m_FadeInOutTime) / m_FadeInOutTime;
			selectedPopup.SetAlpha(alpha);
			yield return null;
		}
		alpha = 0f;
		selectedPopup.SetAlpha(alpha);
		selectedPopup.TurnOn(false);
		
		// The arrow is re-enabled only when this coroutine finishes the fade-out itself.
		if (followingArrow != null)
		{
			followingArrow.m_IsEnabled = true;	// Re-enable Following arrow for future uses
		}
	}

	/// <summary>
	/// Runs only when chat is enabled. An empty text shows the gesture's stock phrase; custom text
	/// goes to the courtyard bubble in that scene and otherwise to the regular lookup. The
	/// animation plays on both paths.
	/// </summary>
	public void ReceiveGesture(PlayerCombatant a_PlayerCombatant, GestureType a_GestureType, string a_Text = "")
	{
		if (SettingsHelper.EnableChat)
		{
			if (a_Text == string.Empty)
			{
				// OK! Show a speech bubble above the player's head...
				ShowPlayerGesturePopup(a_PlayerCombatant, GetGestureString(a_GestureType));
			} else
			{
				if(Helper.InCourtyardScene())
				{
					ShowPlayerGesturePopupCourtyard(a_PlayerCombatant, a_Text);
				}
				else
				{
					ShowPlayerGesturePopup(a_PlayerCombatant, a_Text);
				}
			}
			
			a_PlayerCombatant.m_AnimManager.PlayGestureAnimation(GetAnimationName(a_GestureType));
		}
	}

	/// <summary>
	/// Removes at most one popup per call: the first whose combatant reference now compares equal
	/// to null, as a destroyed Unity object does. Any exception is logged rather than thrown.
	/// </summary>
	public void PlayerDisconnected(PhotonPlayer a_Player)
	{
		// Remove the first popup whose player combatant is gone...
		try
		{
			PlayerGesturePopup a_PopupRemove = null;
			foreach (PlayerGesturePopup popup in m_PlayerGesturePopups)
			{
				if (popup != null && popup.m_PlayerCombatant == null)
				{
					if (popup.gameObject != null)
					{
						Destroy(popup.gameObject);
					}
					a_PopupRemove = popup;
					break;
				}
			}
			
			if (a_PopupRemove != null)
			{
				m_PlayerGesturePopups.Remove(a_PopupRemove);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("Exception caught when player was disconnecting! Exception:\n" + e.ToString());
		}
	}

	/****************** MMORPG-specific click functions ******************/

	// Function enables the list of gestures when clicked on the orb	
	private void OpenClickGesturesMenu()
	{
		// The toggle is keyed on the first element's active state, so the array must not be empty.
		// Closing is always allowed; opening needs the cooldown to be over and either the MMORPG
		// mode or a room that isn't waiting.
		if (!m_ToEnableForClickGestures[0].activeInHierarchy)
		{
			if (m_TimeRemaining <= 0f && (Helper.InMultiplayerScene((int)Helper.GameMode.MMORPG)
			                              || !MultiplayerRoomManager.Instance.m_IsWaiting))
			{
				// Open gestures wheel features
				foreach (GameObject a_SingleGesture in m_ToEnableForClickGestures)
				{
					a_SingleGesture.SetActive(true);
				}
			}
		}
		else
		{
			foreach (GameObject a_SingleGesture in m_ToEnableForClickGestures)
			{
				a_SingleGesture.SetActive(false);
			}
		}
	}
	
	// Help function to send a gesture
	private void SelectedGesture1()
	{
		// Slot 1 of the click menu sends GOGOGO, or COME_ON in the dead zone, matching slot 0 of
		// the wheel layouts. The following five handlers repeat this pattern for slots 2 to 6.
		if (!PlayerCombatant.m_Instance.m_InDeadZone)
		{
			ExecuteGestureFromClick(GestureType.GOGOGO);
		}
		else
		{
			ExecuteGestureFromClick(GestureType.COME_ON);
		}
	}
	
	// Help function to send a gesture
	private void SelectedGesture2()
	{
		if (!PlayerCombatant.m_Instance.m_InDeadZone)
		{
			ExecuteGestureFromClick(GestureType.THANKS);
		}
		else
		{
			ExecuteGestureFromClick(GestureType.GOOD_JOB);
		}
	}
	
	// Help function to send a gesture
	private void SelectedGesture3()
	{
		if (!PlayerCombatant.m_Instance.m_InDeadZone)
		{
			ExecuteGestureFromClick(GestureType.WATCH_OUT);
		}
		else
		{
			ExecuteGestureFromClick(GestureType.KEEP_IT_UP);
		}
	}
	
	// Help function to send a gesture
	private void SelectedGesture4()
	{
		if (!PlayerCombatant.m_Instance.m_InDeadZone)
		{
			ExecuteGestureFromClick(GestureType.OVER_HERE);
		}
		else
		{
			ExecuteGestureFromClick(GestureType.WOW);
		}
	}
	
	// Help function to send a gesture
	private void SelectedGesture5()
	{
		if (!PlayerCombatant.m_Instance.m_InDeadZone)
		{
			ExecuteGestureFromClick(GestureType.HELP);
		}
		else
		{
			ExecuteGestureFromClick(GestureType.UH_OH);
		}
	}
	
	// Help function to send a gesture
	private void SelectedGesture6()
	{
		if (!PlayerCombatant.m_Instance.m_InDeadZone)
		{
			ExecuteGestureFromClick(GestureType.FOLLOW_ME);
		}
		else
		{
			ExecuteGestureFromClick(GestureType.SUPER);
		}
	}
	
	// Help function for click to make a gesture occur
	private void ExecuteGestureFromClick(GestureType a_Gesture)
	{
		// The menu closes even for NONE. No cooldown check happens here; it only gates opening the
		// menu.
		foreach (GameObject a_SingleGesture in m_ToEnableForClickGestures)
		{
			a_SingleGesture.SetActive(false);
		}
		
		if (a_Gesture != GestureType.NONE)
		{
			Debug.Log("Gesture selected = " + a_Gesture.ToString());
			m_TimeRemaining = m_TimeBetweenGestures;
			
			StartCoroutine(GesturePopupShowFade(GetGestureString(a_Gesture), m_LocalPlayerGesturePopup));
			PlayerCombatant.m_Instance.m_MultiplayerController.NotifiedOthersOfGesture(a_Gesture, PlayerCombatant.m_Instance);
			PlayerCombatant.m_Instance.m_AnimManager.PlayGestureAnimation(GetAnimationName(a_Gesture));
		}
	}

	/// <summary>
	/// Shows the typed text locally and plays the CHAT animation, which GetAnimationName sends to
	/// its default. Nothing is sent to others here. It needs an active room and a local player.
	/// </summary>
	public void ExecuteGestureFromChat(string msg)
	{
		if (SettingsHelper.EnableChat)
		{
			if ((PhotonNetwork.room != null) && (PlayerCombatant.m_Instance != null))
			{
				foreach (GameObject a_SingleGesture in m_ToEnableForClickGestures)
				{
					a_SingleGesture.SetActive(false);
				}
			
				Debug.Log("Gesture selected is chat ");
				m_TimeRemaining = m_TimeBetweenGestures;
			
				StartCoroutine(GesturePopupShowFade(msg, m_LocalPlayerGesturePopup));
				PlayerCombatant.m_Instance.m_AnimManager.PlayGestureAnimation(GetAnimationName(GestureType.CHAT));
			}
		}
	}
	
	/****************** Emoting-specific functions ******************/
	
	public void ReceiveEmote(int a_SenderUserID, int a_SenderCharacterID, EmoteType a_Emote, int a_ReceiverUserID, int a_ReceiverCharacterID)
	{
		// Players are matched on both user and character ID. Because of the else-if, an entry that
		// matches the sender is never taken as the receiver, so an emote aimed at oneself finds no
		// receiver and adds no chat line.
		int a_LocalplayerUserID = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId;
		int a_LocalPlayerCharID = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId;
		
		PlayerCombatant a_SenderCombatant = null;
		PlayerCombatant a_ReceiverCombatant = null;
		
		for (int i = 0; i < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count; i++)
		{
			PlayerProfileData a_PlayerProfile = MultiplayerPhotonManager.Instance.m_PlayerCombatants[i].PlayerProfile;
			if (a_PlayerProfile.m_UserId == a_SenderUserID
			    && a_PlayerProfile.m_CharacterId == a_SenderCharacterID)
			{
				a_SenderCombatant = MultiplayerPhotonManager.Instance.m_PlayerCombatants[i];
			}
			else if (a_PlayerProfile.m_UserId == a_ReceiverUserID
			         && a_PlayerProfile.m_CharacterId == a_ReceiverCharacterID)
			{
				a_ReceiverCombatant = MultiplayerPhotonManager.Instance.m_PlayerCombatants[i];
			}
		}
		
		// The sender's animation plays for everyone who receives this. The chat line appears only
		// when the local user ID equals the sender's or receiver's ID, and character IDs aren't
		// checked here.
		if (a_SenderCombatant != null)
		{
			// Show animation
			a_SenderCombatant.m_AnimManager.PlayGestureAnimation(GetAnimationNameFromEmote(a_Emote));
			
			// Show chat
			if (a_ReceiverCombatant != null)
			{
				if (a_LocalplayerUserID == a_SenderUserID || a_LocalplayerUserID == a_ReceiverUserID)
				{
					// The [99CCCC]…[-] pair is an NGUI colour tag around the verb only, e.g.
					// "A[99CCCC] waves at [-]B".
					StringBuilder a_StringBuilder = new StringBuilder();
					a_StringBuilder.Append(a_SenderCombatant.AccountNameModelOverride).Append("[99CCCC]")
						.Append(GetAnimationVerbFromEmote(a_Emote)).Append("[-]")
							.Append(a_ReceiverCombatant.AccountNameModelOverride);
					
					if (ChatBoxManager.Instance != null)
					{
						ChatBoxManager.Instance.SetChatHiddenOnNewMessageReceive(false);
						ChatBoxManager.Instance.AddGeneralMessage(a_StringBuilder.ToString());
					}
				}
			}
		}
	}
}
