/*
 * Waits m_Delay seconds after start, then saves a PNG screenshot to persistent storage and hands
 * its bytes to TutorialManager.
 */
using UnityEngine;
using System.Collections;

public class TakeTutorialScreenshotOnStartDelayed : MonoBehaviour
{
	public ScreenshotTaker m_ScreenshotTaker;
	public float m_Delay = 1f;

	// Use this for initialization
	IEnumerator Start()
	{
		yield return new WaitForSeconds(m_Delay);

		if (m_ScreenshotTaker != null)
		{
			byte[] bytes = m_ScreenshotTaker.SaveScreenshot(Application.persistentDataPath + "/" + "ScreenshotTutorial" + ".png");

			TutorialManager.m_TutorialScreenshotBytes = bytes;
		}
	}
}
