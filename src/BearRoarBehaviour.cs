/*
 * Uses the combatant's roar skill, named by m_SkillTag, against the current enemy. UpdateAI arms
 * the behaviour and records the target. Update then starts DoSkill once per activation unless the
 * target is in the dead zone. DoSkill fires the skill, plays "Roar", disables the AI manager for
 * 2.5 s, then clears both flags and re-enables it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BearRoarBehaviour : BaseBehaviour
{	
	// Private
	private Transform m_Transform;
	private Combatant m_Target;
    /// <summary>
    /// Stops Update from starting another DoSkill each frame while the coroutine waits; only
    /// DoSkill clears it.
    /// </summary>
    protected bool m_isDoing = false;

    public string m_SkillTag = "#bearroar";


	
	public override void UpdateAI()
	{		
		m_IsEnabled = true;
		m_Target = m_AIManager.m_Detection.CurrentEnemy;
	}	
	
	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	
	public override float ChanceForBehaviour( Combatant a_Combatant, AIDetection a_AIDetection )
	{			
        if (m_IsEnabled)
            return 1.0f;

        // Example: skill present, enemy detected and cooldown status 1.0 gives 0.8, while status
        // 0.6 falls through to 0.
        if (a_Combatant.GetSkill(m_SkillTag) != null && m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
			return 0.8f;
	   
		return 0.0f;
	}
	
	public override void Initialise( AIManager a_AIManager )
	{
		m_BehaviourName = "Bear Rear & Roar";
		base.Initialise( a_AIManager );
		m_Transform = transform;
	}
	
	protected void Update()
	{	
		// Any other frame (not enabled, no target, or already roaring) takes the else branch,
		// which only clears m_IsEnabled; a running DoSkill still finishes and calls EnableAI.
		if (m_IsEnabled && m_Target != null && !m_isDoing)
		{
            if (!m_Target.m_InDeadZone)
            {
                StartCoroutine(DoSkill());
                m_isDoing = true;
            }
            else
            {
                StopAI();
            }
		}
        else
        {
            StopAI();
        }
	}

    protected IEnumerator DoSkill()
    {
        m_AIManager.GetCombatant().DoSkill(m_SkillTag, null);
        m_AIManager.GetCombatant().PlayAnimation("Roar", 1.0f);
        m_AIManager.DisableAI();
        yield return new WaitForSeconds(2.5f);
            m_IsEnabled = false;
            m_isDoing = false;

            m_AIManager.EnableAI();
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        // a_SkillTags must hold at least one entry; the first becomes m_SkillTag and every tag is
        // registered at skill level 0.
        m_SkillTag = a_SkillTags[0];

        foreach (string skillName in a_SkillTags)
        {
            GetComponent<Combatant>().ReceiveSkillTag(skillName, 0, a_Overrides);
        }
    }

    public override string[] GetOverrideStrings()
    {
        return null;
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {}
}
