/*
 * Opens a chest automatically once the player comes near. A coroutine polls every 0.2 seconds; on
 * entry it shortens the sibling DestructibleObject's death animation, deals it one point of
 * damage, stops the particles looping, schedules the object's destruction and ends the loop.
 */
using UnityEngine;
using System.Collections;
 
public class AutoChestActivator : MonoBehaviour {
   
	public float m_ActivationRange = 1.0f;
	public float m_DestroyDelay = 2.5f;
	public float m_LootAppearDelay = 0.25f;
	
	protected DestructibleObject m_Destructible;
	protected Transform m_PlayerTransform;
	protected Vector3 m_Position;

	public ParticleSystem[] particles;
	private bool m_isDead = false;
	
	protected void Start() {
		m_Destructible	= GetComponent<DestructibleObject>();
		m_PlayerTransform = GameObject.Find("MalePlayerInGame").transform;
		m_Position = transform.position;
		StartCoroutine(CheckDistance());
	}
	
	protected IEnumerator CheckDistance(){
		while(true){
			yield return new WaitForSeconds(0.2f);
			Vector3 playerPosition = m_PlayerTransform.position;
			
			// Checks a square on the x/z plane around the position captured in Start, not a
			// circle: with range 1 and the chest at x = 5, the player's x must lie strictly
			// between 4 and 6.
			if(playerPosition.x > m_Position.x - m_ActivationRange && playerPosition.x < m_Position.x + m_ActivationRange
				&& playerPosition.z > m_Position.z - m_ActivationRange && playerPosition.z < m_Position.z + m_ActivationRange){

				m_Destructible.m_AnimSkippingDeathDelay = m_LootAppearDelay;
				m_Destructible.TakeDamage(1f);
				m_isDead = true;
				foreach(ParticleSystem p in particles)
				{
					if(p.duration > 1)
					{
						p.GetComponent<Renderer>().enabled = false;
					}
					p.loop = false;
				}				
				Destroy(this.gameObject,m_DestroyDelay);
				break;
			}
		}
	}
}
