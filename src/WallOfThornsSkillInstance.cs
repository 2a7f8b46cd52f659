/*
 * Strikes combatants entering a thorn wall with a scaled copy of its attack, then sinks the wall
 * during the last quarter of its duration. Initialise sets the slow amount, duration and damage
 * factor, and caches the transform.
 */
using UnityEngine;

public class WallOfThornsSkillInstance : SkillInstance {
	private float m_SlowDownAmount;
	private float m_AttackFactor;

	private Transform m_Transform;

	public void Initialise(float a_SlowDownAmount, float a_SlowDownDuration, float a_AttackFactor) {
		m_SlowDownAmount = a_SlowDownAmount;
		m_Duration = a_SlowDownDuration;
		m_AttackFactor = a_AttackFactor;
		m_Transform = transform;
	}

	private void MakeNewCondition(AttackInstance atk) {
		// Damage is scaled and then rounded up: pure damage of 10 with a factor of 0.25 becomes 3.
		int newAttack = Mathf.CeilToInt( atk.m_PureDamage * m_AttackFactor );
		atk.m_PureDamage = newAttack;
		atk.m_FinalDamage = newAttack;
		atk.m_Allegiance = m_AttackInstance.m_Owner.m_Allegiance;
	}

	protected override void OnTriggerEnter( Collider other ) {
		if( m_IsEnabled ) {
			Combatant combatant = other.GetComponentInChildren<Combatant>();
			if( m_AttackInstance != null && m_AttackInstance.m_Owner != null && combatant != null && ( combatant.m_Allegiance != m_AttackInstance.m_Owner.m_Allegiance || m_AttackInstance.m_AllowFriendlyFire ) ) {
				AttackInstance atk = m_AttackInstance.Clone();
				atk.m_Target = combatant;
				MakeNewCondition( atk );
				combatant.GetAttacked( atk );
			}
		}
	}
	
	protected override void Update() {
		if( m_IsEnabled ) {
			if( scrTimeKeeper.Instance.f_time - m_StartTime > m_Duration * ( 0.75f ) ) {
				// newY rises from 0 to 1 over the final quarter and is applied every frame, so the
				// wall sinks faster and faster. With a duration of 8, sinking starts at 6 seconds.
				float newY = ( ( scrTimeKeeper.Instance.f_time - m_StartTime - m_Duration * ( 0.75f ) ) / (m_Duration*(0.25f)));
				if( m_Transform == null && transform != null )
					m_Transform = transform ;
				if( m_Transform != null )
					m_Transform.Translate( 0, -newY, 0 );
			}
		}
		base.Update();
	}
}
