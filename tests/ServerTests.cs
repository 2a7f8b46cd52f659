using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The web API jobs of registered accounts, through JALVIBEXServerManager's own requests and parsing against the game
// server stand-in (started for these tests as a process of its own).
public class ServerTests : IClassFixture<GameServerFixture>
{
	const string Password = "correct horse";

	public ServerTests(GameServerFixture a_Server)
	{
		World.Reset();
		// As the first scene holds them: CorePersistent with the start's API address, its PlayerSettingsLoader and the CurrentUser.
		CorePersistent core = new GameObject("PersistentAll").AddComponent<CorePersistent>();
		core.m_WebBuildApiUrl = a_Server.Url;
		new GameObject("PlayerSettingsLoader").AddComponent<PlayerSettingsLoader>().transform.parent = core.transform;
		// The last test's CurrentUser is gone with its scene; reset, it lets the new one take its place.
		if ((object)CurrentUser.instance != null)
			CurrentUser.instance.ResetInstance();
		new GameObject("CurrentUser").AddComponent<CurrentUser>();
		World.Frames(1);
		Assert.Equal(a_Server.Url, JALVIBEXServerManager.urlPrefix);
	}

	// Sends a request with a callback, as the game's screens do, and runs frames until the callback has fired.
	static ServerResponse Send(Func<Action<bool, ServerResponse>, ServerRequest> a_Request)
	{
		ServerResponse response = null;
		a_Request((success, r) => response = r);
		Assert.True(World.StepUntil(() => response != null), "the request got no answer");
		return response;
	}

	static ServerResponse Ok(Func<Action<bool, ServerResponse>, ServerRequest> a_Request)
	{
		ServerResponse response = Send(a_Request);
		Assert.True(response.m_Success, response.m_Error);
		return response;
	}

	// As MMRegistrationScreen: the number the server offers for the two chosen words, then the account.
	static ServerResponse Register(string a_Word1, string a_Word2, string a_Confirmation = Password)
	{
		ServerResponse number = Ok(cb => JALVIBEXServerManager.GetUsernameNumber(a_Word1, a_Word2, cb));
		var screenname = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>(number.m_ResponseDict, "screenname", null, false);
		string word3 = screenname["username_word_3"].ToString();
		return Send(cb => JALVIBEXServerManager.RegisterUser(a_Word1, a_Word2, word3, Password, a_Confirmation, "player@example.org", cb));
	}

	// As MMLogInScreen: a log-in whose answer the CurrentUser takes.
	static ServerResponse LogIn(string a_Username, string a_Password = Password)
	{
		ServerResponse response = Send(cb => JALVIBEXServerManager.LoginRequest(a_Username, a_Password, cb));
		if (response.m_Success)
			CurrentUser.instance.OnLoginSuccessHandler(response.m_ResponseDict);
		return response;
	}

	static string NewAccount(string a_Word1, string a_Word2)
	{
		ServerResponse registered = Register(a_Word1, a_Word2);
		Assert.True(registered.m_Success, registered.m_Error);
		var user = (Dictionary<string, object>)registered.m_ResponseDict["user"];
		string username = user["username"].ToString();
		Assert.True(LogIn(username).m_Success);
		return username;
	}

	static int CreateCharacter(string a_Name)
	{
		ServerResponse created = Ok(cb => JALVIBEXServerManager.CreateCharacter(a_Name, true, "Rex", "WOLF", 1f, 1,
			"{\"quest\":1}", "{}", "{}", "{}", "[]", "[]", "[]", null, cb));
		// TutorialManager hands the answer to the CurrentUser, which reads every field it needs (throwing on a missing one).
		CurrentUser.instance.CreateCharacterSuccessHandler(created.m_ResponseDict);
		return DatabaseBaseObject.GetValueFromDict(created.m_ResponseDict, "id", -1);
	}

	static Dictionary<string, object>[] Characters()
	{
		ServerResponse list = Ok(cb => JALVIBEXServerManager.GetCharacters(cb));
		return JALVIBEXServerManager.GetArrayOfDictFromResponseDict(list.m_ResponseDict);
	}

	// As the game does once logged in: a fresh PlayerData asks for the profile, which the CurrentUser reads
	// (the balances among it).
	static PlayerData LoadPlayerData()
	{
		PersistentPlayerData.Reinitialise();
		Assert.True(World.StepUntil(() => CurrentUser.instance.m_IsLoaded));
		return PersistentPlayerData.m_PlayerData;
	}

	[Fact]
	public void RegistrationAnswersTheNewAccountAndRefusesAMismatchedPassword()
	{
		ServerResponse registered = Register("Brave", "Wolf");

		Assert.True(registered.m_Success, registered.m_Error);
		// The fields MMRegistrationScreen reads to log the new account in.
		Assert.False(string.IsNullOrEmpty(registered.m_ResponseDict["token"].ToString()));
		Assert.True(DatabaseBaseObject.GetValueFromDict(registered.m_ResponseDict, "user_id", -1) > 0);
		var user = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>>(registered.m_ResponseDict, "user", null, false);
		Assert.StartsWith("BraveWolf", user["username"].ToString());
		Assert.Equal(Password, user["password"].ToString());

		ServerResponse refused = Register("Brave", "Wolf", "another");

		Assert.False(refused.m_Success);
		Assert.Equal("password_confirmation: doesn't match Password", refused.m_Error);
	}

