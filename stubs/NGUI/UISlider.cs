// Stand-in for the NGUI 2.x UI plug-in (UISlider): a 0-1 value, snapped to numberOfSteps; the foreground is
// scaled (or filled) and the thumb moved to match, and a change is told to onValueChange and eventReceiver/functionName.
// A press or drag on it sets the value where the pointer is (UICamera.lastHit.point) along the foreground, or along its
// box collider when it has no foreground.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnValueChange(float val);

	/// <summary>The slider whose change is being told right now.</summary>
	public static UISlider current;

	public Transform foreground;
	public Transform thumb;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;
	public int numberOfSteps;

	[SerializeField] float rawValue = 1f;

	Vector2 mSize = Vector2.zero;
	Vector2 mOrigin = Vector2.zero;
	bool mInitDone;

	public float sliderValue
	{
		get { return Snap(rawValue); }
		set { Set(value, false); }
	}

	float Snap(float val)
	{
		if (numberOfSteps > 1)
			val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
		return val;
	}

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		BoxCollider box = GetComponent<BoxCollider>();
		if (foreground != null)
		{
			Vector3 scale = foreground.localScale;
			mSize = new Vector2(scale.x, scale.y);
			mOrigin = new Vector2(foreground.localPosition.x, foreground.localPosition.y);
		}
		else if (box != null)
		{
			mSize = new Vector2(box.size.x, box.size.y);
			mOrigin = new Vector2(box.center.x - box.size.x * 0.5f, box.center.y - box.size.y * 0.5f);
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed)
			UpdateDrag();
	}

	void OnDrag(Vector2 delta)
	{
		UpdateDrag();
	}

	/// <summary>The value at the pointer: how far along the slider's length it is.</summary>
	void UpdateDrag()
	{
		Init();
		if (UICamera.currentTouch != null)
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
		Vector3 local = transform.InverseTransformPoint(UICamera.lastHit.point);
		if (direction == Direction.Horizontal ? mSize.x != 0f : mSize.y != 0f)
			Set(direction == Direction.Horizontal ? (local.x - mOrigin.x) / mSize.x : (local.y - mOrigin.y) / mSize.y, false);
	}

	void Awake()
	{
		Init();
	}

	void Start()
	{
		Set(rawValue, true);
	}

	/// <summary>Redraws the slider for its current value and tells the receivers.</summary>
	public void ForceUpdate()
	{
		Set(rawValue, true);
	}

	void Set(float input, bool force)
	{
		Init();
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float before = sliderValue;
		rawValue = val;
		float after = sliderValue;
		if (!force && before == after)
			return;

		if (foreground != null)
		{
			UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
			if (filled != null)
			{
				filled.fillAmount = after;
			}
			else
			{
				Vector3 scale = foreground.localScale;
				if (direction == Direction.Horizontal)
					scale.x = mSize.x * after;
				else
					scale.y = mSize.y * after;
				foreground.localScale = scale;
			}
		}
		if (thumb != null && foreground != null)
		{
			Vector3 pos = thumb.localPosition;
			if (direction == Direction.Horizontal)
				pos.x = foreground.localPosition.x + mSize.x * after;
			else
				pos.y = foreground.localPosition.y + mSize.y * after;
			thumb.localPosition = pos;
		}

		current = this;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
		if (onValueChange != null)
			onValueChange(after);
		current = null;
	}
}
