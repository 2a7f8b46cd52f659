/*
 * Runs a two-team attack-and-defend match over Photon. Each client loads the difficulty from the
 * room, registers towers and followers as networked combatants and spawns enemy pools; the match
 * starts once every player has loaded and the pools are ready. The host drives a repeating cycle:
 * a pause with no attacker, then one team's attack phase that sends waves of marching units along
 * fixed paths. The host publishes the countdown, waves left, tower states and follower owners as
 * room custom properties, and other clients read these back each frame or when they join mid-game.
 * Player merges, deaths, dead-zone revival, gold from kills and the destruction of either base all
 * feed into this shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Greencloaks: Team 0
 * Conquerors: Team 1
 * 
 */

public class AnD_RoomManager : MultiplayerRoomManager_Base
{
    /// <summary>
    /// Difficulty shared by every instance; Initialise overwrites it from the room's "diff"
    /// property before any scaling or spawn weights read it.
    /// </summary>
    public static AnD_RoomManager.Difficulty m_Difficulty = AnD_RoomManager.Difficulty.HARD;
    /// <summary>
    /// Base tower damage; SetupTowers multiplies it by m_TowerDamageMod, so a mod of 1.2 gives each
    /// tower a damage add of 1140.
    /// </summary>
    public const float TOWER_DEFAULT_DAMAGE = 950f;
    /// <summary>
    /// Base tower health; SetupTowers multiplies it by m_TowerHealthMod, so a mod of 0.8 gives each
    /// tower 17000 health.
    /// </summary>
    public const float TOWER_DEFAULT_HEALTH = 21250f;
    public const float UNIT_DEFAULT_DAMAGE = 400f;
    public const float UNIT_DEFAULT_HEALTH = 6000f;
    public const float TIME_FACTOR_CAP = 0.5f;
    public const float TOWER_FACTOR_CAP = 0.5f;
    /// <summary>
    /// Gold that PayToQuickRevive takes from the local player before it runs the revival sequence.
    /// </summary>
    public const int REVIVE_COST = 10;
    /// <summary>
    /// Experience multiplier for a win in GetBaseExpRewardAmount; a loss scales it by 0.167, giving
    /// 1.67.
    /// </summary>
    public const float MULTIPLAYER_VICTORY_MULT = 10f;
    public const float TIME_BETWEEN_INVITES_CHECK = 15f;
    public const float TIME_BETWEEN_LOADING_CHECKS = 2f;

    /// <summary>
    /// Cast to and from int in several places: GREENCLOAK is 0 and CONQUEROR is 1, the same values
    /// as the "tm" team property. ChangePhase's Random.Range(0, 2) can only pick one of these two.
    /// NONE marks the pause between attacks.
    /// </summary>
    public enum AttackerTurn
    {
        GREENCLOAK,
        CONQUEROR,
        NONE
    }

    /// <summary>
    /// Stored in the room as "diff" 0, 1 or 2. Each value selects its own base factor, time ramp
    /// and tower factor in GetDifficultyScaling.
    /// </summary>
    public enum Difficulty
    {
        EASY,
        MEDIUM,
        HARD
    }

    /// <summary>
    /// Enemy kinds picked by SetEnemyTroopsForWave and GetNextEnemyType using weighted random
    /// rolls.
    /// </summary>
    public enum EnemySpawnType
    {
        SPIDER,
        BLACK,
        RED,
        GOLD
    }

    /// <summary>
    /// Leader and default kinds chosen by SetEnemyTroopsForWave; GetNextEnemyTypeForFixedWave hands
    /// out the leader for the last slot of a wave and the default for every other slot.
    /// </summary>
    private EnemySpawnType m_EnemyLeader;
    private EnemySpawnType m_EnemyDefault;
    /// <summary>
    /// Counts every phase change. m_LoopWave instead cycles 0, 1, 2, 0 while m_MaxLoopWave is 3,
    /// and the last value of that cycle enables the special leader roll.
    /// </summary>
    private int m_CurrentWave;
    private int m_LoopWave;
    public GameObject m_BaseExplosion;
    /// <summary>
    /// Indexed by the Photon player index. The CQ arrays replace these when the local player's "tm"
    /// property is 1.
    /// </summary>
    public Transform[] m_StartPoints;
    public Transform[] m_CQStartPoints;
    public Transform[] m_DeadSpawnPoints;
    public Transform[] m_CQDeadSpawnPoints;
    /// <summary>
    /// Every tower in the scene. They are registered as networked combatants at start, rescaled by
    /// SetupTowers, and checked by index when the host resyncs tower deaths to a merging player.
    /// </summary>
    public TowerCombatant[] m_Towers;
    public Combatant[] m_Units;
    /// <summary>
    /// Indexed directly by path number. Greencloak waves use indices 0 to m_UnitsToSpawnPerWave -
    /// 1, and conqueror waves add 4, so the array needs at least 4 + m_UnitsToSpawnPerWave entries.
    /// </summary>
    public SpawnPoint[] m_UnitSpawnPoints;
    /// <summary>
    /// Subspecies tags that Initialise resolves into the two fully populated database entries used
    /// for every marching unit and enemy pool.
    /// </summary>
    public string m_BlackConquerorTag;
    public string m_MarchingGreencloakTag;
    protected DatabaseEnemySubSpecies m_BlackConquerorDB;
    protected DatabaseEnemySubSpecies m_MarchingGreencloakDB;
    public GameObject m_DeadTowerPrefab;
    /// <summary>
    /// Path blockers; RecheckConquerorBarriers deactivates every entry of both arrays at once.
    /// </summary>
    public GameObject[] m_ShortPathBarriers;
    public GameObject[] m_LongPathBarriers;
    public GameObject[] m_ShortPathLinks;
    public GameObject[] m_LongPathLinks;
    /// <summary>
    /// The order of these four arrays (GC short, GC long, conqueror short, conqueror long) fixes
    /// the character layout of the "towers" room property. UpdateTowersState and CheckTowerState
    /// must walk them the same way.
    /// </summary>
    public TowerCombatant[] m_ShortPathConqTowers;
    public TowerCombatant[] m_LongPathConqTowers;
    public TowerCombatant[] m_ShortPathGCTowers;
    public TowerCombatant[] m_LongPathGCTowers;
    /// <summary>
    /// When either base's JustDied fires, the match ends. OnEnable subscribes both handlers, and
    /// each handler removes both so the match can only end once.
    /// </summary>
    public Combatant m_GreencloakBase;
    public Combatant m_ConquerorBase;
    /// <summary>
    /// True when the local player's "tm" property is 0. Set in Start and used to phrase labels and
    /// to pick attack or defend visuals.
    /// </summary>
    private bool isTeamGc;
    /// <summary>
    /// Seconds until the next wave or phase change. The host counts it down and publishes it as
    /// "TTNCreepWave"; every client, the host included, then overwrites its copy from the room.
    /// </summary>
    private float m_TimeTillNextCreepWave;
    /// <summary>
    /// Waves still to spawn in the current attack phase. ChangePhase resets it to m_WavesPerPhase
    /// on the master client, and it is mirrored through the "WavesRemaining" room property.
    /// </summary>
    private int m_WavesRemaining;
    /// <summary>
    /// Raised by OnCreepDeath when the attacking side is nearly wiped out; the next Update clears
    /// it and calls ChangePhase.
    /// </summary>
    public bool m_AllCreepsDeadSoChangePhaseNow;
    /// <summary>
    /// Fetched lazily from GameObjectPoolManager. The greencloak pool is index 1 and the conqueror
    /// pool is index 0, matching the order in which Initialise queues the two pool spawns.
    /// </summary>
    private GameObjectPool m_GcGoPool;
    private GameObjectPool m_CqGoPool;
    public UILabel m_AttackingState;
    public UILabel m_GcCreepsLeft;
    public UILabel m_CqCreepsLeft;
    public UILabel m_GcRemainingWaves;
    public UILabel m_CqRemainingWaves;
    public UILabel m_GcNextWave;
    public UILabel m_CqNextWave;
    public UILabel m_RoundTime;
    public UILabel m_AttackDefendLabel;
    public UILabel m_NumUnitsLeft;
    /// <summary>
    /// Set by TogglePlayerBalanceChange: the team with fewer players gets 1.75 and a respawn mod of
    /// 0.25.
    /// </summary>
    public float m_GreencloakBalanceMod;
    public float m_ConquorerBalanceMod;
    /// <summary>
    /// Stays false until the first ChangePhase or SyncState. Until then the pause phase shows the
    /// "Game Starting in" countdown instead of the next-role prompt.
    /// </summary>
    private bool m_CreepsStarted;
    protected bool m_AllDead;
    public bool m_JoinedMidGame;
    /// <summary>
    /// Frame countdown for refreshing m_MyState; it is reset to 50 on reaching zero, so the refresh
    /// runs once every 51 frames.
    /// </summary>
    private int m_FramesLeftTillTempDebug;
    public MultiplayerWinMenu2 m_WinMenu;
    public AnDWinScreenManager m_WinScreen;
    public GameObject m_ConqPlayerParticleFX;
    public GameObject m_EnemyClickableRing;
    private MultiplayerSpawnManager2 m_SpawnManager;
    public GameObject m_MyPlayerIcon;
    public GameObject m_DefenderParticles;
    public GameObject m_AttackerParticles;
    public Animation m_SwordShieldAnimation;
    public AnimationClip m_DefendAnim;
    public AnimationClip m_AttackAnim;
    public AnimationClip m_DefendToAttackAnim;
    public AnimationClip m_AttackToDefendAnim;
    /// <summary>
    /// The argument of the very first ChangePhase call, including -1 when that call was local. It
    /// is later cast to AttackerTurn to report whether the local team started as attacker or
    /// defender.
    /// </summary>
    private bool m_HasSetFirstPhase;
    private int m_FirstPhase;
    public bool testFastTime;
    private static AnD_RoomManager m_Instance;
    public Combatant[] m_GreencloakFollowersPool;
    public Transform m_FollowersSpawnPoint;
    /// <summary>
    /// Maps a follower's combatant id to its owner's Photon player id. Rebuilt from the "gcFollow"
    /// room property by CheckFollowerState.
    /// </summary>
    public Dictionary<int, int> m_FollowerOwnerInfo;
    /// <summary>
    /// Loop guard for DeathScreenEffectCoroutine; clearing it ends the pulsing effect on the next
    /// frame.
    /// </summary>
    private bool m_DeathScreenEffectActive;
    [SerializeField]
    private Vignetting m_3DCameraVignettingEffect;
    [SerializeField]
    private GrayscaleEffect m_3DCameraGrayscaleEffect;
    [SerializeField]
    private GrayscaleEffect m_2DCameraGrayscaleEffect;
    /// <summary>
    /// Running count and accumulated text for each watch target chosen by SetupWatchTarget; the
    /// whole log is printed each time.
    /// </summary>
    private int dbgcount;
    public MultiCameraObject[] m_GCAttackableTelescopes;
    public MultiCameraObject[] m_CQAttackableTelescopes;

    /// <summary>
    /// Current attacker and the one before it. ChangePhase uses m_LastAttacker to alternate teams
    /// after a pause, and Update uses it to tell the local player their next role.
    /// </summary>
    public AttackerTurn m_CurrentAttacker = AttackerTurn.NONE;
    public AttackerTurn m_LastAttacker = AttackerTurn.NONE;
    /// <summary>
    /// Multipliers set by SetMods; only the tower pair is applied, through SetupTowers.
    /// </summary>
    public float m_TowerDamageMod = 1f;
    public float m_UnitDamageMod = 1f;
    public float m_TowerHealthMod = 1f;
    public float m_UnitHealthMod = 1f;
    public float m_SpawnInterval = 5f;
    /// <summary>
    /// Used as both the minimum and maximum size of each subspecies pool spawned in Initialise.
    /// </summary>
    private int m_ActiveUnitLimit = 4;
    private int m_MaxLoopWave = 3;
    /// <summary>
    /// Per-path enemy cap indexed by path number 0 or 1, read by SpawnEnemiesForPath.
    /// </summary>
    private int[] m_MaxEnemiesForPath = new int[] { 5, 5 };
    /// <summary>
    /// Offset for the delayed pool spawns. With the default of 3, the conqueror pool spawns at 3.4
    /// s, the greencloak pool at 4.0 s, and the finish signal goes out at 4.4 s, after both.
    /// </summary>
    public float m_DelayBetweenPools = 3f;
    /// <summary>
    /// Seconds between waves inside an attack phase; SetMods can override it.
    /// </summary>
    public float m_TimeBetweenCreepWaves = 7.5f;
    public int m_UnitsToSpawnPerWave = 2;
    public int m_WavesPerPhase = 2;
    /// <summary>
    /// Seconds the host waits after every ChangePhase before the next wave or phase change. This
    /// applies both to the pause before an attack and to the gap before an attack's first wave.
    /// </summary>
    public float m_CreeplessnessDuration = 5f;
    public float m_GreencloakRespawnMod = 1f;
    public float m_ConquorerRespawnMod = 1f;
    /// <summary>
    /// Mirror of the local "playerState" property, refreshed every 51 frames by Update.
    /// </summary>
    public string m_MyState = string.Empty;
    private int m_LoadingScreenId = -1;
    /// <summary>
    /// Followers summoned by this client. They are added in SpawnFollowers, removed in
    /// OnFollowerDeath, killed when the local player dies, and destroyed at game over.
    /// </summary>
    public List<Combatant> m_CurrentFollowers = new List<Combatant>();
    private string dbglog = "Listing new watch target:\n";

	/// <summary>
	/// Caches the spawn manager singleton on first use; OnEnable also assigns it eagerly.
	/// </summary>
	protected MultiplayerSpawnManager2 SpawnManager
	{
		get
		{
			if(m_SpawnManager == null)
			{
				m_SpawnManager = MultiplayerSpawnManager2.instance;
			}
			
			return m_SpawnManager;
		}
	}

