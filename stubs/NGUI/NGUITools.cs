// Stand-in for the NGUI 2.x UI plug-in (NGUITools): helpers for sounds, children, activation and cameras.
// PlaySoundManualVolume is this project's addition (plays at the volume given, without the UI sound volume).
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>The listener UI sounds play at (src/ sets it when the scene's listener changes).</summary>
	public static AudioListener mListener;

	static float mGlobalVolume = 1f;
	static bool mLoaded;

	/// <summary>The UI sound volume, kept in the player's preferences as "Sound".</summary>
	public static float soundVolume
	{
		get
		{
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return PlaySound(clip, volume, 1f);
	}

	/// <summary>Plays the clip once at the listener, at volume x the UI sound volume.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		return PlaySoundManualVolume(clip, volume * soundVolume, pitch);
	}

	/// <summary>Plays the clip once at the listener at exactly the given volume.</summary>
	public static AudioSource PlaySoundManualVolume(AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f)
			return null;
		if (mListener == null || !mListener.enabled || !mListener.gameObject.activeInHierarchy)
		{
			mListener = null;
			foreach (AudioListener l in Object.FindObjectsOfType<AudioListener>())
			{
				if (l.enabled && l.gameObject.activeInHierarchy)
				{
					mListener = l;
					break;
				}
			}
			if (mListener == null)
			{
				Camera cam = Camera.main;
				if (cam != null)
					mListener = cam.gameObject.AddComponent<AudioListener>();
			}
		}
		if (mListener == null)
			return null;
		AudioSource source = mListener.GetComponent<AudioSource>();
		if (source == null)
			source = mListener.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}

	/// <summary>Text without NGUI's colour tags ([RRGGBB] and [-]).</summary>
	public static string StripSymbols(string text)
	{
		if (text == null)
			return null;
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 2;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6))
				{
					i += 7;
					continue;
				}
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; i++)
		{
			char c = s[i];
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
				return false;
		}
		return true;
	}

	/// <summary>A new empty child of the parent, on its layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A copy of the prefab as a child of the parent, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		return comp;
	}

	/// <summary>The component of type T on the object or the nearest object above it.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	/// <summary>The camera that draws the layer: a UI camera's first, else any active camera whose mask has it.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uic in UICamera.list)
		{
			Camera c = uic != null ? uic.cachedCamera : null;
			if (c != null && (c.cullingMask & mask) != 0)
				return c;
		}
		foreach (Camera c in Object.FindObjectsOfType<Camera>())
			if ((c.cullingMask & mask) != 0)
				return c;
		return null;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	/// <summary>Sends the message to every object in the scene that has a receiver for it.</summary>
	public static void Broadcast(string funcName)
	{
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	public static void Broadcast(string funcName, object param)
	{
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static void Destroy(Object obj)
	{
		if (obj != null)
			Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
			Object.DestroyImmediate(obj);
	}
}
