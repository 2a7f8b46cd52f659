// The scene table's data for the pet's runner mini-game (SARunnerGame), added to its scene in
// SceneTable.Scenes.cs: the pool of pets for every species, the big coin's effect and the pause dialogue.
using System.Linq;

public static partial class SceneTable
{
	// The runner's pets, indexed by EPetSpecies as SimplePetChooser.m_arrPets is: the first three, and
	// each species the tutorial's animal creator offers, under its name; any other index holds no
	// pet (an object without one: the pool itself).
	static string[] RunnerPetNames()
	{
		string[] first = { "Tiger", "Penguin", "Fox" };
		return PetPreviewSpecies().Select((sp, i) => i < 3 ? first[i] : sp).ToArray();
	}

	static string RunnerPetList()
	{
		return string.Join(",", RunnerPetNames().Select(name => "@Runner/PetPool" + (name == null ? "" : "/" + name)));
	}

	static SceneObject[] RunnerPets()
	{
		return RunnerPetNames().Where(name => name != null).SelectMany(RunnerPet).ToArray();
	}

	static SceneObject[] RunnerParts()
	{
		const string pause = "UI Root/PauseDialogue";
		return new[]
		{
			// The burst a big coin gives.
			O("Runner").S("PlayerController.bigCoinEffect=@Runner/bigCoinEffect"), O("Runner/bigCoinEffect", "ParticleSystem"),
			// The pause dialogue (it hides itself until the pause button shows it): its caption, the
			// volume sliders and the four buttons, which the runner wires to its methods.
			O(pause).S("PauseDialogue.Caption=@" + pause + "/Caption", "PauseDialogue.ResumeButton=@" + pause + "/ResumeButton",
				"PauseDialogue.RestartButton=@" + pause + "/RestartButton", "PauseDialogue.HelpButton=@" + pause + "/HelpButton",
				"PauseDialogue.ExitButton=@" + pause + "/ExitButton", "PauseDialogue.volumeSFX=@" + pause + "/SFXVolume",
				"PauseDialogue.volumeMusic=@" + pause + "/MusicVolume", "PauseDialogue.volumeVO=@" + pause + "/VoiceVolume"),
			O(pause + "/Caption", "UILabel").S("UILabel.text=Paused"),
			O(pause + "/SFXVolume", "UISlider"), O(pause + "/MusicVolume", "UISlider"), O(pause + "/VoiceVolume", "UISlider"),
		}.Concat(new[] { "ResumeButton", "RestartButton", "HelpButton", "ExitButton" }
			.Select(b => O(pause + "/" + b, "UIButton", "BoxCollider", "UIButtonHandler").L("NGUI"))).ToArray();
	}
}
