/*
 * A pickup base holding its type. Hide disables the first renderer and collider found on it or its
 * children.
 */
using UnityEngine;

public class Powerup : MonoBehaviour
{
	public PowerupType type;

	public void Hide()
	{
		gameObject.GetComponentInChildren<Renderer>().enabled = false;
		gameObject.GetComponentInChildren<Collider>().enabled = false;
	}
}
