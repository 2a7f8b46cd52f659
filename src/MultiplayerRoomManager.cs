/*
 * Runs a wave-based co-op multiplayer level. Shared match state lives in room custom properties:
 * wave index, section index, last sub-wave index and that sub-wave's server time. Only the host
 * advances that state, and other clients read it. The host picks the current and next enemy
 * species and wave compositions and publishes them through MultiplayerPhotonManager; clients
 * rebuild the per-tier sub-species lists from the tags. A wave cycle runs: players load, navigate
 * to their section start points, ready up or are auto-started, then the host spawns sub-waves
 * until the composition runs out and the inter-wave menu appears. A death sends the local player
 * to a dead zone with a timed revival; if every player is in the dead zone, the game ends.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public class MultiplayerRoomManager : MultiplayerRoomManager_Base
{
    #region Variables
    
    public const float EXP_MULT_PER_WAVE = 0.1f;
    /// <summary>
    /// Multiplies the level-scaled base EXP in GetBaseExpRewardAmount; for example, a base of 12
    /// becomes 120.
    /// </summary>
    public const float MULTIPLAYER_VICTORY_MULT = 10f;

    /// <summary>
    /// Threshold for the combatant power ramp in _GetCombatantMultiplierPowerForWave and for the
    /// reward rarity gates. With 8, legendaries unlock from wave index 3 (3 ≥ 8/3) and uniques from
    /// index 4 (4 ≥ 8/2).
    /// </summary>
    public int m_MaxNumWaves = 8;

    /// <summary>
    /// The inspector value only holds until SetCurrentAndNextWaveData overwrites it with the
    /// current composition's sub-wave count minus one.
    /// </summary>
    public int m_MaxSubWavesIndex = 12; //0 to 12 for 13 waves

    /// <summary>
    /// Assigned in Initialise to the database species list; the integers in m_EnemiesToSpawnId are
    /// indexes into it.
    /// </summary>
    private List<DatabaseMultiplayerEnemySpecies> m_EnemySpeciesToSpawn;

    /// <summary>
    /// Seconds that non-boss enemies wait before spawning when their sub-wave also contains a boss
    /// (see SpawnSingleEnemy).
    /// </summary>
    private float m_EnemySpawnDelay = 10f;

    /// <summary>
    /// Stamped from scrTimeKeeper time in CheckToBeginNewWave when a wave actually begins.
    /// </summary>
    protected float m_WaveStartTime;

    public float WaveStartTime { get { return m_WaveStartTime; } }

    /// <summary>
    /// Inter-wave countdown, in seconds, used when nobody has clicked ready yet; when it ends, the
    /// host force-starts the next wave.
    /// </summary>
    public float m_MaxTimeBetweenWaves = 30;
    /// <summary>
    /// Shorter countdown used once at least one player has clicked ready.
    /// </summary>
    public float m_TimeToWaitAfterOneReady = 10;

    /// <summary>
    /// Pool of species indexes not yet used in this cycle. RemoveIndex refills it when it empties,
    /// and SetEnemiesToSpawnId replaces it wholesale.
    /// </summary>
    private List<int> m_EnemiesToSpawnId = new List<int>();

    /// <summary>
    /// Seconds of continuous internet loss. Update resets it to 0 as soon as a connection is seen
    /// again.
    /// </summary>
    public float m_TimeDisconnected = 0;

    #region Expiring Banner variables

    /// <summary>
    /// Seconds between the loading-progress polls in Update. The polls only run while someone is
    /// still loading.
    /// </summary>
    public const float TIME_BETWEEN_LOADING_CHECKS = 2.00f;

    public UILabel m_WaitingForPlayersLabel;
    /// <summary>
    /// One spawn point array per section, indexed by CurrentSectionNum clamped to the last entry.
    /// </summary>
    public SpawnPointArray[] m_SpawnPoints;
    /// <summary>
    /// Per-section destinations; each holds one point per player slot, chosen by photon player
    /// index modulo 4.
    /// </summary>
    public SectionPlayerPoints[] m_SectionPlayerStartPoints;

    /// <summary>
    /// Only the array length is read here, as the ping-pong range for picking the next section.
    /// </summary>
    public GameObject[] m_SectionStartPoints;
    /// <summary>
    /// Initialise turns off every field but index 0. A section move turns all of them off, and the
    /// current section's field comes back on once everyone is in position.
    /// </summary>
    public GameObject[] m_SectionForceFields;
    public GameObject[] m_BlockingGates;

    /// <summary>
    /// Bells and archers are switched on only when their m_Section equals CurrentSectionNum (see
    /// ArchersActivation).
    /// </summary>
    public BellToActivate[] m_Bells;
    public ArcherToActivate[] m_Archers;

    /// <summary>
    /// Per-section Z bounds returned by GetSectionMinimumZTransform and
    /// GetSectionMaximumZTransform.
    /// </summary>
    public Transform[] m_SectionMinimumZRestriction;
    public Transform[] m_SectionMaximumZRestriction;
    public Transform m_DeadZoneMaximumZRestriction;


    /// <summary>
    /// Banner root faded in and out by ShowBanner. SpawnNextSubWave checks whether it is active
    /// before requesting another new-wave banner.
    /// </summary>
    public GameObject m_WaveStartParent;

    /// <summary>
    /// Alpha change per second during banner fades; at 1.5, each fade takes about two thirds of a
    /// second.
    /// </summary>
    public float m_WaveStartBannerFadeSpeed = 1.5f;
    public UILabel m_WaveStartLabel;
    public UILabel m_WaveNumberLabel;
    public MultiplayerGameOverScreen m_GameOverScreen;

    public int m_CurrentPlayerToWatch;

    /// <summary>
    /// False from MovePlayerToNextSection until PlayerFinishedMoving. While false, Update runs the
    /// forced-teleport countdown.
    /// </summary>
    private bool m_HasSuccessfullyMovedToNextSection = true;
    /// <summary>
    /// Seconds before the forced teleport; reset to 20 after each teleport, so a stuck player is
    /// moved again every 20 seconds.
    /// </summary>
    public float m_MoveToNextCountdownTimer = 20.0f;


    #endregion

    /// <summary>
    /// True between waves and during section moves. It blocks host sub-wave spawning in Update,
    /// stops dead-zone relocation and timed revival, and lets AutoStartIfStillWaiting know whether
    /// a wave already began.
    /// </summary>
    public bool m_IsWaiting;

    /// <summary>
    /// -1 until NetworkAllPlayersInPosition stores the countdown length it shows.
    /// </summary>
    protected float m_CountdownTimeLeft = -1.0f;

    public const float TIME_BETWEEN_INVITES_CHECK = 15f;

    /// <summary>
    /// Set by the host's forced start so CheckToBeginNewWave skips the all-ready requirement;
    /// cleared when the wave begins.
    /// </summary>
    private bool m_AutomaticReadyOverride;

    public MultiplayerWinMenu m_InterWaveMenu;

    protected float m_TimeRemainingTillNextSubWave;

    private float m_FadeInOutSpeed = 1.8f;

    public bool m_FinishedLoadingEnemies;

    /// <summary>
    /// Cached in OnEnable. Update waits for its m_FinishedSpawningPools before the host spawns
    /// anything.
    /// </summary>
    protected MultiplayerSpawnManager m_SpawnManager;

    /// <summary>
    /// Current and next species and compositions. After a wave ends, the host publishes the old
    /// "next" pair as the new current pair.
    /// </summary>
    public DatabaseMultiplayerEnemySpecies m_CurrentDBEnemySpecies;
    
    public DatabaseMultiplayerEnemySpecies m_NextDBEnemySpecies;
    public DatabaseMultiplayerWaveComposition m_CurrentDBWaveComposition;
    public DatabaseMultiplayerWaveComposition m_NextDBWaveComposition;
    /// <summary>
    /// Six tier lists of sub-species built by SetUpSpawnWaveSpeciesData. Entry 0 of the boss list
    /// names the wave in banners, analytics and game-over submission.
    /// </summary>
    protected SpawnWaveSpeciesData m_CurrentSpawnWaveSpeciesData;

    /// <summary>
    /// Debug text refreshed in Update every 51 frames from the local player's "playerState"
    /// property.
    /// </summary>
    public string myState;

    protected int m_FramesLeftTillTempDebug;

    /// <summary>
    /// Recomputed in MultiplayerDeathSequence; true only if every entry in Players is in the dead
    /// zone.
    /// </summary>
    protected bool m_AllDead;
    /// <summary>
    /// scrTimeKeeper time at which the timed revival fires. Update shows the remaining whole
    /// seconds.
    /// </summary>
    private float m_DeadZoneEndTime;

    public MultiCameraObject[] m_AttackableTelescopes;

    #endregion

    #region Properties

    /// <summary>
    /// Zero-based wave index shared through room property "cwN"; the UI shows it plus one. Reads 0
    /// when there is no room or the value is missing or not an int, and the setter does nothing
    /// outside a room.
    /// </summary>
    public int CurrentWaveNum
    {
        get
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.customProperties.ContainsKey("cwN") &&
                PhotonNetwork.room.customProperties["cwN"] is int)
            {
                return (int) PhotonNetwork.room.customProperties["cwN"];
            }

            return 0;
        }
        set
        {
            if (PhotonNetwork.room == null)
                return;
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht["cwN"] = value;
            PhotonNetwork.room.SetCustomProperties(ht);
        }
    }

    /// <summary>
    /// Section index shared through room property "csN", with the same fallbacks as CurrentWaveNum.
    /// Only the host writes it, in NetworkFinishWave.
    /// </summary>
    public int CurrentSectionNum
    {
        get
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.customProperties.ContainsKey("csN") &&
                PhotonNetwork.room.customProperties["csN"] is int)
            {
                return (int) PhotonNetwork.room.customProperties["csN"];
            }

            return 0;
        }
        set
        {
            if (PhotonNetwork.room == null)
                return;
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht["csN"] = value;
            PhotonNetwork.room.SetCustomProperties(ht);
        }
    }

    public SpawnWaveSpeciesData CurrentSpawnWaveSpeciesData
    {
        get { return m_CurrentSpawnWaveSpeciesData; }
    }

    /// <summary>
    /// Name of the first boss sub-species of the current wave, or an empty string if the species
    /// data or boss list is missing or empty.
    /// </summary>
    public string GetCurrentWaveName
    {
        get
        {
            if (m_CurrentSpawnWaveSpeciesData != null &&
                        m_CurrentSpawnWaveSpeciesData.m_BossSpecies != null &&
                        m_CurrentSpawnWaveSpeciesData.m_BossSpecies.Count > 0 &&
                        m_CurrentSpawnWaveSpeciesData.m_BossSpecies[0] != null)
            {
                return m_CurrentSpawnWaveSpeciesData.m_BossSpecies[0].m_SubSpeciesName;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Global access to the instance, found in the scene on first use
    /// </summary>
    public static MultiplayerRoomManager Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType(typeof(MultiplayerRoomManager)) as MultiplayerRoomManager;
            return m_Instance as MultiplayerRoomManager;
        }
    }

    /// <summary>
    /// PhotonNetwork.time, in seconds, when the host last spawned a sub-wave, shared as "swT".
    /// Defaults to 0.0.
    /// </summary>
    public double ServerTimeOfLastSubWaveSpawned
    {
        get
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.customProperties.ContainsKey("swT") &&
                PhotonNetwork.room.customProperties["swT"] is double)
            {
                return (double) PhotonNetwork.room.customProperties["swT"];
            }

            return 0.0;
        }
        set
        {
            if (PhotonNetwork.room == null)
                return;
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht["swT"] = value;
            PhotonNetwork.room.SetCustomProperties(ht);
        }
    }

    /// <summary>
    /// Index of the last spawned sub-wave in the current composition, shared as "swI". -1 (also the
    /// default) means none has been spawned this wave, which makes Update spawn the first one.
    /// </summary>
    public int LastSubWaveIndexSpawned
    {
        get
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.customProperties.ContainsKey("swI") &&
                PhotonNetwork.room.customProperties["swI"] is int)
            {
                return (int) PhotonNetwork.room.customProperties["swI"];
            }

            return -1;
        }
        set
        {
            if (PhotonNetwork.room == null)
                return;
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht["swI"] = value;
            PhotonNetwork.room.SetCustomProperties(ht);
        }
    }

    /// <summary>
    /// The sub-wave at LastSubWaveIndexSpawned. Returns null when there is no composition or the
    /// index is not below the sub-wave count, which SpawnNextSubWave treats as the end of the wave.
    /// </summary>
    public DatabaseMultiplayerWaveComposition.SubWaveSpawnCount CurrentSubWave
    {
        get
        {
            if (m_CurrentDBWaveComposition != null &&
                m_CurrentDBWaveComposition.GetNumSubWaves() > LastSubWaveIndexSpawned)
            {
                return m_CurrentDBWaveComposition.GetSubWave(LastSubWaveIndexSpawned);
            }

            return null;
        }
    }

    /// <summary>
    /// Same lookup one index ahead; null once the last sub-wave has been reached.
    /// </summary>
    public DatabaseMultiplayerWaveComposition.SubWaveSpawnCount NextSubWave
    {
        get
        {
            if (m_CurrentDBWaveComposition != null &&
                m_CurrentDBWaveComposition.GetNumSubWaves() > LastSubWaveIndexSpawned + 1)
            {
                return m_CurrentDBWaveComposition.GetSubWave(LastSubWaveIndexSpawned + 1);
            }

            return null;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised at the end of Initialise, after the wave data and room/player properties have been
    /// set up.
    /// </summary>
    public event Action OnInitialised;

    private void OnInitialisedEvent()
    {
        if (OnInitialised != null)
        {
            OnInitialised();
        }
    }

    public event Action<string> OnSubWaveSpawned;

    private void OnSubWaveSpawnedEvent(string a_Something)
    {
        if (OnSubWaveSpawned != null)
        {
            OnSubWaveSpawned(a_Something);
        }
    }

    public event Action<int, string, string> OnWaveStarted;

    private void OnWaveStartedEvent(int a_WaveNum, string a_DBSubSpeciesData, string a_DBCompositionData)
    {
        if (OnWaveStarted != null)
        {
            OnWaveStarted(a_WaveNum, a_DBSubSpeciesData, a_DBCompositionData);
        }
    }

    /// <summary>
    /// Raised from WaveComplete with the index of the wave that just finished, before the host
    /// increments it.
    /// </summary>
    public event Action<int> OnWaveEnded;

    private void OnWaveEndedEvent(int a_WaveNum)
    {
        if (OnWaveEnded != null)
        {
            OnWaveEnded(a_WaveNum);
        }
    }
    
    /// <summary>
    /// Raised last in NetworkGameOver, after the game-over screen is initialised and the player
    /// frozen.
    /// </summary>
    public event Action OnMultiplayerGameOver;

    private void OnMultiplayerGameOverEvent()
    {
        if (OnMultiplayerGameOver != null)
        {
            OnMultiplayerGameOver();
        }
    }

    #endregion

    #region Start/End/Helper Functions

    /// <summary>
    /// Returns null when the array is missing or the section index is out of range, so callers must
    /// handle null.
    /// </summary>
    public UnityEngine.Transform GetSectionMinimumZTransform(int a_Section)
    {
        if (m_SectionMinimumZRestriction != null && a_Section >= 0 && a_Section < m_SectionMinimumZRestriction.Length)
        {
            return m_SectionMinimumZRestriction[a_Section];
        }
        return null;
    }
    public UnityEngine.Transform GetSectionMaximumZTransform(int a_Section)
    {
        if (m_SectionMaximumZRestriction != null && a_Section >= 0 && a_Section < m_SectionMaximumZRestriction.Length)
        {
            return m_SectionMaximumZRestriction[a_Section];
        }
        return null;
    }

    /// <summary>
    /// Initialise runs first, so the room properties and wave data are set up before any handler
    /// can fire. The first OnAllPlayersPreparedForNextWave means everyone has loaded;
    /// AllPlayersLoadedGame removes itself, so later occurrences reach
    /// OnAllPlayersPreparedForNextWave instead.
    /// </summary>
    private void OnEnable()
    {
        Initialise();
        m_SpawnManager = MultiplayerSpawnManager.instance;
        PlayerCombatant.MultiplayerPlayerDeath += OnPlayerDeath;
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave += AllPlayersLoadedGame;

        //update my state to multiplayer

        if (!CorePersistent.Instance.IsGuestAccount)
        {
            // Guest accounts record the multiplayer status through the local save manager instead
            // of the server manager.
            JALVIBEXServerManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MULTIPLAYER, null);
        }
        else
        {
            JALVIBEXLocalSaveManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.MULTIPLAYER, null);
        }

        PaperDollMaker.OnMerged += OnPlayerMerged;

        // Delays the first sent-invitation check by a full interval.
        m_TimeTillNextCheck = TIME_BETWEEN_INVITES_CHECK;
        MultiplayerInvitesManager.OnInvitationWasAccepted += OnInvitationWasAccepted;
        MultiplayerInvitesManager.OnInvitationWasDeclined += OnInvitationWasDeclined;
        MultiplayerInvitesManager.OnInvitationTimedOut += OnInvitationTimedOut;
    }

    /// <summary>
    /// Removes the handlers added in OnEnable. The wave-flow handlers on MultiplayerPhotonManager
    /// are removed in OnDestroy instead.
    /// </summary>
    private void OnDisable()
    {
        PlayerCombatant.MultiplayerPlayerDeath -= OnPlayerDeath;
        PaperDollMaker.OnMerged -= OnPlayerMerged;
        MultiplayerInvitesManager.OnInvitationWasAccepted -= OnInvitationWasAccepted;
        MultiplayerInvitesManager.OnInvitationWasDeclined -= OnInvitationWasDeclined;
        MultiplayerInvitesManager.OnInvitationTimedOut -= OnInvitationTimedOut;
    }

    /// <summary>
    /// Left empty so the base class does not snap players to a start position; here, players are
    /// placed by navigating to section start points.
    /// </summary>
    protected override void SetPlayerPositionToStart()
    {
        //Dont set position to start for this level
    }

    /// <summary>
    /// Detaches every instance handler from MultiplayerPhotonManager's static events so a destroyed
    /// manager is not called. Removing a handler that was never added has no effect in C#.
    /// </summary>
    void OnDestroy()
    {
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave -= AllPlayersLoadedGame;
        MultiplayerPhotonManager.OnAllPlayersInPosition -= OnAllPlayersInPosition;
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave -= OnAllPlayersPreparedForNextWave;
        MultiplayerPhotonManager.OnPlayerClickedReadyForNextWave -= OnPlayerClickedReadyForNextWave;
        MultiplayerPhotonManager.OnAllPlayersInPosition -= OnAllPlayersInPosition;
        MultiplayerPhotonManager.OnAllPlayersClickedReadyForNextWave -= OnAllPlayersClickedReady;
    }


    /// <summary>
    /// Runs several independent per-frame duties: a connection watchdog, host sub-wave scheduling,
    /// invitation and server-time polling, a loading fallback, the debug state string, a
    /// stuck-navigation fallback and the dead-zone countdown label.
    /// </summary>
    private void Update()
    {
        if (!InternetConnection.HasInternet())
        {
            m_TimeDisconnected += Time.deltaTime;
            // After more than 25 seconds without internet, while still connected, the client
            // leaves the room and disconnects.
            if (m_TimeDisconnected > 25 && PhotonNetwork.connected)
            {
                PhotonNetwork.LeaveRoom();
                PhotonNetwork.Disconnect();
            }
        }
        else
        {
            m_TimeDisconnected = 0;
        }

        // Only the host schedules sub-waves, and only during a started, unfinished wave whose
        // enemy pools are ready.
        if (MultiplayerPhotonManager.IsHost && !m_GameOver && m_Started && !m_IsWaiting && m_SpawnManager.m_FinishedSpawningPools)
        {
            // An index of -1 marks a fresh wave, so the first sub-wave spawns immediately.
            if (LastSubWaveIndexSpawned < 0)
            {
                SpawnNextSubWave(); //Always spawn the first wave
            }
            else
            {
                if (CurrentSubWave == null)
                {
                    Debug.LogError("Current sub wave is null! Shouldn't reach this point! Should be setting up next wave now...");
                }
                else
                {
                    // The next sub-wave is due once the current one's wait has elapsed on the
                    // shared server clock. Clearing every enemy earlier also triggers it. For
                    // example, with a spawn at server time 100 and a 20-second wait: it spawns at
                    // 120, or at 110 if the enemy count hits zero then. Flagged sub-waves also
                    // require zero enemies after the wait.
                    if (PhotonNetwork.time >= ServerTimeOfLastSubWaveSpawned + CurrentSubWave.TimeToWaitAfterSpawning)
                    {
                        if (CurrentSubWave.m_WaitTillEnemiesKilledAfterSpawning)
                        {
                            if (EnemyManager.m_ActiveEnemiesCount == 0)
                            {
                                SpawnNextSubWave();
                            }
                        }
                        else
                        {
                            SpawnNextSubWave();
                        }
                    }
                    else if(EnemyManager.m_ActiveEnemiesCount == 0)
                    {
                        SpawnNextSubWave();
                    }
                }
            }
        }

        CheckNumFreeSlots();
        // Every TIME_BETWEEN_INVITES_CHECK seconds, rechecks sent invitations and requests the
        // server time, through the local save manager for guests.
        if (m_TimeTillNextCheck <= 0f)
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

        // Loading checks run every two seconds, and only while the game isn't fully loaded or
        // someone is loading mid-game.
        if (m_TimeTillNextLoadingCheck <= 0f)
        {
            if (!m_AllPlayersLoaded || m_PlayersLoadingMidGame > 0)
            {
                m_TimeTillNextLoadingCheck = TIME_BETWEEN_LOADING_CHECKS;

                //Update the health bar display to shows that these player(s) are waiting to load in
                //some sliders colours are disabled by the "waiting to load" function.
                bool l_FoundLoadingPlayers = false;
                foreach (MultiplayerPlayerHealth l_Health in m_PlayerHealthBars)
                {
                    // Health bars of players not yet spawned that show "LOADING" become progress
                    // bars fed from the "loadProgress" player property. The fill is 0 when that
                    // property is missing.
                    if (l_Health.m_PhotonPlayer != null && l_Health.m_Player == null && l_Health.m_DefeatedLabel.text == "LOADING" &&
                        l_Health.m_DefeatedLabel.gameObject.activeInHierarchy)
                    {
                        l_Health.m_SliderColours.enabled = false;
                        if (!l_Health.m_PhotonPlayer.customProperties.ContainsKey("loadProgress"))
                    {
                        l_Health.m_PlayerHealthBar.sliderValue = 0.0f;
                    }
                    else
                    {
                        l_Health.m_SliderColours.sprite.color = new Color(0f, 0.8f, 1f, 1f);
                        l_Health.m_PlayerHealthBar.sliderValue = (float) l_Health.m_PhotonPlayer.customProperties["loadProgress"];
                    }
                }
                }
                
                // Counts non-null room players and looks for any reported progress below 1. A
                // player without a "loadProgress" entry is counted but not treated as loading.
                int l_PlayerCount = 0;

                foreach (PhotonPlayer l_Player in PhotonNetwork.playerList)
                {
                    if (l_Player != null)
                    {
                        l_PlayerCount++;
                        if (l_Player.customProperties.ContainsKey("loadProgress"))
                        {
                            float l_Progress = (float) l_Player.customProperties["loadProgress"];
                            if (l_Progress < 1.0f)
                            {
                                l_FoundLoadingPlayers = true;
                            }
                        }
                    }
                }
                
                bool l_HostMightHaveSetRoomProperties = false;
                // A room flag of "f" means the host may already have marked the room not ready, so
                // the fallback below may run even before the game has started.
                if (PhotonNetwork.room.customProperties.ContainsKey("rReady") && PhotonNetwork.room.customProperties["rReady"].ToString() == "f")
                {
                    l_HostMightHaveSetRoomProperties = true;
                }

                // Fallback when nobody is loading and the room player count matches Players.Count.
                // It marks everyone loaded, sets the room ready flag, and starts the game if it
                // has neither started nor begun waiting.
                if (!l_FoundLoadingPlayers &&
                    l_PlayerCount == Players.Count)
                {
                    if (m_Started || l_HostMightHaveSetRoomProperties)
                    {
                        //Since the OnDisconnect event won't fire (since we'd be 
                        //Loading the next scene, mark ourselves as "all players loaded"
                        //Do the actual work that the base class would do
                        Debug.Log("Apparently the OnDisconnected event didn't fire because I was loading the scene. So set m_AllPlayersLoaded to true manually!");
                        m_AllPlayersLoaded = true;
                        ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
                        ht["rReady"] = "t";
                        PhotonNetwork.room.SetCustomProperties(ht);

                        if (!m_Started && !m_IsWaiting)
                        {
                            //Start Level if appropriate
                            StartMultiplayerGame();
                        }
                    }
                }
            }
        }
        else
        {
            if (!m_AllPlayersLoaded || m_PlayersLoadingMidGame > 0)
            {
                // The poll timer only counts down while loading is still expected, so polling
                // resumes promptly if a mid-game loader appears.
                m_TimeTillNextLoadingCheck -= scrTimeKeeper.Instance.f_deltaTime;
            }
        }

        if (m_FramesLeftTillTempDebug == 0)
        {
            // Refreshes myState, then counts back down from 50, so the update happens once every
            // 51 frames.
            m_FramesLeftTillTempDebug = 50;
            if (PhotonNetwork.player.customProperties.ContainsKey("playerState"))
            {
                myState = "My current state is = " + PhotonNetwork.player.customProperties["playerState"];
            }
            else
            {
                myState = "I currently have no state!";
            }
        }
        else
        {
            m_FramesLeftTillTempDebug--;
        }

        //Making sure nobody gets Soft Locked By a 'Bad Nav char effect'
        if (!m_HasSuccessfullyMovedToNextSection)
        {
            // After 20 seconds without a successful move, the local player is teleported.
            // Subtracting (0,0,-2) places them 2 units further along +Z than the stored target: a
            // target at z = 10 lands at z = 12.
            if (m_MoveToNextCountdownTimer > 0.0f)
            {
                m_MoveToNextCountdownTimer -= scrTimeKeeper.Instance.f_deltaTime;
            }
            if (m_MoveToNextCountdownTimer <= 0)
            {
                //Force teleport player to the next Section
                Debug.LogWarning("Force teleporting player to next section!!",gameObject);
                PlayerCombatant.m_Instance.m_Transform.position = PlayerCombatant.m_Instance.m_CurrTargetPos - new Vector3(0.0f,0.0f,-2.0f);

                m_MoveToNextCountdownTimer = 20.0f;
            }
        }
        // Shows whole seconds left until revival, rounded up. With an end time of 130.2 and a
        // current time of 100.5, the label reads "30 seconds left until Revival."
        if (m_Started && !m_GameOver && PlayerCombatant.m_Instance != null && PlayerCombatant.m_Instance.m_InDeadZone)
        {
            m_WaitingForPlayersLabel.text =
                Mathf.CeilToInt(m_DeadZoneEndTime - scrTimeKeeper.Instance.f_time) + " seconds left until Revival.";
        }
    }

    /// <summary>
    /// Called when a player's paper doll finishes building; starts the selfie capture.
    /// </summary>
    public void OnPlayerMerged(PlayerCombatant a_Player)
    {
        StartCoroutine(DelayedSelfie(a_Player));
    }

    /// <summary>
    /// A remote player merged after the game started goes to the dead zone first. The player is
    /// then posed idle with animation frozen for a screenshot, which becomes m_Selfie and the icon
    /// on a remote player's health bar. Animation is unfrozen afterwards, and if the game is
    /// already over, the game-over screen is initialised again.
    /// </summary>
    IEnumerator DelayedSelfie(PlayerCombatant a_Player)
    {
        if (m_Started && a_Player != PlayerCombatant.m_Instance)
        {
            SetToDeadZone(a_Player);
        }

        yield return new WaitForSeconds(0.5f);
        a_Player.m_AnimManager.ForcePlayIdleAnimation(); //set the combatant to Idle anim. (so we see an idle animation in the selfie)
        a_Player.m_AnimManager.m_DontAnimate = true;

        yield return new WaitForSeconds(0.5f);
        
        Texture tex = a_Player.m_MultiplayerController.m_ScreenshotTaker.TakeScreenshot(null);
        a_Player.m_Selfie = tex;

        if (a_Player != PlayerCombatant.m_Instance)
        {
            foreach (MultiplayerPlayerHealth hp in m_PlayerHealthBars)
            {
                if (hp.m_Player == a_Player)
                {
                    hp.m_PlayerIcon.gameObject.SetActive(true);
                    hp.m_PlayerIcon.mainTexture = tex; // Do this here because there's not a good common place for it
                }
            }
        }
        a_Player.m_AnimManager.m_DontAnimate = false; //selfie taken, set dont animate back to false

        if (m_GameOver)
        {
            m_GameOverScreen.InitialiseGameOverScreen(CurrentWaveNum);
        }
    }

    #endregion

    /// <summary>
    /// Power grows by one per wave index until m_MaxNumWaves, then by three per wave. With a max of
    /// 8: wave 5 gives 5, wave 8 gives 8 + (0+1)×2 = 10, and wave 10 gives 10 + 3×2 = 16.
    /// </summary>
    public float GetCombatantMultiplierPowerForCurrentWave()
    {
        return _GetCombatantMultiplierPowerForWave(CurrentWaveNum, m_MaxNumWaves);
    }

    private float _GetCombatantMultiplierPowerForWave(int a_CurrentWave, int a_MaxNumWaves)
    {
        float returnValue = (float)a_CurrentWave;
        if (a_CurrentWave >= a_MaxNumWaves)
        {
            int waveOverNormalMax = a_CurrentWave - a_MaxNumWaves;
            waveOverNormalMax++;
            returnValue += waveOverNormalMax * 2.0f;
        }
        return returnValue;
    }

    /// <summary>
    /// Stores the given list object itself, not a copy, as the new species pool used by RemoveIndex
    /// and WaveComplete.
    /// </summary>
    public void SetEnemiesToSpawnId(List<int> a_EnemiesToSpawnId)
    {
        m_EnemiesToSpawnId = a_EnemiesToSpawnId;
    }

    /// <summary>
    /// Linear search returning the first species whose wave tag equals the argument, or null when
    /// none matches.
    /// </summary>
    DatabaseMultiplayerEnemySpecies GetMultiplayerEnemySpeciesFromTag(string a_Tag)
    {
        for (int i = 0; i < DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerEnemySpecies.Count; ++i)
        {
            if (DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerEnemySpecies[i].GetEnemyWaveTag() == a_Tag)
            {
                return DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerEnemySpecies[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search returning the first composition whose wave tag equals the argument, or null
    /// when none matches.
    /// </summary>
    DatabaseMultiplayerWaveComposition GetWaveCompositionFromTag(string a_Tag)
    {
        for (int i = 0; i < DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerWaveCompositions.Count; ++i)
        {
            if (DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerWaveCompositions[i].GetMultiplayerWaveTag() == a_Tag)
            {
                return DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerWaveCompositions[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Produces one entry per name, in the same order and with duplicates kept, using the
    /// database's fully populated lookup.
    /// </summary>
    List<DatabaseEnemySubSpecies> GetDBSubSpecies(List<string> subSpeciesNames)
    {
        List<DatabaseEnemySubSpecies> returnValue = new List<DatabaseEnemySubSpecies>();
        foreach (string name in subSpeciesNames)
        {
            DatabaseEnemySubSpecies subSpecies = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpeciesFullyPopulated(name);
            returnValue.Add(subSpecies);
        }
        return returnValue;
    }

    /// <summary>
    /// Picks uniformly among compositions authored for this wave number. If no composition has that
    /// number, the first composition in the database is used.
    /// </summary>
    DatabaseMultiplayerWaveComposition GetRandomComposition(int a_WaveNumber)
    {
        List<DatabaseMultiplayerWaveComposition> compositions = new List<DatabaseMultiplayerWaveComposition>();
        foreach (DatabaseMultiplayerWaveComposition composition in DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerWaveCompositions)
        {
            if (composition.GetWaveNumber() == a_WaveNumber)
            {
                compositions.Add(composition);
            }
        }
        if (compositions.Count > 0)
        {
            int index = Random.Range(0, compositions.Count);
            return compositions[index];
        }

        // If we didn't find a composition, return the first one
        return DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerWaveCompositions[0];
    }

    /// <summary>
    /// Must run after m_CurrentDBEnemySpecies is set. SpawnSingleEnemy draws from these tier lists,
    /// so they change only when the current species changes.
    /// </summary>
    void SetUpSpawnWaveSpeciesData()
    {  

        m_CurrentSpawnWaveSpeciesData = new SpawnWaveSpeciesData();

        m_CurrentSpawnWaveSpeciesData.m_GreenSpecies = GetDBSubSpecies(m_CurrentDBEnemySpecies.GetGreenEnemySubSpecies());
        m_CurrentSpawnWaveSpeciesData.m_WhiteSpecies = GetDBSubSpecies(m_CurrentDBEnemySpecies.GetWhiteEnemySubSpecies());
        m_CurrentSpawnWaveSpeciesData.m_YellowSpecies = GetDBSubSpecies(m_CurrentDBEnemySpecies.GetYellowEnemySubSpecies());
        m_CurrentSpawnWaveSpeciesData.m_OrangeSpecies = GetDBSubSpecies(m_CurrentDBEnemySpecies.GetOrangeEnemySubSpecies());
        m_CurrentSpawnWaveSpeciesData.m_RedSpecies = GetDBSubSpecies(m_CurrentDBEnemySpecies.GetRedEnemySubSpecies());
        m_CurrentSpawnWaveSpeciesData.m_BossSpecies = GetDBSubSpecies(m_CurrentDBEnemySpecies.GetBossEnemySubSpecies());
    }

    /// <summary>
    /// Tag-based overload used when the wave data comes from the network. Tags that match nothing
    /// resolve to null before being passed on.
    /// </summary>
    public void SetCurrentAndNextWaveData(string a_CurrWaveTag, string a_NextWaveTag, string a_CurrCompTag, string a_NextCompTag)
    {
        Debug.LogWarning("Set current and next wave data. Curr Tag = [" + a_CurrWaveTag + "], next Tag [" + a_NextWaveTag + "], currCompTag = [" + a_CurrCompTag + "], nextCompTag = [" + a_NextCompTag + "].");

        //Take our random wave composition and the new Boss
        DatabaseMultiplayerEnemySpecies currspecies = GetMultiplayerEnemySpeciesFromTag(a_CurrWaveTag);
        DatabaseMultiplayerEnemySpecies nextspecies = GetMultiplayerEnemySpeciesFromTag(a_NextWaveTag);
        DatabaseMultiplayerWaveComposition currcomposition = GetWaveCompositionFromTag(a_CurrCompTag);
        DatabaseMultiplayerWaveComposition nextcomposition = GetWaveCompositionFromTag(a_NextCompTag);
        SetCurrentAndNextWaveData(currspecies, nextspecies, currcomposition, nextcomposition);
    }

    /// <summary>
    /// The current composition must be non-null, because the sub-wave bound is taken from it. A
    /// composition with 5 sub-waves gives m_MaxSubWavesIndex = 4.
    /// </summary>
    public void SetCurrentAndNextWaveData(DatabaseMultiplayerEnemySpecies a_CurrentSpecies, DatabaseMultiplayerEnemySpecies a_NextSpecies, DatabaseMultiplayerWaveComposition a_CurrentComposition, DatabaseMultiplayerWaveComposition a_NextComposition)
    {
       
        m_CurrentDBEnemySpecies = a_CurrentSpecies;
        m_NextDBEnemySpecies = a_NextSpecies;
        m_CurrentDBWaveComposition = a_CurrentComposition;
        m_NextDBWaveComposition = a_NextComposition;
        m_MaxSubWavesIndex = m_CurrentDBWaveComposition.GetNumSubWaves() - 1;
        SetUpSpawnWaveSpeciesData();
    }

    /// <summary>
    /// Maps the archetype to a tier list and picks a random member; the integer Random.Range
    /// excludes its upper bound, so every member is eligible. Any archetype other than the five
    /// named tiers is handled as a boss and triggers the boss banner.
    /// </summary>
    public void SpawnSingleEnemy(SpawnArchetype a_Archetype)
    {
        DatabaseEnemySubSpecies subSpecies;
        if(a_Archetype == SpawnArchetype.VERY_EASY)
        {
            var green = m_CurrentSpawnWaveSpeciesData.m_GreenSpecies;
            subSpecies = green[Random.Range(0, green.Count)];
        }
        else if(a_Archetype == SpawnArchetype.EASY)
        {
            var white = m_CurrentSpawnWaveSpeciesData.m_WhiteSpecies;
            subSpecies = white[Random.Range(0, white.Count)];
        }
        else if(a_Archetype == SpawnArchetype.NORMAL)
        {
            var yellow = m_CurrentSpawnWaveSpeciesData.m_YellowSpecies;
            subSpecies = yellow[Random.Range(0, yellow.Count)];
        }
        else if(a_Archetype == SpawnArchetype.HARD)
        {
            var orange = m_CurrentSpawnWaveSpeciesData.m_OrangeSpecies;
            subSpecies = orange[Random.Range(0, orange.Count)];
        }
        else if(a_Archetype == SpawnArchetype.VERY_HARD)
        {
            var red = m_CurrentSpawnWaveSpeciesData.m_RedSpecies;
            subSpecies = red[Random.Range(0, red.Count)];
        }
        else
        {
            var bosses = m_CurrentSpawnWaveSpeciesData.m_BossSpecies;
            subSpecies = bosses[Random.Range(0, bosses.Count)];
            ShowBossIncomingBanner(subSpecies.m_SubSpeciesName);
        }

        // Clamps the section to the spawn arrays that exist: with 3 arrays, section 5 uses index
        // 2.
        SpawnPointArray spawnPointArray = m_SpawnPoints[Mathf.Min(CurrentSectionNum,m_SpawnPoints.Length-1)];
        SpawnPoint spawnPoint = spawnPointArray.m_SpawnPoints[Random.Range(0, spawnPointArray.Length)];

        // Reads CurrentSubWave, so it must be called while LastSubWaveIndexSpawned points at a
        // valid sub-wave, as SpawnNextSubWave does. Non-bosses in a boss sub-wave are held back by
        // m_EnemySpawnDelay.
        if (CurrentSubWave.m_NumBossSpawns > 0 && a_Archetype != SpawnArchetype.BOSS)
        {
            StartCoroutine(SpawnEnemyDelayed(subSpecies, a_Archetype, spawnPoint, m_EnemySpawnDelay));
        }
        else
        {
            m_SpawnManager.SpawnEnemy(subSpecies, a_Archetype, spawnPoint);
        }
    }

    /// <summary>
    /// Waits the given seconds, then spawns with the sub-species, archetype and point captured when
    /// the coroutine started.
    /// </summary>
    IEnumerator SpawnEnemyDelayed(DatabaseEnemySubSpecies a_SubSpecies, SpawnArchetype a_Archetype, SpawnPoint a_SpawnPoint, float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        m_SpawnManager.SpawnEnemy(a_SubSpecies, a_Archetype, a_SpawnPoint);
    }

    /// <summary>
    /// Base revive and heal, then dead-zone flags on every player and pet are cleared, death
    /// animations stopped and the local player unfrozen. NetworkFinishWave freezes again right
    /// after calling this.
    /// </summary>
    void ReviveAndHealPlayer()
    {
        base.ReviveAndHealPlayer();
        
        //Set each player in the dead zone as not in the dead zone.
        foreach (PlayerCombatant player in Players)
        {
            if (player != null)
            {
                player.m_InDeadZone = false;
                player.m_PetManager.m_PetCombatant.m_InDeadZone = false;
                player.m_AnimManager.StopDeathAnimation();
            }
        }

        UnfreezePlayer();
    }

    /// <summary>
    /// Removes the value a_Index, not a position. When the pool empties, it is refilled with every
    /// species index minus the one just used, so it isn't picked twice in a row. With 3 species and
    /// pool [2], removing 2 leaves [], which refills to [0,1,2] and becomes [0,1].
    /// </summary>
    private void RemoveIndex(int a_Index)
    {
        m_EnemiesToSpawnId.Remove(a_Index);
        if (m_EnemiesToSpawnId.Count <= 0)
        {
            m_EnemiesToSpawnId.Clear();
            for (int i = 0; i < m_EnemySpeciesToSpawn.Count; i++)
            {
                m_EnemiesToSpawnId.Add(i);
            }
            m_EnemiesToSpawnId.Remove(a_Index);
        }
    }

    /// <summary>
    /// Fills the species pool with every index. The host then chooses and publishes the first two
    /// waves' data, and other clients read it from room properties.
    /// </summary>
    public void Initialise()
    {
        m_EnemySpeciesToSpawn = DatabaseManagerSpiritAnimals.m_DatabaseData.m_MultiplayerEnemySpecies;
        for (int i = 0; i < m_EnemySpeciesToSpawn.Count; i++)
        {
            m_EnemiesToSpawnId.Add(i);
        }

        StartCoroutine(PulseWaitingLabel());

        // Removing the first pick before drawing the second keeps the current and next species
        // different when at least two species exist. Compositions are chosen for the current wave
        // number and the one after it.
        if (MultiplayerPhotonManager.IsHost)
        {
            int index = Random.Range(0, m_EnemiesToSpawnId.Count);

            int enemyIndex = m_EnemiesToSpawnId[index];
            DatabaseMultiplayerEnemySpecies currSpecies = m_EnemySpeciesToSpawn[enemyIndex];
            DatabaseMultiplayerWaveComposition currComposition = GetRandomComposition(CurrentWaveNum);
            RemoveIndex(enemyIndex);

            index = Random.Range(0, m_EnemiesToSpawnId.Count);

            enemyIndex = m_EnemiesToSpawnId[index];
            DatabaseMultiplayerEnemySpecies nextSpecies = m_EnemySpeciesToSpawn[enemyIndex];
            DatabaseMultiplayerWaveComposition nextComposition = GetRandomComposition(CurrentWaveNum + 1);
            RemoveIndex(enemyIndex);

            MultiplayerPhotonManager.Instance.HostSetCurrentAndNextWaveTags(currSpecies, nextSpecies, currComposition, nextComposition);
            MultiplayerPhotonManager.Instance.HostNotifySetupEnemyPools(true);

            //Make sure the game isnt over!
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            // Clears any game-over flag left in the room so the new match starts live.
            ht["gameOver"] = "f";
            PhotonNetwork.room.SetCustomProperties(ht);
        }
        else
        {
            //Instead of assuming we got the host callback earlier, get them from the room properties!
            ExitGames.Client.Photon.Hashtable room_prop = PhotonNetwork.room.customProperties;
            // Clients read the four tags from room properties, and only when all four exist as
            // strings; otherwise their wave data stays unset.
            if (room_prop.ContainsKey("currWave") &&
                room_prop.ContainsKey("nextWave") &&
                room_prop.ContainsKey("currComp") &&
                room_prop.ContainsKey("nextComp") &&
                room_prop["currWave"] is string &&
                room_prop["nextWave"] is string &&
                room_prop["currComp"] is string &&
                room_prop["nextComp"] is string)
            {
                SetCurrentAndNextWaveData(room_prop["currWave"].ToString(), room_prop["nextWave"].ToString(), room_prop["currComp"].ToString(), room_prop["nextComp"].ToString());
                Debug.Log("Got wave values from the room properties!");
            }
        }

        //Reset the replay value
        ExitGames.Client.Photon.Hashtable ret = new ExitGames.Client.Photon.Hashtable();
        // Resets this player's "replay" property to "f" at the start of each session.
        ret["replay"] = "f";
        PhotonNetwork.player.SetCustomProperties(ret);

        // Starts at 1, so the first section's force field keeps its scene state.
        for (int i = 1; i < m_SectionForceFields.Length; i++)
        {
            m_SectionForceFields[i].SetActive(false);
        }

        m_SeenInvites = new List<int>();

        OnInitialisedEvent();
    }

    /// <summary>
    /// Removes itself first, so it runs once per scene load.
    /// </summary>
    void AllPlayersLoadedGame()
    {
        //This is called once all players are in the scene. Start making enemies!
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave -= AllPlayersLoadedGame;

        // Scales both max-health values of every player by the local player's ally HP perk: a
        // multiplier of 1.2 turns 500 into 600.
        float multiplier = PlayerCombatant.m_Instance.getPerk_AllyBonusHPMultiplier;
        foreach (PlayerCombatant player in Players)
        {
            player.m_MaxHealth *= multiplier;
            player.m_LocalMaxHealth *= multiplier;
        }

        if (MultiplayerPhotonManager.IsHost)
        {
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht["rReady"] = "t";
            PhotonNetwork.room.SetCustomProperties(ht);
        }

        // Setting this ends the wait in PulseWaitingLabel and stops the loading checks in Update.
        m_AllPlayersLoaded = true;

        foreach (MultiplayerPlayerHealth lMPHealth in m_PlayerHealthBars)
        {
            lMPHealth.m_SliderColours.enabled = true;
        }

        SetupMultiplayerHealthBars(false);
        StartMultiplayerGame();
    }

    /// <summary>
    /// Freezes the player and marks the game as waiting, so Update does not spawn before players
    /// are placed. The host then sends everyone to the current section, and a match-start analytics
    /// event is recorded.
    /// </summary>
    void StartMultiplayerGame()
    {
        Debug.LogWarning("Now starting the Multiplayer game!");

        FreezePlayer();

        MultiplayerPhotonManager.OnAllPlayersInPosition += OnAllPlayersInPosition;

        // Now the countdown to the first wave
        m_IsWaiting = true;
        if (MultiplayerPhotonManager.IsHost)
        {
            Debug.Log("I am the host, telling others to move the next section!");
            MultiplayerPhotonManager.Instance.HostNotifyPlayersMoveToNextSection();
        }

        AppMeasurementBinding.SpiritAnimals_MultiplayerMatchStart(
            Players.Count,
            (EPetSpecies) PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex,
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level,
            DatabaseUpdater.GetDatabaseABTestName(),
            DatabaseUpdater.GetDatabaseABIndex(),
            DatabaseUpdater.GetDatabaseABBucketName(),
            PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId
        );
    }

    /// <summary>
    /// Update calls this only on the host. It advances the shared sub-wave index and stamps the
    /// server time before spawning anything, so the next Update measures the wait from this moment.
    /// </summary>
    public void SpawnNextSubWave()
    {
        Debug.LogWarning("Just finished spawning sub-wave [" + LastSubWaveIndexSpawned + "], about to spawn sub-wave [" + (LastSubWaveIndexSpawned+1) + "].");

        LastSubWaveIndexSpawned++;
        ServerTimeOfLastSubWaveSpawned = PhotonNetwork.time;

        // Sub-wave 0 opens a wave, so the new-wave banner is requested unless it is already on
        // screen.
        if (LastSubWaveIndexSpawned == 0 && !m_WaveStartParent.activeInHierarchy)
        {
            ShowNewWaveBanner();
        }

        // The wave ends once no sub-wave exists at the new index. With 5 sub-waves (maximum index
        // 4), the call after index 4 moves to index 5, CurrentSubWave becomes null, and
        // WaveComplete runs.
        if (CurrentSubWave == null || LastSubWaveIndexSpawned > m_MaxSubWavesIndex + 1)
        {
            Debug.LogWarning("Finished all sub-waves for wave [" + CurrentWaveNum + "]! Advancing to the next wave.");
            WaveComplete();
        }
        else
        {
            int numGreen = CurrentSubWave.m_NumGreenSpawns;
            int numWhite = CurrentSubWave.m_NumWhiteSpawns;
            int numYellow = CurrentSubWave.m_NumYellowSpawns;
            int numOrange = CurrentSubWave.m_NumOrangeSpawns;
            int numRed = CurrentSubWave.m_NumRedSpawns;
            int numBoss = CurrentSubWave.m_NumBossSpawns;

            Debug.LogWarning("Next sub wave: Wave "+LastSubWaveIndexSpawned + ", will have "+numGreen+" green(s), "+numWhite+" white(s), "+numYellow+" yellow(s), "+numOrange+" orange(s) "+numRed+" red(s) and "+numBoss+" boss(es)");
            // Spawns run tier by tier from green up to bosses; each call picks its own random
            // sub-species and spawn point.
            for (int i = 0; i < numGreen; i++)
            {
                SpawnSingleEnemy(SpawnArchetype.VERY_EASY);
            }
            for (int i = 0; i < numWhite; i++)
            {
                SpawnSingleEnemy(SpawnArchetype.EASY);
            }
            for (int i = 0; i < numYellow; i++)
            {
                SpawnSingleEnemy(SpawnArchetype.NORMAL);
            }
            for (int i = 0; i < numOrange; i++)
            {
                SpawnSingleEnemy(SpawnArchetype.HARD);
            }
            for (int i = 0; i < numRed; i++)
            {
                SpawnSingleEnemy(SpawnArchetype.VERY_HARD);
            }
            for (int i = 0; i < numBoss; i++)
            {
                SpawnSingleEnemy(SpawnArchetype.BOSS);
            }

            // Spawns may be delayed, so the enemy count can still read zero here, which would make
            // Update start the next sub-wave at once. Seeding the count with the total prevents
            // that: 3 greens and 1 boss set it to 4.
            if (EnemyManager.m_ActiveEnemiesCount == 0)
            {
                EnemyManager.m_ActiveEnemiesCount = numBoss + numRed + numOrange + numYellow + numWhite + numGreen;
            }
        }
    }

    public void WaveComplete()
    {
        LogOutRewardTypes();

        OnWaveEndedEvent(CurrentWaveNum);

        // Only logs a warning once the wave after this one would reach m_MaxNumWaves; no state
        // changes here.
        if (CurrentWaveNum + 1 >= m_MaxNumWaves)
        {
            Debug.LogWarning("Made it to near the end of multiplayer - time to ramp up difficulty very quickly so the players lose fully soon! CurrentWave = [" + CurrentWaveNum + "], maxnumwave = " + m_MaxNumWaves + "].");
        }

        // Hands the end of the wave to MultiplayerPhotonManager to distribute.
        MultiplayerPhotonManager.Instance.HostSendFinishWave();
    }

    public void NetworkFinishWave()
    {
        // Marks the wave finished, shows the inter-wave menu with the finished and upcoming
        // species, and clears wave tracking.
        MultiplayerPhotonManager.Instance.m_HasTriedRespawningEnemies = true;
        m_IsWaiting = true;

        DungeonStateManager.instance.LogOutResultsOfWave();
        DungeonStateManager.instance.ResetTrackingForNextWave();

        m_InterWaveMenu.ShowWinMenu(CurrentWaveNum, m_CurrentDBEnemySpecies, m_NextDBEnemySpecies);

        // CurrentWaveNum is zero-based and not yet incremented here, so "+2" names the upcoming
        // wave: finishing index 2 ("Wave 3") shows "Wave 4".
        m_WaveNumberLabel.text = "Wave " + (CurrentWaveNum + 2);
        
        if (MultiplayerPhotonManager.IsHost)
        {
            CurrentWaveNum++;
            // Mathf.PingPong bounces the section between 0 and length-1. With 4 start points,
            // waves 1 to 6 use sections 1, 2, 3, 2, 1, 0.
            CurrentSectionNum = Mathf.FloorToInt(Mathf.PingPong(CurrentWaveNum, m_SectionStartPoints.Length-1));
            LastSubWaveIndexSpawned = -1;
        }
        Debug.LogWarning("Reviving / Healing / Freezing my player now.");

        // Remembers a dead-zone player so MovePlayerToNextSection teleports them near their slot
        // before navigating.
        if (PlayerCombatant.m_Instance.m_InDeadZone)
        {
            m_WasInDeadZone = true;
        }

        ReviveAndHealPlayer();
        FreezePlayer();

        if (MultiplayerPhotonManager.IsHost)
        {
            Debug.LogWarning("I am the host, going to tell everyone to start spawning enemy pools!");
            MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave += OnAllPlayersPreparedForNextWave;
            // CurrentWaveNum is already incremented here, so the old "next" pair becomes current.
            // A new species from the pool and a composition for the wave after the coming one
            // become "next". For example, finishing wave 0 makes wave 1 current and picks a wave 2
            // composition.
            int nextIndex = Random.Range(0, m_EnemiesToSpawnId.Count);
            int enemyIndex = m_EnemiesToSpawnId[nextIndex];
            DatabaseMultiplayerEnemySpecies nextSpecies = m_EnemySpeciesToSpawn[enemyIndex];
            RemoveIndex(enemyIndex);
            DatabaseMultiplayerWaveComposition nextComposition = GetRandomComposition(CurrentWaveNum+1);

            MultiplayerPhotonManager.Instance.HostSetCurrentAndNextWaveTags(m_NextDBEnemySpecies, nextSpecies, m_NextDBWaveComposition, nextComposition);
            MultiplayerPhotonManager.Instance.HostNotifySetupEnemyPools(true);
        }
        else
        {
            // Clients listen for the first ready click of this break.
            MultiplayerPhotonManager.OnPlayerClickedReadyForNextWave += OnPlayerClickedReadyForNextWave;
        }
    }

    /// <summary>
    /// Subscribed only on the host in NetworkFinishWave, and one-shot. It arms the position, ready
    /// and all-ready handlers before sending players to the next section.
    /// </summary>
    public void OnAllPlayersPreparedForNextWave()
    {
        Debug.LogWarning("All players ready for next wave - telling everyone to start moving to the next check point.");
        MultiplayerPhotonManager.OnAllPlayersPreparedForNextWave -= OnAllPlayersPreparedForNextWave;
        MultiplayerPhotonManager.OnAllPlayersInPosition += OnAllPlayersInPosition;
        MultiplayerPhotonManager.OnAllPlayersClickedReadyForNextWave += OnAllPlayersClickedReady;
        MultiplayerPhotonManager.OnPlayerClickedReadyForNextWave += OnPlayerClickedReadyForNextWave;
        MultiplayerPhotonManager.Instance.HostNotifyPlayersMoveToNextSection();
    }

    /// <summary>
    /// Drops every force field and gate so navigation paths are open, switches bells and archers to
    /// the current section, and starts the local move. The barriers return in
    /// NetworkAllPlayersInPosition.
    /// </summary>
    public void NetworkMoveToNextSection()
    {
        m_IsWaiting = true;
        if (m_InCameraMode)
        {
            ExitCameraMode();
        }
        HideCameraButton();

        FreezePlayer();
        MultiplayerPhotonManager.Instance.ForceHideLoadingScreen(false);

        foreach (GameObject gate in m_SectionForceFields)
        {
            gate.SetActive(false);
        }

        foreach (GameObject gate in m_BlockingGates)
        {
            gate.SetActive(false);
        }

        ArchersActivation();

        MovePlayerToNextSection();
    }

    /// <summary>
    /// Activates the bells and archers whose section equals CurrentSectionNum and deactivates all
    /// others.
    /// </summary>
    private void ArchersActivation()
    {
        foreach(BellToActivate m_BellToActivate in m_Bells)
            {
                if(m_BellToActivate.m_Section == CurrentSectionNum)
                {
                    m_BellToActivate.m_CurrentBell.Activate(true);
                }
                else
                {
                    m_BellToActivate.m_CurrentBell.Activate(false);
                }
            }

        foreach (ArcherToActivate m_ArcherToActivate in m_Archers)
        {
            if (m_ArcherToActivate.m_Section == CurrentSectionNum)
                {
                    m_ArcherToActivate.m_CurrentArcher.ActivateCombat(true);
                }
                else
                {
                    m_ArcherToActivate.m_CurrentArcher.ActivateCombat(false);
                }
        }
    }

    /// <summary>
    /// Arms the navigation callbacks, picks this player's slot as photon index modulo 4 (index 5
    /// uses slot 1) and navigates to that slot's point in the clamped section. The target is stored
    /// for Update's forced teleport.
    /// </summary>
    private void MovePlayerToNextSection()
    {
        m_HasSuccessfullyMovedToNextSection = false;
        m_IsWaiting = true;
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestSucceeded += PlayerFinishedMoving;
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestFailed += PlayerFailedToMove;

        int playerIndex = MultiplayerPhotonManager.GetPhotonPlayerIndex(PhotonNetwork.player);
        playerIndex %= 4;

        Vector3 destination = m_SectionPlayerStartPoints[Mathf.Min(CurrentSectionNum,m_SectionPlayerStartPoints.Length-1)].m_PointsToGoTo[playerIndex].position;

        if (m_WasInDeadZone)
        {
            // A dead-zone player is first placed 2 units along +Z from the destination, with their
            // pet, so navigation starts nearby.
            PlayerCombatant.m_Instance.m_Transform.position = destination - new Vector3(0.0f,0.0f,-2.0f);
            PlayerCombatant.m_Instance.m_PetManager.m_Combatant.m_Transform.position = destination - new Vector3(0.0f,0.0f,-2.0f);
            m_WasInDeadZone = false;
        }

        PlayerCombatant.m_Instance.m_NavAgent.MoveToPosition(destination);
        PlayerCombatant.m_Instance.m_CurrTargetPos = destination;

        // Each call starts its own backup check, including calls made by retries.
        StartCoroutine(BackupCheckToReachDestination());
    }

    /// <summary>
    /// After 5 seconds, if still in the "Multiplayer01" level and not yet arrived, retries through
    /// PlayerFailedToMove. The level check keeps it from acting after the scene has changed.
    /// </summary>
    IEnumerator BackupCheckToReachDestination()
    {
        yield return new WaitForSeconds(5.0f);

        if (JALVIBEXApplication.loadedLevelName == "Multiplayer01")
        {
            if (!m_HasSuccessfullyMovedToNextSection)
            {
                PlayerFailedToMove();
            }
            else
            {
                Debug.Log("Backup movement check fired - looks like you have already made it to your destination. Nothing needs to be done.");
            }
        }
    }

    /// <summary>
    /// Unsubscribes before retrying, so repeated failures never stack extra navigation handlers.
    /// </summary>
    public void PlayerFailedToMove()
    {
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestSucceeded -= PlayerFinishedMoving;
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestFailed -= PlayerFailedToMove;

        Debug.LogWarning("Player failed to move to target location - trying again...");
        MovePlayerToNextSection();
    }

    /// <summary>
    /// Clears the stuck-move fallback, detaches both callbacks and reports this player in position.
    /// </summary>
    public void PlayerFinishedMoving()
    {
        m_HasSuccessfullyMovedToNextSection = true;
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestSucceeded -= PlayerFinishedMoving;
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestFailed -= PlayerFailedToMove;
        MultiplayerPhotonManager.Instance.NotifyPlayerInPosition();
    }

    /// <summary>
    /// One-shot; passes the all-in-position event on to MultiplayerPhotonManager for distribution.
    /// </summary>
    public void OnAllPlayersInPosition()
    {
        MultiplayerPhotonManager.OnAllPlayersInPosition -= OnAllPlayersInPosition;
        MultiplayerPhotonManager.Instance.HostNotifyAllPlayersInPosition();
    }

    /// <summary>
    /// Restores the current section's force field (clamped to the last one) and every gate, then
    /// tries to begin the wave. Wave 0 starts here without ready clicks.
    /// </summary>
    public void NetworkAllPlayersInPosition()
    {
        Debug.LogWarning("All players are in position - turn the gates and barriers back on");

        int sectionNum = Mathf.Min(CurrentSectionNum,m_SectionForceFields.Length-1);
        m_SectionForceFields[sectionNum].SetActive(true);

        foreach (GameObject gate in m_BlockingGates)
        {
            gate.SetActive(true);
        }
        CheckToBeginNewWave();

        // Still waiting means a ready check is needed. The countdown is the short one if anyone
        // already clicked ready, otherwise the full one, and only the host schedules the forced
        // start.
        if (m_IsWaiting)
        {
            if (MultiplayerPhotonManager.Instance.AtLeastOnePlayerClickedReadyForNextWave())
            {
                m_InterWaveMenu.ShowTimeRemaining(m_TimeToWaitAfterOneReady);
                m_CountdownTimeLeft = m_TimeToWaitAfterOneReady;
                if (MultiplayerPhotonManager.IsHost)
                {
                    StartCoroutine(AutoStartIfStillWaiting(m_TimeToWaitAfterOneReady));
                }
            }
            else
            {
                m_InterWaveMenu.ShowTimeRemaining(m_MaxTimeBetweenWaves);
                m_CountdownTimeLeft = m_MaxTimeBetweenWaves;
                if (MultiplayerPhotonManager.IsHost)
                {
                    StartCoroutine(AutoStartIfStillWaiting(m_MaxTimeBetweenWaves));
                }
            }
            m_InterWaveMenu.m_ToShowTimeRemaining = true;
        }
    }

    /// <summary>
    /// One-shot per break. Only cuts the countdown if more than 10 seconds remain: at 25 seconds
    /// left it drops to m_TimeToWaitAfterOneReady.
    /// </summary>
    public void OnPlayerClickedReadyForNextWave(PhotonPlayer a_Player)
    {
        MultiplayerPhotonManager.OnPlayerClickedReadyForNextWave -= OnPlayerClickedReadyForNextWave;

        if (m_InterWaveMenu.GetTimeRemaining() > 10.0f)
        {
            m_InterWaveMenu.ShowTimeRemaining(m_TimeToWaitAfterOneReady);
            
            // The countdown is shown, and the host's forced start scheduled, only once everyone is
            // in position; otherwise NetworkAllPlayersInPosition handles it later.
            if (MultiplayerPhotonManager.Instance.AllPlayersInPosition())
            {
                m_InterWaveMenu.m_ToShowTimeRemaining = true;
                if (MultiplayerPhotonManager.IsHost)
                {
                    StartCoroutine(AutoStartIfStillWaiting(m_TimeToWaitAfterOneReady));
                }
            }
            else
            {
                m_InterWaveMenu.m_ToShowTimeRemaining = false;
            }
        }
    }

    /// <summary>
    /// Several of these can be pending. Any that fire after the wave began find m_IsWaiting false
    /// and do nothing.
    /// </summary>
    IEnumerator AutoStartIfStillWaiting(float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        if (m_IsWaiting)
        {
            Debug.LogWarning("Host is going to forcibly start the game now because you couldn't figure it out yourselves!");
            MultiplayerPhotonManager.Instance.HostNotifyAllPlayersClickedReadyAutomaticOverride();
        }
    }

    /// <summary>
    /// One-shot; passes the all-ready event on to MultiplayerPhotonManager.
    /// </summary>
    public void OnAllPlayersClickedReady()
    {
        MultiplayerPhotonManager.OnAllPlayersClickedReadyForNextWave -= OnAllPlayersClickedReady;
        MultiplayerPhotonManager.Instance.HostNotifyAllPlayersClickedReady();
    }

    public void NetworkAllPlayersClickedReady()
    {
        CheckToBeginNewWave();
    }

    /// <summary>
    /// Sets the override before checking, so the wave starts even though some players never clicked
    /// ready.
    /// </summary>
    public void NetworkAllPlayersClickedReadyAutomaticOverride()
    {
        m_AutomaticReadyOverride = true;
        CheckToBeginNewWave();
    }

    /// <summary>
    /// Returns the first archer with a matching m_ArcherID, or null.
    /// </summary>
    public GreencloakCombatant GetArcherByID(int _ID)
    {
        foreach (ArcherToActivate m_ArcherToActivate in m_Archers)
        {
            if (m_ArcherToActivate.m_CurrentArcher.m_ArcherID == _ID)
                return m_ArcherToActivate.m_CurrentArcher;
        }
        return null;
    }

    void CheckToBeginNewWave()
    {

        Debug.LogWarning("Checking to begin new wave!  all in pos: " + MultiplayerPhotonManager.Instance.AllPlayersInPosition() + " all players clicked ready: " + MultiplayerPhotonManager.Instance.AllPlayersClickedReadyForNextWave() + "  autoover" + m_AutomaticReadyOverride);
        // Needs everyone in position, and then either all ready, the first wave, or the host's
        // override.
        if (MultiplayerPhotonManager.Instance.AllPlayersInPosition()
            &&
            (MultiplayerPhotonManager.Instance.AllPlayersClickedReadyForNextWave() || CurrentWaveNum == 0 || m_AutomaticReadyOverride)
            )
        {
            Debug.Log("Conditions satisfied. Going to begin new wave!");
            m_InterWaveMenu.HideWinMenu();
            m_IsWaiting = false;
            m_TimeRemainingTillNextSubWave = 0f;
            // m_Started with m_IsWaiting cleared lets the host's Update begin spawning sub-waves.
            m_Started = true;

            // Shares the host's remaining species pool through MultiplayerPhotonManager.
            MultiplayerPhotonManager.Instance.SendEnemiesToSpawnId(m_EnemiesToSpawnId);


            //Set each player in the dead zone as not in the dead zone.
            foreach (PlayerCombatant player in Players)
            {
                if (player != null)
                {
                    player.m_InDeadZone = false;
                    player.m_PetManager.m_PetCombatant.m_InDeadZone = false;
                    player.m_AnimManager.StopDeathAnimation();
                }
            }

            // Reverses the dead-zone object swap made in RevivalInDeadZone.
            foreach (GameObject go in m_DisableInDeadZone)
            {
                go.SetActive(true);
            }
            foreach (GameObject go in m_EnableInDeadZone)
            {
                go.SetActive(false);
            }

            MultiplayerGesturesManager.instance.SetToRegularGestures();

            UnfreezePlayer();
            SetPlayerStateInProperties("ALIVE");

            // Cleared so the next break needs real ready clicks or a new forced start.
            m_AutomaticReadyOverride = false;

            AppMeasurementBinding.SpiritAnimals_MultiplayerWaveStart(
                Players.Count,
                (EPetSpecies) PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex,
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level,
                DatabaseUpdater.GetDatabaseABTestName(),
                DatabaseUpdater.GetDatabaseABIndex(),
                DatabaseUpdater.GetDatabaseABBucketName(),
                PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId,
                CurrentWaveNum,
                m_CurrentSpawnWaveSpeciesData.m_BossSpecies[0].m_SubSpeciesName);

            m_WaveStartTime = scrTimeKeeper.Instance.f_time;

            // The integer Random.Range excludes 4, so one of three boss tracks, 1 to 3, is played.
            int bossMusicIndex = Random.Range(1, 4);
            string bossMusic = "musicBossBattle" + bossMusicIndex;
            SoundManager.Instance.PlaySound(bossMusic, 0.0f);
        }
    }

    #region Animate Banner For New Wave

    /// <summary>
    /// Only requests the banner through MultiplayerPhotonManager; NetworkShowNewWaveBanner does the
    /// local display.
    /// </summary>
    public void ShowNewWaveBanner()
    {
        MultiplayerPhotonManager.Instance.ShowBanner();
    }

    public void NetworkShowNewWaveBanner()
    {
        // Shows the one-based wave and the first boss name: index 0 gives "Wave 1 - <boss>". "N0"
        // adds group separators for large numbers.
        StartCoroutine(ShowBanner("Wave " + (CurrentWaveNum + 1).ToString("N0") + " - " + m_CurrentSpawnWaveSpeciesData.m_BossSpecies[0].m_SubSpeciesName));
    }

    public void ShowBossIncomingBanner(string a_BossName)
    {
        MultiplayerPhotonManager.Instance.ShowBossBanner(a_BossName);
    }

    public void NetworkShowBossBanner(string a_BossName)
    {
        StartCoroutine(ShowBanner(a_BossName + " approaches..."));
    }

    /// <summary>
    /// Waits half a second, then fades every child widget in, holds for 2 seconds, fades out and
    /// hides the root. At speed 1.5 and 60 frames per second, alpha moves about 0.025 per frame, so
    /// each fade takes about 40 frames. The last step can overshoot 1 or 0 slightly.
    /// </summary>
    private IEnumerator ShowBanner(string a_Text)
    {
        yield return new WaitForSeconds(.5f);

        m_WaveStartLabel.text = a_Text;
        m_WaveStartParent.SetActive(true);

        UIWidget[] widgets = m_WaveStartParent.GetComponentsInChildren<UIWidget>();
        if (widgets != null)
        {
            //Fade banner in...
            float alpha = 0.0f;
            while (alpha < 1.0f)
            {
                alpha += scrTimeKeeper.Instance.f_deltaTime * m_WaveStartBannerFadeSpeed;

                foreach (UIWidget widget in widgets)
                {
                    widget.color = SetWidgetAlpha(widget, alpha);
                }
                yield return null;
            }
            
            //Display it for a few seconds before fading out...
            yield return new WaitForSeconds(2.0f);

            //Fade Banner out...
            alpha = 1.0f;
            while (alpha > 0.0f)
            {
                alpha -= scrTimeKeeper.Instance.f_deltaTime * m_WaveStartBannerFadeSpeed;

                foreach (UIWidget widget in widgets)
                {
                    widget.color = SetWidgetAlpha(widget, alpha);
                }
                yield return null;
            }
            
            m_WaveStartParent.SetActive(false);
        }
    }

    /// <summary>
    /// Color is a struct, so this returns a modified copy; callers must assign it back to
    /// widget.color.
    /// </summary>
    protected Color SetWidgetAlpha(UIWidget widget, float alpha)
    {
        Color c = widget.color;
        c.a = alpha;
        return c;
    }

    #endregion Animate Banner For New Wave

    /// <summary>
    /// Grows by 5 seconds per death from 25 and is capped at 90. Zero deaths give 25, three give
    /// 40, and thirteen or more give 90.
    /// </summary>
    public float GetDeadZoneWaitTime()
    {
        return Mathf.Min(25 + 5 * PlayerCombatant.m_Instance.NumDeaths, 90);
    }

    void OnPlayerDeath(PlayerCombatant a_Player)
    {
        // Reacts only to the local player; networked players handle their own deaths.
        if (a_Player != null && !a_Player.IsNetworkedPlayer)
        {
            StartCoroutine(MultiplayerDeathSequence(a_Player));
            SetPlayerStateInProperties("DEAD");
        }
    }

    /// <summary>
    /// Removes the pulsing tween so the label stays solid white for the countdown Update writes.
    /// Revives only if the player is still in the dead zone and the game isn't over, since a wave
    /// end may already have revived them.
    /// </summary>
    IEnumerator ReviveAfterWaitTime(float a_WaitTime)
    {
        TweenColor l_Tweener = m_WaitingForPlayersLabel.GetComponent<TweenColor>();
        if (l_Tweener != null)
        {
            Destroy(l_Tweener);
        }
        m_WaitingForPlayersLabel.gameObject.SetActive(true);
        m_WaitingForPlayersLabel.color = Color.white;
        
        m_DeadZoneEndTime = scrTimeKeeper.Instance.f_time + a_WaitTime;
        yield return new WaitForSeconds(a_WaitTime);
        if (PlayerCombatant.m_Instance.m_InDeadZone && !m_GameOver)
        {
            DoRevivalSequence();
        }
    }

    /// <summary>
    /// Counts the respawn and flags the dead zone so the move starts with a teleport. It revives
    /// and announces the revival, then walks the player to their section slot. m_IsWaiting is
    /// cleared last because MovePlayerToNextSection sets it, and this revival happens mid-wave.
    /// </summary>
    private void DoRevivalSequence()
    {
        DungeonStateManager.instance.m_NumRespawns++;

        m_WasInDeadZone = true;
        m_WaitingForPlayersLabel.gameObject.SetActive(false);
        Debug.LogWarning("Reviving local player! MP01 timed revival!");
        UnfreezePlayer();
        ReviveAndHealPlayer();
        PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersIRevived();

        MovePlayerToNextSection();
        SetPlayerStateInProperties("ALIVE");
        m_IsWaiting = false;
    }

    /// <summary>
    /// The wave-end submission runs only the first time, with a one-based wave. Repeat calls
    /// re-initialise the screen without submitting again.
    /// </summary>
    public override void NetworkGameOver()
    {
        Debug.LogError("Everyone is dead... Multiplayer Game Over! Thanks for Playing!");
        if (!m_GameOver)
        {
            DungeonStateManager.instance.SubmitMultiplayerWaveEnd(Players.Count, 
                                                                  CurrentWaveNum+1, 
                                                                  m_CurrentSpawnWaveSpeciesData.m_BossSpecies[0].m_SubSpeciesName, 
                                                                  PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId,
                                                                  true, 
                                                                  0);
        }
        m_GameOver = true;

        m_GameOverScreen.InitialiseGameOverScreen(CurrentWaveNum);

        m_WaitingForPlayersLabel.gameObject.SetActive(false);
        HideCameraButton();
        FreezePlayer();

        OnMultiplayerGameOverEvent();
    }

    void ExitMultiplayer()
    {
        SettingsPanel.ExitMultiplayerLevel(false);
    }

    /// <summary>
    /// Waits 3 seconds, then places the player in the dead zone and checks whether anyone in
    /// Players is still outside it. If so, the timed revival starts; otherwise a game over is
    /// requested.
    /// </summary>
    IEnumerator MultiplayerDeathSequence(PlayerCombatant a_Player)
    {
        yield return new WaitForSeconds(3.0f);
        
        SetToDeadZone(a_Player);

        m_AllDead = true;
        for (int i = 0; i < Players.Count; i++)
        {
            if (!Players[i].m_InDeadZone)
            {
                m_AllDead = false;
                break;
            }
        }
        
        if (!m_AllDead)
        {
            RevivalInDeadZone(a_Player);
        }
        else
        {
            MultiplayerPhotonManager.Instance.GameOver();
        }

        // During a wave the corpse effect plays, and the player and pet are moved to their
        // dead-zone slot; between waves they stay in place.
        if (!m_IsWaiting)
        {
            a_Player.ShowDeathParticleEffect();
            Vector3 deadZonePos = GetDeadZonePosition(a_Player.m_MultiplayerController.m_PhotonPlayerOwner);
            a_Player.transform.position = deadZonePos;
            a_Player.m_PetManager.transform.position = deadZonePos;
        }
    }

    /// <summary>
    /// Acts only during a wave. It swaps the dead-zone objects and revives the player inside the
    /// dead zone with every attack disabled, then schedules the timed revival.
    /// </summary>
    void RevivalInDeadZone(PlayerCombatant a_Player)
    {
        if (!m_IsWaiting)
        {
            SetToDeadZone(a_Player);

            foreach (GameObject go in m_DisableInDeadZone)
            {
                go.SetActive(false);
            }
            foreach (GameObject go in m_EnableInDeadZone)
            {
                go.SetActive(true);
            }

            a_Player.Revive();
            a_Player.m_CanDoSkill = false;
            a_Player.m_CanDoMeleeAttack = false;
            a_Player.m_CanDoRangedAttack = false;

            StartCoroutine(ReviveAfterWaitTime(GetDeadZoneWaitTime()));
        }
    }

    /// <summary>
    /// Slot is photon index modulo 4 into the scene helper's spawn positions: index 6 uses position
    /// 2.
    /// </summary>
    public override Vector3 GetDeadZonePosition(PhotonPlayer a_Player)
    {
        int index = MultiplayerPhotonManager.GetPhotonPlayerIndex(a_Player);
        index %= 4;
        return MultiplayerSceneHelper.Instance.m_PlayerSpawnPositions[index].position;
    }

    /// <summary>
    /// Skipped for a player in the dead zone. It starts the boss camera and disables attacks and
    /// mouse movement until CameraEffectStop.
    /// </summary>
    public void CameraEffectBossAppear(Transform a_Boss, float a_TimeToReach = 5, float a_Zoom = 35, bool a_LookCamera = true)
    {
        if (!PlayerCombatant.m_Instance.m_InDeadZone)
        {
            m_MainCamera.InitiliaseBossEntrance(a_Boss, a_TimeToReach, a_Zoom, a_LookCamera);

            PlayerCombatant l_Player = PlayerCombatant.m_Instance;
            l_Player.m_CanDoSkill = false;
            l_Player.m_CanDoMeleeAttack = false;
            l_Player.m_CanDoRangedAttack = false;
            l_Player.m_CanMoveWithMouse = false;
        }
    }

    public void CameraEffectStop()
    {
        PlayerCombatant l_Player = PlayerCombatant.m_Instance;
        // Attacks come back only outside the dead zone, where RevivalInDeadZone keeps them off;
        // mouse movement is restored either way.
        if (!l_Player.m_InDeadZone)
        {
            l_Player.m_CanDoSkill = true;
            l_Player.m_CanDoMeleeAttack = true;
            l_Player.m_CanDoRangedAttack = true;
        }
        l_Player.m_CanMoveWithMouse = true;
    }

    /// <summary>
    /// Returns the first telescope not yet initialised, or null when all are.
    /// </summary>
    public MultiCameraObject GetNextAvailableTelescope()
    {
        foreach (MultiCameraObject camObj in m_AttackableTelescopes)
        {
            if (!camObj.m_Initialised)
            {
                return camObj;
            }
        }
        return null;
    }

    #region Updated rewards based on the team balance spreadhseet

    /// <summary>
    /// Level-up rewards come first, then the wave roll: 2 level-up and 3 wave rewards give 5
    /// entries, indices 0 to 1 from level-ups. The combined rarities are turned into items.
    /// </summary>
    public DatabaseItem[] RewardsForCurrentWave()
    {
        adv_ItemStructs.Rarity[] rewardTypes = LogOutRewardTypes();
        adv_ItemStructs.Rarity[] levelUpRewards = LogOutLevelUpRewardTypes();

        adv_ItemStructs.Rarity[] combinedRewardTypes = null;
        if (levelUpRewards == null || levelUpRewards.Length < 1)
        {
            combinedRewardTypes = rewardTypes;
        }
        else
        {
            combinedRewardTypes = new adv_ItemStructs.Rarity[rewardTypes.Length + levelUpRewards.Length];
            levelUpRewards.CopyTo(combinedRewardTypes, 0);
            rewardTypes.CopyTo(combinedRewardTypes, levelUpRewards.Length);
        }  
        return ProcessPossibleItems(GetRewardsAsItems(combinedRewardTypes));
    }

    public adv_ItemStructs.Rarity[] LogOutRewardTypes()
    {
        Debug.LogError("Calculating loot drops for wave ["+CurrentWaveNum+"]");

        // The integer Random.Range excludes 5, so between 2 and 4 rewards are rolled.
        int rewardCount = Random.Range(2, 5);
        adv_ItemStructs.Rarity[] rarties = new adv_ItemStructs.Rarity[rewardCount];

        bool tryUnique = false;

        for (int i = 0; i < rarties.Length; i++)
        {
            // This starting value is overwritten on every branch below.
            adv_ItemStructs.Rarity rarity = rarties[i];

            //Calculate the DROP CHANCES OF EACH ITEM!
            float uniqueChance = (float) 0.01;
            // Rarity weights are common 0.6 and rare 0.25 (0.1 on wave 0), with legendary 0.14 and
            // unique 0.01 gated by wave. The roll is uniform over their sum. On wave 0 the sum is
            // 0.7, giving about 86% common and 14% rare; with a max of 8 at wave 5 the sum is 1.0,
            // giving 60/25/14/1%.
            if (CurrentWaveNum < m_MaxNumWaves/2f)// Before the halfway wave we can't have uniques
            {
                uniqueChance = 0f;
            }

            float legendChance = (float)0.14;
            if(CurrentWaveNum < m_MaxNumWaves/3f)// Before a third of the waves we can't have legend
            {
                legendChance = 0f;
            }

            float rareChance = (float)0.25;
            if(CurrentWaveNum < 1)// Rares are less likely in the first wave
            {
                rareChance = 0.1f;
            }
            float commonChance = (float)0.6; //The rest is common!

            float maxCalc = uniqueChance + rareChance + legendChance + commonChance;
            float rng = Random.Range(0f,maxCalc);

            if (rng < commonChance)
            {
                rarity = adv_ItemStructs.Rarity.COMMON;
            }
            else if(rng < commonChance + rareChance)
            {
                rarity = adv_ItemStructs.Rarity.RARE;
            }
            else if(rng < commonChance + rareChance + legendChance)
            {
                rarity = adv_ItemStructs.Rarity.LEGENDARY;
            }
            else
            {
                // At most one unique per call; any later unique roll becomes common.
                if (!tryUnique)
                {
                    rarity = adv_ItemStructs.Rarity.UNIQUE;
                    tryUnique = true;
                }
                else
                {
                    rarity = adv_ItemStructs.Rarity.COMMON;
                }
            }
            
            rarties[i] = rarity;
        }
        for (int i = 0; i < rarties.Length; i++)
        {
            Debug.Log("Item reward (" + i + ") with rarity :: " + rarties[i]);
        }
        return rarties;
    }

    /// <summary>
    /// Level is capped at 40. The per-enemy base XP is scaled by the level multiplier to the power
    /// (level - 1), truncated, then multiplied by 10. For example, with base 10, multiplier 1.1 and
    /// level 3: 10 × 1.21 = 12.1, which gives 12 and then 120.
    /// </summary>
    private int GetBaseExpRewardAmount()
    {
        int currentLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int currentLevelForExpCalc = Mathf.Min(currentLevel, 40);
        int initialExpValue = (int)(ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer * (currentLevelForExpCalc > 1 ? Mathf.Pow(ConstantsHolder.instance.GetByTag("Base_XP_Level_Mult").m_Float, currentLevelForExpCalc - 1) : 1f));
        float multiplayerVictoryMult = MULTIPLAYER_VICTORY_MULT;
        int multipliedValue = Mathf.FloorToInt(initialExpValue * multiplayerVictoryMult);
        return multipliedValue;
    }

    public int GetCurrentWaveExpReward()
    {
        int baseExp = GetBaseExpRewardAmount();
        // Adds 10% compounded per wave index, rounded up: a base of 120 at wave 2 gives 120 × 1.21
        // = 145.2, so 146.
        int finalExpAmount = Mathf.CeilToInt(baseExp * Mathf.Pow(1.1f, CurrentWaveNum));
        Debug.Log("Exp for wave number " + CurrentWaveNum + " is " + finalExpAmount);
        return finalExpAmount;
    }

    #endregion

    /// <summary>
    /// Shows the label until all players load, then hides it only if its TweenColor is still
    /// present. ReviveAfterWaitTime destroys that tween when it reuses the label for the revival
    /// countdown.
    /// </summary>
    IEnumerator PulseWaitingLabel()
    {
        m_WaitingForPlayersLabel.gameObject.SetActive(true);
        while (!m_AllPlayersLoaded)
        {
            yield return null;
        }
        if (m_WaitingForPlayersLabel.GetComponent<TweenColor>() != null)
        {
            m_WaitingForPlayersLabel.gameObject.SetActive(false);
        }
    }
}
