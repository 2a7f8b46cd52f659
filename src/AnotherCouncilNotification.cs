/*
 * Shows a fading notification panel through one static instance. Awake stores the most recently
 * woken component and hides the panel. The static Show then runs a coroutine on that instance that
 * fades the listed widgets in, holds them, fades them out and hides the panel. Show does nothing
 * until some instance has run Awake.
 */
using UnityEngine;
using System.Collections;


public class AnotherCouncilNotification : MonoBehaviour
{
	private static AnotherCouncilNotification m_Instance;

	public GameObject m_Parent;

	public UIWidget[] m_WidgetsToFade;

	public float m_FadeInTime = 0.5f;
	public float m_DisplayTime = 3.0f;
	public float m_FadeOutTime = 1.0f;

	void Awake()
	{
		m_Instance = this;

		m_Parent.SetActive(false);
	}

	[ContextMenu("Test Show")]
	public void TestShow()
	{
		Show();
	}

	IEnumerator _Show()
	{
		// Alpha is zeroed before the parent is activated, so the panel does not appear for a frame
		// with the alpha left from the last fade-out.
		SetAllWidgetAlpha(0.0f);

		m_Parent.SetActive(true);

		float _Timer = 0.0f;
		float _Percent = 0.0f;
		while(_Timer < m_FadeInTime)
		{
			// With a 0.5 s fade-in, a timer of 0.25 gives alpha 0.5. The loop exits before
			// reaching 1, so the line after it sets full alpha exactly.
			_Percent = _Timer / m_FadeInTime;
			SetAllWidgetAlpha(_Percent);

			_Timer += Time.deltaTime;
			yield return null;
		}
		SetAllWidgetAlpha(1.0f);

		_Timer = 0.0f;
		while(_Timer < m_DisplayTime)
		{
			_Timer += Time.deltaTime;
			yield return null;
		}

		_Timer = 0.0f;
		_Percent = 0.0f;
		while(_Timer < m_FadeOutTime)
		{
			_Percent = _Timer / m_FadeOutTime;
			SetAllWidgetAlpha(1.0f - _Percent);

			_Timer += Time.deltaTime;
			yield return null;
		}

		m_Parent.SetActive(false);
	}

	private void SetAllWidgetAlpha(float a_Alpha)
	{
		if(m_WidgetsToFade != null)
		{
			for(int i = 0; i < m_WidgetsToFade.Length; ++i)
			{
				if(m_WidgetsToFade[i] != null)
				{
					m_WidgetsToFade[i].alpha = a_Alpha;
				}
			}
		}
	}

	public static void Show()
	{
		if(m_Instance != null)
		{
			// Each call starts its own coroutine, so calls made close together run side by side on
			// the same widgets.
			m_Instance.StartCoroutine(m_Instance._Show());
		}
	}
}
