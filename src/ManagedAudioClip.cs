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
	public ManagedAudioClip(AudioClip c, string t, int p){
		audioClip = c;
		audioTag = t;
		// Zero or negative priority becomes 1; p = -3 gives 1.
		priority = p > 0 ? p : 1;
	}
}
