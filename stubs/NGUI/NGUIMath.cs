// Stand-in for the NGUI 2.x UI plug-in (NGUIMath): the half-pixel offset and widget bounds.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>On Windows (Direct3D 9) a UI position is moved half a pixel so it lands on pixel centres.</summary>
	public static Vector3 ApplyHalfPixelOffset(Vector3 pos)
	{
		RuntimePlatform platform = Application.platform;
		if (platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor)
		{
			pos.x = pos.x - 0.5f;
			pos.y = pos.y + 0.5f;
		}
		return pos;
	}

	/// <summary>As above, but only on the axes whose scale is odd (an even size already lands on pixel centres).</summary>
	public static Vector3 ApplyHalfPixelOffset(Vector3 pos, Vector3 scale)
	{
		RuntimePlatform platform = Application.platform;
		if (platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor)
		{
			if (Mathf.RoundToInt(scale.x) == (Mathf.RoundToInt(scale.x * 0.5f) * 2)) pos.x = pos.x - 0.5f;
			if (Mathf.RoundToInt(scale.y) == (Mathf.RoundToInt(scale.y * 0.5f) * 2)) pos.y = pos.y + 0.5f;
		}
		return pos;
	}

	/// <summary>The bounds of the active widgets under (and on) the transform, in its own space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>The bounds of the active widgets under (and on) child, in root's space. A widget spans its
	/// relativeSize scaled by its transform, placed by its pivot.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled || !w.gameObject.activeInHierarchy)
				continue;
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x0 = offset.x * size.x, x1 = (offset.x + 1f) * size.x;
			float y0 = (offset.y - 1f) * size.y, y1 = offset.y * size.y;
			Transform t = w.transform;
			Vector3[] corners =
			{
				new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y0, 0f), new Vector3(x1, y1, 0f),
			};
			foreach (Vector3 c in corners)
			{
				Vector3 p = root.InverseTransformPoint(t.TransformPoint(c));
				if (!any)
				{
					any = true;
					min = max = p;
				}
				else
				{
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		if (!any)
			return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
