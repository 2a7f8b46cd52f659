using UnityEngine;
using System;
using System.Collections.Generic;

// Singleton sound manager
public class SoundManager : MonoBehaviour 
{
	// Dictionary of the sounds in the scene
	private Dictionary<string, SoundClip> m_SoundClipDict = new Dictionary<string, SoundClip>();
	// Temp list while sounds are being loaded
	private SoundClip[] m_TempSounds;
	// A list of sounds that will be played once this sound manager has been initialsied
	private List<KeyValuePair<string, float>> m_SoundBacklog = new List<KeyValuePair<string, float>>();
	// Positioned or attached sounds that will be played once this sound manager has been initialised
	private List<Action> m_PlacedSoundBacklog = new List<Action>();
	// The prefab used to create the audio sources
	public GameObject m_AudioSourcePrefab;
	// The pool of audio sources
	private GameObjectPool m_AudioSourcePool;
	// Flag for initialising the sound manager
	private bool m_InitialisedInScene = false;
	// The maximum number of audio sources
	public int m_MaxAudioSources = 10;
	// Flags for clearing the sound dictionary
	private bool m_ClearSoundsUponInit = false;
	private bool m_ClearSoundsUponNextScene = false;
	// A reference to the scene sound manager
	private SceneSoundManager m_SceneSM;
	// Flags and variables for fading the music out from previous scenes
	private List<ManagedAudioSource> m_MusicToFadeOut;
	private ManagedAudioSource m_MusicToFadeIn;
	public float m_FadeTime = 1.5f;
	/// <summary>
	/// -1 means the fade has not started. Update reads it as the cue to record the starting volumes
	/// on its next frame.
	/// </summary>
	private float m_FadeTimeRemaining = -1;
	private bool m_ToFade;
	// The singleton instance
	private static SoundManager instance;
	// The original volumes of the fading music
	private List<float> m_OriginalMusicVolumes;
	private float m_OriginalFadeInMusicVolume;


	// The singleton instance
	public static SoundManager Instance
	{
		get
		{
			// Return null when we are not playing
			if(!Application.isPlaying) return null;
			// If the instance is null, search for the sound manager
			if (instance == null) {
				// The instance is looked up once and then cached. It stays null until a
				// SoundManager exists in a loaded scene.
				instance = (SoundManager) FindObjectOfType(typeof(SoundManager));
			}
			return instance;
		}
	}

	// The audio source pool
	public GameObjectPool AudioSourcePool
	{
		get{ return m_AudioSourcePool; }
	}


	void OnLevelWasLoaded()
	{
	}


	void Awake()
	{
		// Prevent the sound manager from being deleted
		DontDestroyOnLoad(gameObject);
	}


	// Set the scene sound manager
	public void SendSceneParams(bool a_CancelAtStart, bool a_CancelAtEnd, SceneSoundManager a_CurrentSceneSoundManager)
	{
		Debug.Log("Sending Scene Sound Params for scene: " + Application.loadedLevelName);
		m_SceneSM = a_CurrentSceneSoundManager;
		// This flag is read both when the dictionary is rebuilt and on every flat PlaySound of music,
		// where it picks which music fades out.
		m_ClearSoundsUponInit = a_CancelAtStart;

		// Setup the sounds needed
		SetupSoundDictionary(m_TempSounds);
		// Remove the temp sound array
		m_TempSounds = null;
	}


	void Start()
	{
		// Create the pool
		m_AudioSourcePool = GameObjectPoolManager.CreateGameObjectPool("AudioSourcesPool");
		// The pool is created in Start, so a PlaySound call made before Start has run finds no
		// pool unless it is queued in the backlog first.
		m_AudioSourcePool.Init("AudioSourcesPool", m_AudioSourcePrefab, false, 1, m_MaxAudioSources, false);
		m_AudioSourcePool.transform.parent = transform;
	}


