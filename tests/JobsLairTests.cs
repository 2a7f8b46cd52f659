// Job tests: the pet's lair and its runner with the pet the tutorial gives (a blue penguin), and the
// pet's name chosen in the tutorial, from the start as a guest.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsLairTests
{
	// A guest's new hero in the town with the tutorial's blue penguin and, as a quest pays it, some
	// gold. The tutorial is not walked here: its pet and its end are stored as it stores them.
	static void NewHeroInTown(int gold)
	{
		Journey.CreateCharacter();
		Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
		PlayerData data = PersistentPlayerData.m_PlayerData;
		data.m_CurrentPet.m_PetIndex = (int)EPetSpecies.PENGUIN_BLUEPENGUIN;
		data.m_LoadedFromServer = true;
		data.m_PlayerCombat.AddGold(gold);
		Journey.Do("scene scGreenCloak_Courtyard");
		Journey.HeroInTown();
	}

	static LairPetManager ToLair()
	{
		Journey.Do("click CourtyardNavManager/LairButton");
		LairPetManager pet = null;
		Assert.True(World.StepUntil(() => (pet = Object.FindObjectsOfType<LairPetManager>().FirstOrDefault(p => p.m_Manager != null)) != null, 300),
			"no pet in the lair: " + Application.loadedLevelName);
		World.Frames(2);
		return pet;
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void AChairBoughtAtTheMerchantIsPlacedInTheLairAndStaysThere()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown(100);
			Journey.Do("click MerchantButton");
			World.Frames(30);
			Journey.Do("click Merchant/Tabs/LairButton");
			World.Frames(5);
			Journey.Do("click MerchantItem(Clone)");
			Journey.Do("click PopupAcceptButton");
			Assert.Single(PersistentPlayerData.m_PlayerData.m_FullInventory.GetAllFurniture());
			Journey.Do("click CourtyardNavManager/BackButton");
			World.Frames(30);

			// The first visit: the pet, the gold and tokens each on its label, and the pet's hint, closed.
			Assert.Equal(EPetSpecies.PENGUIN_BLUEPENGUIN, ToLair().m_eSpecies);
			PlayerBaseCombatData combat = PersistentPlayerData.m_PlayerData.m_PlayerCombat;
			Assert.Equal(combat.GetGold().ToString(), Label("UI Root/GoldLabel"));
			Assert.Equal(combat.GetGreenheartTokens().ToString(), Label("UI Root/TokensLabel"));
			Journey.Do("click CloseLairHelpButton");
			Assert.False(Journey.OnScreen("PetLairHelp"));

			// Furniture mode: the list shows the chair; the left button held on the floor, a press on
			// the chair's button brings it under the pointer, dragged and let go on a free square.
			Journey.Do("click FurnitureButton");
			Assert.True(Journey.OnScreen("FurnitureGold"));
			World.Frames(60);
			Assert.Equal("Chair", Label("FurnitureButton(Clone)/Name"));
			// Let go beyond the rows it may stand on: the hint says where to drop it, and stays long enough to be read.
			Journey.Do("press 0 0 1");
			Journey.Do("click FurnitureButton(Clone)");
			Journey.Do("move 1 0 2");
			Journey.Do("move 2 0 6");
			Journey.Do("release");
			World.Frames(45);
			UILabel hint = GameObject.Find("MessageManager").GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.text.EndsWith("Drag to a green tile to place."));
			Assert.NotNull(hint);
			// It fades out before it goes.
			Assert.True(World.StepUntil(() => hint.alpha < 1 || !hint.gameObject.activeInHierarchy, 120) && hint.gameObject.activeInHierarchy, "the hint went without fading");
			World.Frames(120);
			Assert.Equal(0, MessageManager.Instance().NumMessagesShowing());
			Journey.Do("press 0 0 1");
			Journey.Do("click FurnitureButton(Clone)");
			Journey.Do("move 1 0 2");
			Journey.Do("move 2 0 2.5");
			Journey.Do("release");
			World.Frames(2);
			Assert.Equal(new Vector2(2, 2.5f), Object.FindObjectOfType<LairCustomiser>().m_Furniture.Single().m_GridPosition);

			// Left and visited again: the chair where it was put, the pet with it, no pet's hint, and
			// the gold's hint once the room holds gold (as the chair's gold marks it).
			Journey.Do("click UI Root/ExitButton");
			Journey.HeroInTown();
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_LairHasGold = true;
			ToLair();
			SingleFurniture chair = Object.FindObjectOfType<LairCustomiser>().m_Furniture.Single();
			Assert.Equal("Furniture_Chair", chair.m_FurnitureId);
			Assert.Equal(new Vector3(2, 0, 2.5f), chair.transform.position);
			Assert.False(Journey.OnScreen("PetLairHelp"));
			Journey.Do("click CloseGoldHelpButton");
			Assert.False(Journey.OnScreen("GoldLairHelp"));
		});
	}

	[Fact]
	public void TheRunnerRunsWithTheBluePenguinPausesAndTakesABigCoin()
	{
		Fresh.Start(() =>
		{
			NewHeroInTown(0);
			ToLair();
			// The track is laid at random: its generator seeded, so that the run repeats.
			Random.InitState(3);
			Journey.Do("click TrainButton");
			PlayerController run = null;
			Assert.True(World.StepUntil(() => (run = PlayerController.instance) != null && run.GameStarted, 600), "the run never started: " + Application.loadedLevelName);
			Assert.True(Journey.OnScreen("Runner/Animal/PENGUIN_BLUEPENGUIN"), "the pet does not run");

			// A big coin on the track, the runner steered into its lane: twenty coins and its label.
			CoinPowerup bigCoin = null;
			Assert.True(World.StepUntil(() => (bigCoin = Object.FindObjectOfType<CoinPowerup>()) != null, 900), "no big coin on the track");
			if (bigCoin.transform.position.x != 0)
				Journey.Do(bigCoin.transform.position.x < 0 ? "key LeftArrow" : "key RightArrow");
			Assert.True(World.StepUntil(() => Journey.OnScreen("PowerupLabel(Clone)") && Label("PowerupLabel(Clone)") == "Big Coin!", 300), "no big coin was taken");
			Assert.True(run.coinsCollected >= 20);

			// Paused: the runner stands and the pause dialogue shows; resumed, it runs on after the countdown.
			Journey.Do("click PauseButton");
			float z = run.transform.position.z;
			World.Frames(30);
			Assert.True(Journey.OnScreen("PauseDialogue/ResumeButton"), "no pause dialogue");
			Assert.Equal(z, run.transform.position.z);
			Journey.Do("click PauseDialogue/ResumeButton");
			Assert.False(Journey.OnScreen("PauseDialogue"));
			Assert.True(World.StepUntil(() => !run.GamePaused, 150), "the run never resumed");
			World.Frames(10);
			Assert.True(run.transform.position.z > z, "the runner stands still");
		});
	}

	[Fact]
	public void TheTutorialsPetIsNamedWithTheWheelsButtons()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			System.Func<bool> speaking = () => Journey.OnScreen("UI Root/DialogueBox/Text");
			Assert.True(World.StepUntil(speaking, 600), "the tutorial's intro was never spoken");
			Journey.Do("click ContinueButton");
			Journey.Do("click MoveToTalkMarker");
			Assert.True(World.StepUntil(speaking, 600), "the hero never reached Olvan Lenori");
			Journey.Do("click ContinueButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("PetNameButton"), 300), "the animal creator never opened");
			Journey.Do("click PetNameButton");
			World.Frames(30);
			PetNameSelector wheel = Object.FindObjectOfType<PetNameSelector>();
			string first = wheel.m_PetName;

			// One name down the wheel, then one more and back up: the name two down the list, taken.
			Journey.Do("click NameDownButton");
			World.Frames(30);
			string second = wheel.m_PetName;
			Assert.NotEqual(first, second);
			Journey.Do("click NameDownButton");
			World.Frames(30);
			Journey.Do("click NameUpButton");
			World.Frames(30);
			Assert.Equal(second, wheel.m_PetName);
			Journey.Do("click AcceptPetNameButton");
			Assert.Equal(second, Label("UI Root/AnimalCreator/m_AnimalNameLabel"));
		});
	}
}
