/*
 * Faces the object opposite its target's forward direction, by default the main camera's; the
 * rotation is computed once in Start and reapplied in every LateUpdate, so it overrides parent
 * rotation.
 */
using UnityEngine;

public class OrientEnemyHealthBar : MonoBehaviour {
	
	public Transform m_Target;
	public float m_Speed = 8f;
	
	protected Transform m_Transform;
	
	public Quaternion m_StaticCameraRotation;
	
	protected void Start()
	{
		m_Transform = transform;     

		if (m_Target == null)
		{
			m_Target = Camera.main.transform;
		}
		
		if (m_Target != null)
		{
			m_StaticCameraRotation = Quaternion.LookRotation(-m_Target.forward);
		}
	}
	
	protected void LateUpdate()
	{
		if (m_Target != null)
		{
			m_Transform.rotation = m_StaticCameraRotation;
		}
	}
}
