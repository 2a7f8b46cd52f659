// Stand-in for the NGUI 2.x UI plug-in (UICursor): a sprite that follows the mouse and can take another atlas
// sprite. mInstance, HideCursor, ShowCursor and SetAnchorMode are this project's additions. Nothing is drawn.
using UnityEngine;

public class UICursor : MonoBehaviour
{
	/// <summary>The cursor of the running UI (this project reads it directly).</summary>
	public static UICursor mInstance;

	public Camera uiCamera;

	Transform mTrans;
	UISprite mSprite;
	UIAtlas mAtlas;
	string mSpriteName;
	bool mHidden;

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	void Start()
	{
		mTrans = transform;
		mSprite = GetComponentInChildren<UISprite>();
		if (mSprite != null)
		{
			mAtlas = mSprite.atlas;
			mSpriteName = mSprite.spriteName;
			mSprite.depth = 100;
		}
		if (uiCamera == null)
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	void Update()
	{
		if (mSprite == null || mSprite.atlas == null || mHidden)
			return;
		if (mTrans == null)
			mTrans = transform;
		Vector3 pos = Input.mousePosition;
		if (uiCamera != null)
		{
			pos.x = Mathf.Clamp01(pos.x / Mathf.Max(1, Screen.width));
			pos.y = Mathf.Clamp01(pos.y / Mathf.Max(1, Screen.height));
			mTrans.position = uiCamera.ViewportToWorldPoint(pos);
			if (uiCamera.orthographic)
				mTrans.localPosition = NGUIMath.ApplyHalfPixelOffset(mTrans.localPosition, mTrans.localScale);
		}
		else
		{
			pos.x -= Screen.width * 0.5f;
			pos.y -= Screen.height * 0.5f;
			mTrans.localPosition = NGUIMath.ApplyHalfPixelOffset(pos, mTrans.localScale);
		}
	}

	/// <summary>Shows the given atlas sprite as the cursor.</summary>
	public static void Set(UIAtlas atlas, string sprite)
	{
		if (mInstance == null || mInstance.mSprite == null)
			return;
		mInstance.mSprite.atlas = atlas;
		mInstance.mSprite.spriteName = sprite;
		mInstance.mSprite.MakePixelPerfect();
		mInstance.Update();
	}

	/// <summary>Goes back to the cursor's own sprite.</summary>
	public static void Clear()
	{
		if (mInstance == null || mInstance.mSprite == null)
			return;
		Set(mInstance.mAtlas, mInstance.mSpriteName);
	}

	/// <summary>Which point of the cursor sprite sits on the mouse.</summary>
	public static void SetAnchorMode(UIWidget.Pivot pivot)
	{
		if (mInstance != null && mInstance.mSprite != null)
			mInstance.mSprite.pivot = pivot;
	}

	/// <summary>Hides the cursor sprite; the argument says whether the system pointer shows instead.</summary>
	public void HideCursor(bool showSystemCursor)
	{
		mHidden = true;
		if (mSprite != null)
			mSprite.enabled = false;
		Cursor.visible = showSystemCursor;
	}

	/// <summary>Shows the cursor sprite in place of the system pointer.</summary>
	public void ShowCursor()
	{
		mHidden = false;
		if (mSprite != null)
			mSprite.enabled = true;
		Cursor.visible = false;
	}
}
