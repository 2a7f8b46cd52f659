// Stand-in for the NGUI 2.x UI plug-in (UICheckbox): a checkbox or, with radioButtonRoot, a radio button (one checked
// per root); a click toggles it and a change is told to onStateChange and eventReceiver/functionName.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	/// <summary>The checkbox whose change is being told right now.</summary>
	public static UICheckbox current;

	public UISprite checkSprite;
	public Animation checkAnimation;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set
		{
			// Before Start, the value is what it will start with.
			if (!mStarted)
				startsChecked = value;
			else if (radioButtonRoot == null || value || optionCanBeNone || !mChecked)
				Set(value);
		}
	}

	void Awake()
	{
		if (checkSprite != null)
			checkSprite.alpha = startsChecked ? 1f : 0f;
	}

	void Start()
	{
		if (eventReceiver == null)
			eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	/// <summary>A click toggles it; a checked radio button stays checked.</summary>
	void OnClick()
	{
		if (enabled)
			isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (mChecked == state)
			return;
		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot)
				{
					if (cb.mStarted)
						cb.Set(false);
					else
						cb.startsChecked = false;
				}
		}
		mChecked = state;
		if (checkSprite != null)
			checkSprite.alpha = state ? 1f : 0f;

		current = this;
		if (onStateChange != null)
			onStateChange(mChecked);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		current = null;

		if (checkAnimation != null)
		{
			if (checkAnimation.clip != null)
			{
				AnimationState s = checkAnimation[checkAnimation.clip.name];
				if (s != null)
				{
					s.speed = state ? 1f : -1f;
					s.time = state ? 0f : s.length;
				}
			}
			checkAnimation.Play();
		}
	}
}
