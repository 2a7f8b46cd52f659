/*
 * Draws a sphere gizmo of m_Radius at the object's position in the editor scene view, in m_Color.
 */
using UnityEngine;

public class DrawGizmoInEditor : MonoBehaviour
{
    public Color m_Color = Color.white;
    public float m_Radius = 1.0f;

    void OnDrawGizmos()
    {
        Color originalColor = Gizmos.color;
        Gizmos.color = m_Color;

        Gizmos.DrawSphere(transform.position, m_Radius);

        // Restoring the colour leaves later gizmo drawing unaffected.
        Gizmos.color = originalColor;
    }
}
