/*
 * Melee attack for bosses that starts its melee timer at m_TimeBetweenAttacks and returns chance 1
 * once enabled or after being attacked, otherwise the variable attack chance; any positive chance
 * makes the detected enemy the target.
 */
using UnityEngine;

public class BossMeleeAtkBehaviour : MeleeAtkBehaviour {

    public override void Initialise(AIManager a_AIManager)
    {
        base.Initialise(a_AIManager);
        m_MeleeTime = m_TimeBetweenAttacks;
    }

	public override float ChanceForBehaviour( Combatant a_Combatant, AIDetection a_AIDetection )
	{
		float _RetChance = 0.0f;
		if (m_AIManager != null)
		{
			if (m_AIManager.m_IsDead)
				_RetChance = 0.0f;
			else if (!a_AIDetection.GetEnemyDetected() && m_AIManager.m_LastAttackedBy == null)
				_RetChance = 0.0f;
			else if (m_IsEnabled || m_AIManager.m_LastAttackedBy != null)
				_RetChance = 1.0f;
			else
				_RetChance = GetVariableChanceToAttack();
				
		}

		if (_RetChance > 0.0f) m_Target = a_AIDetection.CurrentEnemy;
		
		return _RetChance;
	}	
}
