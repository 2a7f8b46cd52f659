// Jobs: the start's commands reach the game as a player's input: a log-in retried after a wrong
// password, a name not on screen reported, the n-th of several objects of one name, and a slider
// pressed and dragged.
using System.IO;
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
			Program.Run(new StringReader("type m_UserNameInput " + account[0] + "\ntype m_PasswordInput wrong123\nclick LogInButton\nwait 60\n"
				+ "click LogInButon\ntype m_UserNameInput " + account[0] + "\ntype m_PasswordInput secret12\nclick LogInButton\n"), screen, 0);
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
}
