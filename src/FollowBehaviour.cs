/*
 * A pet-following behaviour that keeps a pet near its owner. While enabled and a PetManager is
 * known, Update sets the steering agent's arrival and slowing distances from the owner's motion
 * and combat state. If the pet is farther than the no-combat range plus 0.8, Update asks the
 * navigation agent to move toward m_Target; otherwise the pet turns toward its owner after a
 * random delay. The AIManager's m_NavRequestCompleted flag gates every new move request, and
 * TargetReached, called on navigation success or failure, sets it again. ChanceForBehaviour both
 * scores the behaviour and fills m_Target with the owner's transform when it is unset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FollowBehaviour : BaseBehaviour
{
    public float m_RotationSpeed = 3.0f;
    /// <summary>
    /// Passed as the second argument of every MoveToPosition request.
    /// </summary>
    public float m_ReplanInterval = 1.0f;
    public float m_AngleBeforeMoving = 30.0f;
    /// <summary>
    /// Bounds in seconds for the random pause before a turn toward the owner, counted down with the
    /// time keeper's delta time.
    /// </summary>
    public float m_LookAtPlayerDelayMin = 0.5f;
    public float m_LookAtPlayerDelayMax = 2.0f;
    /// <summary>
    /// Arrival distance used while the owner's rigidbody moves faster than 1 unit per second.
    /// </summary>
    public float m_MinDistToPlayerMoving = 0.4f;

    protected Transform m_Transform;
    protected PetManager m_PetManager;
    protected Transform m_Target;
    protected bool m_LookAtPlayer;
    /// <summary>
    /// Starts true and is set true again after each finished turn, so the next delay is counted
    /// down before turning.
    /// </summary>
    protected bool m_LookAtStillDelayed = true;
    /// <summary>
    /// Drawn per turn from 0.6 up to m_RotationSpeed; also sets the walk animation rate.
    /// </summary>
    protected float m_RotationToPlayerSpeed;
    protected float m_LookAtPlayerDelayRemain;

    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Follow";

        base.Initialise(a_AIManager);

        // Failure is handled like success: the request is cancelled and marked completed, so
        // Update can issue a fresh one on the next frame.
        a_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
        a_AIManager.m_NavigationAgent.OnNavigationRequestFailed += TargetReached;
        // Keeps the steering agent's max speed in step with the combatant's move speed.
        a_AIManager.m_Combatant.MoveSpeedChanged += UpdateMovementSpeed;

        m_Transform = transform;

        Reset();
    }

    public Transform Target
    {
        get { return m_Target; }
        set { m_Target = value; }
    }

    void Start()
    {
        // UpdateAI does the same cast, so whichever of the two runs first fills m_PetManager.
        if (m_PetManager == null && m_AIManager is PetManager)
        {
            m_PetManager = (PetManager)m_AIManager;
        }
    }

    void Update()
    {
        if (m_IsEnabled && m_PetManager != null)
        {
            // In a PvP scene an ownerless pet has its health set to zero, and the rest of the
            // frame is skipped.
            if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) && m_PetManager.m_PetOwner == null)
            {
                m_PetManager.m_Combatant.m_CurrentHealth = 0;
                return;
            }

            // The slowing distance is always 1.6 times the arrival distance, e.g. an arrival
            // distance of 0.4 gives a slowing distance of 0.64.
            if (m_PetManager.m_PetOwner.GetComponent<Rigidbody>().velocity.magnitude > 1.0f)
            {
                m_AIManager.m_SteeringAgent.m_arrivalDistance = m_MinDistToPlayerMoving;
                m_AIManager.m_SteeringAgent.m_slowingDistance = m_MinDistToPlayerMoving * 1.6f;
            }
            else if (m_PetManager.m_PetOwner.InCombat)
            {
                m_AIManager.m_SteeringAgent.m_arrivalDistance = m_PetManager.m_CombatPlayerRange;
                m_AIManager.m_SteeringAgent.m_slowingDistance = m_PetManager.m_CombatPlayerRange * 1.6f;
            }
            else
            {
                m_AIManager.m_SteeringAgent.m_arrivalDistance = m_PetManager.m_NoCombatPlayerRange;
                m_AIManager.m_SteeringAgent.m_slowingDistance = m_PetManager.m_NoCombatPlayerRange * 1.6f;
            }

            // The extra 0.8 gives a margin before moving, e.g. a no-combat range of 2 makes the
            // pet chase only beyond 2.8.
            if (m_PetManager.DistToPlayer() > m_PetManager.m_NoCombatPlayerRange + 0.8f)
            {
                // A new request is sent only after the previous one has completed.
                if (m_AIManager.m_NavRequestCompleted)
                {
                    if (m_Target != null)
                    {
                        Quaternion lookRotation = Quaternion.LookRotation(m_Target.position - m_Transform.position);

                        //now interpolate between the rotations
                        m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, lookRotation, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

                        // The flag is cleared only when the request is accepted, so a refused
                        // request is retried on the next frame.
                        if (m_AIManager.m_NavigationAgent.MoveToPosition(m_Target.position, m_ReplanInterval))
                        {
                            m_AIManager.m_NavRequestCompleted = false;
                        }
                    }
                }
                else if (GetComponent<Rigidbody>().velocity.sqrMagnitude == 0.0f)
                {
                    m_AIManager.m_NavRequestCompleted = true;
                }
            }
            else
            {
                // Inside the range the flag is kept set, so a request is sent as soon as the owner
                // moves out of range.
                m_AIManager.m_NavRequestCompleted = true;
                LookAtPlayer();
            }

            // Runs every enabled frame, after any rotation, to remove pitch and roll.
            StandUpright();
        }
    }

    /// <summary>
    /// On the first call the remaining delay is 0, so the delay flag clears at once and the turn
    /// starts on the next call. After a turn ends within 24 degrees, the flag is true again and the
    /// arming step draws a fresh delay, e.g. 1.2 s, which is counted down before the next turn. On
    /// each turning frame the pet slerps its forward vector toward the owner and plays the walk
    /// animation.
    /// </summary>
    private void LookAtPlayer()
    {
        if (m_LookAtStillDelayed && m_LookAtPlayerDelayRemain > 0.0f)
        {
            m_LookAtPlayerDelayRemain -= scrTimeKeeper.Instance.f_deltaTime;
        }
        else if (m_LookAtPlayerDelayRemain <= 0.0f)
        {
            m_LookAtStillDelayed = false;
        }

        if (m_LookAtPlayer == false)
        {
            m_LookAtPlayer = true;
            // With the default rotation speed of 3, the turn speed falls between 0.6 and 3, so the
            // walk animation rate falls between 0.2 and 1.
            m_RotationToPlayerSpeed = UnityEngine.Random.Range(0.6f, m_RotationSpeed);
            m_LookAtPlayerDelayRemain = UnityEngine.Random.Range(m_LookAtPlayerDelayMin, m_LookAtPlayerDelayMax);
        }
        else if (m_LookAtStillDelayed == false)
        {
            Vector3 playerPos = m_PetManager.m_PetOwner.transform.position;

            Vector3 playerForward = (playerPos - transform.position);

            transform.forward = Vector3.Slerp(transform.forward, playerForward, m_RotationToPlayerSpeed * scrTimeKeeper.Instance.f_deltaTime);
            m_AIManager.m_AnimationManager.PlayWalkAnimation(m_RotationToPlayerSpeed / m_RotationSpeed);

            if (Vector3.Angle(transform.forward, playerForward.normalized) < 24.0f)
            {
                m_LookAtPlayer = false;
                m_LookAtStillDelayed = true;
            }
        }
    }

    private void StandUpright()
    {
        m_Transform.eulerAngles = new Vector3(0.0f, m_Transform.eulerAngles.y, 0.0f);
    }

    /// <summary>
    /// The navigation events stay subscribed while the behaviour is stopped, so they are ignored
    /// when it is disabled.
    /// </summary>
    private void TargetReached()
    {
        if (m_IsEnabled)
        {
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
            m_AIManager.m_NavRequestCompleted = true;
        }
    }

    /// <summary>
    /// Activation sets the max speed and the arrival distance, then sets the completed flag so that
    /// the next Update issues a request. It also resets the look state so the next turn is armed
    /// again.
    /// </summary>
    public override void UpdateAI()
    {
        if (m_PetManager == null && m_AIManager is PetManager)
        {
            m_PetManager = (PetManager)m_AIManager;
        }

        m_AIManager.m_SteeringAgent.m_maxSpeed = m_AIManager.GetMovementSpeed();
        m_IsEnabled = true;

        if (m_PetManager != null)
        {
            if (m_PetManager.m_PetOwner.InCombat)
            {
                m_AIManager.m_SteeringAgent.m_arrivalDistance = m_PetManager.m_CombatPlayerRange;
            }
            else
            {
                m_AIManager.m_SteeringAgent.m_arrivalDistance = m_PetManager.m_NoCombatPlayerRange;
            }

            //Follow owner
            m_AIManager.m_NavRequestCompleted = true;
        }

        m_LookAtPlayer = false;
        m_LookAtStillDelayed = true;
    }

    protected void UpdateMovementSpeed(float prevVal, float newVal)
    {
        m_AIManager.m_SteeringAgent.m_maxSpeed = newVal;
    }

    public override void StopAI()
    {
        m_IsEnabled = false;
    }

    /// <summary>
    /// Returns 0 while m_PetManager is unset, or when the pet is dead or low on health. Otherwise
    /// it returns 1 unless an enemy is detected or the owner is in combat, the pet is within the
    /// combat range, and a current enemy exists. With a combat range of 3 and a current enemy, a
    /// distance of 3.2 gives 1 and a distance of 2.5 gives 0.
    /// </summary>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        if (m_PetManager == null)
        {
            return 0.0f;
        }

        float FollowChance = 0.0f;
        Combatant owner = m_PetManager.m_PetOwner;

        if (m_AIManager != null)
        {
            if (m_AIManager.m_IsDead)
            {
                FollowChance = 0.0f;
            }
            else if (a_Combatant.HasLowHealth())
            {
                FollowChance = 0.0f;
            }
            else
            {
                float distToPlayer = m_PetManager.DistToPlayer();

                if (owner.InCombat == false && a_AIDetection.GetEnemyDetected() == false)
                {
                    FollowChance = 1.0f;
                }
                else if (distToPlayer > m_PetManager.m_CombatPlayerRange + 0.5f)
                {
                    FollowChance = 1.0f;
                }
                else if (owner.InCombat || a_AIDetection.GetEnemyDetected())
                {
                    if (distToPlayer > m_PetManager.m_CombatPlayerRange)
                    {
                        FollowChance = 1.0f;
                    }
                    else if (a_AIDetection.CurrentEnemy != null)
                    {
                        FollowChance = 0.0f;
                    }
                    else
                    {
                        FollowChance = 1.0f;
                    }
                }
                else if (a_AIDetection.GetEnemyDetected() == false || distToPlayer > m_PetManager.m_NoCombatPlayerRange)
                {
                    FollowChance = 1.0f;
                }
                else if (a_AIDetection.GetEnemyDetected())
                {
                    if (m_PetManager.m_FightBeforeOwnerIsInCombat)
                    {
                        FollowChance = 0.0f;
                    }
                    else
                    {
                        FollowChance = 1.0f;
                    }
                }
            }
        }

        // Filled on every call, whatever the returned chance, so the owner becomes the default
        // target.
        if (m_Target == null)
        {
            m_Target = owner.transform;
        }

        return FollowChance;
    }

    /// <summary>
    /// This behaviour takes no overrides, matching the empty list from GetOverrideStrings.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
    }

    public override string[] GetOverrideStrings()
    {
        return new string[0];
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
        
    }
}
