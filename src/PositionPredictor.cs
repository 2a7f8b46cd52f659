/*
 * Maintains a child marker placed ahead of the object along its local forward axis, drawn in the
 * editor as a gizmo line and sphere.
 */
using UnityEngine;

public class PositionPredictor : MonoBehaviour
{
	public Transform m_Prediction;
	public Combatant m_Combatant;

	public float m_PredictionMultiplier = 0.1f;
	public float m_GizmoSphereRadius = 0.3f;

	// Use this for initialization
	void Start()
	{
		m_Prediction = new GameObject("Position Prediction").transform;
		m_Prediction.parent = transform;

		if(m_Combatant == null)
		{
			m_Combatant = GetComponent<Combatant>();
		}
	}

	// Update is called once per frame
	void Update()
	{
		if(m_Prediction != null)
		{
			// The distance grows with squared speed: a squared velocity of 25 times 0.1 puts the
			// marker 2.5 units ahead.
			m_Prediction.transform.localPosition = new Vector3(0f,0f,m_Combatant.CurrentVelocitySqrMagnitude * m_PredictionMultiplier);
		}
	}

	private void OnDrawGizmos()
	{
		if(m_Prediction != null)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine(transform.position, m_Prediction.position);
			Gizmos.DrawWireSphere(m_Prediction.position, m_GizmoSphereRadius);
		}
	}
}
