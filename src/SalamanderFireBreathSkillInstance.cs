/*
 * Stretches a breath volume out from a followed transform and damages combatants inside it at a
 * frame-counted rate. Each frame, Update grows the local Z scale toward m_EventualLength and
 * re-places and re-aims the volume. It also wakes the player's rigidbody so trigger stays keep
 * firing. EnableSkillInstance must supply the attack template and prime the counter before
 * OnTriggerStay deals damage.
 */
using UnityEngine;

public class SalamanderFireBreathSkillInstance : SkillInstance
{
	public Transform m_TransformToFollow;
	public float m_EventualLength;
	public float m_TransitionTime;

	public int m_FramesPerDamage = 10;
	private int m_FramesAgoDamage;
    public float m_RotationY;  //To be used for raise fireball enemy
    public float m_Damage;
    private Rigidbody m_PlayerCombatantRigidBody;

    void Start()
    {
        m_PlayerCombatantRigidBody = PlayerCombatant.m_Instance.m_RigidBody;
    }

	/* Update is called once per frame
	 * Scales the length towards the desired length
	 */
	protected override void Update () 
	{
		base.Update();
		
		// Growth continues until the world Z scale is 0.1 past the target. Each frame adds
		// m_EventualLength times delta over m_TransitionTime, so a length of 4 with a 0.5-second
		// transition grows about 8 units per second.
		if( transform.lossyScale.z - m_EventualLength < 0.1f )
		{
			transform.localScale += Vector3.forward * (m_EventualLength * (Time.deltaTime / m_TransitionTime));
		}

        // With zero rotation, the volume is centred half its length ahead of the followed
        // transform at height 0.5. Otherwise it is centred on the transform itself.
        if( m_RotationY == 0.0f )
        {
            transform.position = m_TransformToFollow.position + m_TransformToFollow.forward * ( transform.localScale.z * 0.5f );
            transform.position = new Vector3( transform.position.x, 0.5f, transform.position.z );
        }
        else
        {
            transform.position = m_TransformToFollow.position;
        }
        // m_RotationY scales only the vertical part of the aim, so 0 keeps the breath level.
        transform.forward = new Vector3( m_TransformToFollow.forward.x, m_TransformToFollow.forward.y * m_RotationY, m_TransformToFollow.forward.z );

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
                    // A nonzero m_Damage replaces only the clone's final damage; its pure damage
                    // keeps the template's value.
                    if ( m_Damage != 0.0f )
                        atk.m_FinalDamage = this.m_Damage;
					combatant.GetAttacked( atk );
				}
				m_FramesAgoDamage = m_FramesPerDamage;
			}
		}
	}
}
