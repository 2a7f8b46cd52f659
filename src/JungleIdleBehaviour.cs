/*
 * Keeps an AI close to a home point, m_StartingPoint. It walks to m_TempTarget through the
 * navigation agent, and when a request succeeds it idles for a random time. It then sets the home
 * point as the next target again. A navigation failure, a walk longer than m_MaxTimeToDestination,
 * or activation through UpdateAI all route to MoveToRandomInRange. That method cancels the active
 * request and sets the completed flag so that the next Update sends a fresh MoveToPosition.
 * HijackWanderBehaviour moves home to a given destination and makes the behaviour claim chance 1
 * until a request succeeds. A zero vector for the home point means it is not yet set.
 */
using UnityEngine;
using System.Collections.Generic;

public class JungleIdleBehaviour : BaseBehaviour
{
    public float m_WanderRadius = 6.0f;
    public float m_WanderSpeed = 2.0f;
    public float m_RotationSpeed = 3.0f;
    public float m_IdleTimeMin = 1.0f;
    public float m_IdleTimeMax = 2.0f;
    /// <summary>
    /// Passed as the second argument of every MoveToPosition request.
    /// </summary>
    public float m_ReplanInterval = 5.0f;
    public float m_MaxTimeToDestination = 15.0f;
    /// <summary>
    /// A squared distance: the default of 80 is about 8.94 units from home.
    /// </summary>
    public float m_MaxDistanceSqrFromHome = 80.0f;
    public Vector3 m_StartingPoint = Vector3.zero;
    //For maps, so it doesn't go through collisions.
    protected Vector3 m_TempTarget = Vector3.zero;

    /// <summary>
    /// When true, Reset keeps the current home point instead of moving it to the current position.
    /// </summary>
    public bool m_WanderIndefinitely = false;

    protected bool m_IsIdle = false;
    /// <summary>
    /// Time at which idling began; Update compares it against m_IdleTime.
    /// </summary>
    protected float m_CurrentIdleTime = 0.0f;
    /// <summary>
    /// Zero means the walk timer has not started for the current request.
    /// </summary>
    protected float m_LastMoveTime = 0.0f;
    protected float m_IdleTime = 0.0f;

    protected Transform m_Transform;

    /// <summary>
    /// Ground layer index, looked up on the first collision; -1 means it has not been looked up
    /// yet.
    /// </summary>
    private int m_GroundLayer = -1;

    /// <summary>
    /// Set by HijackWanderBehaviour and cleared by the next successful navigation.
    /// </summary>
    private bool m_IsHijacked;

