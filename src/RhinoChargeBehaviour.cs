/*
 * Runs a charge attack for an AI combatant. Once picked, it turns toward the current enemy each
 * frame, and when it faces within 5 degrees it sweeps the rigidbody forward over the distance to
 * the enemy. A clear sweep starts blinking and, 1.3 seconds later, asks the combatant to use the
 * charge skill at the enemy's position. A blocked sweep, an enemy in a dead zone or a refused
 * skill disables it. Initialise polls each frame until the combatant has a RhinoChargeSkill under
 * m_SkillTag, then hooks its ChargeEnded event to StopAI and both navigation outcomes to
 * TargetReached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SampleClassLibrary;

/// <summary>
/// Behaviour for rhino minibosses:
/// .Rotates to face its target
/// .When the rotation angle is acceptable, tests to see if an unobstructed forward charge would result in hitting the target
/// .If the test passes, charges to target and damages them.
/// .If the test fails, exits behaviour.
/// </summary>

public class RhinoChargeBehaviour : BaseBehaviour
{
	protected bool m_MovedSideways;
	/// <summary>
	/// Set when Update launches the skill delay, so turning and sweeping stop for the rest of this
	/// activation; UpdateAI clears it.
	/// </summary>
	protected bool m_ChargeStarted;
	protected Combatant m_Combatant;
	/// <summary>
	/// Enemy taken from detection on each UpdateAI; Update does nothing while it is null.
	/// </summary>
	private Combatant m_Target;
	private Transform m_Transform;

    public float m_RotationSpeed = 4f;
	protected float m_MoveSpeed = 4f;

    /// <summary>
    /// Overwritten by the first tag passed to ReceiveOverrideDictionary, and again by the found
    /// skill's own tag.
    /// </summary>
    public string m_SkillTag = "";
    public int m_SkillLevel = 0;

    protected float m_RunAwayTimeOutTimer = 0f;
    protected const float MAX_RUNAWAY_TIME = 1.5f;

    public GameObject m_DirectionIndicator;
    /// <summary>
    /// Reads rotation speed and skill level, keeping current values as defaults, and registers
    /// every tag with the combatant. The first element is read directly, so callers must pass at
    /// least one tag. The level is rounded, e.g. 2.6 becomes 3.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        m_Combatant = GetComponent<Combatant>();

        m_RotationSpeed = GetFloatValueFromDict(a_Overrides, "m_RotationSpeed", m_RotationSpeed);

        m_SkillLevel = Mathf.RoundToInt(GetFloatValueFromDict(a_Overrides, BaseBehaviour.SKILL_LEVEL_TAG, m_SkillLevel));
        m_SkillTag = a_SkillTags[0];

        foreach (string s in a_SkillTags)
        {
            m_Combatant.ReceiveSkillTag(s, m_SkillLevel, a_Overrides);
        }
    }

    public override string[] GetOverrideStrings()
    {
        return null;
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
    }

    public override void UpdateAI()
	{
		m_IsEnabled = true;
		m_Target = m_AIManager.m_Detection.CurrentEnemy;
		m_ChargeStarted = false;
	}
	
	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	
	/// <summary>
	/// Returns 1 while active so it keeps control; otherwise 0.9 when an enemy is detected and the
	/// skill's cooldown status is at least 1, else 0.
	/// </summary>
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
		if (m_IsEnabled)
		{
			return 1.0f;
		}

        if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected()  &&
            a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
        {
            return 0.9f;
        }
        else
        {
            return 0f;
        }
	}
	
	public override void Initialise(AIManager a_AIManager)
	{
		m_BehaviourName = "Rhino Charge";
		base.Initialise(a_AIManager);
		m_Transform = transform;

		m_IsEnabled = false;

        // The polling coroutine is hosted by CorePersistent's instance rather than by this
        // component.
        CorePersistent.Instance.StartCoroutine(InitialiseChargeSkillWhenAvailable(a_AIManager));

        // m_Combatant is only assigned in ReceiveOverrideDictionary before this point, so that
        // call must come before Initialise.
        m_MoveSpeed = m_Combatant.MoveSpeed;
	}

    private IEnumerator InitialiseChargeSkillWhenAvailable(AIManager a_AIManager)
    {
        RhinoChargeSkill rcs = null;
        
        // Retries once per frame until the skill is found; a null manager ends the loop without
        // hooking anything.
        while (a_AIManager != null && rcs == null)
        {
            rcs = a_AIManager.m_Combatant.GetSkill(m_SkillTag) as RhinoChargeSkill;

            if (rcs != null)
            {
                rcs.ChargeEnded += OnChargeEnded;
                m_SkillTag = rcs.m_SkillTag;

                // Both outcomes go to TargetReached, which only flags completion while this
                // behaviour is enabled.
                m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
                m_AIManager.m_NavigationAgent.OnNavigationRequestFailed += TargetReached;

                m_Combatant = GetComponent<Combatant>();
                if (m_Combatant != null)
                {
                    m_MoveSpeed = m_Combatant.m_MoveSpeed;
                }

                m_IsEnabled = false;
            }
            else
            {
                yield return null;
            }
        }
    }
	
	private void Update()
	{
		if (m_IsEnabled && m_Target != null)
		{
            if (!m_Target.m_InDeadZone)
            {
                if (!m_ChargeStarted)
                {
                    Vector3 dir = (m_Target.transform.position - m_Transform.position);

                    // Vector slerp by speed times frame delta: at speed 4 and delta 0.025, the
                    // forward vector covers 10% of the remaining angle each frame. The direction
                    // includes height, so the body can tilt.
                    m_Transform.forward = Vector3.Slerp(m_Transform.forward, dir, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

                   if (Vector3.Angle(m_Transform.forward, dir) < 5f)
                    {
                        bool pathClear = CheckSweep();

                        if (pathClear)
                        {
                            // Marked before the coroutine starts, so later frames skip the check
                            // during the wind-up.
                            m_ChargeStarted = true;
                            m_BlinkMax = 100;
                            TurnOnBlinking();
                            StartCoroutine(DoSkill());
                        }
                        else
                        {
                            // A blocked path ends the behaviour without using the skill.
                            m_IsEnabled = false;
                        }
                    }
                }
            }
            else
            {
                m_IsEnabled = false;
            }
		}
	}

    private IEnumerator DoSkill()
    {
        // The skill aims at the target's position after the delay, not at where it stood when the
        // sweep passed.
        yield return new WaitForSeconds(1.3f);
        
        // On success it stays enabled until ChargeEnded calls StopAI.
        if (!m_AIManager.GetCombatant().DoSkill(m_SkillTag, new SkillInput(m_Target.transform.position)))
        {
            m_IsEnabled = false;
        }
    }

    /// <summary>
    /// Sweeps the rigidbody forward over the centre-to-centre distance to the target. The first hit
    /// on a layer other than 12 fails the test, and no hits passes it. A hit on the target's own
    /// collider fails it too, unless that collider is on that layer.
    /// </summary>
    protected bool CheckSweep()
    {
        RaycastHit[] results = m_Combatant.m_RigidBody.SweepTestAll(m_Transform.forward,
                                Vector3.Distance(m_Transform.position, m_Target.transform.position));
        bool canSee = true;
        foreach (RaycastHit hit in results)
        {
            if (hit.transform.gameObject.layer != 12)
            {
                canSee = false;
                break;
            }
        }

        return canSee;
    }

    private void OnChargeEnded(RhinoChargeSkill a_Charge, Combatant a_Combatant)
    {
        StopAI();
    }

    protected void TargetReached()
    {
        if (m_IsEnabled)
            m_AIManager.m_NavRequestCompleted = true;
    }
}
