// Job tests: the models of worn gear (a legendary sword and rare gloves built on the hero in the town,
// a maze and a match), the hero's body merged as a silhouette clone, the bodies after the charge, and
// an opened chest's clickable part.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsGearModelsTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsGearModelsTests(GameServerFixture server)
	{
		m_Server = server;
	}

	[Fact]
	public void AHeroWearingALegendarySwordAndRareGlovesIsBuiltInTheTownAMazeAndAMatch()
	{
		Fresh.Start(() =>
		{
			// What a build of the hero logs when a piece's model is missing.
			var faults = new List<string>();
			Application.RegisterLogCallback((text, stack, type) =>
			{
				if (type == LogType.Exception && stack.Contains("PaperDollMaker") || text.StartsWith("Armour Repair error"))
					faults.Add(text);
			});
			// A registered account's hero (matches are played online), in the town.
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			// The gear put on as the armoury equips it, and the hero saved.
			PlayerData data = PersistentPlayerData.m_PlayerData;
			foreach (string tag in new[] { "Sword_Legendary_01", "Gloves_Rare_01" })
			{
				var item = (adv_Equipment)DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(tag).ToItem();
				data.m_PlayerEquipment.m_EquippedItems[(int)item.m_Slot] = item;
			}
			data.SaveToFile(true);

			// A match with friends builds him (the sword in his hand), then the town does, and he enters a maze.
			System.Func<bool> swordInHand = () => Object.FindObjectsOfType<Transform>().Any(t => t.name == "Weapon_Sword_02(Clone)" && t.parent != null && t.parent.name.StartsWith("WeaponHolder"));
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");
			Assert.True(World.StepUntil(swordInHand, 600), "no sword in his hand in the match");
			Journey.Do("scene scGreenCloak_Courtyard");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("QuestMasterButton") && !LoadingScreen.IsLoadingScreenActive), "the town never came back");
			Journey.HeroInTown();
			Assert.True(World.StepUntil(swordInHand, 300), "no sword in his hand in the town");
			Journey.Do("click QuestMasterButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("QuestSign0"), 30), "the quest board never showed a quest");
			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && !LoadingScreen.IsLoadingScreenActive
				&& Object.FindObjectsOfType<AIController>().Length > 0, 1500), "the maze never came");
			World.Frames(60);
			Assert.Empty(faults);
			Application.RegisterLogCallback(null);
		});
	}

	[Fact]
	public void AHerosBodyMergedAsACloneTakesTheMergesMaterialsInTheSilhouetteShader()
	{
		Fresh.Start(() =>
		{
			// The tutorial's hero, his paper doll merged onto its combiner.
			Journey.CreateCharacter();
			SkinnedSingleMeshCombiner merged = GameObject.Find("Player/PaperDoll/Combiner").GetComponent<SkinnedSingleMeshCombiner>();
			Assert.True(World.StepUntil(() => merged.GetComponent<SkinnedMeshRenderer>() != null && !merged.m_MeshCombining, 600));

			// A second combiner beside it merges the same pieces as a clone: the merge's materials,
			// each in the player's silhouette.
			SkinnedSingleMeshCombiner clone = new GameObject("CombinerSil").AddComponent<SkinnedSingleMeshCombiner>();
			clone.transform.parent = merged.transform.parent;
			clone.combineMain = merged.combineMain;
			clone.combineExtras = merged.combineExtras;
			clone.StartCoroutine(clone.CombineMeshes(null, true));
			Material[] silhouette = clone.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
			Assert.Equal(merged.GetComponent<SkinnedMeshRenderer>().sharedMaterials.Length, silhouette.Length);
			Assert.All(silhouette, m => Assert.Equal(Shader.Find("Custom/CharacterSilhouette"), m.shader));
			Assert.All(silhouette, m => Assert.Equal(Combatant.PLAYER_SILHOUETTE_COLOUR, m.GetColor("_SilhouetteColor")));
		});
	}

	[Fact]
	public void AfterTheChargeTheBodiesStandOnTheGroundAndAnOpenedChestIsNoMoreClickable()
	{
		Fresh.Start(() =>
		{
			Journey.CompleteTutorial();
			Journey.BeginFirstQuest();
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			AIController enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();

			// The hero charges at the nearest enemy until it is stunned; the blow throws it up, and it
			// lands on the ground; the hero stands there too, and walks on where sent.
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				Journey.Do("key Alpha1");
				Journey.Do("click " + enemy.name + "/util_selectionRing_prefab/Cylinder");
				return World.StepUntil(() => enemy.GetCombatant().m_IsStunned, 30);
			}, 900));
			World.Frames(60);
			// The first-damage hint pauses the game, the body in the air; it lands once the hint is closed.
			if (Journey.OnScreen("FirstDamageOkButton"))
			{
				Journey.Do("click FirstDamageOkButton");
				World.Frames(60);
			}
			Assert.InRange(enemy.transform.position.y, -0.01f, 0.01f);
			Assert.InRange(hero.transform.position.y, -0.01f, 0.01f);
			// Sent away from the enemies round him (they spread over their spawn circle), so no body
			// stands in his way.
			Vector3 from = hero.transform.position, foes = Vector3.zero;
			AIController[] enemies = Object.FindObjectsOfType<AIController>();
			foreach (AIController e in enemies)
				foes += e.transform.position / enemies.Length;
			Journey.ClickGround(from + (from - foes).normalized * 3);
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				return (hero.transform.position - from).magnitude > 1.5f;
			}, 90), "the hero never walked on");
			Assert.InRange(hero.transform.position.y, -0.01f, 0.01f);

			// A chest struck open: its clickable part is turned off.
			Journey.EnterTreasureRoom();
			DestructibleObject chest = Object.FindObjectsOfType<DestructibleObject>().Single(c => c.m_ChestType == ChestType.MegaChest);
			GameObject clickable = chest.transform.Find("Clickable").gameObject;
			Assert.True(clickable.activeInHierarchy);
			Journey.Do("click MegaChest(Clone)");
			Assert.True(World.StepUntil(() => chest.GetState() == DestructibleObject.State.DEAD, 600));
			Assert.False(clickable.activeInHierarchy);
		});
	}
}
