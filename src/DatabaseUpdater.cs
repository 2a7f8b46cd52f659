#pragma warning disable 0618 // Disable Obsolete check on WWW and "Cache" methods - we have our own cache system.

// Preprocessor Defines:
// if "DISABLE_CACHE" is defined, we will never try to cache downloaded database files - always download again.
// if "FULL_BUILD" is defined, we will NOT try to download a database from the server - we will just use the one from our Resources.

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will read JSON files from the Resources and also Documents/Library directory of the app and determine
/// if we need to download an updated database or asset bundle files from the server. It will work in conjunction with
/// the LoadingScreen and jalvibexAssetBundleManager classes to make sure that all databases and assets are updated
/// and loaded before allowing the user into the app.
/// </summary>
public class DatabaseUpdater : MonoBehaviour
{
	
	
	/// <summary>
	/// Set by DatabaseFinishedDownloading and reset by CompareDatabaseStatusForUpdates.
	/// LoadPercentage and CheckForDownloadsComplete both read it.
	/// </summary>
	public static bool m_DatabaseDownloaded = false;
	/// <summary>
	/// Raised once per finished bundle coroutine, whether or not it succeeded, so a failed bundle
	/// never stalls completion.
	/// </summary>
	private static int m_AssetBundlesDownloadedCount = 0;
	/// <summary>
	/// Completion needs the downloaded count to reach the size of this list. While it is empty,
	/// only the database flag gates completion.
	/// </summary>
	private static List<string> m_AssetBundleTagsBeingDownloaded = new List<string>();
	
	
	// Private
	private static DatabaseUpdater m_Instance;
	private static DatabaseUpdateDetails m_LocalDatabaseStatus;
	private static DatabaseUpdateDetails m_ServerDatabaseUpdate;
	private static DatabaseUpdaterState m_State;
	/// <summary>
	/// Gives 0.25 of the progress bar to fetching the update file and 0.75 to the actual downloads.
	/// </summary>
	private const float UPDATE_FILE_PERCENTAGE = 0.25f; // update files will only finish  loading in X% of the time, and the actual download will be 1 - X% of the time.
	private static bool m_UpdateInProgress = false;
	private static System.Action<bool> m_CompleteCallback;
	
	// these are active  while databases and bundles are loading, and are not accessible by anyone.
	private static List<WWW> m_ActiveWWWCalls = new List<WWW>();
	
	private static string m_DatabaseABTestName = "Control";
	/// <summary>
	/// -1 means no index is known yet. LoadServerDatabaseFileAsync polls once a second until the
	/// index is no longer -1.
	/// </summary>
	private static int m_DatabaseABIndex = -1;
	private static string m_DatabaseABBucketName = "Control";
	
	// Use this for initialization
	void Awake()
	{
		// Persists across scene loads, so coroutines started on Instance keep running during level
		// changes.
		DontDestroyOnLoad(gameObject);
		m_Instance = this;
	}
	
	/// <summary>
	/// While this stays true, OnApplicationPause returns at once.
	/// </summary>
	private static bool m_FirstCheck = true;
	
	
	// Events called by us.
	public static System.Action<DatabaseUpdateDetails> LocalDatabaseDetailsLoaded;
	public static System.Action<DatabaseUpdateDetails> ServerDatabaseDetailsDownloaded;
	public static System.Action DatabaseDownloaded; // called when we've finished downloading the animal database from the server.
	public static System.Action<DatabaseUpdateAssetBundleInfo, AssetBundle> AssetBundleLoaded;
	
	
	// Events called by us.
	/// <summary>
	/// Called when the local database details object has been loaded. At this point, the StatusString and LoadPercentage strings will have been updated.
	/// </summary>
	/// <param name="localUpdateDetails"></param>
	private static void LocalDatabaseDetailsLoadedEvent(DatabaseUpdateDetails localUpdateDetails)
	{
		if(LocalDatabaseDetailsLoaded != null)
		{
			LocalDatabaseDetailsLoaded(localUpdateDetails);
		}
	}
	
	/// <summary>
	/// Called when the server database file details object has been downloaded. At this point, the StatusString and LoadPercentage strings will have been updated.
	/// </summary>
	/// <param name="serverUpdateDetails"></param>
	private static void ServerDatabaseDetailsDownloadedEvent(DatabaseUpdateDetails serverUpdateDetails)
	{
		if(ServerDatabaseDetailsDownloaded != null)
		{
			ServerDatabaseDetailsDownloaded(serverUpdateDetails);
		}
	}
	
	/// <summary>
	/// Called when the animal database has been downloaded from the server.
	/// </summary>
	private static void DatabaseDownloadedEvent()
	{
		if(DatabaseDownloaded != null)
		{
			DatabaseDownloaded();
		}
	}
	
	/// <summary>
	/// Called when an asset bundle has been loaded - either from the Cache or were freshly downloaded.
	/// </summary>
	private static void AssetBundleLoadedEvent(DatabaseUpdateAssetBundleInfo assetBundleInfo, AssetBundle assetBundleData)
	{
		if(AssetBundleLoaded != null)
		{
			AssetBundleLoaded(assetBundleInfo, assetBundleData);
		}
	}
	
#region Static Properties
	
	public static DatabaseUpdater Instance
	{
		get
		{ 
			return m_Instance;
		}
	}
	
	
	public static string StatusString
	{
		get
		{
			switch(m_State)
			{
			case DatabaseUpdaterState.Idle:
			case DatabaseUpdaterState.LoadingLocalUpdateDatabase:
				return "Loading current status...";
			case DatabaseUpdaterState.LoadingServerUpdateDatabase:
				return "Checking for updates...";	
			case DatabaseUpdaterState.DownloadingFiles:
				return "Downloading data files...";			
			default:
				return "Complete!";
			}
		}
	}
	
