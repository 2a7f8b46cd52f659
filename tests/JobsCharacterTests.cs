// Jobs: character customising (looks, name on the wheels, save), the tutorial's hero saved, then
// character selection and the device's save read back at the next start, driven from the
// program's start through the screens.
using System.Linq;
using UnityEngine;
using Xunit;

public class JobsCharacterTests
{
	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void GuestCustomisesAHeroAndSavingStoresItAndStartsTheTutorial()
	{
		Fresh.Start(() =>
		{
			string name = Journey.CreateCharacter();

			// The name is the wheels' centred names: a first name of the hero's gender, then a middle
			// and a last name (InitialDatabase/CharacterNames: boys; girls; middle; last).
			string[] records = Resources.Load<TextAsset>("InitialDatabase/CharacterNames").text.Split(';');
			string[] firstNames = records[PersistentPlayerData.m_PlayerData.m_PlayerAppearance.m_PlayerIsMale ? 0 : 1].Trim().Split(':');
			string[] words = name.Split(' ');
			Assert.Contains(words[0], firstNames);
			Assert.Contains(records[2].Split(':'), middle => words[1].StartsWith(middle));
			PlayerData data = PersistentPlayerData.m_PlayerData;
			Assert.Equal(name, data.m_PlayerProfile.m_PlayerName);
			Assert.StartsWith("AvatarCreator/HairStyle/", data.m_PlayerAppearance.m_PlayerHairstyle);
			Assert.StartsWith("AvatarCreator/EyeColour/", data.m_PlayerAppearance.m_PlayerEyeColour);
			Assert.Equal("TutorialQuest", QuestManager.m_Instance.GetMainQuest().GetQuestTag());
		});
	}

