// Stand-in for the NGUI 2.x UI plug-in (UISprite, UISlicedSprite, UITiledSprite, UIFilledSprite): keeps the atlas,
// sprite name and fill; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { if (mAtlas != value) { mAtlas = value; mChanged = true; } }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } }
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { }
	}

	public override Texture mainTexture
	{
		get { return mAtlas != null ? mAtlas.texture : null; }
		set { }
	}

	/// <summary>The atlas entry this sprite shows, or null.</summary>
	public UIAtlas.Sprite GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>The sprite's rectangle in the atlas texture, as 0-1 texture coordinates.</summary>
	public Rect outerUV
	{
		get
		{
			UIAtlas.Sprite sp = GetAtlasSprite();
			if (sp == null)
				return new Rect(0f, 0f, 1f, 1f);
			Texture tex = mainTexture;
			if (tex == null || tex.width == 0 || tex.height == 0)
				return sp.outer;
			return new Rect(sp.outer.x / tex.width, sp.outer.y / tex.height, sp.outer.width / tex.width, sp.outer.height / tex.height);
		}
	}

	/// <summary>Scales the sprite to its size in the atlas.</summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null && sp.outer.width > 0f && sp.outer.height > 0f)
		{
			Vector3 scale = transform.localScale;
			scale.x = sp.outer.width;
			scale.y = sp.outer.height;
			scale.z = 1f;
			transform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}

public class UISlicedSprite : UISprite
{
}

public class UITiledSprite : UISlicedSprite
{
}

public class UIFilledSprite : UISprite
{
	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	[SerializeField] FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] float mFillAmount = 1f;
	[SerializeField] bool mInvert;

	/// <summary>How much of the sprite shows, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v) { mFillAmount = v; mChanged = true; }
		}
	}

	public bool invert
	{
		get { return mInvert; }
		set { if (mInvert != value) { mInvert = value; mChanged = true; } }
	}
}
