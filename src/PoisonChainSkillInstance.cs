using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Poison chain skill instance. Shoots from the source to the target segment. Chains if applied to skill
/// </summary>
public class PoisonChainSkillInstance : SkillInstance
{
	#region Members
	int m_SkillLevel;

	Combatant m_Owner;
	new protected Transform m_Transform;

	protected bool m_chainOnKill;
	protected bool m_accumulateDamage;

	protected float m_InitialBurstDamage;

	protected Vector3 m_TargetPoint;
	
	public GameObject m_MyParticle;
	public GameObject m_ImpacteffectPrefab;
	
	protected int m_Bounces;
	protected const int m_MAX_BOUNCES = 4;
	public GameObject m_PoisonEffectParticlePrefab;
	#endregion

	#region Methods

	public void Initialise( Combatant a_Owner, bool a_chainOnKill, bool a_accumulateDamage, float a_InitialBurstDamage, Vector3 a_TargetPoint ) {
		m_Owner = a_Owner;
		m_chainOnKill = a_chainOnKill;
		m_accumulateDamage = a_accumulateDamage;
		m_InitialBurstDamage = a_InitialBurstDamage;
		m_TargetPoint = a_TargetPoint;

		m_Transform = transform;

		StartCoroutine( MoveToPoint() );
	}

	/// <summary>
	/// Flight lasts about one second regardless of distance, since each frame removes startDistance
	/// * deltaTime from the remaining distance.
	/// </summary>
	protected IEnumerator MoveToPoint() {
		Vector3 startPoint = m_Transform.position;
		float startDistance = Vector3.Distance( startPoint, m_TargetPoint );
		float currentDistance = startDistance;

		do {
			m_Transform.position = Vector3.Lerp( startPoint, m_TargetPoint, 1.0f - currentDistance / startDistance );
			// Vertical arc: 0 at both ends and 2 units at the midpoint (sin of 90 degrees). This
			// overwrites the local y that the Lerp just set.
			float yoffset = Mathf.Sin( currentDistance / startDistance * 180 * Mathf.Deg2Rad ) * 2;
			m_Transform.localPosition = new Vector3( m_Transform.localPosition.x, yoffset, m_Transform.localPosition.z );
			m_Transform.LookAt( m_TargetPoint );

			currentDistance -= startDistance * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		} while( currentDistance > 0.1f );
		GameObject impact = (GameObject)Instantiate( m_ImpacteffectPrefab, m_Transform.position, Quaternion.identity );
		Destroy( impact, 2.0f );
		GameObject poisonEffect = (GameObject)Instantiate( m_PoisonEffectParticlePrefab, m_Transform.position, Quaternion.identity );
		Destroy( poisonEffect, 8.0f );

		// Double check our target point to see if there is an enemy nearby
		RaycastHit hit;
		// Casts upward from 10 units below the target point, so an enemy standing on it is found
		// whatever the projectile's height. Layers 12 and 21 are checked.
		if( Physics.SphereCast( new Ray( m_TargetPoint - Vector3.up * 10.0f, Vector3.up ), 1.5f, out hit, 15.0f, 1 << 12 | 1 << 21 ) ) {
			Combatant target = hit.collider.GetComponent<Combatant>();
			if( target != null && target.m_Allegiance != m_Owner.m_Allegiance ) {
				// Create our attack instance and call the attacked method
				AttackInstance attack = MakeAttackInstance();

				// If we kill the target
				if( Mathf.Ceil( attack.m_FinalDamage ) >= target.CurrentHealth ) {
					// increase initial damage
					if( m_accumulateDamage ) m_InitialBurstDamage *= 1.5f;

					// Try to chain if we have not reached the limit
					if( m_chainOnKill && FindNextEnemy( target ) && m_Bounces < m_MAX_BOUNCES ) {
						// Re-initialising starts a second MoveToPoint coroutine toward the new
						// point set by FindNextEnemy. The bounce count is raised after that call.
						Initialise( m_Owner, m_chainOnKill, m_accumulateDamage, m_InitialBurstDamage, m_TargetPoint );
						++m_Bounces;
					}
					// We cannot chain
					else
						DestroyMe();
				}
				// We did not kill the target. End our effect
				else
					DestroyMe();

				// Inform the target that he has been hit by a poison attack
				target.GetAttacked( attack );
				// The lingering poison particle follows the hit target from here on.
				poisonEffect.transform.parent = target.m_Transform;
			}
			else
				DestroyMe();
		}
		else
			DestroyMe();
	}

