/*
 * Moves a projectile toward m_TargetedEnemy every frame. Within 0.7 units it either hits the
 * target, or bounces back to m_Parent when the target is a player whose
 * chanceOfProjectileReflection exceeds 0.5. EnableSkillInstance must run first, since it turns the
 * instance on and sets the attack and the start time used by the lifespan check. The projectile
 * removes itself after a hit, when its target is gone or dead, or when it passes its travel
 * distance or lifespan.
 */
using UnityEngine;

public class FollowTargetRangedSkillInstance : SkillInstance
{
    public float m_MaxSpeed;
    public float m_Damage = 1000;
    private float m_MoveSpeed = 10;
    private float m_RotationSpeed = 3;

    private Transform m_Transform;

    public Combatant m_Parent;

    public Vector3 m_TravelDir; // Normalized

    private Vector3 m_StartPosition;

    private bool m_testMaxDistance;

    public float m_MaximumTravelDistance;

    public float m_MaximumLifeSpan;

    public string[] m_HitSounds;

    public ParticleSystem[] m_BileParticles;

    public Combatant m_TargetedEnemy;

    public float m_MiniumDeadlyDistance;

    public bool m_AddSlowdown = false;

    public float m_SlowDownAmount; // enter value in percentage

    protected Combatant m_IgnoreTarget;

    // Use this for initialization
    void Start()
    {
        m_Transform = transform;

        m_StartPosition = m_Transform.position;

        // A maximum travel distance of 0 turns the distance limit off.
        if (m_MaximumTravelDistance != 0) 
        {
            m_testMaxDistance = true; 
        }
    }

    protected override void Update()
    {
        if (m_IsEnabled)
        {
            // If enemy alive, move towards enemy, check if enemy reached...
            if ((m_TargetedEnemy != null) && (!m_TargetedEnemy.IsDead()))
            {
                // Move towards the target
                transform.position = Vector3.MoveTowards(transform.position, m_TargetedEnemy.transform.position, m_MoveSpeed * Time.deltaTime);

                // Check if enemy reached, if so do damage
                CheckEnemyReached();
            }
            else // ... else destroy, no more targets left
            {
                DestroyMe();

            }

            // Misc things to test
            if ((m_testMaxDistance && Vector3.Distance(m_Transform.position, m_StartPosition) > m_MaximumTravelDistance) ||
                (m_MaximumLifeSpan > 0 && scrTimeKeeper.Instance.f_time > m_StartTime + m_MaximumLifeSpan))
            {
                DestroyMe();
            }
            
            if(m_MiniumDeadlyDistance > 0)
            {
                if (Vector3.Distance(m_Transform.position, m_StartPosition) > m_MiniumDeadlyDistance)
                {
                }
            }
        }
    }

    private void MakeNewCondition(AttackInstance atk)
    {
        SlowDownCondition condition = new SlowDownCondition();

        condition.m_ConditionID = "MP Base Slow Cond";
        // The slow lasts m_Duration. The single MOVE_SPEED change replaces any conditions already
        // on the attack.
        condition.m_ConditionLength = m_Duration;
        condition.m_Actions = new ConditionAction[1];

        // Create the slow actions
        StatChangeAction cMove = new StatChangeAction("MOVE_SPEED", true, m_SlowDownAmount);

        // Add the slow actions to the condition
        condition.m_Actions[0] = cMove;

        // Give the attack instance our slow condition.
        atk.m_Conditions = new Condition[1];
        atk.m_Conditions[0] = condition;
    }

    // Check if enemy reached
    private void CheckEnemyReached()
    {
        if (Vector3.Distance(transform.position, m_TargetedEnemy.transform.position) < 0.7)
        {
            // Reflect
            if ((m_TargetedEnemy is PlayerCombatant) && (m_TargetedEnemy as PlayerCombatant).chanceOfProjectileReflection > 0.5f)
            {
                m_AttackInstance.m_Allegiance = m_TargetedEnemy.m_Allegiance;
                m_TargetedEnemy = m_Parent;
                m_StartPosition = m_Transform.position;
            }
            else
            {
                // A hit overwrites m_FinalDamage with m_Damage, which defaults to 1000.
                m_AttackInstance.m_FinalDamage = m_Damage;

                if (m_AddSlowdown) { MakeNewCondition(m_AttackInstance); }

                m_TargetedEnemy.GetAttacked(m_AttackInstance, false);
                DestroyMe();
            }

        }
    }

    private void DoDamageToTarget()
    {
    }

    [RPC]
    private void DestroyMe()
    {
        m_IsEnabled = false;
        Destroy(gameObject);
    }

    public void EnableSkillInstance(AttackInstance atk, Combatant a_IgnoreTarget = null)
    {
        m_IgnoreTarget = a_IgnoreTarget;

        m_IsEnabled = true;
        m_AttackInstance = atk;
        // Allegiance is read from the attack's owner, so atk.m_Owner must be set before this call.
        m_AttackInstance.m_Allegiance = m_AttackInstance.m_Owner.m_Allegiance;
        m_StartTime = scrTimeKeeper.Instance.f_time;
        transform.forward = m_TravelDir;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {

    }

    protected void OnCollisionEnter(Collision other)
    {
        
    }
}
