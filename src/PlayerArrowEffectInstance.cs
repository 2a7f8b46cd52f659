/*
 * Flies a visual arrow that either travels straight along m_TravelDir or homes in on m_SeekTarget,
 * optionally curving through m_CurvePoint. Its spawner sets the public fields before Start, which
 * computes the aim offset and caches the fade materials. While flying, the arrow casts ahead for
 * iceberg or banana skill instances so they can react in time. The flight ends when the arrow
 * reaches its target or exceeds its maximum travel distance. At that point it damages the seek
 * target once with m_AttackInstance, if both are set, and then either destroys itself at once or
 * fades out through FadeOut.
 */
using System.Collections;
using UnityEngine;

public class PlayerArrowEffectInstance : MonoBehaviour
{
    protected Vector3 m_StartPosition;
    protected Transform m_Transform;
    [HideInInspector]
    public float m_MaxSpeed;
    [HideInInspector]
    public Vector3 m_TravelDir;

    [HideInInspector]
	public float m_MaximumTravelDistance;
	[HideInInspector]
	public Transform m_SeekTarget;
    /// <summary>
    /// Offset from the target's pivot to its collider's bounds centre, lowered by 1 for towers;
    /// seeking and the arrival test aim at pivot plus this offset.
    /// </summary>
    protected Vector3 m_SeekTargetCenterOffset;
	// Set this if we hit something first and want to fax the target
	[HideInInspector]
	public Transform m_HitObject;
	[HideInInspector]
	public AttackInstance m_AttackInstance;

    public Vector3 m_CurvePoint = Vector3.zero;
	[HideInInspector]
	public bool m_instantlyDestroyOnHit = true;

	// Fading custom stuffs
	protected bool m_Destroying;
    public Renderer[] m_FadeRenderers;
    protected Material[] m_FadeMaterials;
    public float m_FadeDelay = 0.25f;
    public float m_FadeSpeed = 0.75f;

    protected float m_CurveStartTime;
    protected Vector3 m_CuveLastPosition;
    protected float m_CurveFlySpeed;

    /// <summary>
    /// Straight arrows check once; seeking arrows recheck every frame until an iceberg or an
    /// accepting banana is found.
    /// </summary>
    protected bool m_CheckedForBreakableSkillInstances;

    // Use this for initialization
    protected void Start()
    {
		if (m_Destroying)
		{
			Destroy(this.gameObject);
			return;
		}

		m_Transform = transform;
		m_StartPosition = m_Transform.position;

        if (m_SeekTarget != null)
        {
            m_SeekTargetCenterOffset = (m_SeekTarget.GetComponent<Collider>().bounds.center +
                                       m_SeekTarget.GetComponent<Collider>().bounds.center) * 0.5f - m_SeekTarget.position;
            m_Transform.LookAt(m_SeekTargetCenterOffset + m_SeekTarget.position);
            TowerCombatant t = m_SeekTarget.GetComponent<TowerCombatant>();
            if (t != null)
            {
                m_SeekTargetCenterOffset += new Vector3(0, -1f, 0);
            }
        }

        // With no renderers assigned, the first child MeshRenderer is the one faded.
        if (m_FadeRenderers == null)
        {
            m_FadeRenderers = new Renderer[1];
            m_FadeRenderers[0] = gameObject.GetComponentInChildren<MeshRenderer>();
        }

        m_FadeMaterials = new Material[m_FadeRenderers.Length];
        for (int i = 0; i < m_FadeRenderers.Length; i++)
        {
            // Renderer.material gives each renderer its own material instance, so fading does not
            // change the shared asset.
            m_FadeMaterials[i] = m_FadeRenderers[i].material;
        }

        if (m_CurvePoint != Vector3.zero)
        {
            m_CurveStartTime = scrTimeKeeper.Instance.f_time;
            m_CuveLastPosition = m_Transform.position;
            // Needs m_SeekTarget whenever a curve point is set. Example: maximum distance 20 and
            // target 15 away give 5, and the result is never below 1.
            m_CurveFlySpeed = Mathf.Max(1,
                m_MaximumTravelDistance - Vector3.Distance(m_SeekTarget.position, m_Transform.position));

        }
    }

