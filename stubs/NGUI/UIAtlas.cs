// Stand-in for the NGUI 2.x UI plug-in (UIAtlas): a named set of sprites on one texture; kept in memory.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public Texture texture
	{
		get { return material != null ? material.mainTexture : null; }
	}

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (Sprite s in sprites)
			if (s.name == name)
				return s;
		return null;
	}

}
