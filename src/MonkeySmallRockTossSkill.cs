/*
 * Has the monkey boss throw a small rock from the helper's small hold point, aimed at its current
 * enemy when it has one. CreateRock freezes the owner's rigidbody and spawns the rock on the hold
 * point. LaunchRock needs that instance: it detaches the rock, aims, throws, and restores the
 * constraints a quarter second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonkeySmallRockTossSkill : Skill_2
{
    public MonkeyRockTossInstance m_RockPrefab;
    public float m_YValue = 1f;
    public float m_DamagePerLevel = 1f;

    MonkeyRockTossInstance m_RockInstance;
    RigidbodyConstraints m_OriginalConstraints;
    float m_InitialAnimationCrossfadeAmount;

    private void CreateRock()
    {
        // Freeze the rigid body
        m_OriginalConstraints = m_Owner.m_RigidBody.constraints;
        m_Owner.m_RigidBody.constraints = RigidbodyConstraints.FreezeAll;
        m_RockInstance = CreateRockInstance();
    }

    private void LaunchRock()
    {
        m_RockInstance.transform.parent = null;

        Vector3 newRockPosition = m_RockInstance.transform.position;
        newRockPosition.y = m_YValue;
        m_RockInstance.transform.position = newRockPosition;

        // Calculate the direction
        Vector3 direction = m_Owner.m_Transform.forward;

        //look at target
        AIDetection detect = m_Owner.GetComponent<AIDetection>();
        // When AIDetection reports a current enemy, the aim runs from the rock's lowered position
        // to that enemy instead of along the owner's facing.
        if (detect != null && detect.CurrentEnemy != null)
        {
            direction = detect.CurrentEnemy.transform.position - m_RockInstance.transform.position;
        }

        // Height is dropped after aiming so the rock flies level at m_YValue even if the enemy
        // stands higher or lower.
        direction.y = 0f;
        direction.Normalize();


        m_RockInstance.Throw(direction);


        // A short delay next to the large rock's two seconds, so the owner can move again soon
        // after throwing.
        StartCoroutine(ResetRigidBody(0.25f, m_OriginalConstraints, m_Owner.m_RigidBody));
    }

    /// <summary>
    /// Restores the constraints captured at launch; the null check covers an owner destroyed during
    /// the wait.
    /// </summary>
    static IEnumerator ResetRigidBody(float a_Delay, RigidbodyConstraints a_Constraints, Rigidbody a_RigidBody)
    {
        yield return new WaitForSeconds(a_Delay);
        if (a_RigidBody != null)
        {
            a_RigidBody.constraints = a_Constraints;
        }
    }

    MonkeyRockTossInstance CreateRockInstance()
    {
        GameObject rockInstance = Instantiate(m_RockPrefab.gameObject) as GameObject;

        rockInstance.transform.parent = MonkeyBossHelper.m_Instance.m_MonkeySmallRockHoldTransform;
        // Reset to identity so the rock sits exactly on the hold point.
        rockInstance.transform.localPosition = Vector3.zero;
        rockInstance.transform.localRotation = Quaternion.identity;
        rockInstance.transform.localScale = Vector3.one;

        MonkeyRockTossInstance returnValue = rockInstance.GetComponent<MonkeyRockTossInstance>();
        returnValue.Initialise(m_Owner, m_DamagePerLevel);

        return returnValue;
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
}
