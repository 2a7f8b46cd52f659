// Stand-in for the NGUI 2.x UI plug-in (UIScrollBar): a 0-1 scroll position and bar size; a change is told to
// onChange (a draggable panel moves its contents by it).
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnScrollBarChange(UIScrollBar sb);

	/// <summary>The scroll bar whose change is being told right now.</summary>
	public static UIScrollBar current;

	public OnScrollBarChange onChange;

	[SerializeField] UISprite mBG;
	[SerializeField] UISprite mFG;
	[SerializeField] Direction mDir = Direction.Horizontal;
	[SerializeField] bool mInverted;
	[SerializeField] float mScroll;
	[SerializeField] float mSize = 1f;

	public UISprite background
	{
		get { return mBG; }
		set { mBG = value; }
	}

	public UISprite foreground
	{
		get { return mFG; }
		set { mFG = value; }
	}

	public Direction direction
	{
		get { return mDir; }
		set { mDir = value; }
	}

	public bool inverted
	{
		get { return mInverted; }
		set { mInverted = value; }
	}

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll != val)
			{
				mScroll = val;
				Changed();
			}
		}
	}

	public float alpha
	{
		get { return mFG != null ? mFG.alpha : (mBG != null ? mBG.alpha : 1f); }
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
		}
	}

	/// <summary>Sets both without telling anyone (the draggable panel mirrors its position here).</summary>
	internal void SetQuietly(float scroll, float size)
	{
		mScroll = Mathf.Clamp01(scroll);
		mSize = Mathf.Clamp01(size);
	}

	public void ForceUpdate()
	{
		Changed();
	}

	void Changed()
	{
		current = this;
		if (onChange != null)
			onChange(this);
		current = null;
	}
}
