/*
 * Holds an audio clip with a tag, a priority and a compression flag; the three-argument
 * constructor leaves compressed at its default of true.
 */
using UnityEngine;
[System.Serializable]
public class ManagedAudioClip : Component
{
	public AudioClip audioClip;
	public string audioTag;
	public float priority;
	public bool compressed = true;
	
	public ManagedAudioClip(){
		
	}
	public ManagedAudioClip(AudioClip a_Clip, string a_Tag, int a_Priority){
		audioClip = a_Clip;
		audioTag = a_Tag;
		// Zero or negative priority becomes 1; a_Priority = -3 gives 1.
		priority = a_Priority > 0 ? a_Priority : 1;
	}
}
