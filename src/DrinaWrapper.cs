/*
 * Runs a dialogue scene when leaving a dungeon and, at one quest count, a swan scene before it.
 * Activate stores the next level name and starts either the swan sequence or the main sequence.
 * The swan sequence chains into the main sequence once its dialogue completes. The main sequence
 * darkens the scene by switching off lights and setting black fog and ambient. Update picks a
 * speaker from the tier-5 quest count, advances its dialogue with Continue calls at scheduled
 * times, and calls CallEndScreen when the animator heads into CallSubroutine. CallEndScreen
 * restores the scene, exits the dungeon and starts the climber and the battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DrinaWrapper : MonoBehaviour
{
	public Animator m_Drina;

	bool m_HasOpenedMenu = false;
	bool m_HasTalked = false;
	public RoomHelper m_RoomHelper;

	string m_LevelToLoad;
	
	public GameObject m_TurnOn = null;
	public GameObject[] m_TurnOff;
	public GameObject[] m_SwanTurnOn;
	
	public FadeScreen m_FadeScreen = null;

	public adv_NonPlayerCharacter m_DrinaDlg;
	/// <summary>
	/// Each times array holds seconds since the dialogue started. Entry 0 is skipped, and each
	/// later entry triggers one Continue call.
	/// </summary>
	public float[] m_DrinaTimes;

	public adv_NonPlayerCharacter m_ElephantDlg;
	public float[] m_ElephantTimes = new float[]{0,5,10,15};

	public adv_NonPlayerCharacter m_ScorpionDlg;
	public float[] m_ScorpionTimes = new float[]{0,6,12,15};
	
	public adv_NonPlayerCharacter m_WildebeestDlg;
	public float[] m_WildebeestTimes = new float[]{0,3,9,17};

	public adv_NonPlayerCharacter m_SalamanderDlg;
	public float[] m_SalamanderTimes = new float[]{0,4,10,16,23};

	public adv_NonPlayerCharacter m_RhinoDlg;
	public float[] m_RhinoTimes;

	public adv_NonPlayerCharacter m_MonkeyDlg;
	public float[] m_MonkeyTimes = new float[]{0,6,12,17};

	public adv_NonPlayerCharacter m_DevonDlg;
	public float[] m_DevonTimes;

	bool		m_HasTalkedToSwan = false;
	bool		m_ShowingSwan = false;
	public adv_NonPlayerCharacter m_SwanDlg;
	public float[] m_SwanTimes;

	/// <summary>
	/// Lights switched off by ActivateCoroutine, switched back on in CallEndScreen.
	/// </summary>
	List<GameObject> m_LightsToTurnBackOn = new List<GameObject>();

	float		m_Timer = 0;
	int			m_CurrentVOIndex = 0;

	protected Color			m_OldAmbient;

	public bool DisplayDrinaBeforeEndDlg() {
		return true;
	}

	public bool PlayDrinaBeforeBattle() {
		// True only when 38 tier-5 quests are completed (38 + 2 == 40). The same count selects
		// m_DrinaDlg in Update.
		return PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 40;
	}

	public bool HasPlayedAlready()
	{
		return m_HasTalked;
	}

	public bool UseDrinaScene()
	{
		// Finds and caches a RoomHelper on first use. Without one, the scene is not used.
		if(m_RoomHelper == null)
		{
			m_RoomHelper = FindObjectOfType(typeof(RoomHelper)) as RoomHelper;
			if(m_RoomHelper == null)
			{
				return false;
			}
		}

		// Once the end menu has opened, this returns false.
		return (!m_RoomHelper.IsConquerorQuest() && !m_HasOpenedMenu);
	}

	public bool UseEndDrinaScene()
	{
		if( m_RoomHelper == null )
		{
			m_RoomHelper = FindObjectOfType(typeof(RoomHelper)) as RoomHelper;
			if(m_RoomHelper == null)
			{
				return false;
			}
		}
		
		return (!m_RoomHelper.IsConquerorQuest());
	}

	public void Activate( string a_NextLevel ) {
		m_LevelToLoad = a_NextLevel;

		if ( PlayDrinaBeforeBattle() ) {
			StartCoroutine( ActivateSwanCoroutine() );
		} else {
			StartCoroutine( ActivateCoroutine() );
		}
	}

	/// <summary>
	/// Fades out, shows the swan objects and hides m_TurnOff, fades back and starts the swan
	/// dialogue. Update then advances that dialogue using m_SwanTimes.
	/// </summary>
	public IEnumerator ActivateSwanCoroutine() {
		m_ShowingSwan = true;
		
		m_FadeScreen.InitFadeScreen( 0, 0.5f, string.Empty, null, string.Empty );
		yield return new WaitForSeconds(2.5f);
		
		foreach ( GameObject go in m_SwanTurnOn ) {
			go.SetActive( true );
		}
		
		foreach ( GameObject go in m_TurnOff ) {
			go.SetActive( false );
		}
		
		m_FadeScreen.InitFadeback( 0, 0.2f, string.Empty, null, string.Empty );
		yield return new WaitForSeconds(0.2f);
		
		m_Timer = 0;
		m_CurrentVOIndex = 0;
		
		m_HasTalkedToSwan = true;
		
		m_SwanDlg.Talk( true );
		
		// The handler unsubscribes itself, so each swan dialogue completion starts the main
		// sequence once.
		adv_DialogueManager.DialogueCompleteDelegate += SwanDialogueComplete;
	}

	void SwanDialogueComplete( adv_DialogueTree a_Tree ) {
		adv_DialogueManager.DialogueCompleteDelegate -= SwanDialogueComplete;

		StartCoroutine( ActivateCoroutine() );
	}

	public IEnumerator ActivateCoroutine() {
		m_FadeScreen.InitFadeScreen( 0, 0.4f, string.Empty, null, string.Empty );
		yield return new WaitForSeconds(0.4f);

		// Coming from the swan sequence, its objects are hidden before the main scene is set up.
		if ( m_ShowingSwan ) {
			m_ShowingSwan = false;
			foreach ( GameObject go in m_SwanTurnOn ) {
				go.SetActive( false );
			}
		}

		Light[] lits = FindObjectsOfType ( typeof ( Light ) ) as Light[];
		foreach ( Light light in lits ) {
			// Only lights that are active now are recorded, so CallEndScreen does not switch on
			// lights that were already off.
			if ( light.gameObject.activeInHierarchy ) {
				light.gameObject.SetActive( false );
				m_LightsToTurnBackOn.Add( light.gameObject );
			}
		}

		m_TurnOn.SetActive( true );
		foreach(GameObject go in m_TurnOff)
		{
			go.SetActive(false);
		}
		
		RenderSettings.fog = true;
		RenderSettings.fogColor = Color.black;
		RenderSettings.fogDensity = 0.32f;
		// The ambient colour is saved before it is overwritten, and CallEndScreen restores it.
		m_OldAmbient = RenderSettings.ambientLight;
		RenderSettings.ambientLight = Color.black;

		m_FadeScreen.InitFadeback( 0, 0.2f, string.Empty, null, string.Empty );
	}

	protected Vector3 m_DrinaStartPosition;
	protected bool m_Once = false;
	void Update()
	{
		// On the first frame a drina combatant exists, its position is stored and it is moved to
		// the origin. CallEndScreen puts it back before starting the battle.
		if ( DrinaPhaseController.drinaCombatant != null && !m_Once ) {
			m_DrinaStartPosition = DrinaPhaseController.drinaCombatant.m_Transform.position;
			DrinaPhaseController.drinaCombatant.m_Transform.position = Vector3.zero;

			m_Once = true;
		}

		if ( m_ShowingSwan ) {
			if ( m_HasTalkedToSwan ) {
				m_Timer += scrTimeKeeper.Instance.f_deltaTime;
				// With m_SwanTimes {0,4,9}, Continue fires at 4 and 9 seconds. The length check
				// stops after the last entry.
				if ( m_SwanTimes.Length > m_CurrentVOIndex + 1 && m_Timer >= m_SwanTimes[m_CurrentVOIndex+1] ) {
					m_CurrentVOIndex++;
					adv_DialogueManager.m_DialogueManager.Continue();
				}
			}
		} else {
			// m_HasOpenedMenu makes the end screen open once, however many frames report this next
			// state.
			if(m_Drina.GetNextAnimatorStateInfo( 0 ).IsName("Base Layer.CallSubroutine"))
			{
				if ( !m_HasOpenedMenu ) {
					m_HasOpenedMenu = true;
					CallEndScreen();
				}
			} else if ( m_Drina.GetNextAnimatorStateInfo( 0 ).IsName("Base Layer.Idle") && !m_HasTalked) {
				m_Timer = 0;
				m_CurrentVOIndex = 0;
				
				m_HasTalked = true;
				
				// The quest count plus 2 selects one speaker. For 8 completed quests the sum is
				// 10, so the scorpion talks and the animator gets LargerAnimation. A count
				// matching no branch starts no dialogue but still sets m_HasTalked.
				if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 2 ) {
					m_WildebeestDlg.Talk( true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 10 ) {
					m_ScorpionDlg.Talk( true );
					
					m_Drina.SetBool( "LargerAnimation", true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 15 ) {
					m_SalamanderDlg.Talk( true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 20 ) {
					m_ElephantDlg.Talk( true );
					
					m_Drina.SetBool( "ShorterAnimation", true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 25 ) {
					m_MonkeyDlg.Talk( true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 30 ) {
					m_RhinoDlg.Talk( true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 35 ) {
					m_DevonDlg.Talk( true );
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 40 ) {
					m_DrinaDlg.Talk( true );
				}
			}
			if ( m_HasTalked ) {
				m_Timer += scrTimeKeeper.Instance.f_deltaTime;
				
				// Uses the same mapping as above. An unmatched count leaves this array empty, so
				// the length check never passes.
				float[] dlgTimes = new float[]{};
				
				if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 2 ) {
					dlgTimes = m_WildebeestTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 10 ) {
					dlgTimes = m_ScorpionTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 15 ) {
					dlgTimes = m_SalamanderTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 20 ) {
					dlgTimes = m_ElephantTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 25 ) {
					dlgTimes = m_MonkeyTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 30 ) {
					dlgTimes = m_RhinoTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 35 ) {
					dlgTimes = m_DevonTimes;
				} else if ( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Tier5QuestsCompleted + 2 == 40 ) {
					dlgTimes = m_DrinaTimes;
				}
				
				// With m_ScorpionTimes {0,6,12,15}, Continue is called at 6, 12 and 15 seconds
				// after the dialogue started.
				if ( dlgTimes.Length > m_CurrentVOIndex + 1 && m_Timer >= dlgTimes[m_CurrentVOIndex+1] ) {
					m_CurrentVOIndex++;
					adv_DialogueManager.m_DialogueManager.Continue();
				}
			}
		}
	}

	public void CallEndScreen() {
		// During the swan sequence only the dialogue is ended. Lighting, objects, the dungeon exit
		// and the battle are left untouched.
		if ( m_ShowingSwan ) {
			adv_DialogueManager.m_DialogueManager.EndDialogue( true );
		} else {
			RenderSettings.fog = false;
			RenderSettings.ambientLight = m_OldAmbient;

			adv_DialogueManager.m_DialogueManager.EndDialogue( true );
			QuestManager.m_Instance.ExitDungeonWithStoredLevel();

			foreach ( GameObject go in m_TurnOff ) {
				go.SetActive( true );
			}

			foreach ( GameObject go in m_LightsToTurnBackOn ) {
				// A recorded light may have been destroyed since it was stored, and Unity's null
				// comparison skips it.
				if ( go != null )
					go.SetActive( true );
			}

			if ( DrinaSpiderClimber.instance != null ) {
				DrinaSpiderClimber.instance.StartFirstPath();
			}

			// Restores the position stored in Update before the battle starts.
			if ( DrinaPhaseController.drinaCombatant != null ) {
				DrinaPhaseController.drinaCombatant.m_Transform.position = m_DrinaStartPosition;
				DrinaPhaseController.StartBattle();
			}
		}
	}
}