	// Set the sounds to load into the sound manager
	public void SetSoundsToLoad(SoundClip[] a_Sounds)
	{
		m_TempSounds = a_Sounds;
	}
	// Update the sounds to load into the sound manager
	public void UpdateSoundsToLoad(SoundClip[] a_Sounds)
	{
		// Update the array
		m_TempSounds = a_Sounds;
		// Update the sound dictionary with the new one
		SetupSoundDictionary(m_TempSounds);
	}
	// Add the sounds to load into the sound manager
	public void AddSoundsToLoad(SoundClip[] a_Sounds)
	{
		List<SoundClip> sounds;
		// Create a new array of sounds OR add new sounds to an existing array
		if(m_TempSounds == null)
		{
			sounds = new List<SoundClip>();
		}
		else
		{
			sounds = new List<SoundClip>(m_TempSounds);
		}
		sounds.AddRange(a_Sounds);
		m_TempSounds = sounds.ToArray();

		// Update the sound dictionary with the new one
		SetupSoundDictionary(m_TempSounds);
	}


	// Setup the dictionary of sounds from the given array
	void SetupSoundDictionary(SoundClip[] a_Sounds)
	{
		// Clear the sound dictionary if the flag has been set
		if(m_ClearSoundsUponInit == true)
		{
			m_SoundClipDict.Clear();
		}

		// If the current scene's sound manager cleans up, add any sounds to get rid of to the list
		m_ClearSoundsUponNextScene = m_SceneSM.m_CancelOwnSoundsAtEnd;

		// Add the sounds passed in to the dictionary
		foreach(SoundClip clip in a_Sounds)
		{
			// If an ID repeats, the first clip registered keeps the slot and later clips with that
			// ID are ignored.
			if(m_SoundClipDict.ContainsKey(clip.m_SoundID) == false)
			{
				m_SoundClipDict.Add(clip.m_SoundID, clip);
			}
		}

		// Building the dictionary is what marks the manager ready, and it replays any sounds
		// queued before then.
		Init ();
	}


	// Initialise the sound manager and the sounds
	public void Init()
	{
		m_InitialisedInScene = true;

		// Play any outstanding sounds that have been asked to be played (AKA Wakeup calls)
		foreach(KeyValuePair<string, float> wakeupCall in m_SoundBacklog)
		{
			// Only the ID and delay were queued for flat requests; positioned or attached
			// requests are replayed separately below.
			PlaySound(wakeupCall.Key, wakeupCall.Value);
		}
		m_SoundBacklog.Clear();
		foreach(Action placedCall in m_PlacedSoundBacklog)
		{
			placedCall();
		}
		m_PlacedSoundBacklog.Clear();
	}


	// Return a sound clip if it exists in the sound manager
	public SoundClip GetSound(string a_SoundID)
	{
		if(m_SoundClipDict.ContainsKey(a_SoundID) == false)
		{
			Debug.LogWarning("Could not get sound " + a_SoundID + ", it does not exist!");
			return null;
		}
		return m_SoundClipDict[a_SoundID];
	}


	// Play the sound clip of the given sound ID (2D sound)
	public void PlaySound(string a_SoundID, float a_Delay = 0f)
	{
		// If the sound manager has not been initialised yet, add the sound to a queue to be played later
		if(m_InitialisedInScene == false)
		{
			m_SoundBacklog.Add(new KeyValuePair<string, float>(a_SoundID, a_Delay));
			return;
		}

		// Only play the sound if it exists
		if(m_SoundClipDict.ContainsKey(a_SoundID) == false)
		{
			// An empty ID or "none" counts as a deliberate "no sound" and skips the warning.
			if(a_SoundID != string.Empty && a_SoundID != "none")
			{
				Debug.LogWarning("Could not play sound " + a_SoundID + ", it does not exist!");
			}
			return;
		}

		// If clear sounds flag is set and music is played, save a list of music sounds that need to be cleared (for fading)
		bool fadeMusic = m_ClearSoundsUponInit && m_SoundClipDict[a_SoundID].m_Category == DatabaseSoundAsset.SoundCategory.Music;
		if(fadeMusic)
		{
			// The sources are collected before the new one is taken from the pool, so the incoming
			// sound is never in its own fade-out list.
			List<GameObject> audioSources = m_AudioSourcePool.GetCurrentObjects ();
			m_MusicToFadeOut = new List<ManagedAudioSource>();

			foreach(GameObject go in audioSources)
			{
				ManagedAudioSource source = go.GetComponent<ManagedAudioSource>();
				if(source.m_Category == DatabaseSoundAsset.SoundCategory.Music)
				{
					m_MusicToFadeOut.Add(source);
				}
			}
		}

		// Get a free audio source gameObject
		GameObject soundGO = m_AudioSourcePool.GetFreeGameObject();
		// If there is one, assign the sound id to it and play the sound
		if(soundGO != null)
		{
			ManagedAudioSource source = soundGO.GetComponent<ManagedAudioSource>();
			// The most recent flat music becomes the fade-in target, and Update raises it from 0
			// to its starting volume.
			if(fadeMusic)
			{
				m_MusicToFadeIn = source;
			}
			source.CompletedPlayEvent += FreeAudioSource;
			source.Play(m_SoundClipDict[a_SoundID], a_Delay);
			// Remember this source
			m_SoundClipDict[a_SoundID].m_CurrentSource = source;

			// Fade out necessary sound sources (music)
			if(fadeMusic && m_MusicToFadeOut != null && m_MusicToFadeOut.Count > 0)
			{
				// Resetting to -1 restarts the fade even if one is already running, so Update
				// re-reads the current volumes.
				m_FadeTimeRemaining = -1;
				m_ToFade = true;
			}
		}
		else
		{
			Debug.LogWarning("Could not play sound " + a_SoundID + ", there are no free Audio Sources!");
		}
	}


