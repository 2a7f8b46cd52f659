/*
 * A hittable switch that raises its linked gate when the player attacks it. It shows a popup only
 * when the gate is neither lifted nor falling. Activate and DeactivateSwitch toggle its particles
 * and, optionally, its collider; the gate calls them as it lifts, falls, breaks and is repaired.
 */
using UnityEngine;

public class PortcullisSwitch : Combatant
{
    public PortcullisBehaviour m_Portcullis;
    public GameObject m_Particles;
    public Vector3 m_TextOffset;

    // Methods
    public override void GetAttacked( AttackInstance atk, bool a_dontPassAttack = false )
    {
        {
            // Attacks not owned by a PlayerCombatant are ignored, as are attacks while the gate is
            // missing or dead.
            if ( m_Portcullis != null && !m_Portcullis.m_IsDead && atk.m_Owner is PlayerCombatant)
            {
                if ( m_Portcullis.m_State != PortcullisBehaviour.GateState.LIFTED && m_Portcullis.m_State != PortcullisBehaviour.GateState.FALLING )
                {
                    PopupTextManager.ShowMessage( "Gate Raised!", Color.white, PopupTextType.BOUNCE, m_Transform.position + m_TextOffset, 1.0f );
                }

                // This is called even when the popup was skipped, and ActivatePorticullis itself
                // ignores a gate that is lifted, falling or already rising.
                m_Portcullis.ActivatePorticullis();
            }
        }
    }

    protected virtual void SetupHealthBar()
    {
    }

    public void DeactivateSwitch(bool a_DeactivateCollider = true)
    {
        // m_Particles must be assigned. GetComponent<Collider> acts on the first collider found on
        // this object.
        m_Particles.SetActive(false);
        if (a_DeactivateCollider)
            GetComponent<Collider>().enabled = false;
    }

    public void ActivateSwitch(bool a_ActivateCollider = true)
    {
        m_Particles.SetActive(true);
        if (a_ActivateCollider)
            GetComponent<Collider>().enabled = true;
    }
}
