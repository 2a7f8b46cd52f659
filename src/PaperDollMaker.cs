/*
 * Builds a player's visible character from appearance, pet and equipment data, then keeps its
 * animations and dye colours in step. Start or Refresh gathers the asset bundle tags the equipped
 * items need, hides the object, and asks for AssetBundlesLoaded to be called once they are
 * available. That callback starts DoRefresh, which destroys the previous build and runs one of two
 * loaders: a modular one that instantiates hair, eyes, head, armour, cloak, weapons and pet under
 * m_Parent and m_PetParent and can merge them through m_Combiner, or one that instantiates a
 * single character override model. Loaders and helpers share m_CreatedAssets (objects owned by one
 * build), m_ExtraMeshes (what gets merged), m_RefreshLocked (held while SetHolders runs) and the
 * m_IsReady and m_bRefreshed flags that the animation coroutines poll. Static helpers colour
 * weapon particle effects and armour textures from dye choices, enchantments and perks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PaperDollMaker : MonoBehaviour
{
	#region Properties
    /// <summary>
    /// Merges m_Skin with everything in m_ExtraMeshes into one skinned mesh when m_ShouldMerge is
    /// set; LoadAndMergePlayerAppearance hands it the lists and starts its CombineMeshes coroutine.
    /// </summary>
    public SkinnedSingleMeshCombiner m_Combiner;
    /// <summary>
    /// Only used as the parent of a cloned copy of m_Combiner's object, which gets the silhouette
    /// shader, when m_MergeAClone is set.
    /// </summary>
    public SkinnedSingleMeshCombiner m_CombinerSil;
    /// <summary>
    /// Root for every body part, armour piece and cloak instantiated here. During a modular load it
    /// is moved to the origin, or parked at 5000,5000,5000 between delayed steps, and set back to
    /// the recorded position at the end. DoRefresh also switches off mouse movement on its
    /// PlayerCombatant while loading.
    /// </summary>
    public Transform m_Parent;
    /// <summary>
    /// LoadPet destroys every child of this transform before placing a new pet, so it must hold
    /// nothing else; its local rotation from Awake is restored for non-combat pets.
    /// </summary>
    public Transform m_PetParent;

    public string m_MaleHeadPath;
    public string m_FemaleHeadPath;
    public string m_MaleEyesPath;
    public string m_FemaleEyesPath;

    /// <summary>
    /// Objects passed to m_Combiner.AddToExtras. It mixes instances from this build with the
    /// scene-owned body pieces, so it is only cleared on refresh, never destroyed through; what
    /// ends up here decides which pieces are merged.
    /// </summary>
    private List<GameObject> m_ExtraMeshes = new List<GameObject>();
    public bool m_ShouldMerge = true;
    /// <summary>
    /// Owns every object instantiated in one build (hair, eyes, head, armour, cloak, weapons).
    /// DoRefresh destroys all of them before loading again, so anything added here lives for
    /// exactly one build. Body pieces and the pet are not added.
    /// </summary>
    private List<GameObject> m_CreatedAssets = new List<GameObject>();
    /// <summary>
    /// -1 means no loading-screen entry is held. Refresh takes one only while a loading screen is
    /// active and none is held; AssetBundlesLoaded releases it and sets it back to -1, on both the
    /// destroyed and the live path.
    /// </summary>
    private int m_LoadingScreenLoadID = -1;
    
    public GameObject m_CurrentHair;
    public GameObject m_CurrentEyes;
    /// <summary>
    /// Instance of the head prefab: the main object of the merge, the owner of the hand bones
    /// SetHolders looks up, and the source of the animation clips UpdateAllAnimationsFromSkin
    /// copies to every other part.
    /// </summary>
    public GameObject m_Skin;
	/// <summary>
	/// SetHolders activates one of these at random and parents the weapon from equipment slot 0 to
	/// it; the array must not be empty.
	/// </summary>
	public scrFollower_Transform [] m_WeaponHolders;
    /// <summary>
    /// Receives the weapon from equipment slot 9 and follows the left hand bone; SetHolders skips
    /// aiming it when m_HideBodyParts is set.
    /// </summary>
    public scrFollower_Transform m_WeaponHolderLEFT; // The left hand
    /// <summary>
    /// Set by LoadUpperBodyArmour to the glove child named RightHandEnd, or null when no glove
    /// object loads.
    /// </summary>
    public Transform m_GloveRightHand;
    public Transform m_GloveLeftHand;
    public AnimationManager m_AnimationManager;
    public PlayerCombatant m_Combatant;
    
    /// <summary>
    /// The code reads two entries from each arm array: index 0 is shown or hidden with the cuffs
    /// and index 1 with the sleeves, depending on chest and glove length.
    /// </summary>
    public GameObject[] m_LeftArmPieces;
    public GameObject[] m_RightArmPieces;
    /// <summary>
    /// Two entries are read. LoadLowerBodyArmour and LoadShoes both toggle index 0 and index 1, and
    /// LoadShoes runs second, so its choice wins.
    /// </summary>
    public GameObject[] m_LegPieces;
    /// <summary>
    /// Bare hands: deactivated and left out of the merge when gloves load with a chest piece,
    /// merged when a chest piece loads without gloves.
    /// </summary>
    public GameObject m_HandPieceL;
    public GameObject m_HandPieceR;
	
    /// <summary>
    /// Static, so a merge on any instance invokes every subscriber; MergedEvent passes that
    /// instance's m_Combatant. The event accessors combine into and remove from this one field.
    /// </summary>
    private static System.Action<PlayerCombatant> ms_Merged;
    public static event System.Action<PlayerCombatant> OnMerged
    {
    	add
    	{
    		ms_Merged = (System.Action<PlayerCombatant>)System.Delegate.Combine( ms_Merged, value );
    	}
    	remove
    	{
    		ms_Merged = (System.Action<PlayerCombatant>)System.Delegate.Remove( ms_Merged, value );
    	}
    }
    /// <summary>
    /// False from the start of Refresh or the end of Start until MergedEvent sets it, one frame
    /// after a loader finishes. PlayIdleAnimsWhenReady waits on it.
    /// </summary>
    public bool m_bRefreshed { get; protected set; }

    private bool m_HasCombined = false;
    /// <summary>
    /// InitialiseAsNetworkPlayer clears this, so network players never get the silhouette clone.
    /// </summary>
    public bool m_MergeAClone = false;
    /// <summary>
    /// Passed to CombineMeshes and, when set, also turns off particle emission on every extra mesh
    /// after the merge.
    /// </summary>
    public bool m_DestroyOriginal = false;
    public bool m_StaggerOnce = false;
	#endregion

    #region Runtime Properties

    /// <summary>
    /// Kept per build so UpdateEquipmentEffects can recolour a piece without reloading it; each
    /// loader sets its field to null before trying to load.
    /// </summary>
    private GameObject m_ChestArmour;
    private GameObject m_GlovesArmour;
    private GameObject m_LegsArmour;
    private GameObject m_FeetArmor;
    public DyeShopScript m_DyeShopScript;
	
	/// <summary>
	/// For a local player these are taken from PersistentPlayerData when null, in Start and again
	/// in DoRefresh; network players get them from InitialiseAsNetworkPlayer.
	/// </summary>
	public PlayerAppearanceData m_CurrentAppearance;
	public CurrentPetData m_CurrentPetData;
	public PlayerEquipmentData m_PlayerEquipment;
	public PlayerBaseCombatData m_PlayerCombat;
    #endregion

    /// <summary>
    /// Animation of the head or the override model. DoRefresh reads the playing clip's time from it
    /// before the old build is destroyed, so the non-merged path can resume at the same point.
    /// </summary>
    private Animation m_AnimRef;
    private string m_CurrAnim;
	private string m_PetCurrAnim;

    /* Special */
    private static Shader ms_PlayerShader = null;
    /// <summary>
    /// Tries Shader.Find first and falls back to the shader held on CorePersistent; returns false
    /// only when both give null. Start calls it only while the static is null, so after one success
    /// the lookup is not repeated.
    /// </summary>
    private static bool InitShaders()
    {
        ms_PlayerShader = Shader.Find("Custom/EquipmentEffect");
        if (ms_PlayerShader == null)
        {
            ms_PlayerShader = CorePersistent.Instance.m_PlayerEquipmentEffectShader;
            if (ms_PlayerShader == null)
            {
                Debug.LogError(" Unable to find fresnel shader");
                return false;
            }
            else
            {
                Debug.Log("Found player equipment shader second time using CorePersistent workaround!");
            }
        }

        return true;
    }

    /// <summary>
    /// False during DoRefresh and true at its end; PlayAnimWhenReady waits on this before touching
    /// any Animation.
    /// </summary>
    private bool m_IsReady = false;
    public bool IsReady
    {
        get { return m_IsReady; }
    }

    /// <summary>
    /// OnEnable starts a refresh only after Start has run. AssetBundlesLoaded clears this around
    /// its own SetActive(true), so the OnEnable that call triggers does not start a second
    /// DoRefresh next to the one it starts itself.
    /// </summary>
    private bool m_HasStarted = false;
    private bool m_IsDestroyed = false;
    /// <summary>
    /// After a modular load this hides hair, eyes, skin and all body pieces; it also makes PlayAnim
    /// do nothing and keeps SetHolders from aiming the left holder.
    /// </summary>
    public bool m_HideBodyParts = false;

    /// <summary>
    /// PlayerPrefs key under which the equipment is stored as JSON.
    /// </summary>
    public const string EQUIPPED = "equipped";

    public Camera m_PlayerCamera;
    private Quaternion m_OriginalPetParentRot;
    public GameObject m_ScreenshotParent;
    /// <summary>
    /// When true, Start skips persistent data and PlayerPrefs, and DoRefresh keeps a delayed load
    /// unless m_ForceStaggeredOff is set.
    /// </summary>
    private bool m_IsNetworkPlayer = false;
    /// <summary>
    /// Turns off delayed loading in DoRefresh and removes every frame yield in SetHolders, so
    /// weapons are placed within one frame.
    /// </summary>
    public bool m_ForceStaggeredOff = false;
    public int m_PlayerLayer = 12; // layer 12 is player

    private bool m_IsAnimating = false;
    public bool m_LoadCloak = true;

    /// <summary>
    /// Both names must be non-empty to be used at Start; otherwise the idle names are used.
    /// </summary>
    public string m_KidAnimationToPlayOnStart = string.Empty;
    public string m_PetAnimationToPlayOnStart = string.Empty;
    
    /// <summary>
    /// Searched by LoadPlayerAppearanceFromModelOverride for the first entry whose m_Character, as
    /// an int, equals the appearance's m_PlayerModelOverride.
    /// </summary>
    public List<CharacterModelOverride> m_CharacterModelOverrides = new List<CharacterModelOverride>();
    /// <summary>
    /// Live instance of the chosen override. DoRefresh destroys it before the next build, and
    /// SetHolders and PlayAnimWhenReady change path when it is non-null.
    /// </summary>
    private CharacterModelOverride m_CharModelOverride = null;

    /// <summary>
    /// Set true by SetHolders on its first line and false at its end; both loaders spin on it
    /// before they read the animations SetHolders collects.
    /// </summary>
    private bool m_RefreshLocked = false;
    public bool m_OverrideDelayedLoad = false;

    /// <summary>
    /// Added to the Animation of every object built before the weapons; it must be assigned,
    /// because its name is read.
    /// </summary>
    public AnimationClip m_IdleAnimationForArmourRepair = null;

    #region Mono

    /// <summary>
    /// Lets AssetBundlesLoaded tell that the bundle callback arrived after this object was
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        m_IsDestroyed = true;
    }

    /// <summary>
    /// Captures the pet parent's rotation before any pet load, so the non-combat pet path can
    /// restore it.
    /// </summary>
    private void Awake()
    {
        if (m_PetParent != null)
        {
            m_OriginalPetParentRot = m_PetParent.localRotation;
        }

        m_bRefreshed = false;
    }

    /// <summary>
    /// Start reads m_IsNetworkPlayer to decide whether to pull local data, so this has to run
    /// before Start to keep the passed data from being skipped over.
    /// </summary>
    public void InitialiseAsNetworkPlayer(PlayerAppearanceData a_CurrentAppearance, 
                                          CurrentPetData a_CurrentPetData, 
                                          PlayerEquipmentData a_PlayerEquipment, 
                                          PlayerBaseCombatData a_PlayerCombat )
    {
        m_IsNetworkPlayer = true;
        m_MergeAClone = false;

        m_CurrentAppearance = a_CurrentAppearance;
		m_CurrentPetData = a_CurrentPetData;
		m_PlayerEquipment = a_PlayerEquipment;
		m_PlayerCombat = a_PlayerCombat;
    }

    /// <summary>
    /// Order in Start: shader lookup, local data fallback, PlayerPrefs sync, then a refresh only if
    /// some equipment slot holds an item, and last a queued start or idle animation. PlayAnim waits
    /// for m_IsReady, so queuing the animation before loading ends is fine.
    /// </summary>
    void Start()
    {
        bool _IsValid = true;
        // The static shader is shared by all instances, so only the first Start to find it null
        // runs the lookup.
        if(ms_PlayerShader == null)
        {
            _IsValid = _IsValid && InitShaders();
        }

        if (!_IsValid)
        {
            Debug.LogError("PaperDollMaker.Start() : Failed to fully initialise shader");
        }

        m_HasStarted = true;

        // Network players skip this whole block and must already have equipment set.
        if (!m_IsNetworkPlayer)
        {
            // With no data yet it is made first, so the reads below find it.
            if (PersistentPlayerData.m_PlayerData == null)
            {
                PersistentPlayerData.Initialise();
            }

            if (PersistentPlayerData.m_PlayerData != null)
            {
                if (m_CurrentAppearance == null)
                {
                    m_CurrentAppearance = PersistentPlayerData.m_PlayerData.m_PlayerAppearance;
                }
                if (m_CurrentPetData == null)
                {
                    m_CurrentPetData = PersistentPlayerData.m_PlayerData.m_CurrentPet;
                }
                if (m_PlayerEquipment == null)
                {
                    m_PlayerEquipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment;
                }
                if (m_PlayerCombat == null)
                {
                    m_PlayerCombat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
                }
            }

            PersistentPlayerData.Initialise();

            // With no equipped items, they are read back from PlayerPrefs when the key exists;
            // otherwise the current items are written out, so the stored copy always follows the
            // live one.
            if (m_PlayerEquipment.m_EquippedItems == null)
            {
                LoadEquippedItems();
            }
            else
            {
                SaveEquippedItems();
            }
        }

        // True as soon as one slot is non-null; with every slot null no bundles are requested and
        // the doll stays as it is.
        bool _Runonce = false;

        foreach (adv_Equipment e in m_PlayerEquipment.m_EquippedItems)
        {
            if (e != null)
            {
                _Runonce = true;
                break;
            }
        }
        
		// Refresh only starts the asynchronous bundle request; the build itself happens later in
		// AssetBundlesLoaded and DoRefresh.
		if (_Runonce)
		{
			Refresh();
		}
		else
		{
			Debug.Log("Items are not yet ready from the server - not refreshng paper doll maker.");
			// In the character selection scene the loading screen is hidden here, because no load
			// is started that would release it.
			if (JALVIBEXApplication.loadedLevelName == "scCharacterSelection")
				LoadingScreen.ForciblyHideLoadingScreen();
		}
        
        // When the start animations are not both set, the player idle comes from the parent's
        // AnimationManager (default "Idle") and the pet idle from the pet's; an empty pet name
        // means nothing is queued.
        if (!string.IsNullOrEmpty(m_KidAnimationToPlayOnStart) && !string.IsNullOrEmpty(m_PetAnimationToPlayOnStart))
        {
            PlayAnim(m_KidAnimationToPlayOnStart, m_PetAnimationToPlayOnStart);
        }
        else
        {
            string _PlayerAnim = GetIdleAnimName_Player();
            string _PetAnim = GetIdleAnimName_Pet();
            if(!string.IsNullOrEmpty(_PlayerAnim) && !string.IsNullOrEmpty(_PetAnim))
            {
                PlayAnim(_PlayerAnim, _PetAnim);
            }
        }

        m_bRefreshed = false;
    }

    /// <summary>
    /// Collects the unique bundle tags needed by all equipped items, always adds
    /// BASE_MODULAR_WEAPONS, hides this object and the camera, and asks the database to call
    /// AssetBundlesLoaded when the bundles are available. Example: two items needing tag A and one
    /// of them also B give [A, B, BASE_MODULAR_WEAPONS], a count of 3. _Rah is only the text in the
    /// log line.
    /// </summary>
    public void Refresh()
    {
        m_bRefreshed = false;

        // Contains keeps the list free of duplicates, so each bundle is requested once however
        // many items share it.
        List<string> _AssetBundlesToRequest = new List<string>();
        string _Rah = string.Empty;

        if (m_PlayerEquipment != null && m_PlayerEquipment.m_EquippedItems != null)
        {
            foreach (adv_Equipment equipment in m_PlayerEquipment.m_EquippedItems)
            {
                if (equipment != null)
                {
                    DatabaseItem _EquipDatabaseItem = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(equipment.m_ItemTag);
                    if (_EquipDatabaseItem != null)
                    {
                        // The item is fully populated from the database before its tags are read,
                        // so tags from linked data are included.
                        _EquipDatabaseItem.FullyPopulateData(DatabaseManagerSpiritAnimals.m_DatabaseData);
                        List<string> _ItemAssets = _EquipDatabaseItem.GetAllRequiredAssetBundleTags();
                        foreach (string assetBundleTag in _ItemAssets)
                        {
                            // this is for debugging
                            if (!_AssetBundlesToRequest.Contains(assetBundleTag))
                            {
                                _AssetBundlesToRequest.Add(assetBundleTag);
                                _Rah += assetBundleTag + ", ";
                            }
                        }
                    }
                }
            }
        }

        // The weapon bundle is requested even with no equipment listing it, since SetHolders can
        // build modular weapons.
        if (!_AssetBundlesToRequest.Contains("BASE_MODULAR_WEAPONS"))
        {
            _AssetBundlesToRequest.Add("BASE_MODULAR_WEAPONS");
            _Rah += "BASE_MODULAR_WEAPONS";
        }

        Debug.Log("now requesting a total of [" + _AssetBundlesToRequest.Count + "] asset bundles... [" + _Rah + "]...");

        // Takes a loading-screen entry only when one is already showing and none is held, so
        // several refreshes cannot stack entries.
        if (LoadingScreen.IsLoadingScreenActive && m_LoadingScreenLoadID < 0)
		{
			m_LoadingScreenLoadID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup, null, null);
		}

		// Deactivating the object stops coroutines running on this component, which is why
		// PlayAnim runs its wait on CorePersistent instead.
		gameObject.SetActive(false);
        if(m_PlayerCamera != null)
        {
            m_PlayerCamera.gameObject.SetActive(false);
        }

        // The callback can come in a later frame, after this object is destroyed;
        // AssetBundlesLoaded checks m_IsDestroyed for that.
        SpiritAnimalsDatabaseData.FireCallbackWhenAssetsAreAvailable(_AssetBundlesToRequest, AssetBundlesLoaded);
    }

    /// <summary>
    /// a_Success is only logged: the build goes ahead whether or not the bundles loaded. An
    /// exception thrown in the body is caught here and not rethrown.
    /// </summary>
    public void AssetBundlesLoaded(bool a_Success)
    {
        try
        {
            // The bundle callback can arrive after this object is destroyed. In that case an
            // error is logged and only the held loading-screen entry is released.
            if (m_IsDestroyed)
            {
                Debug.LogError("Retrieved asset bundles with success = [" + a_Success + "], but the paper doll maker has been destroyed!!!");
                if (m_LoadingScreenLoadID >= 0)
                {
                    LoadingScreen.NotifyLoadingComplete(m_LoadingScreenLoadID);
                    m_LoadingScreenLoadID = -1;
                }
            }
            else
            {
                Debug.Log("Retrieved asset bundles! Success = [" + a_Success + "].");

                // Clearing m_HasStarted during SetActive(true) stops the OnEnable it triggers from
                // starting its own DoRefresh; the one started below is the only refresh.
                m_HasStarted = false;
                gameObject.SetActive(true);
                m_HasStarted = true;

                // Delayed, frame-spread loading is asked for only in the courtyard scene, and
                // DoRefresh can still turn it off.
                StartCoroutine(DoRefresh(Helper.InCourtyardScene()));

                if (m_LoadingScreenLoadID >= 0)
                {
                    LoadingScreen.NotifyLoadingComplete(m_LoadingScreenLoadID);
                    m_LoadingScreenLoadID = -1;
                }

                if(m_PlayerCamera != null)
                {
                    // The camera switched off in Refresh comes back on after two frames, once the
                    // first load steps have run.
                    StartCoroutine(EnableCameraDelayed(2));
                }
            }
        }
        catch (System.Exception)
        {

        }
    }

    /// <summary>
    /// Yields a_NumFrames times and then enables the camera; with 2, it turns on during the second
    /// frame after the coroutine starts. The camera is checked again because it may be gone by
    /// then.
    /// </summary>
    private IEnumerator EnableCameraDelayed(int a_NumFrames)
    {
        for(int i = 0; i < a_NumFrames; ++i)
        {
            yield return null;
        }

        if (m_PlayerCamera != null)
        {
            m_PlayerCamera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the whole character: keeps a delayed load only when allowed, freezes mouse
    /// movement, fills missing data, saves the current animation time, destroys the previous build
    /// and unloads unused assets, then runs the modular loader or the override loader. At the end
    /// mouse movement is restored, m_AnimRef is enabled, m_IsReady is set and the AnimationManager
    /// animates again.
    /// </summary>
    [ContextMenu("Refresh")]    
    public IEnumerator DoRefresh(bool a_DelayedLoad = false)
    {
        m_RefreshLocked = false;
        // A delayed load survives only when it is not forced off and either this is a network
        // player or the lobby exists and the local player just joined. Example: a local player
        // with no lobby instance gets a_DelayedLoad = false even from the courtyard.
        if (m_ForceStaggeredOff || (!m_IsNetworkPlayer && ((CourtyardLobbyManager.Instance != null && !CourtyardLobbyManager.Instance.m_LocalPlayerJustJoined) || CourtyardLobbyManager.Instance == null)))
        {
            a_DelayedLoad = false;
        }

        m_IsReady = false;

        bool _PrevMoveState = false;
        // The previous mouse-move setting is saved so it can be restored after loading, whichever
        // loader runs.
        if (m_Parent.GetComponent<PlayerCombatant>() != null)
        {
            _PrevMoveState = m_Parent.GetComponent<PlayerCombatant>().m_CanMoveWithMouse;
            m_Parent.GetComponent<PlayerCombatant>().m_CanMoveWithMouse = false;
        }

        if (!m_IsNetworkPlayer)
        {
            if (m_CurrentAppearance == null)
            {
                m_CurrentAppearance = PersistentPlayerData.m_PlayerData.m_PlayerAppearance;
            }
            if (m_CurrentPetData == null)
            {
                m_CurrentPetData = PersistentPlayerData.m_PlayerData.m_CurrentPet;
            }
            if (m_PlayerEquipment == null)
            {
                m_PlayerEquipment = PersistentPlayerData.m_PlayerData.m_PlayerEquipment;
            }
            if (m_PlayerCombat == null)
            {
                m_PlayerCombat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
            }
        }

        float _TimeSig = 0f;
		// Read before the old assets are destroyed, since m_AnimRef belongs to the old head.
		if(m_AnimRef != null && m_IsAnimating)
		{
			_TimeSig = m_AnimRef[m_CurrAnim].time;
		}

		// Destroy only takes effect at the end of the frame, but the list is emptied now, so the
		// loaders start with an empty m_CreatedAssets.
		while(m_CreatedAssets.Count > 0)
		{
			Destroy(m_CreatedAssets[0]);
			m_CreatedAssets.RemoveAt(0);
		}
		m_ExtraMeshes.Clear();

        // Run after the destroy calls so assets only used by the old build can be released.
        Resources.UnloadUnusedAssets();

        if (m_CharModelOverride != null)
        {
            Destroy(m_CharModelOverride.gameObject);
            m_CharModelOverride = null;
        }

        if (m_CurrentAppearance.m_PlayerModelOverride == 0) // Not using character model overrides, load full character.
        {
            yield return StartCoroutine(LoadAndMergePlayerAppearance(a_DelayedLoad, _TimeSig));
        }
        else // Using character model override, only load that instead.
        {
            yield return StartCoroutine(LoadPlayerAppearanceFromModelOverride(a_DelayedLoad, _TimeSig));
        }

        //This is to ensure that where mouse move has been turned off, it's turned back on.
        if (m_Parent.GetComponent<PlayerCombatant>() != null)
        {
            m_Parent.GetComponent<PlayerCombatant>().m_CanMoveWithMouse = _PrevMoveState;
        }

        // m_AnimRef was disabled by LoadHeadPrefab, or set by the override loader; enabling it
        // here means the head only animates once the whole build is in place.
        m_AnimRef.enabled = true;
		m_IsReady = true;

        if (m_AnimationManager != null)
        {
            m_AnimationManager.m_Animate = true;
        }
    }

    /// <summary>
    /// Modular build in a fixed order: pet, hair, eyes, head, skin texture, upper and lower armour,
    /// shoes, cloak, weapons, merge, animation copy, layers, event. The head must exist before the
    /// skin texture, SetHolders and the clip copy, all of which use m_Skin. With a_DelayedLoad a
    /// frame passes between steps.
    /// </summary>
    private IEnumerator LoadAndMergePlayerAppearance(bool a_DelayedLoad, float a_TimeSig)
    {
        // Reactivated first, because the override loader or an earlier armour choice may have
        // hidden them; the armour loaders decide again which to hide.
        m_RightArmPieces[0].SetActive(true);
        m_RightArmPieces[1].SetActive(true);
        m_LeftArmPieces[0].SetActive(true);
        m_LeftArmPieces[1].SetActive(true);
        m_LegPieces[0].SetActive(true);
        m_LegPieces[1].SetActive(true);
        m_HandPieceL.SetActive(true);
        m_HandPieceR.SetActive(true);


        //NOTE: Keep this, or look into other methods to avoid rotation issues
        Quaternion _ParentRot = transform.parent.rotation;
        // An identity rotation kept so the transform can be zeroed again after each yield, before
        // the parent rotation is put back at the end.
        Quaternion _CurrentRotationOrigin = new Quaternion(Quaternion.identity.x, Quaternion.identity.y, Quaternion.identity.z, Quaternion.identity.w);
        transform.parent.rotation = _CurrentRotationOrigin;

        // A pet is loaded here only without a combatant or outside the courtyard.
        if (m_Combatant == null || !Helper.InCourtyardScene())
        {
            if (m_PetParent != null)
            {
                LoadPet();
            }
            else
            {
                Debug.LogWarning("Can't load pet because pet parent is null!");
            }
        }

        // Building at the origin means the merged mesh comes out at its proper place relative to
        // m_Parent.
        Vector3 _PrevPos = m_Parent.transform.position;
        m_Parent.transform.position = Vector3.zero;

        // Each delayed step re-zeroes the rotation and, unless m_Parent is already at
        // 5000,5000,5000, records its position in _PrevPos and parks it there; _PrevPos is what
        // m_Parent gets back at the end.
        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // Prefab before texture: LoadHairTexture needs m_CurrentHair and logs an error otherwise.
        LoadHairPrefab();
        LoadHairTexture();

        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // LoadEyesTexture has no check of its own, so the prefab must come first.
        LoadEyesPrefab();
        LoadEyesTexture();

        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // Sets m_Skin and m_AnimRef, which the skin texture, SetHolders and the clip copy below
        // all depend on.
        LoadHeadPrefab();

        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // A single skin texture is applied to the head and to all eight body pieces.
        LoadSkinTexture();

        LoadUpperBodyArmour();

        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // Lower armour runs before shoes because both toggle the same two leg pieces, and
        // LoadShoes has the final say.
        LoadLowerBodyArmour();

        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        LoadShoes();

        if (a_DelayedLoad)
        {
            yield return null;
            transform.rotation = _CurrentRotationOrigin;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // Skipped entirely when m_LoadCloak is false, so no cloak enters the merge.
        if (m_LoadCloak)
        {
            LoadCloak();
        }

        if (a_DelayedLoad)
        {
            yield return null;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // adding extra animation clip to repair armour
        RepairArmourPrefabSettings(m_CreatedAssets);

        // StartCoroutine runs SetHolders up to its first yield at once, and its first line sets
        // m_RefreshLocked, so the wait loop below already sees the lock.
        StartCoroutine(SetHolders());
        // Wait for this method to be complete, because if this method finishes before SetHolders,
        //  then the AssetManager may not yet have a valid Animation to play an animation on.
        while (m_RefreshLocked)
        {
            yield return null;
        }

        if (a_DelayedLoad)
        {
            yield return null;

            if (m_Parent.transform.position != Vector3.one * 5000)
            {
                _PrevPos = m_Parent.transform.position;
                m_Parent.transform.position = Vector3.one * 5000;
            }
        }

        // Gathered after SetHolders so weapon Animations are included. Every Animation object gets
        // a DummyAnimationEventListener unless it already has a FootstepSound or a listener.
        Animation[] _Anims = gameObject.GetComponentsInChildren<Animation>();
        foreach (Animation an in _Anims)
        {
            if(an != null)
            {
                FootstepSound fs = an.GetComponent<FootstepSound>();
                if (fs == null)
                {
                    DummyAnimationEventListener dael = an.GetComponent<DummyAnimationEventListener>();
                    if (dael == null)
                    {
                        an.gameObject.AddComponent<DummyAnimationEventListener>();
                    }
                }
            }
        }

        // Animation is paused while the merge runs; DoRefresh turns it back on at the end.
        if(m_AnimationManager != null)
        {
            m_AnimationManager.m_Animate = false;
        }

        if (m_ShouldMerge)
        {
            // This means that when we do m_Combiner.CombineMeshes(), this will be re-positioned where it should be.
            m_Parent.transform.position = Vector3.zero;
            transform.rotation = _CurrentRotationOrigin;
        }


        // The head is the main combine object and everything in m_ExtraMeshes is added to it. The
        // combine is awaited only in a delayed load; otherwise the loader continues while it runs.
        if (m_ShouldMerge)
        {
            m_Combiner.combineMain = m_Skin;
            m_Combiner.AddToExtras(m_ExtraMeshes.ToArray());
            m_HasCombined = true;
            StartCoroutine(m_Combiner.CombineMeshes(m_Combatant, false, m_DestroyOriginal, a_DelayedLoad));

            if (a_DelayedLoad)
            {
                while (m_Combiner.m_MeshCombining)
                {
                    yield return null;
                }
            }
        }
		else if(m_IsAnimating)
		{
			// Without a merge, each Animation that has the clip resumes m_CurrAnim at the time
			// saved in DoRefresh; a missing clip only logs a warning.
			foreach(Animation an in _Anims)
			{
				if(an[m_CurrAnim] != null)
				{
					an.Play(m_CurrAnim);
					an[m_CurrAnim].time = a_TimeSig;
				}
				else
				{
					Debug.LogWarning("ERROR: Animation " + m_CurrAnim + " not found on " + an.gameObject.name, an.gameObject);
				}
			}
		}

        // The clone copies m_Combiner's object under the silhouette combiner, and every material
        // on it gets the silhouette shader and the player silhouette colour.
        if (m_MergeAClone && m_CombinerSil != null)
        {
           GameObject _CloneMesh = Instantiate(m_Combiner.gameObject) as GameObject;
           _CloneMesh.transform.parent = m_CombinerSil.transform;
           
           SkinnedMeshRenderer _SkinnedMeshRen = _CloneMesh.GetComponent<SkinnedMeshRenderer>();
            
           // Give the clone the silhouette shader and colour
	       for (int i = 0; i < _SkinnedMeshRen.materials.Length; ++i)
	       {
             	_SkinnedMeshRen.materials[i].shader = Shader.Find("Custom/CharacterSilhouette");
                _SkinnedMeshRen.materials[i].SetColor("_SilhouetteColor", Combatant.PLAYER_SILHOUETTE_COLOUR);
	       }
       }

        // Particle emission is switched off on every extra mesh, since the originals are destroyed
        // by the combiner.
        if (m_DestroyOriginal)
        {
            foreach (GameObject m in m_ExtraMeshes)
            {
                    ParticleSystem[] _particles = m.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem _p in _particles)
                    {
                        _p.enableEmission = false;
                    }
            }
        }

        LoadEquipmentStats();
        SaveEquippedItems();
        // Puts back the parent rotation saved before loading began.
        transform.parent.rotation = _ParentRot;

        if (a_DelayedLoad) { yield return null; }
        // Run after the merge so every part, merged or not, has each clip the head has.
        UpdateAllAnimationsFromSkin();

        if (a_DelayedLoad) { yield return null; }

        // Initialised only after the clip copy, so the manager sees the full clip set.
        if(m_AnimationManager != null)
        {
            m_AnimationManager.InitialiseAnimationManager();
        }
        transform.localPosition = Vector3.zero;

        if(m_HideBodyParts)
        {
            HideBodyParts();
        }

        Helper.SetLayerRecursively(transform, m_PlayerLayer);

        if(PlayerController.instance != null)
        {
            PlayerController.instance.InitialisePlayerController(_Anims);
        }

        if(m_ScreenshotParent != null)
        {
            Helper.SetLayerRecursively(m_ScreenshotParent.transform, LayerMask.NameToLayer("Screenshot"));
        }

        // MergedEvent waits one frame, then fires OnMerged and sets m_bRefreshed.
        StartCoroutine(MergedEvent(m_Combatant));

        if (a_DelayedLoad)
        {
            yield return null;
        }

        m_Parent.position = _PrevPos;
        transform.rotation = new Quaternion(0, 0, 0, 0);
    }

    /// <summary>
    /// Loads a whole-character override instead of the modular parts. The first override whose
    /// m_Character equals m_PlayerModelOverride is used; with no match the error is logged and the
    /// modular loader runs. Example: m_PlayerModelOverride 2 picks the override whose enum value is
    /// 2. The model is placed under this transform's parent, weapons are set, animations and the
    /// pet hooked up, and the modular body pieces hidden.
    /// </summary>
    private IEnumerator LoadPlayerAppearanceFromModelOverride(bool a_DelayedLoad, float a_TimeSig)
    {
        // find the right model override
        CharacterModelOverride prefab = null;
        if (m_CharacterModelOverrides != null && m_CharacterModelOverrides.Count > 0)
        {
            foreach (CharacterModelOverride characterOverride in m_CharacterModelOverrides)
            {
                if (characterOverride != null && (int)characterOverride.m_Character == m_CurrentAppearance.m_PlayerModelOverride)
                {
                    prefab = characterOverride;
                    break;
                }
            }
        }

        // if it's still null after going over all model overrides, it wasn't found!
        if (prefab == null)
        {
            // When no override matches, the full modular load runs in its place and this loader
            // stops.
            Debug.LogError("Error loading player model from character override id: " + m_CurrentAppearance.m_PlayerModelOverride + ". Going to load normal character appearance.");

            // override not found! load player normally.
            yield return StartCoroutine(LoadAndMergePlayerAppearance(a_DelayedLoad, a_TimeSig));
            yield break;
        }
        

        // creating the model under paperdoll maker to test it in the players equipped items screen

        Quaternion _ParentRot = transform.parent.rotation;
        // The parent is set to identity while the model is placed and put back at the end.
        transform.parent.rotation = Quaternion.identity;

        CharacterModelOverride overrideModel = Instantiate(prefab);
        overrideModel.transform.parent = transform.parent;
        overrideModel.transform.localRotation = Quaternion.identity;
        overrideModel.transform.localPosition = Vector3.zero;
        overrideModel.transform.localScale = Vector3.one;
        m_CharModelOverride = overrideModel;

        // The override's own m_Animation field is preferred; the first Animation in its children
        // is the fallback.
        Animation anim = overrideModel.m_Animation;
        if (anim == null)
        {
            anim = overrideModel.GetComponentInChildren<Animation>();
        }
        

        // m_CharModelOverride is set above, so SetHolders uses the override's hand holders instead
        // of bones under m_Skin.
        StartCoroutine(SetHolders());
        // Wait for this method to be complete, because if this method finishes before SetHolders,
        //  then the AssetManager may not yet have a valid Animation to play an animation on.
        while (m_RefreshLocked)
        {
            yield return null;
        }

        // This will translate all other animation sets that the player
        //  currently has into the animation list for AssetManager to use.
        m_AnimationManager.m_Animations = new Animation[] { overrideModel.m_Animation };

        // The footstep component is linked to this doll's combatant.
        FootstepSound footStepSound = anim.gameObject.AddComponent<FootstepSound>();
        footStepSound.m_PlayerCombatant = m_Combatant;

        /////riding character code
        if (m_Combatant == null || !Helper.InCourtyardScene())
        {
            if (m_PetParent != null)
            {
                LoadPet();
            }
            else
            {
                Debug.LogWarning("Can't load pet because pet parent is null!");
            }
        }

        // Resumes the clip that was playing before the refresh, at the saved time.
        if (m_IsAnimating && anim != null)
        {
            
            anim.Play(m_CurrAnim);
            anim[m_CurrAnim].time = a_TimeSig;
        }
        

        LoadEquipmentStats();      
        SaveEquippedItems();

        if (m_AnimationManager != null)
        {
            m_AnimationManager.InitialiseAnimationManager();
        }            

        Helper.SetLayerRecursively(overrideModel.transform, m_PlayerLayer);
        if (PlayerController.instance != null && anim != null)
        {
            PlayerController.instance.InitialisePlayerController(m_AnimationManager.m_Animations);
        }
        

        if (m_ScreenshotParent != null)
        {
            Helper.SetLayerRecursively(m_ScreenshotParent.transform, LayerMask.NameToLayer("Screenshot"));
        }     
    
        StartCoroutine(MergedEvent(m_Combatant));

        // Set here so DoRefresh enables the override's Animation and later calls play on it.
        m_AnimRef = anim;
        transform.parent.rotation = _ParentRot;

        // The modular body pieces are hidden under the override model; the modular loader
        // reactivates them at its start.
        m_RightArmPieces[0].SetActive(false);
        m_RightArmPieces[1].SetActive(false);
        m_LeftArmPieces[0].SetActive(false);
        m_LeftArmPieces[1].SetActive(false);
        m_LegPieces[0].SetActive(false);
        m_LegPieces[1].SetActive(false);
        m_HandPieceL.SetActive(false);
        m_HandPieceR.SetActive(false);
    }

    /// <summary>
    /// Waits until a build has finished and fired MergedEvent, then plays the idle clips; nothing
    /// plays if either idle name is empty.
    /// </summary>
    public IEnumerator PlayIdleAnimsWhenReady()
    {
        while (!m_bRefreshed)
        {
            yield return null;
        }

        string strPlayerIdleAnim = GetIdleAnimName_Player();
        string strPetIdleAnim = GetIdleAnimName_Pet();

        if (!string.IsNullOrEmpty(strPlayerIdleAnim) && !string.IsNullOrEmpty(strPetIdleAnim))
        {
            PlayAnim(strPlayerIdleAnim, strPetIdleAnim);
        }
    }

    /// <summary>
    /// For each asset built before the weapons, adds m_IdleAnimationForArmourRepair under its own
    /// name, keeps it animating off screen, stops it from playing on its own and from animating
    /// physics. The skinned renderer updates off screen and skips light probes. A missing component
    /// is logged and the loop goes on to the next asset.
    /// </summary>
    private void RepairArmourPrefabSettings(List<GameObject> a_CreatedAssets)
    {
        foreach (GameObject asset in a_CreatedAssets)
        {
            Animation _animation = asset.GetComponentInChildren<Animation>();
            if(_animation != null)
            {
                _animation.AddClip(m_IdleAnimationForArmourRepair, m_IdleAnimationForArmourRepair.name);
                _animation.cullingType = AnimationCullingType.AlwaysAnimate;
                _animation.playAutomatically = false;
                _animation.animatePhysics = false;
            }
            else
            {
                Debug.LogError("Armour Repair error on " + asset.name + " - Animation component not found, so I can't fix it!");
            }

            SkinnedMeshRenderer _SkinnedMeshRenderer = asset.GetComponentInChildren<SkinnedMeshRenderer>();
            if (_SkinnedMeshRenderer != null)
            {
                _SkinnedMeshRenderer.updateWhenOffscreen = true;
                _SkinnedMeshRenderer.useLightProbes = false;
            }
            else
            {
                Debug.LogError("Armour Repair error on " + asset.name + " - SkinnedMeshRenderer component not found, so I can't fix it!");
            }
        }

    }

    /// <summary>
    /// Uses the first Animation found down from the head and copies its clips to body pieces, hair,
    /// eyes and every created asset, including the head itself, where every clip already exists.
    /// </summary>
    private void UpdateAllAnimationsFromSkin()
    {
        Animation _SkinAnim = Helper.GetComponentInHierarchyDown<Animation>(m_Skin);
  
        //Copy the skin's animations to all the other parts.
        AddAllAnimations(_SkinAnim, m_RightArmPieces); 
        AddAllAnimations(_SkinAnim, m_LeftArmPieces);
        AddAllAnimations(_SkinAnim, m_LegPieces);
        AddAllAnimations(_SkinAnim, m_HandPieceL);
        AddAllAnimations(_SkinAnim, m_HandPieceR);
        AddAllAnimations(_SkinAnim, m_CurrentHair);
        AddAllAnimations(_SkinAnim, m_CurrentEyes);
        AddAllAnimations(_SkinAnim, m_CreatedAssets);
    }

    /// <summary>
    /// The list and array overloads pass each GameObject on, the GameObject overload finds its
    /// first Animation downwards, and the Animation overload copies the clips. Null lists, objects
    /// and Animations are skipped.
    /// </summary>
    private void AddAllAnimations(Animation a_CopyFrom, List<GameObject> a_CopyToList)
    {
        if (a_CopyToList != null)
        {
            foreach (GameObject g in a_CopyToList)
            {
                AddAllAnimations(a_CopyFrom, g);
            }
        }
    }

    private void AddAllAnimations(Animation a_CopyFrom, GameObject[] a_CopyToArray)
    {
        if (a_CopyToArray != null)
        {
            foreach (GameObject g in a_CopyToArray)
            {
                AddAllAnimations(a_CopyFrom, g);
            }
        }
    }

    private void AddAllAnimations(Animation a_CopyFrom, GameObject a_CopyTo)
    {
        if(a_CopyTo != null)
        {
            AddAllAnimations(a_CopyFrom, Helper.GetComponentInHierarchyDown<Animation>(a_CopyTo));
        }
    }

    /// <summary>
    /// Copies each clip the source has that the target lacks by name; a clip the target already has
    /// under that name is kept, not replaced. Example: source Idle and Run, target Idle, adds only
    /// Run.
    /// </summary>
    private void AddAllAnimations(Animation a_CopyFrom, Animation a_CopyTo)
    {
        if(a_CopyFrom != null && a_CopyTo != null)
        {
            foreach (AnimationState ba in a_CopyFrom)
            {
                if (ba != null)
                {
                    AnimationClip _Clip = a_CopyFrom.GetClip(ba.name);
                    if (_Clip != null)
                    {
                        AnimationClip _Exists = a_CopyTo.GetClip(ba.name);
                        if (_Exists == null)
                        {
                            a_CopyTo.AddClip(_Clip, ba.name);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Null entries in the arrays are skipped, but hair, eyes, head and hands are used directly and
    /// must exist.
    /// </summary>
    private void HideBodyParts()
    {
        m_CurrentHair.SetActive(false);
        m_CurrentEyes.SetActive(false);
        m_Skin.SetActive(false);

        foreach (GameObject g in m_LeftArmPieces)
        {
            if (g != null)
            {
                g.SetActive(false);
            }
        }

        foreach (GameObject g in m_RightArmPieces)
        {
            if(g != null)
            {
                g.SetActive(false);
            }
        }

        foreach (GameObject g in m_LegPieces)
        {
            if (g != null)
            {
                g.SetActive(false);
            }
        }

        m_HandPieceL.SetActive(false);
        m_HandPieceR.SetActive(false);
    }

    /// <summary>
    /// Only in the quick-nav window or the courtyard, only after Start, and only when this doll's
    /// combatant is not the local PlayerCombatant instance does re-enabling start a non-delayed
    /// rebuild.
    /// </summary>
    void OnEnable()
    {
        if(JALVIBEXApplication.loadedLevelName == "scQuickNavWindow" || Helper.InCourtyardScene())
        {
            if (m_HasStarted && m_Combatant != PlayerCombatant.m_Instance)
            {
                StartCoroutine(DoRefresh());
            }
        }
    }

    /// <summary>
    /// One frame after the build, fires OnMerged with m_Combatant and marks the doll as refreshed.
    /// </summary>
    private IEnumerator MergedEvent(PlayerCombatant a_Player)
    {
        //One frame delay before char is totally ready.
        yield return null;

		if(ms_Merged != null)
		{
			ms_Merged(m_Combatant);
		}
        m_bRefreshed = true;
    }
    #endregion

    #region Appearance

    /// <summary>
    /// Loads the hair prefab from the appearance path, adds it to both lists so it is destroyed on
    /// the next refresh and merged, and places it at m_Parent's origin at unit scale.
    /// </summary>
    private void LoadHairPrefab()
    {
        string _Resources = m_CurrentAppearance.m_PlayerHairstyle;
        m_CurrentHair = Instantiate((GameObject)bfsResources.Load(_Resources, typeof(GameObject))) as GameObject;

        if(m_CurrentHair == null)
        {
            Debug.LogError("Resource not found at path" + _Resources);
        }

        m_CreatedAssets.Add(m_CurrentHair);
        m_CurrentHair.transform.parent = m_Parent;
        m_CurrentHair.transform.localPosition = Vector3.zero;
        m_CurrentHair.transform.localScale = Vector3.one;
        m_ExtraMeshes.Add(m_CurrentHair);
    }

    /// <summary>
    /// Applies the hair colour texture to the first Renderer on the hair; the texture is looked up
    /// by the appearance path.
    /// </summary>
    private void LoadHairTexture()
    {
        if (m_CurrentHair == null)
        {
            Debug.LogError("You probably shouldn't be calling LoadHairTexture before LoadHairPrefab");
            return;
        }

        string _Resources = m_CurrentAppearance.m_PlayerHairColour;
        Texture2D _HairTexture2 = (Texture2D)bfsResources.Load(_Resources, typeof(Texture2D));

        Renderer _Renderer = m_CurrentHair.GetComponentInChildren<Renderer>();
        if (_Renderer != null)
        {
            // Renderer.material gives this renderer its own material instance, so the change does
            // not touch the prefab's shared material.
            _Renderer.material.mainTexture = _HairTexture2;
        }
    }

    private void LoadEyesPrefab()
    {
        string _Resources = m_CurrentAppearance.m_PlayerEyeMesh;

        m_CurrentEyes = Instantiate((GameObject)bfsResources.Load(_Resources, typeof(GameObject))) as GameObject;
        if(m_CurrentEyes == null)
        {
            Debug.LogError("Resource not found at path" + _Resources);
        }

        m_CreatedAssets.Add(m_CurrentEyes);
        m_CurrentEyes.transform.parent = m_Parent;
        m_CurrentEyes.transform.localPosition = Vector3.zero;
        m_CurrentEyes.transform.localScale = Vector3.one;
        m_ExtraMeshes.Add(m_CurrentEyes);
    }

    /// <summary>
    /// Needs m_CurrentEyes from LoadEyesPrefab and a Renderer under it; unlike the hair texture,
    /// there is no check first.
    /// </summary>
    private void LoadEyesTexture()
    {
        string _Resources = m_CurrentAppearance.m_PlayerEyeColour;
        Texture2D _EyesTexture2 = (Texture2D)bfsResources.Load(_Resources, typeof(Texture2D));

        m_CurrentEyes.GetComponentInChildren<Renderer>().material.mainTexture = _EyesTexture2;
    }

    /// <summary>
    /// The head goes into m_CreatedAssets but not m_ExtraMeshes, because it is the combine's main
    /// object rather than an extra.
    /// </summary>
    private void LoadHeadPrefab()
    {
        string _Resources = m_CurrentAppearance.m_PlayerHeadMesh;
        m_Skin = Instantiate((GameObject)bfsResources.Load(_Resources, typeof(GameObject))) as GameObject;
        
        if(m_Skin == null)
        {
            Debug.LogError("Resource not found at path" + _Resources);
        }

        m_CreatedAssets.Add(m_Skin);
        m_Skin.transform.parent = m_Parent;
        m_Skin.transform.localPosition = Vector3.zero;
        m_Skin.transform.localScale = Vector3.one;

        // Held disabled until DoRefresh finishes, so the head does not animate while the build is
        // incomplete.
        m_AnimRef = m_Skin.GetComponentInChildren<Animation>();
        m_AnimRef.enabled = false;
    }

    /// <summary>
    /// Places weapons under the holders while holding m_RefreshLocked. It picks and aims one
    /// right-hand holder, aims the left holder, builds the slot 0 weapon into the right holder and
    /// the slot 9 weapon into the left one, and updates the AnimationManager after each. Unless
    /// m_ForceStaggeredOff is set, a frame passes between steps. Without appearance data only the
    /// lock is taken and released.
    /// </summary>
    private IEnumerator SetHolders()
    {
        m_RefreshLocked = true;

        if (m_CurrentAppearance != null)
        {
            // THE WEAPONS
			int _RandWeap = UnityEngine.Random.Range(0,m_WeaponHolders.Length);
			m_WeaponHolders[_RandWeap].gameObject.SetActive(true);
            Transform _RightHand;

            // An override model provides its own hand holder, and the chosen scene holder is
            // switched off again.
            if (m_CharModelOverride != null)
            {
                _RightHand = m_CharModelOverride.m_RightHandWeaponHolder;
                m_WeaponHolders[_RandWeap].gameObject.SetActive(false);
            }
            else if (m_CurrentAppearance.m_PlayerIsMale)
            {
                // The bone path starts with the root name of the male or female head prefab; Find
                // returns null when the path is absent.
                _RightHand = m_Skin.transform.Find("BoyHead/Root/Hips/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand/RightHandEnd");
            }
            else
            {
                _RightHand = m_Skin.transform.Find("GirlHead/Root/Hips/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand/RightHandEnd");
            }
			
            // Yields here so the head has existed for a frame before the holder starts following
            // the bone.
            if(!m_ForceStaggeredOff)
            {
                yield return null;
            }

            m_WeaponHolders[_RandWeap].SetTarget(_RightHand);

            // No left holder is aimed when body parts are hidden or none is assigned.
            if (m_WeaponHolderLEFT != null && !m_HideBodyParts)
            {
                Transform _LeftHand;

                if (m_CharModelOverride != null)
                {
                    _LeftHand = m_CharModelOverride.m_LeftHandWeaponHolder;
                    m_WeaponHolderLEFT.gameObject.SetActive(false);
                }
                else if (m_CurrentAppearance.m_PlayerIsMale)
                {
                    _LeftHand = m_Skin.transform.Find("BoyHead/Root/Hips/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand/LeftHandEnd");
                }
                else
                {
                    _LeftHand = m_Skin.transform.Find("GirlHead/Root/Hips/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand/LeftHandEnd");
                }

                m_WeaponHolderLEFT.SetTarget(_LeftHand);
            }
			
            if(!m_ForceStaggeredOff)
            {
                yield return null;
            }

            if (m_PlayerEquipment.m_EquippedItems[0] is adv_Weapon)
            {
            GameObject _Weapon;
            // A modular weapon is assembled into a new empty object; any other weapon is a prefab
            // loaded by its formatted 3D string and given the silhouette shader.
            if ((m_PlayerEquipment.m_EquippedItems[0] as adv_Weapon).m_WeaponModularAsset != null)
            {
                DatabaseWeaponAsset _DatabaseWeaponAsset = (m_PlayerEquipment.m_EquippedItems[0] as adv_Weapon).m_WeaponModularAsset;
                _Weapon = new GameObject("Modular Weapon");
                _DatabaseWeaponAsset.InstantiateModularWeapon(_Weapon);
            }
            else
            {
                string _WeaponString = string.Empty;
                if (m_PlayerEquipment.m_EquippedItems[0] != null)
                {
                    _WeaponString = m_PlayerEquipment.m_EquippedItems[0].GetFormatted3DString();
                }

                _Weapon = Instantiate((GameObject)bfsResources.Load(_WeaponString, typeof(GameObject))) as GameObject;

                DatabaseWeaponAsset.ApplyWeaponSilhouetteShader(_Weapon);
            }

            if(!m_ForceStaggeredOff)
            {
                yield return null;
            }

            AddEnchantmentParticleEffect(_Weapon, m_PlayerEquipment.m_EquippedItems[0] as adv_Weapon, m_PlayerCombat);
            _Weapon.transform.parent = m_WeaponHolders[_RandWeap].transform;

			
			_Weapon.transform.localPosition = Vector3.zero;
			_Weapon.transform.localRotation = Quaternion.identity;
			
			Helper.SetLayerRecursively(_Weapon.transform, LayerMask.NameToLayer("Player"));

            //try to position the weapon correctly using the handle_locator (or player_locator for the warriors hammers)
            Transform _HandleLocator = DatabaseWeaponAsset.FindChildObject(_Weapon.transform, "player_locator");
            if (_HandleLocator == null)
            {
                _HandleLocator = DatabaseWeaponAsset.FindChildObject(_Weapon.transform, "handle_locator");
            }

            // Moves the weapon by its root-to-locator offset so the locator lands where the root
            // was. Example: root at the holder (0,0,0) and locator at (0,0.2,0) give a difference
            // of (0,-0.2,0); the weapon moves to (0,-0.2,0) and the locator ends at (0,0,0).
            if (_HandleLocator != null)
            {
                Vector3 difference = _Weapon.transform.position - _HandleLocator.position;
                _Weapon.transform.position += difference;
            }
                      
            m_CreatedAssets.Add(_Weapon);
            }

            if(m_Skin != null)
            {
                FootstepSound fs = m_Skin.GetComponentInChildren<FootstepSound>();
                if(fs != null)
                {
                    fs.m_PlayerCombatant = m_Combatant;
                }           
            }

            if(m_AnimationManager != null)
            {
                // Collected after the melee weapon exists so its Animation is included; the trail
                // found under the chosen holder starts with emission off.
                m_AnimationManager.m_Animations = gameObject.GetComponentsInChildren<Animation>();
                m_AnimationManager.m_Trail = m_WeaponHolders[_RandWeap].gameObject.GetComponentInChildren<MeleeWeaponTrail>();
                if (m_AnimationManager.m_Trail != null)
                {
                    m_AnimationManager.m_Trail.Emit = false;
                }
            }

            if(!m_ForceStaggeredOff)
            {
                yield return null;
            }

            bool _UseBowOffsets = false;
            bool _UseCrossBowOffsets = false;

            // Bow and crossbow offsets are chosen only for modular ranged weapons; prefab weapons
            // keep zero local placement.
            if (m_PlayerEquipment.m_EquippedItems[9] is adv_Weapon)
            {
            GameObject _WeaponRanged = null;

            if ((m_PlayerEquipment.m_EquippedItems[9] as adv_Weapon).m_WeaponModularAsset != null)
            {
                DatabaseWeaponAsset _DatabaseWeaponAsset = (m_PlayerEquipment.m_EquippedItems[9] as adv_Weapon).m_WeaponModularAsset;
                _WeaponRanged = new GameObject("Modular Weapon");
                _DatabaseWeaponAsset.InstantiateModularWeapon(_WeaponRanged);
                
                if((m_PlayerEquipment.m_EquippedItems[9] as adv_Weapon).m_WeaponType == WeaponClass.BOW)
                {
                    _UseBowOffsets = true;
                }
                else if ((m_PlayerEquipment.m_EquippedItems[9] as adv_Weapon).m_WeaponType == WeaponClass.CROSSBOW)
                {
                    _UseCrossBowOffsets = true;
                }
            }
            else
            {
                string _WeaponStringRanged = string.Empty;
                if (m_PlayerEquipment.m_EquippedItems[9] != null)
                {
                    _WeaponStringRanged = m_PlayerEquipment.m_EquippedItems[9].GetFormatted3DString();
                }

                _WeaponRanged = Instantiate((GameObject)bfsResources.Load(_WeaponStringRanged, typeof(GameObject))) as GameObject;
            }

            if (!m_ForceStaggeredOff)
            {
                yield return null;
            }

            AddRangedEnchantmentParticleEffect(_WeaponRanged, m_PlayerEquipment.m_EquippedItems[9] as adv_Weapon, m_PlayerCombat);
            _WeaponRanged.transform.parent = m_WeaponHolderLEFT.transform;
            _WeaponRanged.transform.localPosition = Vector3.zero;
            _WeaponRanged.transform.localRotation = Quaternion.identity;
            // A bow is turned -90 degrees about its local forward axis; a crossbow gets a fixed
            // local position and Euler rotation.
            if(_UseBowOffsets)
            {
                _WeaponRanged.transform.RotateAroundLocal(Vector3.forward, -90);
            }
            else if(_UseCrossBowOffsets)
            {
                _WeaponRanged.transform.localPosition = new Vector3(0.03f, 0.03f, 0.1f);
                _WeaponRanged.transform.localRotation = Quaternion.Euler(280.0f, 60.0f, 135.0f);
            }
            
            Helper.SetLayerRecursively(_WeaponRanged.transform, LayerMask.NameToLayer("Player"));

            Transform _HandleLocator2 = DatabaseWeaponAsset.FindChildObject(_WeaponRanged.transform, "player_locator");
            if (_HandleLocator2 == null)
            {
                _HandleLocator2 = DatabaseWeaponAsset.FindChildObject(_WeaponRanged.transform, "handle_locator");
            }

            if (_HandleLocator2 != null)
            {
                Vector3 difference = _WeaponRanged.transform.position - _HandleLocator2.position;
                _WeaponRanged.transform.position += difference;
                _WeaponRanged.transform.localPosition = Vector3.zero;
            }

            if (!m_ForceStaggeredOff)
            {
                yield return null;
            }
            
            m_CreatedAssets.Add(_WeaponRanged);
            }

           
            if(m_AnimationManager != null)
            {
                // Runs again after the ranged weapon, replacing the animations and trail set after
                // the melee weapon; with no trail under the left holder, m_Trail ends up null.
                m_AnimationManager.m_Animations = gameObject.GetComponentsInChildren<Animation>();
                m_AnimationManager.m_Trail = m_WeaponHolderLEFT.gameObject.GetComponentInChildren<MeleeWeaponTrail>();
                if (m_AnimationManager.m_Trail != null)
                {
                    m_AnimationManager.m_Trail.Emit = false;
                }
            }
        }
        // Released only at the end, so both loaders continue once every weapon is in place.
        m_RefreshLocked = false;
    }

    /// <summary>
    /// Loads the skin colour as a Texture2D and gives it to the head and all eight body pieces;
    /// each piece needs a Renderer in its children.
    /// </summary>
    private void LoadSkinTexture()
    {
        //Cast to 2d texture in case we're grabbing from the resources folder.
        string _Resources = m_CurrentAppearance.m_PlayerSkinColour;
        Texture2D _SkinTexture2 = (Texture2D)bfsResources.Load(_Resources,typeof(Texture2D));
 
        m_Skin.GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_RightArmPieces[0].GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_RightArmPieces[1].GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_LeftArmPieces[0].GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_LeftArmPieces[1].GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_LegPieces[0].GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_LegPieces[1].GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_HandPieceL.GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
        m_HandPieceR.GetComponentInChildren<Renderer>().material.mainTexture = _SkinTexture2;
    }

    //From this part on, it's divided by armour type
    private void LoadUpperBodyArmour()
    {
        // Slot 4 gives the chest piece and slot 2 the gloves. Whatever loads is recoloured by
        // UpdateArmourEffects, the glove right-hand bone is recorded, and the chest's and gloves'
        // ArmourLength decide which arm pieces are merged or hidden.
        string _ChestString = string.Empty;
        if(m_PlayerEquipment.m_EquippedItems[4] != null)
        {
            _ChestString = m_PlayerEquipment.m_EquippedItems[4].GetFormatted3DString();
        }

        m_ChestArmour = null;
        // The prefab is only instantiated when the load finds it, so an empty slot leaves
        // m_ChestArmour null.
        if ((GameObject)bfsResources.Load(_ChestString, typeof(GameObject)) != null)
        {
            m_ChestArmour = Instantiate((GameObject)bfsResources.Load(_ChestString, typeof(GameObject))) as GameObject;
            UpdateArmourEffects(m_ChestArmour, m_PlayerEquipment.m_EquippedItems[4] as adv_Armour, m_PlayerCombat);
        }

        string _HandsString = string.Empty;
        if (m_PlayerEquipment.m_EquippedItems[2] != null)
        {
			_HandsString = m_PlayerEquipment.m_EquippedItems[2].GetFormatted3DString();
        }

        GameObject _Handin = null;
        if ((GameObject)bfsResources.Load(_HandsString, typeof(GameObject)) != null)
        {
            _Handin = Instantiate((GameObject)bfsResources.Load(_HandsString, typeof(GameObject))) as GameObject;
            UpdateArmourEffects(_Handin, m_PlayerEquipment.m_EquippedItems[2] as adv_Armour, m_PlayerCombat);
        }
        m_GlovesArmour = _Handin;

        // Searches the whole glove hierarchy; with several RightHandEnd children the last one
        // found wins.
        if(_Handin != null)
        {
            foreach (Transform child in _Handin.GetComponentsInChildren<Transform>())
            {
                if (child.name == "RightHandEnd")
                {
                    m_GloveRightHand = child;
                }
            }
        }
        else
        {
            m_GloveRightHand = null;
        }

        if(m_ChestArmour != null)
        {
            m_CreatedAssets.Add(m_ChestArmour);
            m_ExtraMeshes.Add(m_ChestArmour);
            m_ChestArmour.transform.parent = m_Parent;
            m_ChestArmour.transform.localPosition = Vector3.zero;
            m_ChestArmour.transform.localScale = Vector3.one;

			ArmourLength _ChestArmourLengthType = m_ChestArmour.GetComponent<ArmourLength>();
			ArmourLength _HandsArmourLengthType = null;			

            // The gloves are only parented and merged when a chest piece exists. Otherwise the
            // glove object is only parented and added to m_CreatedAssets, below.
            if (_Handin != null)
            {
                m_CreatedAssets.Add(_Handin);
				_HandsArmourLengthType = _Handin.GetComponent<ArmourLength>();
                _Handin.transform.parent = m_Parent;
                _Handin.transform.localPosition = Vector3.zero;
                _Handin.transform.localScale = Vector3.one;

                m_ExtraMeshes.Add(_Handin);
                
                // Gloves replace the bare hands, which are hidden and left out of the merge.
                m_HandPieceL.SetActive(false);
                m_HandPieceR.SetActive(false);
            }
            else
            {
                m_ExtraMeshes.Add(m_HandPieceL);
                m_ExtraMeshes.Add(m_HandPieceR);
            }

			// Rules: chest MID hides the cuffs, chest LONG hides cuffs and sleeves, gloves LONG
			// hide the sleeves. The glove rule only applies when the chest has an ArmourLength.
			// Example: chest MID with gloves LONG hides both.
			bool _ShowSleeves = true;
			bool _ShowCuffs = true;
			if(_ChestArmourLengthType != null)
			{
				if(_ChestArmourLengthType.m_Length == Armour_Length.MID)
				{
					_ShowCuffs = false;
				}
				else if(_ChestArmourLengthType.m_Length == Armour_Length.LONG)
				{
					_ShowCuffs = false;
					_ShowSleeves = false;
				}
				
				if(_HandsArmourLengthType != null && _HandsArmourLengthType.m_Length == Armour_Length.LONG)
				{
					_ShowSleeves = false;
				}
			}
			
			// Visible pieces go into the merge and hidden ones are deactivated; index 1 is the
			// sleeve and index 0 the cuff.
			if(_ShowSleeves == true)
			{
				m_ExtraMeshes.Add(m_LeftArmPieces[1]);
				m_ExtraMeshes.Add(m_RightArmPieces[1]);
			}
			else
			{
				m_LeftArmPieces[1].SetActive(false);
				m_RightArmPieces[1].SetActive(false);
			}
			
			if(_ShowCuffs == true)
			{
				m_ExtraMeshes.Add(m_LeftArmPieces[0]);
				m_ExtraMeshes.Add(m_RightArmPieces[0]);
			}
			else
			{
                m_LeftArmPieces[0].SetActive(false);
                m_RightArmPieces[0].SetActive(false);
			}
		}
		else if (_Handin != null)
		{
			m_CreatedAssets.Add(_Handin);
			_Handin.transform.parent = m_Parent;
			_Handin.transform.localPosition = Vector3.zero;
			_Handin.transform.localScale = Vector3.one;
		}
	}

    private void LoadLowerBodyArmour()
    {
		// Slot 5 gives the leg piece. Without one, the leg pieces are left for LoadShoes. A LONG
		// or MID length hides leg piece 0; otherwise piece 0 is merged and piece 1 is hidden.
		string _LegString = string.Empty;
        if(m_PlayerEquipment.m_EquippedItems[5] != null)
        {
			_LegString = m_PlayerEquipment.m_EquippedItems[5].GetFormatted3DString();
        }

        m_LegsArmour = null;
        if ((GameObject)bfsResources.Load(_LegString, typeof(GameObject)) != null)
        {
            m_LegsArmour = Instantiate((GameObject)bfsResources.Load(_LegString, typeof(GameObject))) as GameObject;
			UpdateArmourEffects(m_LegsArmour, m_PlayerEquipment.m_EquippedItems[5] as adv_Armour, m_PlayerCombat);
        }

        if(m_LegsArmour != null)
        {
            m_CreatedAssets.Add(m_LegsArmour);
            m_ExtraMeshes.Add(m_LegsArmour);

            m_LegsArmour.transform.parent = m_Parent;
            m_LegsArmour.transform.localPosition = Vector3.zero;
            m_LegsArmour.transform.localScale = Vector3.one;

			ArmourLength _LegsArmourLengthType = m_LegsArmour.GetComponent<ArmourLength>();
			bool _ShowPantLegs = true;
			bool _ShowShoes = true;
			
			if(_LegsArmourLengthType != null)
			{
				if(_LegsArmourLengthType.m_Length == Armour_Length.LONG)
				{
					_ShowShoes = false;
					_ShowPantLegs = false;
				}
				else if(_LegsArmourLengthType.m_Length == Armour_Length.MID)
				{
					_ShowShoes = false;
				}
			}
			
			if(_ShowShoes == true)
			{
                m_ExtraMeshes.Add(m_LegPieces[0]);
                m_LegPieces[1].SetActive(false);
            }
			else
			{
                m_LegPieces[0].SetActive(false);
			}
		}
	}
    
    private void LoadShoes()
    {
		// Slot 3 gives the shoes. Unless they are LONG, leg piece 1 is merged and piece 0 hidden;
		// LONG hides piece 1. Running after LoadLowerBodyArmour, its active states override the
		// ones set there.
		string _ShoesString = string.Empty;
        if(m_PlayerEquipment.m_EquippedItems[3] != null)
        {
			_ShoesString = m_PlayerEquipment.m_EquippedItems[3].GetFormatted3DString();
        }

        m_FeetArmor = null;
        if ((GameObject)bfsResources.Load(_ShoesString, typeof(GameObject)) != null)
        {
            m_FeetArmor = Instantiate((GameObject)bfsResources.Load(_ShoesString, typeof(GameObject))) as GameObject;
			UpdateArmourEffects(m_FeetArmor, m_PlayerEquipment.m_EquippedItems[3] as adv_Armour, m_PlayerCombat);
        }

        if(m_FeetArmor != null)
        {
            m_CreatedAssets.Add(m_FeetArmor);
            m_ExtraMeshes.Add(m_FeetArmor);
            m_FeetArmor.transform.parent = m_Parent;
            m_FeetArmor.transform.localPosition = Vector3.zero;
            m_FeetArmor.transform.localScale = Vector3.one;

			ArmourLength _ShoesArmourLengthType = m_FeetArmor.GetComponent<ArmourLength>();
			bool _ShowShoes = true;
			
			if(_ShoesArmourLengthType != null && _ShoesArmourLengthType.m_Length == Armour_Length.LONG)
			{
				_ShowShoes = false;
			}
			
			// With both leg armour and shoes present, piece 0 may already be in m_ExtraMeshes
			// while this deactivates it.
			if(_ShowShoes == true)
            {
                m_ExtraMeshes.Add(m_LegPieces[1]);
                m_LegPieces[0].SetActive(false);
            }
			else
			{
                m_LegPieces[1].SetActive(false);
			}
		}
	}

    private void LoadCloak()
    {
		// Slot 6 gives the cloak, placed at m_Parent's origin and added to both lists so it is
		// merged and destroyed on the next refresh.
		string _CloakString = string.Empty;
        if(m_PlayerEquipment.m_EquippedItems[6] != null)
        {
			_CloakString = m_PlayerEquipment.m_EquippedItems[6].GetFormatted3DString();
        }

		GameObject _Cloak = null;
        if ((GameObject)bfsResources.Load(_CloakString, typeof(GameObject)) != null)
        {
			_Cloak = Instantiate((GameObject)bfsResources.Load(_CloakString, typeof(GameObject))) as GameObject;
			_Cloak.transform.parent = m_Parent;
			_Cloak.transform.localPosition = Vector3.zero;
			_Cloak.transform.localScale = Vector3.one;
        }
       
        if(_Cloak != null)
        {
            m_CreatedAssets.Add(_Cloak);
            m_ExtraMeshes.Add(_Cloak);
			
			// If this is in the versus mode, delete this armour so that teams can tweak their own if they want
			if(Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
			{
				// In the PvP scene, a combatant with allegiance 1 loses the cloak again: it is
				// taken out of both lists and destroyed.
				int _TeamRed = m_Combatant.m_Allegiance;
				if(_TeamRed == 1)
				{
                    m_CreatedAssets.Remove(_Cloak);
                    m_ExtraMeshes.Remove(_Cloak);
                    Destroy(_Cloak);
				}
			}
		}
	}
    
    /// <summary>
    /// Returns null for pet index -1 or 33 before anything is touched, so an existing pet stays.
    /// Otherwise every child of m_PetParent is destroyed, the index is mapped to a prefab name, and
    /// the combat folder is used with a combatant, the non-combat folder without one. An unmapped
    /// index logs an error and returns null after the old pet is gone.
    /// </summary>
    public GameObject LoadPet(bool doSilhouette = true)
    {
        if (m_CurrentPetData.m_PetIndex == -1) // don't load pet
        {
            return null;
        }

        if (m_CurrentPetData.m_PetIndex == 33) // don't load pet
        {
            return null;
        }

        // remove existing pets
        List<GameObject> lstChildren = new List<GameObject>();
        // Children are collected first and destroyed afterwards, so the transform's child list is
        // not changed while it is being enumerated.
        foreach (Transform child in m_PetParent)
        {
            lstChildren.Add(child.gameObject);
        }

        lstChildren.ForEach(child =>
        {
            Destroy(child);
        });

        // A combat pet is linked both ways: its PetManager gets m_Combatant as owner, and the
        // combatant points to that PetManager.
        if (m_Combatant != null)
        {

            string _PetString = string.Empty;

            #region Bears
            //Grassy Kermode
            if (m_CurrentPetData.m_PetIndex == 5)
            {
                _PetString = "BearKermode_Prefab";
                
            }//Grizzly
            else if (m_CurrentPetData.m_PetIndex == 6)
            {
                _PetString = "BearGrizzly_Prefab";
            }
            //Moon
            else if (m_CurrentPetData.m_PetIndex == 7)
            {
                _PetString = "BearMoon_Prefab";
            }
            //Snorlax
            else if (m_CurrentPetData.m_PetIndex == 8)
            {
                _PetString = "BearBlue_Prefab";
            }
            #endregion
            #region Birds
            //Hawk
            else if (m_CurrentPetData.m_PetIndex == 9)
            {
                _PetString = "BirdHawk_Prefab";
            }
            //Brown
            else if (m_CurrentPetData.m_PetIndex == 10)
            {
                _PetString = "BirdOsprey_Prefab";
            }
            //White
            else if (m_CurrentPetData.m_PetIndex == 11)
            {
                _PetString = "BirdRaven_Prefab";
            }
            #endregion
            #region Cats
            //Tiger
            else if (m_CurrentPetData.m_PetIndex == 0)
            {
                _PetString = "Tiger_Prefab";
            }
            //Panther
            else if (m_CurrentPetData.m_PetIndex == 14)
            {
                _PetString = "FelinePanther_Prefab";
            }
            //Tabby
            else if (m_CurrentPetData.m_PetIndex == 15)
            {
                _PetString = "FelineCheetah_Prefab";
            }

            //Fox
            else if (m_CurrentPetData.m_PetIndex == 2)
            {
                _PetString = "Fox_Prefab";
            }

            #endregion
            #region Dogs
            //Snow
            else if (m_CurrentPetData.m_PetIndex == 16)
            {
                _PetString = "CanineHusky_Prefab";
            }
            //Red Half
            else if (m_CurrentPetData.m_PetIndex == 17)
            {
                _PetString = "CanineRedWolf_Prefab";
            }
            #endregion
            #region Horses
            //Fell
            else if (m_CurrentPetData.m_PetIndex == 19)
            {
                _PetString = "HorseFell_Prefab";
            }
            //Zebra
            else if (m_CurrentPetData.m_PetIndex == 20)
            {
                _PetString = "HorseZebra_Prefab";
            }
            //Mustang
            else if (m_CurrentPetData.m_PetIndex == 21)
            {
                _PetString = "HorseMutstang_Prefab";
            }
            //Sabino
            else if (m_CurrentPetData.m_PetIndex == 22)
            {
                _PetString = "HorseSabino_Prefab";
            }
            #endregion
            #region PoleCat
            //SingaporeCursive
            else if (m_CurrentPetData.m_PetIndex == 24)
            {
                _PetString = "Civet_Prefab";
            }
            //Trashpanda
            else if (m_CurrentPetData.m_PetIndex == 25)
            {
                _PetString = "Racoon_Prefab";
            }
            //Red Panda
            else if (m_CurrentPetData.m_PetIndex == 26)
            {
                _PetString = "RedPanda_Prefab";
            }
            #endregion
            #region Reptiles
            //Komodo
            else if (m_CurrentPetData.m_PetIndex == 4)
            {
                _PetString = "Komodo_Prefab";
            }
            //Bearded Dragon
            else if (m_CurrentPetData.m_PetIndex == 27)
            {
                _PetString = "BeardedDragon_Prefab";
            }
            //Fire Salamander
            else if (m_CurrentPetData.m_PetIndex == 28)
            {
                _PetString = "FireSalamander_Prefab";
            }
            //Gecko
            else if (m_CurrentPetData.m_PetIndex == 29)
            {
                _PetString = "Gecko_Prefab";
            }
            #endregion
            #region Penguins
            //SnowLeopard
            else if (m_CurrentPetData.m_PetIndex == 1)
            {
                _PetString = "PenguinEmperor_Prefab";
            }
            //SnowyOwl
            else if (m_CurrentPetData.m_PetIndex == 30)
            {
                _PetString = "PenguinRoyal_Prefab";
            }
            //DaringWhiteTailedEagle
            else if (m_CurrentPetData.m_PetIndex == 31)
            {
                _PetString = "PenguinBlue_Prefab";
            }
            #endregion

            if (string.IsNullOrEmpty(_PetString))
            {
                Debug.LogError("[" + gameObject.name + "] PaperDollMaker.LoadPet() : No path to the resource has been set, aborting!", gameObject);
                return null;
            }
            // The combat folder prefix is added only after the name check, so an empty name never
            // becomes a folder path.
            _PetString = "3D-Assets/Pets/" + _PetString;

            GameObject _Pet = null;
            if ((GameObject)bfsResources.Load(_PetString, typeof(GameObject)) != null)
            {
                _Pet = Instantiate((GameObject)bfsResources.Load(_PetString, typeof(GameObject))) as GameObject;
            }

            _Pet.transform.parent = m_PetParent;
            _Pet.transform.localPosition = Vector3.zero;

            PetManager _PetManager = _Pet.GetComponent<PetManager>();
            _PetManager.m_PetOwner = m_Combatant;
            m_Combatant.m_PetManager = _PetManager;

            _Pet.transform.localScale = Vector3.one;
            LoadInPetArmour(_Pet, doSilhouette);

            Animation _PetAnimation = Helper.GetComponentInHierarchyDown<Animation>(_Pet);
            float _MaxScale = 1.15f;
            float _MinScale = 0.85f;
            // Mathf.Lerp clamps the scalar to 0..1, so the scale ranges from 0.85 to 1.15.
            // Example: m_PetScalar 0.5 gives 1.0, and 2 gives 1.15. It multiplies the Animation
            // transform's existing scale.
            float _Scale = Mathf.Lerp(_MinScale, _MaxScale, m_CurrentAppearance.m_PetScalar);
            if (_PetAnimation != null)
            {
                _PetAnimation.transform.localScale *= _Scale;
            }
            return _Pet;
        }
        else
        {
            // just load inside shop
            string _PetString = string.Empty;
			
			#region Bears
			//Grassy Kermode
			if(m_CurrentPetData.m_PetIndex == 5)
			{
				_PetString = "BearKermode_Prefab";
			}//Grizzly
			else if(m_CurrentPetData.m_PetIndex == 6)
			{
				_PetString = "BearGrizzly_Prefab";
			}
			//Moon
			else if(m_CurrentPetData.m_PetIndex == 7)
			{
				_PetString = "BearMoon_Prefab";
			}
			//Snorlax
			else if(m_CurrentPetData.m_PetIndex == 8)
			{
				_PetString = "BearBlue_Prefab";
			}
			#endregion
			#region Birds
			//Hawk
			else if(m_CurrentPetData.m_PetIndex == 9)
			{
				_PetString = "BirdHawk_Prefab";
			}
			//Brown
			else if(m_CurrentPetData.m_PetIndex == 10)
			{
				_PetString = "BirdOsprey_Prefab";
			}
			//White
			else if(m_CurrentPetData.m_PetIndex == 11)
			{
				_PetString = "BirdRaven_Prefab";
			}
			#endregion
			#region Cats
			//Tiger
			else if(m_CurrentPetData.m_PetIndex == 0)
			{
				_PetString = "Tiger_Prefab";
			}
			//Panther
			else if(m_CurrentPetData.m_PetIndex == 14)
			{
				_PetString = "FelinePanther_Prefab";
			}
			//Tabby
			else if(m_CurrentPetData.m_PetIndex == 15)
			{
				_PetString = "FelineCheetah_Prefab";
			}
			
			//Fox
			else if(m_CurrentPetData.m_PetIndex == 2)
			{
				_PetString = "Fox_Prefab";
			}
			
			#endregion
			#region Dogs
			//Snow
			else if(m_CurrentPetData.m_PetIndex == 16)
			{
				_PetString = "CanineHusky_Prefab";
			}
			//Red Half
			else if(m_CurrentPetData.m_PetIndex == 17)
			{
				_PetString = "CanineRedWolf_Prefab";
			}
			#endregion
			#region Horses
			//Fell
			else if(m_CurrentPetData.m_PetIndex == 19)
			{
				_PetString = "HorseFell_Prefab";
			}
			//Zebra
			else if(m_CurrentPetData.m_PetIndex == 20)
			{
				_PetString = "HorseZebra_Prefab";
			}
			//Mustang
			else if(m_CurrentPetData.m_PetIndex == 21)
			{
				_PetString = "HorseMutstang_Prefab";
			}
			//Sabino
			else if(m_CurrentPetData.m_PetIndex == 22)
			{
				_PetString = "HorseSabino_Prefab";
			}
			#endregion
			#region PoleCat
			//SingaporeCursive
			else if(m_CurrentPetData.m_PetIndex == 24)
			{
				_PetString = "Civet_Prefab";
			}
			//Trashpanda
			else if(m_CurrentPetData.m_PetIndex == 25)
			{
				_PetString = "Racoon_Prefab";
			}
			//Red Panda
			else if(m_CurrentPetData.m_PetIndex == 26)
			{
				_PetString = "RedPanda_Prefab";
			}
			#endregion
			#region Reptiles
			//Komodo
			else if(m_CurrentPetData.m_PetIndex == 4)
			{
				_PetString = "Komodo_Prefab";
			}
			//Bearded Dragon
			else if(m_CurrentPetData.m_PetIndex == 27)
			{
				_PetString = "BeardedDragon_Prefab";
			}
			//Fire Salamander
			else if(m_CurrentPetData.m_PetIndex == 28)
			{
				_PetString = "FireSalamander_Prefab";
			}
			//Gecko
			else if(m_CurrentPetData.m_PetIndex == 29)
			{
				_PetString = "Gecko_Prefab";
			}
			#endregion
			#region Penguins
			//SnowLeopard
			else if(m_CurrentPetData.m_PetIndex == 1)
			{
				_PetString = "PenguinEmperor_Prefab";
			}
			//SnowyOwl
			else if(m_CurrentPetData.m_PetIndex == 30)
			{
				_PetString = "PenguinRoyal_Prefab";
			}
			//DaringWhiteTailedEagle
			else if(m_CurrentPetData.m_PetIndex == 31)
			{
				_PetString = "PenguinBlue_Prefab";
			}
            #endregion
            if (string.IsNullOrEmpty(_PetString))
			{
				Debug.LogError("[" + gameObject.name + "] PaperDollMaker.LoadPet() : No path to the resource has been set, aborting!", gameObject);
				return null;
			}

            // Without a combatant the same names are taken from the Non_Combat folder.
            _PetString = "3D-Assets/Pets/Non_Combat/" + _PetString;

            GameObject _Pet = null;
			if((GameObject)bfsResources.Load(_PetString, typeof(GameObject)) != null)
			{
				_Pet = Instantiate((GameObject)bfsResources.Load(_PetString, typeof(GameObject))) as GameObject;
			}

            _Pet.transform.parent = m_PetParent;
            _Pet.transform.localPosition = Vector3.zero;
            _Pet.transform.localRotation = Quaternion.identity;
            // The pet index is cast straight to EPetSpecies for the default scale, which is
            // applied to the parent rather than to the pet.
            m_PetParent.localScale = Vector3.one * PetDataUtility.GetPetDefaultScale((EPetSpecies)m_CurrentPetData.m_PetIndex);
            m_PetParent.localRotation = m_OriginalPetParentRot;

            // The saved rotation is set now and set again one frame later.
            StartCoroutine(DelayedFixPetRotation());

            _Pet.transform.localScale = Vector3.one;

            LoadInPetArmour(_Pet, doSilhouette);

			AnimationManager _PetAnimation = Helper.GetComponentInHierarchyDown<AnimationManager>(_Pet);
			
			float _MaxScale =  1.15f; 
			float _MinScale =  0.85f; 
			float _Scale = Mathf.Lerp(_MinScale, _MaxScale, m_CurrentAppearance.m_PetScalar);
			
			// Without an AnimationManager the pet stays instantiated and parented, but null is
			// returned and the scalar is not applied.
			if(_PetAnimation == null)
			{
				return null;
			}

            _PetAnimation.m_Model.transform.localScale *= _Scale;

			return _Pet;
        }
    }

    //Equipment
    private void LoadInPetArmour(GameObject pet, bool doSilhouette)
    {
        // Puts the slot 7 harness on the pet under the pet's Animation transform, with the harness
        // path rewritten for the pet's genus or species. The harness Animation is added to the
        // pet's AnimationManager or synced to the current clip, and then pet and harness are
        // merged unless in the tutorial scene.
        Animation _PetAnimation = pet.GetComponentInChildren<Animation>();
        GameObject _PetArmourObject = null;
        if (_PetAnimation != null)
        {
            Transform t = _PetAnimation.transform;
            // With no harness the rewrite is skipped, but the pet is still merged on its own.
            adv_Equipment _PetHarness = m_PlayerEquipment.m_EquippedItems[7];
            if (_PetHarness != null)
            {
                string _HarnessString = _PetHarness.GetFormatted3DString();

                EPetSpecies _PetSpecies = (EPetSpecies)m_CurrentPetData.m_PetIndex;
                EPetGenus _PetGenus = PetDataUtility.GetGenusOfSpecies(_PetSpecies);

                // "Fox" is the default: unlisted genera keep the original path. Tiger, fox and
                // Komodo species override their genus.
                string _ToInsert = "Fox";

                bool _ShouldReplace = true;

                switch (_PetGenus)
                {
                    case EPetGenus.URSINE: _ToInsert = "Bear"; break;
                    case EPetGenus.AVIAN: _ToInsert = "Bird"; break;
                    case EPetGenus.CANINE: _ToInsert = "Canine"; break;
                    case EPetGenus.POLECAT: _ToInsert = "Cuties"; _ShouldReplace = false; break;
                    case EPetGenus.FELINE: _ToInsert = "Feline"; _ShouldReplace = false; break;
                    case EPetGenus.EQUINE: _ToInsert = "Horse"; _ShouldReplace = false; break;
                    case EPetGenus.LIZARD: _ToInsert = "Lizard"; _ShouldReplace = false; break;
                    case EPetGenus.PENGUIN: _ToInsert = "Penguin"; _ShouldReplace = false; break;
                    default: break;
                }

                if (_PetSpecies == EPetSpecies.TIGER)
                {
                    _ToInsert = "Tiger";
                    _ShouldReplace = false;
                }
                else if (_PetSpecies == EPetSpecies.FOX)
                {
                    _ToInsert = "Fox";
                    _ShouldReplace = false;
                }
                else if (_PetSpecies == EPetSpecies.KOMODO)
                {
                    _ToInsert = "Komodo";
                    _ShouldReplace = false;
                }

                // For bear, bird and canine "Fox_" becomes the genus name with the underscore
                // dropped; any remaining "Fox" is then replaced. Example: "X/Fox_Harness" gives
                // "X/BearHarness" for a bear and "X/Feline_Harness" for a feline.
                if (_ShouldReplace)
                {
                    _HarnessString = _HarnessString.Replace("Fox_", _ToInsert);
                }

                _HarnessString = _HarnessString.Replace("Fox", _ToInsert);

                if ((GameObject)bfsResources.Load(_HarnessString, typeof(GameObject)) != null)
                {
                    _PetArmourObject = Instantiate((GameObject)bfsResources.Load(_HarnessString, typeof(GameObject))) as GameObject;
                    _PetArmourObject.transform.parent = t;
                    _PetArmourObject.transform.localPosition = Vector3.zero;
                    _PetArmourObject.transform.localScale = Vector3.one;
                    _PetArmourObject.transform.localRotation = Quaternion.identity;

                    Animation _PetArmourAnimation = _PetArmourObject.GetComponentInChildren<Animation>();
                    // A feline other than the tiger has its harness Animation scale reset to one.
                    if (_PetGenus == EPetGenus.FELINE && _PetSpecies != EPetSpecies.TIGER)
                    {
                        _PetArmourAnimation.transform.localScale = Vector3.one;
                    }

                    AnimationManager _AnimationManager = pet.GetComponent<AnimationManager>();

                    // The manager's array is rebuilt with the harness Animation, and the pet's own
                    // Animation if missing, so the manager drives both.
                    if (_AnimationManager != null)
                    {
                        List<Animation> _AnimList = new List<Animation>(_AnimationManager.m_Animations);
                        _AnimList.Add(_PetArmourAnimation);
                        if (!_AnimList.Contains(_PetAnimation))
                        {
                            _AnimList.Add(_PetAnimation);
                        }

                        _AnimationManager.m_Animations = _AnimList.ToArray();
                    }
                    else
                    {
                        //Play the pet animation normally.
                        try
                        {
                            // Without a manager the harness plays the pet's default clip at its
                            // current time; any failure is logged and the merge still runs.
                            AnimationState _AnimState = _PetAnimation[_PetAnimation.clip.name];
                            _PetArmourAnimation.Play(_AnimState.name);
                            _PetArmourAnimation[_AnimState.name].time = _AnimState.time;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Exception caught playing pet animation: [" + e + "].");
                        }
                    }
                }
            }

            // The merge takes the pet and, when present, the harness, with the silhouette flag and
            // the VertexLit shader.
            SkinnedMeshCombiner c = _PetAnimation.GetComponentInChildren<SkinnedMeshCombiner>();

            if (c != null && !Helper.InTutorialScene())
            {
                if (_PetArmourObject == null)
                {
                    c.combineRoots = new GameObject[] { pet };
                }
                else
                {
                    c.combineRoots = new GameObject[] { pet, _PetArmourObject };
                }

                c.CombineMeshes(doSilhouette, Shader.Find("VertexLit"));
            }
        }
    }
    /// <summary>
    /// Restores the saved pet-parent rotation one frame later, after the new pet has existed for a
    /// frame.
    /// </summary>
    private IEnumerator DelayedFixPetRotation()
    {
        yield return null;
        m_PetParent.localRotation = m_OriginalPetParentRot;
    }

    private void LoadEquipmentStats()
    {
        if (m_Combatant != null)
        {
            adv_Equipment[] _Equip = m_PlayerEquipment.m_EquippedItems;
        }
    }

    /// <summary>
    /// With no stored key, m_PlayerEquipment is left unchanged.
    /// </summary>
    private void LoadEquippedItems()
    {
        if (PlayerPrefs.HasKey(EQUIPPED))
        {
            m_PlayerEquipment = PlayerEquipmentData.GetFromJSON(PlayerPrefs.GetString(EQUIPPED));
        }
    }

    /// <summary>
    /// Overwrites the stored JSON with the current equipment, so m_PlayerEquipment must be set.
    /// </summary>
    private void SaveEquippedItems()
    {
        PlayerPrefs.SetString(EQUIPPED, m_PlayerEquipment.ToJSON());
    }
    #endregion

    #region Animation

    /// <summary>
    /// Reads the idle clip name from the parent's AnimationManager and falls back to "Idle" when
    /// there is none or the name is empty.
    /// </summary>
    public string GetIdleAnimName_Player()
    {
        AnimationManager _CurrentManager = gameObject.transform.parent.GetComponent<AnimationManager>();
        if (_CurrentManager != null && !string.IsNullOrEmpty(_CurrentManager.m_IdleAnimation))
        {
            return _CurrentManager.m_IdleAnimation;
        }
        return "Idle";
    }

    /// <summary>
    /// Empty means no pet or no pet AnimationManager; callers skip playing when either idle name is
    /// empty.
    /// </summary>
    public string GetIdleAnimName_Pet()
    {
        if (m_PetParent == null)
        {
            // NOTE: No pet
            return string.Empty;
        }

        AnimationManager _CurrentManager = m_PetParent.gameObject.GetComponentInChildren<AnimationManager>();
        if (_CurrentManager != null && !string.IsNullOrEmpty(_CurrentManager.m_IdleAnimation))
        {
            return _CurrentManager.m_IdleAnimation;
        }

        // NOTE: No animation manger, so don't change the animation.
        return string.Empty;
    }

	/// <summary>
	/// Runs the wait on CorePersistent so it survives Refresh deactivating this object.
	/// </summary>
	public void PlayAnim(string a_AnimName, string a_PetAnimName)
    {
        if (!m_HideBodyParts)
        {
		    CorePersistent.Instance.StartCoroutine(PlayAnimWhenReady(a_AnimName, a_PetAnimName));
        }
	}

	/// <summary>
	/// Waits until the build is ready or this object is destroyed, which Unity's null check
	/// reports. Then it records the names, plays the player clip on the override's Animation or on
	/// every Animation under this object, and on the pet plays the clip only where it exists, after
	/// stopping every pet Animation.
	/// </summary>
	private IEnumerator PlayAnimWhenReady(string a_AnimName, string a_PetAnimName)
	{
        GameObject thisGO = gameObject; // Copied so we can check destruction after yields.
        while(!m_IsReady && thisGO != null)
		{
			yield return null;
		}

        if(thisGO == null)
        {
            yield break;
        }

        m_IsAnimating = true;
        // m_AnimRef is fetched again because a refresh may have replaced the head or the override
        // since the call was made.
        if (m_CharModelOverride != null)
        {
            m_AnimRef = m_CharModelOverride.GetComponentInChildren<Animation>();
        }
        else
        {
            m_AnimRef = m_Skin.GetComponentInChildren<Animation>();
        }
        

		m_CurrAnim = a_AnimName;
		m_PetCurrAnim = a_PetAnimName;
        
        if (m_CharModelOverride != null)
        {
            m_AnimRef.Stop();
            m_AnimRef.Play(m_CurrAnim);
        }
        else
        {
            Animation[] _Anims = gameObject.GetComponentsInChildren<Animation>();

            foreach (Animation an in _Anims)
            {
                an.Stop();
                an.Play(m_CurrAnim);
            }
        }

		// Every pet Animation is stopped, but only those that have the clip are started again.
		Animation[] _PetAnims = m_PetParent.GetComponentsInChildren<Animation>();
		
        foreach (Animation an in _PetAnims)
        {
		    an.Stop();
            if (an[m_PetCurrAnim] != null)
            {
			    an.Play(m_PetCurrAnim);
            }
        }
	}
    #endregion

    #region Armor/Weapon Enchantments
    /// <summary>
    /// A level 40 weapon of UNIQUE rarity only has its existing particles recoloured. Otherwise,
    /// only when it has stat mods or a perk, the enchantment particle prefab is placed under the
    /// weapon root, turned to its first child and stretched along the head. Colour order: a dye
    /// chosen for the item tag, then the first stat mod's colour, then the perk colour.
    /// </summary>
    public static void AddEnchantmentParticleEffect(GameObject a_Parent, adv_Weapon a_Weapon, PlayerBaseCombatData a_PlayerCombat)
    {
        if (a_Weapon.m_Level == 40 && a_Weapon.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
        {
            ModifyEnchantmentOfWeapon(a_Parent, a_Weapon, a_PlayerCombat);
            return;
        }

        // get handle object to put the enchantment particle effect on.
        Transform _Handle = a_Parent.transform;

        // if weapon has enchantments or a perk, create glowing enchantment effect!
        if (a_Weapon.m_StatMods.Length > 0 || a_Weapon.m_Perk != DatabaseEquipment.UniquePerks.NONE)
        {
            // get texture/enchantment effect only works if their is a tip on the 3D weapon (which there always is)
            Transform _GlowingPoint = FindChildRecursiveByName("head_top", _Handle);
            // also the handle end to find the handle outside the parent
            Transform _HandleEnd = _Handle.GetChild(0);
            // load particle system
            string _PF = "3D-Assets/Weapons/particle-enchantmentTest";
            GameObject _PE = Instantiate((GameObject)bfsResources.Load(_PF, typeof(GameObject))) as GameObject;
            Transform _PEPos = _PE.transform;
            _PEPos.parent = _Handle;
            _PEPos.rotation = _HandleEnd.rotation;
            _PEPos.localPosition = Vector3.zero;
            // scale shape to make the ball move along the handle also
            if (_GlowingPoint != null)
            {
                // The effect is stretched along the head bone and centred on it. Example:
                // head_top's parent at (0,0,0) and head_top at (0,1,0) give distance 1, a Y scale
                // of 1 and a position of (0,0.5,0).
                float _Dist = Vector3.Distance(_GlowingPoint.parent.position, _GlowingPoint.position);
                _PEPos.localScale = new Vector3(1, _Dist, 1);
                _PEPos.position = _GlowingPoint.parent.position + (_GlowingPoint.position - _GlowingPoint.parent.position) * 0.5f;
            }
            else
            {
                _GlowingPoint = FindChildRecursiveByName("head_locator", _Handle);
                if (_GlowingPoint == null)
                {
                    _GlowingPoint = FindChildRecursiveByName("cap_locator", _Handle);
                }

                if (_GlowingPoint != null)
                {
                    float _Dist = Vector3.Distance(_Handle.position, _GlowingPoint.position);
                    _PEPos.localScale = new Vector3(1, _Dist, 1);
                    _PEPos.position = _Handle.position + (_GlowingPoint.position - _Handle.position) * 0.5f;
                }
            }

            if (a_Weapon.m_StatMods.Length > 0)
            {
                // set color if the item has an enchantment
				Color _C;
				
				// A dye chosen for this item tag overrides the enchantment colour.
				if(a_PlayerCombat.m_DyeChoices.ContainsKey(a_Weapon.m_ItemTag) == true)
				{
					_C = DyeShopScript.GetColour((DyeColours)a_PlayerCombat.m_DyeChoices[a_Weapon.m_ItemTag], true);
				}
				else
				{
                	_C = GetEnchantmentColour(a_Weapon.m_StatMods[0].m_StatID);
				}
				
                // Enumerating a Transform visits only its direct children, so only particle
                // systems one level under the effect are coloured.
                foreach (Transform p in _PEPos)
                {
                    ParticleSystem sys = p.GetComponent<ParticleSystem>();
                    if (sys != null)
                    {
                        sys.startColor = _C;
                    }
				}
            }
            else if (a_Weapon.m_Perk != DatabaseEquipment.UniquePerks.NONE)
            {
                // set color if the item has a perk
				Color _C;
				
				if(a_PlayerCombat.m_DyeChoices.ContainsKey(a_Weapon.m_ItemTag) == true)
				{
					_C = DyeShopScript.GetColour((DyeColours)a_PlayerCombat.m_DyeChoices[a_Weapon.m_ItemTag], true);
				}
				else
				{
                	_C = GetPerkColour(a_Weapon.m_Perk);
                }
				
                foreach (Transform p in _PEPos)
                {
                    ParticleSystem sys = p.GetComponent<ParticleSystem>();
                    if (sys != null)
                    {
                        sys.startColor = _C;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like the melee version but without stretching; a bow gets the bow prefab and every other
    /// weapon type the crossbow prefab.
    /// </summary>
    public static void AddRangedEnchantmentParticleEffect(GameObject a_Parent, adv_Weapon a_Weapon, PlayerBaseCombatData a_PlayerCombat)
    {
        if (a_Weapon.m_Level == 40 && a_Weapon.m_Rarity == adv_ItemStructs.Rarity.UNIQUE)
        {
            ModifyEnchantmentOfWeapon(a_Parent, a_Weapon, a_PlayerCombat);
            return;
        }

        // get handle object to put the enchantment particle effect in
        Transform _Handle = a_Parent.transform;

        // if weapon has enchantments or a perk, create glowing enchantment effect!
        if (a_Weapon.m_StatMods.Length > 0 || a_Weapon.m_Perk != DatabaseEquipment.UniquePerks.NONE)
        {
            Transform _HandleEnd = _Handle.GetChild(0);
            string _PF;
            // The effect is placed at the weapon root and turned to its first child, which must
            // exist.
            if (a_Weapon.m_WeaponType == WeaponClass.BOW)
            {
                _PF = "3D-Assets/Weapons/particle-enchantmentTestBows";
            }
            else
            {
                _PF = "3D-Assets/Weapons/particle-enchantmentTestCrossbows";
            }
            
            GameObject _PE = Instantiate((GameObject)bfsResources.Load(_PF, typeof(GameObject))) as GameObject;
            Transform _PEPos = _PE.transform;
            _PEPos.parent = _Handle;
            _PEPos.rotation = _HandleEnd.rotation;
            _PEPos.localPosition = Vector3.zero;

            if (a_Weapon.m_StatMods.Length > 0)
            {
                // set color if the item has an enchantment
				Color _C;
				if(a_PlayerCombat.m_DyeChoices.ContainsKey(a_Weapon.m_ItemTag) == true)
				{
					_C = DyeShopScript.GetColour((DyeColours)a_PlayerCombat.m_DyeChoices[a_Weapon.m_ItemTag], true);
				}
				else
				{
                	_C = GetEnchantmentColour(a_Weapon.m_StatMods[0].m_StatID);
				}
				
                foreach (Transform p in _PEPos)
                {
                    ParticleSystem sys = p.GetComponent<ParticleSystem>();
                    if (sys != null)
                    {
                        sys.startColor = _C;
                    }
                }
            }
            else if (a_Weapon.m_Perk != DatabaseEquipment.UniquePerks.NONE)
            {
                // set color if the item has a perk
				Color _C;
				if(a_PlayerCombat.m_DyeChoices.ContainsKey(a_Weapon.m_ItemTag) == true)
				{
					_C = DyeShopScript.GetColour((DyeColours)a_PlayerCombat.m_DyeChoices[a_Weapon.m_ItemTag], true);
				}
				else
				{
                	_C = GetPerkColour(a_Weapon.m_Perk);
				}
				
                foreach (Transform p in _PEPos)
                {
                    ParticleSystem sys = p.GetComponent<ParticleSystem>();
                    if (sys != null)
                    {
                        sys.startColor = _C;
                    }
                }
            }
        }
    } 

    /// <summary>
    /// Recolours every particle system under the weapon instead of adding a new effect. Colour
    /// order: dye, then the first stat mod, then the perk, where a perk of NONE gives white through
    /// GetPerkColour's default.
    /// </summary>
    public static void ModifyEnchantmentOfWeapon(GameObject a_Parent, adv_Weapon a_Weapon, PlayerBaseCombatData a_PlayerCombat)
    {
        ParticleSystem[] _ChildParticleSystems = a_Parent.GetComponentsInChildren<ParticleSystem>();
        if (_ChildParticleSystems != null)
        {
            Color _C;

            if (a_PlayerCombat.m_DyeChoices.ContainsKey(a_Weapon.m_ItemTag))
            {
                _C = DyeShopScript.GetColour((DyeColours)a_PlayerCombat.m_DyeChoices[a_Weapon.m_ItemTag], true);
            }
            else if (a_Weapon.m_StatMods.Length > 0)
            {
                _C = GetEnchantmentColour(a_Weapon.m_StatMods[0].m_StatID);
            }
            else
            {
                _C = GetPerkColour(a_Weapon.m_Perk);
            }

            foreach (ParticleSystem particleSystem in _ChildParticleSystems)
            {
                if(particleSystem != null)
                {
                    particleSystem.startColor = _C;
                }
            }
        }
    }
	
	/// <summary>
	/// Recolours the armour in dye shop slots 0 to 5; the guard checks only that the array is not
	/// empty, and each slot is used when non-null.
	/// </summary>
	public void UpdateArmorColors()
	{
        if (m_DyeShopScript != null && m_DyeShopScript.m_DyeShopSlots.Length > 0)
        {
            if (m_DyeShopScript.m_DyeShopSlots[0] != null)
            {
                UpdateEquipmentEffects(m_DyeShopScript.m_DyeShopSlots[0].m_Equipment);
            }

            if (m_DyeShopScript.m_DyeShopSlots[1] != null)
            {
                UpdateEquipmentEffects(m_DyeShopScript.m_DyeShopSlots[1].m_Equipment);
            }

            if (m_DyeShopScript.m_DyeShopSlots[2] != null)
            {
                UpdateEquipmentEffects(m_DyeShopScript.m_DyeShopSlots[2].m_Equipment);
            }

            if (m_DyeShopScript.m_DyeShopSlots[3] != null)
            {
                UpdateEquipmentEffects(m_DyeShopScript.m_DyeShopSlots[3].m_Equipment);
            }

            if (m_DyeShopScript.m_DyeShopSlots[4] != null)
            {
                UpdateEquipmentEffects(m_DyeShopScript.m_DyeShopSlots[4].m_Equipment);
            }

            if (m_DyeShopScript.m_DyeShopSlots[5] != null)
            {
                UpdateEquipmentEffects(m_DyeShopScript.m_DyeShopSlots[5].m_Equipment);
            }
        }
	}

    /// <summary>
    /// Only armour is handled: the slot picks which instance from the current build is recoloured,
    /// and a slot with no loaded instance, a weapon or any other slot does nothing.
    /// </summary>
    public void UpdateEquipmentEffects(adv_Equipment a_Equip)
    {
        if (a_Equip == null)
        {
            return;
        }

        if(m_PlayerCombat == null)
        {
            return;
        }

        adv_Armour _Armour = a_Equip as adv_Armour;
        if (_Armour != null)
        {
            switch (_Armour.m_Slot)
            {
                case EquipmentSlot.CHEST:

                    if (m_ChestArmour != null)
                    {
                        UpdateArmourEffects(m_ChestArmour, _Armour, m_PlayerCombat);
                    }
                break;

                case EquipmentSlot.HANDS:

                    if (m_GlovesArmour != null)
                    {
                        UpdateArmourEffects(m_GlovesArmour, _Armour, m_PlayerCombat);
                    }
                break;

                case EquipmentSlot.LEGS:

                    if (m_LegsArmour != null)
                    {
                        UpdateArmourEffects(m_LegsArmour, _Armour, m_PlayerCombat);
                    }
                break;

                case EquipmentSlot.FEET:

                    if (m_FeetArmor != null)
                    {
                        UpdateArmourEffects(m_FeetArmor, _Armour, m_PlayerCombat);
                    }
                break;

                default:
                break;
            }
        }
    }

    /// <summary>
    /// All three arguments are checked first and a single error naming each null one is logged. The
    /// dye is the one chosen for this item tag, else the colour of its first stat mod mapped back
    /// to a dye, else COUNT; it is applied through the EquipmentTextureGroup on the object or its
    /// children. Without that component nothing changes and nothing is logged.
    /// </summary>
    public static void UpdateArmourEffects(GameObject a_ArmourGO, adv_Armour a_Armour, PlayerBaseCombatData a_PlayerCombat)
    {
        // validate, get texture
        string _ErrorStr = string.Empty;
        if (a_ArmourGO == null)
        {
            _ErrorStr += "a_ArmourGO = null! | ";
        }
        if (a_Armour == null)
        {
            _ErrorStr += "a_Armour = null! | ";
        }
        if (a_PlayerCombat == null)
        {
            _ErrorStr += "a_PlayerCombat = null! | ";
        }

        if (!string.IsNullOrEmpty(_ErrorStr))
        {
            string _ObjectStr = "Null object a_ArmourGO";
            if (a_ArmourGO != null)
            {
                _ObjectStr = "a_ArmourGO object: " + a_ArmourGO.transform.name;
            }
            _ErrorStr = "[" + _ObjectStr + "] PaperDollMaker.AddArmourEnchantmentEffect() : " + _ErrorStr;
            Debug.LogError(_ErrorStr);
            return;
        }

		
		// COUNT is what SetColor receives when there is neither a dye choice nor a stat mod.
		DyeColours _DyeChosen = DyeColours.COUNT;
		if(a_PlayerCombat.m_DyeChoices.ContainsKey(a_Armour.m_ItemTag) == true)
		{
            _DyeChosen = a_PlayerCombat.QueryDyeSetting(a_Armour.m_ItemTag);
		}
		else if(a_Armour.m_StatMods.Length > 0)
		{
            _DyeChosen = DyeShopScript.GetDyeColourEnum(PaperDollMaker.GetEnchantmentColour(a_Armour.m_StatMods[0].m_StatID));
		}

        // The object itself is checked before its children.
        EquipmentTextureGroup _EquipmentTextureGroup = a_ArmourGO.gameObject.GetComponent<EquipmentTextureGroup>();

        if (_EquipmentTextureGroup == null)
        {
            //try getting it in the children
            _EquipmentTextureGroup = a_ArmourGO.gameObject.GetComponentInChildren<EquipmentTextureGroup>();
        }

        if (_EquipmentTextureGroup == null)
        {
            return;
        }

        _EquipmentTextureGroup.SetColor(_DyeChosen);
    }
    #endregion

    #region Colour utilities
    /// <summary>
    /// Maps an enchantment stat ID to a colour; unknown IDs give white. isWeapon only changes the
    /// ranged-damage shade, and every call in this file leaves it false.
    /// </summary>
    public static Color GetEnchantmentColour(string statID, bool isWeapon = false)
    {
        Color _C = Color.white;

        switch (statID)
        {
            case "ENCHANT_Health": _C = Color.green; break;
            case "ENCHANT_MeleeDamage": _C = Color.red; break;
            // Ranged damage is orange: (1, 0.3, 0) for weapons and (1, 0.5, 0) otherwise.
            case "ENCHANT_RangedDamage": _C = isWeapon ? new Color(1, 0.30f, 0) : new Color(1, 0.5f, 0); break;
            case "ENCHANT_MeleeSpeed": _C = Color.yellow; break;
            case "ENCHANT_RangedSpeed": _C = Color.blue; break;
            case "ENCHANT_Critical": _C = new Color(1, 0.0f, 0.45f); break;
            case "ENCHANT_MoveSpeed": _C = new Color(1, 0, 1); break;
            case "ENCHANT_Armour": _C = Color.cyan; break;
            default: break;
        }

        return _C;
    }

    /// <summary>
    /// Perks are coloured by family: ranged perks teal, melee perks violet, armour perks orange,
    /// and anything else white.
    /// </summary>
    public static Color GetPerkColour(DatabaseEquipment.UniquePerks perk)
    {
        switch (perk)
        {
            case DatabaseEquipment.UniquePerks.RANGED_TripleArrows:
            case DatabaseEquipment.UniquePerks.RANGED_SeekerArrow:
            case DatabaseEquipment.UniquePerks.RANGED_SpiritArrows:
                return new Color(0, 1, 0.6f);
            
            case DatabaseEquipment.UniquePerks.MELEE_WeakenTargetForAllies:
            case DatabaseEquipment.UniquePerks.MELEE_RegenHPOnPetAttacks:
            case DatabaseEquipment.UniquePerks.MELEE_ExplodeEnemiesOnKill:
            case DatabaseEquipment.UniquePerks.MELEE_MoreEnemiesMoreDamage:
            case DatabaseEquipment.UniquePerks.MELEE_LowHealthMoreDamage:
            case DatabaseEquipment.UniquePerks.MELEE_SameTargetDamageAccumulator:
                return new Color(0.2f, 0, 1);
            case DatabaseEquipment.UniquePerks.ARMOUR_ReflectProjectiles:
            case DatabaseEquipment.UniquePerks.ARMOUR_DamageAttackers:
            case DatabaseEquipment.UniquePerks.ARMOUR_BurningFootprints:
            case DatabaseEquipment.UniquePerks.ARMOUR_SlowAttackers:
            case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusXP:
            case DatabaseEquipment.UniquePerks.ARMOUR_AllyBonusHP:
                return new Color(1, 0.3f, 0);
            default:
                return Color.white;
        }
    }
    #endregion

    /// <summary>
    /// Depth-first search in child index order for the first descendant whose name starts with
    /// a_TargetName; each child is tested, then searched, before its next sibling. a_Parent itself
    /// is not tested, and null is returned when nothing matches.
    /// </summary>
    public static Transform FindChildRecursiveByName(string a_TargetName, Transform a_Parent)
    {
        Transform _Target = null;
        for (int i = 0; i < a_Parent.childCount; ++i)
        {
            Transform _Child = a_Parent.GetChild(i);

            // This is a prefix match, so "head_top" also matches a child named "head_top_01".
            if (_Child.name.StartsWith(a_TargetName))
            {
                _Target = _Child;
                break;
            }

            _Target = FindChildRecursiveByName(a_TargetName, _Child);
            if (_Target != null)
            {
                break;
            }
        }
        return _Target;
    }
}
