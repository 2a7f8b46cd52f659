/*
 * On wake, in any multiplayer scene or the courtyard, shows the chat object and the real-time chat
 * button, and hides the chat button and chat key, skipping any unassigned optional object.
 */
using UnityEngine;

public class ChatManager : MonoBehaviour 
{
	public GameObject m_ChatObject;
	public GameObject m_ChatButton;
	public GameObject m_ChatKey;
	public GameObject m_RealTimeChatButton;
	// Use this for initialization
	void Awake () 
	{
		if(Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) || Helper.InCourtyardScene())
		{
			m_ChatObject.SetActive(true);
			if(m_RealTimeChatButton != null)
				m_RealTimeChatButton.SetActive(true);
		
			if(m_ChatButton != null)
				m_ChatButton.SetActive(false);
			
			if(m_ChatKey != null)
				m_ChatKey.SetActive(false);
		}
	}
}
