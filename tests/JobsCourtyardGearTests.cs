// Job tests: gear won in a quest, for the armoury and the dye shop (a chest's piece of gear, picked up).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsCourtyardGearTests
{
	[Fact]
	public void TheTreasureRoomsGreatChestDropsAPieceOfGearThatTheHeroPicksUp()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			Journey.EnterTreasureRoom();
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			DestructibleObject chest = Object.FindObjectsOfType<DestructibleObject>().Single(c => c.m_ChestType == ChestType.MegaChest);
			// A click on the chest's body (in the treasure room on the clickable layer too) sends the hero
			// to strike it, as a click round its foot does.
			Journey.Do("click MegaChest(Clone)");
			Assert.True(World.StepUntil(() => chest.GetState() == DestructibleObject.State.DEAD, 600));
			// Among its loot (fallen a random way round the chest) a piece of the level's gear; the hero walks on
			// through it and picks it up.
			DroppedItem gear = Object.FindObjectsOfType<DroppedItem>().First(d => DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseItem(d.m_ItemTag) is DatabaseEquipment);
			string tag = gear.m_ItemTag;
			Journey.ClickGround(gear.transform.position + (gear.transform.position - hero.transform.position).normalized * 2);
			Assert.True(World.StepUntil(() => adv_InventoryManager.m_InventManager.HasItem(tag), 300));
		});
	}
}
