/*
 * Colours a combatant's selection ring, pointer, map icon and health-bar text for friendly or
 * hostile status, and switches its collider. When the ring and pointer are not assigned, they are
 * found by child name under the parent object, both in Awake and again in ToggleFriendly, so the
 * toggle still works if it runs before Awake. Friendly turns the collider off and hostile turns it
 * on.
 */
using UnityEngine;

public class SelectionRingID : MonoBehaviour
{
    public Combatant m_Combatant;
    public GameObject m_Ring;
    public GameObject m_Pointer;
    public Collider m_Collider;
    public UISprite m_MapIcon;

	void Awake()
	{
		if (m_Ring == null || m_Pointer == null)
		{
			// Walks every Transform under the parent, including the parent and this object, and
			// takes the first match for each of "circle" and "pointer"; a field that is already
			// assigned is not replaced.
			foreach (Transform _Transform in this.transform.parent.gameObject.GetComponentsInChildren<Transform>())
			{
				if (m_Ring == null)
				{
					if (_Transform.gameObject.name == "circle")
						m_Ring = _Transform.gameObject;
				}
				
				if (m_Pointer == null)
				{
					if (_Transform.gameObject.name == "pointer")
						m_Pointer = _Transform.gameObject;
				}
			}
		}
		// Overwritten from this object even if a collider was assigned in the inspector.
		m_Collider = gameObject.GetComponent<Collider>();
	}

    public void ToggleFriendly(bool a_Friendly)
	{
		if (m_Ring == null || m_Pointer == null)
		{
			foreach (Transform _Transform in this.transform.parent.gameObject.GetComponentsInChildren<Transform>())
			{
				if (m_Ring == null)
				{
					if (_Transform.gameObject.name == "circle")
						m_Ring = _Transform.gameObject;
				}
				
				if (m_Pointer == null)
				{
					if (_Transform.gameObject.name == "pointer")
						m_Pointer = _Transform.gameObject;
				}
			}
		}

        if (a_Friendly)
        {		
            if(m_Ring != null)
				m_Ring.GetComponent<Renderer>().material.color = Color.green;

            if(m_Pointer != null)
				m_Pointer.GetComponent<Renderer>().material.color = Color.green;
			
            if(m_Collider == null)
				m_Collider = gameObject.GetComponent<Collider>();

            if (m_MapIcon != null)
                m_MapIcon.color = Color.green;

            // One fixed Color32 goes to both the heading label and the bar's foreground sprite,
            // and the hostile branch writes a second fixed Color32 to the same two places.
            if (m_Combatant != null && m_Combatant.healthBar.headingLabel != null)
            {
                m_Combatant.healthBar.headingLabel.color = new Color32()
                {
                    r = 85,
                    g = 188,
                    b = 81,
                    a = 255
                };
                m_Combatant.healthBar.guiBar.foreground.gameObject.GetComponent<UIFilledSprite>().color = new Color32()
                {
                    r = 85,
                    g = 188,
                    b = 81,
                    a = 255
                };
            }
			
			// Friendly units keep the collider off until the hostile branch turns it back on.
			m_Collider.enabled = false;
		}
        else
        {
			if(m_Collider == null)
				m_Collider = gameObject.GetComponent<Collider>();
			
			m_Collider.enabled = true;
			
			if(m_Ring != null)
				m_Ring.GetComponent<Renderer>().material.color = Color.red;
			
			if(m_Pointer != null)
				m_Pointer.GetComponent<Renderer>().material.color = Color.red;

            if (m_MapIcon != null)
                m_MapIcon.color = Color.red;
			
			if(m_Combatant != null && m_Combatant.healthBar.headingLabel != null)
            {
                m_Combatant.healthBar.headingLabel.color = new Color32()
                {
                    r = 231,
                    g = 112,
                    b = 112,
                    a = 255
                };
                m_Combatant.healthBar.guiBar.foreground.gameObject.GetComponent<UIFilledSprite>().color = new Color32()
                {
                    r = 231,
                    g = 112,
                    b = 112,
                    a = 255
                };
            }
        }
    }
}
