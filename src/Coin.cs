/*
 * A coin that can hide itself or fly to the player. All coins share one player object, found once.
 * Move turns toward the player each frame and advances 30 units per second while the positions
 * differ.
 */
using UnityEngine;
using System.Collections;

public class Coin : MonoBehaviour
{
	public static GameObject player;

	protected Renderer m_Renderer;
	protected Collider m_Collider;
	protected Transform m_Transform;
	protected Transform m_PlayerTransform;

	void Start()
	{
		// The first coin to start finds the PlayerCollider object, and later coins reuse it.
		if (player == null) {
			player = ((PlayerCollider)GameObject.FindObjectOfType(typeof(PlayerCollider))).gameObject;
		}

		m_Renderer = gameObject.GetComponentInChildren<Renderer>();
		m_Collider = gameObject.GetComponentInChildren<Collider>();
		m_Transform = transform;
		m_PlayerTransform = player.transform;
	}

	public void Hide()
	{
		m_Renderer.enabled = false;
		m_Collider.enabled = false;
	}

	public void MoveToPlayer()
	{
		StartCoroutine(Move());
	}

	IEnumerator Move()
	{
		while(m_Transform.position != m_PlayerTransform.position)
		{
			//wait for one frame
			yield return null;

			//look at the player
			m_Transform.LookAt(m_PlayerTransform);

			//move the object forward at a defined speed
			m_Transform.Translate(Vector3.forward * Time.deltaTime * 30f);
		}
	}
}
