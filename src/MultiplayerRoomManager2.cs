/*
 * Runs one client's side of a two-team multiplayer match over Photon. On start it loads the enemy
 * sub-species records and fills the spawn pools on staggered timers. It then registers the bases
 * and the follower pool as networked combatants and keeps the local player frozen until every
 * client reports its pools ready. During play only the host spawns marching waves for both paths
 * every 30 seconds, scaled by a difficulty score built from elapsed time and destroyed towers.
 * Every client pays out gold for kills, shows loading progress and runs death, dead-zone revival
 * and teleports. Shared state goes through room and player custom properties, which late joiners
 * read back, and either base's JustDied event ends the match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Room controller for this match mode, built on MultiplayerRoomManager_Base, whose fields
/// m_Started, m_GameOver, m_StartTime, m_PlayerHealthBars and the loading flags are read and
/// written throughout.
/// </summary>
public class MultiplayerRoomManager2 : MultiplayerRoomManager_Base
{
    /// <summary>
    /// Set in Initialise from the room property "diff": 0 gives EASY, 1 gives MEDIUM, and 2 or any
    /// other value gives HARD.
    /// </summary>
    public enum Difficulty
    {
        EASY = 0,
        MEDIUM,
        HARD
    }

    /// <summary>
    /// Kinds of marcher returned by the weighted pickers. SPIDER pairs with the marching spider
    /// record and the other three with the matching coloured conqueror record.
    /// </summary>
    public enum EnemySpawnType
    {
        SPIDER = 0,
        BLACK,
        RED,
        GOLD
    }

    #region EVENT_STUFF
    public event System.Action OnInitialised;
    private void OnInitialisedEvent()
    {
        // An event field is null while it has no subscribers, so the check stops a call on null.
        if (OnInitialised != null)
            OnInitialised();
    }
    /// <summary>
    /// Raised after GameOverCleanUp, whether the match ended by a local base death or by
    /// NetworkGameOver.
    /// </summary>
    public event System.Action OnMultiplayerGameOver;
    private void OnMultiplayerGameOverEvent()
    {
        if (OnMultiplayerGameOver != null)
            OnMultiplayerGameOver();
    }
    #endregion

    #region VARIABLES
    /// <summary>
    /// Static, so every reader shares one value. It defaults to HARD and is overwritten in
    /// Initialise from the room properties.
    /// </summary>
    public static Difficulty m_Difficulty = Difficulty.HARD;
    /// <summary>
    /// Leader and default kinds picked per wave by SetEnemyTroopsForWave.
    /// GetNextEnemyTypeForFixedWave hands the leader to the last enemy of a wave and the default to
    /// the rest.
    /// </summary>
    private EnemySpawnType m_EnemyLeader;
    private EnemySpawnType m_EnemyDefault;
    private int m_CurrentWave = 0;
    /// <summary>
    /// Cycles through 0..m_MaxLoopWave-1 (0, 1, 2 with the default of 3). On the last value
    /// SetEnemyTroopsForWave rolls stronger troops.
    /// </summary>
    private int m_LoopWave = 0;
    private int m_MaxLoopWave = 3;
    /// <summary>
    /// Per-path caps, indexed by the path number 0 or 1 passed to SpawnEnemiesForPath.
    /// </summary>
    private int[] m_MaxEnemiesForPath = { 5, 5 };

    /* Object References */
    public GameObject m_BaseExplosion = null;
    /// <summary>
    /// Indexed by the Photon player index. The CQ array is used instead when the local player's
    /// "tm" property is 1.
    /// </summary>
    public Transform[] m_StartPoints;
    public Transform[] m_CQStartPoints;

    /// <summary>
    /// Dead-zone slots, indexed by the Photon player index modulo 4, so each array needs at least
    /// four entries.
    /// </summary>
    public Transform[] m_DeadSpawnPoints;

    public Transform[] m_CQDeadSpawnPoints;

    /// <summary>
    /// Greencloak spawn point 0 serves the short path and 1 the long path. Conqueror points are
    /// indexed by path number, and each jungle point holds one wild spider.
    /// </summary>
    public SpawnPoint[] m_GreencloakSpawnPoints;
    public SpawnPoint[] m_ConquerorSpawnPoints;
    public SpawnPoint[] m_JungleSpawnPoints;
    public SpawnPoint m_GiantSpiderSpawnPoint;
    public Transform m_GreencloakTeleportPoint;
    public Transform m_MidBaseTeleportPoint;

    /* Marcher specific data. Respective Pools! */
    public string m_MarchingSpiderTag = "";
    public string m_BlackConquerorTag = "";
    public string m_RedConquerorTag = "";
    public string m_GoldConquerorTag = "";
    public string m_MarchingGreencloakTag = "";
    public string m_SuperElephantTag = "";
    public string m_JungleSpiderTag = "";
    public string m_GiantSpiderTag = "Evil Spider";
    /// <summary>
    /// Null until Initialise fills them, so no pool or enemy spawn may run before that coroutine
    /// has passed its first two frames.
    /// </summary>
    protected DatabaseEnemySubSpecies m_MarchingSpiderDB = null;
    protected DatabaseEnemySubSpecies m_BlackConquerorDB = null;
    protected DatabaseEnemySubSpecies m_RedConquerorDB = null;
    protected DatabaseEnemySubSpecies m_GoldConquerorDB = null;
    protected DatabaseEnemySubSpecies m_MarchingGreencloakDB = null;
    protected DatabaseEnemySubSpecies m_SuperElephantDB = null;
    protected DatabaseEnemySubSpecies m_JungleSpiderDB = null;
    protected DatabaseEnemySubSpecies m_GiantSpiderDB = null;

    public Transform[] m_GCShortWaypoints;
    public Transform[] m_GCLongWaypoints;
    public Transform[] m_ConqShortWaypoints;
    public Transform[] m_ConqLongWaypoints;

    /// <summary>
    /// Instantiated at a fallen tower's position: scaled 0.6 for towers of the opposing team, 0.7
    /// for the local team's own.
    /// </summary>
    public GameObject m_DeadTowerPrefab;

    /* Barriers and paths */
    public GameObject[] m_ShortPathBarriers;
    public GameObject[] m_LongPathBarriers;
    public GameObject[] m_ShortPathLinks;
    public GameObject[] m_LongPathLinks;

    /// <summary>
    /// The order of these four arrays and of their elements is the order of the characters in the
    /// "towers" room property, so senders and late joiners must hold the same arrays.
    /// </summary>
    public TowerCombatant[] m_ShortPathConqTowers;
    public TowerCombatant[] m_LongPathConqTowers;
    public TowerCombatant[] m_ShortPathGCTowers;
    public TowerCombatant[] m_LongPathGCTowers;

    /// <summary>
    /// The two bases. Their JustDied events end the match, and both are registered as networked
    /// combatants half a second into the match.
    /// </summary>
    public Combatant m_GreencloakBase;
    public Combatant m_ConquerorBase;

    /* Death anim spot */
    protected bool m_AllDead = false;
    /// <summary>
    /// True for a client entering a match already running. Initialise then leaves the freeze and
    /// started flags alone, and SendFinishPoolSpawnSignal restores followers and towers from room
    /// properties.
    /// </summary>
    public bool m_JoinedMidGame = false;

    /// <summary>
    /// Frame countdown for refreshing m_MyState: it is reloaded to 50 and refreshes on the frame
    /// after it reaches 0, so once every 51 frames.
    /// </summary>
    int m_FramesLeftTillTempDebug = 0;
    #endregion

    /// <summary>
    /// Win menu filled with the result and shown when the match ends.
    /// </summary>
    public MultiplayerWinMenu2 m_WinMenu = null;

    /* Conqueror Aura Player effect */
    public GameObject m_ConqPlayerParticleFX;

    /// <summary>
    /// Prefab parented to opposing players in OnPlayerMerged so they can be selected with the
    /// mouse.
    /// </summary>
    public GameObject m_EnemyClickableRing;

    /// <summary>
    /// Spawn manager, cached in OnEnable and on first access through SpawnManager.
    /// </summary>
    private MultiplayerSpawnManager2 m_SpawnManager;

    public GameObject m_MyPlayerIcon;

    /// <summary>
    /// Lazy getter: if OnEnable ran before MultiplayerSpawnManager2.instance existed, the first
    /// access fetches and caches it.
    /// </summary>
    protected MultiplayerSpawnManager2 SpawnManager
    {
        get
        {
            if (m_SpawnManager == null)
                m_SpawnManager = MultiplayerSpawnManager2.instance;
            return m_SpawnManager;
        }
    }

    private bool m_SpawnedElephant = false;

    public const float TIME_FACTOR_CAP = 0.5f;
    public const float TOWER_FACTOR_CAP = 0.5f;

    /// <summary>
    /// Returns the cached singleton, or searches the scene once when it is null. OnEnable sets the
    /// cache and OnDisable clears it.
    /// </summary>
    public static MultiplayerRoomManager2 Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(MultiplayerRoomManager2)) as MultiplayerRoomManager2;
            }

            return m_Instance as MultiplayerRoomManager2;
        }
    }

    /// <summary>
    /// Initialise runs as a coroutine. The master client also publishes room properties "PS0",
    /// "PS1", … holding each health-bar slot's player name, or an empty string when the slot has no
    /// player.
    /// </summary>
    void Start()
    {
        StartCoroutine(Initialise());

        ExitGames.Client.Photon.Hashtable namesAndStates = new ExitGames.Client.Photon.Hashtable();

        if (PhotonNetwork.isMasterClient)
        {
            for (int i = 0; i < m_PlayerHealthBars.Length; i++)
            {
                namesAndStates.Add("PS" + i, (m_PlayerHealthBars[i].m_Player == null) ? string.Empty : m_PlayerHealthBars[i].m_PlayerName.text);
            }

            PhotonNetwork.room.SetCustomProperties(namesAndStates);
        }
    }

    /// <summary>
    /// Waits a_Delay seconds before filling the pool, so each pool is created at its own moment
    /// instead of all in one frame.
    /// </summary>
    private IEnumerator SpawnSubSpeciesPoolDelayed(DatabaseEnemySubSpecies a_SubSpecies, int a_Min, int a_Max, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        SpawnManager.SpawnSubSpeciesPool(a_SubSpecies, a_Min, a_Max);
    }

    /// <summary>
    /// Fills the wild-spider pool and adds exactly one giant spider, both after
    /// m_DelayBetweenPools.
    /// </summary>
    private IEnumerator SpawnJungleSpidersDelayed(DatabaseEnemySubSpecies a_SubSpecies, int a_Min, int a_Max)
    {
        yield return new WaitForSeconds(m_DelayBetweenPools);
        SpawnManager.SpawnSubSpeciesPool(a_SubSpecies, a_Min, a_Max);
        SpawnManager.SpawnSubSpeciesPool(m_GiantSpiderDB, 1, 1);
    }

    /// <summary>
    /// Called only on the host from StartMultiplayerGame. It places one wild spider on every jungle
    /// spawn point.
    /// </summary>
    private void SpawnAllJungleSpidersWhenAllPlayersReady()
    {
        SpawnAllJungleSpiders(1.0f);
    }
    #region INIT STUFF
    /// <summary>
    /// Two frames pass first. The local player is then frozen and the waiting label shown, the
    /// database records are loaded, the pools are staggered, networked combatants are registered,
    /// the finish signal is scheduled and difficulty is read from the room.
    /// </summary>
    private IEnumerator Initialise()
    {
        /* Give a bit of time for optional player data to load */
        yield return null;
        yield return null;

        // A mid-game joiner keeps its current state; a normal start holds the player until
        // AllPlayersFinishedSpawningPools.
        if (!m_JoinedMidGame)
        {
            FreezePlayer();
            m_Started = false;
            m_GameOver = false;
        }

        m_DeadZoneTimeLeftLabel.gameObject.SetActive(true);
        m_DeadZoneTimeLeftLabel.text = "Waiting for other players to load...";

        // Every record must be loaded here, before the pool coroutines below fire and read them.
        m_MarchingSpiderDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_MarchingSpiderTag);
        m_BlackConquerorDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_BlackConquerorTag);
        m_RedConquerorDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_RedConquerorTag);
        m_GoldConquerorDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_GoldConquerorTag);
        m_MarchingGreencloakDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_MarchingGreencloakTag);
        m_SuperElephantDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_SuperElephantTag);
        m_JungleSpiderDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_JungleSpiderTag);
        m_GiantSpiderDB = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(m_GiantSpiderTag);

        // With the default delay of 3 s the pools fill at 3.2, 3.4, 3.6, 3.8 and 4.0 s (jungle at
        // 3.0 s), which stays ahead of the 4.4 s finish signal.
        this.StartCoroutine(SpawnSubSpeciesPoolDelayed(m_MarchingSpiderDB, 40, 40, m_DelayBetweenPools + 0.2f));
        this.StartCoroutine(SpawnSubSpeciesPoolDelayed(m_BlackConquerorDB, 8, 8, m_DelayBetweenPools + 0.4f));
        this.StartCoroutine(SpawnSubSpeciesPoolDelayed(m_RedConquerorDB, 15, 15, m_DelayBetweenPools + 0.6f));
        this.StartCoroutine(SpawnSubSpeciesPoolDelayed(m_GoldConquerorDB, 10, 10, m_DelayBetweenPools + 0.8f));
        this.StartCoroutine(SpawnSubSpeciesPoolDelayed(m_MarchingGreencloakDB, 8, 8, m_DelayBetweenPools + 1.0f));
        // The wild-spider pool is sized to exactly one per jungle spawn point.
        this.StartCoroutine(SpawnJungleSpidersDelayed(m_JungleSpiderDB, m_JungleSpawnPoints.Length, m_JungleSpawnPoints.Length));

        UpdateGoldLabel();

        // Delayed half a second so the pooled follower combatants and the bases are registered
        // after startup.
        StartCoroutine(InitialCombatantRegistering());

        // Must fire after the last pool: at m_DelayBetweenPools + 1.4 s it trails the greencloak
        // pool at + 1.0 s. If the delays change, keep this one the latest.
        StartCoroutine(SendFinishPoolSpawnSignal());

        // The value is cast straight to int, so "diff" has to be stored as an int. Without the key
        // the match runs on HARD.
        if (PhotonNetwork.room.customProperties.ContainsKey("diff"))
        {
            switch ((int)PhotonNetwork.room.customProperties["diff"])
            {
                case 0: m_Difficulty = Difficulty.EASY; break;
                case 1: m_Difficulty = Difficulty.MEDIUM; break;
                case 2:
                default: m_Difficulty = Difficulty.HARD; break;
            }
        }
        else
            m_Difficulty = Difficulty.HARD;

        /* P V P R E P L A Y */
        ExitGames.Client.Photon.Hashtable pHT = new ExitGames.Client.Photon.Hashtable();
        // Publishes the local player's "replay" flag as "f" at the start of every match.
        pHT["replay"] = "f";
        PhotonNetwork.player.SetCustomProperties(pHT);

        Debug.Log("Initialising MP2, difficulty is " + m_Difficulty.ToString());
        // On EASY every conqueror tower on both paths gets AdjustTowerSpeed(0.75f).
        if (m_Difficulty == Difficulty.EASY)
        {
            foreach (TowerCombatant tc in m_ShortPathConqTowers)
                tc.AdjustTowerSpeed(0.75f);
            foreach (TowerCombatant tc in m_LongPathConqTowers)
                tc.AdjustTowerSpeed(0.75f);
        }
    }

    /// <summary>
    /// Half a second after start this registers the whole follower pool and both bases, marks the
    /// bases active, then lets the host publish the initial tower string.
    /// </summary>
    private IEnumerator InitialCombatantRegistering()
    {
        yield return new WaitForSeconds(0.5f);
        InitialFollowersRegistration();
        MultiplayerPhotonManager.Instance.AddNetworkedCombatant(m_GreencloakBase);
        MultiplayerPhotonManager.Instance.AddNetworkedCombatant(m_ConquerorBase);
        MultiplayerPhotonManager.Instance.CombatantActivated(m_GreencloakBase);
        MultiplayerPhotonManager.Instance.CombatantActivated(m_ConquerorBase);

        UpdateTowersState();
    }

    /// <summary>
    /// Tells the Photon manager that this client's pools exist. A mid-game joiner then applies
    /// follower ownership and tower state from the room properties.
    /// </summary>
    private IEnumerator SendFinishPoolSpawnSignal()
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
    #endregion

    #region Enemy Data Stuff
    /// <summary>
    /// Claims the singleton, caches the spawn manager and hooks player death, loading, pool
    /// readiness, enemy kill, merge and base-death events. OnDisable removes every one. The profile
    /// status is set through the server manager or, for guest accounts, the local save manager.
    /// </summary>
    private void OnEnable()
    {
        m_Instance = this;

        m_SpawnManager = MultiplayerSpawnManager2.instance;

        PlayerCombatant.MultiplayerPlayerDeath += this.OnPlayerDeath;
        MultiplayerPhotonManager.OnAllPlayersLoadedMultiplayerLevel += this.AllPlayersLoadedGame;
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave += this.AllPlayersFinishedSpawningPools;

        DungeonStateManager.EnemyDiedMP += HandleEnemyDefeated;

        if (!CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MULTIPLAYER, null);
        }
        else
        {
            JALVIBEXLocalSaveManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MULTIPLAYER, null);
        }

        PaperDollMaker.OnMerged += this.OnPlayerMerged;

        m_GreencloakBase.JustDied += this.OnGreencloakBaseDied;
        m_ConquerorBase.JustDied += this.OnConquerorBaseDied;
    }

    private void OnDisable()
    {
        m_Instance = null;

        PlayerCombatant.MultiplayerPlayerDeath -= this.OnPlayerDeath;
        MultiplayerPhotonManager.OnAllPlayersLoadedMultiplayerLevel -= this.AllPlayersLoadedGame;
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave -= this.AllPlayersFinishedSpawningPools;

        DungeonStateManager.EnemyDiedMP -= HandleEnemyDefeated;

        PaperDollMaker.OnMerged -= this.OnPlayerMerged;

        m_GreencloakBase.JustDied -= this.OnGreencloakBaseDied;
        m_ConquerorBase.JustDied -= this.OnConquerorBaseDied;
    }

    /// <summary>
    /// Starts a coroutine that marches three black conquerors down the given path, one every 1.3 s.
    /// </summary>
    private void SpawnEnemiesForPath(int a_Path)
    {
        int numEnemies = m_MaxEnemiesForPath[a_Path];
        int numSpiders = 0;
        int numBlacks = 3;
        int numReds = 0;
        int numGolds = 0;

        StartCoroutine(SpawnEnemyWaveSequenceForPath(numSpiders, numBlacks, numReds, numGolds, 1.3f, a_Path));
    }

    /// <summary>
    /// Base delay in seconds for the pool coroutines and the finish signal in Initialise.
    /// </summary>
    public float m_DelayBetweenPools = 3.0f;

    /// <summary>
    /// Copy of the local player's "playerState" property, refreshed from Update every 51 frames, or
    /// a fixed message when the property is absent.
    /// </summary>
    public string m_MyState = string.Empty;

    /// <summary>
    /// Seconds the host waits before a killed wild spider reappears at its starting point.
    /// </summary>
    private float m_JungleSpidersCooldown = 150.0f;

    #region UPDATE
    private int m_LoadingScreenId = -1;

    /// <summary>
    /// Host-only countdown in seconds to the next wave. It is reset to 30 each time a wave
    /// launches.
    /// </summary>
    public float m_TimeTillNextEnemyWave = 30.0f;

    /// <summary>
    /// Interval in seconds for invitation checks and server-time requests; the next constant is the
    /// interval for loading-progress checks.
    /// </summary>
    public const float TIME_BETWEEN_INVITES_CHECK = 15.0f;
    public const float TIME_BETWEEN_LOADING_CHECKS = 2.0f;

    /// <summary>
    /// Four separate jobs run each frame: the host's wave timer, periodic invite and server-time
    /// checks, loading-progress polling, and the dead-zone countdown label.
    /// </summary>
    void Update()
    {
        if (MultiplayerPhotonManager.IsHost)
        {
            if (m_Started && !m_GameOver)
            {
                // When the countdown hits zero it is reset to 30 and a wave goes out; otherwise it
                // is reduced by the frame's delta time.
                if (m_TimeTillNextEnemyWave <= 0.0f)
                {
                    m_TimeTillNextEnemyWave = 30.0f;
                    float difficultyScaling = GetDifficultyScaling();
                    int numEnemies = 6;

                    // The troop roll is done once per path, so the two paths can draw different
                    // leaders on the same wave.
                    SetEnemyTroopsForWave(difficultyScaling);
                    SpawnEnemiesForPath(0);
                    SetEnemyTroopsForWave(difficultyScaling);
                    SpawnEnemiesForPath(1);

                    // Each wave also sends three greencloak marchers down each path.
                    SpawnGCSquad(3, true);
                    SpawnGCSquad(3, false);

                    // m_LoopWave runs 0, 1, 2, 0, … with the default maximum of 3, so every third
                    // wave is the special one in SetEnemyTroopsForWave.
                    m_LoopWave++;

                    if (m_LoopWave >= m_MaxLoopWave)
                    {
                        m_LoopWave = 0;
                    }

                    m_CurrentWave++;
                }
                else
                {
                    m_TimeTillNextEnemyWave -= scrTimeKeeper.Instance.f_deltaTime;
                }
            }
        }

        CheckNumFreeSlots();

        // Every 15 s this checks sent invitations and asks for the server time, using the local
        // save manager for guest accounts.
        if (m_TimeTillNextCheck <= 0.0f)
        {
            m_TimeTillNextCheck = TIME_BETWEEN_INVITES_CHECK;
            MultiplayerInvitesManager.instance.CheckMySentInvitations();

            if (!CorePersistent.Instance.IsGuestAccount)
            {
                JALVIBEXServerManager.GetServerTime(null);
            }
            else
            {
                JALVIBEXLocalSaveManager.GetServerTime(null);
            }
        }
        else
        {
            m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
        }

        // Loading is polled every 2 s, but only while some player is still loading at the start or
        // joining mid-game.
        if (m_TimeTillNextLoadingCheck <= 0.0f)
        {
            if (!m_AllPlayersLoaded || m_PlayersLoadingMidGame > 0)
            {
                m_TimeTillNextLoadingCheck = TIME_BETWEEN_LOADING_CHECKS;
                bool atleastOneLoading = false;

                foreach (MultiplayerPlayerHealth mph in m_PlayerHealthBars)
                {
                    if (mph.m_PhotonPlayer != null)
                    {
                        // Only slots with a Photon player but no spawned character that still show
                        // "LOADING" are updated. The bar shows "loadProgress" (0 to 1), or 0 while
                        // the property is missing.
                        if (mph.m_Player == null && mph.m_DefeatedLabel.text == "LOADING" && mph.m_DefeatedLabel.gameObject.activeInHierarchy)
                        {
                            mph.m_SliderColours.enabled = false;

                            if (!mph.m_PhotonPlayer.customProperties.ContainsKey("loadProgress"))
                            {
                                mph.m_PlayerHealthBar.sliderValue = 0.0f;
                            }
                            else
                            {
                                mph.m_SliderColours.sprite.color = new Color(0.0f, 0.8f, 1f, 1.0f);
                                mph.m_PlayerHealthBar.sliderValue = (float)mph.m_PhotonPlayer.customProperties["loadProgress"];
                            }
                        }
                    }
                }

                // Counts the non-null Photon players. Loading counts as finished only when this
                // equals Players.Count, meaning every Photon player has a spawned character.
                int doubleChecker = 0;
                foreach (PhotonPlayer pp in PhotonNetwork.playerList)
                {
                    if (pp != null)
                    {
                        doubleChecker++;

                        // A player with no "loadProgress" property is not counted as loading.
                        if (pp.customProperties.ContainsKey("loadProgress"))
                        {
                            if ((float)pp.customProperties["loadProgress"] < 1.0f)
                            {
                                atleastOneLoading = true;
                            }
                        }
                    }
                }

                // True when the room's "rReady" property is "f". Together with m_Started it lets
                // this fallback mark loading complete.
                bool teleedInFromAnotherScene = false;
                if (PhotonNetwork.room.customProperties.ContainsKey("rReady"))
                {
                    if (PhotonNetwork.room.customProperties["rReady"].ToString() == "f")
                    {
                        teleedInFromAnotherScene = true;
                    }
                }

                if (!atleastOneLoading && (doubleChecker == Players.Count))
                {
                    if (m_Started || teleedInFromAnotherScene)
                    {
                        Debug.Log("Apparently the OnDisconnected event didn't fire because I was loading the scene. So set m_AllPlayersLoaded to true manually!");
                        // Marks loading done and sets room "rReady" to "t". Unlike
                        // AllPlayersLoadedGame, this path is not limited to the host.
                        m_AllPlayersLoaded = true;

                        /* P V P R E P L A Y */
                        ExitGames.Client.Photon.Hashtable allPlayersLoadedHT = new ExitGames.Client.Photon.Hashtable();
                        allPlayersLoadedHT["rReady"] = "t";
                        PhotonNetwork.room.SetCustomProperties(allPlayersLoadedHT);
                    }
                }
            }
        }
        else
        {
            // The loading timer only runs down while loading is pending, so once everyone has
            // loaded the check above stops.
            if (!m_AllPlayersLoaded || m_PlayersLoadingMidGame > 0)
            {
                m_TimeTillNextLoadingCheck -= scrTimeKeeper.Instance.f_deltaTime;
            }
        }

        // m_MyState is refreshed when the frame counter reaches zero; in between the counter just
        // ticks down.
        if (m_FramesLeftTillTempDebug == 0)
        {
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

        // Shows the seconds left in the dead zone, rounded up: with aaw at 100.2 and the clock at
        // 95.0 the label reads 6.
        if (m_Started && !m_GameOver)
        {
            if (PlayerCombatant.m_Instance != null)
            {
                if (PlayerCombatant.m_Instance.m_InDeadZone)
                {
                    m_DeadZoneTimeLeftLabel.text = Mathf.CeilToInt(aaw - scrTimeKeeper.Instance.f_time).ToString() + " seconds left until Revival.";
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Raises every player's maximum and local maximum health by the local player's ally-bonus perk
    /// multiplier (500 becomes 550 at 1.1). The host then sets "rReady" to "t", loading colours
    /// return to the bars, and the health bars are rebuilt.
    /// </summary>
    private void AllPlayersLoadedGame()
    {
        float healthBonusMult = PlayerCombatant.m_Instance.getPerk_AllyBonusHPMultiplier;

        foreach (PlayerCombatant p in Players)
        {
            p.m_MaxHealth *= healthBonusMult;
            p.m_LocalMaxHealth *= healthBonusMult;
        }

        if (MultiplayerPhotonManager.IsHost)
        {
            /* P V P R E P L A Y */
            ExitGames.Client.Photon.Hashtable allPlayersLoadedHT = new ExitGames.Client.Photon.Hashtable();
            allPlayersLoadedHT["rReady"] = "t";
            PhotonNetwork.room.SetCustomProperties(allPlayersLoadedHT);
        }

        m_AllPlayersLoaded = true;
        foreach (MultiplayerPlayerHealth m in m_PlayerHealthBars)
        {
            m.m_SliderColours.enabled = true;
        }
        SetupMultiplayerHealthBars(false);
    }

    /// <summary>
    /// The m_Started guard makes a second readiness event do nothing, so the match starts only
    /// once.
    /// </summary>
    private void AllPlayersFinishedSpawningPools()
    {
        if (!m_Started)
        {
            m_DeadZoneTimeLeftLabel.gameObject.SetActive(false);
            UnfreezePlayer();
            StartMultiplayerGame();
        }
    }

    /// <summary>
    /// Records m_StartTime, from which every running-time calculation is measured, and starts the
    /// goal clock. The host fills the jungle. m_Started is set last, so Update's wave timer begins
    /// only after the player is placed and revived.
    /// </summary>
    private void StartMultiplayerGame()
    {
        Debug.LogWarning("Now starting the Multiplayer game!");

        m_StartTime = scrTimeKeeper.Instance.f_time;
        GoalClock.Instance.StartClock();

        if (MultiplayerPhotonManager.IsHost)
        {
            Debug.Log("I am the host!");
            SpawnAllJungleSpidersWhenAllPlayersReady();
        }
        else
        {
            Debug.Log("I am not the host!");
        }

        SetPlayerPositionToStart();
        ReviveAndHealPlayer();

        m_Started = true;
    }

    /// <summary>
    /// Only on the last loop wave does this roll a stronger leader: before 3 minutes it is always
    /// BLACK over SPIDER. On every other wave both kinds are SPIDER.
    /// </summary>
    public void SetEnemyTroopsForWave(float a_DifficultyScaling)
    {
        /* Special Implementation, for next wave always select this based on the difficulty scaling */
        if (m_LoopWave == m_MaxLoopWave - 1)
        {
            m_EnemyLeader = EnemySpawnType.BLACK;
            m_EnemyDefault = EnemySpawnType.SPIDER;

            float weightLeader = 0.5f;
            float weightDefault = 0.4f + a_DifficultyScaling;
            float weightGold = 0.0f;
            float runningTime = scrTimeKeeper.Instance.f_time - m_StartTime;
            float total = weightLeader + weightDefault + weightGold;

            if (runningTime > 6 * 60.0f)
            {
                weightGold = a_DifficultyScaling * 0.3f;
            }

            // After 3 minutes the gold weight is 0.1 + 0.25 × scaling. With scaling 0.4: total
            // 1.3, gold 0.2, default 0.8. A pick of 0.2 or less gives GOLD over BLACK, up to 1.0
            // gives RED, and anything higher gives BLACK.
            if (runningTime > 3 * 60.0f)
            {
                weightGold = 0.1f + a_DifficultyScaling * 0.25f;
                // pick ranges over total, which was summed while weightGold was still 0.
                float pick = UnityEngine.Random.value * total;

                if (weightGold > 0.0f && pick <= weightGold)
                {
                    m_EnemyLeader = EnemySpawnType.GOLD;
                    m_EnemyDefault = EnemySpawnType.BLACK;
                }
                else if (pick <= weightGold + weightDefault)
                {
                    m_EnemyLeader = EnemySpawnType.RED;
                }
                else if (pick <= weightGold + weightDefault + weightLeader)
                {
                    m_EnemyLeader = EnemySpawnType.BLACK;
                }
            }
        }
        else
        {
            m_EnemyLeader = EnemySpawnType.SPIDER;
            m_EnemyDefault = EnemySpawnType.SPIDER;
        }
    }

    /// <summary>
    /// The leader goes to the last index only: with a_MaxEnemies 5, enemy 4 is the leader and
    /// enemies 0 to 3 get the default kind.
    /// </summary>
    public EnemySpawnType GetNextEnemyTypeForFixedWave(int a_EnemyNumber, int a_MaxEnemies)
    {
        if (a_EnemyNumber == a_MaxEnemies - 1)
        {
            return m_EnemyLeader;
        }

        return m_EnemyDefault;
    }


    /// <summary>
    /// Picks one marcher kind by weight. Gold unlocks after 12, 6 or 3 minutes on EASY, MEDIUM or
    /// HARD. At scaling 0.5 on HARD after 3 minutes the weights are spider 1.75, black 0.625, red
    /// 0.5 and gold 0.625 out of 3.5, so half the picks are spiders.
    /// </summary>
    public EnemySpawnType GetNextEnemyType(float a_DifficultyScaling)
    {
        float weightSpider = 1.75f;
        float weightBlack = 0.5f + a_DifficultyScaling * 0.25f;
        float weightRed = 0.25f + a_DifficultyScaling * 0.5f;
        float weightGold = 0.0f;
        float runningTime = scrTimeKeeper.Instance.f_time - m_StartTime;

        if ((m_Difficulty == Difficulty.EASY && runningTime > (12.0f * 60.0f)) ||
            (m_Difficulty == Difficulty.MEDIUM && runningTime > (6.0f * 60.0f)) ||
            (m_Difficulty == Difficulty.HARD && runningTime > (3.0f * 60.0f)))
        {
            weightGold = 0.125f + a_DifficultyScaling;
        }

        float total = weightSpider + weightBlack + weightRed + weightGold;
        float pick = UnityEngine.Random.value * total;

        // The bands stack in the order gold, red, black, then spider for everything above them.
        if (weightGold > 0.0f && pick <= weightGold)
        {
            return EnemySpawnType.GOLD;
        }
        else if (pick <= weightGold + weightRed)
        {
            return EnemySpawnType.RED;
        }
        else if (pick <= weightGold + weightRed + weightBlack)
        {
            return EnemySpawnType.BLACK;
        }
        else
        {
            return EnemySpawnType.SPIDER;
        }
    }

    /// <summary>
    /// Adds a per-difficulty base, a time factor and a tower factor, capped at 1. On MEDIUM at 15
    /// minutes with three conqueror towers down: 0.1 + 0.5 × 600/1500 = 0.2, plus min(0.375, 0.5),
    /// gives 0.675.
    /// </summary>
    public float GetDifficultyScaling()
    {
        float ds = 0.0f;
        float timeFactor = 0.0f;
        float towerFactor = 0.0f;
        float time = 1800.0f; // 30 mins
        float runningTime = scrTimeKeeper.Instance.f_time - m_StartTime;

        // Only conqueror towers on the two paths count towards tower pressure.
        int numTowersDestroyed = 0;
        foreach (TowerCombatant tc in m_ShortPathConqTowers)
        {
            if (tc.IsDead())
                numTowersDestroyed++;
        }

        foreach (TowerCombatant tc in m_LongPathConqTowers)
        {
            if (tc.IsDead())
                numTowersDestroyed++;
        }

        switch (m_Difficulty)
        {
            case Difficulty.EASY:
                {
                    ds = 0.0f;
                    // On EASY the time factor starts at 10 minutes and rises linearly to 0.5 at
                    // the 30-minute mark.
                    if (runningTime > (10.0f * 60.0f))
                        timeFactor = 0.5f * ((runningTime - (10.0f * 60.0f)) / (time - (10.0f * 60.0f)));

                    towerFactor = Mathf.Min(0.1f * (float)numTowersDestroyed, 0.5f); //0.1f per dead tower
                }
                break;
            case Difficulty.MEDIUM:
                {
                    ds = 0.1f;
                    if (runningTime > (5.0f * 60.0f))
                        timeFactor = 0.5f * ((runningTime - (5.0f * 60.0f)) / (time - (5.0f * 60.0f)));

                    towerFactor = Mathf.Min(0.125f * (float)numTowersDestroyed, 0.5f); //0.125f per tower
                }
                break;
            case Difficulty.HARD:
                {
                    ds = 0.25f;
                    // On HARD the time factor grows from the first second (0.25 at 15 minutes). At
                    // 0.17 per tower the tower factor reaches its 0.5 cap after three towers.
                    timeFactor = 0.5f * (runningTime / time);
                    towerFactor = Mathf.Min(0.17f * (float)numTowersDestroyed, 0.5f); //0.17f per tower
                }
                break;
        }

        // For example, HARD at 30 minutes with three towers down gives 0.25 + 0.5 + 0.5 = 1.25,
        // which is capped to 1.0.
        return Mathf.Min(ds + timeFactor + towerFactor, 1.0f);
    }

    /// <summary>
    /// Places one NORMAL wild spider on each jungle spawn point in turn.
    /// </summary>
    private void SpawnAllJungleSpiders(float a_DelayBetweenEach)
    {
        for (int i = 0; i < m_JungleSpawnPoints.Length; ++i)
        {
            SpawnManager.SpawnEnemy(m_JungleSpiderDB, SpawnArchetype.NORMAL, m_JungleSpawnPoints[i], true, -1, false);
        }
    }

    /// <summary>
    /// Waits, then places one wild spider on the given jungle spawn point.
    /// </summary>
    private IEnumerator SpawnJungleSpider(float a_DelayBetweenEach, int a_JungleSpawnID)
    {
        yield return new WaitForSeconds(a_DelayBetweenEach);

        SpawnManager.SpawnEnemy(m_JungleSpiderDB, SpawnArchetype.NORMAL, m_JungleSpawnPoints[a_JungleSpawnID], true, -1, false);
    }

    /// <summary>
    /// Moves jungle spawn point 0 to the given position before spawning there. The point keeps that
    /// position, so later spawns at index 0 use it too.
    /// </summary>
    private IEnumerator SpawnJungleSpiderInPosition(float a_DelayBetweenEach, Vector3 a_Position)
    {
        yield return new WaitForSeconds(a_DelayBetweenEach);

        m_JungleSpawnPoints[0].transform.position = a_Position;
        SpawnManager.SpawnEnemy(m_JungleSpiderDB, SpawnArchetype.NORMAL, m_JungleSpawnPoints[0], true, -1, false);
    }

    /// <summary>
    /// Spawns spiders, then blacks, reds and golds, one every a_DelayBetweenEach seconds. The spawn
    /// point index cycles across all conqueror points and carries on between kinds: with two
    /// points, three spiders use 0, 1, 0 and the first black uses 1.
    /// </summary>
    private IEnumerator SpawnEnemyWaveSequence(int a_NumSpiders, int a_NumBlacks, int a_NumReds, int a_NumGolds, float a_DelayBetweenEach)
    {
        int index = 0;
        for (int l = 0; l < a_NumSpiders; l++)
        {
            SpawnManager.SpawnEnemy(m_MarchingSpiderDB, SpawnArchetype.EASY, m_ConquerorSpawnPoints[index], true, index, true);
            index++; index %= m_ConquerorSpawnPoints.Length;
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }

        for (int l = 0; l < a_NumBlacks; l++)
        {
            SpawnManager.SpawnEnemy(m_BlackConquerorDB, SpawnArchetype.NORMAL, m_ConquerorSpawnPoints[index], true, index, true);
            index++; index %= m_ConquerorSpawnPoints.Length;
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }

        for (int l = 0; l < a_NumReds; l++)
        {
            SpawnManager.SpawnEnemy(m_RedConquerorDB, SpawnArchetype.VERY_HARD, m_ConquerorSpawnPoints[index], true, index, true);
            index++; index %= m_ConquerorSpawnPoints.Length;
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }

        for (int l = 0; l < a_NumGolds; l++)
        {
            SpawnManager.SpawnEnemy(m_GoldConquerorDB, SpawnArchetype.BOSS, m_ConquerorSpawnPoints[index], true, index, true);
            index++;
            index %= m_ConquerorSpawnPoints.Length;
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }
    }

    /// <summary>
    /// Like SpawnEnemyWaveSequence, but every enemy comes out of the spawn point for a_PathIndex,
    /// and that index is also passed as the route.
    /// </summary>
    private IEnumerator SpawnEnemyWaveSequenceForPath(int a_NumSpiders, int a_NumBlacks, int a_NumReds, int a_NumGolds, float a_DelayBetweenEach, int a_PathIndex)
    {
        int index = 0;
        for (int l = 0; l < a_NumSpiders; l++)
        {
            SpawnManager.SpawnEnemy(m_MarchingSpiderDB, SpawnArchetype.EASY, m_ConquerorSpawnPoints[a_PathIndex], true, a_PathIndex, true);
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }

        for (int l = 0; l < a_NumBlacks; l++)
        {
            SpawnManager.SpawnEnemy(m_BlackConquerorDB, SpawnArchetype.NORMAL, m_ConquerorSpawnPoints[a_PathIndex], true, a_PathIndex, true);
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }

        for (int l = 0; l < a_NumReds; l++)
        {
            SpawnManager.SpawnEnemy(m_RedConquerorDB, SpawnArchetype.VERY_HARD, m_ConquerorSpawnPoints[a_PathIndex], true, a_PathIndex, true);
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }

        for (int l = 0; l < a_NumGolds; l++)
        {
            SpawnManager.SpawnEnemy(m_GoldConquerorDB, SpawnArchetype.BOSS, m_ConquerorSpawnPoints[a_PathIndex], true, a_PathIndex, true);
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }
    }

    void SpawnSuperElephant()
    {
    }
    #endregion

    #region Greenie shizzle
    /// <summary>
    /// Sends a_NumMarchers greencloak marchers down the short path (spawn point 0) or the long path
    /// (point 1), 1.3 s apart.
    /// </summary>
    public void SpawnGCSquad(int a_NumMarchers, bool a_ShortPath)
    {
        StartCoroutine(SpawnGCWaveSequenceNew(a_NumMarchers, a_ShortPath, 1.3f));
    }

    private IEnumerator SpawnGCWaveSequenceNew(int a_NumMarchers, bool a_ShortPath, float a_DelayBetweenEach)
    {
        int index = (a_ShortPath) ? 0 : 1;
        for (int l = 0; l < a_NumMarchers; l++)
        {
            SpawnManager.SpawnEnemy(m_MarchingGreencloakDB, SpawnArchetype.NORMAL, m_GreencloakSpawnPoints[index], false, index, true);
            yield return new WaitForSeconds(a_DelayBetweenEach);
        }
    }
    #endregion

    #region Follower Stuff
    /// <summary>
    /// Fixed pool of followers. Summoning activates an inactive entry instead of creating one, so
    /// the pool size limits how many can be out at once.
    /// </summary>
    public Combatant[] m_GreencloakFollowersPool;
    public Transform m_FollowersSpawnPoint;
    /// <summary>
    /// Combatant id to owner Photon id, rebuilt by CheckFollowerState from the room's "gcFollow"
    /// property.
    /// </summary>
    public Dictionary<int, int> m_FollowerOwnerInfo;
    /// <summary>
    /// Followers summoned by this client, in summon order. Entries are removed on death and
    /// destroyed at game over.
    /// </summary>
    public List<Combatant> m_CurrentFollowers = new List<Combatant>();

    /// <summary>
    /// Registers every pooled follower with the Photon manager, active or not, so remote ids can be
    /// matched later.
    /// </summary>
    private void InitialFollowersRegistration()
    {
        foreach (Combatant c in m_GreencloakFollowersPool)
        {
            MultiplayerPhotonManager.Instance.AddNetworkedCombatant(c);
        }

        Debug.Log("Finished registering all follower combatants!");
    }

    /// <summary>
    /// Each requested follower takes the first inactive pool entry, resets it to full health at the
    /// follower spawn point, hooks its death and announces it. The break limits each request to one
    /// entry; requests beyond the free entries do nothing.
    /// </summary>
    public void SpawnFollowers(int a_NumFollowers)
    {
        for (int i = 0; i < a_NumFollowers; ++i)
        {
            for (int j = 0; j < m_GreencloakFollowersPool.Length; ++j)
            {
                if (!m_GreencloakFollowersPool[j].gameObject.activeInHierarchy)
                {
                    m_GreencloakFollowersPool[j].gameObject.SetActive(true);
                    m_GreencloakFollowersPool[j].Reset();
                    m_GreencloakFollowersPool[j].AIManager.Reset();
                    m_GreencloakFollowersPool[j].CurrentHealth = m_GreencloakFollowersPool[j].MaxHealth;
                    m_GreencloakFollowersPool[j].m_Transform.position = m_FollowersSpawnPoint.position;
                    m_CurrentFollowers.Add(m_GreencloakFollowersPool[j]);
                    m_GreencloakFollowersPool[j].CombatantHasDied += OnFollowerDeath;
                    MultiplayerPhotonManager.Instance.CombatantActivated(m_GreencloakFollowersPool[j]);
                    AttachUnitIcon(m_GreencloakFollowersPool[j]);

                    // Only the first two current followers get following distances: 1.0 and 2.5
                    // for the first, 1.7 and 3.5 for the second. Later ones keep their PetManager
                    // values.
                    if (m_CurrentFollowers.Count == 1)
                    {
                        PetManager pm = m_CurrentFollowers[0].GetComponent<PetManager>();
                        if (pm != null)
                        {
                            pm.m_MinDistToPlayer = 1.0f;
                            pm.m_NoCombatPlayerRange = 2.5f;
                            pm.Reset();
                            pm.Initialise();
                            pm.m_PetOwner = PlayerCombatant.m_Instance;
                        }
                    }
                    else if (m_CurrentFollowers.Count == 2)
                    {
                        PetManager pm = m_CurrentFollowers[1].GetComponent<PetManager>();
                        if (pm != null)
                        {
                            // Larger distance
                            pm.m_MinDistToPlayer = 1.7f;
                            pm.m_NoCombatPlayerRange = 3.5f;
                            pm.Reset();
                            pm.Initialise();
                            pm.m_PetOwner = PlayerCombatant.m_Instance;
                        }
                    }

                    // Announces the summon to the network by combatant id.
                    MultiplayerPhotonManager.Instance.FollowerSummoned(m_GreencloakFollowersPool[j].m_MultiplayerCombatantID);
                    break;
                }
            }
        }

        // The host republishes the ownership string so late joiners can rebuild it.
        if (MultiplayerPhotonManager.IsHost)
        {
            UpdateFollowerState();
        }
    }

    /// <summary>
    /// Activates the pool entry with the given id for a summon reported over the network. Only the
    /// host moves it to the spawn point, and its owner is the player whose Photon ID matches. It is
    /// not added to m_CurrentFollowers, so local death, teleport and cleanup handling skip it.
    /// </summary>
    public void NetworkFollowerSpawned(int a_CombatantId, int a_PhotonPlayerId)
    {
        for (int i = 0; i < m_GreencloakFollowersPool.Length; ++i)
        {
            if (m_GreencloakFollowersPool[i].m_MultiplayerCombatantID == a_CombatantId)
            {
                if (!m_GreencloakFollowersPool[i].gameObject.activeInHierarchy)
                {
                    m_GreencloakFollowersPool[i].gameObject.SetActive(true);
                    m_GreencloakFollowersPool[i].Reset();
                    m_GreencloakFollowersPool[i].AIManager.Reset();
                    AttachUnitIcon(m_GreencloakFollowersPool[i]);
                    MultiplayerPhotonManager.Instance.CombatantActivated(m_GreencloakFollowersPool[i]);

                    if (MultiplayerPhotonManager.IsHost)
                    {
                        m_GreencloakFollowersPool[i].m_Transform.position = m_FollowersSpawnPoint.position;
                    }

                    for (int j = 0; j < Players.Count; ++j)
                    {
                        if (Players[j].m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PhotonPlayerId)
                        {
                            PetManager pm = m_GreencloakFollowersPool[i].GetComponent<PetManager>();
                            if (pm != null)
                            {
                                pm.m_PetOwner = Players[j];
                            }
                        }
                    }
                }
                else
                {
                    // Reports a summon for an entry that is already active; that entry is left
                    // untouched.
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
    /// Unhooks itself so a reused pool entry is hooked exactly once per summon.
    /// </summary>
    private void OnFollowerDeath(Combatant deadOne)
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

    /// <summary>
    /// Host only: builds "id,owner,id,owner" from every active follower with a PetManager.
    /// Followers 12 (owner 1) and 13 (owner 2) give "12,1,13,2" after the trailing comma is cut;
    /// with none active the string stays empty. It is stored as room property "gcFollow". Each such
    /// follower needs m_PetOwner set.
    /// </summary>
    private void UpdateFollowerState()
    {
        if (MultiplayerPhotonManager.IsHost)
        {
            string pId_2_cId_pair = string.Empty;

            foreach (Combatant follower in m_GreencloakFollowersPool)
            {
                if (follower.gameObject.activeInHierarchy)
                {
                    PetManager pm = follower.GetComponent<PetManager>();
                    if (pm != null)
                    {
                        pId_2_cId_pair += follower.m_MultiplayerCombatantID.ToString() + "," + pm.m_PetOwner.m_MultiplayerController.m_PhotonPlayerOwner.ID.ToString() + ",";
                    }
                }
            }

            if (pId_2_cId_pair != string.Empty)
            {
                pId_2_cId_pair = pId_2_cId_pair.Substring(0, pId_2_cId_pair.Length - 1);
            }

            ExitGames.Client.Photon.Hashtable gcFollowers = new ExitGames.Client.Photon.Hashtable();
            gcFollowers["gcFollow"] = pId_2_cId_pair;
            PhotonNetwork.room.SetCustomProperties(gcFollowers);
        }
    }

    /// <summary>
    /// Rebuilds m_FollowerOwnerInfo from "gcFollow". Dictionary.Add throws if a combatant id
    /// appears twice, and parsing fails on non-numeric entries.
    /// </summary>
    private void CheckFollowerState()
    {
        if (PhotonNetwork.room.customProperties.ContainsKey("gcFollow"))
        {
            string followers = PhotonNetwork.room.customProperties["gcFollow"].ToString();
            m_FollowerOwnerInfo = new Dictionary<int, int>();
            string[] followerSplits = followers.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Entries are read two at a time, so the string must keep the id,owner pairing; empty
            // entries are dropped, so an empty property yields no pairs.
            for (int i = 0; i < followerSplits.Length; i += 2)
            {
                m_FollowerOwnerInfo.Add(int.Parse(followerSplits[i]), int.Parse(followerSplits[i + 1]));
            }
        }
    }

    /// <summary>
    /// Moves the local player, their pet and every local follower to the greencloak point or the
    /// mid-base point. It clears each follower's current enemy, tells the network per follower, and
    /// finally cancels pending mouse orders.
    /// </summary>
    public void TeleportPlayer(bool a_ToGreencloakBase)
    {
        Vector3 teleportPos = (a_ToGreencloakBase) ?
            m_GreencloakTeleportPoint.position:
            m_MidBaseTeleportPoint.position;

        PlayerCombatant.m_Instance.m_Transform.position = teleportPos;
        PlayerCombatant.m_Instance.m_PetManager.m_PetCombatant.m_Transform.position = teleportPos;

        foreach (Combatant follower in m_CurrentFollowers)
        {
            follower.m_Transform.position = teleportPos;
            follower.AIManager.m_Detection.NullCurrentEnemy();
            MultiplayerPhotonManager.Instance.TeleportFollower(follower.m_MultiplayerCombatantID, a_ToGreencloakBase);
        }

        PlayerCombatant.m_Instance.CancelMouseInputOrders();
    }

    /// <summary>
    /// Network side of a follower teleport: only the pool entry with the matching combatant id is
    /// moved and has its target cleared.
    /// </summary>
    public void NetworkTeleportFollower(int a_CombatantId, bool a_GCBase)
    {
        Vector3 teleportPos = (a_GCBase) ?
            m_GreencloakTeleportPoint.position :
            m_MidBaseTeleportPoint.position;

        foreach (Combatant follower in m_GreencloakFollowersPool)
        {
            if (follower.m_MultiplayerCombatantID != a_CombatantId)
                continue;

            follower.m_Transform.position = teleportPos;
            follower.AIManager.m_Detection.NullCurrentEnemy();
        }
    }
    #endregion

    #region Victory conditions
    /// <summary>
    /// Pays gold by enemy tag. A kill credited to the local account name earns the full bounty,
    /// "Other" splits a share by player count, and another named killer earns 0. The result is then
    /// scaled by 2/3 and rounded up: 25 becomes 17, 5 becomes 4.
    /// </summary>
    private void HandleEnemyDefeated(string a_EnemyTag, string a_KillerName, Combatant a_KilledCombatant = null)
    {
        int numGoldEarned = 0;
        int numPlayers = Players.Count;

        switch (a_EnemyTag)
        {
            case "Spider":
                {
                    // "Other" marks a kill with no named player, which pays everyone a share.
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                            numGoldEarned = 5;
                    }
                    else
                    {
                        numGoldEarned = (numPlayers <= 2) ? 2 : 1;
                    }
                }
                break;
            case "Wild Spider":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                            numGoldEarned = 10;
                    }
                    else
                    {
                        // With more than four players no branch matches and the share is 0; the
                        // same holds for the other split tables.
                        if (numPlayers <= 2)
                            numGoldEarned = 4;
                        else if (numPlayers == 3)
                            numGoldEarned = 3;
                        else if (numPlayers == 4)
                            numGoldEarned = 2;
                    }
                    // Only the host respawns wild spiders, at the killed spider's
                    // JungleIdleBehaviour starting point after m_JungleSpidersCooldown seconds.
                    // a_KilledCombatant must be passed for this tag.
                    if (MultiplayerPhotonManager.IsHost)
                    {
                        JungleIdleBehaviour jib = a_KilledCombatant.gameObject.GetComponent<JungleIdleBehaviour>();
                        StartCoroutine(SpawnJungleSpiderInPosition(m_JungleSpidersCooldown,jib.m_StartingPoint));
                    }
                }
                break;
            // The Nephilos bounty ignores who made the kill and depends on player count alone.
            case "Nephilos":
                {
                    if (numPlayers <= 2)
                        numGoldEarned = 300;
                    else if (numPlayers == 3)
                        numGoldEarned = 200;
                    else if (numPlayers == 4)
                        numGoldEarned = 150;
                }
                break;
            case "Conqueror Guard":
                {
                    // Guards and greencloaks pay only when the fallen unit is on the opposing side
                    // from the local player; a_KilledCombatant must not be null.
                    if (a_KilledCombatant.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                    {
                        if (a_KillerName != "Other")
                        {
                            if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                                numGoldEarned = 25;
                        }
                        else
                        {
                            if (numPlayers <= 2)
                                numGoldEarned = 10;
                            else if (numPlayers == 3)
                                numGoldEarned = 7;
                            else if (numPlayers == 4)
                                numGoldEarned = 5;
                        }
                    }
                }
                break;
            case "Greencloak":
                {
                    if (a_KilledCombatant.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
                    {
                        if (a_KillerName != "Other")
                        {
                            if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                                numGoldEarned = 25;
                        }
                        else
                        {
                            if (numPlayers <= 2)
                                numGoldEarned = 10;
                            else if (numPlayers == 3)
                                numGoldEarned = 7;
                            else if (numPlayers == 4)
                                numGoldEarned = 5;
                        }
                    }
                }
                break;
            case "Red Conqueror":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                            numGoldEarned = 50;
                    }
                    else
                    {
                        if (numPlayers <= 2)
                            numGoldEarned = 20;
                        else if (numPlayers == 3)
                            numGoldEarned = 13;
                        else if (numPlayers == 4)
                            numGoldEarned = 10;
                    }
                }
                break;
            case "Gold Conqueror":
                {
                    if (a_KillerName != "Other")
                    {
                        if (a_KillerName == PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName)
                            numGoldEarned = 100;
                    }
                    else
                    {
                        if (numPlayers <= 2)
                            numGoldEarned = 50;
                        else if (numPlayers == 3)
                            numGoldEarned = 33;
                        else if (numPlayers == 4)
                            numGoldEarned = 25;
                    }
                }
                break;
        }

        // Every bounty, including 0, goes through this 2/3 scaling before it is added to the local
        // player's gold.
        numGoldEarned = Mathf.CeilToInt((2f)*(((float) numGoldEarned)/3f));
        PlayerCombatant.m_Instance.MultiplayerGold += numGoldEarned;
        UpdateGoldLabel();

        // Tower tags match no gold case. A tower of the other team drops every path barrier,
        // republishes tower state and leaves a wreck at 0.6 scale; a tower of the player's own
        // team only republishes state and leaves a wreck at 0.7 scale.
        if ((a_EnemyTag == "Conqueror Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak) ||
            (a_EnemyTag == "Greencloak Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror))
        {
            RecheckConquerorBarriers();
            UpdateTowersState();
            GameObject deadTower = GameObject.Instantiate(m_DeadTowerPrefab) as GameObject;
            deadTower.transform.position = a_KilledCombatant.m_Transform.position;
            deadTower.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
        }
        else if((a_EnemyTag == "Conqueror Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Conqueror) ||
            (a_EnemyTag == "Greencloak Tower" && PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak))
        {
            UpdateTowersState();
            GameObject deadTower = GameObject.Instantiate(m_DeadTowerPrefab) as GameObject;
            deadTower.transform.position = a_KilledCombatant.m_Transform.position;
            deadTower.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
    }

    /// <summary>
    /// Deactivates every barrier on both paths, whichever tower fell.
    /// </summary>
    private void RecheckConquerorBarriers()
    {
        foreach (GameObject go in m_ShortPathBarriers)
            go.SetActive(false);

        foreach (GameObject go in m_LongPathBarriers)
            go.SetActive(false);
    }

    /// <summary>
    /// Host only: writes one character per tower, in the order short GC, long GC, short conqueror,
    /// long conqueror. Greencloak towers use '0' for dead, '2' for upgraded and '1' for alive;
    /// conqueror towers only '0' or '1'. The string's length equals the total tower count.
    /// </summary>
    public void UpdateTowersState()
    {
        if (MultiplayerPhotonManager.IsHost)
        {
            string networkString = string.Empty;
            foreach (TowerCombatant tc in m_ShortPathGCTowers)
            {
                if (tc.IsDead())
                {
                    networkString += "0";
                }
                else if (tc.IsUpgraded)
                {
                    networkString += "2";
                }
                else
                {
                    networkString += "1";
                }
            }

            foreach (TowerCombatant tc in m_LongPathGCTowers)
            {
                if (tc.IsDead())
                {
                    networkString += "0";
                }
                else if(tc.IsUpgraded)
                {
                    networkString += "2";
                }
                else
                {
                    networkString += "1";
                }
            }

            foreach (TowerCombatant tc in m_ShortPathConqTowers)
            {
                if (tc.IsDead())
                {
                    networkString += "0";
                }
                else
                {
                    networkString += "1";
                }
            }

            foreach (TowerCombatant tc in m_LongPathConqTowers)
            {
                if (tc.IsDead())
                {
                    networkString += "0";
                }
                else
                {
                    networkString += "1";
                }
            }

            ExitGames.Client.Photon.Hashtable towersPropHashtable = new ExitGames.Client.Photon.Hashtable();
            towersPropHashtable["towers"] = networkString;
            PhotonNetwork.room.SetCustomProperties(towersPropHashtable);
        }
    }

    /// <summary>
    /// Reads "towers" back in the same order. A dead tower gets zero health and goes through
    /// HandleEnemyDefeated with killer "NA", which earns no gold but still places a wreck. The
    /// string must have at least one character per tower or indexing throws.
    /// </summary>
    private void CheckTowerState()
    {
        if (PhotonNetwork.room.customProperties.ContainsKey("towers"))
        {
            string networkString = PhotonNetwork.room.customProperties["towers"].ToString();
            int charIndex = 0;
            foreach (TowerCombatant tc in m_ShortPathGCTowers)
            {
                if (networkString[charIndex] == '0')
                {
                    tc.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Greencloak Tower", "NA", tc);
                }
                else if (networkString[charIndex] == '2')
                {
                    // Greencloak towers marked '2' are upgraded here; conqueror towers have no
                    // upgrade code.
                    tc.UpgradeTower();
                }
                charIndex++;
            }

            foreach (TowerCombatant tc in m_LongPathGCTowers)
            {
                if (networkString[charIndex] == '0')
                {
                    tc.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Greencloak Tower", "NA", tc);
                }
                else if (networkString[charIndex] == '2')
                {
                    tc.UpgradeTower();
                }
                charIndex++;
            }

            foreach (TowerCombatant tc in m_ShortPathConqTowers)
            {
                if (networkString[charIndex] == '0')
                {
                    tc.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Conqueror Tower", "NA", tc);
                }
                charIndex++;
            }

            foreach (TowerCombatant tc in m_LongPathConqTowers)
            {
                if (networkString[charIndex] == '0')
                {
                    tc.m_CurrentHealth = 0;
                    HandleEnemyDefeated("Conqueror Tower", "NA", tc);
                }
                charIndex++;
            }

            // Runs whenever the property exists, so barriers are cleared for a mid-game joiner
            // even if no tower has fallen.
            RecheckConquerorBarriers();
        }
    }
    #endregion

    #region Player Stuff
    /// <summary>
    /// Applies the player's team from their "tm" property: team 1 gets the aura particles, the
    /// shader swap and aura registration. The player and pet are retagged to that allegiance, and
    /// damage values are set to 0.1. Opposing players become clickable with red, enlarged bars and
    /// a skull, while teammates show their level on blue bars.
    /// </summary>
    public void OnPlayerMerged(PlayerCombatant a_Player)
    {
        int playerID = a_Player.m_MultiplayerController.m_PhotonPlayerOwner.ID;

        Debug.Log("Player with photon id " + playerID + " was merged...");

        // The cast expects "tm" to be present and stored as an int.
        int alleg = (int)a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"];

        if (alleg == 1 && m_ConqPlayerParticleFX != null)
        {
            GameObject go = Instantiate(m_ConqPlayerParticleFX) as GameObject;
            go.transform.parent = a_Player.m_MultiplayerController.m_PaperDollMaker.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        }

        Debug.LogWarning("Player's allegiance = " + alleg);
        a_Player.m_Allegiance = alleg;

        if (alleg == 1)
        {
            a_Player.m_PetManager.m_BodyMesh.GetComponent<Renderer>().material.shader = Shader.Find("Custom/PlasmaBile");
            ConquerorAuraEffect.m_Instance.AddPlayer(a_Player.transform);
        }

        a_Player.m_PetManager.m_Combatant.m_Allegiance = alleg;
        a_Player.m_PetManager.m_Detection.m_TriggerSphere.m_AIAllegiance = alleg;
        a_Player.m_DamageMod = 0.1f;
        a_Player.m_DamageMult = 0.1f;
        a_Player.m_PetManager.m_Combatant.m_DamageMod = 0.1f;

        // Make the enemy player clickable
        if (a_Player != PlayerCombatant.m_Instance)
        {
            if (a_Player.m_Allegiance != PlayerCombatant.m_Instance.m_Allegiance)
            {
                a_Player.gameObject.layer = 21; // JUNGLE_ENEMY
                GameObject sRing = Instantiate(m_EnemyClickableRing) as GameObject;
                sRing.transform.parent = a_Player.transform;
                sRing.transform.localPosition = Vector3.zero;
                SelectionRingID sRingID = sRing.GetComponentInChildren<SelectionRingID>();

                if (sRingID != null)
                {
                    sRingID.m_Combatant = a_Player;
                }
                if (a_Player.healthBar != null)
                {
                    a_Player.healthBar.LevelLabelActive = false;

                    if (a_Player.healthBar.m_PlayerSkullIcon != null)
                    {
                        a_Player.healthBar.m_PlayerSkullIcon.SetActive(true);
                    }

                    a_Player.healthBar.guiBar.foreground.gameObject.GetComponent<UIFilledSprite>().color = Color.red;
                    a_Player.healthBar.gameObject.transform.localScale = a_Player.healthBar.gameObject.transform.localScale * 1.2f;
                }
            }
            else
            {
                if (a_Player.healthBar != null)
                {
                    int playerLevel = 0;
                    // If "level" does not parse as an int, the level shown stays as it was.
                    if (int.TryParse(a_Player.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["level"].ToString(),out playerLevel))
                    {
                        a_Player.healthBar.LevelValue = playerLevel;
                    }

                    if (a_Player.healthBar.m_PlayerSkullIcon != null)
                    {
                        a_Player.healthBar.m_PlayerSkullIcon.SetActive(false);
                    }

                    a_Player.healthBar.guiBar.foreground.gameObject.GetComponent<UIFilledSprite>().color = new Color32(37, 121, 192, 255);
                }
            }
        }

        // Only the local player is moved to a start point, two frames later; every merged player
        // gets a portrait.
        if (!a_Player.IsNetworkedPlayer)
        {
            StartCoroutine(SetPositionOfPlayer());
        }
        StartCoroutine(DelayedSelfie(a_Player));
    }

    /// <summary>
    /// Waits two frames before placing the player on their start point.
    /// </summary>
    private IEnumerator SetPositionOfPlayer()
    {
        yield return null;
        yield return null;
        SetPlayerPositionToStart();
    }

    /// <summary>
    /// Takes a portrait: after 0.5 s the idle pose is forced and animation held, then after another
    /// 0.5 s a screenshot is stored as the selfie. For remote players it also fills their
    /// health-bar icon, and animation is released at the end.
    /// </summary>
    private IEnumerator DelayedSelfie(PlayerCombatant a_Player)
    {
        yield return new WaitForSeconds(0.5f);
        a_Player.m_AnimManager.ForcePlayIdleAnimation();
        a_Player.m_AnimManager.m_DontAnimate = true;
        yield return new WaitForSeconds(0.5f);
        Texture tex = a_Player.m_MultiplayerController.m_ScreenshotTaker.TakeScreenshot(null);
        a_Player.m_Selfie = tex;

        if (a_Player != PlayerCombatant.m_Instance)
        {
            foreach (MultiplayerPlayerHealth mph in m_PlayerHealthBars)
            {
                if (mph.m_Player == a_Player)
                {
                    mph.m_PlayerIcon.gameObject.SetActive(true);
                    mph.m_PlayerIcon.mainTexture = tex;
                }
            }
        }
        a_Player.m_AnimManager.m_DontAnimate = false;
    }

    /// <summary>
    /// Clears the dead-zone flags one frame later through DelayedUnDeadZone.
    /// </summary>
    public void UnDeadZonePlayer(PlayerCombatant a_Player)
    {
        StartCoroutine(DelayedUnDeadZone(a_Player));
    }

    /// <summary>
    /// Handles only local deaths: it starts the death sequence, publishes "DEAD" and reports every
    /// local follower killed. Deaths of networked players are ignored here.
    /// </summary>
    private void OnPlayerDeath(PlayerCombatant a_Player)
    {
        if (a_Player != null)
        {
            if (!a_Player.IsNetworkedPlayer)
            {
                StartCoroutine(MultiplayerDeathSequence(a_Player));
                SetPlayerStateInProperties("DEAD");

                foreach (Combatant follower in m_CurrentFollowers)
                {
                    follower.m_CurrentHealth = 0;
                    MultiplayerPhotonManager.Instance.OnCombatantKilled(follower, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Three seconds after death the player is moved into the dead zone and revived there with
    /// attacks disabled. Player and pet are then placed on the dead-zone slot.
    /// </summary>
    private IEnumerator MultiplayerDeathSequence(PlayerCombatant a_Player)
    {
        yield return new WaitForSeconds(3.0f);
        SetToDeadZone(a_Player);
        m_AllDead = true;

        RevivalInDeadZone(a_Player);
        a_Player.ShowDeathParticleEffect();
        Vector3 desiredDeadZonePos = GetDeadZonePosition(a_Player.m_MultiplayerController.m_PhotonPlayerOwner);
        a_Player.transform.position = desiredDeadZonePos;
        a_Player.m_PetManager.transform.position = desiredDeadZonePos;
    }

    /// <summary>
    /// Slot is the Photon player index modulo 4 (index 5 gives slot 1). The array comes from the
    /// local player's own "tm" property, not from a_Player's.
    /// </summary>
    public override Vector3 GetDeadZonePosition(PhotonPlayer a_Player)
    {
        int alleg = MultiplayerPhotonManager.GetPhotonPlayerIndex(a_Player);
        alleg = alleg % 4;

        Transform[] spawns = m_DeadSpawnPoints;

        if (PhotonNetwork.player.customProperties.ContainsKey("tm") &&
            (int)PhotonNetwork.player.customProperties["tm"] == 1)
        {
            spawns = m_CQDeadSpawnPoints;
        }

        return spawns[alleg].position;
    }

    /// <summary>
    /// Swaps the dead-zone scene objects, revives the player with skills, melee and ranged attacks
    /// off, and schedules the full revival after GetDeadZoneWaitTime().
    /// </summary>
    private void RevivalInDeadZone(PlayerCombatant a_Player)
    {
        SetToDeadZone(a_Player);

        foreach (GameObject gameobject in m_DisableInDeadZone)
        {
            gameobject.SetActive(false);
        }

        foreach (GameObject gameobject in m_EnableInDeadZone)
        {
            gameobject.SetActive(true);
        }

        a_Player.Revive();
        a_Player.m_CanDoSkill = false;
        a_Player.m_CanDoMeleeAttack = false;
        a_Player.m_CanDoRangedAttack = false;
        StartCoroutine(ReviveAfterWaitTime(GetDeadZoneWaitTime()));
    }

    /// <summary>
    /// Runs the base revive and heal, clears the dead-zone flags next frame and publishes "ALIVE".
    /// </summary>
    private void ReviveAndHealPlayer()
    {
        base.ReviveAndHealPlayer();
        UnDeadZonePlayer(PlayerCombatant.m_Instance);
        SetPlayerStateInProperties("ALIVE");
    }

    /// <summary>
    /// Waits one frame before clearing the flags. The pet's combatant is fetched from its
    /// PetManager if the reference is still empty.
    /// </summary>
    private IEnumerator DelayedUnDeadZone(PlayerCombatant a_Player)
    {
        yield return null;

        if (a_Player != null)
        {
            Debug.Log("Setting player [" + a_Player.name + "] to not dead zone!");
            a_Player.m_InDeadZone = false;

            if (a_Player.m_PetManager.m_PetCombatant == null) { a_Player.m_PetManager.m_PetCombatant = a_Player.m_PetManager.GetComponent<PetCombatant>(); }

            a_Player.m_PetManager.m_PetCombatant.m_InDeadZone = false;
        }
    }

    public const int REVIVE_COST = 10;

    /// <summary>
    /// Takes 10 gold and revives at once; with less than 10 gold nothing happens.
    /// </summary>
    public void PayToQuickRevive()
    {
        if (PlayerCombatant.m_Instance.MultiplayerGold >= 10)
        {
            PlayerCombatant.m_Instance.MultiplayerGold -= 10;
            UpdateGoldLabel();
            DoRevivalSequence();
        }
    }

    /// <summary>
    /// Uses the local Photon player index to pick a start point, from the CQ array when "tm" is 1.
    /// The pet is placed 1 unit further along z, since subtracting (0, 0, -1) adds 1.
    /// </summary>
    protected override void SetPlayerPositionToStart()
    {
        int photonPlayerIndex = MultiplayerPhotonManager.GetPhotonPlayerIndex(PhotonNetwork.player);

        Transform[] spawns = m_StartPoints;

        if (PhotonNetwork.player.customProperties.ContainsKey("tm") &&
            (int)PhotonNetwork.player.customProperties["tm"] == 1)
        {
            spawns = m_CQStartPoints;
        }

        PlayerCombatant.m_Instance.m_Transform.position = spawns[photonPlayerIndex].position;
        PlayerCombatant.m_Instance.m_PetManager.m_PetCombatant.m_Transform.position = spawns[photonPlayerIndex].position - new Vector3(0, 0, -1);
    }
    #endregion

    #region End of Battle VFX
    /// <summary>
    /// Freezes the player and points the camera at the losing side's base: the conqueror base on
    /// victory, the greencloak base on defeat. The explosion fires 3 s later and the win menu
    /// appears when the camera reaches its target.
    /// </summary>
    private IEnumerator MoveCameraToDefeatedBase(bool a_IsVictoly)
    {
        FreezePlayer();

        Transform _Base;
        if (a_IsVictoly)
        {
            _Base = m_ConquerorBase.transform;
        }
        else
        {
            _Base = m_GreencloakBase.transform;
        }
        m_MainCamera.InitiliaseFollowTarget(_Base, 6.0f, 50.0f);
        StartCoroutine(DoBaseExplosion(3.0f, _Base.transform.position));
        m_WinMenu.SetWinMenu(a_IsVictoly);
        m_MainCamera.OnCameraReachedTarget += m_WinMenu.ShowWinMenu;
        yield return null;
    }

    private IEnumerator DoBaseExplosion(float a_Delay, Vector3 a_Position)
    {
        yield return new WaitForSeconds(a_Delay);
        // The explosion instance is destroyed 5 seconds after it appears.
        Object.Destroy(Object.Instantiate(m_BaseExplosion, a_Position, m_BaseExplosion.transform.rotation) as GameObject, 5.0f);
    }

    /// <summary>
    /// Both base handlers are removed first, so the second base dying afterwards cannot end the
    /// match again.
    /// </summary>
    private void OnGreencloakBaseDied()
    {
        m_GreencloakBase.JustDied -= this.OnGreencloakBaseDied;
        m_ConquerorBase.JustDied -= this.OnConquerorBaseDied;
        GameOverCleanUp();

        StartCoroutine(MoveCameraToDefeatedBase(false));

        OnMultiplayerGameOverEvent();
    }

    private void OnConquerorBaseDied()
    {
        m_GreencloakBase.JustDied -= this.OnGreencloakBaseDied;
        m_ConquerorBase.JustDied -= this.OnConquerorBaseDied;
        GameOverCleanUp();

        StartCoroutine(MoveCameraToDefeatedBase(true));

        OnMultiplayerGameOverEvent();
    }

    /// <summary>
    /// Setting m_GameOver stops the wave timer and the dead-zone label in Update. It then clears
    /// enemies and networked combatants, destroys local followers instead of returning them to the
    /// pool, and hides every conqueror tower.
    /// </summary>
    private void GameOverCleanUp()
    {
        m_GameOver = true;

        FreezePlayer();
        HideCameraButton();

        DungeonStateManager.instance.LogOutResultsOfWave();
        MultiplayerLobbyManager.m_LoadingIntoGameInProgress = false;

        Debug.LogWarning("GAME OVER - MULTIPLAYER TWO!!!!!");
        MultiplayerSpawnManager2.instance.CleanUpEnemySpawnManager();

        MultiplayerPhotonManager.Instance.ClearNetworkedCombatants();
        foreach (Combatant c in m_CurrentFollowers)
        {
            Destroy(c.gameObject);
        }
        m_CurrentFollowers.Clear();

        foreach (TowerCombatant tc in m_ShortPathConqTowers)
        {
            tc.gameObject.SetActive(false);
        }

        foreach (TowerCombatant tc in m_LongPathConqTowers)
        {
            tc.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Game over reported over the network: the cleanup runs and the defeat menu is shown at once,
    /// with no camera move.
    /// </summary>
    public override void NetworkGameOver()
    {
        Debug.LogError("Multiplayer2 Game Over! Thanks for Playing!");
        GameOverCleanUp();
        OnMultiplayerGameOverEvent();
        m_WinMenu.SetWinMenu(false);
        m_WinMenu.ShowWinMenu();
    }
    #endregion

    #region Camera Stuff
    /* Telescopes */
    public MultiCameraObject[] m_GCAttackableTelescopes;
    public MultiCameraObject[] m_CQAttackableTelescopes;

    /// <summary>
    /// Returns the first telescope in the team's array that is not yet initialised, or null when
    /// all are in use.
    /// </summary>
    public MultiCameraObject GetNextAvailableTelescope(bool a_InTeamGC)
    {
        MultiCameraObject[] searchArray = (a_InTeamGC) ? m_GCAttackableTelescopes : m_CQAttackableTelescopes;

        foreach (MultiCameraObject mco in searchArray)
        {
            if (!mco.m_Initialised)
            {
                return mco;
            }
        }

        return null;
    }

    /// <summary>
    /// Tries the greencloak telescopes first and falls back to the conqueror array only when the
    /// overload returns false.
    /// </summary>
    public void RemoveTelescope(int a_PlayerIndex)
    {
        if (!RemoveTelescope(a_PlayerIndex, m_GCAttackableTelescopes))
            RemoveTelescope(a_PlayerIndex, m_CQAttackableTelescopes);
    }
    #endregion

    public const float MULTIPLAYER_VICTORY_MULT = 10.0f;

    /// <summary>
    /// Level is capped at 40, and base XP is Base_XP_Per_Enemy × Base_XP_Level_Mult^(level − 1).
    /// That is multiplied by 10 times a medal factor and floored. For example, a base of 10 and
    /// multiplier 1.1 at level 3 gives 12; a silver win then gives floor(12 × 6.7) = 80.
    /// </summary>
    private int GetBaseExpRewardAmount(bool a_Victoly)
    {
        int playerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int level = Mathf.Min(playerLevel, 40);

        int baseXp = ((int)(ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer*((level > 1) ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_XP_Level_Mult").m_Float, level - 1) : 1)));
        float timeFactor = MULTIPLAYER_VICTORY_MULT;
        MpGoal goal = GoalClock.Instance.GetCurrentGoal();
        // Bronze pays 3.3× win or lose. Silver pays 6.7× on a win and 2.5× on a loss. Gold, or any
        // other goal type, pays 10× on a win and 1.67× on a loss.
        if (goal.m_GoalType == MpGoal.GoalType.BRONZE)
            timeFactor *= a_Victoly ? 0.33f : 0.33f;
        else if (goal.m_GoalType == MpGoal.GoalType.SILVER)
            timeFactor *= a_Victoly ? 0.67f : 0.25f;
        else
            timeFactor *= a_Victoly ? 1.0f : 0.167f;

        int expReward = (Mathf.FloorToInt(baseXp * timeFactor));
        return expReward;
    }

    public int GetCurrentWaveExpReward(bool a_Victoly)
    {
        int reward = GetBaseExpRewardAmount(a_Victoly);
        return reward;
    }

    /// <summary>
    /// Runs the base join handling, hides the waiting label, schedules revival after 40 s and lets
    /// the local player move with the mouse.
    /// </summary>
    public void PlayerJoinedMidGame()
    {
        base.PlayerJoinedMidGame();
        m_DeadZoneTimeLeftLabel.gameObject.SetActive(false);
        StartCoroutine(ReviveAfterWaitTime(40f));
        PlayerCombatant local = PlayerCombatant.m_Instance;
        local.m_CanMoveWithMouse = true;
    }

    /// <summary>
    /// Applies only while m_StartTime is still 0. It backdates the start so elapsed time matches
    /// the running match: with a_Time 500, a_StartTime 200 and _Delay 1, m_StartTime becomes now
    /// minus 301.
    /// </summary>
    public void SetCurrentMatchTime(float a_Time, float a_StartTime, float _Delay)
    {
        if (m_StartTime == 0f)
        {
            float delay = _Delay + (a_Time - a_StartTime);
            GoalClock.Instance.StartClockGameInProgress(a_Time, a_StartTime);
            m_StartTime = scrTimeKeeper.Instance.f_time - delay;
        }
    }

    public bool AllPlayersLoaded
    {
        get { return m_AllPlayersLoaded; }
    }

    /// <summary>
    /// Maps bronze, silver and gold to 1, 2 and 3 (0 otherwise). That index is rolled against a
    /// maximum of 4, converted to items, then processed.
    /// </summary>
    public DatabaseItem[] RewardsForCurrentGame(MpGoal.GoalType a_Medal)
    {
        int medalIndex = 0;
        switch (a_Medal)
        {
            case MpGoal.GoalType.BRONZE:
                medalIndex = 1;
                break;
            case MpGoal.GoalType.SILVER:
                medalIndex = 2;
                break;
            case MpGoal.GoalType.GOLD:
                medalIndex = 3;
                break;
        }
        return ProcessPossibleItems(GetRewardsAsItems(LogOutRewardTypes(medalIndex, 4)));
    }

    /// <summary>
    /// Rolls 2 to 4 rarities, since the int Random.Range excludes its upper bound. With a maximum
    /// of 4, index 0 or 1 allows neither unique nor legendary, and index 0 also cuts rare to 0.1.
    /// From index 2 the weights are 0.6, 0.25, 0.14 and 0.01, summing to 1.
    /// </summary>
    public adv_ItemStructs.Rarity[] LogOutRewardTypes(int a_CurrentWaveNum, int a_MaxNumWaves)
    {
		int numChoices = UnityEngine.Random.Range(2,5);
        adv_ItemStructs.Rarity[] loggedRewards = new adv_ItemStructs.Rarity[numChoices];
        bool uniqueLogged = false;

        for (int i = 0; i < loggedRewards.Length; ++i)
        {
            adv_ItemStructs.Rarity currentChoice = adv_ItemStructs.Rarity.COMMON;
            float weightUnique = 0.01f;
            if (a_CurrentWaveNum < a_MaxNumWaves / 2.0f)
                weightUnique = 0.0f;
            float weightLeg = 0.14f;
            if (a_CurrentWaveNum < a_MaxNumWaves / 3.0f)
                weightLeg = 0.0f;
            float weightRare = 0.25f;
            if (a_CurrentWaveNum < 1)
                weightRare = 0.1f;
            float weightCommon = 0.6f;
            float totalWeight = weightUnique + weightLeg + weightRare + weightCommon;
            float rng = UnityEngine.Random.Range(0.0f, totalWeight);

            if (rng < weightCommon)
            {
                currentChoice = adv_ItemStructs.Rarity.COMMON;
            }
            else if (rng < weightCommon + weightRare)
            {
                currentChoice = adv_ItemStructs.Rarity.RARE;
            }
            else if (rng < weightCommon + weightRare + weightLeg)
            {
                currentChoice = adv_ItemStructs.Rarity.LEGENDARY;
            }
            else
            {
                // At most one unique per roll; any further unique draw becomes common.
                if (!uniqueLogged)
                {
                    currentChoice = adv_ItemStructs.Rarity.UNIQUE;
                    uniqueLogged = true;
                }
                else
                {
                    currentChoice = adv_ItemStructs.Rarity.COMMON;
                }
            }
            loggedRewards[i] = currentChoice;
        }

        // Logs each rolled rarity with its position before the array is returned.
        for (int i = 0; i < loggedRewards.Length; ++i)
        {
            Debug.Log("Item reward (" + i + ") with rarity :: " + loggedRewards[i].ToString());
        }

        return loggedRewards;
    }
}
