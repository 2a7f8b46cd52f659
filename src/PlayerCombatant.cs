/*
 * Drives the player character's combatant in single-player, raid, PvP and courtyard scenes, for
 * both the local player and networked copies of other players. Awake and Start pick the data
 * sources, and SetupSkills and LoadSounds build the skill objects and sound tags from the
 * database. Each Update turns touch and mouse input into PlayerAction objects. QueueNewAction and
 * ProcessQueue pass these through a one-slot queue, where the running action is replaced only once
 * it reports it can be interrupted. Accessors such as PlayerCombatData and PlayerEquipmentData
 * return the persistent save data for the local player and the multiplayer controller's copy for a
 * networked one. Static helpers summarise stats from the saved equipment, and powerups, armour
 * perks and death/revival change the live stats and state until they are removed or reversed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One instance exists per player in the scene. m_IsNetworkedPlayer separates the locally
/// controlled player from copies driven over the network, and most input, regeneration and UI work
/// runs only for the local one.
/// </summary>
public class PlayerCombatant : Combatant {
	//
	// Singleton Access
	//
	
	public static PlayerCombatant m_Instance;

    //
    //In game Elements
    //
    public PlayerFollowingArrow m_PlayerArrow;
    /// <summary>
    /// This and m_PlayerArrow above are prefabs, not live objects. SetupPlayerGesturePopup and
    /// SetupPlayerFollowingArrow instantiate copies and register them with
    /// MultiplayerGesturesManager; the fields themselves are never replaced.
    /// </summary>
    public PlayerGesturePopup m_PlayerGesturePopup;

	//
	// Callbacks
	//
	
    public static event Action PlayerDeath;
	/// <summary>
	/// Raised only from Revive, and only when a Death call has set m_DeathFired first. PlayerDeath
	/// is raised from Death, and only outside multiplayer scenes.
	/// </summary>
	public static event Action PlayerRevival;
	/// <summary>
	/// Raised at the end of SetupSkills after the flag below is set. Both happen outside the try
	/// block, so listeners hear it even when skill or sound setup threw part way through.
	/// </summary>
	public static event Action PlayerSkillsAndSoundLoaded;
	public bool m_PlayerSkillsAndSoundLoaded;
	
	//
	// Movement data
	//
	
	private bool m_IsRunning;
	public float m_MovementSpeedAttackModifier = 1f;
	
	/// <summary>
	/// Gates the whole input block in Update. It is written only by ToggleMovement, and
	/// DialogueStarted reads it to decide whether a dialogue should take movement away.
	/// </summary>
	protected bool m_MovementEnabled = true;
	/// <summary>
	/// Backing field for CurrentSpeed. It holds the speed after the scene multiplier, so the getter
	/// returns an already scaled value.
	/// </summary>
	protected float m_CurrentSpeed;

	//
	// Accessors
	//
	
	public float CurrentSpeed {
		get {
			return m_CurrentSpeed;
		}
		
		// Callers assign base speeds here (m_MoveSpeed, m_OriginalMoveSpeed, a changed stat)
		// rather than a value read back from the getter, because the stored value already includes
		// the multiplier and writing it back would scale it again.
		set {
			m_CurrentSpeed = value;

            // The courtyard check comes first, so the tutorial slow is never applied in the
            // courtyard. With a base of 4, the courtyard gives 5 and a slowed tutorial gives 1.4.
            // The scene is queried on every set rather than read from m_InCourtyard, which Start
            // fills in only later.
            if (Helper.InCourtyardScene() == true)
            {
                m_CurrentSpeed *= 1.25f;
            }
            else if (m_SlowedInTutorial == true)
            {
                m_CurrentSpeed *= 0.35f;
            }
		}
	}

	//
	// Attack data
	//

	private bool m_AutoAttackOn = true;
	/// <summary>
	/// Melee reach in world units. Update compares it squared against squared distances and passes
	/// it to GetPointToMoveToForAttackOrSkill to find where to stand.
	/// </summary>
	public float m_MeleeAttackRange = 0.5f;
	public float m_RangedAttackRange = 4f;

    //
    // Controls
    //
	public Joystick m_Joystick;
	/// <summary>
	/// Health bar of the local player. SetupHealthBar adopts it as m_HealthBar, and
	/// InitHealthBarForegroundSprite finds the foreground sprite and the poison and armour effect
	/// objects beneath it by child name.
	/// </summary>
	public scrGui_BarGraph m_HealthBarInGame;

	public LayerMask m_AttackLayerMask;

    
	/// <summary>
	/// Seconds during which tap-to-move and melee taps are ignored after a skill visualisation
	/// ends. Update copies it into m_PostVisualInputTimer when the visualisation stops, so the tap
	/// that confirmed or dismissed the skill does not also move the player.
	/// </summary>
	protected float m_PostVisualInputBlocker = 0.2f;
	

	//
	// Weapon Stuff
	//
	public adv_Weapon m_ActiveWeapon;
	

	//
	// Player powerups
	//
	public List<Player_Powerup> m_Powerups = new List<Player_Powerup>();
	[System.NonSerialized] public bool m_isDecoyActive;
	
	//
	// Cheats & debugging
	//
	public bool m_PowerMode;
	public float m_PreviousDamageMult;

	
	//
	// Input variables
	//
    
    public GameObject m_CurrTarget;
	/// <summary>
	/// m_CurrTarget is the clicked GameObject and drives the follow-up attack and skill logic in
	/// Update. This field is the Combatant behind it, kept so its highlighting can be turned off
	/// when the target changes or disappears.
	/// </summary>
	public Combatant m_CurrentlyTargetedComb;
    /// <summary>
    /// Used by GetPointToMoveToForAttackOrSkill as the shape to approach. A melee click prefers the
    /// combatant's own collider over the clicked one when it has one.
    /// </summary>
    public Collider m_CurrTargetCollider;
    /// <summary>
    /// Last known target position. Update compares it with the live transform each frame, and only
    /// a change triggers a fresh path to a new attack point.
    /// </summary>
    public Vector3 m_CurrTargetPos;

    /// <summary>
    /// Set while a melee order is pending, so later frames keep chasing and re-attacking. Ground
    /// clicks and QueueMoveSkill clear it, and SteeringRequestCompleted keeps movement alive while
    /// it is set.
    /// </summary>
    public bool m_AttackIsQueued;
    /// <summary>
    /// Set while a skill waits to get into cast range. It pairs with m_CurrentQueuedSkill, and is
    /// cleared when the skill is queued for real, when another skill is queued, or by a ground
    /// click.
    /// </summary>
    public bool m_SkillIsQueued;
	
	/// <summary>
	/// Set for ten seconds by DoubleDamageRoutine.
	/// </summary>
	public bool m_DoubleDamage;
	
	//
	// Action / input processing
	//
	
	private PlayerAction m_PlayerActionQueue;
	/// <summary>
	/// The running action, together with m_PlayerActionQueue just above it, forms a one-slot queue.
	/// A newer queued action overwrites an older one that has not started, and ProcessQueue moves
	/// the queued action into this field only when nothing is running or the running action can be
	/// interrupted.
	/// </summary>
	private PlayerAction m_CurrentAction;
	/// <summary>
	/// Skill action held back until the player is within its cast range. Update queues it once in
	/// range, and a ground click or a new skill calls InterruptAction on it and drops it.
	/// </summary>
	public P_UseSkillAction m_CurrentQueuedSkill;

	//
	// Things that are enabled / disabled during certain inputs
	//
	public bool m_CanMoveWithMouse = true;
	/// <summary>
	/// Each of these four flags disables one input path: melee clicks, ranged clicks, skill buttons
	/// and tap-to-move respectively. Death, dialogue and ShowPlayer change some of them.
	/// </summary>
	public bool m_CanDoMeleeAttack = true;
	public bool m_CanDoRangedAttack = true;
	public bool m_CanDoSkill = true;
	
	//
	// Move marker info
	//
    public GameObject m_MoveMarker;
    /// <summary>
    /// Only one move marker exists at a time. Update destroys this one before spawning the next.
    /// </summary>
    private GameObject m_LastMoveMarker;

	//
    // Skill stuff
    //
	public SkillButtonManager[] m_SkillButtons;
	
	/// <summary>
	/// Whether a skill was being visualised on the previous frame. Update compares it with the
	/// current state to detect the frame a visualisation ends and start the input blocker timer.
	/// </summary>
	protected bool  m_VisualisationTracker;
	/// <summary>
	/// Counts down by frame time every Update and may go below zero. Move and melee taps are
	/// accepted only once it is zero or less.
	/// </summary>
	protected float m_PostVisualInputTimer;
	
	/// <summary>
	/// False until the loading screen is hidden or was never shown (see LoadingFinished).
	/// Tap-to-move stays disabled until then.
	/// </summary>
	private bool m_LoadingFinished;

	public UISprite m_CourtyardMinimapArrow;
	/// <summary>
	/// Set on a frame where a touch lands on the NGUI layer while a skill is being visualised, and
	/// cleared on the next frame with no touch down. SkillButtonPressed ignores presses while it is
	/// set, so the tap that cancelled a visualisation cannot also fire a skill.
	/// </summary>
	private bool m_bCancelledSkillVisualisationInPreviousUpdate;
	/// <summary>
	/// Distance the approach point is pulled back from where the ray meets the target's collider,
	/// so the player does not aim to stand inside it.
	/// </summary>
	private const float ATTACK_DISTANCE_FROM_TARGET = 0.1f;
	public Texture m_Selfie;

	//multiplayer
	private bool m_IsNetworkedPlayer;
	public MultiplayerPlayerCharacter m_MultiplayerController;

	public PetManager m_PetManager;

	/// <summary>
	/// Scene flags cached in Start. The first is any multiplayer scene, the second raid and the
	/// third PvP.
	/// </summary>
	private bool m_InMultiplayer;
	private bool m_InMultiplayer1;
	private bool m_InMultiplayer2;
	private bool m_InCourtyard;
	/// <summary>
	/// Set in Start when the loaded level is the tutorial. The CurrentSpeed setter then multiplies
	/// by 0.35 until DisableSlowEffectInTutorial clears it.
	/// </summary>
	public bool m_SlowedInTutorial;

	public GameObject m_MeleeWeaponHolder;
	public GameObject m_RangedWeaponHolder;
	/// <summary>
	/// Skill tags for the ranged weapon skill. SetupSkills picks one by weapon type, and
	/// QueueNewAction does not log when either of them is rejected for being already active.
	/// </summary>
	public const string BowSkill1Tag = "ranged";
	public const string CrossbowSkill1Tag = "ranged_xbow";

	/// <summary>
	/// Equipment used by the local player in PvP. SetupPvP fills it with a copy of the saved
	/// equipment with perks stripped, and PlayerEquipmentData returns it instead of the saved data
	/// in PvP.
	/// </summary>
	public PlayerEquipmentData m_PvPEquipment = new PlayerEquipmentData();

	private enum FootStep
	{
		STEP1 = 0,
		STEP2,
		COUNT
	}
	private FootStep m_LastStepped = FootStep.COUNT;

	/// <summary>
	/// Position at the end of the previous raid frame. Update adds the squared step since then to
	/// the run distance tracker.
	/// </summary>
	protected Vector3 m_LastPosition = Vector3.zero;

    public string[] m_GoldPickupSounds;
    public string[] m_XPPickupSounds;
    public string[] m_ItemPickupSounds;
    public string[] m_QuestUpdateSounds;
    public string[] m_QuestCompleteSounds;
    public string m_Footstep1Sound;
    public string m_Footstep2Sound;
    public string[] m_LevelUpSounds;

	/// <summary>
	/// Keyed by the game time of each hit, so at most one attacker is stored per timestamp and a
	/// second hit at the same instant is ignored. Perk_isUsingMoreEnemiesMoreDamage_Audit removes
	/// entries older than three seconds and uses the count to drive the aura.
	/// </summary>
	public Dictionary<float,Combatant> m_Perk_RecentAttackersDict = new Dictionary<float, Combatant>();
	
	//
	// Methods
	//
	
	protected override void Awake() {
        // The static instance is claimed only outside multiplayer and courtyard scenes, where
        // several PlayerCombatants can exist at once.
        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == false && Helper.InCourtyardScene() == false)
        {
            m_Instance = this;
        }

        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) == true)
        {
            // Runs before base.Awake, so the PvP equipment is already received when the base class
            // initialises.
            SetupPvP();
        }

        base.Awake();
    }

    public int MultiplayerGold { get; set; }

    public override void Reinitialise(DatabaseEnemySubSpecies a_SubSpecies, SpawnArchetype a_Archetype)
    {
        base.Reinitialise(a_SubSpecies, a_Archetype);
    }

    /// <summary>
    /// For the local player, the saved equipment is cloned through a JSON round trip so that
    /// stripping perks does not touch the persistent data. A networked player keeps the fresh empty
    /// PlayerEquipmentData. Either way the result is passed to ReceiveEquipment.
    /// </summary>
    public void SetupPvP()
    {
        m_PvPEquipment = new PlayerEquipmentData();
        
        if (m_IsNetworkedPlayer == false)
        {
			m_PvPEquipment = global::PlayerEquipmentData.GetFromJSON(PersistentPlayerData.m_PlayerData.m_PlayerEquipment.ToJSON());

            for (int i = 0; i < m_PvPEquipment.m_EquippedItems.Length; ++i)
            {
                if (m_PvPEquipment.m_EquippedItems[i] != null)
                {
                    // Empty slots are null and are skipped. Every equipped item loses its unique
                    // perk for PvP.
                    m_PvPEquipment.m_EquippedItems[i].m_Perk = DatabaseEquipment.UniquePerks.NONE;
                }
            }
        }

        ReceiveEquipment(m_PvPEquipment.m_EquippedItems);
    }

    /// <summary>
    /// Static, so it applies to every networked player's health bar. When false, SetupHealthBar
    /// hides all widgets under each networked health bar.
    /// </summary>
    private static bool m_ShowMultiplayerHealthBar = true;
	private static List<object> m_BlockingMouseMovementList = new List<object>();
	/// <summary>
	/// Any entry in the list blocks tap-to-move in Update, which checks only that the count is
	/// zero. Without a_SkipIfExists, the same object can be added twice and must then be removed
	/// twice.
	/// </summary>
	public static void AddMouseMovementBlocker(object a_ObjectRef, bool a_SkipIfExists = false)
	{
		if (a_SkipIfExists == true && m_BlockingMouseMovementList.Contains(a_ObjectRef) == true)
        {
            return;
        }

        m_BlockingMouseMovementList.Add(a_ObjectRef);
	}
	
	/// <summary>
	/// List.Remove takes out only the first occurrence, and removing an object that is not in the
	/// list does nothing.
	/// </summary>
	public static void RemoveMouseMovementBlocker(object a_ObjectRef)
	{
		bool variable = m_BlockingMouseMovementList.Remove(a_ObjectRef);
	}

	/// <summary>
	/// Called from OnDisable for the local player, so blockers left by closed panels do not outlive
	/// the player object.
	/// </summary>
	public static void ResetMouseMovementBlocker()
	{
		m_BlockingMouseMovementList.Clear();
	}

    /// <summary>
    /// Exposes how many blockers are active. A count above zero means taps do not move the player.
    /// </summary>
    public static int GetBlockListCount()
    {
        return m_BlockingMouseMovementList.Count;
    }

    /// <summary>
    /// Setting true also unsubscribes the button handlers so a remote copy never reacts to local
    /// button presses. Setting false does not subscribe them again; EnableButtons does that.
    /// </summary>
    public bool IsNetworkedPlayer
    {
        get { return m_IsNetworkedPlayer; }
        set
        {
            m_IsNetworkedPlayer = value;

            if (m_IsNetworkedPlayer == true)
            {
                DisableButtons();
            }
        }
    }

    /// <summary>
    /// Local players read the persistent save and networked players read the multiplayer
    /// controller's copy. The accessors below follow the same split.
    /// </summary>
    public PlayerProfileData PlayerProfile
    {
		get
		{
            if (m_IsNetworkedPlayer == true)
            {
                return m_MultiplayerController.m_ProfileData;
            }
            else
            {
                return PersistentPlayerData.m_PlayerData.m_PlayerProfile;
            }
		}
    }

    public string AccountNameModelOverride
    {
        get
        {
            // A model override replaces the account name with the override's enum name. The
            // DisplayNameModelOverride accessor below does the same for the player name.
            if (m_MultiplayerController != null && m_MultiplayerController.m_CurrentAppearance != null &&
                    m_MultiplayerController.m_CurrentAppearance.m_PlayerModelOverride != (int)PlayerAppearanceData.CharacterModelOverride.None)
            {
                return ((PlayerAppearanceData.CharacterModelOverride)m_MultiplayerController.m_CurrentAppearance.m_PlayerModelOverride).ToString();
            }
            else
            {
                return PlayerProfile.m_AccountName;
            }
        }
    }

    public string DisplayNameModelOverride
    {
        get
        {
            if (m_MultiplayerController != null && m_MultiplayerController.m_CurrentAppearance != null &&
                    m_MultiplayerController.m_CurrentAppearance.m_PlayerModelOverride != (int)PlayerAppearanceData.CharacterModelOverride.None)
            {
                return ((PlayerAppearanceData.CharacterModelOverride)m_MultiplayerController.m_CurrentAppearance.m_PlayerModelOverride).ToString();
            }
            else
            {
                return PlayerProfile.m_PlayerName;
            }
        }
    }

	public PlayerBaseCombatData PlayerCombatData
	{
		get
		{
			if (m_IsNetworkedPlayer == true)
			{
				return m_MultiplayerController.m_PlayerCombat;
			}
			else
			{
				return PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			}
		}
	}

    /// <summary>
    /// In PvP the local player reads the perk-stripped m_PvPEquipment; in every other scene it
    /// reads the saved equipment. A networked player reads the controller's equipment in both
    /// cases.
    /// </summary>
    public PlayerEquipmentData PlayerEquipmentData
    {
        get
        {
            if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) == true)
            {
                if (m_IsNetworkedPlayer == true)
                {
                    return m_MultiplayerController.m_PlayerEquipment;
                }
                else
                {
                    return m_PvPEquipment;
                }
            }
            else
            {
                if (m_IsNetworkedPlayer == true)
                {
                    return m_MultiplayerController.m_PlayerEquipment;
                }
                else
                {
                    return PersistentPlayerData.m_PlayerData.m_PlayerEquipment;
                }
            }
        }
    }

    public LairData PetLairData
    {
        get
        {
            if (m_IsNetworkedPlayer == true)
            {
                return m_MultiplayerController.m_LairData;
            }
            else
            {
                return PersistentPlayerData.m_PlayerData.m_LairData;
            }
        }
    }

	
	/// <summary>
	/// OnDisable removes the same two handlers, so a disabled player does not react to dialogues.
	/// </summary>
	private void OnEnable()
	{
		adv_DialogueManager.DialogueStartedDelegate += DialogueStarted;
        adv_DialogueManager.DialogueCompleteDelegate += DialogueEnded;
	}
	
	private void OnDisable()
	{
		adv_DialogueManager.DialogueStartedDelegate -= DialogueStarted;
        adv_DialogueManager.DialogueCompleteDelegate -= DialogueEnded;

		if (m_IsNetworkedPlayer == false)
        {
			ResetMouseMovementBlocker();
        }
	}
	
    private bool m_DidDisableMovementFromDialogue;
	/// <summary>
	/// Acts only when movement is currently enabled, so a dialogue never ends up restoring movement
	/// that something else had turned off. The ownership flag is set after ToggleMovement(false)
	/// because that call resets it to false.
	/// </summary>
	private void DialogueStarted(adv_DialogueTree a_DialogueTree)
	{
        if (m_MovementEnabled == true)
        {
            ToggleMovement(false);
            m_CanTakeDamage = false;
            m_DidDisableMovementFromDialogue = true;
            m_CanDoSkill = false;
        }
	}
	
	/// <summary>
	/// Undoes DialogueStarted only if that call took movement away. Any ToggleMovement(false)
	/// during the dialogue clears the flag, and then the dialogue's end leaves movement off.
	/// </summary>
	private void DialogueEnded(adv_DialogueTree a_DialogueTree)
	{
        if (m_DidDisableMovementFromDialogue == true)
        {
            m_CanTakeDamage = true;
            m_DidDisableMovementFromDialogue = false;
            ToggleMovement(true);
            m_CanDoSkill = true;
        }
	}

    /// <summary>
    /// Networked players get the base health bar, then (outside the courtyard) their gesture popup,
    /// telescope and following arrow, a heading colour chosen by Photon player index, a level and a
    /// name. The local player adopts the editor-assigned bar instead.
    /// </summary>
    protected override void SetupHealthBar()
    {
        if (m_IsNetworkedPlayer == true)
        {
            base.SetupHealthBar();

            if (Helper.InCourtyardScene() == false)
            {
                SetupPlayerGesturePopup();
                SetupPlayerTelescope();
                SetupPlayerFollowingArrow();

                int index = MultiplayerPhotonManager.GetPhotonPlayerIndex(m_MultiplayerController.m_PhotonPlayerOwner);
                // Indexes 0 to 4 each map to a fixed heading colour; any other index leaves the
                // label colour unchanged. The same index-to-colour mapping is used by the gesture
                // popup background.
                if (index == 0)
                {
                    m_HealthBar.headingLabel.color = default(Color).FromHex("#00E700");
                }
                else if (index == 1)
                {
                    m_HealthBar.headingLabel.color = default(Color).FromHex("#00D6FF");
                }
                else if (index == 2)
                {
                    m_HealthBar.headingLabel.color = default(Color).FromHex("#FFA500");
                }
                else if (index == 3)
                {
                    m_HealthBar.headingLabel.color = default(Color).FromHex("#D47AFF");
                }
                else if (index == 4)
                {
                    m_HealthBar.headingLabel.color = default(Color).FromHex("#FFD700");
                }
            }

            int playerLevel = 0;
            // The level comes from the owner's "level" custom property. If it does not parse as an
            // integer, LevelValue is left as it was.
            if (Int32.TryParse(m_MultiplayerController.m_PhotonPlayerOwner.customProperties["level"].ToString(), out playerLevel) == true)
            {
                m_HealthBar.LevelValue = playerLevel;
            }

            // With a model override, the heading shows the override's enum name, the level label
            // is hidden and the star icon is shown; otherwise the heading shows the "charName"
            // property and the level.
            if (m_MultiplayerController.m_CurrentAppearance.m_PlayerModelOverride != (int)PlayerAppearanceData.CharacterModelOverride.None)
            {
                m_HealthBar.headingLabel.text = ((PlayerAppearanceData.CharacterModelOverride)m_MultiplayerController.m_CurrentAppearance.m_PlayerModelOverride).ToString();
                m_HealthBar.LevelLabelActive = false;

                m_HealthBar.m_PlayerStarIcon.gameObject.SetActive(true);
            }
            else
            {
                m_HealthBar.headingLabel.text = m_MultiplayerController.m_PhotonPlayerOwner.customProperties["charName"].ToString();
                m_HealthBar.LevelLabelActive = true;

                m_HealthBar.m_PlayerStarIcon.gameObject.SetActive(false);
            }

            if (m_ShowMultiplayerHealthBar == false)
            {
                foreach (UIWidget widget in m_HealthBar.GetComponentsInChildren<UIWidget>())
                {
                    widget.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Without an in-game bar only a warning is logged. In the courtyard the manager's
            // existing local gesture popup is instead pointed at this player and its transform.
            if (m_HealthBarInGame == null)
            {
                Debug.LogWarning("Main Player's Health Bar not set up in Editor.");

                if (Helper.InCourtyardScene() == true)
                {
                    MultiplayerGesturesManager.instance.m_LocalPlayerGesturePopup.m_PlayerCombatant = this;
                    MultiplayerGesturesManager.instance.m_LocalPlayerGesturePopup.m_Follow.m_TargetTransform = m_Transform;
                }
            }
            else
            {
                m_HealthBar = m_HealthBarInGame;
                m_HealthBar.SetCombatant(this);

                SetupPlayerGesturePopup(true);
            }
        }
    }


    /// <summary>
    /// Instantiates one arrow per networked player. Its diamond sprite is chosen by Photon index,
    /// and index 4 reuses the index 0 sprite. The arrow is registered with
    /// MultiplayerGesturesManager even when it lacks the follow script.
    /// </summary>
    protected void SetupPlayerFollowingArrow()
    {
        if (m_PlayerArrow != null)
        {
            PlayerFollowingArrow PlayerArrowInstance = (PlayerFollowingArrow)GameObject.Instantiate(m_PlayerArrow);
            PlayerArrowInstance.m_PlayerCombatant = this;

            int index = MultiplayerPhotonManager.GetPhotonPlayerIndex(m_MultiplayerController.m_PhotonPlayerOwner);
            if (index == 0)
            {
                PlayerArrowInstance.m_DiamondSprite.spriteName = "Ingame_playerdirectiongreen_icon";
            }
            else if (index == 1)
            {
                PlayerArrowInstance.m_DiamondSprite.spriteName = "Ingame_playerdirectionteal_icon";
            }
            else if (index == 2)
            {
                PlayerArrowInstance.m_DiamondSprite.spriteName = "Ingame_playerdirectionorange_icon";
            }
            else if (index == 3)
            {
                PlayerArrowInstance.m_DiamondSprite.spriteName = "Ingame_playerdirectionpurple_icon";
            }
            else if (index == 4)
            {
                PlayerArrowInstance.m_DiamondSprite.spriteName = "Ingame_playerdirectiongreen_icon";
            }

            FollowTransformWithProjectionOffset offsetScript = PlayerArrowInstance.GetComponent<FollowTransformWithProjectionOffset>();
            // Assigned before the null check, so m_FollowOffset is null when the prefab has no
            // FollowTransformWithProjectionOffset.
            PlayerArrowInstance.m_FollowOffset = offsetScript;
            if (offsetScript != null)
            {
                // The arrow is parented under the health bar helper's transform. It projects from
                // the 3D camera into the 2D camera and sits at z -15.
                PlayerArrowInstance.transform.parent = HealthBarHelper.Instance.m_Transform;
                PlayerArrowInstance.transform.localScale = Vector3.one;
                PlayerArrowInstance.transform.localRotation = Quaternion.identity;
                PlayerArrowInstance.transform.localPosition = new Vector3(0, 0f, -15f); //stop from Z Fighting
                offsetScript.m_ViewCamera = HealthBarHelper.Instance.m_2DCamera;
                offsetScript.m_TargetViewCamera = HealthBarHelper.Instance.m_3DCamera;

                offsetScript.SetTargetTransform(m_Transform);
            }
            else
            {
                Debug.LogError("Player Arrow does not have a follow transform script on it on [" + gameObject.name + "].", this);
            }

            MultiplayerGesturesManager.instance.m_PlayerFollowingArrows.Add(PlayerArrowInstance);
        }
    }

    /// <summary>
    /// Local and networked players share this setup. a_LocalPlayer decides whether the instance
    /// becomes the manager's single local popup or joins its list of other players' popups. The
    /// popup follows m_HealthBarParent rather than the player's transform.
    /// </summary>
    protected void SetupPlayerGesturePopup(bool a_LocalPlayer = false)
    {
        if (m_PlayerGesturePopup != null)
        {
            PlayerGesturePopup PlayerGesturePopupInstance = (PlayerGesturePopup)GameObject.Instantiate(m_PlayerGesturePopup);
            PlayerGesturePopupInstance.m_PlayerCombatant = this;

            int index = MultiplayerPhotonManager.GetPhotonPlayerIndex(m_MultiplayerController.m_PhotonPlayerOwner);
            if (index == 0)
            {
                PlayerGesturePopupInstance.SetBackgroundColour(default(Color).FromHex("#00E700"));
            }
            else if (index == 1)
            {
                PlayerGesturePopupInstance.SetBackgroundColour(default(Color).FromHex("#00D6FF"));
            }
            else if (index == 2)
            {
                PlayerGesturePopupInstance.SetBackgroundColour(default(Color).FromHex("#FFA500"));
            }
            else if (index == 3)
            {
                PlayerGesturePopupInstance.SetBackgroundColour(default(Color).FromHex("#D47AFF"));
            }
            else if (index == 4)
            {
                PlayerGesturePopupInstance.SetBackgroundColour(default(Color).FromHex("#FFD700"));
            }

            FollowTransformWithProjectionOffset offsetScript = PlayerGesturePopupInstance.GetComponent<FollowTransformWithProjectionOffset>();
			if(offsetScript != null)
			{
				PlayerGesturePopupInstance.transform.parent = HealthBarHelper.Instance.m_Transform;
				PlayerGesturePopupInstance.transform.localScale = Vector3.one;
				PlayerGesturePopupInstance.transform.localRotation = Quaternion.identity;
                PlayerGesturePopupInstance.transform.localPosition = new Vector3(0, 0f, -100f); //stop from Z Fighting
				offsetScript.m_ViewCamera = HealthBarHelper.Instance.m_2DCamera;
				offsetScript.m_TargetViewCamera = HealthBarHelper.Instance.m_3DCamera;
                // Resets the follow script's initialised state before SetTargetTransform is
                // called.
                offsetScript.m_Initialised = false;
				
				offsetScript.SetTargetTransform(m_HealthBarParent);
			}
			else
			{
				Debug.LogError("Player Gesture Popup does not have a follow transform script on it on [" + gameObject.name + "].", this);
			}

            if (a_LocalPlayer == false)
            {
                MultiplayerGesturesManager.instance.m_PlayerGesturePopups.Add(PlayerGesturePopupInstance);
            }
            else
            {
                MultiplayerGesturesManager.instance.m_LocalPlayerGesturePopup = PlayerGesturePopupInstance;
            }

            // Every popup starts turned off.
            PlayerGesturePopupInstance.TurnOn(false);
        }
    }

    /// <summary>
    /// Uses the first room manager found in this order: MultiplayerRoomManager,
    /// MultiplayerRoomManager2, AnD_RoomManager. The two team-based managers need a "tm" property,
    /// where 0 means team one; without it no telescope is taken. The telescope is initialised with
    /// the player's Photon index.
    /// </summary>
    protected void SetupPlayerTelescope()
    {
        int index = MultiplayerPhotonManager.GetPhotonPlayerIndex(m_MultiplayerController.m_PhotonPlayerOwner);

        MultiCameraObject telescope = null;
        if (MultiplayerRoomManager.Instance != null)
        {
            telescope = MultiplayerRoomManager.Instance.GetNextAvailableTelescope();
        }
        else if (MultiplayerRoomManager2.Instance != null)
        {
            bool team1 = true;
            if (m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("tm") == true)
            {
                team1 = (((int)m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"]) == 0) ? true : false;

                telescope = MultiplayerRoomManager2.Instance.GetNextAvailableTelescope(team1);
            }
        }
        else if (AnD_RoomManager.Instance != null)
        {
            bool team1 = true;
            if (m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("tm") == true)
            {
                team1 = (((int)m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"]) == 0) ? true : false;

                telescope = AnD_RoomManager.Instance.GetNextAvailableTelescope(team1);
            }
        }

        if (telescope != null)
        {
            telescope.Initialise(index);
        }
    }
	
	/// <summary>
	/// Rebuilds m_Skills from scratch: the ranged weapon skill first, then the four equipped skill
	/// slots, then LoadSounds. The database is opened only if it was closed, and closed again only
	/// if this call opened it.
	/// </summary>
	protected override void SetupSkills()
	{
		try
		{
			m_Skills = new List<Skill_2>();
			
			bool openedDatabase = false;
			
			//
			// Open the database
			//
			if (DatabaseManagerSpiritAnimals.IsDatabaseOpen() == false)
			{
				openedDatabase = true;
				DatabaseManagerSpiritAnimals.OpenDatabase();
			}
			
			m_RangedWeaponSkills = new List<WeaponSkill_2>();
			
			// The weapon in the ranged slot decides the tag: a bow uses BowSkill1Tag and any other
			// weapon type uses CrossbowSkill1Tag. The cast assumes that slot holds an adv_Weapon.
			if ( (this.PlayerEquipmentData.m_EquippedItems[((int) EquipmentSlot.RANGED_WEAPON)] as adv_Weapon).m_WeaponType == WeaponClass.BOW)
			{
				DatabaseSkill dbSkill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill(BowSkill1Tag);

				if(dbSkill != null)
				{
				    dbSkill.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
					GameObject skillGameObject = dbSkill.Get3DAsset().Asset3DGameObject;
					
					if(skillGameObject != null)
					{
                        skillGameObject = GameObject.Instantiate(skillGameObject) as GameObject;
						skillGameObject.transform.parent = m_Transform;
						skillGameObject.transform.localPosition = Vector3.zero;

						WeaponSkill_2 wS = skillGameObject.GetComponent<WeaponSkill_2>();
						wS.m_SkillTag = dbSkill.GetSkillTag();
						// The instance is parented to the player at its local origin and tagged
						// with the database tag, so QueueNewAction and the ranged click handlers
						// can look it up by tag.
						m_RangedWeaponSkills.Add(wS);
					}
					else
					{
						Debug.LogError("Couldn't find skill gameobject for skill [" + dbSkill.GetSkillTag() + "]!");
						// When the skill asset has no GameObject, a null placeholder is appended
						// to m_Skills and m_RangedWeaponSkills gets no entry.
						m_Skills.Add(null);
					}
				}
			}
			else
			{
				DatabaseSkill dbSkill = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSkill(CrossbowSkill1Tag);
				
				if(dbSkill != null)
				{
				    dbSkill.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
					GameObject skillGameObject = dbSkill.Get3DAsset().Asset3DGameObject;
					
					if(skillGameObject != null)
					{
                        skillGameObject = GameObject.Instantiate(skillGameObject) as GameObject;
						skillGameObject.transform.parent = m_Transform;
						skillGameObject.transform.localPosition = Vector3.zero;

						WeaponSkill_2 wS = skillGameObject.GetComponent<WeaponSkill_2>();
						wS.m_SkillTag = dbSkill.GetSkillTag();
						m_RangedWeaponSkills.Add(wS);
					}
					else
					{
						Debug.LogError("Couldn't find skill gameobject for skill [" + dbSkill.GetSkillTag() + "]!");
						m_Skills.Add(null);
					}
				}
			}
			
			// Empty slots add nothing, so m_Skills can hold fewer than four entries and its
			// indexes can differ from slot indexes. ButtonPressed copes with a slot index beyond
			// the list count. Slots whose skill is not found, or has no asset, add a null
			// placeholder instead.
			for(int a_skillIndex = 0; a_skillIndex < 4; ++a_skillIndex)
			{
				if(!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[a_skillIndex]))
				{
					DatabaseSkill dbSkill = null;
					
					// A linear scan over the skill database by tag. The first skill whose tag
					// matches wins.
					foreach(DatabaseSkill ds in DatabaseManagerSpiritAnimals.m_DatabaseData.m_SkillsDatabase)
					{
						if(ds.GetSkillTag() == this.PlayerCombatData.m_EquippedSkills[a_skillIndex])
						{
							dbSkill = ds;
							break;
						}
					}
					
					if(dbSkill != null)
					{
					    dbSkill.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
						GameObject skillGameObject = dbSkill.Get3DAsset().Asset3DGameObject;
						
						if(skillGameObject)
						{
                            skillGameObject = GameObject.Instantiate(skillGameObject) as GameObject;
							skillGameObject.transform.parent = m_Transform;
							skillGameObject.transform.localPosition = Vector3.zero;

							Skill_2 skillToAdd = skillGameObject.GetComponent<Skill_2>();
							
							skillToAdd.m_SkillTag = dbSkill.GetSkillTag();
							skillToAdd.m_IconName = dbSkill.Get2DIconName();
							// The level comes from m_AttainedSkills, keyed by the same tag, so an
							// equipped tag must also be present there.
							skillToAdd.m_SkillLevel = this.PlayerCombatData.m_AttainedSkills[this.PlayerCombatData.m_EquippedSkills[a_skillIndex]];

                            // Behaviour values are looked up by the skill's behaviour class name
                            // and passed to the skill as overrides. A missing behaviour only logs
                            // and skips the overrides, while an empty dictionary is logged but
                            // still passed.
                            DatabaseBehaviour behaviour = DatabaseManagerSpiritAnimals.m_DatabaseData.GetBehaviourByClass(skillToAdd.m_BehaviourClassName);
                            if (behaviour == null)
                            {
                                Debug.LogError("[" + gameObject.name + "] Playercombatant: DatabaseBehaviour is null!");
                            }

                            Dictionary<string, object> behaviourDict = (behaviour != null) ? behaviour.GetBehaviourValues() : null;
                            if (behaviourDict == null)
                            {
                                Debug.LogError("[" + gameObject.name + "] Playercombatant: DatabaseBehaviour dict is null!");
                            }
                            else if (behaviourDict.Count < 1)
                            {
                                Debug.LogError("[" + gameObject.name + "] Playercombatant: DatabaseBehaviour dict is empty!");
                            }

                            if (behaviour != null)
                            {
                                skillToAdd.ReceiveOverrideDictionary(behaviourDict);
                            }

							m_Skills.Add(skillToAdd);
						}
						else
						{
							Debug.LogError("Couldn't find skill gameobject for skill [" + dbSkill.GetSkillTag() + "]!");
							m_Skills.Add(null);
						}
					}
					else
					{
						Debug.LogError("You have the skill [" + this.PlayerCombatData.m_EquippedSkills[a_skillIndex] + "] saved in slot [" + a_skillIndex + "], but couldn't find a database skill for it!");
						m_Skills.Add(null);
					}
				}
			}
			
			if (openedDatabase == true)
			{
				DatabaseManagerSpiritAnimals.CloseDatabase();
			}
			
			LoadSounds();
		}
		catch (Exception exc)
		{
			// Any exception ends setup at that point. The skills added so far are kept, and
			// LoadSounds may not have run.
			Debug.LogError("Exception caught setting up player skills. Exception is [" + exc + "].");
		}

		m_PlayerSkillsAndSoundLoaded = true;
		
		if(PlayerSkillsAndSoundLoaded != null)
		{
			PlayerSkillsAndSoundLoaded();
		}
	}
	
	/// <summary>
	/// Appends to m_Skills without clearing it, and applies no behaviour overrides. Afterwards
	/// InitSkills and LoadSkillGUI refresh the skills and buttons.
	/// </summary>
	public void LoadInSkillsInGame()
	{
		for(int a_skillIndex = 0; a_skillIndex < 4; ++a_skillIndex)
		{
			if(!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[a_skillIndex]))
			{
				DatabaseSkill dbSkill = null;
				
				foreach(DatabaseSkill ds in DatabaseManagerSpiritAnimals.m_DatabaseData.m_SkillsDatabase)
				{
					if(ds.GetSkillTag() == this.PlayerCombatData.m_EquippedSkills[a_skillIndex])
					{
						dbSkill = ds;
						break;
					}
				}
				
				if(dbSkill != null)
				{
				    dbSkill.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
					GameObject skillGameObject = dbSkill.Get3DAsset().Asset3DGameObject;
					
					if(skillGameObject != null)
					{
                        skillGameObject = GameObject.Instantiate(skillGameObject) as GameObject;
						skillGameObject.transform.parent = m_Transform;
						skillGameObject.transform.localPosition = Vector3.zero;

						Skill_2 skillToAdd = skillGameObject.GetComponent<Skill_2>();
						
						if (a_skillIndex == 3)
						{
                            // Only slot index 3 is scaled, by pet bond. The cooldown becomes
                            // cooldown × (2 − multiplier), so a multiplier of 1 leaves a 10 s
                            // cooldown at 10 s and a multiplier of 0 doubles it to 20 s.
                            float multiplier = PetLairData.m_BondAmount / (int)StaticVarAccessor.GetVariable("TIER_FINAL_BOND_MAX");
							skillToAdd.m_Cooldown += ((skillToAdd.m_Cooldown) * (1.0f - multiplier));						
						}
						
						skillToAdd.m_SkillTag = dbSkill.GetSkillTag();
						skillToAdd.m_IconName = dbSkill.Get2DIconName();
						skillToAdd.m_SkillLevel = this.PlayerCombatData.m_AttainedSkills[this.PlayerCombatData.m_EquippedSkills[a_skillIndex]];
						
						m_Skills.Add(skillToAdd);
					}
					else
					{
						Debug.LogError("Couldn't find skill gameobject for skill [" + dbSkill.GetSkillTag() + "]!");
						m_Skills.Add(null);
					}
				}
				else
				{
					Debug.LogError("You have the skill [" + this.PlayerCombatData.m_EquippedSkills[a_skillIndex] + "] saved in slot [" + a_skillIndex + "], but couldn't find a database skill for it!");
					m_Skills.Add(null);
				}
			}
		}
		
		InitSkills();
		LoadSkillGUI();

        //Explicitly Replace the 4th Charge Skills Sound - Done so we don't have to create individual charge skill per character just because the sounds change.
        if (JALVIBEXApplication.loadedLevelName == "scTutorial")
        {
            // The tutorial reads the charge sounds from one database constant, puts them on phase
            // 0 of every ChargeSkill_2, and asks SoundManager to load their clips. Sound tags that
            // are not found or are "none" are left out of the load list.
            string[] chargeSkillSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_CHARGE").GetStringValue().Split(',');

            foreach (Skill_2 skill in m_Skills)
            {
                if (skill is ChargeSkill_2)
                {
                    skill.m_SkillPhases[0].m_SoundsToPlay = chargeSkillSounds;
                }
            }

            List<SoundClip> soundClipList = new List<SoundClip>();
            for (int i = 0; i < chargeSkillSounds.Length; ++i)
            {
                DatabaseSoundAsset dbSound = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseSoundAsset(chargeSkillSounds[i]);

                if (dbSound != null && dbSound.GetSoundAssetTag() != "none")
                {
                    soundClipList.Add(dbSound.ToSoundClip());
                }
            }

            SoundManager.Instance.AddSoundsToLoad(soundClipList.ToArray());
        }
	}
	
	/// <summary>
	/// Fills the sound tag arrays from comma-separated database constants. Each weapon uses its own
	/// swing and hit lists when they are non-empty, and otherwise falls back to the constant for
	/// its weapon class. Melee and ranged weapon skills then get these lists, each equipped skill
	/// gets the sounds for its type, and the pickup, quest, footstep and level-up arrays are filled
	/// last.
	/// </summary>
	protected void LoadSounds()
	{
		
		//
		// OnHit and OnDefeated Sounds
		//
		
		m_CSoundManager.m_OnHitSoundTags = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_ONHIT").GetStringValue().Split(',');
		m_CSoundManager.m_OnDefeatedSoundTags = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("DUN_QUEST_FAILURE").GetStringValue().Split(',');
		
		//
		// Weapon Sounds
		//
		
		DatabaseWeapon weaponData = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseWeapon(m_Weapon.m_ItemTag);
		WeaponClass weaponClass = m_Weapon.m_WeaponType;
		
		if(weaponData.GetWeaponSwingSounds().Length == 0)
		{
			string weaponConstant = DatabaseConstants.GetWeaponClassSound(weaponClass,true);
			string constant = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant(weaponConstant).GetStringValue();
			string[] soundStrings = constant.Split(',');
			m_Weapon.m_SwingSounds = soundStrings;
		}
		else
		{
			m_Weapon.m_SwingSounds = weaponData.GetWeaponSwingSounds();
		}
		
		if(weaponData.GetWeaponHitSounds().Length == 0)
		{
			string weaponConstant = DatabaseConstants.GetWeaponClassSound(weaponClass,false);
			string constant = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant(weaponConstant).GetStringValue();
			string[] soundStrings = constant.Split(',');
			m_Weapon.m_HitSounds = soundStrings;
		}
		else
		{
			m_Weapon.m_HitSounds = weaponData.GetWeaponHitSounds();
		}

		DatabaseWeapon rangedWeaponData = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseWeapon(m_RangedWeapon.m_ItemTag);
		WeaponClass rangedWeaponClass = m_RangedWeapon.m_WeaponType;
		
		if(rangedWeaponData.GetWeaponSwingSounds().Length == 0)
		{
			string weaponConstant = DatabaseConstants.GetWeaponClassSound(rangedWeaponClass, true);
			string constant = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant(weaponConstant).GetStringValue();
			string[] soundStrings = constant.Split(',');
			m_RangedWeapon.m_SwingSounds = soundStrings;
		}
		else
		{
			m_RangedWeapon.m_SwingSounds = rangedWeaponData.GetWeaponSwingSounds();
		}
		
		if(rangedWeaponData.GetWeaponHitSounds().Length == 0)
		{
			string weaponConstant = DatabaseConstants.GetWeaponClassSound(rangedWeaponClass, false);
			string constant = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant(weaponConstant).GetStringValue();
			string[] soundStrings = constant.Split(',');
			m_RangedWeapon.m_HitSounds = soundStrings;
		}
		else
		{
			m_RangedWeapon.m_HitSounds = rangedWeaponData.GetWeaponHitSounds();
		}
		
		// Melee weapon skills play the swing sounds in phase 0 and the hit sounds in phase 1.
		// Ranged weapon skills play their firing sound in phase 1, and the hit list goes to the
		// arrow itself.
		foreach(WeaponSkill_2 ws in m_WeaponSkills)
		{
			ws.m_SkillPhases[0].m_SoundsToPlay = m_Weapon.m_SwingSounds;
			ws.m_SkillPhases[1].m_SoundsToPlay = m_Weapon.m_HitSounds;
		}
		
		foreach(WeaponSkill_2 ws in m_RangedWeaponSkills)
		{
			ws.m_SkillPhases[1].m_SoundsToPlay = m_RangedWeapon.m_SwingSounds;
			
			if(ws is RangedWeaponSkill_2)
			{
				((RangedWeaponSkill_2) ws).m_ArrowHitSounds = m_RangedWeapon.m_HitSounds;
			}
		}
		
		// An else-if chain on the skill's runtime type, so only the first matching type is used. A
		// subclass listed after its base class would get the base class's sounds. Null entries
		// match no type and are skipped.
		foreach(Skill_2 s in m_Skills)
		{
			if(s is BurstSkill_2)
			{
				s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_BURST").GetStringValue().Split(',');
			}
			else if(s is ChargeSkill_2)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_CHARGE").GetStringValue().Split(',');
			}
			else if(s is WallOfThornsSkill_2)
			{
				s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_THORNS").GetStringValue().Split(',');
			}
			else if(s is HealSkill_2)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_HEAL").GetStringValue().Split(',');
			}
			else if(s is StickySapSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_SAP").GetStringValue().Split(',');
			}
			else if(s is DecoySkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_DECOY").GetStringValue().Split(',');
			}
			else if(s is FoxSpeedSkill_g)
			{
				s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_FFRENZY").GetStringValue().Split(',');
			}
			else if(s is FoxTailSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_FTAIL").GetStringValue().Split(',');
			}
			else if(s is CascadeSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_PAVALANCHE").GetStringValue().Split(',');
			}
			else if(s is IcebergSkill_g)
			{
				// The iceberg constant holds two tags. The first is the cast sound and the second
				// the explosion tag, so the constant needs at least two comma-separated entries.
				string[] icebergSkillConstants = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_ICEBERG").GetStringValue().Split(',');
				
				s.m_SkillPhases[0].m_SoundsToPlay = new string[] {icebergSkillConstants[0]};
				(s as IcebergSkill_g).m_ExplodeSoundTag = icebergSkillConstants[1];
			}
			else if(s is GetOverHereSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_TAMBUSH").GetStringValue().Split(',');
			}
			else if(s is TigerClawSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_TCLAW").GetStringValue().Split(',');
			}
			else if(s is EmberSeedSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_KDEMBER").GetStringValue().Split(',');
			}
			else if(s is KomodoPoisonChainSkill_g)
			{
				s.m_SkillPhases[0].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_KDPOISON").GetStringValue().Split(',');
			}
			else if(s is ThunderStormSkill)
			{
				s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_THUNDERSTORM").GetStringValue().Split(',');
			}
			else if(s is AimedShotSkill_2)
			{
				s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_AIMEDSHOT").GetStringValue().Split(',');
			}
			else if(s is LeechSkill_2)
			{
				s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_LIFELEECH").GetStringValue().Split(',');
			}
            else if (s is BananaSkill)
            {
                s.m_SkillPhases[1].m_SoundsToPlay = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_SKILL_BANANATOSS").GetStringValue().Split(',');
            }
		}
		
		m_GoldPickupSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_LOOT_GOLD").GetStringValue().Split(',');
        m_XPPickupSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_LOOT_EXP").GetStringValue().Split(',');
        m_ItemPickupSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_LOOT_ITEM_PICKUP").GetStringValue().Split(',');
        // Each footstep plays a single sound, so only the first tag of its constant is kept.
        m_Footstep1Sound = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_FOOTSTEP_1").GetStringValue().Split(',')[0];
        m_Footstep2Sound = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_FOOTSTEP_2").GetStringValue().Split(',')[0];
        m_QuestUpdateSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("DUN_QUEST_UPDATE").GetStringValue().Split(',');
        m_QuestCompleteSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("DUN_QUEST_COMPLETE").GetStringValue().Split(',');
		m_LevelUpSounds = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseConstant("PLAYER_LEVEL_UP").GetStringValue().Split(',');
	}

    /// <summary>
    /// Hooks steering arrival, resets health and the death count, and waits for the loading screen
    /// to hide when one is showing before input is enabled. Armour perks start here outside PvP,
    /// and after base.Start the Photon view id and scene flags are stored and the tutorial slow is
    /// applied.
    /// </summary>
    public override void Start()
	{
		// m_TK is found once here. Update reads its delta time and pause state every frame.
		m_TK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		
		m_SteeringAgent.OnSteeringRequestSucceeded += this.SteeringRequestCompleted;
        m_CurrentHealth = m_MaxHealth;

        NumDeaths = 0;
		
		// This check uses the combatant id as it stands before base.Start; the Photon view id is
		// assigned to it only after base.Start below.
		if(m_MultiplayerCombatantID >= 0)
		{
			m_LocalCurrentHealth = m_LocalMaxHealth;
		}
		
		// LoadSkillGUI runs again whenever the skills finish loading from the database, so the
		// buttons match the skills that exist.
		LoadedSkillsFromDB += this.LoadSkillGUI;
		
		// If the loading screen is up, LoadingFinished runs when it hides; otherwise it runs now.
		// Either way tap input stays blocked until it has run.
		if (LoadingScreen.IsLoadingScreenActive)
		{
			LoadingScreen.OnLoadingScreenHidden += this.LoadingFinished;
		}
		else 
		{
			LoadingFinished();
		}

        InitHealthBarForegroundSprite();

        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) == false)
        {
            InitArmorPerks();
        }

        m_LastPosition = m_Transform.position;

        base.Start();

        if (m_MultiplayerController != null && m_MultiplayerController.m_PhotonView != null)
        {
            m_MultiplayerCombatantID = m_MultiplayerController.m_PhotonView.viewID;
        }

        m_InMultiplayer = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any);
        m_InMultiplayer1 = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid);
        m_InMultiplayer2 = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP);
        m_InCourtyard = Helper.InCourtyardScene();

        // Assigning m_MoveSpeed through the setter applies the 0.35 factor. For example, a move
        // speed of 4 becomes 1.4, and UpdateMovementSpeed then passes it to the steering agent and
        // animation.
        m_SlowedInTutorial = Application.loadedLevelName == "scTutorial";
        if (m_SlowedInTutorial == true)
        {
            float oldSpeed = CurrentSpeed;
            CurrentSpeed = m_MoveSpeed;

            UpdateMovementSpeed(oldSpeed, CurrentSpeed);
        }
	}

    public void ReInit_Perk_AllyBonusXP()
    {
        Init_Perk_AllyBonusXP();
    }

    /// <summary>
    /// Each perk initialiser has its own try/catch, so an empty slot that throws in one check does
    /// not stop the others from running.
    /// </summary>
    public void InitArmorPerks()
    {
        Init_Perk_LowHealthMoreDamage();
        Init_Perk_SameTargetDamageAccumulator();
        Init_Perk_MoreEnemiesMoreDamage();
        Init_Perk_BurningFootprints();
        Init_Perk_AllyBonusXP();
    }

	/// <summary>
	/// Unsubscribes itself first; removing a handler that was never added is harmless. It then
	/// enables tap input and shows the melee weapon.
	/// </summary>
	private void LoadingFinished()
	{
		LoadingScreen.OnLoadingScreenHidden -= this.LoadingFinished;

		m_LoadingFinished = true;
		
        SwitchToMelee();
	}

	/// <summary>
	/// Buttons exist only for the local player outside the courtyard and the treasure room. Each of
	/// the four slots gets its skill's tag, level and icon from m_SkillDictionary, or the
	/// placeholder "Empty" with level -1 when nothing is equipped.
	/// </summary>
	public void LoadSkillGUI()
	{
		//
		// Check if we are loading the campfire scene.
		// If we are don't bother with this as we don't have any skillbar
		//
		if (Helper.InCourtyardScene() == false &&
            JALVIBEXApplication.loadedLevelName != "TreasureRoom" &&
			m_IsNetworkedPlayer == false)
		{
			if(!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[0]))
			{
                // The dictionary indexer throws if the equipped tag has no entry, so the skills
                // must be loaded before this runs.
                Skill_2 skill1 = m_SkillDictionary[this.PlayerCombatData.m_EquippedSkills[0]];
				m_SkillButtons[0].Initialise(skill1.m_SkillTag, skill1.m_SkillLevel, skill1.m_IconName, this);
			}
			else
			{
				m_SkillButtons[0].Initialise(String.Empty, -1, @"Empty", this);
			}
			
			if(!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[1]))
			{
                Skill_2 skill2 = m_SkillDictionary[this.PlayerCombatData.m_EquippedSkills[1]];
				m_SkillButtons[1].Initialise(skill2.m_SkillTag, skill2.m_SkillLevel, skill2.m_IconName, this);
			}
			else
			{
				m_SkillButtons[1].Initialise(String.Empty, -1, @"Empty", this);
			}
			
			if(!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[2]))
			{
                Skill_2 skill3 = m_SkillDictionary[this.PlayerCombatData.m_EquippedSkills[2]];
				m_SkillButtons[2].Initialise(skill3.m_SkillTag, skill3.m_SkillLevel, skill3.m_IconName, this);
			}
			else
			{
				m_SkillButtons[2].Initialise(String.Empty, -1, @"Empty", this);
			}
			
			if(!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[3]))
			{
                Skill_2 skill4 = m_SkillDictionary[this.PlayerCombatData.m_EquippedSkills[3]];
				m_SkillButtons[3].Initialise(skill4.m_SkillTag, skill4.m_SkillLevel, skill4.m_IconName, this);
			}
			else
			{
				m_SkillButtons[3].Initialise(String.Empty, -1, @"Empty", this);
			}
		}
	}
	
	/// <summary>
	/// Seconds left on the poisoned health bar effect. StartPoisonedHealthBar only ever raises it,
	/// and Update counts it down.
	/// </summary>
	protected float m_PoisonedFXDuration = 0f;
	protected bool m_isShowingPoisonedHealthBar = false;

    /// <summary>
    /// Set by the perk initialisers and read by GetAttacked and Update.
    /// m_Perk_canReflectProjectiles is only ever set true here.
    /// </summary>
    protected bool m_Perk_isUsingMoreEnemiesMoreDamage = false;
    protected bool m_Perk_canReflectProjectiles = false;
    protected bool m_Perk_usingLowHealthMoreDamage = false;
	/// <summary>
	/// Recomputed on every read of getPerk_AllyBonusHPMultiplier.
	/// </summary>
	protected int  m_Perk_AllyBonusHPStack = 0;

	/// <summary>
	/// The local player regenerates, animates, and turns input into queued actions while movement
	/// is enabled, the game is not paused and no settings, friends or dialogue UI is open. A
	/// networked player in the courtyard only animates from its velocity. In a raid every player
	/// adds to the run distance each frame.
	/// </summary>
	protected override void Update()
	{
        if(m_IsNetworkedPlayer == false)
        {
            RegenHealth();
        }

		//Apply New Visual Stuff
		if(m_Perk_usingLowHealthMoreDamage == true)
		{
			// The two 10s cancel, so the aura speed is (0.5 − health fraction) × 2. At a quarter
			// health that is 0.5, giving half the maximum emission rate, and at zero health it is
			// 1. At half health or above the value is zero or less.
			SetAuraEffectSpeed(((0.5f - (CurrentHealth / m_MaxHealth)) * 2f * 10f) / 10f);
		}
		base.Update();
		
        if(m_IsNetworkedPlayer == false)
        {
            // The target object has gone but its combatant is still highlighted, so the highlight
            // is turned off and the reference dropped.
            if (m_CurrentlyTargetedComb != null && m_CurrTarget == null)
            {
                m_CurrentlyTargetedComb.TurnOffHighlighting();

                m_CurrentlyTargetedComb = null;
            }

            float playerVelMagSq = CurrentVelocitySqrMagnitude;

            // Counts the poison effect down by frame time and ends it once it reaches zero.
            if (m_isShowingPoisonedHealthBar == true)
            {
                if (m_PoisonedFXDuration > 0f)
                {
                    m_PoisonedFXDuration -= scrTimeKeeper.Instance.f_deltaTime;
                }
                else
                {
                    EndPoisonedHealthBar();
                }
            }

            // Squared speed is compared with squared thresholds, which avoids a square root. A
            // walk minimum of 0.5, for example, compares against 0.25. Only the run branch takes
            // the square root, to set the animation speed.
            if (m_IsStunned == false)
            {
                if (playerVelMagSq < m_WalkMinVelocity * m_WalkMinVelocity)
                {
                    if (InCombat == true)
                    {
                        m_AnimManager.PlayAttackIdleAnimation();
                    }
                    else
                    {
                        m_AnimManager.PlayIdleAnimation();
                    }
                }
                else if (playerVelMagSq < m_RunMinVelocity * m_RunMinVelocity)
                {
                    m_AnimManager.PlayWalkAnimation();
                }
                else
                {
                    m_AnimManager.PlayRunAnimation();
                    m_SteeringAgent.UpdateAnimationSpeed(Mathf.Sqrt(playerVelMagSq));
                }
            }

            m_PostVisualInputTimer -= m_TK.f_deltaTime;

            if (m_MovementEnabled && !IsDead())
            {
                if (!m_TK.b_paused)
                {
                    if (m_SteeringAgent != null)
                    {
                        if (!SettingsPanel.m_SettingsPanelEnabled)
                        {
                            if (!FriendsListGUI.m_FriendsListGUIEnabled)
                            {
                                if (!adv_DialogueManager.m_DialogueManager.m_InDialogue)
                                {
									// Input waits until the multiplayer paper doll is ready.
									// Players without a controller or paper doll skip this check.
									if(m_MultiplayerController == null ||
										m_MultiplayerController.m_PaperDollMaker == null ||
										m_MultiplayerController.m_PaperDollMaker.IsReady == true)
									{
										TouchInputManager.InputState input = new TouchInputManager.InputState();
										// The touch-up mask covers ground, enemies and UI. The
										// touch-down mask also covers AttackableObject and is used
										// for right-click and multi-touch ranged attacks.
										LayerMask RecieveTouchUpLayerMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("EnemyClickable")) | (1 << LayerMask.NameToLayer("NGUI"));
										LayerMask TouchDownLayerMask = (1 << LayerMask.NameToLayer("Ground")) | (1 << LayerMask.NameToLayer("EnemyClickable")) | (1 << LayerMask.NameToLayer("AttackableObject")) | (1 << LayerMask.NameToLayer("NGUI"));

										bool touchedDown = false;
										bool inCourtyardLobbyMenu = false;

										if (m_InCourtyard &&
										CourtyardLobbyManager.Instance != null && CourtyardLobbyManager.Instance.CourtyardLobbyManagerActive())
										{
											inCourtyardLobbyMenu = true;
										}

										// A press counts only when fewer than two fingers are
										// down; two fingers are handled as a ranged attack further
										// on.
										if(TouchInputManager.GetDown(out input, true, RecieveTouchUpLayerMask, false) && Input.touchCount < 2)
										{
											touchedDown = true;
										}

										if(touchedDown == true)
										{
											// Tapping the UI while a skill is being visualised
											// stops every visualising skill. The flag set here
											// stops the same tap from also firing a skill button
											// this update.
											if((input.Hit != null) &&
											LayerMask.LayerToName(input.Hit.gameObject.layer) == "NGUI" &&
											IsVisualisingSkill())
											{
												m_bCancelledSkillVisualisationInPreviousUpdate = true;
												
												foreach(Skill_2 skill in m_Skills)
												{
													if(skill.m_IsVisualising)
													{
														skill.StopVisualising();
													}
												}
											}
										}
										else
										{
											m_bCancelledSkillVisualisationInPreviousUpdate = false;
										}

										// Runs every frame so a queued action starts as soon as
										// the running one becomes interruptible, even without new
										// input.
										ProcessQueue();

										// Resets the steering speed each frame from CurrentSpeed,
										// so speed changes take effect. While SpeedUpPlayer has
										// set running, its tripled speed is kept instead.
										if(!m_IsRunning)
										{
											m_SteeringAgent.m_maxSpeed = CurrentSpeed;
										}

                                        // A multi-tap on the first touch is treated like a second
                                        // finger and routed to the ranged attack branch instead of
                                        // movement.
                                        bool isTwoTouch = false;
                                        if (Input.touchCount > 0)
                                        {
                                            if (Input.GetTouch(0).tapCount > 1)
                                            {
                                                isTwoTouch = true;
                                            }
                                        }

                                        // Tap-to-move and melee need: no movement blockers, mouse
                                        // movement allowed, a single-finger press, no skill
                                        // visualisation now or in the blocker window, loading
                                        // finished, not paused, no courtyard lobby menu open and
                                        // no multi-tap. Anything else falls through to the ranged
                                        // branch.
                                        if (m_BlockingMouseMovementList.Count == 0 && m_CanMoveWithMouse && TouchInputManager.GetDown(out input, true, RecieveTouchUpLayerMask, false) && Input.touchCount < 2 &&
                                            !m_VisualisationTracker && m_PostVisualInputTimer <= 0 && m_LoadingFinished && !scrTimeKeeper.Instance.b_paused && !inCourtyardLobbyMenu && !isTwoTouch)
										{
                                            if (input.Hit != null)
                                            {
                                                if (LayerMask.LayerToName(input.Hit.gameObject.layer) == "Ground")
                                                {
                                                    // Holding either Shift key turns a ground or enemy
                                                    // click into a ranged shot at the clicked point.
                                                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                                                    {
                                                        AttemptRangedAttack(input);
                                                    }
                                                    else
                                                    {
														// A click on a walkable node moves there. In the
														// courtyard the open emote menu can swallow the
														// move, but the queued skill, target and attack
														// orders are still cleared.
														if (m_NavAgent.PathTerrain.IsNodeBlocked(m_NavAgent.PathTerrain.GetPathNodeIndex(input.RayHitData.point)) == false)
														{
															bool recievingEmoteKeyups = false;
															if(m_InCourtyard)
															{
																recievingEmoteKeyups = CourtyardNavManager.Instance.m_EmoteMenu.QueryInteractedStatus();
															}
															
															if(!recievingEmoteKeyups)
															{
																if (m_InCourtyard && m_IsNetworkedPlayer == false)
                                                                {
																	// In the courtyard, the local target point is also
																	// copied to the multiplayer controller.
																	m_MultiplayerController.m_CurrentTargetPos = input.RayHitData.point;
                                                                }

																QueueNewAction(new P_MoveAction(input.RayHitData.point, this));	
															}
															
															m_SkillIsQueued = false;
															
															if(m_CurrentQueuedSkill != null)
															{
																m_CurrentQueuedSkill.InterruptAction();
															}
															
															m_CurrentQueuedSkill = null;
															m_CurrTarget = null;
															m_CurrTargetCollider = null;
															m_AttackIsQueued = false;
														}
														else //find a node to move to under clicked point
														{
															// On a blocked node, the line from the click back
															// toward the player is split into 25 steps and the
															// first unblocked point is used. With the player at
															// (0,0,0) and a click at (10,0,0), moveBy is
															// (−0.4,0,0), so 10, 9.6 and so on down to 0.4 are
															// tried. If all are blocked nothing is queued and
															// the earlier orders stay.
															Vector3 moveTo = m_Transform.position - input.RayHitData.point;
															Vector3 moveBy = moveTo/25f;
															for(int a = 0; a < 25f; ++a)
															{
																if(m_NavAgent.PathTerrain.IsNodeBlocked(m_NavAgent.PathTerrain.GetPathNodeIndex(input.RayHitData.point + (a* moveBy))) == false)
																{
																	QueueNewAction(new P_MoveAction(input.RayHitData.point + (a* moveBy), this));
						
																	m_SkillIsQueued = false;
															
																	if(m_CurrentQueuedSkill != null)
																	{
																		m_CurrentQueuedSkill.InterruptAction();
																	}
															
																	m_CurrentQueuedSkill = null;
																	m_CurrTarget = null;
																	m_CurrTargetCollider = null;
																	m_AttackIsQueued = false;
																	break;
																}
															}
														}
                                                    }
                                                }
                                                else if (LayerMask.LayerToName(input.Hit.gameObject.layer) == "EnemyClickable")
                                                {
                                                    // Clicking an enemy either fires a ranged shot
                                                    // (Shift) or sets a melee target. A new target
                                                    // unhighlights the previous combatant and highlights
                                                    // the new one.
                                                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                                                    {
                                                        AttemptRangedAttack(input);
                                                    }
                                                    else if (m_CanDoMeleeAttack)
                                                    {
                                                        SelectionRingID comp = input.Hit.gameObject.GetComponent<SelectionRingID>();

                                                        Combatant comb = null;

                                                        if (comp != null)
                                                        {
                                                            comb = comp.m_Combatant;
                                                        }

                                                        m_CurrTarget = input.Hit.gameObject;
                                                        m_CurrTargetCollider = input.Hit;
                                                        m_CurrTargetPos = m_CurrTarget.transform.position;

                                                        if (comb != null)
                                                        {
                                                            if (m_CurrentlyTargetedComb != null)
                                                            {
                                                                m_CurrentlyTargetedComb.TurnOffHighlighting();
                                                            }

                                                            m_CurrentlyTargetedComb = comb;
                                                            comb.TurnOnHighlighting();

                                                            if (comb.GetComponent<Collider>() != null)
                                                            {
                                                                m_CurrTargetCollider = comb.GetComponent<Collider>();
                                                            }
                                                        }

                                                        // Queues a move only when both hold: the attack
                                                        // point is farther than melee range from the player,
                                                        // and the player is farther from the target than
                                                        // that point is. Otherwise the basic attack is
                                                        // queued straight away.
                                                        Vector3 attackPoint = GetPointToMoveToForAttackOrSkill(m_MeleeAttackRange);

                                                        if ((m_Transform.position - attackPoint).sqrMagnitude > m_MeleeAttackRange * m_MeleeAttackRange)
                                                        {

                                                            if ((m_Transform.position - m_CurrTargetPos).sqrMagnitude > (attackPoint - m_CurrTargetPos).sqrMagnitude)
                                                            {
                                                                QueueNewAction(new P_MoveAction(attackPoint, this));
                                                            }
                                                            else
                                                            {
                                                                QueueNewAction(new P_UseBasicAttack(this));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QueueNewAction(new P_UseBasicAttack(this));
                                                        }

                                                        // Stays set so later frames re-path when the target
                                                        // moves and re-attack when it is in range.
                                                        m_AttackIsQueued = true;
                                                    }
                                                }
                                            }
                                        }
										else
										{
											//Can't ranged attack if you are visualising a skill
											if (!IsVisualisingSkill() && m_CanDoRangedAttack == true &&
                                                (TouchInputManager.GetRMBDown(out input, true, TouchDownLayerMask, false) || Input.touchCount >= 2 || isTwoTouch == true))
											{
                                                // With two fingers or a multi-tap, the hit is read
                                                // again from the press using the touch-down mask, so
                                                // it comes from the tapped point.
                                                if (Input.touchCount >= 2 || isTwoTouch == true)
                                                {
                                                    TouchInputManager.GetDown(out input, true, TouchDownLayerMask, false);
                                                }
												
                                                if (input.Hit != null)
                                                {
                                                    // Makes the checks below exclusive, in order: an
                                                    // enemy, then an attackable banana that reacts to
                                                    // arrows, then the ground. The first match fires and
                                                    // the rest are skipped.
                                                    bool hasTriggeredDead = false;
													
                                                    if (!hasTriggeredDead &&
                                                        LayerMask.LayerToName(input.Hit.gameObject.layer) == "EnemyClickable" &&
                                                        input.Hit.gameObject.GetComponent<SelectionRingID>() != null)
                                                    {
                                                        Combatant comb = input.Hit.gameObject.GetComponent<SelectionRingID>().m_Combatant;

                                                        if (comb != null)
                                                        {
                                                            if (m_CurrentlyTargetedComb != null)
                                                            {
                                                                m_CurrentlyTargetedComb.TurnOffHighlighting();
                                                            }

                                                            m_CurrTargetCollider = input.Hit;
                                                            m_CurrTarget = input.Hit.gameObject;
                                                            m_CurrTargetPos = m_CurrTarget.transform.position;
                                                            m_CurrentlyTargetedComb = comb;
                                                            comb.TurnOnHighlighting();

                                                            // Picks one of the ranged weapon skills at random.
                                                            // An enemy hit here confirms that skill directly
                                                            // with the combatant as input, bypassing the action
                                                            // queue.
                                                            m_CurrentRangedWeaponSkillUsed = UnityEngine.Random.Range(0, m_RangedWeaponSkills.Count);
                                                            m_RangedWeaponSkills[m_CurrentRangedWeaponSkillUsed].ConfirmSkill(new SkillInput(comb));

                                                            hasTriggeredDead = true;
                                                        }
                                                    }

                                                    if (!hasTriggeredDead &&
                                                        LayerMask.LayerToName(input.Hit.gameObject.layer) == "AttackableObject")
                                                    {
                                                        bool hasConditionsChange = false;

                                                        BananaSkillInstance bananaSkillInstance = input.Hit.gameObject.GetComponent<BananaSkillInstance>();

                                                        if (!hasTriggeredDead && bananaSkillInstance != null)
                                                        {
                                                            // Only bananas whose arrow effect is trigger or
                                                            // destroy take a targeted shot; any other effect
                                                            // leaves the click for the ground check.
                                                            hasConditionsChange = hasConditionsChange || bananaSkillInstance.m_OnArrowCollide == BananaSkillInstance.EArrowEffect.eTrigger;
                                                            hasConditionsChange = hasConditionsChange || bananaSkillInstance.m_OnArrowCollide == BananaSkillInstance.EArrowEffect.eDestroy;

                                                            if (hasConditionsChange)
                                                            {
                                                                hasTriggeredDead = true;
                                                                AttemptTargetedRangedAttack(input);
                                                            }
                                                        }
                                                    }

                                                    if (!hasTriggeredDead && LayerMask.LayerToName(input.Hit.gameObject.layer) == "Ground")
                                                    {
                                                        hasTriggeredDead = true;

                                                        AttemptRangedAttack(input);
                                                    }
                                                }
                                            }
                                            else if (IsVisualisingSkill() && Input.GetMouseButtonUp(1))
                                            {
                                                // Releasing the right button while visualising
                                                // cancels the visualisation instead of firing.
                                                foreach (Skill_2 s in m_Skills)
                                                {
                                                    if (s.m_IsVisualising)
                                                    {
                                                        s.StopVisualising();
                                                    }
                                                }
                                            }
                                        }

                                        // Follow-up for a melee or skill target. A target that is
                                        // inactive, or whose parent DestructibleObject is dead, is
                                        // dropped together with the pending attack.
                                        if (m_CurrTarget != null && m_CanDoMeleeAttack)
                                        {
                                            DestructibleObject dstr_Obj = m_CurrTarget.transform.parent.gameObject.GetComponent<DestructibleObject>();
                                            if (!m_CurrTarget.activeInHierarchy || (dstr_Obj != null && dstr_Obj.IsDead()))//being extra safe with this, since otherwise attacking a destroyed object WILL CRASH
                                            {
                                                m_CurrTarget = null;
                                                m_CurrTargetCollider = null;
                                                m_AttackIsQueued = false;
                                            }
                                            else if (m_AttackIsQueued)
                                            {
                                                //position has changed
                                                if (m_CurrTarget.transform.position != m_CurrTargetPos)
                                                {
                                                    // When the target has moved, the attack point is
                                                    // recomputed. A move is queued if the player is out
                                                    // of range and the point is closer to the target
                                                    // than the player is; otherwise the attack is
                                                    // queued. With auto attack off, movement is
                                                    // cancelled after that single attack.
                                                    m_CurrTargetPos = m_CurrTarget.transform.position;

                                                    //
                                                    // Stop moving and after that, pathfind.
                                                    //

                                                    Vector3 atkPos = GetPointToMoveToForAttackOrSkill(m_MeleeAttackRange);

                                                    if ((m_Transform.position - atkPos).sqrMagnitude > m_MeleeAttackRange * m_MeleeAttackRange &&
                                                        (m_Transform.position - m_CurrTargetPos).sqrMagnitude > (atkPos - m_CurrTargetPos).sqrMagnitude)
                                                    {
                                                        //player not in range, need to move
                                                        QueueNewAction(new P_MoveAction(atkPos, this));

                                                        m_AttackIsQueued = true;
                                                    }
                                                    else if (m_AttackIsQueued)
                                                    {
                                                        //Attack the target
                                                        QueueNewAction(new P_UseBasicAttack(this));

                                                        if (!m_AutoAttackOn)
                                                        {
                                                            CancelMouseInputOrders();
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // For a stationary target, the attack is queued when
                                                    // either the range test or the closeness test
                                                    // passes, which mirrors the check used for a fresh
                                                    // click.
                                                    Vector3 atkPos = GetPointToMoveToForAttackOrSkill(m_MeleeAttackRange);

                                                    if ((m_Transform.position - atkPos).sqrMagnitude <= m_MeleeAttackRange * m_MeleeAttackRange || (m_Transform.position - m_CurrTargetPos).sqrMagnitude <= (atkPos - m_CurrTargetPos).sqrMagnitude)
                                                    {
                                                        QueueNewAction(new P_UseBasicAttack(this));

                                                        if (!m_AutoAttackOn)
                                                        {
                                                            CancelMouseInputOrders();
                                                        }
                                                    }
                                                }
                                            }
                                            else if (m_SkillIsQueued)
                                            {
                                                // Same approach logic for a queued skill, using the
                                                // skill's cast range. In range the skill action
                                                // itself is queued and the pending flag cleared;
                                                // otherwise the player moves toward the new point.
                                                if (m_CurrTarget.transform.position != m_CurrTargetPos)
                                                {
                                                    m_CurrTargetPos = m_CurrTarget.transform.position;

                                                    //
                                                    // Stop moving and after that, pathfind.
                                                    //

                                                    float skillRange = GetSkill(m_CurrentQueuedSkill.m_SkillTag).m_CastRange;

                                                    // Here the skill stays held in m_CurrentQueuedSkill
                                                    // after queueing, while the stationary branch below
                                                    // clears it.
                                                    Vector3 atkPos = GetPointToMoveToForAttackOrSkill(skillRange);

                                                    if ((m_Transform.position - atkPos).sqrMagnitude <= skillRange * skillRange)
                                                    {
                                                        QueueNewAction(m_CurrentQueuedSkill);

                                                        m_SkillIsQueued = false;

                                                    }
                                                    else
                                                    {
                                                        QueueNewAction(new P_MoveAction(atkPos, this));
                                                    }
                                                }
                                                else
                                                {
                                                    float skillRange = GetSkill(m_CurrentQueuedSkill.m_SkillTag).m_CastRange;

                                                    Vector3 atkPos = GetPointToMoveToForAttackOrSkill(skillRange);

                                                    if ((m_Transform.position - atkPos).sqrMagnitude <= skillRange * skillRange)
                                                    {
                                                        QueueNewAction(m_CurrentQueuedSkill);

                                                        m_SkillIsQueued = false;
                                                        m_CurrentQueuedSkill = null;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With no target, a short tap that started the current
                                            // move spawns a move marker. The tap must be released
                                            // within 0.2 s of the move action's time stamp, and
                                            // the previous marker is destroyed first.
                                            if (m_CurrentAction is P_MoveAction && m_MoveMarker != null)
                                            {
                                                if (TouchInputManager.JustUp() && scrTimeKeeper.Instance.f_time - ((P_MoveAction)m_CurrentAction).m_TimeSig < 0.2f)
                                                {
                                                    if (m_LastMoveMarker != null)
                                                    {
                                                        Destroy(m_LastMoveMarker);
                                                    }

                                                    m_LastMoveMarker = (GameObject)Instantiate(m_MoveMarker, ((P_MoveAction)m_CurrentAction).m_MoveTo, Quaternion.identity);
                                                }
                                            }
                                        }

                                        // A skill aimed at a position fires once the player is
                                        // within its cast range of that point; then movement is
                                        // cancelled so the player stops there.
                                        if (m_SkillIsQueued &&
                                            m_CurrTarget == null &&
                                            (m_Transform.position - m_CurrentQueuedSkill.m_SkillInput.m_TargetedPostion).sqrMagnitude <= GetSkill(m_CurrentQueuedSkill.m_SkillTag).m_CastRange * GetSkill(m_CurrentQueuedSkill.m_SkillTag).m_CastRange)
                                        {
                                            QueueNewAction(m_CurrentQueuedSkill);

                                            m_SkillIsQueued = false;
                                            m_CurrentQueuedSkill = null;

                                            CancelMouseInputOrders();
                                        }
									}
								}
							}
						}
					}
				}
			}

			// The visualisation ended this frame, so the input blocker timer starts and the
			// confirming tap does not become a move.
			if(m_VisualisationTracker && !IsVisualisingSkill())
			{
				m_PostVisualInputTimer = m_PostVisualInputBlocker;
			}
		
			m_VisualisationTracker = IsVisualisingSkill();
			
            ShoveHack();
		}
        else if(m_InCourtyard)
        {
            // Networked courtyard players compare their squared speed against the thresholds
            // themselves, without squaring the thresholds, to choose idle, walk or run.
            float playerVelMagSq = CurrentVelocitySqrMagnitude;

            if (playerVelMagSq < m_WalkMinVelocity)
            {
                m_AnimManager.PlayIdleAnimation();
            }
            else if (playerVelMagSq < m_RunMinVelocity)
            {
                m_AnimManager.PlayWalkAnimation();
            }
            else
            {
                m_AnimManager.PlayRunAnimation();
                m_SteeringAgent.UpdateAnimationSpeed(Mathf.Sqrt(playerVelMagSq));
            }
        }

        if (m_InMultiplayer1)
		{
            // Passes the squared displacement since the last frame. A step of 0.1 units adds 0.01.
            DungeonStateManager.instance.AddRunDistance(m_MultiplayerController.m_ProfileData.m_AccountName, (m_Transform.position - m_LastPosition).sqrMagnitude);
			m_LastPosition = m_Transform.position;
		}

    }
	
	public void SpeedUpPlayer()
	{
		// Triples the current speed and marks the player as running, so Update does not reset the
		// steering speed every frame. RestoreDefaultSpeed undoes both.
		m_SteeringAgent.m_maxSpeed = CurrentSpeed * 3f;
		m_IsRunning = true;
	}

	public void RestoreDefaultSpeed()
	{
		m_SteeringAgent.m_maxSpeed = CurrentSpeed;
		m_IsRunning = false;
	}

	/// <summary>
	/// Shows or hides both weapon holders and the player object together, and ties mouse movement
	/// to visibility.
	/// </summary>
	public void ShowPlayer(bool a_Active)
	{
		m_MeleeWeaponHolder.SetActive(a_Active);
		m_RangedWeaponHolder.SetActive(a_Active);
		
		m_CanMoveWithMouse = a_Active;
		
		this.gameObject.SetActive(a_Active);
	}
	
	/// <summary>
	/// Needs m_CurrTargetCollider to be set. Starts from the point on the target's bounds closest
	/// to the player, and refines it with a ray toward the bounds' centre. The result is a point
	/// that distance out from that contact toward the player, at the player's height.
	/// </summary>
	public Vector3 GetPointToMoveToForAttackOrSkill(float a_AttackOrSkillRange)
	{
		//so, we can't send this at the target. we need to move to them but we also need to attack them...
		//so we need to get a projection from us to them that is in the direction of exactly how long we want to be.
		//(distance from the center of the enemy)
		
        Vector3 ytherePos = m_CurrTargetCollider.ClosestPointOnBounds(m_Transform.position);
		Debug.DrawLine(ytherePos, ytherePos + new Vector3(0, 100, 0), Color.red, 1);
		Debug.DrawLine(m_Transform.position, m_Transform.position + new Vector3(0, 100, 0), Color.yellow, 1);

        // A ray from the player toward the target's bounds centre, tested against the
        // Enemy-RootDefault layer only. If it hits the target's own collider, the hit point
        // replaces the bounds point.
        Vector3 dir = (m_CurrTargetCollider.bounds.center - m_Transform.position);
        Ray ray = new Ray(m_Transform.position, dir);
        Debug.DrawRay(ray.origin, ray.direction, Color.blue, 1);

		LayerMask layerMask = (1 << LayerMask.NameToLayer("Enemy-RootDefault"));

        RaycastHit[] hits = Physics.RaycastAll(ray, 100f, layerMask);

        if (hits != null && hits.Length > 0)
        {
            for (int a = 0; a < hits.Length; ++a)
            {
                if (hits[a].collider == m_CurrTargetCollider)
                {
                    dir.y = 0;
                    dir.Normalize();

                    // The direction is flattened and normalised first, so the 0.1 pull-back is
                    // horizontal only.
                    ytherePos = hits[a].point - (dir * ATTACK_DISTANCE_FROM_TARGET);
					Debug.DrawLine(ytherePos, ytherePos + new Vector3(0, 100, 0), Color.magenta, 1);
                    break;
                }
            }
        }
				
        Vector3 ourToTheirPosFlattened = m_Transform.position - ytherePos;
        ourToTheirPosFlattened = new Vector3(ourToTheirPosFlattened.x, 0f, ourToTheirPosFlattened.z);

        // Stand-off distance is the range minus 0.25 plus the player's own capsule radius. A range
        // of 0.5 with a radius of 0.3 puts the point 0.55 from the contact point toward the
        // player. If the player is exactly on the contact point the direction is zero and the
        // contact point itself is returned.
        float distTarg = a_AttackOrSkillRange - 0.25f;

        //HACK: Remove this and add general way to load player/enemy radiuses from somewhere.
        if (m_MyCapsuleColliderRadius < 0)
        {
            // The radius is read once and cached; the −1 initial value marks it as not yet read.
            m_MyCapsuleColliderRadius = GetComponent<CapsuleCollider>().radius;
        }

        distTarg += m_MyCapsuleColliderRadius;

        Vector3 projVec = ourToTheirPosFlattened.normalized * distTarg;
        Vector3 newTargetPos = ytherePos + projVec;
		
		newTargetPos.y = m_Transform.position.y;

        Debug.DrawLine(newTargetPos, newTargetPos + new Vector3(0, 100, 0), Color.blue, 1);

        return newTargetPos;
	}
	
	/// <summary>
	/// Turns toward where the target is when called, over 0.2; later target movement is not
	/// tracked.
	/// </summary>
	public void TurnToFaceCurrTarget()
	{
		if(m_CurrTarget != null)
		{
			StartCoroutine(TurnToFaceTarget(m_CurrTarget.transform.position, 0.2f));
		}
	}
	
	/// <summary>
	/// Marks a skill as pending and starts moving. A position target walks to that point, or to the
	/// nearest unblocked point on the line back toward the player (the same 25-step search as
	/// ground clicks). A combatant target becomes m_CurrTarget so Update's queued-skill branch can
	/// chase it.
	/// </summary>
	public void QueueMoveSkill(P_UseSkillAction a_NewSkillAction)
	{
        m_AttackIsQueued = false;
        m_SkillIsQueued = true;

        m_CurrentQueuedSkill = a_NewSkillAction;
		m_CurrTarget = null;
        m_CurrTargetCollider = null;
		
		if(a_NewSkillAction.m_SkillInput.m_TargetedCombatant == null)
		{
			if(m_NavAgent.PathTerrain.IsNodeBlocked(m_NavAgent.PathTerrain.GetPathNodeIndex(a_NewSkillAction.m_SkillInput.m_TargetedPostion)) == false)
			{
				// A move action is queued here, not a skill, so QueueNewAction does not clear the
				// pending skill flag set above.
				QueueNewAction(new P_MoveAction(a_NewSkillAction.m_SkillInput.m_TargetedPostion, this));	
			}
			else
			{
				Vector3 moveTo = m_Transform.position - a_NewSkillAction.m_SkillInput.m_TargetedPostion;
				Vector3 moveBy = moveTo/25f;
				for(int a = 0; a < 25f; ++a)
				{
					if(m_NavAgent.PathTerrain.IsNodeBlocked(m_NavAgent.PathTerrain.GetPathNodeIndex(a_NewSkillAction.m_SkillInput.m_TargetedPostion + (a* moveBy))) == false)
					{
						QueueNewAction(new P_MoveAction(a_NewSkillAction.m_SkillInput.m_TargetedPostion + (a* moveBy), this));	
						break;
					}
				}
			}
		}
		else
		{
			m_CurrTarget = a_NewSkillAction.m_SkillInput.m_TargetedCombatant.m_GameObject;
			m_CurrTargetPos = m_CurrTarget.transform.position;
			QueueNewAction(new P_MoveAction(m_CurrTargetPos, this));	
		}
	}

	/// <summary>
	/// Drops the new action if it would only repeat an action already running. Otherwise a new
	/// skill cancels any skill still waiting for range. The single slot is then overwritten, so the
	/// latest request wins, and ProcessQueue runs at once.
	/// </summary>
	public void QueueNewAction(PlayerAction a_NewAction)
	{
		// Rejects a skill with the same tag as the running skill while that skill is active. The
		// log is skipped for the two ranged weapon tags.
		if( (a_NewAction is P_UseSkillAction) && (m_CurrentAction is P_UseSkillAction) &&
			(a_NewAction as P_UseSkillAction).m_SkillTag == (m_CurrentAction as P_UseSkillAction).m_SkillTag &&
			m_SkillDictionary[(m_CurrentAction as P_UseSkillAction).m_SkillTag].m_IsActive)
		{
			if ((a_NewAction as P_UseSkillAction).m_SkillTag != BowSkill1Tag &&
				(a_NewAction as P_UseSkillAction).m_SkillTag != CrossbowSkill1Tag)
			{
				Debug.Log("Not going to do skill because it is currently active... " + (a_NewAction as P_UseSkillAction).m_SkillTag);
			}
			
			return;
		}
		
		// A new basic attack is ignored while the current basic attack's weapon skill is still
		// active.
		if( (a_NewAction is P_UseBasicAttack) && (m_CurrentAction is P_UseBasicAttack) &&
			GetSkill(m_WeaponSkills[m_CurrentWeaponSkillUsed].m_SkillTag).m_IsActive)
		{
			return;
		}
		
		// Rejects a skill action equal (per IsEqualTo) to the running one while it is active.
		if( (a_NewAction is P_UseSkillAction) && (m_CurrentAction is P_UseSkillAction) &&
			(m_CurrentAction as P_UseSkillAction).IsEqualTo(a_NewAction as P_UseSkillAction) &&
			GetSkill((m_CurrentAction as P_UseSkillAction).m_SkillTag).m_IsActive)
		{
			return;
		}

        if ((a_NewAction is P_UseSkillAction) && m_SkillIsQueued)
        {
            m_SkillIsQueued = false;

            if(m_CurrentQueuedSkill != null)
            {
                m_CurrentQueuedSkill.InterruptAction();
            }

            m_CurrentQueuedSkill = null;
        }

		m_PlayerActionQueue = a_NewAction;

        ProcessQueue();
	}

    /// <summary>
    /// With nothing running, a queued action starts at once. With something running, it is
    /// interrupted and replaced only if it reports CanBeInterrupted; otherwise the queued action
    /// waits and the next call tries again.
    /// </summary>
    private void ProcessQueue()
    {
        if (m_CurrentAction != null)
        {
            if (m_CurrentAction.CanBeInterrupted())
            {
                if (m_PlayerActionQueue != null)
                {
                    m_CurrentAction.InterruptAction();
                    m_CurrentAction = null;

                    m_CurrentAction = m_PlayerActionQueue;
                    m_PlayerActionQueue = null;

                    m_CurrentAction.CallAction();
                }
            }
        }
        else
        {
            if (m_PlayerActionQueue != null)
            {
                m_CurrentAction = m_PlayerActionQueue;
                m_PlayerActionQueue = null;

                m_CurrentAction.CallAction();
            }
        }
    }
	
    /// <summary>
    /// Reaching the steering target stops the player unless a melee attack is pending, in which
    /// case Update keeps driving the chase.
    /// </summary>
    private void SteeringRequestCompleted() {
		if(!m_AttackIsQueued) {
            CancelMouseInputOrders();
        }
    }
	
	public override void InterruptCurrentActions()
	{
		base.InterruptCurrentActions();
		
		CancelMouseInputOrders();
	}

    public void ClearCurrentTarget()
    {
        m_CurrTarget = null;
    }
	
	/// <summary>
	/// Velocity is zeroed only when the steering agent is not locked; the active navigation request
	/// is cancelled every time.
	/// </summary>
	public void CancelMouseInputOrders()
	{
        if (m_SteeringAgent != null && !m_SteeringAgent.IsLocked()) {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
		
		m_NavAgent.CancelActiveRequest(true);
	}
	
	/// <summary>
	/// Also enables or disables the steering component. Disabling clears the dialogue ownership
	/// flag, so a dialogue that ends later does not turn movement back on, and cancels pathing and
	/// optionally plays idle.
	/// </summary>
	public void ToggleMovement(bool a_CanMove, bool a_GoIdle = true)
	{
		m_MovementEnabled = a_CanMove;

        ((Behaviour)m_SteeringAgent).enabled = a_CanMove;
		if(!a_CanMove)
		{
            m_DidDisableMovementFromDialogue = false;
			m_NavAgent.CancelActiveRequest(true);
			if(a_GoIdle == true)
			{
				m_AnimManager.PlayIdleAnimation();
			}
		}
	}
	
	/// <summary>
	/// The base initialisation runs first. The navigation agent is fetched here, and the speed goes
	/// through the CurrentSpeed setter so the scene multiplier applies.
	/// </summary>
	protected override void InitialiseVariables()
	{
		base.InitialiseVariables();
		
		m_SteeringAgent.m_maxSpeed = m_OriginalMoveSpeed;
        m_NavAgent = GetComponent<NavigationAgentComponent>();

		CurrentSpeed = m_OriginalMoveSpeed;
		
		EnableButtons();
	}

    /// <summary>
    /// Any move speed change from the base class is passed through the CurrentSpeed setter, so the
    /// scene multiplier applies to it too.
    /// </summary>
    public override void UnitMoveSpeedChanged(float prevValue, float newValue) {
        base.UnitMoveSpeedChanged(prevValue, newValue);
        CurrentSpeed = newValue;
    }
	
	/// <summary>
	/// Networked players never subscribe. Each call adds the handlers again, so calling it twice
	/// makes each button fire twice.
	/// </summary>
	public void EnableButtons()
	{
		if(!m_IsNetworkedPlayer)
		{
			ButtonInputManager.ActionButtonPressed += AttackButtonPressed;

			ButtonInputManager.Button1Pressed += Button1Pressed;
			ButtonInputManager.Button2Pressed += Button2Pressed;
			ButtonInputManager.Button3Pressed += Button3Pressed;
			ButtonInputManager.Button4Pressed += Button4Pressed;

			ButtonInputManager.GodModeTriggered += GodModeActivated;
			ButtonInputManager.FastModeTriggered += FastModeActivated;
			ButtonInputManager.PowerModeTriggered += PowerModeActivated;
		}
	}
	
	/// <summary>
	/// Runs whatever the player type, since removing a handler that was never added does nothing.
	/// </summary>
	public void DisableButtons()
	{
		ButtonInputManager.ActionButtonPressed -= AttackButtonPressed;

		ButtonInputManager.Button1Pressed -= Button1Pressed;
		ButtonInputManager.Button2Pressed -= Button2Pressed;
		ButtonInputManager.Button3Pressed -= Button3Pressed;
		ButtonInputManager.Button4Pressed -= Button4Pressed;
		
		ButtonInputManager.GodModeTriggered -= GodModeActivated;
		ButtonInputManager.FastModeTriggered -= FastModeActivated;
		ButtonInputManager.PowerModeTriggered -= PowerModeActivated;
	}

	protected void FastModeActivated(bool a_Activated)
	{
	}
	
	protected void PowerModeActivated()
	{
	}
	
	protected void GodModeActivated()
	{
		// Each trigger flips god mode on or off.
		m_GodMode = !m_GodMode;
    }
	
	private void Button1Pressed(bool a_Pressed) {
		ButtonPressed(0, a_Pressed);
	}
	
	private void Button2Pressed(bool a_Pressed) {
		ButtonPressed(1, a_Pressed);
	}
	
	private void Button3Pressed(bool a_Pressed) {
		ButtonPressed(2, a_Pressed);
	}
	
	private void Button4Pressed(bool a_Pressed) {
		ButtonPressed(3, a_Pressed);
	}
	
	/// <summary>
	/// Fires the skill equipped in slot a_Index when skills are allowed and it is not already
	/// active. When the slot index is beyond m_Skills' count, the slot index is cast to
	/// DatabaseSkill.SkillType and the first skill in the matching class family is used for the
	/// click flag instead.
	/// </summary>
	private void ButtonPressed(int a_Index, bool a_Pressed)
	{	
        if (m_CanDoSkill)
        {

            Debug.Log("Skill button for skill index: " + a_Index + " pressed!");
            
            if (!String.IsNullOrEmpty(this.PlayerCombatData.m_EquippedSkills[a_Index]))
            {
                int skillIndex = a_Index;
                string skillTag = this.PlayerCombatData.m_EquippedSkills[a_Index];

                if (!m_SkillDictionary[skillTag].m_IsActive)
                {
                    //Non hard coded indexes
                    if (a_Index >= m_Skills.Count)
                    {
                        DatabaseSkill.SkillType skillType = (DatabaseSkill.SkillType)a_Index;

                        for (int skInd = 0; skInd < m_Skills.Count; ++skInd)
                        {
                            Skill_2 archeType = m_Skills[skInd];

                            // Class families: charge and burst count as OFFENSIVE, heal and decoy
                            // as DEFENSIVE, wall of thorns and sticky sap as POTION, and every
                            // other skill as ANIMAL. If no family matches, the index stays at
                            // a_Index.
                            if (archeType is ChargeSkill_2 || archeType is BurstSkill_2)
                            {
                                if (skillType == DatabaseSkill.SkillType.OFFENSIVE)
                                {
                                    skillIndex = skInd;
                                    break;
                                }
                            }
                            else if (archeType is HealSkill_2 || archeType is DecoySkill_g)
                            {
                                if (skillType == DatabaseSkill.SkillType.DEFENSIVE)
                                {
                                    skillIndex = skInd;
                                    break;
                                }
                            }
                            else if (archeType is WallOfThornsSkill_2 || archeType is StickySapSkill_g)
                            {
                                if (skillType == DatabaseSkill.SkillType.POTION)
                                {
                                    skillIndex = skInd;
                                    break;
                                }
                            }
                            else
                            {
                                if (skillType == DatabaseSkill.SkillType.ANIMAL)
                                {
                                    skillIndex = skInd;
                                    break;
                                }
                            }
                        }
                    }

                    // Stores the inverse of a_Pressed on the skill. DoSkill is still called by the
                    // slot's equipped tag, not by this index.
                    m_Skills[skillIndex].m_LastClickedOn = !a_Pressed;
                    SkillButtonPressed(a_Index);

                    m_SkillButtons[a_Index].PlaySound();
                }
                else
                {
                    Debug.Log("Not going to do skill again, because it's currently active.");
                }
            }
            else
            {
                Debug.LogWarning("Skill that you're trying to use isn't equipped");
            }
        }
	}

	private void SkillButtonPressed(int a_Index)
	{
		// A press is ignored while the flag set by a UI tap that cancelled a visualisation is
		// still on.
		if (!m_bCancelledSkillVisualisationInPreviousUpdate)
		{
			DoSkill(this.PlayerCombatData.m_EquippedSkills[a_Index], null);
		}
	}
	
	private void AttackButtonPressed() {
		ProcessBasicAttack();
	}
	
	public void ProcessRangedAttack()
	{
		// Needs a current target that carries a SelectionRingID.
		DoRangedAttack(m_CurrTarget.GetComponent<SelectionRingID>().m_Combatant);
	}
	
	public void ProcessBasicAttack()
	{
		DoBasicAttack();
	}

    /// <summary>
    /// Clears the static instance only if it points at this object, so a newer player is not unset.
    /// The minimap arrow is destroyed immediately and the button handlers are removed.
    /// </summary>
    protected override void CleanupOnDestroy()
    {
        if (m_Instance == this) { 
            m_Instance = null;
        }

        base.CleanupOnDestroy();

        //This is here because accessing an instance object after destruction will cause nullref exception.
        //to ensure this delegate is removed at the time of destruction.
		m_SteeringAgent.OnSteeringRequestSucceeded -= this.SteeringRequestCompleted;
        if (m_CourtyardMinimapArrow != null)
        {
            DestroyImmediate(m_CourtyardMinimapArrow.gameObject);
        }

        DisableButtons();
    }

    /// <summary>
    /// Reset to zero in Start and incremented only for deaths in multiplayer scenes.
    /// </summary>
    public int NumDeaths { get; set; }

	/// <summary>
	/// Runs once per life and only for the local player. It restores speed, clears conditions,
	/// plays effects and sound, reports the death, stops input and skills, plays the death
	/// animation and pins the body. The watch target refresh at the end runs on every call.
	/// </summary>
	protected override void Death()
	{
        if (m_DeathFired == false && m_IsNetworkedPlayer == false)
        {
            //added for perk Potion_AoE_Immunity_Decoy
            RestoreMoveSpeed();

            m_DeathFired = true;

            m_Conditions.Clear();

            if (m_ParticleEffectDeath != null)
            {
                ShowDeathParticleEffect();
            }

            m_CSoundManager.PlayOnDefeatedSound();

            // Each event is invoked only when it has listeners; the death handling below always
            // runs.
            {
                if (m_InMultiplayer == true)
                {
                    // In multiplayer, other clients are told first, then MultiplayerPlayerDeath
                    // listeners, then analytics for the raid or PvP mode. Nothing here raises
                    // PlayerDeath in that case.
                    m_MultiplayerController.NotifyOthersIDied();

                    if (MultiplayerPlayerDeath != null)
                    {
                        MultiplayerPlayerDeath(this);
                    }

                    if (m_InMultiplayer1 == true)
                    {
                        AppMeasurementBinding.SpiritAnimals_MultiplayerPlayerDeath(DungeonStateManager.instance.LastEnemyHurtBy, MultiplayerRoomManager.Instance.CurrentWaveNum, this.PlayerCombatData.m_Level, MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count);
                    }
                    else if (m_InMultiplayer2 == true)
                    {
                        // −1 stands until Helper.GetTeamCounts fills both counts.
                        int team1Count = -1;
                        int team2Count = -1;

                        Helper.GetTeamCounts(out team1Count, out team2Count);

                        AppMeasurementBinding.SpiritAnimals_PVP_VersusDeath(DungeonStateManager.instance.LastEnemyHurtBy, this.PlayerCombatData.m_Level, team1Count, team2Count);
                    }

                    NumDeaths++;
                }
                else
                {
                    // In single-player, the quest manager records the death before PlayerDeath
                    // listeners run.
                    QuestManager.m_Instance.m_PlayerDied = true;
                    if (PlayerDeath != null)
                    {
                        PlayerDeath();
                    }
                }

				CancelMouseInputOrders();
				// Skills stay disabled until Revive, and any skill being visualised has its
				// visualisation cancelled.
				m_CanDoSkill = false;

				if (IsVisualisingSkill() == true)
                {
					foreach (Skill_2 skill in m_Skills)
                    {
						skill.CancelVisualisation();
					}
				}
				
                m_AnimManager.PlayDeathAnimation();

                //we don't want the body to block the enemies, which will be pushing forward, into an area they can never attack from when the player is dead
				this.GetComponent<Collider>().enabled = false;
                // The current constraints are saved so Revive can restore them. The collider is
                // disabled and position and rotation frozen.
                m_Constraints = m_RigidBody.constraints;
				m_RigidBody.constraints = RigidbodyConstraints.FreezePosition |
					RigidbodyConstraints.FreezeRotation;
			}
		}

		if(AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SetupWatchTarget();
		}
	}

	/// <summary>
	/// Plays the death sound and animation and puts the player and pet combatant in the dead zone.
	/// A coroutine stops the animation after a delay. Any exception, for example from a missing
	/// pet, is logged rather than thrown.
	/// </summary>
	public void StartMultiplayerDeath()
	{
        try
        {
            m_CSoundManager.PlayOnDefeatedSound();
            m_AnimManager.PlayDeathAnimation();
            m_InDeadZone = true;
            m_PetManager.m_PetCombatant.m_InDeadZone = true;

            StartCoroutine(DelayedStopDeathAnimation());
        }
        catch (Exception exc)
        {
            Debug.LogError("Exception doing MP Death - error was [" + exc + "] for [" + this + "].", this);
        }
	}

    /// <summary>
    /// Stops only the animation, after 4 s, or 7 s in PvP; the dead-zone flag stays set until
    /// NetworkRevival.
    /// </summary>
    private IEnumerator DelayedStopDeathAnimation()
    {

        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) == false)
        {
            yield return new WaitForSeconds(4);
            m_AnimManager.StopDeathAnimation();
        }
        else
        {
            yield return new WaitForSeconds(7f);
            m_AnimManager.StopDeathAnimation();
        }
    }
	
	/// <summary>
	/// Acts only after Death has fired. It restores the collider, movement, skills and saved
	/// constraints, sets health to full through UnitCurrentHealthChanged and raises PlayerRevival.
	/// The watch target is refreshed even if the player was not dead.
	/// </summary>
	public void Revive()
	{
		if(m_DeathFired)
		{
            m_DeathFired = false;

            if (m_InMultiplayer == false)
            {
                QuestManager.m_Instance.m_PlayerDied = false;
            }

			this.GetComponent<Collider>().enabled = true;

			ToggleMovement(true);
			m_CanDoSkill = true;

            m_RigidBody.constraints = m_Constraints;
			
			UnitCurrentHealthChanged(0, m_MaxHealth);
            m_AnimManager.StopDeathAnimation();

            if (PlayerRevival != null)
            {
                PlayerRevival();
            }
		}

		if(AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SetupWatchTarget();
		}
	}

	/// <summary>
	/// Clears the dead-zone flag on the player and on the pet manager's combatant.
	/// </summary>
	public void NetworkRevival()
	{
        m_InDeadZone = false;
        m_PetManager.m_Combatant.m_InDeadZone = false;

		if(AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SetupWatchTarget();
		}
	}

    /// <summary>
    /// Returns a uniform random value in [0, 1] when the chest item has the reflect perk, and 0
    /// otherwise. It reads the chest slot's perk directly, so a chest item must be equipped.
    /// </summary>
    public float chanceOfProjectileReflection
    {
        get
        {
            if (this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_ReflectProjectiles)
            {
                return UnityEngine.Random.value;
            }
            return 0;
        }
    }
	
	/// <summary>
	/// A networked copy only forwards hits dealt by the local player to Photon and skips the base
	/// handling. For the local player, hostile or friendly-fire hits feed the attacker perk and
	/// chest perks before the base class applies the hit.
	/// </summary>
	public override void GetAttacked(AttackInstance atk, bool a_dontPassAttack = false )
    {
		if(m_IsNetworkedPlayer)
		{
			if(atk.m_Owner is PlayerCombatant)
			{
				if(atk.m_Owner == PlayerCombatant.m_Instance)
				{
					MultiplayerPhotonManager.Instance.MultiplayerCombatantGetAttacked(this, atk, a_dontPassAttack, false);
				}
			}

			return;
		}
		else
		{
			if(atk.m_Owner.m_Allegiance != m_Allegiance || atk.m_AllowFriendlyFire == true)
			{
                if (m_Perk_isUsingMoreEnemiesMoreDamage)
                {
                    // Records the attacker for the more-enemies perk, keyed by the time of the
                    // hit.
                    if (!m_Perk_RecentAttackersDict.ContainsKey(scrTimeKeeper.Instance.f_time))
                    {
                        m_Perk_RecentAttackersDict.Add(scrTimeKeeper.Instance.f_time, atk.m_Owner);
                    }
                }

				var chestItem = this.PlayerEquipmentData.m_EquippedItems[(int) EquipmentSlot.Chest];
				if(chestItem != null && chestItem.m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_ReflectProjectiles)
				{
					m_Perk_canReflectProjectiles = true;
				}
				else if(chestItem != null && chestItem.m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_DamageAttackers &&
						atk.m_SkillType is MeleeWeaponSkill_2)
				{
					int enemyLevel = Mathf.Min(m_Level, 40);
					AttackInstance atk_Inst = new AttackInstance();
					atk_Inst.m_Allegiance = this.m_Allegiance;
					atk_Inst.m_Owner = this;
					atk_Inst.m_PureDamage = 1f + (adv_Weapon.CalculateAverageDamage(enemyLevel,m_Weapon.m_BaseDamage,m_Weapon.m_DamageSpread) * 0.25f); //1+ ensures that having tier three spikes will trigger each 3rd hit at minimum.
					atk_Inst.m_IsNegative = true;

					atk_Inst.m_Target = atk.m_Owner;
					atk.m_Owner.GetAttacked(atk_Inst);
					GameObject.Destroy(GameObject.Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_DamageAttackersPrefab,atk.m_Owner.m_Transform.position,Quaternion.identity),1.5f);
					GameObject.Destroy(GameObject.Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_DamageAttackersPrefab,this.m_Transform.position,this.m_Transform.rotation),1.5f);
				}
				else
				{
					// Slow-attackers perk: only the first equipped item carrying it is considered,
					// and the loop ends there whether or not it fires. Towers are exempt, and the
					// hit needs a 20% roll and an attacker within 3 units.
					int equipmentCount = this.PlayerEquipmentData.m_EquippedItems.Length;
					for(int a = 0; a < equipmentCount; ++a)
					{
						if(this.PlayerEquipmentData.m_EquippedItems[a] == null)
						{
							continue;
						}

						if(this.PlayerEquipmentData.m_EquippedItems[a].m_Perk != DatabaseEquipment.UniquePerks.ARMOUR_SlowAttackers)
						{
							continue;
						}

						if(atk.m_Owner is TowerCombatant)
						{
							break;
						}

						if(UnityEngine.Random.value >= 0.2f) //20% chance to trigger
						{
							break;
						}

						if(Vector3.Distance(atk.m_Owner.m_Transform.position,this.m_Transform.position) > 3) //needs to be within a certain distance
						{
							break;
						}

                        AttackInstance attackInstance = new AttackInstance();
						attackInstance.m_Owner = this;
						attackInstance.m_Allegiance = this.m_Allegiance;
					
						attackInstance.m_FinalDamage = attackInstance.m_PureDamage = 0f;
					
						attackInstance.m_AllowFriendlyFire = false;
					
						// The slow is a 1.5 s condition whose single action is a MOVE_SPEED stat
						// change of 0.4, delivered to the attacker as a zero-damage attack.
						SlowDownCondition c = new SlowDownCondition();
						
						c.m_ConditionID = "MP Base Slow Cond";
						c.m_ConditionLength = 1.5f;
						
						c.m_Actions = new ConditionAction[1];
						
						StatChangeAction a_CA = new StatChangeAction("MOVE_SPEED", true, 0.4f);
						
						c.m_Actions[0] = a_CA;
						
						attackInstance.m_Conditions = new Condition[1];
						attackInstance.m_Conditions[0] = c;
						
						atk.m_Owner.GetAttacked(attackInstance);
						break;
					}
				}
			}
		}

        base.GetAttacked(atk,a_dontPassAttack);
    }

    /// <summary>
    /// Reads the right-hand item's perk. An empty slot or any other exception is swallowed and the
    /// perk stays off.
    /// </summary>
    protected void Init_Perk_SameTargetDamageAccumulator()
    {
        try
        {
            if (this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Hand_Right].m_Perk == DatabaseEquipment.UniquePerks.MELEE_SameTargetDamageAccumulator)
            {
                InitAuraEffect(ScriptReferenceConnector.Instance.m_Player_Perk_SameTargetDamageAccumulator);
            }
        }
        catch (Exception) { return; }
    }

    protected void Init_Perk_LowHealthMoreDamage()
    {
        try
        {
            if (this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Hand_Right].m_Perk == DatabaseEquipment.UniquePerks.MELEE_LowHealthMoreDamage)
            {
                m_Perk_usingLowHealthMoreDamage = true;
                InitAuraEffect(ScriptReferenceConnector.Instance.m_Player_Perk_LowHealthMoreDamage);
            }
        }
        catch (Exception) { return; }
    }

    protected void Init_Perk_MoreEnemiesMoreDamage()
    {
        try
        {
            if (this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Hand_Right].m_Perk == DatabaseEquipment.UniquePerks.MELEE_MoreEnemiesMoreDamage)
            {
                // Besides the aura, this perk starts the one-second audit coroutine that prunes
                // attacker entries.
                m_Perk_isUsingMoreEnemiesMoreDamage = true;
                StartCoroutine(Perk_isUsingMoreEnemiesMoreDamage_Audit());

                InitAuraEffect(ScriptReferenceConnector.Instance.m_Player_Perk_MoreEnemiesMoreDamage);
            }
        }
        catch (Exception) { return; }
    }

    /// <summary>
    /// Every second, removes attacker entries older than three seconds and sets the aura speed to
    /// clamp(count − 1, 0, 5) / 5. One recent attacker gives 0, three give 0.4, and six or more
    /// give 1. The loop ends at the next check once this component is disabled.
    /// </summary>
    protected System.Collections.IEnumerator Perk_isUsingMoreEnemiesMoreDamage_Audit()
    {
        while (this.enabled == true)
        {
            yield return new WaitForSeconds(1f);

            List<float> keysToRemove = new List<float>();
            foreach (KeyValuePair<float, Combatant> key in m_Perk_RecentAttackersDict)
            {
                if (key.Key < scrTimeKeeper.Instance.f_time - 3f)
                {
                    keysToRemove.Add(key.Key);
                }
            }
            for (int i = 0; i < keysToRemove.Count; i++)
            {
                m_Perk_RecentAttackersDict.Remove(keysToRemove[i]);
            }
            SetAuraEffectSpeed(Mathf.Clamp(m_Perk_RecentAttackersDict.Count - 1, 0, 5) * 1f / 5f);
        }
    }

    /// <summary>
    /// Static list of enemies standing in burn zones, filled elsewhere. Init_Perk_BurningFootprints
    /// replaces it with a new list, and each damage tick clears it.
    /// </summary>
    public static List<Combatant> m_Perk_BurningFootprints_EnemiesInBurnZones;
    protected void Init_Perk_BurningFootprints()
    {
        try
        {
            m_Perk_BurningFootprints_EnemiesInBurnZones = new List<Combatant>();
            if (this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_BurningFootprints)
            {
                StartCoroutine(Perk_BurningFootprints_Check());
            }
        }
        catch (Exception) { return; }
    }

    /// <summary>
    /// Every 0.2 s while the chest perk stays equipped, and only if the player moves faster than
    /// 90% of the move speed: each enemy in the list takes a clone of an attack worth 2.5% of the
    /// player's max health, the list is cleared and a fire trail spawns for 1 s. With 400 max
    /// health, each tick deals 10.
    /// </summary>
    protected System.Collections.IEnumerator Perk_BurningFootprints_Check()
    {
        while (this.enabled == true && this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_BurningFootprints)
        {
            yield return new WaitForSeconds(0.2f);

            //the player must be moving at a certain speed to trigger damage
            if (m_RigidBody.velocity.magnitude > (m_MoveSpeed * 0.9f))
            {
                AttackInstance attackInstance = new AttackInstance();
                attackInstance.m_Owner = this;
                attackInstance.m_Allegiance = this.m_Allegiance;
                attackInstance.m_FinalDamage = attackInstance.m_PureDamage = this.MaxHealth * 0.025f;
                attackInstance.m_AllowFriendlyFire = false;

                foreach (var targetComb in m_Perk_BurningFootprints_EnemiesInBurnZones)
                {
                    var linkedAtk = attackInstance.Clone();
                    linkedAtk.m_Target = targetComb;
                    targetComb.GetAttacked(linkedAtk);
                }
                m_Perk_BurningFootprints_EnemiesInBurnZones.Clear();
                GameObject.Destroy(GameObject.Instantiate(ScriptReferenceConnector.Instance.m_Player_Perk_FireTrailPrefab, this.m_Transform.position, this.m_Transform.rotation),1f);
            }
        }
    }

	/// <summary>
	/// Resets the global ally XP stack, then adds one for the player alone in single-player, or for
	/// every player combatant with the chest perk in multiplayer. An exception part way through
	/// leaves the partial count.
	/// </summary>
	protected void Init_Perk_AllyBonusXP()
	{
		try
		{
            GlobalExperienceMultiplier.ResetAllyBonusXPStack();
            if (m_InMultiplayer == false)
			{
				if(this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusXP)
				{
					GlobalExperienceMultiplier.IncrementAllyBonusXPStack();
				}
			}
			else
			{
				foreach(PlayerCombatant pc in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
				{
					if(pc.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusXP)
					{
						GlobalExperienceMultiplier.IncrementAllyBonusXPStack();
					}
				}
			}
		}
		catch (Exception) { return; }
	}

	/// <summary>
	/// Counts the ally HP perk the same way as the XP perk, but into a field on this player.
	/// </summary>
	protected void Init_Perk_AllyBonusHP()
	{
		try
		{
			m_Perk_AllyBonusHPStack = 0;
			if (m_InMultiplayer == false)
			{
				if(this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusHP)
				{
					m_Perk_AllyBonusHPStack++;
				}
			}
			else
			{
				foreach(PlayerCombatant pc in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
				{
					if(pc.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Chest].m_Perk == DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusHP)
					{
						m_Perk_AllyBonusHPStack++;
					}
				}
			}
		}
		catch (Exception) { return; }
	}

	public float getPerk_AllyBonusHPMultiplier
	{
		get
		{
			// Recounts on every read. Each stack adds 5%, so three players with the perk give
			// 1.15.
			Init_Perk_AllyBonusHP();
			return (1f + (0.05f * m_Perk_AllyBonusHPStack));
		}
	}

	/// <summary>
	/// Adds this player's weapon and event sounds to the base list. LoadSounds must have filled
	/// these arrays first.
	/// </summary>
	public override string[] GetAllCombatantSkillSounds()
	{
		string[] returnArr = base.GetAllCombatantSkillSounds();
		
		List<string> returnList = new List<string>(returnArr);
		
		returnList.AddRange(m_Weapon.m_SwingSounds);
		returnList.AddRange(m_Weapon.m_HitSounds);
		returnList.AddRange(m_RangedWeapon.m_SwingSounds);
		returnList.AddRange(m_RangedWeapon.m_HitSounds);
		returnList.AddRange(m_GoldPickupSounds);
        returnList.AddRange(m_XPPickupSounds);
        returnList.AddRange(m_ItemPickupSounds);
        returnList.AddRange(m_QuestUpdateSounds);
        returnList.AddRange(m_QuestCompleteSounds);
        returnList.Add(m_Footstep1Sound);
        returnList.Add(m_Footstep2Sound);
		returnList.AddRange(m_LevelUpSounds);
		
		return returnList.ToArray();
	}
	
	public string[] GetAllPlayerCourtyardSounds()
	{
		List<string> returnList = new List<string>();
		returnList.Add(m_Footstep1Sound);
        returnList.Add(m_Footstep2Sound);
		
		return returnList.ToArray();
	}

    /// <summary>
    /// Reads from ConstantsHolder rather than the database, so it works without an instance. If any
    /// tag fails, it returns the sounds collected up to that point.
    /// </summary>
    public static string[] GetAllPossiblePlayerSounds()
    {
		List<string> allSounds = new List<string>();

        try
        {
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_DAGGER_SWING").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_DAGGER_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_AXE_SWING").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_AXE_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_MACE_SWING").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_MACE_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SPEAR_SWING").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SPEAR_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_STAFF_SWING").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_STAFF_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SWORD_SWING").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SWORD_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_BOW_FIRE").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_BOW_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_XBOW_FIRE").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_XBOW_HIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_LOOT_GOLD").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_LOOT_EXP").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_LOOT_ITEM_PICKUP").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_FOOTSTEP_1").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_FOOTSTEP_2").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_LEVEL_UP").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_ONHIT").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("DUN_QUEST_FAILURE").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_BURST").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_CHARGE").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_THORNS").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_HEAL").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_SAP").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_DECOY").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_FFRENZY").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_FTAIL").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_PAVALANCHE").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_ICEBERG").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_TAMBUSH").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_TCLAW").m_String.Split(','));
			allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_KDEMBER").m_String.Split(','));
            allSounds.AddRange(ConstantsHolder.instance.GetByTag("PLAYER_SKILL_KDPOISON").m_String.Split(','));
        }
        catch (Exception) { return allSounds.ToArray(); }

        return allSounds.ToArray();
    }

    public void PlayGoldPickupSound()
    {
        PlayRandomSound(m_GoldPickupSounds);
    }

    public void PlayXPPickupSound()
    {
        PlayRandomSound(m_XPPickupSounds);
	}
	
	public void PlayItemPickupSound()
	{
		PlayRandomSound(m_ItemPickupSounds);
	}

    public void PlayQuestCompleteSound()
    {
        PlayRandomSound(m_QuestCompleteSounds);
	}

    public void PlayQuestUpdateSound()
    {
        // Quest update sounds are silent in the tutorial.
        if (JALVIBEXApplication.loadedLevelName != "scTutorial")
        {
            PlayRandomSound(m_QuestUpdateSounds);
        }
	}

    public void PlayLevelUpSound()
    {
        PlayRandomSound(m_LevelUpSounds);
    }
	
	/// <summary>
	/// Null or empty arrays play nothing. Random.Range with integers excludes the upper bound, so
	/// every index from 0 to Length − 1 can be picked.
	/// </summary>
	private void PlayRandomSound(string[] m_AvailableSounds)
	{
        if (m_AvailableSounds != null && m_AvailableSounds.Length > 0)
		{
			SoundManager.Instance.PlaySound(m_AvailableSounds[UnityEngine.Random.Range(0, m_AvailableSounds.Length)], m_Transform.position, 0f, false);		
		}
	}

    public void PlayFootStep1Sound()
    {
		SoundManager.Instance.PlaySound(m_Footstep1Sound, m_Transform.position, 0f, false);
    }

    public void PlayFootStep2Sound()
    {
        SoundManager.Instance.PlaySound(m_Footstep2Sound, m_Transform.position, 0f, false);
    }

    /// <summary>
    /// Only the first child of each holder is toggled. A missing or empty holder is skipped.
    /// </summary>
    public void SwitchToRange()
    {
        if (m_MeleeWeaponHolder != null && m_MeleeWeaponHolder.transform.childCount > 0)
        {
            m_MeleeWeaponHolder.transform.GetChild(0).gameObject.SetActive(false);
        }

        if (m_RangedWeaponHolder != null && m_RangedWeaponHolder.transform.childCount > 0)
        {
            m_RangedWeaponHolder.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    public void SwitchToMelee()
    {
        if (m_MeleeWeaponHolder != null && m_MeleeWeaponHolder.transform.childCount > 0)
        {
            m_MeleeWeaponHolder.transform.GetChild(0).gameObject.SetActive(true);
        }

        if (m_RangedWeaponHolder != null && m_RangedWeaponHolder.transform.childCount > 0)
        {
            m_RangedWeaponHolder.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Takes the level from PlayerCombatData, but the equipment from the persistent save, because
	/// no equipment is passed on.
	/// </summary>
	public float GetPlayerHealthFull()
    {
		int playerLevel = this.PlayerCombatData.m_Level;
        return PlayerCombatant.GetPlayerHealthStatic(playerLevel);
    }
	
	/// <summary>
	/// Starts from the level's base health and multiplies in each item's health modifier, so
	/// modifiers compound. With base 200 and two items at +0.1 and +0.2, the result is 200 × 1.1 ×
	/// 1.2 = 264.
	/// </summary>
	public static float GetPlayerHealthStatic(int a_Level,PlayerEquipmentData a_EqData=null)
	{
		float baseHealth = PlayerCombatant.GetPlayerHealth(a_Level);
		
		PlayerEquipmentData a_EquData;
		
		if(a_EqData == null)
		{
			a_EquData = PersistentPlayerData.m_PlayerData.m_PlayerEquipment;
		}
		else
		{
			a_EquData = a_EqData;
		}
		
		foreach (var equip in a_EquData.m_EquippedItems)
		{
			if(equip != null && equip.m_StatMods != null && equip.m_StatMods.Length > 0)
			{
				// Only each item's first stat mod counts. Bonus mods are read only when there are
				// no regular mods, and Stats.HEALTH also counts as max health.
				if(equip.m_StatMods[0].m_StatType == Stats.MAX_HEALTH || equip.m_StatMods[0].m_StatType == Stats.HEALTH)
				{
					baseHealth *= (1f + equip.m_StatMods[0].m_Intensity);
				}
            }
			else if(equip != null && equip.m_BonusStatMods != null && equip.m_BonusStatMods.Length > 0)
			{
				if(equip.m_BonusStatMods[0].m_StatType == Stats.MAX_HEALTH || equip.m_BonusStatMods[0].m_StatType == Stats.HEALTH)
				{
					baseHealth *= (1f + equip.m_BonusStatMods[0].m_Intensity);
				}
			}
		}
		
		return baseHealth;
	}

    /// <summary>
    /// Base health times modifier^(level − 1) times scale^(cap − level), with the level capped at
    /// 40 for this part. With 100 base, a 1.1 modifier, a scale of 1 and level 3, that is 121. Any
    /// exception, such as a missing constant, returns 100.
    /// </summary>
    public static float GetPlayerHealth(int a_Level)
    {
        try
        {
            float baseHealth = ConstantsHolder.instance.GetByTag("BASE_PLAYER_HEALTH").m_Float;
            float modifier = ConstantsHolder.instance.GetByTag("MODIFIER_PLAYER_HEALTH_LEVEL").m_Float;
            float scaleModifier = ConstantsHolder.instance.GetByTag("MODIFIER_PLAYER_HEALTH_SCALING").m_Float;
            int levelCap = ConstantsHolder.instance.GetByTag("LEVEL_CAP").m_Integer;

            int playerLevel = Mathf.Min(a_Level, 40);
            baseHealth = baseHealth * Mathf.Pow(modifier, playerLevel - 1) * Mathf.Pow(scaleModifier, (levelCap - playerLevel));
            baseHealth = PlayerBaseCombatData.CalculateBonusForLevel(a_Level, baseHealth, 0.2f); //20% bonus for every tier after 40.

            return baseHealth;
        }
        catch (Exception)
        {
            return 100;
        }
    }

    /// <summary>
    /// The last non-ranged weapon found in the slots sets the base damage and a speed of 100 /
    /// swing duration; a 0.8 s swing gives 125. Melee damage and speed modifiers then multiply in.
    /// Null slots fail the type test and are skipped.
    /// </summary>
    public static KeyValuePair<float, float> GetPlayerWeaponDamageAndSpeed()
    {
        KeyValuePair<float, float> weaponData = new KeyValuePair<float, float>();

        float damage = 0f;
        float speed = 0f;

        //Get Base Stats
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip is adv_Weapon)
            {
                adv_Weapon weapon = equip as adv_Weapon;

                if (weapon.m_WeaponType != WeaponClass.BOW && weapon.m_WeaponType != WeaponClass.CROSSBOW)
                {
                    damage = weapon.DamagePerHit;
                    speed = (1f / weapon.SwingDuration) * 100;
                }
            }
        }

        //Get Percentage Gains from Perks & calculate
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip != null && equip.m_StatMods != null && equip.m_StatMods.Length > 0)
            {
                if (equip.m_StatMods[0].m_StatType == Stats.MELEE_DAMAGE)
                {
                    damage *= (1f + equip.m_StatMods[0].m_Intensity);
                }
                else if (equip.m_StatMods[0].m_StatType == Stats.MELEE_SPEED)
                {
                    speed *= (1f + equip.m_StatMods[0].m_Intensity);
                }
            }
            else if (equip != null && equip.m_BonusStatMods != null && equip.m_BonusStatMods.Length > 0)
            {
                if (equip.m_BonusStatMods[0].m_StatType == Stats.MELEE_DAMAGE)
                {
                    damage *= (1f + equip.m_BonusStatMods[0].m_Intensity);
                }
                else if (equip.m_BonusStatMods[0].m_StatType == Stats.MELEE_SPEED)
                {
                    speed *= (1f + equip.m_BonusStatMods[0].m_Intensity);
                }
            }
        }

        weaponData = new KeyValuePair<float, float>(damage, speed);

        return weaponData;
    }

    /// <summary>
    /// Same as the melee version, but for bows and crossbows, and with the ranged damage and speed
    /// modifiers.
    /// </summary>
    public static KeyValuePair<float, float> GetPlayerRangedWeaponDamageAndSpeed()
    {

        KeyValuePair<float, float> weaponData = new KeyValuePair<float, float>();

        float damage = 0f;
        float speed = 0f;

        //Get Base Stats
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip is adv_Weapon)
            {
                adv_Weapon weapon = equip as adv_Weapon;

                if (weapon.m_WeaponType == WeaponClass.BOW || weapon.m_WeaponType == WeaponClass.CROSSBOW)
                {
                    damage = weapon.DamagePerHit;
                    speed = (1f / weapon.SwingDuration) * 100;
                }
            }
        }

        //Get Percentage Gains from Perks & calculate
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip != null && equip.m_StatMods != null && equip.m_StatMods.Length > 0)
            {
                if (equip.m_StatMods[0].m_StatType == Stats.RANGED_DAMAGE)
                {
                    damage *= (1f + equip.m_StatMods[0].m_Intensity);
                }
                else if (equip.m_StatMods[0].m_StatType == Stats.RANGED_SPEED)
                {
                    speed *= (1f + equip.m_StatMods[0].m_Intensity);
                }
            }
            else if (equip != null && equip.m_BonusStatMods != null && equip.m_BonusStatMods.Length > 0)
            {
                if (equip.m_BonusStatMods[0].m_StatType == Stats.RANGED_DAMAGE)
                {
                    damage *= (1f + equip.m_BonusStatMods[0].m_Intensity);
                }
                else if (equip.m_BonusStatMods[0].m_StatType == Stats.RANGED_SPEED)
                {
                    speed *= (1f + equip.m_BonusStatMods[0].m_Intensity);
                }
            }
        }

        weaponData = new KeyValuePair<float, float>(damage, speed);

        return weaponData;
    }

    /// <summary>
    /// Crit chance modifiers add to the weapon's crit value, not multiply. The sum is scaled to a
    /// percentage and rounded up, so 0.125 becomes 13.
    /// </summary>
    public static int GetPlayerCriticalHit()
    {
        float critValue = 0f;

        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
			if(equip is adv_Weapon)
			{
                adv_Weapon weapon = equip as adv_Weapon;

				if(weapon.m_WeaponType != WeaponClass.BOW && weapon.m_WeaponType != WeaponClass.CROSSBOW)
				{
					critValue = weapon.CalculateCriticalValue();
				}
			}
        }

        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip != null && equip.m_StatMods != null && equip.m_StatMods.Length > 0)
            {
                if (equip.m_StatMods[0].m_StatType == Stats.CRIT_CHANCE)
                {
                    critValue += equip.m_StatMods[0].m_Intensity;
                }
            }
            else if (equip != null && equip.m_BonusStatMods != null && equip.m_BonusStatMods.Length > 0)
            {
                if (equip.m_BonusStatMods[0].m_StatType == Stats.CRIT_CHANCE)
                {
                    critValue += equip.m_BonusStatMods[0].m_Intensity;
                }
            }
        }

        return Mathf.CeilToInt(critValue * 100);
    }

    /// <summary>
    /// Sums the armour of every armour piece, then compounds each piece's armour percentage
    /// modifier on the total.
    /// </summary>
    public static float GetPlayerArmour()
    {
        float armour = 0f;

        //Get Base Stats
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
			if(equip is adv_Armour)
			{
                armour += (equip as adv_Armour).OverallArmour();
            }
        }

        //Get Percentage Gains from Perks & calculate
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip != null && equip.m_StatMods != null && equip.m_StatMods.Length > 0)
            {
                if (equip.m_StatMods[0].m_StatType == Stats.ARMOUR)
                {
                    armour *= (1f + equip.m_StatMods[0].m_Intensity);
                }
            }
            else if (equip != null && equip.m_BonusStatMods != null && equip.m_BonusStatMods.Length > 0)
            {
                if (equip.m_BonusStatMods[0].m_StatType == Stats.ARMOUR)
                {
                    armour *= (1f + equip.m_BonusStatMods[0].m_Intensity);
                }
            }
        }

        return armour;
    }

    /// <summary>
    /// A percentage starting at 100. Heavy armour with a speed modifier other than 1 multiplies it,
    /// then move speed modifiers apply: one heavy piece at 0.9 and a +0.1 modifier give 99.
    /// </summary>
    public static float GetPlayerMovementSpeed()
    {
        float moveSpeed = 100f;

        //Get Base Stats
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip is adv_Armour)
            {
                adv_Armour armour = equip as adv_Armour;

                if (armour.m_WeightClass == ArmourWeight.HEAVY)
                {
                    if (armour.m_SpeedModifier != 1.0f)
                    {
                        moveSpeed *= armour.m_SpeedModifier;
                    }
				}
			}
        }

        //Get Percentage Gains from Perks & calculate
        foreach (adv_Equipment equip in PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems)
        {
            if (equip != null && equip.m_StatMods != null && equip.m_StatMods.Length > 0)
            {
                if (equip.m_StatMods[0].m_StatType == Stats.MOVE_SPEED)
                {
                    moveSpeed *= (1f + equip.m_StatMods[0].m_Intensity);
                }
            }
            else if (equip != null && equip.m_BonusStatMods != null && equip.m_BonusStatMods.Length > 0)
            {
                if (equip.m_BonusStatMods[0].m_StatType == Stats.MOVE_SPEED)
                {
                    moveSpeed *= (1f + equip.m_BonusStatMods[0].m_Intensity);
                }
            }
        }

        return moveSpeed;
    }
	
	/// <summary>
	/// The aim point is pulled back 1.4 units along the touch ray, then put back at the hit height.
	/// A ray direction of (0, −0.6, 0.8) moves it back 1.12 horizontally. The shot goes through the
	/// action queue as a position-targeted skill.
	/// </summary>
	private void AttemptRangedAttack(TouchInputManager.InputState a_TouchData)
	{
		if(m_CanDoRangedAttack)
		{
			m_CurrentRangedWeaponSkillUsed = UnityEngine.Random.Range(0, m_RangedWeaponSkills.Count);
	
			Vector3 hitPos = a_TouchData.RayHitData.point;
			hitPos -= (a_TouchData.RayDirection * 1.4f);
			hitPos.y = a_TouchData.RayHitData.point.y;
	
			QueueNewAction(new P_UseSkillAction(m_RangedWeaponSkills[m_CurrentRangedWeaponSkillUsed].m_SkillTag, new SkillInput(hitPos), this));
		}
	}
	
	private void AttemptTargetedRangedAttack(TouchInputManager.InputState a_TouchData)
	{
		if(m_CanDoRangedAttack)
		{
			m_CurrentRangedWeaponSkillUsed = UnityEngine.Random.Range(0, m_RangedWeaponSkills.Count);

            Vector3 hitPos = Vector3.zero;

            // The target position is the sphere collider's centre, which is in the collider's
            // local space, or zero for any other collider.
            if (a_TouchData.Hit is SphereCollider)
            {
                hitPos += (a_TouchData.Hit as SphereCollider).center;
            }

			SkillInput theInput = new SkillInput(a_TouchData.Hit.gameObject);
			theInput.m_TargetedPostion = hitPos;

			QueueNewAction(new P_UseSkillAction(m_RangedWeaponSkills[m_CurrentRangedWeaponSkillUsed].m_SkillTag, theInput, this));
		}
	}
	
	/// <summary>
	/// Local player only. A new duration can extend the effect but never shorten it, and Update
	/// counts it down and calls EndPoisonedHealthBar.
	/// </summary>
	public void StartPoisonedHealthBar(float a_poisonDuration)
	{
        if (m_IsNetworkedPlayer == false)
        {
            InitHealthBarForegroundSprite();
            m_Healthbar_ForegroundSprite.color = new Color(1, 0, 1);
            m_Healthbar_PoisonFX.SetActive(true);
            m_PoisonedFXDuration = Mathf.Max(m_PoisonedFXDuration, a_poisonDuration);
            m_isShowingPoisonedHealthBar = true;
        }
	}

	public void EndPoisonedHealthBar()
	{
        if (m_IsNetworkedPlayer == false)
        {
            InitHealthBarForegroundSprite();
            m_Healthbar_ForegroundSprite.color = Color.green;
            m_Healthbar_PoisonFX.SetActive(false);
            m_isShowingPoisonedHealthBar = false;
            m_PoisonedFXDuration = 0;
        }
	}

    public void StartArmouredHealthBar()
    {
        if (m_IsNetworkedPlayer == false)
        {
            InitHealthBarForegroundSprite();
            m_Healthbar_ArmourFX.SetActive(true);
        }
    }

    public void EndArmouredHealthBar()
    {
        if (m_IsNetworkedPlayer == false)
        {
            InitHealthBarForegroundSprite();
            m_Healthbar_ArmourFX.SetActive(false);
        }
    }
	
	/// <summary>
	/// Finds the sprite and effects by child name only once, on first use with a bar present. The
	/// poison effect must exist, while the armour effect is optional. Outside PvP the bar colour is
	/// reset to green on every call.
	/// </summary>
	protected void InitHealthBarForegroundSprite()
	{
        if (m_Healthbar_ForegroundSprite == null && m_HealthBarInGame != null)
		{
            m_Healthbar_ForegroundSprite = m_HealthBarInGame.transform.Find("Progress Bar").Find("Foreground").GetComponent<UISprite>();
			m_Healthbar_PoisonFX = m_HealthBarInGame.transform.Find("FX-poisioned").gameObject;
			m_Healthbar_PoisonFX.SetActive(false);
			m_Healthbar_ArmourFX = m_HealthBarInGame.transform.Find("FX-armoured").gameObject;
            if (m_Healthbar_ArmourFX)
            {
			    m_Healthbar_ArmourFX.SetActive(false);
            }
		}
		
		if(m_InMultiplayer2 == false)
		{
			if(m_Healthbar_ForegroundSprite != null)
			{
				m_Healthbar_ForegroundSprite.color = Color.green;
			}
		}
	}

    /// <summary>
    /// With the right-hand perk, each notification heals the player through a self-targeted
    /// zero-damage attack. It carries one single-tick buff that adds 1 + 2.5% of max health, so 400
    /// max health heals 11.
    /// </summary>
    public void Perk_MELEE_RegenHPOnPetAttacks_VampireNotify(float a_RawDamage)
    {
        if (this.PlayerEquipmentData.m_EquippedItems[(int)EquipmentSlot.Hand_Right].m_Perk == DatabaseEquipment.UniquePerks.MELEE_RegenHPOnPetAttacks)
        {
            AttackInstance healInstance = new AttackInstance();
            healInstance.m_Owner = this;
            healInstance.m_Allegiance = this.m_Allegiance;
            healInstance.m_FinalDamage = healInstance.m_PureDamage = 0f;
            healInstance.m_AllowFriendlyFire = false;

            OnTickCondition healCondition = new OnTickCondition();
            healCondition.m_IsBuff = true;
            healCondition.m_ConditionID = "PERK HEAL";
            healCondition.m_TickInterval = 0f;
            healCondition.m_TickNumber = 1;
            healCondition.m_ChanceToOccur = 1f;
            healCondition.m_ConditionIntensity = 20f;

            healCondition.m_Actions = new ConditionAction[1];

            StatChangeAction healAction = new StatChangeAction("HEALTH", false, 1f + (m_MaxHealth * 0.025f));
            healCondition.m_Actions[0] = healAction;

            healInstance.m_Conditions = new Condition[1];
            healInstance.m_Conditions[0] = healCondition;

            GetAttacked(healInstance, true);
        }
    }

    /// <summary>
    /// a_Speed is a fraction of the emission rate captured in InitAuraEffect, rounded up. With a
    /// maximum of 20, a speed of 0.4 gives 8. With no aura it does nothing.
    /// </summary>
    public void SetAuraEffectSpeed(float a_Speed)
    {
        if (m_PerkAuraParticleSystem == null)
        {
            return;
        }

        m_PerkAuraParticleSystem.emissionRate = Mathf.CeilToInt(a_Speed * m_PerkAuraMaxEmissions);
    }

    /// <summary>
    /// Spawns the aura on the player, records its emission rate as the maximum and starts it at
    /// zero. Each call replaces the reference kept in m_PerkAuraParticleSystem.
    /// </summary>
    protected void InitAuraEffect(GameObject a_Effect)
    {
        GameObject instance = GameObject.Instantiate(a_Effect, this.m_Transform.position , Quaternion.identity) as GameObject;
        instance.transform.parent = m_Transform;
        m_PerkAuraParticleSystem = instance.GetComponentInChildren<ParticleSystem>();
        m_PerkAuraMaxEmissions = (int)m_PerkAuraParticleSystem.emissionRate;
        m_PerkAuraParticleSystem.emissionRate = 0;
    }

    protected UISprite m_Healthbar_ForegroundSprite = null;
	protected GameObject m_Healthbar_PoisonFX = null;
    protected GameObject m_Healthbar_ArmourFX = null;

    protected ParticleSystem m_PerkAuraParticleSystem;
    protected int m_PerkAuraMaxEmissions;



    /// <summary>
    /// −1 marks the radius as not yet read; GetPointToMoveToForAttackOrSkill fills it from the
    /// capsule collider.
    /// </summary>
    protected float m_MyCapsuleColliderRadius = -1; //HACK: File this away as player info

    // POWERUPS

    public void ReceivePowerup(Player_Powerup a_Powerup)
    {
        // Each powerup runs in its own coroutine, so several can be active at once and each is
        // reversed separately.
        StartCoroutine(PowerupRoutine(a_Powerup));
    }

    /// <summary>
    /// Applies at once, then checks about once a second on the time keeper's clock. The powerup is
    /// removed when its duration has passed or the player enters the dead zone, so a 5.5 s duration
    /// ends at the check after about 6 s.
    /// </summary>
    private IEnumerator PowerupRoutine(Player_Powerup a_Powerup)
    {
		ApplyPowerup(a_Powerup);

        float startTime = scrTimeKeeper.Instance.f_time;
        while (startTime + a_Powerup.m_Duration > scrTimeKeeper.Instance.f_time)
        {
            if (m_InDeadZone == true)
            {
                RemovePowerup(a_Powerup);
                yield break;
            }

            yield return new WaitForSeconds(1f);
        }

        RemovePowerup(a_Powerup);
    }

    public void DoubleDamageBoost()
    {
        // StopCoroutine with a fresh enumerator does not stop the running one, so only the
        // latest boost's routine clears the flag and overlay when its 10s timer ends.
        StopCoroutine(DoubleDamageRoutine());
        // Every boost starts a new routine, which sets the flag and overlay again and takes the
        // newest routine number.
        StartCoroutine(DoubleDamageRoutine());
        
        if (AnD_RoomManager.Instance != null)
        {
            AnD_RoomManager.Instance.DisplayAnnouncement("Enemy Captured, Double Damaged Gained for 10 Seconds!");
        }
    }

    /// <summary>
    /// Counts DoubleDamageRoutine starts; each routine keeps its own number and only the newest may
    /// switch the boost off.
    /// </summary>
    private int m_DoubleDamageRoutineCount;

    private IEnumerator DoubleDamageRoutine()
    {
        // An older routine that wakes after a newer one started sees a different count and leaves
        // the flag and overlay alone.
        int routineID = ++m_DoubleDamageRoutineCount;
        m_DoubleDamage = true;

        if (MultiplayerRoomManager_Base.Instance != null && MultiplayerRoomManager_Base.Instance.m_DoubleDamageOverlay != null)
        {
            Vector3 scale = Vector3.one;
            // The overlay is stretched by screen aspect ratio: below 1.4 (such as 4:3 at 1.33) x
            // becomes 0.89, above 1.6 (such as 16:9 at 1.78) it becomes 1.185, and 16:10 at
            // exactly 1.6 keeps 1.
            float currScreenRatio = (float)Screen.width / (float)Screen.height;
            if (currScreenRatio < 1.4f)
            {
                scale.x = 0.89f;
            }
            else if (currScreenRatio > 1.6f)
            {
                scale.x = 1.185f;
            }
            MultiplayerRoomManager_Base.Instance.m_DoubleDamageOverlay.transform.localScale = scale;
           
            MultiplayerRoomManager_Base.Instance.m_DoubleDamageOverlay.SetActive(true);
        }

        yield return new WaitForSeconds(10f);

        if (routineID != m_DoubleDamageRoutineCount)
        {
            yield break;
        }

        if (MultiplayerRoomManager_Base.Instance != null && MultiplayerRoomManager_Base.Instance.m_DoubleDamageOverlay != null)
        {
            MultiplayerRoomManager_Base.Instance.m_DoubleDamageOverlay.SetActive(false);
        }

        m_DoubleDamage = false;
    }

    /// <summary>
    /// Writes the new speed into the steering agent and its animation speed.
    /// </summary>
    protected void UpdateMovementSpeed(float a_fFrom, float a_fTo)
    {
        m_SteeringAgent.m_maxSpeed = a_fTo;
        m_SteeringAgent.UpdateAnimationSpeed(a_fTo);
    }

	
	//stops slowing down players in their tutorial
	public void DisableSlowEffectInTutorial()
	{
		// The flag is cleared before the speed is assigned, so the setter no longer applies the
		// 0.35 factor. Reversing these two lines would keep the player slowed.
		m_SlowedInTutorial = false;
		float oldSpeed = CurrentSpeed;
		CurrentSpeed = MoveSpeed;
		
		UpdateMovementSpeed(oldSpeed, CurrentSpeed);
	}

    /// <summary>
    /// Raised from Death for a local player in any multiplayer scene, with the dying player as
    /// argument.
    /// </summary>
    public static event Action<PlayerCombatant> MultiplayerPlayerDeath;

    public static event Action MultiplayerPlayerRevival;

	/// <summary>
	/// Records the powerup, puts its perk on the matching weapon or armour slot (re-running the
	/// armour perk setup for armour), then boosts stats. Damage multipliers and crit chance are
	/// added, and attack and move speeds are multiplied.
	/// </summary>
	private void ApplyPowerup(Player_Powerup a_Powerup)
    {
        m_Powerups.Add(a_Powerup);

        //ArmorPerks
        if (a_Powerup.m_Perk != DatabaseEquipment.UniquePerks.NONE && a_Powerup.m_PerkSlot != EquipmentSlot.NULL)
        {
            if (m_Weapon.m_Slot == a_Powerup.m_PerkSlot)
            {
                m_Weapon.m_Perk = a_Powerup.m_Perk;
            }
            else if (m_RangedWeapon.m_Slot == a_Powerup.m_PerkSlot)
            {
                m_RangedWeapon.m_Perk = a_Powerup.m_Perk;
            }

            for (int i = 0; i < m_ArmourSlots.Count; ++i)
            {
                if (m_ArmourSlots[i] != null && m_ArmourSlots[i].m_Slot == a_Powerup.m_PerkSlot)
                {
                    m_ArmourSlots[i].m_Perk = a_Powerup.m_Perk;
                    InitArmorPerks();
                    break;
                }
            }
        }

        //Stat Boosts
        float oldMoveSpeed = m_MoveSpeed;

        // Max health is scaled and rounded, and current health keeps its ratio: 100 of 200 with a
        // 0.5 boost becomes 150 of 300. Changes of one point or less are not pushed to the health
        // fields.
        float old = MaxHealth;
        MaxHealth = Mathf.Round(MaxHealth * (1f + a_Powerup.m_HealthBoost));
        if (Mathf.Abs(MaxHealth - old) > 1f)
        {
            float ratio = CurrentHealth / old;
            CurrentHealth = MaxHealth * ratio;
            m_LocalCurrentHealth = CurrentHealth;
            m_LocalMaxHealth = MaxHealth;
            UnitMaxHealthChanged(old, MaxHealth);
        }

        m_MeleeDamageMultiplier += a_Powerup.m_MeleeDamageBoost;
        m_RangedDamageMultiplier += a_Powerup.m_RangedDamageBoost;

        m_RangedWeapon.m_AttackSpeed *= (1f + a_Powerup.m_RangeAttackSpeedBoost);
        m_Weapon.m_AttackSpeed *= (1f + a_Powerup.m_MeleeAttackSpeedBoost);
        m_MoveSpeed *= (1f + a_Powerup.m_MovementSpeedBoost);

        m_CritChance += a_Powerup.m_CritStrikeChanceBoost;

        UpdateMovementSpeed(oldMoveSpeed, m_MoveSpeed);
    }

    /// <summary>
    /// Reverses ApplyPowerup. The slot's perk is set to NONE, and the multiplied stats are divided
    /// by the same factors.
    /// </summary>
    private void RemovePowerup(Player_Powerup a_Powerup)
    {
        m_Powerups.Remove(a_Powerup);

        //ArmorPerks
        if (a_Powerup.m_Perk != DatabaseEquipment.UniquePerks.NONE && a_Powerup.m_PerkSlot != EquipmentSlot.NULL)
        {
            if (m_Weapon.m_Slot == a_Powerup.m_PerkSlot)
            {
                m_Weapon.m_Perk = DatabaseEquipment.UniquePerks.NONE;
            }
            else if (m_RangedWeapon.m_Slot == a_Powerup.m_PerkSlot)
            {
                m_RangedWeapon.m_Perk = DatabaseEquipment.UniquePerks.NONE;
            }

            for (int i = 0; i < m_ArmourSlots.Count; ++i)
            {
                if (m_ArmourSlots[i] != null && m_ArmourSlots[i].m_Slot == a_Powerup.m_PerkSlot)
                {
                    m_ArmourSlots[i].m_Perk = DatabaseEquipment.UniquePerks.NONE;
                    InitArmorPerks();
                    break;
                }
            }
        }

        //Stat Boosts
        float oldMoveSpeed = m_MoveSpeed;

        float old = MaxHealth;
        // Max health is divided back and rounded. For example, 300 with a 0.5 boost returns to
        // 200, and current health above the new maximum is clamped to it.
        MaxHealth = Mathf.Round(MaxHealth / (1f + a_Powerup.m_HealthBoost));
        if (Mathf.Abs(MaxHealth - old) > 1f)
        {
            if (MaxHealth < CurrentHealth)
            {
                CurrentHealth = MaxHealth;
            }
            m_LocalCurrentHealth = CurrentHealth;
            m_LocalMaxHealth = MaxHealth;
            UnitMaxHealthChanged(old, MaxHealth);
        }

        m_MeleeDamageMultiplier -= a_Powerup.m_MeleeDamageBoost;
        m_RangedDamageMultiplier -= a_Powerup.m_RangedDamageBoost;

        m_RangedWeapon.m_AttackSpeed /= (1f + a_Powerup.m_RangeAttackSpeedBoost);
        m_Weapon.m_AttackSpeed /= (1f + a_Powerup.m_MeleeAttackSpeedBoost);
        m_MoveSpeed /= (1f + a_Powerup.m_MovementSpeedBoost);

        m_CritChance -= a_Powerup.m_CritStrikeChanceBoost;

        UpdateMovementSpeed(oldMoveSpeed, m_MoveSpeed);
    }
}