	public static float LoadPercentage
	{	
		get
		{
			// Worked values: Idle and LoadingLocal give 0%, and LoadingServer gives 0.25 / 2 =
			// 12.5%.
			if(m_State == DatabaseUpdaterState.Idle || m_State == DatabaseUpdaterState.LoadingLocalUpdateDatabase)
			{
				return 0.0f;
			}
			else if(m_State == DatabaseUpdaterState.LoadingServerUpdateDatabase)
			{
				return UPDATE_FILE_PERCENTAGE/2.0f;
			}
			else
			{
				// Example while downloading: one bundle done plus the database gives 2 / 3, and
				// 0.25 + 0.667 * 0.75 = 0.75, shown as "75%". The divisor is fixed at 3 whatever
				// the real bundle count, so more than two bundles can push the result past 100%.
				float currentProgress = m_AssetBundlesDownloadedCount;
				if(m_DatabaseDownloaded)
				{
					currentProgress++;
				}
				
				float totalProgress = 3.0f;
				
				float loadProgress = 1.0f;
				// This check cannot fail while the total is the constant 3. It only matters if the
				// total is ever computed.
				if(totalProgress != 0.0f)
				{
					loadProgress = currentProgress/totalProgress;
				}
				
				return (UPDATE_FILE_PERCENTAGE + loadProgress * (1.0f - UPDATE_FILE_PERCENTAGE));
			}
		}
	}
	
	public static string LoadPercentageString
	{
		get
		{
			// Rounds to the nearest whole percent, so 0.125 shows as "13%" or "12%" depending on
			// Mathf's banker's rounding. Mathf.RoundToInt rounds .5 to the even number, giving
			// "12%".
			int percentage = Mathf.RoundToInt(LoadPercentage * 100.0f);
			return(percentage + "%");
		}
	}
	 
#endregion
	
	
#region MonoBehaviour Functions
	/// <summary>
	/// Called when a scene is loaded.
	/// </summary>
	/// <param name="level"></param>
	void OnLevelWasLoaded(int level)
	{
	}
	
	void OnApplicationPause(bool paused)
	{
		if(m_FirstCheck)
		{
			return;
		}
	}
	
	/// <summary>
	/// Waits for the delay and then a further 2 seconds before checking. With no internet it ends
	/// without calling back at all.
	/// </summary>
	private IEnumerator CheckForUpdatesSilent(float delay = 2.5f)
	{
		if(delay > 0.0f)
		{
			yield return new WaitForSeconds(delay);
		}
		
		if(InternetConnection.HasInternet())
		{
			Debug.Log("You have internet! Checking for update from the server silently...");
			yield return new WaitForSeconds(2.0f);
			UpdateDatabases(CompleteCallbackSilent);
		}
	}
	
	private void CompleteCallbackSilent(bool success)
	{
		Debug.Log ("Just got complete callback for silent! Success = [" + success + "].");
	}
	
	private IEnumerator DoDatabaseUpdateCheck()
	{
		LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);
		
		// A full build never contacts the server. It reports failure (false) to CompleteCallback
		// only after the bundled database has been copied locally.
		if(jalvibexBuildHelper.HasDefine("FULL_BUILD"))
		{
			Debug.Log("Skipping database server update check as this is a full build!");
			CopyOverResourcesDatabaseToLocalStorage();
			CompleteCallback(false);
			yield break;
		}
		
		// Offline, the loading screen is still closed and the database reopened through
		// CompleteCallback(false).
		if(InternetConnection.HasInternet())
		{
			Debug.Log("You have internet! Checking for update from server...");
			yield return new WaitForSeconds(1.5f);
			UpdateDatabases(CompleteCallback);
		}
		else
		{
			CompleteCallback(false);
		}
	}
	
#endregion
	
	/// <summary>
	/// Closes and reopens the database so that files copied or downloaded into local storage are
	/// the ones read. The loading screen is hidden first.
	/// </summary>
	private static void CompleteCallback(bool success)
	{
		Debug.Log ("Just got complete callback! Success = [" + success + "].");
			
		LoadingScreen.ForciblyHideLoadingScreen();
		DatabaseManagerSpiritAnimals.CloseDatabase();
		DatabaseManagerSpiritAnimals.OpenDatabase();
	}

	/// <summary>
	/// Marking the state Complete turns every later CheckForDownloadsComplete call into a no-op.
	/// The update lock is also released before the callback runs, so the callback may start a new
	/// update.
	/// </summary>
	private static void FireCompleteCallback(bool success)
	{
		m_State = DatabaseUpdaterState.Complete;
		m_UpdateInProgress = false;
		if(m_CompleteCallback != null)
		{
			m_CompleteCallback(success);
		}
	}
	
