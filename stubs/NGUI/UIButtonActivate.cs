// Stand-in for the NGUI 2.x UI plug-in (UIButtonActivate): a click shows (or hides) the target object. No script of
// src/ names it: the scenes' buttons that open a panel with no code of its own use it (see host/SceneTable.Settings.cs).
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null)
			NGUITools.SetActive(target, state);
	}
}
