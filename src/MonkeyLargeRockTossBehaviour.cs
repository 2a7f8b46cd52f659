using JsonFx.Json;
using SimpleAI.Maths;
using System.Collections.Generic;
using UnityEngine;
using SimpleAI;

/// <summary>
/// Uses a skill and adds a delay to it.
/// This can be continued by the AI if the target is still detected.
/// </summary>
public class MonkeyLargeRockTossBehaviour : BaseBehaviour
{

    // The delay between each skill attack that is used.
    [Tooltip("The delay between each skill attack that is used.")]
    public float m_TimeBetweenEachAttack = 11.75f;

    // The speed at which the AI monkey will rotate to face the target this behaviour has.
    [Tooltip("The speed at which the AI monkey will rotate to face the target this behaviour has.")]
    public float m_LookRotateSpeed = 3.0f;


    protected float m_TimeSinceLastAttack; // How long has passed since the last attack
    protected bool m_AttackedOnce;

    public string m_SkillTag;
    public int m_SkillLevel;


    private Transform m_Transform; // The cached transform.
    private Combatant m_Target; // The GameObjects combatant.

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

        // Cache target
        m_Target = m_AIManager.m_Detection.CurrentEnemy;
    }

    /// <summary>
    /// Stop the behaviour from updating.
    /// </summary>
    public override void StopAI()
    {
        m_IsEnabled = false;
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
                    // This 0.6 weighs the large toss against the other monkey skills, which use
                    // 0.75 and 0.4.
                    return 0.6f;
                }
            }
        }

        return 0.0f;
    }

    /// <summary>
    /// Initialises the behaviours targets.
    /// </summary>
    /// <param name="a_AIManager">The AI manager that this behaviour is attached to.</param>
    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Monkey Large Rock Toss";

        // Initialise Behaviour vars
        base.Initialise(a_AIManager);

        // Store local script components
        m_Transform = this.transform;
    }

    /// <summary>
    /// Constantly updates after this behaviour is activated.
    /// </summary>
    private void Update()
    {
        // Check if this behaviour is enabled
        if (m_IsEnabled == true)
        {
            // If the target becomes null, the behaviour stays enabled and does nothing until
            // something else stops it. Unlike the call behaviour, it has no dead-zone check.
            if (m_Target != null)
            {
                // Make monkey face target
                Quaternion lookRotation = Quaternion.LookRotation(m_Target.transform.position - m_Transform.position);
                m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, lookRotation,  m_LookRotateSpeed * scrTimeKeeper.Instance.f_deltaTime); 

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
                    m_AIManager.GetCombatant().DoSkill(m_SkillTag, new SkillInput(m_Target));
                    m_AttackedOnce = true;
                }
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
