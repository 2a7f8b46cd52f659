/*
 * Handles a drop. If the dropped object carries a DragDropItem, its prefab is spawned as a child
 * at the UI camera's last hit point, optionally turned to face along the surface normal, and the
 * dropped object is destroyed. Other objects are left alone.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Drag & Drop Surface")]
public class DragDropSurface : MonoBehaviour
{
	public bool rotatePlacedObject;

	private void OnDrop(GameObject go)
	{
		DragDropItem item = go.GetComponent<DragDropItem>();
		if (item != null)
		{
			GameObject placed = NGUITools.AddChild(base.gameObject, item.prefab);
			Transform placedTransform = placed.transform;
			placedTransform.position = UICamera.lastHit.point;
			if (this.rotatePlacedObject)
			{
				placedTransform.rotation = Quaternion.LookRotation(UICamera.lastHit.normal) * Quaternion.Euler(90f, 0f, 0f);
			}
			UnityEngine.Object.Destroy(go);
		}
	}
}
