/*
 * Keeps the chosen quality tier in SecurePlayerPrefs and maps it to a Unity QualityLevel when
 * ApplySettings runs at Start. IsLowPerformanceDevice returns true, so a first read with no stored
 * key seeds Low. After the loading screen hides in either of two named levels, Low and Medium swap
 * listed shaders on scene renderers. PrevQualityLevel and DidCrashOnce together track whether a
 * tier change is still pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class scrQualitySelector : MonoBehaviour
{
	/// <summary>
	/// Inspector pair: a renderer whose shared material uses m_FromShader is switched to
	/// m_ToShader.
	/// </summary>
	[System.Serializable]
	public class ShaderSwap
	{
		public Shader m_FromShader;
		public Shader m_ToShader;
	}
	
	private const string QUALITY_SETTING_PPREF_KEY = "CurrentQualitySettingSecurePlayerPrefs";
	
	private const string PREV_QUALITY_SETTING_PPREF_KEY = "PreviousQualitySettingSecurePlayerPrefs";
	
	private const string DID_CRASH_ONCE_PPREF_KEY = "DidCrashOncepp";
	
	private static List<object> ultraPerformanceDevices = new List<object>();

	private static List<object> highPerformanceDevices = new List<object>();

	private static List<object> standardPerformanceDevices = new List<object>();

	private static List<object> lowPerformanceDevices = new List<object>();

	private static List<object> iPadDevices = new List<object>();

	private static bool doOnce = true;

	/// <summary>
	/// Static mapping from tier to Unity level, read by ApplySettings.
	/// </summary>
	public static QualityLevel m_Low = QualityLevel.Fast;
	
	public static QualityLevel m_Medium = QualityLevel.Simple;
	
	public static QualityLevel m_High = QualityLevel.Good;
	
	public static QualityLevel m_UltraHigh = QualityLevel.Beautiful;
	
	public ShaderSwap[] m_ShadersToSwapForLowAndMedium = null;
	
	public static bool IsIPadDevice()
    {
        return false;
		
	}

    public static bool IsLowPerformanceDevice()
    {
		return true;
	}

    public static bool IsStandardPerformanceDevice()
    {
		return false;
	}

    public static bool IsHighPerformanceDevice()
    {
		return false;
	}

    public static bool IsUltraHighPerformanceDevice()
    {
		return false;
	}
	
	void Awake()
	{
		LoadingScreen.OnLoadingScreenHidden += HandleOnLoadingScreenHidden;
	}
	
	void HandleOnLoadingScreenHidden () {
		
		string levelName = JALVIBEXApplication.loadedLevelName;
		// Exact scene-name match; other levels keep their shaders.
		if(levelName == "scGameLevel_Dungeon" || levelName == "scGameLevel_Room")
		{
			SwapOutShaders();
		}
	}
	
	void Start()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		ApplySettings(false);
	}
	
	/// <summary>
	/// Each renderer is tested against every pair in array order, so swaps chain. If one pair maps
	/// X to Y and a later pair maps Y to Z, a renderer on X ends on Z in one pass. The change is
	/// made on sharedMaterial, so every renderer sharing that material sees it.
	/// </summary>
	private void SwapOutShaders()
	{
		if(CurrentQualityLevel == JALVIBEXQualityLevel.Low || CurrentQualityLevel == JALVIBEXQualityLevel.Medium)
		{
			if(m_ShadersToSwapForLowAndMedium != null && m_ShadersToSwapForLowAndMedium.Length > 0)
			{
				Renderer[] renderers = GameObject.FindObjectsOfType(typeof(Renderer)) as Renderer[];
				foreach (Renderer r in renderers)
				{
					for (int n = 0; n < m_ShadersToSwapForLowAndMedium.Length; ++n)
					{
						ShaderSwap shaderSwap = m_ShadersToSwapForLowAndMedium[n];
						if(r != null && r.sharedMaterial != null && shaderSwap != null)
						{
							if (r.sharedMaterial.shader == shaderSwap.m_FromShader)
							{
								r.sharedMaterial.shader = shaderSwap.m_ToShader;
							}	
						}
					}			
				}
			}
		}
	}
	
	public static JALVIBEXQualityLevel CurrentQualityLevel
	{
		get
		{	
			// With no stored key the getter writes a device default through the setter, then reads
			// it back.
			if (!SecurePlayerPrefs.HasKey(QUALITY_SETTING_PPREF_KEY))
			{
				doOnce = false;
				
				if(IsLowPerformanceDevice())
				{
					CurrentQualityLevel = JALVIBEXQualityLevel.Low;
				}
				else if(IsStandardPerformanceDevice())
				{
					CurrentQualityLevel = JALVIBEXQualityLevel.Medium;
				}
				else if(IsHighPerformanceDevice())
				{
					CurrentQualityLevel = JALVIBEXQualityLevel.High;
				}
				else if(IsUltraHighPerformanceDevice())
				{
					CurrentQualityLevel = JALVIBEXQualityLevel.Ultra;
				}
			}
			return (JALVIBEXQualityLevel) SecurePlayerPrefs.GetInt(QUALITY_SETTING_PPREF_KEY);
		}
		set
		{
			bool doWeNeedToResetDidCrashOnce = false;
			
			// if we're actually changing it
			if (SecurePlayerPrefs.HasKey(QUALITY_SETTING_PPREF_KEY) && 
				value != (JALVIBEXQualityLevel) SecurePlayerPrefs.GetInt(QUALITY_SETTING_PPREF_KEY))
			{
				// Only a real change of an existing value clears DidCrashOnce; the first write
				// leaves it alone.
				doWeNeedToResetDidCrashOnce = true;
			}
			
			SecurePlayerPrefs.SetInt(QUALITY_SETTING_PPREF_KEY, (int) value);
			
			if (doWeNeedToResetDidCrashOnce)
			{
				DidCrashOnce = false;
			}
		}
	}
	
	public static bool DidCrashOnce
	{
		get
		{
			// Stored in plain PlayerPrefs as 1 or 0; a missing key reads 0, meaning false.
			return PlayerPrefs.GetInt(DID_CRASH_ONCE_PPREF_KEY) == 1;
		}
		set
		{
			PlayerPrefs.SetInt(DID_CRASH_ONCE_PPREF_KEY, value ? 1 : 0);
		}
	}
	
	public static JALVIBEXQualityLevel PrevQualityLevel
	{
		get
		{	
			// With no stored key a device default is returned without being saved; anything not
			// matched earlier falls to Ultra.
			if (!SecurePlayerPrefs.HasKey(PREV_QUALITY_SETTING_PPREF_KEY))
			{
				if(IsLowPerformanceDevice())
				{
					return JALVIBEXQualityLevel.Low;
				}
				else if(IsStandardPerformanceDevice())
				{
					return JALVIBEXQualityLevel.Medium;
				}
				else if(IsHighPerformanceDevice())
				{
					return JALVIBEXQualityLevel.High;
				}
				else
				{
					return JALVIBEXQualityLevel.Ultra;
				}
			}
			return (JALVIBEXQualityLevel) SecurePlayerPrefs.GetInt(PREV_QUALITY_SETTING_PPREF_KEY);
		}
		set
		{
			SecurePlayerPrefs.SetInt(PREV_QUALITY_SETTING_PPREF_KEY, (int) value);
		}
	}
	
	public static bool IsGraphicsChangeInProgress()
	{
		// Prev Low with Current High gives true; Prev High with Current Low gives false, since
		// dropping to Low never counts as pending.
		return (PrevQualityLevel != CurrentQualityLevel) && (CurrentQualityLevel != JALVIBEXQualityLevel.Low);
	}
	
	public static void SetGraphicsChangeCompletedSuccessfully()
	{
		// Marks the pending change as done, so the check above returns false until the tier
		// changes again.
		PrevQualityLevel = CurrentQualityLevel;
		DidCrashOnce = false;
	}
	
	public static void ApplySettings(bool a_UpdatePrev = false)
	{
		
		// Each tier is tested separately against a fresh read of CurrentQualityLevel.
		if(CurrentQualityLevel == JALVIBEXQualityLevel.Low)
		{
			Debug.Log("Quality Level : Low");
			
			QualitySettings.currentLevel = m_Low;
		}
		if(CurrentQualityLevel == JALVIBEXQualityLevel.Medium)
		{
			Debug.Log("Quality Level : Medium");
			
			QualitySettings.currentLevel = m_Medium;
		}
		if(CurrentQualityLevel == JALVIBEXQualityLevel.High)
		{
			Debug.Log("Quality Level : High");
			QualitySettings.currentLevel = m_High;
		}
		if(CurrentQualityLevel == JALVIBEXQualityLevel.Ultra)
		{
			Debug.Log("Quality Level : Ultra");
			QualitySettings.currentLevel = m_UltraHigh;
		}
		
		Debug.Log("Quality Selector: " + QualitySettings.currentLevel.ToString());
	}
}
