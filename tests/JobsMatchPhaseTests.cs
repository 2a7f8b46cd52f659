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
			Assert.True(side != PlayerCombatant.m_Instance.m_Allegiance, "the hero's own side attacked first (he cannot strike its units)");
			UILabel counter = attacker == AnD_RoomManager.AttackerTurn.GREENCLOAK ? battle.m_GcCreepsLeft : battle.m_CqCreepsLeft;
			// The lone hero stands for a room of heroes: he is kept standing (the combatant's god mode).
			PlayerCombatant.m_Instance.m_GodMode = true;
			var seen = new System.Collections.Generic.List<string>();
			AIController[] alive = null;

			// Each of the attacking side's units is clicked on until the phase changes.
			Assert.True(Journey.WaitFor(() =>
			{
				alive = Object.FindObjectsOfType<AIController>().Where(a => a.GetCombatant().m_Allegiance == side && !a.GetCombatant().IsDead()).ToArray();
				if (alive.Length == 4)
					seen.Add(counter.text);
				if (alive.Length > 0 && PlayerCombatant.m_Instance.m_CurrTarget != alive[0].gameObject)
					Journey.Do("click " + alive[0].name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return battle.m_CurrentAttacker != attacker || battle.m_GameOver;
			}, 180), "the phase never changed");

			// With both waves on the field the counter showed its four units; the phase changed to
			// the rest between attacks once none was left, the round going on.
			Assert.NotEmpty(seen);
			Assert.All(seen, t => Assert.EndsWith(": 4", t));
			Assert.False(battle.m_GameOver);
			Assert.Equal(AnD_RoomManager.AttackerTurn.NONE, battle.m_CurrentAttacker);
			Assert.DoesNotContain(Object.FindObjectsOfType<AIController>(), a => a.GetCombatant().m_Allegiance == side && !a.GetCombatant().IsDead());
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
}
