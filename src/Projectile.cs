using UnityEngine;

/// <summary>
/// Holds the attack, velocity, start time, range, duration and piercing flag a fired shot would
/// need. Its Unity callbacks have no bodies, so no per-frame movement or hit handling happens here.
/// </summary>
public class Projectile : MonoBehaviour
{
    public AttackInstance m_AttackInstance;
    public Vector3 m_Velocity;
    public float m_StartTime;
    public float m_MaxRange;
    public float m_Duration;
    public bool m_Piercing;

    // Use this for initialization
    void Start()
    {
	}
	
	// Update is called once per frame
	void Update()
    {
		
	}

    void OnTriggerEnter()
    {

    }

    void OnTriggerExit()
    {

    }

    void Destroy()
    {
    }
}
