/*
 * One selectable gesture entry that stores its manager and GestureType and enlarges and yellows
 * its label while hovered.
 */
using UnityEngine;

public class SingleGestureGUI : MonoBehaviour 
{
    protected MultiplayerGesturesManager m_Manager;
    public UILabel m_GestureLabel;

    public GestureType m_GestureType;

    protected Vector3 m_OriginalTextSize = Vector3.zero;

    public void Initialise(MultiplayerGesturesManager a_Manager,GestureType a_GestureType, string a_DisplayText = "" )
    {
        // Captures the label scale only once, so a later Initialise during a hover does not store
        // the enlarged size.
        if(m_OriginalTextSize == Vector3.zero)
            m_OriginalTextSize = m_GestureLabel.transform.localScale;

        m_Manager = a_Manager;
        m_GestureType = a_GestureType;

        // An empty display text keeps the label's existing text.
        if(a_DisplayText != string.Empty)
        {
            m_GestureLabel.text = a_DisplayText;
        }
    }

    public void HoveredOnto()
    {
        m_GestureLabel.color = Color.yellow;
        // Scales from the stored original, so repeated hovers do not compound: 1.6 times the
        // original each time.
        m_GestureLabel.transform.localScale = m_OriginalTextSize * 1.6f;

    }

    public void HoveredOffOf()
    {
        m_GestureLabel.color = Color.white;
        m_GestureLabel.transform.localScale = m_OriginalTextSize;
    }
}
