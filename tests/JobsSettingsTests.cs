// Job tests: the settings panel (its volume sliders, checkboxes, quality list and close) opened
// from the main menu, the town's options popup and the dungeon's pause menu; a volume kept at the
// next start; the dungeon's pause; the cheat menu left shut by a wrong word typed, and opened by
// its password in the town (gold, an item found and given, a skill levelled) and the dungeon (god mode);
// its character override builds the chosen model on the hero in the town, and None his own body.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsSettingsTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsSettingsTests(GameServerFixture server)
	{
		m_Server = server;
	}

	[Fact]
	public void MainMenuSettingsSetTheVolumesAndQualityAndTheVolumeIsKeptAtTheNextStart()
	{
		string[] data = new string[1];
		Fresh.Start(() =>
		{
			Journey.ToMainMenu();
			data[0] = EngineLoop.DataFolder;
			Journey.Do("click SettingsButton");
			Assert.True(Journey.OnScreen("UI Root/SettingsPanel"));
			// A press halfway along the music slider and three quarters along the dialogue one.
			Journey.Do("press MusicVolumeSlider 100 0 0");
			Journey.Do("release");
			Journey.Do("press DialogueVolumeSlider 150 0 0");
			Journey.Do("release");
			Assert.Equal(0.5f, AudioHelper.MusicVolume, 3);
			Assert.Equal(0.75f, AudioHelper.DialogueVolume, 3);
			// The quality list: the third level chosen sets it and closes the list.
			Journey.Do("click QualityButton");
			Journey.Do("click QualityItem(Clone)#3");
			Assert.Equal(JALVIBEXQualityLevel.High, scrQualitySelector.CurrentQualityLevel);
			Assert.Equal("High", GameObject.Find("QualityButton/Label").GetComponent<UILabel>().text);
			Journey.Do("click CloseButton");
			Assert.False(Journey.OnScreen("UI Root/SettingsPanel"));

			// A wrong word typed outside an input field reaches the cheat menu, which stays shut.
			Journey.Do("keys NOTTHEWORD");
			CheatManager cheats = CheatManager.instance;
			Assert.EndsWith("NOTTHEWORD", (string)typeof(CheatManager).GetField("m_CheatEnteredString",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cheats));
			Assert.False(cheats.m_CheatMenu.activeInHierarchy);
			Assert.False(cheats.m_EnableCheatMenu.gameObject.activeInHierarchy);
		});
		Fresh.Start(() =>
		{
			Journey.NextStart(data[0]);
			Journey.Do("click SettingsButton");
			Assert.Equal(0.5f, GameObject.Find("MusicVolumeSlider").GetComponent<UISlider>().sliderValue, 3);
			Assert.Equal(JALVIBEXQualityLevel.High, scrQualitySelector.CurrentQualityLevel);
		});
	}

	[Fact]
	public void TownOptionsOpenTheSettingsWhereBothCheckboxesChangeTheirSettingOnce()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Journey.Do("click OptionsButtonPopup");
			Journey.Do("click OptionsButtonPopup/Popup/SettingsButton");
			Assert.False(Journey.OnScreen("OptionsButtonPopup/Popup"));
			bool notifications = SettingsHelper.DisplayNotifications, chat = SettingsHelper.EnableChat;
			Journey.Do("click NotificationsCheckbox");
			Journey.Do("click EnableChatCheckbox");
			Assert.Equal(!notifications, SettingsHelper.DisplayNotifications);
			Assert.Equal(!chat, SettingsHelper.EnableChat);
			Assert.Equal(!chat, GameObject.Find("EnableChatCheckbox").GetComponent<UICheckbox>().isChecked);
			Journey.Do("click CloseButton");
			Assert.False(Journey.OnScreen("UI Root/SettingsPanel"));
		});
	}

	[Fact]
	public void DungeonPausesWithTheQuestsStepsResumesAndOpensTheSettings()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.Do("click PauseButton");
			Assert.True(scrTimeKeeper.Instance.b_paused);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameObject.Find("PauseMenu/Panel/QuestSteps/Steps/Grid").transform.childCount > 0);
			Journey.Do("click PauseQuestButton(Clone)");
			Assert.True(GameObject.Find("PauseMenu/Panel/QuestPanel/Steps/Grid").transform.childCount > 0);
			Assert.False(Journey.OnScreen("PauseMenu/Buttons/PauseButton"));
			Journey.Do("click ResumeButton");
			Assert.False(scrTimeKeeper.Instance.b_paused);

			Journey.Do("click SettingsButton");
			Assert.True(Journey.OnScreen("UI Root/SettingsPanel"));
			Assert.True(scrTimeKeeper.Instance.b_paused);
			Journey.Do("click CloseButton");
			Assert.False(Journey.OnScreen("UI Root/SettingsPanel"));
			Assert.False(scrTimeKeeper.Instance.b_paused);
		});
	}

	// The cheat menu's password: the code's own constant, read as the game runs.
	static string CheatPassword()
	{
		return (string)typeof(CheatManager).GetField("CHEAT_PASSWORD",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void CheatMenuOpensWithItsPasswordGivesGoldAnItemASkillLevelAndGodModeInTheDungeon()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			string password = CheatPassword();
			Journey.Do("keys " + password);
			PlayerBaseCombatData data = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			int gold = data.GetGold();
			Journey.Do("click AddMoneyPressed");
			Assert.Equal(gold + 10000, data.GetGold());
			Journey.Do("click ShowItemSearch");
			Journey.Do("type SearchField Weapon_Sword_02");
			Journey.Do("click SearchButton");
			Assert.False(adv_InventoryManager.m_InventManager.HasItem("Weapon_Sword_02"));
			Journey.Do("click GiveButton");
			Assert.True(adv_InventoryManager.m_InventManager.HasItem("Weapon_Sword_02"));
			Journey.Do("click ShowSkillCheats");
			Assert.Equal("Sap", GameObject.Find("Skill0/Name").GetComponent<UILabel>().text);
			Journey.Do("click Skill0/UpButton");
			Assert.Equal(0, data.m_AttainedSkills["stickysap"]);
			Assert.Equal("1", GameObject.Find("Skill0/Level").GetComponent<UILabel>().text);
			Journey.Do("click CheatMenu/CloseButton");

			// In the dungeon, god mode on: the enemies come at the hero and he takes no damage.
			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && !LoadingScreen.IsLoadingScreenActive
				&& Object.FindObjectsOfType<AIController>().Length > 0, 1500));
			Journey.Do("click QuestStartOkButton");
			Journey.Do("keys " + password);
			Journey.Do("click GodModeCheckbox");
			Journey.Do("click CheatMenu/CloseButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			Vector3 enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First().transform.position;
			Journey.ClickGround(enemy + (hero.transform.position - enemy).normalized * 2.5f);
			Assert.False(World.StepUntil(() => hero.m_CurrentHealth < hero.m_MaxHealth, 900));
			Assert.Contains(Object.FindObjectsOfType<AIController>(), e => (e.transform.position - hero.transform.position).magnitude < 2.5f);
		});
	}

	[Fact]
	public void CheatMenuCharacterOverrideBuildsItsModelOnTheHeroAndNoneBringsHimBack()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			Journey.Do("keys " + CheatPassword());
			Journey.Do("click OpenCharacterOverrideWindow");
			System.Func<string, bool> wears = model => PlayerCombatant.m_Instance != null && PlayerCombatant.m_Instance.m_Transform.Find(model) != null;
			Journey.Do("click SwitchCharacterModelAbeke");
			Assert.True(World.StepUntil(() => wears("Abeke(Clone)") && !wears("BoyHead_prefab(Clone)"), 300));
			// Back from the quest master, the hero shows in the town as Abeke.
			Journey.Do("click CourtyardNavManager/BackButton");
			Assert.True(World.StepUntil(() => PlayerCombatant.m_Instance.gameObject.activeInHierarchy, 60));
			Assert.True(wears("Abeke(Clone)"));
			// Switched in the town, he is built again and stays shown.
			Journey.Do("click SwitchCharacterModelDefault");
			Assert.True(World.StepUntil(() => wears("BoyHead_prefab(Clone)") && !wears("Abeke(Clone)"), 300));
			World.Frames(30);
			Assert.True(PlayerCombatant.m_Instance.gameObject.activeInHierarchy);
		});
	}
}
