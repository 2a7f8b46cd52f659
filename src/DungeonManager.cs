/*
 * Runs one dungeon scene as a state machine: each change to CurrentDungeonState raises
 * StateChanged and can pause or resume the time keeper. Start subscribes to tile manager, player
 * and quest events, then InitDungeon enters GENERATING_MAZE. When scene data is populated, the
 * maze info is built and the handler switches to MazeGenerated, which moves the state to IN_MAZE.
 * Leaving goes through TransitToRoom2: a named scene fades out and loads the room, and an empty
 * name shows the win screen or, if abandoned, tears the dungeon down. OnDestroy removes every
 * handler subscribed here.
 */
using UnityEngine;
using System.Collections;

public class DungeonManager : MonoBehaviour
{

    #region Members

    private DungeonState m_CurrentDungeonState;
    /// <summary>
    /// Holds the state before the last change, so that entering IN_MAZE can tell whether time must
    /// be resumed.
    /// </summary>
    private DungeonState m_PreviousDungeonState;

    public TileManager_2 m_TileManager_2;
    public WinMenu m_WinScreenScript;
    public FadeScreen m_FadeScreen;

    private MazeInfo m_MazeInfo;

    private bool m_StartUpdate;

    public string m_LoseString = string.Empty;

    public float m_FadeDelay = 2.0f;
    public float m_FadeDuration = 3.0f;

    private scrTimeKeeper m_TimeKeeper;
    /// <summary>
    /// Set in Awake only inside the dungeon level, and null everywhere else.
    /// </summary>
    public static DungeonManager m_Instance;
    /// <summary>
    /// Becomes true once GetInitialMazeInfo has built m_MazeInfo.
    /// </summary>
    public bool m_MazeInitialised = false;

    #endregion

    #region Events

    public static event System.Action<DungeonState> StateChanged;
    public static event System.Action DestroyingDungeon;
    public static event System.Action MazeInfoInitialised;
    public static event System.Action AboutToLoadMaze;
    public static event System.Action AboutToLoadRoom;

    #endregion

    #region Properties

    public DungeonState CurrentDungeonState
    {
        get
        {
            return m_CurrentDungeonState;
        }
        set
        {
            // Assigning the current state again does nothing, so no event fires and no pause or
            // resume is repeated.
            if (value != m_CurrentDungeonState)
            {
                m_PreviousDungeonState = m_CurrentDungeonState;

                m_CurrentDungeonState = value;
                // Listeners are told of the new state before the time keeper is paused or resumed
                // below.
                if (StateChanged != null)
                {
                    StateChanged.Invoke(m_CurrentDungeonState);
                }
                
                switch (m_CurrentDungeonState)
                {
                    case DungeonState.IN_PAUSE_MENU:
                    case DungeonState.SYSTEMS_PAUSE:
                    case DungeonState.SHOWING_WIN_SCREEN:
                        PauseDungeon();
                        break;
                    case DungeonState.PLAYING_CUTSCENE:
                        break;
                    case DungeonState.IN_DIALOGUE:
                        break;
                    case DungeonState.SYSTEMS_UNPAUSE:
                        UnpauseDungeon();
                        break;
                    // Time resumes only when coming back from a paused state. Going from
                    // IN_DIALOGUE to IN_MAZE, for example, leaves the time keeper as it is.
                    case DungeonState.IN_MAZE:
                        switch (m_PreviousDungeonState)
                        {
                            case DungeonState.IN_PAUSE_MENU:
                            case DungeonState.SHOWING_WIN_SCREEN:
                            case DungeonState.SYSTEMS_PAUSE:
                                UnpauseDungeon();
                                break;
                        }
                        break;
                }
            }
        }
    }

    #endregion



    #region Methods

    private void Awake()
    {
        // Outside the dungeon level the object disables itself and clears the static instance.
        if (JALVIBEXApplication.loadedLevelName != "scGameLevel_Dungeon")
        {
            gameObject.SetActive(false);
            m_Instance = null;
        }
        
        else
        {
            m_Instance = this;
        }
    }

    // Use this for initialization
	void Start()
    {
        if (m_TileManager_2 != null)
        {
            // GetInitialMazeInfo removes this subscription itself once it has run.
            TileManager_2.SceneDataWasPopulated += GetInitialMazeInfo;
        }

        // Looked up once here and used by PauseDungeon and UnpauseDungeon, which need it to be
        // non-null.
        m_TimeKeeper = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
        
        PlayerCombatant.PlayerDeath += PlayerDeath;

        // Runs after the event subscriptions above, so the state change and the AboutToLoadMaze
        // event come after the handlers are in place.
        InitDungeon();
	}


