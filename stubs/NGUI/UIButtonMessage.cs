// Stand-in for the NGUI 2.x UI plug-in (UIButtonMessage): on its trigger (a click by default) sends functionName to
// its target (this object if none), with this object as the argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	bool mStarted;
	bool mHighlighted;

	void Start()
	{
		mStarted = true;
	}

	void OnEnable()
	{
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

	void OnHover(bool isOver)
	{
		if (!enabled)
			return;
		if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))
			Send();
		mHighlighted = isOver;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))
			Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
			Send();
	}

	/// <summary>Sends the message now, to the target (and, if asked, every object under it).</summary>
	public void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		GameObject receiver = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform t in receiver.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