	[Fact]
	public void ChangingGenderSwapsTheBodyHairAndTheSavedLooks()
	{
		Fresh.Start(() =>
		{
			Journey.PlayAsGuest();
			World.Frames(30);
			bool wasMale = Label("GenderText") == "MALE";

			Journey.Do("click GenderButton");
			World.Frames(2);
			Assert.Equal(wasMale ? "FEMALE" : "MALE", Label("GenderText"));
			string hair = GameObject.Find("HairParent").transform.GetChild(GameObject.Find("HairParent").transform.childCount - 1).name;
			Assert.StartsWith(wasMale ? "F_hair" : "M_hair", hair);
			Assert.Equal(wasMale, GameObject.Find("FemaleHead").GetComponent<Renderer>().enabled);
			Assert.Equal(!wasMale, GameObject.Find("MaleHead").GetComponent<Renderer>().enabled);

			Journey.Do("click SaveButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scTutorial"));
			PlayerAppearanceData looks = PersistentPlayerData.m_PlayerData.m_PlayerAppearance;
			Assert.Equal(!wasMale, looks.m_PlayerIsMale);
			Assert.Equal(wasMale ? "AvatarCreator/HeadMesh/GirlHead_prefab" : "AvatarCreator/HeadMesh/BoyHead_prefab", looks.m_PlayerHeadMesh);
			Assert.StartsWith(wasMale ? "AvatarCreator/SkinColour/GirlHead-" : "AvatarCreator/SkinColour/BoyHead-", looks.m_PlayerSkinColour);
		});
	}

	[Fact]
	public void ChangingGenderWithAHairStyleTheOtherGenderHasNotGivesItAHairStyleOfItsOwn()
	{
		Fresh.Start(() =>
		{
			Journey.PlayAsGuest();
			World.Frames(30);
			bool wasMale = Label("GenderText") == "MALE";
			// The other gender has fewer hair styles than the shown one's second, which is chosen.
			CharacterCustomiser customiser = Object.FindObjectOfType<CharacterCustomiser>();
			if (wasMale)
				customiser.m_FemaleHairOptions = new[] { "AvatarCreator/HairStyle/F_hair1_prefab" };
			else
				customiser.m_MaleHairOptions = new[] { "AvatarCreator/HairStyle/M_hair1_prefab" };
			while (!customiser.CurrentHair.EndsWith("hair2_prefab"))
				Journey.Do("click NextHairButton");

			Journey.Do("click GenderButton");
			World.Frames(2);
			Assert.Equal(wasMale ? "FEMALE" : "MALE", Label("GenderText"));
			Assert.Equal(wasMale ? "AvatarCreator/HairStyle/F_hair1_prefab" : "AvatarCreator/HairStyle/M_hair1_prefab", customiser.CurrentHair);
		});
	}

	[Fact]
	public void TutorialWalksToTheSpiritAnimalWhichIsNamedStoredAndSummoned()
	{
		Fresh.Start(() =>
		{
			string name = Journey.ChooseSpiritAnimal();

			// The name is one of the wheel's (InitialDatabase/PetNames), stored with the species the
			// creator offered; the pet of that species is summoned beside the hero, and Olvan Lenori
			// speaks the next line of the tutorial.
			Assert.Contains(name, Resources.Load<TextAsset>("InitialDatabase/PetNames").text.Split(':').Select(n => n.Trim()));
			PlayerData data = PersistentPlayerData.m_PlayerData;
			Assert.Equal(name, data.m_PlayerProfile.m_PetName);
			EPetSpecies species = (EPetSpecies)data.m_CurrentPet.m_PetIndex;
			Assert.Contains(species, PetDataUtility.GetSpeciesListForGenus(PetDataUtility.GetGenusOfSpecies(species)));
			PetManager pet = GameObject.Find("PetParent").GetComponentInChildren<PetManager>();
			Assert.Same(GameObject.Find("Player").GetComponent<PlayerCombatant>(), pet.m_PetOwner);
			Assert.Equal(I18nManager.GetTranslatedString("Tutorial_AfterChoosing1"), Label("UI Root/DialogueBox/Text"));
		});
	}

	[Fact]
	public void TutorialFoughtToItsEndCreatesTheGuestsCharacterAndLoadsTheCourtyard()
	{
		Fresh.Start(() =>
		{
			string pet = Journey.CompleteTutorial();

			// Both bile animals fell (the second to the charge learnt in the tutorial, which the hero
			// keeps), and the guest's character was saved on the device with his name and his pet.
			Assert.Equal("scGreenCloak_Courtyard", Application.loadedLevelName);
			Assert.Equal("Well done! Now come with me to the town.", I18nManager.GetTranslatedString("Tutorial_Ending"));
			PlayerData data = PersistentPlayerData.m_PlayerData;
			Assert.Equal("charge", data.m_PlayerCombat.m_EquippedSkills[0]);
			Assert.True(data.m_PlayerCombat.m_AttainedSkills.ContainsKey("charge"));
			var saved = JALVIBEXLocalSaveManager.LocallySavedCharacterToJsonDict();
			Assert.Equal(data.m_PlayerProfile.m_PlayerName, saved["name"]);
			Assert.Equal(pet, saved["pet_name"]);
			Assert.Equal(((EPetSpecies)data.m_CurrentPet.m_PetIndex).ToString(), saved["pet_type"]);
			Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/SA_SaveFile"));
		});
	}

	[Fact]
	public void GuestsSavedHeroIsListedAtTheNextStartAndPlayedIntoTheCourtyard()
	{
		// The first start: a guest's hero made and taken through the tutorial, whose end saves him
		// on the device. The next start is a new program on the same data folder.
		string[] first = new string[3];
		Fresh.Start(() =>
		{
			first[2] = Journey.CompleteTutorial();
			first[0] = EngineLoop.DataFolder;
			first[1] = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName;
		});
		Fresh.Start(() =>
		{
			Journey.ToSavedGuestsCharacterSelection(first[0]);

			// His slot and the selected hero's column: name, level, his pet; a guest's hero has no
			// delete button (the game hides it for guests).
			Assert.Equal(first[1], Label("CharacterSlot(Clone)/HasCharacter/Name"));
			Assert.Equal("Level 1", Label("CharacterSlot(Clone)/HasCharacter/Level"));
			Assert.Equal(first[1] + " - Level 1", Label("HasChar/PlayerName"));
			Assert.StartsWith(first[2] + " the ", Label("HasChar/PetType"));
			Assert.False(Journey.OnScreen("HasChar/DeleteButton"));

			// The list is built once: his slot and one locked slot.
			World.Frames(30);
			CharacterSlot[] slots = Object.FindObjectsOfType<CharacterSlot>();
			Assert.Equal(2, slots.Length);
			Assert.Single(slots, s => s.m_HasCharacterGroup.activeSelf);
			Assert.Single(slots, s => s.m_LockedSlotGroup.activeSelf);

			// Playing him loads the courtyard with the saved hero and his pet.
			Journey.Do("click PlayButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && !LoadingScreen.IsLoadingScreenActive, 900), Application.loadedLevelName);
			PlayerData data = PersistentPlayerData.m_PlayerData;
			Assert.Equal(first[1], data.m_PlayerProfile.m_PlayerName);
			Assert.Equal(first[2], data.m_PlayerProfile.m_PetName);
			Assert.Equal(-1, data.m_PlayerProfile.m_CharacterId);
		});
	}

	[Fact]
	public void GuestsHeroAndPetNamedInNonLatinLettersComeBackWholeFromTheDevicesSave()
	{
		Fresh.Start(() =>
		{
			// A guest's hero saved on the device as the tutorial's end saves him, then the save read
			// back as the next start reads it: the names' letters above code 255 are kept whole.
			Journey.PlayAsGuest();
			Assert.True(JALVIBEXLocalSaveManager.CreateCharacter("Ярослав Світлий", true, "Лис", "FOX", 0, 1, "", "", "", "", "", "", "", ""));
			Assert.True(JALVIBEXLocalSaveManager.LoadLocalSaveData());
			var saved = JALVIBEXLocalSaveManager.LocallySavedCharacterToJsonDict();
			Assert.Equal("Ярослав Світлий", saved["name"]);
			Assert.Equal("Лис", saved["pet_name"]);
		});
	}

	// The quests completed and the first-visit screens the hero has seen (the lair's, after a visit).
	static string Progress(PlayerData data)
	{
		TutorialScreensData seen = data.m_TutorialData;
		return data.m_PlayerCombat.m_TotalCompletedQuests + " quests; " + string.Join(",", new[] { seen.m_FirstGreenhaven, seen.m_FirstMerchant, seen.m_FirstArmoury,
			seen.m_FirstQuestBoard, seen.m_FirstSkillsMenu, seen.m_FirstLair, seen.m_FirstLairGold, seen.m_FirstQuest, seen.m_FirstLoginAfterv2Update });
	}

	[Fact]
	public void GuestsGoldAndProgressSavedOnTheDeviceComeBackAtTheNextStart()
	{
		// The first start: the guest's hero earns gold in the pet's training run (the lair saves
		// the hero and the gold as the run's end adds its coins).
		string[] first = new string[8];
		Fresh.Start(() =>
		{
			Journey.CompleteTutorial();
			Journey.Do("click LairButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scPetLair" && Journey.OnScreen("TrainButton"), 600), Application.loadedLevelName);
			Journey.Do("click TrainButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "SARunnerGame" && PlayerController.instance != null && PlayerController.instance.isDead, 3000), "the run never ended");
			Journey.Do("click ExitButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scPetLair" && Object.FindObjectOfType<PetMiniGameManager>() != null, 300), Application.loadedLevelName);
			PlayerData data = PersistentPlayerData.m_PlayerData;
			Assert.True(data.m_PlayerCombat.GetGold() > 0, "no gold was earned");
			first[0] = EngineLoop.DataFolder;
			first[1] = data.m_PlayerCombat.GetGold().ToString();
			first[2] = data.m_PlayerCombat.GetLevel() + "/" + data.m_PlayerCombat.m_CurrentEXP;
			first[3] = data.m_PlayerProfile.m_PlayerName;
			first[4] = data.m_PlayerProfile.m_PetName;
			first[5] = data.m_CurrentPet.m_PetIndex.ToString();
			first[6] = Progress(data);
			first[7] = data.m_PlayerCombat.ServerUnlockedSkillsToJSON();
		});
		Fresh.Start(() =>
		{
			Journey.ToSavedGuestsCharacterSelection(first[0]);
			Journey.Do("click PlayButton");
			Assert.True(World.StepUntil(() => Application.loadedLevelName == "scGreenCloak_Courtyard" && !LoadingScreen.IsLoadingScreenActive, 900), Application.loadedLevelName);

			// What the game saved is what it loads: the gold (the profile's balance), level and
			// experience, name, pet, quests and tutorial progress, and the skills.
			PlayerData data = PersistentPlayerData.m_PlayerData;
			Assert.Equal(first[1], data.m_PlayerCombat.GetGold().ToString());
			Assert.Equal(first[1], CurrentUser.m_GoldBalance.ToString());
			Assert.Equal(first[2], data.m_PlayerCombat.GetLevel() + "/" + data.m_PlayerCombat.m_CurrentEXP);
			Assert.Equal(first[3], data.m_PlayerProfile.m_PlayerName);
			Assert.Equal(first[4], data.m_PlayerProfile.m_PetName);
			Assert.Equal(first[5], data.m_CurrentPet.m_PetIndex.ToString());
			Assert.Equal(first[6], Progress(data));
			Assert.Equal(first[7], data.m_PlayerCombat.ServerUnlockedSkillsToJSON());
		});
	}

	[Fact]
	public void ASavedInventoryWithoutItsBagsIsReportedWithItsFaultWhenLoaded()
	{
		Fresh.Start(() =>
		{
			Journey.CreateCharacter();
			// The hero's saved inventory read back (as character selection reads it) from a save
			// whose inventory holds no "Containers": the error logged names why it was not read.
			var errors = new System.Collections.Generic.List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) errors.Add(text); });
			PersistentPlayerData.m_PlayerData.ServerInventoryFromJSON("{}");
			Application.RegisterLogCallback(null);
			Assert.Contains(errors, e => e.Contains("KeyNotFoundException"));
		});
	}
}

