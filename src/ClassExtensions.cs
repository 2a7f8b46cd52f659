using UnityEngine;
using System.Collections;
using System.Globalization;

/// <summary>
/// Extension helpers on engine classes, also called as plain static methods.
/// </summary>
public static class ClassExtensions
{
	/// <summary>
	/// Reads "#RRGGBB" or "#RRGGBBAA" (the '#' is optional); alpha is 1 when left out, so
	/// "#FF000080" is half-transparent red. The colour it is called on is not used.
	/// </summary>
	public static Color FromHex(this Color a_Color, string a_Hex)
	{
		string hex = a_Hex.TrimStart('#');
		
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = 255;
		
		if (hex.Length >= 8)
		{
			a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		}
		
		return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
	}
	
	/// <summary>
	/// Sets all four channels of the colour in place.
	/// </summary>
	public static void Set(this ref Color a_Color, float a_R, float a_G, float a_B, float a_A)
	{
		a_Color = new Color(a_R, a_G, a_B, a_A);
	}
	
	/// <summary>
	/// The 2D vector in 3D: on the ground plane (x, 0, y) when a_OnGroundPlane is set, else
	/// (x, y, 0). The vector it is called on is not used.
	/// </summary>
	public static Vector3 FromVector2(this Vector3 a_Vector, Vector2 a_Vector2, bool a_OnGroundPlane = false)
	{
		return a_OnGroundPlane ? new Vector3(a_Vector2.x, 0.0f, a_Vector2.y) : new Vector3(a_Vector2.x, a_Vector2.y, 0.0f);
	}
	
	/// <summary>
	/// True when the two values differ by no more than a_Tolerance.
	/// </summary>
	public static bool IsRoughlyEqualTo(this float a_Value, float a_Other, float a_Tolerance = 0.001f)
	{
		return Mathf.Abs(a_Value - a_Other) <= a_Tolerance;
	}
	
	/// <summary>
	/// Depth-first search of every child below a_Parent for an exact name; null when none has it.
	/// </summary>
	public static Transform FindChildRecursive(this Transform a_Parent, string a_Name)
	{
		for (int i = 0; i < a_Parent.childCount; ++i)
		{
			Transform child = a_Parent.GetChild(i);
			
			if (child.name == a_Name)
			{
				return child;
			}
			
			Transform found = FindChildRecursive(child, a_Name);
			if (found != null)
			{
				return found;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// True when the point is in front of the camera and inside its view.
	/// </summary>
	public static bool CanSeePoint(this Camera a_Camera, Vector3 a_Point)
	{
		Vector3 viewportPoint = a_Camera.WorldToViewportPoint(a_Point);
		
		return viewportPoint.z > 0.0f
			&& viewportPoint.x >= 0.0f && viewportPoint.x <= 1.0f
			&& viewportPoint.y >= 0.0f && viewportPoint.y <= 1.0f;
	}
	
	/// <summary>
	/// True when the centre or any corner of the renderer's bounds is in the camera's view. A
	/// missing camera or renderer sees nothing.
	/// </summary>
	public static bool CanSeeRenderer(this Camera a_Camera, Renderer a_Renderer)
	{
		if (a_Camera == null || a_Renderer == null)
		{
			return false;
		}
		
		Bounds bounds = a_Renderer.bounds;
		
		if (CanSeePoint(a_Camera, bounds.center))
		{
			return true;
		}
		
		for (int i = 0; i < 8; ++i)
		{
			Vector3 corner = new Vector3((i & 1) == 0 ? bounds.min.x : bounds.max.x,
										 (i & 2) == 0 ? bounds.min.y : bounds.max.y,
										 (i & 4) == 0 ? bounds.min.z : bounds.max.z);
			if (CanSeePoint(a_Camera, corner))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Plays the animation (cross-fading over a_FadeLength when above 0) and yields until it stops
	/// playing. With QueueMode.CompleteOthers it first waits for what is playing to end.
	/// </summary>
	public static IEnumerator WhilePlaying(this Animation a_Animation, string a_AnimName, float a_FadeLength = 0.0f, QueueMode a_QueueMode = QueueMode.PlayNow)
	{
		if (a_QueueMode == QueueMode.CompleteOthers)
		{
			while (a_Animation.isPlaying)
			{
				yield return null;
			}
		}
		
		if (a_FadeLength > 0.0f)
		{
			a_Animation.CrossFade(a_AnimName, a_FadeLength);
		}
		else
		{
			a_Animation.Play(a_AnimName);
		}
		
		while (a_Animation.IsPlaying(a_AnimName))
		{
			yield return null;
		}
	}
}
