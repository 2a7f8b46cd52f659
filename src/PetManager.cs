using UnityEngine;
using System.Collections;

/// <summary>
/// Companion AI that follows its owner, fights near it, teleports back when both its position and
/// the owner's last tile entry point are off camera, and is dismissed or summoned with smoke
/// effects.
/// </summary>
public class PetManager : AIManager
{
	#region ATTRIBUTES

	// This collider can be resized to increased hit detection for the BC on the tablet on multiplayer
	public CapsuleCollider m_CapsuleCollider = null;

	// The size of the capsule collider radius in multiplayer mode
	public float m_ColliderRadiusForMultiplayer;

	// The size of the capsule collider height in multiplayer mode
	public float m_ColliderHeightForMultiplayer;

    // Static instance of this PetManager so it can be referenced from anywhere else in the game
    public static PetManager m_Instance;

    // Reference to the owner of this pet
    public PlayerCombatant m_PetOwner;

    public float m_MinDistToPlayer = 2;
    //Closest the pet can get to the player

    public float m_NoCombatPlayerRange = 4;
    //Maximum distance away that the pet should be when the player is not in combat
    public float m_CombatPlayerRange = 6;
    //Maximum distance away that the pet should be when the player is in combat

    public PetCombatant m_PetCombatant;

    // The targeting priority of this pet (i.e. how it determines what to target)
    public PetTargetingPriority m_TargetingPriority;

    //True if we should do melee attack even before player is agroed
    public bool m_FightBeforeOwnerIsInCombat = false;


	/// <summary>
	/// Y height captured on each EnableAI call.
	/// </summary>
	public float m_InitialYValue;
    /// <summary>
    /// Compared against the pet's own tile in Update; OnPlayerEnteredTile overwrites it with the
    /// owner's tile.
    /// </summary>
    private int m_CurrPlayerTile = 0;

    //Camera use to check if pet is visible
    public Camera m_VisionCamera;

    /// <summary>
    /// Starts at the pet's spawn point so Update has a valid teleport destination before any tile
    /// event arrives.
    /// </summary>
    private Vector3 m_PlayerEnteredPosition;

    //Reference to tile manager
    private TileManager_2 m_TileManager;

    //Reference to room manager
    private Room_Rasterise_Manager m_RoomManager;

    /// <summary>
    /// Not read or written in this class.
    /// </summary>
    protected int m_Counter;
    
    /// <summary>
    /// Similar to the melee behaviour's current target
    /// </summary>
    public Combatant CurrentTarget
    {
        get {return m_Detection.CurrentEnemy;}
    }

    #endregion
    #region INITIALISATION

    /// <summary>
    /// When set in a vertical splitscreen arena, OnLoadingFinished skips the initial summon.
    /// </summary>
    public bool m_IsGreencloak = false;

