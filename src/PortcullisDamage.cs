using UnityEngine;

/// <summary>
/// Health for a gate, on a child of the PortcullisBehaviour, that drops only while the gate is
/// fully lifted.
/// </summary>
public class PortcullisDamage : MonoBehaviour
{
    private PortcullisBehaviour m_PortcullisBehaviour;
    public float m_health = 1500.0f;

	private void Start ()
    {
        this.m_PortcullisBehaviour = transform.parent.GetComponent<PortcullisBehaviour>();
	}

    public void GetDamage(float damage)
    {
        if(this.m_PortcullisBehaviour.IsLifted())
            this.m_health -= damage;
    }	

	public void Update ()
    {	
        // Strictly below zero: exactly 0 health does not break it. Health is only clamped to 0, so
        // after a repair the next hit breaks the gate again.
        if(this.m_health < 0)
        {
            this.m_PortcullisBehaviour.DestroyPortcullis();
            this.m_health = 0.0f;
        }
	}
}
