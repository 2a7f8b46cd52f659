/*
 * Static facade over Unity's Application class, with most members passing straight through. It
 * adds scene loading that goes through an asset bundle step or a blank scene. LoadLevel(string)
 * stores the target name and asks the bundle manager to prepare that scene's bundles. The
 * manager's callback then closes any loading screen, pauses the network message queue for two
 * multiplayer levels and loads the scene. loadedLevelName keeps its own cached name, so callers
 * still get a value when Unity reports none.
 */
using UnityEngine;

public class JALVIBEXApplication
{
	/// <summary>
	/// Written by LoadLevel(string) and read later in the bundle callback, so a second call before
	/// the callback replaces the first name.
	/// </summary>
	private static string m_NextLevelToLoad;
	/// <summary>
	/// -1 means no loading screen is open. Any value of 0 or more is an ID from
	/// LoadingScreen.ShowLoadingScreen that the callback must close.
	/// </summary>
	private static int m_LoadingScreenID = -1;

	public static bool isPlaying
	{
get{
			return Application.isPlaying;
}
	}

	public static int loadedLevel
	{
get{
			return Application.loadedLevel;
}
	}

	private static string m_LoadedLevelName;
	/// <summary>
	/// Returns Unity's current name when it is non-empty and remembers it. Otherwise it falls back
	/// to the last remembered name, which the bundle callback and LoadLevelThroughBlank also set.
	/// Example: after LoadLevelThroughBlank("A") the cache holds "scBlank", so an empty report from
	/// Unity still yields "scBlank".
	/// </summary>
	public static string loadedLevelName
	{
get {
			string loaded = Application.loadedLevelName;
			if(!string.IsNullOrEmpty(loaded))
			{
				m_LoadedLevelName = loaded;
			}
			return m_LoadedLevelName;
		}
	}

	public static bool isLoadingLevel
	{
get{
			return Application.isLoadingLevel;
}
	}

	public static int levelCount
	{
get{
			return Application.levelCount;
}
	}

	public static int streamedBytes
	{
get{
			return Application.streamedBytes;
}
	}
		  
	public static bool isEditor
	{
get{
			return Application.isEditor;
}
	}

	public static bool isWebPlayer
	{
get{
			return Application.isWebPlayer;
}
	}

	public static RuntimePlatform platform
	{
get{
			return Application.platform;
}
	}
	
	public static bool runInBackground
	{
get{
			return Application.runInBackground;
}

set{
			Application.runInBackground = value;
}
	}

	public static string dataPath
	{
get{
			return Application.dataPath;
}
	}

	public static string streamingAssetsPath
	{
get{
			return Application.streamingAssetsPath;
}
	}

	public static string persistentDataPath
	{
get{
			return Application.persistentDataPath;
}
	}
	
	public static string temporaryCachePath
	{
get{
			return Application.temporaryCachePath;
}
	}

	public static string srcValue
	{
get{
			return Application.srcValue;
}
	}

	public static string absoluteURL
	{
get{
			return Application.absoluteURL;
}
	}

	public static string unityVersion
	{
get{
			return Application.unityVersion;
}
	}

	public static bool webSecurityEnabled
	{
		get{
			return Application.webSecurityEnabled;
		}
	}
	
	public static int targetFrameRate
	{
get{
			return Application.targetFrameRate;
}
set{
			Application.targetFrameRate = value;
}
	}

	public static SystemLanguage systemLanguage
	{
get{
			return Application.systemLanguage;
}
	}

	public static ThreadPriority backgroundLoadingPriority
	{
get{
			return Application.backgroundLoadingPriority;
}
set{
			Application.backgroundLoadingPriority = value;
}
	}

	public static NetworkReachability internetReachability
	{
get{
			return Application.internetReachability;
}
	}

	public static bool genuine
	{
get{
			return Application.genuine;
}
	}

	public static bool genuineCheckAvailable
	{
get{
			return Application.genuineCheckAvailable;
}
	}
                
	public static void Quit()
	{
		Application.Quit();
	}
	
	public static void CancelQuit()
	{ 
		Application.CancelQuit();
	}

