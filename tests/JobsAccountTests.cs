// Jobs: log-in (guest, registered, wrong password), character select, customising, saving,
// localisation and a registered player's medals and totals, driven from the program's start through the screens.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class JobsAccountTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsAccountTests(GameServerFixture server)
	{
		m_Server = server;
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void GuestPlayGoesToCharacterCreationOnAGuestAccount()
	{
		Fresh.Start(() =>
		{
			Journey.PlayAsGuest();

			Assert.True(CorePersistent.Instance.IsGuestAccount);
			Assert.Equal("Guest Account", CorePersistent.Instance.m_WebUsername);
			Assert.False(CurrentUser.instance.isLoggedIn());
		});
	}

	[Fact]
	public void RegisteredAccountLogsInThroughTheServerToCharacterSelection()
	{
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			string username = Journey.Register("secret12");
			Assert.False(string.IsNullOrEmpty(username));

			// A new start, and the account logs in with its name and password.
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			Journey.LogIn(username, "secret12");

			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection"
				|| Application.loadedLevelName == "scCharacterCustomiser"), Application.loadedLevelName);
			Assert.False(CorePersistent.Instance.IsGuestAccount);
			Assert.Equal(username.ToLowerInvariant(), CurrentUser.instance.Username);
		});
	}

	[Fact]
	public void ARegisteredPlayersNextStartHoldsOnlyTheMedalsHeWon()
	{
		string[] data = new string[1];
		int[] kills = new int[1];
		Fresh.Start(() =>
		{
			// A registered hero's first quest won (as the way out ends it) once he has struck down a foe: the
			// win posts the medal of a first win, his progress towards the series of quests won (its first at
			// ten), at once, and his foes defeated.
			EnemyManager.EnemyStartedDeath += (tag, foe) => kills[0]++;
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			Journey.CreatePublicCouncil();
			Journey.BeginFirstQuest();
			Assert.True(World.StepUntil(() =>
			{
				if (Journey.OnScreen("FirstDamageOkButton"))
					Journey.Do("click FirstDamageOkButton");
				AIController foe = UnityEngine.Object.FindObjectsOfType<AIController>().Where(e => !e.GetCombatant().IsDead())
					.OrderBy(e => (e.transform.position - PlayerCombatant.m_Instance.transform.position).sqrMagnitude).First();
				Journey.Do("click " + foe.name + "/util_selectionRing_prefab/Cylinder");
				return kills[0] > 0;
			}, 3000));
			QuestManager.m_Instance.ShowWinScreenForEndOfQuest();
			// A foe hit as the quest is won falls behind the win screen: the progress posted towards the
			// foes' medals counts each foe once, and the session's next quest adds to it.
			string progress = null;
			Application.RegisterLogCallback((text, stack, type) => progress = text.StartsWith("[API] - Sending off a Multimedal") ? text : progress);
			UnityEngine.Object.FindObjectsOfType<AIController>().First(e => !e.GetCombatant().IsDead()).GetCombatant().ApplyHit(0, 0, PlayerCombatant.m_Instance);
			Application.RegisterLogCallback(null);
			Assert.EndsWith("Progress: " + kills[0], progress);
			Journey.Do("click CloseWinScreenButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard", 900));
			// The second quest of the session, won as a Heroic one (the quests' database holds none): his first,
			// far below the 38 of its medal. Its win posts the foes of both quests.
			Journey.HeroInTown();
			Journey.BeginFirstQuest();
			QuestManager.m_Instance.GetMainQuest().SetActiveTier(QuestTier.Tier5);
			QuestManager.m_Instance.ShowWinScreenForEndOfQuest();
			World.Frames(2);
			Assert.True(Journey.WaitFor(() => WWW.InFlight == 0));
			data[0] = EngineLoop.DataFolder;
		});
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(data[0], m_Server.Url);
			System.Collections.Generic.List<string> medals = MedalFramework.instance.m_AttainedMedals;
			Assert.True(Journey.WaitFor(() => medals.Contains("SA_GAME_4")));
			Assert.DoesNotContain("SA_GAME_9", medals);
			Assert.DoesNotContain("SA_GAME_18", medals);
			// "Play": the account's totals read from the server hold the foes of both quests.
			Journey.Do("click PlayButton");
			Assert.True(Journey.WaitFor(() => DungeonStateManager.m_TotalEnemiesDefeated == kills[0]), DungeonStateManager.m_TotalEnemiesDefeated + " of " + kills[0]);
		});
	}

	[Fact]
	public void WrongPasswordIsRefusedOnTheLogInScreen()
	{
		Fresh.Start(() =>
		{
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			string username = Journey.Register("secret12");

			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			Journey.LogIn(username, "not-my-password");

			Assert.Equal("Username or password is incorrect.", Label("m_ErrorLabel"));
			Assert.Equal("scMainMenu", Application.loadedLevelName);
			Assert.False(CurrentUser.instance.isLoggedIn());
			Assert.True(Journey.OnScreen("LogInButton"));
		});
	}

	[Fact]
	public void GameSetsItsTouchLanguageAndAStartKeepsTheSavedOne()
	{
		Fresh.Start(() =>
		{
			Journey.ToMainMenu();
			// The texts were loaded at the start for the inspector's language (en_US), before the game
			// set its own; they translate through the tags.
			Assert.Equal("Main Menu", I18nManager.GetTranslatedString("MainMenu"));
			Assert.Equal("en_US-Touch", I18nManager.StaticLanguage.m_Locale);

			// The next start (same data folder) reads the saved language instead of its inspector default.
			foreach (GameObject go in EngineLoop.AllGameObjects().Where(g => g.transform.parent == null).ToList())
				UnityEngine.Object.DestroyImmediate(go);
			Program.Start(Program.FirstScene);
			Assert.Equal("en_US-Touch", I18nMonoBehaviour.m_Instance.m_Language.m_Locale);
			// Its texts, loaded again for that language (as a dialogue line is translated), come from
			// that language's own files.
			I18nManager.LoadKeysAndTagsForLanguage(I18nManager.StaticLanguage);
			Assert.Equal("Main Menu", I18nManager.GetTranslatedString("MainMenu"));
		});
	}

	// A slow network before the server: each request is passed on, but the first list of heroes
	// (api/characters.json) since `held` was reset only once `release` is set.
	static HttpListener SlowHeroes(string server, ManualResetEventSlim held, ManualResetEventSlim release)
	{
		var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
		free.Start();
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/");
		free.Stop();
		listener.Start();
		var client = new HttpClient();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext c = await listener.GetContextAsync();
				_ = Task.Run(async () =>
				{
					if (c.Request.RawUrl.Contains("characters.json") && !held.IsSet)
					{
						held.Set();
						release.Wait();
					}
					var body = new MemoryStream();
					c.Request.InputStream.CopyTo(body);
					var request = new HttpRequestMessage(new HttpMethod(c.Request.HttpMethod), server + c.Request.RawUrl.TrimStart('/')) { Content = new ByteArrayContent(body.ToArray()) };
					foreach (string key in c.Request.Headers.AllKeys.Where(k => k != "Host" && k != "Content-Length"))
						if (!request.Headers.TryAddWithoutValidation(key, c.Request.Headers[key]))
							request.Content.Headers.TryAddWithoutValidation(key, c.Request.Headers[key]);
					HttpResponseMessage answer = await client.SendAsync(request);
					c.Response.StatusCode = (int)answer.StatusCode;
					c.Response.ContentType = answer.Content.Headers.ContentType?.ToString();
					foreach (var header in answer.Headers.Where(h => h.Key.StartsWith("X-")))
						c.Response.Headers[header.Key] = string.Join(", ", header.Value);
					byte[] bytes = await answer.Content.ReadAsByteArrayAsync();
					c.Response.OutputStream.Write(bytes, 0, bytes.Length);
					c.Response.Close();
				});
			}
		});
		return listener;
	}

	// The ids of the heroes character selection lists.
	static int[] Heroes()
	{
		return UnityEngine.Object.FindObjectsOfType<CharacterSlot>().Where(s => s.m_HasCharacterGroup.activeSelf).Select(s => s.CharId).ToArray();
	}

	[Fact]
	public void ALogInAsAnotherAccountDuringASlowHeroesAnswerShowsOnlyItsOwnHero()
	{
		// Two accounts with a hero each; the second stays logged in on its device.
		string[] account = new string[2];
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			account[0] = CorePersistent.Instance.m_WebUsername;
		});
		Fresh.Start(() =>
		{
			Journey.RegisteredHeroInCourtyard(m_Server.Url);
			account[1] = EngineLoop.DataFolder;
		});
		var held = new ManualResetEventSlim();
		var release = new ManualResetEventSlim();
		using HttpListener slow = SlowHeroes(m_Server.Url, held, release);
		string url = slow.Prefixes.First();
		// Its next start logs it in, its heroes held: the screen that opens before the answer gets it, once.
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(account[1], url);
			Assert.True(Journey.WaitFor(() => held.IsSet));
			Journey.Do("click PlayButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection"));
			World.Frames(30);
			Assert.Empty(Heroes());
			release.Set();
			Assert.True(Journey.WaitFor(() => Heroes().Length > 0 && WWW.InFlight == 0));
			World.Frames(30);
			Assert.Single(Heroes());
		});
		held.Reset();
		release.Reset();
		// Again, but left at once: logged out, the other account logs in and its screen shows its
		// hero; the held answer coming then changes nothing, and Play takes its hero.
		Fresh.Start(() =>
		{
			Journey.NextStartOnServer(account[1], url);
			Assert.True(Journey.WaitFor(() => held.IsSet));
			Journey.Do("click PlayButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection"));
			Journey.Do("click MainMenuButton");
			// The menu logs the saved account in again first.
			Assert.True(Journey.WaitFor(() => Journey.OnScreen("LogOutButton") && !Journey.OnScreen("VersionCheckPopup") && !Journey.OnScreen("m_LoadingPopup")));
			Journey.Do("click LogOutButton");
			Journey.OpenLogIn();
			Journey.LogIn(account[0], "secret12");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Heroes().Length > 0));
			World.Frames(30);
			int[] own = Heroes();
			Assert.Single(own);
			release.Set();
			Assert.True(Journey.WaitFor(() => WWW.InFlight == 0));
			World.Frames(30);
			Assert.Equal(own, Heroes());
			Assert.Single(UnityEngine.Object.FindObjectsOfType<CharacterSlot>(), s => s.m_LockedSlotGroup.activeSelf);
			Journey.Do("click PlayButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard", 900), Application.loadedLevelName);
			Assert.Equal(own[0], PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_CharacterId);
		});
	}
}
