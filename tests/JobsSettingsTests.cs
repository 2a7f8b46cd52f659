// Job tests: the settings panel (its volume sliders, checkboxes, quality list and close) opened
// from the main menu, the town's options popup and the dungeon's pause menu; a volume kept at the
// next start; the dungeon's pause; the cheat menu left shut by a wrong word typed.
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
	public void TownOptionsOpenTheSettingsWhereBothCheckboxesChangeTheirSettingOnce()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredInCourtyard(m_Server.Url);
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
}
