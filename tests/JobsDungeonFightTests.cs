// Job tests: the dungeon's fights (enemies that go for the hero, the pet, skills) and its loot
// (chests, the treasure room).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsDungeonFightTests
{
	[Fact]
	public void TreasureRoomsChestIsOpenedAndItsExitLeadsToTheWinScreen()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			// The maze holds its chests, on the chest places of its tiles.
			Assert.NotEmpty(Object.FindObjectsOfType<DestructibleObject>());
			TreasureRoomHelper.EnterTreasureRoom();
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "TreasureRoom" && !LoadingScreen.IsLoadingScreenActive, 900));
			World.Frames(30);
			Journey.Do("click FirstTreasureRoomOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			// The great chest (gold, experience and gear) among the room's chests, ahead of the hero.
			DestructibleObject chest = Object.FindObjectsOfType<DestructibleObject>().Single(c => c.m_ChestType == ChestType.MegaChest);
			Journey.Do("click MegaChest(Clone)/Clickable");
			Assert.True(World.StepUntil(() => chest.GetState() == DestructibleObject.State.DEAD, 600));
			// Its gold lies where it stood: the hero walks on through it and picks it up.
			Assert.Contains(Object.FindObjectsOfType<DroppedItem>(), d => d.m_ItemTag.StartsWith("COINSTACK") && (d.transform.position - chest.transform.position).magnitude < 1.5f);
			Journey.ClickGround(chest.transform.position + (chest.transform.position - hero.transform.position).normalized * 2);
			Assert.True(World.StepUntil(() => Object.FindObjectOfType<TreasureRoomHelper>().goldGainedInTreasureRoom > 0, 300));
			Journey.ClickGround(GameObject.Find("Exit").transform.position);
			Assert.True(World.StepUntil(() => Journey.OnScreen("UI Root/WinMenu/Panel"), 900));
		});
	}

	[Fact]
	public void EnemiesWalkUpToTheHeroAndStrikeHimAndHisPetBitesThem()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.Do("click QuestStartOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			PetCombatant pet = Object.FindObjectOfType<PetCombatant>();
			AIController enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();
			Vector3 waited = enemy.transform.position;

			// The hero walks up near the nearest enemy and strikes no one: it comes at him and bites.
			Journey.ClickGround(waited + (hero.transform.position - waited).normalized * 4);
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				return hero.m_CurrentHealth < hero.m_MaxHealth;
			}, 900));
			Assert.Contains(Object.FindObjectsOfType<AIController>(), e => (e.transform.position - waited).magnitude > 1
				&& (e.transform.position - hero.transform.position).magnitude < 2.5f);

			// His pet goes for the enemy it sees and bites it (the hero strikes no one).
			PetManager petAI = pet.GetComponent<PetManager>();
			Assert.True(World.StepUntil(() => petAI.CurrentTarget is Combatant foe && foe.m_CurrentHealth < foe.m_MaxHealth, 900));
		});
	}

	[Fact]
	public void TheChargeLearntInTheTutorialIsUsedWithItsKeyInTheDungeonAndStunsAnEnemy()
	{
		Fresh.Start(() =>
		{
			Journey.CompleteTutorial();
			Journey.Do("click QuestMasterButton");
			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && !LoadingScreen.IsLoadingScreenActive
				&& Object.FindObjectsOfType<AIController>().Length > 0, 1500));
			Journey.Do("click QuestStartOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			AIController enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();

			// Key 1 readies the charge (the first of the skill bar's buttons), a click on the enemy
			// aims it: the hero rushes at the enemy, which is stunned.
			Assert.Equal("charge", GameObject.Find("UI Root/SkillBar/Skill0").GetComponent<SkillButtonManager>().m_SkillTag);
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				Journey.Do("key Alpha1");
				Journey.Do("click " + enemy.name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return enemy.GetCombatant().m_IsStunned;
			}, 900));
		});
	}
}
