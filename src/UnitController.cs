/*
 * Holds a unit's state and caches its transform for callers.
 */
using UnityEngine;

public class UnitController : MonoBehaviour 
{
    private AnimationEventSystem m_AnimationEventSystem;
    private UnitControllerState m_State;
    private Transform m_Transform;

    private AudioClip[] m_OnHit;
    private AudioClip[] m_OnAttack;
    private AudioClip[] m_OnSpawn;
    private AudioClip[] m_OnDeath;

	public UnitControllerState GetState() { return m_State; }
    public Transform GetTransform() { return m_Transform; }

    void Awake()
    {
        // Set once here, so GetTransform returns null if called before Awake.
        m_Transform = transform;
    }
}
