/*
 * Keeps one process-wide PlayerData in a static field and builds it once the database download
 * finishes. Outside server mode it loads the PlayerPrefs save; in server mode it starts from
 * defaults. The component survives scene loads. Static events relay the current instance's save,
 * load and level-up events, so listeners stay attached even when Reset or Reinitialise swaps in a
 * new PlayerData.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;

public class PersistentPlayerData : MonoBehaviour
{
    public static PlayerData m_PlayerData;
    /// <summary>
    /// Guards Initialise so repeated calls keep the existing instance; only Reinitialise clears it
    /// before rebuilding.
    /// </summary>
    private static bool m_Initialised = false;

    public static event Action<PlayerData> OnAboutToSave;

    public static event Action<Dictionary<string, string>> OnJustLoadedSaveGame;

    public static event Action OnPlayerDataLoaded;

    public static event Action OnLevelUp;



    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }


    void OnEnable()
    {
        DatabaseUpdater.DatabaseDownloaded += DatabaseDownloaded;
    }

    void OnDisable()
    {
        DatabaseUpdater.DatabaseDownloaded -= DatabaseDownloaded;
    }

    /// <summary>
    /// Unsubscribes itself before initialising so a later download does not rebuild the player data
    /// through this path.
    /// </summary>
    void DatabaseDownloaded()
    {
        Debug.Log("The database just loaded - going to load up persistent player data now!");
        DatabaseUpdater.DatabaseDownloaded -= DatabaseDownloaded;
        Initialise();
    }

    public static void Reinitialise()
    {
        m_Initialised = false;
        Initialise();
    }

    public static void Initialise()
    {
        if (!m_Initialised)
        {
            m_Initialised = true;
            m_PlayerData = new PlayerData();
            m_PlayerData.OnAboutToSave += OnPlayerAboutToSave;
            m_PlayerData.OnJustLoadedSaveGame += OnPlayerJustLoadedSaveGame;
            m_PlayerData.OnPlayerDataLoaded += OnPlayerDataWasLoaded;

            // In server mode the local PlayerPrefs save is skipped, so the instance starts from
            // defaults and waits for the server. An absent or empty "saveString" also takes the
            // default path.
            string saveString = (Helper.IsUsingServer == false) ? PlayerPrefs.GetString("saveString", String.Empty) : null;

            if (saveString != null && saveString != String.Empty)
            {
                m_PlayerData.Start(saveString);
            }
            else
            {
                m_PlayerData.Start();
            }

            // Hooked after Start because both Start overloads replace m_PlayerCombat; a handler
            // attached earlier would sit on the discarded object.
            m_PlayerData.m_PlayerCombat.OnLevelUp += OnLevelUpEvent;
        }
    }

    public static void Reset()
    {
        // Destroy unhooks the appearance delegate first, so the old instance stops receiving
        // updates. The new instance gets the same event forwarding and level-up wiring that
        // Initialise sets up.
        m_PlayerData.Destroy();
        m_PlayerData = new PlayerData();
        m_PlayerData.OnAboutToSave += OnPlayerAboutToSave;
        m_PlayerData.OnJustLoadedSaveGame += OnPlayerJustLoadedSaveGame;
        m_PlayerData.OnPlayerDataLoaded += OnPlayerDataWasLoaded;
        m_PlayerData.Start();
        // Same ordering as in Initialise: the level-up hook must follow Start, which swaps in
        // default combat data.
        m_PlayerData.m_PlayerCombat.OnLevelUp += OnLevelUpEvent;
    }

    /// <summary>
    /// Relays the instance event through the static one, so subscribers don't need to rebind when
    /// m_PlayerData is replaced.
    /// </summary>
    private static void OnPlayerAboutToSave(PlayerData a_PlayerData)
    {
        if (OnAboutToSave != null)
        {
            OnAboutToSave(a_PlayerData);
        }
    }

    private static void OnPlayerJustLoadedSaveGame(Dictionary<string, string> a_Dict)
    {
        if (OnJustLoadedSaveGame != null)
        {
            OnJustLoadedSaveGame(a_Dict);
        }
    }

    private static void OnPlayerDataWasLoaded()
    {
        if (OnPlayerDataLoaded != null)
        {
            OnPlayerDataLoaded();
        }
    }

    private static void OnLevelUpEvent()
    {
        if (OnLevelUp != null)
        {
            OnLevelUp();
        }
    }
}
