using UnityEngine;

public class SelectionRingFacing : MonoBehaviour
{
    protected Transform m_Transform;

    protected void Start()
    {
        m_Transform = this.transform;
    }

    //We use LateUpdate so the rotation of the parent is already dealt with
    protected void LateUpdate()
    {
        // Resets world rotation every frame so the ring stays level while its parent turns.
        m_Transform.rotation = Quaternion.identity;
    }
}
