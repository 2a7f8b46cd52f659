/*
 * Drives the software cursor sprite from a State value. Start builds sprite-name and anchor tables
 * indexed by State, hides the hardware cursor and sets the standard sprite. In gameplay scenes,
 * Update keeps one hover check running at a time. Each check waits briefly, then raycasts under
 * the pointer to choose melee, ranged or loot cursors and to move a mouse-over highlight between
 * combatants.
 */
using UnityEngine;
using System.Collections;

public class IngameCursor : MonoBehaviour
{
	/// <summary>
	/// The order must match the arrays built in Start, because SetState indexes both by this enum's
	/// integer value.
	/// </summary>
	public enum State 
	{ 
		STANDARD, 
		MELEE, 
		RANGED, 
		LOOT, 
		GROOMING, 
		PETTING,
		FEEDING,
		PLAYING,
		CHATTING 
	};
	
	public State m_State;

	public UIAtlas m_CursorAtlas;
	private UIAtlas m_CursorAtlasStatic;

	public string m_StandardCursor;
	public string m_MeleeCursor;
	public string m_RangedCursor;
	public string m_LootCursor;
	public string m_GroomCursor;
	public string m_PettingCursor;
	public string m_FeedCursor;
	public string m_PlayCursor;
	public string m_ChatCursor;

	private string[] m_Cursors;
	private bool[] m_UseMiddleAnchor;

	private bool m_HasInitialised = false;

	private bool m_InDungeon = false;
	private PlayerCombatant m_PlayerObject = null;
	private Combatant m_CurrentlyHighlighted = null;

	private bool m_CanStartCoroutine = true;

	private void Start()
	{
		m_Cursors = new string[]
		{
			m_StandardCursor, 
			m_MeleeCursor, 
			m_RangedCursor, 
			m_LootCursor, 
			m_GroomCursor, 
			m_PettingCursor,
			m_FeedCursor,
			m_PlayCursor,
			m_ChatCursor
		};
		
		// Grooming, petting, feeding and playing cursors are centred on the pointer. The others
		// use their top-left corner.
		m_UseMiddleAnchor = new bool[]
		{
			false, false, false, false, true, true, true, true, false
		};
		
		Cursor.visible = false;

		m_CursorAtlasStatic = m_CursorAtlas;
		
		SetState(IngameCursor.State.STANDARD);
		
		m_HasInitialised = true;
	}

	private void Update()
	{
		if(m_InDungeon && m_CanStartCoroutine)
		{
			// The flag is cleared here and set again at every exit of CheckHoverState, so at most
			// one check runs, about every 0.15 s. OnEnable also resets it, because deactivating
			// the object stops a running check.
			m_CanStartCoroutine = false;
			StartCoroutine(CheckHoverState());
		}
	}

	private IEnumerator CheckHoverState()
	{
		yield return new WaitForSeconds(0.15f);
		
		// A chat cursor is kept: the check returns without changing the state or the highlight.
		if(m_State == State.CHATTING)
		{
			m_CanStartCoroutine = true;
			yield break;
		}
		
		if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || Input.GetMouseButton(1))
		{
			SetState(State.RANGED);
		}
		else
		{
			SetState(State.STANDARD);
		}
	

		// NGUI widgets are in the mask so they can take the hit. A hit on them only clears the
		// highlight and leaves the default cursor.
		int _LayerMask = 1 <<LayerMask.NameToLayer("EnemyClickable")
					| 1 << LayerMask.NameToLayer("NGUI")
					| 1 << LayerMask.NameToLayer("Loot");
		
		TouchInputManager.InputState _Out;
		TouchInputManager.Raycast(out _Out,_LayerMask);
		
		// Without a player, the default cursor stays set and any highlight is kept.
		if(m_PlayerObject == null || m_PlayerObject.m_Transform == null)
		{
			m_CanStartCoroutine = true;
			yield break;
		}
		
