// Job tests: quests (the quest master's board in the town and taking a quest) and dungeons (the
// maze generated for the quest, its tiles loaded and the hero placed on the start tile, and the
// quest's enemies spawned on the tiles round him), and combat there (the hero's weapon skill
// striking an enemy down, and what it drops).
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsAdventureTests
{
	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void QuestMasterBoardOffersTheQuestAndItsPopupBeginsIt()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();

			DatabaseQuest quest = DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase.First(q => q.GetQuestTag() == "Quest_Clear");
			Assert.Equal(quest.GetQuestName(), Label("QuestSign0/Title"));
			Assert.Equal("Free", Label("QuestSign0/Cost"));

			Journey.Do("click QuestSign0");
			Assert.Equal(quest.GetQuestName(), Label("QuestPopup/Title"));
			Assert.Equal("Begin Quest", Label("QuestPopup/BeginQuestButton/Text"));
		});
	}

	[Fact]
	public void TheSecondQuestBoardShowsItsIntroOnceThenOffersTheSecondSeriesQuestsAndBeginsOne()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			Journey.Do("click BackButton");

			// The first press plays the board's intro; its end opens the board.
			Journey.Do("click QuestMaster2Button");
			// Its blocker takes the clicks meant for the town until its end.
			Journey.Do("click MerchantButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("QuestBoard2IntroNextButton"), 60));
			Journey.Do("click MerchantButton");
			Assert.False(Journey.OnScreen("UI Root/ShadyMerchant"));
			Assert.False(Journey.OnScreen("UI Root/QuestMaster2"));
			Journey.Do("click QuestBoard2IntroNextButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("UI Root/QuestMaster2/QuestMasterGUI/QuestSign0"), 30));
			DatabaseQuest quest = DatabaseManagerSpiritAnimals.m_DatabaseData.m_QuestsDatabase
				.First(q => q.IsValidForSeries(QuestSeries.Series2) && q.IsValidForTier(QuestTier.Tier1));
			Assert.Equal(quest.GetQuestName(), Label("UI Root/QuestMaster2/QuestMasterGUI/QuestSign0/Title"));
			Assert.Equal("Free", Label("UI Root/QuestMaster2/QuestMasterGUI/QuestSign0/Cost"));

			// The next press opens the board at once, and its sign begins the quest.
			Journey.Do("click BackButton");
			Journey.Do("click QuestMaster2Button");
			World.Frames(30);
			Assert.False(Journey.OnScreen("QuestBoard2IntroNextButton"));
			Journey.Do("click QuestSign0");
			Journey.Do("click BeginQuestButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGameLevel_Dungeon", 900));
			Assert.Equal(quest.GetQuestTag(), QuestManager.m_Instance.GetMainQuest().GetQuestTag());
		});
	}

	[Fact]
	public void BeginningAQuestGeneratesTheMazeAndPlacesTheHeroOnItsStartTile()
	{
		Fresh.Start(() =>
		{
			Journey.EnterDungeon();

			Assert.Equal("Quest_Clear", QuestManager.m_Instance.GetMainQuest().GetQuestTag());
			TileManager_2 tiles = Object.FindObjectOfType<TileManager_2>();
			Tile_2[] maze = tiles.GetTileArray();
			Assert.True(tiles.DungeonLength >= 5);
			Assert.Equal(maze[0], tiles.m_PlayerTile);
			Assert.Equal(maze[0].Position, GameObject.FindWithTag("Player").transform.position);
			Assert.Equal(tiles.DungeonLength - 1, tiles.EndTileIndex);
			// Each tile scene the maze uses was loaded under the tile manager.
			foreach (Tile_2 tile in maze)
				Assert.NotNull(tiles.m_TileParent.Find(tile.TileSceneTag));
		});
	}

	[Fact]
	public void TheQuestsMazesRunFromItsLeastLengthToItsMost()
	{
		Fresh.Start(() =>
		{
			Journey.EnterDungeon();
			// The lengths the quest's start asks of the generator (5 to 10 tiles, 2 dead ends), over a run of seeds.
			GameObject holder = new GameObject("PreDungeonGenerator");
			PreDungeonGenerator generator = holder.AddComponent<PreDungeonGenerator>();
			generator.m_Generator = holder.AddComponent<DungeonLevelGenerator_2>();
			string tileSet = QuestManager.m_Instance.GetMainQuest().GetActiveTileSetTag();
			int[] lengths = Enumerable.Range(0, 40).Select(seed =>
			{
				PRNG.SetSeed(seed);
				generator.GenerateDungeon(5, 10, 2, tileSet);
				return PreDungeonGenerator.m_DungeonLength;
			}).ToArray();
			Assert.Equal(5, lengths.Min());
			Assert.Equal(10, lengths.Max());
		});
	}

	[Fact]
	public void AStepWhoseClearanceRateIsHalfItsObjectivesIsCompletedWhenHalfAreDone()
	{
		Fresh.Start(() =>
		{
			Journey.EnterDungeon();

			// The quest's first step, given a second objective like its own and a clearance rate of
			// 50 (a percentage, as the database's steps hold 100): one of the two done completes it.
			DatabaseQuest quest = QuestManager.m_Instance.GetMainQuest();
			DatabaseQuestStep step = quest.GetQuestSteps()[quest.GetCurrentStep()];
			DatabaseQuestObjective first = step.GetObjectives()[0];
			DatabaseQuestObjectiveDefeat second = new DatabaseQuestObjectiveDefeat((DatabaseQuestObjectiveDefeat)first);
			second.SetStep(step);
			step.AddObjective(second, false);
			step.SetObjectiveClearanceRate(50);

			first.TutorialCompleteObjective();
			Assert.True(step.GetIsStepCompleted());
		});
	}

	[Fact]
	public void TheTilesNextToTheHeroAreGuardedByTheQuestsEnemiesAtFullHealth()
	{
		Fresh.Start(() =>
		{
			Journey.EnterDungeon();
			Assert.True(World.StepUntil(() => Object.FindObjectsOfType<AIController>().Length > 0, 60));

			TileManager_2 tiles = Object.FindObjectOfType<TileManager_2>();
			var species = QuestManager.m_Instance.GetQuestSubSpecies().Concat(QuestManager.m_Instance.GetGenericSubSpecies())
				.Select(s => s.m_SubSpeciesName).ToList();
			foreach (AIController enemy in Object.FindObjectsOfType<AIController>())
			{
				Combatant fighter = enemy.GetCombatant();
				Assert.Contains(enemy.GetUnitTag(), species);
				// Spawned on a spawn point of a tile other than the start one, hostile, at the health the
				// species' stats and the quest's level give it.
				Assert.NotEqual(0, enemy.GetTileIndex());
				Assert.Equal(tiles.WorldSpaceToTileIndex(enemy.transform.position), enemy.GetTileIndex());
				Assert.Equal(1, fighter.m_Allegiance);
				Assert.True(fighter.m_CurrentHealth > 0);
				Assert.Equal(fighter.m_MaxHealth, fighter.m_CurrentHealth);
			}
		});
	}

	[Fact]
	public void AQuestWhoseDefeatObjectiveNamesASubSpeciesTheDatabaseLacksSpawnsTheOnesItHolds()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			// The objective asks for a sub-species the database does not hold (as an older entry may
			// after a database update), besides its own, and is described by its prefix and suffix.
			var defeat = (DatabaseQuestObjectiveDefeat)DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuestObjective("Objective_Defeat");
			defeat.SetSubSpeciesTags(new System.Collections.Generic.List<string> { "Tainted Badger", "Tainted Wolf" });
			defeat.OnFullTagSelected(string.Empty, null);
			Journey.BeginBoardsFirstQuest();

			Assert.Equal(new[] { "Tainted Badger" }, QuestManager.m_Instance.GetQuestSubSpecies().Select(s => s.m_SubSpeciesName).ToArray());
			// Its description names the one the database lacks by its tag.
			DatabaseQuest quest = QuestManager.m_Instance.GetMainQuest();
			Assert.Contains("Tainted Wolf", quest.GetQuestSteps()[quest.GetCurrentStep()].GetObjectives()[0].GetObjectiveDescription());
		});
	}

	[Fact]
	public void AQuestWhoseDefeatObjectiveNamesOnlySpeciesOneOfThemUnknownSpawnsTheKnownOnes()
	{
		Fresh.Start(() =>
		{
			Journey.ToQuestBoard();
			// The objective names species alone, one of which the database does not hold, and is
			// described by its prefix and suffix.
			var defeat = (DatabaseQuestObjectiveDefeat)DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseQuestObjective("Objective_Defeat");
			defeat.SetSpeciesTags(new System.Collections.Generic.List<string> { "Badger", "Wolf" });
			defeat.SetSubSpeciesTags(new System.Collections.Generic.List<string>());
			defeat.OnFullTagSelected(string.Empty, null);
			Journey.BeginBoardsFirstQuest();

			Assert.Equal(new[] { "Tainted Badger" }, QuestManager.m_Instance.GetQuestSubSpecies().Select(s => s.m_SubSpeciesName).ToArray());
			DatabaseQuest quest = QuestManager.m_Instance.GetMainQuest();
			Assert.Contains("Wolf", quest.GetQuestSteps()[quest.GetCurrentStep()].GetObjectives()[0].GetObjectiveDescription());
		});
	}

	[Fact]
	public void TheHeroStrikesAnEnemyDownAndItDropsItsExperience()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			PlayerCombatant hero = PlayerCombatant.m_Instance;
			AIController[] enemies = Object.FindObjectsOfType<AIController>();
			AIController enemy = enemies.OrderBy(e => (e.transform.position - hero.transform.position).sqrMagnitude).First();
			Combatant foe = enemy.GetCombatant();

			// A click on its ring: the hero walks up to it and swings his weapon until it falls. The
			// first blow the hero takes (the foes may reach him first) pauses the game on its hint
			// until it is closed; then the player points the hero at the foe again.
			Journey.Do("click " + enemy.name + "/util_selectionRing_prefab/Cylinder");
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
				{
					Journey.Do("click FirstDamageOkButton");
					if (!foe.IsDead())
						Journey.Do("click " + enemy.name + "/util_selectionRing_prefab/Cylinder");
				}
				return foe.IsDead();
			}, 1800));
			Vector3 fell = foe.transform.position;

			// The dungeon counts it (with any other foe the same blow felled), and where it fell lies
			// the experience the loot manager gives for its level (and maybe gold), for the hero to
			// pick up.
			Assert.Equal(enemies.Count(e => e.GetCombatant().IsDead()), DungeonStateManager.instance.GetTotalEnemiesDefeated());
			Assert.Contains(Object.FindObjectsOfType<DroppedItem>(), d => d.m_ItemTag.StartsWith("XP_TOKEN") && d.m_ItemCount > 0
				&& (d.transform.position - fell).magnitude <= 1.5f);
		});
	}

	[Fact]
	public void TheQuestsEndShowsItsRewardOnTheWinScreenWhoseCloseButtonLeadsToTheCourtyard()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			DatabaseQuest quest = QuestManager.m_Instance.GetMainQuest();
			string reward = quest.GetQuestRewards()[0].GetItem().ToItem().m_Name;

			// As the way out ends the dungeon (when no treasure room comes first).
			QuestManager.m_Instance.ShowWinScreenForEndOfQuest();
			World.Frames(2);

			Assert.True(Journey.OnScreen("UI Root/WinMenu/Panel"));
			Assert.False(Journey.OnScreen("UI Root/HUD"));
			Assert.Equal("Victory", Label("UI Root/WinMenu/Panel/Title"));
			Assert.Equal(quest.GetQuestName(), Label("UI Root/WinMenu/Panel/QuestTitle"));
			// The quest's reward is given (in the bag, on a tile), with the victory's gold.
			Assert.True(adv_InventoryManager.m_InventManager.HasItem("Potion_Health"));
			Assert.Contains(Object.FindObjectsOfType<QuestRewardItem>(), r => r.m_ItemName.text == reward);
			Assert.True(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold() > 0);
			Assert.Equal(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString("N0") + " G", Label("UI Root/WinMenu/Panel/TotalGold"));

			Journey.Do("click CloseWinScreenButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && !LoadingScreen.IsLoadingScreenActive, 900));
		});
	}

	[Fact]
	public void AWinThatRaisesTheHeroToTheFourthLevelGivesTheSkillsFoundAndIsSaved()
	{
		Fresh.Start(() =>
		{
			Journey.ReadyToFight();
			// The experience of three levels won in the maze: the skills of the levels reached are
			// given at the win, those found (the heal; a new hero has no class, so no animal skill is).
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			while (combat.m_Level < 4)
				combat.AddExp(10);
			QuestManager.m_Instance.ShowWinScreenForEndOfQuest();

			World.Frames(2);

			// The win is saved on the device, at the level reached, with the heal.
			Assert.Equal("Victory", Label("UI Root/WinMenu/Panel/Title"));
			Assert.True(combat.m_AttainedSkills.ContainsKey("heal"));
			Assert.Equal("4", JALVIBEXLocalSaveManager.LocallySavedCharacterToJsonDict()["level"].ToString());
		});
	}
}
