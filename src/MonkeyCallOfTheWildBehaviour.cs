using System.Collections.Generic;
using UnityEngine;
using SimpleAI;

/// <summary>
/// Uses a skill and adds a delay to it.
/// This can be continued by the AI if the target is still detected.
/// </summary>
public class MonkeyCallOfTheWildBehaviour : BaseBehaviour
{
    // The delay between each skill attack that is used.
    [Tooltip("The delay between each skill attack that is used.")]
    public float m_TimeBetweenEachAttack = 11.5f;

    // The speed at which the AI monkey will rotate to face the target this behaviour has.
    [Tooltip("The speed at which the AI monkey will rotate to face the target this behaviour has.")]
    public float m_LookRotateSpeed = 3.0f;

    protected float m_TimeSinceLastAttack; // How long has passed since the last attack
    protected bool m_AttackedOnce;

    public string m_SkillTag;
    public int m_SkillLevel;

    private Transform m_Transform; // The cached transform.
    private Combatant m_Target; // The GameObjects combatant.

    private Rigidbody m_PlayerCombatantRigidBody; // The rigid body of the player's combatant.

    /// <summary>
    /// Activate this behaviour to be updated.
    /// </summary>
    public override void UpdateAI()
    {
        // Enable to start updating
        m_IsEnabled = true;

        // Ensure the first skill can be used
        m_TimeSinceLastAttack = 0.0f;
        // Each activation fires the skill once straight away, then waits one full interval, then
        // stops. This cycle is a single use followed by a delay.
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
            // Returning 1 while enabled keeps the behaviour selected until Update stops it.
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
                    // Only usable once the level has been running for a while
                    if (Time.timeSinceLevelLoad >= 15)
                    {
                        return 0.75f;
                    }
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
        // This name is the same as the one set by MonkeyLargeRockTossBehaviour.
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
            // Check if target exists
            if (m_Target != null)
            {
                // When the target goes into a dead zone the behaviour stops at once, even if it is
                // partway through the delay.
                if (m_Target.m_InDeadZone == false)
                {
                    // Make monkey face target
                    Quaternion lookRotation = Quaternion.LookRotation(m_Target.transform.position - m_Transform.position);
                    m_Transform.rotation = Quaternion.Slerp(m_Transform.rotation, lookRotation,
                        m_LookRotateSpeed * scrTimeKeeper.Instance.f_deltaTime);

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
                else
                {
                    StopAI();
                }
            }
            else
            {
                StopAI();
            }

            // The player's rigidbody is looked up lazily, because the player instance may not
            // exist yet when this behaviour starts.
            if (m_PlayerCombatantRigidBody == null)
            {
                if (PlayerCombatant.m_Instance != null)
                {
                    m_PlayerCombatantRigidBody = PlayerCombatant.m_Instance.m_RigidBody;
                }
            }

            // Wake up the rigi body
            if (m_PlayerCombatantRigidBody != null)
            {
                // The player's rigidbody is woken every frame while this runs, so physics keeps
                // simulating it even if it would otherwise go to sleep.
                m_PlayerCombatantRigidBody.WakeUp();
            }
        }
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        m_SkillLevel =
            Mathf.RoundToInt(DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));

        m_TimeBetweenEachAttack = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_TimeBetweenEachAttack",
            m_TimeBetweenEachAttack);

        // The first tag must exist. The array cannot be null or empty.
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
