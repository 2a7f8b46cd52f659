/*
 * On its first Update, shows or hides this object and its children depending on the current game
 * section. ShowObject and HideObject can override that later.
 */
using UnityEngine;

public class HideObjectSpecial : MonoBehaviour 
{
    public bool m_ShowObject;
    public int m_SectionToShow;
    private bool m_FirstFrame;

    void Update()
    {
        if(!m_FirstFrame)
        {
            // A section of -1 always shows the object; when the sections differ, m_ShowObject
            // keeps its inspector value.
            if(adv_QuestManager.m_QuestManager.GetGameSection(string.Empty) == m_SectionToShow || m_SectionToShow == -1)
                m_ShowObject = true;
            gameObject.SetActiveRecursively(m_ShowObject);
            m_FirstFrame = true;
        }
    }

    public void ShowObject()
    {
        m_ShowObject = true;
        gameObject.SetActiveRecursively(m_ShowObject);
    }

    public void HideObject()
    {
        m_ShowObject = false;
        gameObject.SetActiveRecursively(m_ShowObject);
    }
}
