/*
 * Drives the main-menu hub. A castle camera moves between a start view and the quest, armoury,
 * skills, merchant and lair sections, and the section cameras, titles and button sprites change to
 * match. The armoury, merchant, skills, lair and start switches first ask for confirmation while a
 * Photon room is joined. PlayMoveSectionAnim then records the target in m_MovingTo, hides the nav
 * and title bars and starts a camera clip chosen by the from/to pair. Update polls the camera each
 * frame; once no clip plays, it commits m_CurrentSection and calls the matching Show method. A
 * static flag set by ForceJoinRoom survives a scene load so that Awake heads straight to the quest
 * board and joins a named room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles the popup in the top left for quick navigation around the Main Menu.
/// </summary>
public class QuickNavPopupManager : MonoBehaviour
{
    //Cams
    public GameObject m_QuestMasterCam;
    public GameObject m_ArmouryCam;
    public GameObject m_ShadyMerchantCam;
    public GameObject m_SkillsCam;
    /// <summary>
    /// Optional; every use checks for null. InitialiseQuickNav, ResetToQuickNav and the quest and
    /// library views turn it on, and the armoury, merchant and skills views turn it off.
    /// </summary>
    public GameObject m_ParticleEffectsParent;
    public GameObject m_UIButtonPlayAnimations;
    public Animation m_FastButtonAnimation;
    public Animation m_PanelAnimation;
    public UILabel m_TopTitleLabel;
    /// <summary>
    /// Read only by TogglePopup to choose between the hide and show hooks; nothing in this class
    /// assigns it.
    /// </summary>
    public bool m_PopupShowing;
    public Collider m_CollisionBlocker;
    /// <summary>
    /// Optional frame. Only the armoury arrival shows it, through SwitchToFabricBG(true); every
    /// other view and every move in progress hides it.
    /// </summary>
    public GameObject m_SkillsBoxFrame;
    
    // Cam transition anims
    public Animation m_CastleCamera;
    /// <summary>
    /// These strings are state names on m_CastleCamera. PlayCamAnim skips an empty name or one with
    /// no matching state. m_FirstAnim is used for any move that starts from NONE, whatever its
    /// target.
    /// </summary>
    public string m_FirstAnim;
    public string m_StartToArmoury;
    public string m_StartToLair;
    public string m_StartToMerchant;
    public string m_StartToQuest;
    public string m_StartToSkills;
    public string m_MerchantToArmoury;
    public string m_MerchantToLair;
    public string m_MerchantToQuest;
    public string m_MerchantToSkills;
    public string m_QuestToArmoury;
    public string m_QuestToLair;
    public string m_QuestToMerchant;
    public string m_QuestToSkills;
    public string m_ArmouryToLair;
    public string m_ArmouryToMerchant;
    public string m_ArmouryToQuest;
    public string m_ArmouryToSkills;
    public string m_SkillsToArmoury;
    public string m_SkillsToLair;
    public string m_SkillsToMerchant;
    public string m_SkillsToQuest;
    /// <summary>
    /// Returns to the start view are given as clips, and PlayMoveSectionAnim passes their name, so
    /// each must be assigned and its name must also exist as a state on m_CastleCamera.
    /// </summary>
    public AnimationClip m_MerchantToStart;
    public AnimationClip m_QuestToStart;
    public AnimationClip m_ArmouryToStart;
    public AnimationClip m_SkillsToStart;
    // END

    // Bottom Nav anims
    public Animation m_BotNavBar;
    public string m_ShowNavBarAnim;
    public string m_HideNavBarAnim;
    /// <summary>
    /// Turned off when a move starts and back on when it finishes; every entry must be non-null
    /// because each is toggled directly.
    /// </summary>
    public GameObject[] m_HideWhenNavigating;
    // END

    // Title anims
    public Animation m_TitleBar;
    public string m_ShowTitleAnim;
    public string m_HideTitleAnim;
    // END
    
    public static string m_ForceRoomJoinName = null;
    // ENUM used to determine what UI is shown.
    private QuickNavSection m_CurrentSection = QuickNavSection.START;
    /// <summary>
    /// Target of the move in progress. Update treats NONE as idle and sets it back to NONE once the
    /// move completes.
    /// </summary>
    private QuickNavSection m_MovingTo;

    //Buttons
    public UIImageButton m_HomeButton;
    public UIImageButton m_MerchantButton;
    public UIImageButton m_QuestsButton;
    public UIImageButton m_ArmouryButton;
    public UIImageButton m_SkillsButton;
    public UIImageButton m_LairButton;
    /// <summary>
    /// Sprite names captured in Awake from the home button and shared by every nav button except
    /// quests. m_BtnPressedSpriteName is also the frozen look given to the selected button.
    /// </summary>
    string m_BtnNormalSpriteName;
    string m_BtnHoverSpriteName;
    string m_BtnPressedSpriteName = null;
    /// <summary>
    /// Separate set captured from the quests button so ResetAButtonsSprites can restore that
    /// button's own art.
    /// </summary>
    string m_QuestBtnNormal;
    string m_QuestBtnHover;
    string m_QuestBtnPressed = null;

    // Player Data
    public UISlider m_BondBar;
    public UILabel m_GoldLabel;
    public UILabel m_TokensLabel;
    /// <summary>
    /// Filled once in Awake with the player's name and level.
    /// </summary>
    public UILabel[] m_NameLevelPlates;
    public GameObject m_MainNameLevelPlate;
    public UILabel m_PetStatsTitle;
    public UILabel[] m_PetNamePlates;

    public GameObject m_LairTiger;
    public GameObject m_LairFox;
    public GameObject m_LairPenguin;
    public GameObject m_LairKomodo;

    //Multiplayer Quick Jump in
    public LoadingPopup m_LoadingIntoRoomPopup;
    /// <summary>
    /// Static flag set by ForceJoinRoom and cleared in ShowQuestMasterGUI. While it is set, Awake
    /// skips the intro clip and PlayCamAnim jumps every clip to its end.
    /// </summary>
    public static bool m_ForceRoomJoin;
    public SimplePopupDisplay m_FriendsSimplePopup;

    /// <summary>
    /// Outline currently lit by pointer hover in Update, or null. Only this one is turned off when
    /// the pointer moves elsewhere.
    /// </summary>
    NPCOutline m_CurrentlyHighlighted;

    //Multiplayer
    public QuestMultiplayerSelector m_MultiplayerSwitcher;
    public MultiplayerLobbyManager m_LobbyManager;

    #region Properties

    /// <value>
    /// The name of the first menu.
    /// </value>
    public string FirstMenuTitle
    {
        // Looked up on every read, so titles follow the current language; the other title
        // properties work the same way.
        get { return I18nConstants.GetTranslatedText("Greenhaven", TextCase.UpperCase); }
    }

    /// <value>
    /// The name for the quest master node.
    /// </value>
    public string QuestMasterTitle
    {
        get { return I18nConstants.GetTranslatedText("Quests", TextCase.UpperCase); }
    }

    /// <value>
    /// The name for the library node.
    /// </value>
    public string LibraryTitle
    {
        get { return I18nConstants.GetTranslatedText("Library", TextCase.UpperCase); }
    }

    /// <value>
    /// The name for the armoury node.
    /// </value>
    public string ArmouryTitle
    {
        get { return I18nConstants.GetTranslatedText("MyArmoury", TextCase.UpperCase); }
    }

    /// <value>
    /// The name for the merchant node.
    /// </value>
    public string MerchantTitle
    {
        get { return I18nConstants.GetTranslatedText("Merchant", TextCase.UpperCase); }
    }

    /// <value>
    /// The name for the skills node.
    /// </value>
    public string SkillsTitle
    {
        get { return I18nConstants.GetTranslatedText("MySkills", TextCase.UpperCase); }
    }

    #endregion

    #region UnityFunctions
    /// <summary>
    /// The sprite caches below must be filled before InitialiseQuickNav or SwitchToQuestMaster call
    /// ResetButtonSprites, which is why those calls come after them.
    /// </summary>
    void Awake()
    {
        // Any move started below calls DisableAllGUI, which turns this camera off again until a
        // section's Show method runs.
        m_QuestMasterCam.SetActive(true);

        foreach (var plate in m_NameLevelPlates)
        {
            // For example, a player named Hero at level 5 reads "Hero - Level 5".
            plate.text = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PlayerName + " - Level " + PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        }
        foreach (var petPlate in m_PetNamePlates)
        {
            // Komodo gets a fixed species phrase. Every other species uses its enum name passed
            // through DatabaseBaseObject.ToCamelCase after "<pet name> the ".
            if (PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex == (int)EPetSpecies.KOMODO)
            {
                petPlate.text = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PetName + " the Komodo Dragon";
            }
            else
            {
                petPlate.text = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_PetName + " the " + DatabaseBaseObject.ToCamelCase(((EPetSpecies)PersistentPlayerData.m_PlayerData.m_CurrentPet.m_PetIndex).ToString());
            }
        }

        // The home button's sprite names become the default set for every nav button except
        // quests.
        if (m_HomeButton != null)
        {
            m_BtnNormalSpriteName = m_HomeButton.normalSprite;
            m_BtnHoverSpriteName = m_HomeButton.hoverSprite;
            m_BtnPressedSpriteName = m_HomeButton.pressedSprite;
        }

        if (m_QuestsButton != null)
        {
            m_QuestBtnNormal = m_QuestsButton.normalSprite;
            m_QuestBtnHover = m_QuestsButton.hoverSprite;
            m_QuestBtnPressed = m_QuestsButton.pressedSprite;
        }
        // With a pending invite join, m_CurrentSection is still START, so this plays
        // m_StartToQuest. PlayCamAnim jumps that clip to its end because m_ForceRoomJoin is set.
        if (m_ForceRoomJoin)
        {
            SwitchToQuestMaster();
        }
        else
        {
            InitialiseQuickNav();
        }
        m_TopTitleLabel.text = FirstMenuTitle;

        UpdateGoldLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGold());
        UpdateTokensLabel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.GetGreenheartTokens());
        // The slider takes the bond amount as a share of the maximum.
        m_BondBar.sliderValue = PersistentPlayerData.m_PlayerData.m_LairData.m_BondAmount / PersistentPlayerData.m_PlayerData.m_LairData.m_MaxBondAmount;

        // These events keep the labels current after later gold and token changes. OnDestroy
        // removes the same handlers so the player data no longer calls into this component.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.GoldSet += UpdateGoldLabel;
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.TokensSet += UpdateTokensLabel;
    }

    /// <summary>
    /// Must stay paired with the subscriptions made in Awake.
    /// </summary>
    void OnDestroy()
    {
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.GoldSet -= UpdateGoldLabel;
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.TokensSet -= UpdateTokensLabel;
    }

    #endregion

    #region SpecialLevels
    public void OnSpecialLevelTriggered(string a_Level)
    {
        // Leaves the hub for the named level through JALVIBEXApplication.LoadLevelThroughBlank.
        JALVIBEXApplication.LoadLevelThroughBlank(a_Level);
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        // This is the arrival step of a move: the first frame the castle camera is not playing
        // finishes it. If PlayMoveSectionAnim found no clip, nothing plays, so the move completes
        // on the next frame with no transition.
        if (m_MovingTo != QuickNavSection.NONE)
        {
            if (!m_CastleCamera.isPlaying)
            {
                ShowNavBar();
                ShowTitle();
                ShowHideWhenNav(true);
                // The section is committed before the Show call so that later SwitchTo guards
                // compare against the new section.
                m_CurrentSection = m_MovingTo;
                // Bottom button hover effects are live only at the start view.
                if (m_MovingTo == QuickNavSection.START)
                {
                    EnableBottomButtonHovering(true);
                }
                else
                {
                    EnableBottomButtonHovering(false);
                }
                if (m_MovingTo == QuickNavSection.QUESTMASTER)
                {
                    ShowQuestMasterGUI();
                }
                else if (m_MovingTo == QuickNavSection.ARMOURY)
                {
                    ShowArmouryGUI();
                }
                else if (m_MovingTo == QuickNavSection.SKILLS)
                {
                    ShowSkillsGUI();
                }
                else if (m_MovingTo == QuickNavSection.MERCHANT)
                {
                    ShowMerchantGUI();
                }
                else if (m_MovingTo == QuickNavSection.LAIR)
                {
                    // The lair has no view in this scene; arriving there loads the lair scene
                    // instead.
                    GoToLair();
                }
                else if (m_MovingTo == QuickNavSection.START)
                {
                    ShowInitialGUI();
                }
                // Clearing the target stops this block from running the Show call again on every
                // frame.
                m_MovingTo = QuickNavSection.NONE;
            }
        }
        // Pointer highlighting runs only when resting at the start view, with no move pending and
        // the game not paused (timeScale 0). In every other case the highlight is cleared.
        if (m_CurrentSection == QuickNavSection.START && m_MovingTo == QuickNavSection.NONE && Time.timeScale != 0)
        {
            TouchInputManager.InputState inputInfo;
            // Unity's Default layer is 0. If Ground were layer 8, the mask would be 1 | 256 = 257,
            // so only colliders on those two layers are hit.
            int layerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Ground");
            TouchInputManager.Raycast(out inputInfo, layerMask);

            if (inputInfo.RayHitData.collider != null)
            {
                // Only colliders that carry NPCOutline are highlighted; hitting anything else, or
                // nothing, clears the current highlight.
                NPCOutline outline = inputInfo.RayHitData.collider.GetComponent<NPCOutline>();
                if (outline != null)
                {
                    outline.TurnOnHighlighting();
                    // The previous outline is turned off only when it differs, so hovering the
                    // same NPC frame after frame keeps it lit.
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
    }

    //##########################################################################################
    //############################################################ Currency Labels Updated
    //##########################################################################################
    void TurnOffCurrentHighlight()
    {
        // Does nothing when no outline is stored, which is the usual case, because Update calls
        // this on every frame away from the start view.
        if (m_CurrentlyHighlighted != null)
        {
            m_CurrentlyHighlighted.TurnOffHighlighting();
            m_CurrentlyHighlighted = null;
        }
    }

    void UpdateGoldLabel(int amount)
    {
        // Concatenation gives the plain integer text, e.g. 1500 shows as "1500" with no thousands
        // separator.
        m_GoldLabel.text = "" + amount;
    }

    void UpdateTokensLabel(int amount)
    {
        m_TokensLabel.text = "" + amount;
    }

    //##########################################################################################
    //############################################################ Functionality for nav buttons.
    //##########################################################################################
    public void GoToMainMenu()
    {
        // Leaves the hub for the character selection scene.
        JALVIBEXApplication.LoadLevelThroughBlank("scCharacterSelection");
    }

    public void GoToLair()
    {
        JALVIBEXApplication.LoadLevelThroughBlank("scPetLair");
    }

    //##########################################################################################
    //############################################################ Disable all gui, reset colours
    //##########################################################################################
    private void DisableAllGUI()
    {
        // Turns off all four section cameras. Every animated move calls this first, so only the
        // Show method for the target turns one back on.
        m_QuestMasterCam.SetActive(false);
        m_ArmouryCam.SetActive(false);
        m_ShadyMerchantCam.SetActive(false);
        m_SkillsCam.SetActive(false);
    }


    //##########################################################################################
    //############################################################ Method to reset the GUI to its base state
    //##########################################################################################
    public void ResetToQuickNav()
    {

        // Player data is saved only when leaving the armoury or skills view, checked before
        // anything else changes. This method resets the title and frame but leaves
        // m_CurrentSection and the castle camera untouched.
        if (m_ArmouryCam.activeInHierarchy || m_SkillsCam.activeInHierarchy)
        {
            PersistentPlayerData.m_PlayerData.SaveToFile(true);
        }

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(true);

        m_TopTitleLabel.text = FirstMenuTitle;

        SwitchToWaterfall();
    }

    /// <summary>
    /// Initialises the quick nav.
    /// </summary>
    public void InitialiseQuickNav()
    {
        // NONE makes PlayMoveSectionAnim pick m_FirstAnim. If the castle camera is already
        // playing, no move starts here and the section stays NONE.
        m_CurrentSection = QuickNavSection.NONE;
        if (!m_CastleCamera.isPlaying)
        {
            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.START);
        }

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(true);

        m_TopTitleLabel.text = FirstMenuTitle;

        // Home is shown as the selected button whether or not the move started.
        ResetButtonSprites();
        FreezeButtonSprite(m_HomeButton);
    }

    //##########################################################################################
    //############################################################ Switch between sections of the GUI.
    //##########################################################################################

    /// <summary>
    /// Switches to quest master.
    /// </summary>
    public void SwitchToQuestMaster()
    {
        // Input is ignored while a camera clip plays or when already at the target. Unlike the
        // other section switches, this one shows no room confirmation.
        if (!m_CastleCamera.isPlaying && m_CurrentSection != QuickNavSection.QUESTMASTER)
        {
            //Track Throughput
            AppMeasurementBinding.SpiritAnimals_MainMenu_QuestBoard();
            AppMeasurementBinding.SpiritAnimals_Game_Quest();

            // Button sprites change at once, before the camera arrives.
            ResetButtonSprites();
            FreezeButtonSprite(m_QuestsButton);

            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.QUESTMASTER);
        }
    }

    //##########################################################################################
    //############################################################ Avatar Image upload callbacks
    //##########################################################################################
    private void ImageUploadSuccess(Dictionary<string, object> a_Dict)
    {
        // Concatenating a Dictionary prints its type name, not its entries.
        Debug.Log("Image upload succeeded! Dict = [" + a_Dict + "].");
    }

    private void ImageUploadFailed(bool a_Failed)
    {
        Debug.LogError("Image upload failed with Failed = [" + a_Failed + "].");
    }

    /// <summary>
    /// Runs from Update when a move to QUESTMASTER completes.
    /// </summary>
    void ShowQuestMasterGUI()
    {
        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(true);

        m_QuestMasterCam.SetActive(true);
        m_ArmouryCam.SetActive(false);
        m_ShadyMerchantCam.SetActive(false);
        m_SkillsCam.SetActive(false);

        m_TopTitleLabel.text = QuestMasterTitle;
        SwitchToWaterfall();
        m_MainNameLevelPlate.SetActive(false);

        // The arrival voice line and first-visit tutorial go through static instances, which must
        // exist in the scene.
        QuickNavDialogueManager.instance.PlayQuestsArriveVO();
        QuickNavTutorial.instance.ShowFirstQuestBoardScreen();

        // Invite flow: mark the lobby as joining from an invite, switch the quest board to
        // multiplayer and show a loading popup. The join starts now if Photon is already
        // connected; otherwise it waits for one of the lobby's connect events.
        if (m_ForceRoomJoin)
        {
            MultiplayerLobbyManager.m_JoiningRoomFromInvite = true;
            m_MultiplayerSwitcher.MultiplayerPressed();
            m_LoadingIntoRoomPopup.Initialise("Joining Room", "Connecting, please wait...");
            if (PhotonNetwork.connected)
            {
                JoinRoom();
            }
            else
            {
                MultiplayerLobbyManager.ConnectedToPhoton += JoinRoom;
                MultiplayerLobbyManager.FailedToConnectToPhoton += FailedToConnect;
            }
            // Cleared here so later moves play clips at normal speed and a later Awake does not
            // repeat the join. m_ForceRoomJoinName keeps its value for the delayed join.
            m_ForceRoomJoin = false;
        }
    }

    /// <summary>
    /// Runs both directly and as a ConnectedToPhoton handler. Removing both handlers first means
    /// the join is scheduled only once even if connection events fire again.
    /// </summary>
    void JoinRoom()
    {
        MultiplayerLobbyManager.ConnectedToPhoton -= JoinRoom;
        MultiplayerLobbyManager.FailedToConnectToPhoton -= FailedToConnect;
        StartCoroutine(DelayedJoinRoom());
    }

    IEnumerator DelayedJoinRoom()
    {
        // Waits one second of scaled game time. m_InFriendsLobby is set just before the Photon
        // join call.
        yield return new WaitForSeconds(1f);
        m_LobbyManager.m_InFriendsLobby = true;
        PhotonNetwork.JoinRoom(m_ForceRoomJoinName);
    }

    /// <summary>
    /// On a failed connection, both handlers are dropped and the invite flag set in
    /// ShowQuestMasterGUI is cleared.
    /// </summary>
    void FailedToConnect()
    {
        MultiplayerLobbyManager.ConnectedToPhoton -= JoinRoom;
        MultiplayerLobbyManager.FailedToConnectToPhoton -= FailedToConnect;
        MultiplayerLobbyManager.m_JoiningRoomFromInvite = false;
    }

    /// <summary>
    /// Instant version of the quest view: the quest camera and title are set without a camera clip,
    /// sprite change, voice line or change to m_CurrentSection.
    /// </summary>
    public void QuickSwitchToQuestMaster()
    {
        m_QuestMasterCam.SetActive(true);
        m_ArmouryCam.SetActive(false);
        m_ShadyMerchantCam.SetActive(false);
        m_SkillsCam.SetActive(false);

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(true);

        m_TopTitleLabel.text = QuestMasterTitle;
        SwitchToWaterfall();
    }

    /// <summary>
    /// No library camera exists here, so all four section cameras are turned off and only the title
    /// changes; m_CurrentSection stays as it was.
    /// </summary>
    public void SwitchToLibrary()
    {
        m_QuestMasterCam.SetActive(false);
        m_ArmouryCam.SetActive(false);
        m_ShadyMerchantCam.SetActive(false);
        m_SkillsCam.SetActive(false);

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(true);

        SlidePopupDown();

        m_TopTitleLabel.text = LibraryTitle;
        SwitchToWaterfall();
    }

    /// <summary>
    /// While in a Photon room, the move waits for the player in the friends popup: accept runs
    /// AllowSwitchToArmoury, and cancel only drops the handlers. Outside a room it proceeds at
    /// once. The merchant, skills, lair and start switches follow the same pattern.
    /// </summary>
    public void SwitchToArmoury()
    {

        if ( PhotonNetwork.room != null)
        {
            m_FriendsSimplePopup.OnAcceptButtonClicked += AllowSwitchToArmoury;
            m_FriendsSimplePopup.OnCancelButtonClicked += SwitchToArmouryCancelled;
            m_FriendsSimplePopup.InitPopup("Leaving Multiplayer", "Are you sure you want to exit this multiplayer room?", "Yes", "Cancel");
        }
        else
        {
            AllowSwitchToArmoury();
        }
    }

    private void AllowSwitchToArmoury()
    {
        // Both handlers are removed on either outcome so that a later popup does not run this
        // switch again. When this is called directly, they were never added and removing them does
        // nothing.
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToArmoury;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToArmouryCancelled;

        if (!m_CastleCamera.isPlaying && m_CurrentSection != QuickNavSection.ARMOURY)
        {
            //Track Throughput
            AppMeasurementBinding.SpiritAnimals_MainMenu_Armory();
            AppMeasurementBinding.SpiritAnimals_Game_Armory();

            ResetButtonSprites();
            FreezeButtonSprite(m_ArmouryButton);

            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.ARMOURY);
        }
    }

    void SwitchToArmouryCancelled()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToArmoury;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToArmouryCancelled;
    }

    /// <summary>
    /// Runs from Update on arrival. The armoury is the only view that shows m_SkillsBoxFrame, and
    /// it turns particles off.
    /// </summary>
    void ShowArmouryGUI()
    {
        m_QuestMasterCam.SetActive(false);
        m_ArmouryCam.SetActive(true);
        m_ShadyMerchantCam.SetActive(false);
        m_SkillsCam.SetActive(false);

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(false);

        SlidePopupDown();

        m_TopTitleLabel.text = ArmouryTitle;
        SwitchToFabricBG(true);
        m_MainNameLevelPlate.SetActive(false);

        QuickNavTutorial.instance.ShowFirstArmouryScreen();
    }

    public void SwitchToShadyMerchant()
    {
        if (PhotonNetwork.room != null)
        {
            m_FriendsSimplePopup.OnAcceptButtonClicked += AllowSwitchToMerchant;
            m_FriendsSimplePopup.OnCancelButtonClicked += SwitchToMerchantCancelled;
            m_FriendsSimplePopup.InitPopup("Leaving Multiplayer", "Are you sure you want to exit this multiplayer room?", "Yes", "Cancel");
        }
        else
        {
            AllowSwitchToMerchant();
        }
    }

    /// <summary>
    /// Same confirmation cleanup and guard as the armoury switch, using the merchant button and the
    /// merchant clips.
    /// </summary>
    private void AllowSwitchToMerchant()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToMerchant;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToMerchantCancelled;

        if (!m_CastleCamera.isPlaying && m_CurrentSection != QuickNavSection.MERCHANT)
        {
            //Track Throughput
            AppMeasurementBinding.SpiritAnimals_MainMenu_Merchant();
            AppMeasurementBinding.SpiritAnimals_Game_Merchant();

            ResetButtonSprites();
            FreezeButtonSprite(m_MerchantButton);

            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.MERCHANT);
        }
    }

    void SwitchToMerchantCancelled()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToMerchant;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToMerchantCancelled;
    }

    /// <summary>
    /// The merchant view hides the frame through SwitchToWaterfall but, unlike the quest view,
    /// turns particles off.
    /// </summary>
    void ShowMerchantGUI()
    {
        m_QuestMasterCam.SetActive(false);
        m_ArmouryCam.SetActive(false);
        m_ShadyMerchantCam.SetActive(true);
        m_SkillsCam.SetActive(false);

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(false);

        SlidePopupDown();

        m_TopTitleLabel.text = MerchantTitle;
        SwitchToWaterfall();
        m_MainNameLevelPlate.SetActive(false);

        QuickNavDialogueManager.instance.PlayMerchantArriveVO();
        QuickNavTutorial.instance.ShowFirstMerchantScreen();
    }

    public void SwitchToSkills()
    {
        if (PhotonNetwork.room != null)
        {
            m_FriendsSimplePopup.OnAcceptButtonClicked += AllowSwitchToSkills;
            m_FriendsSimplePopup.OnCancelButtonClicked += SwitchToSkillsCancelled;
            m_FriendsSimplePopup.InitPopup("Leaving Multiplayer", "Are you sure you want to exit this multiplayer room?", "Yes", "Cancel");
        }
        else
        {
            AllowSwitchToSkills();
        }
    }

    private void AllowSwitchToSkills()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToSkills;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToSkillsCancelled;
        if (!m_CastleCamera.isPlaying && m_CurrentSection != QuickNavSection.SKILLS)
        {
            //Track Throughput
            AppMeasurementBinding.SpiritAnimals_MainMenu_SkillsMenu();
            AppMeasurementBinding.SpiritAnimals_Game_Skills();

            ResetButtonSprites();
            FreezeButtonSprite(m_SkillsButton);

            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.SKILLS);
        }
    }

    void SwitchToSkillsCancelled()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToSkills;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToSkillsCancelled;
    }

    /// <summary>
    /// The skills view calls SwitchToFabricBG with its default false, so the frame stays hidden
    /// here.
    /// </summary>
    void ShowSkillsGUI()
    {
        m_QuestMasterCam.SetActive(false);
        m_ArmouryCam.SetActive(false);
        m_SkillsCam.SetActive(true);
        m_ShadyMerchantCam.SetActive(false);

        if (m_ParticleEffectsParent != null)
            m_ParticleEffectsParent.SetActive(false);

        SlidePopupDown();

        m_TopTitleLabel.text = SkillsTitle;
        SwitchToFabricBG();
        m_MainNameLevelPlate.SetActive(false);

        QuickNavDialogueManager.instance.PlaySkillArriveVO();
        QuickNavTutorial.instance.ShowFirstSkillsScreen();
    }

    public void SwitchToLair()
    {
        if (PhotonNetwork.room != null)
        {
            m_FriendsSimplePopup.OnAcceptButtonClicked += AllowSwitchToLair;
            m_FriendsSimplePopup.OnCancelButtonClicked += SwitchToLairCancelled;
            m_FriendsSimplePopup.InitPopup("Leaving Multiplayer", "Are you sure you want to exit this multiplayer room?", "Yes", "Cancel");
        }
        else
        {
            AllowSwitchToLair();
        }
    }

    /// <summary>
    /// Completing this move loads the lair scene from Update through GoToLair. Only one tracking
    /// call is made here, where the other sections make two.
    /// </summary>
    private void AllowSwitchToLair()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToLair;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToLairCancelled;

        if (!m_CastleCamera.isPlaying && m_CurrentSection != QuickNavSection.LAIR)
        {
            //Track Throughput
            AppMeasurementBinding.SpiritAnimals_MainMenu_Lair();

            ResetButtonSprites();
            FreezeButtonSprite(m_LairButton);

            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.LAIR);
        }
    }

    void SwitchToLairCancelled()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToLair;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToLairCancelled;
    }

    /// <summary>
    /// Switches to inital GUI.
    /// </summary>
    public void SwitchToInitial()
    {
        if (PhotonNetwork.room != null)
        {
            m_FriendsSimplePopup.OnAcceptButtonClicked += AllowSwitchToInitial;
            m_FriendsSimplePopup.OnCancelButtonClicked += SwitchToInitialCancelled;
            m_FriendsSimplePopup.InitPopup("Leaving Multiplayer", "Are you sure you want to exit this multiplayer room?", "Yes", "Cancel");
        }
        else
        {
            AllowSwitchToInitial();
        }
    }

    /// <summary>
    /// Unlike the other Allow methods, this one selects the home button before the guard. The
    /// selection therefore happens even when the move is skipped because a clip is playing or the
    /// view is already at START.
    /// </summary>
    private void AllowSwitchToInitial()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToInitial;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToInitialCancelled;

        ResetButtonSprites();
        FreezeButtonSprite(m_HomeButton);

        if (!m_CastleCamera.isPlaying && m_CurrentSection != QuickNavSection.START)
        {
            PlayMoveSectionAnim(m_CurrentSection, QuickNavSection.START);

            //Track Throughput
            AppMeasurementBinding.SpiritAnimals_Game_Courtyard();
        }
    }

    void SwitchToInitialCancelled()
    {
        m_FriendsSimplePopup.OnAcceptButtonClicked -= AllowSwitchToInitial;
        m_FriendsSimplePopup.OnCancelButtonClicked -= SwitchToInitialCancelled;
    }

    /// <summary>
    /// No section camera is turned back on here, so after the move all four stay off from
    /// DisableAllGUI.
    /// </summary>
    void ShowInitialGUI()
    {
        m_TopTitleLabel.text = FirstMenuTitle;
        m_MainNameLevelPlate.SetActive(true);

        QuickNavTutorial.instance.ShowFirstGreenhavenScreen();
    }
    //##########################################################################################
    //############################################################ POPUP Functionality.
    //##########################################################################################

    /// <summary>
    /// Slides the popup up.
    /// </summary>
    protected void SlidePopup()
    {
        // Spot for anything we need to do when the popup is shown.
    }

    /// <summary>
    /// Slides the popup down.
    /// </summary>
    protected void SlidePopupDown()
    {
        // Spot for anything we need to do when the popup is hidden.
    }

    /// <summary>
    /// Toggles the popup.
    /// </summary>
    public void TogglePopup()
    {
        // Picks the hide hook when m_PopupShowing is true, else the show hook.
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
        // Unity's object test also treats a destroyed frame as absent.
        if (m_SkillsBoxFrame)
        {
            m_SkillsBoxFrame.SetActive(false);
        }
    }

    private void SwitchToFabricBG(bool a_UsePlayerFrame = false)
    {
        // The frame shows only when a_UsePlayerFrame is true. The default false hides it, which is
        // how PlayMoveSectionAnim clears it during travel.
        if (m_SkillsBoxFrame && a_UsePlayerFrame)
        {
                m_SkillsBoxFrame.SetActive(true);
        }
        else if (m_SkillsBoxFrame)
        {
            m_SkillsBoxFrame.SetActive(false);
        }
    }

    //##########################################################################################
    //############################################################ BOTTOM NAV BAR MOVEMENT
    //##########################################################################################
    private void HideNavBar()
    {
        // Hide and show are paired: PlayMoveSectionAnim hides both bars, and Update shows them
        // when the move ends.
        m_BotNavBar.Play(m_HideNavBarAnim);
    }

    private void ShowNavBar()
    {
        m_BotNavBar.Play(m_ShowNavBarAnim);
    }

    //##########################################################################################
    //############################################################ TITLE BAR MOVEMENT
    //##########################################################################################
    private void HideTitle()
    {
        m_TitleBar.Play(m_HideTitleAnim);
    }

    private void ShowTitle()
    {
        m_TitleBar.Play(m_ShowTitleAnim);
    }
    //##########################################################################################
    //############################################################ Misc GameObjects
    //##########################################################################################
    private void ShowHideWhenNav(bool a_Show)
    {
        foreach (GameObject obj in m_HideWhenNavigating)
        {
            obj.SetActive(a_Show);
        }
    }
    //##########################################################################################
    //############################################################ Animation playing code.
    //##########################################################################################

    /// <summary>
    /// Play the proper animation for movement between sections of the UI
    /// </summary>
    /// <param name="a_ThisSection"> This enum that the section this UI is in right now</param>
    /// <param name="a_NextSection"> This enum that the section the camera is moving to</param>
    /// <returns>bool to indicate if there is an animation to play or not</returns>
    private bool PlayMoveSectionAnim(QuickNavSection a_ThisSection, QuickNavSection a_NextSection)
    {
        // The target is recorded first because Update watches m_MovingTo and finishes the move
        // once the camera is idle, whether or not a clip is found below.
        m_MovingTo = a_NextSection;
        HideNavBar();
        HideTitle();
        SwitchToFabricBG();
        ShowHideWhenNav(false);
        // The main name plate shows during travel. Each section's Show method hides it again,
        // while the start view keeps it.
        m_MainNameLevelPlate.SetActive(true);

        DisableAllGUI();
        EnableBottomButtonHovering(false);
        // From NONE, m_FirstAnim is used whatever the target. After that, the clip is looked up by
        // the from/to pair, e.g. ARMOURY to SKILLS plays m_ArmouryToSkills. Same-section pairs, a
        // LAIR origin and other unmatched pairs return false with no clip, so Update completes the
        // move on the next frame.
        if (a_ThisSection == QuickNavSection.NONE)
        {
            return PlayCamAnim(m_FirstAnim);
        }
        if (a_ThisSection == QuickNavSection.START)
        {
            if (a_NextSection == QuickNavSection.QUESTMASTER)
            {
                return PlayCamAnim(m_StartToQuest);
            }
            if (a_NextSection == QuickNavSection.ARMOURY)
            {
                return PlayCamAnim(m_StartToArmoury);
            }
            if (a_NextSection == QuickNavSection.SKILLS)
            {
                return PlayCamAnim(m_StartToSkills);
            }
            if (a_NextSection == QuickNavSection.MERCHANT)
            {
                return PlayCamAnim(m_StartToMerchant);
            }
            if (a_NextSection == QuickNavSection.LAIR)
            {
                return PlayCamAnim(m_StartToLair);
            }
        }
        else if (a_ThisSection == QuickNavSection.QUESTMASTER)
        {
            if (a_NextSection == QuickNavSection.ARMOURY)
            {
                return PlayCamAnim(m_QuestToArmoury);
            }
            if (a_NextSection == QuickNavSection.SKILLS)
            {
                return PlayCamAnim(m_QuestToSkills);
            }
            if (a_NextSection == QuickNavSection.MERCHANT)
            {
                return PlayCamAnim(m_QuestToMerchant);
            }
            if (a_NextSection == QuickNavSection.LAIR)
            {
                return PlayCamAnim(m_QuestToLair);
            }
            if (a_NextSection == QuickNavSection.START)
            {
                // Return trips use the AnimationClip fields, so the clip's name is the state name
                // looked up in PlayCamAnim.
                return PlayCamAnim(m_QuestToStart.name);
            }
        }
        else if (a_ThisSection == QuickNavSection.ARMOURY)
        {
            if (a_NextSection == QuickNavSection.QUESTMASTER)
            {
                return PlayCamAnim(m_ArmouryToQuest);
            }
            if (a_NextSection == QuickNavSection.SKILLS)
            {
                return PlayCamAnim(m_ArmouryToSkills);
            }
            if (a_NextSection == QuickNavSection.MERCHANT)
            {
                return PlayCamAnim(m_ArmouryToMerchant);
            }
            if (a_NextSection == QuickNavSection.LAIR)
            {
                return PlayCamAnim(m_ArmouryToLair);
            }
            if (a_NextSection == QuickNavSection.START)
            {
                return PlayCamAnim(m_ArmouryToStart.name);
            }
        }
        else if (a_ThisSection == QuickNavSection.SKILLS)
        {
            if (a_NextSection == QuickNavSection.QUESTMASTER)
            {
                return PlayCamAnim(m_SkillsToQuest);
            }
            if (a_NextSection == QuickNavSection.ARMOURY)
            {
                return PlayCamAnim(m_SkillsToArmoury);
            }
            if (a_NextSection == QuickNavSection.MERCHANT)
            {
                return PlayCamAnim(m_SkillsToMerchant);
            }
            if (a_NextSection == QuickNavSection.LAIR)
            {
                return PlayCamAnim(m_SkillsToLair);
            }
            if (a_NextSection == QuickNavSection.START)
            {
                return PlayCamAnim(m_SkillsToStart.name);
            }
        }
        else if (a_ThisSection == QuickNavSection.MERCHANT)
        {
            if (a_NextSection == QuickNavSection.QUESTMASTER)
            {
                return PlayCamAnim(m_MerchantToQuest);
            }
            if (a_NextSection == QuickNavSection.ARMOURY)
            {
                return PlayCamAnim(m_MerchantToArmoury);
            }
            if (a_NextSection == QuickNavSection.SKILLS)
            {
                return PlayCamAnim(m_MerchantToSkills);
            }
            if (a_NextSection == QuickNavSection.LAIR)
            {
                return PlayCamAnim(m_MerchantToLair);
            }
            if (a_NextSection == QuickNavSection.START)
            {
                return PlayCamAnim(m_MerchantToStart.name);
            }
        }

        return false;
    }

    /// <summary>
    /// Play the specificed animation or jump to the end of the animation if quick navigation or a forced room join is active.
    /// </summary>
    /// <param name="a_AnimationName">The animation to play</param>
    /// <returns>indicating if the animation was played or not</returns>
    private bool PlayCamAnim(string a_AnimationName)
    {
        // Unity's Animation indexer returns null for a name with no state, so an empty or unknown
        // name returns false without playing anything.
        if (m_CastleCamera != null && !string.IsNullOrEmpty(a_AnimationName) && m_CastleCamera[a_AnimationName] != null)
        {
            m_CastleCamera.Play(a_AnimationName);
            // In quick-nav mode or during an invite join, the clip's time is set to its length so
            // the camera snaps to the destination, e.g. a 2.5 s clip gets time 2.5.
            if (SettingsHelper.QuickQuickNav || m_ForceRoomJoin)
                m_CastleCamera[a_AnimationName].time = m_CastleCamera[a_AnimationName].length;
            return true;
        }
        return false;
    }

    private void ResetButtonSprites()
    {
        // Puts every nav button, home included, back to its unselected look before one is frozen.
        ResetAButtonsSprites(m_HomeButton);
        ResetAButtonsSprites(m_MerchantButton);
        ResetAButtonsSprites(m_QuestsButton);
        ResetAButtonsSprites(m_ArmouryButton);
        ResetAButtonsSprites(m_SkillsButton);
        ResetAButtonsSprites(m_LairButton);
    }

    private void ResetAButtonsSprites(UIImageButton a_Button)
    {
        // The quests button restores its own cached set; every other button uses the set taken
        // from home.
        if (a_Button != m_QuestsButton)
        {
            a_Button.normalSprite = m_BtnNormalSpriteName;
            a_Button.hoverSprite = m_BtnHoverSpriteName;
            a_Button.pressedSprite = m_BtnPressedSpriteName;
        }
        else
        {
            a_Button.normalSprite = m_QuestBtnNormal;
            a_Button.hoverSprite = m_QuestBtnHover;
            a_Button.pressedSprite = m_QuestBtnPressed;
        }
        // Disabling and re-enabling the component makes it run its enable handling again, so the
        // new sprite names show at once.
        a_Button.enabled = false;
        a_Button.enabled = true;
    }

    private void FreezeButtonSprite(UIImageButton a_Button)
    {
        // All three states use the shared pressed sprite, so the selected button looks pressed
        // even under hover. This holds for the quests button too, which then shows the home
        // button's pressed art.
        a_Button.normalSprite = m_BtnPressedSpriteName;
        a_Button.hoverSprite = m_BtnPressedSpriteName;
        a_Button.pressedSprite = m_BtnPressedSpriteName;
        a_Button.enabled = false;
        a_Button.enabled = true;
    }

    private void EnableBottomButtonHovering(bool a_Enable)
    {
        // Home is not in this list, so its hover is never toggled. Each listed button must carry
        // TurnOnGameObjectHover, since a missing component leaves a null entry in the array.
        TurnOnGameObjectHover[] t_Hoverings = new TurnOnGameObjectHover[]
        {
            m_MerchantButton.GetComponent<TurnOnGameObjectHover>(),
            m_QuestsButton.GetComponent<TurnOnGameObjectHover>(),
            m_ArmouryButton.GetComponent<TurnOnGameObjectHover>(),
            m_SkillsButton.GetComponent<TurnOnGameObjectHover>(),
            m_LairButton.GetComponent<TurnOnGameObjectHover>()
        };

        foreach (TurnOnGameObjectHover t_Hovering in t_Hoverings)
        {
            t_Hovering.SetEnabled(a_Enable);
        }
    }

    //##########################################################################################
    //############################################################ Multiplayer Quick jump in from invitation
    //##########################################################################################

    public static void ForceJoinRoom(string a_RoomName)
    {
        // Ignored while a forced join is already pending, so a second invite cannot replace the
        // room name. Otherwise the flag and name are stored statically and the courtyard scene
        // loads. A QuickNavPopupManager's Awake there sees the flag and heads to the quest board.
        if (!m_ForceRoomJoin)
        {
            m_ForceRoomJoin = true;
            m_ForceRoomJoinName = a_RoomName;
            Helper.LoadCourtyardScene();
        }
    }
}
