/*
 * Chooses the phone or tablet UI panel from the screen aspect ratio in Awake. Setting Device
 * switches the active panel immediately by turning the chosen one on and the other two off. Awake
 * never chooses Web. The DungeonManager is looked up in Start.
 */
using UnityEngine;

public class saUIManager : MonoBehaviour 
{	
	public enum TargetDevice	{ Phone, Tablet, Web, }				TargetDevice m_TargetDevice;
	public UIPanel				m_WebPanel;
	public UIPanel				m_iPhonePanel;
	public UIPanel				m_iPadPanel;
	
	public enum UIState			{ Paused, Unpaused, }				UIState m_CurrentState;
	
	DungeonManager	m_DungeonManager;
	
	public TargetDevice Device
	{
		// The setter applies the panel at once, so the ChangeUIPanel call at the end of Awake
		// repeats the same switch.
		set { m_TargetDevice = value; ChangeUIPanel(); }
	}
	
	void Awake()
	{
		// Example: 960x640 gives 1.5, which selects Phone, and 1136x640 gives about 1.78, which
		// selects Tablet.
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		if ( aspectRatio < 1.55f )
		{
			Device = TargetDevice.Phone;
		}
		else
		{
			Device = TargetDevice.Tablet;;
		}
		
		ChangeUIPanel();
	}
	
	// Use this for initialization
	void Start ()
	{
		// Looked up in Start, after every object's Awake has run.
		m_DungeonManager = FindObjectOfType(typeof(DungeonManager)) as DungeonManager;
	}
	
	/// <summary>
	/// Activates the panel for the target device and deactivates the others.
	/// </summary>
	private void ChangeUIPanel()
	{
		switch (m_TargetDevice)
		{
		case TargetDevice.Phone:
	        m_WebPanel.gameObject.SetActiveRecursively(false);
	        m_iPadPanel.gameObject.SetActiveRecursively(false);
	        m_iPhonePanel.gameObject.SetActiveRecursively(true);
			break;
			
		case TargetDevice.Tablet:
	        m_WebPanel.gameObject.SetActiveRecursively(false);
	        m_iPhonePanel.gameObject.SetActiveRecursively(false);
	        m_iPadPanel.gameObject.SetActiveRecursively(true);
			break;

		case TargetDevice.Web:
	        m_iPhonePanel.gameObject.SetActiveRecursively(false);
	        m_iPadPanel.gameObject.SetActiveRecursively(false);
	        m_WebPanel.gameObject.SetActiveRecursively(true);
			break;
		}
	}
}
