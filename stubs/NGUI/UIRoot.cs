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

	public Scaling scalingStyle = Scaling.FixedSize;
	public bool automatic;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The height the UI is laid out for.</summary>
	public int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize || (scalingStyle == Scaling.FixedSizeOnMobiles && Application.isMobilePlatform))
				return manualHeight;
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	public float pixelSizeAdjustment
	{
		get { return (float)activeHeight / Mathf.Max(2, Screen.height); }
	}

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
