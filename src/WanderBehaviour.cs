/*
 * Moves an AI combatant between random points around an anchor on the navigation system, idling
 * for a random time at each stop. Control runs through the manager's shared m_NavRequestCompleted
 * flag. MoveToRandomInRange picks m_TempTarget and sets it. Update then turns toward the point and
 * requests a path, clearing the flag once the agent accepts. The agent's success event starts the
 * idle timer, and its failure event picks another point. A watchdog re-picks when a request runs
 * too long. HijackWanderBehaviour sends the combatant to a fixed destination instead. The
 * behaviour is never chosen in any multiplayer scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Basic wander behaviour.
/// Moves to wander position within range on navigation system, pausing for a few seconds there before setting a new wander position.
/// </summary>
public class WanderBehaviour : BaseBehaviour
{
    #region Floats
	/// <summary>
	/// Radius of the sphere around the anchor from which points are drawn; it is not flattened, so
	/// points may lie above or below the anchor.
	/// </summary>
	public float m_WanderRadius = 6f;
	public float m_WanderSpeed = 2f;
	public float m_RotationSpeed = 3f;
	
	/// <summary>
	/// Float Random.Range bounds for the idle time after a normal arrival.
	/// </summary>
	public float m_IdleTimeMin = 1f;
	public float m_IdleTimeMax = 2f;
	
	/// <summary>
	/// Passed to MoveToPosition with each request.
	/// </summary>
	public float m_ReplanInterval = 5f;
	/// <summary>
	/// Seconds a request may stay open before Update picks a new point.
	/// </summary>
	public float m_MaxTimeToDestination = 15f;

    public float m_WalkAnimSpeedModifier = 1f;
    public float m_RunAnimSpeedModifier = 1f;
    #endregion

    #region Objects
    /// <summary>
    /// When set, Reset keeps the first anchor instead of moving it to the current position.
    /// </summary>
    public bool m_WanderIndefinitely;
	#endregion
	protected Vector3 m_StartingPoint;
    protected Vector3 m_TempTarget = Vector3.zero;
	protected bool m_IsIdle;
	protected float m_CurrentIdleTime;
	/// <summary>
	/// Start time of the open request for the watchdog; 0 means not yet recorded, so the first
	/// waiting frame records it.
	/// </summary>
	protected float m_LastMoveTime;
	protected float m_IdleTime;

    protected Transform m_Transform;

    /// <summary>
    /// Ground layer index, looked up on the first collision; -1 means not looked up yet.
    /// </summary>
    private int m_GroundLayer = -1;

    /// <summary>
    /// True while heading to a destination given by HijackWanderBehaviour; any navigation success
    /// clears it.
    /// </summary>
    private bool m_IsHijacked;
    /// <summary>
    /// Reads each tuning value, keeping current values as defaults; the keys match those from
    /// GetOverrideStrings.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        m_WanderRadius = GetFloatValueFromDict(a_Overrides, "m_WanderRadius", m_WanderRadius);
        m_WanderSpeed = GetFloatValueFromDict(a_Overrides, "m_WanderSpeed", m_WanderSpeed);
        m_RotationSpeed = GetFloatValueFromDict(a_Overrides, "m_RotationSpeed", m_RotationSpeed);

        m_IdleTimeMin = GetFloatValueFromDict(a_Overrides, "m_IdleTimeMin", m_IdleTimeMin);
        m_IdleTimeMax = GetFloatValueFromDict(a_Overrides, "m_IdleTimeMax", m_IdleTimeMax);

        m_ReplanInterval = GetFloatValueFromDict(a_Overrides, "m_ReplanInterval", m_ReplanInterval);
        m_MaxTimeToDestination = GetFloatValueFromDict(a_Overrides, "m_MaxTimeToDestination", m_MaxTimeToDestination);
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
    }

    public override string[] GetOverrideStrings()
    {
        return new string[]
        {
            "m_WanderRadius","m_WanderSpeed","m_RotationSpeed",
            "m_IdleTimeMin","m_IdleTimeMax",
            "m_ReplanInterval","m_MaxTimeToDestination"
        };
    }

    public override void Initialise(AIManager a_AIManager)
	{
		m_BehaviourName = "Wander";
		base.Initialise(a_AIManager);
		
		m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
		// Failure picks a new random point instead of idling.
		m_AIManager.m_NavigationAgent.OnNavigationRequestFailed += MoveToRandomInRange;
		m_AIManager.m_Combatant.MoveSpeedChanged += UpdateMovementSpeed;
		
		m_Transform = transform;
		// Runs after m_Transform is set, because Reset leaves the anchor alone while the transform
		// is null.
		Reset();
	}
	
	/// <summary>
	/// Anchors wandering at the current position unless heading to a hijack destination, whose
	/// anchor must survive; wandering indefinitely keeps the first anchor (zero means none yet).
	/// </summary>
	public override void Reset()
	{
		m_LastMoveTime = 0f;

		if ((!m_WanderIndefinitely || m_StartingPoint == Vector3.zero) && m_Transform != null && ! m_IsHijacked)
		{
			m_StartingPoint = m_Transform.position;
        }
	}
	
	private const float ROTATION_OFFSET = 0.05f;

	private void Update()
	{
        if (m_IsEnabled)
        {
            // Zeroes the pitch and roll that looking toward a higher or lower point would add.
            StandUpright();
            if (!m_IsHijacked)
            {
                if (m_IsIdle)
                {
                    // E.g. idle starting at 10.0 with m_IdleTime 1.5 ends on the first frame after
                    // 11.5.
                    if (scrTimeKeeper.Instance.f_time - m_CurrentIdleTime > m_IdleTime)
                    {
                        m_IsIdle = false;
                        MoveToRandomInRange();
                    }
                }
                else if (m_AIManager.m_NavRequestCompleted)
                {
                    Quaternion look = Quaternion.LookRotation(m_TempTarget - m_Transform.position);

                    m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, look, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

                    // The flag is cleared only when the agent accepts; if it refuses, the next
                    // frame turns and tries again.
                    if (m_AIManager.m_NavigationAgent.MoveToPosition(m_TempTarget, m_ReplanInterval))
                    {
                        m_AIManager.m_NavRequestCompleted = false;
                    }

                }
                else if (!m_AIManager.m_NavRequestCompleted)
                {
                    // The first waiting frame records the start, and a request open longer than
                    // m_MaxTimeToDestination, 15 seconds by default, is abandoned for a new point.
                    if (m_LastMoveTime == 0f)
                    {
                        m_LastMoveTime = scrTimeKeeper.Instance.f_time;
                    }
                    else
                    {
                        if (scrTimeKeeper.Instance.f_time - m_LastMoveTime > m_MaxTimeToDestination)
                        {
                            MoveToRandomInRange();
                            m_LastMoveTime = 0f;
                        }
                    }
                }
            }
            else
            {
                // A hijack skips idling but repeats the request and watchdog steps. The watchdog's
                // fallback point lies around the destination, since HijackWanderBehaviour made it
                // the anchor.
                if (m_AIManager.m_NavRequestCompleted)
                {
                    Quaternion look = Quaternion.LookRotation(m_TempTarget - m_Transform.position);

                    m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, look, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

                    if (m_AIManager.m_NavigationAgent.MoveToPosition(m_TempTarget, m_ReplanInterval))
                    {
                        m_AIManager.m_NavRequestCompleted = false;
                    }

                }
                else if (!m_AIManager.m_NavRequestCompleted)
                {
                    if (m_LastMoveTime == 0f)
                    {
                        m_LastMoveTime = scrTimeKeeper.Instance.f_time;
                    }
                    else
                    {
                        if (scrTimeKeeper.Instance.f_time - m_LastMoveTime > m_MaxTimeToDestination)
                        {
                            MoveToRandomInRange();
                            m_LastMoveTime = 0f;
                        }
                    }
                }
            }
        }
	}
	
	private void StandUpright()
	{
		m_Transform.eulerAngles = new Vector3(0f, m_Transform.eulerAngles.y, 0f);
	}
	
	public override void UpdateAI()
	{
		m_LastMoveTime = 0f;

		// Caps steering speed on each activation; UpdateMovementSpeed tracks later changes.
		m_AIManager.m_SteeringAgent.m_maxSpeed = m_AIManager.GetMovementSpeed();

        if (!m_IsHijacked)
        {
            MoveToRandomInRange();
            m_IsEnabled = true;
        }
        else
        {
            // Keeps m_TempTarget, cancels any request and sets the flag, so Update re-issues the
            // request to the hijack destination.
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
		
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
        // Checked first, so even a hijack cannot select this behaviour in a multiplayer scene.
        if (Helper.InMultiplayerScene(MULTIPLAYER_SCENE_ENUM_TYPE.ANY_SCENE))
		{
			return 0f;
		}

        float chance = 0f;

        if (m_IsHijacked)
        {
            return 1f;
        }

        // 0.9 only when alive and no enemy is detected.
        if (m_AIManager != null && !m_AIManager.m_IsDead && !a_AIDetection.GetEnemyDetected())
        {
            chance = 0.9f;
        }

		return chance;
	}
	
	/// <summary>
	/// Cancels the current request and sets the flag so the next Update turns toward the new point
	/// and requests a path.
	/// </summary>
	private void MoveToRandomInRange()
	{
		m_TempTarget = m_StartingPoint + UnityEngine.Random.insideUnitSphere * m_WanderRadius;
        m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
		
		m_AIManager.m_NavRequestCompleted = true;
	}

	/// <summary>
	/// Any navigation success ends a hijack, even while disabled; the idle timer starts only when
	/// enabled and not already idle.
	/// </summary>
	private void TargetReached()
	{
        m_IsHijacked = false;
		if (m_IsEnabled && !m_IsIdle)
		{
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);

			m_CurrentIdleTime = scrTimeKeeper.Instance.f_time;
			m_IsIdle = true;
			m_IdleTime = UnityEngine.Random.Range(m_IdleTimeMin, m_IdleTimeMax);

            m_AIManager.m_AnimationManager.PlayIdleAnimation();
		}
	}

    /// <summary>
    /// Like TargetReached but with a shorter idle, from 0.4 up to m_IdleTimeMin, and it leaves any
    /// hijack in place.
    /// </summary>
    private void QuickTargetReached()
    {
        if (m_IsEnabled && !m_IsIdle)
        {
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);

            m_CurrentIdleTime = scrTimeKeeper.Instance.f_time;
            m_IsIdle = true;
            m_IdleTime = UnityEngine.Random.Range(0.4f, m_IdleTimeMin);

            m_AIManager.m_AnimationManager.PlayIdleAnimation();
        }
    }

	private void OnDestroy()
	{
		if (m_AIManager != null && m_AIManager.m_NavigationAgent != null)
		{
			m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
			m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= MoveToRandomInRange;
		}
    }

    /// <summary>
    /// A non-combatant or enemy object triggers a short idle unless it is tagged Ground or on the
    /// Ground layer; an ally always triggers it.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (m_GroundLayer < 0)
        {
            m_GroundLayer = LayerMask.NameToLayer("Ground");
        }

        if (m_AIManager != null)
        {
            GameObject go = collision.gameObject;

            Combatant c = go.GetComponentInChildren<Combatant>();
            if (c == null || c.m_Allegiance != m_AIManager.m_Combatant.m_Allegiance)
            {
                if (go.tag != "Ground" && go.layer != m_GroundLayer)
                {
                    QuickTargetReached();
                    return;
                }
            }

            if (c != null && c.m_Allegiance == m_AIManager.m_Combatant.m_Allegiance)
            {
                QuickTargetReached();
            }
        }
    }

    /// <summary>
    /// Sets the destination as both target and anchor. If Initialise has not run, it runs here, and
    /// the anchor is set again because Initialise's Reset overwrites it with the current position.
    /// The flag and the cancelled request make the next enabled Update request a path to the
    /// destination.
    /// </summary>
    public void HijackWanderBehaviour(Vector3 a_Destination)
    {
        m_TempTarget = a_Destination;
        m_StartingPoint = a_Destination;

        if (m_AIManager == null)
        {
            Initialise(GetComponent<AIManager>());
            m_StartingPoint = a_Destination;
        }

        m_AIManager.m_NavigationAgent.CancelActiveRequest(true);
        m_AIManager.m_NavRequestCompleted = true;
        m_IsHijacked = true;
        m_IsEnabled = true;

        m_LastMoveTime = 0f;
    }
}
