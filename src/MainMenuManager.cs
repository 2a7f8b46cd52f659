/*
 * Drives the main menu. On load it checks connectivity, optionally fetches a remote version file
 * and only then auto-logs in a stored non-guest account; it also handles the log-in, log-out,
 * guest upgrade and play buttons. Awake starts the chain GetDictFromFileAtPath, then
 * OnVersionFileGetSuccess or OnVersionFileGetFailure, then VersionUpToDate_Proceed,
 * PerformLoginRequest and OnLoginResponse. OnLoginResponse updates CorePersistent and the labels,
 * then waits for medals before deciding on the newsletter window. An out-of-date result stops the
 * chain and leaves the version popup showing a message. Counters in SecurePlayerPrefs limit the
 * book advert and the newsletter window to one showing each.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Main menu manager.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Text passed to the guest registration prompt when a guest who already has local save data
    /// presses Play.
    /// </summary>
    private const string REGISTER_GUEST_ACCOUNT_POPUP_OVERRIDE_TEXT = "You need to sign up for an account to access online features. To play and chat with friends, and play new game modes, tap Sign Up now!";

    public UILabel m_LoggedInAsLabel;
    public GameObject m_LogOutButton;
    public GameObject m_UpgradeGuestAccountButton;
    public GameObject m_InitialScreen;
    public MMLogInScreen m_LogInScreen;
    public UILabel m_LoginButtonText;

    /// <summary>
    /// SecurePlayerPrefs counter: absent at first, 1 after the first login once medals have loaded,
    /// and 3 once the newsletter window has been shown.
    /// </summary>
    public const string NEWSLETTER_PP_KEY = "LoggedInNewsletter";
    public LoadingPopup m_LoadingPopup;
    /// <summary>
    /// SecurePlayerPrefs counter for the book advert. It is set to 1 on first launch and to 2 once
    /// the advert check has run.
    /// </summary>
    public const string BOOK1_AD_PP_KEY = "Book1Ad";
    public GameObject m_Book1PopupAd;

    public GameObject m_VersionCheckPopup;
    public GameObject m_VersionCheckDefaultContent;
    public UILabel m_VersionCheckMessage;
    /// <summary>
    /// When false, Awake skips the version request and logs in straight away.
    /// </summary>
    public bool m_bRequireVersionCheckBeforeLogin = true;

    /// <summary>
    /// Whether the initial screen was active at the last HideInitialScreen call.
    /// AttemptRevertToInitialScreen re-shows it only when this is true, then clears it.
    /// </summary>
    private bool m_InitialScreenPrevState = true;

    private static MainMenuManager m_Instance = null;
    /// <summary>
    /// Start reads this once and clears it, so a later load of the menu does not repeat the
    /// upgrade.
    /// </summary>
    public static bool m_UpgradeGuestToFullAccountOnStart = false;
    /// <summary>
    /// Falls back to a scene search when accessed before Awake has assigned the instance.
    /// </summary>
    public static MainMenuManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(MainMenuManager)) as MainMenuManager;
            }

            return m_Instance;
        }
    }

    //-------------------------------------------------
    //[ Unity Functions ]
    //-------------------------------------------------
    void Awake()
    {
        m_Instance = this;
        m_InitialScreen.SetActive(true);

        //When main menu loaded, ensure that the guest account has its settings correct:
        if (CorePersistent.Instance.IsGuestAccount)
        {
            m_LogInScreen.SetupGuestAccount();
        }

        // Sets the labels from the stored login state before any request; OnLoginResponse later
        // corrects them.
        SetupUserInfo();
        LoadingScreen.ForciblyHideLoadingScreen();

        //---- Check for internet connectivity ----
        if (!InternetConnection.HasInternet())
        {
            SingleButtonPopup.Instance.InitPopup("No Internet Connection",
                                                 "Please check your internet connection and try again",
                                                 "Close");
        }
        else
        {
            //---- proceed with internet connectivity ----
            if (m_bRequireVersionCheckBeforeLogin)
            {
                Debug.Log("Beginning version file request");

                // The popup stays up until VersionUpToDate_Proceed closes it, or it switches to
                // the out-of-date message.
                m_VersionCheckPopup.SetActive(true);

                const string VERSION_FILE_PATH = "/bucket_Shared/VersionInfo.txt";
                string sVersionFilePath_Actual = Constants.GetActualDownloadURL("$DOWNLOADURL$") + VERSION_FILE_PATH;
                StartCoroutine(GetDictFromFileAtPath(sVersionFilePath_Actual, OnVersionFileGetSuccess, OnVersionFileGetFailure));
            }
            else
            {
                Debug.LogError("VERSION CHECKING DISABLED - Proceeding to login phase");
                m_VersionCheckPopup.SetActive(false);
                PerformLoginRequest();
            }
        }

        if (!CorePersistent.Instance.IsGuestAccount)
            CurrentUser.instance.m_IsLoaded = false;

        // The first launch only records the key. On a later launch the advert can appear once, and
        // only before a fixed cutoff date; the key then moves to 2, so the check never runs again.
        if (!SecurePlayerPrefs.HasKey(BOOK1_AD_PP_KEY))
        {
            SecurePlayerPrefs.SetInt(BOOK1_AD_PP_KEY, 1);
        }
        else if (SecurePlayerPrefs.GetInt(BOOK1_AD_PP_KEY) == 1) // Can only see once
        {
            // We can only show the Book 1 on app launch if we are before Jan 13, 2015 (Book 2 release)
            DateTime spring6Ad1End = new DateTime(2015, 1, 13);
            DateTime today = DateTime.Now;

            if (DateTime.Compare(today, spring6Ad1End) < 0)
            {
                m_Book1PopupAd.SetActive(true);
            }

            SecurePlayerPrefs.SetInt(BOOK1_AD_PP_KEY, 2);
        }
    }

    void Start()
    {
        if (m_UpgradeGuestToFullAccountOnStart)
        {
            m_UpgradeGuestToFullAccountOnStart = false;
            UpgradeGuestToFullAccount();
        }
    }

    //-------------------------------------------------
    //[ Class Functions ]
    //-------------------------------------------------
    public IEnumerator GetDictFromFileAtPath(string a_FilePath, Action<Dictionary<string, string>> a_cbSuccessCallback, Action<string> a_ErrorCallback)
    {
        Debug.Log("Requesting file at: " + a_FilePath);
        // The using block disposes of the request after the callbacks have run, on every path,
        // including yield break.
        using (WWW www = new WWW(a_FilePath))
        {
            yield return www;

            // The try block logs exceptions and then passes them to the error callback, so the
            // caller can still proceed.
            try
            {
                // A transport error goes to the error callback, and the success callback is
                // skipped.
                if (!string.IsNullOrEmpty(www.error))
                {
                    if (a_ErrorCallback != null)
                        a_ErrorCallback(www.error);
                    yield break;
                }

                Dictionary<string, string> dictRetVal = JsonHelper.Deserialize<Dictionary<string, string>>(www.text);
                // A body that deserialises to null is reported as an error rather than passed on.
                if (dictRetVal != null)
                {
                    a_cbSuccessCallback(dictRetVal);
                }
                else
                {
                    a_ErrorCallback("www.text could not be deserialised into a dict<string,string>. Closing game");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including one thrown by the success callback, is logged and its
                // message forwarded to the error callback.
                Debug.LogError("Exception getting dict from file at path [" + a_FilePath + "], exception [" + ex + "].");
                if (a_ErrorCallback != null)
                    a_ErrorCallback(ex.Message);
            }
        }
    }

    //-------------------------------------------------
    //[ Version Check Callbacks ]
    //-------------------------------------------------
    private void OnVersionFileGetFailure(string a_ErrorMessage)
    {
        // A failed fetch does not block play: login proceeds as if the build were up to date.
        Debug.LogError("Unable to get build version file! Error:\n" + a_ErrorMessage);

        VersionUpToDate_Proceed();
    }

    private void OnVersionFileGetSuccess(Dictionary<string, string> a_dictResponseData)
    {
        // A response without the version key also counts as up to date.
        if (a_dictResponseData != null && a_dictResponseData.ContainsKey("androidVersion"))
        {
            string sLatestContentVersion = a_dictResponseData["androidVersion"];
            string sCurrentContentVersion = "1.6.6"; //<-- presently Android

            // The build's own version is a fixed string here. If the file lists a newer one, login
            // never starts and the popup keeps showing the message.
            if (Helper.IsVersionNewer(sLatestContentVersion, sCurrentContentVersion))
            {
                //this build is out of date, and should no longer allow playing of game.
                Debug.LogError("Current build version [" + sCurrentContentVersion + "] is older than the latest version [" + sLatestContentVersion + "] provided in the file!");
                ShowVersionOutOfDateMessage("Your app is out of date.\n\nPlease update to the latest version of [BCF5A9]Spirit Animals[-] to resume playing.");
                return;
            }
        }

        VersionUpToDate_Proceed();
    }

    /// <summary>
    /// Swaps the popup's default content for the message label; the popup itself stays active.
    /// </summary>
    private void ShowVersionOutOfDateMessage(string a_Message)
    {
        m_VersionCheckDefaultContent.SetActive(false);
        m_VersionCheckMessage.gameObject.SetActive(true);
        m_VersionCheckMessage.text = a_Message;
    }

    private void VersionUpToDate_Proceed()
    {
        m_VersionCheckPopup.SetActive(false);
        PerformLoginRequest();
    }

    private IEnumerator ExitGame(float a_fDelay = 10.0f)
    {
        yield return new WaitForSeconds(a_fDelay);
        JALVIBEXApplication.Quit();
    }


    //-------------------------------------------------
    //[ Class Functions ]
    //-------------------------------------------------
    void PerformLoginRequest()
    {
        //Login the guest account
        if (!CorePersistent.Instance.IsGuestAccount &&
            SecurePlayerPrefs.HasKey("iOSUserName") &&
            SecurePlayerPrefs.HasKey("iOSPassWord"))
        {
            // Reached only for a non-guest account with both stored credential keys.
            // OnLoginResponse closes this loading popup in both outcomes.
            m_LoadingPopup.Initialise("Logging in", "Logging in, please wait...");
            JALVIBEXServerManager.LoginRequest(SecurePlayerPrefs.GetString("iOSUserName"),
                                          SecurePlayerPrefs.GetString("iOSPassWord"),
                                          OnLoginResponse);
        }
        else
        {
            // Without stored credentials no login is tried and only the menu event is recorded.
            // OnLoginResponse also records it after either result.
            AppMeasurementBinding.SpiritAnimals_Mobile_MainMenu();
        }
    }

    public void SetupUserInfo()
    {
        m_LoggedInAsLabel.text = CorePersistent.Instance.m_iOSLoggedIn ? CorePersistent.Instance.m_WebUsername : "Not logged in";
        m_LogOutButton.SetActive(CorePersistent.Instance.m_iOSLoggedIn);
        // The upgrade button appears only for a logged-in guest, and log-out only when logged in.
        m_UpgradeGuestAccountButton.SetActive(CorePersistent.Instance.m_iOSLoggedIn && CorePersistent.Instance.IsGuestAccount);

        if (CorePersistent.Instance.m_iOSLoggedIn)
        {
            m_LoginButtonText.text = "PLAY THE GAME";
        }
        else
        {
            m_LoginButtonText.text = "PLAY THE GAME";
        }
    }

    void OnLoginResponse(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            // On success, the username, id and token are copied from CurrentUser into
            // CorePersistent before the labels are updated.
            CurrentUser.instance.OnLoginSuccessHandler(a_Response.m_ResponseDict);
            HideLoadingPopup();

            //respond to successful login
            Debug.Log("Finished getting your login details for login! Details are: [" + CurrentUser.instance.Username + "], id = [" + CurrentUser.instance.Id + "].");
            CorePersistent.Instance.SetUsername(CurrentUser.instance.Username);
            CorePersistent.Instance.SetUserID(CurrentUser.instance.Id);
            CorePersistent.Instance.SetToken(CurrentUser.instance.Token);
            CorePersistent.Instance.m_iOSLoggedIn = true;

            m_LoggedInAsLabel.text = CurrentUser.instance.Username;
            m_LogOutButton.SetActive(true);
            m_UpgradeGuestAccountButton.SetActive(CorePersistent.Instance.IsGuestAccount);
            //To toggle PLAY THE GAME vs PLAY SPIRIT ANIMALS
            m_LoginButtonText.text = "PLAY THE GAME";

            AppMeasurementBinding.SpiritAnimals_Mobile_MainMenu();

            //Reset the heartbeat timer.
            CorePersistent.Instance.ResetHeartbeatTimer();

            //Handle newsletter popup stuff now that we have all of our medals
            MedalFramework.FinishedLoadingMedals += OnGotMedals;
        }
        else
        {
            //Inform user that they need to login again
            HideLoadingPopup();
            // Logs out so the stored state matches the logged-out labels set below.
            CorePersistent.Instance.LogOut();
            SingleButtonPopup.Instance.InitPopup("Error logging in", "There was an error auto-logging in. Please try again.", "Okay");

            m_LoggedInAsLabel.text = "Not logged in";
            m_LogOutButton.SetActive(false);
            m_UpgradeGuestAccountButton.SetActive(false);
            AppMeasurementBinding.SpiritAnimals_Mobile_MainMenu();
        }
    }

    /// <summary>
    /// Unsubscribes first, so the handler runs once per login. While no newsletter registration is
    /// recorded, the first call only sets the counter to 1. A later call that finds it below 3 sets
    /// it to 3 and opens the newsletter window, so the window appears once, on the second such
    /// login.
    /// </summary>
    private void OnGotMedals()
    {
        MedalFramework.FinishedLoadingMedals -= OnGotMedals;

        if (!NewsletterSubscribe.m_NewsletterRegistered)
        {
            if (!SecurePlayerPrefs.HasKey(NEWSLETTER_PP_KEY)) //First time logged in
            {
                SecurePlayerPrefs.SetInt(NEWSLETTER_PP_KEY, 1);
            }
            else if (SecurePlayerPrefs.GetInt(NEWSLETTER_PP_KEY) < 3) //Second time logged in
            {
                SecurePlayerPrefs.SetInt(NEWSLETTER_PP_KEY, 3);
                m_LogInScreen.m_RegistrationScreen.m_NewsletterWindow.gameObject.SetActive(true);
            }
        }
    }

    public void ShowITunesBookPopup()
    {
        m_LoadingPopup.Initialise("Finding your book...", "Communicating with iTunes");
    }

    public void HideLoadingPopup()
    {
        m_LoadingPopup.gameObject.SetActive(false);
    }

    //-------------------------------------------------
    //[ Buttons ]
    //-------------------------------------------------
    public void LogOutPressed()
    {
        CorePersistent.Instance.LogOut();
        m_LogInScreen.gameObject.SetActive(false);
        m_LoggedInAsLabel.text = "Not logged in";
        m_LogOutButton.SetActive(false);
        m_UpgradeGuestAccountButton.SetActive(false);

        // Removing the stored credentials stops PerformLoginRequest from auto-logging in on the
        // next menu load.
        SecurePlayerPrefs.DeleteKey("iOSUserName");
        SecurePlayerPrefs.DeleteKey("iOSPassWord");

        CharacterSelection.loggedOutSinceStartingApp = true;

        m_LoginButtonText.text = "PLAY THE GAME";

        CorePersistent.Instance.SetGuestAccountStatus(false);
    }

    public void UpgradeGuestAccountPressed()
    {
        UpgradeGuestToFullAccount();
    }

    public void UpgradeGuestToFullAccount()
    {
        // The guest's save is loaded here too, as PlayPressed does: the migration reads it.
        JALVIBEXLocalSaveManager.LoadLocalSaveData();
        // Hiding through HideInitialScreen records the screen's state so
        // AttemptRevertToInitialScreen can bring it back.
        HideInitialScreen();
        m_LogInScreen.m_RegistrationScreen.InitialiseToMigrateGuestAccount();
    }

    /// <summary>
    /// Routing after the connectivity check: a user who is not logged in gets the log-in screen,
    /// and a guest without local save data goes to character creation. A guest with save data sees
    /// the registration prompt, which leads to character selection, and a full account goes
    /// straight to character selection.
    /// </summary>
    public void PlayPressed()
    {
        //If user has a non-guest account, we should always be allowed to proceed with the game.
        CorePersistent.DisableGuestAccountOverride();

        //If the user is a guest account, we should check that they have local data saved,
        //since this data is wiped after logout.
        //We need to try and load the data again, in case it was deleted.
        if (CorePersistent.Instance.IsGuestAccount)
        {
            if (JALVIBEXLocalSaveManager.LoadLocalSaveData())
            {
                Debug.LogError("Loading locally saved character");
            }
            else
            {
                Debug.LogError("Failed to load locally saved character, so making user create a new one");
            }
        }

        if (!InternetConnection.HasInternet())
        {
            SingleButtonPopup.Instance.InitPopup("No Internet Connection",
                                                 "Please check your internet connection and try again",
                                                 "Close");
        }
        else
        {
            AppMeasurementBinding.SpiritAnimals_Mobile_PlayTheGame();
            if (!CorePersistent.Instance.m_iOSLoggedIn)
            {
                HideInitialScreen();
                m_LogInScreen.gameObject.SetActive(true);
            }
            else
            {
                if ((CorePersistent.Instance.IsGuestAccount) &&
                    (!JALVIBEXLocalSaveManager.HasLocalSaveData))
                {
                    //if this is a new guest account, we should skip the character select and go straight to the "create character" scene:
                    Helper.LoadCreateCharacterScene();
                }
                else if (CorePersistent.Instance.IsGuestAccount)
                {
                    RegisterGuestAccountPopup.Instance.Open(null, Helper.LoadCharacterSelectionScene, REGISTER_GUEST_ACCOUNT_POPUP_OVERRIDE_TEXT);
                }
                else //currently logged in and has a full account.
                {
                    Helper.LoadCharacterSelectionScene();
                }
            }
        }
    }

    public void PrivacyPolicyPressed()
    {
        AppMeasurementBinding.SpiritAnimals_Mobile_PrivacyPolicy();
    }

    /// <summary>
    /// Re-shows the initial screen only if it was visible when last hidden, and at most once per
    /// hide.
    /// </summary>
    public void AttemptRevertToInitialScreen()
    {
        if (m_InitialScreenPrevState)
        {
            m_InitialScreen.SetActive(true);
            m_InitialScreenPrevState = false;
        }
    }

    public void UsernamePressed()
    {
        if (!CorePersistent.Instance.m_iOSLoggedIn)
        {
            HideInitialScreen();
            m_LogInScreen.gameObject.SetActive(true);
        }
    }

    public void HideInitialScreen(bool a_Override = false)
    {
        // Records visibility before hiding. a_Override makes a later revert re-show the screen
        // even if it was already hidden.
        m_InitialScreenPrevState = m_InitialScreen.gameObject.activeInHierarchy || a_Override;
        m_InitialScreen.SetActive(false);
    }

    public void QuitGame()
    {
        JALVIBEXApplication.Quit();
    }

    public void OnHorizonAdClicked()
    {
        OpenHorizonLink();
    }

    public void OnShadowHouseAdClicked()
    {
        OpenShadowHouseLink();
    }

    private void OpenHorizonLink()
    {
        const string HORIZON_PLAY_STORE_LINK = "market://details?id=com.example.Horizon";

        Debug.Log("Opening link to Horizon Application");
        Application.OpenURL(HORIZON_PLAY_STORE_LINK);
    }

    private void OpenShadowHouseLink()
    {
        const string SHADOW_HOUSE_PLAY_STORE_LINK = "market://details?id=com.example.ShadowHouse";

        Debug.Log("Opening link to shadow house application");
        Application.OpenURL(SHADOW_HOUSE_PLAY_STORE_LINK);
    }
}
