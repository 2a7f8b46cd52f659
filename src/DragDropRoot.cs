/*
 * On Awake, stores this object's transform in the static root field; the last one to awake wins.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Drag & Drop Root")]
public class DragDropRoot : MonoBehaviour
{
	public static Transform root;

	private void Awake()
	{
		DragDropRoot.root = base.transform;
	}
}
