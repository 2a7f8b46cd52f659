/*
 * Reloads the currently loaded level by name through JALVIBEXApplication.LoadLevel.
 */
using UnityEngine;

public class scrReloadLevel : MonoBehaviour
{
	void ReloadLevel()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
		}
		
		scrAudioSequencer audioSeq = FindObjectOfType(typeof(scrAudioSequencer)) as scrAudioSequencer;
		
		JALVIBEXApplication.LoadLevel(JALVIBEXApplication.loadedLevelName);
	}
}
