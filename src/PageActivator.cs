/*
 * Shows or hides this page's GameObject when a page button calls it.
 */
using UnityEngine;

public class PageActivator : MonoBehaviour
{
	public void SetActive (bool active)
	{
		gameObject.SetActive(active);
	}
}
