// Stand-in for the NGUI 2.x UI plug-in (UIButtonColor, UIButton): tints its target widget for hover/press/disabled
// at once (no colour tween) and switches its collider with isEnabled; nothing is drawn.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public float duration = 0.2f;

	protected Color mColor;
	protected bool mStarted;
	protected bool mHighlighted;

	/// <summary>The target's colour when nothing happens to the button.</summary>
	public Color defaultColor
	{
		get
		{
			Start();
			return mColor;
		}
		set
		{
			Start();
			mColor = value;
		}
	}

	protected void Start()
	{
		if (mStarted)
			return;
		mStarted = true;
		if (tweenTarget == null)
			tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w == null)
			w = tweenTarget.GetComponentInChildren<UIWidget>();
		mColor = w != null ? w.color : Color.white;
	}

	protected void SetColor(Color c)
	{
		if (tweenTarget == null)
			return;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w == null)
			w = tweenTarget.GetComponentInChildren<UIWidget>();
		if (w != null)
			w.color = c;
	}

	protected virtual void OnEnable()
	{
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

	protected virtual void OnDisable()
	{
		if (mStarted && tweenTarget != null)
			SetColor(mColor);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!enabled)
			return;
		Start();
		SetColor(isOver ? hover : mColor);
		mHighlighted = isOver;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		Start();
		SetColor(isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
	}
}

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	bool mEnabled = true;

	/// <summary>Whether the button takes clicks: its collider is on (or, without a collider, it was not switched off).</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
			mEnabled = value;
			UpdateColor(value);
		}
	}

	void UpdateColor(bool shouldBeEnabled)
	{
		Start();
		SetColor(shouldBeEnabled ? mColor : disabledColor);
	}

	protected override void OnEnable()
	{
		if (isEnabled)
			base.OnEnable();
		else
			UpdateColor(false);
	}

	protected override void OnHover(bool isOver)
	{
		if (isEnabled)
			base.OnHover(isOver);
	}

	protected override void OnPress(bool isPressed)
	{
		if (isEnabled)
			base.OnPress(isPressed);
	}
}
