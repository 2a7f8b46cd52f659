/*
 * Shows a splash video with its audio after a delay and hides it when done. PlayVideo starts a
 * coroutine that waits, then, if a filename is set, starts the video and audio, shows the mesh and
 * sets isPlaying. Update checks that flag each frame and calls StopVideo once playback ends or,
 * when cancelling is allowed, any key is held.
 */
using UnityEngine;
using System;
using System.Collections;

public class VideoSplashPlayer : MonoBehaviour {

	public GameObject splashMesh;

	public Color backColour = Color.black;

	public string splashVideoFilename;
	public string splashVideoURL;

	public float volumeModifier = 0.2f;

	public bool cancelOnTouch;

	public MMT.MobileMovieTexture	splashVideo;
	public AudioSource				splashVideoAudio;

    public event Action videoEnded;

	bool	isPlaying;

	void Awake() {
		// With a stored volumeVoice of 0.5 and the default modifier of 0.2, the audio plays at
		// 0.1.
		splashVideoAudio.volume = PlayerPrefs.GetFloat("volumeVoice", 1.0f) * volumeModifier;
	}


	// Update is called once per frame
	void Update () {
		if(isPlaying) {
			if((Input.anyKey && cancelOnTouch) || splashVideo.IsPlaying == false) {
				StopVideo();
			}
		}
	}
	
	public void PlayVideo(bool canCancel) {
		cancelOnTouch = canCancel;
		StartCoroutine(PlayVideo(1.0f));
	}

    public void PlayVideo(bool canCancel, float delay)
    {
        cancelOnTouch = canCancel;
        StartCoroutine(PlayVideo(delay));
    }

	public IEnumerator PlayVideo(float delay) {

        yield return new WaitForSeconds(delay);
		
		if(splashVideoFilename != string.Empty) {
			splashVideo.Play();
			splashVideoAudio.Play();
			isPlaying = true;
			splashMesh.SetActiveRecursively(true);
		}
	}

	public void StopVideo() {
		isPlaying = false;
		splashVideo.Stop();
		splashVideoAudio.Stop();
		splashMesh.SetActive(false);

        // Subscribers are told of the end whether the video finished or was cancelled.
        if (videoEnded != null)
            videoEnded();
	}

}
