// The scene table's settings, pause and cheat parts: the settings panel (written once, shown in
// every scene that opens it), its openers, the single-player levels' pause menu and the persistent
// cheat menu and quality selector.
using System.Linq;

public static partial class SceneTable
{
	// The settings panel (SettingsPanel), hidden until opened: the music, sound-effect and dialogue
	// volume sliders (the last two play their chime when let go), the notifications and chat
	// checkboxes (a click sends the panel its handler once, as the handlers flip the setting), the
	// quality button with its list (a row copied for each level, a click on one sets it), the main
	// menu button, and the close button, which sends 'close' to 'closeTarget' (the panel's own Close,
	// or the pause menu's UnSettings where the pause menu opened it). Its question before leaving a
	// multiplayer game is the multiplayer levels' (left unset elsewhere, as its button is hidden).
	static SceneObject[] SettingsPanel(string p, string closeTarget, string close)
	{
		const string item = "prefab.QualityItem";
		return Scene(
			O(p, "SettingsPanel").Off().S("SettingsPanel.m_MusicVolumeSlider=@" + p + "/MusicVolumeSlider",
				"SettingsPanel.m_SfxVolumeSlider=@" + p + "/SfxVolumeSlider", "SettingsPanel.m_DialogueSlider=@" + p + "/DialogueVolumeSlider",
				"SettingsPanel.m_NotificationsCheckbox=@" + p + "/NotificationsCheckbox", "SettingsPanel.m_EnableChatCheckbox=@" + p + "/EnableChatCheckbox",
				"SettingsPanel.m_MainMenuButton=@" + p + "/MainMenuButton", "SettingsPanel.m_SFXChime=SFXChime", "SettingsPanel.m_DialogueChime=DialogueChime",
				"SettingsPanel.m_QualitySettings_Button=@" + p + "/QualityButton", "SettingsPanel.m_QualitySettings_ButtonText=@" + p + "/QualityButton/Label",
				"SettingsPanel.m_QualitySettings_Root=@" + p + "/QualityList", "SettingsPanel.m_QualitySettings_UIGrid=@" + p + "/QualityList/Grid",
				"SettingsPanel.m_QualitySettings_DropdownListItemPrefab=@" + item),
			Slider(p + "/MusicVolumeSlider", p, "OnMusicsWasChanged"),
			Slider(p + "/SfxVolumeSlider", p, "OnSfxWasChanged"), Released(p + "/SfxVolumeSlider", p, "TestSFXVolumeChange"),
			Slider(p + "/DialogueVolumeSlider", p, "OnDialogueWasChanged"), Released(p + "/DialogueVolumeSlider", p, "TestDialogueVolumeChange"),
			Checkbox(p + "/NotificationsCheckbox"), Button(p + "/NotificationsCheckbox", p, "OnChecked"),
			Checkbox(p + "/EnableChatCheckbox"), Button(p + "/EnableChatCheckbox", p, "OnEnableChatChecked"),
			Button(p + "/QualityButton", p, "ShowQualityLevelOptionsDropdown"), O(p + "/QualityButton", "UIButton"), O(p + "/QualityButton/Label", "UILabel"),
			O(p + "/QualityList").Off(), O(p + "/QualityList/Grid", "UIGrid"),
			O(item, "UIListItem_QualitySettingDropdown", "UIButtonMessage").L("NGUI").S("UIButtonMessage.functionName=OnItemClicked",
				"UIListItem_QualitySettingDropdown.m_QualityNameText=@" + item + "/Label", "UIListItem_QualitySettingDropdown.m_QualitySelectedNode=@" + item + "/Selected"),
			O(item + "/Label", "UILabel"), O(item + "/Selected"),
			Button(p + "/MainMenuButton", p, "GoToMainMenu"),
			Button(p + "/CloseButton", closeTarget, close));
	}