#region Check For Updates Functions
	/// <summary>
	/// Checks the locally stored database versions file against the embedded one, copies the embedded
	/// database over to local storage where needed and then reports the update as complete.
	/// </summary>
	public static bool UpdateDatabases(System.Action<bool> a_CompleteCallback)
	{
		// Guards against overlapping runs. The flag is cleared only by FireCompleteCallback.
		if(m_UpdateInProgress)
		{
			Debug.LogWarning("Update already in progress - not starting another update...");
			return false;
		}
		
		// The local versions file is reconciled with the embedded one before anything reports
		// completion. That way the callback always sees a local database on disk.
		CheckLocalDatabaseVersionFileAndUpdateIfRequired();
		
		// The callback must be stored before FireCompleteCallback, which reads m_CompleteCallback.
		m_CompleteCallback = a_CompleteCallback;
		
		// Completion is reported synchronously here. The state becomes Complete, so no server
		// check or bundle download is awaited by this method.
		FireCompleteCallback(true);
		DatabaseFinishedDownloading();		
		return true;
	}
	
	private static string Serialize(DatabaseUpdateDetails a_DBUpdateDetails)
	{
		Dictionary<string, object> jsonObject = new Dictionary<string, object>();
		jsonObject["m_DatabaseDownloadURL"] = a_DBUpdateDetails.m_DatabaseDownloadURL;
		jsonObject["m_DatabaseVersion"] = a_DBUpdateDetails.m_DatabaseVersion;
		jsonObject["m_DatabaseABIndex"] = a_DBUpdateDetails.m_DatabaseABIndex;
		
		// Bundles are written as an array of dictionaries in list order. Deserialize reads the
		// same keys back.
		Dictionary<string, object>[] assetBundles = new Dictionary<string, object>[a_DBUpdateDetails.m_DatabaseUpdateAssetBundles.Count];
		for(int x = 0; x < a_DBUpdateDetails.m_DatabaseUpdateAssetBundles.Count; x++)
		{
			DatabaseUpdateAssetBundleInfo curAssetBundle = a_DBUpdateDetails.m_DatabaseUpdateAssetBundles[x];
			Dictionary<string, object> assetBundleJSON = new Dictionary<string, object>();
			assetBundleJSON["m_AssetBundleTag"] = curAssetBundle.m_AssetBundleTag;
			assetBundleJSON["m_AssetBundleURL"] = curAssetBundle.m_AssetBundleURL;
			assetBundleJSON["m_AssetBundleVersion"] = curAssetBundle.m_AssetBundleVersion;
			
			assetBundles[x] = assetBundleJSON;
		}
		
		jsonObject["m_DatabaseUpdateAssetBundles"] = assetBundles;
		
		return JsonHelper.Serialize(jsonObject);
	}
	
	/// <summary>
	/// Deserialize the specified a_JSONText.
	/// </summary>
	/// <param name='a_JSONText'>
	/// A_ JSON text.
	/// </param>
	/// <param name='a_IsRetrying'>
	/// A_ is retrying.
	/// </param>
	private static DatabaseUpdateDetails Deserialize(string a_JSONText, bool a_IsRetrying = false)
	{
		// Missing keys fall back to the defaults of a new DatabaseUpdateDetails, because the last
		// argument is false.
		try
		{
			Dictionary<string, object> jsonDetails = JsonHelper.Deserialize<Dictionary<string, object>>(a_JSONText);
			
			DatabaseUpdateDetails details = new DatabaseUpdateDetails();
			details.m_DatabaseDownloadURL = DatabaseBaseObject.GetValueFromDict<string>(jsonDetails, "m_DatabaseDownloadURL", details.m_DatabaseDownloadURL, false);
			details.m_DatabaseVersion = (int) DatabaseBaseObject.GetLongValueFromDict(jsonDetails, "m_DatabaseVersion", details.m_DatabaseVersion, false);
			details.m_DatabaseABIndex = (int) DatabaseBaseObject.GetLongValueFromDict(jsonDetails, "m_DatabaseABIndex", details.m_DatabaseABIndex, false);
			
			// When the key is absent the list is left empty rather than null. Callers can
			// therefore iterate without a null check.
			Dictionary<string, object>[] assetBundles = DatabaseBaseObject.GetValueFromDict<Dictionary<string, object>[]>(jsonDetails, "m_DatabaseUpdateAssetBundles", null, true);
			details.m_DatabaseUpdateAssetBundles = new List<DatabaseUpdateAssetBundleInfo>();
			if(assetBundles != null)
			{
				for(int x = 0; x < assetBundles.Length; x++)
				{
					Dictionary<string, object> curAssetBundleJSON = assetBundles[x];
					
					DatabaseUpdateAssetBundleInfo assetBundle = new DatabaseUpdateAssetBundleInfo();
					assetBundle.m_AssetBundleTag = DatabaseBaseObject.GetValueFromDict<string>(curAssetBundleJSON, "m_AssetBundleTag", assetBundle.m_AssetBundleTag, false);
					assetBundle.m_AssetBundleURL = DatabaseBaseObject.GetValueFromDict<string>(curAssetBundleJSON, "m_AssetBundleURL", assetBundle.m_AssetBundleURL, false);
					assetBundle.m_AssetBundleVersion = (int) DatabaseBaseObject.GetLongValueFromDict(curAssetBundleJSON, "m_AssetBundleVersion", assetBundle.m_AssetBundleVersion, false);
				
					details.m_DatabaseUpdateAssetBundles.Add(assetBundle);
				}
			}
			
			return details;
		}
		catch(Exception ex)
		{
			// Recursion is at most one level deep. A failure on the retry is rethrown to the
			// caller instead of wiping storage again.
			if(a_IsRetrying)
			{
				throw ex;
			}
			
			// The data file is most likely corrupted - delete it, copy over the database
			// re-read it and deserialize
			LocalStorage.DeleteAllFilesAtPath(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER);
			CopyOverResourcesDatabaseToLocalStorage();
			string localText = LocalStorage.ReadString(DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE);
			return Deserialize(localText, true);
		}
	}
	
	private static void CheckLocalDatabaseVersionFileAndUpdateIfRequired()
	{
		string bestDBUpdateFile = DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE;
		TextAsset embeddedDBUpdateFile = Resources.Load(DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION) as TextAsset;
		
		// The first block may delete the local versions file. The second block then sees it
		// missing and recreates it from the embedded copy, so the order of the two blocks matters.
		if(LocalStorage.HasFileAtPath(bestDBUpdateFile))
		{
			Debug.Log("A database versions file exists at: [" + bestDBUpdateFile + "]! Checking it against the embedded version...");
			try
			{
				// Get the local json and the embedded one and compare. If the embedded one has a newer verion
				// we need to delete the locally stored files since they were outdated!
				string localText = LocalStorage.ReadString(bestDBUpdateFile);
				// Deserialize may itself wipe and recopy local storage if this text does not
				// parse.
				DatabaseUpdateDetails localDatabaseDeets = Deserialize(localText);
				
				Debug.Log("Looking for embedded database file at location: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "]");
				if(embeddedDBUpdateFile == null)
				{
					Debug.LogError("TextAsset NOT loaded from location: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "]!");
				}
				else if(string.IsNullOrEmpty(embeddedDBUpdateFile.text))
				{
					Debug.LogError("TextAsset loaded from location: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "] does not contain valid json!");
				}
				else
				{
					// try and deserialise the database - if not possible, we just need to
					// overwrite the locally stored data anyway!
					DatabaseUpdateDetails resourcesDatabaseDeets = null;
	
					resourcesDatabaseDeets = Deserialize(embeddedDBUpdateFile.text);
					
					// A version of 0 is treated as unreadable, so an embedded file without a valid
					// version never triggers deletion.
					if(resourcesDatabaseDeets == null || resourcesDatabaseDeets.m_DatabaseVersion == 0)
					{
						Debug.LogError("Unable to deserialise data from stored database update file in Resources at: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "]");
					}
					// check version of embedded database and the version of the locally cached one.
					// If the embedded one is NEWER, we remove our locally cached version.
					else if(resourcesDatabaseDeets.m_DatabaseVersion > localDatabaseDeets.m_DatabaseVersion)
					{
						Debug.LogError("Deleting locally stored database update file located at: [" + bestDBUpdateFile + "] has as its version: [" + localDatabaseDeets.m_DatabaseVersion + "] is less than the embedded version: [" + resourcesDatabaseDeets.m_DatabaseVersion + "]");
						LocalStorage.DeleteFileAtPath(bestDBUpdateFile);
					}
					else
					{
						Debug.LogError("Locally stored database update file: [" + bestDBUpdateFile + "] has up to date version: [" + localDatabaseDeets.m_DatabaseVersion + "]");
					}
				}
			}
			catch(Exception ex)
			{
				// Any failure here leaves the local file in place. The check below then skips
				// recopying it.
				Debug.LogError("Error trying to load locally stored database status file from [" + bestDBUpdateFile + "]. Error:\n" + ex.Message);
			}
		}
		
		if(!LocalStorage.HasFileAtPath(DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE))
		{
			Debug.Log("Local database versions file not found! This must be a new install or update of the game, so use the database versions file in the build as the starting version [" + DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE + "]");
			try
			{
				Debug.Log("Attempting to copy embedded resources into locally stored resources directory from file: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "].");
				
				if(embeddedDBUpdateFile == null)
				{
					Debug.LogError("TextAsset NOT loaded from location: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "]!");
				}
				else if(string.IsNullOrEmpty(embeddedDBUpdateFile.text))
				{
					Debug.LogError("TextAsset loaded from location: [" + DatabaseConstants.EMBEDDED_DATABASE_UPDATE_FILE_RESOURCES_LOCATION + "] does not contain valid json!");
				}
				else
				{
					Debug.LogError("Copying embedded resources into locally stored resources directory.");
					// The versions file is written before the split database files are copied.
					LocalStorage.SaveString(DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE, embeddedDBUpdateFile.text);
					
					// copy over the database - this makes sure that when we try and load our json db files, the
					// local database update file has a valid database version number to load.
					// This needs to happen off the download stage on the frist install or update of the game.
					// Normally this would happen on the first level load, but since level loading happens
					// after we read the database update details detailsand process update, it won't get
					// called until after.
					CopyOverResourcesDatabaseToLocalStorage();	
				}
			}
			catch(Exception ex)
			{
				Debug.LogError("Error trying to load locally stored resources. Error:\n" + ex);
			}
		}
		else
		{
			Debug.Log("A database versions file already exists at: [" + DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE + "]!");
		}
	}
	
	private static void LoadLocalDatabaseFile()
	{
		Debug.Log("Loading local database file...");
		
		// Resetting to null means a failed read is detected below and replaced with the default
		// status.
		m_State = DatabaseUpdaterState.LoadingLocalUpdateDatabase;
		
		m_LocalDatabaseStatus = null;
		if(LocalStorage.HasFileAtPath(DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE))
		{
			try
			{
				Debug.Log("Loading local database file from local storage...");
				string localText = LocalStorage.ReadString(DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE);
				m_LocalDatabaseStatus = Deserialize(localText);
			}
			catch(Exception ex)
			{
				Debug.LogError("Error trying to load locally stored database status file from [" + DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE + "]. Error:\n" + ex);
			}
		}
		
		if(m_LocalDatabaseStatus == null)
		{
			Debug.Log("Local database file is still null - defaulting to an empty file...");
			// on Exception or not locally saved, create a default DBUpdate object that will always force a server update
			// when we check to see if an update is needed.
			m_LocalDatabaseStatus = DatabaseUpdateDetails.DefaultLocalDatabaseStatus;
		}

		Debug.Log("Finished loading local database file...");
		LocalDatabaseDetailsLoadedEvent(m_LocalDatabaseStatus);
		
		// This chains straight into the server step, and the server step chains into the
		// downloads. Firing the local-loaded event before it lets listeners see the local details
		// first.
		LoadServerDatabaseFile();
	}
	
	private static void LoadServerDatabaseFile() 
	{
		// starts Coroutine on the DatabaseUpdater GameObject off our Instance object!
		if(Instance != null)
		{
			Instance.StartCoroutine(LoadServerDatabaseFileAsync());
		}
		else
		{
			Debug.LogError("DatabaseManager Instance is null - unable to start coroutine!");
			// Without an Instance there is nothing to run coroutines on, so the update ends as a
			// failure and releases the update lock.
			FireCompleteCallback(false);
		}
	}
	
	/// <summary>
	/// This function sets the name of the AB Test we have enabled for the database.
	/// </summary>
	/// <param name="a_Name">The name of the AB Test enabled.</param>
	public static void SetDatabaseABTestName(string a_Name)
	{
		Debug.Log("Now setting the Database AB Test Name to [" + a_Name + "].");
		m_DatabaseABTestName = a_Name;
	}
	
	/// <summary>
	/// This function sets the AB Index of the database we should be using. This is useful to manually switch
	/// which database you are testing, and having the index saved so it gets correctly reused. For example
	/// if a user was added to AB Test A and the database was updated with new contents for AB Test A, the
	/// AB Index changes, the database server switches them to AB Test Control, and then switches them back
	/// to AB Test A and they will see the new database.
	/// </summary>
	/// <param name="a_Index">The AB Index to use.</param>
	public static void SetDatabaseABIndex(int a_Index)
	{
		Debug.Log("Now setting the Database AB Index to [" + a_Index + "]!");
		m_DatabaseABIndex = a_Index;
	}
	
	/// <summary>
	/// Sets the name of the bucket associated with the current test. This also needs to be synced up to the current a/b test name
	/// also.
	/// </summary>
	/// <param name="a_Name">The name of the bucket belonging to the current a/b test</param>
	public static void SetDatabaseABBucketName(string a_Name)
	{
		Debug.Log("Now setting the Database AB Bucket Name to [" + a_Name + "].");
		m_DatabaseABBucketName = a_Name;
	}
	
	/// <summary>
	/// Gets the name of the current a/b test - from the current room's properties if it has one, otherwise the stored name.
	/// </summary>
	public static string GetDatabaseABTestName()
	{
			// Room properties take priority over values set through the setters. The stored name
			// applies only outside a room or when the key is absent.
			if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("TestName") )
			{
				return PhotonNetwork.room.customProperties["TestName"].ToString();
			} 

		return m_DatabaseABTestName;
	}

	public static int GetDatabaseABIndex()
	{
			if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("BucketNum") )
			{
				// Hard cast: the room value must be boxed as an int, or this throws
				// InvalidCastException.
				return (int)PhotonNetwork.room.customProperties["BucketNum"];
			}
		return m_DatabaseABIndex;
	}
	
	public static string GetDatabaseABBucketName()
	{
			if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("BucketName") )
			{
				return PhotonNetwork.room.customProperties["BucketName"].ToString();
			} 

		return m_DatabaseABBucketName;
	}
	
	private static IEnumerator LoadServerDatabaseFileAsync()
	{
		// Both branches set the index to 1. The stored index is therefore never -1 below unless
		// the room's BucketNum overrides it.
		if(!Helper.IsUsingServer)
		{
			SetDatabaseABIndex(1);
		}
		else
		{
			SetDatabaseABIndex(1);	
		}
		int databaseABIndex = DatabaseUpdater.GetDatabaseABIndex();
		// Waits for as long as the room reports -1 for BucketNum, with no timeout.
		while(databaseABIndex == -1)
		{
			yield return new WaitForSeconds(1.0f);
			databaseABIndex = DatabaseUpdater.GetDatabaseABIndex();
		}
		string databaseURLToLoad = DatabaseConstants.GetServerDatabaseUpdateFileForABIndex(databaseABIndex);
		databaseURLToLoad = Constants.GetActualDownloadURL(databaseURLToLoad);
		Debug.Log("Loading server database file from [" + databaseURLToLoad + "]...");
		
		// Load the latest database file from the server
		m_State = DatabaseUpdaterState.LoadingServerUpdateDatabase;
		WWW www = new WWW(databaseURLToLoad);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			try
			{
				string serverText = www.text;
				Debug.Log ("Parsing json text for server database file... Text:\n" + serverText);
				// Deserialize may wipe and recopy local storage on bad JSON before retrying. Only
				// a second parse failure lands in the catch below.
				m_ServerDatabaseUpdate = Deserialize(serverText);
				
				Debug.Log("Finished loading server database file...");
				ServerDatabaseDetailsDownloadedEvent(m_ServerDatabaseUpdate);
				
				CompareDatabaseStatusForUpdates();

			}
			catch(Exception ex)
			{
				Debug.LogError("Error parsing json text from server database update file from URL [DATABASE]. Error is:\n" + ex + "\nText is:\n" + www.text);
				// On any server failure the bundled database is copied locally so the game still
				// has data, and the update ends as failed.
				CopyOverResourcesDatabaseToLocalStorage();
				FireCompleteCallback(false);
			}
		}
		else
		{
			Debug.LogError("Error downloading server database file from [" + databaseURLToLoad + "]. Error:\n" + www.error);
			CopyOverResourcesDatabaseToLocalStorage();
			FireCompleteCallback(false);
		}
	}