    /// <summary>
    /// Hides the base class Instance. It falls back to a scene search only while the cached
    /// reference is null; OnEnable sets the cache and OnDisable clears it.
    /// </summary>
    public static new AnD_RoomManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = UnityEngine.Object.FindObjectOfType(typeof(AnD_RoomManager)) as AnD_RoomManager;
            }
            return m_Instance;
        }
    }

	public event Action OnInitialised;
    /// <summary>
    /// Raises the event only when it has subscribers, since invoking a null delegate would throw.
    /// </summary>
    private void OnInitialisedEvent()
    {
        if (this.OnInitialised != null)
        {
            this.OnInitialised();
        }
    }
	
	//Event Broadcast when the multiplayer lobby is complete, all players have finished, and the victory/defeat screen appears
	public event Action OnMultiplayerGameOver; 
    /// <summary>
    /// Raises the game-over event for subscribers; called from both base-death handlers and from
    /// NetworkGameOver after cleanup.
    /// </summary>
    void OnMultiplayerGameOverEvent()
    {
        if (this.OnMultiplayerGameOver != null)
        {
            this.OnMultiplayerGameOver();
        }
    }

    /// <summary>
    /// Stores the tower and unit multipliers plus the two phase timings (whole seconds converted to
    /// float), then reapplies tower stats straight away. The unit count argument is not stored.
    /// </summary>
    public void SetMods(float a_TowerDmgMod, float a_TowerHpMod, float a_UnitDmgMod, float a_UnitHpMod, int a_NumUnits, int a_AttackTime, int a_CreeplessTime)
    {
        m_TowerHealthMod = a_TowerHpMod;
        m_TowerDamageMod = a_TowerDmgMod;
        m_UnitDamageMod = a_UnitDmgMod;
        m_UnitHealthMod = a_UnitHpMod;
        m_TimeBetweenCreepWaves = a_AttackTime;
        m_CreeplessnessDuration = a_CreeplessTime;

        this.SetupTowers();
    }

    /// <summary>
    /// Rewrites every tower's current, local max and local current health to the default times the
    /// health mod. It reports the change from the tower's present m_MaxHealth to the new value,
    /// then sets the damage add. Example: health mod 1.2 and damage mod 1.2 give 25500 health and a
    /// 1140 damage add.
    /// </summary>
    private void SetupTowers()
    {
        for(int i =0; i < m_Towers.Length; i++)
        {
            TowerCombatant l_Tower = m_Towers[i];

            l_Tower.m_CurrentHealth = TOWER_DEFAULT_HEALTH*m_TowerHealthMod;
            l_Tower.m_LocalMaxHealth = TOWER_DEFAULT_HEALTH*m_TowerHealthMod;
            l_Tower.m_LocalCurrentHealth = TOWER_DEFAULT_HEALTH*m_TowerHealthMod;
            l_Tower.UnitMaxHealthChanged(l_Tower.m_MaxHealth, TOWER_DEFAULT_HEALTH * m_TowerHealthMod);
            l_Tower.m_DamageAdd = TOWER_DEFAULT_DAMAGE * m_TowerDamageMod;
        }
    }

    /// <summary>
    /// Sets the match flags and the first countdown before base.Awake runs. The master client seeds
    /// "TTNCreepWave" with 5 so clients have a value to read before Update starts publishing.
    /// </summary>
    protected override void Awake()
    {
        m_IdleTimeout = true;
        m_TeamVsTeamGame = true;

        m_TimeTillNextCreepWave = 5;
        m_WavesRemaining = m_WavesPerPhase;

        if(PhotonNetwork.isMasterClient)
        {
            ExitGames.Client.Photon.Hashtable l_ProceduralProperties = new ExitGames.Client.Photon.Hashtable();
            l_ProceduralProperties.Add("TTNCreepWave", m_TimeTillNextCreepWave);
            PhotonNetwork.room.SetCustomProperties(l_ProceduralProperties);
            
        }
        if (ChatBoxManager.Instance != null)
            ChatBoxManager.Instance.SetChatHiddenOnNewMessageReceive(true);

        
        //For if we're re-entering the game from a Death state
        base.Awake();
        // Clears any grayscale and vignette left over from a previous death so the new session
        // starts with normal cameras.
        DeactivateDeathScreenEffects();
    }

    // Use this for initialization
    void Start()
    {
        // Zeroes this player's kill counters in their Photon properties at the start of every
        // session.
        ExitGames.Client.Photon.Hashtable l_HT = new ExitGames.Client.Photon.Hashtable();
        l_HT.Add("CreepKills", 0);
        l_HT.Add("PlayerKills", 0);
        l_HT.Add("TowerKills", 0);
        PhotonNetwork.player.SetCustomProperties(l_HT);

        StartCoroutine(Initialise());

        //Get my team on game start
        foreach (PhotonPlayer _Player in PhotonNetwork.playerList)
        {
            if (_Player.isLocal)
            {
                // Team 0 is the Greencloaks and team 1 the Conquerors, as the header comment
                // lists.
                isTeamGc = ((int)_Player.customProperties["tm"]) == 0;
                break;
            }
        }

        // Do initial setup of tracking my health bars
        l_HT = new ExitGames.Client.Photon.Hashtable();
        if (PhotonNetwork.isMasterClient)
        {
            // The master stores, for each health bar slot, the name of the player shown there, or
            // an empty string for an empty slot. OnPlayerMerged compares a player's "charName" to
            // these "PS" entries to recover a lost team.
            for (int _Index = 0; _Index < m_PlayerHealthBars.Length; _Index++)
            {
                l_HT.Add("PS" + _Index, m_PlayerHealthBars[_Index].m_Player == null ? "" : m_PlayerHealthBars[_Index].m_PlayerName.text);
            }
            PhotonNetwork.room.SetCustomProperties(l_HT);
        }

		//Setup UI labels
        SetUILabels(true);

		//Loading screen stops hiding pvp update messages
		LoadingScreen.m_LoadingPvP = false;
    }

	/// <summary>
	/// Waits the given delay, then asks the spawn manager to build the pool for one subspecies.
	/// </summary>
	IEnumerator SpawnSubSpeciesPoolDelayed( DatabaseEnemySubSpecies a_SubSpecies, int a_Min, int a_Max, float a_Delay)
	{
		yield return new WaitForSeconds( a_Delay );
		this.SpawnManager.SpawnSubSpeciesPool( a_SubSpecies, a_Min, a_Max );
	}

    /// <summary>
    /// Waits two frames before touching the scene. Players starting normally are frozen behind a
    /// waiting label; mid-game joiners skip that. The method then resolves both subspecies, queues
    /// the staggered pool spawns and the ready signal, reads the difficulty and clears the "replay"
    /// flag.
    /// </summary>
    IEnumerator Initialise()
    {
        m_TimeTillNextCreepWave = 5;
        m_WavesRemaining = m_WavesPerPhase;
        m_NumUnitsLeft.text = "Preparing";

        yield return null;
        yield return null;

        if (!m_JoinedMidGame)
        {
            FreezePlayer();
            m_Started = false;
            m_GameOver = false;
            m_DeadZoneTimeLeftLabel.gameObject.SetActive(true);
            m_DeadZoneTimeLeftLabel.text = "Waiting for other players to load...";
        }
        else
        {
            m_DeadZoneTimeLeftLabel.gameObject.SetActive(false);
        }

        m_BlackConquerorDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_BlackConquerorTag);
        m_MarchingGreencloakDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_MarchingGreencloakTag);

        StartCoroutine(InitialCombatantRegistering());

        // Staggered spawns: conquerors first, greencloaks 0.6 s later. SendFinishPoolSpawnSignal
        // waits 0.4 s beyond the second, so it fires only after both pool spawns have been
        // requested.
        StartCoroutine(this.SpawnSubSpeciesPoolDelayed(m_BlackConquerorDB, m_ActiveUnitLimit, m_ActiveUnitLimit, m_DelayBetweenPools + 0.4f));
        StartCoroutine(this.SpawnSubSpeciesPoolDelayed(m_MarchingGreencloakDB, m_ActiveUnitLimit, m_ActiveUnitLimit, m_DelayBetweenPools + 1f));
        StartCoroutine(SendFinishPoolSpawnSignal());

        if (PhotonNetwork.room.customProperties.ContainsKey("diff"))
        {
            // Room value 0 gives EASY and 1 gives MEDIUM; 2, any other number or a missing key all
            // give HARD.
            switch ((int)PhotonNetwork.room.customProperties["diff"])
            {
                case 0:
                    m_Difficulty = AnD_RoomManager.Difficulty.EASY;
                    break;
                case 1:
                    m_Difficulty = AnD_RoomManager.Difficulty.MEDIUM;
                    break;
                case 2:
                default:
                    m_Difficulty = AnD_RoomManager.Difficulty.HARD;
                    break;
            }
        }
        else
        {
            m_Difficulty = AnD_RoomManager.Difficulty.HARD;
        }

        ExitGames.Client.Photon.Hashtable _PlayerProps = new ExitGames.Client.Photon.Hashtable();
        _PlayerProps["replay"] = "f";
        PhotonNetwork.player.SetCustomProperties(_PlayerProps);
        Debug.Log("Initialising MP2, difficulty is " + m_Difficulty.ToString());

        // On EASY, every conqueror tower on both paths has its speed adjusted by a factor of 0.75.
        if (m_Difficulty == AnD_RoomManager.Difficulty.EASY)
        {
            foreach (TowerCombatant _T in m_ShortPathConqTowers)
                _T.AdjustTowerSpeed(0.75f);
            foreach (TowerCombatant _T in m_LongPathConqTowers)
                _T.AdjustTowerSpeed(0.75f);
        }
    }

    /// <summary>
    /// Registers the followers, then every non-null tower, as networked combatants and marks the
    /// towers active. After half a second it publishes the tower string; UpdateTowersState does
    /// this only on the host.
    /// </summary>
    IEnumerator InitialCombatantRegistering()
    {
        InitialFollowersRegistration();

        for (int i = 0; i < m_Towers.Length; i++)
        {
            Combatant _C = m_Towers[i];
            if (_C != null)
            {
                MultiplayerPhotonManager.Instance.AddNetworkedCombatant(_C);
                MultiplayerPhotonManager.Instance.CombatantActivated(_C);
            }
        }
        yield return new WaitForSeconds(0.5f);
        UpdateTowersState();
    }

    /// <summary>
    /// Tells the Photon manager this client's pools are built and records that locally. A mid-game
    /// joiner then copies follower ownership and tower deaths from the room properties.
    /// </summary>
    IEnumerator SendFinishPoolSpawnSignal()
    {
        yield return new WaitForSeconds(m_DelayBetweenPools + 1.4f);
        MultiplayerPhotonManager.Instance.EnemyPoolsSetup();
        m_LocalFinishedPoolsSetup = true;
        if (m_JoinedMidGame)
        {
            CheckFollowerState();
            CheckTowerState();
        }
    }

    /// <summary>
    /// Stores the instance, caches the spawn manager, and hooks the death, loading, pool-ready,
    /// enemy-death, merge and base-death events; OnDisable removes the same set. Guest accounts
    /// report the multiplayer status through the local save manager, others through the server
    /// manager.
    /// </summary>
    void OnEnable()
    {
        m_Instance = this;
		m_SpawnManager = MultiplayerSpawnManager2.instance;
		PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
        MultiplayerPhotonManager.OnAllPlayersLoadedMultiplayerLevel += AllPlayersLoadedGame;
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave += AllPlayersFinishedSpawningPools;
        DungeonStateManager.EnemyDiedMP += HandleEnemyDefeated;
        if (!CorePersistent.Instance.IsGuestAccount)
            JALVIBEXServerManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MULTIPLAYER);
        else
            JALVIBEXLocalSaveManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MULTIPLAYER);
        PaperDollMaker.OnMerged += OnPlayerMerged;
        m_GreencloakBase.JustDied += OnGreencloakBaseDied;
        m_ConquerorBase.JustDied += OnConquerorBaseDied;
    }

    void OnDisable()
    {
        m_Instance = null;
		PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
        MultiplayerPhotonManager.OnAllPlayersLoadedMultiplayerLevel -= AllPlayersLoadedGame;
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave -= AllPlayersFinishedSpawningPools;
        DungeonStateManager.EnemyDiedMP -= HandleEnemyDefeated;
        PaperDollMaker.OnMerged -= OnPlayerMerged;
        m_GreencloakBase.JustDied -= OnGreencloakBaseDied;
        m_ConquerorBase.JustDied -= OnConquerorBaseDied;
    }

    /// <summary>
    /// Queues a sequence of three black conquerors on one path, 1.3 s apart; the other kinds are
    /// passed as zero.
    /// </summary>
    private void SpawnEnemiesForPath(int a_Path)
    {
        int l_MaxEnemies = m_MaxEnemiesForPath[a_Path];
        int l_NumSpiders = 0;
        int l_NumBlacks = 3;
        int l_NumReds = 0;
        int l_NumGolds = 0;
        StartCoroutine(SpawnEnemyWaveSequenceForPath(l_NumSpiders, l_NumBlacks, l_NumReds, l_NumGolds, 1.3f, a_Path));
    }

    /// <summary>
    /// Counts players per "tm" value; players without the key, or with another value, are not
    /// counted. The smaller team gets a 1.75 balance mod and a 0.25 respawn mod, and equal teams
    /// reset everything to 1. Example: 2 greencloaks and 1 conqueror give conquerors 1.75 and 0.25.
    /// </summary>
    public void TogglePlayerBalanceChange()
    {
        int gcCount = 0;
        int cqCount = 0;
        foreach (PhotonPlayer l_Player in PhotonNetwork.playerList)
        {
            if (l_Player.customProperties.ContainsKey("tm"))
            {
                switch ((int)l_Player.customProperties["tm"])
                {
                    case 0:
                        gcCount++;
                        break;
                    case 1:
                        cqCount++;
                        break;
                }
            }
        }
        if (gcCount > cqCount)
        {
            m_ConquorerBalanceMod = 1.75f;
            m_ConquorerRespawnMod = 0.25f;
            m_GreencloakBalanceMod = 1f;
            m_GreencloakRespawnMod = 1f;
            //Increase Cq stats
        }
        else if (cqCount > gcCount)
        {
            m_ConquorerBalanceMod = 1f;
            m_ConquorerRespawnMod = 1f;
            m_GreencloakBalanceMod = 1.75f;
            m_GreencloakRespawnMod = 0.25f;
            //Increase Gc Stats
        }
        else
        {
            m_ConquorerBalanceMod = 1f;
            m_ConquorerRespawnMod = 1f;
            m_GreencloakBalanceMod = 1f;
            m_GreencloakRespawnMod = 1f;
            //Reset Stats
        }
    }

    void Update()
    {
        // Nothing is synced while outside a Photon room, since every step below reads or writes
        // room properties.
        if (PhotonNetwork.room == null)
            return;

        // The debug flag runs the whole game at five times speed; otherwise the time scale is
        // forced back to normal every frame.
        if (testFastTime == false)
            Time.timeScale = 1;

        else
            Time.timeScale = 5.0f;

        if (m_Started && !m_GameOver)
        {
            // Host only: spend a wave when the countdown runs out. With defaults, an attack gets 2
            // waves: the first after the 5 s creepless delay, the second 7.5 s later. After that
            // the phase ends only through OnCreepDeath. In the pause phase, the expiry calls
            // ChangePhase instead, which starts the next attack.
            if (MultiplayerPhotonManager.IsHost)
            {
                if (m_TimeTillNextCreepWave <= 0)
                {
                    if (m_WavesRemaining > 0)
                    {
                        m_WavesRemaining--;
                        if (m_CurrentAttacker == AttackerTurn.GREENCLOAK)
                        {
                            m_TimeTillNextCreepWave = m_TimeBetweenCreepWaves;
                            for (int _UnitToSpawn = 0; _UnitToSpawn < m_UnitsToSpawnPerWave; _UnitToSpawn++)
                            {
                                // Greencloak units use spawn indices 0 upward with allegiance 0,
                                // so with 2 units per wave they take paths 0 and 1.
                                SpawnUnit(m_MarchingGreencloakDB,_UnitToSpawn,0);

                            }
                        }
                        else if (m_CurrentAttacker == AttackerTurn.CONQUEROR)
                        {
                            m_TimeTillNextCreepWave = m_TimeBetweenCreepWaves;
                            for (int _UnitToSpawn = 0; _UnitToSpawn < m_UnitsToSpawnPerWave; _UnitToSpawn++)
                            {
                              SpawnUnit(m_BlackConquerorDB,_UnitToSpawn +4 , 1); //Passing in 4 as part of the index to define which paths the conqueror units should take
                            }
                        }
                        else if (m_CurrentAttacker == AttackerTurn.NONE)
                        {

                            ChangePhase();
                            m_AttackingState.text = "";
                        }
                    }
                }

                // The host publishes the countdown and the wave count every frame, whether or not
                // anything spawned.
                var l_ProceduralProperties = new ExitGames.Client.Photon.Hashtable();
                l_ProceduralProperties.Add("TTNCreepWave", m_TimeTillNextCreepWave);
                l_ProceduralProperties.Add("WavesRemaining", m_WavesRemaining);
                PhotonNetwork.room.SetCustomProperties(l_ProceduralProperties);
            }

            // Every client, the host included, adopts the room's values, so all clients show the
            // same timer.
            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
            {
                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
            }

            if (PhotonNetwork.room.customProperties.ContainsKey("WavesRemaining"))
            {
                m_WavesRemaining = (int)PhotonNetwork.room.customProperties["WavesRemaining"];
            }

            // A near wipe-out forces an early phase change and skips this frame's countdown.
            if (m_AllCreepsDeadSoChangePhaseNow)
            {
                m_AllCreepsDeadSoChangePhaseNow = false;
                ChangePhase();
            }
            else
            {
                if (MultiplayerPhotonManager.IsHost)
                {
                    // Only the host advances the timer, using the game's time keeper delta, and
                    // republishes it; clients keep reading it back.
                    m_TimeTillNextCreepWave -= scrTimeKeeper.Instance.f_deltaTime;
                    var l_ProceduralProperties = new ExitGames.Client.Photon.Hashtable();
                    l_ProceduralProperties.Add("TTNCreepWave", m_TimeTillNextCreepWave);
                    PhotonNetwork.room.SetCustomProperties(l_ProceduralProperties);
                }

                // Pause phase. Before the first phase starts, the "Game Starting in" label is
                // refreshed only on frames where the shared check timer has dropped below zero,
                // and the invite check further down then resets that timer to 15 s. After the
                // first phase, the label tells the local player their next role.
                if (m_CurrentAttacker == AttackerTurn.NONE)
                {
                    if (!m_CreepsStarted && !m_JoinedMidGame)
                    {
                        if (m_TimeTillNextCheck < 0)
                        {
                            
                            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
                            {
                                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
                            }
                            m_AttackingState.text = "Game Starting in " + m_TimeTillNextCreepWave.ToString("N0");
                        }
                    }
                    else
                    {
                        string l_NextBattlePhase = "";
                        // After a conqueror attack the greencloaks attack next, so greencloak
                        // players see ATTACK and conquerors see DEFEND; the branch below mirrors
                        // this.
                        if (m_LastAttacker == AttackerTurn.CONQUEROR)
                        {
                            if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak)
                            {
                                l_NextBattlePhase = "ATTACK";
                            }

                            else
                            {
                                l_NextBattlePhase = "DEFEND";
                            }
                            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
                            {
                                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
                            }

                            m_AttackingState.text = "PREPARE TO " + l_NextBattlePhase;
                        }
                        else if (m_LastAttacker == AttackerTurn.GREENCLOAK)
                        {
                            if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror)
                            {
                                l_NextBattlePhase = "ATTACK";
                            }

                            else
                            {
                                l_NextBattlePhase = "DEFEND";
                            }
                            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
                            {
                                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
                            }

                            m_AttackingState.text = "PREPARE TO " + l_NextBattlePhase;
                        }

                    }
                }
                else if (m_CurrentAttacker == AttackerTurn.GREENCLOAK)
                {
                    m_AttackingState.text = "";
                    // The greencloak pool is fetched the first time it is needed and kept; an
                    // error is logged while fewer than two pools exist.
                    if (m_GcGoPool == null)
                    {
                        if (GameObjectPoolManager.m_Instance.GetPools().Count > 1)
                        {
                            m_GcGoPool = GameObjectPoolManager.m_Instance.GetPools()[1];
                        }
                        else
                        {
                            Debug.LogError("m_GcGoPool is empty");
                        }
                    }
                    if (m_GcGoPool != null)
                    {
                        // The same count reads as reinforcements to the attacking team and as
                        // units to kill to the defenders.
                        m_GcCreepsLeft.text = (isTeamGc ? "Reinforcements left: " : "Remaining units to kill: ") + m_GcGoPool.GetCurrentObjects().Count;
                        if(m_TimeTillNextCreepWave < 0)
                            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
                            {
                                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
                            }
                        // Once no waves remain, the prompt switches to clearing out what is left,
                        // since only OnCreepDeath can end the phase now.
                        if (m_WavesRemaining > 0)
                        {
                            m_GcNextWave.text = "Next wave: " + m_TimeTillNextCreepWave.ToString("N0");
                        }
                        else
                        {
                            m_GcNextWave.text = "Kill enemy guards!";
                        }
                    }
                }
                else
                {
                    m_AttackingState.text = "";
                    // Mirror of the greencloak block, using pool index 0, which needs only one
                    // pool to exist.
                    if (m_CqGoPool == null)
                    {
                        if (GameObjectPoolManager.m_Instance.GetPools().Count > 0)
                        {
                            m_CqGoPool = GameObjectPoolManager.m_Instance.GetPools()[0];
                        }
                        else
                        {
                            Debug.LogError("m_CqGoPool is empty");
                        }
                    }
                    if (m_CqGoPool != null)
                    {
                        m_CqCreepsLeft.text = (!isTeamGc ? "Reinforcements left: " : "Remaining units to kill: ") + m_CqGoPool.GetCurrentObjects().Count;
                        if (m_TimeTillNextCreepWave < 0)
                            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
                            {
                                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
                            }
                        if (m_WavesRemaining > 0)
                        {
                            m_CqNextWave.text = "Next wave: " + m_TimeTillNextCreepWave.ToString("N0");
                        }
                        else
                        {
                            m_CqNextWave.text = "Kill enemy guards!";
                        }
                    }
                }
            }
        }

        if (m_CurrentAttacker == AttackerTurn.NONE)
        {
            m_NumUnitsLeft.text = "Preparing";
        }
        else if (m_GcGoPool != null && m_CurrentAttacker == AttackerTurn.GREENCLOAK)
        {
            // Units left = units active in the attacking pool + waves still to come × units per
            // wave. Example: 3 active, 1 wave left and 2 per wave give 5.
            int _UnitsLeft = m_GcGoPool.GetCurrentObjects().Count + (m_WavesRemaining * m_UnitsToSpawnPerWave);
            m_NumUnitsLeft.text = (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak ? "Allied" : "Enemy") + " units left: " + _UnitsLeft;
        }
        else if (m_CqGoPool != null && m_CurrentAttacker == AttackerTurn.CONQUEROR)
        {
            int _UnitsLeft = m_CqGoPool.GetCurrentObjects().Count + (m_WavesRemaining * m_UnitsToSpawnPerWave);
            m_NumUnitsLeft.text = (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror ? "Allied" : "Enemy") + " units left: " + _UnitsLeft;
        }

        CheckNumFreeSlots();

        // Every 15 s the game checks sent invitations and requests the server time. Guest accounts
        // use the local save manager for this, others the server manager.
        if (m_TimeTillNextCheck <= 0)
        {
            m_TimeTillNextCheck = 15.0f;
            MultiplayerInvitesManager.instance.CheckMySentInvitations();
            if (!CorePersistent.Instance.IsGuestAccount)
                JALVIBEXServerManager.GetServerTime();
            else
                JALVIBEXLocalSaveManager.GetServerTime();
        }
        else
        {
            m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
        }

        // Every 2 s, while loading is unfinished or someone is joining mid-game, the game
        // refreshes each loading player's bar from their "loadProgress" property. It then counts
        // non-null players and flags anyone still below 1.
        if (m_TimeTillNextLoadingCheck <= 0)
        {
            if (!m_AllPlayersLoaded || m_PlayersLoadingMidGame > 0)
            {
                m_TimeTillNextLoadingCheck = 2.0f;
                bool _StillLoading = false;

                foreach (MultiplayerPlayerHealth _HealthBar in m_PlayerHealthBars)
                {
                    if (_HealthBar.m_PhotonPlayer != null && _HealthBar.m_Player == null && _HealthBar.m_DefeatedLabel.text == "LOADING" && _HealthBar.m_DefeatedLabel.gameObject.activeInHierarchy)
                    {
                        _HealthBar.m_SliderColours.enabled = false;
                        if (!_HealthBar.m_PhotonPlayer.customProperties.ContainsKey("loadProgress"))
                        {
                            _HealthBar.m_PlayerHealthBar.sliderValue = 0f;
                        }
                        else
                        {
                            _HealthBar.m_SliderColours.sprite.color = new Color(0f, 0.8f, 1f, 1f);
                            _HealthBar.m_PlayerHealthBar.sliderValue = (float)_HealthBar.m_PhotonPlayer.customProperties["loadProgress"];
                        }
                    }
                }

                int numPlayersLoaded = 0;

                foreach (PhotonPlayer _Player in PhotonNetwork.playerList)
                {
                    if (_Player == null)
                    {
                        continue;
                    }

                    ++numPlayersLoaded;

                    if (_Player.customProperties.ContainsKey("loadProgress") && (float)_Player.customProperties["loadProgress"] < 1f)
                    {
                        _StillLoading = true;
                    }
                }

                bool l_IHaveReloaded = false;
                if (PhotonNetwork.room.customProperties.ContainsKey("rReady") && PhotonNetwork.room.customProperties["rReady"].ToString() == "f")
                    l_IHaveReloaded = true;
                // When nobody is below full progress and the head count matches Players, loading
                // is marked complete. This happens only once the match has started or the room's
                // "rReady" flag reads "f", and "rReady" is then set back to "t".
                if (!_StillLoading && numPlayersLoaded == Players.Count)
                {
                    if (m_Started || l_IHaveReloaded)
                    {
                        Debug.Log("Apparently the OnDisconnected event didn't fire because I was loading the scene. So set m_AllPlayersLoaded to true manually!");
                        m_AllPlayersLoaded = true;
                        ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
                        ht["rReady"] = "t";
                        PhotonNetwork.room.SetCustomProperties(ht);
                    }
                }

            }
            else
            {
                //Nothing to check, everyone has loaded
            }
        }
        else
        {
            if (!m_AllPlayersLoaded || m_PlayersLoadingMidGame > 0)
            {
                m_TimeTillNextLoadingCheck -= scrTimeKeeper.Instance.f_deltaTime;
            }
        }

        //Temp debugging to display my state
        if (m_FramesLeftTillTempDebug == 0)
        {
            // Reset to 50, then decremented each frame, so the state text is read once every 51
            // frames.
            m_FramesLeftTillTempDebug = 50;
            if (PhotonNetwork.player.customProperties.ContainsKey("playerState"))
            {
                m_MyState = PhotonNetwork.player.customProperties["playerState"].ToString();
            }
            else
            {
                m_MyState = "I currently have no state!";
            }
        }
        else
        {
            m_FramesLeftTillTempDebug--;
        }

        //Update the Deadzone timer
        if (m_Started && !m_GameOver)
        {
            if (PlayerCombatant.m_Instance != null && PlayerCombatant.m_Instance.m_InDeadZone)
            {
                // Shows the revival countdown while the local player is in the dead zone, rounding
                // up so that 4.2 s left reads as 5.
                m_DeadZoneTimeLeftLabel.text = Mathf.CeilToInt(aaw - scrTimeKeeper.Instance.f_time) + " seconds left until Revival.";
            }
        }


		if(m_RoundTime != null && m_Started)
			UpdateRountTime();

        base.Update();
    }

	/// <summary>
	/// Formats elapsed match seconds as an optional whole-hours prefix, then two-digit minutes and
	/// seconds. l_Day holds hours, l_Hour minutes and l_Min seconds. Example: 3725 s gives "1:" +
	/// "02" + ":" + "05" = "1:02:05", and 125 s gives "02:05". Negative elapsed time leaves the
	/// label unchanged.
	/// </summary>
	private void UpdateRountTime()
	{
		double _TimeInMilliseconds = scrTimeKeeper.Instance.f_time - MultiplayerRoomManager_Base.Instance.m_StartTime;
		if (_TimeInMilliseconds >= 0)
		{
			int l_Day = 0;
			System.TimeSpan _TimeSpan = System.TimeSpan.FromSeconds(_TimeInMilliseconds);
			string _DayLabel = string.Empty;
			l_Day = Mathf.FloorToInt((float)_TimeSpan.TotalHours);
			if (l_Day > 0)
			{
				_DayLabel = l_Day.ToString();
				_DayLabel += ":";
			}
			
			string _TimeLabel = string.Empty;
			string _TimeLabel2 = string.Empty;
			int l_Hour = _TimeSpan.Minutes;
			
			if (l_Hour < 10 )
			{
				_TimeLabel = "0";
			}
			_TimeLabel += l_Hour.ToString();
			
			
			int l_Min = _TimeSpan.Seconds;
			if (l_Min < 10)
			{
				_TimeLabel2 = "0";
			}
			_TimeLabel2 += l_Min.ToString();
			
			m_RoundTime.text = _DayLabel+_TimeLabel+":"+_TimeLabel2;
		}
	}




    /// <summary>
    /// Acts only after the phase's last wave has spawned. Both pools are fetched if missing, with
    /// any exception logged. When the attacking side's pool holds one object or fewer, the flag is
    /// raised so the next Update changes phase.
    /// </summary>
    void OnCreepDeath()
    {
        if (m_WavesRemaining <= 0)
        {
            try
            {
                if (m_CqGoPool == null)
                    m_CqGoPool = GameObjectPoolManager.m_Instance.GetPools()[0];
                if (m_GcGoPool == null)
                    m_GcGoPool = GameObjectPoolManager.m_Instance.GetPools()[1];
            }
            catch (Exception _E)
            {
                Debug.LogError("Exception caught on creep death [" + _E + "].");
            }
            if ((m_CurrentAttacker == AttackerTurn.GREENCLOAK && m_GcGoPool.GetCurrentObjects().Count <= 1) ||
            (m_CurrentAttacker == AttackerTurn.CONQUEROR && m_CqGoPool.GetCurrentObjects().Count <= 1))
            {
                m_AllCreepsDeadSoChangePhaseNow = true;
            }
        }
    }

    //Changes the wave labels and the sword/shield animation
    void SetUILabels(bool a_FromStart = false)
    {
        m_GcCreepsLeft.enabled = m_CurrentAttacker == AttackerTurn.GREENCLOAK;
        m_GcNextWave.enabled = m_CurrentAttacker == AttackerTurn.GREENCLOAK;
        m_GcRemainingWaves.enabled = m_CurrentAttacker == AttackerTurn.GREENCLOAK;
        m_CqCreepsLeft.enabled = m_CurrentAttacker == AttackerTurn.CONQUEROR;
        m_CqNextWave.enabled = m_CurrentAttacker == AttackerTurn.CONQUEROR;
        m_CqRemainingWaves.enabled = m_CurrentAttacker == AttackerTurn.CONQUEROR;

        if (a_FromStart)
        {
            m_SwordShieldAnimation.gameObject.SetActive(false);
        }
        else
        {
            bool l_isFromRevival = false;
            if (!m_SwordShieldAnimation.gameObject.activeInHierarchy)
            {
                m_SwordShieldAnimation.playAutomatically = true;
                l_isFromRevival = true;
            }
            // The attacking team's players get the attack clip and attacker particles; the other
            // team gets the defend versions.
            if (m_CurrentAttacker == AnD_RoomManager.AttackerTurn.GREENCLOAK)
            {
                if (isTeamGc)
                {
                    m_SwordShieldAnimation.clip = l_isFromRevival ? m_AttackAnim : m_DefendToAttackAnim;
                    m_DefenderParticles.SetActive(false);
                    m_AttackerParticles.SetActive(true);
                }
                else
                {
                    m_SwordShieldAnimation.clip = l_isFromRevival ? m_DefendAnim : m_AttackToDefendAnim;
                    m_DefenderParticles.SetActive(true);
                    m_AttackerParticles.SetActive(false);
                }
            }
            else if (m_CurrentAttacker == AnD_RoomManager.AttackerTurn.CONQUEROR)
            {
                if (!isTeamGc)
                {
                    m_SwordShieldAnimation.clip = l_isFromRevival ? m_AttackAnim : m_DefendToAttackAnim;
                    m_DefenderParticles.SetActive(false);
                    m_AttackerParticles.SetActive(true);
                }
                else
                {
                    m_SwordShieldAnimation.clip = l_isFromRevival ? m_DefendAnim : m_AttackToDefendAnim;
                    m_DefenderParticles.SetActive(true);
                    m_AttackerParticles.SetActive(false);
                }
            }
            if (l_isFromRevival)
            {
                m_SwordShieldAnimation.gameObject.SetActive(true);
            }
            else
            {
                m_SwordShieldAnimation.Play();
            }
        }
    }


    #region Core Changes

    /// <summary>
    /// An explicit attacker from the network is taken as given, without resetting the timer.
    /// Otherwise an attack phase ends in a pause. The first pause picks a random team, and any
    /// later pause hands the attack to the other team, for example GREENCLOAK then CONQUEROR. Each
    /// of these three local branches gives the master client a fresh timer and full waves.
    /// </summary>
    public void ChangePhase(int a_Attacker = -1)
    {
        if (!m_HasSetFirstPhase)
        {
            m_FirstPhase = a_Attacker;
            m_HasSetFirstPhase = true;
        }
        if (!m_CreepsStarted)
        {
            m_CreepsStarted = true;
            UnfreezePlayer();
        }
        if (a_Attacker != -1)
        {
            m_LastAttacker = m_CurrentAttacker;
            m_CurrentAttacker = (AttackerTurn)a_Attacker;
        }
        else if (m_CurrentAttacker != AttackerTurn.NONE)
        {
            m_LastAttacker = m_CurrentAttacker;
            m_CurrentAttacker = AttackerTurn.NONE;

            if (PhotonNetwork.isMasterClient)
            {
                m_TimeTillNextCreepWave = m_CreeplessnessDuration;
                m_WavesRemaining = m_WavesPerPhase;
            }
        }
        else if (m_LastAttacker == AttackerTurn.NONE)
        {
            m_CurrentAttacker = (AttackerTurn)UnityEngine.Random.Range(0, 2);

            if (PhotonNetwork.isMasterClient)
            {
                m_TimeTillNextCreepWave = m_CreeplessnessDuration;
                m_WavesRemaining = m_WavesPerPhase;
            }
        }
        else
        {
            m_CurrentAttacker = m_LastAttacker == AttackerTurn.GREENCLOAK ? AttackerTurn.CONQUEROR : AttackerTurn.GREENCLOAK;

            if (PhotonNetwork.isMasterClient)
            {
                m_TimeTillNextCreepWave = m_CreeplessnessDuration;
                m_WavesRemaining = m_WavesPerPhase;
            }
        }

        // The host publishes the fresh timer and waves and broadcasts the new attacker. Other
        // clients take the values already in the room instead.
        if (MultiplayerPhotonManager.IsHost)
        {
            var l_ProceduralProperties = new ExitGames.Client.Photon.Hashtable();
            l_ProceduralProperties.Add("TTNCreepWave", m_TimeTillNextCreepWave);
            l_ProceduralProperties.Add("WavesRemaining", m_WavesRemaining);
            PhotonNetwork.room.SetCustomProperties(l_ProceduralProperties);

            MultiplayerPhotonManager.Instance.AnDChangeWave((int)m_CurrentAttacker);
        }
        else
        {
            if (PhotonNetwork.room.customProperties.ContainsKey("TTNCreepWave"))
            {
                m_TimeTillNextCreepWave = (float)PhotonNetwork.room.customProperties["TTNCreepWave"];
            }

            if (PhotonNetwork.room.customProperties.ContainsKey("WavesRemaining"))
            {
                m_WavesRemaining = (int)PhotonNetwork.room.customProperties["WavesRemaining"];
            }
        }


        SetUILabels();

        // Posts the attack or defend banner for the local player's allegiance. Nothing is posted
        // in the pause phase.
        switch (m_CurrentAttacker)
        {
            case AttackerTurn.GREENCLOAK:
                if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak)
                {
                    if (PvpMessageSystem.Instance != null)
                    {
                        PvpMessageSystem.Instance.PostMessage("Attack The Enemy Base!", "Greencloaks", "Attack!", PvpMessageSystem.Instance.m_GreencloakIcon, PvpMessageSystem.Instance.m_AttackEnemy, 0);
                        m_AttackDefendLabel.text = "[FF6347]Attack[-]";
                    }
                }
                else if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror && PvpMessageSystem.Instance != null)
                {
                    PvpMessageSystem.Instance.PostMessage("Defend Your Base!", "Conquerors", "Defend!", PvpMessageSystem.Instance.m_ConquerorsIcon, PvpMessageSystem.Instance.m_DefendAllies, 1);
                    m_AttackDefendLabel.text = "[9EF4F4]Defend[-]";
                }
                break;
            case AttackerTurn.CONQUEROR:
                if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak)
                {
                    if (PvpMessageSystem.Instance != null)
                    {
                        PvpMessageSystem.Instance.PostMessage("Defend Your Base!", "Greencloaks", "Defend!", PvpMessageSystem.Instance.m_GreencloakIcon, PvpMessageSystem.Instance.m_DefendAllies, 0);
                        m_AttackDefendLabel.text = "[9EF4F4]Defend[-]";
                    }
                }
                else if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror && PvpMessageSystem.Instance != null)
                {
                    PvpMessageSystem.Instance.PostMessage("Attack The Enemy Base!", "Conquerors", "Attack!", PvpMessageSystem.Instance.m_ConquerorsIcon, PvpMessageSystem.Instance.m_AttackEnemy, 1);
                    m_AttackDefendLabel.text = "[FF6347]Attack[-]";
                }
                break;
        }

        // Rolls the leader and default enemy kinds from the current difficulty scaling, then moves
        // the three-step loop on, so every third phase gets the special leader roll.
        float l_DifficultyScaling = GetDifficultyScaling();
        SetEnemyTroopsForWave(l_DifficultyScaling);

        m_LoopWave++;
        if (m_LoopWave >= m_MaxLoopWave)
        {
            m_LoopWave = 0;
        }
        m_CurrentWave++;
    }

    #endregion Core Changes

    //Called when everyone has loaded into the scene in multiplayer
    void AllPlayersLoadedGame()
    {
        for(int i =0; i < Players.Count;i++)
        {
            BalancePlayer(Players[i]);
        }

        if (MultiplayerPhotonManager.IsHost)
        {
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht["rReady"] = "t";
            PhotonNetwork.room.SetCustomProperties(ht);
        }
		m_AllPlayersLoaded = true;

        foreach (MultiplayerPlayerHealth _Bar in m_PlayerHealthBars)
        {
            _Bar.m_SliderColours.enabled = true;
            _Bar.gameObject.SetActive(false);
            _Bar.gameObject.SetActive(true);
        }

        SetupMultiplayerHealthBars(false);

        SetupTowers();
    }

    /// <summary>
    /// Overwrites the player's stats with fixed values so gear does not decide the match: 7000
    /// health, 1500 damage add, 800 armour, 3.5 move speed, 3% crit, and no perks on the weapons,
    /// armour slots or PvP equipment. Base damage scales with m_AttackSpeed: at 1.2, melee becomes
    /// 6 and ranged 8.4.
    /// </summary>
    public void BalancePlayer(PlayerCombatant a_Player)
    {
        a_Player.MaxHealth = 7000.0f;
        a_Player.m_LocalMaxHealth = 7000.0f;
        a_Player.UnitMaxHealthChanged(7000.0f, 7000.0f);
        a_Player.m_DamageAdd = 1500.0f;
        a_Player.m_RangedWeapon.m_Perk = DatabaseEquipment.UniquePerks.NONE;
        a_Player.m_Weapon.m_Perk = DatabaseEquipment.UniquePerks.NONE;
        a_Player.m_Armour = 800.0f;
        a_Player.m_CritChance = 0.03f;
        a_Player.m_Weapon.m_BaseDamage = 5.0f * a_Player.m_Weapon.m_AttackSpeed;
        a_Player.m_Weapon.m_CritChance = 0.03f;
        a_Player.m_Weapon.m_DamageSpread = 1.0f;
        a_Player.m_Weapon.m_SpeedFactor = 1.0f;
        a_Player.m_Weapon.m_CritFactor = 1.0f;
        a_Player.MoveSpeed = 3.5f;
        a_Player.m_OriginalMoveSpeed = 3.5f;
        a_Player.m_RangedWeapon.m_BaseDamage = 7.0f * a_Player.m_Weapon.m_AttackSpeed;
        a_Player.m_RangedWeapon.m_CritChance = 0.03f;
        a_Player.m_RangedWeapon.m_DamageSpread = 1.0f;
        a_Player.m_RangedWeapon.m_SpeedFactor = 1.0f;
        a_Player.m_RangedWeapon.m_CritFactor = 1.0f;
        a_Player.UnitMoveSpeedChanged(3.5f, 3.5f);
        //powerups are NOT balanced in this way.

        for (int i = 0; i < a_Player.m_ArmourSlots.Count; i++)
        {
            a_Player.m_ArmourSlots[i].m_Perk = DatabaseEquipment.UniquePerks.NONE;
        }

        // Strips perks from every non-null item of the PvP equipment and resets the crit and
        // spread factors on any weapons among them.
        foreach (adv_Equipment l_Equipment in a_Player.m_MultiplayerController.m_PlayerCombatant.m_PvPEquipment.m_EquippedItems)
        {
            if (l_Equipment != null)
            {
                l_Equipment.m_Perk = DatabaseEquipment.UniquePerks.NONE;
                if (l_Equipment is adv_Weapon)
                {
                    (l_Equipment as adv_Weapon).m_CritChance = 0.03f;
                    (l_Equipment as adv_Weapon).m_DamageSpread = 1;
                    (l_Equipment as adv_Weapon).m_SpeedFactor = 1;
                    (l_Equipment as adv_Weapon).m_CritFactor = 1;
                }
            }
        }
    }

    /// <summary>
    /// Starts the match only the first time every client reports its pools are ready, hiding the
    /// waiting label first.
    /// </summary>
    void AllPlayersFinishedSpawningPools()
    {
        if (!m_Started)
        {
            m_DeadZoneTimeLeftLabel.gameObject.SetActive(false);
            StartMultiplayerGame();
        }
    }

    public void ApplyPowerup(PlayerCombatant m_TriggerPlayer)
    {
    }

    /// <summary>
    /// Records the start time that the round clock, difficulty scaling and spawn weights all
    /// measure from. It reports the match start with faction, starting role and join status, then
    /// moves, revives and heals the local player before marking the match started.
    /// </summary>
    void StartMultiplayerGame()
    {
        UnityEngine.Debug.LogWarning("Now starting the Multiplayer game!");

		m_StartTime = scrTimeKeeper.Instance.f_time;
		
		if (MultiplayerPhotonManager.IsHost)
		{
		    Debug.Log("I am the host!");
		}
		else
		{
            Debug.Log("I am not the host!");
		}

        string _Faction = "Greencloaks";
        if(!isTeamGc)
            _Faction = "Conquerors";

        string _Phase = "N/A";
        if (m_HasSetFirstPhase)
        {
            AttackerTurn _Atkr = (AttackerTurn)m_FirstPhase;
            // The starting role is Attack when the first phase's attacker matches the local team.
            // It is Defend otherwise, including when the first phase was the local -1.
            if (isTeamGc && _Atkr == AttackerTurn.GREENCLOAK || !isTeamGc && _Atkr == AttackerTurn.CONQUEROR)
                _Phase = "Attack";
            else
                _Phase = "Defend";
        }
        string _JoinStatus = "Start";
        if (m_JoinedMidGame)
        {
            _JoinStatus = "Ongoing";
        }
        AppMeasurementBinding.SpiritAnimals_PVP_VersusMatchStart(this.Players.Count,
                                (EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex, PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level,
                                _Faction, _Phase, _JoinStatus);

		SetPlayerPositionToStart();
        ReviveAndHealPlayer();
		m_Started = true;
		SetUILabels(true); //Sets attacking stuff
    }



	
    /// <summary>
    /// Only the last step of the three-phase loop gets a special roll: a black leader over spiders
    /// by default. Once 180 s have passed, a weighted roll may swap the leader. Example on HARD
    /// with scaling 0.5 at 200 s: red 0.5 and black 0.9 give a total of 1.4 (taken before gold is
    /// set), and gold becomes 0.225. A roll up to 0.225 gives a gold leader with black default, up
    /// to 1.125 a red leader, and above that a black leader.
    /// </summary>
    public void SetEnemyTroopsForWave(float a_DifficultyScaling)
    {
        if (m_LoopWave == m_MaxLoopWave - 1)
        {
            m_EnemyLeader = EnemySpawnType.BLACK;
            m_EnemyDefault = EnemySpawnType.SPIDER;

            float _RedSpawnWeight = 0.5f;
            float _BlackSpawnWeight = 0.4f + a_DifficultyScaling;
            float _GoldSpawnWeight = 0f;

			float a_Time = scrTimeKeeper.Instance.f_time - m_StartTime;
            float _TotalSpawnWeight = _RedSpawnWeight + _BlackSpawnWeight + _GoldSpawnWeight;

            if (a_Time > 360f)
            {
                _GoldSpawnWeight = a_DifficultyScaling * 0.3f;
            }

            if (a_Time > 180f)
            {
                _GoldSpawnWeight = 0.1f + a_DifficultyScaling * 0.25f;

                float _RandomSpawn = UnityEngine.Random.value * _TotalSpawnWeight;

                if (_GoldSpawnWeight > 0 && _RandomSpawn <= _GoldSpawnWeight)
                {
                    m_EnemyLeader = EnemySpawnType.GOLD;
                    m_EnemyDefault = EnemySpawnType.BLACK;
                }
                else if (_RandomSpawn <= _GoldSpawnWeight + _BlackSpawnWeight)
                {
                    m_EnemyLeader = EnemySpawnType.RED;
                }
                else if (_RandomSpawn <= _GoldSpawnWeight + _BlackSpawnWeight + _RedSpawnWeight)
                {
                    m_EnemyLeader = EnemySpawnType.BLACK;
                }
            }
        }
        else
        {
            // The other loop steps send spiders only.
            m_EnemyLeader = EnemySpawnType.SPIDER;
            m_EnemyDefault = EnemySpawnType.SPIDER;
        }
    }

    /// <summary>
    /// The last slot of a fixed wave, index a_MaxEnemies - 1, gets the leader; every earlier slot
    /// gets the default kind.
    /// </summary>
    public EnemySpawnType GetNextEnemyTypeForFixedWave(int a_EnemyNumber, int a_MaxEnemies)
    {
        if (a_EnemyNumber == a_MaxEnemies - 1)
        {
            return m_EnemyLeader;
        }
        else
        {
            return m_EnemyDefault;
        }
    }

    /// <summary>
    /// Weighted roll over all four kinds. Gold joins after 720 s on EASY, 360 s on MEDIUM or 180 s
    /// on HARD. Example with scaling 0.5 and gold active: spider 1.75, black 0.625, red 0.5, gold
    /// 0.625, total 3.5. Bands are checked in the order gold (to 0.625), red (to 1.125), black (to
    /// 1.75), then spider, so spiders come up half the time.
    /// </summary>
    public EnemySpawnType GetNextEnemyType(float a_DifficultyScaling)
    {
        float _SpiderSpawnWeight = 1.75f;
        float _BlackSpawnWeight = 0.5f + a_DifficultyScaling * 0.25f;
        float _RedSpawnWeight = 0.25f + a_DifficultyScaling * 0.5f;
        float _GoldSpawnWeight = 0f;

		float a_Time = scrTimeKeeper.Instance.f_time - m_StartTime;

        if ((m_Difficulty == Difficulty.EASY && a_Time > 720f) ||
            (m_Difficulty == Difficulty.MEDIUM && a_Time > 360f) ||
            (m_Difficulty == Difficulty.HARD && a_Time > 180f))
        {
            _GoldSpawnWeight = 0.125f + a_DifficultyScaling;
        }

        float _TotalSpawnWeight = _SpiderSpawnWeight + _BlackSpawnWeight + _RedSpawnWeight + _GoldSpawnWeight;

        float _RandomSpawn = UnityEngine.Random.value * _TotalSpawnWeight;

        if (_GoldSpawnWeight > 0 && _RandomSpawn <= _GoldSpawnWeight)
        {
            return EnemySpawnType.GOLD;
        }
        else if (_RandomSpawn <= _GoldSpawnWeight + _RedSpawnWeight)
        {
            return EnemySpawnType.RED;
        }
        else if (_RandomSpawn <= _GoldSpawnWeight + _RedSpawnWeight + _BlackSpawnWeight)
        {
            return EnemySpawnType.BLACK;
        }
        else
        {
            return EnemySpawnType.SPIDER;
        }
    }

    /// <summary>
    /// Adds a difficulty base, a time ramp and a factor for dead conqueror towers, capped at 1.
    /// Example: MEDIUM at 900 s with 2 towers down gives 0.1 + 0.5 × (600 / 1500) + min(0.25, 0.5)
    /// = 0.55. On HARD the time part alone reaches 0.5 at 1800 s.
    /// </summary>
    public float GetDifficultyScaling()
    {
        float _DifficultyFactor = 0f;
        float _TimeFactor = 0f;
        float _GameCap = 1800f;

		float a_Time = scrTimeKeeper.Instance.f_time - m_StartTime;
        float _TowerFactor = 0f;

        int _NumTowersDown = 0;
        foreach (TowerCombatant _Tower in m_ShortPathConqTowers)
        {
            if (_Tower.IsDead())
            {
                _NumTowersDown++;
            }
        }
        foreach (TowerCombatant _Tower in m_LongPathConqTowers)
        {
            if (_Tower.IsDead())
            {
                _NumTowersDown++;
            }
        }

        switch (m_Difficulty)
        {
            case Difficulty.EASY:
                _DifficultyFactor = 0f;
                if (a_Time > 10f * 60f)
                {
                    _TimeFactor = 0.5f * ((a_Time - (10f*60f)) / (_GameCap - (10f * 60f)));
                }

                _TowerFactor = Mathf.Min(0.1f * _NumTowersDown, 0.5f);
                break;
            case Difficulty.MEDIUM:
                _DifficultyFactor = 0.1f;
                if (a_Time > 5f * 60f)
                {
                    _TimeFactor = 0.5f * ((a_Time - (5f * 60f)) / (_GameCap - (5f * 60f)));
                }

                _TowerFactor = Mathf.Min(0.125f * _NumTowersDown, 0.5f);
                break;
            case Difficulty.HARD:
                _DifficultyFactor = 0.25f;
                _TimeFactor = 0.5f * (a_Time / _GameCap);

                _TowerFactor = Mathf.Min(0.17f * _NumTowersDown, 0.5f);
                break;
        }

        return Mathf.Min(_DifficultyFactor + _TimeFactor + _TowerFactor, 1.0f);
    }

    /// <summary>
    /// The path number serves as both the spawn point index and the route given to the spawn
    /// manager. The conqueror flag is set when the allegiance argument equals Allegiance.Conqueror.
    /// </summary>
    public void SpawnUnit(DatabaseEnemySubSpecies a_Species, int a_PathNum, int a_Allegiance)
    {
        this.SpawnManager.SpawnEnemy(a_Species, SpawnArchetype.NORMAL, m_UnitSpawnPoints[a_PathNum], a_Allegiance == Allegiance.Conqueror, a_PathNum, true);
    }

    /// <summary>
    /// Spawns only the black conquerors, cycling through spawn points with a modulo and waiting
    /// between each. Example: 5 blacks over 3 points use points 0, 1, 2, 0, 1.
    /// </summary>
    IEnumerator SpawnEnemyWaveSequence(int a_NumSpiders, int a_NumBlacks, int a_NumReds, int a_NumGolds, float a_DelayBetweenEach)
    {
        int _Index = 0;

        for (int _Num = 0; _Num < a_NumBlacks; _Num++)
        {
            SpawnManager.SpawnEnemy(m_BlackConquerorDB, SpawnArchetype.NORMAL, m_UnitSpawnPoints[_Index], true,_Index, true);

            _Index++;
            _Index %= m_UnitSpawnPoints.Length;

            yield return new WaitForSeconds(a_DelayBetweenEach);
        }
    }

    /// <summary>
    /// Like the sequence above, but every black conqueror spawns at the one point and route given
    /// by the path index.
    /// </summary>
    IEnumerator SpawnEnemyWaveSequenceForPath( int a_NumSpiders, int a_NumBlacks, int a_NumReds, int a_NumGolds, float a_DelayBetweenEach, int a_PathIndex)
    {
        int _Index = 0;
        for (int _Num = 0; _Num < a_NumBlacks; _Num++)
        {
            SpawnManager.SpawnEnemy(m_BlackConquerorDB, SpawnArchetype.NORMAL, m_UnitSpawnPoints[a_PathIndex], true, a_PathIndex, true);
            yield return new WaitForSeconds(a_DelayBetweenEach);

        }
    }

    /// <summary>
    /// Marchers go to spawn point 0 for the short path and point 1 for the long one, 1.3 s apart,
    /// as non-conqueror units.
    /// </summary>
    public void SpawnGCSquad(int a_NumMarchers, bool a_ShortPath)
    {
        StartCoroutine(SpawnGCWaveSequenceNew(a_NumMarchers, a_ShortPath, 1.3f));
    }

    IEnumerator SpawnGCWaveSequenceNew(int a_NumMarchers, bool a_ShortPath, float a_DelayBetweenEach)
    {
        int _Index = a_ShortPath ? 0 : 1;
        for (int _Num = 0; _Num < a_NumMarchers; _Num++)
        {
            SpawnManager.SpawnEnemy(m_MarchingGreencloakDB, SpawnArchetype.NORMAL, m_UnitSpawnPoints[_Index], false, _Index, true);

            yield return new WaitForSeconds(a_DelayBetweenEach);
        }
    }

    #region Followers

    /// <summary>
    /// Registers every pooled follower with the Photon manager up front, so later activations can
    /// be matched by combatant id.
    /// </summary>
    void InitialFollowersRegistration()
    {
        foreach (Combatant _C in m_GreencloakFollowersPool)
        {
            MultiplayerPhotonManager.Instance.AddNetworkedCombatant(_C);
        }
        Debug.Log("Finished registering all follower combatants!");

    }

    /// <summary>
    /// For each requested follower, the first inactive pool entry is reset to full health at the
    /// spawn point, tracked, hooked for death, activated on the network, given an icon and
    /// announced. When every entry is active, the extra requests do nothing. The host then
    /// republishes follower ownership.
    /// </summary>
    public void SpawnFollowers(int a_NumFollowers)
    {
        for (int i = 0; i < a_NumFollowers; i++)
        {
            for (int _Follower = 0; _Follower < m_GreencloakFollowersPool.Length; _Follower++)
            {
                if (!m_GreencloakFollowersPool[_Follower].gameObject.activeInHierarchy)
                {
                    m_GreencloakFollowersPool[_Follower].gameObject.SetActive(true);
                    m_GreencloakFollowersPool[_Follower].Reset();
                    m_GreencloakFollowersPool[_Follower].AIManager.Reset();
                    m_GreencloakFollowersPool[_Follower].CurrentHealth = m_GreencloakFollowersPool[_Follower].MaxHealth;
                    m_GreencloakFollowersPool[_Follower].m_Transform.position = m_FollowersSpawnPoint.position;
                    m_CurrentFollowers.Add(m_GreencloakFollowersPool[_Follower]);


                    m_GreencloakFollowersPool[_Follower].CombatantHasDied += OnFollowerDeath;

                    MultiplayerPhotonManager.Instance.CombatantActivated(m_GreencloakFollowersPool[_Follower]);
                    AttachUnitIcon(m_GreencloakFollowersPool[_Follower]);

                    // The first and second tracked followers get different follow distances (1 and
                    // 2.5, then 1.7 and 3.5) and are bound to the local player as their owner.
                    if (m_CurrentFollowers.Count == 1)
                    {
                        PetManager _P = m_CurrentFollowers[0].GetComponent<PetManager>();
                        if (_P != null)
                        {
                            _P.m_MinDistToPlayer = 1;
                            _P.m_NoCombatPlayerRange = 2.5f;
                            _P.Reset();
                            _P.Initialise();
                            _P.m_PetOwner = PlayerCombatant.m_Instance;
                        }
                    }
                    else if (m_CurrentFollowers.Count == 2)
                    {
                        PetManager _P = m_CurrentFollowers[1].GetComponent<PetManager>();
                        if (_P != null)
                        {
                            _P.m_MinDistToPlayer = 1.7f;
                            _P.m_NoCombatPlayerRange = 3.5f;
                            _P.Reset();
                            _P.Initialise();
                            _P.m_PetOwner = PlayerCombatant.m_Instance;
                        }
                    }

                    MultiplayerPhotonManager.Instance.FollowerSummoned(m_GreencloakFollowersPool[_Follower].m_MultiplayerCombatantID);



                    break;
                }
            }
        }

        if (MultiplayerPhotonManager.IsHost)
        {
            UpdateFollowerState();
        }
    }

    /// <summary>
    /// Mirrors a follower summoned on another client: it finds the pool entry by combatant id,
    /// activates and resets it, and binds it to the player whose Photon id matches. Only the host
    /// moves it to the spawn point. A follower that is already active is logged as an error, not
    /// reset.
    /// </summary>
    public void NetworkFollowerSpawned(int a_CombatantId, int a_PhotonPlayerId)
    {
        for (int _Follower = 0; _Follower < m_GreencloakFollowersPool.Length; _Follower++)
        {
            if (m_GreencloakFollowersPool[_Follower].m_MultiplayerCombatantID == a_CombatantId)
            {
                if (!m_GreencloakFollowersPool[_Follower].gameObject.activeInHierarchy)
                {
                    m_GreencloakFollowersPool[_Follower].gameObject.SetActive(true);
                    m_GreencloakFollowersPool[_Follower].Reset();
                    m_GreencloakFollowersPool[_Follower].AIManager.Reset();
                    AttachUnitIcon(m_GreencloakFollowersPool[_Follower]);

                    MultiplayerPhotonManager.Instance.CombatantActivated(m_GreencloakFollowersPool[_Follower]);
                    if (MultiplayerPhotonManager.IsHost)
                    {
                        m_GreencloakFollowersPool[_Follower].m_Transform.position = m_FollowersSpawnPoint.position;
                    }

                    for (int i = 0; i < Players.Count; i++)
                    {
                        if (Players[i].m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PhotonPlayerId)
                        {
                            PetManager _P = m_GreencloakFollowersPool[_Follower].GetComponent<PetManager>();
                            if (_P != null)
                            {
                                _P.m_PetOwner = Players[i];
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("Follower with id:" + a_CombatantId + ", was summoned by pId:" + a_PhotonPlayerId + ",but it was already activated?");
                }
            }
        }

        if (MultiplayerPhotonManager.IsHost)
        {
            UpdateFollowerState();
        }
    }

    /// <summary>
    /// Unhooks first so that a follower reused from the pool is not subscribed twice, then drops it
    /// from the tracked list.
    /// </summary>
    void OnFollowerDeath(Combatant deadOne)
    {
        deadOne.CombatantHasDied -= OnFollowerDeath;
        if (m_CurrentFollowers.Contains(deadOne))
        {
            m_CurrentFollowers.Remove(deadOne);
        }
        else
        {
            Debug.LogError("What? Should be one of my followers dying...??", deadOne);
        }
    }

    //Only called from host
    void UpdateFollowerState()
    {
        if (MultiplayerPhotonManager.IsHost)
        {
            string l_FollowerInfo = "";
            foreach (Combatant _Follower in m_GreencloakFollowersPool)
            {
                if (_Follower.gameObject.activeInHierarchy)
                {
                    PetManager _P = _Follower.GetComponent<PetManager>();
                    if (_P != null)
                    {
                        l_FollowerInfo += _Follower.m_MultiplayerCombatantID + "," + _P.m_PetOwner.m_MultiplayerController.m_PhotonPlayerOwner.ID + ",";
                    }
                }
            }
            if (!l_FollowerInfo.Equals(""))
            {
                l_FollowerInfo = l_FollowerInfo.Substring(0, l_FollowerInfo.Length - 1);
            }

            var l_ProceduralProperties = new ExitGames.Client.Photon.Hashtable();
            l_ProceduralProperties.Add("gcFollow", l_FollowerInfo);
            PhotonNetwork.room.SetCustomProperties(l_ProceduralProperties);
        }
    }

    #endregion Followers
	
    /// <summary>
    /// Applies the attacker state sent by the host to a joining client. It posts the banner for the
    /// local allegiance and marks creeps started for an attack phase before it adopts the attacker.
    /// A pause state leaves m_CreepsStarted unchanged.
    /// </summary>
    public void SyncState(AnD_RoomManager.AttackerTurn a_Attacker, AnD_RoomManager.AttackerTurn a_LastAttacker)
    {
        m_LastAttacker = a_LastAttacker;
        switch (a_Attacker)
        {
            case AttackerTurn.GREENCLOAK:
                if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak)
                {
                    if (PvpMessageSystem.Instance != null)
                    {
                        PvpMessageSystem.Instance.PostMessage("Attack The Enemy Base!", "Greencloaks", "Attack!", PvpMessageSystem.Instance.m_GreencloakIcon, PvpMessageSystem.Instance.m_AttackEnemy, 0);
                        m_AttackDefendLabel.text = "[FF6347]Attack[-]";
                    }
                }
                else if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror && PvpMessageSystem.Instance != null)
                {
                    PvpMessageSystem.Instance.PostMessage("Defend Your Base!", "Conquerors", "Defend!", PvpMessageSystem.Instance.m_ConquerorsIcon, PvpMessageSystem.Instance.m_DefendAllies, 1);
                    m_AttackDefendLabel.text = "[9EF4F4]Defend[-]";
                }
                m_CreepsStarted = true;
                break;
            case AttackerTurn.CONQUEROR:
                if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak)
                {
                    if (PvpMessageSystem.Instance != null)
                    {
                        PvpMessageSystem.Instance.PostMessage("Defend Your Base!", "Greencloaks", "Defend!", PvpMessageSystem.Instance.m_GreencloakIcon, PvpMessageSystem.Instance.m_DefendAllies, 0);
                        m_AttackDefendLabel.text = "[9EF4F4]Defend[-]";
                    }
                }
                else if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror && PvpMessageSystem.Instance != null)
                {
                    PvpMessageSystem.Instance.PostMessage("Attack The Enemy Base!", "Conquerors", "Attack!", PvpMessageSystem.Instance.m_ConquerorsIcon, PvpMessageSystem.Instance.m_AttackEnemy, 1);
                    m_AttackDefendLabel.text = "[FF6347]Attack[-]";
                }
                m_CreepsStarted = true;
                break;
        }
        m_CurrentAttacker = a_Attacker;
        SetUILabels(); //Should change the Attacking/Defending label if I'm syncing with the wrong team (when the server's on this AnD state))
    }

    /// <summary>
    /// Rebuilds the owner map from "gcFollow", two entries at a time. An unpaired trailing id is
    /// skipped: "12,3,15" gives only 12 → 3. A non-numeric entry makes int.Parse throw, and a
    /// repeated id makes Add throw.
    /// </summary>
    void CheckFollowerState()
    {
        if (PhotonNetwork.room.customProperties.ContainsKey("gcFollow"))
        {
            string l_FollowerInfo = PhotonNetwork.room.customProperties["gcFollow"].ToString();
            m_FollowerOwnerInfo = new Dictionary<int, int>();

            string[] l_FollowerData = l_FollowerInfo.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int _Index = 0; _Index + 1 < l_FollowerData.Length; _Index++, _Index++)
            {
                m_FollowerOwnerInfo.Add(int.Parse(l_FollowerData[_Index]), int.Parse(l_FollowerData[_Index + 1]));
            }
        }
    }

    public void TeleportPlayer(bool a_ToGreencloakBase)
    {
    }

    public void NetworkTeleportFollower(int a_CombatantId, bool a_GCBase)
    {
    }

    /// <summary>
    /// Gold depends on the enemy tag. A named killer pays out only when it is the local account;
    /// "Other" means a shared kill split by player count, and any count above 4 gives nothing.
    /// Guards and greencloaks pay only when they are on the opposing side to the local player, but
    /// they always report a creep death. Every amount is then cut to two thirds, rounded up: 25
    /// becomes 17 and 5 becomes 4.
    /// </summary>
    private void HandleEnemyDefeated(string a_EnemyTag, string a_KillerName, Combatant a_KilledCombatant = null)
    {
        int _GoldDrop = 0;
        int _NumPlayers = Players.Count;
        switch (a_EnemyTag)
        {
            case "Spider":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                        {
                            _GoldDrop = 5;
                        }
                    }
                    else
                        _GoldDrop = _NumPlayers <= 2 ? 2 : 1;

                    break;
                }
            case "Wild Spider":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                        {
                            _GoldDrop = 10;
                        }
                    }
                    else
                    {
                        if (_NumPlayers <= 2)
                            _GoldDrop = 4;
                        else if (_NumPlayers == 3)
                            _GoldDrop = 3;
                        else if (_NumPlayers == 4)
                            _GoldDrop = 2;
                    }
                    break;
                }
            case "Nephilos":
                {
                    if (_NumPlayers <= 2)
                        _GoldDrop = 300;
                    else if (_NumPlayers == 3)
                        _GoldDrop = 200;
                    else if (_NumPlayers == 4)
                        _GoldDrop = 150;
                    break;
                }
            case "Conqueror Guard":
                {
                    if (a_KilledCombatant.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                    {
                        if (a_KillerName != "Other")
                        {
                            if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                            {
                                _GoldDrop = 25;
                            }
                        }
                        else
                        {
                            if (_NumPlayers <= 2)
                                _GoldDrop = 10;
                            else if (_NumPlayers == 3)
                                _GoldDrop = 7;
                            else if (_NumPlayers == 4)
                                _GoldDrop = 5;
                        }
                    }
                    OnCreepDeath();
                    break;
                }
            case "Greencloak":
                {
                    if (a_KilledCombatant.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                    {
                        if (a_KillerName != "Other")
                        {
                            if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                            {
                                _GoldDrop = 25;
                            }
                        }
                        else
                        {
                            if (_NumPlayers <= 2)
                                _GoldDrop = 10;
                            else if (_NumPlayers == 3)
                                _GoldDrop = 7;
                            else if (_NumPlayers == 4)
                                _GoldDrop = 5;
                        }
                    }
                    OnCreepDeath();
                    break;
                }
            case "Red Conqueror":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                        {
                            _GoldDrop = 50;
                        }
                    }
                    else
                    {
                        if (_NumPlayers <= 2)
                            _GoldDrop = 20;
                        else if (_NumPlayers == 3)
                            _GoldDrop = 13;
                        else if (_NumPlayers == 4)
                            _GoldDrop = 10;
                    }
                    break;
                }
            case "Gold Conqueror":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                        {
                            _GoldDrop = 100;
                        }
                    }
                    else
                    {
                        if (_NumPlayers <= 2)
                            _GoldDrop = 50;
                        else if (_NumPlayers == 3)
                            _GoldDrop = 33;
                        else if (_NumPlayers == 4)
                            _GoldDrop = 25;
                    }
                    break;
                }
        }
        _GoldDrop = Mathf.CeilToInt(2f * (_GoldDrop / 3f));
        PlayerCombatant.m_Instance.MultiplayerGold += _GoldDrop;
        // Tower tags award no gold, since they match no case above. Losing an enemy tower drops
        // the barriers, republishes tower state and leaves a smaller skull marker. Losing one of
        // the local team's towers only republishes and leaves a larger marker.
        if ((a_EnemyTag == "Conqueror Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak) 
            || (a_EnemyTag == "Greencloak Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror))
        {
            RecheckConquerorBarriers();
            UpdateTowersState();
            GameObject _Skulls = (GameObject)GameObject.Instantiate(m_DeadTowerPrefab);
            _Skulls.transform.position = a_KilledCombatant.m_Transform.position;
            _Skulls.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }
        else if ((a_EnemyTag == "Conqueror Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror) ||
            (a_EnemyTag == "Greencloak Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak))
        {
            UpdateTowersState();
            GameObject _Skulls = (GameObject)GameObject.Instantiate(m_DeadTowerPrefab);
            _Skulls.transform.position = a_KilledCombatant.m_Transform.position;
            _Skulls.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
    }

    /// <summary>
    /// Deactivates every barrier on both paths, whichever tower fell.
    /// </summary>
    void RecheckConquerorBarriers()
    {
        foreach (GameObject _Obj in m_ShortPathBarriers)
        {
            _Obj.SetActive(false);
        }
        foreach (GameObject _Obj in m_LongPathBarriers)
        {
            _Obj.SetActive(false);
        }
    }

    /// <summary>
    /// Host only: builds one character per tower in the fixed array order. Greencloak towers use 0
    /// for dead, 2 for upgraded and 1 for alive; conqueror towers use only 0 or 1. Example with two
    /// towers per group: "1201" + "0110" + "10" + "11".
    /// </summary>
    public void UpdateTowersState()
    {
        if (MultiplayerPhotonManager.IsHost)
        {
            string _TowerState = "";
            foreach (TowerCombatant _Tower in m_ShortPathGCTowers)
            {
                if (_Tower.IsDead())
                {
                    _TowerState += "0";
                }
                else if (_Tower.IsUpgraded)
                {
                    _TowerState += "2";
                }
                else
                {
                    _TowerState += "1";
                }
            }
            foreach (TowerCombatant _Tower in m_LongPathGCTowers)
            {
                if (_Tower.IsDead())
                {
                    _TowerState += "0";
                }
                else if (_Tower.IsUpgraded)
                {
                    _TowerState += "2";
                }
                else
                {
                    _TowerState += "1";
                }
            }

            foreach (TowerCombatant _Tower in m_ShortPathConqTowers)
            {
                if (_Tower.IsDead())
                {
                    _TowerState += "0";
                }
                else
                {
                    _TowerState += "1";
                }
            }
            foreach (TowerCombatant _Tower in m_LongPathConqTowers)
            {
                if (_Tower.IsDead())
                {
                    _TowerState += "0";
                }
                else
                {
                    _TowerState += "1";
                }
            }

            var l_ProceduralProperties = new ExitGames.Client.Photon.Hashtable();
            l_ProceduralProperties.Add("towers", _TowerState);
            PhotonNetwork.room.SetCustomProperties(l_ProceduralProperties);
        }
    }

    /// <summary>
    /// Replays the host's tower string in the same order. Dead towers get zero health and go
    /// through HandleEnemyDefeated for markers and barriers, and upgraded greencloak towers are
    /// upgraded. A string shorter than the tower count throws an index exception.
    /// </summary>
    void CheckTowerState()
    {
        if (PhotonNetwork.room.customProperties.ContainsKey("towers"))
        {
            string _TowerState = PhotonNetwork.room.customProperties["towers"].ToString();

            int _Index = 0;
            foreach (TowerCombatant _Tower in m_ShortPathGCTowers)
            {
                if (_TowerState[_Index] == '0')
                {
                    _Tower.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Greencloak Tower", "NA", _Tower);
                }
                else if (_TowerState[_Index] == '2')
                {
                    _Tower.UpgradeTower();
                }
                _Index++;
            }
            foreach (TowerCombatant _Tower in m_LongPathGCTowers)
            {
                if (_TowerState[_Index] == '0')
                {
                    _Tower.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Greencloak Tower", "NA", _Tower);
                }
                else if (_TowerState[_Index] == '2')
                {
                    _Tower.UpgradeTower();
                }
                _Index++;
            }
            foreach (TowerCombatant _Tower in m_ShortPathConqTowers)
            {
                if (_TowerState[_Index] == '0')
                {
                    _Tower.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Conqueror Tower", "NA", _Tower);

                }
                _Index++;
            }
            foreach (TowerCombatant _Tower in m_LongPathConqTowers)
            {
                if (_TowerState[_Index] == '0')
                {
                    _Tower.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Conqueror Tower", "NA", _Tower);
                }
                _Index++;
            }
            RecheckConquerorBarriers();
        }
    }

	/// <summary>
	/// Sets up a player model once it has been assembled. The master first resends each buff
	/// manager's active pickup pool index to that player. A missing team comes from
	/// SetTeamDuringGame, unless the player's name matches a stored health bar slot: slots 0 and 1
	/// give team 0, later slots team 1.
	/// </summary>
	public void OnPlayerMerged(PlayerCombatant a_Player)
	{
        int _Id = a_Player.m_MultiplayerController.m_PhotonPlayerOwner.ID;
        Debug.Log("Player with photon id " + _Id + " was merged...");

		if (PhotonNetwork.isMasterClient)
		{
			for (int i = 0; i < m_BuffManagers.Length; i++)
			{
				if (m_BuffManagers[i].m_CurrentActivePool != null)
				{
					for (int j = 0; j < m_BuffManagers[i].m_PickupPools.Length; j++)
					{
						if (m_BuffManagers[i].m_PickupPools[j] == m_BuffManagers[i].m_CurrentActivePool)
						{
							MultiplayerPhotonManager.Instance.m_PhotonView.RPC("RPC_SpawnPoolBuff", 
							                                                   a_Player.m_MultiplayerController.m_PhotonPlayerOwner,
							                                                   m_BuffManagers[i].m_ID, 
							                                                   j);
							break;
						}
					}
				}
			}
		}
        if (a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"] == null)
        {
            a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"] = SetTeamDuringGame();

            for (int _Index = 0; _Index < m_PlayerHealthBars.Length; _Index++)
            {
                if ((string)PhotonNetwork.room.customProperties["PS" + _Index] == a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["charName"].ToString())
                {
                    a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"] = _Index < 2 ? 0 : 1;
                }
            }
        }

        // Conquerors get an attached particle effect, a shader swap on the pet body and the
        // conqueror aura. Both player and pet take the team as allegiance, and damage modifiers
        // drop to 0.1.
        int _PlayerTeam = (int)a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"];
        if (_PlayerTeam == 1 && m_ConqPlayerParticleFX != null)
        {
            GameObject _ConqParticle = GameObject.Instantiate(m_ConqPlayerParticleFX) as GameObject;
            _ConqParticle.transform.parent = a_Player.m_MultiplayerController.m_PaperDollMaker.transform;
            _ConqParticle.transform.localPosition = Vector3.zero;
            _ConqParticle.transform.localScale = Vector3.one;
        }

        Debug.LogWarning("Player's allegiance = " + _PlayerTeam);
        a_Player.m_Allegiance = _PlayerTeam;

		if (_PlayerTeam == 1)
		{
			a_Player.m_PetManager.m_BodyMesh.GetComponent<Renderer>().material.shader = Shader.Find("Custom/PlasmaBile");
            ConquerorAuraEffect.m_Instance.AddPlayer(a_Player.transform);
		}

        a_Player.m_PetManager.m_Combatant.m_Allegiance = a_Player.m_Allegiance;
        a_Player.m_PetManager.m_Detection.m_TriggerSphere.m_AIAllegiance = a_Player.m_Allegiance;
        a_Player.m_DamageMod = 0.1f;
        a_Player.m_DamageMult = 0.1f;
        a_Player.m_PetManager.m_Combatant.m_DamageMod = 0.1f;

        // Opponents move to layer 21, gain a clickable selection ring, and get a red, 1.2× scaled
        // health bar with a skull and no level. Allies get their level from the "level" property
        // and a skull-free bar in a fixed colour.
        if (a_Player.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
        {
            a_Player.gameObject.layer = 21;
            GameObject _Ring = GameObject.Instantiate(m_EnemyClickableRing) as GameObject;
            _Ring.transform.parent = a_Player.transform;
            _Ring.transform.localPosition = Vector3.zero;
            SelectionRingID _ID = _Ring.GetComponentInChildren<SelectionRingID>();
            if (_ID != null)
            {
                _ID.m_Combatant = a_Player;
            }
            if (a_Player.healthBar != null)
            {
                a_Player.healthBar.LevelLabelActive = false;
                if (a_Player.healthBar.m_PlayerSkullIcon != null)
                    a_Player.healthBar.m_PlayerSkullIcon.SetActive(true);
                a_Player.healthBar.guiBar.foreground.gameObject.GetComponent<UIFilledSprite>().color = Color.red;
                a_Player.healthBar.gameObject.transform.localScale = a_Player.healthBar.gameObject.transform.localScale * 1.2f;
            }

        }
        else if (a_Player.healthBar != null)
        {
            int _Level = 1;
            if (int.TryParse(a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["level"].ToString(), out _Level))
                a_Player.healthBar.LevelValue = _Level;
            if (a_Player.healthBar.m_PlayerSkullIcon != null)
                a_Player.healthBar.m_PlayerSkullIcon.SetActive(false);
            a_Player.healthBar.guiBar.foreground.gameObject.GetComponent<UIFilledSprite>().color = new Color32(37, 121, 192, 255);

        }
        if (a_Player == PlayerCombatant.m_Instance)
        {
            StartCoroutine(SetPositionOfPlayer());
        }

        StartCoroutine(DelayedSelfie(a_Player));

        

        // Late arrivals are stat-normalised at once; players present at start are handled by
        // AllPlayersLoadedGame.
        if (m_Started)
        {
            //Teams are assigned within the balancing
            BalancePlayer(a_Player);
        }
		PlayerCombatant.m_Instance.m_MultiplayerController.m_ForceSync = true;

        // The master makes the newcomer catch up by flagging a resync, replaying every dead tower
        // by index and sending the current and last attacker.
        if (PhotonNetwork.isMasterClient)
        {
            MultiplayerPhotonManager.Instance.m_Resync = true;
            for (int i = 0; i < m_Towers.Length; i++)
            {
                if (m_Towers[i].m_CurrentHealth <= 0 || m_Towers[i].m_HasDiedFromNetwork)
                {
                    MultiplayerPhotonManager.Instance.SyncTowerDeath(i, a_Player.m_MultiplayerController.m_PhotonPlayerOwner);
                }
            }
            MultiplayerPhotonManager.Instance.SyncAnDState(a_Player.m_MultiplayerController.m_PhotonPlayerOwner, (int)m_CurrentAttacker, (int)m_LastAttacker);
        }

		Instance.TogglePlayerBalanceChange();
    }

    /// <summary>
    /// Waits two frames before placing the local player at their start point.
    /// </summary>
    IEnumerator SetPositionOfPlayer()
    {
        yield return null;
        yield return null;
        SetPlayerPositionToStart();
    }

    /// <summary>
    /// After half a second the player is held in an idle pose with animation paused. Half a second
    /// later a screenshot is taken and used as the portrait on that player's health bar, and then
    /// animation resumes.
    /// </summary>
    IEnumerator DelayedSelfie(PlayerCombatant a_Player)
    {
        yield return new WaitForSeconds(0.5f);
        a_Player.m_AnimManager.ForcePlayIdleAnimation();
        a_Player.m_AnimManager.m_DontAnimate = true;
        yield return new WaitForSeconds(0.5f);
        Texture l_Tex = a_Player.m_MultiplayerController.m_ScreenshotTaker.TakeScreenshot();
        a_Player.m_Selfie = l_Tex;
        foreach (MultiplayerPlayerHealth _Bar in m_PlayerHealthBars)
        {
            if (_Bar.m_Player == a_Player)
            {
                _Bar.m_PlayerIcon.mainTexture = l_Tex;
                _Bar.m_PlayerIcon.gameObject.SetActive(true);
            }
        }
        a_Player.m_AnimManager.m_DontAnimate = false;
    }

	public void UnDeadZonePlayer(PlayerCombatant a_Player)
    {
        StartCoroutine(DelayedUnDeadZone(a_Player));
    }

    #region Death Effects
    /// <summary>
    /// Turns on the grayscale and vignette effects and starts the pulse only if it is not already
    /// running. Any exception from the effect components is caught so the rest of the death
    /// handling still runs.
    /// </summary>
    void ActivateDeathScreenEffects()
    {
        try
        {
            m_3DCameraVignettingEffect.enabled = true;
            m_3DCameraGrayscaleEffect.enabled = true;
            m_2DCameraGrayscaleEffect.enabled = true;
            if (m_DeathScreenEffectActive == false)
            {
                m_DeathScreenEffectActive = true;
                StartCoroutine(DeathScreenEffectCoroutine());
            }
        }
        catch (Exception)
        {

        }
    }
    void DeactivateDeathScreenEffects()
    {
        try
        {
            m_3DCameraVignettingEffect.enabled = false;
            m_3DCameraGrayscaleEffect.enabled = false;
            m_2DCameraGrayscaleEffect.enabled = false;
            m_DeathScreenEffectActive = false;
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Pulses chromatic aberration between 10 and 25 over a one-second ping-pong; at 0.4 s it reads
    /// 10 + 15 × 0.4 = 16. It stops on the first frame after the active flag clears.
    /// </summary>
    IEnumerator DeathScreenEffectCoroutine()
    {
        float _TimeElapsed = 0.0f;
        float _PingPongDuration = 1.0f;
        float _PercentComplete = 0.0f;
        float _MinChromaticAberration = 10.0f;
        float _MaxChromaticAberration = 25.0f;
        float _CurrentChromaticAbberation = _MinChromaticAberration;
        while (m_DeathScreenEffectActive)
        {
            try
            {
                _PercentComplete = Mathf.PingPong(_TimeElapsed, _PingPongDuration);
                _CurrentChromaticAbberation = ((_MaxChromaticAberration - _MinChromaticAberration) * _PercentComplete) + _MinChromaticAberration;
                m_3DCameraVignettingEffect.chromaticAberration = _CurrentChromaticAbberation;
                _TimeElapsed += Time.deltaTime;
            }
            catch (Exception)
            {

            }
            yield return null;
        }
    }
    #endregion Death Effects

    /// <summary>
    /// Announces every capture with the player's portrait. For the local player it also starts the
    /// dead-zone sequence, records the DEAD state and kills this client's followers through the
    /// network.
    /// </summary>
    void OnPlayerDeath(PlayerCombatant a_Player)
    {
		PvpMessageSystem.Instance.PostMessage(a_Player.AccountNameModelOverride + " was captured",a_Player.AccountNameModelOverride , "Captured!", a_Player.m_Selfie, PvpMessageSystem.Instance.m_PlayerKilled, -1);



        if (a_Player != null && !a_Player.IsNetworkedPlayer)
        {
            StartCoroutine(MultiplayerDeathSequence(a_Player));
            SetPlayerStateInProperties("DEAD");
            foreach (Combatant _Follower in m_CurrentFollowers)
            {
                _Follower.m_CurrentHealth = 0;
                MultiplayerPhotonManager.Instance.OnCombatantKilled(_Follower, string.Empty);
            }
        }
        ActivateDeathScreenEffects();
    }
	/// <summary>
	/// Does nothing while the local player is alive. In the dead zone it watches, in order of
	/// preference: a living teammate, a living tower of the same allegiance, then the team's own
	/// base.
	/// </summary>
	public void SetupWatchTarget()
	{
        if (PlayerCombatant.m_Instance != null && !PlayerCombatant.m_Instance.m_InDeadZone)
        {
            return;
        }

        Combatant _NewTarget = null;
        foreach (PlayerCombatant l_Player in Players)
        {
            //Choose:
                //Another player
                //of the same allegiance
                //that is alive
            if (l_Player == PlayerCombatant.m_Instance)
                continue;
            if (l_Player.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                continue;
            if (l_Player.m_InDeadZone)
                continue;

            _NewTarget = l_Player;
            break;

        }
        if (_NewTarget == null)
        {
            for (int _Index = 0; _Index < m_Towers.Length; _Index++)
            {
                if (m_Towers[_Index].m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                    continue;
                if (m_Towers[_Index].IsDead())
                    continue;
                _NewTarget = m_Towers[_Index];
                break;
            }
        }
        if (_NewTarget == null && PlayerCombatant.m_Instance != null)
        {
            switch (PlayerCombatant.m_Instance.m_Allegiance)
            {
                case Allegiance.Greencloak:
                    _NewTarget = m_GreencloakBase;
                    break;
                case Allegiance.Conqueror:
                    _NewTarget = m_ConquerorBase;
                    break;
            }

        }
        if (_NewTarget != null)
        {
            WatchTarget(_NewTarget.m_Transform);
        }

        if (_NewTarget != null)
        {
            dbgcount++;
            dbglog += "  " + dbgcount + ": " + _NewTarget.name + "\n";
            Debug.Log(dbglog);
        }

	}
	
    /// <summary>
    /// After a 3 s pause the player is moved into the dead zone. There they are revived without
    /// attacks, the death particles are shown, and player and pet are placed at the dead-zone spot.
    /// </summary>
    IEnumerator MultiplayerDeathSequence(PlayerCombatant a_Player)
    {
        yield return new WaitForSeconds(3.0f);

        SetToDeadZone(a_Player);
		
		m_AllDead = true;
		RevivalInDeadZone(a_Player);

        a_Player.ShowDeathParticleEffect();

        Vector3 l_DesiredDeadZonePos = GetDeadZonePosition(a_Player.m_MultiplayerController.m_PhotonPlayerOwner);
        a_Player.transform.position = l_DesiredDeadZonePos;
        a_Player.m_PetManager.transform.position = l_DesiredDeadZonePos;
    }

    /// <summary>
    /// The Photon player index is wrapped into four slots, so index 5 uses slot 1. The spawn set is
    /// chosen by the local player's team property.
    /// </summary>
    public override Vector3 GetDeadZonePosition(PhotonPlayer a_Player)
    {
        int l_Index = MultiplayerPhotonManager.GetPhotonPlayerIndex(a_Player);
        l_Index %= 4;
        Transform[] l_Spawns = m_DeadSpawnPoints;

        if (PhotonNetwork.player.customProperties.ContainsKey("tm") && (int)PhotonNetwork.player.customProperties["tm"] == 1)
        {
            l_Spawns = m_CQDeadSpawnPoints;
        }
        return l_Spawns[l_Index].position;
    }

    /// <summary>
    /// Revives the player inside the dead zone with skills and both attack types disabled, swaps
    /// the dead-zone scene objects, and starts the wait before the real revival.
    /// </summary>
    void RevivalInDeadZone(PlayerCombatant m_Player)
    {
        SetToDeadZone(m_Player);

        foreach (GameObject _Go in m_DisableInDeadZone)
            _Go.SetActive(false);
        foreach (GameObject _Go in m_EnableInDeadZone)
            _Go.SetActive(true);

        m_Player.Revive();

        m_Player.m_CanDoSkill = false;
        m_Player.m_CanDoMeleeAttack = false;
        m_Player.m_CanDoRangedAttack = false;


        StartCoroutine(ReviveAfterWaitTime(GetDeadZoneWaitTime()));
    }

    /// <summary>
    /// Runs the base revive-and-heal, then clears the dead-zone flags a frame later and records the
    /// player as ALIVE.
    /// </summary>
    private void ReviveAndHealPlayer()
    {
        base.ReviveAndHealPlayer();

        this.UnDeadZonePlayer(PlayerCombatant.m_Instance);
        this.SetPlayerStateInProperties("ALIVE");


    }

    IEnumerator DelayedUnDeadZone(PlayerCombatant m_Player)
    {
        //"The updates to Combatant.m_InDeadZone and the disabling of a Pet gameobject must happen on the same frame."
        yield return null;
        if (m_Player != null)
        {
            Debug.Log("Setting player [" + m_Player.name + "] to not dead zone!");
            m_Player.m_InDeadZone = false;
            // Looks up the pet combatant if it has not been cached yet, so the flag can be cleared
            // on it too.
            if (m_Player.m_PetManager.m_PetCombatant == null)
            {
                m_Player.m_PetManager.m_PetCombatant = m_Player.m_PetManager.GetComponent<PetCombatant>();
            }
            m_Player.m_PetManager.m_PetCombatant.m_InDeadZone = false;
        }
    }

    /// <summary>
    /// Revives only when the player has at least 10 gold; for example, 12 gold leaves 2 after the
    /// revive.
    /// </summary>
    public void PayToQuickRevive()
    {
        if (PlayerCombatant.m_Instance.MultiplayerGold >= REVIVE_COST)
        {
            PlayerCombatant.m_Instance.MultiplayerGold -= REVIVE_COST;
            DoRevivalSequence();
        }
    }

    /// <summary>
    /// Adds to the session's respawn count and clears the death screen effects after the base
    /// revival.
    /// </summary>
    protected override void DoRevivalSequence()
    {
        base.DoRevivalSequence();
        DungeonStateManager.instance.m_NumRespawns++;

        DeactivateDeathScreenEffects();
    }

	/// <summary>
	/// Places the local player at the start point matching their Photon index, using the conqueror
	/// set for team 1. Subtracting (0, 0, -1) puts the pet one unit further along z than the
	/// player.
	/// </summary>
	protected override void SetPlayerPositionToStart()
	{
		int l_Index = MultiplayerPhotonManager.GetPhotonPlayerIndex(PhotonNetwork.player);
		Transform[] l_PositionsToUse = m_StartPoints;

        if (PhotonNetwork.player.customProperties.ContainsKey("tm") && (int)PhotonNetwork.player.customProperties["tm"] == 1)
        {
            l_PositionsToUse = m_CQStartPoints;
        }

		PlayerCombatant.m_Instance.m_Transform.position = l_PositionsToUse[l_Index].position;

		PlayerCombatant.m_Instance.m_PetManager.m_PetCombatant.m_Transform.position = l_PositionsToUse[l_Index].position - new Vector3(0, 0, -1f);
	}

    /// <summary>
    /// True means the conqueror base fell, so the camera goes there; false means the greencloak
    /// base fell. The local result is a win when that flag matches being a greencloak. For example,
    /// a conqueror player whose base fell gets false == false, which is a win value of true only
    /// for greencloaks, so they see a defeat. The same start report fields are then sent with the
    /// match end.
    /// </summary>
    IEnumerator MoveCameraToDefeatedBase(bool a_IsVictoly)
    {
        FreezePlayer();

        Transform _Base;

        if (a_IsVictoly)
            _Base = m_ConquerorBase.transform;
        else
            _Base = m_GreencloakBase.transform;

        m_MainCamera.InitiliaseFollowTarget(_Base, 6.0f, 50.0f);
        StartCoroutine(DoBaseExplosion(0.5f, _Base.transform.position));
        yield return new WaitForSeconds(1.5f);

        m_WinScreen.ShowWinScreen(a_IsVictoly == (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak));
        yield return null;

        string _Faction = "Greencloaks";
        if (!isTeamGc)
            _Faction = "Conquerors";

        string _Phase = "N/A";
        if (m_HasSetFirstPhase)
        {
            AttackerTurn _Atkr = (AttackerTurn)m_FirstPhase;
            if (isTeamGc && _Atkr == AttackerTurn.GREENCLOAK || !isTeamGc && _Atkr == AttackerTurn.CONQUEROR)
                _Phase = "Attack";
            else
                _Phase = "Defend";
        }
        string _JoinStatus = "Start";
        if (m_JoinedMidGame)
        {
            _JoinStatus = "Ongoing";
        }

        DungeonStateManager.instance.SubmitPVPMatchEnded(a_IsVictoly == (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak),
            _Faction, _Phase, _JoinStatus);
    }



    /// <summary>
    /// Spawns the explosion after the delay and removes it five seconds later.
    /// </summary>
    IEnumerator DoBaseExplosion(float a_Delay, Vector3 a_Position)
    {
        yield return new WaitForSeconds(a_Delay);
        GameObject l_Go = GameObject.Instantiate(m_BaseExplosion, a_Position, m_BaseExplosion.transform.rotation) as GameObject;
        GameObject.Destroy(l_Go, 5.0f);
    }

    /// <summary>
    /// Unhooks both base handlers so only one match ending can run, cleans up, then shows the
    /// greencloak base defeat.
    /// </summary>
    void OnGreencloakBaseDied()
    {
        m_GreencloakBase.JustDied -= OnGreencloakBaseDied;
        m_ConquerorBase.JustDied -= OnConquerorBaseDied;

        GameOverCleanUp();

        StartCoroutine(MoveCameraToDefeatedBase(false));
        OnMultiplayerGameOverEvent();

    }

    /// <summary>
    /// Same as the greencloak handler, but the ending targets the conqueror base.
    /// </summary>
    void OnConquerorBaseDied()
    {
        m_GreencloakBase.JustDied -= OnGreencloakBaseDied;
        m_ConquerorBase.JustDied -= OnConquerorBaseDied;

        GameOverCleanUp();

        StartCoroutine(MoveCameraToDefeatedBase(true));
        OnMultiplayerGameOverEvent();
    }

    /// <summary>
    /// Marks the game over, freezes the player, logs wave results, clears the spawn manager and
    /// networked combatants, destroys this client's followers and hides every conqueror tower.
    /// </summary>
    void GameOverCleanUp()
    {
        m_GameOver = true;
        FreezePlayer();
        HideCameraButton();
        DungeonStateManager.instance.LogOutResultsOfWave();
        MultiplayerLobbyManager.m_LoadingIntoGameInProgress = false;
        UnityEngine.Debug.LogWarning("GAME OVER - MULTIPLAYER TWO!!!!!");

        MultiplayerSpawnManager2.instance.CleanUpEnemySpawnManager();
        MultiplayerPhotonManager.Instance.ClearNetworkedCombatants();

        foreach (Combatant _Follower in m_CurrentFollowers)
        {
            Destroy(_Follower.gameObject);
        }
        m_CurrentFollowers.Clear();


        foreach (TowerCombatant _Tower in m_ShortPathConqTowers)
        {
            _Tower.gameObject.SetActive(false);
        }
        foreach (TowerCombatant _Tower in m_LongPathConqTowers)
        {
            _Tower.gameObject.SetActive(false);
        }

        DeactivateDeathScreenEffects();
    }

    //Gets called from RPC which gets sent when the server's AnD wave reaches 0
    public override void NetworkGameOver()
    {
        // Ends the match from the network side with the same cleanup and event, then shows the win
        // menu set to its false state.
        Debug.LogError("Multiplayer2 Game Over! Thanks for Playing!");
        GameOverCleanUp();
        OnMultiplayerGameOverEvent();

        m_WinMenu.SetWinMenu(false);
        m_WinMenu.ShowWinMenu();
    }

    /// <summary>
    /// Returns the first uninitialised telescope of the requested team, or null when all are taken.
    /// </summary>
    public MultiCameraObject GetNextAvailableTelescope(bool a_InTeamGC)
    {
        MultiCameraObject[] l_Array = a_InTeamGC ? m_GCAttackableTelescopes : m_CQAttackableTelescopes;
        foreach(MultiCameraObject l_Telescope in l_Array)
        {
            if(!l_Telescope.m_Initialised)
            {
                return l_Telescope;
            }
        }
        return null;
    }

    /// <summary>
    /// Tries the greencloak telescopes first and falls back to the conqueror ones only when the
    /// base overload reports no removal.
    /// </summary>
    public void RemoveTelescope(int a_PlayerIndex)
    {
        if (!RemoveTelescope(a_PlayerIndex, m_GCAttackableTelescopes))
        {
            RemoveTelescope(a_PlayerIndex, m_CQAttackableTelescopes);
        }
    }

    /// <summary>
    /// Player level is capped at 40 and the per-enemy XP grows by the level multiplier for each
    /// level above 1. That figure is then scaled by 10 for a win or 1.67 for a loss. Example: if
    /// the constants were 10 and 1.1 at level 3, 12.1 truncates to 12, giving 120 for a win or
    /// floor(20.04) = 20 for a loss.
    /// </summary>
    private int GetBaseExpRewardAmount(bool a_Victoly)
    {        
        int _Level = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		int _EnemyLevel = Mathf.Min(_Level, 40);
        int _AmountPerNewEnemy = (int)(ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer * (_EnemyLevel > 1 ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_XP_Level_Mult").m_Float, _EnemyLevel - 1) : 1.0f));
        float _RewardSetByWaveCompletion = MULTIPLAYER_VICTORY_MULT;//team vs team exp reward mult
        _RewardSetByWaveCompletion *= a_Victoly ? 1.0f : 0.167f;//weenie mult in case of defeat
        int _CompleteReward = Mathf.FloorToInt(_AmountPerNewEnemy * _RewardSetByWaveCompletion);
        return _CompleteReward;
    }

    public int GetCurrentWaveExpReward(bool a_Victoly)
    {
        int _RewardPerNewWave = GetBaseExpRewardAmount(a_Victoly);
        return _RewardPerNewWave;
    }

    /// <summary>
    /// Sets up a player joining an ongoing match: it marks the match started and fully loaded and
    /// records them as ALIVE. It puts the scene objects in their normal state, the reverse of the
    /// dead-zone swap, leaves camera mode and re-enables every action.
    /// </summary>
    public void PlayerJoinedMidGame()
    {
        m_JoinedMidGame = true;
        m_Started = true;
        m_AllPlayersLoaded = true;
        SetPlayerStateInProperties("ALIVE");

		foreach(var l_Go in m_DisableInDeadZone)
			l_Go.SetActive(true);
		foreach(var l_Go in m_EnableInDeadZone)
			l_Go.SetActive(false);

		MultiplayerGesturesManager.instance.SetToRegularGestures();
        if (InCameraMode)
            ExitCameraMode();
        HideCameraButton();


		PlayerCombatant l_PC = PlayerCombatant.m_Instance;
		l_PC.m_CanDoSkill = true;
		l_PC.m_CanDoMeleeAttack = true;
		l_PC.m_CanDoRangedAttack = true;
		l_PC.m_CanMoveWithMouse = true;

		m_DeadZoneTimeLeftLabel.gameObject.SetActive(false);
        UnfreezePlayer();
    }

    /// <summary>
    /// Rebuilds the local start time so the elapsed match time equals the sender's time minus
    /// start, plus the delay. Example: time 100, start 40 and delay 0.5 give 60.5 s elapsed, so the
    /// start becomes now - 60.5.
    /// </summary>
    public void SetCurrentMatchTime(float a_Time, float a_StartTime, float _Delay)
    {
        float l_CurrentMatchTime = _Delay + a_Time - a_StartTime;
        m_StartTime = scrTimeKeeper.Instance.f_time - l_CurrentMatchTime;
    }

    public bool AllPlayersLoaded
    {
        get
        {
            return m_AllPlayersLoaded;
        }
    }

    /// <summary>
    /// Bronze, silver and gold map to 1, 2 and 3 and are passed as the wave number against a
    /// maximum of 4 when rolling rarities; any other medal passes 0. Level-up rarities, if there
    /// are any, are placed before the normal ones.
    /// </summary>
    public DatabaseItem[] RewardsForCurrentGame(MpGoal.GoalType a_Medal)
    {
        int l_Mod = 0;
        switch (a_Medal)
        {
            case MpGoal.GoalType.BRONZE:
                l_Mod = 1;
                break;
            case MpGoal.GoalType.SILVER:
                l_Mod = 2;
                break;
            case MpGoal.GoalType.GOLD:
                l_Mod = 3;
                break;
        }

        adv_ItemStructs.Rarity[] l_NormalRarities = this.LogOutRewardTypes(l_Mod, 4);
        adv_ItemStructs.Rarity[] l_LevelUpRarities = this.LogOutLevelUpRewardTypes();
        adv_ItemStructs.Rarity[] l_TotalLogOutRarities = null;
        if (l_LevelUpRarities == null || l_LevelUpRarities.Length < 1)
        {
            l_TotalLogOutRarities = l_NormalRarities;
        }
        else
        {
            l_TotalLogOutRarities = new adv_ItemStructs.Rarity[l_NormalRarities.Length + l_LevelUpRarities.Length];
            l_LevelUpRarities.CopyTo(l_TotalLogOutRarities, 0);
            l_NormalRarities.CopyTo(l_TotalLogOutRarities, l_LevelUpRarities.Length);
        }
        return ProcessPossibleItems(GetRewardsAsItems(l_TotalLogOutRarities));
    }

    /// <summary>
    /// Rolls 2 to 4 rewards. The unique weight needs a wave of at least 2, the legendary weight at
    /// least 1.33, and wave 0 lowers rare to 0.1. Example at wave 1: common 0.6 out of a 0.85
    /// total, about 71% common and the rest rare. A second unique roll becomes common.
    /// </summary>
    public adv_ItemStructs.Rarity[] LogOutRewardTypes(int a_CurrentWaveNum, int a_MaxNumWaves)
    {
        int _NumRewards = UnityEngine.Random.Range(2, 5);
        adv_ItemStructs.Rarity[] _Rarities = new adv_ItemStructs.Rarity[_NumRewards];
        bool _NumUniques = false;
        for (int _Num = 0; _Num < _Rarities.Length; _Num++)
        {
            adv_ItemStructs.Rarity _Rarity = _Rarities[_Num];
            //Unique
            float _UniqueWeight = 0.01f;
            if (a_CurrentWaveNum < a_MaxNumWaves / 2f)
            {
                _UniqueWeight = 0f;
            }

            //Legendary
            float _LegendaryWeight = 0.14f;
            if (a_CurrentWaveNum < a_MaxNumWaves / 3f)
            {
                _LegendaryWeight = 0;
            }

            //Rare - flat weight
            float _RareWeight = 0.25f;
            if (a_CurrentWaveNum < 1)
            {
                _RareWeight = 0.1f;
            }


            //Common - 0.6
            float _CommonWeight = 0.6f;

            float _TotalWeight = _UniqueWeight + _LegendaryWeight + _RareWeight + _CommonWeight;
            float _RandomWeight = UnityEngine.Random.Range(0, _TotalWeight);

            if (_RandomWeight < _CommonWeight)
            {
                _Rarity = adv_ItemStructs.Rarity.COMMON;
            }
            else if (_RandomWeight < _CommonWeight + _RareWeight)
            {
                _Rarity = adv_ItemStructs.Rarity.RARE;
            }
            else if (_RandomWeight < _CommonWeight + _RareWeight + _LegendaryWeight)
            {
                _Rarity = adv_ItemStructs.Rarity.LEGENDARY;
            }
            else
            {
                if (!_NumUniques)
                {
                    _Rarity = adv_ItemStructs.Rarity.UNIQUE;
                    _NumUniques = true;
                }
                else
                {
                    _Rarity = adv_ItemStructs.Rarity.COMMON;
                }
            }

            _Rarities[_Num] = _Rarity;
        }

        for (int _Index = 0; _Index < _Rarities.Length; _Index++)
        {
            Debug.Log("Item reward (" + _Index + ") with rarity :: " + _Rarities[_Index].ToString());
        }
        return _Rarities;
    }
}