    public float m_WalkAnimSpeedModifier = 1.0f;
    public float m_RunAnimSpeedModifier = 1.0f;

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        //Must have stuff here to recevie overrides
        m_WanderRadius = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_WanderRadius", m_WanderRadius);
        m_WanderSpeed = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_WanderSpeed", m_WanderSpeed);
        m_RotationSpeed = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_RotationSpeed", m_RotationSpeed);
        m_IdleTimeMin = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IdleTimeMin", m_IdleTimeMin);
        m_IdleTimeMax = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IdleTimeMax", m_IdleTimeMax);
        m_ReplanInterval = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ReplanInterval", m_ReplanInterval);
        m_MaxTimeToDestination = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MaxTimeToDestination", m_MaxTimeToDestination);
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
        
    }

    public override string[] GetOverrideStrings()
    {
        return new string[]
        {
            "m_WanderRadius", "m_WanderSpeed", "m_RotationSpeed", "m_IdleTimeMin", "m_IdleTimeMax", "m_ReplanInterval", 
            "m_MaxTimeToDestination"
        };
    }

    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Wander";

        base.Initialise(a_AIManager);

        a_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
        // On failure the target is reset to home and the request is re-issued on a later frame,
        // without idling.
        a_AIManager.m_NavigationAgent.OnNavigationRequestFailed += MoveToRandomInRange;
        a_AIManager.m_Combatant.MoveSpeedChanged += UpdateMovementSpeed;

        m_Transform = transform;

        m_IsIdle = false;
    }

    /// <summary>
    /// Restarts the walk timer. It also re-anchors home to the current position unless the AI
    /// wanders indefinitely or is hijacked.
    /// </summary>
    public override void Reset()
    {
        m_LastMoveTime = 0.0f;

        if (m_WanderIndefinitely == false)
        {
            if ((m_Transform != null) && (m_IsHijacked == false))
            {
                m_StartingPoint = m_Transform.position;
            }
        }
    }

    void Update()
    {
        if (m_IsEnabled)
        {
            // Sets the home point lazily from the first enabled frame.
            if (m_StartingPoint == Vector3.zero)
            {
                m_StartingPoint = m_Transform.position;
            }

            StandUpright();

            if (m_IsHijacked == false)
            {
                if (m_IsIdle)
                {
                    // E.g. idling that began at 10.0 with an idle time of 1.5 ends once the time
                    // passes 11.5.
                    if (scrTimeKeeper.Instance.f_time - m_CurrentIdleTime > m_IdleTime)
                    {
                        m_IsIdle = false;

                        MoveToRandomInRange();
                    }
                }
                else if (m_AIManager.m_NavRequestCompleted)
                {
                    // The completed flag stays set if the request is refused, so the request is
                    // retried on the next frame.
                    if (m_AIManager.m_NavigationAgent.MoveToPosition(m_TempTarget, m_ReplanInterval))
                    {
                        m_AIManager.m_NavRequestCompleted = false;
                    }
                }
                else if (m_AIManager.m_NavRequestCompleted == false)
                {
                    // The first pending frame starts the timer. With the default of 15, a walk
                    // started at 20 is abandoned after 35 and re-issued toward home.
                    if (m_LastMoveTime == 0.0f)
                    {
                        m_LastMoveTime = scrTimeKeeper.Instance.f_time;
                    }
                    else if (scrTimeKeeper.Instance.f_time - m_LastMoveTime > m_MaxTimeToDestination)
                    {
                        MoveToRandomInRange();
                        // Cleared so that the timer restarts for the re-issued request.
                        m_LastMoveTime = 0.0f;
                    }
                }
            }
            else
            {
                // A hijacked AI skips the idle phase and turns toward the target before each
                // request.
                if (m_AIManager.m_NavRequestCompleted)
                {
                    Quaternion lookRotation = Quaternion.LookRotation(m_TempTarget - m_Transform.position);

                    //now interpolate between the rotations
                    m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, lookRotation, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

                    if (m_AIManager.m_NavigationAgent.MoveToPosition(m_TempTarget, m_ReplanInterval))
                    {
                        m_AIManager.m_NavRequestCompleted = false;
                    }
                }
                else if (m_AIManager.m_NavRequestCompleted == false)
                {
                    if (m_LastMoveTime == 0.0f)
                    {
                        m_LastMoveTime = scrTimeKeeper.Instance.f_time;
                    }
                    else if (scrTimeKeeper.Instance.f_time - m_LastMoveTime > m_MaxTimeToDestination)
                    {
                        MoveToRandomInRange();
                        m_LastMoveTime = 0.0f;
                    }
                }
            }
        }
    }

    private void StandUpright()
    {
        m_Transform.eulerAngles = new Vector3(0.0f, m_Transform.eulerAngles.y, 0.0f);
    }

    /// <summary>
    /// Activation restarts the walk timer and sets the max speed. A normal AI is pointed home,
    /// while a hijacked AI has its request cancelled so the hijack target is requested on the next
    /// Update.
    /// </summary>
    public override void UpdateAI()
    {
        m_LastMoveTime = 0.0f;
        m_AIManager.m_SteeringAgent.m_maxSpeed = m_AIManager.GetMovementSpeed();

        if (m_IsHijacked == false)
        {
            MoveToRandomInRange();
            m_IsEnabled = true;
        }
        else
        {
            m_IsEnabled = true;
            m_AIManager.m_NavRequestCompleted = true;
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
        }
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
    /// An enemy farther than the home radius from home gives 1, e.g. home at (10,0,0) and an enemy
    /// at (19,0,0) give 81 &gt; 80. An enemy within the radius gives 0. With no enemy, the
    /// behaviour claims 1 when hijacked or walking, or when the AI is alive, detects no enemy and
    /// stands away from the origin.
    /// </summary>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        float WanderChance = 0.0f;

        if (a_AIDetection.CurrentEnemy != null)
        {
            if ((a_AIDetection.CurrentEnemy.transform.position - m_StartingPoint).sqrMagnitude > m_MaxDistanceSqrFromHome)
            {
                WanderChance = 1.0f;

                if (m_AIManager.m_ActiveBehaviour != null && m_AIManager.m_ActiveBehaviour != this)
                {
                    // Any other active behaviour is stopped directly, so it gives way to the walk
                    // home.
                    m_AIManager.m_ActiveBehaviour.StopAI();
                }
            }
        }
        else
        {
            if (m_IsHijacked)
            {
                return 1.0f;
            }

            if (m_IsEnabled && !m_IsIdle)
            {
                WanderChance = 1.0f;
            }
            else if (m_AIManager != null)
            {
                if (m_AIManager.m_IsDead == false &&
                    a_AIDetection.GetEnemyDetected() == false &&
                    m_Transform.position != Vector3.zero)
                {
                    WanderChance = 1.0f;
                }
            }
        }

        return WanderChance;
    }

    /// <summary>
    /// Always sets home as the target, with no randomness in the shown code. Nothing happens if the
    /// home point is still zero, as when the AI stands exactly at the origin.
    /// </summary>
    private void MoveToRandomInRange()
    {
        if (m_StartingPoint == Vector3.zero)
        {
            m_StartingPoint = m_Transform.position;
        }

        if (m_StartingPoint != Vector3.zero)
        {
            m_TempTarget = m_StartingPoint;

            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
            m_AIManager.m_NavRequestCompleted = true;
        }
    }

    /// <summary>
    /// Clears the hijack even when disabled. When walking, it starts an idle with a random duration
    /// between m_IdleTimeMin and m_IdleTimeMax.
    /// </summary>
    private void TargetReached()
    {
        m_IsHijacked = false;

        if (m_IsEnabled && m_IsIdle == false)
        {
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);

            m_CurrentIdleTime = scrTimeKeeper.Instance.f_time;
            m_IsIdle = true;
            m_IdleTime = Random.Range(m_IdleTimeMin, m_IdleTimeMax);

            m_AIManager.m_AnimationManager.PlayIdleAnimation();
        }
    }

    /// <summary>
    /// Like TargetReached, but with a shorter idle drawn from 0.4 to m_IdleTimeMin, e.g. 0.4 to 1.0
    /// with the defaults. It leaves the hijack flag unchanged.
    /// </summary>
    private void QuickTargetReached()
    {
        if (m_IsEnabled && m_IsIdle == false)
        {
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);

            m_CurrentIdleTime = scrTimeKeeper.Instance.f_time;
            m_IsIdle = true;
            m_IdleTime = Random.Range(0.4f, m_IdleTimeMin);

            m_AIManager.m_AnimationManager.PlayIdleAnimation();
        }
    }

    void OnDestroy()
    {
        // Removes the two navigation handlers added in Initialise.
        if (m_AIManager != null && m_AIManager.m_NavigationAgent != null)
        {
            m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
            m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= MoveToRandomInRange;
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        //Specifically for maps, to stop them roaming above the level.
        if (m_StartingPoint != Vector3.zero)
        {
            // The ground layer is looked up only once, on the first collision.
            if (m_GroundLayer < 0)
            {
                m_GroundLayer = LayerMask.NameToLayer("Ground");
            }

            if (m_AIManager != null)
            {
                GameObject go = collision.gameObject;

                Combatant goCombatant = go.GetComponentInChildren<Combatant>();

                // A hit on a non-ally object that is neither tagged nor layered as ground cuts the
                // walk short; a hit on ground is ignored.
                if ((goCombatant == null) || (goCombatant.m_Allegiance != m_AIManager.m_Combatant.m_Allegiance))
                {
                    if ((go.tag != "Ground") && (go.layer != m_GroundLayer))
                    {
                        QuickTargetReached();
                        return;
                    }
                }

                // Allies also cut the walk short; the combatant is searched in the hit object's
                // children.
                if ((goCombatant != null) && (goCombatant.m_Allegiance == m_AIManager.m_Combatant.m_Allegiance))
                {
                    QuickTargetReached();
                }
            }
        }
    }

    /// <summary>
    /// Both target and home become the destination, so once the hijack ends the AI keeps returning
    /// to that point. The request is cancelled and the completed flag is set so that Update
    /// requests the destination on its next frame.
    /// </summary>
    public void HijackWanderBehaviour(Vector3 a_Destination)
    {
        m_TempTarget = a_Destination;
        m_StartingPoint = a_Destination;

        if (m_AIManager == null)
        {
            // Allows hijacking before Initialise has run, with the full setup.
            Initialise(GetComponent<AIManager>());
        }

        m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
        m_AIManager.m_NavRequestCompleted = true;

        m_IsHijacked = true;
        m_IsEnabled = true;

        m_LastMoveTime = 0.0f;
    }

}
