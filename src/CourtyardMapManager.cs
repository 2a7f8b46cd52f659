using UnityEngine;

/// <summary>
/// Drives the map button: zooms the camera out to an overview, hides other players and greys other
/// buttons, then walks the player to a chosen location and reverts it all on arrival or cancel.
/// </summary>
public class CourtyardMapManager : MonoBehaviour
{
    public						Camera						 m_MainCamera;                       // Used for working out the screen scale
    public						scrFollower_TransformOffset  m_PlayerFollow;                     // Used to disable follow while in map mode
    public						TweenTransform				 m_TransformTween;                   // TweenTransform where we change the to.
    public						FollowTransformWithProjectionOffset	m_PlayerArrow;	// Player's and other players' markers
    private                     bool                         m_StillTweening = false;            // Whether we're still tweening, used to determine whether we should change to
    public						Transform					 m_OriginalCameraPosition;           // Where in courtyard we came from.

    public                      Transform                    m_iPhone4MapPosition;               // Different zoom levels for different screen aspects
    public                      Transform                    m_iPadMapPosition;
    public                      Transform                    m_MapPosition;

    public                      UILabel                      m_MapButtonLabel;

    public                      FollowTransformWithProjectionOffset[]      m_OffsetsToChange;

    public                      FollowTransformWithProjectionOffset[]      m_AlternativeToChange; //just for the less useful icon          

    public						Transform					 m_ArmouryLocation;                  // Location markers for all the options in the map
    public						Transform					 m_MerchantLocation;
    public						Transform					 m_TopLairLocation;
    public						Transform					 m_QuestsLocation;
    public						Transform					 m_Quests2Location;
    public						Transform					 m_SkillsLocation;
    public						Transform					 m_LairLocation;

    [HideInInspector]           public QuickNavSection       m_Destination = QuickNavSection.ARMOURY;      // Where we are auto-moving to from the courtyard
    private                     Transform                    m_DestinationTransform = null; 	// The actual transform that we will be moving toward, instead of looking it up each time

    public						GameObject					 m_PlayerIcon;
    public						UITexture					 m_PlayerMapIcon;				// Texture to reflect their selfie.

    public						UIImageButton[]				 m_ButtonsToDisable;			// Disable quicknav, shop, inbox buttons while in quicknav
    public						EmotesSelection				 m_EmotePanel;
    public						OptionsButtonPopup			 m_OptionsPopup;
    public						ChatMP						 m_ChatPopup;

    public static bool m_InMapMode = false;

    public string m_GreyButtonSprite = "Button_Rounded_Disable";
    string m_GreenSprite = "Button_Rounded";

    private float m_OriginalArrivalDistance;
    private bool m_ZoomingOut = true;
    private bool firstZoom = true;

    private bool m_DoNormalNPC = true;

    void	ToggleMap	() // Toggles whether the player is in map mode or not
    {
        m_EmotePanel.Close();
        m_ChatPopup.HideChatLog();
        m_OptionsPopup.HidePopup();

        // The label doubles as state: "CANCEL" is only set while an auto-move is in progress, so
        // renaming that text here or in ButtonClicked breaks cancelling.
        if (m_MapButtonLabel.text == "CANCEL") // Cancel any quick nav we are doing
        {
            CancelAutoMove();
        }
		else if (m_StillTweening == false)
		{
			// Toggling is refused while a tween runs, so a second press mid-zoom cannot start an
			// opposite tween from a half-moved camera.
			if (m_InMapMode)
			{
				ExitMapMode();
			}
			else
			{
				EnterMapMode();
			}
		}
    }

    /// <summary>
    /// Picks the zoomed-out pose by screen aspect. 1920x1080 gives 1.78, wider than 1.77, so 16:9;
    /// 960x640 gives 1.5, the 3:2 pose; 1024x768 gives 1.33 and falls to the iPad pose.
    /// </summary>
    public Transform GetCorrectZoomedOutPos()
    {
        float fEffectiveAspect = (float)Screen.width / (float)Screen.height;

        if (fEffectiveAspect > 1.77f)//Aspect 16:9
        {
            return m_MapPosition;
        }
        else if (fEffectiveAspect >= 1.5f)//Aspect 3:2
        {
            return m_iPhone4MapPosition;
        }
        else//Other. Assume iPad
        {
            return m_iPadMapPosition;
        }
    }

