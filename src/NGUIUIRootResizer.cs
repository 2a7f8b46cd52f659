/*
 * On enable, raises the UIRoot manual height for screens narrower than m_AspectRatio: at 4:3, 640
 * × 1.5 / 1.333 gives 720.
 */
using UnityEngine;

public class NGUIUIRootResizer : MonoBehaviour 
{
	public int m_DefaultHeight = 640;
	public float m_AspectRatio = 1.5f;
	
	private void OnEnable()
	{
		UIRoot uiRoot = gameObject.GetComponent<UIRoot>();
		
		if (uiRoot != null)
		{
			float aspectRatio = (float)Screen.width / (float)Screen.height;
			
			if (aspectRatio < m_AspectRatio)
			{
				float newHeight = m_DefaultHeight * (m_AspectRatio / aspectRatio);
				uiRoot.manualHeight = (int)newHeight;
			}
		}
	}
}
