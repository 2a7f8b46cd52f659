/*
 * A projectile that moves on the horizontal plane toward a single target at m_MaxSpeed and applies
 * the attack when its trigger touches that target. EnableSkillInstance hides the base method with
 * new, so only calls made through a BasicRangedSkillInstance reference reach it. If the target
 * dies first, the projectile destroys itself without attacking.
 */
using UnityEngine;

public class BasicRangedSkillInstance : SkillInstance {
	
	public float m_MaxSpeed;
	
	private Transform m_Transform;
	
	private bool m_LookedAtTarget = false;
	// Use this for initialization
	void Start () 
	{
		m_Transform = transform;
		
	}
	
	// Update is called once per frame
	protected override void Update () {
		
		if(m_IsEnabled == false)
		{
			return;
		}
		
		if(m_AttackInstance.m_Target.IsDead())
		{
			m_IsEnabled = false;
			Destroy(this.gameObject);
			return;
		}
		
		// Faces the target only on the first enabled frame; afterward the position keeps following
		// the target but the facing stays fixed.
		if(!m_LookedAtTarget)
		{
			m_LookedAtTarget = true;
			m_Transform.LookAt(m_AttackInstance.m_Target.transform.position);
		}
		
		// The vector points from the target to the projectile and y is zeroed, so subtracting it
		// moves toward the target without changing height.
		Vector3 vDir = m_Transform.position - m_AttackInstance.m_Target.transform.position;
		vDir = new Vector3(vDir.x, 0f, vDir.z);
		
		vDir.Normalize();

		// Example: m_MaxSpeed 10 with a 0.02 frame step moves 0.2 units closer.
		m_Transform.position -= vDir * (m_MaxSpeed * scrTimeKeeper.Instance.f_deltaTime);
		
	}

	public new void EnableSkillInstance(AttackInstance atk)
	{
		m_IsEnabled = true;
		m_AttackInstance = atk;
		m_AttackInstance.m_Allegiance = m_AttackInstance.m_Owner.m_Allegiance;
		m_StartTime = scrTimeKeeper.Instance.f_time;
		m_LookedAtTarget = false;
		
	}
	
	protected override void OnTriggerStay(Collider other)
	{
		if(m_IsEnabled == false)
		{
			return;
		}
		
		Combatant comb = other.GetComponentInChildren<Combatant>();
		// Any combatant other than the designated target is ignored, even if it is hostile.
		if(comb == m_AttackInstance.m_Target)
		{
			comb.GetAttacked(m_AttackInstance, false);
			m_IsEnabled = false;
			Destroy(this.gameObject);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
	}
}
