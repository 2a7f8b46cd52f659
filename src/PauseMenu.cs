using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pause stops time and hides m_ThingsToHide; settings does this only outside multiplayer, where
/// chat is hidden instead.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    private DungeonManager m_DungeonManager;

	public List<GameObject> m_ThingsToHide;
	
	public GameObject m_PauseMenuPanel;
	public GameObject m_SettingsPanel;
	public QuestItemList m_QuestItemList;
	
	
	
	// Use this for initialization
    void Start()
    {
        m_DungeonManager = FindObjectOfType(typeof(DungeonManager)) as DungeonManager;
		m_PauseMenuPanel.SetActive(false);
    }
	

	private void Settings ()
	{
        // If the game manager exists then change it's state, otherwise do it manually
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == false)
		{
			if (m_DungeonManager != null)
			{
				m_DungeonManager.ChangeToPauseState();
			}
			else
			{
				scrTimeKeeper.Instance.PauseTime();
			}
		}
		
		// Hide all the UI
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == false)
		{
			foreach (GameObject thingToHide in m_ThingsToHide)
			{
				thingToHide.SetActive(false);
			}
		}

        // Always hide chat window when settings is open
        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
		{
            ChatMP.Instance.HideAllChat(true);
		}


		// Show settings panel
		m_SettingsPanel.SetActive(true);
	}
	
	
	private void UnSettings()
	{
		// If the game manager exists then change it's state, otherwise do it manually
		if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == false)
		{
			if (m_DungeonManager != null)
			{
				m_DungeonManager.ChangeToInMazeState();
			}
			else
			{
				scrTimeKeeper.Instance.ResumeTime();
			}
		}

        // Show chat window again when settings is closed
        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any))
        {
            ChatMP.Instance.HideAllChat(false);
        }

        // Show all the UI
        if (Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Any) == false)
		{
			foreach (GameObject thingToHide in m_ThingsToHide)
			{
				thingToHide.SetActive(true);
			}
		}
		
		// Hide settings panel
		m_SettingsPanel.SetActive(false);
	}

    private void Pause()
    {
        // If the game manager exists then change it's state, otherwise do it manually
		if (m_DungeonManager != null)
		{
        	m_DungeonManager.ChangeToPauseState();
		}
		else
		{
			scrTimeKeeper.Instance.PauseTime();
		}
        
        // Hide all the UI
        foreach (GameObject thingToHide in m_ThingsToHide)
        {
            thingToHide.SetActive(false);
        }

        // Show pause menu
        m_PauseMenuPanel.SetActive(true);
		
		// Quest items are loaded when the pause menu opens and cleared when it closes.
		m_QuestItemList.Reset(false, false);
	}
	
    private void UnPause()
    {
        // If the game manager exists then change it's state, otherwise do it manually
		if (m_DungeonManager != null)
		{
        	m_DungeonManager.ChangeToInMazeState();
		}
		else
		{
			scrTimeKeeper.Instance.ResumeTime();
		}
		
        // Show all the UI
        foreach (GameObject thingToHide in m_ThingsToHide)
        {
            thingToHide.SetActive(true);
        }

        // Hide pause menu
        m_PauseMenuPanel.SetActive(false);
		
		m_QuestItemList.ClearItems();
    }
}
