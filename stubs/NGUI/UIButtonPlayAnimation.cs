// Stand-in for the NGUI 2.x UI plug-in (UIButtonPlayAnimation): on its trigger plays a clip of the target Animation
// forward or backward, and when it ends disables the target if asked and calls eventReceiver/callWhenFinished
// and onFinished.
using AnimationOrTween;
using UnityEngine;

public class UIButtonPlayAnimation : MonoBehaviour
{
	/// <summary>
	/// Trigger is nested in this class, while in NGUI it is the AnimationOrTween.Trigger enum.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
	}

	public delegate void OnFinished(UIButtonPlayAnimation sender);

	public Animation target;
	public string clipName;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay;
	public bool clearSelection;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	Direction mLastDirection = Direction.Reverse;
	bool mPlaying;
	string mPlayingClip;
	Direction mPlayingDirection;

	void Start()
	{
		if (target == null)
			target = GetComponentInChildren<Animation>();
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnHover || (trigger == Trigger.OnHoverTrue && isOver) || (trigger == Trigger.OnHoverFalse && !isOver))
			Play(isOver);
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed))
			Play(isPressed);
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Play(true);
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			Play(true);
	}

	void OnSelect(bool isSelected)
	{
		if (enabled && trigger == Trigger.OnSelect)
			Play(true);
	}

	void OnActivate(bool isActive)
	{
		if (!enabled) return;
		if (trigger == Trigger.OnActivate || (trigger == Trigger.OnActivateTrue && isActive) || (trigger == Trigger.OnActivateFalse && !isActive))
			Play(isActive);
	}

	void Play(bool forward)
	{
		if (target == null)
			target = GetComponentInChildren<Animation>();
		if (target == null)
			return;
		if (clearSelection && UICamera.selectedObject == gameObject)
			UICamera.selectedObject = null;
		if (!target.gameObject.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
				return;
			target.gameObject.SetActive(true);
		}
		Direction dir = playDirection;
		if (!forward)
			dir = (Direction)(-(int)dir);
		if (dir == Direction.Toggle)
			dir = (Direction)(-(int)mLastDirection);
		mLastDirection = dir;

		string clip = string.IsNullOrEmpty(clipName) ? (target.clip != null ? target.clip.name : null) : clipName;
		AnimationState state = clip != null ? target[clip] : null;
		if (state != null)
		{
			if (resetOnPlay || (dir == Direction.Forward && state.time >= state.length) || (dir == Direction.Reverse && state.time <= 0f) || !target.IsPlaying(clip))
				state.time = dir == Direction.Forward ? 0f : state.length;
			state.speed = Mathf.Abs(state.speed == 0f ? 1f : state.speed) * (int)dir;
			target.Play(clip);
		}
		else if (clip == null)
		{
			target.Play();
		}
		mPlaying = true;
		mPlayingClip = clip;
		mPlayingDirection = dir;
	}

	/// <summary>
	/// The end of the clip is found here by polling each frame while this component updates, while
	/// NGUI hands the play to an ActiveAnimation on the target, which reports the finish.
	/// </summary>
	void Update()
	{
		if (!mPlaying || target == null)
			return;
		bool playing = mPlayingClip != null ? target.IsPlaying(mPlayingClip) : target.isPlaying;
		if (playing)
			return;
		mPlaying = false;
		if (disableWhenFinished != DisableCondition.DoNotDisable && (int)disableWhenFinished == (int)mPlayingDirection)
			target.gameObject.SetActive(false);
		if (onFinished != null)
			onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
	}
}
