/*
 * Each frame eases this object toward its parent's world position by a fixed fraction of the
 * remaining gap. With m_SmoothFactor 10 at 60 fps that is about 16 percent per frame.
 */
using UnityEngine;

/// <summary>
/// This interpolates network movement updates so that the player moves more smoothly.
/// </summary>
public class PlayerMovementInterpolator : MonoBehaviour
{
    public float m_SmoothFactor = 10.0f;

    protected Vector3 m_OldWorldposition;
    protected Transform m_Transform;
    protected Transform m_ParentTransform;

    protected void OnEnable()
    {
        m_Transform = transform;
        m_ParentTransform = m_Transform.parent;
        m_OldWorldposition = new Vector3( m_Transform.position.x, m_Transform.position.y, m_Transform.position.z );
    }

    protected void Update()
    {
        if(!m_OldWorldposition.Equals(m_ParentTransform.position))
        {
            m_Transform.position = Vector3.Lerp( m_OldWorldposition, m_ParentTransform.position, Time.deltaTime * m_SmoothFactor );
            m_OldWorldposition = new Vector3( m_Transform.position.x, m_Transform.position.y, m_Transform.position.z );
        }
    }

    /// <summary>
    /// Makes the next Update interpolate from the object's current world position instead of the
    /// last stored one.
    /// </summary>
    public void SnapToRealPosition()
    {
        m_OldWorldposition = m_Transform.position;
    }
}
