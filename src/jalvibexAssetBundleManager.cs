/*
 * Loads asset bundles on request and reports each request's completion through a callback. The
 * public entry points pick bundle descriptors by packaging flag, tag, id, name or scene from the
 * combined list of additional and built-in bundles. They then hand that list to LoadAssetBundles,
 * which adds manifest dependencies, registers a completion record and starts one coroutine per
 * bundle that is not already loading. Packaged bundles are read from Resources as bytes. Other
 * bundles are fetched over WWW once both manifests have loaded, throttled by an active-call limit
 * and a priority list, with one retry before an error popup. Local loads and successful downloads
 * end in AssetBundleLoaded, which rechecks every pending record. Counters of waiting, active and
 * finished calls feed the loading-screen progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton MonoBehaviour. Awake keeps the first instance alive across scene loads, and m_Instance
/// exposes it to static callers such as GetDownloadProgress.
/// </summary>
public class jalvibexAssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// Cap on m_ActiveWWWCalls. The wait loop in LoadAssetBundle holds a download while the count
    /// is 100 or more. Manifest downloads are also in that list, so they use up slots too.
    /// </summary>
    private const int MAX_SIMULTANEOUS_DOWNLOADS = 100;
    public const string ASSET_BUNDLE_EXTENSION = "";
    /// <summary>
    /// Set only by the first instance to run Awake.
    /// </summary>
    public static jalvibexAssetBundleManager m_Instance = null;
	
		/// <summary>
		/// While true, LoadAssetBundles calls back with success at once and loads nothing. Awake
		/// clears it when the FULL_BUILD define is listed.
		/// </summary>
		public bool m_SkipLoadingInEditor = true;
		public int m_WWWCallsWaiting;
		/// <summary>
		/// A later duplicate destroys its own GameObject, so m_Instance always points at the first
		/// surviving manager.
		/// </summary>
		private void Awake()
    {
        if (m_Instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            m_Instance = this;

					// Cache the skippin bool.
					if (jalvibexBuildHelper.HasDefine("FULL_BUILD"))
					{
						m_SkipLoadingInEditor = false;
					}

        }
        else
        {
            Debug.Log("Asset bundle manager [" + m_Instance + "] exists, destroying second case of [" + this + "].");
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Pending requests. LoadAssetBundles adds one record for each request that needs loading.
    /// CheckForAssetBundleCallbackCompletion removes each record once all of its bundles report
    /// downloaded.
    /// </summary>
    public List<AssetBundleLoadingCallback> m_AssetBundleLoadingCallbacks = new List<AssetBundleLoadingCallback>();
    /// <summary>
    /// Pairs the bundles one request waits on with the callback to fire when they are all done.
    /// </summary>
    public class AssetBundleLoadingCallback
    {
        public List<jalvibexAssetBundle> m_AssetBundlesRequired;
        public Action<bool> m_Callback;

        /// <summary>
        /// True when every listed bundle reports IsDownloaded. An empty list counts as complete.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                foreach (jalvibexAssetBundle _Bundle in m_AssetBundlesRequired)
                {
                    if (!_Bundle.IsDownloaded)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Keeps the caller's list by reference, so later changes to that list affect IsComplete.
        /// </summary>
        public AssetBundleLoadingCallback(List<jalvibexAssetBundle> assetBundlesRequired, Action<bool> callback)
        {
            m_AssetBundlesRequired = assetBundlesRequired;
            m_Callback = callback;
        }
    }

    /// <summary>
    /// WWW requests in flight, for both manifests and bundles. Each coroutine adds its request
    /// before yielding and removes it when it returns.
    /// </summary>
    public List<WWW> m_ActiveWWWCalls = new List<WWW>();
    /// <summary>
    /// Reset to zero by every LoadAssetBundles call that starts work. Incremented after each bundle
    /// WWW returns, whether it succeeded or failed. It is used only for progress.
    /// </summary>
    public int m_WWWCallsFinished;

    /// <summary>
    /// One-shot list of extra bundle names for the next scene query.
    /// GetAllAssetBundlesRequiredForScene reads it and then sets it to null.
    /// </summary>
    private List<string> m_RequiredAdditionalAssetBundlesForNextScene;

    /// <summary>
    /// Builds a new list on each access: the additional bundles first, then the built-in table.
    /// Lookups that stop at the first match therefore prefer an additional bundle that has the same
    /// name or id.
    /// </summary>
    private List<jalvibexAssetBundle> AllAssetBundles
    {
        get
        {
            List<jalvibexAssetBundle> _Bundles = new List<jalvibexAssetBundle>();

            _Bundles.AddRange(m_AdditionalAssetBundles);
            _Bundles.AddRange(jalvibexAssetBundleInfo.ASSET_BUNDLES);

            return _Bundles;
        }
    }
			public string m_LocalAssetBundleLocation = "/AssetBundles/WebMainBuild/";
			/// <summary>
			/// Names of bundles being retried after a failure. While this list is non-empty, remote
			/// loads for bundles not in it wait in the throttle loop, so retries go first.
			/// </summary>
			public List<string> m_AssetBundleLoadPriorityList = new List<string>();

						/// <summary> Get the asset bundle manifest that contains the specified asset bundle, if any. </summary>
						private UnityEngine.AssetBundleManifest GetAppropriateAssetBundleManifest(string a_AssetBundleName)
						{
								// Make sure it's lowercase, since otherwise the hash system won't find it.
								a_AssetBundleName = a_AssetBundleName.ToLower();

								// If we're only loading the DB tool, then check if we have the DB tool only here.
								if(m_DatabaseToolAssetBundleManifest != null)
								{
										// Loop through all items.
										string[] _DatabaseToolBundles = m_DatabaseToolAssetBundleManifest.GetAllAssetBundles();
										// The database tool manifest is checked first, so a name
										// listed in both manifests resolves to it. The match is
										// exact against the lowercased name.
										for(int _ABCur = 0; _ABCur < _DatabaseToolBundles.Length; _ABCur++)
												if(_DatabaseToolBundles[_ABCur] == a_AssetBundleName)
														return m_DatabaseToolAssetBundleManifest;
								}
                
								// A manifest is skipped while it is null, which is the case until
								// LoadAssetBundleManifest has loaded it.
								if(m_BuildToolAssetBundleManifest != null)
								{
										// Loop through all items.
										string[] _BuildToolBundles = m_BuildToolAssetBundleManifest.GetAllAssetBundles();
										for(int _ABCur = 0; _ABCur < _BuildToolBundles.Length; _ABCur++)
												if(_BuildToolBundles[_ABCur] == a_AssetBundleName)
														return m_BuildToolAssetBundleManifest;
								}

								// Null when neither manifest is loaded or neither lists the name.
								return null;
						}

						/// <summary> Does the asset bundle exist or has it been built? </summary>
						private bool HasAssetBundleHash(string a_AssetBundleName)
						{
								// Make sure it's lowercase, since otherwise the hash system won't find it.
								a_AssetBundleName = a_AssetBundleName.ToLower();

								// Get the hash, and if we have it, return whether it exists or not.
								AssetBundleManifest _ABMan = GetAppropriateAssetBundleManifest(a_AssetBundleName);

								// True only when a loaded manifest lists the name. The hash value
								// itself is not inspected.
								if(_ABMan != null)
										return true;

								return false;
						}

						/// <summary> Get the asset bundle hash for the specified asset bundle name. </summary>
						private Hash128 GetAssetBundleHash(string a_AssetBundleName)
						{
								// Make sure it's lowercase, since otherwise the hash system won't find it.
								a_AssetBundleName = a_AssetBundleName.ToLower();

								// Get the appropriate asset bundle manifest, if it exists.
								AssetBundleManifest _ABMan = GetAppropriateAssetBundleManifest(a_AssetBundleName);
								if(_ABMan != null)
										return _ABMan.GetAssetBundleHash(a_AssetBundleName);

								// A default Hash128 is returned when no manifest lists the bundle.
								return new Hash128();
						}

						/// <summary> Get the asset bundle dependencies for the specified asset bundle name. </summary>
						private string[] GetAssetBundleDependencies(string a_AssetBundleName)
						{
								// Make sure it's lowercase, since otherwise the hash system won't find it.
								a_AssetBundleName = a_AssetBundleName.ToLower();

								// Get the appropriate asset bundle manifest, if it exists.
								AssetBundleManifest _ABMan = GetAppropriateAssetBundleManifest(a_AssetBundleName);
								// GetAllDependencies returns the transitive dependency names,
								// which manifests keep in lowercase.
								if(_ABMan != null)
										return _ABMan.GetAllDependencies(a_AssetBundleName);

								// Null here means LoadAssetBundles adds no dependencies for this
								// bundle.
								return null;
						}

    public void LoadAndroidAssets(Action<bool> successCallback)
    {
        Debug.Log("Starting to load android assets...");
        // Goes through the coroutine below, which reports its result through the same callback.
        StartLoadingAssetBundle(successCallback);
    }

    public void StartLoadingAssetBundle(Action<bool> a_LoadingComplete)
    {
        StartCoroutine(StartLoadingAssetBundleFromGooglePlay(a_LoadingComplete));
    }

    /// <summary>
    /// This build only logs a warning and calls back with false, then ends.
    /// </summary>
    public IEnumerator StartLoadingAssetBundleFromGooglePlay(Action<bool> a_LoadingComplete)
    {
        Debug.LogWarning("Cannot load asset bundles from google play on non-android device!");
        a_LoadingComplete(false);
        yield break;
    }

    IEnumerator LoadAssetBundlesFromAndroidObb(string mainPath, string patchPath, Action<bool> completeCallback)
    {
        string _LocalFileStarting = "jar:file://";
        string _MainExpansionFile = _LocalFileStarting + mainPath + "!/";
        string _PatchExpansionFile = _LocalFileStarting + patchPath + "!/";

        Debug.Log("Main expansion file = [" + _MainExpansionFile + "]. Patch = [" + _PatchExpansionFile + "].");

	List<jalvibexAssetBundle> _AssetBundles = AllAssetBundles;
	
	for (int _ABCur = 0; _ABCur < _AssetBundles.Count; _ABCur++)
	{
            jalvibexAssetBundle _Bundle = _AssetBundles[_ABCur];

            string _FullBundlePath = string.Empty;

            if (_Bundle.m_BundleIsInAndroidMain)
            {
                _FullBundlePath = _MainExpansionFile + _Bundle.m_BundleName + ".unity3d";
            }
            else if (_Bundle.m_BundleIsInAndroidPatch)
            {
                _FullBundlePath = _PatchExpansionFile + _Bundle.m_BundleName + ".unity3d";
            }
            else
            {
                _FullBundlePath = _Bundle.m_BundlePath + _Bundle.m_BundleName + ASSET_BUNDLE_EXTENSION;
            }

            Debug.Log("Going to load asset bundle [" + _Bundle.m_BundleName + "] from [" + _FullBundlePath + "]!");
            // Each request finishes before the next one starts, so this path does not use the
            // throttle or progress counters.
            WWW _WWW = WWW.LoadFromCacheOrDownload(_FullBundlePath, 1660);
            yield return _WWW;

            // An error counts only when the text is non-blank, so an empty or whitespace error
            // string is treated as success.
            if (_WWW.error != null && _WWW.error.Trim().Length > 0)
            {
                Debug.LogError("Asset bundle [" + _Bundle.m_BundleName + "] had an error from www. Error is [" + _WWW.error + "].");
            }
            else
            {
                AssetBundle _AssetBundle = _WWW.assetBundle;

                // Resource bundles are registered even when _AssetBundle is null.
                if (_Bundle.m_BundleIsResources)
                {
                    bfsResources.AddResourceAssetBundle(_AssetBundle, _Bundle);
                }

                if (_AssetBundle != null)
                {
                    Debug.Log("SUCCESS! Loading asset bundle [" + _Bundle.m_BundleName + "] from [" + _FullBundlePath + "]! SavedBundle = [" + _AssetBundle + "].");
                }
                else
                {
                    Debug.Log("FAILURE! Asset bundle [" + _Bundle.m_BundleName + "] does NOT have an asset bundle!");
                }
            }
        }

        Debug.Log("%%%%%%%% Finished downloading all asset bundles and loading them in! Waiting one second then continuing with game load...");
        yield return new WaitForSeconds(1);
        Debug.Log("$$$$$$$ Now loading the game...");

        completeCallback(true);
    }
	
	/// <summary>
	/// Extra descriptors that AllAssetBundles merges ahead of the built-in table. They are hidden
	/// from the inspector.
	/// </summary>
	[HideInInspector]public List<jalvibexAssetBundle> m_AdditionalAssetBundles = new List<jalvibexAssetBundle>();
	
    // Loads all the assets currently stored locally in the game.
    public bool LoadAllLocalAssetBundles(Action<bool> completeCallback)
    {
        List<jalvibexAssetBundle> _BundlesToLoad = new List<jalvibexAssetBundle>();

        List<jalvibexAssetBundle> _AllBundles = AllAssetBundles;

        foreach (jalvibexAssetBundle _Bundle in _AllBundles)
        {
            // Only descriptors marked as packaged are selected. LoadAssetBundles then routes them
            // to LoadLocalAssetBundle.
            if (_Bundle.m_BundleIsIncludedInPackage)
            {
                _BundlesToLoad.Add(_Bundle);
            }
        }

        return LoadAssetBundles(_BundlesToLoad, completeCallback);
    }

    // Loads all the asset bundles whose names match the given tags.
    public bool LoadAssetBundlesForTags(string[] assetBundleTags, Action<bool> completeCallback)
    {
        List<jalvibexAssetBundle> _BundlesToLoad = new List<jalvibexAssetBundle>();

        List<jalvibexAssetBundle> _AllBundles = AllAssetBundles;

        foreach (jalvibexAssetBundle _Bundle in _AllBundles)
        {
            bool _NeededForTags = false;

            foreach (string _Tag in assetBundleTags)
            {
                // Exact, case-sensitive name match. The loop keeps running after a hit, but the
                // result does not change.
                if (_Bundle.m_BundleName == _Tag)
                {
                    _NeededForTags = true;
                }
            }

            if (_NeededForTags)
            {
                _BundlesToLoad.Add(_Bundle);
            }
        }

        return LoadAssetBundles(_BundlesToLoad, completeCallback);
    }
	
	public void SetAdditionalBundlesRequiredForNextSceneLoad(List<string> a_RequiredAssetBundles)
	{
		// Overwrites any earlier list. It only affects the next call to
		// GetAllAssetBundlesRequiredForScene.
		m_RequiredAdditionalAssetBundlesForNextScene = a_RequiredAssetBundles;
	}
	
	/// <summary>
	/// A bundle is included when any rule matches, checked in this order: the descriptor's own
	/// scene test, the one-shot extra names, hard-coded names for three scenes, then
	/// 001_PRE_MAIN_MENU for every scene. For example, "scTutorial" adds the five listed sound,
	/// skill and enemy bundles to whatever the scene already needs.
	/// </summary>
	public List<jalvibexAssetBundle> GetAllAssetBundlesRequiredForScene(string a_SceneName)
	{
		List<jalvibexAssetBundle> _AssetBundlesToLoad = new List<jalvibexAssetBundle>();

		List < jalvibexAssetBundle > _AllBundles = AllAssetBundles;
		
		foreach (jalvibexAssetBundle _Bundle in _AllBundles)
		{
			bool _DownloadThisBundle = false;
			
			if (_Bundle.IsNeededForScene(a_SceneName)) 
			{
				_DownloadThisBundle = true;
			}
			
			if (!_DownloadThisBundle && m_RequiredAdditionalAssetBundlesForNextScene != null
				&& m_RequiredAdditionalAssetBundlesForNextScene.Contains(_Bundle.m_BundleName))
			{
				_DownloadThisBundle = true;
			}

            // Character Selection manual addition.
            if (!_DownloadThisBundle)
            {
                if (a_SceneName == "scCharacterSelection")
                {
                    if (_Bundle.m_BundleName == "BASE_ITEMS" ||
                        _Bundle.m_BundleName == "BASE_ARMOUR" ||
                        _Bundle.m_BundleName == "BASE_WEAPONS" ||
						_Bundle.m_BundleName == "BASE_MODULAR_WEAPONS")
                    {
                        _DownloadThisBundle = true;
                    }
                }

                if (a_SceneName == "scTutorial")
                {
                    if(_Bundle.m_BundleName == "BASE_SOUNDS" ||
                        _Bundle.m_BundleName == "BASE_PLAYER_SOUNDS"||
                        _Bundle.m_BundleName == "BASE_SKILLS" ||
                        _Bundle.m_BundleName == "BASE_EURA_ENEMIES" ||
                        _Bundle.m_BundleName == "BASE_SHARED_SOUNDS_SNAKE")
                    {
                        _DownloadThisBundle = true;
                    }
                }

                if (a_SceneName == "scGreenCloak_Courtyard")
                {
                    if (_Bundle.m_BundleName == "BASE_SOUNDS" ||
                        _Bundle.m_BundleName == "BASE_PLAYER_SOUNDS")
                    {
                        _DownloadThisBundle = true;
                    }
                }

            }

            if (!_DownloadThisBundle)
            {
                if(_Bundle.m_BundleName == "001_PRE_MAIN_MENU")
                {
                    _DownloadThisBundle = true;
                }
            }
			
			if (_DownloadThisBundle)
			{
				_AssetBundlesToLoad.Add(_Bundle);
			}
		}
		
		// Cleared on every call, even when nothing matched, so the extra names apply to one scene
		// load only.
		m_RequiredAdditionalAssetBundlesForNextScene = null;

		return _AssetBundlesToLoad;
	}

	/// <summary>
	/// Adds to running totals by reference, so several sources can add their share.
	/// LoadAssetBundles attaches it to LoadingScreen.LoadingProgress.
	/// </summary>
	public void AssetBundleLoadingProgress(ref float progressComplete, ref float totalAmount)
	{
		progressComplete += GetCurrentAssetBundleProgress();
		totalAmount += GetTotalAssetBundlesToLoad();
	}
	
	public bool LoadAssetBundlesForScene(string sceneName, Action<bool> completeCallback)
	{
		List<jalvibexAssetBundle> _BundlesToLoad = GetAllAssetBundlesRequiredForScene(sceneName);
		
		Debug.Log("Now going to load all asset bundles for the scene [" + sceneName + "]. Total bundles required = [" + _BundlesToLoad.Count + "].");

        // The dependency step in LoadAssetBundles may add more bundles than the count logged here.
        return LoadAssetBundles(_BundlesToLoad, completeCallback);
	}
	
	public bool LoadAssetBundle(int bundleId, Action<bool> completeCallback)
	{
		int[] _BundleIds = new int[1] { bundleId };
		return (LoadAssetBundles(_BundleIds, completeCallback));
	}
	
	/// <summary>
	/// Each id takes the first bundle with a matching m_BundleID. Ids with no match are dropped
	/// without notice, and repeated ids add the same bundle twice. AllAssetBundles is rebuilt once
	/// per id.
	/// </summary>
	public bool LoadAssetBundles(int[] bundleIds, Action<bool> completeCallback)
	{
		List<jalvibexAssetBundle> _BundlesToLoad = new List<jalvibexAssetBundle>();
		for (int _TempIDCur = 0; _TempIDCur < bundleIds.Length; _TempIDCur++)
		{
			List<jalvibexAssetBundle> _AllBundles = AllAssetBundles;
			for (int _AssetBundleCur = 0; _AssetBundleCur < _AllBundles.Count; _AssetBundleCur++)
			{
				if (_AllBundles[_AssetBundleCur].m_BundleID == bundleIds[_TempIDCur])
				{
					_BundlesToLoad.Add(_AllBundles[_AssetBundleCur]);
					break;
				}
			}
		}

		// The lookup fails only when no id matched. The callback then gets false and the method
		// returns true, which across these loaders means the callback has already run.
		if (_BundlesToLoad.Count == 0)
		{
			string _TempPathString = string.Empty;
			for (int _TempIDCur = 0; _TempIDCur < bundleIds.Length; _TempIDCur++)
			{
				_TempPathString += bundleIds[_TempIDCur];
				if (_TempIDCur < bundleIds.Length - 1)
				{
					_TempPathString += ", ";
				}
			}
			
			Debug.Log("Could not find any jalvibexAssetBundles that match the supplied bundles ids [" + _TempPathString + "]! Returning...");
			completeCallback(false);
			return true;
		}

		return LoadAssetBundles(_BundlesToLoad, completeCallback);
	}

	public bool LoadAssetBundle(string bundleName, Action<bool> completeCallback)
	{
		string[] _BundleNames = new string[1] { bundleName };
		return (LoadAssetBundles(_BundleNames, completeCallback));
	}
	
	/// <summary>
	/// Same lookup as the id version, keyed on exact, case-sensitive bundle name.
	/// </summary>
	public bool LoadAssetBundles(string[] bundleNames, Action<bool> completeCallback)
	{
		List<jalvibexAssetBundle> _BundlesToLoad = new List<jalvibexAssetBundle>();
		List<jalvibexAssetBundle> _AllBundles = AllAssetBundles;
		
		for (int _BundleCur = 0; _BundleCur < bundleNames.Length; _BundleCur++)
		{
			for (int _AssetBundleCur = 0; _AssetBundleCur < _AllBundles.Count; _AssetBundleCur++)
			{
				if (_AllBundles[_AssetBundleCur].m_BundleName == bundleNames[_BundleCur])
				{
					_BundlesToLoad.Add(_AllBundles[_AssetBundleCur]);
					break;
				}
			}
		}

		if (_BundlesToLoad.Count == 0)
		{
			string _TempPathString = string.Empty;
			for (int _TempCur = 0; _TempCur < bundleNames.Length; _TempCur++)
			{
				_TempPathString += bundleNames[_TempCur];
				if (_TempCur < bundleNames.Length - 1)
				{
					_TempPathString += ", ";
				}
			}
			
			Debug.Log("Could not find any jalvibexAssetBundles that match the supplied bundleNames [" + _TempPathString + "]! Returning...");
			completeCallback(false);
			return true;
		}
		
		return LoadAssetBundles(_BundlesToLoad, completeCallback);
	}
	
    public void AssetBundleLoadingComplete(bool success)
    {
    }

    /// <summary>
    /// Returns true when completeCallback was invoked before returning, and false when loading was
    /// started and the callback will fire later. It appends dependencies to the caller's list in
    /// place, so that list becomes the one the completion record waits on.
    /// </summary>
    public bool LoadAssetBundles(List<jalvibexAssetBundle> assetBundles, Action<bool> completeCallback)
    {
			// If we're skipping loading in the editor, then don't bother loading these bad boys.
			if(m_SkipLoadingInEditor)
			{
				completeCallback(true);
				return true;
			}
    
        // Get any dependencies.
        List<string> _AdditionalAssetBundlesToDownload = new List<string>();
        for (int _BundleCur = 0; _BundleCur < assetBundles.Count; _BundleCur++)
        {
            // Dependencies resolve only through a loaded manifest. Manifests load inside the first
            // remote LoadAssetBundle, so before that no dependencies are found.
            string[] _BundleDependencies = GetAssetBundleDependencies(assetBundles[_BundleCur].m_BundleName);
            if (_BundleDependencies != null)
            {
                for (int _DependencyCur = 0; _DependencyCur < _BundleDependencies.Length; _DependencyCur++)
                {
                    if (!_AdditionalAssetBundlesToDownload.Contains(_BundleDependencies[_DependencyCur]))
                    {
                        _AdditionalAssetBundlesToDownload.Add(_BundleDependencies[_DependencyCur]);
                    }
                }
            }
        }

        List<jalvibexAssetBundle> _AllBundles = AllAssetBundles;
        for (int _AdditionalBundleCur = 0; _AdditionalBundleCur < _AdditionalAssetBundlesToDownload.Count; _AdditionalBundleCur++)
        {
            for (int _AssetBundleCur = 0; _AssetBundleCur < _AllBundles.Count; _AssetBundleCur++)
            {
                // The descriptor name is lowercased because manifest names are lowercase. A
                // dependency that is already in the list is not added a second time.
                if (_AllBundles[_AssetBundleCur].m_BundleName.ToLower() == _AdditionalAssetBundlesToDownload[_AdditionalBundleCur])
                {
                    if (!assetBundles.Contains(_AllBundles[_AssetBundleCur]))
                    {
                        assetBundles.Add(_AllBundles[_AssetBundleCur]);
                    }
                    
                    break;
                }
            }
        }
        
        // If every requested bundle is already downloaded, the callback fires at once and no
        // record is created.
        bool _AlreadyDownloadedThisAssetBundles = true;
        foreach (jalvibexAssetBundle _ABundle in assetBundles)
        {
            if (!_ABundle.IsDownloaded)
            {
                _AlreadyDownloadedThisAssetBundles = false;
                break;
            }
        }
        
        if (_AlreadyDownloadedThisAssetBundles)
        {
            completeCallback(true);
            return true;
        }
        
        // Adds this manager's load progress to the loading screen's totals.
        LoadingScreen.LoadingProgress += AssetBundleLoadingProgress;
        
        // Resets the finished count so progress reflects this batch.
        m_WWWCallsFinished = 0;
        // The record is registered before any load starts. A local load that fails at once calls
        // AssetBundleLoaded from inside StartCoroutine, and the record must already be there to be
        // checked.
        m_AssetBundleLoadingCallbacks.Add(new AssetBundleLoadingCallback(assetBundles, completeCallback));
        foreach (jalvibexAssetBundle _Bundle in assetBundles)
        {
            // A bundle that an earlier request is already loading is not restarted. This record
            // simply waits for that load to finish.
            if (!_Bundle.m_BundleIsBeingDownloaded)
            {
                _Bundle.m_BundleIsBeingDownloaded = true;
                StartLoadingAssetBundle(_Bundle);
            }
        }

        return false;
    }

		/// <summary>
		/// Reads a packaged bundle from a Resources TextAsset at m_BundlePath + m_BundleName and
		/// builds it from those bytes. A descriptor not marked as packaged is redirected to the
		/// remote loader.
		/// </summary>
		private IEnumerator LoadLocalAssetBundle(jalvibexAssetBundle assetBundleDetails)
		{
				// Ensure that we do have the asset bundle downloaded.
				if(!assetBundleDetails.m_BundleIsIncludedInPackage)
				{
						Debug.LogError("Asset bundle [" + assetBundleDetails.m_BundleName + "] is trying to be loaded locally, but it is not locally stored!");
						StartCoroutine(LoadAssetBundle(assetBundleDetails));

						yield break;
				}

				// Open the local file.
				TextAsset _ABTextAsset = Resources.Load(assetBundleDetails.m_BundlePath + assetBundleDetails.m_BundleName, typeof(TextAsset)) as TextAsset;

				if(_ABTextAsset == null)
				{
						Debug.LogError("Asset bundle [" + assetBundleDetails.m_BundleName + "] does not exist at location [Resources/" + assetBundleDetails.m_BundlePath + assetBundleDetails.m_BundleName + "].");
						// The error flag is set and the bundle is reported as loaded with no content,
						// so pending callbacks still complete.
						assetBundleDetails.m_BundleDownloadedWithError = true;
						AssetBundleLoaded(assetBundleDetails, null);
						yield break;
				}

            // Loads the bundle asynchronously from the raw bytes. The coroutine resumes when the
            // request completes.
            AssetBundleCreateRequest _AssetBundleRequest = AssetBundle.LoadFromMemoryAsync(_ABTextAsset.bytes);
            yield return _AssetBundleRequest;

            AssetBundle _AssetBundle = _AssetBundleRequest.assetBundle;

            AssetBundleLoaded(assetBundleDetails, _AssetBundle);
        }

		/// <summary>
		/// The packaging flag alone decides the loader. Retries in LoadAssetBundle re-enter here.
		/// </summary>
		public void StartLoadingAssetBundle(jalvibexAssetBundle assetBundleDetails)
    {
        if (assetBundleDetails.m_BundleIsIncludedInPackage)
        {
            StartCoroutine(LoadLocalAssetBundle(assetBundleDetails));
        }
        else
        {
            StartCoroutine(LoadAssetBundle(assetBundleDetails));
        }
    }

    private static string BUILD_TOOL_ASSET_BUNDLE_MANIFEST_URL
    {
        get
        {
            // Built from the resolved download base, so the manifest comes from the same host as
            // remote bundles.
            return Constants.GetActualDownloadURL("$DOWNLOADURL$") + "/SharedAssetBundles/BuildToolAssetBundles";
        }
    }
    private string BUILD_TOOL_ASSET_BUNDLE_MANIFEST_LOCAL_URL
    {
        get
        {
            return "file://" + UnityEngine.Application.dataPath.Replace("/Assets", "/") + m_LocalAssetBundleLocation + "WebPlayer/BuildToolAssetBundles/BuildToolAssetBundles";
        }
    }
    /// <summary>
    /// Set when the manifest download starts and never cleared, so manifests are fetched at most
    /// once per manager.
    /// </summary>
    bool m_LoadingAssetBundleManifests = false;
    /// <summary>
    /// Remote loads spin on this flag. It becomes true even when a manifest download fails.
    /// </summary>
    bool m_FinishedLoadingAssetBundleManifests = false;
    private static string DATABASE_TOOL_ASSET_BUNDLE_MANIFEST_URL
    {
        get
        {
            return Constants.GetActualDownloadURL("$DOWNLOADURL$") + "/bucket_Shared/AssetBundles/DatabaseToolAssetBundles";
        }
    }

    private string DATABASE_TOOL_ASSET_BUNDLE_MANIFEST_LOCAL_URL
    {
        get
        {
            return "file://" + UnityEngine.Application.dataPath.Replace("/Assets", "/") + m_LocalAssetBundleLocation + "WebPlayer/DatabaseToolAssetBundles/DatabaseToolAssetBundles";
        }
    }

    /// <summary>
    /// Fetches the build tool manifest, then the database tool manifest, one after the other. A
    /// failure is logged and leaves that manifest null, so its bundles get no dependencies or hash.
    /// The finished flag is set at the end in every case.
    /// </summary>
    private IEnumerator LoadAssetBundleManifest()
    {
        m_LoadingAssetBundleManifests = true;
        m_FinishedLoadingAssetBundleManifests = false;

        // First load buildtoolassetbundles.
        string _URL = BUILD_TOOL_ASSET_BUNDLE_MANIFEST_URL;

        Debug.Log("Downloading Build Tool Asset Bundle Manifest from [" + _URL + "]...");
        WWW _ManifestWWW = new WWW(_URL);
        // Tracked as an active call so it counts toward the download cap and progress while in
        // flight.
        m_ActiveWWWCalls.Add(_ManifestWWW);
        yield return _ManifestWWW;
        m_ActiveWWWCalls.Remove(_ManifestWWW);

        if (string.IsNullOrEmpty(_ManifestWWW.error))
        {
            AssetBundle _ManifestAssetBundle = _ManifestWWW.assetBundle;

            if (_ManifestAssetBundle != null)
            {
                // The manifest bundle holds its manifest under the asset name
                // "AssetBundleManifest".
                m_BuildToolAssetBundleManifest = _ManifestAssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

                Debug.Log("Got Build Tool Asset Bundle Manifest!");
            }
            else
            {
                Debug.LogError("Build tool Manifest Asset Bundle is null for URL [" + _URL + "].");
            }
        }
        else
        {
            Debug.LogError("Got error downloading Build tool manifest from [" + _URL + "]. Error was [" + _ManifestWWW.error + "].");
        }


        // Now download DATAbaseToolAssetBundle.
        _URL = DATABASE_TOOL_ASSET_BUNDLE_MANIFEST_URL;

        Debug.Log("Downloading Database Tool Asset Bundle Manifest from [" + _URL + "]...");
        _ManifestWWW = new WWW(_URL);
        m_ActiveWWWCalls.Add(_ManifestWWW);
        yield return _ManifestWWW;
        m_ActiveWWWCalls.Remove(_ManifestWWW);

        if (string.IsNullOrEmpty(_ManifestWWW.error))
        {
            AssetBundle _ManifestAssetBundle = _ManifestWWW.assetBundle;

            if (_ManifestAssetBundle != null)
            {
                m_DatabaseToolAssetBundleManifest = _ManifestAssetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

                Debug.Log("Got DB Asset Bundle Manifest!");
            }
            else
            {
                Debug.LogError("DB Manifest Asset Bundle is null for URL [" + _URL + "].");
            }
        }
        else
        {
            Debug.LogError("Got error downloading DB manifest from [" + _URL + "]. Error was [" + _ManifestWWW.error + "].");
        }

        m_FinishedLoadingAssetBundleManifests = true;
    }

    private AssetBundleManifest m_BuildToolAssetBundleManifest;
    private AssetBundleManifest m_DatabaseToolAssetBundleManifest;
    /// <summary>
    /// Downloads one non-packaged bundle. It waits for the manifests, a free download slot and,
    /// while retries are pending, its own turn. A failure is retried once at top priority, and a
    /// second failure shows the loading screen's error popup instead of calling AssetBundleLoaded.
    /// </summary>
    private IEnumerator LoadAssetBundle(jalvibexAssetBundle assetBundleDetails)
    {
        m_WWWCallsWaiting++;

        // Ensure that we do have the asset bundle downloaded.
        if (assetBundleDetails.m_BundleIsIncludedInPackage)
        {
            Debug.LogError("Asset bundle [" + assetBundleDetails.m_BundleName + "] is trying to be loaded from the web, but it is locally stored!");
            StartCoroutine(LoadLocalAssetBundle(assetBundleDetails));

            yield break;
        }

        // See if we need to first load the asset bundle manifests.    
        if (!m_LoadingAssetBundleManifests)
        {
            // Whichever remote load comes first starts the manifest fetch, and every load then
            // waits for it below.
            StartCoroutine(LoadAssetBundleManifest());
        }

        // Wait until we've loaded the asset bundle manifests.
        while (!m_FinishedLoadingAssetBundleManifests)
        {
            yield return null; // wait one frame
        }

        // The lowercased name is appended to the descriptor's path, and GetActualDownloadURL
        // resolves the result.
        string url = assetBundleDetails.m_BundlePath + assetBundleDetails.m_BundleName.ToLower();

        url = Constants.GetActualDownloadURL(url);

        // Wait until we're allowed to download this bundle (in terms of how many web calls are going right now).
        while (m_ActiveWWWCalls.Count >= MAX_SIMULTANEOUS_DOWNLOADS
            || (m_AssetBundleLoadPriorityList.Count > 0 && !m_AssetBundleLoadPriorityList.Contains(assetBundleDetails.m_BundleName)))
        {
            yield return null;
        }

        if (m_AssetBundleLoadPriorityList.Contains(assetBundleDetails.m_BundleName))
        {
            Debug.LogWarning("!!!### Now re-trying a PRIORITY download for asset bundle [" + assetBundleDetails.m_BundleID + "] - [" + assetBundleDetails.m_BundleName + "] from url [" + url + "]...");
            // Removing its name lets other waiting downloads continue once no retries remain.
            m_AssetBundleLoadPriorityList.Remove(assetBundleDetails.m_BundleName);
        }
        else
        {
            Debug.Log("!!! Now going to download asset bundle [" + assetBundleDetails.m_BundleID + "] - [" + assetBundleDetails.m_BundleName + "] from url [" + url + "]...");
        }

        WWW www = WWW.LoadFromCacheOrDownload(url, 1660);
        
        www.threadPriority = ThreadPriority.High;
        // The load now leaves the waiting count and joins the active count, so the progress total
        // stays the same.
        m_WWWCallsWaiting--;
        m_ActiveWWWCalls.Add(www);
        yield return www;
        m_ActiveWWWCalls.Remove(www);

        // Counted before the outcome is checked, so failed downloads also advance progress.
        m_WWWCallsFinished++;

        if (www.error != null && www.error.Trim().Length > 0)
        {
            Debug.LogError("!!! Error downloading asset bundle [" + assetBundleDetails.m_BundleID + "] - [" + assetBundleDetails.m_BundleName + "] from url [" + url + "]! Error was:\n" + www.error);
            // m_BundleDownloadedWithError marks the first failure. The retry runs as a new
            // coroutine that counts itself as waiting again.
            if (!assetBundleDetails.m_BundleDownloadedWithError)
            {
                Debug.Log("Going to retry downloading this file... Giving it highest priority to download now...");
                m_AssetBundleLoadPriorityList.Add(assetBundleDetails.m_BundleName);
                assetBundleDetails.m_BundleDownloadedWithError = true;
                StartLoadingAssetBundle(assetBundleDetails);
            }
            else
            {
                Debug.LogError("Already retried downloading this file - showing error popup asking for refresh...");

                string _ErrorTitle = "Spirit Animals Download Error";
                string _ErrorText = "An error occured when trying to download an Asset Bundle. Error is:\n\n";
                _ErrorText += "ID [" + assetBundleDetails.m_BundleID + "], Name [" + assetBundleDetails.m_BundleName
                    + "], URL [" + url + "], Error [" + www.error + "], Path [" + assetBundleDetails.m_BundlePath + "].";

                Debug.LogError(_ErrorTitle + "\n\n" + _ErrorText);

                LoadingScreen.ShowDownloadErrorPopup(_ErrorTitle, _ErrorText, assetBundleDetails, www.error);
            }
        }
        else
        {
            // A response without an error but with no asset bundle follows the same one-retry
            // rule.
            AssetBundle _AssetBundle = www.assetBundle;

            if (_AssetBundle != null)
            {
                Debug.Log("!!! SUCCESS! Finished download asset bundle [" + assetBundleDetails.m_BundleID + "] - [" + assetBundleDetails.m_BundleName + "] from url [" + url + "]!");
                AssetBundleLoaded(assetBundleDetails, _AssetBundle);
            }
            else
            {
                Debug.LogError("!!! Failure! Finished downloading asset bundle [" + assetBundleDetails.m_BundleID + "] - [" + assetBundleDetails.m_BundleName + "] from url [" + url + "], but there was no asset bundle!");
                if (!assetBundleDetails.m_BundleDownloadedWithError)
                {
                    Debug.Log("Going to retry downloading this file with high priority...");
                    m_AssetBundleLoadPriorityList.Add(assetBundleDetails.m_BundleName);
                    assetBundleDetails.m_BundleDownloadedWithError = true;
                    StartLoadingAssetBundle(assetBundleDetails);
                }
                else
                {
                    Debug.LogError("Already retried downloading this file - showing error popup asking for refresh...");

                    string _ErrorTitle = "Spirit Animals Download Error";
                    string _ErrorText = "An error occured when trying to download an Asset Bundle. Error is:\n\n";
                    _ErrorText += "ID [" + assetBundleDetails.m_BundleID + "], Name [" + assetBundleDetails.m_BundleName
                        + "], URL [" + url + "], Error [" + www.error + "], Path [" + assetBundleDetails.m_BundlePath + "].";

                    Debug.LogError(_ErrorTitle + "\n\n" + _ErrorText);

                    LoadingScreen.ShowDownloadErrorPopup(_ErrorTitle, _ErrorText, assetBundleDetails, www.error);
                }
            }
        }
    }

    /// <summary> Call this manually.  Don't worry about it - super useful for streaming asset loading.
    /// Hooks the asset bundle into all the things so that it can play nicely.
    /// Note: assetBundle can be null.
    /// </summary>
    public void AssetBundleLoaded(jalvibexAssetBundle assetBundleDetails, AssetBundle assetBundle)
    {
        // Stores the bundle, which may be null, then registers resource bundles and rechecks every
        // pending record. Callers outside this class can call it directly for bundles they loaded
        // themselves.
        assetBundleDetails.m_DownloadedAssetBundle = assetBundle;

        if (assetBundleDetails.m_BundleIsResources)
        {
            bfsResources.AddResourceAssetBundle(assetBundle, assetBundleDetails);
        }

        CheckForAssetBundleCallbackCompletion();
    }

    private void CheckForAssetBundleCallbackCompletion()
    {
        // Walks backward so that RemoveAt does not shift records that have not been checked yet.
        for (int _CallbackCur = m_AssetBundleLoadingCallbacks.Count - 1; _CallbackCur >= 0 ; _CallbackCur--)
        {
            AssetBundleLoadingCallback _Callback = m_AssetBundleLoadingCallbacks[_CallbackCur];

            if (_Callback.IsComplete)
            {
                // The record is removed straight away, so it fires only once. Its callback runs a
                // frame later, outside the load that finished it.
                StartCoroutine(FireCallbackAfterOneFrame(_Callback));

                m_AssetBundleLoadingCallbacks.RemoveAt(_CallbackCur);
            }
        }
    }

    IEnumerator FireCallbackAfterOneFrame(AssetBundleLoadingCallback a_Callback)
    {
        yield return null;

        if (a_Callback != null && a_Callback.m_Callback != null)
        {
            // Completion records always report true. Failures surface through the error popup
            // instead.
            a_Callback.m_Callback(true);
        }
    }
    
    /// <summary>
    /// Adds the fraction done of each active request to the number of finished requests. For
    /// example, two active requests at 0.5 and 0.25 with three finished give 3.75.
    /// </summary>
    public float GetCurrentAssetBundleProgress()
    {
        float _Progress = 0;

        foreach (WWW _TempWWW in m_ActiveWWWCalls)
        {
            _Progress += _TempWWW.progress;
        }
        _Progress += m_WWWCallsFinished;

        return _Progress;
    }

    public float GetTotalAssetBundlesToLoad()
    {
        // Counts active, waiting and finished requests. Continuing the example, 2 active, 1
        // waiting and 3 finished give 6.
        return m_ActiveWWWCalls.Count + m_WWWCallsWaiting + m_WWWCallsFinished;
    }
    
    /// <summary>
    /// Returns current progress over total, or 0 when there is no instance or nothing to load. The
    /// example gives 3.75 / 6 = 0.625.
    /// </summary>
    public static float GetDownloadProgress()
    {

        if (m_Instance != null)
        {
            float _Progress = m_Instance.GetCurrentAssetBundleProgress();
            float _Total = m_Instance.GetTotalAssetBundlesToLoad();
            if (_Total != 0)
            {
                return _Progress / _Total;
            }

        }


        return 0;
    }
}
