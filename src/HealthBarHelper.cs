/*
 * Scene singleton holding a 2D camera, a 3D camera and a cached transform; Instance searches the
 * scene if Awake has not yet run, and caches the transform then as well.
 */
using UnityEngine;

public class HealthBarHelper : MonoBehaviour
{
	private static HealthBarHelper m_Instance = null;
	public static HealthBarHelper Instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = FindObjectOfType(typeof(HealthBarHelper)) as HealthBarHelper;
				if(m_Instance != null)
				{
					m_Instance.m_Transform = m_Instance.transform;
				}
			}
			return m_Instance;
		}
	}

	[System.NonSerialized] public Transform m_Transform;
	public Camera m_2DCamera;
	public Camera m_3DCamera;

	void Awake()
	{
		m_Instance = this;
		m_Transform = transform;
	}
}