	// A slider that tells its value to a function of the target, set by a press or drag along its
	// foreground (200 wide), its thumb at the value.
	static SceneObject[] Slider(string path, string target, string function)
	{
		return new[]
		{
			O(path, "BoxCollider", "UISlider").L("NGUI").S("BoxCollider.center=100,0,0", "BoxCollider.size=200,20,0",
				"UISlider.foreground=@" + path + "/Foreground", "UISlider.thumb=@" + path + "/Thumb",
				"UISlider.eventReceiver=@" + target, "UISlider.functionName=" + function),
			O(path + "/Foreground", "UISprite").S("Transform.localScale=200,20,1"), O(path + "/Thumb", "UISprite"),
		};
	}

	// A message sent to the target when the press on the object is let go.
	static SceneObject Released(string path, string target, string function)
	{
		return O(path, "UIButtonMessage").S("UIButtonMessage.target=@" + target, "UIButtonMessage.functionName=" + function, "UIButtonMessage.trigger=OnRelease");
	}

	// A checkbox with its tick.
	static SceneObject[] Checkbox(string path)
	{
		return new[] { O(path, "UICheckbox").L("NGUI").S("UICheckbox.checkSprite=@" + path + "/Checkmark"), O(path + "/Checkmark", "UISprite") };
	}

	// A button that shows a hidden panel (NGUI's UIButtonActivate).
	static SceneObject Opener(string path, string panel)
	{
		return O(path, "UIButtonActivate").L("NGUI").S("UIButtonActivate.target=@" + panel);
	}

	// The main menu's settings button, and its panel (closed by its own Close).
	static SceneObject[] MainMenuSettings()
	{
		return Scene(Opener("UI Root/MainMenu/InitialScreen/SettingsButton", "UI Root/SettingsPanel"), O("UI Root/SettingsPanel").S("SettingsPanel.m_SimplePopup="),
			SettingsPanel("UI Root/SettingsPanel", "UI Root/SettingsPanel", "Close"));
	}

	// The town's options button: its popup (hidden until the button is clicked) holds the settings
	// button, which closes the popup and opens the settings panel.
	static SceneObject[] CourtyardSettings()
	{
		const string o = "UI Root/OptionsButtonPopup";
		return Scene(
			O(o).S("OptionsButtonPopup.m_Popup=@" + o + "/Popup"), O(o + "/Popup"), O("UI Root/SettingsPanel").S("SettingsPanel.m_SimplePopup="),
			Opener(o + "/Popup/SettingsButton", "UI Root/SettingsPanel"), Button(o + "/Popup/SettingsButton", o, "HidePopup"),
			SettingsPanel("UI Root/SettingsPanel", "UI Root/SettingsPanel", "Close"));
	}

