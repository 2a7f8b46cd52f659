/*
 * Drops one boulder onto a target point after a delay and turns a hit on an enemy into an attack
 * that deals damage and stuns. Initialise places the instance at the target, hides the boulder and
 * starts BeginRockFallDelayed. That coroutine reveals the boulder, asks the owning skill to play
 * the falling sound, then lerps the boulder from its start to the target while growing its shadow.
 * OnCollisionEnter sets a flag that ends the loop on the next frame, and the instance destroys
 * itself either then or when the fall time runs out.
 */
using System;
using UnityEngine;
using System.Collections;

public class MonkeyCallOfTheWildBoulderDropInstance : MonoBehaviour
{
    public GameObject m_BoulderRootNode;
    public Transform m_BoulderTransform;
    public Transform m_BoulderShadowTransform;
    public float m_MaxBoulderRotationSpeed = 100f;
    public ParticleSystem m_LandingParticleSystem;
    Transform m_TargetPositionTransform;
    float m_Duration;
    /// <summary>
    /// Set by any collision, not only one with a valid target, so hitting scenery also ends the
    /// fall early.
    /// </summary>
    bool m_HasCollided = false;
    float m_XRotationSpeed;
    float m_YRotationSpeed;
    float m_ZRotationSpeed;
    Rigidbody m_RigidBody;

    Combatant m_Owner;
    float m_DamagePerLevel;
    float m_StunDuration;
    KnockbackStunCondition m_StunConditionTemplate;
    MonkeyCallOfTheWildSkill m_CallOfTheWildSkill;

    public void Initialise(Combatant a_Owner, Transform a_TargetPosition, float a_Delay, float a_Duration, float a_DamagePerLevel, float a_StunDuration, KnockbackStunCondition a_StunConditionTemplate, MonkeyCallOfTheWildSkill a_CallOfTheWildSkill)
    {
        // Store the owner
        this.m_Owner = a_Owner;
        // Store the given target position and duration
        m_TargetPositionTransform = a_TargetPosition;
        m_Duration = a_Duration;
        // May be null; the fall loop checks it before waking it.
        m_RigidBody = GetComponent<Rigidbody>();
        this.m_DamagePerLevel = a_DamagePerLevel;
        this.m_StunDuration = a_StunDuration;
        this.m_StunConditionTemplate = a_StunConditionTemplate;
        // Pick random rotation speeds
        m_XRotationSpeed = UnityEngine.Random.Range(0f, m_MaxBoulderRotationSpeed);
        m_YRotationSpeed = UnityEngine.Random.Range(0f, m_MaxBoulderRotationSpeed);
        m_ZRotationSpeed = UnityEngine.Random.Range(0f, m_MaxBoulderRotationSpeed);

        // Move this instance to the target position first
        transform.position = a_TargetPosition.position;
        // Random Y rotation
        Vector3 randomRotation = transform.localEulerAngles;
        randomRotation.y = UnityEngine.Random.Range(0f, 360f);
        transform.localEulerAngles = randomRotation;
        
        // Hide the boulder initially
        m_BoulderRootNode.SetActive(false);
        m_LandingParticleSystem.gameObject.SetActive(false);

        m_CallOfTheWildSkill = a_CallOfTheWildSkill;

        // Start the boulder dropping routine
        StartCoroutine(BeginRockFallDelayed(a_Delay));
    }

    IEnumerator BeginRockFallDelayed(float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);

        m_BoulderRootNode.SetActive(true);
        m_LandingParticleSystem.gameObject.SetActive(true);

        m_CallOfTheWildSkill.PlayFallingRockSound(this);

        float timeElapsed = 0f;
        float percentComplete = 0f;

        // Read only after the delay, so the start is where the boulder sits after Initialise moved
        // the root.
        Vector3 initialBoulderPosition = m_BoulderTransform.position;
        Vector3 finalBoulderPosition = gameObject.transform.position;

