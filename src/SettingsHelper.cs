/*
 * Static store of per-user boolean settings, each kept in a field, an event and a PlayerPrefs
 * entry. Each entry is keyed by CurrentUser.instance.Id plus a constant. The static constructor
 * loads the stored values through the public setters, so CurrentUser.instance must be ready at
 * first touch. Setters raise their event only when the value changes, but always write
 * PlayerPrefs. The council name is not kept in PlayerPrefs; on change it sends the settings JSON
 * to the server or the local save manager, depending on guest status.
 */
using UnityEngine;

using System;

public static class SettingsHelper
{
    /// <summary>
    /// Prefixed with the user ID, so user "42" reads chat from "42EnableChatPPrefs".
    /// </summary>
    public const string NOTIFICATIONS_PLAYER_PREFS_KEY = "NotificationsBoolPPrefs";
    public const string QUICK_QUICK_NAV_PLAYER_PREFS_KEY = "QuickQuickNavPPrefs";
    public const string ENABLE_CHAT_PLAYER_PREFS_KEY = "EnableChatPPrefs";
    public const string QUEST_3D_ARROW_PLAYER_PREFS_KEY = "Quest3DArrowPPrefs";
    public const string SAVED_COUNCIL_PLAYER_PREFS_KEY = "CouncilPPrefs";

    public const bool DEFAULT_NOTIFICATIONS = true;
    public const bool DEFAULT_QUICK_QUICK_NAV = false;
    public const bool DEFAULT_ENABLE_CHAT = true;
    public const bool DEFAULT_3D_QUEST_ARROW = true;

    /// <summary>
    /// Field initializers run before the static constructor; a stored value equal to the
    /// initializer raises no event.
    /// </summary>
    private static bool m_DisplayNotifications = true;
    private static bool m_QuickQuickNav;
    private static bool m_EnableChat = true;
    private static bool m_Quest3DArrow = true;
    private static string m_SavedCouncilName;

    /// <summary>
    /// Any access, even subscribing to an event, runs this first, so no handler is attached yet
    /// when these setters fire. The setters also write the values back, so the keys exist
    /// afterwards.
    /// </summary>
    static SettingsHelper()
    {
        DisplayNotifications = LocallySavedDisplayNotifications;
        QuickQuickNav = LocallySavedQuickQuickNav;
        EnableChat = LocallySavedEnableChat;
        Quest3DArrow = LocallySaved3DQuestArrow;
    }

    public static event Action<bool> OnNotificationsChanged;
    public static event Action<bool> OnQuickQuickNavChanged;
    public static event Action<bool> OnEnableChatChanged;
    public static event Action<bool> OnQuest3DArrowChanged;

    /// <summary>
    /// Each helper raises its event only when it has subscribers.
    /// </summary>
    private static void OnNotificationsChangedEvent( bool a_Value ) { if( OnNotificationsChanged != null ) OnNotificationsChanged( a_Value ); }
    private static void OnQuickQuickNavChangedEvent( bool a_Value ) { if( OnQuickQuickNavChanged != null ) OnQuickQuickNavChanged( a_Value ); }
    private static void OnEnableChatChangedEvent( bool a_Value ) { if( OnEnableChatChanged != null ) OnEnableChatChanged( a_Value ); }
    private static void OnQuest3DArrowChangedEvent( bool a_Value ) { if( OnQuest3DArrowChanged != null ) OnQuest3DArrowChanged( a_Value ); }

    public static bool DisplayNotifications
    {
        get { return m_DisplayNotifications; }
        set 
        { 
            if( value != m_DisplayNotifications ) 
            {
                m_DisplayNotifications = value;
                OnNotificationsChangedEvent( value );
            }

            // Written even when unchanged, under whichever user is current at the time of the set.
            LocallySavedDisplayNotifications = value;
        }
    }

    public static bool QuickQuickNav
    {
        get { return m_QuickQuickNav; }
        set
        {
            if( value != m_QuickQuickNav )
            {
                m_QuickQuickNav = value;
                OnQuickQuickNavChangedEvent( value );
            }

            LocallySavedQuickQuickNav = value;
        }
    }

