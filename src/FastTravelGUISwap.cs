/*
 * Each animation end toggles every listed UIButtonPlayAnimation, switching enabled ones off and
 * disabled ones on.
 */
using UnityEngine;

public class FastTravelGUISwap : MonoBehaviour
{
    public UIButtonPlayAnimation[] m_UIButtonPlayAnimations;

	void OnAnimationEnd()
    {
        for (int i = 0; i < m_UIButtonPlayAnimations.Length; ++i)
        {
            m_UIButtonPlayAnimations[i].enabled = !m_UIButtonPlayAnimations[i].enabled;
        }
    }
}
