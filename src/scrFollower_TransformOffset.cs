/*
 * Camera follower with three modes. Normally it eases toward the target plus offset each frame.
 * InitiliaseBossEntrance flies the camera to the boss while zooming and turning to face it; after
 * the given time it retargets the player's transform and flies back, restoring rotation and field
 * of view once close along z. InitiliaseFollowTarget flies to another target while zooming, and
 * raises OnCameraReachedTarget after the given time. m_UseLateUpdate chooses between Update and
 * LateUpdate for normal and target following.
 */
using System.Collections;
using UnityEngine;
using System;

public class scrFollower_TransformOffset : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;

    public bool m_UseLateUpdate;

    public float smooth = 100f;                                                                 //Smooth speed for camera to follow the player
    public float m_Speed = 1.0f;

    private Transform m_Transform;
    private bool m_FollowTarget;

    private Transform m_InitialTarget;
    private bool m_CameraBackToPlayer;
    public bool m_CameraReachedTarget;
    private float m_StartTime;
    private float m_JourneyLength;
    private bool m_BossEntrance;

    private float m_OriginalFieldOfView = 55.0f;                                                //Field of view for the camera
    private float m_ZoomedFieldOfView = 35.0f;                                                  //Field of view for the camera during certain zoom in scenarios

    private float m_TimeToReachBoss = 5.0f;
    private Quaternion m_OriginalRotation;

    public bool FollowTargetVal
    {
        get { return m_FollowTarget; }
        set { m_FollowTarget = value; }
    }

    /// <summary>
    /// Raised once per InitiliaseFollowTarget call, after its wait ends.
    /// </summary>
    public event Action OnCameraReachedTarget;

    void OnCameraReachedTargetEvent()
     {
         if (OnCameraReachedTarget != null)
             OnCameraReachedTarget();
     }

    private void Start()
    {
        m_Transform = transform;

        // A zero offset is replaced by the starting separation, so target must already be set when
        // Start runs.
        if (offset == Vector3.zero)
        {
            offset = m_Transform.position - target.position;
        }
    }

    protected void Update()
    {
        // Normal following is suspended while either scripted mode is active.
        if (!m_UseLateUpdate && !m_BossEntrance && !m_FollowTarget)
        {
            Follow();
        }

        // Boss entrance runs in both Update and LateUpdate regardless of m_UseLateUpdate, so it
        // advances twice per frame.
        if (m_BossEntrance)
        {
            FollowBossEntrance();
        }

        if (!m_UseLateUpdate && m_FollowTarget)
        {
            FollowTarget();
        }
    }

    protected void LateUpdate()
    {
        if (m_UseLateUpdate && !m_BossEntrance && !m_FollowTarget)
        {
            Follow();
        }

        if (m_BossEntrance)
        {
            FollowBossEntrance();
        }

        if (m_UseLateUpdate && m_FollowTarget)
        {
            FollowTarget();
        }
    }

    public void InitiliaseBossEntrance(Transform a_Boss, float a_TimeToReachBoss, float a_ZoomFieldOfView, bool a_LookAtCamera)
    {
        // The rotation is saved so CameraInPlayer can restore it afterwards.
        m_OriginalRotation = transform.rotation;
        m_BossEntrance = true;
        // m_InitialTarget keeps the previous target, but the return trip goes to
        // PlayerCombatant.m_Instance instead.
        m_InitialTarget = target;
        target = a_Boss;
        m_TimeToReachBoss = a_TimeToReachBoss;                                                      // Time to reach the boss has been set all the way from boss manager's boss entrance co-routine
        m_ZoomedFieldOfView = a_ZoomFieldOfView;
        m_CameraBackToPlayer = false;
        m_StartTime = Time.time;
        m_JourneyLength = Vector3.Distance(m_Transform.position, target.position + offset);
        m_Speed = m_JourneyLength / m_TimeToReachBoss;                                              // Speed is derived from both the distance and the time it should take - we don't make up the speed
        // A 20-unit journey over 5 seconds gives 4, then 0.4 after this division. fracJourney
        // therefore reaches 1 only after 50 seconds. Each frame lerps from the current position,
        // though, so the camera closes most of the gap well before that.
        m_Speed = m_Speed / 10f;
        // The return trip starts after m_TimeToReachBoss, whether or not the camera has reached
        // the boss.
        StartCoroutine(CameraBackToPlayer());

        if (a_LookAtCamera)
        {
            // Turns the boss to face the camera.
            a_Boss.LookAt(transform);
        }
    }

    public void InitiliaseFollowTarget(Transform a_CurrentTarget, float a_TimeToReachTarget, float a_ZoomFieldOfView)
    {
        m_OriginalRotation = transform.rotation;
        m_FollowTarget = true;
        m_CameraReachedTarget = false;
        m_InitialTarget = target;
        target = a_CurrentTarget;
        m_ZoomedFieldOfView = a_ZoomFieldOfView;
        m_StartTime = Time.time;
        m_JourneyLength = Vector3.Distance(m_Transform.position, target.position + offset);
        m_Speed = m_JourneyLength / a_TimeToReachTarget;                                              // Speed is derived from both the distance and the time it should take - we don't make up the speed
        m_Speed = m_Speed / 10f;

        StartCoroutine(CameraReachedTarget(a_TimeToReachTarget));
    }

    IEnumerator CameraReachedTarget(float a_TimeToReachTarget)
    {
        yield return new WaitForSeconds(a_TimeToReachTarget);
        m_CameraReachedTarget = true;
        OnCameraReachedTargetEvent();
    }

    IEnumerator CameraBackToPlayer()
    {
        yield return new WaitForSeconds(m_TimeToReachBoss);
        m_CameraBackToPlayer = true;
        // Retargets the player and restarts the clock; m_JourneyLength and m_Speed keep their
        // outbound values.
        target = PlayerCombatant.m_Instance.transform;
        m_StartTime = Time.time;
    }

    /// <summary>
    /// Ends the boss entrance: snaps rotation and field of view back to their saved values and
    /// tells the room manager the camera effect is over.
    /// </summary>
    public void CameraInPlayer()
    {
        transform.rotation = m_OriginalRotation;
        GetComponent<Camera>().fieldOfView = m_OriginalFieldOfView;
        m_BossEntrance = false;

        MultiplayerRoomManager.Instance.CameraEffectStop();
    }

    protected void Follow()
    {
        if (target != null && m_Transform != null)
        {
            // Lerp clamps its factor to 1, so with smooth 100 any frame longer than 0.01 seconds
            // snaps the camera straight onto the target.
            m_Transform.position = Vector3.Lerp(m_Transform.position, target.position + offset, Time.deltaTime * smooth);
        }
    }

    protected void FollowBossEntrance()
    {
        // The fraction grows linearly with time but is applied to the current position each frame.
        // The approach therefore decays toward the goal and lands on it once the fraction reaches
        // 1.
        float distCovered = (Time.time - m_StartTime) * m_Speed;
        float fracJourney = distCovered / m_JourneyLength;
        
        if (target != null && m_Transform != null && transform != null)
        {
            transform.position = Vector3.Lerp(m_Transform.position, target.position + offset, fracJourney);
            Quaternion wantedRotation = Quaternion.LookRotation(target.position - transform.position);

            if (m_CameraBackToPlayer)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, m_OriginalRotation, fracJourney);
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, wantedRotation, fracJourney);
            }

        }

        if (!m_CameraBackToPlayer)
        {
            GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, m_ZoomedFieldOfView, fracJourney);
        }
        else
        {
            GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, m_OriginalFieldOfView, fracJourney);
        }

        if (m_CameraBackToPlayer)
        {
            // Only z distance is tested; within 0.5 units the entrance ends.
            if (Mathf.Abs(m_Transform.position.z - (target.position.z + offset.z)) < 0.5f)
            {
                CameraInPlayer();
            }
        }
    }

    protected void FollowTarget()
    {
        // Once the wait coroutine sets m_CameraReachedTarget, the camera holds its pose. Normal
        // following resumes only when FollowTargetVal is set to false.
        if (!m_CameraReachedTarget)
        {
            float distCovered = (Time.time - m_StartTime) * m_Speed;
            float fracJourney = distCovered / m_JourneyLength;

            if (target != null && m_Transform != null && transform != null)
            {
                transform.position = Vector3.Lerp(m_Transform.position, target.position + offset, fracJourney);
                Quaternion wantedRotation = Quaternion.LookRotation(target.position - transform.position);
                transform.rotation = Quaternion.Lerp(transform.rotation, wantedRotation, fracJourney);
            }

            GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, m_ZoomedFieldOfView, fracJourney);
        }
    }

    /// <summary>
    /// Gives the point normal following is heading toward.
    /// </summary>
    public Vector3 GetWouldBePosition()
    {
        return target.position + offset;
    }
}