    public static bool EnableChat
    {
        get { return m_EnableChat; }
        set
        {
            if( value != m_EnableChat )
            {
                m_EnableChat = value;
                OnEnableChatChangedEvent( value );
            }

            LocallySavedEnableChat = value;
        }
    }

    public static bool Quest3DArrow
    {
        get { return true; }
        set
        {
            if( value != m_Quest3DArrow )
            {
                m_Quest3DArrow = value;
                OnQuest3DArrowChangedEvent( value );
            }

            LocallySaved3DQuestArrow = value;
        }
    }

    /// <summary>
    /// Skips the setter, so loading a saved name neither logs nor uploads the settings.
    /// </summary>
    public static void SetSavedCouncilNameFromSaveData( string a_SavedCouncilName )
    {
        m_SavedCouncilName = a_SavedCouncilName;
    }

    public static string SavedCouncilName
    {
        get { return m_SavedCouncilName; }
        set
        {
            // Setting the same name does nothing. A change sends the full settings JSON, through
            // the server manager for accounts and the local save manager for guests.
            if( value != m_SavedCouncilName )
            {
                Debug.Log( "Saved Council Name just changed from [" + m_SavedCouncilName + "] to [" + value + "]." );

                m_SavedCouncilName = value;

                if( !CorePersistent.Instance.IsGuestAccount )
                {
                    JALVIBEXServerManager.UpdateProfileSettings( PlayerSettingsLoader.instance.SettingsToJSON(), null );
                }
                else
                {
                    JALVIBEXLocalSaveManager.UpdateProfileSettings( PlayerSettingsLoader.instance.SettingsToJSON(), null );
                }
            }
        }
    }

    private static bool GetPlayerPrefsBool( string a_Key, bool a_DefaultValue )
    {
        // Only a stored 1 reads as true; other ints read as false, and a missing key yields the
        // default.
        return PlayerPrefs.HasKey( a_Key ) ? ( PlayerPrefs.GetInt( a_Key ) == 1 ) : a_DefaultValue;
    }

    private static void SetPlayerPrefsBool( string a_Key, bool a_Value )
    {
        PlayerPrefs.SetInt( a_Key, a_Value ? 1 : 0 );
    }

    public static bool LocallySavedDisplayNotifications
    {
        get
        {
            // The key is rebuilt on every access, so after a user switch these read the new user's
            // values, while the cached fields keep what was loaded at first access.
            string _key = CurrentUser.instance.Id + NOTIFICATIONS_PLAYER_PREFS_KEY;
            return GetPlayerPrefsBool( _key, DEFAULT_NOTIFICATIONS );
        }

        set
        {
            string _key = CurrentUser.instance.Id + NOTIFICATIONS_PLAYER_PREFS_KEY;
            SetPlayerPrefsBool( _key, value );
        }
    }

    public static bool LocallySavedQuickQuickNav
    {
        get
        {
            string _key = CurrentUser.instance.Id + QUICK_QUICK_NAV_PLAYER_PREFS_KEY;
            return GetPlayerPrefsBool( _key, DEFAULT_QUICK_QUICK_NAV );
        }

        set
        {
            string _key = CurrentUser.instance.Id + QUICK_QUICK_NAV_PLAYER_PREFS_KEY;
            SetPlayerPrefsBool( _key, value );
        }
    }

    public static bool LocallySavedEnableChat
    {
        get
        {
            string _key = CurrentUser.instance.Id + ENABLE_CHAT_PLAYER_PREFS_KEY;
            return GetPlayerPrefsBool( _key, DEFAULT_ENABLE_CHAT );
        }

        set
        {
            string _key = CurrentUser.instance.Id + ENABLE_CHAT_PLAYER_PREFS_KEY;
            SetPlayerPrefsBool( _key, value );
        }
    }

    public static bool LocallySaved3DQuestArrow
    {
        get
        {
            string _key = CurrentUser.instance.Id + QUEST_3D_ARROW_PLAYER_PREFS_KEY;
            return GetPlayerPrefsBool( _key, DEFAULT_3D_QUEST_ARROW );
        }

        set
        {
            string _key = CurrentUser.instance.Id + QUEST_3D_ARROW_PLAYER_PREFS_KEY;
            SetPlayerPrefsBool( _key, value );
        }
    }
}