    /// <summary>
    /// Wraps the tile array in a new MazeInfo with start tile 0 and end tile DungeonLength - 1 (a
    /// length of 10 gives tiles 0 to 9). It then swaps its own subscription for MazeGenerated, so
    /// StartMaze follows generation.
    /// </summary>
    public void GetInitialMazeInfo()
    {
        if (m_TileManager_2 != null)
        {
            m_MazeInfo = new MazeInfo();
            m_MazeInfo.SetTileInfo(m_TileManager_2.GetTileArray());
            m_MazeInfo.SetDungeonLength(m_TileManager_2.DungeonLength);
            m_MazeInfo.SetStartTile(0);
            m_MazeInfo.SetEndTile(m_TileManager_2.DungeonLength - 1);


            TileManager_2.SceneDataWasPopulated -= GetInitialMazeInfo;
            TileManager_2.MazeGenerated += StartMaze;

            
            if (MazeInfoInitialised != null)
            {
                MazeInfoInitialised.Invoke();
            }

            m_MazeInitialised = true;
        }
    }


    /// <summary>
    /// Sets GENERATING_MAZE, raises AboutToLoadMaze and hooks quest scene transitions to
    /// TransitToRoom.
    /// </summary>
    public void InitDungeon(TileScene[] a_TileSet = null)
    {
        CurrentDungeonState = DungeonState.GENERATING_MAZE;

        AboutToLoadMazeEvent();
        
        QuestManager.SceneTransitionInitiated += TransitToRoom;
    }


    private void AboutToLoadMazeEvent()
    {
        if (AboutToLoadMaze != null)
        {
            AboutToLoadMaze.Invoke();
        }
    }


    private void AboutToLoadRoomEvent()
    {
        if (AboutToLoadRoom != null)
        {
            AboutToLoadRoom.Invoke();
        }
    }


    public static void DestroyingDungeonEvent()
    {
        if (DestroyingDungeon != null)
        {
            DestroyingDungeon.Invoke();
        }
    }


    /// <summary>
    /// The empty scene name with the abandoned flag sends TransitToRoom2 straight to
    /// WinAcceptButtonPressed, ahead of ending dialogue and raising the win screen's closed event.
    /// </summary>
    public void AbandonDungeon()
    {
        TransitToRoom2(string.Empty, false, true);
        adv_DialogueManager.m_DialogueManager.EndDialogue(false);
        
        m_WinScreenScript.WinScreenClosedEvent();
    }


    void TransitToRoom(string a_RoomSceenName)
    {
        TransitToRoom2(a_RoomSceenName, false, false);
    }


    void TransitToRoom2(string a_RoomSceenName, bool a_PlayerDeath = false, bool a_Abandoned = false)
    {
        // Unsubscribing first means later quest transitions no longer reach this handler.
        QuestManager.SceneTransitionInitiated -= TransitToRoom;
        

        // A non-empty name fades out and loads the room. An empty name chooses by flags: death or
        // a normal finish shows the win screen, and abandoning accepts it at once.
        if (a_RoomSceenName != string.Empty)
        {
            Debug.Log("Exiting Maze. Transitioning to " + a_RoomSceenName);
            AboutToLoadRoomEvent();

            if (DungeonStateManager.instance != null)
            {
                DungeonStateManager.instance.PersistThroughLoad();
            }

            // The fade is given this game object and the name LoadIntoRoom, so renaming that
            // method must also change this string.
            m_FadeScreen.InitFadeScreen(0.0f, 0.75f, string.Empty, this.gameObject, "LoadIntoRoom");

            if (PlayerCombatant.m_Instance != null)
            {
                // Movement is turned off while the room loads.
                PlayerCombatant.m_Instance.ToggleMovement(false, true);
            }
        }

        else
        {
            if (a_PlayerDeath == true)
            {
                ShowWinScreen(a_PlayerDeath);
            }

            else if (!a_Abandoned)
            {
                Debug.Log("DungeonManager::TransitToRoom2() - about to call ShowWinScreen");
                ShowWinScreen(a_PlayerDeath);
            }

            else
            {
                WinAcceptButtonPressed();
            }
        }
    }


    void LoadIntoRoom()
    {
        JALVIBEXApplication.LoadLevelThroughBlank("scGameLevel_Room");

        // IN_ROOM is set right after the load is requested.
        RoomWasLoaded();
    }



    /// <summary>
    /// Named as the end step of the death fade in PlayerDeath. It treats the end of the fade as a
    /// death with no target scene, which leads to the loss screen.
    /// </summary>
    void FadeFinished()
    {
        TransitToRoom2(string.Empty, true, false);
    }



