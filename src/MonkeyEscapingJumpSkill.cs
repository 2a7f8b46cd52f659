/*
 * Makes the monkey boss leap to a nearby inner jump point taken from MonkeyBossHelper. StartSkill
 * picks the target from the points nearly as close as the nearest one. FaceTarget then starts the
 * jump animation and turns the owner toward the target, and DoJump moves the owner there along an
 * arc. Both later calls depend on StartSkill having set m_TargetTransform.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MonkeyEscapingJumpSkill : Skill_2
{
    /// <summary>
    /// Cached from the helper on first use and kept for later activations.
    /// </summary>
    Transform[] m_JumpLocations;
    Transform m_TargetTransform;
    Transform m_Transform;

    public float m_JumpHeight = 2f;
    /// <summary>
    /// Compared with squared distances, so 0.01 excludes points within 0.1 units, such as one the
    /// boss stands on.
    /// </summary>
    [Range(0f, 0.5f)]
    public float m_MinimumDistanceExcluded = 0.01f;
    [Range(1f, 3f)]
    public float m_PossibleDistanceMultiplier = 1.2f;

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
                m_JumpLocations = MonkeyBossHelper.m_Instance.m_InnerJumpPoints;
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
            if (distance < closestJumpRange &&
                distance > m_MinimumDistanceExcluded)
            {
                closestJumpRange = distance;
            }
        }

        // Now collect all targets jump locations (must be a certain amount of the distance away):
        List<Transform> possibleTargets = new List<Transform>();
        foreach (Transform jumpLocation in m_JumpLocations)
        {
            Vector3 diff = jumpLocation.position - m_Transform.position;
            float distance = diff.sqrMagnitude;
            if (distance > m_MinimumDistanceExcluded &&
                distance <= closestJumpRange * m_PossibleDistanceMultiplier)
            {
                possibleTargets.Add(jumpLocation);
            }
        }

        // Now choose a random target:
        if (possibleTargets.Count == 0)
        {
            Debug.LogError("No possible targets to jump to found!");
            // The fallback picks any jump point; the int overload of Random.Range excludes the
            // upper bound.
            m_TargetTransform = m_JumpLocations[UnityEngine.Random.Range(0, m_JumpLocations.Length)];
        }
        else
        {
            m_TargetTransform = possibleTargets[UnityEngine.Random.Range(0, possibleTargets.Count)];
        }
    }

    protected void FaceTarget()
    {
        m_Owner.m_AnimManager.PlaySkillAnimation("Jump", 1.2f);
        StartCoroutine(RotateToFaceTarget(0.2f));
    }

    IEnumerator RotateToFaceTarget(float a_Duration)
    {
        Quaternion startRotation = m_Transform.localRotation;
        // LookAt snaps the rotation only to read the end rotation; the first loop pass, run inside
        // StartCoroutine, sets the start rotation back before rendering.
        m_Transform.LookAt(m_TargetTransform);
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

    protected void DoJump()
    {
        StartCoroutine(JumpToTargetLocation(1f));
    }

    /// <summary>
    /// PingPong(t, 0.5) rises to 0.5 at the middle of the jump and returns to 0, so the arc peaks
    /// at half of m_JumpHeight, which is 1 unit by default.
    /// </summary>
    IEnumerator JumpToTargetLocation(float a_Duration)
    {
        Vector3 startPosition = m_Transform.position;
        Vector3 endPosition = m_TargetTransform.position;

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

        // The loop ends just short of t = 1, so the landing spot is set exactly here.
        m_Transform.position = endPosition;
    }
}
