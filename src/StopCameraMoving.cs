/*
 * When this object is pressed, LairCustomiser.m_FurnitureButtonDown is set on the following
 * LateUpdate through a static flag shared by all instances.
 */
using UnityEngine;

public class StopCameraMoving : MonoBehaviour 
{
	private static bool m_SetNextFrame = false;

	void LateUpdate() 
	{
		if(m_SetNextFrame == true)
		{
			LairCustomiser.m_FurnitureButtonDown = true;
			m_SetNextFrame = false;
		}
	}

	void OnPress(bool isDown) 
	{
		if (isDown == true)
		{
			m_SetNextFrame = true;
		}
	}
}
