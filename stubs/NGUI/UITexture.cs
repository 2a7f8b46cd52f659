// Stand-in for the NGUI 2.x UI plug-in (UITexture): a widget showing one texture; keeps it, nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;

	public Rect uvRect
	{
		get { return mRect; }
		set { if (mRect != value) { mRect = value; mChanged = true; } }
	}

	public override Material material
	{
		get { return mMat; }
		set { if (mMat != value) { mMat = value; mChanged = true; } }
	}

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			return mMat != null ? mMat.mainTexture : null;
		}
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Scales the widget to the texture's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null)
		{
			Vector3 scale = transform.localScale;
			scale.x = tex.width * uvRect.width;
			scale.y = tex.height * uvRect.height;
			scale.z = 1f;
			transform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
