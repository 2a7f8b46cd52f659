// Stand-in for the NGUI 2.x UI plug-in (UIPanel): groups the widgets below it and keeps its clipping rectangle;
// visibility is worked out from positions, nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}

	[SerializeField] Clipping mClipping = Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>x, y: centre of the clipped area in the panel's space; z, w: its width and height.</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>The widgets that belong to this panel (those whose nearest panel it is).</summary>
	public BetterList<UIWidget> widgets
	{
		get
		{
			var list = new BetterList<UIWidget>();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
				if (w.panel == this)
					list.Add(w);
			return list;
		}
	}

	/// <summary>Whether the widget is active and, with clipping on, inside the clipped area.</summary>
	public bool IsVisible(UIWidget w)
	{
		if (w == null || !w.enabled || !w.gameObject.activeInHierarchy || w.alpha < 0.001f)
			return false;
		if (mClipping == Clipping.None)
			return true;
		Vector3 pos = transform.InverseTransformPoint(w.transform.position);
		Vector2 size = w.relativeSize;
		Vector3 scale = w.transform.lossyScale;
		float halfW = Mathf.Abs(size.x * scale.x) * 0.5f;
		float halfH = Mathf.Abs(size.y * scale.y) * 0.5f;
		return pos.x + halfW >= mClipRange.x - mClipRange.z * 0.5f && pos.x - halfW <= mClipRange.x + mClipRange.z * 0.5f
			&& pos.y + halfH >= mClipRange.y - mClipRange.w * 0.5f && pos.y - halfH <= mClipRange.y + mClipRange.w * 0.5f;
	}

	public bool IsVisible(Vector3 worldPos)
	{
		if (mClipping == Clipping.None)
			return true;
		Vector3 pos = transform.InverseTransformPoint(worldPos);
		return Mathf.Abs(pos.x - mClipRange.x) <= mClipRange.z * 0.5f && Mathf.Abs(pos.y - mClipRange.y) <= mClipRange.w * 0.5f;
	}

	/// <summary>The panel a transform belongs to: the nearest above it, else one added to the top object.</summary>
	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		if (trans == null)
			return null;
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null)
				return p;
		}
		if (!createIfMissing)
			return null;
		return trans.root.gameObject.AddComponent<UIPanel>();
	}

	public static UIPanel Find(Transform trans)
	{
		return Find(trans, true);
	}
}
