/*
 * A delayed area attack: once m_AttackStartTime seconds pass after enabling, it hides the area
 * marker, shows its effects and attacks every combatant within a sphere sized by the object's x
 * scale, all in a single pass. Each target gets a clone of m_AttackInstance carrying either a stun
 * or a poison-over-time condition from MakeNewCondition.
 */
using UnityEngine;

public class ElephantDunkSkillInstance : SkillInstance {

	
	public KnockbackStunCondition m_StunConditionTemplate;
	public float m_StunDuration;
	
	public bool m_ShouldPoison;
	public float m_PoisonDamagePerSec;
	
	/// <summary>
	/// Delay in seconds after m_StartTime before the strike.
	/// </summary>
	public float m_AttackStartTime;
	
	/// <summary>
	/// Never reset in the shown code, so each instance strikes only once.
	/// </summary>
	private bool m_AttackStarted = false;
	
	public GameObject m_SkillAreaShow;
    public GameObject m_SkillEffects;
	public ElephantDunkSkillInstance()
	{
		
		
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if(m_IsEnabled == true)
		{
			if(scrTimeKeeper.Instance.f_time - m_StartTime > m_AttackStartTime && m_AttackStarted == false)
			{
				if(m_SkillAreaShow != null)
				{
					m_SkillAreaShow.SetActive(false);
				}

                if (m_SkillEffects)
                {
                    m_SkillEffects.SetActive(true);
                }
				m_AttackStarted = true;
				
				Vector3 vPosition = transform.position;
				// The radius is the world x scale, and there is no layer mask or allegiance filter
				// in this loop.
				Collider[] colliders = Physics.OverlapSphere(vPosition, transform.lossyScale.x);
				
				foreach(Collider collider in colliders)
				{
					Combatant combatant = collider.gameObject.GetComponent<Combatant>();
					if(combatant != null)
					{
						AttackInstance atkInstance = m_AttackInstance.Clone();
						MakeNewCondition(atkInstance);
						atkInstance.m_Target = combatant;
						combatant.GetAttacked(atkInstance, false);
					}
				}
				
			}
		}
	}
	
	private void MakeNewCondition(AttackInstance atk)
	{
		// Stun applies only when poison is off and m_StunDuration is positive; poison with
		// m_StunDuration 0 still takes the poison branch.
		if(m_ShouldPoison == false && m_StunDuration > 0.0f)
		{
			KnockbackStunCondition stunCondition = m_StunConditionTemplate.Clone();
			stunCondition.m_ConditionLength = m_StunDuration;
			
			stunCondition.m_Actions = new ConditionAction[1];
			StatusChangeAction changeStatAction = new StatusChangeAction(StatusChangeTypes.STUN, m_StunDuration);
			stunCondition.m_Actions[0] = changeStatAction;
			
			atk.m_Conditions = new Condition[1];
			atk.m_Conditions[0] = stunCondition;
		}
        else
		{
			OnTickCondition tickCondition = new OnTickCondition();
			
			// The owner's level is capped at 40: with 2.5 per second at level 50 each tick changes
			// HEALTH by -100.
			int owner_level = Mathf.Min( atk.m_Owner.m_Level, 40 );
			
			StatChangeAction tickStat = new StatChangeAction("HEALTH", false, -m_PoisonDamagePerSec * owner_level);
			
			tickCondition.m_Actions = new ConditionAction[]{tickStat};
			
			// Ticks at once and then every second, five ticks in all; reapplying refreshes the
			// duration instead of stacking.
			tickCondition.m_TickAtTimeZero = true;
			tickCondition.m_TickInterval = 1.0f;
			tickCondition.m_TickNumber = 5;
			tickCondition.m_RefreshDuration = true;
			tickCondition.m_DoesStack = false;
			tickCondition.m_ChanceToOccur = 1.0f;
			tickCondition.m_ConditionID = "ScorpioPoison";
			
			atk.m_Conditions = new Condition[]{tickCondition};
		}
	}
}
