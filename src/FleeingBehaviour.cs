/*
 * Makes the unit run directly away from m_Target, which defaults to the Player-tagged object, by
 * setting its Rigidbody velocity each frame. ChanceForBehaviour always returns 0, so this is never
 * chosen by scoring and has to be started through UpdateAI. That call cancels navigation and
 * records the current height. Update then turns the unit away, plays the run animation, and pins
 * it to that height and upright.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AIManager))]
public class FleeingBehaviour : BaseBehaviour
{
	public float m_FleeSpeed = 1.5f;
	public float m_ReplanInterval = 0.5f;
	public float m_RotationSpeed = 4f;
	public Transform m_Target;
    private Transform m_Transform;
	public float m_SkewRange = 30f;
	private float m_VectorSkew;
	public bool m_Skew = true;
	private bool m_SkewUp = true;
	public float m_OriginalYVal = 0f;
	
	public float m_TimeBetweenFleeChecks = 5f;
	protected float m_TimeSinceLastCheck;

	private void Awake()
	{

	}

	private void Start()
	{

	}
	
	public override void Initialise(AIManager a_AIManager)
	{
		base.Initialise(a_AIManager);
		if(m_Target == null)
		{
			m_Target = GameObject.FindGameObjectWithTag("Player").transform;
		}
        m_Transform = transform;
	}
	
	private void Update ()
	{
		// The check timer counts down even while the behaviour is disabled.
		if (m_TimeSinceLastCheck > 0f)
		{
			m_TimeSinceLastCheck -= scrTimeKeeper.Instance.f_deltaTime;
		}
		
		if (m_IsEnabled)
		{
			if (m_Skew)
			{
				if (m_SkewUp)
				{
					// The skew random-walks upward until it exceeds m_SkewRange, then downward
					// until below -m_SkewRange, swinging between ±30 by default.
					m_VectorSkew += Random.Range(0f, 1f);
					
					if (m_VectorSkew > m_SkewRange)
					{
						m_SkewUp = false;
					}
				}
				else
				{
					m_VectorSkew += Random.Range(-1f, 0f);
					
					if (m_VectorSkew < -m_SkewRange)
					{
						m_SkewUp = true;
					}
				}
			}
			else
			{
				m_VectorSkew = 0f;	
			}
			
			if (m_Target != null)
			{
				// Looking along self minus target points away from the target.
				Quaternion toTargetRotation = Quaternion.LookRotation(m_Transform.position - m_Target.position);
				m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, toTargetRotation, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);
		      	
				// Velocity is set directly each frame, so the unit moves at m_FleeSpeed along its
				// current facing, 1.5 units per second by default.
				GetComponent<Rigidbody>().velocity = m_Transform.forward * m_FleeSpeed;
				
				m_AIManager.m_AnimationManager.PlayRunAnimation();
				
				//Stay on the same y-val as when the update was called
				m_Transform.position = new Vector3(
					m_Transform.position.x,
					m_OriginalYVal,
					m_Transform.position.z);
				
				// Pitch and roll are zeroed because looking away from a target at a different
				// height would tilt the unit.
				m_Transform.eulerAngles = new Vector3(
					0,
					m_Transform.eulerAngles.y,
					0);
			}
			else
			{
				Debug.LogWarning("Target is null", gameObject);
			}
		}	
	}
	
	public override void UpdateAI()
	{
		m_IsEnabled = true;
		
		if (m_AIManager != null && m_AIManager.m_NavigationAgent != null)
		{	
			//Cancel all navigation requests as they are irrelevant
			m_AIManager.m_NavigationAgent.CancelActiveRequest();
			m_AIManager.m_NavRequestCompleted = true;
			
			//Record the original y-val in the transfom
			m_OriginalYVal = m_Transform.position.y;
		}
	}
	
	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
		return 0f;
	}
	
	public override void ReceiveOverrideDictionary(Dictionary<string, System.Object> a_Overrides, string[] a_SkillTags = null)
	{
		throw new System.NotImplementedException();
	}
	
	public override string[] GetOverrideStrings()
	{
		throw new System.NotImplementedException();
	}
	
	public override void ReceiveSkills(string[] a_SkillTags)
	{
	}
}
