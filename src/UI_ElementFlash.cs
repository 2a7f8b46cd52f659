/*
 * Blinks the linked element while the chat box reports an unread message, and keeps it hidden
 * otherwise. The phase comes from Time.time each frame, so the blink keeps no state of its own.
 */
using UnityEngine;

public class UI_ElementFlash : MonoBehaviour
{
    public GameObject m_FlashOnElement;

	void Start () 
    {
        // Only logs here; Update then returns early every frame.
        if (m_FlashOnElement == null)
        {
            Debug.Log("[" + gameObject.name + "] No UI element has been linked!");
            return;
        }
	}

	void Update () 
    {
        if (m_FlashOnElement == null)
        {
            return;
        }

        // Without a chat box the element keeps its last state.
        if (ChatBoxManager.Instance == null)
        {
            return;
        }

        if (!ChatBoxManager.Instance.m_bNewMessageReceived)
        {
            m_FlashOnElement.SetActive(false);
            return;
        }

        //Example: the element will first be hidden for 1.4 seconds, then it will be shown for 0.4 seconds
        if (Time.time % 1.8f < 1.4f)
        {
            m_FlashOnElement.SetActive(false);
        }
        else
        {
            m_FlashOnElement.SetActive(true);
        }
	}
}
