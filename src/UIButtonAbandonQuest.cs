/*
 * Asks the player to confirm abandoning the quest with a popup. On accept, a loading screen is
 * shown, inventory cleanup and quest end are submitted, and the scene's DungeonManager is asked to
 * abandon. Without a DungeonManager it uses a RoomManager, and with neither it loads the courtyard
 * scene. Both popup answers remove the handlers that opening added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIButtonAbandonQuest : MonoBehaviour
{
	public SimplePopupDisplay m_PopupDisplay;
    
    public void OpenPopup()
    {
        m_PopupDisplay.InitPopup("Abandon Quest?", "Are you sure you want to quit?\nYou'll lose all the gold, experience, and items you've collected.", "Retreat", "Keep Going");
        // Handlers are added on every open and removed on either answer, so repeated opens do not
        // stack duplicate callbacks.
        m_PopupDisplay.OnAcceptButtonClicked += AbandonDungeon;
        m_PopupDisplay.OnCancelButtonClicked += CancelRequest;
    }

    private void AbandonDungeon()
    {
		StartCoroutine(AbandonDungeonDelayed());
    }
    
    private IEnumerator AbandonDungeonDelayed()
    {
		int _LoadingScreenID = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.DownloadingFiles);
		// Waiting two frames gives the loading screen time to appear before the cleanup and scene
		// work runs.
		yield return null;
        yield return null;
        DungeonStateManager.instance.CleanUpInventory();
        DungeonStateManager.instance.SubmitEndQuest(true);
        
        m_PopupDisplay.OnAcceptButtonClicked -= AbandonDungeon;
        m_PopupDisplay.OnCancelButtonClicked -= CancelRequest;
        
        DungeonManager _DungeonManager = FindObjectOfType(typeof(DungeonManager)) as DungeonManager;
		if (_DungeonManager != null)
        {
			_DungeonManager.AbandonDungeon();
		}
        else
        {
			// let's check to see if we're playing co-op
			RoomManager _RoomManager = FindObjectOfType(typeof(RoomManager)) as RoomManager;
			if (_RoomManager != null)
            {
				_RoomManager.AbandonDungeon();
			}
            else
            {
				Debug.LogError("Not abandoning the quest nicely because it cant find a dungeon manager or room manager!");
                
                Helper.LoadCourtyardScene();
			}
		}
		
		// The ID returned when the screen was shown closes it, whichever abandon branch ran above.
		LoadingScreen.NotifyLoadingComplete(_LoadingScreenID);
	}
    
    private void CancelRequest()
    {
        m_PopupDisplay.OnAcceptButtonClicked -= AbandonDungeon;
        m_PopupDisplay.OnCancelButtonClicked -= CancelRequest;
    }
}
