// Stand-in for the NGUI 2.x UI plug-in (UIRoot): the top of a UI; keeps its height settings and the list of roots.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public bool automatic;
	public int manualHeight = 720;

	protected virtual void OnEnable()
	{
		if (!list.Contains(this))
			list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}
}
