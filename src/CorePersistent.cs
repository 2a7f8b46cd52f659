/*
 * Keeps session and login state in one scene object that survives level loads and is reached
 * through the static Instance. On Start it points downloads and the server API at fixed addresses.
 * Login details then arrive through SetUsername, SetUserID and SetToken, either from the build
 * login callback or forwarded by WebGLHelper, and the third of these raises LoggedIn. Every Update
 * drives an online-status heartbeat while the current user is logged in. It also counts owned
 * books from a server digitization check, and tracks a guest-account flag that can be overridden
 * statically or read from stored preferences.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.BelteMex.SpiritAnimals.AddOnGames.Multiplayer.MiniGames.FindTheGoldenBeast;

public class CorePersistent : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and, if still null, found lazily by Instance.
    /// </summary>
    private static CorePersistent m_Instance = null;
    public static bool m_IsApplicationQuitting = false;

    //user data
    public string m_Username = null;
    public bool m_VaultFromGame = false;

    //login state
    public string m_WebAPIUrl = null;
    public string m_WebUsername = null;
    public string m_WebUserID = null;
    public string m_WebToken = null;
    public float m_WebVolume = 0f;
    public bool m_WebDigitized = false;
    public bool m_WebInitialised = false;
    public bool m_LoginInitialised = false;
    public bool m_HasLoadedCheatSave = false;
    private int m_UnlockedBooks = 0;
    private bool m_TryingToLoadLevel = false;
    public bool m_IsInBlankScene = false;
    public bool m_FailedWebAuth = false;
    private float m_Timer = 0f;
    /// <summary>
    /// Seconds since the last online-status report; a value above 120 or below zero means a report
    /// is due on the next logged-in Update.
    /// </summary>
    private float heartbeat_Timer;

    public bool m_iOSLoggedIn = false;

    public const int TOTAL_DETAILS_REQ = 3;
    /// <summary>
    /// Counts calls to the three detail setters; LoggedIn fires only when this reaches exactly
    /// TOTAL_DETAILS_REQ.
    /// </summary>
    private int m_DetailsReceivedCount = 0;

    private bool m_HasStartedLogin = false;

    public bool m_LogInResultFound = false;
    public bool m_CheatLoginAsVaultReadOnly = false;

    public event System.Action LoggedIn;

    //public wrappers 
    //EzGUI Custom Button volume (0 = Full Volume, 1 = 0 Volume)
    public float ezguiButtonVolumeMultiplier = .5f;

    public int m_GameIndex = 1;

    public float m_TimeOut = 10f;

    //Shader used to render the equipped item in the player view hub screen
    public Shader m_PlayerEquipmentEffectShader = null;

    //This var will be used to tell if they are using a guest account for reload from MainMenu
    private static bool m_DoOverrideIsGuestAccount = false;
    /// <summary>
    /// Value returned by IsGuestAccount while m_DoOverrideIsGuestAccount is set; both are static,
    /// so they outlast scene loads and instances.
    /// </summary>
    private static bool m_IsGuestAccountOverride = false;
    private bool m_isGuestAccount = false;

    public string m_PlusSessionHackToken = string.Empty;

    [ContextMenu("Test Load DB Coroutine")]
    public void TestLoadDBCoroutine()
    {
        string l_Path = DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER;
        StartCoroutine(SpiritAnimalsDatabaseData.LoadFromJsonSplitFilesCoroutine(l_Path, true));
    }

    public static CorePersistent Instance
    {
        get
        {
            // If the _instance hasn't been set yet, we grab it from the scene!
            // This will probably at most run only on the first call to the Instance.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(CorePersistent)) as CorePersistent;
            }
            return m_Instance;
        }
    }

    void Awake()
    {
        heartbeat_Timer = 10f;
        // Each Awake takes over m_Instance, so the most recently awakened copy is the one Instance
        // returns, and DontDestroyOnLoad keeps it through level loads.
        m_Instance = this;
        DontDestroyOnLoad(gameObject);

        Debug.Log("This build version number is [1.6.6] with photon version [1.9.0].");

        I18nManager.StaticLanguage = new I18nLanguage(
            "English-Touch",
            "en_US-Touch"
        );
    }

    void OnLevelWasLoaded(int a_Level)
    {
        if (JALVIBEXApplication.loadedLevelName == "scPetLair")
        {
            AppMeasurementBinding.SpiritAnimals_Game_YourRoom();
        }
        else if (JALVIBEXApplication.loadedLevelName == "scQuickNavWindow" || Helper.InCourtyardScene())
        {
            AppMeasurementBinding.SpiritAnimals_Game_Courtyard();
            // Setting the timer to float.MaxValue makes the next logged-in Update send the online
            // status at once.
            ResetHeartbeatTimer();
        }

        PlayerCombatant.ResetMouseMovementBlocker();
    }

    void OnApplicationQuit()
    {
        m_IsApplicationQuitting = true;
    }

    /// <summary>
    /// True when the API address contains .dev or the page address contains game-test or game_test;
    /// m_WebAPIUrl must already be set, which Start does.
    /// </summary>
    public bool IsDev5Build()
    {
        if (m_WebAPIUrl.Contains(".dev"))
        {
            return true;
        }
        if (Application.absoluteURL.Contains("game-test") ||
            Application.absoluteURL.Contains("game_test"))
        {
            return true;
        }
        return false;
    }

    public bool IsQABuild()
    {
        if (m_WebAPIUrl.Contains(".qa"))
        {
            return true;
        }
        return false;
    }

    void Start()
    {
        Debug.Log("SENT OFF LOGIN REQUESTS");

        // The download address is set first so that the editor address below can replace it in
        // cheat mode.
        SetDownloadUrl("http://game-downloads.example");
        // Also clears m_FailedWebAuth, sets m_WebInitialised and hands the address to the server
        // manager as its request prefix.
        SetApiUrl(m_WebBuildApiUrl);

        //If we are in our "cheat" test mode set the download url for Unity Editor so that loading / saving chests works
        if (m_CheatLoginForWebBuild)
        {
            SetDownloadUrl(Constants.GetDownloadUrlInEditor());
        }

        //do not want to register to server here, we want to do this after logged in....
        SetupNotifications();
    }

    //For fast external build testing - this must be set in the inspector
    public bool m_CheatLoginForWebBuild = true;
    public string m_WebBuildUsername = "test_user";
    public string m_WebBuildPassword = "PASSWORD_PLACEHOLDER";
    public string m_WebBuildApiUrl = "http://www.qa.game-api.example:8080/";

    public void ManualLogIn()
    {
        // The result arrives later in WebBuildLoggedInComplete.
        JALVIBEXServerManager.LoginRequest(m_WebBuildUsername, m_WebBuildPassword, WebBuildLoggedInComplete);
    }

    private void WebBuildLoggedInComplete(bool a_Success, ServerResponse a_Response)
    {
        bool l_Success = false;
        if (a_Success)
        {
            Debug.Log("Login Successful!");

            try
            {
                // Parses the response into CurrentUser; an exception here or in the setters below
                // leaves l_Success false.
                CurrentUser.instance.OnLoginSuccessHandler(a_Response.m_ResponseDict);

                //sets the properties
                SetUsername(CurrentUser.instance.Username);
                // Each of the three setters increments m_DetailsReceivedCount, so starting from a
                // count of zero the third call raises LoggedIn.
                SetUserID(CurrentUser.instance.Id);
                SetToken(CurrentUser.instance.Token);

                l_Success = true;

                Debug.Log("Finished getting your login details for web auto-login! Details are: [" + CurrentUser.instance.Username + "], id = [" + CurrentUser.instance.Id + "].");
            }
            catch (Exception ex)
            {
                Debug.LogError("An exception occured when trying to parse login response. Exception: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("There was an error logging in. Error: " + a_Response.m_Error);
        }

        // Any failure, whether in the request or in parsing, clears the build credentials and
        // sends the player to the main menu.
        if (!l_Success)
        {
            m_WebBuildUsername = string.Empty;
            m_WebBuildPassword = string.Empty;

            LoadMainMenu();
        }
    }

    public static void LoadMainMenu()
    {
        JALVIBEXApplication.LoadLevelThroughBlank("scMainMenu");
    }


    private void DoLoggedIn()
    {
        // Login is marked done before subscribers run, so LoggedIn handlers already see
        // m_LoginInitialised as true.
        m_LoginInitialised = true;

        if (LoggedIn != null)
        {
            LoggedIn();
        }
    }
    public void SetUsername(string a_Username)
    {
        Debug.Log("GOT USERNAME = [" + a_Username + "]");
        m_WebUsername = a_Username;

        m_DetailsReceivedCount++;
        // Uses equality, so a fourth detail call after login does not raise LoggedIn again, and
        // the order of the three setters does not matter. Example: SetToken, SetUsername,
        // SetUserID move the count to 1, 2, 3, and LoggedIn fires on SetUserID.
        if (m_DetailsReceivedCount == TOTAL_DETAILS_REQ)
        {
            DoLoggedIn();
        }
    }

    public void SetUserID(string a_ID)
    {
        Debug.Log("GOT USER ID = [" + a_ID + "]");
        m_WebUserID = a_ID;

        m_DetailsReceivedCount++;
        if (m_DetailsReceivedCount == TOTAL_DETAILS_REQ)
        {
            DoLoggedIn();
        }
    }

    public void SetToken(string a_Token)
    {
        Debug.Log("GOT TOKEN");
        m_WebToken = a_Token;

        m_DetailsReceivedCount++;
        if (m_DetailsReceivedCount == TOTAL_DETAILS_REQ)
        {
            DoLoggedIn();
        }
    }

    private void SetVolume(float a_Volumes)
    {
        m_WebVolume = a_Volumes;
    }

    private void SetApiUrl(string a_URL)
    {
        m_FailedWebAuth = false;
        m_WebAPIUrl = a_URL;
        m_WebInitialised = true;

        JALVIBEXServerManager.SetUrlPrefix(m_WebAPIUrl);
    }

    private void SetDownloadUrl(string a_DownloadUrl)
    {
        Debug.Log("!!! Got Download URL of [" + a_DownloadUrl + "].");
        Constants.DownloadURL = a_DownloadUrl;
    }

    public void GlobalLoadLevel(string a_LevelToLoad)
    {
        // Once the branch below sets m_TryingToLoadLevel, this method returns without loading on
        // every later call, since nothing in this class clears it.
        if (m_TryingToLoadLevel == false)
        {
            if (JALVIBEXApplication.CanStreamedLevelBeLoaded("scBlank"))
            {
                JALVIBEXApplication.LoadLevelThroughBlank(a_LevelToLoad);
                m_IsInBlankScene = true;
            }
            else
            {
                m_TryingToLoadLevel = true;
            }
        }
    }

    public void ResetHeartbeatTimer()
    {
        heartbeat_Timer = float.MaxValue;
    }

    private void OnlineHeartbeatEvent()
    {
        if (CurrentUser.instance != null)
        {
            if (CurrentUser.instance.isLoggedIn())
            {
                // Sending resets the timer to zero, which gives one report roughly every two
                // minutes. Example: starting from Awake's 10, about 110 seconds of logged-in
                // frames pass before the first report. After ResetHeartbeatTimer, the report goes
                // out on the next frame.
                if (heartbeat_Timer > 120f || heartbeat_Timer < 0f)
                {
                    JALVIBEXServerManager.SetOnlineStatus(10, "playing game", null);
                    heartbeat_Timer = 0f;
                }
                else
                {
                    heartbeat_Timer += Time.deltaTime; // rather than putting this in UpdateEvent which is executed for every object in scene, put in a global event call at the beginning of Update.
                }
            }
        }
    }

    void Update()
    {
        //Report that user is online (every 2 minutes)
        OnlineHeartbeatEvent();
    }


    //estirnally used to force user to login again
    public void LogOut()
    {
        // Clears only the stored web details and the iOS flag; m_DetailsReceivedCount and
        // m_LoginInitialised keep their values.
        m_WebUsername = string.Empty;
        m_WebUserID = string.Empty;
        m_WebBuildPassword = string.Empty;
        m_WebToken = string.Empty;
        m_iOSLoggedIn = false;
    }

    private void SetupNotifications()
    {
    }


    public void CheckDigitizationStatus()
    {
        // The reply is handled in OnCheckDigitizationStatusResult, which recounts the owned books
        // from zero.
        JALVIBEXServerManager.CheckDigitizationStatus(OnCheckDigitizationStatusResult);
    }

    private void OnCheckDigitizationStatusResult(bool a_Success, ServerResponse a_Response)
    {
        if (a_Success)
        {
            // reset unlocked books
            m_UnlockedBooks = 0;

            try
            {
                // Each entry must hold already_owned as a bool. A missing key or another type
                // throws and is caught below, leaving the count at the books tallied before that
                // entry.
                Dictionary<string, object>[] l_Array = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(a_Response.m_ResponseDict);

                foreach (Dictionary<string, object> l_Dict in l_Array)
                {
                    if ((bool)l_Dict["already_owned"])
                    {
                        m_UnlockedBooks++;
                    }
                    Debug.Log("Player has DIGITIZABLE: id = " + l_Dict["id"] + ", name = " + l_Dict["name"] + ", already owned = " + l_Dict["already_owned"]);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while parsing digitization response dictionary. Exception: " + ex.Message);
            }
        }
        else
        {
            Debug.LogError("Error checking digitization status. Error: " + a_Response.m_Error);
        }
    }

    public int GetNumberOfUnlockedBooks()
    {
        return m_UnlockedBooks;
    }

    public void BookUnlocked()
    {
        // Adds one locally without asking the server; the next successful status check replaces
        // this count.
        m_UnlockedBooks++;
    }

    public static void DisableGuestAccountOverride()
    {
        m_DoOverrideIsGuestAccount = false;
    }

    public static void EnableGuestAccountOverride(bool a_ForceGuestAccount)
    {
        m_DoOverrideIsGuestAccount = true;
        m_IsGuestAccountOverride = a_ForceGuestAccount;
    }

    public bool IsGuestAccount
    {
        get
        {
            // The static override takes precedence over both the instance flag and the stored
            // preference.
            if (m_DoOverrideIsGuestAccount)
            {
                return m_IsGuestAccountOverride;
            }

            // Otherwise the in-memory flag or any stored value above zero marks a guest, so a
            // guest flag saved in an earlier run still counts.
            if (m_isGuestAccount || SecurePlayerPrefs.GetInt("IsGuestAccount", 0, false) > 0)
            {
                return true;
            }
            return false;
        }
    }

    //Setter
    public void SetGuestAccountStatus(bool a_activeStatus)
    {
        m_isGuestAccount = a_activeStatus;
        // The iOS login flag follows the guest status, and the status is also stored as 1 or 0 so
        // that IsGuestAccount can read it back later.
        m_iOSLoggedIn = a_activeStatus;
        if (a_activeStatus)
        {
            SecurePlayerPrefs.SetInt("IsGuestAccount", 1);
        }
        else
        {
            SecurePlayerPrefs.SetInt("IsGuestAccount", 0);
        }
    }
}
