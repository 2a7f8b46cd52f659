using UnityEngine;

/// <summary>
/// Plays the menu and ambient music tracks on one audio source, fading out on Stop, and remembers
/// which scenes were loaded before the current one.
/// </summary>
public class LevelMusicManager : MonoBehaviour
{
	public const string TAG_MENU = "menu";
	public const string TAG_AMBIENT = "ambient";

	public static LevelMusicManager instance;

	public AudioSource m_AudioSource;
	public AudioClip m_MenuMusic;
	/// <summary>
	/// Indexed by PlayAmbientSound: the sequencer uses 0 and 1 for level tracks, 2 for the rainbow
	/// track and 5 for game over.
	/// </summary>
	public AudioClip[] m_AmbientSounds;
	public float m_FadeOutTime = 1.0f;

	// Which track is playing: TAG_MENU, TAG_AMBIENT followed by its index, or empty when stopped.
	public string audioTag = string.Empty;

	private float m_Volume = 1.0f;
	private float m_FadeTimeRemaining;
	private bool m_FadingOut;

	// Scene history is static, so it is kept whichever object holds the manager.
	private static string m_CurrentLevel = null;
	private static string m_LastLoadedLevel = null;
	private static string m_LastLoadedLevelForCourtyard = null;

	public float pitch
	{
		get { return m_AudioSource.pitch; }
		set { m_AudioSource.pitch = value; }
	}

	/// <summary>
	/// The volume tracks play at; while fading out the source is lowered from it towards 0.
	/// </summary>
	public float volume
	{
		get { return m_Volume; }
		set
		{
			m_Volume = value;
			if (!m_FadingOut)
			{
				m_AudioSource.volume = value;
			}
		}
	}

	public bool fadingOut
	{
		get { return m_FadingOut; }
	}

	void Awake()
	{
		instance = this;

		if (m_AudioSource == null)
		{
			m_AudioSource = GetComponent<AudioSource>();
		}
		if (m_AudioSource == null)
		{
			m_AudioSource = gameObject.AddComponent<AudioSource>();
		}

		RecordLoadedLevel();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void OnLevelWasLoaded(int a_Level)
	{
		RecordLoadedLevel();
	}

	void Update()
	{
		if (m_FadingOut)
		{
			m_FadeTimeRemaining -= Time.deltaTime;
			if (m_FadeTimeRemaining <= 0.0f)
			{
				m_AudioSource.Stop();
				m_AudioSource.volume = m_Volume;
				audioTag = string.Empty;
				m_FadingOut = false;
			}
			else
			{
				m_AudioSource.volume = m_Volume * (m_FadeTimeRemaining / m_FadeOutTime);
			}
		}
	}

	/// <summary>
	/// Fades the playing track out over m_FadeOutTime; with nothing playing it stops at once.
	/// </summary>
	public void Stop()
	{
		if (m_AudioSource.isPlaying && m_FadeOutTime > 0.0f)
		{
			if (!m_FadingOut)
			{
				m_FadingOut = true;
				m_FadeTimeRemaining = m_FadeOutTime;
			}
		}
		else
		{
			m_AudioSource.Stop();
			audioTag = string.Empty;
			m_FadingOut = false;
		}
	}

	public void PlayMenuMusic()
	{
		PlayTrack(m_MenuMusic, TAG_MENU);
	}

	/// <summary>
	/// An index with no clip leaves the music stopped.
	/// </summary>
	public void PlayAmbientSound(int a_Index)
	{
		AudioClip clip = null;
		if (m_AmbientSounds != null && a_Index >= 0 && a_Index < m_AmbientSounds.Length)
		{
			clip = m_AmbientSounds[a_Index];
		}
		PlayTrack(clip, TAG_AMBIENT + a_Index);
	}

	private void PlayTrack(AudioClip a_Clip, string a_Tag)
	{
		m_FadingOut = false;
		m_AudioSource.Stop();
		m_AudioSource.volume = m_Volume;

		if (a_Clip == null)
		{
			audioTag = string.Empty;
			return;
		}

		m_AudioSource.clip = a_Clip;
		m_AudioSource.loop = true;
		m_AudioSource.Play();
		audioTag = a_Tag;
	}

	/// <summary>
	/// The scene that was loaded before the current one (the blank loading scene is not counted);
	/// null before a second scene has been loaded.
	/// </summary>
	public string GetLastLoadedLevel()
	{
		return m_LastLoadedLevel;
	}

	/// <summary>
	/// The last scene other than the courtyard, which the courtyard uses to pick where the player
	/// comes back in; set by hand before leaving for a scene that should count as another.
	/// </summary>
	public string GetLastLoadedLevelForCourtyard()
	{
		return m_LastLoadedLevelForCourtyard;
	}

	public void SetLastLoadedLevelForCourtyard(string a_LevelName)
	{
		m_LastLoadedLevelForCourtyard = a_LevelName;
	}

	private static void RecordLoadedLevel()
	{
		string loaded = JALVIBEXApplication.loadedLevelName;

		if (string.IsNullOrEmpty(loaded) || loaded == Constants.SCENE_BLANK || loaded == m_CurrentLevel)
		{
			return;
		}

		m_LastLoadedLevel = m_CurrentLevel;
		m_CurrentLevel = loaded;

		if (loaded != Constants.SCENE_COURTYARD)
		{
			m_LastLoadedLevelForCourtyard = loaded;
		}
	}
}
