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
}
