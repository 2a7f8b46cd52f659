/*
 * Runs the monkey boss's leap-and-rockfall attack, and, when m_IsEarthquake is set, a variant that
 * also slows nearby players. StartSkill picks a jump point near the boss from the
 * MonkeyBossHelper's raised points, together with its matching jump-down point. FaceTarget,
 * DoJump, FaceJumpDownTarget and DoJumpDown then turn and move the owner along those picks with
 * coroutines. BeginRockFall spawns boulder drop instances over a share of the helper's rock drop
 * positions, and each boulder calls back into PlayFallingRockSound. Paired methods save and
 * restore the owner's rigidbody constraints and animation crossfade, so each restore must follow
 * its save.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MonkeyCallOfTheWildSkill : Skill_2
{
    /// <summary>
    /// Filled from the helper once and then reused. This array and the next are read with the same
    /// index, so jump-down point i belongs to jump point i.
    /// </summary>
    Transform[] m_JumpLocations;
    Transform[] m_JumpDownLocations;
    Transform m_TargetTransform;
    Transform m_JumpDownTargetTransform;
    Transform m_Transform;
    /// <summary>
    /// Saved by DoJump and written back by ResetRigidBody.
    /// </summary>
    RigidbodyConstraints m_OriginalConstraints;
    /// <summary>
    /// Saved by ReduceAnimationCrossfade and written back by RestoreAnimationCrossfade.
    /// </summary>
    float m_InitialAnimationCrossfadeAmount;

    public MonkeyCallOfTheWildBoulderDropInstance m_BoulderDropPrefab;
    public KnockbackStunCondition m_StunConditionTemplate;
    public float m_JumpHeight = 2f;
    /// <summary>
    /// Compared with squared distances, so the default 0.01 excludes points within 0.1 units, such
    /// as a point the boss is standing on.
    /// </summary>
    [Range(0f, 0.5f)]
    public float m_MinimumDistanceExcluded = 0.01f;
    /// <summary>
    /// Also applied to squared distance, so 1.2 admits points up to about 1.095 times the nearest
    /// point's true distance.
    /// </summary>
    [Range(1f, 3f)]
    public float m_PossibleDistanceMultiplier = 1.2f;
    public float m_MaxRockFallStartTime = 2.5f;
    public float m_RockFallDuration = 2.5f;
    
    /// <summary>
    /// Share of the helper's rock drop positions that receive a boulder, rounded to the nearest
    /// whole count.
    /// </summary>
    [Range(0f, 1f)]
    public float m_RockFallMapCoveragePercent = 0.75f;

    public float m_DamagePerLevel = 30f;
    public float m_StunDuration = 2f;

    public string m_FallingRockSoundTag = "MonkeyBossFallingRock";

    Rigidbody m_PlayerCombatantRigidBody;

    // Earthquake stuff ---------------------
    public GameObject m_StunBurstEffectPrefab;
    public bool m_IsEarthquake;

    public float m_SlowDuration = 5f;
    public float m_SlowRadius = 4f;
    public float m_SlowMagnitude = 0.25f;

    protected void UseRoar()
    {
        StartCoroutine( RoarEffect() );
    }

    /// <summary>
    /// Spawns a burst effect just below the owner and removes it after one second. It then slows
    /// each PlayerCombatant whose collider is on physics layer 12 and lies within m_SlowRadius.
    /// </summary>
    protected IEnumerator RoarEffect()
    {
        yield return new WaitForSeconds(0f);

        // Particle effect for the "stun"
        GameObject stunBurstEffect = Instantiate(m_StunBurstEffectPrefab
                                                , m_Owner.m_Transform.position + Vector3.up * -1.1f
                                                , Quaternion.identity) as GameObject;
        Destroy(stunBurstEffect, 1f);


        // Find nearby enemies
        Collider[] hits = Physics.OverlapSphere(m_Owner.m_Transform.position, m_SlowRadius, 1 << 12);
        for (int i = 0; i < hits.Length; i++)
        {
            // GetComponent looks only on the collider's own object, so a combatant whose collider
            // sits on a child object is not found here.
            Combatant combatant = hits[i].GetComponent<Combatant>();
            if (combatant != null)
            {
                // Only affect player combatant
                if (combatant is PlayerCombatant)
                {
                    combatant.GetAttacked(MakeAttack(combatant), false);
                }
            }
        }
    }

    /// <summary>
    /// Builds a zero-damage attack whose only payload is a slow condition. The condition lasts a
    /// level-scaled time and changes MOVE_SPEED by m_SlowMagnitude.
    /// </summary>
    protected AttackInstance MakeAttack(Combatant a_Target)
    {
        AttackInstance attack = new AttackInstance();
        attack.m_Owner = m_Owner;
        attack.m_Allegiance = m_Owner.m_Allegiance;
        attack.m_FinalDamage = attack.m_PureDamage = 0f;
        attack.m_AllowFriendlyFire = false;

        attack.m_Conditions = new Condition[1];

        SlowDownCondition slowCondition = new SlowDownCondition();
        slowCondition.m_ConditionID = "Bear Slow Condition";
        slowCondition.m_ConditionLength = PlayerBaseCombatData.CalculateBonusForLevel(m_Owner.GetLevel(), m_SlowDuration, 0.2f);
        slowCondition.m_Actions = new ConditionAction[1];
        slowCondition.m_Actions[0] = new StatChangeAction("MOVE_SPEED", true, m_SlowMagnitude);

        attack.m_Conditions[0] = slowCondition;

        return attack;
    }

    public override void Initialise(Combatant a_Owner)
    {
        base.Initialise(a_Owner);

        // Get some components
        m_Transform = a_Owner.transform;
    }

    public override void StartSkill(SkillInput a_SkillInput)
    {
        base.StartSkill(a_SkillInput);

        // Store the jump locations if we don't already have them
        if (m_JumpLocations == null || m_JumpLocations.Length == 0)
        {
            if (MonkeyBossHelper.m_Instance != null)
            {
                m_JumpLocations = MonkeyBossHelper.m_Instance.m_InnerRaisedJumpPoints;
                m_JumpDownLocations = MonkeyBossHelper.m_Instance.m_InnerRaisedJumpDownPoints;
            }
            else
            {
                Debug.LogError("Monkey boss helper does not exist! Cannot set jump points for skill!");
            }
        }

        // Find the closest jump location to the boss
        float closestJumpRange = float.MaxValue;

        foreach (Transform jumpLocation in m_JumpLocations)
        {
            Vector3 diff = jumpLocation.position - m_Transform.position;
            float distance = diff.sqrMagnitude;
            if (distance < closestJumpRange && distance > m_MinimumDistanceExcluded)
            {
                closestJumpRange = distance;
            }
        }

        // Now collect all targets jump locations (must be a certain amount of the distance away):
        List<int> possibleTargets = new List<int>();
        for (int i = 0; i < m_JumpLocations.Length; i++)
        {
            Transform jumpLocation = m_JumpLocations[i];

            Vector3 diff = jumpLocation.position - m_Transform.position;
            float distance = diff.sqrMagnitude;
            if (distance > m_MinimumDistanceExcluded &&
                distance <= closestJumpRange * m_PossibleDistanceMultiplier)
            {
                possibleTargets.Add(i);
            }
        }

        // Now choose a random target:
        int chosenIndex = 0;

        // With no candidates the pick falls back to any jump point; the int overload of
        // Random.Range excludes the upper bound, so the index stays in range.
        if (possibleTargets.Count == 0)
        {
            Debug.LogError("No possible targets to jump to found!");
            chosenIndex = UnityEngine.Random.Range(0, m_JumpLocations.Length);
        }
        else
        {
            // Two steps: a random slot in the candidate list, then the jump point index stored in
            // that slot.
            chosenIndex = UnityEngine.Random.Range(0, possibleTargets.Count);
            chosenIndex = possibleTargets[chosenIndex];
        }

        m_TargetTransform = m_JumpLocations[chosenIndex];
        m_JumpDownTargetTransform = m_JumpDownLocations[chosenIndex];
    }

    protected void FaceTarget()
    {
        StartCoroutine(RotateToFaceTarget(m_TargetTransform, 0.2f));
    }

    protected void DoJump()
    {
        // The jump coroutine starts first. Then the current constraints are saved and all movement
        // and rotation frozen, so physics does not fight the scripted path; ResetRigidBody puts
        // the saved constraints back.
        StartCoroutine(JumpToTargetLocation(m_TargetTransform, 1f));

        // Freeze the rigid body
        m_OriginalConstraints = m_Owner.m_RigidBody.constraints;
        m_Owner.m_RigidBody.constraints = RigidbodyConstraints.FreezeAll;
    }

    protected void BeginRockFall()
    {
        // Earthquake effect----------------------------------------------------
        if (m_IsEarthquake)
        {
            UseRoar();
        }

        // Duplicate the list of possibilities
        List<Transform> availablePositions = new List<Transform>();
        foreach (Transform pos in MonkeyBossHelper.m_Instance.m_PossibleRockDropPositions)
        {
            availablePositions.Add(pos);
        }
        
        // Now pick the ones we will actually use for the rock drops
        int numPositions = Mathf.RoundToInt((float)availablePositions.Count * m_RockFallMapCoveragePercent);
        numPositions = Mathf.Clamp(numPositions, 0, availablePositions.Count);

        for (int i = 0; i < numPositions; i++)
        {
            int chosenIndex = UnityEngine.Random.Range(0, availablePositions.Count);
            Transform chosenTransform = availablePositions[chosenIndex];

            // Set the boulder level
            if (m_IsEarthquake)
            {
                // The copy shares the helper's transforms, so this moves the scene's drop position
                // itself to height 0, and the change stays for later calls.
                chosenTransform.position = new Vector3(chosenTransform.position.x, 0, chosenTransform.position.z);
            }
            

            availablePositions.RemoveAt(chosenIndex);

            // Pick a random delay
            float chosenDelay = UnityEngine.Random.Range(0f, m_MaxRockFallStartTime);

            // Create the boulder drop instance
            CreateBoulderDropInstance(chosenTransform, chosenDelay, m_RockFallDuration);
        }
    }

    MonkeyCallOfTheWildBoulderDropInstance CreateBoulderDropInstance(Transform a_TargetLocation, float a_Delay, float a_FallDuration)
    {
        GameObject boulderDropInstance = Instantiate(m_BoulderDropPrefab.gameObject) as GameObject;
        MonkeyCallOfTheWildBoulderDropInstance returnValue = boulderDropInstance.GetComponent<MonkeyCallOfTheWildBoulderDropInstance>();
        // The template is cloned here for each boulder and again inside the boulder on each hit,
        // so no instance edits the skill's own template.
        returnValue.Initialise(m_Owner, a_TargetLocation, a_Delay, a_FallDuration, m_DamagePerLevel, m_StunDuration, m_StunConditionTemplate.Clone(), this);

        return returnValue;
    }

    protected void FaceJumpDownTarget()
    {
        StartCoroutine(RotateToFaceTarget(m_JumpDownTargetTransform, 0.2f));
    }

    protected void DoJumpDown()
    {
        StartCoroutine(JumpToTargetLocation(m_JumpDownTargetTransform, 1f));
    }

    /// <summary>
    /// Moves the owner along a straight line with an arc added. Mathf.PingPong(t, 0.5) climbs to
    /// 0.5 at the midpoint and returns to 0 at the end, so the peak is half of m_JumpHeight: 1 unit
    /// for the default 2.
    /// </summary>
    IEnumerator JumpToTargetLocation(Transform a_Target, float a_Duration)
    {
        Vector3 startPosition = m_Transform.position;
        Vector3 endPosition = a_Target.position;
        // For Earthquake move to same position but higher up
        if (m_IsEarthquake)
        {
            endPosition = startPosition;
            a_Duration = 0.5f;
            m_JumpHeight = 1.6f;
        }

        Vector3 currentPosition = startPosition;
        float currentYPosition = 0f;            // Will ping pong (0 ... 0.5 ... 0) as the character jumps

        float timeElapsed = 0f;
        float percentComplete = 0f;

        while (timeElapsed < a_Duration)
        {
            percentComplete = timeElapsed / a_Duration;
            currentPosition = Vector3.Lerp(startPosition, endPosition, percentComplete);
            currentYPosition = Mathf.PingPong(percentComplete, 0.5f) * m_JumpHeight;
            currentPosition.y += currentYPosition;
            m_Transform.position = currentPosition;

            // Update time
            timeElapsed += scrTimeKeeper.Instance.f_deltaTime;

            yield return null;
        }

        // The loop stops just before t reaches 1, so the final position is set here.
        m_Transform.position = endPosition;
    }

    IEnumerator RotateToFaceTarget(Transform a_Target, float a_Duration)
    {
        Quaternion startRotation = m_Transform.localRotation;
        // LookAt turns the owner instantly only to read the end rotation. The first loop pass runs
        // inside StartCoroutine and sets the start rotation back before the frame renders, then
        // blends over a_Duration.
        m_Transform.LookAt(a_Target);
        Quaternion endRotation = m_Transform.localRotation;

        float timeElapsed = 0f;
        while (timeElapsed < a_Duration)
        {
            m_Transform.localRotation = Quaternion.Lerp(startRotation, endRotation, timeElapsed / a_Duration);
            timeElapsed += scrTimeKeeper.Instance.f_deltaTime;

            yield return null;
        }

        m_Transform.localRotation = endRotation;
    }

    void ResetRigidBody()
    {
        m_Owner.m_RigidBody.constraints = m_OriginalConstraints;
    }

    void ReduceAnimationCrossfade()
    {
        m_InitialAnimationCrossfadeAmount = m_Owner.m_AnimManager.m_CrossfadeAmount;
        m_Owner.m_AnimManager.m_CrossfadeAmount = 0f;
    }

    void RestoreAnimationCrossfade()
    {
        m_Owner.m_AnimManager.m_CrossfadeAmount = m_InitialAnimationCrossfadeAmount;
    }

    /// <summary>
    /// Called by each boulder as it appears, so the sound plays at that boulder's position rather
    /// than the boss's.
    /// </summary>
    public void PlayFallingRockSound(MonkeyCallOfTheWildBoulderDropInstance m_Boulder)
    {
        m_SoundManager.PlaySound(m_FallingRockSoundTag, m_Boulder.m_BoulderTransform.position, 0f, false);
    }
}
