/*
 * Links two sliders to saved volume settings. The values live in PlayerPrefs under volumeMusic and
 * volumeSfx, default 0.5, and are reloaded each time the object is enabled.
 */
using UnityEngine;

public class scrVolumeSlideControl : MonoBehaviour {

	public UISlider music;
	public UISlider sfx;
	
	protected scrAudioMute sfxController;
	protected scrAudioSequencer musicController;
	
	// Use this for initialization
	void Awake () {
		// Either lookup may give null; the change handlers check before use.
		sfxController = FindObjectOfType(typeof(scrAudioMute)) as scrAudioMute;
		musicController = FindObjectOfType(typeof(scrAudioSequencer)) as scrAudioSequencer;
		
		// get the current values
		music.sliderValue = PlayerPrefs.GetFloat("volumeMusic", .5f);
		sfx.sliderValue = PlayerPrefs.GetFloat("volumeSfx", .5f);
	}
	
	void OnEnable() {
		music.sliderValue = PlayerPrefs.GetFloat("volumeMusic", .5f);
		sfx.sliderValue = PlayerPrefs.GetFloat("volumeSfx", .5f);
	}

	public void VolumeChangedMusic() {
		// Saves first, so the setting persists even when no music controller was found in Awake.
		PlayerPrefs.SetFloat("volumeMusic", music.sliderValue);
		if (musicController != null) {
			// get value from slide bar
			musicController.SetMasterVolume(music.sliderValue);
		}
	}
	
	public void VolumeChangedSfx() {
		PlayerPrefs.SetFloat("volumeSfx", sfx.sliderValue);
		if (sfxController != null) {
			// get value from slide bar
			sfxController.SetMasterVolume(sfx.sliderValue);
		}
	}
}
