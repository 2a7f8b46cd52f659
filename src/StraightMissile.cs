/*
 * Moves a ranged attack in a straight line each frame and destroys it once its lifetime passes; a
 * lifetime of zero or less never expires. On hitting a unit other than its owner, it alerts that
 * unit and destroys itself.
 */
using UnityEngine;

public class StraightMissile : RangedAttackBase
{	
	// Update is called once per frame
	void Update () 
	{
		transform.Translate(m_Direction * m_Speed * m_TimeKeeper.f_deltaTime);
		if (m_Lifetime > 0f)
		{
			m_LivedFor += m_TimeKeeper.f_deltaTime;
			if (m_LivedFor >= m_Lifetime)
			{
				Destroy(gameObject);
			}
		}
	}

	protected override void OnHitAttackableUnit(AttackableObject unitHit)
	{
		if (unitHit.gameObject != m_Owner.gameObject)
		{

			UnitAgent unitAgent = unitHit.gameObject.GetComponent<UnitAgent>();
			if (unitAgent != null)
			{
				unitAgent.NotifyUnderAttack(m_OwnerUnitAgent);
			}

			Destroy(gameObject);
		}
	}
}
