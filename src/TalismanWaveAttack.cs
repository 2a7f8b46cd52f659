/*
 * Moves a wave projectile in a straight line once Initialise has set its owner, stats, start and
 * direction. The wave is destroyed after it travels m_Range from its start. A valid attackable
 * target it touches takes m_Damage, the owner gains the returned experience, and any unit agent
 * hit is told it is under attack.
 */
using UnityEngine;

public class TalismanWaveAttack : MonoBehaviour 
{
	bool m_Initialised = false;
	
	public UnitAgent m_Owner;
	public float m_Damage;
	public float m_Range;
	public float m_Speed;
	
	public Vector3 m_Direction;
	public Vector3 m_StartPosition;
	
	public void Initialise(UnitAgent owner, float damage, float range, float speed, Vector3 startPosition, Vector3 direction)
	{
		m_Owner = owner;
		m_Damage = damage;
		m_Range = range;
		m_Speed = speed;
		m_Direction = direction;
		m_Direction.Normalize();
		m_StartPosition = startPosition;
		
		transform.position = m_StartPosition;

		gameObject.SetActiveRecursively(true);
		m_Initialised = true;
	}
	
	void Update()
	{
		// Until Initialise runs, a spawned wave neither moves nor expires.
		if(!m_Initialised)
			return;
		
		float distance = Vector3.Distance(transform.position, m_StartPosition);
		if(distance >= m_Range)
		{
			Destroy(gameObject);
		}
		else
		{
			Vector3 position = transform.position;
			position += m_Direction * m_Speed * Time.deltaTime;
			transform.position = position;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		AttackableObject ao = other.gameObject.GetComponent<AttackableObject>();
		if (ao != null && m_Owner.TargetIsValid(ao))
		{
			int crystalEarned = ao.TakeHit(m_Owner, m_Damage);
			m_Owner.UnitStats.AddExperience(crystalEarned);
			
			UnitAgent ua = other.gameObject.GetComponent<UnitAgent>();
			if(ua != null)
			{	
				ua.NotifyUnderAttack(m_Owner);
			}
		}
	}
}
