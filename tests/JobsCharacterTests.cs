// Jobs: character customising (looks, name on the wheels, save), driven from the program's start
// through the customiser's screens.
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
}
