// Job test: the maze walked as a player walks it, tile by tile by clicks on the ground, to its way
// out, whose exit ends the quest.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsMazeWalkTests
{
	[Fact]
	public void TheHeroWalksFromTheStartTileToTheWayOutAndItsExitEndsTheQuest()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.Do("click QuestStartOkButton");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			TileManager_2 tiles = Object.FindObjectOfType<TileManager_2>();
			Tile_2[] way = Way(tiles.m_PlayerTile, null);
			Assert.True(way.Length > 2);
			System.Func<bool> ended = () => Journey.OnScreen("UI Root/WinMenu/Panel") || Application.loadedLevelName == "TreasureRoom";

			// From each tile the hero walks to its edge towards the next one (which then shows), then
			// onto the next one's centre; on the last, its way out ends the quest: the win screen, or
			// the treasure room first.
			foreach (Tile_2 tile in way.Skip(1))
			{
				Vector3 from = tiles.GetTileArray()[tiles.WorldSpaceToTileIndex(hero.transform.position)].Position;
				Assert.True(WalkTo(hero, from + (tile.Position - from) * 0.4f, ended));
				Assert.True(WalkTo(hero, tile.Position, ended));
			}
			Assert.True(World.StepUntil(ended, 900));
		});
	}

	[Fact]
	public void AWayOutWhosePlaceLiesOnTheFirstTileIsPlacedThere()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			// The maze's way-out place on tile 0 (a valid tile, as a large room's first one), its only one.
			SpawnManager spawns = Object.FindObjectOfType<SpawnManager>();
			GameObject place = new GameObject("Transition");
			SpawnPoint point = place.AddComponent<SpawnPoint>();
			point.m_SpawnLayer = SpawnLayer.Transition;
			place.transform.position = Object.FindObjectOfType<TileManager_2>().GetTileArray()[0].Position + new Vector3(0, 0, -4);
			World.Frames(1);
			spawns.CleanUpSpawnManager();
			spawns.AddSpawnPoints(0, new System.Collections.Generic.List<SpawnPoint> { point });
			DatabaseQuestObjectiveInteract wayOut = QuestManager.m_Instance.GetAllObjectivesForMaze().OfType<DatabaseQuestObjectiveInteract>()
				.First(o => o.GetInteractionType() == InteractionTypes.SCENE_TRANSITION);
			int placed = wayOut.GetInteractions().Count;

			Object.FindObjectOfType<InteractiveSpawnManager>().SpawnTransitionPoint(wayOut);

			Assert.Equal(placed + 1, wayOut.GetInteractions().Count);
		});
	}

	// The way through the tiles' exits from a tile to the maze's end tile (empty where it isn't).
	static Tile_2[] Way(Tile_2 tile, Tile_2 from)
	{
		if (tile.Finish)
			return new[] { tile };
		foreach (Tile_2 next in tile.GetFullNeighbours().Where(n => n != null && n != from))
		{
			Tile_2[] rest = Way(next, tile);
			if (rest.Length > 0)
				return new[] { tile }.Concat(rest).ToArray();
		}
		return new Tile_2[0];
	}

	// The hero sent to a point by clicks on the ground, as a player does, who closes the hints that
	// pause the game and strikes (a click on its ring) a foe that comes within a few units, then
	// walks on. True when he got there (or the quest ended) in time.
	static bool WalkTo(PlayerCombatant hero, Vector3 point, System.Func<bool> ended)
	{
		for (int i = 0; i < 120; i++)
		{
			if (ended())
				return true;
			foreach (string hint in new[] { "FirstDamageOkButton", "FirstObjectiveOkButton" })
				if (Journey.OnScreen(hint))
					Journey.Do("click " + hint);
			AIController foe = Object.FindObjectsOfType<AIController>()
				.Where(e => !e.GetCombatant().IsDead() && (e.transform.position - hero.transform.position).magnitude < 4)
				.OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).FirstOrDefault();
			if (foe != null)
				Journey.Do("click " + foe.name + "/util_selectionRing_prefab/Cylinder");
			else if ((hero.transform.position - point).magnitude < 1.5f)
				return true;
			else
				Journey.ClickGround(point);
			World.Frames(15);
		}
		return false;
	}
}
