/*
 * Blocks mouse-driven player movement while this UI element is held down. Pressing cancels pending
 * mouse orders and registers a blocker, and releasing removes it.
 */
using UnityEngine;
public class CancelMovementIfPressed : MonoBehaviour
{
    public static bool m_IsEnabled = true;

    public CancelMovementIfPressed()
	{
	}

    void OnPress(bool isDown) 
    {
        
        if (m_IsEnabled && PlayerCombatant.m_Instance != null)
        {
            if (isDown)
            {
                PlayerCombatant.m_Instance.CancelMouseInputOrders();
                PlayerCombatant.AddMouseMovementBlocker(this, false);
            }
            else
            { 
                PlayerCombatant.RemoveMouseMovementBlocker(this); 
            }
        }
    }

    /// <summary>
    /// Removing the blocker on disable or destroy keeps it from outliving the object when a release
    /// never arrives.
    /// </summary>
    void OnDisable()
    {
        if(PlayerCombatant.m_Instance != null)
            PlayerCombatant.RemoveMouseMovementBlocker(this);
    }

    void OnDestroy()
    {
        if (PlayerCombatant.m_Instance != null)
            PlayerCombatant.RemoveMouseMovementBlocker(this);
    }
}