	public static void LoadLevel(string name)
	{
		m_NextLevelToLoad = name; // Used in response to asset bundle download.
		// The callback is handed to the manager, which decides when it runs. The actual scene
		// change happens there, not in this method.
		bool bundlesLoading = jalvibexAssetBundleManager.m_Instance.LoadAssetBundlesForScene(name, AssetBundlesDownloadedForLoadLevel);

		// If asset bundles need to be downloaded, hook into below event
		if (!bundlesLoading)
		{			
			// The ID is stored so AssetBundlesDownloadedForLoadLevel can close this screen later.
			// Subscribing the manager's progress handler lets the screen show bundle progress.
			m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles, null, null);		
			LoadingScreen.LoadingProgress += jalvibexAssetBundleManager.m_Instance.AssetBundleLoadingProgress;
		}
	}

	static void AssetBundlesDownloadedForLoadLevel(bool success)
	{		
		if(m_LoadingScreenID >= 0)
		{
			LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
			m_LoadingScreenID = -1;
		}
		
		// Custom case for multiplayer levels, where we don't want to auto-load network messages from the lobby...
		if( m_NextLevelToLoad == "Multiplayer01" || m_NextLevelToLoad == "Multiplayer03" )
		{
			PhotonNetwork.isMessageQueueRunning = false;
		}
		

		// The cache is updated before Unity loads, so loadedLevelName reports the new scene during
		// the transition. The pending name is cleared afterwards, so a later callback cannot reuse
		// it.
		m_LoadedLevelName = m_NextLevelToLoad;
		Helper.UpdateLevelBeingLoaded(m_LoadedLevelName); 
		Application.LoadLevel(m_NextLevelToLoad);
		m_NextLevelToLoad = null;
	}
	
	public static void LoadLevel(int index)
	{
		Application.LoadLevel(index);
	}
		
	public static void LoadLevelAsync(string levelName)
	{
		Application.LoadLevelAsync(levelName);
	}
	
	public static void LoadLevelAsync(int index)
	{
		Application.LoadLevelAsync(index);
	}
	
	public static void LoadLevelAdditiveAsync(string levelName)
	{
		Application.LoadLevelAdditiveAsync(levelName);
	}
	
	public static void LoadLevelAdditiveAsync(int index)
	{
		Application.LoadLevelAdditiveAsync(index);
	}
	
	public static void LoadLevelAdditive(string name)
	{
		Application.LoadLevelAdditive(name);
	}
	
	public static void LoadLevelAdditive(int index)
	{
		Application.LoadLevelAdditive(index);
	}

	public static float GetStreamProgressForLevel(string levelName)
	{
		return Application.GetStreamProgressForLevel(levelName);
	}
	
	public static float GetStreamProgressForLevel(int levelIndex)
	{
		return Application.GetStreamProgressForLevel(levelIndex);
	}
	
	public static bool CanStreamedLevelBeLoaded(string levelName)
	{
		return Application.CanStreamedLevelBeLoaded(levelName);
	}
	
	public static bool CanStreamedLevelBeLoaded(int levelIndex)
 	{
		return Application.CanStreamedLevelBeLoaded(levelIndex);
	}

	public static void CaptureScreenshot(string filename, int superSize = 0)
	{
		Application.CaptureScreenshot(filename, superSize);
	}

	public static void ExternalCall(string functionName, params object[] args)
	{
		Application.ExternalCall(functionName, args);
	}
	
	public static void ExternalEval(string script)
	{
		Application.ExternalEval(script);
	}
	
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
	
	public static void RegisterLogCallback(Application.LogCallback handler)
	{				
		Application.RegisterLogCallback(handler);
	}
	
	public static void RegisterLogCallbackThreaded(Application.LogCallback handler)
	{
		Application.RegisterLogCallbackThreaded(handler);
	}
	
	public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
	{		
		return Application.RequestUserAuthorization(mode);
	}
	
	public static bool HasUserAuthorization(UserAuthorization mode)
	{
		return Application.HasUserAuthorization(mode);
	}

	/// <summary>
	/// This class only ever sets it to true; clearing it is left to callers.
	/// </summary>
	public static bool isInBlankScene
	{
		get;
		set;
	}

	public static string levelToLoadAfterBlank
	{
		get;
		set;
	}

	/// <summary>
	/// The dungeon level keeps LoadingScreen's split download-and-setup progress bar setting
	/// unchanged; every other name turns it off. The cache is set to "scBlank" so loadedLevelName
	/// matches the scene actually loading, while the real target waits in levelToLoadAfterBlank.
	/// </summary>
	public static void LoadLevelThroughBlank(string name)
	{
		if( name != "scGameLevel_Dungeon" )
		{
			LoadingScreen.m_SplitProgressBarWithDownloadAndSetup = false;
		}

		levelToLoadAfterBlank = name;
		m_LoadedLevelName = "scBlank";
		Application.LoadLevel("scBlank");
		isInBlankScene = true;
	}
}