    public void	EnterMapMode	() // Slides the camera up and zooms the map
    {  
		// Disable the camera's follow script
		m_PlayerFollow.enabled = false;

		// Position our intermediary transform at the camera's position, then update it
		m_OriginalCameraPosition.position = m_MainCamera.transform.position;

		// The tween reads from the intermediary transform, so moving it to the camera first makes
		// zooming out start where the camera really is.
		m_TransformTween.from = m_OriginalCameraPosition;
        m_TransformTween.to = GetCorrectZoomedOutPos();

        // Reset only on the first zoom, so the tween starts from its beginning once; later calls
        // replay it from wherever it stands.
        if (firstZoom == true)
		{
            m_TransformTween.Reset();
            firstZoom = false;
        }

		m_TransformTween.Play(true);
		// The receiver and callback are set after Play, so they must be in place before the
		// tween's next update finishes it.
		m_TransformTween.eventReceiver = gameObject;
		m_TransformTween.callWhenFinished = "DoneTweenIn";

        m_StillTweening = true;
        m_ZoomingOut = true;

        EnableButtons(false);

		// Hide players
		ShowPlayers(false);
		// Set before the tween ends so players merging during the zoom are hidden by
		// OnNewPlayerMerged.
		m_InMapMode = true;

        m_MapButtonLabel.text = "CLOSE MAP";

		// Show the player's icon instead
        if (PlayerCombatant.m_Instance.m_Selfie != null)
        {
            m_PlayerMapIcon.mainTexture = PlayerCombatant.m_Instance.m_Selfie;
            m_PlayerMapIcon.enabled = true;

        }
        else if (m_PlayerMapIcon.mainTexture == null)
        {
            m_PlayerMapIcon.enabled = false;
        }
        else
        {
            m_PlayerMapIcon.enabled = true;
        }

		// If another player merges, hide them so that they don't show up
		PaperDollMaker.OnMerged += OnNewPlayerMerged;
	}

    void DoneTweenIn()
    {
        m_StillTweening = false;
        m_PlayerIcon.SetActive(true);

        // Mouse movement is allowed on the map only once the zoom has settled.
        PlayerCombatant.m_Instance.m_CanMoveWithMouse = true;
    }

    /// <summary>
    /// Players joining while the map is open are not covered by ShowPlayers, so they are hidden
    /// here as they merge.
    /// </summary>
    void OnNewPlayerMerged(PlayerCombatant player)
    {
         // Disable if we're in map mode
         if (m_InMapMode == true)
         {
             player.healthBar.gameObject.SetActive(false);

             // Disable all the renders on the player
             Renderer[] playerRenderers = player.m_MultiplayerController.GetComponentsInChildren<Renderer>();
             foreach (Renderer renderer in playerRenderers)
                renderer.enabled = false;
		}
    }

    void Update()
    {
        // Attach transform back to current location
        if (m_StillTweening == true && m_ZoomingOut == false)
        {
            m_OriginalCameraPosition.position = m_PlayerFollow.GetWouldBePosition();
        }
    }

    // A town left with the map open leaves neither map mode nor this handler to the next one.
    void OnDestroy()
    {
        m_InMapMode = false;
        PaperDollMaker.OnMerged -= OnNewPlayerMerged;
    }

    public void ExitMapMode() // Slides the camera down and zooms the map in returning us to the courtyard
	{
        // Blocks mouse moves during the zoom back in; DoneTweenBack re-enables them.
        PlayerCombatant.m_Instance.m_CanMoveWithMouse = false;

		// Change m_OriginalCameraPosition to position at which it will turn out
        m_OriginalCameraPosition.position = m_PlayerFollow.GetWouldBePosition();

        // Playing backwards runs from the map pose to m_OriginalCameraPosition, which was just
        // moved to the follow position.
        m_TransformTween.Play(false);
        m_TransformTween.eventReceiver = gameObject;
        m_TransformTween.callWhenFinished = "DoneTweenBack";

        m_StillTweening = true;
        m_ZoomingOut = false;
		
		m_PlayerIcon.SetActive(false);
	}

