/*
 * Turns Unity's physics messages on this GameObject into public C# events, so other scripts can
 * react to collisions and trigger contacts by subscribing. Each On... message calls a private
 * raise method, and that method invokes the matching event only when it has subscribers.
 * SetupBoxCollider adds a collider so the object can receive these messages.
 */
using UnityEngine;
using System;

public class CollisionEventHelper : MonoBehaviour
{
	public event Action<Collision> CollisionEnter;
	public event Action<Collision> CollisionExit;
	public event Action<Collision> CollisionStay;
	
	public event Action<Collider> TriggerEnter;
	public event Action<Collider> TriggerExit;
	public event Action<Collider> TriggerStay;
	
	/// <summary>
	/// The null check skips the call when nobody has subscribed, because invoking an empty event
	/// throws a NullReferenceException. The other five raise methods follow the same pattern.
	/// </summary>
	private void CollisionEnterEvent( Collision collision )
	{
		if( CollisionEnter != null )
		{
			CollisionEnter( collision );
		}
	}
	
	private void CollisionExitEvent( Collision collision )
	{
		if( CollisionExit != null )
		{
			CollisionExit( collision );
		}
	}
	
	private void CollisionStayEvent( Collision collision )
	{
		if( CollisionStay != null )
		{
			CollisionStay( collision );
		}
	}
	
	private void TriggerEnterEvent( Collider other )
	{
		if( TriggerEnter != null )
		{
			TriggerEnter( other );
		}
	}
	
	private void TriggerExitEvent( Collider other )
	{
		if( TriggerExit != null )
		{
			TriggerExit( other );
		}
	}
	
	private void TriggerStayEvent( Collider other )
	{
		if( TriggerStay != null )
		{
			TriggerStay( other );
		}
	}
	
	/// <summary>
	/// Each call adds a new BoxCollider, so calling it twice leaves two boxes on the object.
	/// a_IsTrigger decides whether contacts arrive as Trigger events (true) or Collision events
	/// (false).
	/// </summary>
	public void SetupBoxCollider( Vector3 a_Size, Vector3 a_Centre, bool a_IsTrigger )
	{
		BoxCollider col = gameObject.AddComponent<BoxCollider>();
		if( col != null )
		{	
			col.size = a_Size;
			col.center = a_Centre;
			col.isTrigger = a_IsTrigger;
		}
	}
	
	void OnCollisionEnter( Collision collision )
	{
		CollisionEnterEvent( collision );
	}
	
	void OnCollisionExit( Collision collisionInfo )
	{
		CollisionExitEvent( collisionInfo );	
	}
	
	void OnCollisionStay( Collision collisionInfo )
	{
		CollisionStayEvent( collisionInfo );
	}
	
	void OnTriggerEnter( Collider other )
	{
		TriggerEnterEvent( other );
	}
	
	void OnTriggerExit( Collider other )
	{
		TriggerExitEvent( other );	
	}
	
	void OnTriggerStay( Collider other )
	{
		TriggerStayEvent( other );
	}
}