	[Fact]
	public void LogInSetsTheCurrentUserAndAWrongPasswordFailsWithTheServersError()
	{
		var user = (Dictionary<string, object>)Register("Swift", "Falcon").m_ResponseDict["user"];
		string username = user["username"].ToString();

		Assert.True(LogIn(username).m_Success);
		Assert.Equal(username.ToLower(), CurrentUser.instance.Username);
		Assert.Equal(user["id"].ToString(), CurrentUser.instance.Id);
		Assert.True(CurrentUser.instance.isLoggedInOnline());

		ServerResponse refused = LogIn(username, "wrong password");

		Assert.False(refused.m_Success);
		Assert.Equal("Invalid credentials.", refused.m_Error);
	}

	[Fact]
	public void CharacterIsCreatedListedAndDeleted()
	{
		NewAccount("Clever", "Otter");

		int id = CreateCharacter("Conor");
		Dictionary<string, object> listed = Characters().Single();

		Assert.Equal(id, DatabaseBaseObject.GetValueFromDict(listed, "id", -1));
		Assert.Equal("Conor", DatabaseBaseObject.GetValueFromDict(listed, "name", string.Empty));
		Assert.Equal("{\"quest\":1}", listed["savegame"]);

		Ok(cb => JALVIBEXServerManager.DeleteCharacter(id, cb));

		Assert.Empty(Characters());
	}

	[Fact]
	public void CharacterSaveIsKeptByTheServer()
	{
		NewAccount("Bold", "Tiger");
		PlayerData player = LoadPlayerData();
		int id = CreateCharacter("Abeke");
		player.m_PlayerCombat.m_CurrentEXP = 5000;

		// The request PlayerData.SaveToFile sends, with the hero's own save string.
		Ok(cb => JALVIBEXServerManager.UpdateOnlyCharacterSave(id, 7, 2.5f, 10f, 180, 12f, 1.5f, 8f, 1f, 3, 100f, 4f,
			player.GetSaveStringForServer(), "{\"hair\":2}", "{}", null, "[1]", "[1,2]", "[]", player.CharacterUniqueEventData.ToCSVString(), cb));

		// As CharacterSelection reads a hero back from the list.
		Dictionary<string, object> listed = Characters().Single();
		Assert.Equal(7, DatabaseBaseObject.GetValueFromDict(listed, "level", -1));
		Assert.Equal("{\"hair\":2}", listed["appearance"]);
		var loaded = new PlayerData();
		loaded.FromServerSerialised(listed["savegame"].ToString());
		Assert.Equal(5000, loaded.m_PlayerCombat.m_CurrentEXP);
	}

	[Fact]
	public void AddedCurrencyIsKeptOnTheAccount()
	{
		string username = NewAccount("Loyal", "Bear");
		PlayerData player = LoadPlayerData();
		player.m_PlayerCombat.SetGold(player.m_PlayerCombat.GetGold() + 150);
		player.m_PlayerCombat.SetGreenheartTokens(3);

		// UpdateCurrency's own callback logs the outcome; the test waits for it.
		string outcome = null;
		Application.RegisterLogCallback((text, stack, type) => outcome = text.StartsWith("Currency UPDATE") || text.StartsWith("Failed to update currency") ? text : outcome);
		CurrentUser.UpdateCurrency();
		bool answered = World.StepUntil(() => outcome != null);
		Application.RegisterLogCallback(null);

		Assert.True(answered);
		Assert.StartsWith("Currency UPDATE Success", outcome);
		// The next log-in loads the balances from the profile into fresh player data.
		LogIn(username);
		PlayerData reloaded = LoadPlayerData();
		Assert.Equal(150, reloaded.m_PlayerCombat.GetGold());
		Assert.Equal(3, reloaded.m_PlayerCombat.GetGreenheartTokens());
	}

	[Fact]
	public void FriendRequestIsSentListedAndAcceptedBetweenTwoAccounts()
	{
		string receiver = NewAccount("Quiet", "River");
		string sender = NewAccount("Gold", "Eagle");

		Ok(cb => JALVIBEXServerManager.AddAsFriend(receiver, cb));

		LogIn(receiver);
		ServerResponse requests = Ok(cb => JALVIBEXServerManager.GetFriendRequests(cb));
		// The fields CourtyardFriendsGUI.DecipherRequestsList reads.
		Dictionary<string, object> request = JALVIBEXServerManager.GetArrayOfDictFromResponseDict(requests.m_ResponseDict).Single();
		Assert.Equal(sender, DatabaseBaseObject.GetValueFromDict<string>(request, "username", null));
		DateTime.Parse(DatabaseBaseObject.GetValueFromDict(request, "created_at", string.Empty));

		Ok(cb => JALVIBEXServerManager.AcceptFriendInvitation(DatabaseBaseObject.GetValueFromDict(request, "id", -1), cb));

		LogIn(sender);
		ServerResponse friends = Ok(cb => JALVIBEXServerManager.GetFriendsList(1, cb, 20));
		FriendProfileData friend = JALVIBEXServerManager.DecipherFriendsList(JALVIBEXServerManager.ParseGetFriendsListResponseDict(friends.m_ResponseDict)).Single();
		Assert.Equal(receiver, friend.m_UserName);
		Assert.Equal(1, FriendsListGUI.m_NumberOfTotalFriends);
	}
}
