/*
 * Tracks what is inside a sphere trigger on the same GameObject. Every entering collider is
 * recorded and announced, and if its GameObject carries a UnitAgent, that agent is recorded and
 * announced too. Exits remove and announce the same way. Awake forces trigger mode so these
 * callbacks fire.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class UnitTrigger : MonoBehaviour
{
	public event System.Action<Collider> OnTriggerEnterCollider;
	public event System.Action<UnitAgent> OnTriggerEnterUnitAgent;

	public event System.Action<Collider> OnTriggerExitCollider;
	public event System.Action<UnitAgent> OnTriggerExitUnitAgent;

	private List<Collider> m_CollidersInRange = new List<Collider>();
	private List<UnitAgent> m_UnitAgentsInRange = new List<UnitAgent>();

	/// <summary>
	/// Returns the live list, so callers see later changes and can alter it.
	/// </summary>
	public List<Collider> CollidersInRange
	{
		get { return m_CollidersInRange; }
	}

	public List<UnitAgent> UnitAgentsInRange
	{
		get { return m_UnitAgentsInRange; }
	}

	private SphereCollider ColliderSphere
	{
		// Looked up with GetComponent on every access.
		get { return GetComponent<SphereCollider>(); }
	}
	
	private void Awake()
	{
		if (ColliderSphere != null)
		{
			ColliderSphere.isTrigger = true;
		}
	}

	public void SetCollisionRadius( float radius )
	{
		if( ColliderSphere != null )
		{
			ColliderSphere.radius = radius;
		}
	}

	public void SetCollisionCenter( Vector3 center )
	{
		if( ColliderSphere != null )
		{
			ColliderSphere.center = center;
		}
	}

	public bool IsColliderInRange( Collider c )
	{
		return m_CollidersInRange.Contains( c );
	}

	public bool IsUnitAgentInRange( UnitAgent ua )
	{
		return m_UnitAgentsInRange.Contains( ua );
	}

	private void OnTriggerEnter(Collider other)
	{
		m_CollidersInRange.Add( other );
		if( OnTriggerEnterCollider != null )
		{
			OnTriggerEnterCollider( other );
		}

		// The agent is looked up only on the collider's own GameObject, after the collider event
		// has been raised.
		UnitAgent agent = other.gameObject.GetComponent<UnitAgent>();
		if( agent != null )
		{
			m_UnitAgentsInRange.Add( agent );
			if( OnTriggerEnterUnitAgent != null )
			{
				OnTriggerEnterUnitAgent( agent );
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		m_CollidersInRange.Remove( other );
		if( OnTriggerExitCollider != null )
		{
			OnTriggerExitCollider( other );
		}
		
		UnitAgent agent = other.gameObject.GetComponent<UnitAgent>();
		if( agent != null )
		{
			m_UnitAgentsInRange.Remove( agent );
			if( OnTriggerExitUnitAgent != null )
			{
				OnTriggerExitUnitAgent( agent );
			}
		}
	}
}