        // The shadow grows from nothing to its prefab scale, which is read here before the loop
        // first overwrites it.
        float initialShadowScale = 0f;
        float finalShadowScale = m_BoulderShadowTransform.localScale.x;

        while (timeElapsed < m_Duration)
        {            
            if (m_RigidBody != null)
            {
                // Woken every frame so the body does not fall asleep while the boulder is moved by
                // setting its transform.
                m_RigidBody.WakeUp();
            }
            
            // Time comes from scrTimeKeeper rather than Time.deltaTime, so the fall follows that
            // keeper's clock, while the start delay used WaitForSeconds.
            float deltaTime = scrTimeKeeper.Instance.f_deltaTime;

            percentComplete = timeElapsed / m_Duration;

            // First lerp it to its position
            Vector3 boulderPosition = Vector3.Lerp(initialBoulderPosition, finalBoulderPosition, percentComplete);

            // Now update the boulder
            m_BoulderTransform.position = boulderPosition;
            m_BoulderTransform.Rotate(m_XRotationSpeed * deltaTime, m_YRotationSpeed * deltaTime, m_ZRotationSpeed * deltaTime);
            
            // Mathf.Lerp clamps t to 1, so tripling it makes the shadow reach full size a third of
            // the way through the fall: at 20% of the fall the shadow is 60% of its final scale,
            // and from about 33% on it stays full.
            float shadowScaleAmount = Mathf.Lerp(initialShadowScale, finalShadowScale, percentComplete * 3f);
            Vector3 shadowScale = new Vector3(shadowScaleAmount, shadowScaleAmount, shadowScaleAmount);
            m_BoulderShadowTransform.localScale = shadowScale;

            timeElapsed += deltaTime;
            yield return null;

            // Checked after the yield, so a collision reported during physics ends the loop on the
            // following frame and the boulder is destroyed without finishing its fall.
            if (m_HasCollided)
            {
                break;
            }
        }

        DestroyBoulder();
    }

    void DestroyBoulder()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Each contact, scenery included, ends the fall. Damage goes only to a Combatant found up the
    /// hit object's hierarchy that is not the owner and has a different allegiance.
    /// </summary>
    void OnCollisionEnter(Collision a_Other)
    {
        m_HasCollided = true;
        
        Combatant target = Helper.GetComponentInHierarchyUp<Combatant>(a_Other.gameObject);
        if (target != null && target != m_Owner && target.m_Allegiance != m_Owner.m_Allegiance)
        {
            // Damage scales with the owner's level through CalculateSkillStat; final and pure
            // damage get the same value.
            float finalDamage = m_Owner.CalculateSkillStat(m_Owner.m_Level, m_DamagePerLevel, false);

            AttackInstance attack =   new AttackInstance();
            attack.m_Allegiance =           m_Owner.m_Allegiance;
            attack.m_AllowFriendlyFire =    false;
            attack.m_Owner =                m_Owner;
            attack.m_Target =               target;
            attack.m_FinalDamage =          finalDamage;
            attack.m_PureDamage =           finalDamage;
            MakeNewCondition(attack);

            // Delivered through the end-of-frame call rather than GetAttacked directly; the stun
            // condition built above travels with the attack.
            target.GetAttackedDelayedEndOfFrame(attack);
        }
    }

    /// <summary>
    /// Clones the stored template so each hit gets its own condition, then replaces its action list
    /// with a single STUN action. The condition length and the stun both use m_StunDuration, so the
    /// two always match.
    /// </summary>
    void MakeNewCondition(AttackInstance atk)
    {
        // Make the new conditions
        KnockbackStunCondition condition = m_StunConditionTemplate.Clone();
        condition.m_ConditionLength = m_StunDuration;
        condition.m_Actions = new ConditionAction[1];

        StatusChangeAction stunAction = new StatusChangeAction(StatusChangeTypes.STUN, m_StunDuration);
        condition.m_Actions[0] = stunAction;

        atk.m_Conditions = new Condition[1];
        atk.m_Conditions[0] = condition;
    }
}
