/*
 * Drives a short-lived slide: each frame the rigidbody gets a forward impulse. The object removes
 * itself with a teleport effect once it has slowed below 7 units per second after the first
 * quarter second, or after one second at most.
 */
using System.Collections;

using UnityEngine;

public class PenguinSlideInstance : MonoBehaviour
{
    public Rigidbody m_Rigidbody; 
    protected Transform m_Transform;
    protected Vector3 m_OldPosition;
    protected float m_Timer;

    protected void Start()
    {
        m_Transform = transform;
        m_OldPosition = m_Transform.position;

        StartCoroutine(DelayedDestroy());
    }

    protected void Update()
    {
        m_Rigidbody.AddForce(m_Transform.forward, ForceMode.Impulse);

        // The quarter-second grace lets impulses build speed before the slowdown check applies.
        if (m_Timer > 0.25f)
        {
            if (m_Rigidbody.velocity.magnitude < 7)
            {
                this.Die();
            }
        }

        m_OldPosition = m_Transform.position;
        m_Timer += Time.deltaTime;
    }

    protected IEnumerator DelayedDestroy()
    {
        yield return new WaitForSeconds(1);
        this.Die();
    }

    protected void Die()
    {
        Skill_2.ShowPetQuickTeleportEffect(m_Transform, false);
        Destroy(this.gameObject);
    }
}
