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
			Journey.EnterTreasureRoom();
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
			Journey.ClickGround(waited + (hero.transform.position - waited).normalized * 2.5f);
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
			Journey.BeginFirstQuest();
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			AIController enemy = Object.FindObjectsOfType<AIController>().OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();

			// Key 1 readies the charge (the first of the skill bar's buttons), a click on the enemy
			// aims it: the hero rushes at the enemy, which is stunned, and "Stunned!" shows over it; the
			// charge is ready again after its cooldown (its bar's slider hidden).
			Assert.Equal("charge", GameObject.Find("UI Root/SkillBar/Skill0").GetComponent<SkillButtonManager>().m_SkillTag);
			System.Func<bool> stunShown = () => Object.FindObjectsOfType<PopupText>().Any(p => p.m_UILabel.text == "Stunned!"
				&& (p.transform.position - enemy.transform.position).magnitude < 1.5f);
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				Journey.Do("key Alpha1");
				Journey.Do("click " + enemy.name + "/util_selectionRing_prefab/Cylinder");
				return World.StepUntil(stunShown, 30) && enemy.GetCombatant().m_IsStunned;
			}, 900));
			Assert.True(World.StepUntil(() => !Journey.OnScreen("SkillBar/Skill0/m_Slider"), 60));
		});
	}

	[Fact]
	public void TheHeroWhoWalksTheMazeWithoutStrikingFallsAndIsOfferedARetry()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.Do("click QuestStartOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			TileManager_2 tiles = Object.FindObjectOfType<TileManager_2>();
			// (The first blow taken and the first objective done, the badgers defeated by his pet,
			// each pause the game on a hint until it is closed.)
			System.Func<System.Func<bool>, System.Func<bool>> untilDead = done => () =>
			{
				foreach (string hint in new[] { "FirstDamageOkButton", "FirstObjectiveOkButton" })
					if (Journey.OnScreen(hint))
						Journey.Do("click " + hint);
				return hero.IsDead() || done();
			};

			// The hero walks the whole maze, into each of its ways and back, tile by tile (through the
			// edge of each, so the next one loads), and on each waits for its enemies, who come at him;
			// he strikes no one.
			foreach (Tile_2 tile in Tour(tiles.m_PlayerTile, null).Skip(1))
			{
				Vector3 from = tiles.GetTileArray()[tiles.WorldSpaceToTileIndex(hero.transform.position)].Position;
				Journey.ClickGround(from + (tile.Position - from) * 0.45f);
				World.StepUntil(untilDead(() => (hero.transform.position - from).magnitude > 9), 300);
				Journey.ClickGround(tile.Position);
				World.StepUntil(untilDead(() => (hero.transform.position - tile.Position).magnitude < 1.5f), 600);
				World.StepUntil(untilDead(() => false), 1500);
				if (hero.IsDead())
					break;
			}
			Assert.True(hero.IsDead());

			// The screen fades and the quest is failed: retry (or abandon) it.
			Assert.True(World.StepUntil(() => Journey.OnScreen("RetryButton"), 600));
			Journey.Do("click RetryButton");
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive && PlayerCombatant.m_Instance != null
				&& !PlayerCombatant.m_Instance.IsDead() && PlayerCombatant.m_Instance.m_CurrentHealth == PlayerCombatant.m_Instance.m_MaxHealth, 900));
		});
	}

	// A walk through every tile of the maze from a tile, through the tiles' exits: into each way
	// and back out of it.
	static System.Collections.Generic.IEnumerable<Tile_2> Tour(Tile_2 tile, Tile_2 from)
	{
		yield return tile;
		foreach (Tile_2 next in tile.GetFullNeighbours().Where(n => n != null && n != from))
		{
			foreach (Tile_2 t in Tour(next, tile))
				yield return t;
			yield return tile;
		}
	}

	[Fact]
	public void AMoveBehaviourWalksItsCharacterFromItsStartToItsEnd()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			// A character on the maze's walk grid, sent from one side of the start tile to the other.
			Vector3 centre = Object.FindObjectOfType<TileManager_2>().m_PlayerTile.Position;
			GameObject walker = new GameObject("Walker");
			walker.AddComponent<NavigationAgentComponent>();
			MoveBehaviour move = walker.AddComponent<MoveBehaviour>();
			move.m_StartPos = centre + new Vector3(5, 0, 5);
			move.m_EndPos = centre + new Vector3(-5, 0, 5);
			World.Frames(1);

			move.UpdateAI();

			Assert.True(World.StepUntil(() => (walker.transform.position - move.m_EndPos).magnitude < 1f, 300));
		});
	}
}
