/*
 * Runs a start-up sequence: it fades out an initial splash texture, plays intro video through
 * m_VideoSplash, and on completion shows a second splash or calls a method on another object.
 * Update runs the fade until fadeTime passes and then starts DoVideos once. VideoFinished ends the
 * sequence by setting finishedVideos, which stops all further work in Update.
 */
using UnityEngine;
using System.Collections;

public class SplashAnimator : MonoBehaviour
{
	public string scholasticVideo;
	
    public UITexture initialSplash;
    public GameObject secondSplash;
    private float startFadeOut;
    public float fadeTime;
    public Color videoBackColour;
    public string playerPrefsKey;
    public string levelToLoad;
    public MonoBehaviour objectToCall;
    public string methodToCall;

    private bool playingVideos;
    public bool playVideosFirst;
    public VideoSplashPlayer m_VideoSplash;

    public bool finishedVideos;

	public bool skipVideos;
	public bool aspectFill = true;

    // Use this for initialization
    void Start()
    {
        startFadeOut = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (!finishedVideos)
        {
            if (initialSplash != null && Time.time < startFadeOut + fadeTime && !playVideosFirst)
            {
                // Alpha falls linearly with a 0.05 s lead. With fadeTime 2 and 1 s elapsed it is 1
                // - 1.05/2 = 0.475. It reaches 0 slightly before fadeTime, hence the clamp.
                float alpha = 1.0f - (((Time.time - startFadeOut) + 0.05f) / fadeTime);
                if (alpha < 0)
                {
                    alpha = 0.0f;
                }
                Color currColor = initialSplash.color;
                currColor.a = alpha;
                initialSplash.color = currColor;
            }
            else if (!playingVideos)
            {
                playingVideos = true;
                StartCoroutine(DoVideos());
            }
        	else if( skipVideos ) 
			{
				// Reached every frame while skipVideos is set, once playingVideos is true. It ends
				// the sequence without waiting for the video event.
				VideoFinished();
			}
        }
    }

    IEnumerator DoVideos()
    {
        if (!playVideosFirst && initialSplash != null)
        {
            Color newColour = initialSplash.color;
            newColour.a = 0;
            initialSplash.color = newColour;
        }

        Debug.Log("Playing video");

        if (initialSplash != null)
        {
            initialSplash.gameObject.SetActiveRecursively(false);
        }

        m_VideoSplash.videoEnded += VideoFinished;

		if( jalvibexBuildHelper.HasDefine( "SKIP_VIDEOS" ) )
			m_VideoSplash.PlayVideo( true );		
		else if (playerPrefsKey == string.Empty || PlayerPrefs.GetInt(playerPrefsKey, 0) == 0)
        {
            m_VideoSplash.PlayVideo( false );

            if (playerPrefsKey != string.Empty)
            {
                PlayerPrefs.SetInt(playerPrefsKey, 1);
            }
        }
        else
        {
            m_VideoSplash.PlayVideo( true );
        }
        
        yield return null;
    }

    public void VideoFinished()
    {
        if (m_VideoSplash != null)
        {
            // Unsubscribing keeps a later videoEnded from running this again after skipVideos has
            // already finished the sequence.
            m_VideoSplash.videoEnded -= VideoFinished;
        }

        if (secondSplash != null)
        {
            secondSplash.SetActiveRecursively(true);
            if (initialSplash != null)
            {
                initialSplash.gameObject.SetActiveRecursively(false);
            }
        }

        // A null levelToLoad also counts as non-empty here. objectToCall is invoked only when
        // levelToLoad equals string.Empty.
        if (levelToLoad != string.Empty)
        {
        }
        else if (objectToCall != null)
        {
            if (initialSplash != null)
            {
                initialSplash.gameObject.SetActiveRecursively(false);
            }
            if (secondSplash != null)
            {
                secondSplash.SetActiveRecursively(false);
            }

            objectToCall.Invoke(methodToCall, 0.0f);
        }

        Debug.Log("Finished intro movie");

        finishedVideos = true;
    }
}
