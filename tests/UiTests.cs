// The NGUI 2.x widgets: a checkbox, a slider, an input's submit, labels and a grid, each
// driven as the player drives them (UICamera.SimulateClick / SimulateSubmit, as the start's click
// and type commands do) into the game's own screens.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests
{
	/// <summary>A game object as a scene holds it: its inspector references filled as the start's scene table fills them.</summary>
	static T Place<T>(string name, Action<GameObject> before = null) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		before?.Invoke(go);
		T c = go.AddComponent<T>();
		var listed = go.GetComponents<Component>().ToList();
		foreach (Component l in listed)
			SceneTable.Wire(l, 2, listed);
		go.SetActive(true);
		return c;
	}

	static SettingsPanel SettingsPanelShown()
	{
		Journey.ToMainMenu();
		SettingsPanel panel = Place<SettingsPanel>("SettingsPanel");
		World.Frames(3);
		return panel;
	}

	[Fact]
	public void SettingsNotificationsCheckboxTogglesWithTheSettingOnEachClick()
	{
		SettingsPanel panel = SettingsPanelShown();
		UICheckbox box = panel.m_NotificationsCheckbox;
		// As the panel is laid out: the click on the box also goes to the panel's OnChecked.
		var message = box.gameObject.AddComponent<UIButtonMessage>();
		message.target = panel.gameObject;
		message.functionName = "OnChecked";
		bool before = SettingsHelper.DisplayNotifications;
		Assert.Equal(before, box.isChecked);

		UICamera.SimulateClick(box.gameObject);
		World.Frames(1);
		Assert.Equal(!before, SettingsHelper.DisplayNotifications);
		Assert.Equal(!before, box.isChecked);

		UICamera.SimulateClick(box.gameObject);
		World.Frames(1);
		Assert.Equal(before, SettingsHelper.DisplayNotifications);
		Assert.Equal(before, box.isChecked);
	}

	[Fact]
	public void SettingsMusicSliderSetsTheMusicVolumeThatTheNextPanelShows()
	{
		SettingsPanel panel = SettingsPanelShown();
		UISlider slider = panel.m_MusicVolumeSlider;
		slider.eventReceiver = panel.gameObject;
		slider.functionName = "OnMusicsWasChanged";
		slider.numberOfSteps = 11;

		// Dragged to 0.62 of the way, the slider snaps to its step of 0.6 and tells the panel.
		slider.sliderValue = 0.62f;
		Assert.Equal(0.6f, AudioHelper.MusicVolume, 3);

		SettingsPanel next = Place<SettingsPanel>("SettingsPanel2");
		Assert.Equal(0.6f, next.m_MusicVolumeSlider.sliderValue, 3);
	}

	[Fact]
	public void ChatInputSubmitSendsTheTextAndClearsItAndAnEmptySubmitHidesTheLog()
	{
		Journey.ToMainMenu();
		ChatBoxManager chatBox = Place<ChatBoxManager>("ChatBox");
		ChatMP chat = Place<ChatMP>("ChatInput", go =>
		{
			go.AddComponent<UIInput>();
			var label = new GameObject("Label");
			label.transform.parent = go.transform;
			label.AddComponent<UILabel>();
		});
		chat.newTextList = chatBox;
		World.Frames(2);
		chat.ShowChatLogButtonPressed();
		Assert.True(chat.m_IsVisible);

		UICamera.SimulateSubmit(chat.gameObject, "hello <b>all</b>");
		Assert.Equal("", chat.mInput.text);
		Assert.True(chat.m_IsVisible);

		UICamera.SimulateSubmit(chat.gameObject, "");
		Assert.False(chat.m_IsVisible);
		Assert.False(chat.m_Background.gameObject.activeSelf);
	}

	[Fact]
	public void NameWheelLabelsAreLaidOutDownTheGridInOrder()
	{
		World.Reset();
		var prefab = new GameObject("NameLabel").AddComponent<UILabel>();
		var wheel = new GameObject("FirstNames");
		UIGrid grid = wheel.AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 60f;
		UICenterOnChild centre = wheel.AddComponent<UICenterOnChild>();
		var selectorObject = new GameObject("NameMenu");
		selectorObject.SetActive(false);
		CharacterNameSelector selector = selectorObject.AddComponent<CharacterNameSelector>();
		selector.m_NamePrefab = prefab;
		World.Frames(1);

		selector.ProcessNames(new[] { "Abeke", "", "Conor", "Meilin" }, centre);

		var labels = wheel.GetComponentsInChildren<UILabel>().ToArray();
		Assert.Equal(new[] { "Abeke", "Conor", "Meilin" }, labels.Select(l => l.text));
		Assert.Equal(new[] { 0f, -60f, -120f }, labels.Select(l => l.transform.localPosition.y));
		Assert.All(labels, l => Assert.Equal(0f, l.transform.localPosition.x));
	}
}
