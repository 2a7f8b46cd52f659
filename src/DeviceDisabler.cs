using UnityEngine;

public class DeviceDisabler : MonoBehaviour 
{
	public bool m_DisableForWebBuild;
	public bool m_DisableForIOS;
	public bool m_DisableForAndroid;

	private void Awake()
	{
		#if UNITY_WEBPLAYER
		if(m_DisableForWebBuild)
		{
			gameObject.SetActive(false);
			return;
		}
		#endif

		#if UNITY_IPHONE
		if(m_DisableForIOS)
		{
			gameObject.SetActive(false);
			return;
		}
		#endif

		#if UNITY_ANDROID
		if(m_DisableForAndroid)
		{
			gameObject.SetActive(false);
			return;
		}
		#endif
	}
}
