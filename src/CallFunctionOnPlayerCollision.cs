/*
 * Sends a named message to the target object the first time a collider tagged with m_PlayerTag
 * enters this trigger, and never again.
 */
using UnityEngine;

public class CallFunctionOnPlayerCollision : MonoBehaviour
{

	public GameObject m_TargetGameObject;
	public string m_TargetFunction;
    public string m_PlayerTag = "Player";
	
	private bool m_HasTriggered;
	
	
	void OnTriggerEnter(Collider a_Other)
	{
        if (a_Other.tag == m_PlayerTag)
		{
		    Trigger();
		}
	}

    void Trigger()
	{
		if (!m_HasTriggered)
		{
		    // The flag is set before the target check, so an unassigned target or empty function
		    // name still uses up the single trigger.
		    m_HasTriggered = true;
			
			if (m_TargetGameObject != null && !string.IsNullOrEmpty(m_TargetFunction))
			{
				m_TargetGameObject.SendMessage(m_TargetFunction);
			}
		}
	}
}
