/*
 * Holds the music, sound-effect and dialogue volumes in static fields, and raises a change event
 * when a setter actually alters one. Every setter also writes its value to PlayerPrefs under a key
 * prefixed with the current account id. The static constructor loads the saved values through
 * those same setters. Callers can subscribe to the events and read or set the properties in any
 * order, because the constructor always runs first.
 */
using System;
using UnityEngine;

/// <summary>
/// Contains different floating volumes useful for components.
/// </summary>
public static class AudioHelper 
{
	public const string MUSIC_VOLUME_PLAYER_PREFS_KEY = "MusicVolumePPrefs";
    public const string SFX_VOLUME_PLAYER_PREFS_KEY = "SfxVolumePPrefs";
    public const string DIALOGUE_VOLUME_PLAYER_PREFS_KEY = "DialogueVolumePPrefs";

    public const float DEFAULT_MUSIC_VOLUME = 0.25f;
    public const float DEFAULT_SFX_VOLUME = 0.75f;
    public const float DEFAULT_DIALOGUE_VOLUME = 1.0f;

    private static float m_MusicVolume = DEFAULT_MUSIC_VOLUME;
    private static float m_SFXVolume = DEFAULT_SFX_VOLUME;
    /// <summary>
    /// This starts equal to DEFAULT_DIALOGUE_VOLUME, so the constructor's first setter call raises
    /// a change only when the saved value differs.
    /// </summary>
    private static float m_DialogueVolume = 1.0f;

    public static event Action<float, float> OnMusicVolumeChanged;//current val, prev val
    public static event Action<float, float> OnSFXVolumeChanged;
    public static event Action<float, float> OnDialogueVolumeChanged;

    private static void OnMusicVolumeChangedEvent(float a_CurrentValue, float a_PrevValue)
    {
        if (OnMusicVolumeChanged != null)
            OnMusicVolumeChanged(a_CurrentValue, a_PrevValue);
    }

    private static void OnSFXVolumeChangedEvent(float a_CurrentValue, float a_PrevValue)
    {
        if (OnSFXVolumeChanged != null)
            OnSFXVolumeChanged(a_CurrentValue, a_PrevValue);
    }

    private static void OnDialogueVolumeChangedEvent(float a_CurrentValue, float a_PrevValue)
    {
        if (OnDialogueVolumeChanged != null)
            OnDialogueVolumeChanged(a_CurrentValue, a_PrevValue);
    }

    /// <summary>
    /// Uses exact float comparison, so any volume that differs from its default makes this true.
    /// For example, music at 0.3 against the default 0.25 returns true.
    /// </summary>
    public static bool IsVolumeNonConform
    {
        get
        {
            if (MusicVolume != DEFAULT_MUSIC_VOLUME)
                return true;

            if (SFXVolume != DEFAULT_SFX_VOLUME)
                return true;

            if (DialogueVolume != DEFAULT_DIALOGUE_VOLUME)
                return true;

            return false;
        }
    }

    /// <summary>
    /// This runs before any static member is first used, including event subscription, so change
    /// events raised here have no listeners yet. CurrentUser.instance must already be available at
    /// this point because the saved-volume keys need it.
    /// </summary>
    static AudioHelper()
    {
        MusicVolume = LocallySavedMusicVolume;
        SFXVolume   = LocallySavedSFXVolume;
        DialogueVolume = LocallySavedDialogueVolume;
    }

    public static float MusicVolume
    {
        get
        {
            return m_MusicVolume;
        }
        set
        {
            float prevVal = MusicVolume;
            // The event fires only on a real change and passes (new, previous). For example, going
            // from 0.25 to 0.5 raises (0.5, 0.25). The value is saved to PlayerPrefs even when it
            // is unchanged.
            if (prevVal != value)
            {
                m_MusicVolume = value;
                OnMusicVolumeChangedEvent(m_MusicVolume, prevVal);
            }

            LocallySavedMusicVolume = value;
        }
    }

    public static float SFXVolume
    {
        get
        { 
            return m_SFXVolume;
        }
        set
        {
            float prevVal = SFXVolume;
            
            if(prevVal != value)
            {
                m_SFXVolume = value;
                OnSFXVolumeChangedEvent(m_SFXVolume, prevVal);   
            }

            LocallySavedSFXVolume = value;
        }
    }

    public static float DialogueVolume
    {
        get
        {
            return m_DialogueVolume;
        }
        set
        {
            float prevVal = DialogueVolume;

            if (prevVal != value)
            {
                m_DialogueVolume = value;
                OnDialogueVolumeChangedEvent(m_DialogueVolume, prevVal);
            }

            LocallySavedDialogueVolume = value;
        }
    }


    /// <summary>
    /// Prefixing every key with the account id keeps volumes separate per account. For example, id
    /// "42" gives the key "42MusicVolumePPrefs".
    /// </summary>
    private static string UniqueAccountIdentifier
    {
        get
        {
            return CurrentUser.instance.Id;
        }
    }

    /// <summary>
    /// Returns the saved volume or DEFAULT_MUSIC_VOLUME by default.
    /// </summary>
    /// <value>The locally saved music volume.</value>
    public static float LocallySavedMusicVolume
    {
        get
        {
			string key = UniqueAccountIdentifier + MUSIC_VOLUME_PLAYER_PREFS_KEY;
			
            // Returns the default when nothing has been saved under this account's key.
            return PlayerPrefs.GetFloat(key, DEFAULT_MUSIC_VOLUME);
        }

        set
        {
            string key = UniqueAccountIdentifier + MUSIC_VOLUME_PLAYER_PREFS_KEY;
			
            PlayerPrefs.SetFloat(key, value);
        }
    }

    public static float LocallySavedSFXVolume
    {
        get
        {
			string key = UniqueAccountIdentifier + SFX_VOLUME_PLAYER_PREFS_KEY;
			
            return PlayerPrefs.GetFloat(key, DEFAULT_SFX_VOLUME);
        }

        set
        {
            string key = UniqueAccountIdentifier + SFX_VOLUME_PLAYER_PREFS_KEY;
			
            PlayerPrefs.SetFloat(key, value);
        }
    }

    public static float LocallySavedDialogueVolume
    {
        get
        {
            string key = UniqueAccountIdentifier + DIALOGUE_VOLUME_PLAYER_PREFS_KEY;

            return PlayerPrefs.GetFloat(key, DEFAULT_DIALOGUE_VOLUME);
        }

        set
        {
            string key = UniqueAccountIdentifier + DIALOGUE_VOLUME_PLAYER_PREFS_KEY;

            PlayerPrefs.SetFloat(key, value);
        }
    }
}
