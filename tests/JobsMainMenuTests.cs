// Jobs: the main menu's screens (the age gate, the username wheels, the newsletter, the forgotten
// password, a book's code, the version check, the guest's upgrade) and character selection's delete,
// driven from the program's start through the screens.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test runs one or more Fresh.Start blocks against the shared GameServerFixture, reaching
/// screens through Journey's commands and waits, and checking labels, PlayerPrefs and live
/// components.
/// </summary>
public class JobsMainMenuTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsMainMenuTests(GameServerFixture server)
	{
		m_Server = server;
	}

	/// <summary>
	/// Finds the object by name or hierarchy path and returns its UILabel's text; GameObject.Find
	/// gives null when nothing matches, so a missing label fails the test with an exception rather
	/// than an assertion.
	/// </summary>
	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void UnderThirteenIsRefusedForTheSessionAndTheWheelsChooseTheUsername()
	{
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			// Born ten years ago: the age gate's error screen, and again at the next "register".
			Journey.Do("click RegisterButton");
			Journey.PassAgeGate(10);
			Assert.True(Journey.OnScreen("Screen2/ReturnButton"));
			Assert.False(Journey.OnScreen("ChooseFirstWordButton"));
			Journey.Do("click ReturnButton");
			// Registering again straight after returning must land on the same error screen, so
			// the refusal holds for the rest of this start.
			Journey.Do("click RegisterButton");
			Assert.True(Journey.OnScreen("Screen2/ReturnButton"));
		});
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			Journey.Do("click RegisterButton");
			Journey.PassAgeGate(20);
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("ChooseFirstWordButton")));
			// Passing at twenty both reaches the word wheels and stores PassedAgeCheck as 1.
			Assert.Equal(1, PlayerPrefs.GetInt("PassedAgeCheck"));

			// The first word's wheel turned a word down: the word after the one it showed is taken.
			Journey.Do("click ChooseFirstWordButton");
			// Sixty frames let the wheel settle, so centeredObject is the word shown before any
			// turn.
			World.Frames(60);
			MMRegistrationScreen registration = Object.FindObjectOfType<MMRegistrationScreen>();
			Transform shown = registration.m_WordCentre.centeredObject.transform;
			// Finds the shown word's index among its siblings and takes the child after it; if the
			// shown word is child 3, next is child 4, and that word's text is expected in the
			// first word's selected label.
			Transform next = shown.parent.GetChild(Enumerable.Range(0, shown.parent.childCount).First(i => shown.parent.GetChild(i) == shown) + 1);
			Journey.Do("click WordDownButton");
			World.Frames(30);
			Journey.Do("click AcceptWordButton");
			Assert.Equal(next.GetComponent<UILabel>().text, Label("m_Word1SelectedLabel"));
		});
	}

	[Fact]
	public void NewsletterIsAskedAtTheThirdLogInAndSentAndTheBookAdvertStaysHidden()
	{
		// A one-element array carries the first start's data folder into the later starts, so they
		// reopen the same saved player.
		string[] data = new string[1];
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			Journey.Register("secret12");
			data[0] = EngineLoop.DataFolder;
		});
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(data[0], m_Server.Url);
			// Waiting for the newsletter key shows the menu has reached its newsletter check on
			// this second start, where the window must still be absent.
			Assert.True(Journey.WaitFor(() => PlayerPrefs.HasKey(MainMenuManager.NEWSLETTER_PP_KEY)));
			Assert.False(Journey.OnScreen("NewsletterWindow"));
			// The advert's second start is past the second book's date: not shown, and never again.
			Assert.False(Journey.OnScreen("Book1PopupAd"));
			// The advert's key holds 2 after this second start.
			Assert.Equal(2, PlayerPrefs.GetInt(MainMenuManager.BOOK1_AD_PP_KEY));
		});
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(data[0], m_Server.Url);
			// On the third start the newsletter window opens and is filled with both addresses
			// before Done.
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("NewsletterWindow/DoneButton")));
			Journey.Do("type YourEmailInput kid@example.com");
			Journey.Do("type ParentsEmailInput parent@example.com");
			Journey.Do("click DoneButton");
			Assert.True(Journey.WaitFor(() => !Journey.OnScreen("NewsletterWindow")));
			// Once the window closes, the MedalGUI's state must have left INACTIVE.
			Assert.NotEqual(MedalGUI.State.INACTIVE, Object.FindObjectOfType<MedalGUI>().m_State);
		});
	}

	[Fact]
	public void ForgottenPasswordIsAskedForAndBookCodesAreRefused()
	{
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			string username = Journey.Register("secret12");
			Journey.Do("scene scMainMenu");
			// Reloading the main menu and waiting until no version popup covers it lets the
			// add-book button be clicked.
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("AddBookOrCodeButton") && !Journey.OnScreen("VersionCheckPopup")));

			// Two codes, each refused by the server; no book is unlocked.
			Journey.Do("click AddBookOrCodeButton");
			foreach (string code in new[] { "ABCD-1234", "ZZZZ-9999" })
			{
				Journey.Do("type CodeInput " + code);
				Journey.Do("click EnterCodeButton");
				Assert.True(Journey.WaitFor(() => Journey.OnScreen("CodeEntry/CodeErrorLabel")));
				Assert.Equal("The code is invalid.", Label("CodeErrorLabel"));
			}
			// m_UnlockedBooks is private, so reflection reads it from CorePersistent.Instance;
			// zero means neither refused code unlocked a book.
			Assert.Equal(0, (int)typeof(CorePersistent).GetField("m_UnlockedBooks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CorePersistent.Instance));
			Journey.Do("click CodeCloseButton");

			// Logged out, "forgot": an unknown name is refused, the account's own is sent.
			Journey.Do("click LogOutButton");
			Journey.OpenLogIn();
			Journey.Do("click ForgotButton");
			Journey.Do("type UsernameInput NoSuchUser1");
			Journey.Do("type EmailInput nobody@example.com");
			Journey.Do("click SubmitButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("ForgotPasswordScreen/ErrorLabel")));
			Assert.StartsWith("No account exists", Label("ForgotPasswordScreen/ErrorLabel"));
			// The same form then takes the registered username, and the success message's Okay
			// button leads back to the initial screen.
			Journey.Do("type UsernameInput " + username);
			Journey.Do("type EmailInput parent@example.com");
			Journey.Do("click SubmitButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("Success/Message")));
			Assert.Equal("Your username and password have been emailed to you.", Label("Success/Message"));
			Journey.Do("click SuccessOkayButton");
			Assert.True(Journey.OnScreen("InitialScreen/PlayButton"));
		});
	}

	[Fact]
	public void AnOutOfDateVersionCoversTheMenu()
	{
		Fresh.Start(() =>
		{
			World.Reset();
			string downloads = Path.Combine(EngineLoop.DataFolder, "downloads");
			Directory.CreateDirectory(Path.Combine(downloads, "bucket_Shared"));
			File.WriteAllText(Path.Combine(downloads, "bucket_Shared", "VersionInfo.txt"), "{\"androidVersion\":\"1.7.0\"}");
			// The API URL is a local address rather than the fixture's server, and Apply sets
			// these options before Program.Start runs the first scene.
			new HostOptions { DataFolder = EngineLoop.DataFolder, ApiUrl = "http://127.0.0.1:9/", DownloadUrl = "file://" + downloads }.Apply();
			Program.Start(Program.FirstScene);
			Assert.True(World.StepUntil(() => Journey.OnScreen("VersionCheckPopup/Message")));
			Assert.StartsWith("Your app is out of date.", Label("VersionCheckPopup/Message"));

			// With the popup up, a click on Play must not reach the next screen, so thirty frames
			// later the guest button is still absent.
			Journey.Do("click PlayButton");
			World.Frames(30);
			Assert.False(Journey.OnScreen("GuestButton"));
		});
	}

	[Fact]
	public void GuestUpgradedFromTheMenuTakesHisHeroToTheNewAccount()
	{
		string[] guest = new string[2];
		Fresh.Start(() =>
		{
			Journey.CompleteTutorial();
			guest[0] = EngineLoop.DataFolder;
			guest[1] = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName;
		});
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(guest[0], m_Server.Url);
			Journey.Do("click UpgradeGuestAccountButton");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("ChooseFirstWordButton")));
			// Each wheel is opened, given sixty frames to settle and accepted as it stands.
			foreach (string wheel in new[] { "ChooseFirstWordButton", "ChooseSecondWordButton" })
			{
				Journey.Do("click " + wheel);
				World.Frames(60);
				Journey.Do("click AcceptWordButton");
			}
			// The wait's condition clicks FirstNextButton on every check until the password input
			// appears, so a click made before the button is ready is retried.
			Assert.True(Journey.WaitFor(() => { Journey.Do("click FirstNextButton"); return Journey.OnScreen("RegPasswordInput"); }));
			Journey.Do("type RegPasswordInput secret12");
			Journey.Do("type RegPasswordConfirmInput secret12");
			Journey.Do("type RegEmailInput parent@example.com");
			Journey.Do("click SecondNextButton");

			// The loaded level's name is the assertion's message, shown if character selection
			// never appears.
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Journey.OnScreen("HasChar/PlayerName"), 30), Application.loadedLevelName);
			Assert.False(CorePersistent.Instance.IsGuestAccount);
			Assert.Equal(guest[1], Label("CharacterSlot(Clone)/HasCharacter/Name"));
			string[] names = null;
			// GetCharacters answers through its callback; names stays null until then, and the
			// server must list only the guest's hero on the upgraded account.
			JALVIBEXServerManager.GetCharacters((ok, answer) => names = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(answer.m_ResponseDict).Select(c => (string)c["name"]).ToArray());
			Assert.True(Journey.WaitFor(() => names != null));
			Assert.Equal(new[] { guest[1] }, names);
		});
	}

	[Fact]
	public void ADeleteAfterACancelledOneDeletesOnceAndTheOtherHeroIsListedOnce()
	{
		// Holds the username, what RegisteredHeroInCourtyard returns, and the second hero's name,
		// for the log-in start.
		string[] account = new string[3];
		Fresh.Start(() =>
		{
			account[1] = Journey.RegisteredHeroInCourtyard(m_Server.Url);
			account[0] = CorePersistent.Instance.m_WebUsername;
			Journey.Do("scene scCharacterSelection");
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("HasChar/DeleteButton")));
			account[2] = Journey.SecondHeroFromSelection();
		});
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			Journey.LogIn(account[0], "secret12");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Journey.OnScreen("HasChar/DeleteButton")));
			World.Frames(60);
			// The slot count is kept so the delete can be shown to leave the number of slots
			// unchanged.
			int slots = Object.FindObjectsOfType<CharacterSlot>().Length;

			// A cancelled delete followed by an accepted one must remove exactly one hero.
			Journey.Do("click DeleteButton");
			Journey.Do("click CancelDeleteButton");
			Journey.Do("click DeleteButton");
			Journey.Do("click AcceptDeleteButton");
			// Lists the names of slots whose character group is active, skipping empty slots.
			System.Func<string[]> heroes = () => Object.FindObjectsOfType<CharacterSlot>().Where(s => s.m_HasCharacterGroup.activeSelf).Select(s => s.m_CharName.text).ToArray();
			Assert.True(Journey.WaitFor(() => !Journey.OnScreen("DeletePopup") && heroes().Length == 1 && Journey.OnScreen("HasChar/DeleteButton")));
			Assert.Equal(new[] { account[2] }, heroes());
			Assert.Equal(slots, Object.FindObjectsOfType<CharacterSlot>().Length);

			// Back to the menu and in again: the list is built once, with no extra slot.
			Journey.Do("click MainMenuButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scMainMenu" && Journey.OnScreen("PlayButton") && !Journey.OnScreen("VersionCheckPopup")));
			Journey.Do("click PlayButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Journey.OnScreen("HasChar/DeleteButton")));
			World.Frames(60);
			// Coming back in must show the same single hero and the same number of slots.
			Assert.Equal(new[] { account[2] }, heroes());
			Assert.Equal(slots, Object.FindObjectsOfType<CharacterSlot>().Length);
		});
	}
}
