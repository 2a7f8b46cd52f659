using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DatabaseUpdateDetails
{
    public int m_DatabaseVersion;
    public int m_DatabaseABIndex;

    const string AB_CHAR_REPLACE = "$AB$";
    const string ASSET_BUNDLE_FOLDER = "AssetBundles";
    /// <summary>
    /// Between $DOWNLOADURL$ and $DOWNLOADURL$/bucket_0 we need an extra "/"
    /// </summary>
    public string m_DatabaseDownloadURL = "$DOWNLOADURL$" + "/bucket_" + AB_CHAR_REPLACE + "/";
    public List<DatabaseUpdateAssetBundleInfo> m_DatabaseUpdateAssetBundles = new List<DatabaseUpdateAssetBundleInfo>();

    public static DatabaseUpdateDetails DefaultLocalDatabaseStatus
    {
        get
        { 
            // A fresh record has version 0, index 0 and no bundles. Against any server version
            // above 0 it is out of date.
            DatabaseUpdateDetails default_database_details = new DatabaseUpdateDetails();
            return default_database_details;
        }
    }

    public string DatabaseABString
    {
        get
        {
            // Concatenation turns the index into text, so 3 becomes "3".
            return string.Empty + m_DatabaseABIndex;
        }
    }

    public string FormattedDatabaseDownloadURL
    {
        get
        {
            // With m_DatabaseABIndex 3 and the default URL, this gives "$DOWNLOADURL$/bucket_3/".
            // The placeholder still has to be resolved by the caller.
            return m_DatabaseDownloadURL.Replace(AB_CHAR_REPLACE, DatabaseABString);
        }
    }


    string FormattedAssetBundleDownloadURL
    {
        get
        { 
            // Asset bundles come from a shared bucket instead of the numbered one, for example
            // "$DOWNLOADURL$/bucket_Shared/".
            return m_DatabaseDownloadURL.Replace(AB_CHAR_REPLACE, "Shared");
        }
    }
    public string FormattedDatabaseAssetBundleDownloadURL
    {
        get
        {
            // The URL already ends in "/", so the result is
            // "$DOWNLOADURL$/bucket_Shared/AssetBundles" with no trailing slash.
            return FormattedAssetBundleDownloadURL + ASSET_BUNDLE_FOLDER;
        }
    }
     
    public static string DatabaseFileName
    {
        get { return DatabaseConstants.DATABASE_NAME + DatabaseConstants.TXT_FILE_EXTENSION; }
    }

    public static string DatabaseAssetBundleFileName
    {
        get { return DatabaseConstants.DATABASE_NAME; }
    }

    public static string UpdateFileName
    {
        get { return "DatabaseUpdate" + DatabaseConstants.JSON_FILE_EXTENSION; }
    }

    public string EditorDatabaseVersionFolder
    {
        // The save folder already ends in "/", so this path contains "//" before "bucket_".
        get { return DatabaseConstants.EDITOR_DATABASE_JSON_OUTPUT_SAVE_FOLDER + "/bucket_" + m_DatabaseABIndex + DatabaseConstants.BucketSubFolderForPlatform + "/"; }
    }

    /// <summary>
    /// Checks the database version to see if the local database is up to date compared to the server database.
    /// </summary>
    /// <param name="localDatabaseDetails">The local database details file</param>
    /// <param name="serverDatabaseDetails">The server database details file</param>
    /// <returns><c>true</c>, if version is up to date, <c>false</c> otherwise.</returns>
    public static bool IsLocalDatabaseVersionUpToDate(DatabaseUpdateDetails localDatabaseDetails, DatabaseUpdateDetails serverDatabaseDetails)
    {
        //If the server database version is 0, then we didn't set a version number in the server database update file or are
        //forcing a non-update with a 0.  Therefore we can just assume our version is up to date and we can do nothing.
        if (serverDatabaseDetails.m_DatabaseVersion == 0)
        {
            return true;
        }

        //We need to return true if our database version is greater than or equal to the servers number.
        return localDatabaseDetails.m_DatabaseVersion >= serverDatabaseDetails.m_DatabaseVersion;
    }

    public DatabaseUpdateAssetBundleInfo GetAssetBundleFromTag(string assetBundleTag)
    {
        foreach (DatabaseUpdateAssetBundleInfo assetBundle in m_DatabaseUpdateAssetBundles)
        {
            if (assetBundle.m_AssetBundleTag == assetBundleTag)
            {
                // If tags repeat, only the first matching entry is ever returned or merged.
                return assetBundle;
            }
        }
        return null;
    }

    /// <summary>
    /// If there is an asset bundle with the given tag, this function will return the version number,
    /// otherwise it will return a -1.
    /// </summary>
    /// <param name="assetBundleTag">The Asset Bundle Tag string</param>
    /// <returns>The version number of the specified Asset Bundle from the database.</returns>
    public int GetAssetBundleVersionNumber(string assetBundleTag)
    {
        DatabaseUpdateAssetBundleInfo assetBundle = GetAssetBundleFromTag(assetBundleTag);
        if (assetBundle != null)
        {
            return assetBundle.m_AssetBundleVersion;
        }
        // -1 sits below any real bundle version, so comparisons treat an unlisted bundle as the
        // oldest possible.
        return -1;
    }

    /// <summary>
    /// Checks the database version to see if the local asset bundle is up to date compared to the server asset bundle.
    /// </summary>
    /// <param name="localDatabaseDetails">The local asset bundle information loaded from the local update file</param>
    /// <param name="serverDatabaseDetails">The server asset bundle information loaded from the local update file</param>
    /// <param name="assetBundleName">The name of the Asset Bundle to request version numbers for</param>
    /// <returns><c>true</c>, if version is up to date, <c>false</c> otherwise.</returns>
    public static bool IsLocalAssetBundleVersionUpToDate(DatabaseUpdateDetails localDatabaseDetails, DatabaseUpdateDetails serverDatabaseDetails, string assetBundleName)
    {
        int localDatabaseVersion = localDatabaseDetails.GetAssetBundleVersionNumber(assetBundleName);
        int serverDatabaseVersion = serverDatabaseDetails.GetAssetBundleVersionNumber(assetBundleName);
        // If the bundle is absent from both records, -1 >= -1 counts as up to date. If it is
        // absent locally but listed on the server, it is out of date. If it is listed locally but
        // not on the server, it counts as up to date.
        return localDatabaseVersion >= serverDatabaseVersion;
    }

    public static DatabaseUpdateDetails MergeDatabases(DatabaseUpdateDetails first, DatabaseUpdateDetails second)
    {
        DatabaseUpdateDetails merged_database = new DatabaseUpdateDetails();
        // The first record's version and URL win whenever the second record's version is 0 or not
        // above the first's. This is also true when both versions are 0.
        if (IsLocalDatabaseVersionUpToDate(first, second))
        {
            merged_database.m_DatabaseVersion = first.m_DatabaseVersion;
            merged_database.m_DatabaseDownloadURL = first.m_DatabaseDownloadURL;
            merged_database.m_DatabaseABIndex = first.m_DatabaseABIndex;
        }
        else
        {
            merged_database.m_DatabaseVersion = second.m_DatabaseVersion;
            merged_database.m_DatabaseDownloadURL = second.m_DatabaseDownloadURL;
            merged_database.m_DatabaseABIndex = second.m_DatabaseABIndex;
        }

        foreach (DatabaseUpdateAssetBundleInfo firstDatabaseInfo in first.m_DatabaseUpdateAssetBundles)
        {
            int firstDatabaseVersion = first.GetAssetBundleVersionNumber(firstDatabaseInfo.m_AssetBundleTag);
            int secondDatabaseVersion = second.GetAssetBundleVersionNumber(firstDatabaseInfo.m_AssetBundleTag);

            DatabaseUpdateAssetBundleInfo newAssetBundle;

            // Ties keep the first record's entry. A tag missing from a record reports -1, so a
            // bundle present in only one record always wins over its absence.
            if (firstDatabaseVersion >= secondDatabaseVersion)
            {
                newAssetBundle = first.GetAssetBundleFromTag(firstDatabaseInfo.m_AssetBundleTag);
            }
            else
            {
                newAssetBundle = second.GetAssetBundleFromTag(firstDatabaseInfo.m_AssetBundleTag);
            }
            if (!merged_database.m_DatabaseUpdateAssetBundles.Contains(newAssetBundle))
            {
                merged_database.m_DatabaseUpdateAssetBundles.Add(newAssetBundle);
            }
        }

        foreach (DatabaseUpdateAssetBundleInfo secondDatabaseInfo in second.m_DatabaseUpdateAssetBundles)
        {
            int firstDatabaseVersion = first.GetAssetBundleVersionNumber(secondDatabaseInfo.m_AssetBundleTag);
            int secondDatabaseVersion = second.GetAssetBundleVersionNumber(secondDatabaseInfo.m_AssetBundleTag);

            DatabaseUpdateAssetBundleInfo newAssetBundle;

            // When the first record wins here, the entry it returns is the one already added in
            // the loop above, and the Contains check keeps it from being added again. When only
            // the second record has the tag, the first reports -1 and the second record's entry is
            // taken.
            if (firstDatabaseVersion >= secondDatabaseVersion)
            {
                newAssetBundle = first.GetAssetBundleFromTag(secondDatabaseInfo.m_AssetBundleTag);
            }
            else
            {
                newAssetBundle = second.GetAssetBundleFromTag(secondDatabaseInfo.m_AssetBundleTag);
            }
            if (!merged_database.m_DatabaseUpdateAssetBundles.Contains(newAssetBundle))
            {
                merged_database.m_DatabaseUpdateAssetBundles.Add(newAssetBundle);
            }
        }

        return merged_database;
    }
}
