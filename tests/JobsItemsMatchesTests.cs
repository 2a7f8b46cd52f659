// Job tests: the item and quest data (the board's quests of further tiers, the raid's rewards of
// each rarity) and the multiplayer matches played on from the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsItemsMatchesTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsItemsMatchesTests(GameServerFixture server)
	{
		m_Server = server;
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void QuestBoardListsATierThreeQuestWhoseCostANewHeroCannotPay()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();

			// One quest a tier; the board skips the second (tier 2), so tiers 1 and 3 show.
			Assert.Equal("Free", Label("QuestSign0/Cost"));
			Assert.Equal(DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase.First(q => q.GetQuestTag() == "Quest_Purge").GetQuestName(), Label("QuestSign1/Title"));
			Assert.Equal("30", Label("QuestSign1/Cost"));

			Journey.Do("click QuestSign1");
			Assert.True(Journey.OnScreen("QuestMaster/NotEnoughCoins/Gold"), "no \"not enough coins\" panel");
			Assert.False(Journey.OnScreen("QuestPopup/BeginQuestButton"));
		});
	}

	[Fact]
	public void RaidIsFoughtPastItsSecondWaveWithTheHeroLevelledUp()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;

			// Each enemy that comes is clicked on; each wave's end rolls rewards of any rarity from the
			// items of the hero's level, which he raises to 3 by the fourth wave.
			Assert.True(Journey.WaitFor(() =>
			{
				AIController foe = Object.FindObjectsOfType<AIController>().FirstOrDefault(a => !a.GetCombatant().IsDead());
				if (foe != null)
					Journey.Do("click " + foe.name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return raid.CurrentWaveNum == 4;
			}, 120), "the raid stopped at wave " + (raid.CurrentWaveNum + 1));

			Assert.StartsWith("Wave 4 - ", Object.FindObjectOfType<MultiplayerWinMenu>().m_MainHeading.text);
			Assert.Equal("Wave 5", Label("UI Root/WaveNumber"));
			Assert.True(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= 3);
		});
	}

	[Fact]
	public void VersusRoundEndsWhenABaseFallsWithItsEndScreen()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("VersusWithFriendsButton", "Multiplayer03");
			AnD_RoomManager battle = Object.FindObjectOfType<AnD_RoomManager>();

			// The hero strikes the other side's base down (clicking on it, the units held by the towers);
			// the round ends and its end screen tells the hero's side whether it won, with the rewards.
			Combatant foe = PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak ? battle.m_ConquerorBase : battle.m_GreencloakBase;
			Assert.True(Journey.WaitFor(() =>
			{
				if (PlayerCombatant.m_Instance.m_CurrTarget != foe.gameObject)
					Journey.Do("click Bases/" + foe.name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return battle.m_GameOver;
			}, 180), "no base fell");
			bool won = battle.m_ConquerorBase.IsDead() == (PlayerCombatant.m_Instance.m_Allegiance == Allegiance.Greencloak);
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("WinScreen/VictoryOrDefeat/Window/" + (won ? "Victory" : "Defeat")), 10), "no end screen");
			Assert.NotEmpty(GameObject.Find("WinScreen/VictoryOrDefeat/Window/Rewards").GetComponentsInChildren<QuestRewardItem>());
		});
	}
}
