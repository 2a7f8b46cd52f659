/*
 * Runs an NPC's decisions. Every poll interval it asks each entry in m_Behaviours for a weight and
 * picks one: a weight of 1 or more wins outright, otherwise a weighted random roll decides, and a
 * default is used if neither gives a result. It then stops the other behaviours and starts the
 * chosen one. When the combatant dies it may post a "freed" notification, stops every behaviour,
 * disables the AI and either deactivates the object or, for raid bosses, plays a delayed thank-you
 * sequence. Update does nothing until Initialise has wired path managing, the behaviours and the
 * combatant events. On non-host multiplayer clients, networked combatants skip polling and instead
 * receive the host's choice as an index through NetworkStartBehaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleAI.Navigation;

public class AIManager : MonoBehaviour
{
    /// <summary>
    /// Coarse state kept in m_State: this class sets Loading whenever all behaviours are stopped,
    /// Fleeing from DoFlee and AttackingTarget when it retaliates against an attacker.
    /// </summary>
    public enum NPCState
    {
        Loading,
        Idle,
        Wandering,
        AttackingTarget,
        Fleeing,
        Following,
        Attacking,
        MoveAway,
    }

    public enum NPCTargetingPriority
    {
        RandomTarget,
        Player,
        Pet,
        DistanceClosest,
        DistanceFurthest,
        HealthLowest,
        HealthHighest
    }

    public List<BaseBehaviour> m_Behaviours;
    public AIDetection m_Detection;
    public AnimationManager m_AnimationManager;
    /// <summary>
    /// Seconds between PollBehaviours calls; Update counts m_PollTimer down by the time keeper's
    /// delta and reloads it with this value after each poll.
    /// </summary>
    public float m_PollRate = 0.3f;
    /// <summary>
    /// FadeOut uses m_DeathDuration minus m_DeathRunAwayDelay as its fade window; with the defaults
    /// that is 4.0 - 2.5 = 1.5 seconds.
    /// </summary>
    public float m_DeathDuration = 4.0f;
    public float m_DeathRunAwayDelay = 2.5f;
    public Combatant m_Combatant;
    protected bool m_FleeChecked = false;
    /// <summary>
    /// Counted down in Update each frame while dead, except while the combatant waits for death
    /// smoke to clear; FadeOut clamps it at zero before using it.
    /// </summary>
    protected float m_DeathTimeRemaining;
    protected float m_DeathRunDelayRemain;
    public bool m_IsDead = false;
    public bool m_DeathRunAway = false;
    public bool isAIEnabled { get { return m_Enabled; } }
    /// <summary>
    /// Only read and written through GetUnitTag and SetUnitTag.
    /// </summary>
    private string m_EnemyTag;
    public GameObject m_SelectionRing;
    public SkinnedMeshRenderer m_BodyMesh;
    public SkinnedMeshRenderer[] m_OtherMeshes;
    public BileManager m_BileManager;
    public bool m_AllowDisableAI = true;
    protected float m_PollTimer;

    public bool m_DebugBehaviours = false;

    /// <summary>
    /// Initialise and Reset apply the bile scale to the unit; FadeOut blends from it toward
    /// m_NormalUnitScale as the death timer runs out.
    /// </summary>
    public float m_BileUnitScale;
    public float m_NormalUnitScale;

    public Color m_NormalMaterialTint = Color.white;
    public Color m_BileMaterialTint;


    protected bool m_Enabled = true;

    /// <summary>
    /// Set when a wandering unit is hit by someone other than its current enemy; Update clears it
    /// once detection's current enemy becomes that attacker.
    /// </summary>
    public Combatant m_LastAttackedBy;

    protected bool m_IsMelee = true;

    public NPCState m_State;

    /// <summary>
    /// Time of the last retaliation target switch, compared against the five-second multiplayer
    /// cooldown in OnLastAttackedByChanged.
    /// </summary>
    private float m_LastTimeTargetSwitched;
    private const float MULTIPLAYER_TIME_BETWEEN_TARGET_SWITCHING = 5.0f;


    #region Navigation
    public PathAgentComponent m_PathAgent;
    public NavigationAgentComponent m_NavigationAgent;
    public PathGrid m_PathGrid;
    public SteeringAgentComponent m_SteeringAgent;

    /// <summary>
    /// Cleared by Reset and set to true by DisableAllBehaviours when it cancels the active
    /// navigation request.
    /// </summary>
    public bool m_NavRequestCompleted = false;

    public const float PATH_SLOWDOWN_FACTOR = 1.6f;
    #endregion

    /// <summary>
    /// Update skips all work until Initialise sets this, so a unit that is neither
    /// self-initialising nor one of the combatant types listed in Start stays inert until something
    /// calls Initialise.
    /// </summary>
    public bool m_Initialised = false;

    public bool m_InitialiseSelf = false;

    
    /// <summary>
    /// Cached in Awake; OnCombatantDeath uses it to turn the dead unit toward its enemy.
    /// </summary>
    protected Transform m_Transform;

    /// <summary>
    /// Debug property!
    /// </summary>
    private BaseBehaviour m_ActiveBehaviour_Test;
    public BaseBehaviour m_ActiveBehaviour
    {
        get
        {
            return m_ActiveBehaviour_Test;
        }
        // The value is always stored. The name filters only decide whether the change is logged.
        set
        {
            string behaviourName = "null";
            if (value != null)
            {
                behaviourName = value.m_BehaviourName;
            }
            List<string> nameFilters = new List<string>();
            nameFilters.Add("whipsnake");
            nameFilters.Add("Controlled Adder");
            nameFilters.Add("Corrupted Wildebeest");
            nameFilters.Add("Corrupted Anaconda");
            nameFilters.Add("Blighted Anaconda");
            nameFilters.Add("Impelled Anaconda");

            int i = 0;
            for (; i < nameFilters.Count; i++)
            {
                // This compares only as many characters as the filter is long, so it matches
                // object names that begin with the filter. For example, an object named
                // "whipsnake(Clone)" matches "whipsnake".
                if (string.Compare(this.transform.gameObject.name, 0, nameFilters[i], 0, nameFilters[i].Length) == 0)
                {
                    Debug.Log("---- [" + this.transform.gameObject.name + "] Setting m_ActiveBehaviour to [" + behaviourName + "]");
                    break;
                }
            }

            this.m_ActiveBehaviour_Test = value;
        }
    }

    public Combatant GetCombatant()
    {
        return m_Combatant;
    }

    public string GetUnitTag()
    {
        return m_EnemyTag;
    }

    public float GetMovementSpeed()
    {
        return m_Combatant.m_MoveSpeed;
    }

    public void SetUnitTag(string a_Tag)
    {
        m_EnemyTag = a_Tag;
    }


    private Combatant m_CurrentCombatant;

    protected virtual void Awake()
    {
        m_Transform = transform;
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Deactivating the object, as the death path does, runs this. When m_AllowDisableAI is set, it
    /// stops the audio sources on the object and its children and then disables the AI so no
    /// behaviour keeps running.
    /// </summary>
    private void OnDisable()
    {
        if (m_AllowDisableAI == true)
        {
			ManagedAudioSource[] sources = GetComponentsInChildren<ManagedAudioSource>();
			if(sources != null)
			{
	            foreach (ManagedAudioSource source in sources)
	            {
	                source.Stop();
	            }
			}
            DisableAI();
        }
    }

    /// <summary>
    /// m_CurrentCombatant is fetched here and read first thing in Update, so Update depends on
    /// Start having run. Reset runs before Initialise, so EnableAI may already set up path managing
    /// before the behaviours are initialised.
    /// </summary>
    protected virtual void Start()
    {
        m_CurrentCombatant = GetComponent<Combatant>();
        Reset();
        if (m_InitialiseSelf == true
                || (this.m_Combatant is PetCombatant)
                    || (this.m_Combatant is GreencloakCombatant)
                    || (this.m_Combatant is RedcloakCombatant)
                    || (this.m_Combatant is TowerCombatant))
        {
            Initialise();
        }
    }

    /// <summary>
    /// Finds the path manager through the reference connector and fetches the navigation and
    /// steering agents. m_PathGrid is only assigned when the terrain is a PathGrid; otherwise it
    /// stays null, and EnableAI calls this again the next time it runs.
    /// </summary>
    protected void SetUpPathManaging()
    {
        this.m_PathAgent.m_pathManager = ScriptReferenceConnector.GetScriptReference<PathManagerComponent>();
        if (this.m_PathAgent.m_pathManager == null)
        {
            Debug.LogError("No Path Manager found in the ScriptReferenceConnector!");
        }
        this.m_NavigationAgent = GetComponent<NavigationAgentComponent>();
        this.m_SteeringAgent = GetComponent<SteeringAgentComponent>();
        if ((this.m_NavigationAgent.PathTerrain == null) || !(this.m_NavigationAgent.PathTerrain is PathGrid))
        {
            Debug.LogError("UnitAgent was built to work with a PathGrid terrain; can\'t use it on other terrain types.");
        }
        else
        {
            this.m_PathGrid = (this.m_NavigationAgent.PathTerrain as PathGrid);
        }
    }

    /// <summary>
    /// Except on a PetManager, the child named "Skills" is destroyed first. After path managing is
    /// set up, each non-null behaviour is handed this manager. The combatant's attack and death
    /// events are then routed to OnLastAttackedByChanged and OnCombatantDeath before the unit is
    /// marked initialised.
    /// </summary>
    public virtual void Initialise()
    {
        if (!(this is PetManager))
        {
            Transform skillsObject = transform.Find("Skills");
            if (skillsObject != null)
            {
                Destroy(skillsObject.gameObject);
            }
        }
        SetUpPathManaging();

        foreach (BaseBehaviour b in m_Behaviours)
        {
            if (b != null)
            {
                b.Initialise(this);
            }
        }

        m_Combatant.LastAttackedByChanged += OnLastAttackedByChanged;
        m_Combatant.CombatantHasDied += OnCombatantDeath;

        transform.localScale = new Vector3(m_BileUnitScale, m_BileUnitScale, m_BileUnitScale);
        m_IsDead = false;
        m_DeathRunAway = false;

        m_Initialised = true;
    }

    /// <summary>
    /// Nothing runs while m_CurrentCombatant.m_ArcherMoving is set or before initialisation. Health
    /// bars are refreshed on every frame that passes both checks, except when the dead unit returns
    /// early to wait for death smoke.
    /// </summary>
    protected virtual void Update()
    {
	
		if ( m_CurrentCombatant.m_ArcherMoving == false )
		{
			if (m_Initialised == true && m_Enabled == true)
			{
	            m_PollTimer -= scrTimeKeeper.Instance.f_deltaTime;
	
	            // Catches a death that was not reported through the CombatantHasDied event. Towers
	            // are left out, so a dead tower falls into the branch below and only plays its
	            // idle animation.
	            if (m_IsDead == false && m_Combatant.IsDead() == true && !(this.m_Combatant is TowerCombatant))
	            {
	                OnCombatantDeath(m_Combatant);
	            }
	
	            if (m_IsDead == true)
	            {
                    // Returning here also skips the death countdown and the health bar update
                    // until the smoke has cleared.
                    if(this.m_Combatant.m_WaitingForDeathSmokeToClear)
                    {
                        return;
                    }
	
	                float timeSinceLastUpdate = scrTimeKeeper.Instance.f_deltaTime;
	                m_DeathTimeRemaining -= timeSinceLastUpdate;
	
	                if (m_DeathRunDelayRemain > 0.0f)
	                {
	                    m_DeathRunDelayRemain -= timeSinceLastUpdate;
	                }
	            }
	            else if (m_Combatant.IsDead() == true)
	            {
	                if (m_AnimationManager != null)
	                {
	                    m_AnimationManager.PlayIdleAnimation();
	                }
	            }
	            else
	            {
	                if (m_PollTimer <= 0.0f)
	                {
	                    PollBehaviours();
	
	                    m_PollTimer = m_PollRate;
	                    // Once detection has engaged the unit that last attacked, the stored
	                    // attacker is no longer needed; pets keep the value.
	                    if (!(this is PetManager) && m_Detection.CurrentEnemy != null && m_LastAttackedBy == m_Detection.CurrentEnemy)
	                    {
	                        m_LastAttackedBy = null;
	                    }
	                }
	            }
	
	            ShowOrHideHealthBars();
			}
		}
    }

    /// <summary>
    /// Does nothing if there is no FleeingBehaviour; otherwise the fleeing behaviour is the only
    /// one left running.
    /// </summary>
    protected virtual void DoFlee()
    {
        FleeingBehaviour fleeingBhv = GetBehaviour<FleeingBehaviour>();
        if (fleeingBhv != null)
        {
            DisableOtherBehaviours<FleeingBehaviour>();
            fleeingBhv.UpdateAI();
            m_State = NPCState.Fleeing;
        }
    }

    /// <summary>
    /// While alive, the bar is hidden at full health except for towers, which always show theirs.
    /// Once dead, every unit hides it.
    /// </summary>
    protected void ShowOrHideHealthBars()
    {
        if (m_IsDead == true
         || (m_Combatant.CurrentHealth == m_Combatant.MaxHealth && !(this.m_Combatant is TowerCombatant)))
            m_Combatant.HideHealthBar();
        else
            m_Combatant.ShowHealthBar();
    }

    /// <summary>
    /// DisableAI followed by EnableAI stops every behaviour, cancels navigation and sets the state
    /// to Loading, then restores the enabled and alive flags before each behaviour is reset.
    /// </summary>
    public virtual void Reset()
    {
        m_NavRequestCompleted = false;
        DisableAI();
        EnableAI();
        transform.localScale = new Vector3(m_BileUnitScale, m_BileUnitScale, m_BileUnitScale);
        m_Detection.NullCurrentEnemy();

        foreach (BaseBehaviour b in m_Behaviours)
        {
            if (b != null)
            {
                b.Reset();
            }
        }
    }

    /// <summary>
    /// Returns the first non-null entry in list order that is a T, so order in m_Behaviours decides
    /// which one wins when several match, and null when none does.
    /// </summary>
    public T GetBehaviour<T>() where T : BaseBehaviour
    {
        foreach (BaseBehaviour b in m_Behaviours)
        {
            if (b != null && b is T)
            {
                return b as T;
            }
        }

        return null;
    }


    protected void DisableOtherBehaviours<T>() where T : BaseBehaviour
    {
        foreach (BaseBehaviour b in m_Behaviours)
        {
            if (b != null && (b is T) == false)
            {
                b.StopAI();
            }
        }
    }


    /// <summary>
    /// Besides stopping each behaviour, this idles the animation, cancels any pending navigation
    /// request and puts the state back to Loading.
    /// </summary>
    protected void DisableAllBehaviours()
    {
        foreach (BaseBehaviour b in m_Behaviours)
        {
            if (b != null)
            {
                b.StopAI();
            }
        }

        if (m_AnimationManager != null)
        {
            m_AnimationManager.PlayIdleAnimation();
        }

        m_NavRequestCompleted = true;
        if (m_NavigationAgent != null)
        {
            m_NavigationAgent.CancelActiveRequest(true);
        }
        m_State = NPCState.Loading;
    }


    /// <summary>
    /// Re-enables the selection ring and the bile manager, and retries path setup if no PathGrid
    /// was found before.
    /// </summary>
    public virtual void EnableAI()
    {
        m_Enabled = true;
        m_IsDead = false;
        m_DeathRunAway = false;
        m_FleeChecked = false;
        if (m_SelectionRing != null)
            m_SelectionRing.SetActive(true);
        ResetOpacity();
        if (m_BileManager != null)
        {
            m_BileManager.Activate();
        }
        if (this.m_PathGrid == null)
        {
            SetUpPathManaging();
        }
    }


    public virtual void DisableAI()
    {
        m_Enabled = false;
        DisableAllBehaviours();
        if (m_BileManager != null)
        {
            m_BileManager.Deactivate();
        }
    }


    /// <summary>
    /// Retaliation only happens when this combatant can attack and the attacker is non-null, not a
    /// cloak combatant, not itself and of another allegiance.
    /// </summary>
    public void OnLastAttackedByChanged(Combatant lastAttackedBy)
    {
        if (m_Combatant.CanAttack() && lastAttackedBy != null && !(lastAttackedBy is GreencloakCombatant) && !(lastAttackedBy is RedcloakCombatant) && lastAttackedBy.m_Allegiance != this.m_Combatant.m_Allegiance && lastAttackedBy != m_Combatant)
        {
            // Only wandering or melee-attacking units switch to the attacker, and not while a
            // rhino charge is enabled.
            if (m_ActiveBehaviour is WanderBehaviour || m_ActiveBehaviour is WayPointWanderBehaviour || m_ActiveBehaviour is MeleeAtkBehaviour)
            {
                RhinoChargeBehaviour rcbhv = GetBehaviour<RhinoChargeBehaviour>();
                if (!(rcbhv != null && rcbhv.m_IsEnabled == true))
                {
                    MeleeAtkBehaviour meleeBhv = GetBehaviour<MeleeAtkBehaviour>();
                    if (meleeBhv != null)
                    {
                        // In multiplayer a switch is refused within five seconds of the last one.
                        // For example, after a switch at t=10 a hit at t=13 is ignored (10 + 5 >
                        // 13), while a hit at t=15.1 switches.
                        bool switchTargets = true;

                        // ----------------------------- MULTIPLAYER ONLY -------------------------------
                        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) &&
                            m_LastTimeTargetSwitched + MULTIPLAYER_TIME_BETWEEN_TARGET_SWITCHING > scrTimeKeeper.Instance.f_time)
                        {
                            switchTargets = false;
                        }
                        // --------------------------------------------------------------------------------


                        if (switchTargets == true)
                        {
                            m_LastTimeTargetSwitched = scrTimeKeeper.Instance.f_time;

                            meleeBhv.m_Target = lastAttackedBy;
                            // ----------------------------- MULTIPLAYER ONLY -------------------------------
                            if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
                            {
                                // In multiplayer, detection's current enemy is also pointed at the
                                // attacker, not just the melee behaviour's target.
                                m_Detection.CurrentEnemy = lastAttackedBy;
                            }
                            // --------------------------------------------------------------------------------

                            m_Detection.SetEnemyDetected(true);
                            // The melee behaviour is started directly, without waiting for the
                            // next poll.
                            DisableOtherBehaviours<MeleeAtkBehaviour>();
                            meleeBhv.UpdateAI();
                            m_State = NPCState.AttackingTarget;
                        }
                    }
                }
            }

            // Pets never record the attacker. A wandering unit records it only when it differs
            // from the current enemy, so Update can clear it later.
            if (!(this is PetManager) && m_ActiveBehaviour is WanderBehaviour)
            {
                if (lastAttackedBy != m_Detection.CurrentEnemy)
                {
                    m_LastAttackedBy = lastAttackedBy;
                }
                else
                {
                    m_LastAttackedBy = null;
                }
            }
        }
    }

    /// <summary>
    /// The notification is only sent outside PvP, with notifications enabled, and for
    /// enemy-allegiance combatants whose species and subspecies are not in the excluded list.
    /// </summary>
    protected virtual void OnCombatantDeath(Combatant combatant)
    {

        #region Notifications
        if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) && SettingsHelper.DisplayNotifications &&
            combatant.m_SpeciesName != "Bosses"
            && combatant.m_SpeciesName != "Conqueror"
            && combatant.m_SpeciesName != "Human"
            && combatant.m_Allegiance == Allegiance.ENEMY
            && combatant.m_SubSpeciesName != "Spider"
            && combatant.m_SubSpeciesName != "Wild Spider")
        {
            // The article follows the first letter of the species name: "Elephant" gives "You
            // freed an Elephant!". The two overrides below use the subspecies name instead.
            string notify = "You freed a" + (Helper.IsVowel(combatant.m_SpeciesName[0]) ? "n" : string.Empty) +
                     ' ' + combatant.m_SpeciesName + '!';
            if (combatant.m_SpeciesName == "Multiplayer Bosses" || combatant.m_SubSpeciesName == "Nephilos")
            {
                notify = "You freed " + combatant.m_SubSpeciesName + '!';
            }
            else if (combatant.m_SpeciesName == "MP2 Enemies")
            {
                notify = "You freed a " + combatant.m_SubSpeciesName + '!';
            }


            // The sprite comes from this manager's own combatant texture when one is set;
            // otherwise a text-only notification is sent.
            if (m_Combatant.MyTexture == null)
            {
                NotificationSystem.instance.Submit(notify);
            }
            else
            {
                NotificationSystem.instance.SubmitSprite(notify, m_Combatant.MyTexture);
            }
        }

        #endregion

        // m_IsDead is set before the health bars are refreshed, so the bar is hidden at once.
        m_IsDead = true;
        ShowOrHideHealthBars();
        DisableAllBehaviours();
        if (m_BileManager != null)
        {
            m_BileManager.FadeOut();
        }
        if (m_Detection.CurrentEnemy != null)
        {
            // A single slerp step of 4 × delta time toward the enemy; with a 0.02 s frame that is
            // 8% of the turn. The line after drops pitch and roll so only yaw remains.
            Vector3 newRotVec = (m_Detection.CurrentEnemy.transform.position - m_Transform.position);
            m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, Quaternion.LookRotation(newRotVec),
                4.0f * scrTimeKeeper.Instance.f_deltaTime);
            m_Transform.eulerAngles = new Vector3(0.0f, m_Transform.eulerAngles.y, 0.0f);
        }

        if (m_SelectionRing != null)
            m_SelectionRing.SetActive(false);

        DisableAI();

        // A raid boss with a thank-you animation dies through the coroutine. If it has no such
        // animation, neither branch runs and it stays active. Other non-pet units start the enemy
        // manager's death and are deactivated at once.
        if (gameObject.activeInHierarchy)
        {
            if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid) && combatant.m_Archetype == SpawnArchetype.BOSS)
            {
                if (m_AnimationManager != null && string.IsNullOrEmpty(m_AnimationManager.m_ThankYouAnimation) == false)
                {
                    // ----------------------------- MULTIPLAYER ONLY -------------------------------
                    if (m_AnimationManager != null)
                    {
                        // Slows the thank-you animation for raid bosses.
                        m_AnimationManager.m_ThankYouSpeedModifier = 0.8f;
                    }
                    // ------------------------------------------------------------------------------------

                    StartCoroutine(this.DelayedDeath());
                }
            }
            else if (!(this is PetManager))
            {
                m_Combatant.DoEnemyManagerStartDeath();
                gameObject.SetActive(false);
            }
        }

        //EnemyManager should not be possible to use here anyway... but better to be safe than sorry.
        if(!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) && !(this is PetManager))
            m_Combatant.DoEnemyManagerDeath();
    }

    /// <summary>
    /// Fades the bile, waits for the thank-you animation when an animation manager exists, and then
    /// deactivates the object unless the combatant is a PetCombatant. The enemy manager's
    /// start-death call is made only when this is not a PetManager.
    /// </summary>
    protected System.Collections.IEnumerator DelayedDeath()
    {
        if (m_BileManager != null)
        {
            m_BileManager.FadeOut();
        }
        if (m_AnimationManager != null)
        {
            m_AnimationManager.PlayThankYouAnimation();
            yield return new WaitForSeconds(m_AnimationManager.GetThankYouAnimationTime());
        }

        if (!(this is PetManager) && !(m_Combatant is PetCombatant))
        {
            m_Combatant.DoEnemyManagerStartDeath();
            this.gameObject.SetActive(false);
        }
        else if (this is PetManager && !(m_Combatant is PetCombatant))
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Worked with the defaults (window 1.5 s): at 0.75 s left the scale ratio is 0.5, so the scale
    /// sits halfway between bile and normal and alpha is (0.75 + 0.5) / 0.75, clamped to 1. At 0 s
    /// left the scale is fully normal and alpha is 0.5 / 0.75 ≈ 0.67.
    /// </summary>
    protected void FadeOut()
    {
        Color col = m_BodyMesh.material.GetColor("_Color");
        m_DeathTimeRemaining = Mathf.Max(0.0f, m_DeathTimeRemaining);
        float scaleRatio = m_DeathTimeRemaining / (m_DeathDuration - m_DeathRunAwayDelay);
        float inverted = 1.0f - scaleRatio;
        col.a = Mathf.Clamp01((m_DeathTimeRemaining + 0.5f) / ((m_DeathDuration - m_DeathRunAwayDelay) / 2.0f));

        float unitScale = (scaleRatio * m_BileUnitScale + (inverted * m_NormalUnitScale));
        transform.localScale = new Vector3(unitScale, unitScale, unitScale);

        m_BodyMesh.material.color = col;
    }

    protected void ResetOpacity()
    {
    }



    public void PollBehaviours()
    {
        //
        // ------------------ Multiplayer Only -------------------- 
        //
        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) && MultiplayerPhotonManager.IsHost == false)
        {
            // On a non-host client, networked combatants do not choose behaviours; they wait for
            // the host's index through NetworkStartBehaviour.
            if (m_Combatant.IsNetworkedCombatant)
            {
                return;
            }
        }

        // A pet in a dead zone is forced to follow and skips the weighted choice. The follow
        // behaviour is only restarted when it is not already the active behaviour.
        if (m_Combatant.m_InDeadZone == true && this is PetManager)
        {
            if (m_ActiveBehaviour == null || !(m_ActiveBehaviour is FollowBehaviour))
            {
                m_ActiveBehaviour = GetBehaviour<FollowBehaviour>();
                m_ActiveBehaviour.ChanceForBehaviour(m_Combatant, m_Detection);
                DisableAllBehaviours();
                m_ActiveBehaviour.UpdateAI();
                if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) && m_Combatant.IsNetworkedCombatant)
                {
                    // The index is the behaviour's position in m_Behaviours, or -1 when it is not
                    // found. It is sent so other clients start the same entry.
                    int behaviourIndex = -1;
                    for (int i = 0; i < m_Behaviours.Count; i++)
                    {
                        if (m_ActiveBehaviour == m_Behaviours[i])
                        {
                            behaviourIndex = i;
                            break;
                        }
                    }
                    MultiplayerPhotonManager.Instance.HostEnemyStartedBehaviour(m_Combatant.m_MultiplayerCombatantID, behaviourIndex);
                }
            }
            return;
        }

        BaseBehaviour chosenBehaviour = null;
        string debugString = null;
        if (m_DebugBehaviours == true)
        {
            debugString = gameObject.name + " Behaviour Log. T = " + scrTimeKeeper.Instance.f_time.ToString() + " \n";
        }

        // Weights are kept in the same order as m_Behaviours; null entries keep a weight of 0.
        float[] preferences = new float[m_Behaviours.Count];

        float totalValues = 0.0f;
        for (int i = 0; i < m_Behaviours.Count; i++)
        {
            if (m_Behaviours[i] != null)
            {
                BaseBehaviour bhv = m_Behaviours[i];

                float value = bhv.ChanceForBehaviour(m_Combatant, m_Detection);
                if (m_DebugBehaviours == true)
                {
                    debugString += "Behaviour: " + bhv.m_BehaviourName + " : " + value.ToString("0.000") + "\n";
                }

                preferences[i] = value;

                totalValues += value;

                // A weight of 1 or more wins immediately, and later behaviours are not asked for a
                // weight this poll.
                if (value >= 1.0f)
                {
                    chosenBehaviour = bhv;
                    break;
                }
            }
        }

        if (m_DebugBehaviours == true)
        {
            Debug.Log(debugString, gameObject);
        }

        if (chosenBehaviour == null && totalValues > 0.0f)
        {
            if (m_DebugBehaviours == true)
            {
                Debug.Log("Rolling for new behaviour!");
            }

            // Roulette selection. With weights [0.2, 0.5, 0.3] and a roll of 0.6, the first slot
            // subtracts 0.2 to leave 0.4, and 0.4 ≤ 0.5 picks index 1.
            float randSelection = UnityEngine.Random.Range(0.0f, totalValues);
            int selection = -1;
            for (int i = 0; i < preferences.Length; i++)
            {
                if (randSelection <= preferences[i])
                {
                    selection = i;
                    break;
                }

                randSelection -= preferences[i];
            }

            // If no slot absorbed the roll, a random index is used instead. That index, or a
            // zero-weight slot hit by a roll of 0, can point at a null entry, which leaves
            // chosenBehaviour null for the default step below.
            if (selection == -1)
            {
                selection = UnityEngine.Random.Range(0, preferences.Length);
                Debug.LogWarning("Warning! No behaviours seemed likely.");
            }

            chosenBehaviour = m_Behaviours[selection];
        }

        // Default choice: a pet takes its first FollowBehaviour. Any other unit takes its first
        // WanderBehaviour, or else a random non-null behaviour.
        if (chosenBehaviour == null)
        {
            if (m_DebugBehaviours == true)
            {
                Debug.Log("Picking another random behaviour!");
            }

            if (this is PetManager)
            {
                foreach (BaseBehaviour b in m_Behaviours)
                {
                    if (b is FollowBehaviour)
                    {
                        chosenBehaviour = b;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_Behaviours.Count; i++)
                {
                    if (m_Behaviours[i] != null && m_Behaviours[i] is WanderBehaviour)
                    {
                        if (m_DebugBehaviours == true)
                        {
                            Debug.Log("Wander behaviour was chosen as default!");
                        }

                        chosenBehaviour = m_Behaviours[i];
                        break;
                    }
                }

                if (chosenBehaviour == null)
                {
                    List<BaseBehaviour> validBehaviours = new List<BaseBehaviour>();
                    for (int i = 0; i < m_Behaviours.Count; i++)
                    {
                        if (m_Behaviours[i] != null)
                        {
                            validBehaviours.Add(m_Behaviours[i]);
                        }
                    }

                    if (validBehaviours.Count > 0)
                    {
                        int rand = UnityEngine.Random.Range(0, validBehaviours.Count);
                        chosenBehaviour = validBehaviours[rand];
                    }
                }
            }
        }

        // A behaviour that is already enabled keeps running without a restart; m_ActiveBehaviour
        // is still updated below either way.
        if (chosenBehaviour != null && chosenBehaviour.m_IsEnabled == false)
        {
            if (m_DebugBehaviours == true)
            {
                Debug.Log("Proceeding with behaviour: " + chosenBehaviour.m_BehaviourName);
            }

            DisableAllBehaviours();
            chosenBehaviour.UpdateAI();

            // The host sends the chosen index so clients can replay the same choice.
            if(Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) && m_Combatant.IsNetworkedCombatant)
            {
                int behaviourIndex = -1;
                for (int i = 0; i < m_Behaviours.Count; i++)
                {
                    if (chosenBehaviour == m_Behaviours[i])
                    {
                        behaviourIndex = i;
                        break;
                    }
                }
                MultiplayerPhotonManager.Instance.HostEnemyStartedBehaviour(m_Combatant.m_MultiplayerCombatantID, behaviourIndex);
            }
        }
        m_ActiveBehaviour = chosenBehaviour;
    }

    /// <summary>
    /// Receives an index to a behaviour in this units array of behaviours and starts it!
    /// </summary>
    /// <param name="a_BehaviourIndex"></param>
    public void NetworkStartBehaviour(int a_BehaviourIndex)
    {
        // The index refers to the host's list, so both sides need the same m_Behaviours order. The
        // start sequence is the same as in PollBehaviours: stop all behaviours, then run the
        // chosen one.
        if (m_Behaviours != null && m_Behaviours.Count > a_BehaviourIndex)
        {
            BaseBehaviour chosenBehaviour = m_Behaviours[a_BehaviourIndex];
            DisableAllBehaviours();
            chosenBehaviour.UpdateAI();
            m_ActiveBehaviour = chosenBehaviour;
        }
        else
        {
            Debug.LogError("Unit [" + m_Combatant.name + "] cannot perform behaviour [" + a_BehaviourIndex + "] because it is out of range!", this);
        }
    }
}