    /// <summary>
    /// Owner lookup must run before the networked check, because m_PetOwner is dereferenced there
    /// and throws if no tagged Player was found.
    /// </summary>
    protected override void Start()
    {
        base.Start();

		// Multiplayer enlarges the capsule so hits register more easily; single player keeps the
		// prefab sizes.
		if(Helper.InMultiplayerScene ())
		{
			if(m_CapsuleCollider != null)
			{
				m_CapsuleCollider.height = m_ColliderHeightForMultiplayer;
				m_CapsuleCollider.radius = m_ColliderRadiusForMultiplayer;
			}
		}

        // Find owner
        if (m_PetOwner == null)
        {
            m_PetOwner = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<PlayerCombatant>();
        }

        // Only a locally controlled owner's pet becomes the static instance, so networked pets
        // never overwrite it.
        if (!m_PetOwner.IsNetworkedPlayer)
        {
            m_Instance = this;
        }

        m_State = NPCState.Loading;

        // Combat leash is tied to detection range, overriding any inspector value; EnableAI
        // reapplies it.
        m_CombatPlayerRange = m_Detection.m_DetectionRange;

        //Setup camera
        m_VisionCamera = Camera.main;

        //Find reference to tilemanager
        if (m_TileManager == null)
        {
            m_TileManager = FindObjectOfType(typeof(TileManager_2)) as TileManager_2;
        }

        //Find reference to room manager
        if (m_RoomManager == null)
        {
            m_RoomManager = FindObjectOfType(typeof(Room_Rasterise_Manager)) as Room_Rasterise_Manager;
        }

        //Get event when the player enter a new tile
        TileManager_2.EnteredTile += OnPlayerEnteredTile;
        // Both tile systems are subscribed because a scene may use either; OnDestroy must
        // unsubscribe both to avoid calls on a destroyed pet.
        Room_Rasterise_Manager.TileEntered += OnPlayerEnteredTile;

        ButtonInputManager.PetTogglePressed += OnPetToggle;

        m_PlayerEnteredPosition = transform.position;

        // Never true here, since m_PetOwner was already dereferenced above and would have thrown
        // if null.
        if(Helper.InMultiplayerScene (ARENA_TYPE.VSPLITSCREEN) && m_PetOwner == null)
		{
			m_PetOwner = PlayerCombatant.m_Instance;
		}

        m_PetCombatant = gameObject.GetComponent<PetCombatant>();

        // Summoning is deferred until the loading screen hides, so the arrival effect and
        // placement happen when visible.
        if (LoadingScreen.IsLoadingScreenActive)
        {
            LoadingScreen.OnLoadingScreenHidden += OnLoadingFinished;
        }
        else
        {
            OnLoadingFinished();
        }
    }

    protected void OnLoadingFinished()
    {
        // Unsubscribes first so the one-shot handler does not fire again on a later loading
        // screen.
        LoadingScreen.OnLoadingScreenHidden -= OnLoadingFinished;
        // The tutorial does not auto-summon the pet.
        if (JALVIBEXApplication.loadedLevelName != "scTutorial")
        {
            if ((Helper.InMultiplayerScene(ARENA_TYPE.VSPLITSCREEN)) && m_IsGreencloak == true)
            {
                return;
            }

            // Cleared first because PetSkillReady does nothing while the flag is true, and it
            // defaults to true.
            m_isPetRezzed = false;
            PetSkillReady();
        }
    }

    protected void OnDestroy()
    {
        TileManager_2.EnteredTile -= OnPlayerEnteredTile;
        Room_Rasterise_Manager.TileEntered -= OnPlayerEnteredTile;
        ButtonInputManager.PetTogglePressed -= OnPetToggle;

        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    public override void EnableAI()
    {
        m_Enabled = true;

        // Forces navigation to be treated as pending until the next request completes.
        m_NavRequestCompleted = false;

        m_State = NPCState.Loading;

        m_CombatPlayerRange = m_Detection.m_DetectionRange;

        m_InitialYValue = transform.position.y;

        //Play the bob animation
        m_AnimationManager.PlayThankYouAnimation();

        if(m_SelectionRing != null)
        {
            m_SelectionRing.SetActive(true);
        }
    }

	public override void DisableAI()
	{
		m_Enabled = false;

	    DisableAllBehaviours();
	}

    /// <summary>
    /// Disable then enable resets state to Loading and stops all behaviours.
    /// </summary>
    public void ResetAI()
    {
        DisableAI();
        EnableAI();
    }

    /// <summary>
    /// Returns the distance from the pet to its owner
    /// </summary>
    /// <returns></returns>
    public float DistToPlayer ()
    {
        return Vector3.Distance(transform.position, m_PetOwner.transform.position);
    }

    #endregion
	#region UPDATE BEHAVIOUR

    /// <summary>
    /// Teleport rule: the pet's tile differs from the owner's last tile and neither the owner's
    /// entry point nor the pet is on camera, so the jump is never seen.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_Enabled)
        {
            // -1 means no tile manager was found; the teleport check is then skipped.
            int tile = -1;
            if (m_TileManager != null)
            {
                tile = m_TileManager.WorldSpaceToTileIndex(transform.position);
            }
            else if (m_RoomManager != null)
            {
                tile = m_RoomManager.PosToTileIndex(transform.position);
            }

            //If player is on a new tile
            //And the old position is not in visible range from the camera
            //And the current position is not visible as well
            if (tile >= 0 && tile != m_CurrPlayerTile 
                && !m_VisionCamera.CanSeePoint(m_PlayerEnteredPosition) 
                && !m_VisionCamera.CanSeePoint(transform.position))
            {
                //Teleport pet to the player's position
                transform.position = new Vector3(m_PlayerEnteredPosition.x, transform.position.y,m_PlayerEnteredPosition.z);
                // Velocity and the active path are cleared so the pet does not keep moving toward
                // the old spot.
                m_PetCombatant.m_RigidBody.velocity = Vector3.zero;

                //Cancel current navigation
                m_PetCombatant.m_NavAgent.CancelActiveRequest(true);
            }
        }
    }
    #endregion
    #region BEHAVIOURS
    /// <summary>
    /// Flee re-targets and restarts only on state change, so repeated calls do not reset the path
    /// every frame.
    /// </summary>
    protected override void DoFlee()
    {
        if (m_State != NPCState.Fleeing)
        {
            FleeingBehaviour flee = GetBehaviour<FleeingBehaviour>();

            if (flee != null)
            {
                flee.m_Target = m_Detection.CurrentEnemy.transform;

                DisableOtherBehaviours<FleeingBehaviour>();
                // StopAI before UpdateAI restarts the behaviour even if it was already running.
                flee.StopAI();
                flee.UpdateAI();

                m_State = NPCState.Fleeing;
            }
        }
    }

