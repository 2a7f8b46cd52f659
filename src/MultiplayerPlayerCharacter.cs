/*
 * Drives one player character, with its pet, across Photon multiplayer scenes, in both local and
 * remote modes. Initialise decides ownership, and the per-frame Update and OnPhotonSerializeView
 * follow one of three branches. In section-based multiplayer scenes, the owner streams position,
 * rotation, velocity, health and pet state. Remote copies smooth toward the last received targets.
 * In the courtyard, only a navigation target point is exchanged, rate-limited by room size, with a
 * periodic group-wide broadcast and NPC status read from Photon custom properties. The remaining
 * RPCs relay skills, deaths, revivals, gestures, level reloads and NPC changes between the copies
 * of the same PhotonView on each client.
 */
using UnityEngine;
using System;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Random = UnityEngine.Random;

/// <summary>
/// One instance exists per player per client. The instance on the owner's client is the local
/// player and sends state, while every other client's copy is driven by what arrives.
/// </summary>
public class MultiplayerPlayerCharacter : MonoBehaviour
{
    #region Public Member Variables
    
    // Component references
    public PhotonView m_PhotonView;
    /// <summary>
    /// Null is treated as the local player by IsLocalPlayer, so an instance whose Initialise has
    /// not run yet behaves as local.
    /// </summary>
    public PhotonPlayer m_PhotonPlayerOwner;
    public PlayerCombatant m_PlayerCombatant;
    public PetCombatant m_PetCombatant;
    public PaperDollMaker m_PaperDollMaker;
    public AnimationManager m_AnimationManager;

    /// <summary>
    /// Looks up the pet through the combatant's pet manager and caches it once found. While no pet
    /// exists, every access repeats the lookup and returns null.
    /// </summary>
    public PetCombatant MyPetCombatant
    {
        get
        {
            if(m_PetCombatant == null)
            {
                if(m_PlayerCombatant != null && m_PlayerCombatant.m_PetManager != null)
                {
                    m_PetCombatant = m_PlayerCombatant.m_PetManager.m_PetCombatant;
                }
            }
            
            return m_PetCombatant;
        }
    }

    /// <summary>
    /// Compares by reference against PhotonNetwork.player, so it is true only for the owner's own
    /// PhotonPlayer object or a null owner.
    /// </summary>
    public bool IsLocalPlayer
    {
        get
        {
            return m_PhotonPlayerOwner == null || ReferenceEquals(m_PhotonPlayerOwner, PhotonNetwork.player);
        }
    }
    
    // Movement-related variables
    public float m_MoveSpeed = 5.0f;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the per-frame lerp factor for remote smoothing. At 1.0
    /// and 60 frames per second, each frame closes about 1/60 of the remaining gap.
    /// </summary>
    public float m_LerpAmount = 1.0f;

    /// <summary>
    /// Targets received from the owner in section-based multiplayer scenes. Update on remote copies
    /// lerps toward them every frame.
    /// </summary>
    private Vector3 m_TargetPosition;
    private Quaternion m_TargetRotation;
    private float m_CurrentVelocitySqr;
    private float m_TargetVelocitySqr;

    /// <summary>
    /// Values last written to the stream. A field is resent in delta mode only when the live value
    /// differs from these, or when a force sync is pending.
    /// </summary>
    private Vector3 m_LastPosition = Vector3.zero;
    private Quaternion m_LastRotation = Quaternion.identity;

    /// <summary>
    /// Pet targets received alongside the player's. They are used only while MyPetCombatant is not
    /// null.
    /// </summary>
    private Vector3 m_TargetPetPosition;
    private Quaternion m_TargetPetRotation;
    private float m_CurrentPetVelocity;
    private float m_TargetPetVelocity;

    private Vector3 m_LastPetPosition = Vector3.zero;
    private Quaternion m_LastPetRotation = Quaternion.identity;
    
    // Player appearance pieces
    public PlayerProfileData m_ProfileData;
    public PlayerAppearanceData m_CurrentAppearance;
    public CurrentPetData m_CurrentPetData;
    public PlayerEquipmentData m_PlayerEquipment;
    public PlayerBaseCombatData m_PlayerCombat;
    public LairData m_LairData;

    /// <summary>
    /// Last sent squared speed and health, used for the same change detection as the cached
    /// position and rotation.
    /// </summary>
    private float m_LastVelocity;
    private float m_LastHealth;
    private float m_LastPetVelocity;
    
    /// <summary>
    /// Cached once in Awake from the scene helpers. They choose which branch Update and
    /// OnPhotonSerializeView take: any multiplayer scene, Raid scenes, or the courtyard.
    /// </summary>
    private bool m_InMultiplayerScene;
    private bool m_InMultiplayerScene1;
    private bool m_InCourtyardScene;

    /// <summary>
    /// When set, the next delta-mode write sends the player's position, rotation, velocity and
    /// health even if unchanged. The pet fields are not forced. It is cleared after that write.
    /// </summary>
    public bool m_ForceSync;
    
    // Courtyard Status Update Code
    public GameObject m_CourtyardAppearanceParticleEffect;
    public GameObject m_ArrowForiOSFPSHack;
    public ScreenshotTaker m_ScreenshotTaker;
    #endregion
    #region Private Member Variables

    /// <summary>
    /// Courtyard send interval, scaled linearly with room size between the min and max player
    /// counts. With the field defaults (1 to 3 seconds over 4 to 30 players), 17 players gives lerp
    /// = 13/26 = 0.5, so 2.0 seconds. Rooms of 4 or fewer players use 1 second, and rooms of 30 or
    /// more use 3.
    /// </summary>
    public float TimeBetweenSends
    {
        get
        {
            // this shouldn't happen
            if(PhotonNetwork.room == null)
            {
                return m_MinTimeBetweenSends;
            }

            int curNumPlayers = PhotonNetwork.room.playerCount;
            if(curNumPlayers <= m_MinPlayerCountForMessages)
            {
                return m_MinTimeBetweenSends;
            }
            else if(curNumPlayers >= m_MaxPlayerCountForMessages)
            {
                return m_MaxTimeBetweenSends;
            }

            // Reached only when the count lies strictly between the two limits, so the lerp factor
            // stays in (0, 1). The divisor is non-zero as long as the max count exceeds the min.
            float lerp = (float)(curNumPlayers - m_MinPlayerCountForMessages) / (float)(m_MaxPlayerCountForMessages - m_MinPlayerCountForMessages);

            return Mathf.Lerp(m_MinTimeBetweenSends, m_MaxTimeBetweenSends, lerp);
        }
    }

    /// <summary>
    /// Defaults only: Awake replaces these with the courtyard constants.
    /// </summary>
    private float m_MinTimeBetweenSends = 1.0f;
    private float m_MaxTimeBetweenSends = 3.0f;
    private int m_MinPlayerCountForMessages = 4;
    private int m_MaxPlayerCountForMessages = 30;
    private float m_TimeBetweenGlobalSends = 10.0f;

