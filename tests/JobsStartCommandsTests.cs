// Jobs: the start's commands reach the game as a player's input: a log-in retried after a wrong
// password, a name not on screen reported, and the n-th of several objects of one name.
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
}