#endregion
	
#region Download And Cache Databases Functions
	
	private static void CompareDatabaseStatusForUpdates()
	{
		Debug.Log("Comparing database status for updates...");
		// The flag and the counter are reset so progress and completion track only this run's
		// downloads.
		m_DatabaseDownloaded = false;
		m_AssetBundlesDownloadedCount = 0;
		
		// The DownloadingFiles state switches LoadPercentage to the download formula starting at
		// 25%.
		m_State = DatabaseUpdaterState.DownloadingFiles;
		
		// see if we need to update the inmaind databasse
		DownloadAndCacheDatabase(m_LocalDatabaseStatus, m_ServerDatabaseUpdate);

		// now handle the asset bundles!
		SaveAssetBundleDetails(m_LocalDatabaseStatus, m_ServerDatabaseUpdate);

		// Covers the case where nothing needed downloading. The database flag may already be set
		// and no bundle coroutines are pending.
		CheckForDownloadsComplete();
	} 
	
	/// <summary>
	/// Adds one unit of total per active request plus that request's 0..1 progress. Example: two
	/// requests at 0.5 and 1.0 add 1.5 to current and 2 to total.
	/// </summary>
	private static void DatabaseDownloadingProgress(ref float currentProgress, ref float totalProgress)
	{
		foreach(WWW www in m_ActiveWWWCalls)
		{
			currentProgress += www.progress;
			totalProgress += 1.0f;
		}
	}
	
	private static void DownloadAndCacheDatabase(DatabaseUpdateDetails a_LocalDatabaseDetails, DatabaseUpdateDetails a_ServerDatabaseDetails) 
	{
		// Server Has Newer Database Than Local Cache! Download the latest database file.
		if(!DatabaseUpdateDetails.IsLocalDatabaseVersionUpToDate(a_LocalDatabaseDetails, a_ServerDatabaseDetails))
		{
			Debug.Log("Server database is newer than local copy! Downloading now from [" + a_ServerDatabaseDetails.m_DatabaseDownloadURL + "].");
			// The download completes asynchronously. Completion is re-checked when the coroutine
			// ends.
			Instance.StartCoroutine(DownloadAndSaveDatabase(a_ServerDatabaseDetails.m_DatabaseDownloadURL));
		}	
		// NO NEED FOR DOWNLOAD - Local is up to date!
		else
		{
			Debug.Log("Local database is up to date! Loading it up from resources...");
			CopyOverResourcesDatabaseToLocalStorage();	
			// CopyOverResourcesDatabaseToLocalStorage already marks the database finished. This
			// second call is a no-op because of the flag.
			DatabaseFinishedDownloading();

		}
	}

	private static void CopyOverResourcesDatabaseToLocalStorage()
	{
		Debug.LogError("Copying over resources DB to local storage at location [" + DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + "].");
		
		// First check if our file is already copied over - if it isn't, that means we are installing the client for the first time
		// so we need to do this!

		//This ensures that the db in Resources gets copied into the download folder after an
		//update - otherwse there are FileNotFoundCuases.
		string lastSavedDBVersion = PlayerPrefs.GetString("LastSavedDBVersion", "0");
		if(lastSavedDBVersion != "1.6.6")
		{
			//Cached DB version is different than the one in this build, so just delete
			//all of the cached files and copy a new set from the build to be safe.
			LocalStorage.DeleteAllFilesAtPath(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER);
			PlayerPrefs.SetString("LastSavedDBVersion", "1.6.6");
		}
		// A copy happens when the folder is empty or the contents index file is missing. Otherwise
		// existing local files, including downloaded ones, are kept.
		if(LocalStorage.GetAllFilesAtPath(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER).Length == 0
			|| !LocalStorage.HasFileAtPath(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME))
		{
			Debug.Log("This is the first time loading in the database - copying split files from Resources to local storage for caching...");
			
			// First get the list of files to save
			string dbContainsTextAssetResourcesLocation = DatabaseConstants.LOCAL_DATABASE_SPLIT_RESOURCES_FOLDER + "/" + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME.Replace(".txt", string.Empty);
			TextAsset dbContainsTextAsset = Resources.Load<TextAsset>(dbContainsTextAssetResourcesLocation);
			if(dbContainsTextAsset != null)
			{
				LocalStorage.SaveString(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME, dbContainsTextAsset.text);
				
				// The index file is a JSON list of file names without extension. Each one is
				// loaded from Resources and saved locally with ".txt" appended.
				IList<string> allFileNames = JsonHelper.Deserialize<IList<string>>(dbContainsTextAsset.text);
				for(int x = 0; x < allFileNames.Count; x++)
				{
					string curDBFileName = allFileNames[x];
					string curDBResourcesLocation = DatabaseConstants.LOCAL_DATABASE_SPLIT_RESOURCES_FOLDER + "/" + curDBFileName;
					
					TextAsset curDBTextAsset = Resources.Load<TextAsset>(curDBResourcesLocation);
					
					if(curDBTextAsset != null)
					{
						LocalStorage.SaveString(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + curDBFileName + ".txt", curDBTextAsset.text);
						// The reference is dropped and collected after each file so large text
						// assets are not all held in memory together.
						curDBTextAsset = null;
						GC.Collect();
					}
					else
					{
						Debug.LogError("DB File name [" + curDBFileName + "] is null in resources directory at [" + curDBResourcesLocation + "]!");
					}
				}
			}
			else
			{ 
				Debug.LogError("Couldnt find split contents text asset!");
			}
		}
		else 
		{
			Debug.Log("Local Database File has already been copied over from Resources to local storage for caching...");
		}
		
		// Runs on every path, including when nothing was copied, so the database counts as
		// available either way.
		DatabaseFinishedDownloading();
	}
	
	/// <summary>
	/// Downloads and SavesDatabase as an AssetBundle from the applicaitons server data host.
	/// This downloads the AssetBundle, extracts the needed text assets, and saves them to local storage
	/// via the LocalStorage.SaveString() function.
	/// </summary>
	/// <param name='databaseURL'>
	/// Database URL.
	/// </param>
	private static IEnumerator DownloadAndSaveDatabase(string databaseURL)
	{
		databaseURL = Constants.GetActualDownloadURL(databaseURL);

		Debug.Log("Database URL = " + databaseURL);
		WWW www = new WWW(databaseURL);
		// Tracked in m_ActiveWWWCalls for progress reporting. Entries are added here but never
		// removed in this class.
		m_ActiveWWWCalls.Add(www);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			Debug.Log ("Finished downloading the database from [" + databaseURL + "]!");
						
			try
			{
				AssetBundle downloadedDBAssetBundle = www.assetBundle;
				
				Debug.Log ("Got asset bundle  from url [" + databaseURL + "], copying all its text files to local storage.");
					// The bundle must contain a text asset named "DatabaseSplitFiles" listing the
					// other asset names.
					TextAsset dbContainsTextAsset = downloadedDBAssetBundle.LoadAsset<TextAsset>("DatabaseSplitFiles");
					if(dbContainsTextAsset != null)
					{
						LocalStorage.SaveString(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + DatabaseConstants.DATABASE_SPLIT_CONTAINS_FILE_NAME, dbContainsTextAsset.text);
						
						IList<string> allFileNames = JsonHelper.Deserialize<IList<string>>(dbContainsTextAsset.text);
						for(int x = 0; x < allFileNames.Count; x++)
						{
							string curDBFileName = allFileNames[x];
							TextAsset textAsset = downloadedDBAssetBundle.LoadAsset(curDBFileName, typeof (TextAsset)) as TextAsset;
							if(textAsset != null)
							{
								LocalStorage.SaveString(DatabaseConstants.LOCAL_DATABASE_STORAGE_FOLDER + curDBFileName + ".txt", textAsset.text);
								textAsset = null;
								//This caused a crash - collecting all garbage prevents that race condition.
								GC.Collect();
							}
							else
							{
								Debug.LogError("DB File name [" + curDBFileName + "] is null in this asset bundle!");
							}
						}
						
						// The database is marked finished only when the index asset exists. A
						// missing index or an exception leaves it unfinished, so
						// CheckForDownloadsComplete will not complete the run.
						DatabaseFinishedDownloading();
					}
					else
					{ 
						Debug.LogError("Main asset is null for asset bundle!");
					}
				
			}
			catch(Exception ex)
			{
				Debug.LogError("Exception trying to get text assets out of the asset bundle! Exception:\n" + ex);
			}
		}
		else
		{
			Debug.LogError ("Error downloading database from URL [" + databaseURL + "] with Error:\n" + www.error);
		}
		
		// Check if done!
		CheckForDownloadsComplete();
	}
