// Stand-in for the NGUI 2.x UI plug-in (UITable): lays out its children by the size of their widgets, in columns
// (0 = one row), top to bottom or bottom to top, with padding.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction
	{
		Down,
		Up,
	}

	public delegate void OnReposition();

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;

	bool mStarted;

	public List<Transform> children
	{
		get
		{
			var list = new List<Transform>();
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform t = transform.GetChild(i);
				if (t != null && (!hideInactive || t.gameObject.activeSelf))
					list.Add(t);
			}
			if (sorted)
				list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			return list;
		}
	}

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		if (!mStarted)
		{
			repositionNow = true;
			return;
		}
		List<Transform> list = children;
		int cols = columns > 0 ? columns : list.Count;
		int rows = cols > 0 ? (list.Count + cols - 1) / cols : 0;
		var bounds = new Bounds[list.Count];
		var colWidth = new float[Mathf.Max(1, cols)];
		var rowHeight = new float[Mathf.Max(1, rows)];
		for (int i = 0; i < list.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			int c = i % cols;
			int r = i / cols;
			colWidth[c] = Mathf.Max(colWidth[c], bounds[i].size.x);
			rowHeight[r] = Mathf.Max(rowHeight[r], bounds[i].size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols; c++)
			{
				int i = r * cols + c;
				if (i >= list.Count)
					break;
				Bounds b = bounds[i];
				Vector3 pos = list[i].localPosition;
				pos.x = x - b.min.x + padding.x;
				pos.y = direction == Direction.Down ? -y - b.max.y - padding.y : y - b.min.y + padding.y;
				list[i].localPosition = pos;
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
		if (onReposition != null)
			onReposition();
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null)
			drag.UpdateScrollbars(true);
	}
}
