/*
 * Copies a target transform's position onto this object each frame, and its rotation unless
 * m_DontFollowRotation is set. The component turns itself off when enabled without a target, and
 * SetTarget turns it back on.
 */
using UnityEngine;

public class scrFollower_Transform : MonoBehaviour
{
    public Transform target;
    public bool m_DontFollowRotation = false;

    /// <summary>
    /// Setting this moves following from Update to LateUpdate; no FixedUpdate is involved.
    /// </summary>
    public bool m_UseFixedUpdate = false;

    // The transform component of this object
    protected Transform m_Transform;
    
    private void Awake()
    {
        m_Transform = transform;
    }

    void OnEnable()
    {
        if (target == null)
        {
            // Disabling stops both Update and LateUpdate from running until SetTarget enables the
            // component again.
            enabled = false;
        }
    }

    public void SetTarget(Transform a_Target)
    {
        target = a_Target;
        enabled = true;
    }

    protected void Update()
    {
        if (!m_UseFixedUpdate)
        {
            Follow();
        }
    }

    protected void LateUpdate()
    {
        if (m_UseFixedUpdate)
        {
            Follow();
        }
    }

    protected void Follow()
    {
        if (target != null)
        {
            m_Transform.position = target.position;
            if (!m_DontFollowRotation)
            {
                m_Transform.rotation = target.rotation;
            }
        }
    }
}
