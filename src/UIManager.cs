/*
 * Drives the in-run HUD. Each physics step, FixedUpdate copies PlayerController state into the
 * power slider, the time, distance and coin labels, and four indicator sprites. The pause button's
 * OnPause is relayed to the static GamePaused event, and the subscription follows this component's
 * enabled state. ShowHelp hides everything in m_HideWhenHelp and opens the first help page;
 * EnableControls restores them, and CloseButtonClick calls it when the help panel closes.
 */
using UnityEngine;


public class UIManager : MonoBehaviour
{
    private const string DORMANT_MODE_TEXT = "DORMANT MODE: ";
    private const string SPRINT_MODE_TEXT = "SPRINT MODE: ";
    private const string MAGNET_ACTIVE_TEXT = "MAGNET ACTIVE: ";
    private const string SHIELD_ACTIVE_TEXT = "SHIELD ACTIVE: ";
    private const string TIME_TEXT = "TIME: ";
    private const string COINS_TEXT = "COINS: ";
    private const string DISTANCE_TEXT = "DISTANCE: ";

    public PauseButtonClick PauseButton = null;
	public UISprite dormantMode = null;
	public UISprite sprintMode = null;
	public UISprite magnetActive = null;
    public UISprite shieldActive = null;
	public UILabel time = null;
	public UILabel coins = null;
	public UILabel distance = null;

	// HELP RELATED
	public GameObject instructionGUI;	// help gui panel
	public GameObject[] pages;			// page array fills in editor
	public UISlider power;	

	public GameObject[] m_HideWhenHelp;

    /// <summary>
    /// Static, so listeners can subscribe without a reference to this HUD.
    /// </summary>
    public static event System.Action GamePaused;
    public static event System.Action GameResumed;

    // Use this for initialization
    void Start()
    {
        // FixedUpdate then sets the slider to meter / 100 * 2, so a meter of 50 already fills it.
        power.sliderValue = 0.0f;
    }

    void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps repeated enable cycles from
        // adding the handler twice.
        PauseButton.OnPause += OnPauseGame;
    }

    void OnDisable()
    {
        PauseButton.OnPause -= OnPauseGame;
    }

    private void OnPauseGame()
    {
        if (GamePaused != null)
        {
            GamePaused();
        }
    }

    private void OnResumeGame()
    {
        if (GameResumed != null)
        {
            GameResumed();
        }
    }

	void ShowHelp ()
	{
		//Disable all controls, just for help
		DisableControls();
		instructionGUI.SetActive(true);

        //runs through help pages and makes the first active
		for(var i=0; i < pages.Length; i++)
		{
			// Only the first page is shown and the rest are hidden, so help always opens at the
			// start.
			if ( i == 0 ) {
				pages[i].GetComponent<PageActivator>().SetActive(true);
			}
			else {
				pages[i].GetComponent<PageActivator>().SetActive(false);
			}
		}
	}

	public void DisableControls ()
	{
		foreach(GameObject obj in m_HideWhenHelp)
		{
			obj.SetActive(false);
		}
	}
	
	public void EnableControls ()
	{
		foreach(GameObject obj in m_HideWhenHelp)
		{
			obj.SetActive(true);
		}
	}

    // FixedUpdate is called once per physics step
    void FixedUpdate()
    {
        // POWERUP METER
        power.sliderValue = (((PlayerController.instance.powerupMeter)) / 100f) * 2.0f;

        // TIME ELAPSED OUTPUT
        time.text = Mathf.CeilToInt(PlayerController.instance.timer).ToString();

        // DISTANCE OUTPUT
        distance.text = Mathf.CeilToInt(PlayerController.instance.player.transform.position.z).ToString();

        // COINS OUTPUT
        coins.text = PlayerController.instance.coinsCollected.ToString();

        // MAKE OBJECTS VISIBLE DEPENDING ON POWERUP STATUS
        dormantMode.gameObject.SetActive(!PlayerController.instance.isInDormantMode);
        // These indicators follow their flags directly, unlike the dormant sprite, which shows
        // when the player is not dormant.
        shieldActive.gameObject.SetActive(PlayerController.instance.shieldIsActive);
        sprintMode.gameObject.SetActive(PlayerController.instance.sprintEnabled);
        magnetActive.gameObject.SetActive(PlayerController.instance.magnetPowerupCollider.gameObject.activeSelf);
    }
}
