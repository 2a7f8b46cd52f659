// Stand-in for the NGUI 2.x UI plug-in (TweenColor, TweenAlpha, TweenPosition, TweenScale, TweenRotation,
// TweenTransform): the tweens src/ uses, each setting its value on its object as UITweener moves it.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;
	Renderer mRenderer;

	public Color color
	{
		get
		{
			Find();
			if (mWidget != null) return mWidget.color;
			if (mRenderer != null && mRenderer.material != null) return mRenderer.material.color;
			return Color.black;
		}
		set
		{
			Find();
			if (mWidget != null) mWidget.color = value;
			else if (mRenderer != null && mRenderer.material != null) mRenderer.material.color = value;
		}
	}

	/// <summary>
	/// Only a UIWidget in the children or this object's renderer material is looked up, while
	/// NGUI's TweenColor also tweens a Light on the object.
	/// </summary>
	void Find()
	{
		if (mWidget != null || mRenderer != null)
			return;
		mWidget = GetComponentInChildren<UIWidget>();
		if (mWidget == null)
			mRenderer = GetComponent<Renderer>();
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;

	public float alpha
	{
		get
		{
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			return mWidget != null ? mWidget.alpha : 1f;
		}
		set
		{
			if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
			if (mWidget != null) mWidget.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public bool updateTable;

	UITable mTable;

	public Vector3 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from * (1f - factor) + to * factor;
		if (updateTable)
		{
			if (mTable == null)
			{
				mTable = NGUITools.FindInParents<UITable>(gameObject);
				if (mTable == null) { updateTable = false; return; }
			}
			mTable.repositionNow = true;
		}
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion rotation
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Moves, turns and scales the object from one transform's place to another's (from its own starting
/// place when "from" is not set).</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	public bool parentWhenFinished;

	bool mHasStart;
	Vector3 mStartPos;
	Quaternion mStartRot;
	Vector3 mStartScale;

	void CaptureStart()
	{
		mHasStart = true;
		mStartPos = transform.position;
		mStartRot = transform.rotation;
		mStartScale = transform.localScale;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (from == null && !mHasStart)
			CaptureStart();
		Vector3 pos = from != null ? from.position : mStartPos;
		Quaternion rot = from != null ? from.rotation : mStartRot;
		Vector3 scale = from != null ? from.localScale : mStartScale;
		transform.position = pos * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(rot, to.rotation, factor);
		transform.localScale = scale * (1f - factor) + to.localScale * factor;
		if (parentWhenFinished && isFinished)
			transform.parent = to;
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform to)
	{
		return Begin(go, duration, null, to);
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
	{
		TweenTransform comp = Begin<TweenTransform>(go, duration);
		comp.from = from;
		comp.to = to;
		if (from == null)
			comp.CaptureStart();
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