		if(_Out.RayHitData.collider != null)
		{
			if(_Out.RayHitData.collider.gameObject.layer == LayerMask.NameToLayer("EnemyClickable"))
			{
				SelectionRingID _SelectionRingID = _Out.RayHitData.collider.gameObject.GetComponent<SelectionRingID>();
				// The highlight switches only when the ring belongs to a different combatant, so
				// hovering the same enemy repeats no highlight calls.
				if(_SelectionRingID != null && _SelectionRingID.m_Combatant != null && _SelectionRingID.m_Combatant != m_CurrentlyHighlighted)
				{
					if(m_CurrentlyHighlighted != null)
					{
						m_CurrentlyHighlighted.TurnOffMouseOverHighlight();
					}
					m_CurrentlyHighlighted = _SelectionRingID.m_Combatant;
					m_CurrentlyHighlighted.MouseOverHighlighting();
				}
				
				if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || Input.GetMouseButton(1))
				{
					SetState(State.RANGED);
				}
				else
				{
					SetState(State.MELEE);
				}
			}
			else if(_Out.RayHitData.collider.gameObject.layer == LayerMask.NameToLayer("Loot"))
			{
				if(m_CurrentlyHighlighted != null)
				{
					m_CurrentlyHighlighted.TurnOffMouseOverHighlight();
					m_CurrentlyHighlighted = null;
				}
				
				if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || Input.GetMouseButton(1))
				{
					SetState(State.RANGED);
				}
				else
				{
					SetState(State.LOOT);
				}
			}
			else if(m_CurrentlyHighlighted != null)
			{
				m_CurrentlyHighlighted.TurnOffMouseOverHighlight();
				m_CurrentlyHighlighted = null;
			}
		}
		else if(m_CurrentlyHighlighted != null)
		{
			m_CurrentlyHighlighted.TurnOffMouseOverHighlight();
			m_CurrentlyHighlighted = null;
		}
		
		m_CanStartCoroutine = true;
	}

	private void OnLevelWasLoaded()
	{
		// Loading this scene leaves all cursor state unchanged.
		if(JALVIBEXApplication.loadedLevelName == "scPreMainMenu")
			return;
		
		if(JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" ||
			JALVIBEXApplication.loadedLevelName == "scGameLevel_Room" ||
			JALVIBEXApplication.loadedLevelName == "scTutorial" ||
			Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			m_InDungeon = true;
			// The player is looked up once per scene load.
			m_PlayerObject = FindObjectOfType(typeof(PlayerCombatant)) as PlayerCombatant;
		}
		else
		{
			m_InDungeon = false;
			m_PlayerObject = null;
			SetState(State.STANDARD);
		}
	}

	public void SetState(State a_NewState)
	{
		m_State = a_NewState;
		// The base sprite is set first. Playing and grooming then switch to a suffixed variant
		// when a better toy or brush is owned, checking the higher tier first: owning
		// "AnimalToy03" uses the playing sprite name plus "3".
		UICursor.Set(m_CursorAtlasStatic, m_Cursors[(int)a_NewState]);

		if(a_NewState == State.PLAYING)
		{
			if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalToy03") > 0)
			{
				UICursor.Set(m_CursorAtlasStatic, m_Cursors[(int)a_NewState] + "3");
			}
			else if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalToy02") > 0)
			{
				UICursor.Set(m_CursorAtlasStatic, m_Cursors[(int)a_NewState] + "2");
			}

		}
		else if(a_NewState == State.GROOMING)
		{
			if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalBrush03") > 0)
			{
				UICursor.Set(m_CursorAtlasStatic, m_Cursors[(int)a_NewState] + "_Fancy");
			}
			else if(PersistentPlayerData.m_PlayerData.m_FullInventory.CountItem("AnimalBrush02") > 0)
			{
				UICursor.Set(m_CursorAtlasStatic, m_Cursors[(int)a_NewState] + "_Nice");
			}
		}

		if(m_UseMiddleAnchor[(int)a_NewState])
		{
			UICursor.SetAnchorMode(UIWidget.Pivot.Center);
		}
		else
		{
			UICursor.SetAnchorMode(UIWidget.Pivot.TopLeft);
		}
	}

	private void OnDisable()
	{
		UICursor.Clear();
	}

	private void OnEnable()
	{
		m_CanStartCoroutine = true;
		// SetState needs the tables built in Start, so an enable that comes before Start skips it.
		if(m_HasInitialised)
		{
			SetState(State.STANDARD);
		}
	}
	
	
}
