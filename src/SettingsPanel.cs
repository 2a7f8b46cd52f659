/*
 * Drives the settings screen. On wake it loads slider and checkbox state from AudioHelper and
 * SettingsHelper, and each slider or checkbox handler writes straight back to those helpers and
 * sets m_SomeValuesChanged. OnEnable clears that flag, and OnDisable saves the settings JSON only
 * if something changed while the panel was open, to the server or the local store depending on
 * account type. Chat toggles are refused for guest accounts and raise the static OnChatChange
 * event otherwise. The panel also confirms leaving multiplayer through a shared popup, returns to
 * the main menu, and builds a quality-level dropdown once and then reuses it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
	public UISlider m_MusicVolumeSlider;
	public UISlider m_SfxVolumeSlider;
	public UISlider m_DialogueSlider;
	public UICheckbox m_NotificationsCheckbox;
	public UICheckbox m_EnableChatCheckbox;
	public SimplePopupDisplay m_SimplePopup;
	public GameObject m_ExitMultiplayerButton;
	public GameObject m_MainMenuButton;

	/// <summary>
	/// Signature for OnChatChange subscribers; they receive the chat setting after it has been
	/// toggled.
	/// </summary>
	public delegate void ChatStatusChange(bool a_newStatus);

	/// <summary>
	/// Static, so subscribers hear changes from any panel instance; only OnEnableChatChecked raises
	/// it, and only for non-guest accounts.
	/// </summary>
	public static event ChatStatusChange OnChatChange;
	//a static public boolean to use by the narration dialogue to pause the dialogue
	public static bool m_SettingsPanelEnabled;
	/// <summary>
	/// Static, so every panel instance shares it for the life of the process: only the very first
	/// OnEnable runs FixHiddenCheckBoxes.
	/// </summary>
	private static bool m_FirstEnable = true;

	//changed during OnWasChanged by the sliders
	bool m_SomeValuesChanged;

	public AudioClip m_DialogueChime;
	public AudioClip m_SFXChime;

    //
    // Quality selector
    //

    [Header("Quality selector")]

    [SerializeField] UIButton                     m_QualitySettings_Button             = null;
    [SerializeField] UILabel                      m_QualitySettings_ButtonText         = null;
    [SerializeField] GameObject                   m_QualitySettings_Root               = null;
    [SerializeField] UIGrid                       m_QualitySettings_UIGrid             = null;

    [SerializeField] UIListItem_QualitySettingDropdown           m_QualitySettings_DropdownListItemPrefab  = null;

    /// <summary>
    /// Dropdown rows built by UpdateQualityLevelOptions; a non-empty list means the rows already
    /// exist and are reused on later openings.
    /// </summary>
    List<UIListItem_QualitySettingDropdown> m_QualitySettings_QualityLevelOptionsList = new List<UIListItem_QualitySettingDropdown>();

	// Use this for initialization
	void Awake()
	{
		// Runs once per component, before the first OnEnable; later openings refresh only the chat
		// checkbox in OnEnable, not the sliders.
		InitialiseGUI();
	}

	private void InitialiseGUI()
	{
		//set default values
		m_MusicVolumeSlider.sliderValue = AudioHelper.MusicVolume;
		m_SfxVolumeSlider.sliderValue = AudioHelper.SFXVolume;
		m_DialogueSlider.sliderValue = AudioHelper.DialogueVolume;

		// The checkboxes may be left unassigned, so they are null-checked; the sliders are written
		// without a check and must be assigned.
		if (null != m_NotificationsCheckbox)
		{
			m_NotificationsCheckbox.isChecked = SettingsHelper.DisplayNotifications;
		}

		if (null != m_EnableChatCheckbox)
		{
				// Guest accounts always see chat unchecked, whatever SettingsHelper.EnableChat
				// holds; for example, a guest with EnableChat true shows false.
				m_EnableChatCheckbox.isChecked = !CorePersistent.Instance.IsGuestAccount && SettingsHelper.EnableChat;
		}
	}

	void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Writes the new volume to AudioHelper at once, so it takes effect before any save; the flag
	/// only tells OnDisable that the settings must be persisted.
	/// </summary>
	void OnMusicsWasChanged(float a_MusicVolume)
	{
		AudioHelper.MusicVolume = a_MusicVolume;	
		m_SomeValuesChanged = true;
	}

	void OnSfxWasChanged(float a_SfxVolume)
	{
		AudioHelper.SFXVolume = a_SfxVolume;
		m_SomeValuesChanged = true;
	}

	/// <summary>
	/// Plays the SFX chime at the stored SFX volume, so the level just set can be heard.
	/// </summary>
	private void TestSFXVolumeChange()
	{
		NGUITools.PlaySoundManualVolume(m_SFXChime, AudioHelper.SFXVolume, 1.0f);
	}

	void OnDialogueWasChanged( float a_DialogueVolume)
	{
		AudioHelper.DialogueVolume = a_DialogueVolume;
		m_SomeValuesChanged = true;
	}

	/// <summary>
	/// Same as TestSFXVolumeChange, but with the dialogue chime and the dialogue volume.
	/// </summary>
	private void TestDialogueVolumeChange()
	{
		NGUITools.PlaySoundManualVolume(m_DialogueChime, AudioHelper.DialogueVolume, 1.0f);
	}

	/// <summary>
	/// Inverts the stored notification flag instead of reading m_NotificationsCheckbox.isChecked,
	/// so the stored value follows the box only as long as each click calls this exactly once.
	/// </summary>
	void OnChecked()
	{
		SettingsHelper.DisplayNotifications = !SettingsHelper.DisplayNotifications;
		Debug.Log("Notifications enabled = " + SettingsHelper.DisplayNotifications.ToString());
		m_SomeValuesChanged = true;

		// Deactivating and then reactivating the checkbox object makes Unity run its OnDisable and
		// OnEnable again.
		m_NotificationsCheckbox.gameObject.SetActive(false);
		m_NotificationsCheckbox.gameObject.SetActive(true);
	}

	void OnEnableChatChecked()
	{
		// Guests may not change chat. The setting is left untouched, the registration popup opens
		// if one exists, and FixHiddenCheckBoxes puts the box back, which for a guest ends
		// unchecked.
		if (CorePersistent.Instance.IsGuestAccount)
        {
			if (null != MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance)
			{
				MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open();
			}
			if ((null != m_EnableChatCheckbox) && (null != m_NotificationsCheckbox))
			{
				StartCoroutine(FixHiddenCheckBoxes());
			}
			return;
        }

		// As with notifications, the stored value is inverted rather than read from the checkbox.
		SettingsHelper.EnableChat = !SettingsHelper.EnableChat;
		UnityEngine.Debug.Log("EnableChat enabled = " + SettingsHelper.EnableChat.ToString());

		m_SomeValuesChanged = true;

		// Which AppMeasurementBinding call is made depends on the value after the toggle.
		if (SettingsHelper.EnableChat)
		{
			AppMeasurementBinding.SpiritAnimals_ChatSettings_EnabledChat();
		}
		else
		{
			AppMeasurementBinding.SpiritAnimals_ChatSettings_DisabledChat();
		}

		// Same off/on cycle as in OnChecked, re-running the checkbox's OnDisable and OnEnable.
		m_EnableChatCheckbox.gameObject.SetActive(false);
		m_EnableChatCheckbox.gameObject.SetActive(true);

		// The null check skips raising the event when nothing has subscribed; listeners get the
		// post-toggle value.
		if (OnChatChange != null)
		{
            OnChatChange(SettingsHelper.EnableChat);
		}
	}
	void OnEnable()
	{
		// Static flag read elsewhere; it goes back to false in OnDisable and in OnDestroy.
		m_SettingsPanelEnabled = true;
		// Starts a fresh change-tracking session, so OnDisable saves only what changed during this
		// opening.
		m_SomeValuesChanged = false;
		// Re-synced on every opening, unlike the sliders, so the box reflects the current account
		// type and chat setting.
		if (null != m_EnableChatCheckbox)
		{
			m_EnableChatCheckbox.isChecked = !CorePersistent.Instance.IsGuestAccount && SettingsHelper.EnableChat;
		}

		// AppMeasurementBinding.SpiritAnimals_Mobile_Settings is sent only when the panel opens in
		// the scMainMenu scene.
		if (JALVIBEXApplication.loadedLevelName == "scMainMenu")
		{
			AppMeasurementBinding.SpiritAnimals_Mobile_Settings();
		}

		//show the exit multiplayer button only in multiplayer
        if (m_ExitMultiplayerButton != null)
		{
			// The exit button is shown only when Helper.InMultiplayerScene() reports a multiplayer
			// scene, and is hidden otherwise.
			if (Helper.InMultiplayerScene())
			{
				m_ExitMultiplayerButton.SetActive(true);
			}
			else
			{
				m_ExitMultiplayerButton.SetActive(false);
			}
		}

		if (m_FirstEnable)
		{
			m_FirstEnable = false;
			// Both checkboxes must be assigned because the coroutine writes to both.
			if ((null != m_EnableChatCheckbox) && (null != m_NotificationsCheckbox))
			{
				StartCoroutine(FixHiddenCheckBoxes());
			}
		}

		// Reset quality settings dropdown
		HideQualitySettingsDropdown();

    }

	/// <summary>
	/// This is to fix a bug where player chats then leaves, it saves out the false setting (even though nothing was changed).
	/// Then in Courtyard player accepts with some notifications sent, view popup is displayed proxy bug panel is set active, then it auto toggles
	/// enable chat true meaning they are surprised to be able to chat even when they said they didn't want to.
	/// </summary>
	/// <returns>The hidden check boxes.</returns>
	IEnumerator FixHiddenCheckBoxes()
	{
		// Remembers the displayed states, forces both boxes to checked for one frame (chat only
		// for non-guests), then restores them. Example: for a guest whose chat box shows false,
		// chat is forced false and restored false; for a non-guest with notifications false,
		// notifications show true for one frame and then false again.
		bool _NotificationsWasChecked = m_NotificationsCheckbox.isChecked;
		bool _ChatWasChecked = m_EnableChatCheckbox.isChecked;

		m_NotificationsCheckbox.isChecked = true;
		m_EnableChatCheckbox.isChecked = !CorePersistent.Instance.IsGuestAccount;
		
		// Waits one frame so the forced states are applied before the original ones are put back.
		yield return null;

		m_NotificationsCheckbox.isChecked = _NotificationsWasChecked;
		m_EnableChatCheckbox.isChecked = !CorePersistent.Instance.IsGuestAccount && _ChatWasChecked;

	}

	void OnDisable()
	{
		m_SettingsPanelEnabled = false;

		// Saves only when a slider or checkbox changed during this opening, the game is using a
		// server and the settings loader exists; guests save through the local save manager, other
		// accounts through the server manager.
		if (m_SomeValuesChanged && Helper.IsUsingServer && PlayerSettingsLoader.instance != null)
		{
			if (!CorePersistent.Instance.IsGuestAccount) {
				JALVIBEXServerManager.UpdateProfileSettings (PlayerSettingsLoader.instance.SettingsToJSON());
			} else {
				JALVIBEXLocalSaveManager.UpdateProfileSettings (PlayerSettingsLoader.instance.SettingsToJSON());
			}
		}
	}

	void OnExitMultiplayer()
	{
		// Both handlers are added here, and whichever button is pressed removes both, so reopening
		// the confirmation does not stack subscriptions.
		m_SimplePopup.OnAcceptButtonClicked += ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked += CancelExitMultiplayer;
		// PvP matches get the longer warning about losing the XP gained in the match.
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			m_SimplePopup.InitPopup("Exit Multiplayer", "Are you sure you want to exit?\nYou will lose any [FFE26E]XP[-] you've gained from this Versus match.", "Yes", "Cancel");
		}
		else
		{
			m_SimplePopup.InitPopup("Exit Multiplayer", "Are you sure you want to exit multiplayer?", "Yes", "Cancel");
		}
	}

	void ReallyExitMultiplayer()
	{
		m_SimplePopup.OnAcceptButtonClicked -= ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked -= CancelExitMultiplayer;

		MultiplayerPhotonManager.SendDebugMessage("Player chose to leave Multiplayer01 in the middle of a game");

		ExitMultiplayerLevel();
	}

	/// <summary>
	/// Static so callers can exit without a panel instance. Passing a_Failed as true skips only the
	/// quit reports; the room is still left, equipment levels are restored, enemies are cleaned up
	/// and the courtyard is loaded.
	/// </summary>
	public static void ExitMultiplayerLevel(bool a_Failed = false)
	{
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
		{
			// In PvP, the player combatant is given the persistent equipped items again and run
			// through Start once more.
			PlayerCombatant.m_Instance.ReceiveEquipment(PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems);
			PlayerCombatant.m_Instance.Start();
		}

		if (!a_Failed)
		{
			if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid))
			{
				// Reports the combatant count from MultiplayerPhotonManager, CurrentWaveNum + 1
				// and the wave name, along with the player's level, database AB-test values and
				// character id.
				AppMeasurementBinding.SpiritAnimals_MultiplayerPlayerQuit(MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count, MultiplayerRoomManager.Instance.CurrentWaveNum + 1, MultiplayerRoomManager.Instance.GetCurrentWaveName, PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, DatabaseUpdater.GetDatabaseABTestName(), DatabaseUpdater.GetDatabaseABIndex(), DatabaseUpdater.GetDatabaseABBucketName(), PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
			}
			else if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP)) {
				//send some analytics data this way, because there's no dungeon state (theres' a score on the back end, the win and lose counts are logged in profile
				int _TeamRedPlayers = -1;
				int _TeamBluePlayers = -1;
				// Both out values replace the -1 initial values.
				Helper.GetTeamCounts(out _TeamRedPlayers, out _TeamBluePlayers);

				AppMeasurementBinding.SpiritAnimals_PVP_VersusQuit( PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level, _TeamRedPlayers, _TeamBluePlayers);
			}
		}

		CourtyardNavManager.m_ForceRoomJoin = false;
		// LeaveRoom is called only while Photon reports a connection.
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.LeaveRoom();
		}

		//restore the equipment upgrades
		adv_Equipment[] _CurrentEquippedItems = PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems;
        // Each non-null equipped slot gets RestoreEquipmentLevel; empty slots are skipped.
        for(int i = 0; i < _CurrentEquippedItems.Length; ++i)
        {
			if (null != _CurrentEquippedItems[i])
			{
				_CurrentEquippedItems[i].RestoreEquipmentLevel();
			}
        }

		EnemyManager.m_Instance.CleanUpEnemyManager(false);
		// The scene change is the last step, after the network, equipment and enemy cleanup.
		Helper.LoadCourtyardScene();
	}

	void CancelExitMultiplayer()
	{
		m_SimplePopup.OnAcceptButtonClicked -= ReallyExitMultiplayer;
		m_SimplePopup.OnCancelButtonClicked -= CancelExitMultiplayer;
	}

	/// <summary>
	/// Clears the static flag on destruction as well, so it does not stay true if the panel is
	/// destroyed while open.
	/// </summary>
	void OnDestroy()
	{
		m_SettingsPanelEnabled = false;
	}

	/// <summary>
	/// Leaves the room and disconnects only when connected, then loads scMainMenu through the blank
	/// scene.
	/// </summary>
	public void GoToMainMenu()
	{
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.Disconnect();
		}
		
		JALVIBEXApplication.LoadLevelThroughBlank("scMainMenu");
	}

    /// <summary>
    /// Does nothing when the dropdown root is unassigned or Unity defines fewer than two quality
    /// levels; otherwise it swaps the button for the list and makes sure the rows exist.
    /// </summary>
    void ShowQualityLevelOptionsDropdown()
    {
        if (m_QualitySettings_Root == null)
        {
            return;
        }

        if (QualitySettings.names.Length < 2)
        {
            return;
        }

        m_QualitySettings_Button.gameObject.SetActive(false);
        m_QualitySettings_Root.SetActive(true);

        UpdateQualityLevelOptions();
    }

    /// <summary>
    /// Reverse of ShowQualityLevelOptionsDropdown that also refreshes the button label; it runs on
    /// every OnEnable and after each selection.
    /// </summary>
    void HideQualitySettingsDropdown()
    {
        if (m_QualitySettings_Root == null)
        {
            return;
        }

        m_QualitySettings_Root.SetActive(false);
        m_QualitySettings_Button.gameObject.SetActive(true);

        UpdateQualitySettingsButtonText();
    }

    /// <summary>
    /// Builds the rows only once. If the list is non-empty it returns at once, unless
    /// a_ForcePopulate first empties it through Predicate.RemoveAndDestroy. Rows come from every
    /// JALVIBEXQualityLevel enum value, not from QualitySettings.names.
    /// </summary>
    void UpdateQualityLevelOptions(bool a_ForcePopulate = false)
    {
        if (a_ForcePopulate)
        {
            m_QualitySettings_QualityLevelOptionsList.RemoveAll(Predicate.RemoveAndDestroy);
        }

        if (m_QualitySettings_QualityLevelOptionsList.Count > 0)
        {
            return;
        }

        var current_options = (JALVIBEXQualityLevel[])System.Enum.GetValues(typeof(JALVIBEXQualityLevel));
        // The current level is captured at build time, so reused rows keep the selection flag they
        // were given then.
        var current_level   = scrQualitySelector.CurrentQualityLevel;

        if ((current_options != null) && (current_options.Length > 0))
        {
            for(int current_index = 0; current_index < current_options.Length; ++current_index)
            {
                JALVIBEXQualityLevel current_quality_level = current_options[current_index];

                // A row that fails to instantiate or fails Initialise is skipped, so the list can
                // hold fewer rows than there are enum values.
                var new_dropdown_item = GameObject.Instantiate(m_QualitySettings_DropdownListItemPrefab) as UIListItem_QualitySettingDropdown;
                if (new_dropdown_item == null)
                {
                    continue;
                }

                if (!new_dropdown_item.Initialise(current_quality_level, SetNewQualityLevel, (current_quality_level == current_level)))
                {
                    GameObject.Destroy(new_dropdown_item.gameObject);
                    continue;
                }

                new_dropdown_item.gameObject.SetActive(true);
                // After parenting, the local transform is reset so each row sits at the grid
                // origin with unit scale until Reposition lays the rows out.
                new_dropdown_item.transform.SetParent(m_QualitySettings_UIGrid.transform);
                new_dropdown_item.transform.localPosition = Vector3.zero;
                new_dropdown_item.transform.localRotation = Quaternion.identity;
                new_dropdown_item.transform.localScale    = Vector3.one;

                m_QualitySettings_QualityLevelOptionsList.Add(new_dropdown_item);
            }

            // The rows are stacked vertically once all of them have been added.
            m_QualitySettings_UIGrid.arrangement = UIGrid.Arrangement.Vertical;
            m_QualitySettings_UIGrid.Reposition();
        }
    }

    /// <summary>
    /// Callback passed to each row. Settings are re-applied only when the chosen level differs from
    /// the current one; the dropdown closes in both cases.
    /// </summary>
    void SetNewQualityLevel(UIListItem_QualitySettingDropdown a_Source, JALVIBEXQualityLevel a_NewQualityLevel)
    {
        if (scrQualitySelector.CurrentQualityLevel != a_NewQualityLevel)
        {
            scrQualitySelector.CurrentQualityLevel = a_NewQualityLevel;
            scrQualitySelector.ApplySettings(false);
        }
        
        HideQualitySettingsDropdown();
    }

    /// <summary>
    /// Shows the enum name of the current quality level on the button.
    /// </summary>
    void UpdateQualitySettingsButtonText()
    {
        m_QualitySettings_ButtonText.text = scrQualitySelector.CurrentQualityLevel.ToString();
    }
}
