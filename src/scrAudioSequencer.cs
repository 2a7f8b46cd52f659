/*
 * Singleton-style music controller that survives scene loads and drives a LevelMusicManager. The
 * public play and resume calls are gated on the saved bgmMute preference; they stop the current
 * track and record a pending request in gotoMusic. Update starts the requested track only once the
 * manager is no longer fading out. Level music alternates between ambient tracks 0 and 1 on
 * successive requests, while rainbow and game-over music start at once. Wherever the manager's
 * volume is set here, it is masterVolume times mVol.
 */
using UnityEngine;

public class scrAudioSequencer : MonoBehaviour
{
    public LevelMusicManager mm;
    public float masterVolume;
    public float mVol;

    protected bool playing;
    
    private int gotoMusic = -1;
    private int levelMusicIndex;
    private int currMusicIndex;
    private float currPitchLevel = 1.0f;
    private bool levelMusicPlaying;
    
    private bool PlayApplause;
    protected bool mirroring;
    
    private static scrAudioSequencer instance;

    /// <summary>
    /// The private constructor blocks creation with new; the instance comes from the scene as a
    /// component.
    /// </summary>
    private scrAudioSequencer()
    {
    }

    public static scrAudioSequencer Instance
    {
        get
        {
            // Outside play mode the accessor returns null rather than searching the scene.
            if ( !Application.isPlaying )
                return null;

            // The instance is looked up on first access and then cached.
            if ( instance == null )
                instance = FindObjectOfType(typeof(scrAudioSequencer)) as scrAudioSequencer;

            return instance;
        }
    }

    //Pitch
    public float pitch
    {
        get { return mm.pitch; }
        set { mm.pitch = value; }
    }

    //Volume
    public void SetMasterVolume(float vol)
    {
        masterVolume = vol;
        mm.volume = this.masterVolume * this.mVol;
    }

    public void SetVolume(float vol)
    {
        mVol = vol;
        mm.volume = this.masterVolume * this.mVol;
    }

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this);         // <--  Make MusicBox persist through level loads so music doesn't stop
        playing = false;
        masterVolume = PlayerPrefs.GetFloat("volumeMusic", 0.5f);
        mVol = 1;
    }

    void Start()
    {
        mm.volume = this.masterVolume * this.mVol;
        mm.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        // gotoMusic is -1 when nothing is pending, 0 for menu music, 1 for the next level track
        // and 2 to resume the last level track. Each request waits for the fade-out started by
        // mm.Stop() and is cleared once served.
        if (gotoMusic == 0 && !mm.fadingOut)
        {
            levelMusicPlaying = false;

            mm.volume = this.masterVolume * mVol;
            mm.PlayMenuMusic();
            mm.volume = this.masterVolume * this.mVol;
            gotoMusic = -1;
        }
        else if (gotoMusic == 1 && !mm.fadingOut)
        {
            levelMusicPlaying = true;

            mm.PlayAmbientSound(levelMusicIndex);
            currMusicIndex = levelMusicIndex;
            // Toggles between 0 and 1, so consecutive level starts play track 0, then 1, then 0.
            levelMusicIndex = (levelMusicIndex + 1) % 2;


            gotoMusic = -1;
        }
        else if (gotoMusic == 2 && !mm.fadingOut)
        {
            levelMusicPlaying = true;

            mm.PlayAmbientSound(currMusicIndex);

            gotoMusic = -1;
        }
    }

    public void Stop()
    {
        mm.Stop();
    }

    public void PlayLevelMusic()
    {
        if (PlayerPrefs.GetInt("bgmMute", 0) == 0)
        {
            gotoMusic = 1;
            mm.Stop();
        }
    }

    public void PlayThemeMusic()
    {
        if (PlayerPrefs.GetInt("bgmMute", 0) == 0 &&
            mm.audioTag != LevelMusicManager.TAG_MENU)
        {
            gotoMusic = 0;
            mm.Stop();
        }
    }

    public void PlayRainbowMusic()
    {
        levelMusicPlaying = false;

        if (PlayerPrefs.GetInt("bgmMute", 0) == 0)
        {
            mm.PlayAmbientSound(2);
        }
    }

    public void PlayGameOverMusic()
    {
        if (PlayerPrefs.GetInt("bgmMute", 0) == 0)
        {
            mm.PlayAmbientSound(5);
        }
    }

    public void ResumeLevelMusic()
    {
        if (PlayerPrefs.GetInt("bgmMute", 0) == 0)
        {
            // Resuming replays currMusicIndex, the track last chosen by PlayLevelMusic, rather
            // than advancing to the next one.
            mm.Stop();
            gotoMusic = 2;
        }
    }

    void screenMirroringDidStartEvent()
    {
        mirroring = true;
    }

    void screenMirroringDidStopEvent()
    {
        mirroring = false;
    }
}
