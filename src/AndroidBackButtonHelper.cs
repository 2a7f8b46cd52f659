/*
 * Registers with the back-button manager while enabled, and the most recently enabled helper sends
 * its button message when Escape is pressed.
 */
using UnityEngine;

public class AndroidBackButtonHelper : MonoBehaviour
{
    public UIButtonMessage m_ButtonToExecute;

    /// <summary>
    /// An editor reset fills the button from a UIButtonMessage on this object.
    /// </summary>
    void Reset()
    {
        m_ButtonToExecute = GetComponent<UIButtonMessage>();
    }

    void OnEnable()
    {
        if(AndroidBackButtonManager.Instance != null)
        {
            AndroidBackButtonManager.Instance.AddToTopOfList(this);
        }
    }

    void OnDisable()
    {
        if(AndroidBackButtonManager.Instance != null)
        {
            AndroidBackButtonManager.Instance.RemoveFromList(this);
        }
    }

    public void Execute()
    {
        if (m_ButtonToExecute != null)
            m_ButtonToExecute.Send();
    }
}
