using UnityEngine;

[AddComponentMenu("Sample Studio/Avatar/HoverToZoom")]

//attach this script to a UI element with a collider
//this script plays a zoom animation whenever the UI element is hovered
public class ccHoverToZoom : MonoBehaviour 
{
    public Animation m_Animation;
    public AnimationClip m_ZoomIn;
    public AnimationClip m_ZoomOut;
    
    public RotateAvatar m_RotateAvatar;

	// used to avoid actions overlapping
	private static bool m_ZoomingIn = false;
	
	// determines if this avatar zooms in when hovered or out when hovered
	public bool m_ZoomInField = true;

	//if we are hovered
    void OnHover(bool isOver)
    {
		if(isOver)
		{
			if(m_ZoomInField && m_ZoomingIn == false)
			{
				// Mark we're zooming in.
				m_ZoomingIn = true;

                // Zooming in also resets the avatar's rotation when a RotateAvatar is assigned.
                m_Animation.CrossFade(m_ZoomIn.name, 0.3f);

                if (m_RotateAvatar != null)
                {
                    m_RotateAvatar.Reset();
                }
			}
			else if(m_ZoomInField == false && m_ZoomingIn)
			{
				// Mark we're zooming out.
				m_ZoomingIn = false;

                m_Animation.CrossFade(m_ZoomOut.name, 0.3f);
			}
		}
	}
}
