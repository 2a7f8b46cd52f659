/*
 * Models a bell that the player strikes to send a set of archers moving toward the bell's z
 * position. A start bell sends its archers out in Start and begins as already hit, with its target
 * effect hidden. A strike only counts while the bell is active. It replays the animation and hit
 * particles and shows a popup only on the first strike since the bell was re-armed. It then hides
 * this bell's target and re-arms the linked bell through ActivateParticleTarget, which clears that
 * bell's hit flag.
 */
using UnityEngine;

public class BellBehaviour : Combatant 
{
    public GreencloakCombatant[] m_Archers;
    public bool m_Active;
    public bool m_StartBell;
    public Animation m_Anim;
    public ParticleSystem m_ParticleHit;
    public Vector3 m_TextOffset;
    public GameObject m_ParticleTarget;
    public BellBehaviour m_OtherBell;
    public bool m_Hit = false;

	// Use this for initialization
	void Start () 
    {
        // Because a start bell is marked hit here, its first real strike moves the archers again
        // but shows no popup.
        if (m_StartBell)
        {
            MoveArchers();
            m_Hit = true;
            m_ParticleTarget.SetActive(false);
        }
        m_TextOffset = new Vector3(0.0f, -1.0f, 0.0f);
	}

    /// <summary>
    /// Reached only from the linked bell's GetAttacked. It re-arms this bell, so its next strike
    /// shows the popup again.
    /// </summary>
    void ActivateParticleTarget()
    {
        m_Hit = false;
        m_ParticleTarget.SetActive(true);
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

    public void Activate(bool active)
    {
        m_Active = active;
        if (active)
        {
            // The target is shown only for a bell that has not been hit since it was last
            // re-armed.
            if (!m_Hit && m_ParticleTarget != null)
            {
                m_ParticleTarget.SetActive(true);
            }
        }
        else
        {
            if (m_ParticleTarget != null)
            {
                m_ParticleTarget.SetActive(false);
            }
        }
    }

    public override void GetAttacked(AttackInstance atk, bool a_dontPassAttack = false)
    {
        // Attacks are ignored while the bell is inactive or when the attack is not owned by a
        // PlayerCombatant.
        if (m_Active && atk.m_Owner is PlayerCombatant)
        {
            MoveArchers();
            if (m_Anim != null)
            {
                // Stopping before playing makes a strike restart the animation from its beginning,
                // even in the middle of a swing.
                m_Anim.Stop();
                m_Anim.Play();
            }

            m_ParticleHit.Play();

            // Repeated strikes still move the archers and play particles; only the popup is
            // limited to once per arming.
            if (!m_Hit)
            {
                PopupTextManager.ShowMessage("Reinforcements coming!", Color.white, PopupTextType.BOUNCE, m_Transform.position + m_TextOffset, 1.0f);
            }

            m_Hit = true;

            if (m_ParticleTarget != null)
            {
                m_ParticleTarget.SetActive(false);                
            }

            if (m_OtherBell != null)
            {
                m_OtherBell.ActivateParticleTarget();
            }            
        }
    }

    void MoveArchers()
    {
        foreach (GreencloakCombatant archer in m_Archers)
        {
            // Every archer gets the same target: this bell's world z coordinate.
            archer.StartMoving(transform.position.z);
        }
    }
}
