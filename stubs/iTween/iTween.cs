// Stand-in for the iTween plug-in (tweening by a component added to the target): ShakePosition moves the target about
// its place by a shrinking random offset each frame for the given time, then puts it back; Stop(type) ends the tweens of
// that type (e.g. "shake", any letter case) and takes their offset away. The camera fade is a plain stand-in: it keeps
// the fade amount, moving it to the asked value over the given time; nothing is drawn.
using UnityEngine;

public class iTween : MonoBehaviour
{
	const string FadeObjectName = "iTween Camera Fade";

	static GameObject s_CameraFade;
	static float s_CameraFadeAmount;

	string m_Type;
	float m_Duration;
	float m_Elapsed;

	// shake
	Vector3 m_Amount;
	Vector3 m_Offset;
	Vector3 m_LastPosition;

	// camera fade
	float m_FadeFrom;
	float m_FadeTo;

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		if (target == null)
		{
			return;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_Type = "shake";
		tween.m_Amount = amount;
		tween.m_Duration = time;
		tween.m_LastPosition = target.transform.position;
	}

	public static void Stop(string type)
	{
		foreach (iTween tween in FindObjectsOfType<iTween>())
		{
			if (string.Equals(tween.m_Type, type, System.StringComparison.OrdinalIgnoreCase))
			{
				tween.Finish();
			}
		}
	}

	public static GameObject CameraFadeAdd(Texture2D texture)
	{
		if (s_CameraFade == null)
		{
			s_CameraFade = new GameObject(FadeObjectName);
			s_CameraFadeAmount = 0f;
		}
		return s_CameraFade;
	}

	public static void CameraFadeTo(float amount, float time)
	{
		if (s_CameraFade == null)
		{
			return;
		}
		iTween tween = s_CameraFade.AddComponent<iTween>();
		tween.m_Type = "camerafade";
		tween.m_FadeFrom = s_CameraFadeAmount;
		tween.m_FadeTo = amount;
		tween.m_Duration = time;
	}

	void Update()
	{
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed >= m_Duration)
		{
			Finish();
			return;
		}

		float left = 1f - m_Elapsed / m_Duration;
		if (m_Type == "shake")
		{
			Vector3 place = Place();
			m_Offset = new Vector3(Random.Range(-m_Amount.x, m_Amount.x), Random.Range(-m_Amount.y, m_Amount.y), Random.Range(-m_Amount.z, m_Amount.z)) * left;
			m_LastPosition = place + m_Offset;
			transform.position = m_LastPosition;
		}
		else if (m_Type == "camerafade")
		{
			s_CameraFadeAmount = Mathf.Lerp(m_FadeFrom, m_FadeTo, 1f - left);
		}
	}

	/// <summary>
	/// Where the target stands without the shake: when something else moved it since the last frame, its new place.
	/// </summary>
	Vector3 Place()
	{
		Vector3 current = transform.position;
		return current == m_LastPosition ? current - m_Offset : current;
	}

	void Finish()
	{
		if (m_Type == "shake")
		{
			transform.position = Place();
			m_Offset = Vector3.zero;
			m_LastPosition = transform.position;
		}
		else if (m_Type == "camerafade")
		{
			s_CameraFadeAmount = m_FadeTo;
		}
		m_Type = null;
		enabled = false;
		Destroy(this);
	}
}