#endregion

#region Download And Cache Asset Bundle Functions
	/// <summary>
	/// Saves the asset bundle details sos that the Load Percentage/Status will be correct at the end.
	/// </summary>
	/// <param name="a_LocalDatabaseDetails">Local Database Details.</param>
	/// <param name="a_ServerDatabaseDetails">Server Database Details.</param>
	private static void SaveAssetBundleDetails(DatabaseUpdateDetails a_LocalDatabaseDetails, DatabaseUpdateDetails a_ServerDatabaseDetails)
	{
		DatabaseUpdateDetails mergedDatabase = DatabaseUpdateDetails.MergeDatabases(a_LocalDatabaseDetails, a_ServerDatabaseDetails);
		
		List<jalvibexAssetBundle> assetBundleDataObjects = new List<jalvibexAssetBundle>();
		foreach(DatabaseUpdateAssetBundleInfo curAssetBundleInfo in mergedDatabase.m_DatabaseUpdateAssetBundles)
		{
			string assetBundleURL = curAssetBundleInfo.m_AssetBundleURL;
			// Reduces the URL to its folder, for example "host/bundles/pack.unity3d" becomes
			// "host/bundles/". A URL without any '/' is kept unchanged.
			if(!assetBundleURL.EndsWith("/"))
			{
				int lastSlash = assetBundleURL.LastIndexOf('/');
				if(lastSlash >= 0)
				{
					assetBundleURL = assetBundleURL.Substring(0, (lastSlash+1));
				}
			}
			// -1 is passed as the first constructor argument. The flags mark the bundle as not yet
			// loaded and not server-only.
			jalvibexAssetBundle newAssetBundleData = new jalvibexAssetBundle(-1,
				curAssetBundleInfo.m_AssetBundleTag, // id/name of asset bundle
				assetBundleURL, // host where bundle is obtained
				false, // isOnServerOnly
				false, // isLoaded
				true, //replaceTags == defaults to true, so should be true by default
				false); // includeInStandaloneBuild
			
			assetBundleDataObjects.Add(newAssetBundleData);
		}
		
		// Appends to the shared list without de-duplicating, so every run adds the merged bundles
		// again.
		jalvibexAssetBundleManager.m_Instance.m_AdditionalAssetBundles.AddRange(assetBundleDataObjects);
	}
	
	private static void DownloadAndCacheAssetBundles(DatabaseUpdateDetails a_LocalDatabaseDetails, DatabaseUpdateDetails a_ServerDatabaseDetails)
	{
		// The tag list must be rebuilt before any coroutine starts, because each finishing
		// coroutine compares its count against it.
		m_AssetBundleTagsBeingDownloaded.Clear();
		
		DatabaseUpdateDetails mergedDatabase = DatabaseUpdateDetails.MergeDatabases(a_LocalDatabaseDetails, a_ServerDatabaseDetails);
		foreach(DatabaseUpdateAssetBundleInfo curAssetBundle in mergedDatabase.m_DatabaseUpdateAssetBundles)
		{
			m_AssetBundleTagsBeingDownloaded.Add(curAssetBundle.m_AssetBundleTag);
			m_Instance.StartCoroutine(DownloadAndCacheAssetBundle(curAssetBundle));	
		}
	}
	

	
	/// <summary>
	/// Downloads and caches an asset bundle. This starts a coroutine for each asset bundle - We should
	/// load up to 10 (up to which is the limit of WWW downloads in Unity) at any one time.
	/// </summary>
	/// <param name='assetBundleToUpdate'>
	/// Asset bundle to update.
	/// </param>
	private static IEnumerator DownloadAndCacheAssetBundle(DatabaseUpdateAssetBundleInfo assetBundleToUpdate)
	{
		string assetBundleURL = assetBundleToUpdate.m_AssetBundleURL;
		assetBundleURL = Constants.GetActualDownloadURL(assetBundleURL);
		
		WWW www;
		if(jalvibexBuildHelper.HasDefine("DISABLE_CACHE"))
		{
			www = new WWW(assetBundleURL);
		}
		else
		{
			// Unity's cache reuses a stored bundle for the same URL and version. Raising
			// m_AssetBundleVersion forces a fresh download.
			www = WWW.LoadFromCacheOrDownload(assetBundleURL, assetBundleToUpdate.m_AssetBundleVersion);
		}
		
		m_ActiveWWWCalls.Add(www);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{				
			Debug.Log("Finished downloading asset bundle [" + assetBundleToUpdate.m_AssetBundleTag + "] from URL [" + assetBundleURL + "] Now grabbing the bundle data...!");

			AssetBundle bundle = www.assetBundle;
			
			Debug.Log("Finished grabbing the bundle data out of the asset bundle [" + assetBundleToUpdate.m_AssetBundleTag + "]!");
			AssetBundleLoadedEvent(assetBundleToUpdate, bundle);
		}
		else
		{
			Debug.LogError("Error downloading asset bundle [" + assetBundleToUpdate.m_AssetBundleTag + "] from URL [" + assetBundleURL + "] with Error:\n" + www.error);
		}
		
		m_AssetBundlesDownloadedCount++;
		CheckForDownloadsComplete();
	}
	
	private static void DatabaseFinishedDownloading()
	{
		// Keeps the event to one firing per run. Further calls do nothing until
		// CompareDatabaseStatusForUpdates resets the flag.
		if(!m_DatabaseDownloaded)
		{
			Debug.Log("Finished downloading the database!");
			m_DatabaseDownloaded = true;
			
			DatabaseDownloadedEvent();
		}
	}
	
	private static void AssetBundleFinishedLoading(DatabaseUpdateAssetBundleInfo assetBundleDetails, AssetBundle assetBundle)
	{
		Debug.LogWarning("Got asset bundle update [" + assetBundleDetails.m_AssetBundleTag + "].");
		AssetBundleLoadedEvent(assetBundleDetails, assetBundle);
	}
	
	private static void CheckForDownloadsComplete()
	{
		// After FireCompleteCallback, late-finishing coroutines must not save the versions file or
		// fire the callback a second time.
		if(m_State == DatabaseUpdaterState.Complete)
		{
			return;
		}
		
		if(m_DatabaseDownloaded && m_AssetBundlesDownloadedCount >= m_AssetBundleTagsBeingDownloaded.Count)
		{
			Debug.Log("Finished loading all databases and asset bundles! Game is now up to date! Downloaded the database and " + m_AssetBundlesDownloadedCount + " asset bundles");
			// Save a text file of the currently downloaded files/bundles!
			m_LocalDatabaseStatus = DatabaseUpdateDetails.MergeDatabases(m_LocalDatabaseStatus, m_ServerDatabaseUpdate);
			
			string newDBDetails = Serialize(m_LocalDatabaseStatus);
			
		
			LocalStorage.SaveString(DatabaseConstants.LOCAL_DATABASE_UPDATE_FILE, newDBDetails);
			
			
			FireCompleteCallback(true);
		}
		else
		{
			Debug.Log("Still loading databases and asset bundles... Downloaded database = [" + m_DatabaseDownloaded + "], and " + m_AssetBundlesDownloadedCount + "/" + m_AssetBundleTagsBeingDownloaded.Count + " asset bundles");
		}
	}
#endregion
}

public enum DatabaseUpdaterState
{
	Idle,
	
	LoadingLocalUpdateDatabase,
	LoadingServerUpdateDatabase,
	DownloadingFiles,
	
	Complete,
}
