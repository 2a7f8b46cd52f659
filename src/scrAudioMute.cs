/*
 * Plays sound effects through a rotating pool of audio sources plus one separate special source.
 * Each clip's volume is its per-clip factor times a master volume read from saved preferences.
 * Delayed plays run as coroutines and are dropped if the time keeper reports game over. The index
 * argument addresses clips and volumes in parallel, so both arrays must be at least as long as any
 * index passed.
 */
using UnityEngine;
using System.Collections;

public class scrAudioMute : MonoBehaviour {

	public AudioSource[] sources;
	public AudioClip[] clips;
	public float[] volumes;
	public AudioSource special;
	public float masterVolume;
	protected bool muted;
	protected int slot;
	
	
	protected scrTimeKeeper sTK;
	void Awake(){
		masterVolume = PlayerPrefs.GetFloat("volumeSfx", 0.5f);
		if(special != null){
			special.volume = masterVolume;
		}
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}
	void Start () {
		slot = 0;
		bool mute = (PlayerPrefs.GetInt( "sfxMute", 0 ) == 1);
		foreach(AudioSource source in sources){
			source.mute = mute;
		}
		if(special != null){
			special.mute = mute;
		}
	}
	
	public void PlaySFX(int index){
		//Note: both 'muted' and 'sfxMute' control sfx in the game
		if(!muted){
			sources[slot].Stop();
			sources[slot].volume = volumes[index]*masterVolume;
			sources[slot].PlayOneShot(clips[index]);
			// This is round robin: with 3 sources the slots go 0, 1, 2, 0, so up to three effects
			// overlap before the oldest is stopped.
			slot = (slot+1) % sources.Length;
		}
	}
	
	public void PlaySpecial(int index){
		//Note: both 'muted' and 'sfxMute' control sfx in the game
		if(!muted && special != null){
			special.Stop();
			special.volume = volumes[index]*masterVolume;
			special.PlayOneShot(clips[index]);
		}
	}
	
	public void SetMasterVolume(float vol){
		if(special != null){
			if(masterVolume > 0){
				// Rescales the special source to the new master, so volume 0.25 at master 0.5
				// becomes 0.5 when vol is 1. A zero master can't be divided by, so vol is used
				// directly instead.
				special.volume = (special.volume*vol)/masterVolume;
			} else {
				special.volume = vol;
			}
		}
		masterVolume = vol;
		
	}
	
	public void PlaySFXDelayed(int index, float waitTime){
		StartCoroutine(DelayedSFX(index, waitTime));
	}
	
	private IEnumerator DelayedSFX(int index, float waitTime){
		yield return new WaitForSeconds(waitTime);
		// Game over is checked after the wait, not when the sound is scheduled.
		if(!sTK.b_gameOver){
			PlaySFX(index);
		}
	}
}
