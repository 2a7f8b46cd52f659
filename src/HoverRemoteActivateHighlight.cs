/*
 * Switches outline highlighting on every NPCOutline in m_Highlights on while the pointer hovers
 * over this object, and off when it leaves, through the OnHover(isOver) message. m_Disabled
 * suppresses the hover response. ToggleDisable sets that flag and also switches the colliders on
 * the highlighted objects.
 */
using System;
using UnityEngine;

public class HoverRemoteActivateHighlight : MonoBehaviour
{
    public NPCOutline[] m_Highlights;

    public bool m_Disabled = false;

    public bool m_IsEnabled = true;

    public event Action<GameObject[]> TurnedOn;

    void OnHover(bool isOver)
    {
        if (m_Highlights != null && !m_Disabled)
        {
            if (isOver)
            {
                for (int i = 0; i < m_Highlights.Length; i++)
                {
                    m_Highlights[i].TurnOnHighlighting();
                }
            }
            else
            {
                for (int i = 0; i < m_Highlights.Length; i++)
                {
                    m_Highlights[i].TurnOffHighlighting();
                }
            }
        }
    }

    public void SetEnabled(bool a_Enabled)
    {
        m_IsEnabled = a_Enabled;
    }

    public void ToggleDisable(bool a_DisableState)
    {
        // Only acts when the state actually changes. Each collider is enabled exactly when
        // highlighting is not disabled.
        if (m_Disabled != a_DisableState)
        {
            m_Disabled = a_DisableState;

            for (int i = 0; i < m_Highlights.Length; i++)
            {
                m_Highlights[i].gameObject.GetComponent<Collider>().enabled = !m_Disabled;
            }
        }
    }
}
