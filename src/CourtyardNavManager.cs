/*
 * Runs the courtyard hub scene. It fills in the player's name, level, pet, gold and token labels,
 * highlights the NPC under the pointer each frame, and shows one NPC camera at a time for quests,
 * armoury, merchant and skills. When map mode is on, each Switch method passes the tap to the map
 * manager. Otherwise it enters the NPC, shows that NPC's GUI and tells other players where this
 * player is, and LeaveNPC reverses those steps. ForceJoinRoom sets static fields that survive its
 * scene load, so Start can open the quest board and finish the room join through JoinRoom or
 * FailedToConnect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CourtyardNavManager : MonoBehaviour
{
	public GameObject m_QuestMasterCam;
	public GameObject m_QuestMaster2Cam;
	public QuestMultiplayerSelector m_refQM2AutoSelectSoloScript;
	public GameObject m_ArmouryCam;
	public GameObject m_ShadyMerchantCam;
	public GameObject m_SkillsCam;
	public UILabel m_TopSubTitleLabel;
	public UILabel m_NumberPlayersLabel;
	public bool m_PopupShowing;
	public GameObject m_SkillsBoxFrame;
	public EmotesSelection m_EmoteMenu;
	private QuickNavSection m_MovingTo;
	public GameObject m_LeaveButton;
	public bool m_InNPC;
	public GameObject m_ChatButton;
	public UISlider m_BondBar;
	public UILabel m_GoldLabel;
	public UILabel m_TokensLabel;
	public UILabel[] m_NameLevelPlates;
	public UILabel m_MainNameLevelPlateLabel;
	public GameObject m_MainNameLevelPlate;
	public UILabel[] m_PetNamePlates;
	/// <summary>
	/// Starts at START. InitialiseQuickNav sets it to NONE and ArrivedAtNPC records the section
	/// reached. LeaveNPC passes it back through ArrivedAtNPC unchanged.
	/// </summary>
	private QuickNavSection m_CurrentSection = QuickNavSection.START;
	private NPCOutline m_CurrentlyHighlighted;
	public GameObject m_FloatingButtonsPanel;
	public LoadingPopup m_LoadingIntoRoomPopup;
	/// <summary>
	/// Only ForceJoinRoom sets this. It is cleared five seconds after the join call or on a failed
	/// connect. While it is true, ForceJoinRoom ignores new requests and Start opens the quest
	/// board instead of the plain hub.
	/// </summary>
	public static bool m_ForceRoomJoin;
	public static string m_ForceRoomJoinName = null;
	/// <summary>
	/// Counts down by scrTimeKeeper delta time. It starts at zero, so the first Update writes the
	/// player count at once and then again every five seconds.
	/// </summary>
	private float m_TimeLeftNumCheck;
	public const float m_TimeBetweenNumChecks = 5f;
	public SimplePopupDisplay m_FriendsSimplePopup;
	public CourtyardMapManager m_MapManager;
	public GameObject m_PetRenderLayerTarget;
	private static CourtyardNavManager m_Instance;
	public QuestMultiplayerSelector m_MultiplayerSwitcher;
	public MultiplayerLobbyManager m_LobbyManager;
	public QuickNavSection CurrentSection
	{
		get
		{
			return m_CurrentSection;
		}
	}
	public string FirstMenuTitle
	{
		get { return I18nConstants.GetTranslatedText("Greenhaven", TextCase.UpperCase); }
	}
	public string QuestMasterTitle
	{
		get { return I18nConstants.GetTranslatedText("Quests", TextCase.UpperCase); }
	}
	public string QuestMaster2Title
	{
		get { return I18nConstants.GetTranslatedText("Quests", TextCase.UpperCase); }
	}
	public string LibraryTitle
	{
		get { return I18nConstants.GetTranslatedText("Library", TextCase.UpperCase); }
	}
	public string ArmouryTitle
	{
		get { return I18nConstants.GetTranslatedText("MyArmoury", TextCase.UpperCase); }
	}
	public string MerchantTitle
	{
		get { return I18nConstants.GetTranslatedText("Merchant", TextCase.UpperCase); }
	}
	public string SkillsTitle
	{
		get { return I18nConstants.GetTranslatedText("MySkills", TextCase.UpperCase); }
	}
	public static CourtyardNavManager Instance
	{
		get
		{
			// Awake assigns the instance, so this scene search only runs if something asks before
			// this object's Awake.
			if (m_Instance == null)
			{
				m_Instance =
				FindObjectOfType(typeof(CourtyardNavManager)) as CourtyardNavManager;
			}
			return m_Instance;
		}
	}
	private void Awake()
	{
		m_Instance = this;
		// These labels are filled once here. Only gold and tokens stay live, through the GoldSet
		// and TokensSet events subscribed below.
		foreach (UILabel label in m_NameLevelPlates)
		{
			label.text = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName + " - Level " + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		}
		m_MainNameLevelPlateLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName + "\nLevel " + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
		foreach (UILabel petLabel in m_PetNamePlates)
		{
			petLabel.text = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PetName + " the " + BinaryStringUtility.ToTitleCase(PetDataUtility.GetNameOfSpecies( (EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex));
		}
		UpdateGoldLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
		UpdateTokensLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens());
		m_BondBar.sliderValue = PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount / PersistentPlayerData.m_PlayerData.m_LairData.m_MaxBondAmount;
		// These subscriptions sit on static player data that outlives this object, which is why
		// OnDestroy removes them.
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.GoldSet += UpdateGoldLabel;
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.TokensSet += UpdateTokensLabel;
	}
	private IEnumerator Start()
	{
		// Resumes on the next frame, after the scene's objects have had Start called, before
		// choosing which screen to open.
		yield return null;
		// A pending invite join skips the plain hub and goes straight to the quest board, whose
		// GUI then starts the join.
		if (m_ForceRoomJoin)
		{
			SwitchToQuestMaster();
		}
		else
		{
			InitialiseQuickNav();
		}
		SetTopTitle(FirstMenuTitle);
		RefreshChatButton(SettingsHelper.EnableChat);
		// Removed again in OnDestroy along with the currency handlers.
		SettingsHelper.OnEnableChatChanged += RefreshChatButton;
	}
	private void Update()
	{
		TouchInputManager.InputState inputState;
		// Highlighting only runs while time is not paused, the map is closed, no NPC screen is
		// open and the room list is hidden. In every other case the current highlight is cleared.
		if (Time.timeScale != 0f && !CourtyardMapManager.m_InMapMode &&  m_InNPC == false && CourtyardLobbyManager.Instance.m_RoomListParent.activeInHierarchy == false)
		{
			// Builds a single-bit mask from the layer index. For example, a layer at index 8 gives
			// 1 << 8 = 256, so the raycast only hits colliders on that layer.
			int layermask = 1 << LayerMask.NameToLayer("Obstacle");
			TouchInputManager.Raycast(out inputState, layermask);
			if (inputState.RayHitData.collider != null)
			{
				NPCOutline outline = inputState.RayHitData.collider.GetComponent<NPCOutline>();
				if (outline != null)
				{
					outline.TurnOnHighlighting();
					// The new outline is lit before the old one is switched off, which keeps at
					// most one NPC lit. Hitting the same outline again leaves it on.
					if (m_CurrentlyHighlighted && m_CurrentlyHighlighted != outline)
					{
						m_CurrentlyHighlighted.TurnOffHighlighting();
					}
					m_CurrentlyHighlighted = outline;
				}
				else
				{
					TurnOffCurrentHighlight();
				}
			}
			else
			{
				TurnOffCurrentHighlight();
			}
		}
		else
		{
			TurnOffCurrentHighlight();
		}
		m_TimeLeftNumCheck -= scrTimeKeeper.Instance.f_deltaTime;
		if (m_TimeLeftNumCheck <= 0f)
		{
			m_TimeLeftNumCheck = 5f;
			// For example, a room holding 3 of a maximum 4 shows "3/4 Players". The label is blank
			// when offline, outside a room, or while the room list is open.
			if (!CourtyardLobbyManager.Instance.m_RoomListParent.activeInHierarchy && !PhotonNetwork.offlineMode && PhotonNetwork.room != null)
			{
				m_NumberPlayersLabel.text = PhotonNetwork.room.playerCount.ToString() + "/" + PhotonNetwork.room.maxPlayers + " Players";
			}
			else
			{
				m_NumberPlayersLabel.text = string.Empty;
			}
		}
	}
	private void OnDestroy()
	{
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.GoldSet -= UpdateGoldLabel;
		PersistentPlayerData.m_PlayerData.m_PlayerCombat.TokensSet -= UpdateTokensLabel;
		SettingsHelper.OnEnableChatChanged -= RefreshChatButton;
	}
	private void RefreshChatButton( bool enabled )
	{
		// The refresh flag is set only when chat is being enabled and a chat box exists. The
		// button follows the setting either way.
		if(enabled && ChatBoxManager.Instance != null)
		{
			// NOTE: This is a bit dodge - Here we are making sure that the chatbox refreshes next time it turns on (used to be a set active false and true, but this does not work when the chat is attached to the outside of the camera)
			ChatBoxManager.Instance.m_RefreshOnEnable = true;
		}
			
		m_ChatButton.SetActive(enabled);
	}
	public void SetTopTitle(string a_MainText)
	{
		// The label shows the current room name reported by CourtyardLobbyManager.
		m_TopSubTitleLabel.text = CourtyardLobbyManager.Instance.GetCurrentRoomNameForTopLabel();
	}
	private void TurnOffCurrentHighlight()
	{
		if (m_CurrentlyHighlighted != null)
		{
			m_CurrentlyHighlighted.TurnOffHighlighting();
			m_CurrentlyHighlighted = null;
		}
	}
	public void OnSpecialLevelTriggered(string a_Level)
	{
		JALVIBEXApplication.LoadLevelThroughBlank(a_Level);
	}
	private void UpdateGoldLabel(int amount)
	{
		m_GoldLabel.text = amount.ToString();
	}
	private void UpdateTokensLabel(int amount)
	{
		m_TokensLabel.text = amount.ToString();
	}
	public void GoToMainMenu()
	{
		//FREEFORM CO-OP
		CourtyardLobbyManager.Instance.SetActive(false);
		// Photon is left and disconnected only when connected. The character selection scene loads
		// either way.
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.LeaveRoom();
			PhotonNetwork.Disconnect();
		}
		JALVIBEXApplication.LoadLevelThroughBlank("scCharacterSelection");
	}
	public void GoToLair()
	{
		// Offline mode has no session to close. Online, the room is left first if there is one,
		// and then the connection is closed.
		if (!PhotonNetwork.offlineMode)
		{
			if (PhotonNetwork.room != null)
			{
				PhotonNetwork.LeaveRoom();
			}
			PhotonNetwork.Disconnect();
		}
		JALVIBEXApplication.LoadLevelThroughBlank("scPetLair");
	}
	private void DisableAllGUI()
	{
		// Every Show method calls this first, so only one NPC camera is active at a time.
		m_ShadyMerchantCam.SetActive(false);
		m_ArmouryCam.SetActive(false);
		m_QuestMasterCam.SetActive(false);
		m_QuestMaster2Cam.SetActive(false);
		m_SkillsCam.SetActive(false);
	}
	public void InitialiseQuickNav()
	{
		m_CurrentSection = QuickNavSection.NONE;
		SetTopTitle(FirstMenuTitle);
	}
	public void SwitchToQuestMaster()
	{
		// The emote menu closes whether the map or the NPC screen ends up handling the tap.
		m_EmoteMenu.Close();
		// In map mode the tap goes to the map manager for that section instead of opening the
		// screen.
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.QUESTMASTER);
		}
		else
		{
			AppMeasurementBinding.SpiritAnimals_MainMenu_QuestBoard();
			AppMeasurementBinding.SpiritAnimals_Game_Quest();
			//FREEFORM CO-OP
			ChatBoxManager.Instance.m_TopChatCollider.SetActive(false);
			EnterNPC();
			ShowQuestMasterGUI();
			// Other players are told which NPC this player is at only when a local combatant
			// exists.
			if (PlayerCombatant.m_Instance != null)
			{
				PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.QUESTMASTER);
			}
		}
	}
	public void SwitchToQuestMaster2()
	{
		m_EmoteMenu.Close();
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.QUESTMASTER2);
		}
		else
		{
			// Until the second quest intro is completed, the tap does nothing beyond closing the
			// emote menu.
			if (!QuickNavTutorial.instance.CheckQuest2IntroCompleted())
			{
				return;
			}
			AppMeasurementBinding.SpiritAnimals_MainMenu_QuestBoard();
			AppMeasurementBinding.SpiritAnimals_Game_Quest();
			//FREEFORM CO-OP
			ChatBoxManager.Instance.m_TopChatCollider.SetActive(false);
			EnterNPC();
			ShowQuestMaster2GUI();
			if (PlayerCombatant.m_Instance != null)
			{
				PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.QUESTMASTER2);
			}
		}
	}
	public void ShowQuestMasterGUI()
	{
		DisableAllGUI();
		m_QuestMasterCam.SetActive(true);
		SetTopTitle(QuestMasterTitle);
		QuickNavDialogueManager.instance.PlayQuestsArriveVO();
		QuickNavTutorial.instance.ShowFirstQuestBoardScreen();
		//FREEFORM CO-OP
		if (m_ForceRoomJoin)
		{
			MultiplayerLobbyManager.m_JoiningRoomFromInvite = true;
			m_MultiplayerSwitcher.MultiplayerPressed();
			m_LoadingIntoRoomPopup.Initialise("Joining Room","Connecting, please wait...");
			if(PhotonNetwork.connected)
			{
				CourtyardLobbyManager.Instance.SetActive(false);	//need to do this otherwise the button switching below breaks
				JoinRoom();
			}
			else
			{
				MultiplayerLobbyManager.ConnectedToPhoton += JoinRoom;
				MultiplayerLobbyManager.FailedToConnectToPhoton += FailedToConnect;
			}
		}
	}
	public void ShowQuestMaster2GUI()
	{
		DisableAllGUI();
		m_QuestMaster2Cam.SetActive(true);
		SetTopTitle(QuestMaster2Title);

		m_refQM2AutoSelectSoloScript.QuestsPressed(0.0f);

		QuickNavTutorial.instance.ShowFirstQuestBoardScreen();
		//FREEFORM CO-OP
		if (m_ForceRoomJoin)
		{
			// Same invite flow as ShowQuestMasterGUI, started here from the second quest board.
			MultiplayerLobbyManager.m_JoiningRoomFromInvite = true;
			m_MultiplayerSwitcher.MultiplayerPressed();
			m_LoadingIntoRoomPopup.Initialise("Joining Room", "Connecting, please wait...");
			if (PhotonNetwork.connected)
			{
				CourtyardLobbyManager.Instance.SetActive(false);	//need to do this otherwise the button switching below breaks
				JoinRoom();
			}
			else
			{
				MultiplayerLobbyManager.ConnectedToPhoton += JoinRoom;
				MultiplayerLobbyManager.FailedToConnectToPhoton += FailedToConnect;
			}
		}
	}
	private void JoinRoom()
	{
		// Both handlers are removed first, so the join runs once even if connection events fire
		// again. On the direct call path these removals do nothing.
		MultiplayerLobbyManager.ConnectedToPhoton -= JoinRoom;
		MultiplayerLobbyManager.FailedToConnectToPhoton -= FailedToConnect;
		StartCoroutine(DelayedJoinRoom());
	}
	private IEnumerator DelayedJoinRoom()
	{
		// Give ourselves and everyone else a chance to leave their current rooms.
		yield return new WaitForSeconds(1f);
		// After the one-second wait, this polls each frame until Photon is connected and ready,
		// then waits one more frame before joining the named room.
		while(!PhotonNetwork.connectedAndReady)
		{
			yield return null;
		}
		yield return null;
		m_LobbyManager.m_InFriendsLobby = true;
		PhotonNetwork.JoinRoom(m_ForceRoomJoinName);
		//Delay turning this off until we've gotten into the room so that if we slide up the map isn't colliding
		yield return new WaitForSeconds(5f);
		m_ForceRoomJoin = false;
	}
	private void FailedToConnect()
	{
		MultiplayerLobbyManager.ConnectedToPhoton -= JoinRoom;
		MultiplayerLobbyManager.FailedToConnectToPhoton -= FailedToConnect;

		// Both the invite flag and m_ForceRoomJoin are cleared after a failed connect.
		MultiplayerLobbyManager.m_JoiningRoomFromInvite = false;
		m_ForceRoomJoin = false;
	}
	public void QuickSwitchToQuestMaster()
	{
		SetTopTitle(QuestMasterTitle);
	}

	void OnApplicationFocus(bool focus)
	{
		if(!focus)
		{
			EtceteraAndroid.hideProgressDialog();	//can get stuck on UIM
		}
	}
	
	public void SwitchToArmoury()
	{
		m_EmoteMenu.Close();
		// The pet render target is turned on even when map mode takes the tap.
		if(m_PetRenderLayerTarget != null)
		{
			m_PetRenderLayerTarget.SetActive(true);
		}
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.ARMOURY);
		}
		else
		{
			// The switch runs 0.1 seconds later through Invoke by method name, so renaming
			// DoSwitchToArmoury would stop it being called. Repeated taps queue repeated calls,
			// and the active-camera check in DoSwitchToArmoury drops all but the first.
			Invoke("DoSwitchToArmoury", 0.1f);
		}
	}
	private void DoSwitchToArmoury()
	{
		// Already came here quickly, just get out.
		if (m_ArmouryCam.gameObject.activeInHierarchy)
		{
			return;
		}
		AppMeasurementBinding.SpiritAnimals_MainMenu_Armory();
		AppMeasurementBinding.SpiritAnimals_Game_Armory();
		EnterNPC();
		ShowArmouryGUI();
		PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.ARMOURY);
	}
	private void ShowArmouryGUI()
	{
		DisableAllGUI();
		m_ArmouryCam.SetActive(true);
		SetTopTitle(ArmouryTitle);
		// Passing true shows the skills box frame behind the armoury.
		SwitchToFabricBG(true);
		m_MainNameLevelPlate.SetActive(false);
		QuickNavTutorial.instance.ShowFirstArmouryScreen();
	}
	public void SwitchToShadyMerchant()
	{
		m_EmoteMenu.Close();
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.MERCHANT);
		}
		else
		{
			// Uses the same delayed, name-based Invoke as the armoury. DoSwitchToShadyMerchant
			// returns early when the merchant camera is already on.
			Invoke("DoSwitchToShadyMerchant", 0.1f);
		}
	}
	private void DoSwitchToShadyMerchant()
	{
		// Already came here quickly, just get out.
		if (m_ShadyMerchantCam.gameObject.activeInHierarchy)
		{
			return;
		}
		AppMeasurementBinding.SpiritAnimals_MainMenu_Merchant();
		AppMeasurementBinding.SpiritAnimals_Game_Merchant();
		EnterNPC();
		ShowMerchantGUI();
		PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.MERCHANT);
	}
	private void ShowMerchantGUI()
	{
		DisableAllGUI();
		m_ShadyMerchantCam.SetActive(true);
		SlidePopupDown();
		SetTopTitle(MerchantTitle);
		SwitchToWaterfall();
		QuickNavDialogueManager.instance.PlayMerchantArriveVO();
		QuickNavTutorial.instance.ShowFirstMerchantScreen();
	}
	public void SwitchToSkills()
	{
		m_EmoteMenu.Close();
		
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.SKILLS);
		}
		else
		{
			AppMeasurementBinding.SpiritAnimals_MainMenu_SkillsMenu();
			AppMeasurementBinding.SpiritAnimals_Game_Skills();
			//FREEFORM CO-OP
			EnterNPC();
			ShowSkillsGUI();
			PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.SKILLS);
		}
	}
	private void ShowSkillsGUI()
	{
		DisableAllGUI();
		m_SkillsCam.SetActive(true);
		SetTopTitle(SkillsTitle);
		SwitchToFabricBG();
		QuickNavDialogueManager.instance.PlaySkillArriveVO();
		QuickNavTutorial.instance.ShowFirstSkillsScreen();
	}
	public void SwitchToTopLair()
	{
		m_EmoteMenu.Close();
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.COUNT);
		}
		else
		{
			AppMeasurementBinding.SpiritAnimals_MainMenu_Lair();
			// GoToLair starts the scene load before other players are notified and the flag is
			// set.
			GoToLair();
			//FREEFORM CO-OP
			PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.LAIR);
			CourtyardRoomManager.m_EnteredFromBottomLair = false;
		}
	}
	public void SwitchToLair()
	{
		m_EmoteMenu.Close();
		if (CourtyardMapManager.m_InMapMode)
		{
			m_MapManager.ButtonClicked(QuickNavSection.LAIR);
		}
		else
		{
			AppMeasurementBinding.SpiritAnimals_MainMenu_Lair();
			GoToLair();
			//FREEFORM CO-OP
			PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfMyNPC(QuickNavSection.LAIR);
			CourtyardRoomManager.m_EnteredFromBottomLair = true;
		}
	}
	public void SwitchToInitial()
	{
		AppMeasurementBinding.SpiritAnimals_Game_Courtyard();
	}
	private void ShowInitialGUI()
	{
		SetTopTitle(FirstMenuTitle);
		m_MainNameLevelPlate.SetActive(true);
		QuickNavTutorial.instance.ShowFirstGreenhavenScreen();
	}
	public void ArrivedAtNPC(QuickNavSection a_Section, Transform a_NPCTransform = null)
	{
		m_CurrentSection = a_Section;
	}
	public void WalkedAwayFromNPC()
	{
		SetTopTitle(FirstMenuTitle);
	}
	private void EnterNPC()
	{
		// Entering hides the floating buttons, cancels and blocks the player's mouse movement,
		// hides the player and the health bars, and sets m_InNPC so Update stops highlighting.
		m_FloatingButtonsPanel.SetActive(false);
		if (PlayerCombatant.m_Instance != null)
		{
			PlayerCombatant.m_Instance.CancelMouseInputOrders();
			// This object is the blocker key, and LeaveNPC removes the same key.
			PlayerCombatant.AddMouseMovementBlocker(this);
			PlayerCombatant.m_Instance.ShowPlayer(false);
		}
		HealthBarHelper.Instance.gameObject.SetActive(false);
		m_InNPC = true;
	}
	public void LeaveNPC()
	{
		// This check runs before DisableAllGUI turns the cameras off, so leaving the armoury or
		// skills screen saves the player data to file.
		if (m_ArmouryCam.activeInHierarchy || m_SkillsCam.activeInHierarchy)
		{
			PersistentPlayerData.m_PlayerData.SaveToFile(true);
		}
		DisableAllGUI();
		m_MainNameLevelPlate.SetActive(true);
		m_FloatingButtonsPanel.SetActive(true);
		// m_InNPC is cleared one frame later, so Update's highlight raycast does not run in the
		// frame the NPC screen closes.
		StartCoroutine(DelayedSetNPCBoolOff());
		ArrivedAtNPC(m_CurrentSection);
		ChatBoxManager.Instance.m_TopChatCollider.SetActive(true);
		SwitchToWaterfall();
		if (PlayerCombatant.m_Instance != null)
		{
			PlayerCombatant.RemoveMouseMovementBlocker(this);
			PlayerCombatant.m_Instance.ShowPlayer(true);
		}
		// In a room whose custom properties contain "cy", or when offline, other players are told
		// this player has left the NPC. Otherwise the lobby is reactivated and reconnects to the
		// last room.
		if ((PhotonNetwork.room != null && PhotonNetwork.room.customProperties.ContainsKey("cy")) || PhotonNetwork.offlineMode)
		{
			PlayerCombatant.m_Instance.m_MultiplayerController.NotifyOthersOfNoNPC();
		}
		else
		{
			CourtyardLobbyManager.Instance.SetActive(true);
			CourtyardLobbyManager.Instance.ReconnectToLastRoom();
		}

		HealthBarHelper.Instance.gameObject.SetActive(true);
		SetTopTitle(FirstMenuTitle);
		AppMeasurementBinding.SpiritAnimals_Game_Courtyard();
	}
	private IEnumerator DelayedSetNPCBoolOff()
	{
		yield return null;
		m_InNPC = false;
	}
	protected void SlidePopup()
	{
	}
	protected void SlidePopupDown()
	{
	}
	public void TogglePopup()
	{
		// m_PopupShowing decides which way the popup slides.
		if (m_PopupShowing)
		{
			SlidePopupDown();
		}
		else
		{
			SlidePopup();
		}
	}
	private void SwitchToWaterfall()
	{
		// This only hides the frame, and only when one is assigned.
		if (m_SkillsBoxFrame)
		{
			m_SkillsBoxFrame.SetActive(false);
		}
	}
	private void SwitchToFabricBG(bool a_UsePlayerFrame = false)
	{
		// The frame is shown only when it is assigned and a_UsePlayerFrame is true, as from the
		// armoury. Otherwise it is hidden, as for skills.
		if (m_SkillsBoxFrame && a_UsePlayerFrame)
		{
			m_SkillsBoxFrame.SetActive(true);
		}
		else if (m_SkillsBoxFrame)
		{
			m_SkillsBoxFrame.SetActive(false);
		}
	}
	//FREEFORM CO-OP
	public static void ForceJoinRoom(string a_RoomName)
	{
		// Requests made while one is pending are ignored. The flag and name are static, so they
		// survive the courtyard scene load, and Start picks them up there.
		if(!m_ForceRoomJoin)
		{
			m_ForceRoomJoin = true;
			m_ForceRoomJoinName = a_RoomName;
			if(PhotonNetwork.room != null)
			{
				PhotonNetwork.LeaveRoom();
			}
			Helper.LoadCourtyardScene();
		}
	}
}