    /// <summary>
    /// Remote courtyard copies re-read the owner's "npc" property at most once per this interval.
    /// </summary>
    private float m_LastStatusUpdateTime;
    private float m_TimeBetweenStatusUpdates = 2.0f;
    
    /// <summary>
    /// Accumulates Time.deltaTime on each PvP serialization call and triggers a force sync once it
    /// passes 2.5.
    /// </summary>
    private float m_ForceSyncTimer;

    public float m_LastTimeSent;
    public float m_LastGlobalTimeSent;
    
    /// <summary>
    /// Starts at -1 so that the first courtyard write treats the view's group as changed unless the
    /// view's group is itself -1.
    /// </summary>
    private int m_LastGroupID = -1;

    /// <summary>
    /// The courtyard movement target. The owner sends it, and remote copies set it in
    /// PositionUpdateReceived and hand it to the nav agent in Update.
    /// </summary>
    public Vector3 m_CurrentTargetPos;
    private Vector3 m_LastTargetPos;

    /// <summary>
    /// Stays false until the first courtyard position arrives. Until then, a received position is
    /// applied as a teleport rather than a walk.
    /// </summary>
    private bool m_FirstTargetMsgReceived;

    #endregion

    #region Monobehavior Methods

    /// <summary>
    /// Registers for Photon events and caches scene flags and send tuning. It reads
    /// m_PlayerCombatant.CurrentHealth, so that reference must already be assigned on the prefab.
    /// </summary>
    private void Awake()
    {
        MultiplayerPhotonManager.AddPhotonEventListener(this.gameObject);
        
        m_TargetRotation = Quaternion.identity;
        m_TargetPetRotation = Quaternion.identity;

        // Seeds the health cache so the first delta write does not report a health change unless
        // health differs from its starting value.
        m_LastHealth = m_PlayerCombatant.CurrentHealth;

        m_InMultiplayerScene = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any);
        m_InMultiplayerScene1 = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid);
        m_InCourtyardScene = Helper.InCourtyardScene();

        // These tags must exist in ConstantsHolder, because each lookup's result is dereferenced
        // directly.
        m_MinTimeBetweenSends = ConstantsHolder.instance.GetByTag("Courtyard_MinTimeBetweenSends").m_Float;
        m_MaxTimeBetweenSends = ConstantsHolder.instance.GetByTag("Courtyard_MaxTimeBetweenSends").m_Float;
        m_MinPlayerCountForMessages = ConstantsHolder.instance.GetByTag("Courtyard_MinPlayerCountForSends").m_Integer;
        m_MaxPlayerCountForMessages = ConstantsHolder.instance.GetByTag("Courtyard_MaxPlayerCountForSends").m_Integer;
        m_TimeBetweenGlobalSends = ConstantsHolder.instance.GetByTag("Courtyard_TimeBetweenGlobalSends").m_Float;
    }

    /// <summary>
    /// Unregisters from Photon events. For remote players only, it leaves a smoke effect where the
    /// character stood, but not while the application is quitting.
    /// </summary>
    private void OnDestroy()
    {
        MultiplayerPhotonManager.RemovePhotonEventListener(this.gameObject);

        if(!IsLocalPlayer && m_PlayerCombatant != null && m_PlayerCombatant.m_Transform != null && !CorePersistent.m_IsApplicationQuitting)
        {
            SpawnSmokeParticleEffect(m_PlayerCombatant.m_Transform.position);
        }
    }

    /// <summary>
    /// Sets ownership and the view ID, enables or disables input and the screenshot taker by
    /// ownership, and starts the delayed placement. It then copies the local persistent player data
    /// into the data fields. For remote players, InitialiseAsRemotePlayer assigns the same fields,
    /// so whichever of the two runs last determines their contents.
    /// </summary>
    public void Initialise(int a_PhotonViewID, PhotonPlayer a_Owner, Vector3 a_SpawnPosition)
    {
        m_PhotonPlayerOwner = a_Owner;

		// showArrow is always false, so the arrow object is always deactivated when present.
		bool showArrow = false;
		if(m_ArrowForiOSFPSHack != null)
		{
			m_ArrowForiOSFPSHack.SetActive(showArrow);
		}

        // A negative ID means the owner's view ID is not yet known. The coroutine then polls the
        // owner's "pvID" custom property instead.
        if(a_PhotonViewID < 0)
        {
            Debug.LogError("Couldn't get proper photon view ID for player [" + a_Owner.name + "]. Going to keep trying to get the value...");
            StaticMono.GetInstance().StartCoroutine(TryToGetPhotonViewID());
        }
        else
        {
            m_PhotonView.viewID = a_PhotonViewID;
        }

        // The local player becomes the global PlayerCombatant.m_Instance, which NetworkPlayerDied
        // and the debug respawn later read.
        if(IsLocalPlayer)
        {
            PlayerCombatant.m_Instance = m_PlayerCombatant;
            Helper.RefreshLocalPlayerPhotonID();

            if(Helper.InCourtyardScene())
            {
                m_ScreenshotTaker.gameObject.SetActive(true);
            }
        }
		else
		{
            // ensure that all input disabled for network player
            m_PlayerCombatant.m_CanMoveWithMouse = false;
            m_PlayerCombatant.m_CanDoMeleeAttack = false;
            m_PlayerCombatant.m_CanDoRangedAttack = false;
            m_PlayerCombatant.m_CanDoSkill = false;
            if(Helper.InCourtyardScene())
            {
                m_ScreenshotTaker.gameObject.SetActive(false);
            }
		}

        // Both the lerp target and the courtyard target start at the spawn point.
        // MoveToPositionDelayed then snaps there two frames later.
        m_TargetPosition = a_SpawnPosition;
        m_CurrentTargetPos = a_SpawnPosition;
        m_PlayerCombatant.m_MultiplayerController = this;
        
        // Runs on the StaticMono instance rather than this component, so the coroutine is not tied
        // to this object's lifetime.
        StaticMono.GetInstance().StartCoroutine(MoveToPositionDelayed());
        
        // The local player's own persistent data is copied here for every instance, remote ones
        // included.
        m_ProfileData = PersistentPlayerData.m_PlayerData.m_PlayerProfile;
        m_CurrentAppearance = PersistentPlayerData.m_PlayerData.m_PlayerAppearance;
        m_CurrentPetData = PersistentPlayerData.m_PlayerData.m_CurrentPet;
        m_PlayerEquipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment;
        m_PlayerCombat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
        m_LairData = PersistentPlayerData.m_PlayerData.m_LairData;
    }

    /// <summary>
    /// Runs on StaticMono, so it checks each frame whether this object still exists, because
    /// Unity's overloaded null comparison reports destroyed objects as null.
    /// </summary>
    private IEnumerator TryToGetPhotonViewID()
    {
        GameObject _GO = this.gameObject;

        // Polls once per frame until the owner publishes "pvID". It stops early if this object is
        // destroyed or the owner is cleared.
        while(_GO != null && m_PhotonPlayerOwner != null && !m_PhotonPlayerOwner.customProperties.ContainsKey("pvID"))
        {
            yield return null;
        }

        if(_GO != null && m_PhotonPlayerOwner != null && m_PhotonPlayerOwner.customProperties.ContainsKey("pvID"))
        {
            int playerViewID = (int)m_PhotonPlayerOwner.customProperties["pvID"];
            Debug.LogWarning("!!! Found the PhotonPlayerViewID for player [" + m_PhotonPlayerOwner.name + "]! ID is [" + playerViewID + "].");
            m_PhotonView.viewID = playerViewID;
            
            // After the late ID is assigned, the view must be registered with the networking peer.
            // Once registered, it asks the manager for a position resync so this copy catches up
            // with the current state.
            PhotonNetwork.networkingPeer.RegisterPhotonView(m_PhotonView);

            // attempt to resync
            if(MultiplayerPhotonManager.Instance != null)
            {
                MultiplayerPhotonManager.Instance.SendRequestPlayerPositionResync();
            }
        }
        else
        {
            Debug.LogWarning("No longer able to search for the photon view ID for this player...");
        }
    } 

    /// <summary>
    /// Fills the remote player's data from what the owner sent and builds its appearance through
    /// the paper doll with that data.
    /// </summary>
    public void InitialiseAsRemotePlayer(PlayerProfileData a_ProfileData, PlayerAppearanceData a_CurrentAppearance,
        CurrentPetData a_CurrentPetData, PlayerEquipmentData a_PlayerEquipment, 
        PlayerBaseCombatData a_PlayerCombat, LairData a_LairData)
    {
        m_ProfileData = a_ProfileData;
        m_CurrentAppearance = a_CurrentAppearance;
        m_CurrentPetData = a_CurrentPetData;
        m_PlayerEquipment = a_PlayerEquipment;
        m_PlayerCombat = a_PlayerCombat;
        m_LairData = a_LairData;

        m_PaperDollMaker.InitialiseAsNetworkPlayer(m_CurrentAppearance, m_CurrentPetData, m_PlayerEquipment,
            m_PlayerCombat);

        // Flags the combatant as networked, so the combatant's own code can tell it apart from the
        // local player.
        m_PlayerCombatant.IsNetworkedPlayer = true;
    }

    #endregion

    /// <summary>
    /// We need to wait a couple of frames to give us a chance to ensure all spawing has completed.
    /// </summary>
    private IEnumerator MoveToPositionDelayed()
    {
        // Two frame waits come before placement. m_CanUpdate stays false until the end, so Update
        // does nothing before this point.
        yield return null;
        yield return null;

        if(m_PlayerCombatant != null)
        {
            // In the courtyard, once a position message has arrived, PositionUpdateReceived has
            // already placed the character, so the spawn-point snap is skipped.
            if(!(m_InCourtyardScene && m_FirstTargetMsgReceived))
            {
                // have a short teleport instead of a long lerp, which makes more sense
                m_PlayerCombatant.m_Transform.position = m_TargetPosition;
            }
        }

        m_CanUpdate = true;
    }

    /// <summary>
    /// Gate for Update, set only by MoveToPositionDelayed.
    /// </summary>
    private bool m_CanUpdate;

    #region Position Updating Messages
    
    // Update is called once per frame
    private void Update()
    {
        // The local player is clamped to the current section in Raid scenes and sends periodic
        // group-wide broadcasts in the courtyard. Remote copies either walk to the courtyard
        // target or lerp toward streamed targets elsewhere.
        if(!m_CanUpdate)
            return;

        if(IsLocalPlayer)
        {
            // Raid scenes only. The bounds are skipped entirely while the room manager reports it
            // is waiting.
            if(m_InMultiplayerScene1)
            {
                if(!MultiplayerRoomManager.Instance.m_IsWaiting)
                {
                    Transform minZ, maxZ;
                    // During a started run outside the dead zone, both section bounds apply.
                    // Otherwise only the dead-zone maximum applies, because minZ is null.
                    if(MultiplayerRoomManager.Instance.m_Started && !m_PlayerCombatant.m_InDeadZone)
                    {
                        minZ = MultiplayerRoomManager.Instance.GetSectionMinimumZTransform(MultiplayerRoomManager.Instance.CurrentSectionNum);
                        maxZ = MultiplayerRoomManager.Instance.GetSectionMaximumZTransform(MultiplayerRoomManager.Instance.CurrentSectionNum);
                    }
                    else
                    {
                        minZ = null;
                        maxZ = MultiplayerRoomManager.Instance.m_DeadZoneMaximumZRestriction;
                    }

                    // The position is captured once, so both bound checks and the pet fallback use
                    // the pre-correction position.
                    Vector3 pos = m_PlayerCombatant.m_Transform.position;

                    // A one-unit tolerance applies before correcting, and the correction then
                    // lands one unit inside the bound. With a minimum z of 10, a player at z 8.5
                    // is moved to z 11, but one at z 9.5 is left alone.
                    if(minZ != null)
                    {
                        // current player pos has been updated
                        if(pos.z < minZ.position.z - 1)
                        {
                            Vector3 fixedPos = pos;
                            fixedPos.z = minZ.position.z + 1;
                            m_PlayerCombatant.m_Transform.position = fixedPos;
                        }

                        if(MyPetCombatant != null)
                        {
                            if(MyPetCombatant.m_Transform.position.z < minZ.position.z - 1)
                            {
                                // An out-of-bounds pet is moved onto the player's captured
                                // position, with x jittered by up to one unit either way.
                                Vector3 fixedPetPos = pos;
                                fixedPetPos.x += Random.Range(-1.0f, 1.0f);
                                MyPetCombatant.m_Transform.position = fixedPetPos;
                            }
                        }
                    }
                    if(maxZ != null)
                    {
                        // This mirrors the minimum check. With a maximum z of 50, a player at z
                        // 51.5 is pulled back to z 49.
                        if(pos.z > maxZ.position.z + 1)
                        {
                            Vector3 fixedPos = pos;
                            fixedPos.z = maxZ.position.z - 1;
                            m_PlayerCombatant.m_Transform.position = fixedPos;
                        }

                        if(MyPetCombatant != null)
                        {
                            if(MyPetCombatant.m_Transform.position.z > maxZ.position.z + 1)
                            {
                                Vector3 fixedPetPos = pos;
                                fixedPetPos.x += Random.Range(-1.0f, 1.0f);
                                MyPetCombatant.m_Transform.position = fixedPetPos;
                            }
                        }
                    }
                }
            }
            else if(m_InCourtyardScene)
            {
                // Courtyard broadcasts need a live online room. They are skipped offline, while
                // disconnected, or outside a room.
                if(PhotonNetwork.offlineMode || !PhotonNetwork.connected || PhotonNetwork.room == null)
                    return;

                // Broadcasts are sent only when not sitting in a multiplayer game lobby, including
                // when no lobby manager exists.
                if(!MultiplayerLobbyManager.CheckInstance() || !MultiplayerLobbyManager.Instance.m_InAMultiplayerGameLobby)
                {
                    // Sends at most once per m_TimeBetweenGlobalSends, measured on scrTimeKeeper's
                    // clock.
                    if(m_LastGlobalTimeSent + m_TimeBetweenGlobalSends <= scrTimeKeeper.Instance.f_time)
                    {
                        // The view's group is switched to 0 only for this RPC so that it reaches
                        // players in every interest group. The real group is passed along so
                        // receivers can tell whether they follow it, and it is restored right
                        // after.
                        int prevGroup = m_PhotonView.group;
                        m_PhotonView.group = 0;
                        m_PhotonView.RPC("GlobalPositionUpdate", PhotonTargets.Others, prevGroup, m_CurrentTargetPos);
                        m_PhotonView.group = prevGroup;
                        m_LastGlobalTimeSent = scrTimeKeeper.Instance.f_time;
                    }
                }
            }
        }
        else if(m_InCourtyardScene)
        {
            // Remote courtyard copies move by pathfinding. A new nav request is issued only when
            // the target actually changes, not every frame.
            if(m_PlayerCombatant.m_CurrTargetPos != m_CurrentTargetPos)
            {
                m_PlayerCombatant.m_NavAgent.MoveToPosition(m_CurrentTargetPos, 0.1f);
                m_PlayerCombatant.m_CurrTargetPos = m_CurrentTargetPos;
            }

            // Re-reads the owner's "npc" property every m_TimeBetweenStatusUpdates seconds. The
            // property is written by NotifyOthersOfMyNPC on the owner's client.
            if(m_LastStatusUpdateTime + m_TimeBetweenStatusUpdates <= scrTimeKeeper.Instance.f_time)
            {
                // The property is stored as an int and cast back to QuickNavSection, with NONE
                // meaning no NPC.
                if(m_PhotonPlayerOwner.customProperties.ContainsKey("npc"))
                {
                    QuickNavSection sectionInt = (QuickNavSection)(int)m_PhotonPlayerOwner.customProperties["npc"];
                    m_PlayerCombatant.healthBar.SetInteractingWithNPC(sectionInt);
                }

                m_LastStatusUpdateTime = scrTimeKeeper.Instance.f_time;
            }
        }
        else
        {
            // for remote players, we'll go LERP and stuff everywhere
            // ensure target position is not too stupidly far away

            // normal teleport, level geometry hates us
            if((m_TargetPosition - m_PlayerCombatant.m_Transform.position).sqrMagnitude > 120.0f * 120.0f)
            {
                // The gap is compared squared, so this snaps when the target is more than 120
                // units away.
                m_PlayerCombatant.m_Transform.position = m_TargetPosition;
            }

            // do LERP using target position and set to proper player
            Vector3 newPosition = Vector3.Lerp(m_PlayerCombatant.m_Transform.position, m_TargetPosition, Time.deltaTime * m_LerpAmount);

            // The squared speed is smoothed with the same factor as the position, so animation
            // changes lag behind like the movement does.
            m_CurrentVelocitySqr = Mathf.Lerp(m_CurrentVelocitySqr, m_TargetVelocitySqr, Time.deltaTime * m_LerpAmount);

            // Squared speed is compared against squared thresholds, and Mathf.Sqrt recovers the
            // real speed only for the run animation's speed.
            if(m_CurrentVelocitySqr < m_PlayerCombatant.m_WalkMinVelocity * m_PlayerCombatant.m_WalkMinVelocity)
            {
                m_PlayerCombatant.m_AnimManager.PlayIdleAnimation();
            }
            else if(m_CurrentVelocitySqr < m_PlayerCombatant.m_RunMinVelocity * m_PlayerCombatant.m_RunMinVelocity)
            {
                m_PlayerCombatant.m_AnimManager.PlayWalkAnimation();
            }
            else
            {
                m_PlayerCombatant.m_AnimManager.PlayRunAnimation();
                m_PlayerCombatant.m_SteeringAgent.UpdateAnimationSpeed(Mathf.Sqrt(m_CurrentVelocitySqr));
            }

            m_PlayerCombatant.m_Transform.position = newPosition;

            // Uses localRotation, which matches what the owner sends.
            Quaternion newRotation = Quaternion.Lerp(m_PlayerCombatant.m_Transform.localRotation, m_TargetRotation, Time.deltaTime * m_LerpAmount);
            m_PlayerCombatant.m_Transform.localRotation = newRotation;

            // The pet is moved toward its own streamed target with the same snap threshold and
            // lerp factor. Its animation is chosen inside this block.
            if(MyPetCombatant != null)
            {
                // ensure target position is not too stupidly far away
                if((m_TargetPetPosition - MyPetCombatant.m_Transform.position).sqrMagnitude > 120.0f * 120.0f)
                {
                    MyPetCombatant.m_Transform.position = m_TargetPetPosition;
                }

                // do LERP using target position and set to proper player
                Vector3 newPetPosition = Vector3.Lerp(MyPetCombatant.m_Transform.position, m_TargetPetPosition, Time.deltaTime * m_LerpAmount);

                // we need to set the last velocity
                m_CurrentPetVelocity = Mathf.Lerp(m_CurrentPetVelocity, m_TargetPetVelocity, Time.deltaTime * m_LerpAmount);

                if(m_CurrentVelocitySqr < MyPetCombatant.m_WalkMinVelocity)
                {
                    MyPetCombatant.m_AnimManager.PlayIdleAnimation();
                }
                else if(m_CurrentVelocitySqr < MyPetCombatant.m_RunMinVelocity)
                {
                    MyPetCombatant.m_AnimManager.PlayWalkAnimation();
                }
                else
                {
                    MyPetCombatant.m_AnimManager.PlayRunAnimation();
                    MyPetCombatant.m_SteeringAgent.UpdateAnimationSpeed(Mathf.Sqrt(m_CurrentVelocitySqr));
                }

                MyPetCombatant.m_Transform.position = newPetPosition;

                Quaternion newPetRotation = Quaternion.Lerp(MyPetCombatant.m_Transform.localRotation, m_TargetPetRotation, Time.deltaTime * m_LerpAmount);
                MyPetCombatant.m_Transform.localRotation = newPetRotation;
            }
        }
    }

    /// <summary>
    /// Hands the master client role to whichever client sent this RPC.
    /// </summary>
    [PunRPC]
    public void TransferHostControlToPlayer(PhotonMessageInfo a_PMI)
    {
        PhotonNetwork.SetMasterClient(a_PMI.sender);
    }

    /// <summary>
    /// Received by every other client through the broadcast that Update sends. It is ignored
    /// outside the courtyard.
    /// </summary>
    [PunRPC]
    public void GlobalPositionUpdate(int a_SourceGroup, Vector3 a_TargetPosition, PhotonMessageInfo a_PMI)
    {
        if(Helper.InCourtyardScene())
        {
            // Checks whether this client listens to the sender's real group. If not,
            // PositionUpdateReceived teleports rather than walks, because this client has not been
            // getting the sender's regular updates.
            bool isInMyGroupGlobal = PhotonNetwork.networkingPeer.GetReceivingEnabled(a_SourceGroup);
            PositionUpdateReceived(a_TargetPosition, true, isInMyGroupGlobal);
        }
    }

    #endregion

    /// <summary>
    /// The only path by which courtyard positions reach a remote copy, called from both
    /// serialization and the group-wide broadcast.
    /// </summary>
    public void PositionUpdateReceived(Vector3 a_NewPosition, bool a_FromGlobalUpdate, bool a_IsInMyGroupGlobal)
    {
        // && binds tighter than ||. A teleport happens for a broadcast from a group this client
        // does not follow, for the first message ever, or while the player is in the dead zone.
        // Every other case just sets the target for Update's nav move.
        if(a_FromGlobalUpdate && !a_IsInMyGroupGlobal || !m_FirstTargetMsgReceived || m_PlayerCombatant.m_InDeadZone)
        {
            // set the position and try not to send any global fail messages
            m_PlayerCombatant.m_Transform.position = a_NewPosition;
            
            if(!m_FirstTargetMsgReceived)
            {
                SpawnSmokeParticleEffect(a_NewPosition);
            }
        }

        // The target is stored even after a teleport, so Update's nav request then points at the
        // spot already reached.
        m_CurrentTargetPos = a_NewPosition;
        m_FirstTargetMsgReceived = true;
    }

    /// <summary>
    /// Does nothing when no effect prefab is assigned. Each spawned effect is destroyed after 10
    /// seconds.
    /// </summary>
    private void SpawnSmokeParticleEffect(Vector3 a_Position)
    {
        if(m_CourtyardAppearanceParticleEffect != null)
        {
            GameObject particle = (GameObject)Instantiate(m_CourtyardAppearanceParticleEffect, a_Position, Quaternion.identity);
            Destroy(particle, 10.0f);
        }
    }

    #region Photon Serialization

    /// <summary>
    /// This is our main Photon Serialize View method. Any syncing between clients will occur here.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream a_Stream, PhotonMessageInfo a_Info)
    {
        // if we're not in appropriate scenes, ignore this method
        if(!m_InMultiplayerScene && !m_InCourtyardScene)
            return;
        
        // In PvP scenes, a force sync occurs about every 2.5 accumulated seconds, so a remote copy
        // that missed a delta gets corrected.
        if(Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
        {
            m_ForceSyncTimer += Time.deltaTime;

            // The timer is reset to zero rather than reduced by 2.5, so any overshoot is dropped.
            if(m_ForceSyncTimer > 2.5f)
            {
                m_ForceSync = true;
                m_ForceSyncTimer = 0;
            }
        }

        // position, rotation and velocity
        if(m_InMultiplayerScene)
        {
            // The writer and reader must list the same fields in the same order. Delta mode and
            // full mode use different layouts, chosen by the view's synchronization setting, which
            // both sides share.
            if(a_Stream.isWriting)
            {
                // Delta mode writes seven flag characters in a fixed order: position, rotation,
                // velocity, pet position, pet rotation, pet velocity, health. The values follow in
                // that same order, each only when its flag is set.
                if(a_Info.photonView.synchronization == ViewSynchronization.ReliableDeltaCompressed)
                {
                    // set up binary flags for local values to send messages
                    string byteString = string.Empty;
                    // The flags are computed before any value is sent. The write section below
                    // repeats the same comparisons, and the cached values are updated only there.
                    byteString += Convert.ToInt16((m_LastPosition != m_PlayerCombatant.m_Transform.position) || m_ForceSync);
                    byteString += Convert.ToInt16((m_LastRotation != m_PlayerCombatant.m_Transform.localRotation) || m_ForceSync);
                    byteString += Convert.ToInt16((m_LastVelocity != m_PlayerCombatant.CurrentVelocitySqrMagnitude) || m_ForceSync);
                    if(MyPetCombatant != null)
                    {
                        byteString += Convert.ToInt16((m_LastPetPosition != MyPetCombatant.m_Transform.position));
                        byteString += Convert.ToInt16((m_LastPetRotation != MyPetCombatant.m_Transform.localRotation));
                        byteString += Convert.ToInt16(!(m_LastPetVelocity == MyPetCombatant.CurrentVelocitySqrMagnitude));
                    }
                    else
                    {
                        // Without a pet, three zero flags keep health in the seventh place.
                        byteString += "000";
                    }

                    byteString += Convert.ToInt16((m_LastHealth != m_PlayerCombatant.CurrentHealth) || m_ForceSync);

                    // Packs the flag string into bytes. Only the first byte is streamed.
                    byte[] byteArray = BinaryStringUtility.ConvertBinaryStringToByte(byteString);

                    // only stream first byte if it has a value in it
                    if(byteArray[0] != 0)
                    {
                        // The flag byte is written only when it is non-zero.
                        a_Stream.SendNext(byteArray[0]);
                    }

                    // Each cache is updated right after its value is written, so an unchanged
                    // field is not sent again until it changes or a force sync comes.
                    if((m_LastPosition != m_PlayerCombatant.m_Transform.position) || m_ForceSync)
                    {
                        a_Stream.SendNext(m_PlayerCombatant.m_Transform.position);
                        m_LastPosition = m_PlayerCombatant.m_Transform.position;
                    }

                    if((m_LastRotation != m_PlayerCombatant.m_Transform.localRotation) || m_ForceSync)
                    {
                        a_Stream.SendNext(m_PlayerCombatant.m_Transform.localRotation);
                        m_LastRotation = m_PlayerCombatant.m_Transform.localRotation;
                    }

                    if((m_LastVelocity != m_PlayerCombatant.CurrentVelocitySqrMagnitude) || m_ForceSync)
                    {
                        // Formatting with "N2" and parsing back rounds the squared speed to two
                        // decimals before sending, so 3.14159 goes out as 3.14.
                        a_Stream.SendNext(float.Parse(m_PlayerCombatant.CurrentVelocitySqrMagnitude.ToString("N2")));
                        m_LastVelocity = m_PlayerCombatant.CurrentVelocitySqrMagnitude;
                    }

                    if(MyPetCombatant != null)
                    {
                        if(m_LastPetPosition != MyPetCombatant.m_Transform.position)
                        {
                            a_Stream.SendNext(MyPetCombatant.m_Transform.position);
                            m_LastPetPosition = MyPetCombatant.m_Transform.position;
                        }

                        if(m_LastPetRotation != MyPetCombatant.m_Transform.localRotation)
                        {
                            a_Stream.SendNext(MyPetCombatant.m_Transform.localRotation);
                            m_LastPetRotation = MyPetCombatant.m_Transform.localRotation;
                        }

                        if(m_LastPetVelocity != MyPetCombatant.CurrentVelocitySqrMagnitude)
                        {
                            a_Stream.SendNext(float.Parse(MyPetCombatant.CurrentVelocitySqrMagnitude.ToString("N2")));
                            m_LastPetVelocity = MyPetCombatant.CurrentVelocitySqrMagnitude;
                        }
                    }

                    if((m_LastHealth != m_PlayerCombatant.CurrentHealth) || m_ForceSync)
                    {
                        a_Stream.SendNext(float.Parse(m_PlayerCombatant.CurrentHealth.ToString("N2")));
                        m_LastHealth = m_PlayerCombatant.CurrentHealth;
                    }	

                    // The force sync affects exactly one write.
                    m_ForceSync = false;
                }
                else
                {
                    // Full mode sends every field on every write: position, rotation, squared
                    // speed, health, a pet flag, then the pet's three values if a pet exists.
                    // Health is not rounded here.
                    a_Stream.SendNext(m_PlayerCombatant.m_Transform.position);
                    a_Stream.SendNext(m_PlayerCombatant.m_Transform.localRotation);
                    a_Stream.SendNext(float.Parse(m_PlayerCombatant.CurrentVelocitySqrMagnitude.ToString("N2")));
                    a_Stream.SendNext(m_PlayerCombatant.CurrentHealth);

                    // The bool tells the reader whether three more pet values follow.
                    bool hasPet = (MyPetCombatant != null);
                    a_Stream.SendNext(hasPet);

                    if(hasPet)
                    {
                        a_Stream.SendNext(MyPetCombatant.m_Transform.position);
                        a_Stream.SendNext(MyPetCombatant.m_Transform.localRotation);
                        a_Stream.SendNext(float.Parse(MyPetCombatant.CurrentVelocitySqrMagnitude.ToString("N2")));
                    }
                }
            }
            else
            {
                // The flag byte is turned into an 8-character binary string, left-padded with
                // zeros, and seven flags are taken from it. The values are then read in the same
                // order the writer used.
                if(a_Info.photonView.synchronization == ViewSynchronization.ReliableDeltaCompressed)
                {
                    // grab byte from received message and convert to binary string flags
                    string byteString = Convert.ToString((byte)a_Stream.ReceiveNext(), 2).PadLeft(8, '0');

                    // Each flag gates exactly one ReceiveNext, so a flag out of step with the
                    // writer shifts every later read.
                    bool[] boolArray = BinaryStringUtility.ConvertBinaryStringToBoolList(byteString, 7);

                    // Received values only update targets. Update performs the actual movement,
                    // except for health, which is applied immediately.
                    if(boolArray[0])
                    {
                        m_TargetPosition = (Vector3)a_Stream.ReceiveNext();
                    }

                    if(boolArray[1])
                    {
                        m_TargetRotation = (Quaternion)a_Stream.ReceiveNext();
                    }

                    if(boolArray[2])
                    {
                        m_TargetVelocitySqr = (float)a_Stream.ReceiveNext();
                    }

                    if(boolArray[3])
                    {
                        m_TargetPetPosition = (Vector3)a_Stream.ReceiveNext();
                    }
                    
                    if(boolArray[4])
                    {
                        m_TargetPetRotation = (Quaternion)a_Stream.ReceiveNext();
                    }
                    
                    if(boolArray[5])
                    {
                        m_TargetPetVelocity = (float)a_Stream.ReceiveNext();
                    }

                    if(boolArray[6])
                    {
                        m_PlayerCombatant.CurrentHealth = (float)a_Stream.ReceiveNext();
                    }
                }
                else
                {
                    // Full mode reads exactly the order written in the writer's full-mode branch.
                    m_TargetPosition = (Vector3)a_Stream.ReceiveNext();
                    m_TargetRotation = (Quaternion)a_Stream.ReceiveNext();
                    m_TargetVelocitySqr = (float)a_Stream.ReceiveNext();
                    m_PlayerCombatant.CurrentHealth = (float)a_Stream.ReceiveNext();

                    // The pet targets are left at their old values when no pet data follows.
                    bool hasPet = (bool)a_Stream.ReceiveNext();
                    if(hasPet)
                    {
                        m_TargetPetPosition = (Vector3)a_Stream.ReceiveNext();
                        m_TargetPetRotation = (Quaternion)a_Stream.ReceiveNext();
                        m_TargetPetVelocity = (float)a_Stream.ReceiveNext();
                    }
                }
            }
        }
        else if(m_InCourtyardScene)
        {
            // The courtyard stream carries only the target point, and it is written at most once
            // per TimeBetweenSends. Nothing is written between sends.
            if(a_Stream.isWriting)
            {
                // The send timer advances only when this gate passes, even if delta mode finds
                // nothing to send.
                if(m_LastTimeSent + TimeBetweenSends <= scrTimeKeeper.Instance.f_time)
                {
                    if(a_Info.photonView.synchronization == ViewSynchronization.ReliableDeltaCompressed)
                    {
                        // set up binary flags for local values to send messages
                        string byteString = string.Empty;

                        // A change of interest group also triggers a resend, so players who newly
                        // follow this group receive the current target.
                        bool hasPositionChanged = (m_LastTargetPos != m_CurrentTargetPos) || m_LastGroupID != m_PhotonView.group;

                        byteString += Convert.ToInt16(hasPositionChanged);

                        byte[] byteArray = BinaryStringUtility.ConvertBinaryStringToByte(byteString);

                        // only stream first byte if it has a value in it
                        if(byteArray[0] != 0)
                        {
                            a_Stream.SendNext(byteArray[0]);
                        }

                        // The group is recorded together with the position, because both decide
                        // the next change check.
                        if(hasPositionChanged)
                        {
                            a_Stream.SendNext(m_CurrentTargetPos);
                            m_LastTargetPos = m_CurrentTargetPos;

                            // send our current group along with pos messages
                            m_LastGroupID = m_PhotonView.group;
                        }
                    }
                    else
                    {
                        // Full mode always resends the target when the interval has elapsed.
                        a_Stream.SendNext(m_CurrentTargetPos);
                        m_LastTargetPos = m_CurrentTargetPos;

                        // send our current group along with pos messages
                        m_LastGroupID = m_PhotonView.group;
                    }

                    m_LastTimeSent = scrTimeKeeper.Instance.f_time;
                }
            }
            else
            {
                // Reads a single flag from the byte. When it is set, one position follows.
                if(a_Info.photonView.synchronization == ViewSynchronization.ReliableDeltaCompressed)
                {
                    // grab byte from received message and convert to binary string flags
                    string byteString = Convert.ToString((byte)a_Stream.ReceiveNext(), 2).PadLeft(8, '0');

                    bool[] boolArray = BinaryStringUtility.ConvertBinaryStringToBoolList(byteString, 1);

                    if(boolArray[0])
                    {
                        Vector3 newPosition = (Vector3)a_Stream.ReceiveNext();

                        // Regular stream updates are never treated as broadcasts, so
                        // PositionUpdateReceived teleports here only for the first message or the
                        // dead zone.
                        PositionUpdateReceived(newPosition, false, false);
                    }
                }
                else
                {
                    Vector3 newPosition = (Vector3)a_Stream.ReceiveNext();

                    PositionUpdateReceived(newPosition, false, false);
                }
            }
        }
    }

    #endregion

    #region Multiplayer Game RPC

    /// <summary>
    /// Replays a skill the owner used, matched by tag. It searches normal skills first, then ranged
    /// weapon skills, then weapon skills. The first match interrupts every skill and starts with
    /// the network flag, and no match does nothing.
    /// </summary>
    [PunRPC]
    private void MultiplayerSkill(string a_SkillTag, Vector3 a_SkillInputPosition)
    {
        SkillInput skillInput = new SkillInput(a_SkillInputPosition);

        // The return after the first match means a tag present in more than one list only ever
        // starts its earliest occurrence.
        for(int i = 0; i < m_PlayerCombatant.m_Skills.Count; i++)
        {
            if(m_PlayerCombatant.m_Skills[i] != null && m_PlayerCombatant.m_Skills[i].m_SkillTag == a_SkillTag)
            {
                InterruptAllSkills();
                m_PlayerCombatant.m_Skills[i].NetworkStartSkill(m_PlayerCombatant, skillInput, true);
                return;
            }
        }
        for(int i = 0; i < m_PlayerCombatant.m_RangedWeaponSkills.Count; i++)
        {
            if(m_PlayerCombatant.m_RangedWeaponSkills[i] != null && m_PlayerCombatant.m_RangedWeaponSkills[i].m_SkillTag == a_SkillTag)
            {
                InterruptAllSkills();
                m_PlayerCombatant.m_RangedWeaponSkills[i].NetworkStartSkill(m_PlayerCombatant, skillInput, true);
                return;
            }
        }
        for(int i = 0; i < m_PlayerCombatant.m_WeaponSkills.Count; i++)
        {
            if(m_PlayerCombatant.m_WeaponSkills[i] != null && m_PlayerCombatant.m_WeaponSkills[i].m_SkillTag == a_SkillTag)
            {
                InterruptAllSkills();

                m_PlayerCombatant.m_WeaponSkills[i].NetworkStartSkill(m_PlayerCombatant, skillInput, true);
                return;
            }
        }
    }
    

    /// <summary>
    /// Called before a networked skill starts so the new skill does not overlap one still running.
    /// </summary>
    private void InterruptAllSkills()
    {
        for(int i = 0; i < m_PlayerCombatant.m_Skills.Count; i++)
        {
            if(m_PlayerCombatant.m_Skills[i] != null)
                m_PlayerCombatant.m_Skills[i].InterruptSkill(true);
        }
        for(int i = 0; i < m_PlayerCombatant.m_RangedWeaponSkills.Count; i++)
        {
            m_PlayerCombatant.m_RangedWeaponSkills[i].InterruptSkill(true);
        }
        for(int i = 0; i < m_PlayerCombatant.m_WeaponSkills.Count; i++)
        {
            m_PlayerCombatant.m_WeaponSkills[i].InterruptSkill(true);
        }
    }

    /// <summary>
    /// Sent by the dying player's owner so that every other client plays the death on its copy of
    /// this player.
    /// </summary>
    public void NotifyOthersIDied()
    {
        m_PhotonView.RPC("NetworkPlayerDied", PhotonTargets.Others);
    }

    /// <summary>
    /// Runs on the copies of the player who died. Then, if the local player is on a different
    /// allegiance, the local player gets a double damage boost and every player not on the dead
    /// player's allegiance is rewarded.
    /// </summary>
    [PunRPC]
    private void NetworkPlayerDied()
    {
        if(m_PlayerCombatant != null)
        {
            m_PlayerCombatant.StartMultiplayerDeath();

            // Allegiance values are compared only for equality, so "enemy" here means any
            // allegiance different from the dead player's.
            int identifier = m_PlayerCombatant.m_Allegiance;
            int localIdentifier = PlayerCombatant.m_Instance.m_Allegiance;

            if(localIdentifier != identifier)
            {
                PlayerCombatant.m_Instance.DoubleDamageBoost();
                foreach(PlayerCombatant combatant in AnD_RoomManager.Instance.Players)
                {
                    if(combatant.m_Allegiance != identifier)
                    {
                        if(PhotonNetwork.isMasterClient)
                        {
                            // Only the master client applies the 5% heal, clamped to max. At 80 of
                            // 100 health the result is 84, and at 98 it would be 102.9, clamped to
                            // 100.
                            combatant.CurrentHealth = Mathf.Clamp(combatant.CurrentHealth * 1.05f, 0.0f, combatant.MaxHealth);
                        }

                        // Every client enables the double damage display on the health bar that
                        // belongs to that combatant.
                        for(int i = 0; i < AnD_RoomManager.Instance.m_PlayerHealthBars.Length; i++)
                        {
                            if(AnD_RoomManager.Instance.m_PlayerHealthBars[i].m_Player != null && AnD_RoomManager.Instance.m_PlayerHealthBars[i].m_Player == combatant)
                            {
                                AnD_RoomManager.Instance.m_PlayerHealthBars[i].m_PowerupManager.EnableDoubleDamage();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds one to PlayerKills on the receiving client's own player properties. SetCustomProperties
    /// spreads the new count to the room.
    /// </summary>
    [PunRPC]
    private void GiveKillCredit()
    {
        Hashtable ht = new Hashtable();
        // Reads the current value, so it relies on PlayerKills already being set on the local
        // player.
        ht.Add("PlayerKills", (int)PhotonNetwork.player.customProperties["PlayerKills"] + 1);
        PhotonNetwork.player.SetCustomProperties(ht);
    }

    /// <summary>
    /// The owner tells the other clients to run the revival on their copies. The RPC name is passed
    /// as a string and must match the method below exactly.
    /// </summary>
    public void NotifyOthersIRevived()
    {
        m_PhotonView.RPC("NetworkPlayerRevied", PhotonTargets.Others);
    }

    [PunRPC]
    private void NetworkPlayerRevied()
    {
        m_PlayerCombatant.NetworkRevival();
    }

    #endregion
    

    /// <summary>
    /// Identifies the gesture's subject by the Photon player name of its owner rather than by view,
    /// so receivers can look it up in their combatant list.
    /// </summary>
    public void NotifiedOthersOfGesture(GestureType a_GestureType, PlayerCombatant a_Combatant, string a_Text = "")
    {
        // Reads the owner through the subject's controller, so the subject's controller and owner
        // must both be set.
        string photonPlayerName = a_Combatant.m_MultiplayerController.m_PhotonPlayerOwner.name;

        m_PhotonView.RPC("NetworkSendGesture", PhotonTargets.Others, (int)a_GestureType, photonPlayerName, a_Text);
    }

    /// <summary>
    /// Ignored unless the multiplayer scene is ready or the client is in the courtyard.
    /// </summary>
    [PunRPC]
    private void NetworkSendGesture(int a_GestureTypeIndex, string a_PhotonPlayerName, string a_Text = "")
    {
        if(Helper.IsMultiplayerSceneReady() || m_InCourtyardScene)
        {
            GestureType gestureType = (GestureType)a_GestureTypeIndex;

            // find the player who's the target of this gesture
            PlayerCombatant foundCombatant = null;
            foreach(PlayerCombatant combatant in MultiplayerPhotonManager.Instance.m_PlayerCombatants)
            {
                // Players are matched by name, and the first match wins, so duplicate names
                // resolve to whichever combatant is listed first.
                if(combatant.m_MultiplayerController.m_PhotonPlayerOwner.name == a_PhotonPlayerName)
                {
                    foundCombatant = combatant;
                    break;
                }
            }

            if(foundCombatant != null)
            {
                MultiplayerGesturesManager.instance.ReceiveGesture(foundCombatant, gestureType, a_Text);
            }
            else
            {
                Debug.LogError("Can't find player who sent gesture: " + a_PhotonPlayerName);
            }
        }
    }

    /// <summary>
    /// Asks the other clients to reload. The index selects the scene in ReloadLevel.
    /// </summary>
    public void NotifyOthersOfReloadLevel(int a_LevelIndex)
    {
        m_PhotonView.RPC("ReloadLevel", PhotonTargets.Others, a_LevelIndex);
    }

    /// <summary>
    /// Only the first call per load does anything, guarded by the static in-progress flag.
    /// </summary>
    [PunRPC]
    private void ReloadLevel(int a_LevelIndex)
    {
        // ensure we haven't called this too often, and since it's RPC we only need to do it once
        if(!MultiplayerPhotonManager.m_LoadingReplayLevelInProgress)
        {
            // The flag is set before the index is checked, so an unknown index blocks later
            // reloads without loading anything.
            MultiplayerPhotonManager.m_LoadingReplayLevelInProgress = true;

            // Index 1 loads "Multiplayer01", and index 2 marks a PvP load and loads
            // "Multiplayer03".
            if(a_LevelIndex == 1) // General Multiplayer
            {
                JALVIBEXApplication.LoadLevelThroughBlank("Multiplayer01");
            }
            else if(a_LevelIndex == 2) // VS PvP
            {
                LoadingScreen.m_LoadingPvP = true;
                JALVIBEXApplication.LoadLevelThroughBlank("Multiplayer03");
            }
        }
    }

    #region Debug Methods

    /// <summary>
    /// Editor context-menu action that rebuilds the local player's model from updated data.
    /// </summary>
    [ContextMenu("Reset Model")]
    public void RespawnPlayer()
    {
        // need to update the player to get their new model built
        CourtyardLobbyManager.Instance.UpdatePlayerDataIfNew();
        
        StaticMono.GetInstance().StartCoroutine(RespawnPlayerSequence());
    }

    /// <summary>
    /// Hides camera follow, asks the manager to respawn the local player in place, waits frame by
    /// frame until the room manager reports the new player merged, then restores visibility and
    /// camera follow.
    /// </summary>
    private IEnumerator RespawnPlayerSequence()
    {
        // Camera follow is off for the whole swap, so the camera does not follow the player being
        // replaced.
        MultiplayerSceneHelper.Instance.m_CameraFollowTransform.enabled = false;
        // Shown again only where it was shown (the cheat menu's town), not behind a shop's screen.
        bool shown = PlayerCombatant.m_Instance.gameObject.activeSelf;
        yield return null;
        // Cleared before the respawn request so that the loop below waits for this respawn's
        // merge, not an earlier one.
        CourtyardRoomManager.Instance.m_PlayerMerged = false;
        MultiplayerPhotonManager.Instance.RespawnPlayer(PhotonNetwork.player, PlayerCombatant.m_Instance.m_Transform.position);

        // Polls once per frame with no time limit.
        while(!CourtyardRoomManager.Instance.m_PlayerMerged)
        {
            yield return null;
        }

        PlayerCombatant.m_Instance.ShowPlayer(shown);
        MultiplayerSceneHelper.Instance.m_CameraFollowTransform.enabled = true;
    }

    /// <summary>
    /// Editor action that respawns this player's model at its current position, reusing its view ID
    /// and owner.
    /// </summary>
    [ContextMenu("Reset THIS Model")]
    public void RefreshThisModel()
    {
        MultiplayerPhotonManager.Instance.SpawnPlayer(m_PlayerCombatant.m_Transform.position, m_PhotonView.viewID, m_PhotonPlayerOwner, true, false);
    }

    #endregion

    /// <summary>
    /// Runs on StaticMono, so the refresh continues even if this component is disabled.
    /// </summary>
    public void RefreshInterestZoneForCourtyard()
    {
        StaticMono.GetInstance().StartCoroutine(RefreshInterestZoneForCourtyardCoroutine());
    }

    /// <summary>
    /// Waits a frame before entering the default interest zone, then waits two more frames before
    /// allowing trigger-stay refreshes for the local courtyard player. This puts that flag after
    /// other same-frame zone processing.
    /// </summary>
    private IEnumerator RefreshInterestZoneForCourtyardCoroutine()
    {
        yield return null;

        // Has no effect when no default interest zone exists.
        if(InterestZone.m_DefaultInterestZone != null)
        {
            InterestZone.m_DefaultInterestZone.ProcessInterestZoneEntryForPlayer(this);
        }

        // wait a bit longer, to make sure always done last
        yield return null;
        yield return null;

        // Only the local courtyard player turns on trigger-stay refreshing.
        if(m_InCourtyardScene && IsLocalPlayer)
        {
            InterestZone.m_DoRefreshFromTriggerStay = true;
        }
    }

    #region NPC Syncing

    /// <summary>
    /// Publishes the NPC section as a player custom property rather than an RPC. Remote copies pick
    /// it up through the periodic check in Update, including clients that join later.
    /// </summary>
    public void NotifyOthersOfMyNPC(QuickNavSection a_Section)
    {
        Hashtable newProp = new Hashtable();
        // Stored as an int. Update casts it back to QuickNavSection.
        newProp["npc"] = (int)a_Section;
        PhotonNetwork.player.SetCustomProperties(newProp);
    }

    /// <summary>
    /// RPC form of the NPC indicator, applied directly to this copy's health bar.
    /// </summary>
    [PunRPC]
    private void WentToNPC(int a_Section)
    {
        m_PlayerCombatant.healthBar.SetInteractingWithNPC((QuickNavSection)a_Section);
    }

    /// <summary>
    /// Clearing is done by publishing QuickNavSection.NONE through the same property.
    /// </summary>
    public void NotifyOthersOfNoNPC()
    {
        NotifyOthersOfMyNPC(QuickNavSection.NONE);
    }

    /// <summary>
    /// Removes the NPC indicator from this copy's health bar.
    /// </summary>
    [PunRPC]
    private void NotInNPC()
    {
        m_PlayerCombatant.healthBar.StoppedInteractingWithNPC();
    }
    #endregion

    #region Britetia Stuff

    /// <summary>
    /// Sets the scale to exactly twice unit size rather than multiplying the current scale, so
    /// repeated calls have no further effect.
    /// </summary>
    [PunRPC]
    private void OnWentGiant()
    {
        m_PlayerCombatant.m_Transform.localScale = Vector3.one * 2f;
    }

    public void GiantMe()
    {

    }
    #endregion
}
