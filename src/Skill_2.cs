/*
 * Runs a timed, phase-based skill for one combatant. A skill is confirmed, optionally after a
 * targeting visual, and then started, which records a start time. Each Update compares every
 * phase's start and end offsets against the time keeper's clock to start and end phases. Starting
 * a phase sends messages, plays sounds, interrupts actions or animation, and launches a coroutine
 * that waits out its duration; a phase flagged to notify the skill's end then raises SkillEnded
 * and resets the skill. ResetSkill increments a use counter so duration coroutines left over from
 * an earlier use do nothing. Pet helpers find a PetManager lazily and cache it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SkillPhase
{
	/// <summary>
	/// Used as a key by ReceiveOverrideDictionary, and matched against "Fore", "Process" and "Back"
	/// by SetSkillCoef.
	/// </summary>
	public string								m_PhaseTag;

	/// <summary>
	/// Offset in seconds from m_SkillStartTime. Update starts the phase once offset plus start time
	/// has passed, and calls EndPhase once m_Duration more has passed.
	/// </summary>
	public float								m_StartTime;
	public float								m_Duration;

	/// <summary>
	/// When true, StartPhase plays m_AnimationToPlay on the owner for m_Duration.
	/// </summary>
	public bool									m_InterruptAnimation;
	public string 								m_AnimationToPlay;

	/// <summary>
	/// When true, StartPhase makes the owner interrupt its current actions.
	/// </summary>
	public bool									m_InterruptMovement;

	/// <summary>
	/// Each name is sent with SendMessage to the skill's GameObject, in order, when the phase
	/// starts. StartPhase reads Length without a null check, so this array must exist.
	/// </summary>
	public string[]								m_MethodsToCallOnStart;

	/// <summary>
	/// CanBeInterrupted returns true if any running phase has either of these flags set.
	/// </summary>
	public bool									m_CanInterruptSkill;
	public bool									m_CanInterruptToNextSkill;

	/// <summary>
	/// m_NotifySkillEnd lets the phase's duration coroutine end and reset the skill.
	/// m_NotifyCooldown marks the use as reached, so that the reset restarts the cooldown.
	/// </summary>
	public bool									m_NotifySkillEnd;
	public bool									m_NotifyCooldown;

	/// <summary>
	/// Each name is passed to PlayEffect. StartPhase reads Length without a null check, so this
	/// array must exist.
	/// </summary>
	public string[]								m_EffectsToSpawn;

	/// <summary>
	/// One random entry is played when the phase starts. ReceiveOverrideDictionary can replace this
	/// array.
	/// </summary>
	public string[]								m_SoundsToPlay;
	public float								m_SoundDelay;
	public bool									m_LoopSFX;
	/// <summary>
	/// Seconds between repeats when m_LoopSFX is set; PlaySoundLoop raises anything below 0.2 to
	/// 0.2.
	/// </summary>
	public float								SFXLoopPeriod = 1.0f;
	public bool									m_SoundFollowsCombatant;


	/// <summary>
	/// Progress flags that Update checks and ResetSkill clears for every phase.
	/// </summary>
	public bool									m_HasBeenProcessed = false;
	public bool									m_HasBeenCompleted = false;
}

/// <summary>
/// Target of a skill use; each constructor fills only one of the three fields.
/// </summary>
public class SkillInput
{
	public Vector3	m_TargetedPostion;
	public Combatant m_TargetedCombatant;
	public GameObject m_TargetedObject;


	public SkillInput()
	{}

	public SkillInput(Vector3 a_TargetPos)
	{
		m_TargetedPostion = a_TargetPos;
	}

	public SkillInput(Combatant a_Target)
	{
		m_TargetedCombatant = a_Target;
	}

	public SkillInput(GameObject a_goTarget)
	{
		m_TargetedObject = a_goTarget;
	}
}

/// <summary>
/// Base skill component. Subclasses extend Initialise, ReceiveOverrideDictionary and
/// PopulateAttackInstances, and supply methods that phases call by name.
/// </summary>
public class Skill_2 : MonoBehaviour
{
	public DatabaseBehaviour.BehaviourClassNames	m_BehaviourClassName					= DatabaseBehaviour.BehaviourClassNames.INVALID;

	public int										m_SkillLevel							= 0;
	public float									m_SkillDamageModifier					= 1f;

	public float									m_DamageRandomFactor;

	public string									m_SkillTag;

	public string									m_IconName;

	public Combatant								m_Owner;

	public bool 									m_isCosmetic							= false;

	public bool										m_LastClickedOn							= false;

	protected AttackInstance						m_TemplateAttackInstance;

	public float									m_Cooldown;
	/// <summary>
	/// Counts up toward m_Cooldown. ResetSkill sets it back to zero only when m_ReachedUse is true.
	/// </summary>
	float											m_CooldownTimer;

	public float									m_ChainTime;

	public SkillPhase[]								m_SkillPhases;
	/// <summary>
	/// Phases that have started and whose duration coroutine has not yet removed them;
	/// CanBeInterrupted reads this list.
	/// </summary>
	protected List<SkillPhase>						m_CurrentPhases							= new List<SkillPhase>();

  public event System.Action                              SkillEnded;
  public event System.Action                              SkillStarted;

	/// <summary>
	/// -1 while idle. StartSkill sets it to the clock time, and every phase offset is measured from
	/// it.
	/// </summary>
	public float									m_SkillStartTime						= -1;
	
	[HideInInspector]
	public float									m_SkillCoef								= 1f;

	protected SoundManager							m_SoundManager;


	protected bool									m_WasInterrupted;
	/// <summary>
	/// Set by a phase with m_NotifyCooldown, or by a phase that ends the skill. It decides whether
	/// ResetSkill starts the cooldown.
	/// </summary>
	protected bool									m_ReachedUse;
	/// <summary>
	/// Incremented by each ResetSkill. Duration coroutines capture it and act only if it is
	/// unchanged.
	/// </summary>
	int												m_UseCount;

	public SkillVisualData							m_SkillVisualData;
	public bool										m_IsVisualising;	
	/// <summary>
	/// Blocks CanBeUsed after confirmation. Update clears it on any frame where the skill is not
	/// active.
	/// </summary>
	public bool										m_ConfirmedUse;

	public bool										m_IsActive;

	public AttackInstance[]							m_AttackInstances;

	public float									m_CastRange;

	/// <summary>
	/// Set only by PetSkillTriggered. Once set, Update keeps reporting cooldown readiness to the
	/// pet manager.
	/// </summary>
	bool											m_isPetSkill							= false;

	protected bool									m_CancelPhaseSound						= false;

	public Color									m_BlinkColour							= Color.white;

	#region Pet Handling
	//-------------------------------------------------------------------
	protected			PetManager					pPetManager								= null;

	protected			Transform					pPetTransform							= null;

	protected			GameObject					pPetGameObject							= null;
	
	protected			bool						m_didPetSkillJustTrigger				= false;

	/// <summary>
	/// Resolves on first use: a player owner's pet manager, otherwise the PetManager on the first
	/// child of the "PetParent" object. While it stays null, each access searches again.
	/// </summary>
	protected PetManager m_PetManager
	{
		get
		{
			if ( pPetManager == null )
			{
				if ( m_Owner is PlayerCombatant )
				{
					pPetManager = ((PlayerCombatant)m_Owner).m_PetManager;
				}
				else if( GameObject.Find("PetParent") != null )
				{
					pPetManager = GameObject.Find("PetParent").transform.GetChild(0).GetComponent<PetManager>();
				}
			}

			return pPetManager;
		}
	}

	protected Transform m_PetTransform
	{
		get
		{
			if ( pPetTransform == null && m_PetManager != null )
			{
				pPetTransform = m_PetManager.transform;
			}

			return pPetTransform;
		}
	}

	protected GameObject m_PetGameObject
	{
		get
		{
			if ( pPetGameObject == null && m_PetManager != null )
			{
				pPetGameObject = m_PetManager.gameObject;
			}

			return pPetGameObject;
		}
	}
	//-------------------------------------------------------------------
	#endregion


	public virtual void Initialise(Combatant a_Owner)
	{
		#region // Configuration
		// Level is limited to 0..3, which is the range the level-based upgrades in subclasses test
		// against.
		m_SkillLevel											= Mathf.Clamp(m_SkillLevel, 0, 3);
		#endregion
		
		
		// Get the Sound Managar
		m_SoundManager											= SoundManager.Instance;
		

		// Cache the owner
		m_Owner													= a_Owner;

		// The visual's confirm event routes the chosen target into ConfirmSkill.
		if (m_SkillVisualData != null)
		{
			m_SkillVisualData.OnConfirm							+= DoConfirmSkill;
		}

		// Populate the attack instances
		PopulateAttackInstances(a_Owner);
		
		// Starting with a full timer makes CanBeUsed true straight after initialisation.
		m_CooldownTimer											= m_Cooldown;
	}

	/// <summary>
	/// Takes a pooled clone of the teleport effect. It either parents the clone to the target so it
	/// follows, or places it at the target's current position in world space.
	/// </summary>
	public static	void ShowPetQuickTeleportEffect( Transform a_Target, bool a_ParentToTarget = true )
	{
		scrParticleEffectManager effectManager	= ScriptReferenceConnector.GetPetQuickTeleportEffect( );
		
		if( effectManager != null )
		{
		    scrParticleEffect	effect				=	effectManager.GetClonedEffect( );

            if( effect != null )
            {
                effect.gameObject.SetActive( true );
                effect.target = a_Target;
                effect.TriggerEffect( a_Target.gameObject );
                if( a_ParentToTarget )
                {
                    effect.transform.parent = a_Target;
                }
                else
                {
                    effect.transform.position = a_Target.position;
                    effect.useWorldPosition = true;
                }

                effect.destroyAfterSomeTime = true;
            }
		}
	}

	protected static float GetFloatValueFromDict( Dictionary<string, object> a_Dict, string a_Key, float a_DefaultValue, bool a_DoDebug = true )
	{
		return DatabaseBaseObject.GetFloatValueFromDict( a_Dict, a_Key, a_DefaultValue, a_DoDebug );
	}

	protected static T GetValueFromDict<T>( Dictionary<string, object> a_Dict, string a_Key, T a_DefaultValue, bool a_DoDebug = true )
	{
		return DatabaseBaseObject.GetValueFromDict<T>( a_Dict, a_Key, a_DefaultValue, a_DoDebug );
	}

	public virtual void ReceiveOverrideDictionary( Dictionary<string, object> a_Overrides )
	{
		#region // Value Overrides
		
					  // Each key replaces the field only when present; otherwise the current value
					  // is passed back as the default and kept.
					  m_Cooldown 						= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_Cooldown", 						m_Cooldown, 					false );
					  m_ChainTime 						= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_ChainTime", 					m_ChainTime, 					false );
					  m_SkillStartTime 					= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_SkillStartTime", 				m_SkillStartTime, 				false );
					  
					  m_CastRange 						= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_CastRange", 					m_CastRange, 					false );
					  m_SkillCoef 						= DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_SkillCoef", 					m_SkillCoef, 					false );

		
		
		
		
		// Level arrives as a float and is floored, so 2.7 becomes 2.
		m_SkillLevel										= Mathf.FloorToInt( DatabaseBaseObject.GetFloatValueFromDict( a_Overrides, "m_SkillLevel", m_SkillLevel, false ) );
		#endregion
		
		#region // Skill Phase Overrides
		// A key equal to a phase's tag is expected to hold a string[] that replaces that phase's
		// sounds.
		foreach( SkillPhase phase in m_SkillPhases )
		{
			if ( a_Overrides.ContainsKey( phase.m_PhaseTag ) )
			{
				string[] sounds											= a_Overrides[ phase.m_PhaseTag ] as string[];
				
				if ( sounds != null )
				{
					phase.m_SoundsToPlay								= sounds;
				} else
				{
					Debug.LogWarning("Found matching tag for skill phase, but could not decifer it as a string[]!");
				}
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Concatenates every phase's sound list in phase order, keeping duplicates and skipping null
	/// lists.
	/// </summary>
	public virtual string[] GetAllSkillSounds()
	{
		List<string>	sounds = new List<string>();
		
		foreach( SkillPhase phase in m_SkillPhases )
		{
			if ( phase.m_SoundsToPlay != null )
				sounds.AddRange( phase.m_SoundsToPlay );
		}
		
		return sounds.ToArray();
	}
	
	protected virtual void PopulateAttackInstances(Combatant a_Combatant)
	{

	}

	/// <summary>
	/// Without visual data there is nothing to aim, so the skill is confirmed at once with the
	/// owner as target.
	/// </summary>
	public virtual void VisualiseSkill()
	{
		if (m_SkillVisualData != null)
		{
			m_SkillVisualData.enabled							= true;
			m_IsVisualising										= true;
		}
		else
		{
			ConfirmSkill(new SkillInput(m_Owner));
		}
	}

	public virtual void CancelVisualisation()
	{
		if (m_SkillVisualData != null)
		{
			m_SkillVisualData.Disable();
		}

		m_IsVisualising											= false;
	}

	public virtual void Update()
	{
		if (m_CooldownTimer < m_Cooldown)
		{
			// The cooldown does not advance on frames with no time keeper instance.
			if( scrTimeKeeper.Instance != null )
				m_CooldownTimer										+= scrTimeKeeper.Instance.f_deltaTime;
		}


		// This is the only place where we process the values.
		if (m_IsActive && !m_WasInterrupted)
		{
			
			// A phase is started on one frame and checked for its end on later frames. For
			// example, with start time 10, offset 0.5 and duration 1, it starts once the clock
			// reaches 10.5 and EndPhase runs once it reaches 11.5.
			foreach( SkillPhase phase in m_SkillPhases )
			{
				if (!phase.m_HasBeenProcessed)
				{
					// Check to see if the skill phase should start
					if (phase.m_StartTime + m_SkillStartTime <= scrTimeKeeper.Instance.f_time)
					{
						StartPhase(phase);
					}
				}
				else
				{
					if ( !phase.m_HasBeenCompleted )
					{
						// Check to see if the skill phase should end
						if ((phase.m_StartTime + m_SkillStartTime + phase.m_Duration) <= scrTimeKeeper.Instance.f_time)
						{
							EndPhase(phase);
						}
					}
				}
			}
		}


		// A confirmation that queued an action but has not yet started the skill is dropped here
		// on the next frame.
		if (m_ConfirmedUse && !m_IsActive)
		{
			m_ConfirmedUse = false;
		}
		
		// Until the pet skill triggers, readiness is reported every frame the cooldown is full.
		// After a trigger, reporting waits until the cooldown drops below full.
		if( m_isPetSkill )
		{
			if( !m_didPetSkillJustTrigger )
			{
				if( GetCooldownStatus() >= 1.0f )
				{
					m_PetManager.PetSkillReady();
				}
			}
			else
			{
				if( GetCooldownStatus() < 1.0f )
				{
					m_didPetSkillJustTrigger					= false;
				}
			}
		}
	}

	[ContextMenu("Reset skill")]
	public virtual void ResetSkill()
	{
		m_IsVisualising											= false;

		m_SkillStartTime										= -1;
		m_IsActive												= false;
		m_ConfirmedUse											= false;

		// The cooldown restarts only if the use reached a cooldown-notifying or skill-ending
		// phase; otherwise the timer keeps its value.
		if (m_ReachedUse)
			m_CooldownTimer										= 0f;

		m_ReachedUse											= false;
		m_WasInterrupted										= false;	
		
		m_CurrentPhases.Clear();
		// Invalidates every pending ProcessPhaseDuration from this use.
		m_UseCount++;

		foreach( SkillPhase phase in m_SkillPhases )
		{
			phase.m_HasBeenProcessed							= false;
			phase.m_HasBeenCompleted							= false;
		}
	}

	/// <summary>
	/// The cosmetic flag lasts only for this StartSkill call, where it suppresses the multiplayer
	/// broadcast, and is cleared afterwards.
	/// </summary>
	public void NetworkStartSkill(Combatant a_Owner, SkillInput a_SkillInput, bool a_isCosmetic = false)
	{
		m_isCosmetic = a_isCosmetic;

		m_Owner									= a_Owner;
		StartSkill(a_SkillInput);

		m_isCosmetic							= false;
	}

	private void DoConfirmSkill(SkillInput a_SkillInput)
	{
		ConfirmSkill(a_SkillInput);
    }

    /// <summary>
    /// Player-owned skills other than WeaponSkill_2 are queued as player actions rather than
    /// started directly. If the target is beyond a positive m_CastRange, a move-then-use action is
    /// queued. For example, with range 5 and distance 6, 36 &gt; 25, so the player moves first. The
    /// targeted combatant's position is used when set, otherwise the targeted position.
    /// </summary>
    public virtual bool ConfirmSkill(SkillInput a_SkillInput)
    {
		// Check to see if we're allowed to use the skill
		if (CanBeUsed())
		{
			m_IsVisualising										= false;
			m_ConfirmedUse										= true;
			
			if (m_Owner is PlayerCombatant && !(this is WeaponSkill_2))
			{
				float distSqr                              	= 0.0f;
                    
				if( a_SkillInput.m_TargetedCombatant != null )
				{
					distSqr									= (m_Owner.m_Transform.position - a_SkillInput.m_TargetedCombatant.m_Transform.position).sqrMagnitude;
				}
				else
				{
					distSqr									= (m_Owner.m_Transform.position - a_SkillInput.m_TargetedPostion).sqrMagnitude;
				}

				if (distSqr > m_CastRange * m_CastRange && m_CastRange > 0f)
				{
					PlayerCombatant plr						= (PlayerCombatant)m_Owner;
					plr.QueueMoveSkill( new P_UseSkillAction(m_SkillTag, a_SkillInput, plr) );
				}
				else
				{
					PlayerCombatant plr						= (PlayerCombatant)m_Owner;
					plr.QueueNewAction( new P_UseSkillAction(m_SkillTag, a_SkillInput, plr) );
				}
			}
			else
			{
				StartSkill(a_SkillInput);
			}

			return true;
		}

		return false;
    }

	/// <summary>
	/// Records the start time; phases then begin from Update. For player owners, the use is also
	/// reported to dungeon statistics by tag and to multiplayer.
	/// </summary>
	public virtual void StartSkill(SkillInput a_SkillInput)
	{
		#region // Mark when it started
		m_SkillStartTime										= scrTimeKeeper.Instance.f_time;
		m_IsActive												= true;
		
		#endregion

		#region // Dungeon Stuff
		if (m_Owner is PlayerCombatant)
		{
			if (!(this is WeaponSkill_2) && DungeonStateManager.instance != null)
			{
				if (m_SkillTag == "burst" || m_SkillTag == "charge")
				{ DungeonStateManager.instance.AttackSkillUsed(m_LastClickedOn); }
				else if (m_SkillTag == "heal" || m_SkillTag == "decoy")
				{ DungeonStateManager.instance.DefenceSkillUsed(m_LastClickedOn); }
				else if (m_SkillTag == "wot" || m_SkillTag == "stickysap")
				{ DungeonStateManager.instance.PotionsSkillUsed(m_LastClickedOn); }
				else
				{ DungeonStateManager.instance.AnimalSkillUsed(m_LastClickedOn); }
			}

			// Calls made through NetworkStartSkill with a_isCosmetic true do not broadcast again.
			if (PhotonNetwork.room != null && !m_isCosmetic)
			{
				if (!(this is WeaponSkill_2) && DungeonStateManager.instance != null)
				{
					DungeonStateManager.instance.SkillUsedMultiplayer(((m_Owner as PlayerCombatant).PlayerProfile.m_AccountName));
				}
				MultiplayerPhotonManager.MultiplayerDoSkill(m_Owner as PlayerCombatant, m_SkillTag, a_SkillInput);
			}
		}
		#endregion
	}
	
	public void StartPhase(int a_PhaseIndex)
	{
		StartPhase(m_SkillPhases[a_PhaseIndex]);
	}

  	/// <summary>
  	/// Marks the phase processed, then runs, in order: messages, sound, effects, action interrupt,
  	/// animation, cooldown flag, and the duration coroutine.
  	/// </summary>
  	public void StartPhase(SkillPhase a_Phase)
	{
		#region // Mark it started
		a_Phase.m_HasBeenProcessed = true;
		
		// Guards against adding the same phase twice if it is started again before finishing.
		if (!m_CurrentPhases.Contains(a_Phase))
		{
			m_CurrentPhases.Add(a_Phase);
		}
		
		#endregion
		
		#region // Call methods on start
		for(int i = 0; i < a_Phase.m_MethodsToCallOnStart.Length; i++ )
		{
			gameObject.SendMessage( a_Phase.m_MethodsToCallOnStart[i] );
		}
		
		#endregion

		#region // Sounds
		// m_CancelPhaseSound silences only the next phase to start, then is cleared below.
		if (a_Phase.m_SoundsToPlay.Length > 0 && !m_CancelPhaseSound)
		{
			if(!a_Phase.m_LoopSFX)
			{
				PlaySound( a_Phase.m_SoundsToPlay[ Random.Range(0, a_Phase.m_SoundsToPlay.Length) ], a_Phase.m_SoundDelay, a_Phase.m_SoundFollowsCombatant );
			}
			else
			{
				// The loop lasts for the phase duration minus the delay. For example, with
				// duration 3, delay 0.5 and period 1, it plays at 0.5, 1.5 and 2.5 seconds.
				StartCoroutine ( PlaySoundLoop( a_Phase.m_SoundsToPlay[ Random.Range(0, a_Phase.m_SoundsToPlay.Length) ], a_Phase.m_SoundDelay, a_Phase.m_SoundFollowsCombatant, a_Phase.SFXLoopPeriod, a_Phase.m_Duration - a_Phase.m_SoundDelay) );
			}
		}

		m_CancelPhaseSound					= false;
		#endregion

		#region // Effects
		if ( a_Phase.m_EffectsToSpawn.Length > 0 )
		{
			for( int i = 0; i < a_Phase.m_EffectsToSpawn.Length; i++ )
			{
				PlayEffect( a_Phase.m_EffectsToSpawn[i] );
			}
		}
		
		#endregion

		#region // Interrupt
		if (a_Phase.m_InterruptMovement)
		{
			m_Owner.InterruptCurrentActions();
		}
		
		#endregion

		#region // Animation
		if (a_Phase.m_InterruptAnimation)
		{
			m_Owner.PlayAnimation(a_Phase.m_AnimationToPlay, a_Phase.m_Duration);
		}
		
		#endregion

		#region // Basic Completion
		if (a_Phase.m_NotifyCooldown)
		{
			m_ReachedUse										= true;
		}
		
		// Get the phase to verify that the duration is over.
		StartCoroutine(ProcessPhaseDuration(a_Phase));
		#endregion
	}

	public void EndPhase(int a_PhaseIndex)
	{
		EndPhase(m_SkillPhases[a_PhaseIndex]);
	}

	/// <summary>
	/// Marks the phase completed and stops those of its sounds that the sound database lists as
	/// looping; other sounds play on. Removal from m_CurrentPhases is left to ProcessPhaseDuration.
	/// </summary>
	public void EndPhase(SkillPhase a_Phase)
	{
		a_Phase.m_HasBeenCompleted						= true;
		string[] sounds = a_Phase.m_SoundsToPlay;
		
		List<DatabaseSoundAsset> soundsData = new List<DatabaseSoundAsset>();
		
		if (sounds != null)
		{
			foreach( string sound in sounds )
			{
				DatabaseSoundAsset sna = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset( sound );
				
				if ( sna != null )
				{
					soundsData.Add( sna );
				}
			}			
		}

		foreach( DatabaseSoundAsset sound in soundsData )
		{
			if ( sound.GetLooping() )
			{
				m_SoundManager.StopSound( sound.GetSoundAssetTag() );
			}
		}
	}

	/// <summary>
	/// Counts down the phase duration using the time keeper's delta time, separately from Update's
	/// end check. If no interrupt or reset happened meanwhile, it removes the phase, and for an
	/// end-notifying phase raises SkillEnded and resets the skill.
	/// </summary>
	IEnumerator ProcessPhaseDuration(SkillPhase a_Phase)
	{
		#region // Wait for the duration
		float _Timer											= a_Phase.m_Duration;
		// A reset during the wait changes m_UseCount, so this coroutine then skips its ending
		// work.
		int useCount											= m_UseCount;

		while (_Timer > 0)
		{
			_Timer												-= scrTimeKeeper.Instance.f_deltaTime;

			yield return 0;
		}

		#endregion

		#region // End the stuff and verify it's not interrupted
		if (!m_WasInterrupted && useCount == m_UseCount)
		{
			
			if( m_CurrentPhases.Contains( a_Phase ) )
			{
				m_CurrentPhases.Remove( a_Phase );
			}
			
			if (a_Phase.m_NotifySkillEnd)
			{
				if (!m_ReachedUse)
				{
					m_ReachedUse							= true;
				}
				if (SkillEnded != null)
				{
					SkillEnded();
				}
				ResetSkill();
			}
		}
		#endregion
	}

	public void InterruptSkill()
	{
		InterruptSkill( false );
	}
	
	/// <summary>
	/// a_ForceOverride bypasses CanBeInterrupted. ResetSkill clears m_WasInterrupted again, but the
	/// pending coroutines are already invalidated through m_UseCount.
	/// </summary>
	public virtual void InterruptSkill( bool a_ForceOverride )
	{
	    	// We can interrupt the skill
	    	if (CanBeInterrupted() || a_ForceOverride)
	    	{
	        	m_WasInterrupted										= true;

				if (SkillEnded != null)
				{
					SkillEnded();
				}
				ResetSkill();
		    }
	}

	public virtual bool CanBeUsed()
	{
		// Usable only with a full cooldown timer and no confirmation pending.
		return (m_CooldownTimer >= m_Cooldown && !m_ConfirmedUse);
	}

	/// <summary>
	/// Acts as a toggle: the first call starts visualising if the skill can be used, and the next
	/// call stops it.
	/// </summary>
	public virtual void StartVisualisingSkill(Combatant a_Combatant)
	{
		// Check to see if we're not visualising this skill yet
		if (!m_IsVisualising)
		{
			// Make sure we are allowed to use it..
            if (CanBeUsed())
			{
				VisualiseSkill();
        	}
		}
		else
		{
			// Stop visualising the skill
			m_IsVisualising										= false;
			m_SkillVisualData.Disable();
        }

	}

	public virtual void StopVisualising()
	{
		m_IsVisualising											= false;
		m_SkillVisualData.Disable();
    }

	public float GetCooldownStatus()
	{
		// A fraction of the cooldown; for example, 2 seconds elapsed of an 8-second cooldown gives
		// 0.25, and a full timer gives 1.
		return m_CooldownTimer / m_Cooldown;
	}

	public bool CanBeInterrupted()
	{
		// An idle skill can always be interrupted.
		if (!m_IsActive)
			return true;

		foreach(SkillPhase phase in m_CurrentPhases)
		{
			if (phase.m_CanInterruptSkill || phase.m_CanInterruptToNextSkill)
			{
				return true;
			}
		}

		return false;
    }

	public void PlaySound(string a_Name, float a_Delay, bool a_FollowCombatant)
	{
		// Sounds from player-owned skills are played with the force flag.
		bool forcePlaySound									= m_Owner is PlayerCombatant;

		if (a_FollowCombatant)
		{
			m_SoundManager.PlaySound(a_Name, m_Owner.m_Transform, a_Delay, forcePlaySound);
		}
		else
		{
			m_SoundManager.PlaySound(a_Name, transform.position, a_Delay, forcePlaySound);
		}
	}

	IEnumerator PlaySoundLoop(string a_Name, float a_Delay, bool a_FollowCombatant, float a_SoundLength, float a_LoopDuration)
	{
		if(a_Delay > 0.0001f)
		{
			yield return new WaitForSeconds(a_Delay);
		}
		
		bool forcePlaySound									= m_Owner is PlayerCombatant;


        
        // The loop body runs at least once, even when the remaining duration is zero.
        a_SoundLength										= Mathf.Max( 0.2f , a_SoundLength );
        a_LoopDuration                                      = Mathf.Max( 0.0f , a_LoopDuration );

      	do
        {
	        if (a_FollowCombatant)
	        {
	        	m_SoundManager.PlaySound(a_Name, m_Owner.m_Transform, 0f, forcePlaySound);
	        }
	        else
	        {
	        	m_SoundManager.PlaySound(a_Name, transform.position, 0f, forcePlaySound);
	        }

            a_LoopDuration -= a_SoundLength;
        	yield return new WaitForSeconds(a_SoundLength);
        }
        while(a_LoopDuration > 0);
	}

	public void PlayEffect(string a_Name)
	{
	}

	protected Vector3 GetFaceToMousePosition()
	{
		return Vector3.zero;
	}

	/// <summary>
	/// Clears the pet caches so the properties resolve them again.
	/// </summary>
	protected void Awake()
	{
		pPetTransform = null;
		pPetManager   = null;
		pPetGameObject = null;
	}

	/// <summary>
	/// Only player-owned skills notify the pet manager. The just-triggered flag stops Update from
	/// reporting the pet skill as ready until the cooldown has dropped.
	/// </summary>
	protected void PetSkillTriggered( bool a_ShowEffect = true )
	{
		if( m_Owner is PlayerCombatant )
		{
			m_isPetSkill							= true;
			m_PetManager.PetSkillTriggered( a_ShowEffect );
			m_didPetSkillJustTrigger				= true;
		}
	}
	/// <summary>
	/// Like ShowPetQuickTeleportEffect, but it always parents the clone to the target.
	/// </summary>
	public void		InvokePooledParticleEffect( scrParticleEffectManager a_ParticleEffectManager, GameObject a_Target )
	{
		scrParticleEffectManager	effectManager	= a_ParticleEffectManager;

		if( effectManager != null )
		{
			scrParticleEffect	effect				= effectManager.GetClonedEffect( );
			
			if( effect != null )
			{
				Transform t							= a_Target.transform;

				effect.gameObject.SetActive( true );
				effect.target						= t;
				effect.TriggerEffect( a_Target );
				effect.transform.parent				= t;
				effect.destroyAfterSomeTime			= true;
			}
		}
	}
	
	/// <summary>
	/// Stops the pet completely: its attack and follow behaviours, its manager, its combatant, its
	/// velocity, its rotation and its current actions. Requires m_PetManager to resolve.
	/// </summary>
	protected void SeriouslyDisablePet()
	{
		m_PetManager.GetCombatant().m_GameObject.GetComponent<PetMeleeAtkBehaviour>().enabled = false;
		m_PetManager.GetCombatant().m_GameObject.GetComponent<FollowBehaviour>().enabled = false;
		m_PetManager.enabled = false;
		m_PetManager.GetCombatant().enabled = false;
		m_PetManager.GetCombatant().m_RigidBody.velocity = Vector3.zero;
		m_PetManager.GetCombatant().m_SteeringAgent.DisableRotation();
		m_PetManager.GetCombatant().InterruptCurrentActions();
	}

	/// <summary>
	/// Re-enables what SeriouslyDisablePet turned off, except velocity and actions, which resume
	/// from the pet's own behaviour.
	/// </summary>
	protected void SeriouslyEnablePet()
	{
		m_PetManager.enabled = true;
		m_PetManager.GetCombatant().enabled = true;
		m_PetManager.GetCombatant().m_SteeringAgent.EnableRotation();
		m_PetManager.GetCombatant().m_GameObject.GetComponent<PetMeleeAtkBehaviour>().enabled = true;
		m_PetManager.GetCombatant().m_GameObject.GetComponent<FollowBehaviour>().enabled = true;
	}
	
	//FEEDBACK Stuff
	private void TurnOnBlinking()
	{
		StartBlinking(m_BlinkColour);
	}
	
	/// <summary>
	/// Does nothing if the owner has no BaseBehaviour.
	/// </summary>
	private void StartBlinking(Color a_Colour)
	{
		BaseBehaviour baseBehaviour = m_Owner.gameObject.GetComponent<BaseBehaviour>();
		if ( baseBehaviour != null)
		{
			baseBehaviour.TurnOnBlinking(a_Colour);  
		}
	}
	
	/// <summary>
	/// Rescales the three tagged phases to a total length. For example, with a_Coefficient 1.2 and
	/// delay 0.5, "Fore" lasts 1.2, "Process" starts at 0.6, and "Back" starts at 0.6 and lasts
	/// 0.6, so it ends at 1.2 like "Fore".
	/// </summary>
	public void SetSkillCoef(float a_Coefficient, float a_DamageDelayCoef)
	{
		m_SkillCoef												= a_Coefficient;
		
		foreach( SkillPhase phase in m_SkillPhases )
		{
			if (phase.m_PhaseTag == "Fore")
			{
				phase.m_Duration								= a_Coefficient;
			}
			else if (phase.m_PhaseTag == "Process")
			{
				phase.m_StartTime								= a_DamageDelayCoef * a_Coefficient;
			}
			else if (phase.m_PhaseTag == "Back")
			{
				phase.m_StartTime								= a_DamageDelayCoef * a_Coefficient;
                phase.m_Duration                                = a_Coefficient - phase.m_StartTime;
			}
		}
	}
	  	
	/// <summary>
	/// Moves the start time back so phases behave as if that much time has passed; for example,
	/// clock 20 and elapsed 0.5 give a start time of 19.5.
	/// </summary>
	protected void SetSkillTimeElapsed(float a_SkillTimeElapsed)
	{
		SetSkillStartTime( scrTimeKeeper.Instance.f_time - a_SkillTimeElapsed );
	}
	
	protected void SetSkillStartTime(float a_NewSkillStartTime)
	{
		m_SkillStartTime = a_NewSkillStartTime;
	}

	/// <summary>
	/// Has no effect for non-player owners. Delays of 0.001 seconds or less are applied without
	/// waiting.
	/// </summary>
	protected IEnumerator ToggleMovement(bool a_CanMove, float a_fDelay = 0.0f)
	{
		PlayerCombatant refPlayer = m_Owner as PlayerCombatant;
		if(refPlayer == null)
			yield break;

		if(Mathf.Abs(a_fDelay) > 0.001f)
			yield return new WaitForSeconds(a_fDelay);

		refPlayer.ToggleMovement(a_CanMove, false);
	}
}
