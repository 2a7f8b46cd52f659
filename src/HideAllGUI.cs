/*
 * Toggles the NGUI-layer camera and its UICamera input component whenever the keyboard input typed
 * so far ends with a fixed code. This hides or restores all GUI drawn by that camera. The static
 * CameraEnabled flag exposes the current state to other code.
 */
using UnityEngine;

public class HideAllGUI : MonoBehaviour
{
	private const string CHEAT_PASSWORD = "IMNOTJANEDOE";
	private string m_CheatEnteredString;

	private Camera m_NGUICamera;

	private static bool m_CameraEnabled = true;

	public static bool CameraEnabled
	{
		get { return m_CameraEnabled; }
	}

	private void Update()
	{
		string _Input = Input.inputString;

		if(!string.IsNullOrEmpty(_Input))
		{
			// Each frame's characters are appended, so the code can be typed across several
			// frames. The buffer is emptied only after a match.
			m_CheatEnteredString += _Input;

			if(m_CheatEnteredString.EndsWith(CHEAT_PASSWORD))
			{
				if(m_CameraEnabled)
				{
					DoHideAllGUI();
				}
				else
				{
					DoShowAllGUI();
				}

				m_CheatEnteredString = string.Empty;
			}
		}
	}

	private void DoHideAllGUI()
	{
		m_NGUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
		m_NGUICamera.enabled = false;
		UICamera _UICamera = m_NGUICamera.GetComponent<UICamera>();
		if(_UICamera != null)
		{
			_UICamera.enabled = false;
		}

		m_CameraEnabled = false;
	}

	private void DoShowAllGUI()
	{
		if(m_NGUICamera == null)
		{
			m_NGUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
		}
		m_NGUICamera.enabled = true;
		UICamera _UICamera = m_NGUICamera.GetComponent<UICamera>();
		if(_UICamera != null)
		{
			_UICamera.enabled = true;
		}

		m_CameraEnabled = true;
	}
}