	// The single-player levels' pause menu (PauseMenu): the pause and settings buttons (hidden, with
	// the quest HUD, while the game is paused or the settings show), and the pause panel: the
	// quest's title and steps ticked off (QuestItemList, a row copied for each), the quests to choose
	// from and the chosen one's steps (PauseQuestPanel, a button or row copied for each), and the
	// resume button. The settings panel closes back through the pause menu.
	static SceneObject[] SinglePlayerPause()
	{
		const string m = "UI Root/PauseMenu", panel = m + "/Panel", quests = panel + "/QuestPanel", button = "prefab.PauseQuestButton", row = "prefab.PauseStepRow";
		return Scene(
			O(m, "PauseMenu").S("PauseMenu.m_PauseMenuPanel=@" + panel, "PauseMenu.m_SettingsPanel=@UI Root/SettingsPanel",
				"PauseMenu.m_QuestItemList=@" + panel + "/QuestSteps", "PauseMenu.m_ThingsToHide=@UI Root/HUD,@" + m + "/Buttons"),
			Button(m + "/Buttons/PauseButton", m, "Pause"), Button(m + "/Buttons/SettingsButton", m, "Settings"),
			Button(panel + "/ResumeButton", m, "UnPause"), O("UI Root/SettingsPanel").S("SettingsPanel.m_SimplePopup="),
			O(panel + "/QuestSteps", "QuestItemList").S("QuestItemList.m_QuestTitleLabel=@" + panel + "/QuestSteps/Title",
				"QuestItemList.m_QuestListUIGrid=@" + panel + "/QuestSteps/Steps/Grid", "QuestItemList.m_UIDraggablePanel=@" + panel + "/QuestSteps/Steps",
				"QuestItemList.m_QuestStepPrefab=@prefab.QuestStepRow"),
			// The win screen's parts of the list, which the pause menu doesn't use.
			O(panel + "/QuestSteps").S(new[] { "m_WinScreenTitle", "m_CoinsText", "m_TotalGoldText", "m_ExpText", "m_ExpTillNextLabel", "m_RewardsDraggable",
				"m_RewardsGrid", "m_Popup", "m_LevelCapPopup", "m_SimplePopupDisplay", "m_ExperienceGainParticleSystem", "m_LevelUpParticles",
				"m_ExperienceGainAudioSource", "m_ProgressBarTransform", "m_CurrentLevelLabel", "m_ExperienceBar" }.Select(f => "QuestItemList." + f + "=").ToArray()),
			O(panel + "/QuestSteps/Title", "UILabel"), O(panel + "/QuestSteps/Steps", "UIPanel", "UIDraggablePanel"), O(panel + "/QuestSteps/Steps/Grid", "UIGrid"),
			O(quests, "PauseQuestPanel").S("PauseQuestPanel.m_QuestList=@" + quests + "/Quests/Grid", "PauseQuestPanel.m_QuestsDraggablePanel=@" + quests + "/Quests",
				"PauseQuestPanel.m_QuestStepsList=@" + quests + "/Steps/Grid", "PauseQuestPanel.m_QuestStepsDraggablePanel=@" + quests + "/Steps",
				"PauseQuestPanel.m_PauseQuestButtonPrefab=@" + button, "PauseQuestPanel.m_PauseScreenStepDisplay=@" + row),
			O(quests + "/Quests", "UIPanel", "UIDraggablePanel"), O(quests + "/Quests/Grid", "UIGrid"),
			O(quests + "/Steps", "UIPanel", "UIDraggablePanel"), O(quests + "/Steps/Grid", "UIGrid"),
			// A quest's button (a radio button among the quests) and a step's row, each with its name.
			O(button, "UICheckbox", "PauseScreenQuestButton").L("NGUI").S("PauseScreenQuestButton.m_QuestName=@" + button + "/Name"),
			O(button + "/Name", "UILabel"),
			O(row, "PauseScreenQuestButton").S("PauseScreenQuestButton.m_QuestName=@" + row + "/Name"), O(row + "/Name", "UILabel"),
			SettingsPanel("UI Root/SettingsPanel", m, "UnSettings"));
	}

