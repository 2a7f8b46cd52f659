using UnityEngine;

public class AudioListenerSwapper : MonoBehaviour
{
	void Start()
	{
		// The persistent listener is turned off first, so the scene's own enabled listener is the
		// one NGUI picks.
		PersistentAudioListener.DisableListener();

		// Find all listeners.
		AudioListener[] listeners = (AudioListener[])FindObjectsOfType(typeof(AudioListener));

		// Go through each of them.
		foreach (AudioListener listener in listeners)
		{
			// Is this one enabled?
			if (listener.enabled)
			{
				// Make it act as if it were the listener in NGUI.
				// This way NGUI will use it to calculate volume
				// (the built-in Unity listener will be ignored).
				NGUITools.mListener = listener;
			}
		}
	}
	
	void OnDestroy()
	{
		// Hands audio back to the persistent listener once this scene object is gone.
		PersistentAudioListener.EnableListener();

		// Reset NGUI's listener here
		NGUITools.mListener = PersistentAudioListener.m_Instance.m_Listener;
	}
}
