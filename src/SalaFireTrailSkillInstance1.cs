/*
 * Moves a projectile in a straight line each frame, strikes any combatant it touches, and
 * periodically leaves burning ground patches behind it. Update advances the position and two
 * timers: reaching m_AttackLifetime destroys the object, and otherwise an expired drop timer calls
 * DropBlight and restarts. EnableSkillInstance must supply the attack template first, since
 * trigger hits clone it and DropBlight reads its owner.
 */
using UnityEngine;

public class SalaFireTrailSkillInstance1 : SkillInstance
{
	public GameObject m_SkillInstance2;
	/// <summary>
	/// Used without normalising, so its length also scales the travel speed.
	/// </summary>
	public Vector3 m_DirectionToTravel;
    public float m_MaxSpeed;
    public float m_SkillInstance2Duration;
    public float m_SkillInstance2Radius = 1.0f;
    public float m_SkillInstance2DamagePerSecPerLvl = 1.0f;
    /// <summary>
    /// Seconds between patch drops, and also the first delay, because Start seeds the countdown
    /// with it.
    /// </summary>
    public float m_BlightDropSpeed;
    public float m_AttackLifetime = 5.0f;

    private float m_BlightDropTimer;
    private float m_AttackTimer;

    public Combatant m_Owner;
    bool m_AlreadyHitPlayer;
    private Rigidbody m_PlayerCombatantRigidBody;


    void Start ()
    {
        m_BlightDropTimer = m_BlightDropSpeed;
        m_PlayerCombatantRigidBody = PlayerCombatant.m_Instance.m_RigidBody;
    }

	// Update is called once per frame
	protected override void Update () 
	{
        base.Update();
        m_AttackTimer += scrTimeKeeper.Instance.f_deltaTime;
        
		this.transform.position += m_DirectionToTravel*( m_MaxSpeed * scrTimeKeeper.Instance.f_deltaTime );

        m_BlightDropTimer -= scrTimeKeeper.Instance.f_deltaTime;
        // The lifetime is checked before the drop, so no patch spawns on the frame the projectile
        // expires. For example, a lifetime of 5 and a drop speed of 1 give drops at roughly 1, 2,
        // 3 and 4 seconds.
        if( m_AttackTimer >= m_AttackLifetime )
        {
            m_IsEnabled = false;
            Destroy( gameObject );
        }
        else if( m_BlightDropTimer < 0.0f )
        {
            DropBlight();
            // Resetting to the full interval discards any overshoot, so each gap runs slightly
            // longer than m_BlightDropSpeed.
            m_BlightDropTimer = m_BlightDropSpeed;
        }

        // Make sure that the rigid body of the player is not sleeping, so that the oncollision triggers are hit
        if( m_PlayerCombatantRigidBody != null )
            m_PlayerCombatantRigidBody.WakeUp();
    }
	
	public void EnableSkillInstance( AttackInstance atk )
	{
		m_IsEnabled = true;
		m_AttackInstance = atk;
		m_StartTime = scrTimeKeeper.Instance.f_time;
        m_AlreadyHitPlayer = false;
	}
	
	protected override void OnTriggerEnter( Collider other )
	{
		if( m_IsEnabled )
		{
			// No allegiance test is made here; any combatant found on the collider or its children
			// is attacked.
			Combatant combatant = other.GetComponentInChildren<Combatant>();
			if( combatant != null )
			{
                // After the first player hit, every later hit deals a fifth of the shared
                // template's damage.
				AttackInstance atk = m_AttackInstance.Clone();
                if ( m_AlreadyHitPlayer )
                    atk.m_PureDamage /= 5.0f;

				atk.m_Target = combatant;
				combatant.GetAttacked( atk );

                // Hit player. After this we will procc more slowly
                if ( combatant is PlayerCombatant )
                {
                    m_AlreadyHitPlayer = true; 
                }
			}
		}
	}

	void OnTriggerExit( Collider other )
	{
	}

    void DropBlight()
    {
        if( m_SkillInstance2 != null )
        {
            Vector3 pos = new Vector3( transform.position.x, 1.0f, transform.position.z );
            GameObject blight = Instantiate( m_SkillInstance2, pos, Quaternion.identity );
            // The radius becomes the X and Z scale, and Y is flattened to 0.1.
            blight.transform.localScale = new Vector3( m_SkillInstance2Radius, 0.1f, m_SkillInstance2Radius );
            scrParticleEffect particle = blight.GetComponent<scrParticleEffect>();
            if( particle != null )
            {
                particle.TriggerEffect( blight.gameObject );
            }
            SalaFireTrailSkillInstance2 fireTrail = blight.GetComponent<SalaFireTrailSkillInstance2>();

            AttackInstance inst = new AttackInstance();
            inst.m_Owner = m_AttackInstance.m_Owner;
            inst.m_Allegiance = inst.m_Owner.m_Allegiance;
            // Direct damage is zero, so all harm comes from the burn ticks.
            inst.m_FinalDamage = inst.m_PureDamage = 0.0f;
            inst.m_AllowFriendlyFire = false;
            inst.m_Conditions = new Condition[1];
            inst.m_Conditions[0] = new OnTickCondition();
            inst.m_Conditions[0].m_ConditionID = "FireTrailBurn";
            inst.m_Conditions[0].m_RefreshDuration = true;
            inst.m_Conditions[0].m_DoesStack = false;
            inst.m_Conditions[0].m_Actions = new ConditionAction[1];
            // Each tick removes this much health, tagged as a burn. With five ticks one second
            // apart, starting at time zero, a value of 1 costs 5 health over about four seconds.
            StatChangeAction tempStat = new StatChangeAction( "HEALTH", false, -m_SkillInstance2DamagePerSecPerLvl );
            tempStat.m_StatChangeType = StatusChangeTypes.BURN;
            inst.m_Conditions[0].m_Actions[0] = tempStat;
            (inst.m_Conditions[0] as OnTickCondition).m_TickInterval = 1.0f;
            (inst.m_Conditions[0] as OnTickCondition).m_TickNumber = 5;
            (inst.m_Conditions[0] as OnTickCondition).m_TickAtTimeZero = true;
            (inst.m_Conditions[0] as OnTickCondition).m_ChanceToOccur = 1.0f;

            // The patch fields are set before EnableSkillInstance, which then resets the patch's
            // frame counter and start time.
            fireTrail.m_Duration = m_SkillInstance2Duration;
            fireTrail.m_DamagePerSecPerLevel = m_SkillInstance2DamagePerSecPerLvl;
            fireTrail.EnableSkillInstance( inst );
        }
    }
}
