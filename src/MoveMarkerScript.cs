/*
 * Destroys its own game object m_DestroyTime seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class MoveMarkerScript : MonoBehaviour 
{
	public float m_DestroyTime;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(WaitForDestroy());
	}

	IEnumerator WaitForDestroy()
	{
		yield return new WaitForSeconds(m_DestroyTime);

		Destroy(gameObject);
	}
}
