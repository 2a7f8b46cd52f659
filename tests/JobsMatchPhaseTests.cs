// Job test: a versus round's phase, from the start: the attacking side's units are killed and the
// phase changes then, and only then (the counter counts the units on the field: the level's pools are
// its units', in their spawn order).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsMatchPhaseTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsMatchPhaseTests(GameServerFixture server)
	{
		m_Server = server;
	}

	[Fact]
	public void VersusPhaseChangesWhenTheAttackersUnitsAreKilled()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("VersusWithFriendsButton", "Multiplayer03");
			AnD_RoomManager battle = Object.FindObjectOfType<AnD_RoomManager>();
			Assert.True(Journey.WaitFor(() => { World.Frames(30); return battle.m_CurrentAttacker != AnD_RoomManager.AttackerTurn.NONE; }, 60), "no side ever attacked");
			AnD_RoomManager.AttackerTurn attacker = battle.m_CurrentAttacker;
			int side = attacker == AnD_RoomManager.AttackerTurn.GREENCLOAK ? Allegiance.Greencloak : Allegiance.Conqueror;
			UILabel counter = attacker == AnD_RoomManager.AttackerTurn.GREENCLOAK ? battle.m_GcCreepsLeft : battle.m_CqCreepsLeft;
			var seen = new System.Collections.Generic.List<string>();
			AIController[] alive = null;
			// Whether a tower (of the side attacked, by its path) shot one of the marching units.
			bool shotByTower = false;
			var watched = new System.Collections.Generic.HashSet<Combatant>();

			// Each of the attacking side's units is clicked on until the phase changes (the hero strikes
			// the other side's; the towers of the side attacked shoot them all as they march past).
			Assert.True(Journey.WaitFor(() =>
			{
				alive = Object.FindObjectsOfType<AIController>().Where(a => a.GetCombatant().m_Allegiance == side && !a.GetCombatant().IsDead()).ToArray();
				if (alive.Length == 4)
					seen.Add(counter.text);
				foreach (AIController unit in alive)
					if (watched.Add(unit.GetCombatant()))
						unit.GetCombatant().LastAttackedByChanged += by => shotByTower |= by is TowerCombatant;
				if (alive.Length > 0 && PlayerCombatant.m_Instance.m_CurrTarget != alive[0].gameObject)
					Journey.Do("click " + alive[0].name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return battle.m_CurrentAttacker != attacker || battle.m_GameOver;
			}, 180), "the phase never changed");

			// With both waves on the field the counter showed its four units; the phase changed to
			// the rest between attacks once none was left, the round going on.
			Assert.NotEmpty(seen);
			Assert.True(shotByTower, "no tower shot the marching units");
			Assert.All(seen, t => Assert.EndsWith(": 4", t));
			Assert.False(battle.m_GameOver);
			Assert.Equal(AnD_RoomManager.AttackerTurn.NONE, battle.m_CurrentAttacker);
			Assert.DoesNotContain(Object.FindObjectsOfType<AIController>(), a => a.GetCombatant().m_Allegiance == side && !a.GetCombatant().IsDead());
		});
	}

	[Fact]
	public void VersusHeroRevivedFromTheDeadZoneHasItsDeadZoneUiHidden()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("VersusWithFriendsButton", "Multiplayer03");
			AnD_RoomManager battle = Object.FindObjectOfType<AnD_RoomManager>();
			Assert.True(Journey.WaitFor(() => battle.m_Started, 60), "the battle never began");
			GameObject deadZoneUi = new GameObject("DeadZoneUi");
			battle.m_EnableInDeadZone = new[] { deadZoneUi };

			// The hero falls, waits in the dead zone with its UI shown, and is revived at the timer's end.
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			hero.CurrentHealth = 0;
			Assert.True(World.StepUntil(() => hero.m_InDeadZone && deadZoneUi.activeSelf, 300), "the hero never reached the dead zone");
			Assert.True(World.StepUntil(() => !hero.m_InDeadZone, 1500), "the hero was never revived");
			Assert.False(deadZoneUi.activeSelf);
		});
	}

	[Fact]
	public void RaidWaveStartsWithThePetPlacedInItsSection()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			var errors = new System.Collections.Generic.List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(text); });
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;

			// The wave begins: the hero's pet is summoned beside him, within the wave's section.
			bool started = Journey.WaitFor(() => raid.m_Started, 60);
			World.Frames(60);
			Application.RegisterLogCallback(null);
			Assert.True(started, "the first wave never began");
			Assert.DoesNotContain(errors, e => e.Contains("move pet"));
			float z = PlayerCombatant.m_Instance.m_PetManager.m_Combatant.m_Transform.position.z;
			Assert.InRange(z, raid.GetSectionMinimumZTransform(raid.CurrentSectionNum).position.z, raid.GetSectionMaximumZTransform(raid.CurrentSectionNum).position.z);
		});
	}

	[Fact]
	public void RaidLevelUpRewardsAreMostlyUnique()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;

			// Forty level-ups past 41 in the raid queue forty gear awards; their rarities are
			// weighed four uniques to one legendary.
			for (int i = 0; i < 40; i++)
				raid.AwardUniqueOrLegendaryLootOnNextWaveEnd();
			adv_ItemStructs.Rarity[] rewards = raid.LogOutLevelUpRewardTypes();

			Assert.Equal(40, rewards.Length);
			Assert.True(rewards.Count(r => r == adv_ItemStructs.Rarity.UNIQUE) > rewards.Count(r => r == adv_ItemStructs.Rarity.LEGENDARY),
				string.Join(",", rewards));
		});
	}

	[Fact]
	public void RaidHeroInTheDeadZoneIsOfferedNoWatchOfASeatLeftEmpty()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;
			Assert.True(Journey.WaitFor(() => raid.m_Started, 60), "the first wave never began");
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			hero.CurrentHealth = 0;
			Assert.True(World.StepUntil(() => hero.m_InDeadZone, 300), "the hero never reached the dead zone");

			// A second player's seat, left empty as his leaving leaves it in the room's seat list;
			// the hero in the dead zone comes to that seat's camera marker.
			MultiplayerPhotonManager.RoomIndexString = MultiplayerPhotonManager.RoomIndexString + ",";
			World.Frames(5);
			raid.ShowCameraButton(1);

			Assert.False(raid.m_CameraModeButton.gameObject.activeSelf);
		});
	}

	[Fact]
	public void RaidHeroWhoFallsWaitsInTheDeadZone()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");
			MultiplayerRoomManager raid = MultiplayerRoomManager.Instance;
			Assert.True(Journey.WaitFor(() => raid.m_Started, 60), "the first wave never began");
			var errors = new System.Collections.Generic.List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) errors.Add(text); });

			// The lone hero falls in the wave: after his death's pause he is taken to his place in
			// the dead zone (the scene helper's), behind its bound, and the round is over.
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			hero.CurrentHealth = 0;
			World.Frames(150);
			Application.RegisterLogCallback(null);
			Assert.Empty(errors);
			Assert.True(hero.m_InDeadZone);
			Transform place = MultiplayerSceneHelper.Instance.GetPlayerSpawnPosition(MultiplayerPhotonManager.GetPhotonPlayerIndex(PhotonNetwork.player));
			Assert.NotSame(MultiplayerSceneHelper.Instance.transform, place);
			Assert.Equal(place.position, hero.m_Transform.position);
			Assert.True(hero.m_Transform.position.z < raid.m_DeadZoneMaximumZRestriction.position.z);
		});
	}
}
