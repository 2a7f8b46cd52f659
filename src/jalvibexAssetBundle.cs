/*
 * Describes asset bundles and a static table of them, with a cache version number and flags for
 * whether Android main and patch expansion files are required. Each jalvibexAssetBundle records
 * the bundle's name, path and where it is stored, which scenes need it, and its load state.
 * IsNeededForScene and IsDownloaded read that record. The table shown here is empty.
 */
using UnityEngine;

public class jalvibexAssetBundleInfo
{
	public const int		ASSET_BUNDLE_CACHE_VERSION = 1660;

	public const bool		ANDROID_REQUIRES_MAIN_EXTENSION_FILE = true;
	public const bool		ANDROID_REQUIRES_PATCH_EXTENSION_FILE = false;
		
	public static jalvibexAssetBundle[]	ASSET_BUNDLES = new jalvibexAssetBundle[]
	{
	};
	
	// m_BundleIsInAndroidMain						m_BundleIsInAndroidPatch
	// -----------------------------------------    ---------------------------------------
	// Main is YES, Patch is NO: From Bundle lives in Main File.
	// Main is NO,  Patch is YES: From Bundle lives in Patch File.	
}

[System.Serializable]
public class jalvibexAssetBundle
{
	public int		m_BundleID = -1;
	public string	m_BundleName = string.Empty;
	public string	m_BundlePath = string.Empty;
	public bool		m_BundleIsInAndroidMain = false;
	public bool		m_BundleIsInAndroidPatch = false;
	public bool		m_BundleIsResources = false;
	public string[]	m_RequiredForScenes = new string[] { };
	public bool 	m_BundleIsIncludedInPackage;
	public bool 	m_BundleIsBeingDownloaded;
	public AssetBundle m_DownloadedAssetBundle;
	public bool m_BundleDownloadedWithError;

	/// <summary>
	/// When requiredForScenes is null, the field keeps its empty array, so IsNeededForScene then
	/// returns false instead of throwing.
	/// </summary>
	public jalvibexAssetBundle(int a_BundleID, string a_BundleName, string a_BundlePath, 
		bool a_BundleIsInAndroidMain, bool a_BundleIsInAndroidPatch, 
		bool a_BundleIsResources, bool a_BundleIsIncludedInPackage, string[] requiredForScenes = null)
	{
		m_BundleID = a_BundleID;
		m_BundleName = a_BundleName;
		m_BundlePath = a_BundlePath;
		m_BundleIsInAndroidMain = a_BundleIsInAndroidMain;
		m_BundleIsInAndroidPatch = a_BundleIsInAndroidPatch;
		m_BundleIsResources = a_BundleIsResources;
		this.m_RequiredForScenes = requiredForScenes ?? this.m_RequiredForScenes;
	}

	/// <summary>
	/// Also true when only the error flag is set, so a failed load still counts as finished for
	/// anything waiting on it.
	/// </summary>
	public bool IsDownloaded 
	{
		get 
		{
			return m_BundleDownloadedWithError || m_DownloadedAssetBundle != null;
		}
	}

	/// <summary>
	/// Uses an exact, case-sensitive string match and returns on the first hit.
	/// </summary>
	public bool IsNeededForScene (string sceneName)
	{
		foreach (string unitySceneName in this.m_RequiredForScenes)
		{	
			if (unitySceneName == sceneName)
			{
				return true;
			}
		}

		return false;
	}
}