    protected void DoFleeFromPlayer()
    {
        if (m_State != NPCState.MoveAway)
        {
            FleeingBehaviour flee = GetBehaviour<FleeingBehaviour>();

            if (flee != null)
            {
                flee.m_Target = m_PetOwner.transform;

                DisableOtherBehaviours<FleeingBehaviour>();
                flee.StopAI();
                flee.UpdateAI();

                m_State = NPCState.MoveAway;
            }
        }
    }

	/// <summary>
	/// On the first call the target is only assigned; following starts on a later call once Target
	/// is set.
	/// </summary>
	protected void DoFollow()
    {
        if (m_State != NPCState.Following)
        {
            FollowBehaviour followBehaviour = GetBehaviour<FollowBehaviour> ();
            if (followBehaviour != null)
            {
                if (followBehaviour.Target == null)
                {
                    if (m_PetOwner != null)
                    {
                        followBehaviour.Target = m_PetOwner.transform;

                    }
                }
                else
                {
                    DisableOtherBehaviours<FollowBehaviour> ();
                    followBehaviour.UpdateAI ();
                    m_State = NPCState.Following;
                }

            }
        }
    }

	/// <summary>
	/// The target is set before enabling so the behaviour starts on the current enemy.
	/// </summary>
	protected void DoAttack()
    {
        if (m_State != NPCState.Attacking)
        {
            MeleeAtkBehaviour attackBehaviour = GetBehaviour<MeleeAtkBehaviour> ();
            if (attackBehaviour != null)
            {
                attackBehaviour.m_Target = m_Detection.CurrentEnemy;
                DisableOtherBehaviours<MeleeAtkBehaviour> ();
                attackBehaviour.UpdateAI ();
                m_State = NPCState.Attacking;
            }
        }
    }
    #endregion

	#region EVENTS

    /// <summary>
    /// This override allows the pet to keep playing the "skin-fading" animation instead of linking to AIManager's death animation
    /// </summary>
    /// <param name="combatant"></param>
    protected override void OnCombatantDeath(Combatant combatant)
    {
        // Death flags are set for every combatant death, including the pet's own.
        m_IsDead = true;
        m_DeathTimeRemaining = m_DeathDuration;

        //switch the shader
        SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
        if (mesh != null)
        {
            // Switches to a transparent shader so the skin can fade out.
            mesh.material.shader = Shader.Find("Transparent/VertexLit with Z");
        }

        // When the dying combatant is the pet itself, the remaining teardown is skipped so the
        // fade animation keeps playing.
        if (!(combatant is PetCombatant))
        {
            ShowOrHideHealthBars();

            DisableAllBehaviours();

            if (m_SelectionRing != null)
            {
                m_SelectionRing.SetActive(false);
            }

            DisableAI();

           if(gameObject.activeInHierarchy == true && m_AnimationManager != null && string.IsNullOrEmpty(m_AnimationManager.m_ThankYouAnimation) == false)
            {
                //Pet animation is longer
                if(m_AnimationManager != null)
                {
                    // Slows the thank-you animation to 80% speed for the pet's longer death
                    // sequence.
                    m_AnimationManager.m_ThankYouSpeedModifier = 0.8f;
                }

                StartCoroutine(DelayedDeath());
            }
        }
    }