// Jobs: a registered account's hero (kept by the game-server stand-in) deleted on character
// selection.
public class JobsCharacterServerTests : IClassFixture<GameServerFixture>
{
	readonly GameServerFixture m_Server;

	public JobsCharacterServerTests(GameServerFixture server)
	{
		m_Server = server;
	}

	static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void RegisteredHeroIsDeletedFromCharacterSelectionOnceTheDeleteIsConfirmed()
	{
		string[] account = new string[2];
		Fresh.Start(() =>
		{
			account[1] = Journey.RegisteredHeroInCourtyard(m_Server.Url);
			account[0] = CorePersistent.Instance.m_WebUsername;
		});
		Fresh.Start(() =>
		{
			// A new start: the account logs in and character selection shows its hero, selected.
			Journey.ToMainMenu(m_Server.Url);
			Journey.OpenLogIn();
			Journey.LogIn(account[0], "secret12");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterSelection" && Journey.OnScreen("HasChar/DeleteButton")), Application.loadedLevelName);
			Assert.Equal(account[1], Label("CharacterSlot(Clone)/HasCharacter/Name"));

			// "Delete" asks first; confirmed, the server deletes the hero and, with none left, the
			// game goes on to make a new one.
			Journey.Do("click DeleteButton");
			Assert.Equal("Do you want to delete\n" + account[1] + " (Level 1)?", Label("DeletePopup/Title"));
			Journey.Do("click AcceptDeleteButton");
			Assert.True(Journey.WaitFor(() => Application.loadedLevelName == "scCharacterCustomiser"), Application.loadedLevelName);
			int left = -1;
			JALVIBEXServerManager.GetCharacters((ok, answer) => left = ok ? JALVIBEXServerManager.GetArrayOfDictFromResponseDict(answer.m_ResponseDict).Length : -2);
			Assert.True(Journey.WaitFor(() => left != -1));
			Assert.Equal(0, left);
		});
	}
}
