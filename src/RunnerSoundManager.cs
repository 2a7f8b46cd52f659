/*
 * Plays runner sounds by name from three inspector-set clip arrays, routing each sound type to its
 * own AudioSource: music and footsteps each reuse one looping source, SFX play one-shot through
 * NGUITools.PlaySound, and every ambient Play creates a new looping source kept in a list. Awake
 * must run before Play, Pause, Resume or SetVolume, since it creates the sources and the list; it
 * also subscribes to AudioHelper volume events, which OnDestroy unsubscribes. Names are matched
 * against AudioClip names, and an unknown name falls back to the first clip of the array.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunnerSoundManager : MonoBehaviour {
	
	/// <summary>
	/// Names that NameToIndex compares against clip names, so each must equal the name of a clip in
	/// the matching array; BIG_COIN and GAME_END use UI clip names.
	/// </summary>
	public const string COIN = "Player_Coin";
	public const string DORMANT = "Player_DormantMode";
	public const string FALL_PIT = "Player_Fall_Pit";
	public const string FALL_WATER = "Player_Fall_Water";
	public const string MOVE_HORI = "Player_Movement_Horizontal";
	public const string MOVE_JUMP = "Player_Movement_Jump";
	public const string MOVE_LAND = "Player_Movement_Land";
	public const string MOVE_SLIDE = "Player_Movement_Slide";
	public const string PUP_EXPIRED = "Player_Powerup_Expired";
	public const string PUP_MAGNET = "Player_Powerup_Magnet";
	public const string PUP_SHIELD = "Player_Powerup_Shield";
	public const string SPRINT_MODE = "Player_SprintMode";
	public const string FOOTSTEP_1 = "Player_Footstep_1";
	public const string FOOTSTEP_2 = "Player_Footstep_2";
	public const string BIG_COIN = "UI_BuySell_Success";
	public const string GAME_END = "UI_Quest_Complete";
	public const string HIT_1 = "Player_Open_Barrel_1";
	public const string HIT_2 = "Player_Open_Barrel_2";
	
	public static RunnerSoundManager instance;
	AudioSource musicSource;
	AudioSource sfxSource;
	AudioSource ambientSource;
	AudioSource footStepsSource;
	public AudioClip[] musicSounds;
	public AudioClip[] sfxSounds;
	public AudioClip[] ambientSounds;
	
	private List<AudioSource> ambientSources;
	
	protected Transform m_Transform;
	
	void Awake() {
		instance = this;
		ambientSources = new List<AudioSource>();
		musicSource = CreateSource("MusicSource",true);
		sfxSource = CreateSource("SFXSource",false);
		footStepsSource = CreateSource("FootStepsSource",true);
		
		m_Transform = transform;
		
		AudioHelper.OnMusicVolumeChanged += OnMusicVolumeChanged;
		AudioHelper.OnSFXVolumeChanged += OnSFXVolumeChanged;
	}
	
	private void OnDestroy() {
		AudioHelper.OnMusicVolumeChanged -= OnMusicVolumeChanged;
		AudioHelper.OnSFXVolumeChanged -= OnSFXVolumeChanged;
	}
	
	AudioSource CreateSource(string name, bool loop, Transform parent = null) {
		GameObject go = new GameObject(name);
		AudioSource source = go.AddComponent<AudioSource>();
		source.loop = loop;
		if (parent == null)
		{
			go.transform.parent = m_Transform;
		}
		else
		{
			go.transform.parent = parent;
		}
		return source;
	}
	
	public void	Play(string name, SoundType type = SoundType.SFX, Transform sourceParent = null) {
		AudioSource source;
		AudioClip[] sounds;
		switch(type) {
			case SoundType.Ambient :
				// Each ambient call creates a fresh source, and ambientSource tracks only the
				// newest one, which SetVolume changes, while Pause, Resume and the SFX volume
				// event reach every listed source.
				ambientSource = CreateSource("AmbientSource",true,sourceParent);
				ambientSources.Add(ambientSource);
				source = ambientSource;
				source.volume = AudioHelper.SFXVolume;
				sounds = ambientSounds;
				break;
			case SoundType.Music :
				source = musicSource;
				sounds = musicSounds;
				source.volume = AudioHelper.MusicVolume;
				break;
			case SoundType.SFX :
				source = sfxSource;
				sounds = sfxSounds;
				break;
			case SoundType.FootSteps :
				source = footStepsSource;
				// Footsteps are looked up in the ambient clips, and NameToIndex searches the
				// ambient clips for this type.
				sounds = ambientSounds;
				break;
			default :
				source = sfxSource;
				sounds = sfxSounds;
				break;
		}			
		
		
		// SFX bypass sfxSource and play one-shot; footstep names play at 40% of the SFX volume, so
		// a volume of 0.5 gives 0.2.
		if(type == SoundType.SFX)
		{
			if (name == FOOTSTEP_1 || name == FOOTSTEP_2)
			{
				NGUITools.PlaySound(sounds[NameToIndex(name,type)],AudioHelper.SFXVolume * 0.4f,1);
			}
			else
			{
				NGUITools.PlaySound(sounds[NameToIndex(name,type)],AudioHelper.SFXVolume,1);
			}
		}
		else
		{
			// Non-SFX types set the clip on their reused or newly created source and start it.
			source.clip = sounds[NameToIndex(name,type)];
			source.Play();
		}
	}
	
	/// <summary>
	/// SFX and any other unlisted type are ignored here and in Resume; null list entries, such as
	/// destroyed source objects, are skipped.
	/// </summary>
	public void Pause(SoundType type) {
		switch(type) {
			case SoundType.Music :
				musicSource.Pause();
			break;
			case SoundType.Ambient :
				foreach (AudioSource item in ambientSources)
				{
					if(item != null)
					{
						item.Pause();
					}
				}
				break;
			case SoundType.FootSteps :
				footStepsSource.Pause();
			break;
		}
	}
	
	public void Resume(SoundType type) {
		switch(type) {
			case SoundType.Music :
				musicSource.Play();
				break;
			case SoundType.Ambient :
				foreach (AudioSource item in ambientSources)
				{
					if(item != null)
					{	
						item.Play();
					}
				}	
				break;
			case SoundType.FootSteps :
				footStepsSource.Play();
				break;
		}		
	}
	
	public void SetVolume(SoundType type, float volume) {
		switch(type) {
			case SoundType.Ambient :
				ambientSource.volume = volume;	
				break;
			case SoundType.Music :
				musicSource.volume = volume;
				break;
			case SoundType.SFX :
				sfxSource.volume = volume;
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Linear search that returns the first clip whose name matches; when none match it returns 0,
	/// so Play uses the first clip, and on an empty array Play's indexing throws.
	/// </summary>
	int NameToIndex(string name, SoundType type) {
		AudioClip[] sources = new AudioClip[]{};
		switch(type) {
			case SoundType.Ambient :
			case SoundType.FootSteps :
				sources = ambientSounds;
				break;
			case SoundType.Music :
				sources = musicSounds;
				break;
			case SoundType.SFX :
				sources =sfxSounds;
				break;
			default:
				sources=sfxSounds;
				break;
		}		
		
		for(int i = 0; i < sources.Length; i++) {
			if(sources[i].name == name)
				return i;
		}
		return 0;
	}
	
	private void OnMusicVolumeChanged(float a_NewValue, float a_PrevValue)
	{
		if(musicSource != null)
		{		
			musicSource.volume = a_NewValue;
		}
	}
	
	/// <summary>
	/// Only ambient sources follow this event; sfxSource and footStepsSource keep their own
	/// volumes.
	/// </summary>
	private void OnSFXVolumeChanged(float a_NewValue, float a_PrevValue)
	{
		if(ambientSources != null)
		{
			foreach (AudioSource item in ambientSources)
			{
				if(item != null)
				{
					item.volume = a_NewValue;
				}
			}
		}
	}
}
