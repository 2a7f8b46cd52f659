/*
 * Runs a single elephant attack once chosen, then hands control back. UpdateAI resets the timers
 * and snapshots the detected enemy. Update then either turns toward the target and attacks at
 * once, or (with m_MoveToTarget) navigates until the target's edge is within m_ArrivalRadius,
 * faces it, and attacks. After the attack it waits m_TimeBetweenEachAttack before stopping.
 * Navigation success and failure both call TargetReached, which clears the pending request so a
 * new one can be issued.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElephantDunkBehaviour : BaseBehaviour
{
	public string m_SkillTag;
	private Transform m_Transform;
	
	private Combatant m_Target;
	protected float m_TimeSinceLastAttack;
	public float m_TimeBetweenEachAttack = 8f;
	protected bool m_AttackedOnce;
	protected ElephantDunkmasterSkill m_Thorns;
	public int m_SkillLevel;
	
	public float m_LookRotateSpeed = 3f;
	
	public bool m_MoveToTarget;
	
	public float m_ArrivalRadius = 3f;
	
	public override void ReceiveOverrideDictionary(Dictionary<string, System.Object> a_Overrides, string[] a_SkillTags = null)
	{
		m_TimeBetweenEachAttack = GetFloatValueFromDict(a_Overrides, "m_TimeBetweenEachAttack", m_TimeBetweenEachAttack);
		m_LookRotateSpeed = GetFloatValueFromDict(a_Overrides, "m_LookRotateSpeed", m_LookRotateSpeed);
		m_SkillLevel = Mathf.RoundToInt(GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));

		// Only a stored value of exactly 1 enables movement. The default is 0, not the current
		// field, so a missing key always turns it off.
		m_MoveToTarget = GetFloatValueFromDict(a_Overrides, "m_MoveToTarget", 0) == 1f;
		m_ArrivalRadius = GetFloatValueFromDict(a_Overrides, "m_ArrivalRadius", m_ArrivalRadius);
		
		m_SkillTag = a_SkillTags[0];
		
		foreach (string tag in a_SkillTags)
		{
			GetComponent<Combatant>().ReceiveSkillTag(tag, m_SkillLevel, a_Overrides);
		}
	}
	
	public override string[] GetOverrideStrings()
	{
		throw new System.NotImplementedException();
	}
	
	public override void ReceiveSkills(string[] a_SkillTags)
	{
	}
	
	public override void UpdateAI()
	{	
		m_IsEnabled = true;
		
		// The target is captured only here and is not refreshed while the behaviour runs.
		m_TimeSinceLastAttack = 0;
		m_AttackedOnce = false;
		
		m_Target = m_AIManager.m_Detection.CurrentEnemy;
	}

	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
		if (m_IsEnabled)
		{
			// Returning 1 while running keeps this behaviour in control until it calls StopAI;
			// otherwise it scores 0.4.
			return 1f;
		}
		else if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1f)
		{
			return 0.4f;
		}
		
		return 0f;
	}
	
	public override void Initialise(AIManager a_AIManager)
	{		
		m_BehaviourName = "Elephant Dunk";
		base.Initialise(a_AIManager);
		
		m_Transform = transform;
	
		// A missing skill disables the behaviour, but the navigation handlers below are still
		// attached.
		if(m_AIManager.GetCombatant().GetSkill(m_SkillTag) == null)
		{
			Debug.LogWarning("Skill not attached!", gameObject);
			m_IsEnabled = false;
		}
		
		//Subscribe to the navigation requests in the agent
		m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
		// Both success and failure route to TargetReached, so either result frees the agent for a
		// new request.
		m_AIManager.m_NavigationAgent.OnNavigationRequestFailed += TargetReached;
	}
	
	void OnDestroy()
	{
		if (m_AIManager != null && m_AIManager.m_NavigationAgent != null)
		{
			//Unsubscribe from the navigation requests in the agent
			m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
			m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= TargetReached;
		}
	}
	
	private void Update()
	{
		if (m_IsEnabled)
		{
			if (m_Target != null && !m_Target.m_InDeadZone)
			{				
				if (m_MoveToTarget)
				{
					DoMoveToTargetUpdate();	
				}
				else
				{
					FaceTarget();
				
					// The countdown is in three stages. On the first frame the timer is 0 and no
					// attack has happened, so the skill fires and the timer becomes 8. After 8
					// seconds of decrements m_AttackedOnce is true, so the behaviour stops having
					// attacked once. Facing is not required for the attack in this mode.
					if (m_TimeSinceLastAttack > 0f)
					{
						m_TimeSinceLastAttack -= scrTimeKeeper.Instance.f_deltaTime;
					}
					else if (m_AttackedOnce)
					{
						m_AttackedOnce = false;
						StopAI();
					}
					else
					{
						m_TimeSinceLastAttack = m_TimeBetweenEachAttack;
						m_AIManager.GetCombatant().DoSkill(m_SkillTag, new SkillInput(m_Target));
						m_AttackedOnce = true;
					}
				}
			}
			else if (!m_MoveToTarget)
			{
				StopAI();
			}
			else
			{
				// A lost or dead-zone target in move mode also cancels navigation and marks the
				// request completed, so the next behaviour can navigate.
				m_AIManager.m_NavigationAgent.CancelActiveRequest();
				m_AIManager.m_NavRequestCompleted = true;
				StopAI();
			}
		}
	}
	
	void DoMoveToTargetUpdate()
	{
		if (m_TimeSinceLastAttack > 0f)
		{
			m_TimeSinceLastAttack -= scrTimeKeeper.Instance.f_deltaTime;
		}
		else if (m_AttackedOnce)
		{
			m_AttackedOnce = false;
			StopAI();
		}
		else
		{
			// The vector from self to target is shortened by the target's capsule radius,
			// measuring to its edge. At a distance of 5 with radius 1 this gives 4; with an
			// arrival radius of 3, 16 is not below 9, so it keeps moving.
			Vector3 toMe = m_Target.m_Transform.position - transform.position;
			
			//Get what would be considered the target's radius
			CapsuleCollider targetCapCol = m_Target.GetComponent<CapsuleCollider>();
			if (targetCapCol != null)
			{
				Vector3 offset = (transform.position - m_Target.m_Transform.position).normalized * (targetCapCol.radius);
				toMe += offset;
			}
			
			float sqrDistToMe = toMe.sqrMagnitude;
			
			if (sqrDistToMe < m_ArrivalRadius * m_ArrivalRadius)
			{
				// The attack waits until the elephant faces within 30 degrees of the target.
				if (FaceTarget())
				{
					m_TimeSinceLastAttack = m_TimeBetweenEachAttack;
					m_AIManager.GetCombatant().DoSkill(m_SkillTag, new SkillInput(m_Target));
					m_AttackedOnce = true;
				}
			}
			else if (m_AIManager.m_NavRequestCompleted)
			{
				GameObject go = m_Target.gameObject;
				if (MoveToGameObject(go))
				{
					m_AIManager.m_AnimationManager.PlayRunAnimation();
					m_AIManager.m_NavRequestCompleted = false;
				}
			}
		}
	}
	
	bool FaceTarget()
	{
		// Each frame closes m_LookRotateSpeed × deltaTime of the remaining angle, about 6% at
		// speed 3 and 0.02 s. Returns true once under 30 degrees.
		Quaternion eleTargetRot = Quaternion.LookRotation(m_Target.transform.position - m_Transform.position);
		m_Transform.rotation = Quaternion.Slerp (
			m_Transform.rotation,
			eleTargetRot,
			m_LookRotateSpeed * scrTimeKeeper.Instance.f_deltaTime);
		

		return Quaternion.Angle(m_Transform.rotation, eleTargetRot) < 30f;
	}
	
	public bool MoveToGameObject(GameObject go, bool cancelVelocity = true)
	{
		// Any active request is cancelled before the new one is made.
		m_AIManager.m_NavigationAgent.CancelActiveRequest(cancelVelocity);
		
		return m_AIManager.m_NavigationAgent.MoveToGameObject(go, 1f);
	}
	
	public void TargetReached()
	{
		// Events arriving while disabled are ignored, so other behaviours' navigation is left
		// alone.
		if (m_IsEnabled)
		{
			m_AIManager.m_NavigationAgent.CancelActiveRequest();
			m_AIManager.m_NavRequestCompleted = true;
			
			m_AIManager.m_AnimationManager.PlayAttackIdleAnimation();
		}
	}
}
