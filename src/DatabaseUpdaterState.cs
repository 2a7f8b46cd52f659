/*
 * Names the steps of a database update in declared order, from idle through loading local and
 * server data and downloading files to complete.
 */
using UnityEngine;

public enum DatabaseUpdaterState
{
	Idle,
	LoadingLocalUpdateDatabase,
	LoadingServerUpdateDatabase,
	DownloadingFiles,
    Complete
};
