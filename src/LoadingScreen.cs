/*
 * Drives one shared loading overlay through a static instance that Awake sets. Callers open it
 * with ShowLoadingScreen, which returns a request id, and close their share with
 * NotifyLoadingComplete. When the last open id is removed, the stage-complete listeners run and
 * are cleared. Finishing LoadingGameSetup also fires the fully-complete listeners and hides the
 * overlay. While it is shown, Update sums the LoadingProgress subscribers into the current stage's
 * slice of the bar, never moving it back. After a long wait it lists active bundle downloads, and
 * a popup reports download errors with reload and email actions.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;

public class LoadingScreen : MonoBehaviour
{
    /// /////////////////////////
    #region Class Variables

    public static event System.Action OnLoadingScreenShown;
    public static event System.Action OnLoadingScreenHidden;

    /// <summary>
    /// _ShowLoadingScreen appends to these events, and they are set to null after each firing, so a
    /// listener runs once per registration.
    /// </summary>
    private static event System.Action<LoadingStage> OnLoadingStageCompleteCallback;
    private static event System.Action OnLoadingFullyCompleteCallback;

    public static bool m_SplitProgressBarWithDownloadAndSetup = false;

    /// <summary>
    /// Number of frames the bar stays at zero after appearing before Update starts polling
    /// LoadingProgress.
    /// </summary>
    public static int NUM_FRAMES_TO_WAIT = 3;
    public static bool m_ShowDebugErrorLogs = false;

    /// <summary>
    /// Update counts this with Time.deltaTime; with 120, the status text appears on the first frame
    /// after 120 seconds of showing.
    /// </summary>
    public float m_SecondsToWaitBeforeShowingStatusText = 120.0f;

    #endregion

    /// /////////////////////////
    #region Inspector Variables

    public GameObject m_LoadingScreen = null;
    public UISlider m_ProgressBar = null;
    public UILabel m_LoadingDescriptionText = null;
    public UILabel m_LoadingStatusText = null;
    /// <summary>
    /// Cached in Awake; while this object is active, Update rewrites the download status text every
    /// frame.
    /// </summary>
    private GameObject m_LoadingStatusTextGO = null;
    private float m_SecondsWaitedThisLoad = 0.0f;
    public GameObject m_Spinner = null;

    private int m_NumFramesWaited = 0;
    public GameObject[] m_LoadingHints = null;
    /// <summary>
    /// Carries over between shows, so each non-PvP show moves on from the last hint shown.
    /// </summary>
    protected int m_ActiveHint = 0;
    /// <summary>
    /// True from the first DoShowLoadingScreen until _ForciblyHideLoadingScreen, so setup and
    /// teardown each run once per show.
    /// </summary>
    private bool m_IsActive;
    /// <summary>
    /// Every static entry point checks this and does nothing without it; ShowLoadingScreen then
    /// returns -1.
    /// </summary>
    private static LoadingScreen m_Instance = null;
    
    #endregion
    
    #region Monobehaviours
    void Awake()
    {
        m_Instance = this;
        // The popup must start hidden, because _ForciblyHideLoadingScreen refuses to hide the
        // overlay while the popup is active.
        m_DownloadErrorPopupRoot.SetActive(false);
        // Runs before m_LoadingStatusTextGO is cached; it does nothing here because m_IsActive
        // starts false, so that null field is never touched.
        _ForciblyHideLoadingScreen();
        m_LoadingStatusTextGO = m_LoadingStatusText.gameObject;
        m_LoadingStatusTextGO.SetActive(false);
    }

    private void Start()
    {
        ValidateLoadingScreens();
    }

    private void Update()
    {
        if (m_IsActive)
        {
            // Progress polling and the status timer only advance while no spinner is active; with
            // the spinner showing, the bar is left as it is.
            if(m_Spinner == null || !m_Spinner.activeInHierarchy)
            {

                if (!m_ProgressBar.gameObject.activeInHierarchy)
                {
                    m_ProgressBar.gameObject.SetActive(true);
                    m_ProgressBar.sliderValue = 0.0f;
                }

                // With NUM_FRAMES_TO_WAIT at 3, the first three frames only count, and progress is
                // read from the fourth frame on.
                if (m_NumFramesWaited < NUM_FRAMES_TO_WAIT)
                {
                    m_NumFramesWaited++;
                }
                else
                {
                    // Grab the current status of all of the assets
                    float amountComplete = 0;
                    float totalAmount = 0;

                    // Each subscriber adds its own done and total amounts into these sums; with no
                    // subscribers both stay 0 and the stage reads as 0% done.
                    LoadingProgressEvent(ref amountComplete, ref totalAmount);

                    float progressToSet = GetCurrentLoadingPercentage(m_CurrentLoadingStage, amountComplete, totalAmount);
                    progressToSet = Mathf.Clamp01(progressToSet);
                    // Taking the max keeps the bar from moving back, for example when a new
                    // subscriber raises the total or a stage's computed start is lower.
                    progressToSet = Mathf.Max(progressToSet, m_ProgressBar.sliderValue);
                    m_ProgressBar.sliderValue = progressToSet;
                }

                // Counts only until the threshold is passed once, so the status object is switched
                // on a single time per show.
                if (m_SecondsWaitedThisLoad <= m_SecondsToWaitBeforeShowingStatusText)
                {
                    m_SecondsWaitedThisLoad += Time.deltaTime;
                    if (m_SecondsWaitedThisLoad > m_SecondsToWaitBeforeShowingStatusText)
                    {
                        m_LoadingStatusText.text = string.Empty; // Force a reeval...
                        m_LoadingStatusTextGO.SetActive(true);
                    }
                }
            }
        }

        // This part does not check m_IsActive; the status text keeps refreshing until
        // _ForciblyHideLoadingScreen turns its object off.
        if (m_LoadingStatusTextGO.activeInHierarchy)
        {
            string textToDisplay = "Still processing...";

            // See if we can get the loading information for any of the WWWs AssetBundleManager is waiting for.
            if (jalvibexAssetBundleManager.m_Instance != null && jalvibexAssetBundleManager.m_Instance.m_ActiveWWWCalls != null && jalvibexAssetBundleManager.m_Instance.m_ActiveWWWCalls.Count > 0)
            {
                foreach (WWW _WWW in jalvibexAssetBundleManager.m_Instance.m_ActiveWWWCalls)
                {
                    if (_WWW != null)
                    {
                        // Cuts the URL after its last backslash and then after its last slash,
                        // then drops ".unity3d", so ".../bundles/forest.unity3d" becomes "forest".
                        string bundleName = _WWW.url;
                        string[] splitBar = bundleName.Split('\\');
                        bundleName = splitBar[splitBar.Length - 1];
                        splitBar = bundleName.Split('/');
                        bundleName = splitBar[splitBar.Length - 1];
                        bundleName = bundleName.Replace(".unity3d", string.Empty);

                        // A progress of 0.456 is shown as 46%.
                        int percentComplete = Mathf.RoundToInt(_WWW.progress * 100);

                        textToDisplay += "\nDownloaded " + percentComplete + "% of file " + bundleName;
                    }
                    else
                    {
                        textToDisplay += "\nActive WWW call is null!";
                    }
                }
            }
            else
            {
                // With no active downloads, the whole text is blanked, including the "Still
                // processing..." header.
                textToDisplay = string.Empty;
            }



            m_LoadingStatusText.text = textToDisplay;
        }
    }

    /// <summary>
    /// Does extra validation in to each loading screen to make sure they've set up properly.
    /// </summary>
    private void ValidateLoadingScreens()
    {
        // Each non-null hint is switched on and then straight back off, so every hint starts
        // hidden; null entries are skipped.
        for (int i = 0; i < m_LoadingHints.Length; i++)
        {
            GameObject loadingHint = m_LoadingHints[i];
            if (loadingHint != null)
            {
                loadingHint.SetActive(true);

                if(loadingHint != null)
                {
                    loadingHint.SetActive(false);
                }
            }
        }
    }
    #endregion

    /// /////////////////////////
    #region Events

    public delegate void LoadingProgressDelegate(ref float amountComplete, ref float totalAmount);
    /// <summary>
    /// Called whenever the progress to the scene is fetched.
    /// </summary>
    public static event LoadingProgressDelegate LoadingProgress;
    #endregion

    /// /////////////////////////
    #region Event Calling Functions
    private static void OnLoadingScreenShownEvent()
    {
        if(OnLoadingScreenShown != null)
        {
            OnLoadingScreenShown();
        }
    }

    private static void OnLoadingScreenHiddenEvent()
    {
        if(OnLoadingScreenHidden != null)
        {
            OnLoadingScreenHidden();
        }
    }

    private static void OnLoadingStageCompleteCallbackEvent(LoadingStage stageCompleted)
    {
        if(OnLoadingStageCompleteCallback != null)
        {
            OnLoadingStageCompleteCallback(stageCompleted);
        }
    }

    private static void OnLoadingFullyCompleteCallbackEvent()
    {
        if(OnLoadingFullyCompleteCallback != null)
        {
            OnLoadingFullyCompleteCallback();
        }
    }

    /// <summary>
    /// The sums are passed by ref through every subscriber, so each must add to them rather than
    /// overwrite them, or earlier shares are lost.
    /// </summary>
    private static void LoadingProgressEvent(ref float amountComplete, ref float totalAmount)
    {
        if(LoadingProgress != null)
        {
            LoadingProgress(ref amountComplete, ref totalAmount);
        }
    }
    #endregion

    /// /////////////////////////
    #region Enums
    public enum LoadingStage
    {
        DownloadingFiles,
        LoadingGameSetup, // Final step

        /// <summary>
        /// Count is not a real stage: it sets NUM_STAGES to 2 and marks that no stage is in
        /// progress.
        /// </summary>
        Count
    }

    private static int NUM_STAGES
    {
        get { return (int)LoadingStage.Count; }
    }

    private static float STAGE_STEP_AMOUNT
    {
        // With two real stages, each stage gets half of the bar, 0.5.
        get { return 1.0f/NUM_STAGES; }
    }

    /// <summary>
    /// Count means that no stage is in progress; it is set back after every hide.
    /// </summary>
    private static LoadingStage m_CurrentLoadingStage = LoadingStage.Count;
    /// <summary>
    /// Bar value at the last stage change; the next stage starts from here when this is below that
    /// stage's normal start.
    /// </summary>
    private static float m_LastStageFinishedLoadingPoint = 0;

    /// <summary>
    /// Ids of show requests that are not yet completed; the current stage ends when this list
    /// empties.
    /// </summary>
    private static List<int> m_RemainingCallbacks = new List<int>();

    public static string GetLoadingStageDescription(LoadingStage a_LoadingStage)
    {
        switch(a_LoadingStage)
        {
            case LoadingStage.DownloadingFiles:
                {
                    return "Downloading Files...";
                }
            case LoadingStage.LoadingGameSetup:
                {
                    return "Loading Game Setup...";
                }
            // Reached for Count, which is the stage value while the overlay is hidden.
            default:
                {
                    Debug.LogWarning("Default case for loading stage [" + a_LoadingStage + "]...");
                    return "Loading...";
                }
        }
    }
    #endregion

    /// /////////////////////////
    #region Get Progress Functions

    /// <summary>
    /// Gets the loading percentage of the loading screen right now.
    /// Uses minimums of LoadingStages to clamp the scale between multiple different loading stages.
    /// </summary>
    /// <param name="a_LoadingStage">the LoadingStage to query.</param>
    /// <param name="a_AmountComplete">The amount complete in the current stage.</param>
    /// <param name="a_TotalAmount">The total amount in the stage</param>
    /// <returns>The progress in total, using progress amounts from all the stages, clamped using minimums from all stages.</returns>
    private static float GetCurrentLoadingPercentage(LoadingStage a_LoadingStage, float a_AmountComplete, float a_TotalAmount)
    {
        int stageIndex = (int)a_LoadingStage;
        float stageProgressPercent = 0.0f;
        // A zero total means nothing has been reported yet, so the stage counts as 0% instead of
        // dividing by zero.
        if(a_TotalAmount != 0)
        {
            stageProgressPercent = a_AmountComplete / a_TotalAmount;
        }

        // Example: in LoadingGameSetup with the bar at 0.3 when the stage began and 1 of 4 done,
        // the minimum is min(0.3, 0.5) = 0.3, the span is 1.0 - 0.3 = 0.7, and the result is 0.3 +
        // 0.25 * 0.7 = 0.475.
        float minAmount = Mathf.Min(m_LastStageFinishedLoadingPoint, GetStageMinLoading(a_LoadingStage));
        float totalTotalAmount = GetStageTotal(a_LoadingStage) - minAmount;
        return minAmount + (stageProgressPercent * totalTotalAmount);
    }

    /// <summary>
    /// Gets the minimum loading amount for the stage index.
    /// </summary>
    private static float GetStageMinLoading(LoadingStage a_LoadingStage)
    {
        return GetStageMinLoading((int)a_LoadingStage);
    }

    /// <summary>
    /// Gets the minimum loading amount for the stage index.
    /// </summary>
    private static float GetStageMinLoading(int a_LoadingStageInt)
    {
        // Stage i starts at i * 0.5, so DownloadingFiles starts at 0 and LoadingGameSetup at 0.5.
        return (a_LoadingStageInt * STAGE_STEP_AMOUNT);
    }

    /// <summary>
    /// Gets the total loading amount for the stage index.
    /// </summary>
    private static float GetStageTotal(LoadingStage a_LoadingStage)
    {
        return GetStageTotal((int)a_LoadingStage);
    }

    /// <summary>
    /// Gets the total loading amount for the stage index.
    /// </summary>
    private static float GetStageTotal(int a_LoadingStageInt)
    {
        // Stage i ends at (i + 1) * 0.5, so DownloadingFiles ends at 0.5 and LoadingGameSetup at
        // 1.0.
        return ((a_LoadingStageInt + 1) * STAGE_STEP_AMOUNT);
    }
    #endregion

    /// /////////////////////////
    #region Loading Progress Functions
    /// <summary>
    /// Notifies the loading screen that a stage of loading has been completed.
    /// </summary>
    /// <param name="id">The id of the completed loading request.</param>
    public static void NotifyLoadingComplete(int id)
    {
        if (m_Instance != null)
        {
            m_Instance._NotifyLoadingComplete(id);
        }
    }

    private void _NotifyLoadingComplete(int id)
    {
        // An unknown or already removed id only logs a warning; the empty-list check below still
        // runs.
        if(!m_RemainingCallbacks.Remove(id))
            Debug.LogWarning("Notifying loading complete with ID [" + id + "], but this doesnt exist in the callbacks list!");

        if (m_ShowDebugErrorLogs)
        {
            Debug.LogError("Notify Loading Complete for index [" + id + "] for stage [" + m_CurrentLoadingStage + "]. Number of callbacks in list = " + m_RemainingCallbacks.Count);
        }

        // With overlapping requests such as ids 0 and 1 in the same stage, the stage finishes only
        // after both ids are reported.
        if(m_RemainingCallbacks.Count == 0)
        {
            if (m_ShowDebugErrorLogs)
            {
                Debug.LogError("Loading is fully complete. Firing of OnLoadingStageCompleteCallbackEvent callback");
            }

            LoadingStage completedStage = m_CurrentLoadingStage;
            System.Action<LoadingStage> stageCompleteCallback = OnLoadingStageCompleteCallback;
            OnLoadingStageCompleteCallback = null;
            // The listeners are copied and cleared before the copy runs, so a callback that calls
            // ShowLoadingScreen for the next stage can register fresh listeners without losing
            // them.
            LoadingProgress = null;
            if (stageCompleteCallback != null)
            {
                stageCompleteCallback(completedStage);
            }

            // If we are at the last stage, our loading is complete.
            if (completedStage == LoadingStage.LoadingGameSetup)
            {
                Debug.Log("All loading is complete - hiding the loading screen now!");

                // Forciblly hide the loading screen.
                OnLoadingFullyCompleteCallbackEvent();
                // Cleared before the hide below, so the hide's own firing of this event finds no
                // listeners and it does not run twice.
                OnLoadingFullyCompleteCallback = null;
                _ForciblyHideLoadingScreen();
            }
        }
    }

    /// <summary>
    /// Notifies the loading screen to show the loading scene
    /// </summary>
    public static void NotifyLoadingScene(string sceneName)
    {
        if (m_Instance != null)
        {
            m_Instance._NotifyLoadingScene(sceneName);
        }
    }

    private void _NotifyLoadingScene(string sceneName)
    {
        // This text stays until the next DoShowLoadingScreen writes the stage description over it.
        m_LoadingDescriptionText.text = "Loading " + Helper.GetNiceSceneName(sceneName) + "...";
    }
    #endregion


    /// /////////////////////////
    #region Showing/Hiding Innards
    public static bool IsLoadingScreenActive 
    {
        get
        {
            if(m_Instance != null)
            {
                return (m_Instance.m_IsActive);
            }

            return false;
        }
    }

    public static int ShowLoadingScreen(LoadingStage loadingStage, System.Action<LoadingStage> loadingStageCompleteCallback = null, System.Action loadingFullyCompleteCallback = null)
    {
        if (m_Instance != null)
        {
            return m_Instance._ShowLoadingScreen(loadingStage, loadingStageCompleteCallback, loadingFullyCompleteCallback);
        }
        return -1;
    }

    private int _ShowLoadingScreen(LoadingStage loadingStage, System.Action<LoadingStage> loadingStageCompleteCallback, System.Action loadingFullyCompleteCallback)
    {
        if (loadingStageCompleteCallback != null)
        {
            // Listeners add up across calls, so every request that passes a callback in the same
            // stage is called when that stage ends.
            OnLoadingStageCompleteCallback += loadingStageCompleteCallback;
        }

        if (loadingFullyCompleteCallback != null)
        {
            OnLoadingFullyCompleteCallback += loadingFullyCompleteCallback;
        }

        DoShowLoadingScreen(loadingStage);

        // The new id is one past the largest open id, or 0 when none is open; open ids {0, 2} give
        // 3.
        int id = 0;
        foreach (int value in m_RemainingCallbacks)
        {
            id = Mathf.Max(id, value + 1);
        }
        m_RemainingCallbacks.Add(id);

        if (m_ShowDebugErrorLogs)
        {
            Debug.LogError("Loading Screen Shown with index [" + id + "] for stage [" + loadingStage + "]. Number of callbacks in list = " + m_RemainingCallbacks.Count);
        }

        return id;
    }

    private void DoShowLoadingScreen(LoadingStage loadingStage)
    {
        // Only the change from hidden to shown resets the counters, the bar and the hint; a second
        // request while shown skips all of this.
        if (!m_IsActive)
        {
            m_IsActive = true;
            m_SecondsWaitedThisLoad = 0.0f;
            m_LastStageFinishedLoadingPoint = 0.0f;
            m_NumFramesWaited = 0;

            // Activates the loading screen parent gameobject.
            m_LoadingScreen.SetActive(true);
            m_ProgressBar.gameObject.SetActive(true);
            m_ProgressBar.sliderValue = 0.0f;

            m_LoadingDescriptionText.gameObject.SetActive(true);

            OnLoadingScreenShownEvent();

            // On a PvP load, a fixed hint slot is shown and SA_LogoParent is hidden.
            if (m_LoadingPvP)
            {
                if (m_ActiveHint < m_LoadingHints.Length && m_LoadingHints[m_ActiveHint] != null)
                {
                    m_LoadingHints[m_ActiveHint].SetActive(false);
                }

                m_ActiveHint = 40;
                m_LoadingHints[m_ActiveHint].SetActive(true);
                SA_LogoParent.SetActive(false);
            }
            else
            {
                // Show a new hint only when we go from loading screen off to on.
                if (m_ActiveHint < m_LoadingHints.Length && m_LoadingHints[m_ActiveHint] != null)
                {
                    m_LoadingHints[m_ActiveHint].SetActive(false);
                }

                // Steps forward from the previous hint, wrapping to 0, until it finds a non-null
                // entry; with [A, null, C] and A shown last, C comes next. The loop only ends on a
                // non-null entry.
                while (true)
                {
                    m_ActiveHint++;

                    if (m_ActiveHint >= m_LoadingHints.Length)
                    {
                        m_ActiveHint = 0;
                    }

                    if (m_LoadingHints[m_ActiveHint] != null)
                    {
                        break;
                    }
                }
                m_LoadingHints[m_ActiveHint].SetActive(true);
                SA_LogoParent.SetActive(true);
            }
        }

        // On a fresh show the stage is Count after a hide, so this records the 0 just set; a
        // repeat request for the same stage keeps the old value.
        if(m_CurrentLoadingStage != loadingStage)
        {
            m_LastStageFinishedLoadingPoint = m_ProgressBar.sliderValue;
        }
        m_CurrentLoadingStage = loadingStage;
        m_LoadingDescriptionText.text = GetLoadingStageDescription(m_CurrentLoadingStage);
    }

    /// <summary>
    /// Hides the loading screen by removing the parent loading gameobject and hides all of its children.
    /// This function should only be used if all resources have been loaded.
    /// </summary>
    public static void ForciblyHideLoadingScreen()
    {
        if(m_Instance != null)
        {
            m_Instance._ForciblyHideLoadingScreen();
        }
    }

    private void _ForciblyHideLoadingScreen()
    {
        // Does nothing when the overlay is already hidden or the download error popup is up, so
        // the popup stays over the overlay.
        if (m_IsActive && !m_DownloadErrorPopupRoot.activeInHierarchy)
        {
            if (m_ShowDebugErrorLogs)
            {
                Debug.LogError("Hiding the loading screen!");
            }

            m_LoadingStatusTextGO.SetActive(false);

            // Clearing the open ids makes later NotifyLoadingComplete calls for them only warn.
            m_RemainingCallbacks.Clear();

            // Just notify the callbacks then hide the info.
            OnLoadingStageCompleteCallbackEvent(m_CurrentLoadingStage);
            OnLoadingStageCompleteCallback = null;
            LoadingProgress = null;

            OnLoadingFullyCompleteCallbackEvent();
            OnLoadingFullyCompleteCallback = null;

            // Resetting to Count makes the next show count as a stage change and record its
            // starting bar value.
            m_CurrentLoadingStage = LoadingStage.Count;

            m_IsActive = false;

            m_LoadingScreen.SetActive(false);
            m_ProgressBar.gameObject.SetActive(false);

            m_LoadingDescriptionText.gameObject.SetActive(false);
            if(m_Spinner != null)
            {
                m_Spinner.SetActive(false);
            }

            OnLoadingScreenHiddenEvent();
        }
    }

    #endregion


    /// /////////////////////////
    #region Various Special Loading Functions

    public static void ShowDownloadErrorPopup(string a_EmailSubject, string a_EmailBody, jalvibexAssetBundle a_AssetBundleDetails, string a_WWWError)
    {
        if (m_Instance != null)
        {
            m_Instance._ShowDownloadErrorPopup(a_EmailSubject, a_EmailBody, a_AssetBundleDetails, a_WWWError);
        }
    }

    /// <summary>
    /// Stores the subject and body for OnDownloadErrorPopupEmail; showing the popup also blocks
    /// _ForciblyHideLoadingScreen until the popup object is turned off.
    /// </summary>
    private void _ShowDownloadErrorPopup(string a_EmailSubject, string a_EmailBody, jalvibexAssetBundle a_AssetBundleDetails, string a_WWWError)
    {
        m_DownloadErrorEmailSubject = a_EmailSubject;
        m_DownloadErrorEmailBody = a_EmailBody;

        string textToDisplay = "An error occured while downloading files. Please reload the page and try again.";
        textToDisplay += "\n\nError - Couldn't download bundle [" + a_AssetBundleDetails.m_BundleName + "] with error [" + a_WWWError + "].";

        m_DownloadErrorPopupText.text = textToDisplay;
        m_DownloadErrorPopupRoot.SetActive(true);
    }

    private void OnDownloadErrorPopupRefresh()
    {
        Debug.Log("!!! Calling ExternalEval to RELOAD THE PAGE!");
        // Application.ExternalEval runs the string as JavaScript in the hosting page, so this has
        // an effect only in a browser build.
        Application.ExternalEval("window.location.reload()");
    }

    private void OnDownloadErrorPopupEmail()
    {
        // Subject and body are URI-escaped, with null treated as empty, so spaces and '&' in them
        // do not break the mailto query.
        string emailURL = "mailto:support@studio.example?subject=" + Uri.EscapeDataString(m_DownloadErrorEmailSubject ?? string.Empty) + "&body=" + Uri.EscapeDataString(m_DownloadErrorEmailBody ?? string.Empty);
        Debug.Log("!!! Calling ExternalEval to set window location to email url!");
        Application.ExternalEval("window.location.assign(\"" + emailURL + "\")");
    }
    #endregion

    /// <summary>
    /// Switched on for each non-PvP show and off for each PvP show.
    /// </summary>
    public GameObject SA_LogoParent;

    #region Download Error Popup 
    public GameObject m_DownloadErrorPopupRoot;
    public UILabel m_DownloadErrorPopupText;
    private string m_DownloadErrorEmailSubject;
    private string m_DownloadErrorEmailBody;
    #endregion

    /// <summary>
    /// Static flag that is read only when the overlay goes from hidden to shown, so changing it
    /// mid-show does not change the hint.
    /// </summary>
    public static bool m_LoadingPvP = false;
}
