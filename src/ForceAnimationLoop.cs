/*
 * Sets the Animation component's default clip to loop when the object starts, and logs an error if
 * there is no Animation component.
 */
using UnityEngine;

public class ForceAnimationLoop : MonoBehaviour
{
    private Animation m_Animation;

	// Use this for initialization
	void Start ()
	{
        m_Animation = GetComponent<Animation>();
        if (m_Animation == null)
        {
            Debug.LogError("No animation found.");
            return;
        }

        m_Animation.clip.wrapMode = WrapMode.Loop;
	}
}