    protected void OnPlayerEnteredTile(int a_PlayerTile, Vector3 a_PlayerPos)
    {
        //Save the new player tile info
        m_CurrPlayerTile = a_PlayerTile;

        //Save the new player position
        m_PlayerEnteredPosition = a_PlayerPos;
    }

    /// <summary>
    /// Toggles on active state: active pets are dismissed, inactive living pets are summoned.
    /// </summary>
    protected void OnPetToggle()
    {
        //Turn off pet
        if (gameObject.activeInHierarchy)
        {
            DisableAI();
            m_PetCombatant.ExorcisePet();

            // Smoke only while this component is enabled.
            if (enabled)
            {
                // Show a little flick of smoke before it poofs
                Destroy(Instantiate(ScriptReferenceConnector.Instance.m_PetDepartEffect, m_Transform.position, Quaternion.identity), 3);
            }
        }
        else if (!m_PetCombatant.IsDead())
        {
            //Turn on pet
            EnableAI();
            m_PetCombatant.SummonPet();
        }
    }

    /// <summary>
    /// Dismisses the pet and clears the rezzed flag so PetSkillReady can summon it again.
    /// </summary>
    public void PetSkillTriggered (bool a_ShowEffect = true)
    {
        if (m_PetCombatant == null)
        {
            m_PetCombatant = this.gameObject.GetComponent<PetCombatant>();
        }

        DisableAI();
        m_PetCombatant.ExorcisePet();

        if (enabled && a_ShowEffect)
        {
            // Show a little flick of smoke before it poofs
            Destroy(Instantiate(ScriptReferenceConnector.Instance.m_PetDepartEffect, m_Transform.position, Quaternion.identity), 3);
        }

         m_isPetRezzed = false;
    }
    /// <summary>
    /// Starts true so PetSkillReady is ignored until something clears the flag.
    /// </summary>
    private bool m_isPetRezzed = true;
    public void PetSkillReady()
    {
        // The guard keeps repeated calls from summoning twice.
        if (!m_isPetRezzed)
        {
            m_isPetRezzed = true;


            if (m_PetCombatant == null)
            {
                m_PetCombatant = this.gameObject.GetComponent<PetCombatant>();
            }


            EnableAI();
            m_PetCombatant.SummonPet();

            // Show a little flick of smoke before pet appears
            PetSummonEffect();
        }
    }

    public void PetPlayAnimation (string a_AnimationName, float a_Duration)
    {
        if (m_PetCombatant == null)
        {
            m_PetCombatant = this.gameObject.GetComponent<PetCombatant>();
        }

        m_PetCombatant.PlayAnimation(a_AnimationName, a_Duration);
    }

    public void SetPetIsRezzed (bool a_IsRezzed)
    {
        m_isPetRezzed = a_IsRezzed;
    }

    public void ShowTeleportEffect (bool a_ParentToTarget)
    {
        Skill_2.ShowPetQuickTeleportEffect(m_Transform, a_ParentToTarget);
    }

