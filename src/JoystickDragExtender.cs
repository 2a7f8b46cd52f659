/*
 * Forwards NGUI drag messages received on its own GameObject to the assigned joystick.
 */
using UnityEngine;

public class JoystickDragExtender : MonoBehaviour
{
    public Joystick m_Joystick;

    private void OnDrag(UnityEngine.Vector2 delta)
    {
        this.m_Joystick.OnDrag(delta);
    }
}
