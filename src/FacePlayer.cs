/*
 * Turns this object every frame to face the player around the vertical axis only and pins its
 * local height to zero.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour 
{
    private Transform m_TargetPlayerCombatant;
    private Transform m_Transform;

    public bool m_OnlyUpdateOnce = false;

    void Awake()
    {
        m_Transform = transform;
    }
    
    void Update()
    {
        if ( m_TargetPlayerCombatant == null
            && PlayerCombatant.m_Instance != null)
        {
            // Looked up each frame until a player exists, then cached.
            m_TargetPlayerCombatant = PlayerCombatant.m_Instance.transform;
        }
        if (m_TargetPlayerCombatant != null)
        {
            m_Transform.LookAt(m_TargetPlayerCombatant);
            Vector3 _Angles = m_Transform.localEulerAngles;
            // Clearing pitch and roll leaves only yaw, so the object never tilts toward a player
            // above or below it.
            _Angles.x = 0;
            _Angles.z = 0;
            m_Transform.localEulerAngles = _Angles;

            Vector3 _Position = m_Transform.localPosition;
            _Position.y = 0;
            m_Transform.localPosition = _Position;
            // Stops after the first frame that finds a player.
            if (m_OnlyUpdateOnce) { enabled = false; }
        }
        
    }
}