	/// <summary>
	/// Builds a zero-friendly-fire attack: burst damage scaled by owner level, plus 8 ticks of one
	/// second each, starting one second after the hit. Each tick removes the level-scaled value of
	/// 1, rounded up.
	/// </summary>
	protected AttackInstance MakeAttackInstance()
	{
		// Create nonskill attack instance
		AttackInstance newAttackInstance = new AttackInstance();
		
		// Set original skill owner
		newAttackInstance.m_Owner = m_Owner;
		
		// Set allegiance
		newAttackInstance.m_Allegiance = m_Owner.m_Allegiance;
		
		// Damage stuff
		newAttackInstance.m_FinalDamage = newAttackInstance.m_PureDamage = m_Owner.CalculateSkillStat( m_Owner.m_Level, m_InitialBurstDamage );
		
		// Allow friendly fire
		newAttackInstance.m_AllowFriendlyFire = false;

		// Create our single on tick effect that will deal damage to the target
		newAttackInstance.m_Conditions = new Condition[1];
		newAttackInstance.m_Conditions[0] = new OnTickCondition();
		newAttackInstance.m_Conditions[0].m_ConditionID = "KomodoPoison";
		// The same ID refreshes its duration rather than stacking, so repeat hits restart the 8
		// ticks.
		newAttackInstance.m_Conditions[0].m_RefreshDuration = true;
		newAttackInstance.m_Conditions[0].m_DoesStack = false;
		newAttackInstance.m_Conditions[0].m_Actions = new ConditionAction[1];
		newAttackInstance.m_Conditions[0].m_Actions[0] = new StatChangeAction( "HEALTH", false, -Mathf.Ceil( m_Owner.CalculateSkillStat( m_Owner.m_Level, 1.0f ) ) );
		(newAttackInstance.m_Conditions[0] as OnTickCondition).m_TickInterval = 1.0f;
		(newAttackInstance.m_Conditions[0] as OnTickCondition).m_TickNumber = 8;
		(newAttackInstance.m_Conditions[0] as OnTickCondition).m_TickAtTimeZero = false;
		(newAttackInstance.m_Conditions[0] as OnTickCondition).m_ChanceToOccur = 1.0f;
		(newAttackInstance.m_Conditions[0] as OnTickCondition).m_IsBuff = false;

		return newAttackInstance;
	}

	/// <summary>
	/// Picks the closest non-allied combatant within 5 units of the current point, excluding the
	/// one just hit. Only x and z move; the target height keeps its old y.
	/// </summary>
	protected bool FindNextEnemy( Combatant a_CurrentEnemy ) {
		// Our potential new target
		Combatant NewTarget = null;
		
		// Set the initial distance to check against it
		float InitialRange = 999f;
		
		// With one or no active enemies there is nothing to chain to, so the search is skipped.
		if( EnemyManager.m_ActiveEnemiesCount > 1 ) {
			Collider[] hitColliders = Physics.OverlapSphere( m_TargetPoint, 5.0f, 1 << 12 | 1 << 21 );
			
			for( int i = 0; i < hitColliders.Length; ++i ) {
				Combatant c = hitColliders[i].GetComponent<Combatant>();
				// If it has a combatant and is not us, and it is not on our allegiance
				if( c != null && c != a_CurrentEnemy && c.m_Allegiance != m_Owner.m_Allegiance ) {
					float thisDistance = Vector3.Distance( m_TargetPoint, c.m_Transform.position );
					
					// If it is in range
					if( thisDistance < InitialRange ) {
						// Set it as a potential new target
						InitialRange = thisDistance;
						NewTarget = c;
					}
				}	
			}
		}
		
		// Nothing in range
		if( NewTarget == null )
			return false;

		// Set new target point
		m_TargetPoint = new Vector3( NewTarget.m_Transform.position.x, m_TargetPoint.y, NewTarget.m_Transform.position.z );

		return true;
	}

	/// <summary>
	/// Drops the mark 5 units and detaches it so it outlives this object for 2 seconds.
	/// </summary>
	protected void DestroyMe() {
		// Destroy my mark
		m_MyParticle.transform.position += Vector3.up * -5.0f;
		Destroy( m_MyParticle, 2.0f );
		m_MyParticle.transform.parent = null;
		// Destroy ourselves
		Destroy( gameObject );
	}
	#endregion
}
