// Job tests: the courtyard's places (the hero in the town, the map, the way back, the armoury and
// the skills screens), from the start as a guest.
using System;
using UnityEngine;
using Xunit;

public class JobsCourtyardPlacesTests
{
	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheMapWalksTheHeroToTheArmouryAndTheBackButtonClosesIt()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
			var log = new System.IO.StringWriter();
			System.IO.TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				Journey.Do("scene scGreenCloak_Courtyard");
				// The hero's paper doll merges his body and gear, then the camera follows him and pans
				// over the map once.
				Assert.True(World.StepUntil(() => PlayerCombatant.m_Instance != null
					&& MultiplayerSceneHelper.Instance.m_CameraFollowTransform.target == PlayerCombatant.m_Instance.m_Transform, 300), "the camera never followed the hero");
				World.Frames(90);
				// The camera zooms out to the map (a second), then a place is chosen on it.
				Journey.Do("click MapButton");
				Assert.True(CourtyardMapManager.m_InMapMode);
				World.Frames(45);
				Journey.Do("click ArmouryButton");
				Assert.True(World.StepUntil(() => Journey.OnScreen("UI Root/Armoury"), 900), "the hero never reached the armoury");
				Assert.InRange(Vector3.Distance(PlayerCombatant.m_Instance.transform.position, GameObject.Find("CourtyardMapManager/Armoury").transform.position), 0f, 5.5f);
				World.Frames(60);
				Assert.Equal("MAP", Label("MapButton/Label"));

				Journey.Do("click BackButton");
				// The place is closed and the hero shown again, taking the pointer's orders.
				Assert.False(Journey.OnScreen("UI Root/Armoury"));
				Assert.True(PlayerCombatant.m_Instance.gameObject.activeInHierarchy);
				Assert.Equal(0, PlayerCombatant.GetBlockListCount());
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.DoesNotContain("EXCEPTION", log.ToString());
		});
	}

	[Fact]
	public void AnItemEquippedInTheArmouryAndASkillInTheSkillsScreenAreKeptAtTheNextStart()
	{
		// The first start: a guest's hero through the tutorial, then a quest's gains (enough
		// experience for level 2, a steel sword, and the heal skill as a level's reward).
		string[] first = new string[2];
		Fresh.Start(() =>
		{
			Journey.CompleteTutorial();
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			combat.AddExp(1000);
			adv_InventoryManager.m_InventManager.AddItem("Weapon_Sword_02");
			combat.SetAttainedSkill("heal", 1);

			Journey.Do("click ArmouryButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("Slots/WEAPON/Name"), 30), "the armoury never opened");
			string sword = Label("Slots/WEAPON/Name"), damage = Label("Stats/m_MeleeDmgLabel");
			UIItemSlotGUI steel = Array.Find(UnityEngine.Object.FindObjectsOfType<UIItemSlotGUI>(), t => t.Item?.m_ItemTag == "Weapon_Sword_02");
			UICamera.SimulateClick(steel.gameObject);
			Journey.Do("click EquipButton");
			Assert.NotEqual(sword, Label("Slots/WEAPON/Name"));
			Assert.NotEqual(damage, Label("Stats/m_MeleeDmgLabel"));
			Journey.Do("click BackButton");

			Journey.Do("click SkillsButton");
			Journey.Do("click Slots/DEFENSIVE");
			Journey.Do("click SkillItem(Clone)");
			Assert.Equal("heal", combat.m_EquippedSkills[(int)DatabaseSkill.SkillType.DEFENSIVE]);
			Journey.Do("click BackButton");
			first[0] = EngineLoop.DataFolder;
		});
		Fresh.Start(() =>
		{
			Journey.ToSavedGuestsCharacterSelection(first[0]);
			Journey.Do("click HasChar/PlayButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && !LoadingScreen.IsLoadingScreenActive, 900), Application.loadedLevelName);
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			Assert.Equal("Weapon_Sword_02", PersistentPlayerData.m_PlayerData.m_PlayerEquipment.m_EquippedItems[(int)EquipmentSlot.WEAPON].m_ItemTag);
			Assert.Equal("heal", combat.m_EquippedSkills[(int)DatabaseSkill.SkillType.DEFENSIVE]);
		});
	}

	[Fact]
	public void TheSkillsScreenListsTwoSkillsOfOneKindSideBySide()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
			Journey.Do("scene scGreenCloak_Courtyard");
			Assert.True(World.StepUntil(() => PlayerCombatant.m_Instance != null && !LoadingScreen.IsLoadingScreenActive, 300), "the courtyard never loaded");
			World.Frames(90);
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			combat.SetAttainedSkill("charge", 1);
			combat.SetAttainedSkill("ranged", 1);

			Journey.Do("click SkillsButton");
			Journey.Do("click Slots/OFFENSIVE");
			// Both skills are listed, in one row, neither hidden under the other.
			UISkillSlotGUI[] listed = UnityEngine.Object.FindObjectsOfType<UISkillSlotGUI>();
			Assert.Equal(2, listed.Length);
			Assert.NotEqual(listed[0].transform.position, listed[1].transform.position);
		});
	}
}
