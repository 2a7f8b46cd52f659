/*
 * Damages combatants standing inside a burning patch at a frame-counted rate. EnableSkillInstance
 * stores the attack template and primes the counter. OnTriggerStay then lets m_FramesPerDamage
 * calls pass before cloning the template onto a combatant. Update keeps the player's rigidbody
 * awake so those stay calls keep arriving.
 */
using UnityEngine;

public class SalaFireTrailSkillInstance2 : SkillInstance
{
    public int m_FramesPerDamage = 10;
    public float m_DamagePerSecPerLevel;
    /// <summary>
    /// All colliders in the trigger share this countdown, so only the one reporting at zero is hit.
    /// The countdown restarts even when that collider has no combatant.
    /// </summary>
    private int m_FramesAgoDamage;
    private Rigidbody m_PlayerCombatantRigidBody;

    void Start()
    {
        m_PlayerCombatantRigidBody = PlayerCombatant.m_Instance.m_RigidBody;
    }

	// Update is called once per frame
	protected override void Update () 
	{
        base.Update();

        // Make sure that the rigid body of the player is not sleeping, so that the oncollision triggers are hit
        if( m_PlayerCombatantRigidBody != null )
            m_PlayerCombatantRigidBody.WakeUp();
    }
	
	public void EnableSkillInstance( AttackInstance atk )
	{
		m_IsEnabled = true;
		m_AttackInstance = atk;
		m_StartTime = scrTimeKeeper.Instance.f_time;
        m_FramesAgoDamage = m_FramesPerDamage;
	}
	
	protected override void OnTriggerEnter( Collider other )
	{
	}

    protected override void OnTriggerStay( Collider other )
    {
        if( m_IsEnabled )
        {
            if( m_FramesAgoDamage > 0 )
            {
                --m_FramesAgoDamage;
            }
            else
            {
                Combatant combatant = other.GetComponentInChildren<Combatant>();
                if( combatant != null )
                {
                    AttackInstance atk = m_AttackInstance.Clone();
                    atk.m_Target = combatant;
                    combatant.GetAttacked( atk );
                }
                m_FramesAgoDamage = m_FramesPerDamage;
            }
        }
    }

    void OnTriggerExit( Collider other )
    {
    }
}
