/*
 * Loads the room scene named by the first quest additively behind a loading screen. Once it is
 * loaded, it initialises the rasterise manager, raises the room-loaded events and moves the player
 * and pet to the spawn point. Start begins the load, or marks loading done at once when there is
 * no room name. The coroutine sets m_HasFinishedLoading when the scene is in, and Update reacts to
 * that flag exactly once, guarded by m_FinishedInitialisation.
 */
using UnityEngine;
using System.Collections;

public class Large_Room_Loader : MonoBehaviour 
{
    public Room_Rasterise_Manager m_RasteriseManager;
    public string m_RoomToLoad;
    public GameObject m_PlayerGO;
    public GameObject m_PetGO;

    private bool m_HasFinishedLoading = false;
    private bool m_FinishedInitialisation = false;
    private int m_LoadingIndex;

    private GameObject m_RoomRoot = null;
    private AsyncOperation async;

    public GameObject m_RoomContainer;

    private void Awake()
    {
        // Outside the room scene the object switches itself off, so Start and Update never run.
        if (JALVIBEXApplication.loadedLevelName != "scGameLevel_Room")
        {
            gameObject.SetActive(false);
            return;
        }
    }
    // Use this for initialization
	void Start () 
	{
        m_LoadingIndex = LoadingScreen.ShowLoadingScreen(LoadingScreen.LoadingStage.LoadingGameSetup, new System.Action<LoadingScreen.LoadingStage>(LoadingStageCompleteCallback), new System.Action(LoadingFullyCompleteCallback));

        // We get the list of quests, and we know that the only one we care about is one we can start.
        string goToRoom = QuestManager.m_Instance.GetQuests()[0].GetEndRoomNameIfAny();
        // A null or empty name means there is no room to load, so setup goes ahead on the next
        // Update.
        if (goToRoom != null && goToRoom != string.Empty)
        {
            StartCoroutine(StartLoadTileScene(goToRoom));
        }
        else
        {
            m_HasFinishedLoading = true;
        }

	}

    void Update()
    {
        if (m_HasFinishedLoading && m_FinishedInitialisation == false)
        {
            m_RasteriseManager.Init();
            m_FinishedInitialisation = true;
            OnRoomLoaded();
        }
    }

    void LoadingStageCompleteCallback(LoadingScreen.LoadingStage loadingStage)
    {

    }

    void LoadingFullyCompleteCallback()
    {

    }


    void OnRoomLoaded()
    {
        // Listeners of RoomLoaded_Early run before those of RoomLoaded. The loading screen is told
        // it is complete only after both events and the spawn placement.
        RoomLoadedEvent();

        // Find the location to spawn the pet and player.
        GameObject spawnPosGO = GameObject.FindGameObjectWithTag("PlayerSpawnPos");
        if (spawnPosGO != null)
        {
            m_PlayerGO.transform.position = spawnPosGO.transform.position;
            // The pet is placed 1.3 units toward negative z from the player's spawn point.
            m_PetGO.transform.position = spawnPosGO.transform.position - new Vector3(0.0f, 0.0f, 1.3f);
        }
        LoadingScreen.NotifyLoadingComplete(m_LoadingIndex);
    }

    public static event System.Action RoomLoaded_Early;
    public static event System.Action RoomLoaded;

    private void RoomLoadedEvent()
    {
        if (null != RoomLoaded_Early) RoomLoaded_Early();
        if (null != RoomLoaded) RoomLoaded();
    }

    public void LoadingScreenProgess(ref float progressComplete, ref float totalAmount)
    {
        // Adds nothing until the load has started. After that it reports this load's progress as a
        // share of 1.0 in the loading screen's running totals.
        if (async == null)
            return;
        progressComplete += async.progress;
        totalAmount += 1.0f;
    }

    private IEnumerator StartLoadTileScene(string a_SceneName)
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        async = Application.LoadLevelAdditiveAsync(a_SceneName);
        LoadingScreen.LoadingProgress += LoadingScreenProgess;

        while (!async.isDone)
        {
            yield return null;
        }

        Debug.Log("Loading complete");
        yield return null;

        // The flag and the reparenting happen in the same coroutine step, so the room root is
        // already under m_RoomContainer when Update next sees the flag.
        m_HasFinishedLoading = true;

        // The room's root is found as a top-level object whose name equals the scene name.
        m_RoomRoot = GameObject.Find("/" + a_SceneName);
        if (m_RoomRoot != null)
        {
            m_RoomRoot.transform.parent = m_RoomContainer.transform;
            Debug.Log("Room Has Root");
        }
    }
}
