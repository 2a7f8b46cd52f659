// Jobs: the start's commands reach the game as a player's input: a log-in retried after a wrong
// password, a name not on screen reported, the n-th of several objects of one name, a slider
// pressed and dragged, a click at a point of the dungeon's ground, the runner's jump and slide
// ended by their clips' events, the screens the scene's filler stands in for closed until shown, and a
// widget that is not drawn (the dye shop's lock over a dye owned) left out of dump.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsStartCommandsTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsStartCommandsTests(GameServerFixture server)
	{
		m_Server = server;
	}

	[Fact]
	public void RetriedLogInIsAcceptedAndTheSecondSlotOfCharacterSelectionIsReached()
	{
		string[] account = new string[1];
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			account[0] = CorePersistent.Instance.m_WebUsername;
		});
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			// The server refuses the wrong password; the name and the right password typed again
			// replace the fields' text, and a mistyped name is reported without ending the run.
			var screen = new StringWriter();
			Program.Run(new StringReader("type m_UserNameInput " + account[0] + "\ntype m_PasswordInput wrong123\nclick LogInButton\nwait 60\n"), screen, 0);
			// The refusal is in before the player types again.
			Assert.True(Journey.WaitFor(() => WWW.InFlight == 0));
			Program.Run(new StringReader("click LogInButon\ntype m_UserNameInput " + account[0] + "\ntype m_PasswordInput secret12\nclick LogInButton\n"), screen, 0);
			Assert.Contains("not found: LogInButon\n", screen.ToString());
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Journey.OnScreen("HasChar/DeleteButton")), Application.loadedLevelName);

			// The second of the slots (all "CharacterSlot(Clone)") is the free one: it offers a new hero.
			Assert.True(Journey.WaitFor(() => Commands.Named("CharacterSlot(Clone)#2") != null));
			Journey.Do("click CharacterSlot(Clone)#2");
			Assert.True(Journey.OnScreen("NewChar/CreateButton"));
			Assert.False(Journey.OnScreen("HasChar/DeleteButton"));
		});
	}

	[Fact]
	public void TheSpiritAnimalsSizeIsSetByPressingAndDraggingTheSlider()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			System.Func<bool> speaking = () => Journey.OnScreen("UI Root/DialogueBox/Text");
			Assert.True(World.StepUntil(speaking, 600));
			Journey.Do("click ContinueButton");
			Journey.Do("click MoveToTalkMarker");
			Assert.True(World.StepUntil(speaking, 600));
			Journey.Do("click ContinueButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("PetNameButton"), 300));

			// The slider (its collider a unit long) pressed at 0.8 of its length, dragged to 0.1, let go.
			Journey.Do("press SizeSlider 0.3 0 0");
			Assert.Equal(0.8f, GameObject.Find("SizeSlider").GetComponent<UISlider>().sliderValue, 3);
			Journey.Do("move SizeSlider -0.4 0 0");
			Journey.Do("release");
			Journey.Do("click PetNameButton");
			World.Frames(30);
			Journey.Do("click AcceptPetNameButton");
			Journey.Do("click ConfirmAnimalButton");
			Assert.Equal(0.1f, PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PetScalar, 3);
		});
	}

	[Fact]
	public void AClickAtAPointOfTheGroundSendsTheHeroThere()
	{
		Fresh.Start(() =>
		{
			Journey.EnterDungeon();
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 600));
			TileManager_2 tiles = Object.FindObjectOfType<TileManager_2>();
			Transform hero = GameObject.FindWithTag("Player").transform;
			Vector3 start = tiles.m_PlayerTile.Position;

			// A point of the start tile's ground, 6 units along and 4 across from its centre (in the tile's own
			// directions), not the centre the tile's name alone gives.
			Transform ground = Object.FindObjectsOfType<BoxCollider>().First(c => c.name == "Ground" && Vector3.Distance(c.transform.position, start) < 1f).transform;
			Vector3 point = ground.TransformPoint(new Vector3(6, 0, 4));
			Journey.Do("click " + ground.parent.name + "/Ground 6 0 4");
			Assert.True(World.StepUntil(() => Vector3.Distance(hero.position, point) < 0.5f, 300), hero.position + " for " + point);
		});
	}

	[Fact]
	public void TheRunnerJumpsTwiceAndItsSlideEnds()
	{
		Fresh.Start(() =>
		{
			Journey.ToLair();
			Journey.Do("click TrainButton");
			Assert.True(World.StepUntil(() => PlayerController.instance != null && PlayerController.instance.GameStarted, 600), "the run never started");
			PlayerController run = PlayerController.instance;

			// The jump clip's event ends the jump (after the clip's length), so the runner can jump again.
			Journey.Do("key UpArrow");
			Assert.True(run.isJumping);
			Assert.True(World.StepUntil(() => !run.isJumping, 60), "the jump never ended");
			Journey.Do("key UpArrow");
			Assert.True(run.isJumping, "no second jump");
			Assert.True(World.StepUntil(() => !run.isJumping, 60));

			// The slide's events lower the runner's collider and then end the slide.
			Journey.Do("key DownArrow");
			Assert.True(run.isSliding);
			Assert.True(World.StepUntil(() => run.player.GetComponent<CapsuleCollider>().height < 0.5f, 5), "the collider never lowered");
			Assert.True(World.StepUntil(() => !run.isSliding, 90), "the slide never ended");
		});
	}

	[Fact]
	public void AFilledScreenStartsClosedAndHoldsItsPartsParts()
	{
		Fresh.Start(() =>
		{
			// The main menu's book advert is the code's to show: not on screen at the start.
			Journey.ToMainMenu(m_Server.Url);
			Assert.False(Journey.OnScreen("m_Book1PopupAd"));

			// The registration screen's newsletter window is closed until the code opens it, and its
			// medal panel has the part it slides (MedalGUI.Start reads it).
			Journey.OpenLogIn();
			Journey.Do("click RegisterButton");
			Journey.PassAgeGate();
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("ChooseFirstWordButton")));
			NewsletterSubscribe newsletter = Object.FindObjectOfType<MMRegistrationScreen>().m_NewsletterWindow;
			Assert.False(newsletter.gameObject.activeInHierarchy);
			Assert.NotNull(newsletter.m_MedalGUI.m_MovementTransform);
		});
	}

	[Fact]
	public void DumpLeavesOutTheDyeShopsLocksThatAreNotDrawn()
	{
		Fresh.Start(() =>
		{
			// A guest's hero in the town with a blue dye in the bag (as a quest's reward gives it): the
			// dye shop turns the lock off (its sprite's component) over blue only, and dump shows so.
			Journey.CreateCharacter();
			Assert.True(World.StepUntil(() => !LoadingScreen.IsLoadingScreenActive, 300), "the tutorial never finished loading");
			Journey.Do("scene scGreenCloak_Courtyard");
			Journey.HeroInTown();
			PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddDyeToInventory(DyeColours.BLUE, 1);
			Journey.Do("click MerchantButton");
			Assert.True(World.StepUntil(() => Journey.OnScreen("ShadyMerchant/Merchant"), 120), "the merchant never opened");
			Journey.Do("click DyeShopButton");

			string screen = Commands.Dump();
			Assert.Matches(@"\n( +)DyeRED\n\1  Locked\n", screen);
			Assert.DoesNotMatch(@"\n( +)DyeBLUE\n\1  Locked\n", screen);
		});
	}
}
