using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Player settings loader.
/// </summary>
public class PlayerSettingsLoader : MonoBehaviour {
    /// <summary>
    /// Instance
    /// </summary>
    private static PlayerSettingsLoader _instance = null;

    private static bool m_NewGameFired = false;

    /// <summary>
    /// Instance
    /// </summary>
    public static PlayerSettingsLoader instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (PlayerSettingsLoader)FindObjectOfType(typeof(PlayerSettingsLoader));
            }
            return _instance;
        }
    }

    /// <summary>
    /// Awake.
    /// </summary>
    void Awake()
    {
        _instance = this;

        if (SecurePlayerPrefs.HasKey("CombatDebug") == true)
        {
#if UNITY_IPHONE || UNITY_ANDROID
			// ---- iOS/Android ----
			CheatManager.m_DebugCombatInfo = (SecurePlayerPrefs.GetInt("CombatDebug") == 1) ? true : false;

#else
            // ---- Windows ----
            CheatManager.m_DebugCombatInfo = (SecurePlayerPrefs.GetInt("CombatDebug") == 1) ? true : false;
#endif
        }
    }

    /// <summary>
    /// Settingses to JSON.
    /// </summary>
    /// <returns>The to JS.</returns>
    public string SettingsToJSON()
    {
        return JsonHelper.Serialize(new Dictionary<string, object>
            {
                { "MusicVolumeKey", AudioHelper.MusicVolume},
                { "SfxVolumeKey",  AudioHelper.SFXVolume},
                { "DialogueVolumeKey",  AudioHelper.DialogueVolume},
                { "MessageNotifications",  SettingsHelper.DisplayNotifications },
                { "QuickQuickNav", SettingsHelper.QuickQuickNav },
                { "EnableChat", SettingsHelper.EnableChat },
                { "3DQuestArrow", SettingsHelper.Quest3DArrow },
                { "SavedCouncil", SettingsHelper.SavedCouncilName }
            }, false);
    }

    /// <summary>
    /// Settingses from JSON.
    /// </summary>
    /// <param name="a_JSON">JSO.</param>
    public void SettingsFromJSON( string a_JSON)
    {
        Dictionary<string, object> l_Dict;

        if(a_JSON == null || a_JSON == string.Empty)
        {
            if (m_NewGameFired == false)
            {
                AppMeasurementBinding.SpiritAnimals_MainMenu_NewGame();
                m_NewGameFired = true;
            }
        }

        l_Dict = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSON);

        AudioHelper.MusicVolume = DatabaseBaseObject.GetFloatValueFromDict(l_Dict, "MusicVolumeKey", 0.25f);
        AudioHelper.SFXVolume = DatabaseBaseObject.GetFloatValueFromDict(l_Dict, "SfxVolumeKey", 0.75f);
        AudioHelper.DialogueVolume = DatabaseBaseObject.GetFloatValueFromDict(l_Dict, "DialogueVolumeKey", 1f);
        SettingsHelper.DisplayNotifications = DatabaseBaseObject.GetValueFromDict<bool>(l_Dict, "MessageNotifications", true);
        SettingsHelper.QuickQuickNav = DatabaseBaseObject.GetValueFromDict<bool>(l_Dict, "QuickQuickNav", false);
        SettingsHelper.EnableChat = DatabaseBaseObject.GetValueFromDict<bool>(l_Dict, "EnableChat", true);
        SettingsHelper.Quest3DArrow = DatabaseBaseObject.GetValueFromDict<bool>(l_Dict, "3DQuestArrow", true);
        SettingsHelper.SetSavedCouncilNameFromSaveData(DatabaseBaseObject.GetValueFromDict<string>(l_Dict, "SavedCouncil", null));

        //This is here because this where the settings are set from JSON.
        if (m_NewGameFired == true)
        {
        	//Save to the proper JSON, guest or user profile.
        	if (CorePersistent.Instance.IsGuestAccount == false)
        	{
				JALVIBEXServerManager.UpdateProfileSettings(SettingsToJSON(), null);
			}
            else
        	{
				JALVIBEXLocalSaveManager.UpdateProfileSettings(SettingsToJSON(), null);
			}
		}
    }
}
