/*
 * Picks a target (m_CurrentEnemy) for an AI combatant from the enemies and allies that a
 * TriggerSphere has gathered, and decides whether that target counts as detected
 * (m_EnemyDetected). Start sizes the trigger sphere, sets whether this is a mob, builds the choice
 * weight array that matches MobChoices or PetChoices, and starts the pet blocking coroutine;
 * OnEnable starts the multiplayer coroutines again. Update works only on every
 * m_DetectFrameSkip-th frame: it either picks a random live player or calls FindEnemy, then sets
 * m_EnemyDetected from a distance radius, a view cone with a raycast, or a rare back check.
 * FindEnemy hands off to the weighted or fixed selection helpers, most of which end by writing
 * m_CurrentEnemy or by clearing it through NullCurrentEnemy.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;

public class AIDetection : MonoBehaviour
{
	//--------------------------------------------------
	// Public inspector variables
	//--------------------------------------------------
	public TriggerSphere m_TriggerSphere;
	/// <summary>
	/// Compared with Vector3.Angle, which gives the unsigned angle to the facing, so this is half
	/// the cone: 68 gives a cone 136 degrees wide.
	/// </summary>
	public float m_FieldOfViewRange = 68.0f;
	/// <summary>
	/// Used as the trigger sphere size in Start, as the raycast length in Update, squared in
	/// CurrentEnemyWithinSightRange, and as the gizmo ray length.
	/// </summary>
	public float m_DetectionRange = 6.0f;
	/// <summary>
	/// Update raises the counter before comparing it, so a value of 0 or below is never matched and
	/// detection does not run; with 10, it runs on every tenth frame.
	/// </summary>
	public int m_DetectFrameSkip = 10;
	/// <summary>
	/// Measured from a point one unit above this transform; inside it the target is detected
	/// whatever the angle.
	/// </summary>
	public float m_CertainDetectRadius = 3f;
	/// <summary>
	/// Update sets m_TargetHasBeenDetected before this test on every pass, so in practice this acts
	/// as a second no-angle radius and only matters where it is larger than m_CertainDetectRadius.
	/// </summary>
	public float m_DetectionDistAfterSeen = 5f;
	
	// For bosses and miniboss, when they have no enemies targeted
	
	public float m_PreferPlayerOverPet = 0.5f;
	/// <summary>
	/// These weights are copied into m_AIChoiceWeights in Start, so changing them afterwards does
	/// not change the choices. The two player/pet weights go only into the mob array, and the two
	/// ToPlayer weights go only into the pet array.
	/// </summary>
	public float m_PreferPetOverPlayer = 0.5f;
	public float m_PreferHighHealth = 0.5f;
	public float m_PreferLowHealth = 0.5f;
	public float m_PreferHelpAlly = 0.5f;
	public float m_PreferAttackNearest = 1f;
	public float m_PreferAttackNearestToPlayer = 0.5f;
	public float m_PreferAttackFurthest = 0.5f;
	public float m_PreferAttackFurthestToPlayer = 0.5f;
	public float m_PreferOwnTarget = 0.5f;

	/// <summary>
	/// Checked by DropTargetCheck against the point one unit above this transform.
	/// </summary>
	public float m_DistanceBeforeTargetDrop = 5.0f;
	
	//020714 - Added in so that we can keep track of hp thresholds
	public float m_HPRangePercentage = 0.2f;
	
	// some random chance to look for enemies behind cone sight if they have not been detected for a while
	public float m_DelayBetweenBackChecks = 50f;

	//----------
	// Types
	//----------
	public enum MobChoices
	{
		/// <summary>
		/// Each value indexes m_AIChoiceWeights for mobs, so the order must match the array literal
		/// in Start. COUNT gives the array length.
		/// </summary>
		PlayerOverPet,
		PetOverPlayer,
		HighHealth,
		LowHealth,
		HelpAlly,
		AttackNearest,
		AttackFurthest,
		OwnTarget,
		COUNT
	};

	/// <summary>
	/// Index order for the non-mob weight array; it must match the array literal built in Start.
	/// </summary>
	public enum PetChoices
	{
		HighHealth,
		LowHealth,
		HelpAlly,
		AttackNearest,
		AttackNearestToPlayer,
		AttackFurthest,
		AttackFurthestToPlayer,
		OwnTarget,
		COUNT
	};

	/// <summary>
	/// Relative weights, not probabilities: a choice's chance is its weight divided by the total.
	/// </summary>
	protected float[] m_AIChoiceWeights;
	protected int m_Choice;
	/// <summary>
	/// Counts frames since the last detection pass; reset to 0 when it reaches m_DetectFrameSkip.
	/// </summary>
	int m_FrameNum;
	/// <summary>
	/// Detection result for the current target. NullCurrentEnemy clears it, and GetEnemyDetected
	/// and CurrentEnemyWithinSightRange read it.
	/// </summary>
	bool m_EnemyDetected;
	public Combatant m_CurrentEnemy;

	/// <summary>
	/// Once true it stays true, and it makes m_DetectionDistAfterSeen apply.
	/// </summary>
	protected bool m_TargetHasBeenDetected;
	
	
	/// <summary>
	/// Taken from this object or its children, while m_CurrentCombatant below comes from this
	/// object only; the type checks use this one.
	/// </summary>
	protected Combatant m_Combatant;

	/// <summary>
	/// True only when there is no PlayerCombatant here and the scene is a multiplayer scene of any
	/// type; it picks the weight layout and the selection path.
	/// </summary>
	protected bool m_IsMob;

	/// <summary>
	/// Countdown to the next chance of detecting a target that is outside the cone and the radii.
	/// </summary>
	protected float m_TimeSinceLastCheck;

	protected Transform m_Transform;

	//Archer combatant
	private Combatant m_CurrentCombatant;

	//--------------------------------
	// HP Thresholds
	//--------------------------------
	protected int m_MinHPThreshold;
	/// <summary>
	/// Set by FindHPRanges; a value of 0 makes FindOneOfHighestHealth and FindOneOfLowestHealth
	/// leave the target unchanged.
	/// </summary>
	protected int m_MaxHPThreshold;

	/// <summary>
	/// When false, a detected target that is still active and outside a dead zone is kept without
	/// searching again.
	/// </summary>
	public bool m_RecheckIfOutOfRange = false;
	
	// 122014 - Multiplayer greencloak and red cloak speed improvement
	bool m_InMPScene = false;
	/// <summary>
	/// Raid scenes only; it controls the game-over stop, the host-only rule and the random player
	/// pick in Update.
	/// </summary>
	bool m_InMPScene1 = false;

	/// <summary>
	/// Read only for tower mobs, and sends FindEnemy to FindClosestEnemyPreferNPC.
	/// </summary>
	public bool m_bOverrideDetectionToPreferNPCs = false;

	void Start()
	{
		m_CurrentCombatant = GetComponent<Combatant> ();
		
		m_Transform = transform;

		m_FrameNum = 0;
		
		m_EnemyDetected = false;

		// 112014 - AI Detection Patrol Radius
		float detectionRange = m_DetectionRange * (1.0f / m_Transform.localScale.x);
		// Divides by this object's x scale so the scaled sphere keeps the set range: a range of 6
		// on an object scaled 2 gives a local scale of 3.
		m_TriggerSphere.ColliderSphere.transform.localScale = new Vector3(detectionRange, detectionRange, detectionRange);
		
		m_TargetHasBeenDetected = false;

		m_Combatant = gameObject.GetComponentInChildren<Combatant>();
		
		PlayerCombatant playerComb = gameObject.GetComponent<PlayerCombatant> ();
		
		// 102914 - Added in the condition of adding in a check for level 27
		if ( playerComb == null && Helper.InMultiplayerScene (Helper.MultiplayerSceneType.Any) )
		{
			// Outside multiplayer every combatant takes the non-mob path and uses the PetChoices
			// weights.
			m_IsMob = true;
		}
		else
		{
			m_IsMob = false;
		}
		
		if ( !m_IsMob )
		{
			float[] cChoiceWeights = new float[(int)PetChoices.COUNT]
			{
				m_PreferHighHealth,
				m_PreferLowHealth,
				m_PreferHelpAlly,
				m_PreferAttackNearest,
				m_PreferAttackNearestToPlayer,
				m_PreferAttackFurthest,
				m_PreferAttackFurthestToPlayer,
				m_PreferOwnTarget
			};
			m_AIChoiceWeights = cChoiceWeights;
		}
		else
		{
			float[] cChoiceWeights = new float[(int)MobChoices.COUNT]
			{
				m_PreferPlayerOverPet,
				m_PreferPetOverPlayer,
				m_PreferHighHealth,
				m_PreferLowHealth,
				m_PreferHelpAlly,
				m_PreferAttackNearest,
				m_PreferAttackFurthest,
				m_PreferOwnTarget
			};
			m_AIChoiceWeights = cChoiceWeights;
		}
		
		// Starts the countdown full, so no back check can happen until the whole delay has passed.
		m_TimeSinceLastCheck = m_DelayBetweenBackChecks;
		
		m_InMPScene = Helper.InMultiplayerScene (Helper.MultiplayerSceneType.Any);
		
		m_InMPScene1 = Helper.InMultiplayerScene (Helper.MultiplayerSceneType.Raid); 

		// The pet blocking check starts here on the first enable, because OnEnable runs before
		// m_IsMob is set; in multiplayer OnEnable starts it again on later enables.
		if ( !m_InMPScene || m_IsMob )
		{
			StartPetBlockingCheck();
		}
	}

	/// <summary>
	/// On the first enable this runs before Start, so m_IsMob is still false and m_Combatant and
	/// m_Transform are unset; StartPetBlockingCheck does nothing then, and DropTargetCheck waits on
	/// its m_Transform null check.
	/// </summary>
	void OnEnable()
	{
		m_InMPScene = Helper.InMultiplayerScene (Helper.MultiplayerSceneType.Any);
		m_InMPScene1 = Helper.InMultiplayerScene (Helper.MultiplayerSceneType.Raid);
		
		if ( m_InMPScene) 
		{
			// Each enable starts new coroutines, in addition to any that are still running.
			StartPetBlockingCheck();
			// 103014 - Added in a condition of whether it is level 28, so that the lower levels don't have the condition of dropping targets if they are out of sight
			if ( !(m_Combatant is TowerCombatant) && Helper.InMultiplayerScene (Helper.MultiplayerSceneType.PvP) )
			{
				StartCoroutine( DropTargetCheck() );
			}
		}
	}
	
	/// <summary>
	/// Starts the coroutine only for mobs; for other combatants the call does nothing.
	/// </summary>
	public void StartPetBlockingCheck()
	{
		if ( m_IsMob )
		{
			StartCoroutine(PetBlockingCheck());
		}
	}

	/// <summary>
	/// Runs every 1.5 seconds while the component is enabled, but acts only on the host. A target
	/// farther than m_DistanceBeforeTargetDrop from the point one unit above this transform is
	/// dropped, which also clears m_EnemyDetected.
	/// </summary>
	protected IEnumerator DropTargetCheck()
	{
		while ( enabled )
		{
			if ( MultiplayerPhotonManager.IsHost && m_Transform != null && m_CurrentEnemy != null ){
				Vector3 weaponPos = m_Transform.position + new Vector3(0,1,0);
				Vector3 enemyPos = m_CurrentEnemy.m_Transform.position;
				
				if ( ( enemyPos - weaponPos ).magnitude > m_DistanceBeforeTargetDrop )
				{
					NullCurrentEnemy();
				}
			}
			
			yield return new WaitForSeconds(1.5f);
		}
	}
	
	/// <summary>
	/// Compares squared distances between the two positions, with no height offset. The squared
	/// range is clamped to at least 1, so a range below 1 acts as 1. With range 6 the limit is 36;
	/// an enemy 7 units away gives 49, so false.
	/// </summary>
	public bool CurrentEnemyWithinSightRange()
	{
		if ( !m_EnemyDetected )
		{
			return false;
		}
		if ( m_CurrentEnemy == null)
		{
			return false;
		}
		if ( Vector3.SqrMagnitude(m_CurrentEnemy.gameObject.transform.position - this.gameObject.transform.position) > ( Mathf.Clamp( m_DetectionRange * m_DetectionRange, 1.0f, float.MaxValue ) ) )
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Every half second, if the target is a player, looks for that player's pet standing between
	/// this mob and the player and teleports it away. Networked players are skipped in multiplayer,
	/// so only the local player's pet is moved.
	/// </summary>
	protected IEnumerator PetBlockingCheck()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			
			if ( m_CurrentEnemy != null && m_CurrentEnemy is PlayerCombatant )
			{
				PlayerCombatant currentPlayer = m_CurrentEnemy as PlayerCombatant;
				
				bool check = true;
				
				if ( m_InMPScene && currentPlayer.IsNetworkedPlayer )
				{
					check = false;
				}
				
				if ( check )
				{
					float distToEnemy	= Vector3.Distance(m_CurrentEnemy.m_Transform.position, m_Transform.position);
					// Worked case: melee range 3 gives 2.5, so the check runs between 2.3 and 8
					// units, with the sphere centre 2.5 units toward the enemy and a radius of 1.
					float meleeRange	= m_Combatant.m_MeleeAttackRange - 0.5f;
					
					if (distToEnemy > meleeRange - 0.2f && distToEnemy < 8.0f)
					{
						Vector3 enemyToMeDir = (m_CurrentEnemy.m_Transform.position - m_Transform.position).normalized;
						// Only colliders on layer 12 are found by the overlap test.
						LayerMask combatantLayer = (1 << 12);

						Collider[] petsBlockingVision = Physics.OverlapSphere(m_Transform.position + Vector3.up*0.2f + enemyToMeDir*meleeRange, (meleeRange - 0.5f)*0.5f, combatantLayer);
						for (int i = 0; i < petsBlockingVision.Length; ++i)
						{
							PetCombatant petCombatant = petsBlockingVision[i].transform.GetComponent<PetCombatant>();
							// Only the current target's own pet is moved; other combatants in the
							// sphere are ignored.
							if (petCombatant != null && petCombatant.m_PetManager.m_PetOwner == currentPlayer)
							{
								Skill_2.ShowPetQuickTeleportEffect(petCombatant.m_Transform, false);
								
								// In multiplayer the move is bracketed by two notices, RIGHT
								// before it and COUNT after it, with a teleport effect shown on
								// each side.
								if (m_InMPScene)
								{
									MultiplayerPhotonManager.Instance.OnPetTeleport(PetRespawnLocations.RIGHT);
								}
									
								petCombatant.m_PetManager.MovePetToValidRespawnPosition(4.0f);
								
								if (m_InMPScene)
								{
									MultiplayerPhotonManager.Instance.OnPetTeleport(PetRespawnLocations.COUNT);
								}
								
								Skill_2.ShowPetQuickTeleportEffect(petCombatant.m_Transform, true);
							}
						}
					}
				}
			}
		}
	}
	
	//----------------------------------------
	// Updates per frame 
	//----------------------------------------
	
	public bool IsTowerArcher()
	{
		// True only for non-mob towers; Update clears their target on each detection pass so they
		// choose again.
		return !m_IsMob && ( m_Combatant is TowerCombatant );
	}

	/// <summary>
	/// The early returns come before the frame counter, so frames spent in them do not count toward
	/// m_DetectFrameSkip.
	/// </summary>
	void Update()
	{
		// 123014 - Fix to game over
		if ( m_InMPScene1 && MultiplayerRoomManager.Instance != null && MultiplayerRoomManager.Instance.m_GameOver )
		{
			return;
		}

		// 102714 - Hack to force the client to not check when not in the host
		if ( !( m_Combatant is PetCombatant ) && m_InMPScene1 && !MultiplayerPhotonManager.IsHost )
		{
			return;
		}

		// 121614 - If the archer is moving, don't start doing archer detection yet
		if ( m_CurrentCombatant.m_ArcherMoving )
		{
			// Reads the component on this object itself, not the one found in children.
			return;
		}
		
		m_FrameNum++;
		if (m_FrameNum == m_DetectFrameSkip)
		{
			m_FrameNum = 0;
			
			// 091814 - Improved performance on archer AI checks
			if ( m_Combatant is GreencloakCombatant || m_Combatant is RedcloakCombatant || IsTowerArcher() )
			{
				// Because NullCurrentEnemy also clears m_EnemyDetected, the keep-target check just
				// below never holds for these archers, and they choose a new target on every pass.
				NullCurrentEnemy();
			}
			
			// 091514 - If host already has story on target, don't refind a new target
			if ( m_EnemyDetected )
			{
				// A detected target is kept only while it is active in the hierarchy and outside a
				// dead zone.
				if ( m_CurrentEnemy != null && m_CurrentEnemy.m_GameObject.activeInHierarchy && !m_CurrentEnemy.m_InDeadZone )
				{
					if ( !m_RecheckIfOutOfRange )
					{
						return;
					}
				}
			}
			
			// In raid scenes, hostile combatants other than pets and cloaks ignore the trigger
			// sphere and choose from the networked player list.
			if (m_InMPScene1 && m_TriggerSphere.m_AIAllegiance == Allegiance.ENEMIES && !(m_Combatant is PetCombatant) && !(m_Combatant is GreencloakCombatant) && !(m_Combatant is RedcloakCombatant) )
			{
				// Works on a copy, so removing entries does not change the manager's list.
				List<PlayerCombatant> targetTeam = new List<PlayerCombatant>(MultiplayerPhotonManager.Instance.m_PlayerCombatants);
				
				// 121014 - Does not work when there are zero enemies, and the list throws null
				if ( targetTeam.Count > 0 )
				{
					for(int i = 0; i < targetTeam.Count;i++)
					{
						// 121014 - Added in a dead zone condition
						if( targetTeam[i] == null || targetTeam[i].IsDead() || targetTeam[i].m_InDeadZone )
						{
							targetTeam.RemoveAt(i);
							// Steps back after RemoveAt so the entry that moved into slot i is
							// checked too.
							i--;
						}
					}
					
					if ( targetTeam.Count > 0 )
					{
						PlayerCombatant attackTarget = targetTeam[Random.Range(0, targetTeam.Count)];
						// Only the target is set here; m_EnemyDetected keeps whatever value it
						// had.
						m_CurrentEnemy = attackTarget;

						// Tells the AIManager on this object about the new target.
						GetComponent<AIManager>().OnLastAttackedByChanged(attackTarget);
					}
					else
					{
						NullCurrentEnemy();
						m_EnemyDetected = false;
						return;
					}
				}
				else
				{
					NullCurrentEnemy();
					m_EnemyDetected = false;
				}
				
			}
			else if (m_TriggerSphere.m_EnemyDetected)
			{
				// 020714 - Keep track of time since last check
				if ( m_TimeSinceLastCheck > 0.0f)
				{
					// Subtracted once per detection pass, not once per frame, so the countdown
					// moves more slowly than real time when frames are skipped.
					m_TimeSinceLastCheck -= scrTimeKeeper.Instance.f_deltaTime;
				}

				// 020914 - This refers to whether an enemy has actually been detected once (and whether it needs to start keeping track of time so that it can check in the back later
				if ( !m_TargetHasBeenDetected )
				{
					// Set before the distance test, so the after-seen radius already applies on
					// the first pass.
					m_TargetHasBeenDetected = true;
				}

				FindEnemy();
				
				if (m_CurrentEnemy == null || !m_CurrentEnemy.m_GameObject.activeInHierarchy || m_CurrentEnemy.m_InDeadZone)
				{
					// An invalid choice clears both the target and the detection flag and ends the
					// pass.
					m_EnemyDetected = false;
					NullCurrentEnemy();
					return;
				}
				
				// NEW: No friendly fire
				if (m_CurrentEnemy.m_Allegiance == m_Combatant.m_Allegiance)
				{
					// Dropping a target on the same side keeps this combatant from attacking its
					// allies.
					m_EnemyDetected = false;
					NullCurrentEnemy();
					return;
				}
				
				// The view checks start one unit above the feet; the radius tests below measure
				// from here.
				Vector3 weaponPos = m_Transform.position + new Vector3(0,1,0);
				// Get the position of our target
				Vector3 enemyPos = m_CurrentEnemy.m_Transform.position;
				// Get the direction from our target to us
				Vector3 dirToEnemy = enemyPos - weaponPos;
				
				// 020914 - If we are within certain detect radius ( in front, sides, back ) we will detect the enemy
				if ( dirToEnemy.magnitude <= m_CertainDetectRadius || (m_TargetHasBeenDetected && dirToEnemy.magnitude <= m_DetectionDistAfterSeen) )
				{
					// Inside the radius, detection needs neither the angle test nor the raycast.
					m_EnemyDetected = true;
				}
				else if (Vector3.Angle(dirToEnemy, m_Transform.forward) <= m_FieldOfViewRange || m_Combatant is TowerCombatant ) // Check angle between where we are facing and target
				{
					// Towers skip the angle test and go straight to the raycast.
					int cRaycastLayerMask = -1;
					
					// We don't need to see through the force fields, because there should be no way for us to see an
					// enemy through a force field (lore wise)
					cRaycastLayerMask ^= 1 << LayerMask.NameToLayer("MultiForceFields");
					
					RaycastHit rhit;
					
					bool check = Physics.Raycast(weaponPos, dirToEnemy, out rhit, m_DetectionRange, cRaycastLayerMask);
					// If the ray hits nothing within m_DetectionRange, m_EnemyDetected keeps its
					// earlier value.
					if ( check )
					{
						Combatant combat = rhit.transform.GetComponentInChildren<Combatant>();
						// Detected only when the first thing hit carries the target's Combatant;
						// anything else in the way blocks sight.
						if ( combat == CurrentEnemy )
						{
							m_EnemyDetected = true;
						}
						else
						{
							m_EnemyDetected = false;
						}
					}
				}
				// 020714 - Add in a percentage delay for backwards
				else if ( m_TimeSinceLastCheck <= 0.0f)
				{
					// Each back check succeeds with a chance of one in a hundred thousand.
					if( Random.value < 0.00001f )
					{
						m_EnemyDetected = true;
					}
					else
					{
						m_EnemyDetected = false;
					}

					// The countdown restarts whether or not the roll succeeded.
					m_TimeSinceLastCheck = m_DelayBetweenBackChecks;
				}
				else
				{
					m_EnemyDetected = false;
				}
				
				if ( ( CurrentEnemy == null ) )
				{
					m_EnemyDetected = false;
				}
			}
			else
			{
				// With nothing reported by the trigger sphere, the target is cleared.
				NullCurrentEnemy();
			}
		}
	}
	
	public virtual void FindEnemy()
	{
		// A new target is chosen only when the current one is missing, inactive, dead or no longer
		// in the trigger sphere's list; otherwise the target is kept.
		if ( CurrentEnemy == null || CurrentEnemy.gameObject.active == false || CurrentEnemy.IsDead() || !m_TriggerSphere.m_EnemiesDetected.Contains( CurrentEnemy ))
		{

			// Hack: Attempt to find cloak closest time in front of player in pet game, reset target if not detected by the trigger sphere
			if ( m_Combatant.gameObject.name == "Greencloak_Follower" && !m_TriggerSphere.m_EnemiesDetected.Contains( CurrentEnemy ) )
			{
				// Only for an object with this exact name; the target is cleared before the new
				// choice.
				CurrentEnemy = null;
			}

			// 091414 - If it's an archer, don't find a list of enemies, we will pick one at random and stick to it for the whole game
			if( m_Combatant is GreencloakCombatant || m_Combatant is RedcloakCombatant )
			{
				// Cloaks choose at random and send the choice over the network.
				GetRandomEnemy();
			}
			else
			{
				// Bosses
				if ( m_IsMob )
				{
					if  ( m_Combatant is TowerCombatant && m_bOverrideDetectionToPreferNPCs )
					{
							// Tower mobs with the override choose non-players first.
							FindClosestEnemyPreferNPC();
					}
					else
					{
						MakeChoiceForMob();
					}
				}
				// Pets
				else
				{
					if ( m_Combatant is TowerCombatant)
					{
						// Non-mob towers always take the nearest enemy; they are not
						// PetCombatants, so the weighted pet choice does not run for them.
						FindClosestEnemy();
					}

					if( m_Combatant is PetCombatant )
					{
						MakeChoiceForPet();
					}
				}
				
				if ( ( CurrentEnemy == null ) )
				{
					// 090314 - Added in this residual check in case a target cannot be found
					this.FindClosestEnemy();
				}
			}
		}
	}

	/// <summary>
	/// In multiplayer, or when there is only one active enemy, the roll is skipped and the nearest
	/// player is chosen.
	/// </summary>
	protected void MakeChoiceForMob()
	{
		// 122014 - Greencloak and Red Cloak Speed Improvement, If in multiplayer scene, always find closest player
		if ( m_InMPScene || EnemyManager.m_ActiveEnemiesCount == 1)
		{
			FindClosestPlayer();
			return;
		}

		float totalWeight = 0f;
		foreach (float weight in m_AIChoiceWeights)
			totalWeight += weight;
		
		// Weighted roll: subtract weights until r fits. With the pet defaults (total 4.5) and r =
		// 2.2, the first three entries take it to 0.7, and index 3 (1.0) wins.
		float r = Random.Range(0f, totalWeight);
		
		int i = -1;
		for (int j = 0; j < m_AIChoiceWeights.Length; ++j)
		{
			if (r <= m_AIChoiceWeights[j])
			{
				i = j;
				break;
			}
			r -= m_AIChoiceWeights[j];
		}
		if (i == -1)
		{
			// Fallback for a rounding leftover after the last subtraction, which picks the last
			// index. If all weights are zero, r is 0 and index 0 wins.
			i = m_AIChoiceWeights.Length - 1;
		}

		if ( m_Combatant.m_Archetype == SpawnArchetype.BOSS || m_Combatant.m_Archetype == SpawnArchetype.MINIBOSS ||  m_Combatant.m_Archetype == SpawnArchetype.VERY_HARD || m_Combatant.m_Archetype == SpawnArchetype.HARD )
		{
			// These archetypes always go for the nearest player, whatever the roll.
			FindClosestPlayer();
		}
		else
		{
			switch (i)
			{
			case (int)MobChoices.PlayerOverPet: 
			// HighHealth, LowHealth and HelpAlly have no case here, so they also go for the
			// nearest player.
			default:
				FindClosestPlayer();
				break;
				
			case (int)MobChoices.PetOverPlayer:
				// Takes the nearest detected enemy of any type, the same as AttackNearest.
				FindClosestEnemy();
				break;
				
			case (int)MobChoices.AttackNearest:
				FindClosestEnemy ();	
				break;
				
			case (int)MobChoices.AttackFurthest:
				FindFurthestEnemy();
				break;
				
			case (int)MobChoices.OwnTarget:
				// Keeps the current target unchanged.
				break;
			}
		}
	}
	
	/// <summary>
	/// The choice path of this method was made to reduce the complexity of the original UpdateMob method.  Once we change
	/// how things are done, this should change with it
	/// </summary>
	protected void MakeChoiceForPet()
	{
		// In multiplayer only the local player's own pet makes this choice; the roll is the same
		// weighted pick used for mobs.
		if ( !m_InMPScene || PlayerCombatant.m_Instance.m_PetManager.m_Combatant == m_Combatant )
		{
			float totalWeight = 0f;
			foreach (float weight in m_AIChoiceWeights)
				totalWeight += weight;
			
			float r = Random.Range(0f, totalWeight);
			
			int i = -1;
			for (int j = 0; j < m_AIChoiceWeights.Length; ++j)
			{
				if (r <= m_AIChoiceWeights[j])
				{
					i = j;
					break;
				}
				r -= m_AIChoiceWeights[j];
			}
			if (i == -1)
			{
				i = m_AIChoiceWeights.Length - 1;
			}
			
			switch (i)
			{
			case (int)PetChoices.HighHealth:
				// Thresholds must be worked out first, because the pick reads m_MinHPThreshold and
				// m_MaxHPThreshold.
				FindHPRanges(m_HPRangePercentage);
				FindOneOfHighestHealth();
				break;
				
			case (int)PetChoices.LowHealth:
				FindHPRanges(m_HPRangePercentage);
				FindOneOfLowestHealth();
				break;
				
			case (int)PetChoices.HelpAlly:
				Combatant ally = GetRandomAlly();
				if (ally != null)
				{
					// With no allies detected, the target is left unchanged.
					FindClosestToTarget(ally.m_Transform);
				}
				break;
				
			case (int)PetChoices.AttackNearest:
				FindClosestEnemy();	
				break;
				
			case (int)PetChoices.AttackNearestToPlayer:
				//121514 - Hack for greencloak, who acts using the pet game type when in multiplayer
				if ( m_Combatant is PetCombatant || m_Combatant.gameObject.name == "Greencloak_Follower" )
				{
					// Aims at the enemy nearest the pet's owner, found through the PetManager in
					// children.
					PetManager pet = GetComponentInChildren<PetManager>();
					FindClosestToTarget(pet.m_PetOwner.m_Transform);
				}
				break;
				
			case (int)PetChoices.AttackFurthest:
				FindFurthestEnemy();
				break;
				
			case (int)PetChoices.AttackFurthestToPlayer:
				//121514 - Hack for greencloak, who acts using the pet game type when in multiplayer
				if ( m_Combatant is PetCombatant || m_Combatant.gameObject.name == "Greencloak_Follower" )
				{
					PetManager pet = GetComponentInChildren<PetManager>();
					FindFurthestFromTarget(pet.m_PetOwner.m_Transform);
				}
				break;
				
			case (int)PetChoices.OwnTarget:
				break;
			}

			// Shares the result with the other clients, sending either the target's multiplayer ID
			// or a null-target notice.
			if ( m_InMPScene )
			{
				if ( m_CurrentEnemy != null )
				{
					MultiplayerPhotonManager.Instance.OnPetChangeTarget( m_CurrentEnemy.m_MultiplayerCombatantID );
				}
				else
				{
					MultiplayerPhotonManager.Instance.OnPetNullTarget( );
				}
			}
		}
	}

	public Combatant CurrentEnemy
	{
		get { return m_CurrentEnemy; }
		set { m_CurrentEnemy = value; }
	}
	
	// Find closest enemy
	public void FindClosestEnemy()
	{
		// Uses a strict less-than, so on equal distances the earlier entry in the list wins. If no
		// valid enemy is found, the target is cleared.
		int closestPosition = -1;
		float closestDist = float.PositiveInfinity;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			if (enemy != null && enemy.gameObject.active && !enemy.IsDead() )
			{
				float distToEnemy = Vector3.Distance(m_TriggerSphere.m_EnemiesDetected[i].m_Transform.position, m_Transform.position);
				if (distToEnemy < closestDist)
				{
					closestPosition = i;
					closestDist = distToEnemy;
				}
			}
		}
		
		if (closestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[closestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}



	/// <summary>
	/// Non-players are preferred; players are used only when no valid non-player is found. With an
	/// empty or missing list the current target is left unchanged, and a single entry is taken
	/// without checking whether it is alive or active.
	/// </summary>
	public void FindClosestEnemyPreferNPC()
	{
		if ( m_TriggerSphere == null )
		{
			return;
		}

		if ( m_TriggerSphere.m_EnemiesDetected == null )
		{
			return;
		}
		
		if ( m_TriggerSphere.m_EnemiesDetected.Count < 1 )
		{
			return;
		}
		
		if ( m_TriggerSphere.m_EnemiesDetected.Count == 1)
		{
			Debug.Log( "FindClosestEnemyPreferNPC() : Found only one target" );
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[0];
			return;
		}

		List<Combatant> playerEnemies = new List<Combatant>();
		List<Combatant> detectedEnemies = new List<Combatant>();

		for ( int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++ i )
		{
			if ( m_TriggerSphere.m_EnemiesDetected[i] is PlayerCombatant )
			{
				playerEnemies.Add( m_TriggerSphere.m_EnemiesDetected[i] );
			}
			else
			{
				detectedEnemies.Add( m_TriggerSphere.m_EnemiesDetected[i] );
			}
		}

		Combatant currentClosestTarget = null;
		float closestDist = float.PositiveInfinity;

		if ( detectedEnemies.Count > 0 )
		{
			for (int i = 0; i < detectedEnemies.Count; ++i)
			{
				Combatant enemy = detectedEnemies[i];

				if ( enemy == null )
					continue;

				if ( enemy.gameObject.activeSelf != true )
					continue;

				if ( enemy.IsDead() )
					continue;

				float distToEnemySqr = Vector3.SqrMagnitude( enemy.m_Transform.position - m_Transform.position );

				// Squared distances below 1 are square-rooted. The order stays the same, since
				// 0.25 becomes 0.5, still below any squared distance of 1 or more.
				if ( distToEnemySqr < 1f )
				{
					distToEnemySqr = Mathf.Sqrt( distToEnemySqr );
				}

				if ( distToEnemySqr >= closestDist )
					continue;

				currentClosestTarget = enemy;
				closestDist = distToEnemySqr;
			}
		}
		
		if ( currentClosestTarget != null )
		{
			m_CurrentEnemy = currentClosestTarget;
			return;
		}
		
		// Reached only when no non-player was chosen, so closestDist is still infinity here.
		if ( playerEnemies.Count > 0 )
		{

			for (int i = 0; i < playerEnemies.Count; ++i)
			{
				Combatant enemy = playerEnemies[i];
				
				if ( enemy == null )
					continue;
				
				if ( enemy.gameObject.activeSelf != true )
					continue;
				
				if ( enemy.IsDead() )
					continue;
				
				float distToEnemySqr = Vector3.SqrMagnitude( enemy.m_Transform.position - m_Transform.position );

				if ( distToEnemySqr < 1f )
				{
					distToEnemySqr = Mathf.Sqrt( distToEnemySqr );
				}
				
				if ( distToEnemySqr >= closestDist )
					continue;
				
				currentClosestTarget = enemy;
				closestDist = distToEnemySqr;
			}
			
			if ( currentClosestTarget != null )
			{
				m_CurrentEnemy = currentClosestTarget;
				return;
			}
		}
		
		NullCurrentEnemy();
	}
	
	// Find furthest enemy
	public void FindFurthestEnemy()
	{
		int furthestPosition = -1;
		// Starts at -1 so that any distance, even 0, beats it.
		float furthestDist = -1;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			if (enemy != null && enemy.gameObject.active && !enemy.IsDead())
			{
				float distToEnemy = Vector3.Distance(m_TriggerSphere.m_EnemiesDetected[i].m_Transform.position, m_Transform.position);
				if (distToEnemy > furthestDist)
				{
					furthestPosition = i;
					furthestDist = distToEnemy;
				}
			}
		}
		
		if (furthestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[furthestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}
	
	// Work out the low and high health thresholds of the detected enemies
	protected void FindHPRanges( float a_HPPercentage )	// 020714 - Added in this 
	{
		// Minimum health counts only values above zero; maximum counts every entry.
		float minHealth = float.PositiveInfinity;
		float maxHealth = -1f;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			float currentHealth = enemy.CurrentHealth;
			
			if (currentHealth > maxHealth)
			{
				maxHealth = currentHealth;
			}
			if (currentHealth < minHealth && currentHealth > 0)
			{
				minHealth = currentHealth;
			}
		}

		// 020714
		if ( minHealth == float.PositiveInfinity || maxHealth == -1.0f )
		{
			m_MinHPThreshold = 0;
			m_MaxHPThreshold = 0;
		}
		else
		{
			// Pulls each end inward by the percentage of the spread. With health 100, 40 and 0 at
			// 0.2, min is 40 and max is 100, giving thresholds 52 and 88. With one enemy at 50,
			// both are 50.
			m_MinHPThreshold = Mathf.RoundToInt( minHealth + (maxHealth - minHealth) * a_HPPercentage );
			m_MaxHPThreshold = Mathf.RoundToInt( maxHealth - (maxHealth - minHealth) * a_HPPercentage );
		}
	}

	// Find the enemy with the highest health, each one considered with the chance a_Chance
	public void FindHighestHealth(float a_Chance)
	{
		// Each enemy enters only when its own roll is below a_Chance. Despite its name, minHealth
		// holds the highest health found so far.
		int highestPosition = -1;
		float minHealth = -1f;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			float currentHealth = enemy.CurrentHealth;
			if (enemy.gameObject.active && currentHealth > minHealth && Random.value < a_Chance)
			{
				highestPosition = i;
				minHealth = currentHealth;
			}
		}
		
		if (highestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[highestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}
	
	// Find the enemy with the lowest health, each one considered with the chance a_Chance
	public void FindLowestHealth(float a_Chance)
	{		
		// Skips dead enemies and those at zero health; each enemy also needs its own roll below
		// a_Chance.
		int lowestPosition = -1;
		float minHealth = float.PositiveInfinity;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			float currentHealth = enemy.CurrentHealth;
			if (enemy.gameObject.active && !enemy.IsDead() && currentHealth < minHealth && currentHealth > 0 && Random.value < a_Chance)
			{
				lowestPosition = i;
				minHealth = currentHealth;
			}
		}
		
		if (lowestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[lowestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}

	// Pick a random enemy above the high health threshold
	public void FindOneOfHighestHealth()
	{
		// Takes health strictly above the threshold. With no match the target is cleared; a
		// threshold of 0 changes nothing.
		if ( m_MaxHPThreshold != 0 )
		{
			List<int> choicesOverProper = new List<int>();

			for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
			{
				Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
				float currentHealth = enemy.CurrentHealth;

				if ( currentHealth > m_MaxHPThreshold)
				{
					choicesOverProper.Add(i);
				}
			}
			
			if ( choicesOverProper.Count == 0)
			{
				NullCurrentEnemy();
			}
			else
			{
				int randomNum = Random.Range(0, choicesOverProper.Count);
				m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[ choicesOverProper[randomNum] ];
			}
		}
	}
	
	// Pick a random enemy below the low health threshold
	public void FindOneOfLowestHealth()
	{
		// Takes active, living enemies strictly below the threshold, and picks one of them at
		// random.
		if ( m_MinHPThreshold != 0 )
		{
			List<int> choicesUnderProper = new List<int>();
			
			for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
			{
				Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
				
				float currentHealth = enemy.CurrentHealth;
				
				if (enemy.gameObject.active && !enemy.IsDead() && currentHealth < m_MinHPThreshold)
				{
					choicesUnderProper.Add(i);
				}
			}
			
			if ( choicesUnderProper.Count == 0)
			{
				NullCurrentEnemy();
			}
			else
			{
				int randomNum = Random.Range(0, choicesUnderProper.Count);
				m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[ choicesUnderProper[randomNum] ];
			}
		}
	}

	// Find closest player
	public void FindClosestPlayer()
	{		
		// Only living PlayerCombatants outside a dead zone count; otherwise the target is cleared.
		int closestPosition = -1;
		float closestDist = float.PositiveInfinity;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			if (enemy != null && !enemy.IsDead() && !enemy.m_InDeadZone && enemy is PlayerCombatant)
			{
				float distToEnemy = Vector3.Distance(enemy.m_Transform.position, m_Transform.position);
				if (distToEnemy < closestDist)
				{
					closestPosition = i;
					closestDist = distToEnemy;
				}
			}
		}
		
		if (closestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[closestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}
	
	/// <summary>
	/// Clears the detection flag as well, which many branches rely on to force a new search.
	/// </summary>
	public void NullCurrentEnemy()
	{
		m_CurrentEnemy = null;
		m_EnemyDetected = false;
	}
	
	// Find closest pet
	public void FindClosestPet()
	{		
		// Considers only living PetCombatants.
		int closestPosition = -1;
		float closestDist = float.PositiveInfinity;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			Combatant enemy = m_TriggerSphere.m_EnemiesDetected[i];
			if (!enemy.IsDead() && enemy is PetCombatant)
			{
				float distToEnemy = Vector3.Distance(enemy.m_Transform.position, m_Transform.position);
				if (distToEnemy < closestDist)
				{
					closestPosition = i;
					closestDist = distToEnemy;
				}
			}
		}
		
		if (closestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[closestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}

	// Find closest enemy to the Combatant that passed into a_Target
	public void FindClosestToTarget(Transform a_Target)
	{
		// A null target leaves the current enemy unchanged.
		if (a_Target != null)
		{
			int cClosestPosition = -1;
			float cClosestDist = float.PositiveInfinity;
			
			for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
			{
				if (!m_TriggerSphere.m_EnemiesDetected[i].IsDead() && m_TriggerSphere.m_EnemiesDetected[i].m_Transform != null)
				{
					float cDistToEnemy = Vector3.Distance(m_TriggerSphere.m_EnemiesDetected[i].m_Transform.position, a_Target.position);
					if (cDistToEnemy < cClosestDist)
					{
						cClosestPosition = i;
						cClosestDist = cDistToEnemy;
					}
				}
			}

			if (cClosestPosition != -1)
			{
				m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[cClosestPosition];
			}
			else
			{
				NullCurrentEnemy();
			}
		}
	}

	// Find furthest enemy from the Combatant that passed into a_Target
	public void FindFurthestFromTarget(Transform a_Target)
	{		
		int cFurthestPosition = -1;
		float cFurthestDist = -1f;
		
		for (int i = 0; i < m_TriggerSphere.m_EnemiesDetected.Count; ++i)
		{
			if (!m_TriggerSphere.m_EnemiesDetected[i].IsDead())
			{
				// Any exception for an entry is swallowed and the entry is skipped. A null
				// a_Target makes every entry throw, so the target is cleared.
				try
				{
					float cDistToEnemy = Vector3.Distance(m_TriggerSphere.m_EnemiesDetected[i].m_Transform.position, a_Target.position);
					if (cDistToEnemy > cFurthestDist)
					{
						cFurthestPosition = i;
						cFurthestDist = cDistToEnemy;
					}
				}
				catch{}
			}
		}
		
		if (cFurthestPosition != -1)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[cFurthestPosition];
		}
		else
		{
			NullCurrentEnemy();
		}
	}

	public Combatant GetRandomAlly()
	{
		int numAllies = m_TriggerSphere.m_AlliesDetected.Count;
		
		if (numAllies > 0)
		{
			// Random.Range with int bounds excludes the maximum, so the index stays in range.
			return m_TriggerSphere.m_AlliesDetected[Random.Range(0, numAllies)];
		}
		
		return null;
	}

	//091514
	public void GetRandomEnemy()
	{
		// Picks any listed enemy without checking its state, then sends the new target, or the
		// null-target notice, under m_ArcherID.
		int numEnemies = m_TriggerSphere.m_EnemiesDetected.Count;
		
		if (numEnemies > 0)
		{
			m_CurrentEnemy = m_TriggerSphere.m_EnemiesDetected[Random.Range(0, numEnemies)];
			
			MultiplayerPhotonManager.Instance.OnArcherChangeTarget ( m_CurrentCombatant.m_ArcherID, m_CurrentEnemy.m_MultiplayerCombatantID );
		}
		else
		{
			NullCurrentEnemy();
			
			MultiplayerPhotonManager.Instance.OnArcherNullTarget ( m_CurrentCombatant.m_ArcherID );
		}
	}

	public bool GetEnemyDetected()
	{
		return m_EnemyDetected;
	}

	/// <summary>
	/// Lets other code set the detection flag directly; the next detection pass in Update may
	/// change it again.
	/// </summary>
	public void SetEnemyDetected( bool a_Detected)
	{
		m_EnemyDetected = a_Detected;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		// Draws the detection range along the facing direction, without the one-unit height offset
		// used for the checks.
		Gizmos.DrawRay(transform.position, transform.forward * m_DetectionRange);
	}
}
