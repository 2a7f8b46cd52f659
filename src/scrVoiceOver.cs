/*
 * Plays voice clips per race under a shared 5-second throttle. Each VoiceOverData holds a clip
 * count for each type, in type order, so one type's clips start where the earlier types' clips
 * end.
 */
using UnityEngine;

[System.Serializable]
public class VoiceOverData {
	public scrAudioMute voice;
	public int[] counts;
}

public class scrVoiceOverManager : MonoBehaviour {
	
	public VoiceOverData[] voices;
	protected float lastPlayTime;

	// Use this for initialization
	void Start () {
		lastPlayTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void PlayVoiceOver (VoiceOverRace race, VoiceOverType type, float delay, bool always) {
		VoiceOverData thisData = voices[(int)race];
		
		// A type with no clips returns before the throttle, so lastPlayTime is left alone.
		if (thisData.counts[(int) type] == 0) {
			return;
		}
		
		if (!always && Time.time - lastPlayTime < 5f) {
			return;
		}
		
		// Updated even when always is set, so a forced line also holds off normal ones for 5
		// seconds.
		lastPlayTime = Time.time;

		int baseIndex = 0;
		for (int i = 0; i < (int)type; ++i) {
			baseIndex += thisData.counts[i];
		}
		// Random.value can be 1, so subtracting .001 keeps the floor below the count. With counts
		// {2,3,1} and type 1, the base is 2 and the index lands in 2 to 4.
		int targetIndex = Mathf.FloorToInt(Random.value * (thisData.counts[(int) type] - .001f));
		
		if (delay == 0f) {
			thisData.voice.PlaySFX(baseIndex + targetIndex);
		} else {
			thisData.voice.PlaySFXDelayed(baseIndex + targetIndex, delay);
		}
	}
	
	public void PlayVoiceOverIndexed(VoiceOverRace race, int index, float delay, bool always) {
		VoiceOverData thisData = voices[(int)race];
		
		if (!always && Time.time - lastPlayTime < 5f) {
			return;
		}
		
		lastPlayTime = Time.time;

		if (delay == 0f) {
			thisData.voice.PlaySFX(index);
		} else {
			thisData.voice.PlaySFXDelayed(index, delay);
		}	
	}
}
