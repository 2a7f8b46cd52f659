// Job tests: the levels' path manager, the treasure room's "found" text and its chest's drops, the quest board's full-bag
// popup, and the tutorial's characters' dialogue data.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsDungeonMiscTests
{
	[Fact]
	public void TheMazesEnemiesHaveThePathManagerAndTheTreasureRoomsTextShowsAndItsChestsDropsArePickedUpByClicks()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			// Each enemy's AI (and the pet's) is given the level's path manager as it is set up.
			PathManagerComponent pathManager = ScriptReferenceConnector.GetScriptReference<PathManagerComponent>();
			Assert.NotNull(pathManager);
			AIManager[] ais = UnityEngine.Object.FindObjectsOfType<AIManager>();
			Assert.NotEmpty(ais);
			Assert.All(ais, a => Assert.Same(pathManager, a.m_PathAgent.m_pathManager));
			var log = new System.IO.StringWriter();
			System.IO.TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				// Once its first-time hint is closed, the room tells of itself, then the text fades out.
				Journey.EnterTreasureRoom();
				Assert.True(World.StepUntil(() => Journey.OnScreen("UI Root/TreasureRoomFound"), 60), "the treasure room's text never showed");
				Assert.Equal("Treasure Room Found!", GameObject.Find("UI Root/TreasureRoomFound/Label").GetComponent<UILabel>().text);
				Assert.True(World.StepUntil(() => !Journey.OnScreen("UI Root/TreasureRoomFound"), 300), "the treasure room's text never went");
				// The great chest struck open (the hero, a hair over half a unit short of where he strikes it
				// from, steps in and strikes): a click on each of its drops sends the hero to pick it up.
				DestructibleObject chest = UnityEngine.Object.FindObjectsOfType<DestructibleObject>().Single(c => c.m_ChestType == ChestType.MegaChest);
				Bounds box = chest.transform.Find("Clickable").GetComponent<Collider>().bounds;
				PlayerCombatant.m_Instance.transform.position = new Vector3(box.max.x + 1.2503f, 0f, box.center.z);
				World.Frames(30);
				Journey.Do("click MegaChest(Clone)/Clickable");
				Assert.True(World.StepUntil(() => chest.GetState() == DestructibleObject.State.DEAD, 600), "the great chest never opened");
				foreach (DroppedItem drop in UnityEngine.Object.FindObjectsOfType<DroppedItem>())
				{
					Journey.ClickGround(drop.transform.position);
					Assert.True(World.StepUntil(() => drop == null || !drop.gameObject.activeInHierarchy, 300), "a drop by the chest was not picked up");
				}
				Journey.Do("scene scGreenCloak_Courtyard");
				Assert.True(World.StepUntil(() => Journey.OnScreen("QuestMasterButton") && !LoadingScreen.IsLoadingScreenActive, 300), "the town never came");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.DoesNotContain("couldn't be started", log.ToString());
			Assert.DoesNotContain("NullReferenceException", log.ToString());
		});
	}

	[Fact]
	public void AFullBagAtTheBoardShowsItsPopupWhichCancelClosesAndContinueBeginsTheQuest()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			// The bag filled through the game's own inventory, with swords.
			for (int i = 0; i < 200 && !adv_InventoryManager.m_InventManager.IsFull(); i++)
				adv_InventoryManager.m_InventManager.AddItem("Weapon_Sword_02");
			Assert.True(adv_InventoryManager.m_InventManager.IsFull());
			Func<string, string> label = path => GameObject.Find("UI Root/QuestMaster/FullInventoryPopup/" + path).GetComponent<UILabel>().text;

			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Assert.True(Journey.OnScreen("UI Root/QuestMaster/FullInventoryPopup"));
			Assert.Equal("Inventory Full", label("Title"));
			Assert.NotEqual("", label("Description"));
			Assert.Equal("Continue", label("FullInventoryContinueButton/Text"));
			Assert.Equal("Cancel", label("FullInventoryCancelButton/Text"));
			Journey.Do("click FullInventoryCancelButton");
			Assert.False(Journey.OnScreen("UI Root/QuestMaster/FullInventoryPopup"));
			Assert.True(Journey.OnScreen("QuestSign0"));
			World.Frames(10);
			Assert.Equal("scGreenCloak_Courtyard", Application.loadedLevelName);

			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Journey.Do("click FullInventoryContinueButton");
			Assert.False(Journey.OnScreen("UI Root/QuestMaster/FullInventoryPopup"));
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon", 600), "the quest never began");
		});
	}

	[Fact]
	public void TheTutorialsCharactersFindTheirDialogueDataAsItLoads()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
			World.Frames(5);
			Assert.All(UnityEngine.Object.FindObjectsOfType<adv_NonPlayerCharacter>(), npc => Assert.NotNull(npc.m_DlgData));
		});
	}
}
