/*
 * Casts an area burst around the owner after playing its particle effect. Each valid attackable
 * collider within m_BurstAOERange takes m_Damage, and the TakeHit return values are summed and
 * added to the owner's experience.
 */
using UnityEngine;

public class LesserTalismanBurst : LesserTalismanBase 
{
	public float m_BurstAOERange = 5f;
	public float m_Damage = 5f;
	
	protected override LesserTalismanType TalismanType { get { return LesserTalismanType.Burst; } }
	
	public override void CastAbility() 
	{
		PlayParticleEffect();
		
		Collider[] nearbyObjects = Physics.OverlapSphere(m_Owner.transform.position, m_BurstAOERange, (int)m_AttackLayerMask);
		
		int crystalEarned = 0;
		for(int i=0; i < nearbyObjects.Length; i++)
		{
			AttackableObject ao = nearbyObjects[i].gameObject.GetComponent<AttackableObject>();
			if (ao != null && m_Owner.TargetIsValid(ao))
			{
				float damage = m_Damage;
				crystalEarned += ao.TakeHit(m_Owner, damage);
			}
			
			// This check sits outside the validity test, so any unit agent in range is told it is
			// under attack, even when it was not hit.
			UnitAgent ua = nearbyObjects[i].gameObject.GetComponent<UnitAgent>();
			if(ua != null)
			{	
				ua.NotifyUnderAttack(m_Owner);
			}
			
		}
		
		m_Owner.UnitStats.AddExperience(crystalEarned);
	}
}
