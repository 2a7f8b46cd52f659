// Stand-in for the NGUI 2.x UI plug-in (UIWidget): the base of every widget; keeps colour, pivot and depth, nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth;
	protected UIPanel mPanel;
	protected bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; mChanged = true; } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; mChanged = true; } }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	/// <summary>The panel this widget belongs to: the nearest one above it, made on the top object if there is none.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = UIPanel.Find(transform);
			return mPanel;
		}
		set { mPanel = value; }
	}

	public virtual Material material { get; set; }

	public virtual Texture mainTexture
	{
		get { Material mat = material; return mat != null ? mat.mainTexture : null; }
		set { }
	}

	/// <summary>Size in the widget's own units; the transform's scale turns it into pixels.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Where the pivot sits in the widget's rectangle: (0,0) top-left, (1,-1) bottom-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	public bool hasChanged { get { return mChanged; } }

	public virtual void MarkAsChanged() { mChanged = true; }

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}

	protected virtual void OnEnable()
	{
		mChanged = true;
		mPanel = null;
	}
}
