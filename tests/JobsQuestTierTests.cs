// Job test: a quest of the board's higher tier begun by a new hero at level 1, whose maze spawns the
// quest's enemies (the enemy species' levels cover the levels each tier asks at each hero level).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsQuestTierTests
{
	[Fact]
	public void ATierThreeQuestBegunAtLevelOneSpawnsItsEnemies()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			Assert.Equal(1, combat.m_Level);
			// The board's second sign, "Normal" (tier 3), costs 30 at level 1: the gold a new hero gets
			// for the Bow.
			combat.AddGold(30);
			Journey.Do("click QuestSign1");
			Journey.Do("click BeginQuestButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon" && !LoadingScreen.IsLoadingScreenActive, 1500), "the dungeon never came");
			QuestManager quests = QuestManager.m_Instance;
			Assert.Equal(QuestTier.Tier3, quests.GetMainQuest().GetActiveTier());

			// The tiles round the hero are guarded by the quest's own enemies.
			string[] wanted = quests.GetQuestSubSpecies().Select(s => s.m_SubSpeciesName).ToArray();
			Assert.True(World.StepUntil(() => Object.FindObjectsOfType<AIController>().Any(a => wanted.Contains(a.GetUnitTag())), 300), "no enemy of the quest came");

			// So do the waves of every tier's difficulty from the first levels on: each archetype a wave
			// asks finds its enemies.
			int[] asked = DatabaseManagerSpiritAnimals.m_DatabaseData.m_UnitSpawnWaves[0].GetArchetypesToSpawn();
			foreach (SpawnArchetype difficulty in new[] { SpawnArchetype.NORMAL, SpawnArchetype.HARD, SpawnArchetype.VERY_HARD })
				for (int level = 1; level <= 5; level++)
				{
					quests.GetMainQuest().SetQuestDifficulty(difficulty);
					quests.SetPlayerLevelInitial(level);
					for (int i = 0; i < asked.Length; i++)
						if (asked[i] > 0)
							Assert.True(quests.GetEnemiesForArchetype((SpawnArchetype)(i + 1)).Count > 0, difficulty + " at level " + level + ": no " + (SpawnArchetype)(i + 1));
				}
		});
	}
}
