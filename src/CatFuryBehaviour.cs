/*
 * Performs fury swipes on the current enemy. UpdateAI arms the behaviour and records the target.
 * Update then halts the rigidbody and turns toward the target until within 10 degrees, then starts
 * DoSkill. DoSkill disables the AI, fires the skill, starts blinking, shows the skill's tell
 * object for 2 s, waits 2.75 s more, then re-enables the AI; StopAI clears both flags. OnDisable
 * hides the tell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CatFuryBehaviour : BaseBehaviour
{	
	// Private
	private Transform m_Transform;
	private Combatant m_Target;
	
	public float m_RotationSpeed = 10.0f;
    protected bool m_isDoing = false;

    public string m_SkillTag = "#catfury";
	
	public override void UpdateAI()
	{		
		m_IsEnabled = true;
		m_Target = m_AIManager.m_Detection.CurrentEnemy;
	}	
	
	public override void StopAI()
	{
		m_IsEnabled = false;
		m_isDoing = false;
	}
	
	public override float ChanceForBehaviour( Combatant a_Combatant, AIDetection a_AIDetection )
	{			
		if (m_IsEnabled)
			return 1.0f;

		// Offers 0.5 only when the enemy is within melee range plus one unit (range 2 means closer
		// than 3) and the skill's cooldown status has reached 1.
		if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() &&
            Vector3.Distance(m_AIManager.m_Detection.CurrentEnemy.m_Transform.position, m_Transform.position) < m_AIManager.m_Combatant.m_MeleeAttackRange + 1.0f && a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
			return 0.5f;
	   
		return 0.0f;
	}
	
	public override void Initialise( AIManager a_AIManager )
	{
		m_BehaviourName = "Kitty Cat Fury Swipes";
		base.Initialise( a_AIManager );
		m_Transform = transform;
	}
	
	protected void Update()
	{	
		if (m_IsEnabled && !m_isDoing)
		{
			if (m_Target != null && !m_Target.m_InDeadZone)
			{
				if (m_AIManager.m_Detection.CurrentEnemy != null && m_Target != null)
		        {
					GetComponent<Rigidbody>().velocity = Vector3.zero;
	
					Vector3 _Look = m_Target.transform.position - m_Transform.position; 
	
					// Slerp with t = speed × delta covers a fixed share of the remaining angle
					// each frame; at speed 10 and delta 0.02 that is 20%, so the turn eases in.
					m_Transform.forward = Vector3.Slerp(m_Transform.forward, _Look, m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);
					
					if (Vector3.Angle(m_Transform.forward, _Look) < 10.0f)
					{
                        // Set before the coroutine starts, so the next Update sees a swipe in
                        // progress and does not start another.
                        m_isDoing = true;
						StartCoroutine(DoSkill());
                    }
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
					
	}

    protected IEnumerator DoSkill()
    {
        m_AIManager.DisableAI();
        m_AIManager.GetCombatant().DoSkill(m_SkillTag, null);
        TurnOnBlinking();

        // I did end up putting this a few different places because of different coroutines and not knowing how to handle all of them
        CatFurySkill_g _PE = m_AIManager.GetCombatant().GetSkill(m_SkillTag) as CatFurySkill_g;

        if (_PE.m_EnemyTellTransformToScale != null)
        {
            // Only local z is scaled, by the swipe radius; the tell is then zeroed and moved half
            // a radius forward, e.g. radius 4 gives z scale 4 and a 2-unit offset.
            Vector3 vScale = new Vector3(1.0f, 1.0f, _PE.m_SwipeRadius);
            _PE.m_EnemyTellTransformToScale.localScale = vScale;												

            Vector3 vOffset = m_AIManager.GetCombatant().m_Transform.forward * _PE.m_SwipeRadius;
      
            _PE.m_EnemyTellTransformToScale.localPosition = Vector3.zero;
            _PE.m_EnemyTellTransformToScale.Translate(0.0f, 0.0f, _PE.m_SwipeRadius / 2.0f);
        }

        // The tell shows for 2 s, then 2.75 s more pass before the AI resumes, 4.75 s in total.
        _PE.m_EnemyTellGO.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        _PE.m_EnemyTellGO.SetActive(false);
        yield return new WaitForSeconds(2.75f);

        m_AIManager.EnableAI();
        StopAI();
    }


    private void OnDisable()
    {
        // Hides the tell so it does not stay visible if this component is disabled while it is
        // shown.
        if (m_AIManager != null)
        {
            CatFurySkill_g _PE = m_AIManager.GetCombatant().GetSkill(m_SkillTag) as CatFurySkill_g;

            if (_PE != null && _PE.m_EnemyTellGO != null)
            {
                _PE.m_EnemyTellGO.SetActive(false);
            }
        }
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        // a_SkillTags needs at least one entry; the first becomes m_SkillTag and each tag is
        // registered at level 0.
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
