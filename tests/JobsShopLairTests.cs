// Job tests: the shop, the pet's lair and its runner mini-game, from the start as a guest.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsShopLairTests
{
	// A guest's new hero with a tiger as its pet, in the town. The tutorial's pet choice is not
	// walked here: its species is stored as the tutorial's animal creator stores it.
	static void NewHeroInTown()
	{
		Journey.CreateCharacter();
		Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
		PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex = (int)EPetSpecies.TIGER;
		Journey.Do("scene scGreenCloak_Courtyard");
		Assert.True(World.StepUntil(() => Journey.OnScreen("LairButton"), 300), "the town never came: " + Application.loadedLevelName);
	}

	[Fact]
	public void LairMakesTheHerosPetAndTrainingLoadsTheRunner()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown();
			Journey.Do("click LairButton");
			Assert.True(World.StepUntil(() => Object.FindObjectsOfType<LairPetManager>()
				.Any(p => p.m_eSpecies == EPetSpecies.TIGER && p.m_Manager != null && p.gameObject.activeInHierarchy), 300), "no pet in the lair: " + Application.loadedLevelName);
			Assert.Equal(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold().ToString(), Object.FindObjectOfType<PetMiniGameManager>().m_GoldLabel.text);

			// Training saves the room and loads the runner, whose controller waits for the hero's paper doll.
			Journey.Do("click TrainButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "SARunnerGame" && PlayerController.instance != null, 300), "the runner never loaded");
		});
	}
}
