using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
///
/// The Database Manager for the game Spirit Animals, oh yeah!
/// 
/// </summary>
public class DatabaseManagerSpiritAnimals : MonoBehaviour
{
	public bool m_OverrideInEditor = true;

    /// <summary>
    /// We coalate all databases into one class heheh
    /// </summary>
	public static SpiritAnimalsDatabaseData m_DatabaseData = null;
	public Dictionary<DatabaseUpdateAssetBundleInfo, AssetBundle> m_DatabaseUpdatedAssetBundles = new Dictionary<DatabaseUpdateAssetBundleInfo, AssetBundle>();
    private static List<object> m_ObjectsActivelyUsingDatabase = new List<object>();
    private static bool m_StaticOverrideInEditor = false;

    /// <summary>
    /// We can create something simple that represents the database data in an asset bundle.
    /// This bundle is NEVER deleted and is loaded the moment the database is loaded, fair simple.
    /// </summary>
    private static jalvibexAssetBundle DatabaseLoadedAssetBundle
    {
        get { return new jalvibexAssetBundle(-1, string.Empty, string.Empty, false, false, true, true); }
    }

    /// <summary>
    /// Common Callback Methods
    /// </summary>
    public static event Action OnDatabaseOpened;
    public static event Action OnDatabaseClosed;
    public static event Action OnDatabaseReadyToBeClosed;

    private static void OnDatabaseOpenedEvent()
    {
        if( OnDatabaseOpened != null )
        {
            OnDatabaseOpened();
        }
    }

    private static void OnDatabaseClosedEvent()
    {
        if( OnDatabaseClosed != null )
        {
            OnDatabaseClosed();
        }
    }

    private static void OnDatabaseReadyToBeClosedEvent()
    {
        if( OnDatabaseReadyToBeClosed != null )
        {
            OnDatabaseReadyToBeClosed();
        }
    }

    /// <summary>
    /// Monomethods
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        DatabaseUpdater.DatabaseDownloaded += OnDatabaseDownloaded;
		DatabaseUpdater.AssetBundleLoaded += OnAssetBundleLoaded;

		m_StaticOverrideInEditor = m_OverrideInEditor;
        adv_DialogueManager.ResetSpeakCount();
    }

    void OnDestroy()
    {
        DatabaseUpdater.DatabaseDownloaded -= OnDatabaseDownloaded;
		DatabaseUpdater.AssetBundleLoaded -= OnAssetBundleLoaded;
    }

    private void OnDatabaseDownloaded()
    {
        if( Constants.LOAD_DATABASE_ASYNCHRONOUSLY )
        {
            Debug.Log( "Database Just Downloaded - time to load the database in a background thread..." );
            if( !IsDatabaseOpen() )
            {
                SpiritAnimalsDatabaseData data = new SpiritAnimalsDatabaseData();
                data.LoadDatabasesFromDiskAsync( this, OnDatabaseFinishedLoading );
            }
            else
            {
                Debug.LogError( "Skipping loading the database async because its already open!" );
            }
        }
    }

    private void OnDatabaseFinishedLoading(SpiritAnimalsDatabaseData a_Data)
    {
        Debug.LogWarning( "Woot woot database finished loading async!" );
        m_DatabaseData = a_Data;
        StartCoroutine( FireOnDatabaseOpenedEventDelayed() );
    }

    private IEnumerator FireOnDatabaseOpenedEventDelayed()
    {
		#if UNITY_ANDROID
        EtceteraAndroid.showProgressDialog( "Loading data...", string.Empty );
		#endif
        yield return null;

        try
        {
            OnDatabaseOpenedEvent();
        }
        catch( Exception e )
        {
            Debug.LogError("Database Opened Event exception caught! Exception is: " + e);
        }

		#if UNITY_ANDROID
        EtceteraAndroid.hideProgressDialog();
		#endif
        yield return null;
		#if UNITY_ANDROID
        EtceteraAndroid.hideProgressDialog();
		#endif
    }

	/// <summary>
	/// Occurs when an asset bundle is loaded from "DatabaseUpdater"... we keep track of 'em!
	/// </summary>
	private void OnAssetBundleLoaded(DatabaseUpdateAssetBundleInfo assetBundleDetails, AssetBundle assetBundle)
	{
        bfsResources.AddResourceAssetBundle(assetBundle, DatabaseLoadedAssetBundle);
		m_DatabaseUpdatedAssetBundles[assetBundleDetails] = assetBundle;
	}

    // Static OPEN DATABASE method:
    public static bool IsDatabaseOpen()
    {
        return ( m_DatabaseData != null );
    }

    public static void OpenDatabase()
    {
        if( !IsDatabaseOpen() )
        {
            // YOU ARE NO TSUPPOSED TO DO THIS
            if( Constants.LOAD_DATABASE_ASYNCHRONOUSLY )
            {
                Debug.LogError("You asked to open the database SYNCHRONOUSLY, but the game is not allowing that (async only)! ERROR!");
                return;
            }

            // We need to rip 'em open!
            m_DatabaseData = new SpiritAnimalsDatabaseData();
            if( m_DatabaseData.ImportDatabasesFromDisk() )
            {
                Debug.Log( "Successfully loaded databases from disk!" );
                GC.Collect();
            }
            else
            {
                Debug.LogWarning( "Error when loading databases from disk..." );
            }

            OnDatabaseOpenedEvent();
        }
    }

    public static void NotifyDatabaseBeingUsed(object reference)
    {
        m_ObjectsActivelyUsingDatabase.Add(reference);
    }

    public static void NotifyDatabaseUseComplete(object reference)
    {
        m_ObjectsActivelyUsingDatabase.Remove(reference);

        if( m_ObjectsActivelyUsingDatabase.Count == 0 )
        {
            OnDatabaseReadyToBeClosedEvent();
        }
    }

    public static bool IsDatabaseReadyToBeClosed()
    {
        return m_ObjectsActivelyUsingDatabase.Count == 0;
    }

	// Static CLOSE DATABASE method:
	public static void CloseDatabase()
	{
    }
}
