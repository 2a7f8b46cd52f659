/*
 * Drives one player's health bar in the multiplayer HUD. One of the Initialise methods first puts
 * the bar into a loading, disconnected, empty or live state by setting its label text, colours,
 * invite button and activation. Initialise also subscribes UpdateHealthBar to the combatant's
 * health-change event, and OnDestroy removes that subscription. Update reads the Photon player's
 * "playerState" custom property every four seconds and reacts to it, and the label text doubles as
 * a state marker that Update and UpdateHealthBar read back. Clicking a bar can point a dead local
 * player's camera at that player, and ExpandExtraInfo toggles a details panel that hides itself
 * after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerPlayerHealth : MonoBehaviour 
{
	public MultiplayerWinMenu m_WinMenu;
    public UILabel m_PlayerName;
	public UILabel m_RespawnTimer;
    public UITexture m_PlayerIconBG;
    public UITexture m_PlayerIcon;
    public UISlider m_PlayerHealthBar;
    public UILabel m_DefeatedLabel;
    public PlayerCombatant m_Player;
    public PhotonPlayer m_PhotonPlayer;
    /// <summary>
    /// Every widget in this array is painted with m_MainColour each time SetColorFromIndex runs.
    /// </summary>
    public UIWidget [] m_ColourableThings;
    public PlayerGesturePopup m_StaticGestureBubble;
    public GameObject m_InviteButton;
    public UISliderColors m_SliderColours;
    public TweenColor m_PlayerNamePulse;
    public GameObject m_ExtraInfo;
	/// <summary>
	/// Filled in Start with the m_ExtraInfo object of every other health bar found in the scene, so
	/// that ExpandExtraInfo can hide their panels.
	/// </summary>
	public List<GameObject> m_OtherPlayerHealthGos;
    /// <summary>
    /// Seconds that DisableExtraInfoAfterTime waits before hiding m_ExtraInfo again.
    /// </summary>
    public float m_TimeToShowExtraInfo = 3.0f;

    public PowerupGUIManager m_PowerupManager;
    public UISprite m_RegionIcon;
    public GameObject m_SpinnerIcon;
    public string m_PendingPlayer;

    // reducing load as the keyvalue pair doesn't work between players
    protected float m_TimeTillNextCheck = 0.0f;

    /// <summary>
    /// Slot index of this bar. In team games ids 0 and 1 become Greencloak and higher ids become
    /// Conqueror, and the id is also passed to OpenFriendsList.
    /// </summary>
    public int m_ID;
    /// <summary>
    /// Set by SetColorFromIndex and put back on the icon background when the player is alive again
    /// or has health above zero.
    /// </summary>
    protected Color m_MainColour;

    /// <summary>
    /// Set by every Initialise variant. Start hides the object while this is still false.
    /// </summary>
    private bool m_Initialised = false;

    public GameObject m_goDisconnectedLabel;

    public MultiplayerHealthBarParent m_MultiplayerHealthBarParent;

    /// <summary>
    /// Only CONQUEROR_LEFT and CONQUEROR_RIGHT are tested here: in team games they pick colour
    /// index 0, and every other position picks index 1.
    /// </summary>
    public enum HealthBarPosition
    {
        GREENCLOAK_LEFT = 0,
        GREENCLOAK_RIGHT = 1,
        CONQUEROR_LEFT = 2,
        CONQUEROR_RIGHT = 3,
        CENTER = 4
    }

    #region Unity Functions

    /// <summary>
    /// The icon, region badge and spinner start hidden, and each is shown only once a selfie,
    /// region or loading state supplies content for it.
    /// </summary>
    private void Awake()
    {
        m_PlayerIcon.mainTexture = null;
        m_PlayerIcon.gameObject.SetActive(false);
        m_RegionIcon.gameObject.SetActive(false);
        m_SpinnerIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// An Initialise method that activated the object has already set m_Initialised, so only bars
    /// that were never set up hide themselves here.
    /// </summary>
    void Start()
    {
        // used as a loading state to show spinning icons
        if (!m_Initialised)
        {
            this.gameObject.SetActive(false);
        }

        m_StaticGestureBubble.TurnOn(false);
		// FindObjectsOfType returns only active objects, so bars that are inactive at this moment
		// are not added to m_OtherPlayerHealthGos.
		MultiplayerPlayerHealth[] healthBarGos = GameObject.FindObjectsOfType<MultiplayerPlayerHealth>();
		foreach(MultiplayerPlayerHealth healthBarGo in healthBarGos)
		{
			if(healthBarGo != this)
			{
				m_OtherPlayerHealthGos.Add(healthBarGo.m_ExtraInfo);	
			}
		}

        if (m_goDisconnectedLabel != null)
        {
            TweenColor t = m_goDisconnectedLabel.GetComponent<TweenColor>();
            if (t != null)
            {
                t.enabled = true;
            }
        }
    }

    private void Update()
    {
        

        // Throttled poll: after each check the timer is reset to 4 and then counts down by the
        // time keeper's delta. For example, at 60 frames per second the check runs about once
        // every 240 frames.
        if (m_TimeTillNextCheck <= 0.0f)
        {
            // check every 4 seconds
            m_TimeTillNextCheck = 4.0f;

            if (m_PhotonPlayer == null && m_Player != null)
            {
                // sometimes photon player can take a second to get there
                m_PhotonPlayer = m_Player.m_MultiplayerController.m_PhotonPlayerOwner;
            }

            // Both references are needed here. If either one is missing, the else branch treats
            // the slot as disconnected.
            if ((m_PhotonPlayer != null) && (m_Player != null))
            {
                // go through movement states of my player
                if (m_PhotonPlayer.customProperties.ContainsKey("playerState"))
                {
                    // Only ALIVE, WAITING and DEAD are handled. Any other value, or a missing key,
                    // leaves the bar as it is.
                    switch (m_PhotonPlayer.customProperties["playerState"].ToString())
                    {
                        case "ALIVE":
                            {
                                // if this is coming from a dead zone back alive, then move the players health bar
                                m_DefeatedLabel.gameObject.SetActive(false);
                                m_SliderColours.enabled = true;

                                // The dead-zone release happens only in VS_ISLAND, and it goes
                                // through whichever of the two room managers currently has an
                                // instance.
                                if (m_Player.m_InDeadZone && Helper.InMultiplayerScene(MultiplayerMode.VS_ISLAND))
                                {
                                    if (MultiplayerRoomManager2.Instance != null)
                                    {
                                        MultiplayerRoomManager2.Instance.UnDeadZonePlayer(m_Player);
                                    }
                                    else if (AnD_RoomManager.Instance != null)
                                    {
                                        AnD_RoomManager.Instance.UnDeadZonePlayer(m_Player);
                                    }

                                    // and set the colours back
                                    if (m_PlayerIconBG != null)
                                    {
                                        m_PlayerIconBG.color = m_MainColour;
                                    }
                                    m_PlayerIcon.color = Color.white;
                                }
                            }
                            break;

                        // WAITING always zeroes the bar, but it moves the player into the dead
                        // zone only in VS_DUNGEON.
                        case "WAITING":
                            {
                                m_DefeatedLabel.text = "WAITING";
                                m_DefeatedLabel.gameObject.SetActive(true);
                                m_PlayerHealthBar.sliderValue = 0f;

                                // update the health bars so that this player gets removed
                                if (!m_Player.m_InDeadZone && Helper.InMultiplayerScene(MultiplayerMode.VS_DUNGEON))
                                {
                                    MultiplayerRoomManager.Instance.SetToDeadZone(m_Player);
                                }
                            }
                            break;
                        // DEAD always zeroes the bar, but it moves the player into the dead zone
                        // only in VS_FFA.
                        case "DEAD":
                            {
                                m_DefeatedLabel.text = "DEFEATED";
                                m_DefeatedLabel.gameObject.SetActive(true);
                                m_PlayerHealthBar.sliderValue = 0f;

                                // update the health bars so that this player gets removed
                                if (!m_Player.m_InDeadZone && Helper.InMultiplayerScene(MultiplayerMode.VS_FFA))
                                {
                                    MultiplayerRoomManager_Base.Instance.SetToDeadZone(m_Player);
                                }
                            }
                            break;
                    }
                }

                // show the selfie once it is available
                if (m_PlayerIcon.gameObject.activeInHierarchy == false && m_Player.m_Selfie != null)
                {
                    m_PlayerIcon.mainTexture = m_Player.m_Selfie;
                    m_PlayerIcon.gameObject.SetActive(true);
                    m_PlayerIcon.MarkAsChanged();
                }
            }
            else
            {
                // These label texts mark slots that have no live player, such as invited, empty or
                // loading slots, so they keep their text. Any other text, for example LOADING's
                // replacement after a player left, is overwritten with DISCONNECTED.
                if (m_DefeatedLabel.text != "EMPTY" &&
                    m_DefeatedLabel.text != "INVITED" && m_DefeatedLabel.text != "ACCEPTED" &&
                    m_DefeatedLabel.text != "DECLINED" && m_DefeatedLabel.text != "TIMED OUT" &&
                    m_DefeatedLabel.text != "LOADING")
                {
                    // disconnected
                    m_DefeatedLabel.text = "DISCONNECTED";
                    m_DefeatedLabel.gameObject.SetActive(true);
                    m_PlayerHealthBar.sliderValue = 0f;
                }
            }
        }
        else
        {
            m_TimeTillNextCheck -= scrTimeKeeper.Instance.f_deltaTime;
        }
    }
    #endregion

    #region Initialisation
    /// <summary>
    /// Index -1 gives grey. Indices 0 and 1 depend on whether the game is team-vs-team, and 2 to 4
    /// are fixed. Any other index leaves m_MainColour at its previous value, which is the zeroed
    /// default Color before the first assignment, and that value is still pushed to every
    /// colourable widget.
    /// </summary>
    private void SetColorFromIndex(int a_Index)
    {
        switch (a_Index)
        {
            case -1: // if disconnected
                m_MainColour = Color.grey;
                break;
            case 0:
                {
                    // In team games indices 0 and 1 are the two team colours rather than
                    // per-player colours.
                    if (MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame)
                    {
                        m_MainColour = new Color().FromHex("#BF50E9");
                    }
                    else
                    {
                        m_MainColour = new Color().FromHex("#00E700");
                    }
                }
                break;
            case 1:
                {
                    if (MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame)
                    {
                        m_MainColour = new Color().FromHex("#41CB41");
                    }
                    else
                    {
                        m_MainColour = new Color().FromHex("#00D6FF");
                    }
                }
                break;
            case 2:
                m_MainColour = new Color().FromHex("#FFA500");
                break;
            case 3:
                m_MainColour = new Color().FromHex("#D47AFF");
                break;
            case 4:
                m_MainColour = new Color().FromHex("#FFD700");
                break;
        }


        // go through all my colourable items and assign this
        foreach (UIWidget thing in m_ColourableThings)
        {
            thing.color = m_MainColour;
        }
    }

    /// <summary>
    /// Used for when a new player is joining before they have instantiated in the level, so as we have their index
    /// in the mulitplayer room manager already, we can give them the correct name etc
    /// </summary>
    public void InitialisePlayerLoading(PhotonPlayer a_PhotonPlayer)
    {
        // m_Initialised is set before the object is activated further down, so Start does not
        // immediately hide this loading bar again.
        m_PhotonPlayer = a_PhotonPlayer;
        m_Initialised = true;
        m_SpinnerIcon.gameObject.SetActive(true);

        // In team games the loading bar stays grey. Otherwise its colour comes from the player's
        // index in the Photon player list.
        if (!MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame)
        {
            SetColorFromIndex(MultiplayerPhotonManager.GetPhotonPlayerIndex(a_PhotonPlayer));
        }
        else
        {
            SetColorFromIndex(-1);
        }

        m_DefeatedLabel.gameObject.SetActive(true);
        m_DefeatedLabel.text = "LOADING";
        m_PlayerNamePulse.enabled = true;
        m_InviteButton.SetActive(false);
        this.gameObject.SetActive(true);
        m_PlayerName.text = a_PhotonPlayer.customProperties["charName"].ToString();
    }

    /// <summary>
    /// Both references are cleared at the end, so Update's else branch takes over. That branch
    /// leaves the label at DISCONNECTED.
    /// </summary>
    public void InitialisePlayerDisconnected(string a_PlayerName, int a_PlayerIndex)
    {
        m_Initialised = true;
        SetColorFromIndex(-1);

        m_DefeatedLabel.gameObject.SetActive(true);
        m_DefeatedLabel.text = "DISCONNECTED";

        DisablePulse();

        m_InviteButton.SetActive(true);
        this.gameObject.SetActive(true);
        m_PlayerHealthBar.sliderValue = 0f;
        m_PlayerName.text = string.Empty;

        if (m_PlayerIconBG != null)
        {
            m_PlayerIconBG.color = Color.grey;
        }
        m_PlayerIcon.color = Color.grey;

        m_Player = null;
        m_PhotonPlayer = null;
    }

    public void InitialisePlayerEmpty()
    {
        // This acts only in VS_FFA, and only when the slot holds no player and is not showing a
        // pending invitation.
        if (Helper.InMultiplayerScene(MultiplayerMode.VS_FFA) && 
            m_DefeatedLabel.text != "INVITED" && 
            m_Player == null)
        {
            m_Initialised = true;
            SetColorFromIndex(-1);

            m_DefeatedLabel.gameObject.SetActive(true);
            m_DefeatedLabel.text = "EMPTY";

            DisablePulse();

            m_InviteButton.SetActive(true);
            this.gameObject.SetActive(true);
            m_PlayerHealthBar.sliderValue = 0f;
            m_PlayerName.text = string.Empty;

            if (m_PlayerIconBG != null)
            {
                m_PlayerIconBG.color = Color.grey;
            }
            m_PlayerIcon.color = Color.grey;
        }
    }

	/// <summary>
	/// Main setup for a live player: chooses the colour, assigns the team in team games, shows the
	/// label state, hooks up health updates, and fills in the name, selfie and region badge.
	/// </summary>
	public void Initialise(PlayerCombatant a_Player, bool a_Joining = false, bool a_Defeated = false)
    {
        m_Initialised = true;
        m_Player = a_Player;
        m_StaticGestureBubble.m_PlayerCombatant = m_Player;
        
        if (!MultiplayerRoomManager_Base.Instance.m_TeamVsTeamGame)
        {
            SetColorFromIndex(MultiplayerPhotonManager.GetPhotonPlayerIndex(a_Player.m_MultiplayerController.m_PhotonPlayerOwner));
        }
        else
        {
            // The team colour is chosen from the parent's slot position. For example,
            // CONQUEROR_RIGHT gives index 0, the purple in team games.
            SetColorFromIndex(m_MultiplayerHealthBarParent.m_HealthBarPosition == HealthBarPosition.CONQUEROR_LEFT || m_MultiplayerHealthBarParent.m_HealthBarPosition == HealthBarPosition.CONQUEROR_RIGHT ? 0 : 1);
			
            // For example, m_ID 1 gives Greencloak and m_ID 2 gives Conqueror.
            m_Player.m_Allegiance = m_ID < 2 ? Allegiance.Greencloak : Allegiance.Conqueror;

            // Only the owning client writes its own "tm" property, so each player's team is
            // published once, by that player's own client.
            if (m_Player.m_MultiplayerController.m_PhotonPlayerOwner.isLocal)
            {
                ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
                hash["tm"] = m_Player.m_Allegiance;

                m_Player.m_MultiplayerController.m_PhotonPlayerOwner.SetCustomProperties(hash);
            }
        }

        // The label is hidden first and then shown again if needed. a_Joining takes priority over
        // a_Defeated when both are true.
        m_DefeatedLabel.gameObject.SetActive(false);
        
        this.gameObject.SetActive(true);

        if (a_Joining)
        {
            m_DefeatedLabel.gameObject.SetActive(true);
            m_DefeatedLabel.text = "WAITING";
        }
        else if (a_Defeated)
        {
            m_DefeatedLabel.gameObject.SetActive(true);
            m_DefeatedLabel.text = "DEFEATED";
        }

        // Paired with the removal in OnDestroy so that the destroyed bar no longer receives health
        // changes.
        m_Player.CurrentHealthChanged += UpdateHealthBar;

        if (m_Player.m_Selfie == null)
        {
            m_PlayerIcon.gameObject.SetActive(false);
        }
        else
        {
            m_PlayerIcon.mainTexture = m_Player.m_Selfie;
            m_PlayerIcon.gameObject.SetActive(true);
            m_PlayerIcon.MarkAsChanged();
        }

	   m_PlayerIcon.color = Color.white;
       m_InviteButton.SetActive(false);

        // If InitialisePlayerLoading already stored the Photon player, that reference is kept.
        // Otherwise it is taken from the combatant's controller.
        if (m_PhotonPlayer == null && m_Player != null)
        {
            // sometimes photon player can take a second to get there
            m_PhotonPlayer = m_Player.m_MultiplayerController.m_PhotonPlayerOwner;
        }

        m_PlayerName.text = m_PhotonPlayer.customProperties["charName"].ToString();
        DisablePulse();

        // show the clan icon if one is available
        if (m_RegionIcon != null)
        {
            // Each known region maps to a clan sprite. A non-empty region that is not listed still
            // shows the badge, with whatever sprite name it already had.
            string regionName = a_Player.PlayerProfile.m_Region;
            if (string.IsNullOrEmpty(regionName))
            {
                m_RegionIcon.gameObject.SetActive(false);
            }
            else
            {
                if (regionName == "Amaya")
                {
                    m_RegionIcon.spriteName = "clanIcon-amaya";
                }
                else if (regionName == "Eura")
                {
                    m_RegionIcon.spriteName = "clanIcon-eura";
                }
                else if (regionName == "Zhong")
                {
                    m_RegionIcon.spriteName = "clanIcon-zhong";
                }
                else if (regionName == "Nilo")
                {
                    m_RegionIcon.spriteName = "clanIcon-nilo";
                }
                m_RegionIcon.gameObject.SetActive(true);
            }
        }

        // The spinner turned on by InitialisePlayerLoading is hidden once the live player is set
        // up.
        m_SpinnerIcon.gameObject.SetActive(false);
    }

    private IEnumerator DelayedScreenshot()
    {
        yield return new WaitForSeconds(1f);
        TakeScreenshot();
    }

    /// <summary>
    /// The player is forced into the idle pose before capture. A null screenshot hides the icon and
    /// also clears m_Selfie, so Update's selfie check will not show it later.
    /// </summary>
    private void TakeScreenshot()
    {
        m_Player.m_AnimManager.ForcePlayIdleAnimation();

        Texture screenshotTaken = m_Player.m_MultiplayerController.m_ScreenshotTaker.TakeScreenshot(null);
        if (screenshotTaken != null)
        {
            m_PlayerIcon.gameObject.SetActive(true);
            m_PlayerIcon.mainTexture = screenshotTaken;
            m_PlayerIcon.MarkAsChanged();
        }
        else
        {
            m_PlayerIcon.gameObject.SetActive(false);
        }
        m_Player.m_Selfie = screenshotTaken;
    }
    #endregion

    #region Gameplay

    /// <summary>
    /// Unhooks the health event so the combatant stops calling into this destroyed bar.
    /// </summary>
    private void OnDestroy()
    {
        if (m_Player != null)
        {
            m_Player.CurrentHealthChanged -= UpdateHealthBar;
        }
    }

    /// <summary>
    /// Called by the combatant's CurrentHealthChanged event. A value of zero, or being in the dead
    /// zone, greys the bar out. Otherwise the slider shows the fraction of max health, for example
    /// 35 of 100 gives 0.35, and 150 of 100 is clamped to 1.
    /// </summary>
    private void UpdateHealthBar(float a_PrevValue, float a_NewValue)
    {
        // used as an event function to update the health bar according to the players current token
        if (m_Player != null)
        {
            if (m_Player.m_InDeadZone || a_NewValue == 0f)
            {
                m_PlayerHealthBar.sliderValue = 0;
                // A WAITING label is kept so that a joining player is not shown as defeated.
                if (m_DefeatedLabel.text != "WAITING")
                {
                    m_DefeatedLabel.text = "DEFEATED";
                }
                m_DefeatedLabel.gameObject.SetActive(true);

                if (m_PlayerIconBG != null)
                {
                    m_PlayerIconBG.color = Color.grey;
                }
                m_PlayerIcon.color = Color.grey;
            }
            else
            {
                m_DefeatedLabel.gameObject.SetActive(false);
                // The hidden label is reset to DEFEATED, which replaces any WAITING text, so the
                // next zero-health event shows DEFEATED.
                m_DefeatedLabel.text = "DEFEATED";

                if (m_PlayerIconBG != null)
                {
                    m_PlayerIconBG.color = m_MainColour;
                }
                m_PlayerIcon.color = Color.white;

                m_PlayerHealthBar.sliderValue = Mathf.Clamp01(a_NewValue / m_Player.MaxHealth);
            }
        }
    }

    /// <summary>
    /// Clicking a bar works only while the local player is in the dead zone and the camera is not
    /// already following the clicked player. Dungeon mode goes through MultiplayerRoomManager, and
    /// other modes go through the base room manager.
    /// </summary>
    private void OnClick()
    {
        // if in dungeon mode
        if (Helper.InMultiplayerScene(MultiplayerMode.VS_DUNGEON))
        {
            // can only get in portrait if in a dead zone
            if (m_Player != null &&
                PlayerCombatant.m_Instance.m_InDeadZone &&
                MultiplayerRoomManager_Base.Instance.m_MainCamera.target != m_Player.m_Transform)
            {
                int playerIndex = MultiplayerPhotonManager.GetPhotonPlayerIndex(m_Player.m_MultiplayerController.m_PhotonPlayerOwner);
                MultiplayerRoomManager.Instance.m_InPortraitCameraMode = true;
                MultiplayerRoomManager.Instance.ShowCameraButton(playerIndex);
                MultiplayerRoomManager.Instance.GoIntoCameraMode();
            }
        }
        else
        {
            // can only get in portrait if in a dead zone
            if (m_Player != null &&
                PlayerCombatant.m_Instance.m_InDeadZone &&
                MultiplayerRoomManager_Base.Instance.m_MainCamera.target != m_Player.m_Transform)
            {
                // This code is reached only outside dungeon mode, so canSee comes down to the
                // clicked player sharing the local player's allegiance.
                bool isInDungeon = Helper.InMultiplayerScene(MultiplayerMode.VS_DUNGEON);

                // if in non-team mode, you can see everyone, if in team mode, you just see your team
                bool canSee = isInDungeon || m_Player.m_Allegiance == PlayerCombatant.m_Instance.m_Allegiance;

                if (canSee)
                {
                    int playerIndex = MultiplayerPhotonManager.GetPhotonPlayerIndex(m_Player.m_MultiplayerController.m_PhotonPlayerOwner);
                    MultiplayerRoomManager_Base.Instance.m_InPortraitCameraMode = true;
                    MultiplayerRoomManager_Base.Instance.ShowCameraButton(playerIndex);
                    MultiplayerRoomManager_Base.Instance.GoIntoCameraMode();
                }
            }
        }
    }

    #endregion

	#region UI Functions
    /// <summary>
    /// Stopping the tween leaves the label at whatever colour the tween last set, so alpha is
    /// forced back to 1 to keep the text fully visible.
    /// </summary>
    public void DisablePulse()
    {
        m_PlayerNamePulse.enabled = false;
        Color color = m_DefeatedLabel.color;
        color.a = 1;
        m_DefeatedLabel.color = color;
    }
	
	/// <summary>
	/// Toggles this bar's panel. The coroutine is started by name so that StopCoroutine with the
	/// same name can cancel a pending auto-hide when the panel is closed early.
	/// </summary>
	public void ExpandExtraInfo()
	{
		if(m_ExtraInfo.activeInHierarchy)
        {
            m_ExtraInfo.SetActive(false);
            StopCoroutine("DisableExtraInfoAfterTime");
        }
        else
        {
            m_ExtraInfo.SetActive(true);
            StartCoroutine("DisableExtraInfoAfterTime", m_TimeToShowExtraInfo);
        }
		
		// Other bars' panels are always hidden, so at most this bar's panel stays open.
		foreach(GameObject otherHealthBars in m_OtherPlayerHealthGos)
		{
			otherHealthBars.SetActive(false);	
		}
	}
	
	public void InitiateInvitationRequest()
	{
		// m_ID tells the friends list which slot the invitation is for.
		MultiplayerRoomManager_Base.Instance.OpenFriendsList(m_ID);
	}

	/// <summary>
	/// Hides the panel after the delay, unless ExpandExtraInfo stopped this coroutine first.
	/// </summary>
	private IEnumerator DisableExtraInfoAfterTime(float delay)
	{
		yield return new WaitForSeconds(delay);
		m_ExtraInfo.SetActive(false);
    }
	#endregion
}
