// Stand-in for the NGUI 2.x UI plug-in (UIDraggablePanel, UIDragPanelContents): a clipped panel whose contents can be
// dragged or scrolled; moving it shifts the panel and its clip range together and keeps its scroll bars in step.
// The drag is applied at once (no momentum). m_AllowDrag_, m_AllowMouseScroll_ and onDragFinished2 are this
// project's additions. Nothing is drawn.
using UnityEngine;

public class UIDraggablePanel : IgnoreTimeScale
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = Vector3.one;
	public float scrollWheelFactor;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public OnDragFinished onDragFinished;
	/// <summary>This project's second drag-finished callback, told after onDragFinished.</summary>
	public OnDragFinished onDragFinished2;
	/// <summary>This project's switch for dragging by touch.</summary>
	public bool m_AllowDrag_ = true;
	/// <summary>This project's switch for the scroll wheel.</summary>
	public bool m_AllowMouseScroll_ = true;

	UIPanel mPanel;
	bool mPressed;
	bool mIgnoreCallbacks;
	int mTouches;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null)
					mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>The bounds of the widgets inside, in the panel's space.</summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	bool HasClip
	{
		get { return panel.clipping != UIPanel.Clipping.None && panel.clipRange.z > 0f && panel.clipRange.w > 0f; }
	}

	public bool shouldMoveHorizontally
	{
		get
		{
			float size = bounds.size.x;
			return HasClip ? size > panel.clipRange.z : size > 0f;
		}
	}

	public bool shouldMoveVertically
	{
		get
		{
			float size = bounds.size.y;
			return HasClip ? size > panel.clipRange.w : size > 0f;
		}
	}

	void Awake()
	{
		mPanel = GetComponent<UIPanel>();
	}

	void Start()
	{
		UpdateScrollbars(true);
		if (horizontalScrollBar != null)
			horizontalScrollBar.onChange += OnHorizontalBar;
		if (verticalScrollBar != null)
			verticalScrollBar.onChange += OnVerticalBar;
	}

	void OnDestroy()
	{
		if (horizontalScrollBar != null)
			horizontalScrollBar.onChange -= OnHorizontalBar;
		if (verticalScrollBar != null)
			verticalScrollBar.onChange -= OnVerticalBar;
	}

	void OnHorizontalBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks)
			return;
		float y = verticalScrollBar != null ? verticalScrollBar.scrollValue : 0f;
		SetDragAmount(sb.scrollValue, y, false);
	}

	void OnVerticalBar(UIScrollBar sb)
	{
		if (mIgnoreCallbacks)
			return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.scrollValue : 0f;
		SetDragAmount(x, sb.scrollValue, false);
	}

	/// <summary>Moves the contents (and the clip range the other way) by a local offset.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		UpdateScrollbars(false);
	}

	/// <summary>The clip rectangle: centre and size in the panel's space (the contents' bounds if not clipped).</summary>
	void GetView(out Vector2 center, out Vector2 size)
	{
		if (HasClip)
		{
			Vector4 cr = panel.clipRange;
			center = new Vector2(cr.x, cr.y);
			size = new Vector2(cr.z, cr.w);
		}
		else
		{
			Bounds b = bounds;
			center = new Vector2(b.center.x, b.center.y);
			size = new Vector2(b.size.x, b.size.y);
		}
	}

	/// <summary>Scrolls to a relative position: x 0 = left edge, 1 = right; y 0 = top, 1 = bottom.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		if (b.size.x == 0f && b.size.y == 0f)
			return;
		Vector2 center, size;
		GetView(out center, out size);
		Vector3 move = Vector3.zero;
		if (scale.x != 0f)
		{
			float target = b.size.x > size.x
				? b.min.x + size.x * 0.5f + Mathf.Clamp01(x) * (b.size.x - size.x)
				: b.min.x + size.x * 0.5f;
			move.x = center.x - target;
		}
		if (scale.y != 0f)
		{
			float target = b.size.y > size.y
				? b.max.y - size.y * 0.5f - Mathf.Clamp01(y) * (b.size.y - size.y)
				: b.max.y - size.y * 0.5f;
			move.y = center.y - target;
		}
		mIgnoreCallbacks = true;
		MoveRelative(move);
		mIgnoreCallbacks = false;
		if (updateScrollbars)
			UpdateScrollbars(false);
	}

	/// <summary>Puts the contents back at relativePositionOnReset (the top-left by default).</summary>
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	/// <summary>Sets the scroll bars from where the view is over the contents.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar == null && verticalScrollBar == null)
			return;
		Bounds b = bounds;
		Vector2 center, size;
		GetView(out center, out size);
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
		{
			float extra = b.size.x - size.x;
			float value = extra > 0f ? ((center.x - size.x * 0.5f) - b.min.x) / extra : 0f;
			horizontalScrollBar.SetQuietly(value, b.size.x > 0f ? size.x / b.size.x : 1f);
		}
		if (verticalScrollBar != null)
		{
			float extra = b.size.y - size.y;
			float value = extra > 0f ? (b.max.y - (center.y + size.y * 0.5f)) / extra : 0f;
			verticalScrollBar.SetQuietly(value, b.size.y > 0f ? size.y / b.size.y : 1f);
		}
		mIgnoreCallbacks = false;
	}

	/// <summary>Moves the contents back inside the view: a larger content covers it, a smaller one sits at its top-left.</summary>
	public void RestrictWithinBounds(bool instant)
	{
		if (!HasClip)
			return;
		Bounds b = bounds;
		if (b.size.x == 0f && b.size.y == 0f)
			return;
		Vector2 center, size;
		GetView(out center, out size);
		Vector3 move = Vector3.zero;
		float viewMinX = center.x - size.x * 0.5f, viewMaxX = center.x + size.x * 0.5f;
		float viewMinY = center.y - size.y * 0.5f, viewMaxY = center.y + size.y * 0.5f;
		if (scale.x != 0f)
		{
			if (b.size.x <= size.x || b.min.x > viewMinX) move.x = viewMinX - b.min.x;
			else if (b.max.x < viewMaxX) move.x = viewMaxX - b.max.x;
		}
		if (scale.y != 0f)
		{
			if (b.size.y <= size.y || b.max.y < viewMaxY) move.y = viewMaxY - b.max.y;
			else if (b.min.y > viewMinY) move.y = viewMinY - b.min.y;
		}
		if (move != Vector3.zero)
			MoveRelative(move);
	}

	/// <summary>A press on the contents starts a drag; its release ends it and tells onDragFinished.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		if (disableDragIfFits && !shouldMoveHorizontally && !shouldMoveVertically)
			return;
		mTouches += pressed ? 1 : -1;
		if (mTouches < 0) mTouches = 0;
		if (pressed)
		{
			mPressed = true;
			return;
		}
		if (!mPressed || mTouches > 0)
			return;
		mPressed = false;
		if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring)
			RestrictWithinBounds(false);
		if (onDragFinished != null)
			onDragFinished();
		if (onDragFinished2 != null)
			onDragFinished2();
	}

	/// <summary>Moves the contents by a drag of the given screen delta.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || !m_AllowDrag_ || !mPressed)
			return;
		MoveRelative(Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale));
		if (restrictWithinPanel && dragEffect == DragEffect.None)
			RestrictWithinBounds(true);
	}

	/// <summary>The scroll wheel: moves the contents by delta x scrollWheelFactor, kept inside the view.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || !m_AllowMouseScroll_ || scrollWheelFactor == 0f)
			return;
		if (disableDragIfFits && !shouldMoveHorizontally && !shouldMoveVertically)
			return;
		MoveRelative(scale * (-delta * scrollWheelFactor * 50f));
		if (restrictWithinPanel)
			RestrictWithinBounds(true);
		if (onDragFinished != null)
			onDragFinished();
		if (onDragFinished2 != null)
			onDragFinished2();
	}
}

/// <summary>Passes presses, drags and the scroll wheel on an item to the draggable panel above it.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null)
			draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null)
			draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null)
			draggablePanel.Drag(delta);
	}

	void OnScroll(float delta)
	{
		if (enabled && gameObject.activeInHierarchy && draggablePanel != null)
			draggablePanel.Scroll(delta);
	}
}
