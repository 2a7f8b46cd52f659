/*
 * Runs a charge attack as a per-frame state machine in Update. While enabled with a valid target,
 * it first adjusts distance: it navigates closer beyond the ideal band and backs away inside it,
 * with a time limit on backing away. It then strafes in a random sideways direction for a set
 * time, then calls StartCharge. A nonzero collider offset skips straight to StartCharge.
 * StartCharge aims at the target, sweeps for obstacles, blinks and runs DoSkill, which shows a
 * scaled tell for 0.9 s before firing the "charge" skill at the recorded target position. The
 * skill's ChargeEnded event restores the collider and stops the AI, and navigation callbacks free
 * RunCloser to issue new requests.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ChargeBehaviour : BaseBehaviour
{	
	public float m_IdealDistToPlayer = 3.0f;
	public float m_IdealDistToPlayerRange = 0.5f;
	public float m_RotationSpeed = 4.0f;
	/// <summary>
	/// Overwritten in Initialise from m_Combatant.MoveSpeed and again from m_MoveSpeed once the
	/// charge skill is found.
	/// </summary>
	protected float m_MoveSpeed = 4.0f; // Will be populated later.
	public float m_MoveSpeedModifier = 1.125f;
	public float m_SidewayMoveDuration = 0.7f;

	protected bool m_MovedToIdealPos = false;
	protected bool m_MovedSideways = false;
	protected bool m_ChargeStarted = false;

	protected bool m_MovingLeft = true;
	/// <summary>
	/// Seconds of strafing left; reloaded from m_SidewayMoveDuration each time the ideal distance
	/// is reached.
	/// </summary>
	protected float m_SidewayMoveTimeRemaining;
	
	protected Combatant m_Combatant;
	private Combatant m_Target;

	private Vector3 m_TargetPos;
	private Transform m_Transform;

    public string m_SkillTag;
    public int m_SkillLevel;

	// Charge Run away Time out timer
	public float MAX_RUNAWAY_TIME = 3.0f;
	/// <summary>
	/// Once the timer passes the limit, a too-close target falls into the settle branch; e.g. limit
	/// 3 s at delta 0.02 allows 150 frames of retreat.
	/// </summary>
	protected float m_RunAwayTimeOutTimer = 0.0f; // Every time we switch to charge we run the timer, If it goes over MAX_RUNAWAY_TIME we put is back into charge mode

    public float m_SpeedToDistanceMultiplier = 0.5f;


    #region Compound Skill Variables
    private CapsuleCollider m_Collider;
    private float m_ColliderYOffset = 0f;
    private float m_ColliderYCharge;
    private float m_ColliderYOriginal;
    private float m_ColliderHeightOriginal;
    private float m_ColliderRadiusOriginal;
    #endregion


	
	/// <summary>
	/// Assigns m_Combatant, which Initialise dereferences for the move speed; each lookup passes
	/// the current field value as its default.
	/// </summary>
	public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
	{
	    m_Combatant = GetComponent<Combatant>();

        m_IdealDistToPlayer = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IdealDistToPlayer", m_IdealDistToPlayer);
	    m_IdealDistToPlayerRange = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_IdealDistToPlayerRange",
	        m_IdealDistToPlayerRange);
	    m_RotationSpeed = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_RotationSpeed", m_RotationSpeed);
	    m_MoveSpeedModifier = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MoveSpeedModifier", m_MoveSpeedModifier);
	    m_SidewayMoveDuration = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_SidewayMoveDuration", m_SidewayMoveDuration);

        // The level is read as a float and rounded, e.g. 2.6 becomes 3, then passed to every
        // ReceiveSkillTag call.
        m_SkillLevel = Mathf.RoundToInt(DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, BaseBehaviour.SKILL_LEVEL_TAG, m_SkillLevel));

        #region Compound Skill Variables
        m_ColliderYOffset = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ColliderYOffset", m_ColliderYOffset);
        #endregion

        // a_SkillTags must hold at least one entry; the first becomes m_SkillTag.
        m_SkillTag = a_SkillTags[0];

        foreach (string skillName in a_SkillTags)
        {
            m_Combatant.ReceiveSkillTag(skillName, m_SkillLevel, a_Overrides);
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
		m_MovedToIdealPos = false;
		m_ChargeStarted = false;

        // The default speed of 4 is raised to 10 on activation; an overridden value other than
        // exactly 4 is kept.
        if (m_RotationSpeed == 4.0f)
            m_RotationSpeed = 10.0f;
	}	
	
	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	
	public override float ChanceForBehaviour( Combatant a_Combatant, AIDetection a_AIDetection )
	{			
	   if (m_IsEnabled)
	       return 1.0f;
	   
        // Returns 0.33 when an enemy is detected and the skill exists with its cooldown status at
        // 1 or more.
        if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() && a_Combatant.GetSkill(m_SkillTag) != null && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
        {
	        return 0.33f;
        }
	   
		return 0.0f;
	}
	
	public override void Initialise( AIManager a_AIManager )
	{
		m_BehaviourName = "Charge";
		base.Initialise( a_AIManager );
		m_Transform = transform;
        m_IsEnabled = false;

        // The coroutine is owned by CorePersistent rather than this component; it polls each frame
        // until the charge skill appears.
        CorePersistent.Instance.StartCoroutine( InitialiseChargeSkillWhenAvailable(a_AIManager) );

        // Reads m_Combatant, set by ReceiveOverrideDictionary or by the coroutine if it found the
        // skill on its first pass.
        m_MoveSpeed = m_Combatant.MoveSpeed;
	    
		// Resetting out ChargeSkill's CE Tell to be inactive
		ChargeSkill_2 _ChargeSkill = m_AIManager.GetCombatant().GetSkill("charge") as ChargeSkill_2;
		if (_ChargeSkill != null)
			_ChargeSkill.m_EnemyTellGO.SetActive(false);

        m_Collider = transform.GetComponent<Collider>() as CapsuleCollider;
        m_ColliderHeightOriginal = m_Collider.height;
        m_ColliderRadiusOriginal = m_Collider.radius;
        // Charge centre Y is the original centre plus the offset, e.g. 1.0 + (-0.5) = 0.5; both
        // are captured once here.
        m_ColliderYCharge = m_Collider.center.y + m_ColliderYOffset;
        m_ColliderYOriginal = m_Collider.center.y;
	}

    public override void Reset()
    {
        if (m_AIManager != null)
        {
            // Resetting out ChargeSkill's CE Tell to be inactive
            ChargeSkill_2 _ChargeSkill = m_AIManager.GetCombatant().GetSkill("charge") as ChargeSkill_2;
            _ChargeSkill.m_EnemyTellGO.SetActive(false);
        }
    }
	
	private IEnumerator InitialiseChargeSkillWhenAvailable( AIManager a_AIManager )
    {
        ChargeSkill_2 cs = null;
        // Ends when the skill is found or the manager is null; otherwise it yields one frame and
        // retries.
        while (a_AIManager != null && cs == null)
        {
            cs = a_AIManager.m_Combatant.GetSkill(m_SkillTag) as ChargeSkill_2;

            if (cs != null)
            {
                // Subscriptions happen only once, on the pass that finds the skill; m_SkillTag is
                // then replaced with the skill's own tag.
                cs.ChargeEnded += OnChargeEnded;
                m_SkillTag = cs.m_SkillTag;

                // Both success and failure route to TargetReached, so a failed path request also
                // lets RunCloser issue a new one.
                a_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
                a_AIManager.m_NavigationAgent.OnNavigationRequestFailed += TargetReached;

                m_Combatant = GetComponent<Combatant>();
                
                if (m_Combatant != null)
                {
                    m_MoveSpeed = m_Combatant.m_MoveSpeed;
                }

                m_IsEnabled = false;
            }
            else
                yield return null;
        }
    }

    private void Update()
	{	
		if (m_IsEnabled)
		{
			if (m_Target != null && !m_Target.m_InDeadZone)
			{
                // A nonzero collider offset skips positioning and strafing and goes straight to
                // aiming and charging every frame.
                if (m_ColliderYOffset != 0)
                {
                    StartCharge();
                }
                else if (!m_MovedToIdealPos)
				{
					float _Dist = Vector3.Distance(m_Transform.position, m_Target.transform.position);
					// Example: ideal 3 with range 0.5 runs closer beyond 3.5, backs away under
					// 2.5, and settles between 2.5 and 3.5.
					if (_Dist > m_IdealDistToPlayer + m_IdealDistToPlayerRange)
					{
						RunCloser();
					}
					else if (m_RunAwayTimeOutTimer < MAX_RUNAWAY_TIME && _Dist < m_IdealDistToPlayer - m_IdealDistToPlayerRange)
					{
						// Update our Runaway timer
						m_RunAwayTimeOutTimer += scrTimeKeeper.Instance.f_deltaTime;

						// Now run away			
						RunAway();
					}
					else
					{
						m_RunAwayTimeOutTimer = 0.0f; // Reset the timer
						GetComponent<Rigidbody>().velocity = Vector3.zero;
						m_MovedToIdealPos = true;
						m_MovedSideways = false;
						m_SidewayMoveTimeRemaining = m_SidewayMoveDuration;
						// Picks the strafe direction randomly, about half the time each way.
						m_MovingLeft = UnityEngine.Random.value > 0.5;
					}
				}
				else if (!m_MovedSideways)
				{
					if (m_MovingLeft)
					{
						RunSideways(true);
					}
					else
					{
						RunSideways(false);
					}
					
					// Strafing continues until the duration runs out; the next frame then reaches
					// StartCharge.
					m_SidewayMoveTimeRemaining -= scrTimeKeeper.Instance.f_deltaTime;
					if (m_SidewayMoveTimeRemaining <= 0.0f)
					{
					 	m_MovedSideways = true;
					}
				}
				else
				{
					StartCharge();
				}
			}
			else
			{
				m_IsEnabled = false;
			}
		}
	}
	
	public void StartCharge()
	{
	    if (!m_ChargeStarted)
	    {
	        GetComponent<Rigidbody>().velocity = Vector3.zero;

	        Vector3 _Look = m_Target.transform.position - m_Transform.position;

	        m_Transform.forward = Vector3.Slerp(m_Transform.forward, _Look, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

	        // The charge fires only once aimed within 5 degrees; otherwise Update calls again next
	        // frame and the turn continues.
	        if (Vector3.Angle(m_Transform.forward, _Look) < 5.0f)
	        {
	            // A blocked sweep disables the behaviour instead of charging.
	            if (CheckSweep())
	            {
	                m_ChargeStarted = true;
	                TurnOnBlinking();
	                StartCoroutine(DoSkill());

	                // DoSkill reads m_TargetPos only after its 0.9 s wait, so the position
	                // captured here is the one charged at.
	                m_TargetPos = m_Target.m_Transform.position;
	            }
	            else
	            {
	                m_IsEnabled = false;
	            }
	        }
	    }
	}

	private IEnumerator DoSkill()
	{
        // Change the collider if necessary
        if (m_ColliderYOffset != 0)
        {
            // Moves the collider centre to the charge height; OnChargeEnded puts it back.
            m_Collider.center = new Vector3(m_Collider.center.x, m_ColliderYCharge, m_Collider.center.z);
        }

		// Ensure to turn on our CE Tell
		ChargeSkill_2 _ChargeSkill = m_AIManager.GetCombatant().GetSkill("charge") as ChargeSkill_2;

		// Turn it on
		if (_ChargeSkill != null)
		{
			if (_ChargeSkill.m_EnemyTellTransformToScale != null)
			{
				// Tell depth is the speed modifier times m_SpeedToDistanceMultiplier, e.g. 6 × 0.5
				// = 3 units, then shifted 1.5 units forward to centre it.
				float _ChargeSpeedModifier = _ChargeSkill.CalculateChargeSpeedModifier(m_Target.m_Transform.position);

                // Calculate the new x dimension of our billboard that tells the player our charge skill
                float _EnemyExplicitTellModifier = _ChargeSpeedModifier * m_SpeedToDistanceMultiplier;

                Vector3 vScale = new Vector3(1.0f, 1.0f, _EnemyExplicitTellModifier);
                _ChargeSkill.m_EnemyTellTransformToScale.localScale = vScale;

                // We want to make sure that the indicator is offset properly - so set it to the origin and then move it
                Vector3 vOffset = m_AIManager.GetCombatant().m_Transform.forward * _EnemyExplicitTellModifier;

                _ChargeSkill.m_EnemyTellTransformToScale.localPosition = Vector3.zero;
                _ChargeSkill.m_EnemyTellTransformToScale.Translate(0.0f, 0.0f, _EnemyExplicitTellModifier/2.0f);
			}

			_ChargeSkill.m_EnemyTellGO.SetActive(true);
		}

		// The tell stays up as a 0.9 s warning before the skill fires.
		yield return new WaitForSeconds(0.9f);
	
		// On success the behaviour stays enabled until ChargeEnded calls StopAI; on failure it
		// disables itself here.
		if (m_AIManager.GetCombatant().DoSkill("charge", new SkillInput(m_TargetPos)))
		{
		}
		else
		{
            m_IsEnabled = false;
		}

		// The tell is hidden after either outcome.
		_ChargeSkill.m_EnemyTellGO.SetActive(false);
	}
	
	protected bool CheckSweep()
	{
		// Not the most accurate detection, but enough for what we need, we just don't want the enemy to ram itself into scenery
	
		RaycastHit[] _RayHitInfo = m_Combatant.m_RigidBody.SweepTestAll(m_Transform.forward, Vector3.Distance(m_Transform.position, m_Target.transform.position));
		
		// Floor is on layer 12, so this means if we hit something, the thing we hit should be removed from the list and no longer count
		
		bool _Hit = true;
		foreach(RaycastHit info in _RayHitInfo)
		{	
			// A hit that is not on layer 12 and not under the target's transform blocks the
			// charge, e.g. a wall; an empty hit list counts as clear.
			if (info.transform.gameObject.layer != 12 && !info.transform.IsChildOf(m_Target.transform))
			{
				_Hit = false;
		        break;
			}
		}
		
		return _Hit;
	}
	
	private void OnChargeEnded(ChargeSkill_2 a_Charge, Combatant a_Combatant)
	{
        // Revert our collider
        if (m_ColliderYOffset != 0)
        {
            // Restores the centre, height and radius captured in Initialise.
            m_Collider.center = new Vector3(m_Collider.center.x, m_ColliderYOriginal, m_Collider.center.z);
            m_Collider.height = m_ColliderHeightOriginal;
            m_Collider.radius = m_ColliderRadiusOriginal;
        }

		StopAI();
	}
	
	protected void RunAway()
	{
        //the way the turning to ideal position code works is through the idealdistancetoplayerrange
        //this is also the way it works where they will just stop within 2 units of each other

		Quaternion _LookRotation = Quaternion.LookRotation(m_Transform.position - m_Target.transform.position);

		FaceAndRun(_LookRotation);
	}
	
	protected void RunSideways(bool a_RunLeft)
	{
		// Starts from a rotation facing away from the target; the 90-degree yaw turns it
		// perpendicular for strafing.
		Quaternion _LookRotation = Quaternion.LookRotation(m_Transform.position - m_Target.transform.position);
		if (a_RunLeft)
		{
			// -90 yaw when a_RunLeft is true, +90 otherwise.
			_LookRotation *= Quaternion.Euler( 0, -90, 0 );
		}
		else
		{
			_LookRotation *= Quaternion.Euler( 0, 90, 0 );
		}
		
		FaceAndRun(_LookRotation);
	}

	protected void RunCloser()
	{
		// A new request is made only after TargetReached reports the last one finished, so
		// MoveToPosition is not called every frame.
		if (m_AIManager.m_NavRequestCompleted) // nav query is complete
		{
			// Arrival distance is the outer edge of the ideal band, so navigation stops where
			// Update's distance checks can settle.
			m_AIManager.m_SteeringAgent.m_arrivalDistance = m_IdealDistToPlayer + m_IdealDistToPlayerRange;   // normal increased arrival distance so that NPC can chase player to shorter distances
			if (m_AIManager.m_NavigationAgent.MoveToPosition(m_Target.transform.position, 1.0f))
			{
			m_AIManager.m_NavRequestCompleted = false;
			}
		}
	}
	
	private void FaceAndRun(Quaternion a_LookRotation)
	{
			m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, a_LookRotation, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);
		// Velocity is set directly each frame: forward × speed × modifier, e.g. 4 × 1.125 = 4.5
		// units/s.
		GetComponent<Rigidbody>().velocity = m_Transform.forward * (m_MoveSpeed * m_MoveSpeedModifier);
	}

	protected void TargetReached()
	{
		// A callback that arrives while the behaviour is idle leaves the flag untouched.
		if (m_IsEnabled)
		{
			m_AIManager.m_NavRequestCompleted = true;
		}
	}
}
