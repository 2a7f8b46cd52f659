using System.Collections.Generic;
using UnityEngine;
using SimpleAI;

/// <summary>
/// Uses a skill and adds a delay to it.
/// This can be continued by the AI if the target is still detected.
/// </summary>
public class MonkeyEscapingJumpBehaviour : BaseBehaviour
{
    // The delay between each skill attack that is used.
    [Tooltip("The delay between each skill attack that is used.")]
    public float m_TimeBetweenEachAttack = 1.25f;

    protected float m_TimeSinceLastAttack; // How long has passed since the last attack
    protected bool m_AttackedOnce;

    public string m_SkillTag;
    public int m_SkillLevel;

    /// <summary>
    /// Initialises the behaviours targets.
    /// </summary>
    /// <param name="a_AIManager">The AI manager that this behaviour is attached to.</param>
    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Monkey Escaping Jump";

        // Initialise Behaviour vars
        base.Initialise(a_AIManager);
    }

    /// <summary>
    /// Chance to activate this behaviour.
    /// </summary>
    /// <param name="a_Combatant">The combatant attached to the AIManager attached to this behaviour.</param>
    /// <param name="a_AIDetection">The AIDetection script attached to the AIManager attached to this behaviour.</param>
    /// <returns></returns>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        // Check if this behaviour is active
        if (m_IsEnabled == true)
        {
            return 1.0f;
        }

        if (m_AIManager != null)
        {
            // Check if an enemy has been detected
            if (m_AIManager.m_Detection.GetEnemyDetected() == true)
            {
                // Check if skill is off cooldown
                if (a_Combatant.GetSkill(m_SkillTag).GetCooldownStatus() >= 1.0f)
                {
                    // Unlike the other monkey skills there is no level-time gate, so this can fire
                    // as soon as an enemy is detected and the skill is ready.
                    return 0.75f;
                }
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Stop the behaviour from updating.
    /// </summary>
    public override void StopAI()
    {
        m_IsEnabled = false;
    }

    /// <summary>
    /// Activate this behaviour to be updated.
    /// </summary>
    public override void UpdateAI()
    {
        // Enable to start updating
        m_IsEnabled = true;

        // Ensure the first skill can be used
        m_TimeSinceLastAttack = 0.0f;
        m_AttackedOnce = false;
    }

    /// <summary>
    /// Constantly updates after this behaviour is activated.
    /// </summary>
    private void Update()
    {
        // Check if this behaviour is enabled
        if (m_IsEnabled == true)
        {
            // Check if this skill is on cool down
            if (m_TimeSinceLastAttack > 0)
            {
                // Decrease cool down counter
                m_TimeSinceLastAttack -= scrTimeKeeper.Instance.f_deltaTime;
            }
            else if (m_AttackedOnce == true)
            {
                m_AttackedOnce = false;
                StopAI();
            }
            else
            {
                // Reset cool down timer
                m_TimeSinceLastAttack = m_TimeBetweenEachAttack;

                // Attack target
                m_AIManager.GetCombatant().DoSkill(m_SkillTag, new SkillInput());
                m_AttackedOnce = true;
            }
        }
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        m_SkillLevel =
            Mathf.RoundToInt(DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));

        // a_SkillTags must contain at least one tag.
        m_SkillTag = a_SkillTags[0];

        foreach (string skillTag in a_SkillTags)
        {
            var combatant = GetComponent<Combatant>();

            combatant.ReceiveSkillTag(skillTag, m_SkillLevel, a_Overrides);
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
