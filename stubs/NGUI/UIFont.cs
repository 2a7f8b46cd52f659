// Stand-in for the NGUI 2.x UI plug-in (UIFont): a bitmap font reference with its size; no glyphs are kept.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] int mSize = 16;
	[SerializeField] UIAtlas mAtlas;

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	/// <summary>Height of a line in pixels.</summary>
	public int size
	{
		get { return mSize; }
		set { mSize = value; }
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}
}
