using JsonFx.Json;
using SimpleAI;
using System;
using System.Collections.Generic;
using UnityEngine;

// Behaviour that implements x amount of basic attacks when it gets close to the target.
public class MeleeAtkBehaviour : BaseBehaviour
{
    // How often the character should do basic attacks.
    [Tooltip("How often the character should do basic attacks.")]
    public float m_TimeBetweenAttacks = 2.0f;

    // How fast this character would face its m_Target.
    [Tooltip("How fast this character would face its m_Target.")]
    public float m_RotationSpeed = 4.0f;

    // How fast this character moves while it is attacking.
    [Tooltip("How fast this character moves while it is attacking.")]
    public float m_MovementSpeed = 3.0f;

    // How close the character must be to the m_Target before the attack happens.
    [Tooltip("How close the character must be to the m_Target before the attack happens.")]
    public float m_MeleeRange = 1.5f;

    // How often this character changes its position when it is following its target.
    [Tooltip("How often this character changes its position when it is following its target.")]
    public float m_ReplanInterval = 1.0f;

    // For how long this character is engaged in a melee attack.
    [Tooltip("For how long this character is engaged in a melee attack.")]
    public float m_MeleeTime = 5.0f;

    protected float m_AttackCooldown; // This is the cool down time before the character can attack.
    public Combatant m_Target; // What this script is getting the destination of.
    protected float m_TimeLeft; // Time left before this behaviour ends.

    public string m_SkillTag;
    public int m_SkillLevel;

    public bool m_IsMovingTowards;

    public const float m_DefaultChance = 0.25f;

    private GameObject a_Prediction;

    protected float[] m_ChanceDecreaseAmounts = new float[]
    {
        0.00f,
        0.00f,
        0.00f,
        0.01f,
        0.05f,
        0.07f,
        0.09f,
        0.10f,
    };

    public float m_CurrentChance = m_DefaultChance;

    private GameObject m_PosToMoveTo;

    public bool m_ShowGizmos;

    public bool randomCircleAdjustment = true;

    public float m_RandomCircleSize = 2.0f;
    /// <summary>
    /// Initialises the behaviours targets.
    /// </summary>
    /// <param name="a_AIManager">The AI manager that this behaviour is attached to.</param>
    public override void Initialise(AIManager a_AIManager)
    {
        m_BehaviourName = "Melee";

        // Initialise Behaviour vars
        base.Initialise(a_AIManager);

        // Look for instance of player object
        if (m_Target == null && !(a_AIManager.m_Combatant is JungleCombatant))
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

            if (playerObject != null)
            {
                m_Target = playerObject.GetComponentInChildren<Combatant>();
            }
        }

        // Unsubscribing before subscribing keeps the handlers from being attached twice if
        // Initialise runs more than once on the same behaviour.
        m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
        m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= TargetReached;

        // The same remove-then-add order keeps UpdateMovementSpeed attached only once to
        // MoveSpeedChanged.
        m_AIManager.m_Combatant.MoveSpeedChanged -= UpdateMovementSpeed;

        m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded += TargetReached;
        m_AIManager.m_NavigationAgent.OnNavigationRequestFailed += TargetReached;

