using UnityEngine;

// Behaviour for the Red Blobs in the Red Cloak Auditorium.
public class RedCloakNPC : MonoBehaviour
{
    public RoomHelperSadre m_SadreRoomHelper;
    public enum RedCloakState
    {
        Idle,
        Moving,
        Attacking
    }

    public enum RedCloakTargetMethod
    {
        Closest,
        Random
    }

    public Combatant m_Combatant;
    public AnimationManager m_AnimationManager;
    public NavigationAgentComponent m_NavAgent;
    public SteeringAgentComponent m_SteeringAgent;
    public RedCloakTargetMethod m_TargetMethod;
    private RedCloakState m_State;

    public RangedWeaponSkill_2 m_RangedSkill;

    // How close the enemy needs to be for the AI to become aggressive
    public float m_DetectionRange = 5f;

    // How close the enemy needs to be before it can attack
    public float m_MaxAttackRange = 7f;

    // How fast the AI while rotate to face the enemy
    public float m_LookRotateSpeed = 180f;

    public float m_AttackInterval = 2f;
    private float m_AttackTimer;
    private Combatant m_Target;

    private void Start()
    {
        Idle();
        
    }

    /// <summary>
    /// The target is re-checked every frame because it can be deactivated at any time.
    /// </summary>
    private void Update()
    {
        // We need to search for a new target every frame
        // because the target can potentially get deactivated
        // at any time.
        if (m_Target == null || !m_Target.gameObject.activeInHierarchy)
        {
            Idle();
            FindNewTarget();
        }

        if (m_Target != null)
        {
            if (m_State == RedCloakState.Moving)
            {
                // As a blob is moving, once it detects nearby players, it should stop moving and attack instead
                if (IsTargetWithinDetectionRange())
                {
                    StopMoving();
                    Attack();
                }
            }

            // When the blob is close enough to the target, it should stop moving and attack
            if (m_State == RedCloakState.Attacking)
            {
                // If the target gets too far away, then move to the enemy
                if (!IsTargetWithinAttackRange())
                {
                    MoveToTarget();
                }
                else
                {
                    //Look at the target. 
                    Quaternion lookRot = Quaternion.LookRotation((m_Target.transform.position - transform.position).normalized);
                    transform.rotation = Quaternion.Lerp(transform.rotation, lookRot, m_LookRotateSpeed * scrTimeKeeper.Instance.f_deltaTime);

                    transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);

                    if (m_AttackTimer > 0f)
                    {
                        m_AttackTimer -= scrTimeKeeper.Instance.f_deltaTime;
                    }
                    else
                    {
                        m_AttackTimer = m_AttackInterval;
                        m_Combatant.DoSkill(m_RangedSkill.m_SkillTag, new SkillInput(m_Target));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the boss list is empty, leaving the blob idle.
    /// </summary>
    private void FindNewTarget()
    {
        if (m_SadreRoomHelper.m_BossCombatants != null
            && m_SadreRoomHelper.m_BossCombatants.Count > 0)
        {
            switch (m_TargetMethod)
            {
                case RedCloakTargetMethod.Closest:
                    m_Target = FindClosestTarget();
                    break;
                case RedCloakTargetMethod.Random:
                    m_Target = FindRandomTarget();
                    break;
            }

            if (m_Target != null)
            {
                MoveToTarget();
            }
        }
    }

    private Combatant FindClosestTarget()
    {
        // Compares squared distances; order is the same as true distance.
        float shortestDist = float.MaxValue;
        Combatant closestOpponent = null;

        if (m_SadreRoomHelper.m_BossCombatants != null
            && m_SadreRoomHelper.m_BossCombatants.Count > 0)
        {
            // Search through opponents to find closest one
            for (int i = 0; i < m_SadreRoomHelper.m_BossCombatants.Count; i++)
            {
                if (m_SadreRoomHelper.m_BossCombatants[i] != null)
                {
                    if (!m_SadreRoomHelper.m_BossCombatants[i].IsDead())
                    {
                        float currentDist = (transform.position - m_SadreRoomHelper.m_BossCombatants[i].transform.position).sqrMagnitude;

                        if (currentDist < shortestDist)
                        {
                            shortestDist = currentDist;
                            closestOpponent = m_SadreRoomHelper.m_BossCombatants[i];
                        }
                    }
                }
            }
        }

        return closestOpponent;
    }

    private Combatant FindRandomTarget()
    {
        Combatant randomTarget = null;
        
        if (m_SadreRoomHelper.m_BossCombatants != null
            && m_SadreRoomHelper.m_BossCombatants.Count > 0)
        {
            // Keep a list of living combatants
            System.Collections.Generic.List<Combatant> livingCombatants = new System.Collections.Generic.List<Combatant>();

            foreach (Combatant combatant in m_SadreRoomHelper.m_BossCombatants)
            {
                if (combatant != null)
                { 
                    if (!combatant.IsDead())
                    {
                        livingCombatants.Add(combatant);
                    }
                }
            }

            if (livingCombatants.Count > 0)
            {
                // Randomly select a living enemy as the target
                randomTarget = livingCombatants[Random.Range(0, livingCombatants.Count)];
            }
        }

        return randomTarget;
    }

    private bool IsTargetWithinAttackRange()
    {
        if (m_Target == null) return false;

        // Keep everything squared to save calculation time
        float maxAttackRangeSqr = m_MaxAttackRange * m_MaxAttackRange;
        float distToTarget = (transform.position - m_Target.transform.position).sqrMagnitude;

        // Squared comparison; the default 7 gives 49.
        return distToTarget <= maxAttackRangeSqr;
    }

    private bool IsTargetWithinDetectionRange()
    {
        if (m_Target == null) return false;

        // Keep everything squared to save calculation time
        float detectionRangeSqr = m_DetectionRange * m_DetectionRange;
        float distToTarget = (transform.position - m_Target.transform.position).sqrMagnitude;

        return distToTarget <= detectionRangeSqr;
    }

    private void Idle()
    {
        if (m_State != RedCloakState.Idle)
        {
            StopMoving();
            m_AnimationManager.PlayIdleAnimation();

            m_State = RedCloakState.Idle;
        }
    }

    /// <summary>
    /// The timer starts full so the first shot waits one interval after entering attack.
    /// </summary>
    private void Attack()
    {
        if (m_State != RedCloakState.Attacking)
        {
            StopMoving();

            m_State = RedCloakState.Attacking;
            m_AttackTimer = m_AttackInterval;
        }
    }

    private void MoveToTarget()
    {
        if (m_Target != null)
        {
            m_NavAgent.CancelActiveRequest(true);

            // Arrival distance 0 makes the blob path right up to the target; detection range stops
            // it first.
            m_SteeringAgent.m_arrivalDistance = 0f;
            m_NavAgent.MoveToGameObject(m_Target.gameObject);

            m_State = RedCloakState.Moving;
            m_AnimationManager.PlayWalkAnimation();
        }
    }

    /// <summary>
    /// Move to the given position. Used for the initial pop in game object.
    /// </summary>
    public void MoveToPosition(Vector3 a_Position)
    {
        m_NavAgent.MoveToPosition(a_Position);
    }

    private void StopMoving()
    {
        m_NavAgent.CancelActiveRequest(true);
    }
}
