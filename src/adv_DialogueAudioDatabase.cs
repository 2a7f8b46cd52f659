/*
 * Maps voice-over filenames to clip entries set in the inspector and loads the matching AudioClip
 * on request, or passes the request to another database when audio is shared. Start builds the
 * index GetSound reads, so GetSound needs Start to have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class AudioInfo
{
	public string m_CharTag;
	public string m_Filename;
}

[RequireComponent(typeof(adv_DialogueTree))]
public class adv_DialogueAudioDatabase : MonoBehaviour 
{
	public string m_AudioDirectory = "VoiceOvers/";
	public bool m_SharedAudio;
	public AudioInfo[] m_SoundLibrary;
	public adv_DialogueAudioDatabase m_SharedAudioDB;
	Dictionary<string, int> m_SoundDB;
	
	void Start ()
	{
		m_SoundDB = new Dictionary<string, int>();
		
		// Entries with an empty filename are skipped, and for a duplicate filename the first index
		// wins.
		for(int count = 0; count < m_SoundLibrary.Length; count++)
		{
			if(m_SoundLibrary[count].m_Filename != string.Empty)
			{
				if(!m_SoundDB.ContainsKey(m_SoundLibrary[count].m_Filename))
					m_SoundDB.Add(m_SoundLibrary[count].m_Filename, count);
			}
		}
	}
	
	public AudioClip GetSound(string _Name)
	{
		if(!m_SharedAudio)
		{
			int index;
			if(m_SoundDB.TryGetValue(_Name, out index))
			{
				// The path is directory, character tag and filename, e.g. "VoiceOvers/" + "Guard"
				// + "/" + "hello"; if that gives null, a second load puts the loaded level's name
				// between directory and tag.
				AudioClip clip = (bfsResources.Load(m_AudioDirectory + m_SoundLibrary[index].m_CharTag + "/" + m_SoundLibrary[index].m_Filename, typeof(AudioClip)) as AudioClip);
				
				if(clip == null)
				{
					clip = (bfsResources.Load(m_AudioDirectory + JALVIBEXApplication.loadedLevelName + "/" + m_SoundLibrary[index].m_CharTag + "/" + m_SoundLibrary[index].m_Filename, typeof (AudioClip)) as AudioClip);
				}
				
				return clip;
			}
			return null;
		}
		else
		{
			return m_SharedAudioDB.GetSound(_Name);
		}
	}
}