    // This function just makes sure you can reach the position you're in
    // It's mostly a hack to try to handle the collider adjustments made in the multiplayer scenes (where the player
    // needs larger collider for the BC on the BC-tablet may be missing it).
    public void MovePetToValidRespawnPosition(float a_MaxRadiusFromPlayer)
    {
        // Failures are logged rather than thrown so a summon still proceeds.
        try
        {
            // Starts at the owner; if none of the 15 samples pass, the pet stays on the owner's
            // position.
            m_Transform.position = m_PetOwner.m_Transform.position;

            Vector3 currPosition;

            // Raw physics layer bitmask used for the overlap test.
            int layerMask = 2547712;

            // Up to 15 random samples in a square of half-width a_MaxRadiusFromPlayer, taking the
            // first clear one.
            for(int i = 0; i < 15; i++)
            {
                currPosition = m_Transform.position + new Vector3(Random.Range(-a_MaxRadiusFromPlayer, a_MaxRadiusFromPlayer), 0f, Random.Range(-a_MaxRadiusFromPlayer, a_MaxRadiusFromPlayer));

				if(Helper.InMultiplayerScene (ARENA_TYPE.HSPLITSCREEN))
				{
					//This checks to make sure that the pet is not outside of the section's maximum Z position and is not too close to that wall.
					//The extra checks are to make sure that the Pet spawns a bit far away from the Player object...
					Transform minTransform = MultiplayerRoomManager.Instance.GetSectionMinimumZTransform(MultiplayerRoomManager.Instance.CurrentSectionNum);
					Transform maxTransform = MultiplayerRoomManager.Instance.GetSectionMaximumZTransform(MultiplayerRoomManager.Instance.CurrentSectionNum);

					// Keeps the sample 0.3 units inside the current section's Z bounds in
					// horizontal splitscreen.
					if(currPosition.z >= maxTransform.position.z)
					{
						currPosition.z = maxTransform.position.z - 0.3f;
					}
					
					if(currPosition.z <= minTransform.position.z)
					{
						currPosition.z = minTransform.position.z + 0.3f;
					}
				}

                // A sample passes only with no overlap in a 0.75 radius sphere 1.5 units up, an
                // unblocked path node and in bounds.
                if (!Physics.CheckSphere(currPosition + (Vector3.up * 1.5f), 0.75f, layerMask) &&
                        !m_PetOwner.m_NavAgent.PathTerrain.IsNodeBlocked(m_PetOwner.m_NavAgent.PathTerrain.GetPathNodeIndex(currPosition)) && m_PetOwner.m_NavAgent.PathTerrain.IsInBounds(currPosition))
                {
                    m_Transform.position = currPosition;
                    break;
                }
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError("Exception trying to move pet. e = [" + e + "].");
        }
    }

    public void PetSummonEffect()
    {
        if (m_PetOwner == null)
        {
            return;
        }

        // Teleport the pet to the player
        MovePetToValidRespawnPosition(2f);

        // Children are hidden while the arrival effect plays; DelayedPetAppear shows them after
        // 0.75 seconds.
        foreach(Transform child in m_Transform)
        {
            child.gameObject.SetActive(false);
        }

        // Show a little flick of smoke where the pet appears
        Destroy(Instantiate(ScriptReferenceConnector.Instance.m_PetArriveEffect, m_Transform.position, Quaternion.identity), 3);

        // Add a short 0.75f delay and reactivate the pet
        StartCoroutine(DelayedPetAppear (0.75f, m_Transform.position));
    }

    /// <summary>
    /// Also resets the recorded entry point, otherwise Update could teleport the pet back to a
    /// stale position.
    /// </summary>
    public void ReturnToPlayersSide ()
    {
        if (m_PetOwner != null)
        {
            m_Transform.position = m_PetOwner.m_Transform.position;

            // Make sure it doesn't reset its position just because its at the player's
            // last recorded position
            m_PlayerEnteredPosition = m_PetOwner.m_Transform.position;
        }
    }

    private IEnumerator DelayedPetAppear (float a_Delay, Vector3 a_Position)
    {
        yield return new WaitForSeconds(a_Delay);

        // Team games reactivate the whole object rather than just its children.
        if(MultiplayerRoomManager_Base.Instance != null && MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame)
		{
			m_Transform.gameObject.SetActive(true);
		}
		else
		{
			foreach(Transform child in m_Transform)
	        {
				child.gameObject.SetActive(true);
			}
		}

		// Reapplies the chosen spawn point in case the pet moved during the delay.
		m_Transform.position = a_Position;
    }

    #endregion

    /// <summary>
    /// Called when the object is disabled i.e SetActive(false)
    /// </summary>
    public void OnDisable()
    {
    }
}
