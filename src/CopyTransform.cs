/*
 * Makes this object follow a target transform every frame, copying whichever of world position,
 * local position, local rotation and local scale are switched on.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour
{
    public Transform m_Target;
    private Transform m_MyTransform;
    public bool m_CopyWorldPosition = true;
    public bool m_CopyLocalPosition = false;
    public bool m_CopyLocalRotation = false;
    public bool m_CopyLocalScale = false;

    void Awake()
    {
        m_MyTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is copied while the target is unassigned.
        if (m_Target == null || m_MyTransform == null)
            return;

        if (m_CopyLocalPosition == true)
            m_MyTransform.localPosition = m_Target.localPosition;

        // World position is applied after local position, so when both are enabled the world
        // position wins.
        if (m_CopyWorldPosition == true)
            m_MyTransform.position = m_Target.position;

        if (m_CopyLocalRotation == true)
            m_MyTransform.localRotation = m_Target.localRotation;

        if (m_CopyLocalScale == true)
            m_MyTransform.localScale = m_Target.localScale;
    }
}
