/*
 * A timed area that, while enabled, pushes every damageable combatant inside its trigger along the
 * forward direction it had when initialised, more weakly the farther they are from the origin.
 * With slowing on, hostile combatants that enter are also given a zero-damage attack carrying a
 * move-speed condition. Initialise supplies force, origin, length and duration, and
 * EnableSkillInstance starts the clock. Update disables the effect once the duration passes and
 * destroys the object 1.5 seconds later.
 */
using UnityEngine;
using System.Collections;

public class CascadeSkillInstance : SkillInstance {

	private Vector3 m_Force;
    private Vector3 m_Origin;
    private float m_Length;
	private bool m_SlowEnemies;
	
	public CascadeSkillInstance() { }
	
	public void Initialise(float a_Force, Vector3 a_Origin, float a_Length, float a_Duration, Combatant a_Owner, bool a_SlowEnemies = false)
	{
        m_Length = a_Length;
        m_Origin = a_Origin;
		// The direction is read once here, so turning the object later does not change the push.
		m_Force = transform.forward * a_Force;
		m_Duration = a_Duration;
		m_SlowEnemies = a_SlowEnemies;
		// A fresh attack with only an owner; damage and conditions are filled in per target by
		// MakeNewCondition.
		m_AttackInstance = new AttackInstance();
		m_AttackInstance.m_Owner = a_Owner;
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		if(m_SlowEnemies)
		{
			if(m_IsEnabled == false)
			{
				return;
			}
			
			Combatant otherCombatant = other.gameObject.GetComponentInChildren<Combatant>();
			if(otherCombatant != null)
			{
				// Hostile combatants are always affected; allies only when friendly fire is
				// allowed.
				if(otherCombatant.m_Allegiance != m_AttackInstance.m_Owner.m_Allegiance || m_AttackInstance.m_AllowFriendlyFire)
				{
					AttackInstance newAttackInstance = m_AttackInstance.Clone();
					newAttackInstance.m_Target = otherCombatant;
					
					MakeNewCondition(newAttackInstance);
                    otherCombatant.GetAttacked(newAttackInstance, false);
				}
			}
			
		}
	}
	
	protected void OnTriggerStay(Collider other)
	{
		if(m_IsEnabled == false)
		{
			return;
		}
		
		Combatant otherCombatant = other.gameObject.GetComponentInChildren<Combatant>();
        if (otherCombatant != null && otherCombatant.m_CanTakeDamage)
        {
            //Added this to make the force less powerful the longer the lasting/further from its origin point combatants are/is
            float coefficient = 1.0f - (Vector3.Distance(otherCombatant.m_Transform.position, m_Origin) / m_Length);
            // Acceleration mode ignores mass, and the force is added on every stay callback while
            // the combatant remains inside.
            otherCombatant.m_RigidBody.AddForce(m_Force * coefficient, ForceMode.Acceleration);
        }
	}

	/// <summary>
	/// The passed attack is not used; the one built in Initialise stays in place.
	/// </summary>
	public override void EnableSkillInstance(AttackInstance atk)
	{
		m_IsEnabled = true;
		m_StartTime = scrTimeKeeper.Instance.f_time;
		
	}
	
	protected override void Update()
	{
		if(m_IsEnabled == true)
		{
			if(scrTimeKeeper.Instance.f_time - m_StartTime > m_Duration)
			{
				m_IsEnabled = false;
				// Disabling first stops the push and slow callbacks during the 1.5 second wait
				// before destruction.
				StartCoroutine(DelayedDestroy(1.5f));
			}
			
		}
	}
	
	System.Collections.IEnumerator DelayedDestroy(float a_Delay)
	{
		yield return new WaitForSeconds(a_Delay);
		
		Destroy(this.gameObject);
	}
	
	protected void MakeNewCondition(AttackInstance atk)
	{
		SlowDownCondition slowCondition = new SlowDownCondition();
		slowCondition.m_ConditionID = "Cascade Slow Condition";
		// The slow lasts for the time left plus one second: duration 5 with 2 seconds elapsed
		// gives 4 seconds.
		slowCondition.m_ConditionLength = m_Duration - (scrTimeKeeper.Instance.f_time - m_StartTime) + 1.0f;
		
		slowCondition.m_Actions = new ConditionAction[1];
		StatChangeAction changeStatAction = new StatChangeAction("MOVE_SPEED", true, 0.5f);
		slowCondition.m_Actions[0] = changeStatAction;
		atk.m_Conditions = new Condition[1];
		atk.m_Conditions[0] = slowCondition;
		// Both damage fields are zeroed so the hit delivers only the slow.
		atk.m_PureDamage = 0f;
		atk.m_FinalDamage = 0f;
		
	}
}
