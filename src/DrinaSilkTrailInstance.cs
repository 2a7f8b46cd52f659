/*
 * Moves this object in an arc from its spawn point to m_TargetPoint over m_TimeToTarget, while
 * jittering the trail children to random offsets on every physics step. When the move finishes,
 * the trails are detached and set to destroy themselves, and this object is destroyed. Both
 * coroutines start in Start, and m_TargetPoint has to be set before then.
 */
using UnityEngine;
using System.Collections;

public class DrinaSilkTrailInstance : MonoBehaviour
{
    public GameObject[] m_Trails;
    protected Transform[] m_TrailTs;
    public Vector3 m_TargetPoint;
    protected Vector3 m_StartPoint;

    protected Transform m_Transform;

    public float m_TrailOffset = 0.5f;
    public float m_TimeToTarget = 1.0f;

    protected void Start()
    {
        // Caches each trail's transform so the jitter loop does not fetch it every step.
        m_TrailTs = new Transform[m_Trails.Length];
        for (int i = 0; i < m_Trails.Length; ++i)
        {
            m_TrailTs[i] = m_Trails[i].transform;
        }
        m_Transform = transform;
        m_StartPoint = m_Transform.position;
        StartCoroutine(SpazTrails());
        StartCoroutine(MoveToTarget());
    }

    protected IEnumerator SpazTrails()
    {
        while (enabled)
        {
            for (int i = 0; i < m_Trails.Length; ++i)
            {
                // Each trail jumps to a random point m_TrailOffset away from the centre.
                m_TrailTs[i].localPosition = UnityEngine.Random.onUnitSphere * m_TrailOffset;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    protected IEnumerator MoveToTarget()
    {
        float toPointTimer = 0.0f;
        while (toPointTimer < m_TimeToTarget)
        {
            yield return new WaitForEndOfFrame();
            // Falls back to Unity's frame time when no scrTimeKeeper instance exists.
            toPointTimer += scrTimeKeeper.Instance != null ? scrTimeKeeper.Instance.f_deltaTime : Time.deltaTime;
            Vector3 newPosition = Vector3.Lerp(m_StartPoint, m_TargetPoint, toPointTimer / m_TimeToTarget);
            // The height follows a half sine from the start height: at half time it is sin 90° ×
            // 2, so 2 units up, and it returns to the start height at the end, ignoring the
            // target's y.
            newPosition.y = m_StartPoint.y + Mathf.Sin((toPointTimer / m_TimeToTarget) * 180.0f * Mathf.Deg2Rad) * 2.0f;
            m_Transform.position =  newPosition;
        }
        End();
    }

    protected void End()
    {
        for (int i = 0; i < m_Trails.Length; ++i)
        {
            // Detaching with autodestruct lets the trails remain in the scene after this object is
            // destroyed and clean themselves up.
            m_Trails[i].GetComponent<TrailRenderer>().autodestruct = true;
            m_TrailTs[i].parent = null;
        }

        Destroy(gameObject);
    }
}
