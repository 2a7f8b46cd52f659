/*
 * Shows a blocking save-failed popup with the game paused, lets the player retry through a
 * caller-supplied callback, and then restores the earlier camera and panel states. ShowPopup
 * records those states and sets Time.timeScale to 0. While the popup is shown, Update forces the
 * popup layout every frame. FinishSaveRetry or ContinueAnyway undo it.
 */
using UnityEngine;

public class GameSaveBrokenPopup : MonoBehaviour {
	static GameSaveBrokenPopup m_Instance;
	
	public GameObject m_Camera;
	public GameObject m_LoadingScreenParent;
	public GameObject m_PopupParent;
	public GameObject m_PopupShowParent;
	public GameObject[] m_HideWhenRetrying;
	public GameObject[] m_ShowWhenRetrying;
	
	private System.Action m_Callback;
	
	private bool m_ShowPopup = false;
	private bool m_CameraWasActive;
	private bool m_PopupShowParentWasActive;
	
	public static GameSaveBrokenPopup Instance
	{
		get
		{
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(GameSaveBrokenPopup)) as GameSaveBrokenPopup;
            }
			
			return m_Instance;
		}
	}
	
	void Awake()
	{
		m_Instance = this;
		m_PopupParent.SetActive(false);
	}
	
	void Update()
	{
		// Reasserts the popup layout every frame in case other code toggles these objects while it
		// is up; Update still runs with timeScale at 0.
		if (m_ShowPopup)
		{
			if (m_LoadingScreenParent.activeInHierarchy)
			{
				m_LoadingScreenParent.SetActive(false);
			}
			
			if (!m_Camera.activeInHierarchy)
			{
				m_Camera.SetActive(true);
			}
			
			if (!m_PopupParent.activeInHierarchy)
			{
				m_PopupParent.SetActive(true);
			}
			
			if (!m_PopupShowParent.activeInHierarchy)
			{
				m_PopupShowParent.SetActive(true);
			}
		}
	}
	
	void _ShowPopup(System.Action a_Callback)
	{
		// Saved before forcing the camera on so the closing methods can put it back as it was.
		m_CameraWasActive = m_Camera.activeSelf;
		m_Camera.SetActive(true);
		
		Reset();
		
		m_LoadingScreenParent.SetActive(false);
		m_PopupParent.SetActive(true);
		m_PopupShowParentWasActive = m_PopupShowParent.activeSelf;
		m_PopupShowParent.SetActive(true);
		
		Time.timeScale = 0;
		
		m_ShowPopup = true;
		m_Callback = a_Callback;
	}
	
	public static void ShowPopup(System.Action a_Callback)
	{
		// Reads the field rather than Instance, so nothing happens until an instance's Awake has
		// run.
		if (m_Instance != null)
		{
			m_Instance.gameObject.SetActive(true);
			m_Instance._ShowPopup(a_Callback);
		}
	}
	
	void RefreshPage()
	{
		
	}
	
	void RetrySaving()
	{
		Debug.Log("Retrying to save the game...");
		
		foreach (GameObject hide in m_HideWhenRetrying)
		{
			hide.SetActive(false);
		}
		foreach (GameObject show in m_ShowWhenRetrying)
		{
			show.SetActive(true);
		}
		
		// The callback is kept after it runs, so each retry press calls it again.
		if (m_Callback != null)
		{
			m_Callback();
		}
	}
	
	void Reset()
	{
		foreach (GameObject hide in m_HideWhenRetrying)
		{
			hide.SetActive(true);
		}
		foreach (GameObject show in m_ShowWhenRetrying)
		{
			show.SetActive(false);
		}
	}
	
	public void FinishSaveRetry()
	{
		Time.timeScale = 1;
		m_ShowPopup = false;
		
		// Unlike ContinueAnyway, this also puts the retry widgets back to their pre-retry state.
		Reset();
		
		m_PopupParent.SetActive(false);
		m_PopupShowParent.SetActive(m_PopupShowParentWasActive);
		m_LoadingScreenParent.SetActive(true);
		
		m_Camera.SetActive(m_CameraWasActive);
	}
	
	void ContinueAnyway()
	{
		Time.timeScale = 1;
		m_ShowPopup = false;
		
		m_PopupParent.SetActive(false);
		m_PopupShowParent.SetActive(m_PopupShowParentWasActive);
		m_LoadingScreenParent.SetActive(true);
		
		m_Camera.SetActive(m_CameraWasActive);
	}
}
