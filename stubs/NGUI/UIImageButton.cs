// Stand-in for the NGUI 2.x UI plug-in (UIImageButton): swaps its target sprite between the normal, hover and pressed
// sprite names; nothing is drawn.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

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
			UpdateImage();
		}
	}

	void Awake()
	{
		if (target == null)
			target = GetComponentInChildren<UISprite>();
	}

	/// <summary>Enabling the button shows the sprite for its state again (src/ re-enables it after changing the names).</summary>
	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target == null)
			return;
		if (isEnabled)
			SetSprite(UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite);
		else
			SetSprite(string.IsNullOrEmpty(disabledSprite) ? normalSprite : disabledSprite);
	}

	void SetSprite(string sprite)
	{
		if (target == null || string.IsNullOrEmpty(sprite))
			return;
		target.spriteName = sprite;
		target.MakePixelPerfect();
	}

	void OnHover(bool isOver)
	{
		if (enabled && isEnabled)
			SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (!enabled || !isEnabled)
			return;
		if (pressed)
			SetSprite(pressedSprite);
		else
			UpdateImage();
	}
}
