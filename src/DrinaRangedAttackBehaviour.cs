/*
 * Scores and configures a ranged poison-arrow attack that only applies while
 * DrinaPhaseController.m_shouldUseArrow is set. Once enabled, it reports 1 to keep control.
 * Otherwise it scores 0.75 when an enemy is detected and the skill is off cooldown, choosing the
 * bow animation by distance. Initialise fixes the skill tag and caches the skill, disabling the
 * behaviour if none is found.
 */
using UnityEngine;

public class DrinaRangedAttackBehaviour : RangedAttackBehaviour 
{
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
        // This phase gate is checked before everything else, so clearing the flag drops the score
        // to 0 even while the behaviour is running.
        if (!DrinaPhaseController.m_shouldUseArrow)
        {
            return 0.0f;
        }

		if (m_IsEnabled)
		{
			return 1f;
		}
        else if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1f)
        {
            // Over 5 units uses BowAttackB, otherwise BowAttackA. The skill's first phase is
            // changed in place, so the choice persists until the next evaluation.
            if (Vector3.Distance(PlayerCombatant.m_Instance.m_Transform.position,  m_Transform.position) > 5.0f)
            {
                a_Combatant.GetSkill(m_SkillTag).m_SkillPhases[0].m_AnimationToPlay = "BowAttackB";
            }
            else
            {
                a_Combatant.GetSkill(m_SkillTag).m_SkillPhases[0].m_AnimationToPlay = "BowAttackA";
            }
			
			return 0.75f;
		}
		
		
		
		return 0f;
	}

    public override void Initialise(AIManager a_AIManager)
    {   
		// The tag and name are set before base.Initialise and the skill lookup below.
		m_SkillTag = "#drinaPoisonArrow";		
		m_BehaviourName = "Drina Ranged Attack";
		base.Initialise(a_AIManager);
		
		m_Transform = transform;
	
		m_Skill = a_AIManager.GetCombatant().GetSkill(m_SkillTag) as RangedWeaponSkill_2;
		
		m_SkipDistanceCheck = true;

		// The lookup uses "as", so a skill of another type also ends up null and disables the
		// behaviour.
		if(m_Skill == null)
		{
			Debug.LogWarning("Drina Ranged Skill not attached!", gameObject);
			m_IsEnabled = false;
		}
	}
	
}
