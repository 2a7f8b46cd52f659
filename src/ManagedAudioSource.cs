/*
 * Plays one SoundClip on a pooled AudioSource and keeps its volume tied to the AudioHelper volume
 * for the clip's category. Play copies the clip settings, subscribes to the matching volume event
 * and applies the current volume at once, then starts delayed playback through StaticMono.
 * Non-looping clips are polled each frame until they stop; that raises CompletedPlayEvent and then
 * calls Stop. Stop and OnDisable both unsubscribe from all three volume events and send the object
 * back under m_SourcePool.
 */
using UnityEngine;
using System.Collections;
using System;

public class ManagedAudioSource : MonoBehaviour
{
	public AudioSource m_Target = null;
	public DatabaseSoundAsset.SoundCategory m_Category = DatabaseSoundAsset.SoundCategory.SFX;

	/// <summary>
	/// Per-clip multiplier applied on top of the category volume in OnVolumeChange.
	/// </summary>
	private float m_SoundClipVolume;
	/// <summary>
	/// Set only by the four-argument Play; while non-null, Stop or OnDisable reparents the object
	/// under it, then clears it so the return happens once.
	/// </summary>
	private Transform m_SourcePool = null;

	public event Action<ManagedAudioSource> CompletedPlayEvent = null;

	private void Awake()
    {
    }

	public void Play(Transform a_SourcePool, Transform a_NextParent, SoundClip a_SoundClip, float a_Delay)
	{
		m_SourcePool = a_SourcePool;

		this.transform.parent = a_NextParent;
		this.transform.localPosition = Vector3.zero;

		Play(a_SoundClip, a_Delay);
	}

    public void Play(SoundClip a_SoundClip, float a_Delay)
	{
		m_SoundClipVolume = a_SoundClip.m_CustomVolume;

		gameObject.SetActive(true);

		m_Target.clip = a_SoundClip.m_Sound;
		m_Target.loop = a_SoundClip.m_Loop;
		
		m_Target.rolloffMode = AudioRolloffMode.Linear;
	
		m_Category = a_SoundClip.m_Category;

		if(m_Category == DatabaseSoundAsset.SoundCategory.Music)
		{
			AudioHelper.OnMusicVolumeChanged += OnVolumeChange;
			// Called directly so the volume is right before playback starts; e.g. music volume 0.8
			// and clip volume 0.5 give 0.4.
			OnVolumeChange(AudioHelper.MusicVolume, AudioHelper.MusicVolume);
		}
		else if(m_Category == DatabaseSoundAsset.SoundCategory.SFX)
		{
			AudioHelper.OnSFXVolumeChanged += OnVolumeChange;
			OnVolumeChange(AudioHelper.SFXVolume, AudioHelper.SFXVolume);
		}
		else if(m_Category == DatabaseSoundAsset.SoundCategory.Dialogue)
		{
			AudioHelper.OnDialogueVolumeChanged += OnVolumeChange;
			OnVolumeChange(AudioHelper.DialogueVolume, AudioHelper.DialogueVolume);
		}
		
		StaticMono.GetInstance().StartCoroutine(StartSound(a_Delay));
	}

	private IEnumerator StartSound(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);

		if(m_Target == null)
			yield break;

		m_Target.Play();

		// Looping clips get no finish check and play until Stop is called; the check runs on this
		// object, so it ends if the object is disabled.
		if(m_Target.loop == false && m_Target.gameObject.activeInHierarchy)
			StartCoroutine(StartCheckingForFinish());
	}

    private IEnumerator StartCheckingForFinish()
    {
    	while(m_Target.isPlaying)
    	{
    		yield return null;
    	}	
    	
    	if(CompletedPlayEvent != null)
    		CompletedPlayEvent(this);

    	Stop();
    }

	public void Stop()
	{
		m_Target.Stop();
		m_Target.clip = null;
		m_Target.volume = 1f;

		if(m_SourcePool != null)
		{
			this.transform.parent = m_SourcePool;
			m_SourcePool = null;
		}

		AudioHelper.OnMusicVolumeChanged -= OnVolumeChange;
		AudioHelper.OnSFXVolumeChanged -= OnVolumeChange;
		AudioHelper.OnDialogueVolumeChanged -= OnVolumeChange;

		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		AudioHelper.OnMusicVolumeChanged -= OnVolumeChange;
		AudioHelper.OnSFXVolumeChanged -= OnVolumeChange;
		AudioHelper.OnDialogueVolumeChanged -= OnVolumeChange;

		if(m_SourcePool != null)
		{
			// Started through StaticMono because Unity will not start a coroutine on an inactive
			// GameObject, and the hierarchy can't be changed while the object is being
			// deactivated, so the parent is set a frame later.
			StaticMono.GetInstance().StartCoroutine(SetTransformParentDelayed(1));
		}
	}

	IEnumerator SetTransformParentDelayed(int a_NumFrames)
	{
		Transform t = this.transform; // it could be destroyed on this frame

		for (int i = 0; i < a_NumFrames; i++)
		{
			yield return null;
		}

		if(m_SourcePool != null && t != null)
		{
			t.parent = m_SourcePool;
			m_SourcePool = null;
		}
	}

	protected void OnVolumeChange(float a_NewVal, float a_PrevVal)
	{
		m_Target.volume = a_NewVal * m_SoundClipVolume;
	}

}