    // Update is called once per frame
    protected void Update()
    {
        bool fadeOut = false;

	    int mask = 0;
	    mask |= 1 << LayerMask.NameToLayer("AttackableObject");

        if (m_SeekTarget == null)
        {
            if (!m_CheckedForBreakableSkillInstances)
            {
                m_CheckedForBreakableSkillInstances = true;

                // The ray starts one direction-length behind the arrow and spans 12 units; hit
                // distance over speed is the arrival time, for example 6 units at speed 12 gives
                // 0.5 s.
                RaycastHit[] hits = Physics.RaycastAll(new Ray(m_Transform.position - m_TravelDir, m_TravelDir), 12f, mask);
                for (int i = 0; i < hits.Length; i++)
                {
                    IcebergSkillInstance iceberg = hits[i].transform.GetComponent<IcebergSkillInstance>();
                    if (iceberg != null)
                    {
                        iceberg.ArrowBreak(hits[i].distance/m_MaxSpeed);
                        // Only the first iceberg or banana in the returned array is told.
                        break;
                    }
                    BananaSkillInstance banana = hits[i].transform.GetComponent<BananaSkillInstance>();
                    if (banana != null)
                    {
                        banana.ArrowTrigger(hits[i].distance / m_MaxSpeed);
                        break;
                    }
                }
            }


            if (!m_Destroying)
            {
                m_Transform.position += m_TravelDir*(m_MaxSpeed*scrTimeKeeper.Instance.f_deltaTime);
            }
        }
        else
        {
            float distTarget = Vector3.Distance(m_Transform.position, m_SeekTarget.position + m_SeekTargetCenterOffset);

            if (!m_Destroying)
            {
                if (!m_CheckedForBreakableSkillInstances)
                {
                    // A short 1.5-unit cast along the current facing, repeated each frame while
                    // nothing has reacted.
                    RaycastHit[] hits = Physics.RaycastAll(new Ray(m_Transform.position - m_Transform.forward, m_Transform.forward), 1.5f, mask);
                    for (int i = 0; i < hits.Length; i++)
                    {
                        IcebergSkillInstance iceberg = hits[i].transform.GetComponent<IcebergSkillInstance>();
                        if (iceberg != null)
                        {
                            iceberg.ArrowBreak(hits[i].distance / m_MaxSpeed);
                            m_CheckedForBreakableSkillInstances = true;

                            m_HitObject = iceberg.transform;
                            break;
                        }
                        BananaSkillInstance banana = hits[i].transform.GetComponent<BananaSkillInstance>();
                        if (banana != null)
                        {
                            // The banana's return value decides whether scanning stops and the
                            // arrow attaches to it; on false, later hits and later frames are
                            // still checked.
                            m_CheckedForBreakableSkillInstances = banana.ArrowTrigger(hits[i].distance / m_MaxSpeed);
                            if (m_CheckedForBreakableSkillInstances)
                            {
                                m_HitObject = banana.transform;
                                break;
                            }
                        }
                    }
                }

                if (m_CurvePoint == Vector3.zero)
                {
                    // A lerp fraction of dt × speed / distance moves about speed × dt toward the
                    // target; distance 10, speed 20 and a 0.02 s frame give 0.04, or 0.4 units.
                    m_Transform.position = Vector3.Lerp(m_Transform.position,
                        m_SeekTarget.position + m_SeekTargetCenterOffset,
                        scrTimeKeeper.Instance.f_deltaTime*m_MaxSpeed/distTarget);
                }

                if (m_CurvePoint != Vector3.zero)
                {
                    m_CuveLastPosition = m_Transform.position;
                    // Curve progress reaches 1 after about 0.67 s and is not clamped; the arrow
                    // normally ends first, when it comes within 0.1 of the target.
                    float congaB = (scrTimeKeeper.Instance.f_time - m_CurveStartTime) * 1.5f;
                    Vector3 target = m_SeekTarget.position + m_SeekTargetCenterOffset;
                    float x2 = target.x;
                    float z2 = target.z;
                    float x1 = m_StartPosition.x;
                    float z1 = m_StartPosition.z;
                    float x3 = m_CurvePoint.x;
                    float z3 = m_CurvePoint.z;
                    // Quadratic Bézier in the XZ plane, with the start as origin, the curve point
                    // as control and the target as end; at 0.5 that is 0.25·start + 0.5·control +
                    // 0.25·target, while height is lerped in a straight line.
                    float amountX = ((1 - congaB) * (1 - congaB)) * x1 + 2 * congaB * (1 - congaB) * x3 + (congaB * congaB) * x2;
                    float amountZ = ((1 - congaB) * (1 - congaB)) * z1 + 2 * congaB * (1 - congaB) * z3 + (congaB * congaB) * z2;
                    m_Transform.position = new Vector3(amountX, Mathf.Lerp(m_StartPosition.y, target.y, congaB), amountZ);

                    // Reflecting the last position through the current one gives a point ahead, so
                    // the arrow faces along its motion.
                    m_Transform.LookAt(2*m_Transform.position - m_CuveLastPosition);
                }
            }

            if (distTarget < 0.1f)
            {
                fadeOut = true;
            }
        }

		// Allow the projectile to hit things it passes through, don't destroy itself
		if (!m_Destroying)
		{
			// Fade away before dying
			if (fadeOut || Vector3.Distance(m_Transform.position, m_StartPosition) > m_MaximumTravelDistance)
			{
				m_Destroying = true;
				// The trail is detached with autodestruct so it finishes on its own after the
				// arrow is gone.
				TrailRenderer tr = gameObject.GetComponentInChildren<TrailRenderer>();
				if (tr != null)
				{
					tr.autodestruct = true;
					tr.transform.parent = null;
				}
				if (m_HitObject != null)
				{
					// Parenting to the hit object keeps the arrow stuck to it while it fades.
					m_Transform.parent = m_HitObject;
				}                
                if (m_instantlyDestroyOnHit)
                {
                    if (m_HitObject != null)
                    {
                        Debug.Log("---- Arrow being destroyed after hitting [p"+m_HitObject.name+"]");                        
                    }
                    
                    Destroy(this.gameObject);
                }
                else
                {
                    // A coroutine cannot start on an inactive object, so that case is destroyed
                    // directly.
                    if(gameObject.activeInHierarchy)
                        StartCoroutine(FadeOut());
                    else
                        Destroy(this.gameObject);
                }

			    // Damage is dealt only here, once per arrow, because m_Destroying blocks this
			    // block from running again.
			    if (m_SeekTarget != null && m_AttackInstance != null)
			    {
			        Component component = m_SeekTarget.GetComponentInChildren<Combatant>();
			        if (component != null)
			        {
			            ((Combatant)component).GetAttacked(m_AttackInstance);
			        }
			    }
			}
		}
    }

    protected Color m_FadeColor;
    protected IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(m_FadeDelay);

        // Fading starts from the first material's colour and writes it to every cached material.
        m_FadeColor = m_FadeMaterials[0].GetColor("_Color");

        do
        {
            yield return null;
            m_FadeColor.a -= scrTimeKeeper.Instance.f_deltaTime * m_FadeSpeed;

            for (int i = 0; i < m_FadeMaterials.Length; i++)
            {
                m_FadeMaterials[i].SetColor("_Color", m_FadeColor);
            }
        }
        while (m_FadeColor.a > 0 && !m_instantlyDestroyOnHit);
        // Reached when alpha drops to zero, or after a single step if m_instantlyDestroyOnHit is
        // true.
        Destroy(this.gameObject);
    }
}
