/*
 * Casts a skill once for an AI combatant. While active it keeps turning toward the current enemy,
 * casts the skill on the first frame, then waits m_TimeBetweenEachAttack before stopping itself.
 * Initialise looks the skill up under m_SkillTag as a WallOfThornsCircleSkill_2 and warns and
 * disables the behaviour if it is not that type, so ReceiveOverrideDictionary must set the tag
 * first. Losing the target, or the target entering a dead zone, disables it too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Behaviour for Heavy Boar miniboss.
/// Skill must be Wall Of Thorns.
/// .Rotates to face its target.
/// .Calls the skill, waits out the time between attacks, then stops.
/// </summary>
public class WallOfThornsBehaviour : BaseBehaviour
{
	/// <summary>
	/// Seconds left before the behaviour may stop after casting; UpdateAI zeroes it so the first
	/// Update casts at once.
	/// </summary>
	protected float m_TimeSinceLastAttack = 0f;
	protected bool m_AttackedOnce = false;

    public float m_TimeBetweenEachAttack = 3f;
    public float m_LookRotateSpeed = 3f;

    public string m_SkillTag = string.Empty;

    public int m_SkillLevel = 0;

	protected WallOfThornsCircleSkill_2 m_Thorns;

	private Transform m_Transform;
	private Combatant m_Target;

	/// <summary>
	/// Sets the blink colour to green only when coming from a disabled state, then restarts the
	/// cast cycle against detection's current enemy.
	/// </summary>
	public override void UpdateAI()
	{
		if (!m_IsEnabled)
		{
			m_BlinkCol = Color.green;
		}
		m_IsEnabled = true;
		m_TimeSinceLastAttack = 0f;
		m_AttackedOnce = false;
		m_Target = m_AIManager.m_Detection.CurrentEnemy;
	}
	
	public override void StopAI()
	{
		m_IsEnabled = false;
	}
	/// <summary>
	/// Returns 1 while active; otherwise 0.4 with a detected enemy and a cooldown status of at
	/// least 1, else 0.
	/// </summary>
	public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
	{
		if (m_IsEnabled)
		{
			return 1f;
		}

        if (m_AIManager != null && m_AIManager.m_Detection.GetEnemyDetected() &&
            a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
        {
            return 0.4f;
        }
        else
        {
            return 0f;
        }
	}
	
	public override void Initialise(AIManager a_AIManager)
	{
		m_BehaviourName = "Wall of Thorns";
		base.Initialise(a_AIManager);
		m_Transform = transform;
		m_Thorns = a_AIManager.GetCombatant().GetSkill(m_SkillTag) as WallOfThornsCircleSkill_2;
		if (m_Thorns == null)
		{
			Debug.LogWarning("Wall Of Thorns Skill not attached!", this.gameObject);
			m_IsEnabled = false;
		}
	}
	
	private void Update()
	{
		if (m_IsEnabled)
		{
			if (m_Target != null && !m_Target.m_InDeadZone)
			{
				Quaternion look = Quaternion.LookRotation(m_Target.transform.position - m_Transform.position);
				
				// Slerps by speed times frame delta toward a look rotation that includes any
				// height difference.
				m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, look, m_LookRotateSpeed * scrTimeKeeper.Instance.f_deltaTime);

				// With the default 3 seconds, the first frame casts and sets the countdown to 3.
				// Later frames subtract delta until it reaches 0 or below, and the next frame
				// finds m_AttackedOnce set and stops.
				if (m_TimeSinceLastAttack > 0.0f)
				{
					m_TimeSinceLastAttack -= scrTimeKeeper.Instance.f_deltaTime;
				}
				else if (m_AttackedOnce)
				{
					m_AttackedOnce = false;
					StopAI();
				}
				else
				{

					m_TimeSinceLastAttack = m_TimeBetweenEachAttack;
					m_AIManager.GetCombatant().DoSkill(m_SkillTag, null);
					m_AttackedOnce = true;
				}
			}
			else
			{
				m_IsEnabled = false;
			}
		}
	}

    private IEnumerator DelaySkillUse()
    {
        yield return new WaitForSeconds(1f);
        m_AIManager.GetCombatant().DoSkill(m_SkillTag, null);
    }

    /// <summary>
    /// Rounds the level override, takes the first tag as this behaviour's skill and registers every
    /// tag with the combatant; at least one tag is required.
    /// </summary>
    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {

        m_SkillLevel = Mathf.RoundToInt(GetFloatValueFromDict(a_Overrides, BaseBehaviour.SKILL_LEVEL_TAG, m_SkillLevel));
        m_SkillTag = a_SkillTags[0];

        foreach (string s in a_SkillTags)
        {
            GetComponent<Combatant>().ReceiveSkillTag(s, m_SkillLevel, a_Overrides);
        }
    }
    public override string[] GetOverrideStrings()
    {
        return null;
    }

    public override void ReceiveSkills(string[] a_SkillTags)
    {
    }
}
