// Stand-in for the NGUI 2.x UI plug-in (UICenterOnChild): on a grid inside a draggable panel, springs the panel
// over frames so that the child nearest the view's centre (or a given one) sits in the centre, then calls
// onFinished. m_CentreStrength, IfIWereToCenter and CenterOnTransform are this project's additions.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnFinished();

	public OnFinished onFinished;
	/// <summary>This project's spring strength: how fast the panel reaches the centred child (8 as NGUI's spring).</summary>
	public float m_CentreStrength = 8f;

	UIDraggablePanel mDrag;
	GameObject mCenteredObject;
	bool mSpringing;
	Vector3 mTarget;
	float mLastTime;

	/// <summary>The child that was last centred on.</summary>
	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	void OnEnable()
	{
		Recenter();
	}

	void OnDisable()
	{
		if (mDrag != null)
			mDrag.onDragFinished -= OnDragFinished;
		mSpringing = false;
	}

	void OnDragFinished()
	{
		if (enabled)
			Recenter();
	}

	bool FindPanel()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null)
				return false;
		}
		mDrag.onDragFinished -= OnDragFinished;
		mDrag.onDragFinished += OnDragFinished;
		return true;
	}

	/// <summary>The centre of the panel's view, in the panel's space.</summary>
	Vector3 ViewCenter()
	{
		UIPanel panel = mDrag.panel;
		Vector4 cr = panel.clipRange;
		if (panel.clipping == UIPanel.Clipping.None || (cr.z == 0f && cr.w == 0f))
			return Vector3.zero;
		return new Vector3(cr.x, cr.y, 0f);
	}

	/// <summary>The active child that centring now would pick (the one nearest the view's centre), without moving.</summary>
	public Transform IfIWereToCenter()
	{
		if (!FindPanel())
			return null;
		Transform panelTrans = mDrag.transform;
		Vector3 center = ViewCenter();
		Transform closest = null;
		float min = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t == null || !t.gameObject.activeInHierarchy)
				continue;
			Vector3 p = panelTrans.InverseTransformPoint(t.position);
			p.z = 0f;
			float d = (p - center).sqrMagnitude;
			if (d < min)
			{
				min = d;
				closest = t;
			}
		}
		return closest;
	}

	/// <summary>Centres on the child nearest the view's centre.</summary>
	public void Recenter()
	{
		if (!FindPanel())
			return;
		Transform closest = IfIWereToCenter();
		if (closest != null)
			CenterOnTransform(closest);
		else
			mCenteredObject = null;
	}

	/// <summary>Springs the panel until the given child is in the view's centre.</summary>
	public void CenterOnTransform(Transform target)
	{
		if (target == null || !FindPanel())
			return;
		Transform panelTrans = mDrag.transform;
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - ViewCenter();
		if (mDrag.scale.x == 0f) offset.x = 0f;
		if (mDrag.scale.y == 0f) offset.y = 0f;
		offset.z = 0f;
		Vector3 s = panelTrans.localScale;
		mTarget = panelTrans.localPosition - Vector3.Scale(offset, s);
		mCenteredObject = target.gameObject;
		mSpringing = true;
		mLastTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (!mSpringing || mDrag == null)
			return;
		float now = Time.realtimeSinceStartup;
		float delta = Mathf.Clamp(now - mLastTime, 0f, 1f);
		mLastTime = now;
		Vector3 current = mDrag.transform.localPosition;
		Vector3 next = Vector3.Lerp(current, mTarget, 1f - Mathf.Exp(-m_CentreStrength * delta));
		bool done = (next - mTarget).magnitude < 0.01f;
		if (done)
			next = mTarget;
		mDrag.MoveRelative(next - current);
		if (done)
		{
			mSpringing = false;
			if (onFinished != null)
				onFinished();
		}
	}
}
