/*
 * Gives static access to one AudioListener: Awake registers the latest instance, and
 * EnableListener and DisableListener do nothing when no instance or listener is set.
 */
using UnityEngine;

public class PersistentAudioListener : MonoBehaviour
{
	public static PersistentAudioListener m_Instance = null;

	public AudioListener m_Listener = null;

	private void Awake()
	{
		m_Instance = this;
	}

	public static void EnableListener()
	{
		if(m_Instance != null && m_Instance.m_Listener != null)
			m_Instance.m_Listener.enabled = true;
	}

	public static void DisableListener()
	{
		if(m_Instance != null && m_Instance.m_Listener != null)
			m_Instance.m_Listener.enabled = false;
	}
}
