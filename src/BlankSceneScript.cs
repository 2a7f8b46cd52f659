using UnityEngine;

public class BlankSceneScript : MonoBehaviour
{
    /// <summary>
    /// Tell whether or not all AssetBundles that this scene requires have been downloaded and activated.
    /// </summary>
    private bool m_AssetBundlesLoaded = false;

    /// <summary>
    /// Tell whether or not the actual scene has been loaded.
    /// </summary>
    private bool m_SceneLoaded = false;

    /// <summary>
    /// Tell whether or not all of the AssetBundles for the scene have been requested to load
    /// </summary>
    private bool m_GettingAssetBundles;

    /// <summary>
    /// -1 means no loading screen request is held; reset after notifying so it is never completed
    /// twice.
    /// </summary>
    private int m_LoadingScreenIndex = -1;

    /// /////////////////////////////////////////////////
    #region MonoBehaviours
    private void Awake()
    {
        // Registers a loading request so the screen stays up until this scene completes it.
        m_LoadingScreenIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles, null, null);
    }
    
    private void Update()
    {
        string _BlankLevelToLoad = JALVIBEXApplication.levelToLoadAfterBlank;

        #region AssetBundle Loading

        // Load all of the AssetBundles
        if (!m_GettingAssetBundles)
        {
            // Set first so the bundle request is only made once, even though Update runs every
            // frame.
            m_GettingAssetBundles = true;

            // If the AssetBundleManager exists, download any AssetBundles this scene requires.
            if(jalvibexAssetBundleManager.m_Instance != null)
            {
                // Load the AssetBundles for this scene additively.
                // This function will return false if it errors when trying to download an AssetBundle.
                // If we get false, the AssetBundleManager will have shown a popup error in the loading scene. 
                // Don't notify AssetBundleLoadingProgress here since the LoadingScreen hasn't even shown itself yet,
                // and calling that function will make the Loading Screen appear while were in the loading menu.
                if(!jalvibexAssetBundleManager.m_Instance.LoadAssetBundlesForScene(_BlankLevelToLoad, AssetBundlesLoaded))
                {
                    // Just wait until AssetBundleLoadingProgress is called to finish loading.
                    LoadingScreen.LoadingProgress += jalvibexAssetBundleManager.m_Instance.AssetBundleLoadingProgress;
                }
            }
            else // AssetBundleManager doesn't exist - there are no asset bundles
            {
                // With no bundle manager there is nothing to wait for, so loading is marked done
                // at once.
                AssetBundlesLoaded(true);
            }
        }

        #endregion

        #region Scene Loading

        // Waits for both the bundles and the streamed level before switching scenes; m_SceneLoaded
        // stops a repeat load.
        if (!m_SceneLoaded && m_AssetBundlesLoaded && JALVIBEXApplication.CanStreamedLevelBeLoaded(_BlankLevelToLoad))
        {
            Debug.Log("Loading through Blank Scene - Target: " + _BlankLevelToLoad);

            // Frees assets from the previous scene before the next one loads.
            Resources.UnloadUnusedAssets();

            // Notify that we've finished loading this part
            LoadingScreen.NotifyLoadingComplete(m_LoadingScreenIndex);
            m_LoadingScreenIndex = -1;

            LoadingScreen.NotifyLoadingScene(_BlankLevelToLoad);
            JALVIBEXApplication.LoadLevel( _BlankLevelToLoad );
            JALVIBEXApplication.isInBlankScene = false;
            m_SceneLoaded = true;
        }

        #endregion
    }
    #endregion

    /// /////////////////////////////////////////////////
    #region Class Functions

    // Called when the scene is loaded for in the scene's list of checks to see if the scene's streamed level has been loaded
    private void GetStreamingLevelProgress(ref float progressComplete, ref float totalAmount)
    {
        string _BlankLevelToLoad = JALVIBEXApplication.levelToLoadAfterBlank;

        // Don't include this in the loading progress check since it's already loaded! Only include the progress for streaming the scene if it's in the Build Manager.
        if (jalvibexBuildHelper.HasSceneInBuild(_BlankLevelToLoad))
        {
            progressComplete += JALVIBEXApplication.GetStreamProgressForLevel(_BlankLevelToLoad);
            totalAmount += 1;
        }
    }

    /// <summary>
    /// Called by the AssetBundleManager when this scene has completed downloading its necessary asset bundles.
    /// </summary>
    private void AssetBundlesLoaded(bool success)
    {
        Debug.Log("Asset bundles loaded for scene [" + JALVIBEXApplication.levelToLoadAfterBlank + "]! Success = [" + success + "].");
        // Set even on failure, so the scene load proceeds after a bundle error.
        m_AssetBundlesLoaded = true;

        if (JALVIBEXApplication.levelToLoadAfterBlank == "Multiplayer01" || JALVIBEXApplication.levelToLoadAfterBlank == "Multiplayer03")
        {
            MultiplayerPhotonManager.SendDebugMessage("Finished download all asset bundles for Multiplayer Level. About to load in to it now...");
        }
    }
    #endregion
}
