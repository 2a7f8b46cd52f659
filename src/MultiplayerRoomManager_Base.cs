/*
 * Serves as the abstract, per-scene manager for a networked multiplayer room, keeping the local UI
 * and the local player in step with room and player custom properties over Photon. The shared
 * state is the room properties named PS plus an index, freeSlots, invitedPlayers and gameOver,
 * plus the player properties playerState, tm and charName; bar label texts such as INVITED,
 * ACCEPTED and LOADING double as each slot's status. Invites lower the free slot count, invitation
 * callbacks and CheckNumFreeSlots move bars between those labels, and SetupMultiplayerHealthBars
 * lays the bars out from the room's player array. A dead or mid-game player waits in the dead
 * zone, may spectate another player, and is revived by DoRevivalSequence after a death-scaled
 * timer, while derived classes supply the start and dead-zone positions and game over. It also
 * holds level-up rewards until a wave ends, runs host-side auras, applies powerups and shows
 * queued announcements.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections.Generic;

/// <summary>
/// A base class that will need to be derived to add specific game rules, eg, Greenheart CTF, Slordar Defence, etc.
/// </summary>
public abstract class MultiplayerRoomManager_Base : MonoBehaviour {

    public enum AllegienceType {
        Greencloak,
        Conqueror,
        Jungler
    }

    /// <summary>
    /// How many players can join the game maximum (not including the host).
    /// </summary>
    public int maximumNumberOfOtherPlayers = 3;
    public const string TOKEN_ITEM_TAG = "Greenheart_Token";
    /// <summary>
    /// One bar per room slot; the index matches the PS room property keys and the m_ID that Awake
    /// writes into each bar.
    /// </summary>
    public MultiplayerPlayerHealth[] m_PlayerHealthBars;
    /// <summary>
    /// Positions the bars are parented under; in a team game parents 0 and 1 take team 0 and
    /// parents 2 and 3 take the other team.
    /// </summary>
    public MultiplayerHealthBarParent[] m_HealthBarParents;
    public GameObject m_UnitIconPrefab;
    /// <summary>
    /// Seconds between the scans in CheckNumFreeSlots for room members who have no combatant yet;
    /// despite the constant-style name it is an instance field and can be set per room.
    /// </summary>
    public float TIME_BETWEEN_LOADING_CHECKS = 2f;
    /// <summary>
    /// m_NumOfFreeSlots mirrors the room's freeSlots property, and m_LastNumFreeSlots is the value
    /// seen at the previous CheckNumFreeSlots call; their difference decides how many bars switch
    /// into or out of INVITED.
    /// </summary>
    public int m_NumOfFreeSlots, m_LastNumFreeSlots;
    /// <summary>
    /// Read and cleared by the next CheckNumFreeSlots call that sees slots come back, so that one
    /// freed slot is put down to the departure rather than to a withdrawn invitation.
    /// </summary>
    public bool m_PlayerJustDisconnected;
    /// <summary>
    /// If this is true it'll cause players who are NOT in the game (eg, during the CS votes)
    /// to immediately enter the respawn zone and start the respawn timer for mid-game joins
    /// </summary>
    public bool m_UseRespawnTimer = true;
    /// <summary>
    /// Set when the game is under way; while it is false the host recounts free slots in
    /// SetupMultiplayerHealthBars, and CheckNumFreeSlots lets any free bar become INVITED.
    /// </summary>
    public bool m_Started;
    public Dictionary<int, IcebergSkillInstance> m_Icebergs = new Dictionary<int, IcebergSkillInstance>();
    /// <summary>
    /// Pending announcement texts in arrival order; the head is the one on screen while
    /// AnnoucementRoutine runs.
    /// </summary>
    private List<string> m_AnnoucementQueue = new List<string>();

    protected bool m_InCameraMode;
    /// <summary>
    /// Invitation ids already handled by the three invitation callbacks, so a repeated notification
    /// changes no bar twice. The field has no initializer, so it must be assigned before any
    /// invitation callback arrives.
    /// </summary>
    protected List<int> m_SeenInvites;
    public scrFollower_TransformOffset m_MainCamera;
    public bool m_InPortraitCameraMode;
    public UIButtonMessage m_CameraModeButton;
    public UILabel m_CameraModeButtonLabel;
    public UIWidget[] m_ColourableBorders;
    public UITexture m_PlayerIcon;
    /// <summary>
    /// Room slot index of the player offered by ShowCameraButton; GoIntoCameraMode and
    /// ExitCameraMode look the player up again from this index.
    /// </summary>
    protected int m_LastPlayerToWatchIndex;
    public bool m_IsTutorialScreenActive;

    //When the player is in the post-death zone, elements that should be disabled
    public GameObject[] m_DisableInDeadZone;
    /// <summary>
    /// Counterpart of m_DisableInDeadZone: these objects are switched on while the local player
    /// waits in the dead zone and off again when ReviveAndHealPlayer runs.
    /// </summary>
    public GameObject[] m_EnableInDeadZone;
    public FriendsListGUI m_FriendsListGUI;

    /// <summary>
    /// Countdown to the next new-player scan in CheckNumFreeSlots, reduced by the game time
    /// keeper's delta each call and reset to TIME_BETWEEN_LOADING_CHECKS when it reaches zero.
    /// </summary>
    protected float m_TimeTillNextIsNewPlayerLoadingCheck;
    /// <summary>
    /// Incremented each time CheckNumFreeSlots switches a bar to LOADING for a newcomer it found.
    /// </summary>
    public int m_PlayersLoadingMidGame;
    public float m_TimeTillNextLoadingCheck;
    public float m_TimeTillNextCheck;
    /// <summary>
    /// Set true by PlayerJoinedMidGame for a player who joins a running game, and exposed read-only
    /// through AllPlayersLoaded.
    /// </summary>
    protected bool m_AllPlayersLoaded;
    protected bool m_OwnSelfieTaken;
    protected bool m_WasInDeadZone;
    public bool AllPlayersLoaded { get { return m_AllPlayersLoaded; } }
	
    public UILabel m_GoldLabel;
    public UILabel m_DeadZoneTimeLeftLabel; // shows time left for a player who dies and has to wait a certain amount of time

	protected float m_DeadZoneCheckTime;

    /// <summary>
    /// Set by ReviveAfterWaitTime to the time keeper's clock value at which the current dead-zone
    /// wait ends.
    /// </summary>
    protected float aaw;

	/// <summary>
	/// Have the pools been setup locally
	/// NOT To be confused with m_AllPlayersLoaded / AllPlayersLoaded!!!!!!!!
	/// </summary>
	public bool m_LocalFinishedPoolsSetup = false;
	
    public float m_StartTime;
    public bool m_GameOver;
    public UILabel m_AnnoucementLabel;
    public UILabel m_SpectateLabel;

    public GameObject m_PlayerIconPrefab;
    public bool m_ShowEnemyPlayerIcons = false;

    /// <summary>
    /// Seconds without any key, mouse button or touch before Update leaves the multiplayer level;
    /// 180 seconds is three minutes of no input.
    /// </summary>
    public const float TIME_OUT_LIMIT = 180f;
    public float m_IdleTimer = 0f;
    /// <summary>
    /// Update counts idle time only while this is true, and clears it when the timeout fires, so
    /// the exit runs once.
    /// </summary>
    protected bool m_IdleTimeout;

    public bool m_TeamVsTeamGame;

    /// <summary>
    /// Awake gives each manager its array index as m_ID, which SpawnBuff later uses to index this
    /// array.
    /// </summary>
    public SpawnBuffManager[] m_BuffManagers;

    public GameObject m_DoubleDamageOverlay;
    /// <summary>
    /// Set by WatchTarget and cleared by EndWatchTarget.
    /// </summary>
    public Transform m_WatchTarget;

    public bool IsGameOver { get { return m_GameOver; } }

    /// <summary>
    /// Derived rules classes provide where a revived player is placed, how the game ends over the
    /// network and where a dead or waiting player is parked.
    /// </summary>
    protected abstract void SetPlayerPositionToStart();
    public abstract void NetworkGameOver();
    public abstract Vector3 GetDeadZonePosition(PhotonPlayer a_Player);

    /// <summary>
    /// Tokens owed to the local player, added three at a time by
    /// ApplyGreenheartTokensRewardOnNextWaveEnd and paid out in one go by
    /// ApplyAnyPendingLevelUpRewards.
    /// </summary>
    private int m_GreenheartTokensToAwardOnNextWaveEnd;
    /// <summary>
    /// Number of unique-or-legendary rolls owed; LogOutLevelUpRewardTypes turns this count into
    /// rarities and resets it to zero.
    /// </summary>
    private int m_NumTimesToAwardUniqueOrLegendaryLootOnNextWaveEnd;
    /// <summary>
    /// Return a log of each type of item being rewarded to the player as they might not have enough inventory space for some of them
    /// </summary>
    public adv_ItemStructs.Rarity[] LogOutLevelUpRewardTypes()
    {
        // A negative count gives null rather than an array, and a count of zero gives an empty
        // array, so callers must handle both.
        if (m_NumTimesToAwardUniqueOrLegendaryLootOnNextWaveEnd < 0)
        {
            return null;
        }

        adv_ItemStructs.Rarity[] _Rarities = new adv_ItemStructs.Rarity[m_NumTimesToAwardUniqueOrLegendaryLootOnNextWaveEnd];
        // These are relative weights, not percentages: 4 against 1 gives about four uniques for
        // every legendary over many rolls.
        float _UniqueChance = 4f;
        float _LegendaryChance = 1f;
        float _TotalChance = _UniqueChance + _LegendaryChance;
        for (int _I = 0; _I < m_NumTimesToAwardUniqueOrLegendaryLootOnNextWaveEnd; ++_I)
        {

            float _Random = Random.Range(0f, _TotalChance);

            // With these weights, Random.Range over 0 to 5 gives UNIQUE when the roll is 4 or
            // less, which happens about 80% of the time, and LEGENDARY otherwise. The final else
            // branch is reached only if the roll exceeds 5.
            if (_Random <= _UniqueChance)
            {
                _Rarities[_I] = adv_ItemStructs.Rarity.UNIQUE;
            }
            else if (_Random <= _UniqueChance + _LegendaryChance)
            {
                _Rarities[_I] = adv_ItemStructs.Rarity.LEGENDARY;
            }
            else
            {
                _Rarities[_I] = adv_ItemStructs.Rarity.LEGENDARY;
            }
            
        }
        // Resetting here means a second call before any new award returns an empty array; for
        // example, two awards give two rolls once and none on the next call.
        m_NumTimesToAwardUniqueOrLegendaryLootOnNextWaveEnd = 0;

		for (int _I = 0; _I < _Rarities.Length; ++_I) {
			Debug.Log("Level up item reward ("+_I+") with rarity :: "+_Rarities[_I].ToString());
		}
        return _Rarities;
    }
    public void AwardUniqueOrLegendaryLootOnNextWaveEnd()
    {
        // Each call owes one more roll; three calls before a wave end produce a three-element
        // array from LogOutLevelUpRewardTypes.
        m_NumTimesToAwardUniqueOrLegendaryLootOnNextWaveEnd += 1;
    }
    public void ApplyGreenheartTokensRewardOnNextWaveEnd()
    {
        // Each call adds three tokens, so two calls in one wave pay six tokens when
        // ApplyAnyPendingLevelUpRewards runs.
        m_GreenheartTokensToAwardOnNextWaveEnd += 3;
    }
    public void ApplyAnyPendingLevelUpRewards()
    {
        if (m_GreenheartTokensToAwardOnNextWaveEnd > 0)
        {
            // The count is copied and the field zeroed before the award, so a later call cannot
            // pay the same tokens again.
            int _NumGreenHeartTokensToAward = m_GreenheartTokensToAwardOnNextWaveEnd;
            m_GreenheartTokensToAwardOnNextWaveEnd = 0;
            PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddGreenheartTokens(_NumGreenHeartTokensToAward, true);
        }
    }

    /// <summary>
    /// Cached singleton, visible to derived classes; the Instance getter fills it on first use.
    /// </summary>
    protected static MultiplayerRoomManager_Base m_Instance;
	
    public static MultiplayerRoomManager_Base Instance
	{
		get
		{
			// The search matches an object of any derived type. If the scene has none, null is
			// returned, nothing is cached and the next access searches again, so callers must
			// handle null.
			if(m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(MultiplayerRoomManager_Base)) as MultiplayerRoomManager_Base;
            }
			return m_Instance;
		}
	}

    protected virtual void Awake()
    {
        // IDs follow array order, so the manager at index 2 gets m_ID 2 and SpawnBuff(2, ...)
        // reaches it.
        if (m_BuffManagers != null)
        {
            for (int _I = 0; _I < m_BuffManagers.Length; ++_I)
                m_BuffManagers[_I].m_ID = _I;
        }

        // Only the master client publishes the slot table: one room property per bar, keyed PS
        // followed by the bar index, holding that bar's player name, or an empty string when the
        // bar has no player.
        Hashtable _Hash = new Hashtable();
        if (PhotonNetwork.isMasterClient)
        {
            for (int _I = 0; _I < m_PlayerHealthBars.Length; ++_I)
            {
                _Hash.Add("PS" + _I, m_PlayerHealthBars[_I].m_Player == null? string.Empty : m_PlayerHealthBars[_I].m_PlayerName.text);
            }

            // Every client, the master included, then reads those properties back into each bar's
            // m_PendingPlayer, which the team layout in SetupMultiplayerHealthBars matches against
            // character names.
            PhotonNetwork.room.SetCustomProperties(_Hash);
        }
        
        if (m_PlayerHealthBars != null)
        {
            for (int _I = 0; _I < m_PlayerHealthBars.Length; ++_I)
            {
                // The bar's ID is its index in m_PlayerHealthBars, the same index used in the PS
                // room property keys.
                m_PlayerHealthBars[_I].m_ID = _I;
                if (PhotonNetwork.room.customProperties.ContainsKey("PS" + _I))
                {
                    m_PlayerHealthBars[_I].m_PendingPlayer = (string)PhotonNetwork.room.customProperties["PS" + _I];
                }
            }
        }
    }

    public bool InCameraMode
    {
        get { return m_InCameraMode; }
    }

    public void HideCameraButton()
    {
        m_CameraModeButton.gameObject.SetActive(false);
    }

    public void ShowCameraButton(int a_PlayerToWatchIndex)
    {
        // The button is offered only while the local player is in the dead zone; otherwise nothing
        // changes, m_LastPlayerToWatchIndex included.
        if (PlayerCombatant.m_Instance.m_InDeadZone)
        {
            // The index selects a slot in the room's player array. The slot may be null for a
            // player who has left; with no player or no combatant to watch, the button is hidden.
            PhotonPlayer _PhotonPlayerToBeWatched = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString)[a_PlayerToWatchIndex];
            PlayerCombatant _PlayerToBeWatched = null;
            if (_PhotonPlayerToBeWatched != null)
            {
                // The room slot is matched to a combatant by comparing each combatant's owning
                // PhotonPlayer.
                foreach (PlayerCombatant _Player in Players)
                {
                    if (_Player.m_MultiplayerController.m_PhotonPlayerOwner == _PhotonPlayerToBeWatched)
                    {
                        _PlayerToBeWatched = _Player;
                        break;
                    }
                }
            }
            if (_PlayerToBeWatched == null)
            {
                HideCameraButton();
                return;
            }
            m_CameraModeButton.gameObject.SetActive(true);
            // The button calls a method by name, so functionName decides what the next press does;
            // here it starts watching, and GoIntoCameraMode later switches it to ExitCameraMode.
            m_CameraModeButton.functionName = "GoIntoCameraMode";
            m_CameraModeButtonLabel.text = "Watch " + _PhotonPlayerToBeWatched.customProperties["charName"].ToString();
            // Each room index from 0 to 5 has its own border colour, and AttachPlayerIcon uses the
            // same table for indexes 0 to 4; any other index leaves the borders as they were.
            if (a_PlayerToWatchIndex == 0)
            {
                foreach (UIWidget _Widget in m_ColourableBorders)
                {
                    _Widget.color = Color.green.FromHex("#00E700");
                }
            }
            else if (a_PlayerToWatchIndex == 1)
            {
                foreach (UIWidget _Widget in m_ColourableBorders)
                {
                    _Widget.color = Color.green.FromHex("#00D6FF");
                }
            }
            else if (a_PlayerToWatchIndex == 2)
            {
                foreach (UIWidget _Widget in m_ColourableBorders)
                {
                    _Widget.color = Color.green.FromHex("#FFA500");
                }
            }
            else if (a_PlayerToWatchIndex == 3)
            {
                foreach (UIWidget _Widget in m_ColourableBorders)
                {
                    _Widget.color = Color.green.FromHex("#D47AFF");
                }
            }
            else if (a_PlayerToWatchIndex == 4)
            {
                foreach (UIWidget _Widget in m_ColourableBorders)
                {
                    _Widget.color = Color.green.FromHex("#FFD700");
                }
            }
            else if (a_PlayerToWatchIndex == 5)
            {
                foreach (UIWidget _Widget in m_ColourableBorders)
                {
                    _Widget.color = Color.green.FromHex("#FF0059");
                }
            }
            m_PlayerIcon.mainTexture = _PlayerToBeWatched.m_Selfie;
            // Remembered so that a later press of the button watches this same room slot.
            m_LastPlayerToWatchIndex = a_PlayerToWatchIndex;
        }
    }

    public void GoIntoCameraMode()
    {
        // The slot is read again when the button is pressed; if that player has left since, the
        // slot is null and the button is simply hidden.
        PhotonPlayer _PhotonPlayerToBeWatched = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString)[m_LastPlayerToWatchIndex];
        if (_PhotonPlayerToBeWatched != null)
        {
            m_InCameraMode = true;
            // Freezing interrupts the local player's actions and blocks movement and combat while
            // the camera follows someone else.
            FreezePlayer();
            foreach (PlayerCombatant _Player in Players)
            {
                if (_Player.m_MultiplayerController.m_PhotonPlayerOwner == _PhotonPlayerToBeWatched)
                {
                    // The camera's target moves to the watched combatant; if no combatant matches,
                    // camera mode is still entered but the camera keeps its old target.
                    m_MainCamera.target = _Player.m_Transform;
                    break;
                }
            }
            m_CameraModeButtonLabel.text = "Quit Watching";
            m_CameraModeButton.functionName = "ExitCameraMode";
        }
        else
        {
            HideCameraButton();
        }
    }

    /// <summary>
    /// Make the camera spectate an object eg, the other room when the player is waiting for certain events.
    /// </summary>
    /// <param name="a_WatchTarget">The transform to watch</param>
    public void WatchTarget(Transform a_WatchTarget)
    {
        // A null target is ignored and nothing changes.
        if (a_WatchTarget != null)
        {
            m_WatchTarget = a_WatchTarget;
            m_InCameraMode = true;
            FreezePlayer();
            // The label shows the profile name for a player combatant and the subspecies name for
            // any other combatant, so the target needs a Combatant component.
            if (m_WatchTarget.GetComponent<Combatant>() is PlayerCombatant)
            {
                m_SpectateLabel.text = "Spectating " + m_WatchTarget.GetComponent<PlayerCombatant>().PlayerProfile.m_PlayerName;
            }
            else
            {
                m_SpectateLabel.text = "Spectating " + m_WatchTarget.GetComponent<Combatant>().m_SubSpeciesName;
            }
            m_MainCamera.target = a_WatchTarget;
        }
    }
    public void EndWatchTarget()
    {
        // The watch target is cleared, the local player is unfrozen unless a tutorial screen is
        // up, the label is emptied and the camera points back at the local player.
        m_WatchTarget = null;
        UnfreezePlayer();
        m_SpectateLabel.text = string.Empty;
        m_MainCamera.target = PlayerCombatant.m_Instance.m_Transform;
    }

    public void ExitCameraMode()
    {
        // As in GoIntoCameraMode, the slot remembered by ShowCameraButton is looked up again.
        PhotonPlayer _PhotonPlayerWatched = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString)[m_LastPlayerToWatchIndex];
        if (_PhotonPlayerWatched != null)
        {
            foreach (PlayerCombatant _Player in Players)
            {
                if (_Player.m_MultiplayerController.m_PhotonPlayerOwner == _PhotonPlayerWatched)
                {
                    // The Watch label is restored only if that player's combatant still exists;
                    // otherwise the label keeps its Quit Watching text.
                    m_CameraModeButtonLabel.text = "Watch " + _PhotonPlayerWatched.customProperties["charName"].ToString();
                    break;
                }
            }
            m_CameraModeButton.functionName = "GoIntoCameraMode";
            m_InCameraMode = false;
            // Mouse movement is restored, but melee, ranged and skill use stay disabled; during a
            // revival the UnfreezePlayer call that follows ReviveAndHealPlayer in
            // DoRevivalSequence switches them back on.
            PlayerCombatant.m_Instance.m_CanMoveWithMouse = true;
            PlayerCombatant.m_Instance.m_CanDoMeleeAttack = false;
            PlayerCombatant.m_Instance.m_CanDoRangedAttack = false;
            PlayerCombatant.m_Instance.m_CanDoSkill = false;
            m_MainCamera.target = PlayerCombatant.m_Instance.m_Transform;
            // Portrait camera mode ends by hiding the button altogether instead of offering Watch
            // again.
            if (m_InPortraitCameraMode)
            {
                HideCameraButton();
                m_InPortraitCameraMode = false;
            }
        }
        else
        {
            HideCameraButton();
        }
    }

    protected void ReviveAndHealPlayer()
    {
        // The dead-zone UI sets are reversed only while the local player is still flagged as in
        // the dead zone.
        if (PlayerCombatant.m_Instance.m_InDeadZone)
        {
            foreach (GameObject _GameObject in m_DisableInDeadZone)
            {
                _GameObject.SetActive(true);
            }
            foreach (GameObject _GameObject in m_EnableInDeadZone)
            {
                _GameObject.SetActive(false);
            }
        }
        PlayerCombatant.m_Instance.HealFullHealth();
        MultiplayerGesturesManager.instance.SetToRegularGestures();
        // Camera mode is left first, which returns the camera to the local player, and only then
        // is the button hidden.
        if (InCameraMode)
        {
            ExitCameraMode();
        }
        HideCameraButton();
        // Other clients read this ALIVE state when they lay out health bars.
        SetPlayerStateInProperties("ALIVE");
    }

    public void FreezePlayer()
    {
        if (PlayerCombatant.m_Instance != null)
        {
            // Current actions are interrupted before the four permission flags are cleared; with
            // no local player nothing happens.
            PlayerCombatant.m_Instance.InterruptCurrentActions();
            PlayerCombatant.m_Instance.m_CanMoveWithMouse = false;
            PlayerCombatant.m_Instance.m_CanDoMeleeAttack = false;
            PlayerCombatant.m_Instance.m_CanDoRangedAttack = false;
            PlayerCombatant.m_Instance.m_CanDoSkill = false;
        }
    }

    public void UnfreezePlayer()
    {
        // While a tutorial screen is active the player stays frozen, and another call is needed
        // once it closes.
        if (!m_IsTutorialScreenActive && PlayerCombatant.m_Instance != null)
        {
            PlayerCombatant.m_Instance.m_CanMoveWithMouse = true;
            PlayerCombatant.m_Instance.m_CanDoMeleeAttack = true;
            PlayerCombatant.m_Instance.m_CanDoRangedAttack = true;
            PlayerCombatant.m_Instance.m_CanDoSkill = true;
        }
    }

    /// <summary>
    /// Set the playerState in the properties of PhotonNetwork.player
    /// </summary>
    /// <param name="a_State">The state of the player, ALIVE /DEAD /WAITING</param>
    public void SetPlayerStateInProperties(string a_State)
    {
        // Only the playerState key is sent, so the player's other custom properties are left as
        // they are; SetupMultiplayerHealthBars reads WAITING and DEAD from this key.
        ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
        _Hash["playerState"] = a_State;
        PhotonNetwork.player.SetCustomProperties(_Hash);
    }

    public void UpdateGoldLabel()
    {
        // The N0 format adds group separators and no decimals; for example 12345 becomes 12,345
        // under a culture that uses commas.
        m_GoldLabel.text = PlayerCombatant.m_Instance.MultiplayerGold.ToString("N0");
    }

    public void AttachUnitIcon(Combatant a_Combatant)
    {
        // The icon is parented to the combatant, raised 23 units and scaled to 0.8 in local space,
        // so it follows the combatant.
        GameObject _ObjectParent = (GameObject)Instantiate(m_UnitIconPrefab);
        _ObjectParent.transform.parent = a_Combatant.m_Transform;
        _ObjectParent.transform.localPosition = new Vector3(0f, 23f, 0f);
        _ObjectParent.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        UISprite _Sprite = _ObjectParent.GetComponentInChildren<UISprite>();
        if (_Sprite != null)
        {
            // The sprite is tinted green for a combatant with the local player's allegiance and
            // red otherwise; the choice is made once, when the icon is attached.
            _Sprite.color = a_Combatant.m_Allegiance == PlayerCombatant.m_Instance.m_Allegiance ? new Color32(71, 107, 38, 255) : new Color32(107, 38, 38, 255);
        }
    }

    public void AttachPlayerIcon(PlayerCombatant a_PCombatant)
    {
        // A networked player with the same allegiance as the local player gets no icon unless
        // m_ShowEnemyPlayerIcons is true; the local player and players of any other allegiance
        // always get one.
        if (a_PCombatant.IsNetworkedPlayer &&
            !m_ShowEnemyPlayerIcons &&
            a_PCombatant.m_Allegiance == PlayerCombatant.m_Instance.m_Allegiance)
            return;
        
        GameObject _ObjectParent = (GameObject)Instantiate(m_PlayerIconPrefab);
        _ObjectParent.transform.parent = a_PCombatant.m_Transform;
        _ObjectParent.transform.localPosition = new Vector3(0f, 26f, 0f);
        // The local player's icon is drawn at 0.9 scale, every other player's at full scale.
        _ObjectParent.transform.localScale = a_PCombatant == PlayerCombatant.m_Instance ? new Vector3(0.9f, 0.9f, 0.9f) : Vector3.one;
        UISprite _Sprite = _ObjectParent.GetComponentInChildren<UISprite>();
        ParticleSystem _Particles = _ObjectParent.GetComponentInChildren<ParticleSystem>();
        if (_Sprite != null)
        {
            // The colour follows the owner's index in the room array, with the same table as
            // ShowCameraButton for indexes 0 to 4; a higher index keeps the prefab's colour.
            int _PlayerIndex = MultiplayerPhotonManager.GetPhotonPlayerIndex(a_PCombatant.m_MultiplayerController.m_PhotonPlayerOwner);
            if (_PlayerIndex == 0)
            {
                _Sprite.color = Color.green.FromHex("#00E700");
            }
            else if (_PlayerIndex == 1)
            {
                _Sprite.color = Color.green.FromHex("#00D6FF");
            }
            else if (_PlayerIndex == 2)
            {
                _Sprite.color = Color.green.FromHex("#FFA500");
            }
            else if (_PlayerIndex == 3)
            {
                _Sprite.color = Color.green.FromHex("#D47AFF");
            }
            else if (_PlayerIndex == 4)
            {
                _Sprite.color = Color.green.FromHex("#FFD700");
            }

            // The particles get team colours only when the icon has both a sprite and a particle
            // system.
            if (_Particles != null)
            {
                // When the local player's icon is attached and no team key tm is set yet,
                // SetTeamDuringGame picks a team, which is published on the local player's
                // properties.
                if (a_PCombatant.m_MultiplayerController.IsLocalPlayer && PhotonNetwork.player.customProperties["tm"] == null)
                {
                    Hashtable _Set = new Hashtable();
                    _Set.Add("tm", SetTeamDuringGame());
                    a_PCombatant.m_MultiplayerController.m_PhotonPlayerOwner.SetCustomProperties(_Set);
                }

                if (a_PCombatant.m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("tm"))
                {
                    // The particles are green for a player on the local player's team and red for
                    // a player on another team; a player with no tm key keeps the prefab colour.
                    if ((int)a_PCombatant.m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"] == (int)PhotonNetwork.player.customProperties["tm"])
                    {
                        _Particles.startColor = Color.green;
                    }
                    else
                    {
                        _Particles.startColor = Color.red;
                    }
                }
            }
        }
    }

    protected int SetTeamDuringGame()
    {
        Debug.LogError("Still needs proper implementation");
        int _Team;

        // Counts the players already on team 0 or team 1; players with no tm key, or with any
        // other value, are ignored.
        int _Red = 0, _Blue = 0;
        foreach (var p in PhotonNetwork.playerList)
        {
            if (p.customProperties.ContainsKey("tm"))
            {
                switch ((int)p.customProperties["tm"])
                {
                    case 0: _Red += 1; break;
                    case 1: _Blue += 1; break;
                }
            }
        }

        // The new player joins the smaller team; for example, two players on team 0 and one on
        // team 1 give Conqueror. On a tie, integer Random.Range excludes its upper bound, so it
        // picks 0 or 1.
        if (_Red < _Blue)
        {
            _Team = Allegiance.Greencloak;
        }
        else if (_Blue < _Red)
        {
            _Team = Allegiance.Conqueror;
        }
        else
        {
            _Team = Random.Range(0, 2);
        }

        return _Team;
    }

    public bool RemoveTelescope(int a_PlayerIndex, MultiCameraObject[] m_Telescopes)
    {
        // Only the first telescope whose camera index matches is disabled, and the return value
        // says whether any matched.
        foreach (MultiCameraObject _Telescope in m_Telescopes)
        {
            if (_Telescope.m_PlayerCameraIndex == a_PlayerIndex)
            {
                _Telescope.Disable();
                return true;
            }
        }
        return false;
    }

    public void SetToDeadZone(PlayerCombatant a_Player)
    {
        if (a_Player != null)
        {
            Debug.Log("Setting player [" + a_Player.name + "] to the dead zone!");
            // This flag is what ShowCameraButton, ReviveAndHealPlayer and ReviveAfterWaitTime
            // check.
            a_Player.m_InDeadZone = true;
            // Pets are moved to the dead zone only outside the scene checked by
            // InMultiplayerScene(Helper.MultiplayerSceneType.PvP).
            if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
            {
                // The pet combatant reference is filled in lazily from the pet manager's own
                // object before the pet is flagged.
                if (a_Player.m_PetManager.m_PetCombatant == null)
                {
                    a_Player.m_PetManager.m_PetCombatant = a_Player.m_PetManager.GetComponent<PetCombatant>();
                }
                // The pet's detection trigger is reset as the pet enters the dead zone.
                a_Player.m_PetManager.m_Detection.m_TriggerSphere.Reset();
                a_Player.m_PetManager.m_PetCombatant.m_InDeadZone = true;
            }
            
            // Only the local player's gesture set changes.
            if (a_Player == PlayerCombatant.m_Instance)
            {
                MultiplayerGesturesManager.instance.SetToDeadZoneGestures();
            }
        }
    }

    public List<PlayerCombatant> Players
    {
        get
        {
            // The list is the photon manager's own field, returned as is rather than built here.
            return MultiplayerPhotonManager.Instance.m_PlayerCombatants;
        }
    }


    public void InvitePlayer(int a_UserId)
    {
        // Nothing happens without a free slot. The invited list lives in the room property
        // invitedPlayers as a comma-joined string of user ids; for example, 12,34 becomes 12,34,56
        // after inviting 56.
        if (m_NumOfFreeSlots > 0)
        {
            List<string> _InvitedPlayers = new List<string>();

            if (PhotonNetwork.room.customProperties.ContainsKey("invitedPlayers"))
            {
                string[] _IdHash = PhotonNetwork.room.customProperties["invitedPlayers"].ToString().Split(',');
                _InvitedPlayers = new List<string>(_IdHash);
            }

            // A repeated invite is logged and dropped before any slot is taken.
            if (_InvitedPlayers.Contains(a_UserId.ToString()))
            {
                Debug.LogError("Player with id [" + a_UserId + "] appears to already be invited.");
                return;
            }

            _InvitedPlayers.Add(a_UserId.ToString());

            MultiplayerInvitesManager.instance.SendInvitation(a_UserId, -1);
            // The lower slot count and the longer list go out in a single property update; a later
            // CheckNumFreeSlots sees the lower count and marks a bar INVITED.
            --m_NumOfFreeSlots;
            Hashtable _Hash = new Hashtable();
            _Hash["freeSlots"] = m_NumOfFreeSlots;

            
            _Hash["invitedPlayers"] = string.Join(",", _InvitedPlayers.ToArray());

            PhotonNetwork.room.SetCustomProperties(_Hash);
        }
    }

    protected void RemovePlayerFromInvitedList(int a_UserId)
    {
        // The list is rebuilt from the room property, the id is removed once and the whole string
        // is written back; an id missing from the list is only logged.
        List<string> _InvitedPlayers = new List<string>();

        if (PhotonNetwork.room.customProperties.ContainsKey("invitedPlayers"))
        {
            string[] _IdHash = PhotonNetwork.room.customProperties["invitedPlayers"].ToString().Split(',');
            _InvitedPlayers = new List<string>(_IdHash);
        }

        if (_InvitedPlayers.Contains(a_UserId.ToString()))
        {
            _InvitedPlayers.Remove(a_UserId.ToString());

            Hashtable _Hash = new Hashtable();
            _Hash["invitedPlayers"] = string.Join(",", _InvitedPlayers.ToArray());
            PhotonNetwork.room.SetCustomProperties(_Hash);
        }
        else
        {
            Debug.LogError("Error couldn't find invited player [" + a_UserId + "] to remove from list in customProperties.");
        }
    }

    protected void OpenFriendsList()
    {
        m_FriendsListGUI.gameObject.SetActive(true);
    }
    /// <summary>
    /// Besides opening the list, this records which invite slot the chosen friend will fill.
    /// </summary>
    public void OpenFriendsList(int a_ID)
    {
        m_FriendsListGUI.gameObject.SetActive(true);
        m_FriendsListGUI.GetComponent<FriendsListGUI>().m_InviteID = a_ID;
    }

    protected void OnInvitationWasAccepted(InvitationData a_Invitation)
    {
        // Only notifications for this room that have not been seen yet are handled, and the
        // invitation id is recorded whether or not an INVITED bar was found.
        if (a_Invitation.m_GameData == PhotonNetwork.room.name && !m_SeenInvites.Contains(a_Invitation.m_InvitationId))
        {
            // The first bar labelled INVITED, in array order, becomes ACCEPTED; the bar is not
            // matched to the receiver.
            foreach (MultiplayerPlayerHealth _Health in m_PlayerHealthBars)
            {
                if (_Health.m_DefeatedLabel.text == "INVITED")
                {
                    _Health.m_DefeatedLabel.text = "ACCEPTED";
                    _Health.DisablePulse();
                    break;
                }
            }
            m_SeenInvites.Add(a_Invitation.m_InvitationId);
        }
    }

    protected void OnInvitationWasDeclined(InvitationData a_Invitation)
    {
        if (a_Invitation.m_GameData == PhotonNetwork.room.name && !m_SeenInvites.Contains(a_Invitation.m_InvitationId))
        {
            // A declined invite gives the slot back: the receiver leaves the invited list, the
            // bar's invite button shows again, and the free slot count rises by one and is
            // published.
            foreach (MultiplayerPlayerHealth _Health in m_PlayerHealthBars)
            {
                if (_Health.m_DefeatedLabel.text == "INVITED")
                {
                    _Health.m_DefeatedLabel.text = "DECLINED";
                    _Health.DisablePulse();
                    RemovePlayerFromInvitedList(a_Invitation.m_ReceiverId);

                    _Health.m_InviteButton.SetActive(true);
                    m_NumOfFreeSlots += 1;
                    UpdateFreeSlotsProperty();
                    break;
                }
            }
            m_SeenInvites.Add(a_Invitation.m_InvitationId);
        }
    }

    protected void OnInvitationTimedOut(InvitationData a_Invitation)
    {
        // Handled the same way as a decline, apart from the TIMED OUT label.
        if (a_Invitation.m_GameData == PhotonNetwork.room.name && !m_SeenInvites.Contains(a_Invitation.m_InvitationId))
        {
            foreach (MultiplayerPlayerHealth _Health in m_PlayerHealthBars)
            {
                if (_Health.m_DefeatedLabel.text == "INVITED")
                {
                    _Health.m_DefeatedLabel.text = "TIMED OUT";
                    _Health.DisablePulse();
                    RemovePlayerFromInvitedList(a_Invitation.m_ReceiverId);
                    _Health.m_InviteButton.SetActive(true);
                    m_NumOfFreeSlots += 1;
                    UpdateFreeSlotsProperty();
                    break;
                }
            }
            m_SeenInvites.Add(a_Invitation.m_InvitationId);
        }
    }

    public void Update()
    {
        // Idle tracking runs only while m_IdleTimeout is set, and it uses Unity's frame time
        // rather than the game time keeper.
        if(m_IdleTimeout)
        {
            m_IdleTimer += Time.deltaTime;

            // Any key press, left or right click or touch resets the timer.
            if (Input.anyKeyDown || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.touchCount > 0)
            {
                m_IdleTimer = 0f;
            }

            // Reaching TIME_OUT_LIMIT clears the forced room join flag and leaves the multiplayer
            // level; with the default of 180, three minutes without input trigger it.
            if(m_IdleTimer >= TIME_OUT_LIMIT)
            {
                Debug.LogError("Timed out");
				CourtyardNavManager.m_ForceRoomJoin = false;
                SettingsPanel.ExitMultiplayerLevel(true);
                m_IdleTimeout = false;
            }
        }
    } 

    protected void CheckNumFreeSlots()
    {
        // Without a room or a freeSlots property the count is taken as zero.
        if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("freeSlots"))
        {
            m_NumOfFreeSlots = (int)PhotonNetwork.room.customProperties["freeSlots"];
        }
        else
        {
            m_NumOfFreeSlots = 0;
        }
       
        // A positive difference means slots were taken since the last call; for example, 3 last
        // time and 1 now gives 2, so up to two free bars switch to INVITED.
        int _NumOfInvitesToSwitch = m_LastNumFreeSlots - m_NumOfFreeSlots;

        if (_NumOfInvitesToSwitch > 0)
        {
            // The loop stops as soon as the counter reaches zero, so at most as many bars are
            // switched to INVITED as slots were taken.
            for (int ctr = 0; ctr < m_PlayerHealthBars.Length && _NumOfInvitesToSwitch > 0; ++ctr)
            {
                // Only bars showing DISCONNECTED, DECLINED, TIMED OUT or EMPTY can become INVITED.
                if (m_PlayerHealthBars[ctr].m_DefeatedLabel.text == "DISCONNECTED" || m_PlayerHealthBars[ctr].m_DefeatedLabel.text == "DECLINED" ||
                    m_PlayerHealthBars[ctr].m_DefeatedLabel.text == "TIMED OUT" || m_PlayerHealthBars[ctr].m_DefeatedLabel.text == "EMPTY")
                {
                    // Because && binds tighter than ||, a bar qualifies when its PS room property
                    // is not empty, or the game has not started, or this manager is a
                    // MultiplayerRoomManager.
                    if (PhotonNetwork.room != null && (PhotonNetwork.room.customProperties["PS" + ctr] as string) != string.Empty || (!Instance.m_Started || Instance is MultiplayerRoomManager))
                    {
                        m_PlayerHealthBars[ctr].m_DefeatedLabel.text = "INVITED";
                        m_PlayerHealthBars[ctr].DisablePulse();
                        m_PlayerHealthBars[ctr].m_InviteButton.SetActive(false);
                        _NumOfInvitesToSwitch -= 1;
                    }
                }
            }
        }
        else if (_NumOfInvitesToSwitch < 0)
        {
            // A negative difference means slots came back. If a player just disconnected, one of
            // those slots is put down to them, so one fewer INVITED bar reverts; for example,
            // going from 1 to 3 with a disconnect reverts only one bar.
            if (m_PlayerJustDisconnected)
            {
                ++_NumOfInvitesToSwitch;
                m_PlayerJustDisconnected = false;
            }

            for (int ctr = 0; ctr < m_PlayerHealthBars.Length && _NumOfInvitesToSwitch < 0; ++ctr)
            {
                // INVITED bars revert to EMPTY in array order, with the invite button shown again,
                // until the difference is used up.
                if (m_PlayerHealthBars[ctr].m_DefeatedLabel.text == "INVITED")
                {
                    m_PlayerHealthBars[ctr].m_DefeatedLabel.text = "EMPTY";
                    m_PlayerHealthBars[ctr].DisablePulse();
                    m_PlayerHealthBars[ctr].m_InviteButton.SetActive(true);
                    _NumOfInvitesToSwitch += 1;
                }
            }
        }
        // Stored so the next call compares against this call's count.
        m_LastNumFreeSlots = m_NumOfFreeSlots;

        //------------------------------------------------------------------
        //Checking if anyone joined a room
        if (m_TimeTillNextIsNewPlayerLoadingCheck <= 0f)
        {
            // Every TIME_BETWEEN_LOADING_CHECKS seconds of game time the countdown is reset here
            // and room members without a combatant are looked for; between scans the countdown
            // only shrinks.
            m_TimeTillNextIsNewPlayerLoadingCheck = TIME_BETWEEN_LOADING_CHECKS;

            PhotonPlayer[] _LoadedPlayers = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString);
            // A quick count comes first: the full comparison runs only if the room array is longer
            // than the combatant list.
            int _NumOfLoadedPlayers = _LoadedPlayers.Length - Players.Count;
            if (_NumOfLoadedPlayers > 0)
            {
                List<PhotonPlayer> _NewPlayers = new List<PhotonPlayer>();
                foreach (PhotonPlayer _Player in _LoadedPlayers)
                {
                    bool _PlayerConnected = false;
                    foreach (PlayerCombatant _CheckPlayer in Players)
                    {
                        // Room entries that no combatant owns are collected as new; null entries
                        // land here too and are skipped below.
                        if (_CheckPlayer.m_MultiplayerController.m_PhotonPlayerOwner == _Player)
                        {
                            _PlayerConnected = true;
                        }
                    }
                    if (!_PlayerConnected)
                    {
                        _NewPlayers.Add(_Player);
                    }
                }

                foreach (PhotonPlayer _Player in _NewPlayers)
                {
                    if (_Player == null)
                    {
                        continue;
                    }
                    foreach (MultiplayerPlayerHealth _Health in m_PlayerHealthBars)
                    {
                        // If a visible bar already shows LOADING for this character name, the
                        // newcomer is already placed and the search stops.
                        if (_Health.m_DefeatedLabel.text == "LOADING" && _Health.m_DefeatedLabel.gameObject.activeInHierarchy && _Health.m_PlayerName.text == _Player.customProperties["charName"].ToString())
                        {
                            break;
                        }
                        // Otherwise the first INVITED or ACCEPTED bar with no PhotonPlayer takes
                        // the newcomer: it shows LOADING with a pulsing name, and the user's id
                        // leaves the invited list.
                        if (_Health.m_DefeatedLabel.text == "INVITED" || _Health.m_DefeatedLabel.text == "ACCEPTED")
                        {
                            if (_Health.m_PhotonPlayer == null)
                            {
                                _Health.m_PhotonPlayer = _Player;
                                _Health.m_DefeatedLabel.text = "LOADING";
                                _Health.m_PlayerNamePulse.enabled = true;
                                _Health.m_PlayerName.text = _Player.customProperties["charName"].ToString();
                                RemovePlayerFromInvitedList((int)_Player.customProperties["userId"]);
                                ++m_PlayersLoadingMidGame;
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // The countdown uses the game time keeper's delta rather than Unity's frame time.
            m_TimeTillNextIsNewPlayerLoadingCheck -= scrTimeKeeper.Instance.f_deltaTime;
        }
    }
    /// <summary>
    /// Publishes the local count as freeSlots; other clients pick it up in CheckNumFreeSlots.
    /// </summary>
    public void UpdateFreeSlotsProperty()
    {
        Hashtable _Hash = new Hashtable();
        _Hash["freeSlots"] = m_NumOfFreeSlots;
        PhotonNetwork.room.SetCustomProperties(_Hash);
    }
    public void SetupMultiplayerHealthBars(bool a_Joining = false)
    {
        // With no room there is nothing to lay out.
        if (PhotonNetwork.room == null)
        {
            return;
        }
        
        PhotonPlayer[] _Players = MultiplayerPhotonManager.GetPhotonPlayerArrayFromString(MultiplayerPhotonManager.RoomIndexString);

        // Combatants are lined up with the room array, so index ctr in both refers to the same
        // player; slots with no player, or whose player has no combatant yet, stay null.
        PlayerCombatant[] _PlayerCombatants = new PlayerCombatant[_Players.Length];
        for (int ctr = 0; ctr < _Players.Length; ++ctr)
        {
            if (_Players[ctr] != null)
            {
                for (int j = 0; j < Players.Count; ++j)
                {
                    if (_Players[ctr] == Players[j].m_MultiplayerController.m_PhotonPlayerOwner)
                    {
                        _PlayerCombatants[ctr] = Players[j];
                        break;
                    }
                }
            }
        }

        // First pass: labels come from room properties. _PlayerBarCtr counts the room slots
        // handled, and no slot is handled once it reaches the number of bars.
        int _PlayerBarCtr = 0;

        for (int ctr = 0; ctr < _Players.Length; ++ctr)
        {
            if (m_PlayerHealthBars.Length > _PlayerBarCtr) // Makes sure that the length of the array won't be passed
            {
                // Every bar whose PS property is empty is shown as disconnected, with the name
                // cached for that index; this repeats for each room slot.
                for (int i = 0; i < m_PlayerHealthBars.Length; ++i)
                {
                    if ((PhotonNetwork.room.customProperties["PS" + i] as string) == string.Empty)
                    {
                        string _CachedPlayerName = MultiplayerPhotonManager.Instance.GetCachedPlayerName(i);
                        m_PlayerHealthBars[i].InitialisePlayerDisconnected(_CachedPlayerName, i);
                    }
                }
                if (_Players[ctr] != null)
                {
                    for (int i = 0; i < m_PlayerHealthBars.Length; ++i)
                    {
                        // The bar whose PS property equals this player's character name is shown
                        // as loading for that player.
                        if ((PhotonNetwork.room.customProperties["PS" + i] as string) == _Players[ctr].customProperties["charName"].ToString())
                        {
                            m_PlayerHealthBars[i].InitialisePlayerLoading(_Players[ctr]);
                        }
                    }
                }
                _PlayerBarCtr++;
            }
        }

        // Bars past the number of room slots handled are reset to empty; for example, six bars and
        // four room slots reset bars 4 and 5.
        for (int ctr = _PlayerBarCtr; ctr < m_PlayerHealthBars.Length; ++ctr)
        {
            m_PlayerHealthBars[ctr].InitialisePlayerEmpty();
        }

        // Second pass: each combatant is placed under a bar parent and its bar is initialised with
        // its state.
        _PlayerBarCtr = 0;
        bool _LeftGreenCloakBarTaken = false;
        bool _LeftConquerorBarTaken = false;

        for (int ctr = 0; ctr < _PlayerCombatants.Length; ++ctr)
        {
            if (_PlayerCombatants[ctr] != null)
            {
                bool _JoiningMidGame = false;
                bool _InRespawnZone = false;
                // WAITING in the owner's playerState means joining mid-game and DEAD means waiting
                // to respawn; outside the PvP scene either one also moves the combatant into the
                // dead zone.
                if (_PlayerCombatants[ctr].m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("playerState"))
                {
                    if ((_PlayerCombatants[ctr].m_MultiplayerController.m_PhotonPlayerOwner.customProperties["playerState"] as string) == "WAITING")
                    {
                        _JoiningMidGame = true;
                        Debug.LogWarning("SETUP_HP_BARS - Player " + _PlayerCombatants[ctr].name + " is apparently joining mid-game");
                        if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
                        {
                            SetToDeadZone(_PlayerCombatants[ctr]);
                        }
                    }
                    else if ((_PlayerCombatants[ctr].m_MultiplayerController.m_PhotonPlayerOwner.customProperties["playerState"] as string) == "DEAD")
                    {
                        _InRespawnZone = true;
                        Debug.LogWarning("SETUP_HP_BARS - Player " + _PlayerCombatants[ctr].name + " is apparently defeated");
                        if ( !Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
                        {
                            SetToDeadZone(_PlayerCombatants[ctr]);
                        }
                    }
                }

                MultiplayerHealthBarParent _HealthBarParent = null;

                // Outside team games the bar and the parent simply follow the room index, since
                // _PlayerBarCtr advances once per room slot and so equals ctr.
                if (!m_TeamVsTeamGame)
                {
                    _HealthBarParent = m_HealthBarParents[ctr];
                    m_PlayerHealthBars[_PlayerBarCtr].m_MultiplayerHealthBarParent = _HealthBarParent;
                    m_PlayerHealthBars[_PlayerBarCtr].transform.parent = _HealthBarParent.transform;
                    m_PlayerHealthBars[_PlayerBarCtr].transform.localPosition = Vector3.zero;
                    m_PlayerHealthBars[_PlayerBarCtr].Initialise(_PlayerCombatants[ctr], _JoiningMidGame, _InRespawnZone);
                }
                else
                {
                    // In a team game the bar whose pending name, read from the PS properties in
                    // Awake, equals the player's character name is used, together with the parent
                    // of the same index.
                    bool _Found = false;
                    for (int i = 0; i < m_PlayerHealthBars.Length; ++i)
                    {
                        if (m_PlayerHealthBars[i].m_PendingPlayer == _PlayerCombatants[ctr].m_MultiplayerController.m_PhotonPlayerOwner.customProperties["charName"].ToString())
                        {
                            _HealthBarParent = m_HealthBarParents[i];
                            // Room indexes 0 and 2 count as the left bars of the two sides, so a
                            // later unmatched player on that side goes to its right bar.
                            if (ctr == 0)
                                _LeftGreenCloakBarTaken = true;
                            if (ctr == 2)
                                _LeftConquerorBarTaken = true;
                            _Found = true;
                            m_PlayerHealthBars[i].m_MultiplayerHealthBarParent = _HealthBarParent;
                            m_PlayerHealthBars[i].transform.parent = _HealthBarParent.transform;
                            m_PlayerHealthBars[i].transform.localPosition = Vector3.zero;
                            m_PlayerHealthBars[i].Initialise(_PlayerCombatants[ctr], _JoiningMidGame, _InRespawnZone);
                            break;
                        }
                    }
                    // With no pending match, the team comes from tm, or from SetTeamDuringGame
                    // without publishing it. Team 0 takes parent 0, or 1 if the left is taken; any
                    // other team takes 2, or 3 if taken. For example, a second team 0 player after
                    // one at index 0 lands in bar 1.
                    if (!_Found)
                    {
                        int _CharTeam = 0;
                        if (!_PlayerCombatants[ctr].m_MultiplayerController.m_PhotonPlayerOwner.customProperties.ContainsKey("tm"))
                        {
                            _CharTeam = SetTeamDuringGame();
                        }
                        else
                        {
                            _CharTeam = (int)_PlayerCombatants[ctr].m_MultiplayerController.m_PhotonPlayerOwner.customProperties["tm"];
                        }
                        int _PlayerIndex = 0;
                        if (_CharTeam == 0)
                        {
                            if (_LeftGreenCloakBarTaken)
                            {
                                _HealthBarParent = m_HealthBarParents[1];
                                _PlayerIndex = 1;
                            }
                            else
                            {
                                _HealthBarParent = m_HealthBarParents[0];
                                _LeftGreenCloakBarTaken = true;
                            }
                        }
                        else
                        {
                            if (_LeftConquerorBarTaken)
                            {
                                _HealthBarParent = m_HealthBarParents[3];
                                _PlayerIndex = 3;
                            }
                            else
                            {
                                _HealthBarParent = m_HealthBarParents[2];
                                _PlayerIndex = 2;
                                _LeftConquerorBarTaken = true;
                            }
                        }
                        m_PlayerHealthBars[_PlayerIndex].m_MultiplayerHealthBarParent = _HealthBarParent;
                        m_PlayerHealthBars[_PlayerIndex].transform.parent = _HealthBarParent.transform;
                        m_PlayerHealthBars[_PlayerIndex].transform.localPosition = Vector3.zero;
                        m_PlayerHealthBars[_PlayerIndex].Initialise(_PlayerCombatants[ctr], _JoiningMidGame, _InRespawnZone);
                    }
                }
            }
            
            // After each room slot, every bar still without a player is moved under the first
            // parent that has no children.
            foreach (MultiplayerPlayerHealth _Health in m_PlayerHealthBars)
            {
                if (_Health.m_Player == null)
                {
                    foreach (MultiplayerHealthBarParent _Parent in m_HealthBarParents)
                    {
                        if (_Parent.transform.childCount == 0)
                        {
                            _Health.transform.parent = _Parent.transform;
                            _Health.transform.localPosition = Vector3.zero;
                            break;
                        }
                    }
                }
            }
            _PlayerBarCtr++;

        }

        // Before the game starts, the host recomputes free slots from scratch as
        // maximumNumberOfOtherPlayers minus the non-null room slots other than itself, for example
        // 3 minus 1 gives 2, and publishes the result.
        if (MultiplayerPhotonManager.IsHost && !m_Started)
        {
            int _PlayerCount = 0;
            for (int ctr = 0; ctr < _Players.Length; ++ctr)
            {
                if (_Players[ctr] != PhotonNetwork.player && _Players[ctr] != null)
                {
                    _PlayerCount += 1;
                }
            }
            m_NumOfFreeSlots = maximumNumberOfOtherPlayers - _PlayerCount;
            UpdateFreeSlotsProperty();
        }
    }
    
    public System.Collections.IEnumerator DelayedSetupMultiplayerHealthBars(bool a_Joining)
    {
		yield return null; //need to allow OnJoinedRoom or OnGameStarted methods to update customproperties
        SetupMultiplayerHealthBars(a_Joining);
    }

    public void PlayerJoinedMidGame()
    {
        // Marks the game as started and all players as loaded for this client, and records that it
        // began in the dead zone.
        m_Started = true;
        m_AllPlayersLoaded = true;
        m_WasInDeadZone = true;
        foreach (GameObject _GameObject in m_DisableInDeadZone)
        {
            _GameObject.SetActive(false);
        }
        foreach (GameObject _GameObject in m_EnableInDeadZone)
        {
            _GameObject.SetActive(true);
        }

        PlayerCombatant _PlayerToSet = PlayerCombatant.m_Instance;
        // The local player enters the dead zone and publishes WAITING so others show it as
        // joining; skill, melee and ranged use are turned off, while movement is left as it was.
        SetToDeadZone(_PlayerToSet);
        SetPlayerStateInProperties("WAITING");
        _PlayerToSet.m_CanDoSkill = false;
        _PlayerToSet.m_CanDoMeleeAttack = false;
        _PlayerToSet.m_CanDoRangedAttack = false;

        // The derived class chooses the dead-zone spot, and the pet is moved to the same position.
        Vector3 _PositionToSet = GetDeadZonePosition(_PlayerToSet.m_MultiplayerController.m_PhotonPlayerOwner);
		_PlayerToSet.transform.position = _PositionToSet;
        _PlayerToSet.m_PetManager.transform.position = _PositionToSet;

        // Bar layout is left to DelayedSetupJoinedGame rather than run now.
        StartCoroutine(DelayedSetupJoinedGame());
    }
    protected System.Collections.IEnumerator DelayedSetupJoinedGame()
    {
        // After a one second wait the bars are laid out for a joining player and their slider
        // colours are switched on.
        yield return new WaitForSeconds(1f);
        SetupMultiplayerHealthBars(true);
        foreach (MultiplayerPlayerHealth _Health in m_PlayerHealthBars)
        {
            _Health.m_SliderColours.enabled = true;
        }
        
        // A room whose gameOver property is t has already ended, so the game-over path runs
        // instead of the respawn timer; with m_UseRespawnTimer false, neither runs and the player
        // stays waiting.
        if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("gameOver") && PhotonNetwork.room.customProperties["gameOver"].ToString() == "t")
        {
            Debug.LogError("joined a game that ended...");
            NetworkGameOver();
        }
        else if (m_UseRespawnTimer)
        {
			StartCoroutine(ReviveAfterWaitTime(GetDeadZoneWaitTime()));
        }
    }

    protected System.Collections.IEnumerator ReviveAfterWaitTime(float a_WaitTime)
    {
        if (m_DeadZoneTimeLeftLabel != null)
        {
            m_DeadZoneTimeLeftLabel.gameObject.SetActive(true);
        }
        // aaw receives the end of the wait on the game time keeper's clock.
        aaw = scrTimeKeeper.Instance.f_time + a_WaitTime;

		// The announced count is rounded down; for example, a wait of 12.5 seconds is announced as
		// 12.
		MultiplayerPhotonManager.Instance.AnnounceRespawn(Mathf.FloorToInt(a_WaitTime));

		// After the wait the player is revived only if still in the dead zone, so a player already
		// revived another way is not revived again.
		yield return new WaitForSeconds(a_WaitTime);
        if (PlayerCombatant.m_Instance.m_InDeadZone)
        {
            DoRevivalSequence();
        }
    }

    public float GetDeadZoneWaitTime()
    {
		// In the AnD room the wait starts at 5 seconds and grows by 2.5 seconds for each death
		// after the first, scaled by the side's respawn modifier and capped at 15; for example, a
		// third death with modifier 1 waits 10 seconds.
		if(m_Instance is AnD_RoomManager)
		{
			if (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak)
			{
				return Mathf.Min(5f + 2.5f * (PlayerCombatant.m_Instance.NumDeaths - 1) * AnD_RoomManager.Instance.m_GreencloakRespawnMod, 15f);
			}
			else
			{
				return Mathf.Min(5f + 2.5f * (PlayerCombatant.m_Instance.NumDeaths - 1) * AnD_RoomManager.Instance.m_ConquorerRespawnMod, 15f);
			}
		}
        // Everywhere else the wait is 5 plus 5 per death, capped at 30: one death gives 10
        // seconds, and five or more give 30.
        return Mathf.Min(5 + 5 * PlayerCombatant.m_Instance.NumDeaths, 30);
    }

    /// <summary>
    /// Derived classes may override this. In the base order, the timer label is hidden, the
    /// spectate target is dropped, and the player is moved to the start before being healed.
    /// </summary>
    protected virtual void DoRevivalSequence()
    {
        if (m_DeadZoneTimeLeftLabel != null)
        {
            m_DeadZoneTimeLeftLabel.gameObject.SetActive(false);
        }
        Debug.LogWarning("Reviving local player!");

        EndWatchTarget();
        SetPlayerPositionToStart();

        // The flag is cleared after ReviveAndHealPlayer, so that method switches the dead-zone UI back.
        ReviveAndHealPlayer();
        PlayerCombatant.m_Instance.m_InDeadZone = false;
        // Other clients are told after the flag is cleared, and then UnfreezePlayer switches
        // combat back on, unless a tutorial screen is active.
        PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersIRevived();

		UnfreezePlayer();

        // Unlike the same step in ReviveAndHealPlayer, this runs even when the player was not
        // flagged as in the dead zone.
        foreach (GameObject _GameObject in m_DisableInDeadZone)
        {
            _GameObject.SetActive(true);
        }

		// In an AnD room a watch target is set up again after the revival.
		if(AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SetupWatchTarget();
		}
    }

    public GameObject m_HealingAuraEffect;
    public GameObject m_StrengthAuraEffect;
    /// <summary>
    /// Each aura keeps a single clone field, written by both the host routine and the particle-only
    /// routine.
    /// </summary>
    private GameObject m_HealingAuraEffectClone;
    private GameObject m_StrengthAuraEffectClone;

    public void ActivateHealingAura(int a_PhotonPlayerId, bool a_IsLocal)
    {
        // The host finds the combatant whose PhotonPlayer ID matches and runs the aura itself, and
        // a_IsLocal true also tells other clients. A client that is not the host tells the others
        // and only plays the visual effect.
        if (MultiplayerPhotonManager.IsHost)
        {
            PlayerCombatant _P = null;

            for (int _I = 0; _I < Players.Count; ++_I)
            {
                if (Players[_I].m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PhotonPlayerId)
                {
                    _P = Players[_I];
                }
            }

            if (_P != null)
            {
                if (a_IsLocal)
                    MultiplayerPhotonManager.Instance.TellOthersOfHealingAura(a_PhotonPlayerId);
                
                // The aura lasts 30 seconds with a pulse every 0.5 seconds, so up to 60 pulses.
                StartCoroutine(HealingAuraRoutine(_P, 30f, 0.5f));
            }
        }
        else
        {
            MultiplayerPhotonManager.Instance.TellOthersOfHealingAura(a_PhotonPlayerId);
            NetworkHealingAura(a_PhotonPlayerId);
        }
    }
    private System.Collections.IEnumerator HealingAuraRoutine(PlayerCombatant a_Player, float a_TotalDuration, float a_TickDuration)
    {
        float startTime = scrTimeKeeper.Instance.f_time;

        m_HealingAuraEffectClone = (GameObject)Instantiate(m_HealingAuraEffect);

        m_HealingAuraEffectClone.transform.parent = a_Player.m_Transform;
        m_HealingAuraEffectClone.transform.localPosition = Vector3.zero;

        m_HealingAuraEffectClone.SetActive(true);

        // Time is measured on the game time keeper's clock, and the loop ends early if the aura's
        // owner is destroyed.
        while (startTime + a_TotalDuration > scrTimeKeeper.Instance.f_time)
        {
            if (a_Player == null)
                break;

            // Finds colliders within 5 units on layer mask 1, which selects only Unity's layer 0.
            Collider[] _HealHits = Physics.OverlapSphere(a_Player.m_Transform.position, 5f, 1);
            for (int _I = 0; _I < _HealHits.Length; ++_I)
            {
                Combatant _OtherCombatant = _HealHits[_I].GetComponent<Combatant>();
                // Pets and towers are never healed by the aura.
                if (_OtherCombatant != null && !(_OtherCombatant is PetCombatant) && !(_OtherCombatant is TowerCombatant)) 
                {
                    // Allies are judged against the allegiance of the player who owns the aura.
                    if (_OtherCombatant.m_Allegiance == a_Player.m_Allegiance)
                    {
                        // The target decides whether a pulse is allowed for this tick length, and
                        // its last heal time is updated after each pulse it receives.
                        if (_OtherCombatant.CanReceiveHealAuraPulse(a_TickDuration))
                        {
                            // The heal is delivered as an attack instance carrying a buff, asking
                            // for 1 percent of the target's max health.
                            _OtherCombatant.GetAttacked(GenerateHealPulse(a_Player, _OtherCombatant, 1f), false);
                            _OtherCombatant.UpdateLastHealAuraTime();
                        }
                    }
                }
            }
            yield return new WaitForSeconds(a_TickDuration);
        }
        // The effect is destroyed through the shared clone field.
        Destroy(m_HealingAuraEffectClone);
    }

    private AttackInstance GenerateHealPulse(PlayerCombatant a_Player, Combatant a_Target, float a_HealPercentage)
    {
        AttackInstance _Instance = new AttackInstance();

        _Instance.m_Owner = a_Player;
        _Instance.m_Allegiance = a_Player.m_Allegiance;

        _Instance.m_PureDamage = 0f;
        _Instance.m_FinalDamage = 0f;
        _Instance.m_AllowFriendlyFire = false;
        _Instance.m_IsNegative = false;

        _Instance.m_Target = a_Target;
        // The percentage is divided by 100, so 1 becomes 0.01 and a target with 800 max health
        // gains 8 health per pulse.
        a_HealPercentage /= 100f;

		// A one-tick buff condition that fires at time zero carries the HEALTH stat change, while
		// the attack itself has zero damage and is marked non-negative.
		OnTickCondition _Condition = new OnTickCondition();
        _Condition.m_ConditionID = "ALLYHEALSKILL";
        _Condition.m_IsBuff = true;
        _Condition.m_ConditionIntensity = 20f;
        _Condition.m_ChanceToOccur = 1f;
        _Condition.m_TickNumber = 1;
        _Condition.m_TickAtTimeZero = true;
        _Condition.m_Actions = new ConditionAction[1];
        StatChangeAction _Action = new StatChangeAction("HEALTH", false, a_HealPercentage * a_Target.MaxHealth);
        _Condition.m_Actions[0] = _Action;
        _Instance.m_Conditions = new Condition[1];
        _Instance.m_Conditions[0] = _Condition;

        return _Instance;
    }

    public void ActivateStrengthAura(int a_PhotonPlayerId, bool a_IsLocal)
    {
        // Follows ActivateHealingAura: the host runs StrengthAuraRoutine, and other clients only
        // show the particles.
        if (MultiplayerPhotonManager.IsHost)
        {
            PlayerCombatant _P = null;

            for (int _I = 0; _I < Players.Count; ++_I)
            {
                if (Players[_I].m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PhotonPlayerId)
                {
                    _P = Players[_I];
                }
            }

            if (_P != null)
            {
                if (a_IsLocal)
                    MultiplayerPhotonManager.Instance.TellOthersOfStrengthAura(a_PhotonPlayerId);
                
                StartCoroutine(StrengthAuraRoutine(_P, 30f, 0.5f));
            }
        }
        else
        {
            MultiplayerPhotonManager.Instance.TellOthersOfStrengthAura(a_PhotonPlayerId);
            NetworkStrengthAura(a_PhotonPlayerId);
        }
    }
    private System.Collections.IEnumerator StrengthAuraRoutine(PlayerCombatant a_Player, float a_TotalDuration, float a_TickDuration)
    {
        float startTime = scrTimeKeeper.Instance.f_time;

        m_StrengthAuraEffectClone = (GameObject)Instantiate(m_StrengthAuraEffect);

        m_StrengthAuraEffectClone.transform.parent = a_Player.m_Transform;
        m_StrengthAuraEffectClone.transform.localPosition = Vector3.zero;

        m_StrengthAuraEffectClone.SetActive(true);

        while (startTime + a_TotalDuration > scrTimeKeeper.Instance.f_time)
        {
            // Uses the same 5 unit radius and layer mask as the healing aura; each ally allowed a
            // pulse gets a strength boost lasting one tick length.
            Collider[] _StrengthHits = Physics.OverlapSphere(a_Player.m_Transform.position, 5f, 1);
            for (int _I = 0; _I < _StrengthHits.Length; ++_I)
            {
                Combatant _OtherCombatant = _StrengthHits[_I].GetComponent<Combatant>();
                if (_OtherCombatant != null && !(_OtherCombatant is PetCombatant) && !(_OtherCombatant is TowerCombatant))
                {
                    if (_OtherCombatant.m_Allegiance == a_Player.m_Allegiance)
                    {
                        if (_OtherCombatant.CanReceiveStrengthAuraPulse(a_TickDuration))
                        {
                            _OtherCombatant.ReceiveStrengthBoost(a_TickDuration);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(a_TickDuration);
        }
        Destroy(m_StrengthAuraEffectClone);
    }
    public void NetworkHealingAura(int a_PhotonId)
    {
        // Picks the combatant with the given PhotonPlayer ID and only shows the healing effect on
        // it; no healing is applied on this path.
        PlayerCombatant _P = null;

        for (int _I = 0; _I < Players.Count; ++_I)
        {
            if (Players[_I].m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PhotonId)
            {
                _P = Players[_I];
            }
        }

        if (_P != null)
        {
            StartCoroutine(HealingAuraParticles(_P));
        }
    }
    private System.Collections.IEnumerator HealingAuraParticles(PlayerCombatant a_Player)
    {
        float startTime = scrTimeKeeper.Instance.f_time;

        m_HealingAuraEffectClone = (GameObject)Instantiate(m_HealingAuraEffect);

        m_HealingAuraEffectClone.transform.parent = a_Player.m_Transform;
        m_HealingAuraEffectClone.transform.localPosition = Vector3.zero;

        m_HealingAuraEffectClone.SetActive(true);

        // A fixed 30 seconds, the same length as the host's aura.
        yield return new WaitForSeconds(30f);

        Destroy(m_HealingAuraEffectClone);
    }

    public void NetworkStrengthAura(int a_PhotonId)
    {
        PlayerCombatant _P = null;

        for (int _I = 0; _I < Players.Count; ++_I)
        {
            if (Players[_I].m_MultiplayerController.m_PhotonPlayerOwner.ID == a_PhotonId)
            {
                _P = Players[_I];
            }
        }

        if (_P != null)
        {
            StartCoroutine(StrengthAuraParticles(_P));
        }
    }
    private System.Collections.IEnumerator StrengthAuraParticles(PlayerCombatant a_Player)
    {
        float startTime = scrTimeKeeper.Instance.f_time;

        m_StrengthAuraEffectClone = (GameObject)Instantiate(m_StrengthAuraEffect);

        m_StrengthAuraEffectClone.transform.parent = a_Player.m_Transform;
        m_StrengthAuraEffectClone.transform.localPosition = Vector3.zero;

        m_StrengthAuraEffectClone.SetActive(true);

        yield return new WaitForSeconds(30f);

        Destroy(m_StrengthAuraEffectClone);
    }
    
    public void ApplyPowerups(PlayerCombatant a_TriggeringPlayer, Player_Powerup a_Powerup, bool a_Announce)
    {
        // Self targets the triggering player only, Team every combatant sharing its allegiance,
        // and All_Players everyone; the bar icons are updated for the matching bars.
        switch (a_Powerup.m_TargetType)
        {
            case Player_Powerup.TargetType.Self:
                {
                    a_TriggeringPlayer.ReceivePowerup(a_Powerup);
                    for (int _I = 0; _I < m_PlayerHealthBars.Length; ++_I)
                    {
                        // The first bar showing the triggering player gets the powerup icon.
                        if (m_PlayerHealthBars[_I].m_Player != null && a_TriggeringPlayer == m_PlayerHealthBars[_I].m_Player)
                        {
                            m_PlayerHealthBars[_I].m_PowerupManager.ApplyPowerup(a_Powerup);
                            break;
                        }
                    }
                    // An announcement appears only when the triggering combatant is the local one.
                    if (a_Announce && !a_TriggeringPlayer.IsNetworkedPlayer)
                    {
                        DisplayAnnouncement("Gained " + a_Powerup.m_PowerupName);
                    }
                }
                break;
            case Player_Powerup.TargetType.Team:
                {
                    for (int _J = 0; _J < Players.Count; ++_J)
                    {
                        for (int _I = 0; _I < m_PlayerHealthBars.Length; ++_I)
                        {
                            if (m_PlayerHealthBars[_I].m_Player != null && m_PlayerHealthBars[_I].m_Player.m_Allegiance == a_TriggeringPlayer.m_Allegiance)
                            {
                                m_PlayerHealthBars[_I].m_PowerupManager.ApplyPowerup(a_Powerup);
                            }
                        }
                        if (Players[_J].m_Allegiance == a_TriggeringPlayer.m_Allegiance)
                        {
                            // ReceivePowerup is called only on combatants that are not networked.
                            if (!Players[_J].IsNetworkedPlayer)
                            {
                                Players[_J].ReceivePowerup(a_Powerup);
                            }
                            if (a_Announce && !Players[_J].IsNetworkedPlayer)
                            {
                                DisplayAnnouncement("Gained " + a_Powerup.m_PowerupName);
                            }
                        }
                    }
                }
                break;
            case Player_Powerup.TargetType.All_Players:
                for (int _J = 0; _J < Players.Count; ++_J)
                {
                    if (!Players[_J].IsNetworkedPlayer)
                    {
                        Players[_J].ReceivePowerup(a_Powerup);
                    }
                    for (int _I = 0; _I < m_PlayerHealthBars.Length; ++_I)
                    {
                        if (m_PlayerHealthBars[_I].m_Player != null)
                        {
                            m_PlayerHealthBars[_I].m_PowerupManager.ApplyPowerup(a_Powerup);
                        }
                    }
                    if (a_Announce && !Players[_J].IsNetworkedPlayer)
                    {
                        DisplayAnnouncement("Gained " + a_Powerup.m_PowerupName);
                    }
                }
                break;
        }
    }

    public void DisplayAnnouncement(string a_Annoucement)
    {
        // Without a label, announcements are dropped. Otherwise the text is queued and a single
        // routine works through the queue, with m_Announcing preventing a second one.
        if (m_AnnoucementLabel != null)
        {
            m_AnnoucementQueue.Add(a_Annoucement);
            if (!m_Announcing)
            {
                StartCoroutine(AnnoucementRoutine());
            }
        }
    }

    /// <summary>
    /// True while AnnoucementRoutine is running.
    /// </summary>
    bool m_Announcing = false;
    private System.Collections.IEnumerator AnnoucementRoutine()
    {
        m_Announcing = true;
        string _Annoucement = string.Empty;
        while (m_AnnoucementQueue.Count > 0)
        {
            // The label is hidden, given the next text, shown at zero alpha and faded in over 0.25
            // seconds.
            m_AnnoucementLabel.gameObject.SetActive(false);
            _Annoucement = m_AnnoucementQueue[0];
            m_AnnoucementLabel.text = _Annoucement;
            m_AnnoucementLabel.gameObject.SetActive(true);
            m_AnnoucementLabel.alpha = 0f;
            TweenAlpha.Begin(m_AnnoucementLabel.gameObject, 0.25f, 1f);
            // Each message takes about 2.75 seconds: a 2.5 second hold that includes the fade-in,
            // then a 0.25 second fade-out; three queued messages take about 8.25 seconds.
            yield return new WaitForSeconds(2.5f);
            TweenAlpha.Begin(m_AnnoucementLabel.gameObject, 0.25f, 0f);
            yield return new WaitForSeconds(0.25f);
            // A text is removed only after it has been shown, so texts added meanwhile are shown
            // by this same loop; Remove drops the first equal string, which is the head.
            m_AnnoucementQueue.Remove(_Annoucement);
            m_AnnoucementLabel.gameObject.SetActive(false);
        }
        m_Announcing = false;
    }

    public void AnnounceRespawn(PhotonPlayer a_Player, int a_RespawnTimer)
    {
        // Every bar whose PhotonPlayer is the given player gets its own counter.
        for (int _I = 0; _I < m_PlayerHealthBars.Length; ++_I)
        {
            if (m_PlayerHealthBars[_I].m_PhotonPlayer == a_Player)
            {
                StartCoroutine(RespawnCounter(m_PlayerHealthBars[_I], a_RespawnTimer));
            }
        }
    }

    public void SpawnBuff(int a_ID, int a_PoolID)
    {
        // a_ID is the array index that Awake wrote into each manager's m_ID.
        m_BuffManagers[a_ID].SpawnBuff(a_PoolID);
    }

    private System.Collections.IEnumerator RespawnCounter(MultiplayerPlayerHealth a_PlayerBar, int a_RespawnTimer)
    {
        a_PlayerBar.m_RespawnTimer.text = a_RespawnTimer.ToString();
        a_PlayerBar.m_RespawnTimer.gameObject.SetActive(true);
        // Counts down by one each second from the given value to zero inclusive, then hides; for
        // example, 3 shows 3, 2, 1 and 0 and hides after four seconds.
        while (a_RespawnTimer >= 0)
        {
            a_PlayerBar.m_RespawnTimer.text = a_RespawnTimer.ToString();
            a_RespawnTimer--;
            yield return new WaitForSeconds(1f);
        }
        a_PlayerBar.m_RespawnTimer.gameObject.SetActive(false);
    }

    public DatabaseItem[] GetRewardsAsItems(adv_ItemStructs.Rarity[] a_Rarities)
    {
        List<DatabaseItem> _Rewards = new List<DatabaseItem>();
        int _PlayerLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        // The level used for the lookup is capped at 40, so a level 55 player draws from the level
        // 40 pool.
        int _PlayerLevelBounded = Mathf.Min(_PlayerLevel, 40);
        for (int _I = 0; _I < a_Rarities.Length; ++_I)
        {
            DatabaseItem[] _PossibleItems = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItemRarity(a_Rarities[_I], _PlayerLevelBounded);

            // Integer Random.Range excludes its upper bound, so any index of the candidate array
            // can be picked.
            _Rewards.Add(_PossibleItems[Random.Range(0, _PossibleItems.Length)]);
        }
        return _Rewards.ToArray();
    }

    public DatabaseItem[] ProcessPossibleItems(DatabaseItem[] a_Items)
    {
        List<DatabaseItem> _CurReward = new List<DatabaseItem>();
        List<string> _TempReward = new List<string>();

        // A legendary the player already owns, or one already given earlier in the same batch, is
        // swapped for a token item; other rarities pass through unchanged. For example, two copies
        // of an unowned legendary give the item once and a token once.
        foreach (DatabaseItem _Item in a_Items)
        {
            if (_Item.GetItemRarity() == (int)adv_ItemStructs.Rarity.LEGENDARY)
            {
                if (adv_InventoryManager.m_InventManager.HasItem(_Item.GetItemTag()) || _TempReward.Contains(_Item.GetItemTag()))
                {

                    // The token is a new item with only its tag set, to TOKEN_ITEM_TAG.
                    DatabaseItem _Token = new DatabaseItem();
                    _Token.SetItemTag(TOKEN_ITEM_TAG);
                    _CurReward.Add(_Token);
                }
                else
                {
                    _TempReward.Add(_Item.GetItemTag());
                    _CurReward.Add(_Item);
                }
            }
            else
            {
                _TempReward.Add(_Item.GetItemTag());
                _CurReward.Add(_Item);
            }
        }

		return _CurReward.ToArray();
    }
}