	// Play a sound at a position in the world (3D sound)
	public void PlaySound(string a_SoundID, Vector3 a_SoundPosition, float a_Delay = 0f, bool a_Force = false)
	{
		// If the sound manager has not been initialised yet, add the sound to a queue to be played later
		if(m_InitialisedInScene == false)
		{
			m_PlacedSoundBacklog.Add(() => PlaySound(a_SoundID, a_SoundPosition, a_Delay, a_Force));
			return;
		}

		// Only play the sound if it exists
		if(m_SoundClipDict.ContainsKey(a_SoundID) == false)
		{
			if(a_SoundID != string.Empty && a_SoundID != "none")
			{
				Debug.LogWarning("Could not play sound " + a_SoundID + ", it does not exist!");
			}
			return;
		}

		// Get a free audio source gameObject
		GameObject soundGO = m_AudioSourcePool.GetFreeGameObject();
		// If there is none and the sound is being forced to be played, find the first sound effect audio source
		if(soundGO == null && a_Force)
		{
			// A forced request reuses the first sound-effect source in pool order. Sources of any
			// other category are never taken over.
			List<GameObject> audioSources = m_AudioSourcePool.GetCurrentObjects ();
			foreach(GameObject go in audioSources)
			{
				ManagedAudioSource source = go.GetComponent<ManagedAudioSource>();
				if(source.m_Category == DatabaseSoundAsset.SoundCategory.SFX)
				{
					soundGO = go;
					break;
				}
			}
		}
		// If there is one, assign the sound id to it and play the sound
		if(soundGO != null)
		{
			ManagedAudioSource source = soundGO.GetComponent<ManagedAudioSource>();
			source.CompletedPlayEvent += FreeAudioSource;
			source.Play(m_SoundClipDict[a_SoundID], a_Delay);
			// The position is set after Play, so anything Play does to the transform is
			// overwritten here.
			source.transform.position = a_SoundPosition;
			// Remember this source
			m_SoundClipDict[a_SoundID].m_CurrentSource = source;
		}
		else
		{
			Debug.LogWarning("Could not play sound " + a_SoundID + ", there are no free Audio Sources!");
		}
	}


