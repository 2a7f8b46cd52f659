using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CloseButtonClick : MonoBehaviour
{
	/// <summary>
	/// Hides the parent panel and restores the controls hidden for help.
	/// </summary>
	void OnClick ()
	{
		// just disable parent (help panel)
		transform.parent.gameObject.SetActive(false);
		PlayerController.instance.uImanager.EnableControls();
	}
}
