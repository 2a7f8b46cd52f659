// Job tests: an item's tooltip in the levels where the hero fights (a reward of the raid's wave
// hovered), from the start.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsItemTooltipTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsItemTooltipTests(GameServerFixture server)
	{
		m_Server = server;
	}

	[Fact]
	public void RaidWavesRewardHoveredShowsItsTooltipOnlyWhileThePointerIsOnIt()
	{
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.StartMatchWithFriends("CoopWithFriendsButton", "Multiplayer01");

			// The first wave fought to its end: the menu between waves lists its rewards.
			const string tile = "InterWaveMenu/Rewards/Grid/RewardTile(Clone)";
			Assert.True(Journey.WaitFor(() =>
			{
				AIController foe = Object.FindObjectsOfType<AIController>().FirstOrDefault(a => !a.GetCombatant().IsDead());
				if (foe != null)
					Journey.Do("click " + foe.name + "/util_selectionRing_prefab/Cylinder");
				World.Frames(30);
				return Journey.OnScreen(tile);
			}, 60), "no reward was listed after the first wave");

			// The pointer rests on the first reward: after its delay the tooltip shows the item, placed
			// beside the pointer by the corner of its layout.
			HoverTooltip tip = HoverTooltip.instance;
			string item = GameObject.Find(tile + "/m_ItemName").GetComponent<UILabel>().text;
			var log = new System.IO.StringWriter();
			System.IO.TextWriter console = System.Console.Out;
			System.Console.SetOut(log);
			try
			{
				Journey.Do("move " + tile);
				World.Frames(15);
			}
			finally
			{
				System.Console.SetOut(console);
			}
			Assert.DoesNotContain("EXCEPTION", log.ToString());
			GameObject[] parents = { tip.m_WeaponsHoverParent, tip.m_ArmourHoverParent, tip.m_SingleWeaponsHoverParent, tip.m_SingleArmourHoverParent,
				tip.m_GeneralItemsHoverParent, tip.m_SkillHoverParent };
			GameObject shown = Assert.Single(parents, p => p.activeSelf);
			Assert.Contains(item, shown.GetComponentsInChildren<UILabel>().Select(l => l.text));

			// The pointer leaves the reward: the tooltip hides, no panel left showing the item.
			Journey.Do("move WaveNumber");
			World.Frames(15);
			Assert.DoesNotContain(parents, p => p.activeSelf);
			Assert.DoesNotContain(item, tip.GetComponentsInChildren<UILabel>().Select(l => l.text));

			// Hovered again, then the menu closes by itself for the next wave: the tooltip stays hidden.
			Journey.Do("move " + tile);
			World.Frames(15);
			Assert.True(World.StepUntil(() => !Journey.OnScreen("InterWaveMenu"), 1500), "the menu between waves never closed");
			World.Frames(30);
			Assert.DoesNotContain(parents, p => p.activeSelf);
		});
	}
}
