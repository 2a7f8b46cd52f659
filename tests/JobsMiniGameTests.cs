// Job tests: the pet's mini-games, from the start as a guest: the runner that the lair's training
// loads, and the ball the player throws to the pet in the lair.
using UnityEngine;
using Xunit;

public class JobsMiniGameTests
{
	// From the lair: training loads the runner, the hero's paper doll is built and the 3-2-1
	// countdown starts the run.
	static PlayerController StartRun()
	{
		Journey.ToLair();
		Journey.Do("click TrainButton");
		Assert.True(World.StepUntil(() => Application.loadedLevelName == "SARunnerGame" && Journey.OnScreen("Three"), 300), "no countdown: " + Application.loadedLevelName);
		PlayerController run = PlayerController.instance;
		Assert.False(run.GameStarted);
		Assert.True(World.StepUntil(() => run.GameStarted, 120), "the run never started");
		return run;
	}

	static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheRunnerRunsSteersCollectsCoinsAndEndsAfterTwoHits()
	{
		Fresh.Start(() =>
		{
			PlayerController run = StartRun();
			float z = run.transform.position.z;
			World.Frames(30);
			Assert.True(run.transform.position.z > z, "the runner stands still");

			// The arrow key moves the runner one lane to the left.
			Journey.Do("key LeftArrow");
			World.Frames(30);
			Assert.Equal(-Object.FindObjectOfType<TrackGenerator>().distBetweenRoads, run.transform.position.x, 3);

			// The coins on the track are picked up as the runner passes them, and the screen counts them.
			Assert.True(World.StepUntil(() => run.coinsCollected > 0, 900), "no coin was collected");
			World.Frames(1);
			Assert.Equal(run.coinsCollected.ToString(), Label("RunnerHUD/coins"));

			// A first obstacle hit leaves the runner in dormant mode; a second ends the run with the results.
			Assert.True(World.StepUntil(() => run.isInDormantMode, 1500), "no obstacle was hit");
			Assert.False(run.isDead);
			Assert.True(World.StepUntil(() => run.isDead, 1500), "the run never ended");
			Assert.Equal("Game Over", Label("GameOver/Caption"));
			Assert.Equal(run.coinsCollected.ToString("N0"), Label("GameOver/Coins"));
			Assert.Equal(Mathf.CeilToInt(run.timer).ToString("N0"), Label("GameOver/Time"));

			// Exit: back in the lair, the coins are the hero's gold.
			int gold = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold(), coins = run.coinsCollected;
			Journey.Do("click ExitButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scPetLair" && Object.FindObjectOfType<PetMiniGameManager>() != null, 300), "the lair never came back");
			Assert.Equal(gold + coins, PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
		});
	}

	[Fact]
	public void ReplayPaysTheCoinsAndRunsAgain()
	{
		Fresh.Start(() =>
		{
			PlayerController run = StartRun();
			Assert.True(World.StepUntil(() => run.isDead, 3000), "the run never ended");
			int gold = PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold(), coins = run.coinsCollected;
			Assert.True(coins > 0);

			Journey.Do("click ReplayButton");
			Assert.True(World.StepUntil(() => (object)PlayerController.instance != run && PlayerController.instance.GameStarted, 600), "no new run");
			Assert.Equal("SARunnerGame", Application.loadedLevelName);
			Assert.Equal(gold + coins, PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
		});
	}

	[Fact]
	public void ABallThrownWithTheMouseIsFetchedByThePet()
	{
		Fresh.Start(() =>
		{
			Journey.ToLair();
			PetMiniGameManager lair = Object.FindObjectOfType<PetMiniGameManager>();
			LairPetManager pet = lair.GetCurrentPet();
			BallTossBehaviour ball = lair.m_BallRef;
			// The pet settles into the room before it takes orders.
			Assert.True(World.StepUntil(() => pet.CanIssueOrders() && lair.m_State == PetMiniGameManager.State.NEUTRAL, 300), "the pet never settled");
			float bond = lair.m_CurrentBond;

			Journey.Do("click PlayBallButton");
			Assert.Equal(PetMiniGameManager.State.PLAY_MODE, lair.m_State);
			Assert.False(Journey.OnScreen("InGameToy"));
			World.Frames(10);

			// The player's mouse: pressed, dragged up the screen, let go.
			foreach (Vector2 at in new[] { new Vector2(400, 200), new Vector2(400, 260), new Vector2(400, 320) })
			{
				Input.SimulateMouse(0, at);
				World.Frames(1);
			}
			World.Frames(1);
			Assert.True(ball.m_IsFlying, "the ball was not thrown");
			Assert.True(lair.m_CurrentBond > bond, "the throw gave no bond");

			// The ball lands; the pet runs to it, plays with it, and the toy lies in the room again.
			Assert.True(World.StepUntil(() => !ball.m_IsFlying, 300), "the ball never landed");
			Vector3 landed = ball.transform.position;
			Assert.True(World.StepUntil(() => pet.m_PetState == LairPetManager.State.WALKING, 60), "the pet never went for the ball");
			Assert.True(World.StepUntil(() => pet.m_PetState == LairPetManager.State.STANDING && Journey.OnScreen("InGameToy"), 300), "the pet never brought the toy back");
			Assert.True(Vector3.Distance(landed, pet.transform.position) < 0.5f, "the pet is not at the ball");
		});
	}
}
