/*
 * Moves a charge forward each frame and strikes each hostile combatant it passes through once.
 * Update sweeps a 0.5-radius sphere over the player and enemy layers and passes every collider to
 * TestHit. TestHit records targets in m_HitList, so repeated overlaps on later frames deal no
 * further damage. Initialise sets the damage multiplier and random spread that MakeAttackInstance
 * applies.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class TigerAmbushChargeInstance : MonoBehaviour {
	#region Members
	new protected Transform m_Transform;

	public Combatant m_Owner;
	
	protected float m_fInstanceDmgModifier;
	protected float m_fInstanceDmgRandomFactor;
	
	public float m_BaseDamage = 15.0f;
	
	protected List< Combatant > m_HitList = new List< Combatant >();
	#endregion

	#region Methods

	protected void Start() {
		m_Transform = transform;
	}

	protected void Update() {
		// Move forward
		m_Transform.Translate( m_Transform.forward * Time.deltaTime * 15.0f, Space.World );

		int layerMask = 1 << 12 | 1 << 21; // Both player and enemy
		Collider[] hitColliders = Physics.OverlapSphere( m_Transform.position, 0.5f, layerMask );
		foreach( Collider other in hitColliders ) {
			TestHit( other );
		}
	}

	public void Initialise( float m_fDmgModifier, float a_fDmgRandomFactor ) {
		m_fInstanceDmgModifier = m_fDmgModifier;
		m_fInstanceDmgRandomFactor = a_fDmgRandomFactor;
	}

	protected void TestHit( Collider other ) {
		Combatant target = other.GetComponent< Combatant >();

		// The owner and same-allegiance combatants are excluded, and the list limits each target
		// to one hit for the charge's lifetime.
		if( target != null && !m_HitList.Contains( target ) && target != m_Owner && target.m_Allegiance != m_Owner.m_Allegiance ) {
			m_HitList.Add( target );

			AttackInstance atk = MakeAttackInstance();
			atk.m_Target = target;
			Debug.Log( "-- Tiger ambush charge instance inflicting [" + atk.m_PureDamage + "] damage" );
			target.GetAttacked( atk );
		}
	}

	protected AttackInstance MakeAttackInstance() {
		AttackInstance newAttackInstance = new AttackInstance();

		newAttackInstance.m_Owner = m_Owner;
		newAttackInstance.m_Allegiance = m_Owner.m_Allegiance;
		newAttackInstance.m_AllowFriendlyFire = false;
		newAttackInstance.m_IsNegative = true;

		// Set value, rounded up
		newAttackInstance.m_PureDamage = m_Owner.CalculateSkillStat( m_Owner.m_Level, m_BaseDamage, false ) * m_fInstanceDmgModifier;
		// The spread is relative: scaled damage of 20 with a factor of 0.1 lands between 18 and 22
		// before being rounded up to a whole number.
		newAttackInstance.m_PureDamage += newAttackInstance.m_PureDamage * Random.Range( -m_fInstanceDmgRandomFactor, m_fInstanceDmgRandomFactor );
		newAttackInstance.m_PureDamage = Mathf.CeilToInt( newAttackInstance.m_PureDamage );
		newAttackInstance.m_FinalDamage = newAttackInstance.m_PureDamage;

		return newAttackInstance;
	}
	#endregion
}