        m_AIManager.m_Combatant.MoveSpeedChanged += UpdateMovementSpeed;
    }

    /// <summary>
    /// Constantly updates after this behaviour is activated.
    /// </summary>
    protected virtual void Update()
    {
        // Check if this behaviour is enabled
        if (m_IsEnabled == true)
        {
            // A non-host client in a multiplayer scene does no target search of its own. It only
            // mirrors the enemy that detection currently holds.
            if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == true && MultiplayerPhotonManager.IsHost == false)
            {
                m_Target = m_AIManager.m_Detection.CurrentEnemy;
            }
            // Check if m_Target is null
            else if (m_Target == null || m_Target.gameObject.activeInHierarchy == false || m_Target.IsDead() == true
                || m_Target.m_InDeadZone == true
                || m_AIManager.m_Detection.m_TriggerSphere.m_EnemiesDetected.Contains(m_Target) == false)
            {
                // FindEnemy runs only outside multiplayer scenes. Inside them the current enemy is
                // read but not searched for again.
                if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == false)
                {
                    m_AIManager.m_Detection.FindEnemy();
                }
                m_Target = m_AIManager.m_Detection.CurrentEnemy;

                // With nothing detected, the behaviour falls back to whoever last attacked this
                // character. It writes that attacker back into detection so other code sees the
                // same enemy.
                if (m_Target == null && m_AIManager.m_LastAttackedBy != null)
                {
                    m_Target = m_AIManager.m_LastAttackedBy;

                    if (m_Target != null)
                    {
                        m_AIManager.m_Detection.CurrentEnemy = m_Target;
                    }
                }
            }

            // Check if target was not null after again
            if (m_Target != null)
            {
                Vector3 targetPosition = (m_Target.m_Transform.position - transform.position);

                // In this scene the distance is measured to the edge of the target's capsule, not
                // its centre. The melee range is then rewritten as the radius plus 0.5. For
                // example, a radius of 1 gives a range of 1.5. This overwrites any range set in
                // the inspector or by overrides.
                if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP) == true)
                {
                    CapsuleCollider capsule = m_Target.GetComponent<CapsuleCollider>();

                    if (capsule != null)
                    {
                        Vector3 offset = (transform.position - m_Target.m_Transform.position).normalized * capsule.radius;
                        targetPosition += offset;

                        m_MeleeRange = capsule.radius + 0.5f;
                    }
                }

                // Squared distances are compared so that no square root is needed. A range of 1.5
                // checks against 2.25.
                float distanceSqr = targetPosition.sqrMagnitude;

                FaceTarget();

                // Check if close enough to target to attack
                if (distanceSqr < m_MeleeRange * m_MeleeRange)
                {
                    m_IsMovingTowards = false;
                    // Check the cool down state
                    if (m_AttackCooldown <= 0.0f)
                    {
                        // Reset cool down timer
                        m_AttackCooldown = m_TimeBetweenAttacks;

                        // Do attack                        
                        m_AIManager.m_Combatant.DoBasicAttack();
                    }
                    else
                    {
                        // Idle animation if there is an idle animation
                        m_AIManager.m_AnimationManager.PlayAttackIdleAnimation();
                    }
                }
                else if (m_AIManager.m_NavRequestCompleted)
                {
                    GameObject posToMoveTo = m_Target.gameObject;

                    // Only player targets get a randomised point around their predicted position.
                    // Other targets are chased at their own position.
                    if (m_Target is PlayerCombatant)
                    {
                        posToMoveTo = PosToMoveTo();
                    }

                    // Continue to move to GameObject, or start a move action
                    if (MoveToGameObject(posToMoveTo))
                    {
                        m_AIManager.m_AnimationManager.PlayRunAnimation();

                        m_AIManager.m_NavRequestCompleted = false;
                        m_IsMovingTowards = true;
                    }
                }
                else if (m_AIManager.GetComponent<Rigidbody>().velocity == Vector3.zero)
                {
                    if ((this is PetMeleeAtkBehaviour) == false)
                    {
                        TargetReached();
                    }
                }

                // Reduce cool down timer
                m_AttackCooldown -= scrTimeKeeper.Instance.f_deltaTime;
            }
            else
            {
                // Idle animation if there is an idle animation
                m_AIManager.m_AnimationManager.PlayIdleAnimation();
            }

            // When the time left reaches zero the behaviour disables itself, whether or not a
            // target was found.
            m_TimeLeft -= scrTimeKeeper.Instance.f_deltaTime;

            if (m_TimeLeft <= 0.0f)
            {
                StopAI();
            }
        }
    }

    /// <summary>
    /// Makes this behaviour face what ever this behaviour's target is.
    /// </summary>
    protected void FaceTarget()
    {
        // Get normalised direction from here to point of collision
        Vector3 direction = m_Target.transform.position - transform.position;
        // The height difference is removed so the character turns only around the vertical axis.
        // If the target is straight above or below, the direction becomes zero.
        direction.y = 0;                          // Flatten on Y-axis

        // Face in the direction
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), m_RotationSpeed * scrTimeKeeper.Instance.f_deltaTime);

        // Ensure the character only rotates on the z axis and not the x axis
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
    }

    /// <summary>
    /// Set target and set behaviours Then Update manager on behaviours state, should be a seperate class.
    /// </summary>
    public override void UpdateAI()
    {

        // Check if the target was set
        if (m_Target != null)
        {
            // Request new path
            m_AIManager.m_NavRequestCompleted = true;

            // Input behaviour specific values
            m_AIManager.m_SteeringAgent.m_maxSpeed = m_AIManager.GetMovementSpeed();

            // This default widens the slowing distance beyond the melee range by 15 percent of it.
            // With a range of 1.5 that is 0.225. When the target has a capsule, 0.9 times its
            // radius is used instead.
            float slowingMargin = (m_MeleeRange) * 0.15f;

            var capsule = m_Target.GetComponent<CapsuleCollider>();

            if (capsule != null)
            {
                slowingMargin = 0.9f * capsule.radius;
            }

            m_AIManager.m_SteeringAgent.m_arrivalDistance = m_MeleeRange;
            if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP))
            {
                // In this scene, arrival is 0.7 short of the melee range, so the character keeps
                // closing in until it is inside striking distance.
                m_AIManager.m_SteeringAgent.m_arrivalDistance -= 0.7f;
            }
            m_AIManager.m_SteeringAgent.m_slowingDistance = m_MeleeRange + slowingMargin;

            GameObject posToMoveGO = PosToMoveTo();

            MoveToGameObject(posToMoveGO.gameObject);

            // Reset time
            m_IsEnabled = true;
            m_TimeLeft = m_MeleeTime;

            if (this is PetMeleeAtkBehaviour)
            {
                PetCombatant petCombatant = m_AIManager.m_Combatant as PetCombatant;

                if (petCombatant != null)
                {
                    if (UnityEngine.Random.value < 0.4f)
                    {
                        petCombatant.PlayVocalSound();
                    }
                }
            }
        }
    }

    /// <summary>
    /// This returns a reused helper object, parented to the target's predicted position when a
    /// predictor exists and to the target otherwise. The object is placed at a random point inside
    /// a flat circle of radius m_RandomCircleSize, at local height zero.
    /// </summary>
    private GameObject PosToMoveTo()
    {
        var dummyPosTrans = m_Target.m_PositionPredictor;

        if (dummyPosTrans != null)
        {
            a_Prediction = m_Target.m_PositionPredictor.m_Prediction.gameObject;
        }
        else
        {
            a_Prediction = m_Target.gameObject;
        }

        if (m_PosToMoveTo == null)
        {
            // The helper object is created only once and then reused on later calls. Nothing in
            // this class destroys it.
            m_PosToMoveTo = new GameObject();

            m_PosToMoveTo.name = "Target pos of: " + gameObject.name;
        }

        m_PosToMoveTo.transform.parent = a_Prediction.transform;

        m_PosToMoveTo.transform.position = a_Prediction.transform.position;

        Vector3 posToMoveTo = m_PosToMoveTo.transform.localPosition;

        Vector2 posToMoveInCircle = UnityEngine.Random.insideUnitCircle * m_RandomCircleSize;

        // The local height is set to zero, so the point sits level with the object it is parented
        // to. The random circle's y value becomes the z offset.
        m_PosToMoveTo.transform.localPosition = new Vector3(posToMoveTo.x + posToMoveInCircle.x, 0.0f, posToMoveTo.z + posToMoveInCircle.y);

        return m_PosToMoveTo;
    }

    private void OnDrawGizmos()
    {
        if (m_ShowGizmos)
        {
            Gizmos.color = Color.cyan;

            if (a_Prediction != null) Gizmos.DrawWireSphere(a_Prediction.transform.position, m_RandomCircleSize);

            if (m_PosToMoveTo != null) Gizmos.DrawWireSphere(m_PosToMoveTo.transform.position, 0.1f);
        }
    }

    protected void UpdateMovementSpeed(float prevVal, float newVal)
    {
        m_AIManager.m_SteeringAgent.m_maxSpeed = newVal;
    }

    /// <summary>
    /// Stop this behaviour and reset all its values.
    /// </summary>
    public override void StopAI()
    {
        m_IsEnabled = false;
        m_TimeLeft = 0.0f;
    }

    /// <summary>
    /// Moves towards target.
    /// </summary>
    /// <param name="go">Target to move towards</param>
    /// <param name="cancelVelocity">Whether to cancel the velocity of this GameObject</param>
    public bool MoveToGameObject(GameObject go, bool cancelVelocity = true)
    {
        m_AIManager.m_NavigationAgent.CancelActiveRequest(cancelVelocity);

        // Continue to move to GameObject, or start a move action
        return m_AIManager.m_NavigationAgent.MoveToGameObject(go, m_ReplanInterval);
    }

    /// <summary>
    /// Act when the target has been reached.
    /// </summary>
    public void TargetReached()
    {
        // Check if this behaviour is enabled
        if (m_IsEnabled == true)
        {
            // Cancel current request
            m_AIManager.m_NavigationAgent.CancelActiveRequest(true);

            // Allow for new requests
            m_AIManager.m_NavRequestCompleted = true;

            // Idle animation if there is an idle animation
            m_AIManager.m_AnimationManager.PlayAttackIdleAnimation();
        }
    }

    /// <summary>
    /// While this behaviour stays active, every call lowers the chance by the archetype's amount,
    /// down to a floor of 0.01. Once another behaviour takes over, the chance goes back to 0.25.
    /// For example, decreasing by 0.05 five times takes 0.25 down to 0.01 from the fifth call
    /// onward.
    /// </summary>
    protected float GetVariableChanceToAttack()
    {
        float chance = m_DefaultChance;

        // The archetype value is cast straight to an index, so it must be below eight, the number
        // of entries in this table.
        float decreaseAmount = m_ChanceDecreaseAmounts[(int)m_AIManager.m_Combatant.m_Archetype];

        if (m_AIManager.m_ActiveBehaviour == this)
        {
            m_CurrentChance = Mathf.Max(0.01f, m_CurrentChance - decreaseAmount);
        }
        else
        {
            m_CurrentChance = m_DefaultChance;
        }

        chance = m_CurrentChance;

        return chance;
    }

    private void OnDestroy()
    {
        if (m_AIManager != null)
        {
            if (m_AIManager.m_NavigationAgent != null)
            {
                m_AIManager.m_NavigationAgent.OnNavigationRequestSucceeded -= TargetReached;
                m_AIManager.m_NavigationAgent.OnNavigationRequestFailed -= TargetReached;
            }
        }
    }

    /// <summary>
    /// The base melee behaviour never volunteers itself. Subclasses supply a real chance.
    /// </summary>
    public override float ChanceForBehaviour(Combatant a_Combatant, AIDetection a_AIDetection)
    {
        return 0.0f;
    }

    public override void ReceiveOverrideDictionary(Dictionary<string, object> a_Overrides, string[] a_SkillTags = null)
    {
        m_TimeBetweenAttacks = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_TimeBetweenAttacks",
            m_TimeBetweenAttacks);

        m_SkillLevel =
            Mathf.RoundToInt(DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, SKILL_LEVEL_TAG, m_SkillLevel));

        m_MeleeRange = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MeleeRange", m_MeleeRange);

        m_RotationSpeed = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_RotationSpeed", m_RotationSpeed);

        m_ReplanInterval = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_ReplanInterval", m_ReplanInterval);

        m_MeleeTime = DatabaseBaseObject.GetFloatValueFromDict(a_Overrides, "m_MeleeTime", m_MeleeTime);

        var combatant = GetComponent<Combatant>();

        // The first skill tag becomes this behaviour's skill. When a_SkillTags is null, no skill
        // is set.
        if (a_SkillTags == null)
        {
            return;
        }

        m_SkillTag = a_SkillTags[0];

        foreach (string skillTag in a_SkillTags)
        {
            combatant.ReceiveSkillTag(skillTag, m_SkillLevel, a_Overrides);

        }
    }
    public override string[] GetOverrideStrings()
    {
        return new string[] { "m_AttackSpeed", "m_AttackCooldown", "m_RotationSpeed", "m_MovementSpeed", "m_MeleeRange", "m_ReplanInterval", "m_MeleeTime", "m_TimeBetweenAttacks" };
    }
    public override void ReceiveSkills(string[] a_SkillTags)
    {
    }
}
