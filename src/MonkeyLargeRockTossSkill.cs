/*
 * Has the monkey boss hold a large rock at the helper's hold point and throw it straight ahead.
 * CreateRock freezes the owner's rigidbody and spawns the rock as a child of that point, so the
 * rock follows it. LaunchRock must come later, as it detaches and throws the stored instance, then
 * restores the saved constraints two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonkeyLargeRockTossSkill : Skill_2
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
        // Detached first so the height change and later movement happen in world space, no longer
        // tied to the hold point.
        m_RockInstance.transform.parent = null;

        Vector3 newRockPosition = m_RockInstance.transform.position;
        newRockPosition.y = m_YValue;
        m_RockInstance.transform.position = newRockPosition;

        // Calculate the direction
        Vector3 direction = m_Owner.m_Transform.forward;
        // Flattened so the rock travels level at m_YValue.
        direction.y = 0f;
        direction.Normalize();

        m_RockInstance.Throw(direction);


        StartCoroutine(ResetRigidBody(2f, m_OriginalConstraints, m_Owner.m_RigidBody));
    }

    /// <summary>
    /// Static, with the constraints and rigidbody passed in, so it restores the values captured at
    /// launch; the null check covers an owner destroyed during the wait.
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

        rockInstance.transform.parent = MonkeyBossHelper.m_Instance.m_MonkeyLargeRockHoldTransform;
        // Reset to identity so the rock sits exactly on the hold point whatever the prefab's own
        // transform.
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