	// Play a sound that is attached to an object
	public void PlaySound(string a_SoundID, Transform a_SoundParent, float a_Delay = 0f, bool a_Force = false)
	{
		// If the sound manager has not been initialised yet, add the sound to a queue to be played later
		if(m_InitialisedInScene == false)
		{
			m_PlacedSoundBacklog.Add(() => PlaySound(a_SoundID, a_SoundParent, a_Delay, a_Force));
			return;
		}

		// Only play the sound if it exists
		if(m_SoundClipDict.ContainsKey(a_SoundID) == false)
		{
			if(a_SoundID != string.Empty && a_SoundID != "none")
			{
				Debug.LogWarning("Could not play sound " + a_SoundID + ", it does not exist!");
			}
			return;
		}

		// Get a free audio source gameObject
		GameObject soundGO = m_AudioSourcePool.GetFreeGameObject();
		// If there is none and the sound is being forced to be played, find the first sound effect audio source
		if(soundGO == null && a_Force)
		{
			List<GameObject> audioSources = m_AudioSourcePool.GetCurrentObjects ();
			foreach(GameObject go in audioSources)
			{
				ManagedAudioSource source = go.GetComponent<ManagedAudioSource>();
				if(source.m_Category == DatabaseSoundAsset.SoundCategory.SFX)
				{
					soundGO = go;
					break;
				}
			}
		}
		// If there is one, assign the sound id to it and play the sound
		if(soundGO != null)
		{
			ManagedAudioSource source = soundGO.GetComponent<ManagedAudioSource>();
			source.CompletedPlayEvent += FreeAudioSource;
			// The pool transform is passed in along with the parent, for Play to use alongside the
			// new parent.
			source.Play(m_AudioSourcePool.transform, a_SoundParent, m_SoundClipDict[a_SoundID], a_Delay);
			// Remember this source
			m_SoundClipDict[a_SoundID].m_CurrentSource = source;
		}
		else
		{
			Debug.LogWarning("Could not play sound " + a_SoundID + ", there are no free Audio Sources!");
		}
	}


	// Stop the sound of the given ID
	public void StopSound(string a_SoundID)
	{
		// Stop the sound if it exists
		if(m_SoundClipDict.ContainsKey(a_SoundID) == false)
		{
			Debug.LogWarning("Could not stop sound " + a_SoundID + ", it does not exist!");
			return;
		}
		// m_CurrentSource holds only the last source given this clip, so stopping affects only the
		// most recent playback of the ID.
		if(m_SoundClipDict[a_SoundID].m_CurrentSource != null)
		{
			m_SoundClipDict[a_SoundID].m_CurrentSource.Stop ();
		}
	}

	
	// Stop all the playing sounds
	public void StopAllSounds()
	{
		foreach(KeyValuePair<string, SoundClip> sound in m_SoundClipDict)
		{
			StopSound (sound.Key);
		}
	}

	
	// Deactivate the game object when the audio source completes its play event
	void FreeAudioSource(ManagedAudioSource a_Source)
	{
		// Deactivating the object hands it back as a free pool object. The event handler is added
		// again on every play.
		a_Source.gameObject.SetActive(false);
	}



	void Update()
	{
		// Fade the sounds out if flag is set
		if(m_ToFade)
		{
			// First update
			if(m_FadeTimeRemaining == -1)
			{
				// On the first faded frame, starting volumes are saved by index so that each
				// fading source scales from its own level.
				m_OriginalMusicVolumes = new List<float>();
				// Start fade counter
				m_FadeTimeRemaining = m_FadeTime;

				// Save old volume
				foreach(ManagedAudioSource source in m_MusicToFadeOut)
				{
					m_OriginalMusicVolumes.Add(source.m_Target.volume);
				}
				m_OriginalFadeInMusicVolume = m_MusicToFadeIn.m_Target.volume;
			}
			// When faded out, turn off flag
			else if(m_FadeTimeRemaining <= 0)
			{
				// Once time runs out, the old sources go back to the pool and the new source is
				// set to exactly its saved volume, in case the last step stopped short.
				m_ToFade = false;
				m_FadeTimeRemaining = -1;
				foreach(ManagedAudioSource source in m_MusicToFadeOut)
				{
					m_AudioSourcePool.DeactivateGameObject(source.gameObject);
				}
				m_MusicToFadeIn.m_Target.volume = m_OriginalFadeInMusicVolume;
				// Loose references
				m_MusicToFadeIn = null;
				m_MusicToFadeOut = null;
			}
			else
			{
				// Reduce audio volume of the fading sources
				m_FadeTimeRemaining -= Time.deltaTime;
				for(int i = 0; i < m_MusicToFadeOut.Count; i++)
				{
					// Worked example: with m_FadeTime 1.5 and 0.75 s left, the old sources are at
					// 0.5 of their saved volume and the new one is at 0.5 of its own.
					m_MusicToFadeOut[i].m_Target.volume = ((m_FadeTimeRemaining/m_FadeTime) * m_OriginalMusicVolumes[i]);
				}

				// Increase audio volume of the new these sources
				m_MusicToFadeIn.m_Target.volume = ((m_FadeTime-m_FadeTimeRemaining)/m_FadeTime * m_OriginalFadeInMusicVolume);
			}
		}
	}

}
