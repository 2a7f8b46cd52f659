/*
 * Runs the Photon room side of the game's multiplayer and courtyard scenes. It assigns each player
 * a lasting slot through a comma-separated room property, spawns the local and remote player
 * characters once a scene loads, and keeps per-player readiness lists (loaded, prepared, in
 * position, clicked ready) that raise static events when every player in the room is counted.
 * Public methods broadcast RPCs through m_PhotonView, and the private [PunRPC] handlers apply them
 * on each client. Enemies get locally assigned numeric IDs that the RPCs and the serialization
 * stream use to address them, and OnPhotonSerializeView streams only changed enemy state, with a
 * full resync every three seconds. Spawn requests, wave tags and pool setups that arrive before a
 * scene is ready are cached and replayed when it loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerPhotonManager : MonoBehaviour
{
	/// <summary>
	/// Handle returned by LoadingScreen.ShowLoadingScreen. -1 means this manager has no loading
	/// screen showing, and the field goes back to -1 whenever the screen is hidden.
	/// </summary>
	private int m_LoadingScreenID = -1;
	
	/// <summary>
	/// The one view that every RPC in this class is sent and received through.
	/// </summary>
	public PhotonView m_PhotonView;
	
	/// <summary>
	/// Readiness tallies, each compared with NumPlayersInRoom; when a list's count equals the
	/// room's player count, the matching "all players" event fires. Every client fills its own
	/// copies from broadcast RPCs.
	/// </summary>
	private List<PhotonPlayer> m_PlayersLoadedLevel = new List<PhotonPlayer>();
	private List<PhotonPlayer> m_PlayersPreparedForNextWave = new List<PhotonPlayer>();
	private List<PhotonPlayer> m_PlayersInPosition = new List<PhotonPlayer>();
	private List<PhotonPlayer> m_PlayersClickedReadyForNextWave = new List<PhotonPlayer>();
	/// <summary>
	/// Spawn requests that arrived while no multiplayer scene was loaded or while a replay level
	/// was loading. The level-load methods replay them.
	/// </summary>
	private List<SpawnPlayersData> m_SpawnPlayersData = new List<SpawnPlayersData>();
	
	/// <summary>
	/// Networked enemies in registration order. AddNetworkedCombatant gives each one the previous
	/// last ID plus one, so IDs rise along the list.
	/// </summary>
	public List<Combatant> m_EnemyCombatants = new List<Combatant>();
	/// <summary>
	/// The subset of m_EnemyCombatants that is currently active. OnPhotonSerializeView writes only
	/// these.
	/// </summary>
	private List<Combatant> m_ActiveEnemyCombatants = new List<Combatant>();
	
	/// <summary>
	/// Every spawned player character, local and remote. Entries are matched to players through
	/// m_MultiplayerController.m_PhotonPlayerOwner.
	/// </summary>
	public List<PlayerCombatant> m_PlayerCombatants = new List<PlayerCombatant>();
	
	/// <summary>
	/// Character names indexed by room slot (the position in RoomIndexString). Slots not yet filled
	/// hold null.
	/// </summary>
	private List<string> m_CachedPlayerNamesInLevel = new List<string>();
	/// <summary>
	/// Guards the one-time retry in GetNetworkedCombatantByID. Both level-load methods reset it.
	/// </summary>
	public bool m_HasTriedRespawningEnemies = false;
	
	public float m_MultiplayerEnemyLerpAmount = 10.0f;
	/// <summary>
	/// While true, TrySpawnPlayer caches incoming spawns instead of spawning. OnLevelWasLoaded
	/// clears it when a raid, PvP or courtyard scene finishes loading.
	/// </summary>
	public static bool m_LoadingReplayLevelInProgress = false;
	
	public bool m_ReplayMP2 = false;
	
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one that static helpers such as
	/// SendDebugMessage reach.
	/// </summary>
	private static MultiplayerPhotonManager m_Instance = null;
	public static MultiplayerPhotonManager Instance
	{
		get
		{
			return m_Instance;
		}
	}
	
	public static bool IsInRoom
	{
		get
		{
			// PhotonNetwork.room is null whenever the client is not in a room.
			return (PhotonNetwork.room != null);
		}
	}
	
	public static bool IsHost
	{
		get
		{
			// The master client acts as host. This can change when the current master leaves, and
			// OnPhotonPlayerDisconnected handles that case.
			return (PhotonNetwork.isMasterClient);
		}
	}
	
	public static int NumPlayersInRoom
	{
		get
		{
			// Reads PhotonNetwork.room directly, so callers must be in a room. Every "all players"
			// check compares a readiness list against this count.
			return (PhotonNetwork.room.playerCount);
		}
	}
	
	/// <summary>
	/// Empties every per-session list at once, including the combatant registries, so lookups by ID
	/// find nothing until combatants are registered again.
	/// </summary>
	public void ResetAllVariables()
	{
		m_PlayersLoadedLevel.Clear();
		m_PlayersPreparedForNextWave.Clear();
		m_PlayersInPosition.Clear();
		m_PlayersClickedReadyForNextWave.Clear();
		m_SpawnPlayersData.Clear();
		m_EnemyCombatants.Clear();
		m_ActiveEnemyCombatants.Clear();
		m_PlayerCombatants.Clear();
		m_CachedPlayerNamesInLevel.Clear();
	}
	
	public void ResetPlayersLoadedList()
	{
		m_PlayersLoadedLevel.Clear();
	}
	
	public void FilterNullsFromPlayerCombatantList()
	{
		// Iterates a copy because removing from m_PlayerCombatants while enumerating it would
		// throw. The null test also catches player objects that Unity has destroyed.
		List<PlayerCombatant> _Copy = new List<PlayerCombatant>(m_PlayerCombatants);
		foreach (PlayerCombatant _PCombatant in _Copy)
		{
			if (_PCombatant == null)
			{
				m_PlayerCombatants.Remove(_PCombatant);
			}
		}
	}
	
	public void RemoveAllFromPlayersLoadedLevelButMe()
	{
		// Keeps only the local player. After RemoveAt the next entry shifts into slot i, so i
		// steps back to test it. With [remote, local, remote], index 0 is removed, the local
		// player now at index 0 is kept, and the remote now at index 1 is removed.
		for (int i = 0; i < m_PlayersLoadedLevel.Count; i++)
		{
			if (!m_PlayersLoadedLevel[i].isLocal)
			{
				m_PlayersLoadedLevel.RemoveAt(i);
				i--;
			}
		}
	}
	
	public string GetCachedPlayerName(int a_Index)
	{
		// Any index outside the list gives null, including slots that OnPhotonPlayerConnected
		// never filled.
		if (a_Index >= 0 && a_Index < m_CachedPlayerNamesInLevel.Count)
		{
			return m_CachedPlayerNamesInLevel[a_Index];
		}
		return null;
	}
	
	/// <summary>
	/// Static events fired by the private raisers below. Each "All" event fires every time a check
	/// finds the list count equal to NumPlayersInRoom, both when a player is added and when one
	/// leaves.
	/// </summary>
	public static event Action<PhotonPlayer> OnPlayerLoadedMultiplayerLevel;
	public static event Action OnAllPlayersLoadedMultiplayerLevel;
	public static event Action<PhotonPlayer> OnPlayerPreparedForNextWave;
	public static event Action OnAllPlayersPreparedForNextWave;
	public static event Action<PhotonPlayer> OnPlayerInPosition;
	public static event Action OnAllPlayersInPosition;
	public static event Action<PhotonPlayer> OnPlayerClickedReadyForNextWave;
	public static event Action OnAllPlayersClickedReadyForNextWave;

	private static void OnPlayerLoadedMultiplayerLevelEvent(PhotonPlayer a_Player)
	{
		// The subscriber test comes first because invoking an event with no handlers would throw a
		// null reference exception; every raiser below follows the same pattern.
		if (OnPlayerLoadedMultiplayerLevel != null)
		{
			OnPlayerLoadedMultiplayerLevel(a_Player);
		}
	}
	
	private static void OnAllPlayersLoadedMultiplayerLevelEvent()
	{
		if (OnAllPlayersLoadedMultiplayerLevel != null)
		{
			OnAllPlayersLoadedMultiplayerLevel();
		}
	}
	
	private static void OnPlayerPreparedForNextWaveEvent(PhotonPlayer a_Player)
	{
		Debug.LogWarning("Player [" + a_Player.name + "] is prepared for next wave!");
		if (OnPlayerPreparedForNextWave != null)
		{
			OnPlayerPreparedForNextWave(a_Player);
		}
	}
	
	private static void OnAllPlayersPreparedForNextWaveEvent()
	{
		Debug.LogWarning("All players are now prepared for the next wave!");
		if (OnAllPlayersPreparedForNextWave != null)
		{
			OnAllPlayersPreparedForNextWave();
		}
	}
	
	private static void OnPlayerInPositionEvent(PhotonPlayer a_Player)
	{
		if (OnPlayerInPosition != null)
		{
			OnPlayerInPosition(a_Player);
		}
	}
	
	private static void OnAllPlayersInPositionEvent()
	{
		Debug.LogWarning("All players are now in position!");
		if (OnAllPlayersInPosition != null)
		{
			OnAllPlayersInPosition();
		}
	}
	
	private static void OnPlayerClickedReadyForNextWaveEvent(PhotonPlayer a_Player)
	{
		Debug.LogWarning("Player [" + a_Player.name + "] clicked ready for the next wave!");
		if (OnPlayerClickedReadyForNextWave != null)
		{
			OnPlayerClickedReadyForNextWave(a_Player);
		}
	}
	
	private static void OnAllPlayersClickedReadyForNextWaveEvent()
	{
		Debug.LogWarning("All players have clicked ready for the next wave!");
		if (OnAllPlayersClickedReadyForNextWave != null)
		{
			OnAllPlayersClickedReadyForNextWave();
		}
	}
	
	void Awake()
	{                       
		// Registers the singleton before any other scene code can reach Instance.
		m_Instance = this;
		// Adds this GameObject to PhotonNetwork.SendMonoMessageTargets so that Photon callbacks
		// such as OnPhotonPlayerConnected, OnPhotonPlayerDisconnected and OnDisconnectedFromPhoton
		// reach this component. OnDestroy removes it again.
		AddPhotonEventListener(gameObject);
		
		// Starts the three-second timer that sets m_Resync, which the next outgoing serialization
		// consumes.
		StartCoroutine(ResyncRoutine());
	}
	
	void OnDestroy()
	{
		RemovePhotonEventListener(gameObject);
	}
	
	/// <summary>
	/// Unity scene-load callback that picks the setup path for the loaded scene type. Raid and PvP
	/// scenes clear the replay flag before spawning, so TrySpawnPlayer then spawns directly instead
	/// of caching.
	/// </summary>
	void OnLevelWasLoaded(int a_LevelID)
	{
		Helper.UpdateMultiplayerSceneCheck();
		
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
		{
			m_LoadingReplayLevelInProgress = false;
			LoadedMultiplayerLevel();
		}
		else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			m_LoadingReplayLevelInProgress = false;
			LoadedMultiplayerLevel2();
		}
		else if (Helper.InCourtyardScene())
		{
			// In the courtyard only the loaded tally and the replay flag are reset here; player
			// spawning there goes through CourtyardLevelReady.
			m_PlayersLoadedLevel.Clear();
			m_LoadingReplayLevelInProgress = false;
		}
		else
		{
			// Default PhotonPlayer list
			m_PlayersLoadedLevel = new List<PhotonPlayer>();
			
			// Enemy collisions back on
			EnemiesIgnoreSelfCollisions(false);
		}
		
		// Loading either of these two named scenes discards cached spawn requests and the prepared
		// tally, so stale requests from an earlier room are not replayed.
		if (JALVIBEXApplication.loadedLevelName == "scQuickNavWindow" || JALVIBEXApplication.loadedLevelName == "scGreenCloak_Courtyard")
		{
			ResetSpawnPlayerData();
		}
	}
	
	public static int GetPhotonPlayerIndex(PhotonPlayer a_PhotonPlayer)
	{
		// This determines the index of this PhotonPlayer by searching the room
		int _Index = GetPlayerIndex(a_PhotonPlayer, RoomIndexString);
		// The player is not in RoomIndexString yet, so this returns the slot it would get (the
		// first empty entry, or the end) without writing it to the room. An empty string splits
		// into one unparsable entry, which becomes an empty slot at index 0.
		if (_Index == -1)
		{
			// Get index based on position in skeleton array
			return GetNextValidIndexForNewPlayer(a_PhotonPlayer, RoomIndexString);
		}
		
		// Found player index
		return _Index;
	}
	
	private void LoadedMultiplayerLevel()
	{
		// Lets GetNetworkedCombatantByID retry pool setup once more in this level.
		m_HasTriedRespawningEnemies = false;
		
		// Clean up combatants from last round
		ClearNetworkedCombatants();
		// Fresh name table for this level. OnPhotonPlayerConnected fills slots as players join.
		m_CachedPlayerNamesInLevel = new List<string>();
		
		// Just finished loading Multiplayer Raid Level, ready to go!
		PhotonNetwork.isMessageQueueRunning = true;
		// Sent after the message queue is resumed on the line above. It goes to every client,
		// including this one, and is only logged.
		SendDebugMessage("Just finished loading into Multiplayer Level!");
		
		// Replays wave tags that arrived by RPC before MultiplayerRoomManager existed (see
		// PhotonSetCurrentAndNextWaveTags). Only the latest cached set is kept.
		if (m_CachedWaveTagData != null)
		{
			PhotonSetCurrentAndNextWaveTags(m_CachedWaveTagData.m_CurrentWaveTag, m_CachedWaveTagData.m_NextWaveTag, m_CachedWaveTagData.m_CurrentCompositionTag, m_CachedWaveTagData.m_NextCompositionTag);
			m_CachedWaveTagData = null;
		}
		
		// Replays a pool setup that arrived before MultiplayerSpawnManager existed. a_WasCached is
		// true, so the prepared and ready entries recorded since then are not cleared.
		if (m_CachedSetupEnemyPools)
		{
			SetupEnemyPoolsNonRPC(m_CachedWithFrameDelay, true);
			m_CachedSetupEnemyPools = false;
		}
		
		int _PVID;
		// Each player allocates one PhotonView ID the first time and stores it as the "pvID"
		// player property. Later level loads, SpawnPlayerFromPhotonPlayer and RespawnPlayer reuse
		// that same ID.
		if (!PhotonNetwork.player.customProperties.ContainsKey("pvID"))
		{
			_PVID = PhotonNetwork.AllocateViewID();
			ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
			_Hash["pvID"] = _PVID;
			PhotonNetwork.player.SetCustomProperties(_Hash);
		}
		else
		{
			_PVID = (int)PhotonNetwork.player.customProperties["pvID"];
		}
		
		// This player's room slot, which chooses its spawn point from MultiplayerSceneHelper.
		int _Index = GetPhotonPlayerIndex(PhotonNetwork.player);
		
		// Network instantiate game for all others
		m_PlayerCombatants.Clear();
		// Broadcasts this player's spawn to everyone, including itself. The combatant list is
		// cleared just before this because TrySpawnPlayer adds every player again as the RPCs
		// arrive.
		m_PhotonView.RPC("TrySpawnPlayer", PhotonTargets.All, MultiplayerSceneHelper.Instance.GetPlayerSpawnPosition(_Index).position, _PVID, PhotonNetwork.player);
		
		// A player joining mid-game never received the other players' earlier TrySpawnPlayer RPCs,
		// so it spawns each of them from their player properties instead.
		if (MultiplayerLobbyManager.m_LoadingIntoGameInProgress)
		{
			for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
			{
				SpawnPlayerFromPhotonPlayer(PhotonNetwork.otherPlayers[i]);
			}
			
			JoinedGameInProgress();
		}
		else if (m_SpawnPlayersData.Count > 0)
		{
			// Spawn any that have already tried
			foreach (SpawnPlayersData _SpawnPlayerData in m_SpawnPlayersData)
			{
				// SpawnPlayer ignores owners already in m_PlayersLoadedLevel, so a request that
				// was both cached and delivered again spawns only once.
				SpawnPlayer(_SpawnPlayerData.m_Position, _SpawnPlayerData.m_PhotonViewID, _SpawnPlayerData.m_Owner);
			}
		}
		
		// Asks every client to resend its local player's full state, so this client receives
		// complete positions (see RequestPlayerPositionResync).
		SendRequestPlayerPositionResync();
		
		// The screen is hidden by HideLoadingScreenDelayed after one second, or earlier by
		// ForceHideLoadingScreen once the local player spawns.
		m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
		StartCoroutine(HideLoadingScreenDelayed(1.0f));
	}
	
	/// <summary>
	/// PvP variant of LoadedMultiplayerLevel. It runs the same spawn sequence but also clears the
	/// clicked-ready tally, and it does not replay cached wave tags or pool setups.
	/// </summary>
	private void LoadedMultiplayerLevel2()
	{
		m_HasTriedRespawningEnemies = false;
		
		// Clean up combatants from last round
		ClearNetworkedCombatants();
		m_CachedPlayerNamesInLevel = new List<string>();
		m_PlayersClickedReadyForNextWave.Clear();
		
		// Just finished loading Multiplayer Raid Level, ready to go!
		PhotonNetwork.isMessageQueueRunning = true;
		SendDebugMessage("Just finished loading into Multiplayer Level 2!");
		
		int _PVID;
		if (!PhotonNetwork.player.customProperties.ContainsKey("pvID"))
		{
			_PVID = PhotonNetwork.AllocateViewID();
			ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
			_Hash["pvID"] = _PVID;
			PhotonNetwork.player.SetCustomProperties(_Hash);
		}
		else
		{
			_PVID = (int)PhotonNetwork.player.customProperties["pvID"];
		}
		
		int _Index = GetPhotonPlayerIndex(PhotonNetwork.player);
		
		// Network instantiate game for all others
		m_PlayerCombatants.Clear();
		m_PhotonView.RPC("TrySpawnPlayer", PhotonTargets.All, MultiplayerSceneHelper.Instance.GetPlayerSpawnPosition(_Index).position, _PVID, PhotonNetwork.player);
		
		if (MultiplayerLobbyManager.m_LoadingIntoGameInProgress)
		{
			for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
			{
				SpawnPlayerFromPhotonPlayer(PhotonNetwork.otherPlayers[i]);
			}
			
			JoinedGameInProgress();
		}
		else if (m_SpawnPlayersData.Count > 0)
		{
			// Spawn any that have already tried
			foreach (SpawnPlayersData _SpawnPlayerData in m_SpawnPlayersData)
			{
				SpawnPlayer(_SpawnPlayerData.m_Position, _SpawnPlayerData.m_PhotonViewID, _SpawnPlayerData.m_Owner);
			}
		}
		
		SendRequestPlayerPositionResync();
		
		m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup);
		StartCoroutine(HideLoadingScreenDelayed(1.0f));
	}
	
	/// <summary>
	/// Courtyard counterpart of the level-load setup, called from outside rather than from
	/// OnLevelWasLoaded. It checks CourtyardLobbyManager's mid-game flag and shows no loading
	/// screen.
	/// </summary>
	public void CourtyardLevelReady()
	{
		Debug.LogWarning("Destroying all players in the courtyard!");
		// Removes every existing player object first. In offline mode it also sweeps the scene for
		// PlayerCombatant objects that are not in the list.
		DestroyAllPlayersInCourtyard(PhotonNetwork.offlineMode);

		// Clean up combatants from last round
		ClearNetworkedCombatants();
		m_CachedPlayerNamesInLevel = new List<string>();
		
		// Just finished loading Multiplayer Raid Level, ready to go!
		PhotonNetwork.isMessageQueueRunning = true;
		SendDebugMessage("Just finished loading into Courtyard in an MP room!!");
		
		int _PVID;
		if (!PhotonNetwork.player.customProperties.ContainsKey("pvID"))
		{
			_PVID = PhotonNetwork.AllocateViewID();
			ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
			_Hash["pvID"] = _PVID;
			PhotonNetwork.player.SetCustomProperties(_Hash);
		}
		else
		{
			_PVID = (int)PhotonNetwork.player.customProperties["pvID"];
		}
		
		int _Index = GetPhotonPlayerIndex(PhotonNetwork.player);
		
		// Network instantiate game for all others
		m_PlayerCombatants.Clear();
		m_PhotonView.RPC("TrySpawnPlayer", PhotonTargets.All, MultiplayerSceneHelper.Instance.GetPlayerSpawnPosition(_Index).position, _PVID, PhotonNetwork.player);
		
		if (CourtyardLobbyManager.m_LoadingIntoGameInProgress)
		{
			for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
			{
				SpawnPlayerFromPhotonPlayer(PhotonNetwork.otherPlayers[i]);
			}
			
			JoinedGameInProgress();
		}
		else if (m_SpawnPlayersData.Count > 0)
		{
			// Spawn any that have already tried
			foreach (SpawnPlayersData _SpawnPlayerData in m_SpawnPlayersData)
			{
				SpawnPlayer(_SpawnPlayerData.m_Position, _SpawnPlayerData.m_PhotonViewID, _SpawnPlayerData.m_Owner);
			}
		}
		
		SendRequestPlayerPositionResync();
	}
	
	[ContextMenu("Spawn All Players")]
	public void SpawnAllPlayersInCourtyard()
	{
		// Spawns only the other players; the local player comes from its own TrySpawnPlayer
		// broadcast.
		for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
		{
			SpawnPlayerFromPhotonPlayer(PhotonNetwork.otherPlayers[i]);
		}
	}
	
	private void SpawnPlayerFromPhotonPlayer(PhotonPlayer a_PlayerToSpawn)
	{
		// The slot from RoomIndexString, or the predicted slot, chooses the spawn point.
		int _Index = GetPhotonPlayerIndex(a_PlayerToSpawn);
		// -1 is passed on when the player never stored "pvID"; the error below records that case.
		int _PVID = -1;
		if (a_PlayerToSpawn.customProperties.ContainsKey("pvID"))
		{
			_PVID = (int)a_PlayerToSpawn.customProperties["pvID"];
		}
		else
		{
			Debug.LogError("Player [" + a_PlayerToSpawn.name + "] doesnt have a View ID set. Can't reliably spawn them!");
		}
		
		SpawnPlayer(MultiplayerSceneHelper.Instance.GetPlayerSpawnPosition(_Index).position, _PVID, a_PlayerToSpawn);
	}
	
	public void DestroyAllPlayersInCourtyard(bool a_DoBackupDestroy = false)
	{
		if (m_PlayerCombatants != null)
		{
			// Destroyed entries are collected and removed after the loop, because removing inside
			// the index loop would skip the entry that follows.
			List<PlayerCombatant> _DestroyedPlayers = new List<PlayerCombatant>();
			for (int i = 0; i < m_PlayerCombatants.Count; i++)
			{
				PlayerCombatant _PlayerCombatant = m_PlayerCombatants[i];
				if (_PlayerCombatant != null && _PlayerCombatant.m_MultiplayerController != null && _PlayerCombatant.m_MultiplayerController.gameObject != null)
				{
					Destroy(_PlayerCombatant.m_MultiplayerController.gameObject);
					_DestroyedPlayers.Add(_PlayerCombatant);
				}
			}
			
			for (int i = 0; i < _DestroyedPlayers.Count; i++)
			{
				m_PlayerCombatants.Remove(_DestroyedPlayers[i]);
			}
		}

		if (a_DoBackupDestroy)
		{
			// Backup sweep over every PlayerCombatant in the scene, covering objects that never
			// entered m_PlayerCombatants.
			PlayerCombatant[] _AllPlayerCombatants = FindObjectsOfType(typeof(PlayerCombatant)) as PlayerCombatant[];
			if (_AllPlayerCombatants != null && _AllPlayerCombatants.Length > 0)
			{
				foreach (PlayerCombatant _PlayerCombatant in _AllPlayerCombatants)
				{
					Destroy(_PlayerCombatant.m_MultiplayerController.gameObject);
				}
			}
		}

		// Clears all tallies and registries after destruction, so the next spawn sequence starts
		// empty.
		ResetAllVariables();
	}
	
	private IEnumerator HideLoadingScreenDelayed(float a_Delay)
	{
		// Waits a_Delay seconds (one second from the level-load methods), then reports completion
		// for the stored ID and forgets it.
		yield return new WaitForSeconds(a_Delay);
		
		LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
		m_LoadingScreenID = -1;
	}
	
	/// <summary>
	/// Hides any active loading screen whatever its ID. With a_Disconnected set, it also makes sure
	/// the disconnect popup appears, through the same handler that Photon calls.
	/// </summary>
	public void ForceHideLoadingScreen(bool a_Disconnected = false)
	{
		if (LoadingScreen.IsLoadingScreenActive)
		{
			Debug.Log("Force hiding loading screen! (MultiplayerPhotonManager)" + a_Disconnected, gameObject);
			LoadingScreen.ForciblyHideLoadingScreen();
			m_LoadingScreenID = -1;
			
			if (a_Disconnected && !MultiplayerErrorPopup.IsVisible())
			{
				Debug.Log("Multiplayer error popup wasn't active, so force setting it on!", gameObject);
				OnDisconnectedFromPhoton();
			}
		}
	}
	
	/// <summary>
	/// Photon callback that runs on every client when someone joins. Only the host writes
	/// RoomIndexString; every client then marks the joiner as in position and records its character
	/// name.
	/// </summary>
	private void OnPhotonPlayerConnected(PhotonPlayer a_Player)
	{
		if (IsHost)
		{
			int _Index = GetPlayerIndex(a_Player, RoomIndexString);
			if (_Index < 0)
			{
				// Didn't find index, must be new player!
				PhotonPlayer[] _PlayerArray = GetPhotonPlayerArrayFromString(RoomIndexString);
				int _NewPlayerIndex = GetNextValidIndexForNewPlayer(a_Player, RoomIndexString);
				// The host gives the joiner the first free slot. With "1,2" and new player ID 5,
				// the array is [p1, p2], the next index is 2, the new length is max(3, 2) = 3, and
				// the string becomes "1,2,5". With "1,,3", slot 1 is reused and the result is
				// "1,5,3".
				PhotonPlayer[] _NewPlayers = new PhotonPlayer[Mathf.Max(_NewPlayerIndex + 1, _PlayerArray.Length)];
				for (int i = 0; i < _PlayerArray.Length; i++)
				{
					_NewPlayers[i] = _PlayerArray[i];
				}
				_NewPlayers[_NewPlayerIndex] = a_Player;
				
				// Now update the string with everything
				string _UpdatedIndexString = CreatePlayerIndexString(_NewPlayers);
				Debug.LogWarning("Player [" + a_Player.name + "] with id [" + a_Player.ID + "] just joined. Updating the index string from [" + RoomIndexString + "] to [" + _UpdatedIndexString + "]. They have been assigned index [" + _NewPlayerIndex + "].");
				
				RoomIndexString = _UpdatedIndexString;
			}
		}
		
		// A joiner counts as in position straight away, so the in-position tally for the current
		// step can still complete.
		NetworkPlayerIsInPositionPhotonPlayer(a_Player);
		
		// If the joiner is not in RoomIndexString as this client currently sees it, the index is
		// -1 and no name is stored.
		int _NewPlayerIndexHere = GetPlayerIndex(a_Player, RoomIndexString);
		if (_NewPlayerIndexHere >= 0)
		{
			// Update name list here, really hacky but thebest that I can think of
			for (int i = m_CachedPlayerNamesInLevel.Count; i <= _NewPlayerIndexHere; i++)
			{
				m_CachedPlayerNamesInLevel.Add(null);
			}
			
			m_CachedPlayerNamesInLevel[_NewPlayerIndexHere] = a_Player.customProperties["charName"].ToString();
		}
	}
	
	private void OnConnectionFail(DisconnectCause a_Cause)
	{
		Debug.LogError("OnConnectionFail with cause [" + a_Cause + "].");
	}
	
	private void OnDisconnectedFromPhoton()
	{
		// Disconnects outside multiplayer scenes are not handled here.
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			return;
		}
		
		Debug.LogWarning("Player just disconnected from photon, probably due to internet connection loss.");
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
		{
			// Reports the raid disconnect with the player count, the wave number as CurrentWaveNum
			// + 1 (so wave 0 is reported as 1), the player level and the database test bucket
			// values.
			AppMeasurementBinding.SpiritAnimals_MultiplayerPlayerDisconnected(Instance.m_PlayerCombatants.Count, MultiplayerRoomManager.Instance.CurrentWaveNum + 1, MultiplayerRoomManager.Instance.GetCurrentWaveName,
				PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, DatabaseUpdater.GetDatabaseABTestName(), DatabaseUpdater.GetDatabaseABIndex(), DatabaseUpdater.GetDatabaseABBucketName(), PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
		}
		else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			int _KillCount = -1;
			int _DeathCount = -1;
			Helper.GetTeamCounts(out _KillCount, out _DeathCount);
			AppMeasurementBinding.SpiritAnimals_PVP_VersusDisconnect(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, _KillCount, _DeathCount);
		}
		
		// Pauses the game until the player presses Exit, which runs ExitMultiplayerFromDisconnect
		// and sets timeScale back to 1.
		Time.timeScale = 0;
		MultiplayerErrorPopup.Show("Error", "Your computer has lost its connection to the server.\nPlease check that you have an active internet connection and try again.", "Exit", ExitMultiplayerFromDisconnect);
	}
	
	private void ExitMultiplayerFromDisconnect()
	{
		Time.timeScale = 1;
		MultiplayerErrorPopup.Hide();
		SettingsPanel.ExitMultiplayerLevel(false);
	}
	
	/// <summary>
	/// Photon callback when another player leaves. The order matters: the slot is read before the
	/// host rebuilds RoomIndexString, the combatant is removed, and only then are the tallies
	/// rechecked, so the remaining players are not left waiting on the one who left.
	/// </summary>
	private void OnPhotonPlayerDisconnected(PhotonPlayer a_Player)
	{
		Debug.Log("~~~ OnPhotonPlayerDisconnected: Player ["+ a_Player.name +" ("+ a_Player.ID +")] ~~~");
		// Slot read before any rewrite of RoomIndexString. It picks which telescope to remove.
		int _Index = GetPhotonPlayerIndex(a_Player);
		if (MultiplayerRoomManager.Instance != null)
		{
			MultiplayerRoomManager.Instance.RemoveTelescope(_Index, MultiplayerRoomManager.Instance.m_AttackableTelescopes);
			MultiplayerGesturesManager.instance.PlayerDisconnected(a_Player);
		}
		else if (MultiplayerRoomManager_Base.Instance != null)
		{
			if (MultiplayerRoomManager2.Instance != null)
			{
				MultiplayerRoomManager2.Instance.RemoveTelescope(_Index);
			}
			else if (AnD_RoomManager.Instance != null)
			{
				AnD_RoomManager.Instance.RemoveTelescope(_Index);
				AnD_RoomManager.Instance.TogglePlayerBalanceChange();
			}
			
			MultiplayerGesturesManager.instance.PlayerDisconnected(a_Player);
		}
		
		// True on the remaining master client, which may have just taken over. It turns enemy self
		// collisions back on and rewrites RoomIndexString.
		if (IsHost)
		{
			Debug.LogWarning("Player [" + a_Player.name + "] with ID [" + a_Player.ID + "] just quit, and I have become the new host!");
			EnemiesIgnoreSelfCollisions(false);
			
			// Update string and send
			PhotonPlayer[] _PlayerArray = GetPhotonPlayerArrayFromString(RoomIndexString);
			string _UpdatedIndexString = CreatePlayerIndexString(_PlayerArray);
			
			Debug.LogWarning("Updating room index string from [" + RoomIndexString + "] to [" + _UpdatedIndexString + "].");
			RoomIndexString = _UpdatedIndexString;
		}
		
		// Remove from combatant list
		RemovePlayerFromCurrentGame(a_Player);
		
		if (MultiplayerRoomManager_Base.Instance != null)
		{
			MultiplayerRoomManager_Base.Instance.m_PlayerJustDisconnected = true;
			// Only the host frees a slot and publishes the free-slot count.
			if (IsHost)
			{
				MultiplayerRoomManager_Base.Instance.m_NumOfFreeSlots++;
				MultiplayerRoomManager_Base.Instance.UpdateFreeSlotsProperty();
			}
			MultiplayerRoomManager_Base.Instance.SetupMultiplayerHealthBars(false);
		}
		
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) || Helper.InCourtyardScene())
		{
			// Each tally is handled the same way. If the leaver was never counted, the remaining
			// count may now equal the room size, so the "all" event fires; if the leaver was
			// counted, the entry is removed so the count stays in step.
			if (!m_PlayersLoadedLevel.Contains(a_Player))
			{
				// This guy hasnt finished loading yet, see if we have everyone else now
				if (m_PlayersLoadedLevel.Count == NumPlayersInRoom)
				{
					OnAllPlayersLoadedMultiplayerLevelEvent();
				}
			}
			else
			{
				m_PlayersLoadedLevel.Remove(a_Player);
			}
			
			// We can also remove them here
			if (!m_PlayersPreparedForNextWave.Contains(a_Player))
			{
				if (AllPlayersPreparedForNextWave())
				{
					OnAllPlayersPreparedForNextWaveEvent();
				}
			}
			else
			{
				m_PlayersPreparedForNextWave.Remove(a_Player);
			}
			
			// We can also remove them here
			if (!m_PlayersInPosition.Contains(a_Player))
			{
				if (AllPlayersInPosition())
				{
					OnAllPlayersInPositionEvent();
				}
			}
			else
			{
				m_PlayersInPosition.Remove(a_Player);
			}
			
			// We can also remove them here
			if (!m_PlayersClickedReadyForNextWave.Contains(a_Player))
			{
				if (AllPlayersClickedReadyForNextWave())
				{
					OnAllPlayersClickedReadyForNextWaveEvent();
				}
			}
			else
			{
				m_PlayersClickedReadyForNextWave.Remove(a_Player);
			}
			
			// Checks for game over one frame later, after the departed player's combatant has left
			// the list.
			StartCoroutine(CheckForGameOverDelayed());
		}
		
		if (IsHost)
		{
			// Host-side recovery when the leaver held up the between-wave flow in a raid. If not
			// everyone had prepared, the wave is forced to start; if everyone had, the host either
			// announces that all players are in position or forces the start.
			if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
			{
				if (MultiplayerRoomManager.Instance.m_IsWaiting)
				{
					// Was waiting in a loot menu, and this guy just quit!
					if (!AllPlayersPreparedForNextWave())
					{
						Debug.LogWarning("Host change between waves and: Not all players are prepared.");
						
						// Need to force the wave to start here instead of waiting for "OnAllPlayersPreparedForNextWaveEvent" - since not everyone is prepared!
						MultiplayerRoomManager.Instance.OnAllPlayersPreparedForNextWave();
					}
					else
					{
						if (AllPlayersInPosition())
						{
							Debug.LogWarning("Host change between waves and: All players are in position.");
							HostNotifyAllPlayersInPosition();
						}
						else
						{
							Debug.LogWarning("Host change between waves and: Not all players are in position.");
							
							// Need to force the wave to start here since not everyone is in position
							MultiplayerRoomManager.Instance.OnAllPlayersPreparedForNextWave();
						}
					}
				}
			}
			else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
			{
				if (!AllPlayersPreparedForNextWave())
				{
					Debug.LogWarning("Host change between waves and: Not all players are prepared.");
				}
			}
		}
	}
	
	private IEnumerator CheckForGameOverDelayed()
	{
		// Raid only. It waits one frame, then calls GameOver when no player combatant is outside
		// the dead zone. With no player combatants at all, the loop never runs and GameOver is
		// still called.
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
		{
			yield return null;
			
			bool _AllDead = true;
			List<PlayerCombatant> _Players = Instance.m_PlayerCombatants;
			for (int i = 0; i < _Players.Count; i++)
			{
				if (!_Players[i].m_InDeadZone)
				{
					_AllDead = false;
					break;
				}
			}

			if (_AllDead)
			{
				Instance.GameOver();
			}
		}
	}

	/// <summary>
	/// Runs on the master client, which JoinedGameInProgress targets, and broadcasts its match
	/// timer and start time to everyone.
	/// </summary>
	[PunRPC]
	private void GetCurrentMatchTime()
	{
		m_PhotonView.RPC("SendCurrentMatchTime", PhotonTargets.All, scrTimeKeeper.Instance.f_time, MultiplayerRoomManager_Base.Instance.m_StartTime);
	}
	
	/// <summary>
	/// A PvP joiner first asks the host for the match time. Both modes then finish mid-game setup
	/// two frames later.
	/// </summary>
	private void JoinedGameInProgress()
	{
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			m_PhotonView.RPC("GetCurrentMatchTime", PhotonTargets.MasterClient);
		}
		
		StartCoroutine(JoinedGameInProgressDelayed());
	}
	
	private IEnumerator JoinedGameInProgressDelayed()
	{
		// Wait for all other scripts to awake and init
		yield return null;
		// The two frames let the other scene scripts run Awake and Start before the room managers
		// hear that a player joined mid-game.
		yield return null;
		
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
		{
			MultiplayerRoomManager_Base.Instance.PlayerJoinedMidGame();
		}
		else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			AnD_RoomManager.Instance.PlayerJoinedMidGame();
		}
	}
	
	[PunRPC]
	private void SendCurrentMatchTime(float a_Time, float a_StartTime, PhotonMessageInfo info)
	{
		// Transit time of this RPC in seconds: PhotonNetwork.time on receipt minus the sender's
		// timestamp. Sent at 120.00 and received at 120.25, the delay passed on with the times is
		// 0.25.
		double _Delay = PhotonNetwork.time - info.timestamp;
		
		if(MultiplayerRoomManager2.Instance != null)
		{
			MultiplayerRoomManager2.Instance.SetCurrentMatchTime(a_Time, a_StartTime, (float)_Delay);
		}
		else if (AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SetCurrentMatchTime(a_Time, a_StartTime, (float)_Delay);
		}
	}
	
	[PunRPC]
	private void TrySpawnPlayer(Vector3 a_Position, int a_PhotonViewID, PhotonPlayer a_Owner)
	{
		// Spawns immediately only when a multiplayer or courtyard scene is loaded and no replay
		// level is loading. Otherwise the request goes into m_SpawnPlayersData for the level-load
		// methods to replay.
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) || Helper.InCourtyardScene())
		{
			// Spawn magic here...
			if (!m_LoadingReplayLevelInProgress)
			{
				SpawnPlayer(a_Position, a_PhotonViewID, a_Owner);
			}
			else
			{
				m_SpawnPlayersData.Add(new SpawnPlayersData(a_Position, a_PhotonViewID, a_Owner));
			}
		}
		else
		{
			// Not loaded to level yet, so cache this and spawn later
			m_SpawnPlayersData.Add(new SpawnPlayersData(a_Position, a_PhotonViewID, a_Owner));
		}
	}
	
	[PunRPC]
	private void ForceRespawnPlayer(Vector3 a_Position, int a_PhotonViewID, PhotonPlayer a_Owner)
	{
		// Replaces an existing character. Unlike TrySpawnPlayer, the request is dropped, not
		// cached, when no suitable scene is loaded or a replay is loading.
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) || Helper.InCourtyardScene())
		{
			// Spawn magic here...
			if (!m_LoadingReplayLevelInProgress)
			{
				SpawnPlayer(a_Position, a_PhotonViewID, a_Owner, true);
			}
		}
	}
	
	/// <summary>
	/// All spawning runs in a coroutine, so a forced respawn can wait a frame for the old object to
	/// be destroyed.
	/// </summary>
	public void SpawnPlayer(Vector3 a_Position, int a_PhotonViewID, PhotonPlayer a_Owner, bool a_Force = false, bool a_WaitFrame = false)
	{
		StartCoroutine(SpawnPlayerCoroutine(a_Position, a_PhotonViewID, a_Owner, a_Force, a_WaitFrame));
	}

	private IEnumerator SpawnPlayerCoroutine(Vector3 a_Position, int a_PhotonViewID, PhotonPlayer a_Owner, bool a_Force, bool a_WaitFrame)
	{
		if (a_WaitFrame)
		{
			yield return null;
		}

		// Sanity checks / corruption cleanup
		if (PhotonNetwork.room == null)
		{
			// With no room the spawn cannot go ahead, so the client is sent back to the courtyard
			// scene through the blank loader and the coroutine stops.
			JALVIBEXApplication.LoadLevelThroughBlank("scGreenCloak_Courtyard");
			yield break;
		}
		
		// For a forced respawn, the owner is removed from the loaded list and its old character is
		// destroyed, so the add-and-instantiate step below runs again for it.
		if (a_Force)
		{
			// If we are forcing respawn, we need to remove the player from the loaded list, in case they havent been removed yet
			if (m_PlayersLoadedLevel.Contains(a_Owner))
			{
				m_PlayersLoadedLevel.Remove(a_Owner);
			}
			
			// Find and remove from player combatant list
			PlayerCombatant _FoundPlayer = null;
			foreach (PlayerCombatant _PCombatant in m_PlayerCombatants)
			{
				if (_PCombatant != null && _PCombatant.m_MultiplayerController.m_PhotonPlayerOwner == a_Owner)
				{
					_FoundPlayer = _PCombatant;
					break;
				}
			}
			
			if (_FoundPlayer != null)
			{
				m_PlayerCombatants.Remove(_FoundPlayer);
				Destroy(_FoundPlayer.m_MultiplayerController.gameObject);
				
				// Unity destroys objects at the end of the frame, so waiting one frame keeps the
				// old and new characters from existing together.
				yield return null;
			}
		}
		else if(CourtyardRoomManager.Instance != null)
		{
			//only move local player to courtyard if we came from a room scene
			if (a_Owner.isLocal)
			{
				// The local player's courtyard position depends on the previous scene. The pet
				// lair scene places it at the bottom or top lair point according to
				// m_EnteredFromBottomLair, the four listed scenes place it at the quests point,
				// and any other scene keeps a_Position.
				string _LastEnvScene = LevelMusicManager.instance.GetLastLoadedLevelForCourtyard();
				if (_LastEnvScene == "scPetLair")
				{
					if(CourtyardRoomManager.m_EnteredFromBottomLair)
					{
						a_Position = CourtyardRoomManager.Instance.m_LairPosition.position;
					}
					else
					{
						a_Position = CourtyardRoomManager.Instance.m_TopLairPosition.position;
					}
				}
				else if (_LastEnvScene == "scGameLevel_Dungeon" || _LastEnvScene == "TreasureRoom" || _LastEnvScene == "Multiplayer01" || _LastEnvScene =="Multiplayer03")
				{
					a_Position = CourtyardRoomManager.Instance.m_QuestsPosition.position;
				}
			}
			else
			{
				// Remote players in the courtyard are placed at this fixed point instead of the
				// position in the request.
				a_Position = new Vector3(200, 0, 200);
			}
		}
		
		// Spawn requests for an owner already loaded are ignored. Forced respawns removed the
		// owner above, so they pass this check.
		if (!m_PlayersLoadedLevel.Contains(a_Owner))
		{
			// Then spawn the new one
			m_PlayersLoadedLevel.Add(a_Owner);
			// Clones the scene's network player template. Initialise then attaches the owner's
			// view ID and position.
			GameObject _NewPlayer = (GameObject)Instantiate(MultiplayerSceneHelper.Instance.m_NetworkPlayerToClone.gameObject);
			
			// Initialise the combat prefab and stuff - should handle eq and pet skills loading and all that good stuff!
			MultiplayerPlayerCharacter _MPC = _NewPlayer.GetComponent<MultiplayerPlayerCharacter>();
			_MPC.Initialise(a_PhotonViewID, a_Owner, a_Position);

			if (_MPC.IsLocalPlayer)
			{
				// See if we are in multiplayer raid or courtyard, and then set the camera follow target accordingly
				if (!Helper.InCourtyardScene())
				{
					// The camera follow target is set only outside the courtyard.
					SetCameraFollowTransform(_MPC.m_PlayerCombatant.transform);
				}
				
				_MPC.RefreshInterestZoneForCourtyard();
				
				_NewPlayer.name = "Photon_LocalPlayer_" + a_Owner.name;
			}
			else
			{
				// And setup player data for remote clients
				_NewPlayer.name = "Photon_RemotePlayer_" + a_Owner.name;
				
				// Player stuff
				PlayerProfileData _PlayerProfile = PlayerProfileData.GetFromJSON(a_Owner.customProperties["profile"].ToString());
				// Remote characters are rebuilt from the JSON strings each owner publishes as the
				// "profile", "appearance", "petData", "equipment", "combat" and "lair" player
				// properties.
				PlayerAppearanceData _PlayerAppearance = PlayerAppearanceData.GetFromJSON(a_Owner.customProperties["appearance"].ToString());
				CurrentPetData _PlayerPet = CurrentPetData.GetFromJSON(a_Owner.customProperties["petData"].ToString());
				PlayerEquipmentData _PlayerEquipment = PlayerEquipmentData.GetFromJSON(a_Owner.customProperties["equipment"].ToString());
				PlayerBaseCombatData _PlayerBaseCombat = PlayerBaseCombatData.GetFromJSON(a_Owner.customProperties["combat"].ToString());
				LairData _PlayerLair = LairData.GetFromJSON(a_Owner.customProperties["lair"].ToString());

				// Finally, set the player up in game
				_MPC.InitialiseAsRemotePlayer(_PlayerProfile, _PlayerAppearance, _PlayerPet, _PlayerEquipment, _PlayerBaseCombat, _PlayerLair);
			}
			
			// Only characters that have a combatant are registered, so lookups by owner and by ID
			// can find them.
			if (_MPC.m_PlayerCombatant != null)
			{
				m_PlayerCombatants.Add(_MPC.m_PlayerCombatant);
			}
			else
			{
				Debug.Log("---- mpc.m_PlayerCombatant = null");
			}
			
			// Activate the player, and start of the raid
			_NewPlayer.SetActive(true);
			
			// When a raid manager exists and the raid has already started, this is a late or
			// returning player. Its state becomes WAITING unless it is DEAD, and the count of
			// players still loading mid-game drops by one.
			if (MultiplayerRoomManager.Instance != null)
			{
				// Save off loaded level, if needed!
				if (MultiplayerRoomManager.Instance.m_Started)
				{
					if ((a_Owner.customProperties["playerState"] as string) != "DEAD")
					{
						// This can happen when the player reconnects, and respawn early on, so we don't want to update his player state, since state will all automatically be handled in OnAllPlayersClickedReadyForNextWaveEvent
						ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
						_Hash["playerState"] = "WAITING";
						a_Owner.SetCustomProperties(_Hash);
					}

					// We can decrement this value now
					MultiplayerRoomManager.Instance.m_PlayersLoadingMidGame--;
				}

				// Finally, setup multiplayer health bars, after a short delay
				StartCoroutine(MultiplayerRoomManager.Instance.DelayedSetupMultiplayerHealthBars(MultiplayerRoomManager.Instance.m_Started));
			}
			else if (MultiplayerRoomManager_Base.Instance != null)
			{
				// Finally, setup multiplayer health bars, after a short delay
				StartCoroutine(MultiplayerRoomManager_Base.Instance.DelayedSetupMultiplayerHealthBars(false));
				// create the player icon
				MultiplayerRoomManager_Base.Instance.AttachPlayerIcon(_MPC.m_PlayerCombatant);
			}
			
			// The per-player event fires first, then the all-loaded check against the room size.
			OnPlayerLoadedMultiplayerLevelEvent(a_Owner);
			
			// Also, check if all players have loaded yet
			if (m_PlayersLoadedLevel.Count == NumPlayersInRoom)
			{
				OnAllPlayersLoadedMultiplayerLevelEvent();
			}

			if (_MPC.IsLocalPlayer)
			{
				// The local player's arrival lifts any loading screen without waiting for
				// HideLoadingScreenDelayed.
				ForceHideLoadingScreen();
			}
			
			if(Helper.InCourtyardScene())
			{
				// Courtyard characters cannot attack, use skills or take damage.
				_MPC.m_PlayerCombatant.m_CanDoMeleeAttack = false;
				_MPC.m_PlayerCombatant.m_CanDoRangedAttack = false;
				_MPC.m_PlayerCombatant.m_CanDoSkill = false;
				_MPC.m_PlayerCombatant.m_CanTakeDamage = false;
			}
		}
	}
	
	public void SpawnPlayerOffline(Vector3 a_Position)
	{
		// Nothing here yet...
	}
	
	private void SetCameraFollowTransform(Transform a_Target)
	{
		MultiplayerSceneHelper.Instance.m_CameraFollowTransform.target = a_Target;
		MultiplayerSceneHelper.Instance.m_CameraFollowTransform.enabled = true;
	}
	
	/// <summary>
	/// Host entry point. Every client, the host included, runs SetupEnemyPools and so clears its
	/// prepared and ready tallies.
	/// </summary>
	public void HostNotifySetupEnemyPools(bool a_WithFrameDelay)
	{
		m_PhotonView.RPC("SetupEnemyPools", PhotonTargets.All, a_WithFrameDelay);
	}
	
	[PunRPC]
	private void SetupEnemyPools(bool a_WithFrameDelay)
	{
		SetupEnemyPoolsNonRPC(a_WithFrameDelay, false);
	}

	/// <summary>
	/// A pool setup requested before MultiplayerSpawnManager existed. LoadedMultiplayerLevel
	/// replays it with the stored frame-delay flag.
	/// </summary>
	private bool m_CachedSetupEnemyPools = false;
	private bool m_CachedWithFrameDelay = false;
	/// <summary>
	/// The latest wave tags received before MultiplayerRoomManager existed; null when nothing is
	/// pending.
	/// </summary>
	private CachedWaveTagData m_CachedWaveTagData;
	private class CachedWaveTagData
	{
		public string m_CurrentWaveTag;
		public string m_NextWaveTag;
		public string m_CurrentCompositionTag;
		public string m_NextCompositionTag;
	}

	/// <summary>
	/// A normal call starts a new round by clearing the prepared and clicked-ready tallies. The
	/// cached replay skips that step, so entries recorded while waiting for the scene are kept. If
	/// the spawn manager is missing, the request is cached instead.
	/// </summary>
	private void SetupEnemyPoolsNonRPC(bool a_WithFrameDelay, bool a_WasCached)
	{
		if (!a_WasCached)
		{
			m_PlayersPreparedForNextWave.Clear();
			m_PlayersClickedReadyForNextWave.Clear();
		}

		if (MultiplayerSpawnManager.instance != null)
		{
			MultiplayerSpawnManager.instance.InitialiseNextEnemyPool(a_WithFrameDelay);
		}
		else
		{
			m_CachedSetupEnemyPools = true;
			m_CachedWithFrameDelay = a_WithFrameDelay;
		}
	}
	
	// Networked enemies have setup enemy pools
	public void EnemyPoolsSetup()
	{
		// Each client broadcasts once its own pools are ready, and every client counts the senders
		// in NetworkEnemyPoolsSetup.
		m_PhotonView.RPC("NetworkEnemyPoolsSetup", PhotonTargets.All);
	}

	[PunRPC]
	private void NetworkEnemyPoolsSetup(PhotonMessageInfo a_PMI)
	{
		// The sender is added as given. The all-prepared event fires when the count equals the
		// room's player count.
		m_PlayersPreparedForNextWave.Add(a_PMI.sender);
		OnPlayerPreparedForNextWaveEvent(a_PMI.sender);
		
		// See if we have all players
		if (AllPlayersPreparedForNextWave())
		{
			OnAllPlayersPreparedForNextWaveEvent();
		}
	}
	
	public bool AllPlayersPreparedForNextWave()
	{
		return (m_PlayersPreparedForNextWave.Count == NumPlayersInRoom);
	}
	
	public void PlayerClickedReadyForNextWave()
	{
		m_PhotonView.RPC("NetworkPlayerClickedReady", PhotonTargets.All);
	}
	
	[PunRPC]
	private void NetworkPlayerClickedReady(PhotonMessageInfo a_PMI)
	{
		m_PlayersClickedReadyForNextWave.Add(a_PMI.sender);
		OnPlayerClickedReadyForNextWaveEvent(a_PMI.sender);
		
		// See if we have all players
		if (AllPlayersClickedReadyForNextWave())
		{
			OnAllPlayersClickedReadyForNextWaveEvent();
		}
	}
	
	public bool AtLeastOnePlayerClickedReadyForNextWave()
	{
		return (m_PlayersClickedReadyForNextWave.Count >= 1);
	}
	
	public bool AllPlayersClickedReadyForNextWave()
	{
		return (m_PlayersClickedReadyForNextWave.Count == NumPlayersInRoom);
	}
	
	public void SendEnemiesToSpawnId(List<int> a_EnemiesToSpawnId)
	{
		List<string> _EnemiesToSpawnIdList = new List<string>();
		
		foreach (int _IntValue in a_EnemiesToSpawnId)
		{
			_EnemiesToSpawnIdList.Add(_IntValue.ToString());
		}
		
		// IDs travel as one comma-separated string, so [3, 7, 12] becomes "3,7,12". An empty list
		// gives an empty string, which the receiver ignores.
		string _EnemiesToSpawnIdString = string.Join(",", _EnemiesToSpawnIdList.ToArray());
		
		// Sent to the other clients only, since the sender already has the list.
		m_PhotonView.RPC("UpdateEnemiesToSpawnId", PhotonTargets.Others, _EnemiesToSpawnIdString);
	}
	
	[PunRPC]
	private void UpdateEnemiesToSpawnId(string a_EnemiesToSpawnIdString)
	{
		if (!string.IsNullOrEmpty(a_EnemiesToSpawnIdString))
		{
			string[] _EnemiesToSpawnIdStringArray = a_EnemiesToSpawnIdString.Split(',');
			List<int> _EnemiesToSpawnId = new List<int>();
			
			foreach (string _Value in _EnemiesToSpawnIdStringArray)
			{
				// int.Parse throws on any piece that is not an integer. Strings built by
				// SendEnemiesToSpawnId contain only integers and commas.
				_EnemiesToSpawnId.Add(int.Parse(_Value));
			}
			
			MultiplayerRoomManager.Instance.SetEnemiesToSpawnId(_EnemiesToSpawnId);
		}
	}

	public void HostSendFinishWave()
	{
		m_PhotonView.RPC("NetworkFinishWave", PhotonTargets.All);
	}
	
	[PunRPC]
	private void NetworkFinishWave()
	{
		// Clearing the in-position tally here starts a fresh count for the next step on every
		// client.
		m_PlayersInPosition.Clear();
		MultiplayerRoomManager.Instance.NetworkFinishWave();
	}

	public void HostNotifyPlayersMoveToNextSection()
	{
		m_PhotonView.RPC("NetworkMoveToNextSection", PhotonTargets.All);
	}

	public void ShowBanner()
	{
		m_PhotonView.RPC("NetworkShowBanner", PhotonTargets.All);
	}
	
	[PunRPC]
	private void NetworkShowBanner()
	{
		MultiplayerRoomManager.Instance.NetworkShowNewWaveBanner();
	}
	
	public void ShowBossBanner(string a_BossName)
	{
		m_PhotonView.RPC("NetworkShowBossBanner", PhotonTargets.All, a_BossName);
	}
	
	[PunRPC]
	private void NetworkShowBossBanner(string a_BossName)
	{
		MultiplayerRoomManager.Instance.NetworkShowBossBanner(a_BossName);
	}
	
	[PunRPC]
	private void NetworkMoveToNextSection()
	{
		// Clears the in-position tally for the next section before the room manager moves everyone
		// on.
		m_PlayersInPosition.Clear();
		MultiplayerRoomManager.Instance.NetworkMoveToNextSection();
	}

	public void NotifyPlayerInPosition()
	{
		m_PhotonView.RPC("NetworkPlayerIsInPosition", PhotonTargets.All);
	}

	[PunRPC]
	private void NetworkPlayerIsInPosition(PhotonMessageInfo a_PMI)
	{
		NetworkPlayerIsInPositionPhotonPlayer(a_PMI.sender);
	}
	
	private void NetworkPlayerIsInPositionPhotonPlayer(PhotonPlayer a_Player)
	{
		// A repeated report is not added twice, but the events still fire, so listeners can see
		// the same player more than once.
		if (!m_PlayersInPosition.Contains(a_Player))
		{
			m_PlayersInPosition.Add(a_Player);
		}
		else
		{
			Debug.LogWarning("in position repeated for " + a_Player.name);
		}
		OnPlayerInPositionEvent(a_Player);
		
		// See if we have all players
		if (AllPlayersInPosition())
		{
			OnAllPlayersInPositionEvent();
		}
	}
	
	public bool AllPlayersInPosition()
	{
		return (m_PlayersInPosition.Count == NumPlayersInRoom);
	}

	public void HostNotifyAllPlayersInPosition()
	{
		// Only the master client broadcasts this; on any other client the call does nothing. The
		// two override and clicked-ready notifications below use the same guard.
		if (IsHost)
		{
			m_PhotonView.RPC("NetworkAllPlayersInPosition", PhotonTargets.All);
		}
	}

	[PunRPC]
	private void NetworkAllPlayersInPosition()
	{
		MultiplayerRoomManager.Instance.NetworkAllPlayersInPosition();
	}

	public void HostNotifyAllPlayersClickedReadyAutomaticOverride()
	{
		if (IsHost)
		{
			m_PhotonView.RPC("NetworkAllPlayersClickedReadyAutomaticOverride", PhotonTargets.All);
		}
	}

	[PunRPC]
	private void NetworkAllPlayersClickedReadyAutomaticOverride()
	{
		MultiplayerRoomManager.Instance.NetworkAllPlayersClickedReadyAutomaticOverride();
	}

	public void HostNotifyAllPlayersClickedReady()
	{
		if (IsHost)
		{
			m_PhotonView.RPC("NetworkAllPlayersClickedReady", PhotonTargets.All);
		}
	}

	[PunRPC]
	private void NetworkAllPlayersClickedReady()
	{
		MultiplayerRoomManager.Instance.NetworkAllPlayersClickedReady();
	}

	public void GameOver()
	{
		ExitGames.Client.Photon.Hashtable _Props;
		_Props = new ExitGames.Client.Photon.Hashtable();
		// Marks the room with a "gameOver" property, which anyone reading room properties later
		// will see, and tells every client through NetworkGameOver.
		_Props["gameOver"] = "t";
		PhotonNetwork.room.SetCustomProperties(_Props);
		m_PhotonView.RPC("NetworkGameOver", PhotonTargets.All);
	}
	
	[PunRPC]
	private void NetworkGameOver()
	{
		// Ignored outside multiplayer scenes.
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			MultiplayerRoomManager_Base.Instance.NetworkGameOver();
		}
	}
	
	public void HostSetCurrentAndNextWaveTags(DatabaseMultiplayerEnemySpecies a_CurrentSpecies, DatabaseMultiplayerEnemySpecies a_NextSpecies, DatabaseMultiplayerWaveComposition a_CurrentComposition, DatabaseMultiplayerWaveComposition a_NextComposition)
	{
		// Create hash
		ExitGames.Client.Photon.Hashtable _Props;
		// The host stores the four tags as room properties and also broadcasts them. Clients whose
		// room manager is missing cache them in PhotonSetCurrentAndNextWaveTags.
		_Props = new ExitGames.Client.Photon.Hashtable();
		
		// Add properties to hash
        _Props["currWave"] = a_CurrentSpecies.GetEnemyWaveTag();
		_Props["nextWave"] = a_NextSpecies.GetEnemyWaveTag();
		_Props["currComp"] = a_CurrentComposition.GetMultiplayerWaveTag();
		_Props["nextComp"] = a_NextComposition.GetMultiplayerWaveTag();
		
		// Ask photon to update these custom properties for this room, if we are the host (Important!)
		PhotonNetwork.room.SetCustomProperties(_Props);

		// Then send message to everyone else not in command to force the wave tag to catch up if we lost connection
		m_PhotonView.RPC("PhotonSetCurrentAndNextWaveTags", PhotonTargets.All, a_CurrentSpecies.GetEnemyWaveTag(), a_NextSpecies.GetEnemyWaveTag(), a_CurrentComposition.GetMultiplayerWaveTag(), a_NextComposition.GetMultiplayerWaveTag());
	}
	
	[PunRPC]
	private void PhotonSetCurrentAndNextWaveTags(string a_CurrentWaveTag, string a_NextWaveTag, string a_CurrentCompositionTag, string a_NextCompositionTag)
	{
		if (MultiplayerRoomManager.Instance != null)
		{
			// If MultiplayerRoomManager loaded, set the data now!
			MultiplayerRoomManager.Instance.SetCurrentAndNextWaveData(a_CurrentWaveTag, a_NextWaveTag, a_CurrentCompositionTag, a_NextCompositionTag);
		}
		else
		{
			// The manager is not loaded yet, so these tags are kept, replacing any earlier cached
			// set, until LoadedMultiplayerLevel replays them.
			m_CachedWaveTagData = new CachedWaveTagData();
			m_CachedWaveTagData.m_CurrentWaveTag = a_CurrentWaveTag;
			m_CachedWaveTagData.m_NextWaveTag = a_NextWaveTag;
			m_CachedWaveTagData.m_CurrentCompositionTag = a_CurrentCompositionTag;
			m_CachedWaveTagData.m_NextCompositionTag = a_NextCompositionTag;
		}
	}
	
	/// <summary>
	/// Matches by Photon player ID and keeps the last match. The character object is destroyed only
	/// in the courtyard or PvP; in a raid it is only removed from the list.
	/// </summary>
	public void RemovePlayerFromCurrentGame(PhotonPlayer a_Player)
	{
		// Find associated PlayerCombatant
		PlayerCombatant _FoundPlayer = null;
		foreach (PlayerCombatant _PCombatant in m_PlayerCombatants)
		{
			if (_PCombatant != null && _PCombatant.m_MultiplayerController.m_PhotonPlayerOwner.ID == a_Player.ID)
			{
				_FoundPlayer = _PCombatant;
			}
		}
		
		// Then remove from list
		if (_FoundPlayer != null)
		{
			m_PlayerCombatants.Remove(_FoundPlayer);
			
			if(Helper.InCourtyardScene() || Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
			{
				Destroy(_FoundPlayer.m_MultiplayerController.gameObject);
			}
		}
	}
	
	public Combatant GetNetworkedCombatantByID(int a_EnemyID)
	{
		// Enemy and player combatants share one ID space: enemies are searched first, then
		// players. Negative IDs, and any call outside a multiplayer scene, return null.
		if (a_EnemyID < 0 || !Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			return null;
		}

		for (int i = 0; i < m_EnemyCombatants.Count; i++)
		{
			Combatant _Combat = m_EnemyCombatants[i];
			if (_Combat != null && _Combat.m_MultiplayerCombatantID == a_EnemyID)
			{
				return _Combat;
			}
		}
		
		// Also look through players
		for (int i = 0; i < m_PlayerCombatants.Count; i++)
		{
			PlayerCombatant _ThisPlayer = m_PlayerCombatants[i];
			if (_ThisPlayer != null && _ThisPlayer.m_MultiplayerCombatantID == a_EnemyID)
			{
				return _ThisPlayer;
			}
		}
		
		// Wasn't in my list, hack attempt to respawn them
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid) && !m_HasTriedRespawningEnemies)
		{
			// Try once and once only
			m_HasTriedRespawningEnemies = true;
			
			// In a raid, the first missing ID triggers one local pool rebuild and a second lookup.
			// m_HasTriedRespawningEnemies is already true on that second call, so the recursion
			// stops after one retry. The rebuild also clears this client's prepared and
			// clicked-ready tallies.
			Debug.LogWarning("Retrying to spawn enemy pools for now...");
			SetupEnemyPools(false);

			// Return value again, hopefully we have spawned the enemies in this time now!
			return GetNetworkedCombatantByID(a_EnemyID);
		}
		
		return null;
	}
	
	public void AddNetworkedCombatant(Combatant a_CombatantToAdd)
	{
		// Local ID
		int _LocalID = -1;
		// IDs are assigned locally as the last ID plus one, starting at 0 for an empty list; with
		// the last ID at 4, the new combatant gets 5. They agree with other clients' IDs only if
		// every client registers combatants in the same order.
		if (m_EnemyCombatants.Count > 0)
		{
			_LocalID = m_EnemyCombatants[m_EnemyCombatants.Count - 1].m_MultiplayerCombatantID;
		}
		a_CombatantToAdd.m_MultiplayerCombatantID = _LocalID + 1;
		
		// Clients other than the host turn off collisions within the enemy layer.
		if (!IsHost)
		{
			// Disable enemy self collisions
			EnemiesIgnoreSelfCollisions(true);
		}

		m_EnemyCombatants.Add(a_CombatantToAdd);
		
		// Dont let them die till network dies tell them too
		a_CombatantToAdd.m_AllowedToDie = false;
	}
	
	public static void EnemiesIgnoreSelfCollisions(bool a_Ignore)
	{
		// Changes Unity's global collision matrix for layer 21 against itself. The setting
		// outlives the scene; OnLevelWasLoaded (for other scenes) and host migration set it back
		// to false.
		Physics.IgnoreLayerCollision(21, 21, a_Ignore);
	}
	
	public void ClearNetworkedCombatants()
	{
		m_EnemyCombatants.Clear();
		m_ActiveEnemyCombatants.Clear();
	}
	
	public void CombatantActivated(Combatant a_Combatant)
	{
		// Only registered networked enemies enter the active list, and never twice. This list
		// decides what OnPhotonSerializeView sends.
		if (m_EnemyCombatants.Contains(a_Combatant) && !m_ActiveEnemyCombatants.Contains(a_Combatant))
		{
			m_ActiveEnemyCombatants.Add(a_Combatant);
		}
	}
	
	public void CombatantDeactivated(Combatant a_Combatant)
	{
		m_ActiveEnemyCombatants.Remove(a_Combatant);
	}
	
	public void HostSpawnEnemy(int a_EnemyID, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, int a_SpawnArchetype)
	{
		m_PhotonView.RPC("NetworkSpawnEnemy", PhotonTargets.All, a_EnemyID, a_SpawnPosition, a_SpawnRotation, a_SubSpeciesName, a_SpawnArchetype);
	}
	
	[PunRPC]
	private void NetworkSpawnEnemy(int a_EnemyID, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, int a_SpawnArchetype)
	{
		// The pooled combatant must already be registered under this ID. If it is not, the spawn
		// is skipped with an error.
		Combatant _CombatantToSpawn = GetNetworkedCombatantByID(a_EnemyID);
		if (_CombatantToSpawn == null)
		{
			Debug.LogError("Combatant to spawn is null! ID = [" + a_EnemyID + "]. Total of [" + m_EnemyCombatants.Count + "] networked enemy combatants exist! Cannot spawn now.");
		}
		else
		{
			MultiplayerSpawnManager.instance.NetworkSpawnEnemy(_CombatantToSpawn, a_SpawnPosition, a_SpawnRotation, a_SubSpeciesName, (SpawnArchetype) a_SpawnArchetype);
		}
	}

	public void HostSpawnEnemy2(int a_EnemyID, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, int a_SpawnArchetype, int a_Path)
	{
		m_PhotonView.RPC("NetworkSpawnEnemy2", PhotonTargets.All, a_EnemyID, a_SpawnPosition, a_SpawnRotation, a_SubSpeciesName, a_SpawnArchetype, a_Path);
	}

	[PunRPC]
	private void NetworkSpawnEnemy2(int a_EnemyID, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, int a_SpawnArchetype, int a_Path)
	{
		StartCoroutine(DelayedSpawn(a_EnemyID, a_SpawnPosition, a_SpawnRotation, a_SubSpeciesName, a_SpawnArchetype, a_Path));
	}

	private System.Collections.IEnumerator DelayedSpawn(int a_EnemyID, Vector3 a_SpawnPosition, Quaternion a_SpawnRotation, string a_SubSpeciesName, int a_SpawnArchetype, int a_Path)
	{
		Combatant _CombatantToSpawn = null;

		// Unlike NetworkSpawnEnemy, this waits instead of failing. It polls every frame until a
		// combatant with the ID is registered, then spawns it through MultiplayerSpawnManager2.
		while ((_CombatantToSpawn = GetNetworkedCombatantByID(a_EnemyID)) == null)
		{
			yield return null;
		}
		
		MultiplayerSpawnManager2.instance.NetworkSpawnEnemy(_CombatantToSpawn, a_SpawnPosition, a_SpawnRotation, a_SubSpeciesName, (SpawnArchetype) a_SpawnArchetype, a_Path);
	}

	public void SetHostMods(float a_TowerDmgMod, float a_TowerHpMod, float a_UnitDmgMod, float a_UnitHpMod, int a_NumUnits, int a_AttackTime, int a_CreeplessTime)
	{
		// Host-chosen modifiers are broadcast to all clients. Only clients with an AnD_RoomManager
		// apply them.
		m_PhotonView.RPC("OnSetHostMods", PhotonTargets.All, a_TowerDmgMod, a_TowerHpMod, a_UnitDmgMod, a_UnitHpMod, a_NumUnits, a_AttackTime, a_CreeplessTime);
	}

	[PunRPC]
	private void OnSetHostMods(float a_TowerDmgMod, float a_TowerHpMod, float a_UnitDmgMod, float a_UnitHpMod, int a_NumUnits, int a_AttackTime, int a_CreeplessTime)
	{
		if (AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SetMods(a_TowerDmgMod, a_TowerHpMod, a_UnitDmgMod, a_UnitHpMod, a_NumUnits, a_AttackTime, a_CreeplessTime);
		}
	}

	public void OnChatMessage(int a_UserId, string a_AccountName, string a_Msg)
	{
		m_PhotonView.RPC("OnNetworkChatMessage", PhotonTargets.All, a_UserId, a_AccountName, a_Msg);
	}

	[PunRPC]
	private void OnNetworkChatMessage(int a_UserId, string a_AccountName, string a_Msg, PhotonMessageInfo a_PMI)
	{
		bool _InMultiplayer = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any);

		if (_InMultiplayer || Helper.InCourtyardScene())
		{
			// Chat appears in multiplayer and courtyard scenes. In multiplayer scenes, the
			// sender's character, found by account name, also shows the message as a CHAT gesture.
			ChatMP.Instance.newTextList.AddMessage(a_UserId, a_AccountName, a_Msg, a_PMI.sender.isLocal);

			if (_InMultiplayer)
			{
				GestureType _Type = GestureType.CHAT;
				PlayerCombatant _PCombatant = null;
				foreach (PlayerCombatant _CompareCombatant in Instance.m_PlayerCombatants)
				{
					if (_CompareCombatant != null)
					{
						if (_CompareCombatant.m_MultiplayerController.m_ProfileData.m_AccountName == a_AccountName)
						{
							_PCombatant = _CompareCombatant;
							break;
						}
					}	
				}
				
				if (_PCombatant != null)
				{
					MultiplayerGesturesManager.instance.ReceiveGesture(_PCombatant, _Type, a_Msg);
				}
				else
				{
					Debug.LogError("Can't find player who sent gesture: " + a_AccountName);
				}
			}
		}
	}

	public void SendEmote(int a_UserId, int a_CharacterID, EmoteType a_Emote, int a_TargetUserId = -1, int a_TargetCharacterID = -1)
	{
		m_PhotonView.RPC("OnNetworkEmote", PhotonTargets.All, a_UserId, a_CharacterID, (int)a_Emote, a_TargetUserId, a_TargetCharacterID);
	}

	[PunRPC]
	private void OnNetworkEmote(int a_UserId, int a_CharacterID, int a_EmoteType, int a_TargetUserId, int a_TargetCharacterID)
	{
		bool blocked = false;
		// Emotes from a user on this client's blocked list are dropped.
		for(int i = 0; i < ChatBoxManager.Instance.BlockedProfiles.Count; ++i)
		{
			if(ChatBoxManager.Instance.BlockedProfiles[i].m_BlockedUserId == a_UserId)
			{
				blocked = true;
				break;
			}
		}

		if (!blocked)
		{
			MultiplayerGesturesManager.instance.ReceiveEmote(a_UserId, a_CharacterID, (EmoteType)a_EmoteType, a_TargetUserId, a_TargetCharacterID);
		}
	}
	
	public void OnPetChangeTarget(int a_TargetID)
	{
		m_PhotonView.RPC("OnNetworkPetChangeTarget", PhotonTargets.Others, a_TargetID);
	}
	
	[PunRPC]
	private void OnNetworkPetChangeTarget(int a_TargetID, PhotonMessageInfo a_PMI)
	{
		// Finds the remote player that sent the RPC and points its pet's AI at the networked
		// combatant with a_TargetID. Unknown IDs are ignored.
		if (GetNetworkedCombatantByID(a_TargetID) != null)
		{
			Combatant _Target = GetNetworkedCombatantByID(a_TargetID);
			
			for (int i = 0; i < m_PlayerCombatants.Count; i++)
			{
				PlayerCombatant _ThisPlayer = m_PlayerCombatants[i];
				if (_ThisPlayer != null && _ThisPlayer.m_MultiplayerController.m_PhotonPlayerOwner != null && a_PMI.sender != null && _ThisPlayer.m_MultiplayerController.m_PhotonPlayerOwner == a_PMI.sender)
				{
					PlayerCombatant _RemotePlayer = _ThisPlayer;
					
					if (_RemotePlayer.m_PetManager != null && _RemotePlayer.m_PetManager.m_PetCombatant != null && _RemotePlayer.m_PetManager.m_PetCombatant.AIDetection != null)
					{
						_RemotePlayer.m_PetManager.m_PetCombatant.AIDetection.m_CurrentEnemy = _Target;
					}
					
					break;
				}
			}
		}
	}
	
	public void OnPetTeleport(int a_Type)
	{
		m_PhotonView.RPC("OnNetworkPetTeleport", PhotonTargets.Others, a_Type);
	}
	
	[PunRPC]
	private void OnNetworkPetTeleport(int a_Type, PhotonMessageInfo a_PMI)
	{
		for (int i = 0; i < m_PlayerCombatants.Count; i++)
		{
			PlayerCombatant _ThisPlayer = m_PlayerCombatants[i];
			if (_ThisPlayer != null && _ThisPlayer.m_MultiplayerController.m_PhotonPlayerOwner != null && a_PMI.sender != null && _ThisPlayer.m_MultiplayerController.m_PhotonPlayerOwner == a_PMI.sender)
			{
				PlayerCombatant _RemotePlayer = _ThisPlayer;
				
				if (_RemotePlayer.m_PetManager != null)
				{
					// Type 1 shows the effect with false and type 2 with true; any other value
					// shows nothing.
					if (a_Type == 1)
					{
						_RemotePlayer.m_PetManager.ShowTeleportEffect(false);
					}
					
					if (a_Type == 2)
					{
						_RemotePlayer.m_PetManager.ShowTeleportEffect(true);
					}
				}
				
				break;
			}
		}
	}
	
	public void OnPetNullTarget()
	{
		m_PhotonView.RPC("OnNetworkPetNullTarget", PhotonTargets.Others);
	}
	
	[PunRPC]
	private void OnNetworkPetNullTarget(PhotonMessageInfo a_PMI)
	{
		for (int i = 0; i < m_PlayerCombatants.Count; i++)
		{
			PlayerCombatant _ThisPlayer = m_PlayerCombatants[i];
			if (_ThisPlayer != null && _ThisPlayer.m_MultiplayerController.m_PhotonPlayerOwner != null && a_PMI.sender != null && _ThisPlayer.m_MultiplayerController.m_PhotonPlayerOwner == a_PMI.sender)
			{
				PlayerCombatant _RemotePlayer = _ThisPlayer;
				
				if (_RemotePlayer.m_PetManager != null && _RemotePlayer.m_PetManager.m_PetCombatant != null && _RemotePlayer.m_PetManager.m_PetCombatant.AIDetection != null)
				{
					_RemotePlayer.m_PetManager.m_PetCombatant.AIDetection.NullCurrentEnemy();
				}
				
				break;
			}
		}
	}
	
	public void OnArcherChangeTarget(int a_ArcherID, int a_TargetID)
	{
		m_PhotonView.RPC("OnNetworkArcherChangeTarget", PhotonTargets.Others, a_ArcherID, a_TargetID);
	}
	
	[PunRPC]
	private void OnNetworkArcherChangeTarget(int a_ArcherID, int a_TargetID)
	{
		// Archer target changes apply only when both the archer and the target are known on this
		// client.
		if (MultiplayerRoomManager.Instance != null && 
			MultiplayerRoomManager.Instance.GetArcherByID(a_ArcherID) != null && 
			GetNetworkedCombatantByID(a_TargetID) != null)
		{
			Combatant _Target = GetNetworkedCombatantByID(a_TargetID);
			GreencloakCombatant _Archer = MultiplayerRoomManager.Instance.GetArcherByID(a_ArcherID);
			_Archer.AIDetection.m_CurrentEnemy = _Target;
		}
	}
	
	public void OnArcherNullTarget(int a_ArcherID)
	{
		m_PhotonView.RPC("OnNetworkArcherNullTarget", PhotonTargets.Others, a_ArcherID);
	}
	
	[PunRPC]
	private void OnNetworkArcherNullTarget(int a_ArcherID)
	{
		if (MultiplayerRoomManager.Instance != null && 
			MultiplayerRoomManager.Instance.GetArcherByID(a_ArcherID) != null)
		{
			GreencloakCombatant _Archer = MultiplayerRoomManager.Instance.GetArcherByID(a_ArcherID);
			_Archer.AIDetection.NullCurrentEnemy();
		}
	}
	
	public void OnArcherAttack(int a_ArcherID, int a_Target, string a_SkillTag)
	{
		// Unlike the target RPCs, attacks go to all clients, so the sender also runs ForcedAttack
		// through this path.
		m_PhotonView.RPC("OnNetworkArcherAttack", PhotonTargets.All, a_ArcherID, a_Target, a_SkillTag);
	}
	
	[PunRPC]
	private void OnNetworkArcherAttack(int a_ArcherID, int a_TargetID, string a_SkillTag)
	{
		if (MultiplayerRoomManager.Instance != null && 
			MultiplayerRoomManager.Instance.GetArcherByID(a_ArcherID) != null && 
			GetNetworkedCombatantByID(a_TargetID) != null)
		{
			Combatant _Target = GetNetworkedCombatantByID(a_TargetID);
			GreencloakCombatant _Archer = MultiplayerRoomManager.Instance.GetArcherByID(a_ArcherID);
			_Archer.ForcedAttack(a_SkillTag, _Target);
		}
	}
	
	public void OnCombatantKilled(Combatant a_Combatant, string a_KillerName)
	{
		// Only networked combatants (ID 0 or higher) are announced.
		if (a_Combatant.m_MultiplayerCombatantID >= 0)
		{
			m_PhotonView.RPC("OnNetworkCombatantKilled", PhotonTargets.All, a_Combatant.m_MultiplayerCombatantID, a_KillerName);
		}
	}
	
	[PunRPC]
	private void OnNetworkCombatantKilled(int a_CombatantID, string a_KillerName)
	{
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			return;
		}

		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			// PvP clients ignore kills before their pools are set up and after the game is over.
			if (!MultiplayerRoomManager_Base.Instance.m_LocalFinishedPoolsSetup || MultiplayerRoomManager_Base.Instance.IsGameOver)
			{
				return;
			}
		}

		Combatant _Combatant = GetNetworkedCombatantByID(a_CombatantID);
		if (_Combatant != null)
		{
			// Read before the damage, so the death event goes out only for the first network kill.
			bool _AlreadyKilledByNetwork = _Combatant.m_HasDiedFromNetwork;
			
			// Kill immediately
			_Combatant.m_AllowedToDie = true;
			// Networked combatants cannot die locally (AddNetworkedCombatant clears
			// m_AllowedToDie). Death is allowed just for this hit of current health plus one, so
			// 250 health takes 251 damage, and is then blocked again.
			_Combatant.TakeDamage(_Combatant.m_CurrentHealth + 1, true);
			_Combatant.m_AllowedToDie = false;
			
			// Only send the event if the network hadn't killed it already
			if (!_AlreadyKilledByNetwork)
			{
				DungeonStateManager.EnemyDiedMPEvent(_Combatant.m_SubSpeciesName, a_KillerName, _Combatant);
			}
		}
		else
		{
			Debug.LogError("A combatant with ID [" + a_CombatantID + "] was just killed, but I don't know what combatant that is!");
		}
	}
	
	private IEnumerator ResyncRoutine()
	{
		// Request a full resync every 3 seconds while enabled
		while (enabled)
		{
			// Every three seconds, the next outgoing serialization sends every active enemy in
			// full. The loop ends once the component is found disabled at a check.
			yield return new WaitForSeconds(3.0f);
			m_Resync = true;
		}
	}
	
	/// <summary>
	/// True after an empty update has been written. Later ticks with no active enemies then write
	/// nothing until an enemy becomes active or a resync is due.
	/// </summary>
	private bool m_ActiveEnemiesSentNone = false;
	/// <summary>
	/// Set by ResyncRoutine and consumed by the next write in OnPhotonSerializeView.
	/// </summary>
	public bool m_Resync = false;
	
	/// <summary>
	/// Photon serialization callback. Writing and reading follow one layout: a count, then for each
	/// combatant its ID, a flag string, and only the values its flags mark as changed, in the fixed
	/// order position, rotation, squared speed, health, target.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream a_Stream, PhotonMessageInfo a_Info)
	{
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			return;
		}
		
		// PvP stops syncing once the game is over.
		if ((Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP)) && MultiplayerRoomManager_Base.Instance.IsGameOver)
		{
			return;
		}
		
		if (a_Stream.isWriting)
		{
			bool _SendResync = false;
			// A pending resync is taken once and cleared, so only this tick sends full state.
			if (m_Resync)
			{
				_SendResync = true;
				m_Resync = false;
			}
			
			// With no active enemies and no resync, one empty update (a count of 0) is written.
			// After that, the method returns without writing until something changes.
			if (m_ActiveEnemyCombatants.Count == 0 && !_SendResync)
			{
				if (m_ActiveEnemiesSentNone)
				{
					return;
				}
				
				m_ActiveEnemiesSentNone = true;
			}
			else
			{
				m_ActiveEnemiesSentNone = false;
			}
			
			// Holds only the combatants with at least one change, mapped to their flag strings.
			Dictionary<Combatant, string> _ActiveCombatantChanges = new Dictionary<Combatant, string>();
			
			for (int i = 0; i < m_ActiveEnemyCombatants.Count; i++)
			{
				string _ThisEnemyChanges = string.Empty;
				// Each comparison below appends "1" or "0", because Convert.ToInt16 turns true
				// into 1 and false into 0. An enemy that moved and lost health but kept its
				// rotation, speed and target ends with "10010".
				Combatant _Combatant = m_ActiveEnemyCombatants[i];
				
				// Now handle transform serialization and checking
				_ThisEnemyChanges += System.Convert.ToInt16(_Combatant.m_Transform.position != _Combatant.m_PreviousPosition);
				_ThisEnemyChanges += System.Convert.ToInt16(_Combatant.m_Transform.localRotation != _Combatant.m_PreviousRotation);
				_ThisEnemyChanges += System.Convert.ToInt16(_Combatant.CurrentVelocitySqrMagnitude != _Combatant.m_PreviousVelocity);
				
				// Then handle health serialization and checking
				_ThisEnemyChanges += System.Convert.ToInt16(_Combatant.CurrentHealth != _Combatant.m_PreviousCurrentHealth);
				
				// Then handle target changes
				Combatant _ThisCombateantEnemy = null;
				if (_Combatant.AIDetection != null)
				{
					_ThisCombateantEnemy = _Combatant.AIDetection.m_CurrentEnemy;
				}
				
				int _CurrentTargetID = -1;
				bool _CurrentTargetIsPet = false;
				// Enemy-side combatants encode their target as the Photon player ID of the owning
				// player, with a pet flag when the target is that player's pet. Player-side
				// combatants encode the target's networked combatant ID. -1 means no target or no
				// match.
				if (_ThisCombateantEnemy != null && _Combatant.m_Allegiance == Allegiance.ENEMY)
				{
					// Need to find associated player or pet with my enemy (bad way of doing this, but one caveat is, say a player goes dead before other clients, we need them to be able to handle this too)
					for (int j = 0; j < m_PlayerCombatants.Count; j++)
					{
						PlayerCombatant _PCombat = m_PlayerCombatants[j];
						
						if (_ThisCombateantEnemy == _PCombat)
						{
							_CurrentTargetID = _PCombat.m_MultiplayerController.m_PhotonPlayerOwner.ID;
							_CurrentTargetIsPet = false;
							break;
						}
						
						if (_PCombat.m_PetManager != null && _PCombat.m_PetManager.m_PetCombatant != null && _ThisCombateantEnemy == _PCombat.m_PetManager.m_PetCombatant)
						{
							_CurrentTargetID = _PCombat.m_MultiplayerController.m_PhotonPlayerOwner.ID;
							_CurrentTargetIsPet = true;
							break;
						}
					}
				}
				else if (_ThisCombateantEnemy != null && _Combatant.m_Allegiance == Allegiance.Player)
				{
					_CurrentTargetID = _ThisCombateantEnemy.m_MultiplayerCombatantID;
				}
				
				_ThisEnemyChanges += System.Convert.ToInt16(_CurrentTargetID != _Combatant.m_PreviousTarget);
				
				// If we are showing signs of a resync here, we need to resync all values for this enemy!
				if (_SendResync)
				{
					// A resync marks every value as changed. Both ends pass the string through the
					// same five-value conversion.
					_ThisEnemyChanges = "11111111";
				}

				// Add this to the changes, and only send if changes has been made, else we are going to waste bandwidth!
				if (_ThisEnemyChanges.Contains("1"))
				{
					// Combatants with no changes are left out of this update.
					_ActiveCombatantChanges.Add(_Combatant, _ThisEnemyChanges);
				}
			}
			
			// Send number of players I am going to send
			a_Stream.SendNext(_ActiveCombatantChanges.Values.Count);
			// For each entry the writer sends the ID, then the flag string, then the flagged
			// values; the reader depends on exactly this order.
			foreach (KeyValuePair<Combatant, string> _KeyValye in _ActiveCombatantChanges)
			{
				Combatant _ActiveCombatant = _KeyValye.Key;
				
				// First send photon view ID of this guy
				a_Stream.SendNext(_ActiveCombatant.m_MultiplayerCombatantID);
				
				// Then send whats changed!
				string _Changes = _KeyValye.Value;
				// Both ends decode the flag string with the same call, so indices 0 to 4 match
				// position, rotation, speed, health and target.
				bool[] changesArray = BinaryStringUtility.ConvertBinaryStringToBoolList(_Changes, 5);
				a_Stream.SendNext(_Changes);
				
				if (changesArray[0])
				{
					a_Stream.SendNext(_ActiveCombatant.m_Transform.position);
					// Previous values change only when a value is sent, so the next tick compares
					// against what receivers last got.
					_ActiveCombatant.m_PreviousPosition = _ActiveCombatant.m_Transform.position;
				}
				
				if (changesArray[1])
				{
					a_Stream.SendNext(_ActiveCombatant.m_Transform.localRotation);
					_ActiveCombatant.m_PreviousRotation = _ActiveCombatant.m_Transform.localRotation;
				}
				
				if (changesArray[2])
				{
					// Squared speed and health are sent rounded to two decimals through an "N2"
					// string, so 3.14159 goes out as 3.14. The stored previous value keeps full
					// precision.
					a_Stream.SendNext(float.Parse(_ActiveCombatant.CurrentVelocitySqrMagnitude.ToString("N2")));
					_ActiveCombatant.m_PreviousVelocity = _ActiveCombatant.CurrentVelocitySqrMagnitude;
				}
				
				if (changesArray[3])
				{
					a_Stream.SendNext(float.Parse(_ActiveCombatant.CurrentHealth.ToString("N2")));
					_ActiveCombatant.m_PreviousCurrentHealth = _ActiveCombatant.CurrentHealth;
				}
				
				Combatant _ThisCombateantEnemy = null;
				if (_ActiveCombatant.AIDetection != null)
				{
					_ThisCombateantEnemy = _ActiveCombatant.AIDetection.m_CurrentEnemy;
				}
				
				if (changesArray[4])
				{
					// Works out the target ID the same way as the flag check above, because that
					// result was not kept.
					int _CurrentTargetID = -1;
					bool _CurrentTargetIsPet = false;
					if (_ThisCombateantEnemy != null && _ActiveCombatant.m_Allegiance == Allegiance.ENEMY)
					{
						// Need to find associated player or pet with my enemy (bad way of doing this, but one caveat is, say a player goes dead before other clients, we need them to be able to handle this too)
						for (int j = 0; j < m_PlayerCombatants.Count; j++)
						{
							PlayerCombatant _PCombat = m_PlayerCombatants[j];
							
							if (_ThisCombateantEnemy == _PCombat)
							{
								_CurrentTargetID = _PCombat.m_MultiplayerController.m_PhotonPlayerOwner.ID;
								_CurrentTargetIsPet = false;
								break;
							}
							
							if (_PCombat.m_PetManager != null && _PCombat.m_PetManager.m_PetCombatant != null && _ThisCombateantEnemy == _PCombat.m_PetManager.m_PetCombatant)
							{
								_CurrentTargetID = _PCombat.m_MultiplayerController.m_PhotonPlayerOwner.ID;
								_CurrentTargetIsPet = true;
								break;
							}
						}
					}
					else if (_ThisCombateantEnemy != null && _ActiveCombatant.m_Allegiance == Allegiance.Player)
					{
						_CurrentTargetID = _ThisCombateantEnemy.m_MultiplayerCombatantID;
					}
					
					// Update target
					_ActiveCombatant.m_PreviousTarget = _CurrentTargetID;
					
					// Send the value off
					a_Stream.SendNext(_CurrentTargetID);
					a_Stream.SendNext(_CurrentTargetIsPet);
				}
			}
		}
		else
		{
			if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
			{
				// PvP clients drop incoming updates until their own pools are set up.
				if (!MultiplayerRoomManager_Base.Instance.m_LocalFinishedPoolsSetup)
				{
					return;
				}
			}

			// First try find number of player attributes that have changed
			int _NetworkCombatantsCount = (int) a_Stream.ReceiveNext();
			
			// Now handle that many changes
			for (int _I = 0; _I < _NetworkCombatantsCount; _I++)
			{
				// First find combatant
				int _NetworkCombatantID = (int) a_Stream.ReceiveNext();
				Combatant _Combatant = GetNetworkedCombatantByID(_NetworkCombatantID);
				// An unknown ID ends reading, so the remaining entries in this update are not
				// applied.
				if (_Combatant == null)
				{
					Debug.LogError("Cannot process data for combatant with enemy ID [" + _NetworkCombatantID + "], as it doesnt exist! Skipping it. Scene is [" + JALVIBEXApplication.loadedLevelName + "].");
					return;
				}
				
				// Extract bools
				bool[] _ReceivedChanges = BinaryStringUtility.ConvertBinaryStringToBoolList((string) a_Stream.ReceiveNext(), 5);
				
				// Set previous data
				if (_ReceivedChanges[0])
				{
					_Combatant.m_PreviousPosition = (Vector3) a_Stream.ReceiveNext();
				}
				
				if (_ReceivedChanges[1])
				{
					_Combatant.m_PreviousRotation = (Quaternion) a_Stream.ReceiveNext();
				}
				
				if (_ReceivedChanges[2])
				{
					object _ReceivedVelocity = a_Stream.ReceiveNext();
					
					// Checks the type of the squared speed before the cast and logs what arrived.
					// The cast below still runs.
					if (!(_ReceivedVelocity is float))
					{
						Debug.LogError("Next sqr velo isn't a float!? :::" + _ReceivedVelocity.ToString());
					}
					
					_Combatant.m_PreviousVelocity = (float) _ReceivedVelocity;
				}
				
				if (_ReceivedChanges[3])
				{
					_Combatant.m_PreviousCurrentHealth = (float) a_Stream.ReceiveNext();
				}
				
				// Create void to use, and if reported as 1 (changes) just use the changes instead
				Vector3 _ThisNewPosition = (_ReceivedChanges[0] ? _Combatant.m_PreviousPosition : _Combatant.transform.position);
				// Values missing from this update fall back to the combatant's current local
				// state. Only updates whose sender is the master client are lerped to further
				// down; from other senders only the stored previous data changes.
				Quaternion _ThisNewRotation = (_ReceivedChanges[1] ? _Combatant.m_PreviousRotation : _Combatant.transform.rotation);
				float _ThisNewSqrMagnitudeVelocity = (_ReceivedChanges[2] ? _Combatant.m_PreviousVelocity : _Combatant.CurrentVelocitySqrMagnitude);
				float _ThisNewHealth = (_ReceivedChanges[3] ? _Combatant.m_PreviousCurrentHealth : _Combatant.CurrentHealth);

				// Handle animations
				if (_Combatant != null && _Combatant.m_AnimManager != null && _ReceivedChanges[2])
				{
					// Set the next new animation, and then lerp the position from current till then
					if (_ThisNewSqrMagnitudeVelocity < _Combatant.m_WalkMinVelocity * _Combatant.m_WalkMinVelocity)
					{
						// Squared speed is compared with squared thresholds, which avoids a square
						// root. With a walk minimum of 1 and a run minimum of 4, a squared speed
						// of 9 is not below 1 but is below 16, so the walk animation plays.
						_Combatant.m_AnimManager.PlayIdleAnimation();
					}
					else if (_ThisNewSqrMagnitudeVelocity < _Combatant.m_RunMinVelocity * _Combatant.m_RunMinVelocity)
					{
						_Combatant.m_AnimManager.PlayWalkAnimation();
					}
					else
					{
						// The run animation speed is the square root of the squared speed, so 25
						// gives 5.
						_Combatant.m_AnimManager.PlayRunAnimation();
						_Combatant.m_SteeringAgent.UpdateAnimationSpeed(Mathf.Sqrt(_ThisNewSqrMagnitudeVelocity));
					}
				}
				
				// Handle gameobject active states (cos it influences actual position)
				if (_Combatant != null && (_Combatant.m_GameObject == null || !_Combatant.m_GameObject.activeInHierarchy))
				{
					// A combatant killed by the network is never respawned
					if (!_Combatant.m_HasDiedFromNetwork)
					{
						// An inactive combatant that is still alive on the network is respawned at
						// the received (or current) position and rotation. One killed by the
						// network stays inactive.
						Debug.LogWarning("Combatant with enemy ID ["+ _NetworkCombatantID +"] was found, but its gameobject has not been enabled yet! Need to spawn this dude [" + _Combatant.m_GameObject + "]...", _Combatant.m_GameObject);
						
						RespawnEnemyCombatant(_NetworkCombatantID, _Combatant, _ThisNewPosition, _ThisNewRotation);
					}
				}
				
				// Check for null again, incase we respawned the enemy!
				if (_Combatant != null && a_Info.sender.isMasterClient)
				{
					// Then acutally lerp the position
					_Combatant.MultiplayerLerp(_ThisNewPosition, _ThisNewRotation);
				}
				
				// Only lower health for now, deaths are handled by RPC, since we really care about death...
				if (_ReceivedChanges[3] && _Combatant != null && _Combatant.CurrentHealth > _ThisNewHealth && !_Combatant.m_HasDiedFromNetwork)
				{
					// Health from the network can only lower local health, never raise it. Deaths
					// arrive through OnNetworkCombatantKilled.
					_Combatant.CurrentHealth = _ThisNewHealth;
				}

				// Then handle target changes
				if (_ReceivedChanges[4])
				{
					// For enemy-side receivers the ID is a Photon player ID, resolved to that
					// player or, with the pet flag, to its pet. For player-side receivers it is a
					// networked combatant ID, and that lookup replaces the player match.
					int _ReceivedPhotonPlayerID = (int)a_Stream.ReceiveNext();
					_Combatant.m_PreviousTarget = _ReceivedPhotonPlayerID;
					bool _CurrentTargetIsPet = (bool)a_Stream.ReceiveNext();

					if (_ReceivedPhotonPlayerID != -1)
					{
						Combatant _FoundCombatant = null;
						for (int j = 0; j < m_PlayerCombatants.Count; j++)
						{
							PlayerCombatant _PCombat = m_PlayerCombatants[j];
							
							if (_PCombat.m_MultiplayerController.m_PhotonPlayerOwner.ID == _ReceivedPhotonPlayerID)
							{
								if (_CurrentTargetIsPet)
								{
									if (_PCombat.m_PetManager != null)
									{
										_FoundCombatant = _PCombat.m_PetManager.m_PetCombatant;
									}
								}
								else
								{
									_FoundCombatant = _PCombat;
								}
								break;
							}
						}
						
						// This is incase they were a player, but we need an enemy now! Do a networked combatant search!
						if (_Combatant != null && _Combatant.m_Allegiance == Allegiance.Player)
						{
							_FoundCombatant = GetNetworkedCombatantByID(_ReceivedPhotonPlayerID);
						}
						
						if (_FoundCombatant != null && _Combatant != null)
						{
							_Combatant.AIDetection.m_CurrentEnemy = _FoundCombatant;
						}
					}
					else
					{
						// -1 clears the target.
						if(_Combatant != null && _Combatant.AIDetection != null)
						{
							_Combatant.AIDetection.m_CurrentEnemy = null;
						}
					}
				}
			}
		}
	}
	
	private void RespawnEnemyCombatant(int a_EnemyID, Combatant a_Combatant, Vector3 a_CurrentPosition, Quaternion a_CurrentRotation)
	{
		// Handle 2 using weird override here
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) && a_Combatant.gameObject.name == "Greencloak_Follower" && MultiplayerRoomManager2.Instance.m_JoinedMidGame)
		{
			// A PvP follower seen by a mid-game joiner is rebuilt through the room manager, with
			// owner info looked up by enemy ID. Without that info, nothing is spawned.
			if (MultiplayerRoomManager2.Instance.m_FollowerOwnerInfo == null)
			{
				Debug.LogError("Error want to spawn a follower, but didn't get info of follower owners?");
				return;
			}
			
			// Call event
			MultiplayerRoomManager2.Instance.NetworkFollowerSpawned(a_EnemyID, MultiplayerRoomManager2.Instance.m_FollowerOwnerInfo[a_EnemyID]);
			return;
		}
		
		string _UnitPoolTag = string.Empty;
		SpawnArchetype _EnemyTypeToSpawn = SpawnArchetype.NORMAL;
		
		// HACK
		List<GameObjectPool> _AllPools = GameObjectPoolManager.m_Instance.GetPools();
		GameObjectPool _PoolCombatantIsAssociatedWith = null;
		// Finds the pool that owns this combatant's GameObject by scanning every pool's objects.
		// The pool identifier then serves as the sub-species tag.
		for (int i = 0; i < _AllPools.Count; i++)
		{
			if (_AllPools[i] != null)
			{
				List<GameObject> _AllPooledObjects = _AllPools[i].GetAllObjects();
				
				for (int j = 0; j < _AllPooledObjects.Count; j++)
				{
					if (_AllPooledObjects[j] == a_Combatant.m_GameObject)
					{
						_PoolCombatantIsAssociatedWith = _AllPools[i];
						break;
					}
				}
			}
			
			if (_PoolCombatantIsAssociatedWith != null)
			{
				break;
			}
		}
		
		if (_PoolCombatantIsAssociatedWith == null)
		{
			Debug.LogError("Cannot find the units pool for unit [" + a_Combatant + "].");
			return;
		}
		_UnitPoolTag = _PoolCombatantIsAssociatedWith.GetIdentifier();
		
		// First try for the new MP1 command way
		if (MultiplayerRoomManager.Instance != null)
		{
			// Raid mode: the tag's place in the current species' colour lists chooses the
			// archetype, from VERY_EASY for green up to BOSS, falling back to NORMAL. The spawn
			// method is called directly, so the spawn happens on this client only.
			DatabaseMultiplayerEnemySpecies _Species = MultiplayerRoomManager.Instance.m_CurrentDBEnemySpecies;
			// Now try and find the archetype here shali we
			if (FindMatchingSubSpecies(_UnitPoolTag, _Species.GetGreenEnemySubSpecies()))
			{
				// Found green
				_EnemyTypeToSpawn = SpawnArchetype.VERY_EASY;
			}
			else if (FindMatchingSubSpecies(_UnitPoolTag, _Species.GetWhiteEnemySubSpecies()))
			{
				_EnemyTypeToSpawn = SpawnArchetype.EASY;
			}
			else if (FindMatchingSubSpecies(_UnitPoolTag, _Species.GetYellowEnemySubSpecies()))
			{
				_EnemyTypeToSpawn = SpawnArchetype.NORMAL;
			}
			else if (FindMatchingSubSpecies(_UnitPoolTag, _Species.GetOrangeEnemySubSpecies()))
			{
				_EnemyTypeToSpawn = SpawnArchetype.HARD;
			}
			else if (FindMatchingSubSpecies(_UnitPoolTag, _Species.GetRedEnemySubSpecies()))
			{
				_EnemyTypeToSpawn = SpawnArchetype.VERY_HARD;
			}
			else if (FindMatchingSubSpecies(_UnitPoolTag, _Species.GetBossEnemySubSpecies()))
			{
				_EnemyTypeToSpawn = SpawnArchetype.BOSS;
			}
			else
			{
				Debug.LogError("Didnt find any matching archetype for sub species [" + _UnitPoolTag + "]. Defaulting to normal archetype!");
				_EnemyTypeToSpawn = SpawnArchetype.NORMAL;
			}
			
			// Then network spawn it
			NetworkSpawnEnemy(a_EnemyID, a_CurrentPosition, a_CurrentRotation, _UnitPoolTag, (int) _EnemyTypeToSpawn);
		}
		else if (MultiplayerRoomManager2.Instance != null)
		{
			// PvP room manager: fixed tags map to archetypes. An unmatched tag keeps NORMAL, and
			// path -1 is passed.
			if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_MarchingSpiderTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.EASY;
			}
			else if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_BlackConquerorTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.HARD;
			}
			else if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_RedConquerorTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.VERY_HARD;
			}
			else if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_GoldConquerorTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.BOSS;
			}
			else if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_JungleSpiderTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.NORMAL;
			}
			else if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_GiantSpiderTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.BOSS;
			}
			else if (_UnitPoolTag == MultiplayerRoomManager2.Instance.m_SuperElephantTag)
			{
				_EnemyTypeToSpawn = SpawnArchetype.BOSS;
			}
			
			// Then network spawn it
			NetworkSpawnEnemy2(a_EnemyID, a_CurrentPosition, a_CurrentRotation, _UnitPoolTag, (int) _EnemyTypeToSpawn, -1);
		}
		else
		{
			Debug.LogError("MultiplayerRoomManager and MultiplayerRoomManager2 is null, defaulting to Normal archetype!");
			_EnemyTypeToSpawn = SpawnArchetype.NORMAL;
			// With neither room manager, the registered combatant is revived in place with stats
			// from fixed base values scaled by AnD_RoomManager's modifiers. A health modifier of
			// 1.5 gives 9000 max health, and a damage modifier of 2 gives 800 added damage.
			Combatant _Target = GetNetworkedCombatantByID(a_EnemyID);
			if (_Target != null)
			{
				_Target.MaxHealth = 6000f * AnD_RoomManager.Instance.m_UnitHealthMod;
				_Target.m_LocalMaxHealth = 6000f * AnD_RoomManager.Instance.m_UnitHealthMod;
				_Target.CurrentHealth = _Target.MaxHealth;
				_Target.m_CurrentHealth = _Target.m_LocalMaxHealth;
				_Target.m_DamageAdd = 400 * AnD_RoomManager.Instance.m_UnitDamageMod;
				
				// Update aura manager values
				_Target.UnitMaxHealthChanged(_Target.m_LocalMaxHealth, _Target.m_LocalMaxHealth);
				
				// Set active
				_Target.gameObject.SetActive(true);
				_Target.m_GameObject.SetActive(true);
				
				// Reset AI Detection
				_Target.AIDetection.CurrentEnemy = null;
				_Target.AIDetection.m_TriggerSphere.Reset();
				
				// Restart targetting
				_Target.StartCoroutine(_Target.ToggleTargetable());
				
				// reinitialize
				AIController _AIController = _Target.GetComponent<AIController>();
				UnitController _UnitController = _AIController.GetUnitController();
				
				if(_UnitController != null)
				{
					// The unit is moved to the last received position and rotation before its
					// state is reset.
					_UnitController.GetTransform().position = _Target.m_PreviousPosition;
					_UnitController.GetTransform().rotation = _Target.m_PreviousRotation;
	
					_Target.Reset();
					
					_AIController.gameObject.SetActive(true);
					AIManager _Manager = _AIController.GetComponent<AIManager>();
					if (_Manager != null)
					{
						_Manager.Reset();
					}
					
					DatabaseEnemySubSpecies _Species = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseEnemySubSpecies( _Target.m_SubSpeciesName );
					if(_Species != null)
					{
						_Target.Reinitialise(_Species, SpawnArchetype.NORMAL);
					}
				}
			}
		}
	}
	
	private bool FindMatchingSubSpecies(string a_SubSpecies, List<string> a_SubSpeciesToMatch)
	{
		// Exact, case-sensitive match against each entry; an empty list returns false.
		for (int i = 0; i < a_SubSpeciesToMatch.Count; i++)
		{
			if (a_SubSpecies == a_SubSpeciesToMatch[i])
			{
				return true;
			}
		}
		return false;
	}
	
	[PunRPC]
	private void RequestPlayerPositionResync()
	{
		if (PlayerCombatant.m_Instance != null)
		{
			// Clearing the local player view's last sent data leaves nothing to compare against,
			// so its next serialization carries the full state for every receiver.
			PlayerCombatant.m_Instance.m_MultiplayerController.m_PhotonView.lastOnSerializeDataSent = null;
		}
	}
	
	public void SendRequestPlayerPositionResync()
	{
		m_PhotonView.RPC("RequestPlayerPositionResync", PhotonTargets.All);
	}
	
	public void SyncTowerDeath(int a_TowerID, PhotonPlayer a_Player)
	{
		// Sent to one player only, to bring that client up to date.
		m_PhotonView.RPC("SyncPvPTowerDeathState", a_Player, a_TowerID);
	}

	[PunRPC]
	private void SyncPvPTowerDeathState(int a_TowerID)
	{
		// Tower IDs beyond the array length are ignored. A matching tower is set to -1 health, and
		// a dead-tower prefab is placed at its position at 0.7 scale.
		if (AnD_RoomManager.Instance != null && a_TowerID < AnD_RoomManager.Instance.m_Towers.Length)
		{
			AnD_RoomManager.Instance.m_Towers[a_TowerID].CurrentHealth = -1;
			GameObject _Rock = (GameObject) Instantiate(AnD_RoomManager.Instance.m_DeadTowerPrefab);
			_Rock.transform.position = AnD_RoomManager.Instance.m_Towers[a_TowerID].m_Transform.position;
			_Rock.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}
	}
	
	public void SyncAnDState(PhotonPlayer a_Player, int a_CurrentAttacker, int a_LastAttacker)
	{
		m_PhotonView.RPC("RPCSyncAnDState", a_Player, a_CurrentAttacker, a_LastAttacker);
	}
	
	[PunRPC]
	private void RPCSyncAnDState(int a_CurrentAttacker, int a_LastAttacker)
	{
		if (AnD_RoomManager.Instance != null)
		{
			AnD_RoomManager.Instance.SyncState((AnD_RoomManager.AttackerTurn) a_CurrentAttacker, (AnD_RoomManager.AttackerTurn) a_LastAttacker);
		}
	}
	
	public void SyncIcecube(int a_OwnerID, Vector3 a_Position)
	{
		m_PhotonView.RPC("RCP_PushIceCube", PhotonTargets.Others, a_OwnerID, a_Position);
	}

	[PunRPC]
	public void RCP_PushIceCube(int a_OwnerID, Vector3 a_Position)
	{
		if (MultiplayerRoomManager_Base.Instance != null &&
		    MultiplayerRoomManager_Base.Instance.m_Icebergs.ContainsKey(a_OwnerID))
		{
			MultiplayerRoomManager_Base.Instance.m_Icebergs[a_OwnerID].SyncPosition(a_Position);
		}
	}
	
	public void MultiplayerCombatantGetAttacked(Combatant a_AttackedCombatant, AttackInstance a_AttackInstance, bool a_DontPassAttack, bool a_FromPet)
	{
		string _SkillTag = string.Empty;
		if (a_AttackInstance.m_SkillType != null)
		{
			_SkillTag = a_AttackInstance.m_SkillType.m_SkillTag;
		}
		
		// Packs the attack into plain values: the skill by tag (empty when there is none) and the
		// conditions as JSON. NetworkCombatantGetAttacked rebuilds it on each client.
		string _ConditionsJSONString = Condition.SaveToJSONString(a_AttackInstance.m_Conditions);
		
		// Send off RPC
		m_PhotonView.RPC("NetworkCombatantGetAttacked", PhotonTargets.All, 
			a_AttackedCombatant.m_MultiplayerCombatantID,
			a_AttackInstance.m_Allegiance, a_AttackInstance.m_AllowFriendlyFire, a_AttackInstance.m_FinalDamage,
			a_AttackInstance.m_IsCritical, a_AttackInstance.m_IsNegative, a_AttackInstance.m_PureDamage, _SkillTag, a_FromPet,
			_ConditionsJSONString, a_DontPassAttack);
	}
	
	[PunRPC]
	private void NetworkCombatantGetAttacked(int a_EnemyID, int a_Allegiance, bool a_AllowFriendlyFire, float a_FinalDamage, bool a_IsCritical, bool a_IsNegative, float a_PureDamage, string a_SkillTag, bool a_FromPet, string a_ConditionsJSONString, bool a_DontPassAttack, PhotonMessageInfo a_PMI)
	{
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			return;
		}

		// Find player to attack
		PlayerCombatant _MasterClient = null;
		// The attacker is the sending player's combatant, found by owner. An attack from a player
		// with no registered combatant is dropped with an error.
		for (int i = 0; i < m_PlayerCombatants.Count; i++)
		{
			if (m_PlayerCombatants[i].m_MultiplayerController.m_PhotonPlayerOwner == a_PMI.sender)
			{
				_MasterClient = m_PlayerCombatants[i];
				break;
			}
		}

		if (_MasterClient != null)
		{
			// Find receiver
			Combatant _Receiver = GetNetworkedCombatantByID(a_EnemyID);
			
			// Create attack instance from data passed
			AttackInstance _MyAttackInstance = new AttackInstance();
			_MyAttackInstance.m_Allegiance = a_Allegiance;
			_MyAttackInstance.m_AllowFriendlyFire = a_AllowFriendlyFire;
			_MyAttackInstance.m_FinalDamage = a_FinalDamage;
			_MyAttackInstance.m_IsCritical = a_IsCritical;
			_MyAttackInstance.m_IsNegative = a_IsNegative;
			_MyAttackInstance.m_PureDamage = a_PureDamage;
			_MyAttackInstance.m_Target = _Receiver;
			
			// Pet attacks use the sender's pet as owner. If the sender has no pet manager, the
			// owner stays unset.
			if (a_FromPet)
			{
				if (_MasterClient.m_PetManager != null)
				{
					_MyAttackInstance.m_Owner = _MasterClient.m_PetManager.m_PetCombatant;
				}
			}
			else
			{
				_MyAttackInstance.m_Owner = _MasterClient;
			}
			
			// Find skill by cross checking tag with caster skill
			Skill_2 _SkillType = null;
			// The skill is matched by tag in the sender's skills, then its ranged weapon skills,
			// then its weapon skills. No match, or an empty tag, leaves it null.
			if (!string.IsNullOrEmpty(a_SkillTag) && _MasterClient.m_Skills != null)
			{
				for (int i = 0; i < _MasterClient.m_Skills.Count; i++)
				{
					if (_MasterClient.m_Skills[i] != null && _MasterClient.m_Skills[i].m_SkillTag == a_SkillTag)
					{
						_SkillType = _MasterClient.m_Skills[i];
						break;
					}
				}
				
				if (_SkillType == null)
				{
					for (int i = 0; i < _MasterClient.m_RangedWeaponSkills.Count; i++)
					{
						if (_MasterClient.m_RangedWeaponSkills[i] != null && _MasterClient.m_RangedWeaponSkills[i].m_SkillTag == a_SkillTag)
						{
							_SkillType = _MasterClient.m_RangedWeaponSkills[i];
							break;
						}
					}

					if (_SkillType == null)
					{
						for (int i = 0; i < _MasterClient.m_WeaponSkills.Count; i++)
						{
							if (_MasterClient.m_WeaponSkills[i] != null && _MasterClient.m_WeaponSkills[i].m_SkillTag == a_SkillTag)
							{
								_SkillType = _MasterClient.m_WeaponSkills[i];
								break;
							}
						}
					}
				}
			}
			_MyAttackInstance.m_SkillType = _SkillType;
			
			// Find conditions by cross checking tag with caster conditions
			Condition[] _Conditions = Condition.LoadFromJSONString(a_ConditionsJSONString);
			// The rebuilt conditions are retargeted at the local receiver.
			for (int i = 0; i < _Conditions.Length; i++)
			{
				_Conditions[i].m_Target = _Receiver;
			}
			_MyAttackInstance.m_Conditions = _Conditions;
			
			// Send off to the combatant
			if (_Receiver != null)
			{
				// The receiver gets the rebuilt attack together with the sender's multiplayer
				// controller.
				_Receiver.NetworkGetAttacked(_MyAttackInstance, _MasterClient.m_MultiplayerController, a_DontPassAttack);
			}
			else
			{
				Debug.LogError("Cannot find networked combatant for id [" + a_EnemyID + "] - cannot deal damage to him!");
			}
		}
		else
		{
			Debug.LogError("Could not find appropriate PlayerCombatant for this network combatant attack!");
		}
	}
	
	public void HostEnemyStartedBehaviour(int a_EnemyID, int a_BehaviourIndex)
	{
		// The host has already run the behaviour, so only the other clients receive it.
		m_PhotonView.RPC("NetworkEnemyStartedBehaviour", PhotonTargets.Others, a_EnemyID, a_BehaviourIndex);
	}
	
	[PunRPC]
	private void NetworkEnemyStartedBehaviour(int a_EnemyID, int a_BehaviourIndex)
	{
		if (!Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
			return;
		}

		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			if (!MultiplayerRoomManager_Base.Instance.m_LocalFinishedPoolsSetup || MultiplayerRoomManager_Base.Instance.IsGameOver)
			{
				return;
			}
		}

		Combatant _Combatant = GetNetworkedCombatantByID(a_EnemyID);
		if (_Combatant != null)
		{
			AIManager _Manager = _Combatant.AIManager;
			if (_Manager != null)
			{
				_Manager.NetworkStartBehaviour(a_BehaviourIndex);
			}
			else
			{
				Debug.LogError("AI manager is null for combatant [" + _Combatant + "]. Cannot start networked behaviour!", _Combatant);
			}
		}
		else
		{
			Debug.LogError("Combatant is null for enemy ID [" + a_EnemyID + "]. Cannot start networked behaviour!");
		}
	}
	
	public static void MultiplayerDoSkill(PlayerCombatant a_Caster, string a_SkillTag, SkillInput a_SkillInput)
	{
		if (a_Caster.m_MultiplayerController != null)
		{
			// Sent through the caster's own view to the other clients only, with the skill tag and
			// the targeted position.
			a_Caster.m_MultiplayerController.m_PhotonView.RPC("MultiplayerSkill", PhotonTargets.Others, a_SkillTag, a_SkillInput.m_TargetedPostion);
		}
	}

	public static string RoomIndexString
	{
		get
		{
			// Room property "ris" holds comma-separated Photon player IDs; an entry's position is
			// that player's slot, and an empty entry is a free slot. Reading gives an empty string
			// when not in a room or when unset, and writing does nothing outside a room.
			if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("ris"))
			{
				return PhotonNetwork.room.customProperties["ris"].ToString();
			}
			return string.Empty;
		}
		
		set
		{
			if (PhotonNetwork.room != null)
			{
				ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
				_Hash["ris"] = value;
				PhotonNetwork.room.SetCustomProperties(_Hash);
			}
		}
	}
	
	public static int GetMyPlayerIndex(string a_IndexString)
	{
		return GetPlayerIndex(PhotonNetwork.player, a_IndexString);
	}
	
	public static int GetPlayerIndex(PhotonPlayer a_Player, string a_IndexString)
	{
		if (a_Player != null)
		{
			// Linear search for the slot whose ID equals the player's ID. Returns -1 for a null
			// player or one not in the string.
			int[] _PlayerIDs = GetPhotonPlayerIDArrayFromString(a_IndexString);
			for (int i = 0; i < _PlayerIDs.Length; i++)
			{
				if (_PlayerIDs[i] == a_Player.ID)
				{
					return i;
				}
			}
		}

		return -1;
	}
	
	public static int[] GetPhotonPlayerIDArrayFromString(string a_IndexString)
	{
		string[] _PlayerIDsString = a_IndexString.Split(',');
		int[] _PlayerIDs = new int[_PlayerIDsString.Length];
		for (int i = 0; i < _PlayerIDsString.Length; i++)
		{
			int _Parse = -1;
			// int.TryParse writes 0 when parsing fails, so an empty slot becomes 0, not the -1 set
			// above; "1,,3" gives [1, 0, 3].
			int.TryParse(_PlayerIDsString[i], out _Parse);
			_PlayerIDs[i] = _Parse;
		}
		return _PlayerIDs;
	}
	
	public static PhotonPlayer[] GetPhotonPlayerArrayFromString(string a_IndexString)
	{
		int[] _PlayerIDs = GetPhotonPlayerIDArrayFromString(a_IndexString);
		PhotonPlayer[] _Players = new PhotonPlayer[_PlayerIDs.Length];
		for (int i = 0; i < _PlayerIDs.Length; i++)
		{
			// Each ID is matched against PhotonNetwork.playerList. IDs with no connected player,
			// including the 0 from an empty slot unless some player has that ID, stay null.
			for (int j = 0; j < PhotonNetwork.playerList.Length; j++)
			{
				if (PhotonNetwork.playerList[j].ID == _PlayerIDs[i])
				{
					_Players[i] = PhotonNetwork.playerList[j];
					break;
				}
			}
		}
		return _Players;
	}
	
	public static int GetNextValidIndexForNewPlayer(PhotonPlayer a_NewPlayer, string a_IndexString)
	{
		// The first null slot wins, so slots left by departed players are reused before the list
		// grows. For "1,,3" the players are [p1, null, p3] and the next index is 1; for "1,2" it
		// is 2.
		PhotonPlayer[] _Players = GetPhotonPlayerArrayFromString(a_IndexString);
		for (int i = 0; i < _Players.Length; i++)
		{
			if (_Players[i] == null)
			{
				return i;
			}
		}
		
		// Append at end!
		return _Players.Length;
	}
	
	public static string CreatePlayerIndexString(PhotonPlayer[] a_Players)
	{
		string _PlayerIDs = string.Empty;
		// Null entries keep their position as empty text between commas, so [p1, null, p3] becomes
		// "1,,3". A trailing null leaves a trailing comma, and an empty array gives an empty
		// string.
		for (int i = 0; i < a_Players.Length; i++)
		{
			if (a_Players[i] != null)
			{
				_PlayerIDs += a_Players[i].ID.ToString();
			}
			if (i < a_Players.Length - 1)
			{
				_PlayerIDs += ",";
			}
		}
		return _PlayerIDs;
	}
	
	public void ResetSpawnPlayerData()
	{
		// Discards cached spawn requests and the prepared tally.
		m_SpawnPlayersData = new List<SpawnPlayersData>();
		m_PlayersPreparedForNextWave.Clear();
	}

	public void FollowerSummoned(int a_CombatantId)
	{
		// Other clients learn which player summoned the follower from this player's Photon ID.
		m_PhotonView.RPC("NetworkFollowerSummoned", PhotonTargets.Others, a_CombatantId, PhotonNetwork.player.ID);
	}

	[PunRPC]
	private void NetworkFollowerSummoned(int a_CombatantId, int a_PhotonPlayerId)
	{
		MultiplayerRoomManager2.Instance.NetworkFollowerSpawned(a_CombatantId, a_PhotonPlayerId);
	}
	
	public void SendPvPKillCredit(int a_VictimID, int a_KillerID)
	{
		m_PhotonView.RPC("PvPKillCredit", PhotonTargets.All, a_VictimID, a_KillerID);
	}

	[PunRPC]
	public void PvPKillCredit(int a_VictimID, int a_KillerID)
	{
		// Any exception in this block, such as a failed cast to PlayerCombatant, a null
		// combatant's name being read, or a missing or non-integer "PlayerKills" property, is
		// caught and logged, and the rest of the credit is skipped.
		try
		{
			PlayerCombatant _TargetComb = (PlayerCombatant)GetNetworkedCombatantByID(a_VictimID);
			PlayerCombatant _KillerComb = (PlayerCombatant)GetNetworkedCombatantByID(a_KillerID);

			if (PvpMessageSystem.Instance != null)
			{
				PvpMessageSystem.Instance.PostMessage(_KillerComb.AccountNameModelOverride + " captured " + _TargetComb.AccountNameModelOverride,
				                                      _KillerComb.AccountNameModelOverride, _TargetComb.AccountNameModelOverride, 
				                                      _KillerComb.m_Selfie, _TargetComb.m_Selfie,
				                                      _KillerComb.m_Allegiance);
			}

			// Only the killer's own client raises its "PlayerKills" property by one, so 3 becomes
			// 4.
			if (_KillerComb == PlayerCombatant.m_Instance)
			{
				ExitGames.Client.Photon.Hashtable _Hash = new ExitGames.Client.Photon.Hashtable();
				_Hash.Add("PlayerKills", (int)PhotonNetwork.player.customProperties["PlayerKills"] + 1);
				PhotonNetwork.player.SetCustomProperties(_Hash);
			}
		}
		catch (Exception)
		{
			Debug.LogWarning("Exception trying to do kill credit for victim [" + a_VictimID + "], Killer [" + a_KillerID + "]. Scene is [" + JALVIBEXApplication.loadedLevelName + "].");
		}
	}

	public void TeleportFollower(int a_CombatantId, bool a_GCBase)
	{
		m_PhotonView.RPC("NetworkTeleportFollower", PhotonTargets.All, a_CombatantId, a_GCBase);
	}

	[PunRPC]
	private void NetworkTeleportFollower(int a_CombatantId, bool a_GCBase)
	{
		// All clients receive the RPC, but only the host moves the follower.
		if (IsHost)
		{
			MultiplayerRoomManager2.Instance.NetworkTeleportFollower(a_CombatantId, a_GCBase);
		}
	}

	public void TowerUpgraded(int a_CombatantId)
	{
		m_PhotonView.RPC("NetworkTowerUpgraded", PhotonTargets.Others, a_CombatantId);
	}

	[PunRPC]
	private void NetworkTowerUpgraded(int a_CombatantId)
	{
		Combatant c = GetNetworkedCombatantByID(a_CombatantId);
		// The ID must belong to a TowerCombatant. Anything else, including null, is only logged.
		if (c is TowerCombatant)
		{
			(c as TowerCombatant).UpgradeTower();
		}
		else
		{
			Debug.LogError("Tower I found isn't a TowerCombatant!?", c);
		}
	}

	public void TellOthersOfHealingAura(int a_PhotonId)
	{
		m_PhotonView.RPC("NetworkHealingAura", PhotonTargets.Others, a_PhotonId);
	}

	[PunRPC]
	private void NetworkHealingAura(int a_PhotonId)
	{
		// The host activates the aura itself, passing false as the second argument; the other
		// clients take the network path. The strength aura below works the same way.
		if (IsHost)
		{
			// activate host's aura
			MultiplayerRoomManager_Base.Instance.ActivateHealingAura(a_PhotonId, false);
		}
		else
		{
			MultiplayerRoomManager_Base.Instance.NetworkHealingAura(a_PhotonId);
		}
	}
	
	public void TellOthersOfStrengthAura(int a_PhotonId)
	{
		m_PhotonView.RPC("NetworkStrengthAura", PhotonTargets.Others, a_PhotonId);
	}
	
	[PunRPC]
	private void NetworkStrengthAura(int a_PhotonId)
	{
		if (IsHost)
		{
			// activate host's aura
			MultiplayerRoomManager_Base.Instance.ActivateStrengthAura(a_PhotonId, false);
		}
		else
		{
			MultiplayerRoomManager_Base.Instance.NetworkStrengthAura(a_PhotonId);
		}
	}
	
	public static void SendDebugMessage(string a_Message)
	{
		// Goes through Instance, so it needs a manager that has already woken. The message is
		// broadcast and logged on every client.
		Instance._SendDebugMessage(a_Message);
	}
	
	private void _SendDebugMessage(string a_Message)
	{
		m_PhotonView.RPC("NetworkReceiveDebugMessage", PhotonTargets.All, a_Message);
	}
	
	[PunRPC]
	private void NetworkReceiveDebugMessage(string a_Message, PhotonMessageInfo a_PMI)
	{
		Debug.Log("~~~ Received Networked Debug message from player [" + a_PMI.sender.name + " (" + a_PMI.sender.ID + ")] at time [" + a_PMI.timestamp + "]. Message:\n################################################\n\n" + a_Message + "\n\n################################################\n");
	}
	
	public static void AddPhotonEventListener(GameObject a_GameObject)
	{
		// Creates the target set on first use. Because it is a HashSet, adding the same object
		// twice has no effect.
		if (PhotonNetwork.SendMonoMessageTargets == null)
		{
			PhotonNetwork.SendMonoMessageTargets = new HashSet<GameObject>();
		}
		PhotonNetwork.SendMonoMessageTargets.Add(a_GameObject);
	}
	
	public static void RemovePhotonEventListener(GameObject a_GameObject)
	{
		if (PhotonNetwork.SendMonoMessageTargets != null)
		{
			PhotonNetwork.SendMonoMessageTargets.Remove(a_GameObject);
		}
	}

	/// <summary>
	/// Reads the player's stored "pvID" so the respawned character keeps its view ID. For a player
	/// without that property, the cast throws.
	/// </summary>
	public void RespawnPlayer(PhotonPlayer a_Player, Vector3 a_Position)
	{
		// Extract data from player, and force respawn here
		int _PVID = (int)a_Player.customProperties["pvID"];

		// Broadcast to all clients, so each one replaces this player's character through
		// ForceRespawnPlayer.
		m_PhotonView.RPC("ForceRespawnPlayer", PhotonTargets.All, a_Position, _PVID, a_Player);
	}

	public void AnnounceRespawn(int a_RespawnTimer)
	{
		m_PhotonView.RPC("RPC_AnnounceRespawn", PhotonTargets.All, a_RespawnTimer);
	}

	[PunRPC]
	public void RPC_AnnounceRespawn(int a_RespawnTimer, PhotonMessageInfo a_MessageInfo)
	{
		// Passes the sender and its respawn timer to the room manager's announcement.
		if (MultiplayerRoomManager_Base.Instance != null &&
		    a_MessageInfo != null)
		{
			MultiplayerRoomManager_Base.Instance.AnnounceRespawn(a_MessageInfo.sender, a_RespawnTimer);
		}
	}

	public void AnDChangeWave(int a_Team)
	{
		m_PhotonView.RPC("RPC_AnDChangeWave", PhotonTargets.Others, a_Team);
	}
	
	[PunRPC]
	public void RPC_AnDChangeWave(int a_Team)
	{
		// Applied only when the current room manager is an AnD_RoomManager.
		if (MultiplayerRoomManager_Base.Instance != null &&
		    MultiplayerRoomManager_Base.Instance is AnD_RoomManager)
		{
			AnD_RoomManager.Instance.ChangePhase(a_Team);
		}
	}

	[PunRPC]
	public void RPC_SpawnPoolBuff(int a_ID, int a_Pool)
	{
		if (MultiplayerRoomManager_Base.Instance != null)
		{
			MultiplayerRoomManager_Base.Instance.SpawnBuff(a_ID, a_Pool);
		}
	}

	[PunRPC]
	public void ApplyBuff(int a_ViewID, int a_ID, int a_BuffID)
	{
		// find player associated with the view id
		PlayerCombatant target = null;
		// The target is found by the view ID on the PhotonView of each player combatant's parent
		// object. a_ID then chooses which buff manager applies the buff.
		for (int i = 0; i < m_PlayerCombatants.Count; i++)
		{
			if(m_PlayerCombatants[i] != null &&
			   m_PlayerCombatants[i].transform.parent.GetComponent<PhotonView>().viewID == a_ViewID)
			{
				target = m_PlayerCombatants[i];
				break;
			}
		}

		if (target != null)
		{
			// try to apply the buff
			MultiplayerRoomManager_Base.Instance.m_BuffManagers[a_ID].ApplyBuff(target, a_BuffID);
		}
	}

	public void NotifyOthersOfPlayerReward(string a_RewardName, int a_PlayerId)
	{
		m_PhotonView.RPC("PlayerRewardNotification", PhotonTargets.Others, a_RewardName, a_PlayerId);
	}
	
	[PunRPC]
	public void PlayerRewardNotification(string a_RewardName, int a_PlayerId)
	{
		// The reward appears in the raid inter-wave menu when that menu exists, and on the AnD win
		// screen when both it and AnD_RoomManager exist.
		if (MultiplayerRoomManager.Instance != null &&
			MultiplayerRoomManager.Instance.m_InterWaveMenu != null)
		{
			MultiplayerRoomManager.Instance.m_InterWaveMenu.SetReward(a_RewardName, a_PlayerId);
		}
		
		Debug.LogError("recieved notifications");
		
		if (AnD_RoomManager.Instance != null &&
		    AnDWinScreenManager.m_Instance != null)
		{
			Debug.LogError("setting notifications");
			AnDWinScreenManager.m_Instance.SetReward(a_RewardName, a_PlayerId);
		}
	}
}
