/*
 * Slows combatants that enter its trigger, but only for whatever time the instance has left.
 * Initialise records the slow amount, duration and start time. On each entry, the attack template
 * is cloned, its conditions are replaced by a single move-speed condition, and its damage is
 * zeroed.
 */
using UnityEngine;

public class StickySapSkillInstance : SkillInstance
{
	private float m_SlowDownAmount;
	
	private float m_ElapsedTime;
	
	
	/// <summary>
	/// Initialise the specified slow down amount and duration.
	/// </summary>
	/// <param name='a_SlowDownAmount'>
	/// Slow down amount.
	/// </param>
	/// <param name='a_Duration'>
	/// Duration.
	/// </param>
	public void Initialise(float a_SlowDownAmount, float a_Duration)
	{
		m_SlowDownAmount = a_SlowDownAmount;
		m_Duration = a_Duration;
		m_StartTime = scrTimeKeeper.Instance.f_time;
	}
	
	private void MakeNewCondition( AttackInstance atk ) {
		SlowDownCondition slowDown = new SlowDownCondition();
		slowDown.m_ConditionID = "Sticky Sap Slow Condition";
		// This is the remaining time, not the full duration: with a 6-second duration, a combatant
		// entering at 4 seconds is slowed for 2 seconds.
		slowDown.m_ConditionLength = m_Duration - (scrTimeKeeper.Instance.f_time - m_StartTime);
		slowDown.m_Actions = new ConditionAction[1];
		StatChangeAction action = new StatChangeAction( "MOVE_SPEED", true, m_SlowDownAmount );
		slowDown.m_Actions[0] = action;
		
		atk.m_Conditions = new Condition[1];
		atk.m_Conditions[0] = slowDown;
		atk.m_PureDamage = 0.0f;
		atk.m_FinalDamage = 0.0f;
	}
	
	protected override void OnTriggerEnter( Collider other )
	{
		if( m_IsEnabled )
		{
			Combatant combatant = other.GetComponentInChildren<Combatant>();
			// Allies are skipped unless the template allows friendly fire.
			if( combatant != null && ( combatant.m_Allegiance != m_AttackInstance.m_Owner.m_Allegiance || m_AttackInstance.m_AllowFriendlyFire ) )
			{
				AttackInstance atk = m_AttackInstance.Clone();
				atk.m_Target = combatant;
				MakeNewCondition( atk );
				combatant.GetAttacked( atk );
			}
		}
	}

	protected override void Update()
	{
		base.Update();
	}
}