	// The persistent cheat menu (CheatManager, which reads the keys typed in any scene) and quality
	// selector (which swaps the dungeons' shaders when their loading screen hides). The menu (in front
	// of the scenes' screens) and its windows are hidden; its enable button shows only in a build with
	// the CHEATS define. The menu holds its log, a button for each cheat (named after its method), the
	// god-mode checkbox and Close; its windows: the character override (a button for each model), the
	// item search (the field, the found item's description, Search, ClearText, Give and Close) and the
	// skills (a row for each unlockable skill, at most three for a class: the potion and the class's
	// two animal skills, each with its icon, name, level, up and down, and Close). Its skill cheats
	// take the database's skills from a SkillRewardsManager of its own, found in any scene (a scene's
	// own, as the town's on its hidden skills screen, may not be awake).
	static SceneObject[] PersistentCheatsAndQuality()
	{
		const string c = "PersistentAll/UI Root/CheatManager", menu = c + "/CheatMenu", models = menu + "/CharacterOverrideWindow";
		const string search = menu + "/ItemSearchWindow", skills = menu + "/SkillCheatsWindow";
		string[] cheats = { "AddMoneyPressed", "AddTokensPressed", "ResetCurrency", "AddLevelPressed", "DropLevelPressed", "AddExpToAlmostLevelUpPressed",
			"GiveLevelWeapon", "RewardASkill", "SwitchPlayerClass_Up", "SwitchPlayerClass_Down", "SwitchSpiritAnimal_Up", "SwitchSpiritAnimal_Down",
			"OpenCharacterOverrideWindow", "FinishQuestPressed", "HighLootPressed", "ToggleCombatDebugging", "ResetDailyRewardTimer", "ResetEventAwardData",
			"EnableTaggingPressed", "DisableTaggingPressed", "ClearPlayerPrefs", "ShowItemSearch", "ShowSkillCheats" };
		string[] modelCheats = { "SwitchCharacterModelDefault", "SwitchCharacterModelAbeke", "SwitchCharacterModelMeilin", "SwitchCharacterModelConor",
			"SwitchCharacterModelRolan", "CloseCharacterOverrideWindow" };
		string[] rows = Enumerable.Range(0, 3).Select(i => skills + "/Skill" + i).ToArray();
		return Scene(
			O("PersistentAll/QualitySelector", "scrQualitySelector"),
			O(c, "CheatManager", "SkillRewardsManager").S("CheatManager.m_EnableCheatMenu=@" + c + "/EnableCheatMenuButton", "CheatManager.m_CheatMenu=@" + menu,
				"CheatManager.m_LogLabel=@" + menu + "/Log", "CheatManager.m_GodModeButton=@" + menu + "/GodModeCheckbox",
				"CheatManager.m_ItemSearchWindow=@" + search, "CheatManager.m_SkillCheatsWindow=@" + skills, "CheatManager.m_CharacterOverrideWindow=@" + models),
			Button(c + "/EnableCheatMenuButton", c, "EnableCheatMenu"), O(c + "/EnableCheatMenuButton", "UIButton"),
			O(menu).Off().S("Transform.localPosition=0,0,-1"), O(menu + "/Log", "UILabel"),
			cheats.Select(m => Button(menu + "/" + m, c, m)).ToArray(),
			Checkbox(menu + "/GodModeCheckbox"), O(menu + "/GodModeCheckbox").S("UICheckbox.startsChecked=false"), Button(menu + "/GodModeCheckbox", c, "GodModeTriggered"),
			O(models).Off(), modelCheats.Select(m => Button(models + "/" + m, c, m)).ToArray(),
			O(search, "CheatManagerItemSearch").Off().S("CheatManagerItemSearch.m_SearchField=@" + search + "/SearchField",
				"CheatManagerItemSearch.m_ItemDescription=@" + search + "/Description", "CheatManagerItemSearch.m_Manager=@" + c),
			O(search + "/SearchField", "UIInput").L("NGUI"), O(search + "/Description", "UILabel"),
			new[] { "Search", "ClearText", "Give", "Close" }.Select(m => Button(search + "/" + m + "Button", search, m)).ToArray(),
			O(skills, "CheatManagerSkillGiver").Off().S("CheatManagerSkillGiver.m_SkillGUI=" + string.Join(",", rows.Select(r => "@" + r))),
			rows.SelectMany(r => new[] { O(r, "SingleSkillCheatGUI").S("SingleSkillCheatGUI.m_Icon=@" + r + "/Icon", "SingleSkillCheatGUI.m_NameLabel=@" + r + "/Name",
				"SingleSkillCheatGUI.m_LevelLabel=@" + r + "/Level"), O(r + "/Icon", "UISprite"), O(r + "/Name", "UILabel"), O(r + "/Level", "UILabel"),
				Button(r + "/UpButton", r, "ClickedUp"), Button(r + "/DownButton", r, "ClickedDown") }).ToArray(),
			Button(skills + "/CloseButton", skills, "Close"),
			Button(menu + "/CloseButton", c, "CloseCheatMenu"));
	}
}