	// Handle hiding and showing of all players
	void ShowPlayers(bool a_Active)
	{
		// Turn off all other players except yourself
		for (int i = 0; i < MultiplayerPhotonManager.Instance.m_PlayerCombatants.Count; i++)
		{
			PlayerCombatant player = MultiplayerPhotonManager.Instance.m_PlayerCombatants[i];
			// The local player stays visible so they can be seen walking on the map.
			if (player != PlayerCombatant.m_Instance)
			{					
				player.healthBar.gameObject.SetActive(a_Active);

				// Disable all the renders on the player
				Renderer[] playerRenderers = player.m_MultiplayerController.GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in playerRenderers)
					renderer.enabled = a_Active;
			}			
		}

        // Update offset
        foreach (FollowTransformWithProjectionOffset followOffset in m_OffsetsToChange)
        {
            followOffset.SwitchOffset(a_Active, Vector3.zero);
        }

        foreach (FollowTransformWithProjectionOffset followOffset in m_AlternativeToChange)
        {
            // This set gets a small upward shift when switched, unlike the others.
            followOffset.SwitchOffset(a_Active, new Vector3(0, 0.05f, 0));
        }
    }

    void DoneTweenBack()
    {
        PlayerCombatant.m_Instance.m_CanMoveWithMouse = true;

        // Set the script's follow script to be enabled again
        m_PlayerFollow.enabled = true;
		m_InMapMode = false;

        m_MapButtonLabel.text = "MAP";

		ShowPlayers(true);

        m_StillTweening = false;

        EnableButtons(true);	// Enable shop, inbox, quicknav buttons

        // Show first login message now that we arrived back in the courtyard
        QuickNavTutorial.instance.ShowFirstLoginAfterV2UpdateScreen();

        // Restores the normal tween length after the return trip.
        m_TransformTween.duration = 1.0f;

        // Back to normal player icon handling
        PaperDollMaker.OnMerged -= OnNewPlayerMerged;
    }

    // Moving from map to a part of the Courtyard
    public void		ButtonClicked		(QuickNavSection a_Destination)
    {
        // Ignored mid-tween so a destination cannot be picked while the camera is still moving.
        if (m_StillTweening == false)
        {
            m_Destination = a_Destination;

            // Get the destination transform
            switch (m_Destination)
            {
                case QuickNavSection.ARMOURY :
                    m_DestinationTransform = m_ArmouryLocation;
                    break;

                case QuickNavSection.MERCHANT :
                    m_DestinationTransform = m_MerchantLocation;
                    break;

                // COUNT here stands for the top lair location and is matched by the same case in
                // FinishedMoving.
                case QuickNavSection.COUNT :
                    m_DestinationTransform = m_TopLairLocation;
                    break;

                case QuickNavSection.QUESTMASTER :
                    m_DestinationTransform = m_QuestsLocation;
                    break;

                case QuickNavSection.SKILLS :
                    m_DestinationTransform = m_SkillsLocation;
                    break;

                case QuickNavSection.LAIR :
                    m_DestinationTransform = m_LairLocation;
                    break;
                    
                case QuickNavSection.QUESTMASTER2 :
                    m_DestinationTransform = m_Quests2Location;
                    break;
            }

            PlayerCombatant.m_Instance.m_CanMoveWithMouse = false;
            m_OriginalArrivalDistance = PlayerCombatant.m_Instance.m_SteeringAgent.m_arrivalDistance;
            // Widened arrival distance so the walk ends near the marker instead of on it; the old
            // value is stored to be restored in FinishedMoving.
            PlayerCombatant.m_Instance.m_SteeringAgent.m_arrivalDistance = 5.0f;
            PlayerCombatant.m_Instance.m_NavAgent.MoveToPosition(m_DestinationTransform.position, 0.1f);
            // Both outcomes end the same way, so a failed path still restores state and opens the
            // destination.
            PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestFailed += FinishedMoving;
            PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestSucceeded += FinishedMoving;

            // Zooms back in while walking; unlike ExitMapMode this leaves m_InMapMode set and
            // buttons greyed until FinishedMoving.
            m_TransformTween.Play(false);
            m_TransformTween.eventReceiver = gameObject;
            m_TransformTween.callWhenFinished = "DoneMoveTweenBack";

            m_MapButtonLabel.text = "CANCEL";

            m_StillTweening = true;
            m_ZoomingOut = false;

            m_PlayerIcon.SetActive(false);

            // Don't let the player move the character if they attempt to click after
            // the close map animation finished
            CancelMovementIfPressed.m_IsEnabled = false;
        }
    }

    void CancelAutoMove()
    {
        // We exit normal auto behaviours, by disabling this
        m_DoNormalNPC = false;
        // Cleared first so FinishedMoving skips opening the destination screen, then resets the
        // flag for the next trip.
        PlayerCombatant.m_Instance.CancelMouseInputOrders();
        FinishedMoving();

        // Return to map mode
        EnterMapMode();
    }

    /// <summary>
    /// Ends the walking zoom-in but leaves buttons and the label as they are; FinishedMoving
    /// handles those through ExitMapMode.
    /// </summary>
    void DoneMoveTweenBack()
    {
        // Re-enable follow movements
        m_PlayerFollow.enabled = true;
		
		// Re-enable visibility of other players.
		ShowPlayers(true);

        // Back to normal player icon handling
        PaperDollMaker.OnMerged -= OnNewPlayerMerged;
    }

    // Called by Navigation script
    void FinishedMoving()
    {
        PlayerCombatant.m_Instance.m_SteeringAgent.m_arrivalDistance = m_OriginalArrivalDistance;
        // Unhooks both events so a later navigation does not call this again.
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestFailed -= FinishedMoving;
        PlayerCombatant.m_Instance.m_NavAgent.OnNavigationRequestSucceeded -= FinishedMoving;

        m_InMapMode = false;

        if (m_DoNormalNPC == true)
        {
            switch (m_Destination)
            {
                case QuickNavSection.ARMOURY:
                    CourtyardNavManager.Instance.SwitchToArmoury();
                    break;

                case QuickNavSection.MERCHANT:
                    CourtyardNavManager.Instance.SwitchToShadyMerchant();
                    break;

                case QuickNavSection.COUNT:
                    CourtyardNavManager.Instance.SwitchToTopLair();
                    break;

                case QuickNavSection.QUESTMASTER:
                    CourtyardNavManager.Instance.SwitchToQuestMaster();
                    break;

                case QuickNavSection.SKILLS:
                    CourtyardNavManager.Instance.SwitchToSkills();
                    break;

                case QuickNavSection.LAIR:
                    CourtyardNavManager.Instance.SwitchToLair();
                    break;
                    
                case QuickNavSection.QUESTMASTER2 :
                   CourtyardNavManager.Instance.SwitchToQuestMaster2();
                    break;
            }
        }

        // Reset after the switch so a cancel affects only the current trip.
        m_DoNormalNPC = true;                       // Restore Normal auto script behaviour.

        CancelMovementIfPressed.m_IsEnabled = true;  // Let the player try to move again (if they click)

        // Returns the camera to the follow position and restores buttons and label via
        // DoneTweenBack.
        ExitMapMode();
    }

    void EnableButtons(bool a_Active)
    {
        foreach (UIImageButton button in m_ButtonsToDisable)
        {
            if (button != null)
            {
                // Buttons without a collider are only recoloured.
                if (button.GetComponent<Collider>() != null)
                {
                    button.GetComponent<Collider>().enabled = a_Active;
                }
                if (!a_Active)
				{
                    button.target.spriteName = m_GreyButtonSprite;
                }
				else
				{
					button.target.spriteName = m_GreenSprite;
				}
            }
        }
    }

}