    private void ShowWinScreen(bool isDead = false)
    {
        // Setting this state pauses time through the setter before the screen appears.
        CurrentDungeonState = DungeonState.SHOWING_WIN_SCREEN;

        QuestManager questManager = FindObjectOfType(typeof(QuestManager)) as QuestManager;
        m_WinScreenScript.ShowWinScreen(isDead);
    }


    public void WinAcceptButtonPressed()
    {
        // Listeners see DESTROYING_DUNGEON and the destroy event before the objects are destroyed.
        // Time is then resumed, since the win screen paused it.
        CurrentDungeonState = DungeonState.DESTROYING_DUNGEON;

        DestroyingDungeonEvent();

        Destroy(m_WinScreenScript.gameObject);

        Destroy(this.gameObject);

        scrTimeKeeper.Instance.ResumeTime();

        adv_DialogueManager.ResetSpeakCount();

        Helper.LoadCourtyardScene();
    }


    private void ExitDungeon(string a_SceneToLoad)
    {
        Debug.Log("Exiting the Dungeon. Transitioning to " + a_SceneToLoad);
        ShowWinScreen(false);
    }


    private void RoomWasLoaded()
    {
        CurrentDungeonState = DungeonState.IN_ROOM;
    }


    private void StartMaze()
    {
        CurrentDungeonState = DungeonState.IN_MAZE;

        if (m_TileManager_2 != null)
        {
            // Unsubscribes after the first generation, so a later MazeGenerated does not restart
            // the maze.
            TileManager_2.MazeGenerated -= StartMaze;
        }
    }


    private void PlayerDeath()
    {
        // Swaps death handling for revival handling, so only one of the two handlers is active at
        // a time.
        PlayerCombatant.PlayerDeath -= PlayerDeath;
        PlayerCombatant.PlayerRevival += PlayerRevival;
        // The lose text gets a colour tag in front. The fade waits m_FadeDelay, then runs for
        // m_FadeDuration and ends with FadeFinished.
        m_FadeScreen.InitFadeScreen(m_FadeDelay, m_FadeDuration, "[CD0000]" + this.m_LoseString, this.gameObject, "FadeFinished");
    }


    IEnumerator DelayedPlayerDeath()
    {
        // With the defaults it waits 2 + 3 = 5 seconds before showing the loss screen.
        yield return new WaitForSeconds(m_FadeDelay + m_FadeDuration);

        ShowWinScreen(true);
    }


    void PlayerRevival()
    {
        // Fades back over half the fade duration, 1.5 seconds by default. IN_MAZE resumes time
        // only if the previous state was one of the pause states.
        m_FadeScreen.InitFadeback(0.0f, m_FadeDuration/2.0f, string.Empty, this.gameObject, string.Empty);
        ChangeToInMazeState();
        PlayerCombatant.PlayerRevival -= PlayerRevival;
        PlayerCombatant.PlayerDeath += PlayerDeath;
    }


    public void ChangeToPauseState()
    {
        CurrentDungeonState = DungeonState.IN_PAUSE_MENU;
    }


    public void ChangeToInMazeState()
    {
        CurrentDungeonState = DungeonState.IN_MAZE;
    }


    public void ChangeToPlayingCutScenesState()
    {
        CurrentDungeonState = DungeonState.PLAYING_CUTSCENE;
    }


    public void ChangeToInDialogueState()
    {
        CurrentDungeonState = DungeonState.IN_DIALOGUE;
    }


    public void ChangeToSystemsPausedState()
    {
        CurrentDungeonState = DungeonState.SYSTEMS_PAUSE;
    }


    public void ChangeToSystemsUnPausedState()
    {
        CurrentDungeonState = DungeonState.SYSTEMS_UNPAUSE;
    }


    private void PauseDungeon()
    {
        m_TimeKeeper.PauseTime();
    }


    private void UnpauseDungeon()
    {
        m_TimeKeeper.ResumeTime();
    }


    private void OnDestroy()
    {
        TileManager_2.SceneDataWasPopulated -= GetInitialMazeInfo;
        // Removes all five subscriptions made in this class. Removing a handler that was never
        // added has no effect, so this is fine whichever path ran.
        PlayerCombatant.PlayerDeath -= PlayerDeath;
        PlayerCombatant.PlayerRevival -= PlayerRevival;
        TileManager_2.MazeGenerated -= StartMaze;
        QuestManager.SceneTransitionInitiated -= TransitToRoom;
    }

    #endregion
}
