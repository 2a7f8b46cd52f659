/*
 * Shows the loading screen and updates the databases once a download URL is set. It loads the main
 * menu only after the update has ended and SplashVideoReady has been called, whichever comes last.
 */
using UnityEngine;
using System.Collections;

public class LoadMainMenuWhenReady : MonoBehaviour
{
    private int m_LoadingScreenID = -1;

    #region Monobehaviours
    private IEnumerator Start()
    {
        while(Constants.DownloadURL == null)
        {
            yield return null;
        }

        // Start updating our databases.
        m_LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);
        // On a false return the menu is marked ready at once instead of waiting for
        // DatabaseUpdated.
        if (!DatabaseUpdater.UpdateDatabases(DatabaseUpdated))
        {
            Debug.LogError("Error updating the databases... for some reason...");
            LoadMainMenu();
        }
    }

    void DatabaseUpdated(bool a_Success)
    {
        Debug.Log("Finished updating the databases! Success = [" + a_Success + "].");

        // Load in to the main menu.
        LoadMainMenu();
    }

	bool m_Ready = false;
	public bool m_SplashReady = false;
	
    void LoadMainMenu()
    {
		m_Ready = true;
    }
    
    public void SplashVideoReady()
    {
    	m_SplashReady = true;
    }
    
    void Update()
    {
    	if(!m_Ready || !m_SplashReady)
    		return;
		
		// The loading id is completed once and then set to -1, so later frames skip the notify.
		if(m_LoadingScreenID >= 0)
		{
			LoadingScreen.NotifyLoadingComplete(m_LoadingScreenID);
			m_LoadingScreenID = -1;
		}
		Helper.LoadMainMenu();
	}
	
    #endregion
}
