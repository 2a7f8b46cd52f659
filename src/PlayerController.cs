using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {
    public static PlayerController instance;

	public float startSpeed = 0.2f;
	public float capSpeed = 1f;
	public float acceleration = 0.01f;
	public const float POWERUP_METER_MAX_VALUE = 50f;
	public int maxPower = 50;
	public float speed = 0.2f;
	public float sightDistance = 20f;
	public AnimalController animal;
	public bool isInDormantMode;
	public float powerupMeter;
	public float timer = 0;
	public MagnetPowerupCollider magnetPowerupCollider;

    public float sprintSpeed;
    public float sprintTime;

    public int coinsCollected = 0;

	public UIManager uImanager;

    public UILabel m_one;
    public UILabel m_two;
    public UILabel m_three;

    public UILabel m_MultiplierLabel;
    public UILabel m_PowerupLabel;

    private Animation[] m_PlayerAnimations;

	public GameObject tutorialOverlay;
	public GameObject shieldEffect;
	public GameObject shieldEffect_android;
	public GameObject sprintEffect;
	public GameObject magnetEffect;
	public GameObject bigCoinEffect;

    protected float m_FinalMultiplier = 1f;

    // Player controller script adaptations follow below.
    public GameObject player;

    // Reference to the track generator.
    private TrackGenerator trackGenerator;

    // Reference to this instance's transform.
    protected Transform m_Transform;

    // Reference to player stuff.
    protected Transform m_PlayerTransform;
    protected Rigidbody m_PlayerRigidbody;
    protected CapsuleCollider m_PlayerCapsuleCollider;

    protected SkinnedMeshRenderer[] m_PlayerSMR;

    public bool isDead = false;
    public bool GamePaused = false;
    public bool GameStarted = false;
	public bool sprintEnabled = false;
	public bool shieldIsActive = false;
    // If the user has god mode enabled (due to obstacle hit).
    bool godModeEnabled = false;
	public bool isJumping = false;
    bool isStrafing = false;
	public bool isSliding = false;
    bool isAnimalActionEnabled = false;

    public int m_LevelStartRunner;
    public int m_ExpStartRunner;

    private bool m_Initialised = false;

    // Delta threshold needed to trigger strafe, used to allow diagonal swipe or click dragging without activating move.
    private const float m_DeltaThreshold = 10f;

    // Generic animation names that will be used when broadcasting message and checking if the animations are playing.
    private const string RUN_ANIMATION_NAME = "Runner-Run";
    private const string FASTER_RUN_ANIMATION_NAME = "Runner-FasterRun";
    private const string JUMP_ANIMATION_NAME = "Runner-Jump";
    private const string SLIDE_ANIMATION_NAME = "Runner-Slide";

    public Texture2D fadeTexture;

	// Use this for initialization
	void Awake () {
        instance = this;

        GameStarted = false;
        GamePaused = false;

        // Forcibly turn off the loading screen now - so that we don't see it anymore.
        LoadingScreen.ForciblyHideLoadingScreen();

        // Initialise stuff here, who cares what we do before the runner itself is initialised.
        // Get the reference to this instance's transform.
        m_Transform = transform;

        m_PlayerTransform = player.transform;
        m_PlayerRigidbody = player.GetComponent<Rigidbody>();
        m_PlayerCapsuleCollider = player.GetComponent<CapsuleCollider>();

        m_PlayerSMR = player.GetComponentsInChildren<SkinnedMeshRenderer>();

        m_LevelStartRunner = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        m_ExpStartRunner = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP;
    }

    /// <summary>
    /// Kicks off runner controller after loading has completed.
    /// </summary>
    public void InitialisePlayerController(Animation[] a_PlayerAnimations)
    {
        // The guard makes repeated calls from the loader start only one countdown.
        if(!m_Initialised)
        {
            m_Initialised = true;

            m_PlayerAnimations = a_PlayerAnimations;

            // Fade in screen.
            iTween.CameraFadeAdd(fadeTexture);

            // PLay Dormant mode sound
            RunnerSoundManager.instance.Play("Player_DormantMode");
            // Disable pause button so that we don't cause issues with flow-control.
            uImanager.PauseButton.enabled = false;
            uImanager.PauseButton.GetComponent<Collider>().enabled = false;

            // To make sure we start animation from zero, we set all player animation states speeds to 0.
            SetAllPlayerAnimationStateSpeed(0f);

            // At this point, loading has been completed, so we can safely wait and play animations.
            Init();
        }
    }

    // Small function to set all player animationstate speed to a set value, used to pause and stop animation on the player.
    private void SetAllPlayerAnimationStateSpeed(float a_Speed)
    {
        if(m_PlayerAnimations != null)
        {
            foreach (Animation anim in m_PlayerAnimations)
            {
                if (anim != null)
                {
                    foreach (AnimationState s in anim)
                    {
                        if(s != null)
                        {
                            s.speed = a_Speed;
                        }
                    }
                }
            }
        }
    }

    private void SetSpecificPlayerAnimationStateSpeed(string a_AnimationName, float a_Speed, float a_OtherSpeed, bool a_SetOthers = true)
    {
        if (m_PlayerAnimations != null)
        {
            foreach (Animation anim in m_PlayerAnimations)
            {
                if (anim != null)
                {
                    foreach (AnimationState s in anim)
                    {
                        if (s != null)
                        {
                            if (s.name == a_AnimationName)
                            {
                                s.speed = a_Speed;
                            }
                            else if(a_SetOthers)
                            {
                                s.speed = a_OtherSpeed;
                            }
                        }
                    }
                }
            }
        }
    }

    // Small function to start a player animation.
    private void PlayAllPlayerAnimations(string a_AnimationName)
    {
        foreach (Animation anim in m_PlayerAnimations)
        {
            if (anim != null)
            {
                anim.Play(a_AnimationName);
            }
        }
    }

    // Small function to stop a player animation and reset it.
    private void StopAllPlayerAnimations(string a_AnimationName)
    {
        foreach (Animation anim in m_PlayerAnimations)
        {
            if (anim != null)
            {
                anim.Stop(a_AnimationName);
            }
        }
    }

    // Function to blend from a previous animation clip into a target one.
    private void BlendAllPlayerAnimations(string a_AnimationName, float a_TargetWeight, float a_FadeLength)
    {
        foreach (Animation anim in m_PlayerAnimations)
        {
            if (anim != null)
            {
                anim.Blend(a_AnimationName, a_TargetWeight, a_FadeLength);
            }
        }
    }

    // Gets the exact length of an animation for the player.
    private float GetPlayerAnimationLength(string a_AnimationName)
    {
        foreach (Animation anim in m_PlayerAnimations)
        {
            if (anim != null)
            {
                foreach(AnimationState s in anim)
                {
                    if(s != null && s.name == a_AnimationName)
                    {
                        return s.length;
                    }
                }
            }
        }

        return 0f;
    }

	private void Init()
    {
		trackGenerator = (TrackGenerator)FindObjectOfType(typeof(TrackGenerator));
		speed = startSpeed;

        StartCoroutine(Wait(true));
    }

    void OnEnable()
    {
        PlayerCollider.OnCoinCollide += OnCoinCollide;
        PlayerCollider.OnObstacleCollide += OnObstacleCollide;
        PlayerCollider.OnPowerupCollide += OnPowerupCollide;

        UIManager.GamePaused += PauseGame;
        UIManager.GameResumed += ResumeGame;

        // Set the runner - people can always quit through the pause buttons so this seems like a sensible idea.
        // When user tab out of screen - the game is paused so they can also exit that way.
        // They will also have to enter game/quit through this game anyway so it'll get set each time.
        if (!CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.RUNNER);
        }
        else
        {
            // Account is a guest account and should be saved locally.
            JALVIBEXLocalSaveManager.SetProfileGameStatus(JALVIBEXServerManager.GameStates.RUNNER);
        }
    }

    void OnDisable()
    {
        PlayerCollider.OnCoinCollide -= OnCoinCollide;
        PlayerCollider.OnObstacleCollide -= OnObstacleCollide;
        PlayerCollider.OnPowerupCollide -= OnPowerupCollide;

        UIManager.GamePaused -= PauseGame;
        UIManager.GameResumed -= ResumeGame;
    }

    // What to do when the game is paused - turn off player and animal controller.
    private void PauseGame()
    {
        // After death, pause is ignored so the game-over dialogue stays in control.
        if(!isDead)
        {
            // Pause physics updates to the player, and stop animations that are running.
            m_PlayerRigidbody.isKinematic = true;

            // Set game to paused
            GamePaused = true;

            // Pause player and animal animation.
            SetAllPlayerAnimationStateSpeed(0f);
            animal.PauseAllAnimationSpeed();

            RunnerSoundManager.instance.Pause(SoundType.Ambient);
            RunnerSoundManager.instance.Pause(SoundType.FootSteps);

            PauseDialogue.m_PauseDialogue.Initialise("OnResumeGame", uImanager, "TryAgain", this, "ShowHelp", uImanager, "Exit", this);
        }
    }

    // What to do when resuming - reset properly and make sure values are the same. (Otherwise animal and such break.)
    private void ResumeGame()
    {
        StartCoroutine(Wait(false));
        PauseDialogue.m_PauseDialogue.DefaultClose();
    }

	/// <summary>
	/// The same 3-2-1 countdown serves both the first start and a resume. Only the start path sets
	/// GameStarted; only the resume path clears GamePaused and physics kinematics.
	/// </summary>
	IEnumerator Wait(bool onStart) {

        PlayAllPlayerAnimations(RUN_ANIMATION_NAME);

		tutorialOverlay.SetActive(true);
        m_three.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        m_three.gameObject.SetActive(true);
        m_three.gameObject.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1);

        m_three.gameObject.SetActive(false);
        m_two.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        m_two.gameObject.SetActive(true);
        m_two.gameObject.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1);

        m_two.gameObject.SetActive(false);
        m_one.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        m_one.gameObject.SetActive(true);
        m_one.gameObject.GetComponent<Animation>().Play();
        yield return new WaitForSeconds(1);

        m_one.gameObject.SetActive(false);
        tutorialOverlay.SetActive(false);

        // Re-enable pause buttons.
        uImanager.PauseButton.enabled = true;
        uImanager.PauseButton.GetComponent<Collider>().enabled = true;

        if (!onStart)
        {
            GamePaused = false;

            //Toggle ambience sound
            RunnerSoundManager.instance.Resume(SoundType.Ambient);
            RunnerSoundManager.instance.Resume(SoundType.FootSteps);

            // Re-enable physics updates to make player move again.
            m_PlayerRigidbody.isKinematic = false;
        }
        else
        {
            GameStarted = true;
        }

        // Set player animations to normal speed.
        SetSpecificPlayerAnimationStateSpeed(RUN_ANIMATION_NAME, 1.5f, 1f);

        // Replay animations
        PlayAllPlayerAnimations(RUN_ANIMATION_NAME);

        // Re-enable animal controller and set animations to normal speed.
        animal.ResetAllAnimationSpeed();
        animal.Animate_Run();
    }

	// Update is called once per frame
	void Update () {
        if(GameStarted && !GamePaused && !isDead)
        {
            Move();

            StayOnTheGround();

            Input();

            // Start/Update timer - only happens when game has been started.
            this.timer += Time.deltaTime;

            // Check first multiplier.
            if(m_FinalMultiplier == 1f)
            {
                if(m_PlayerTransform.position.z >= 1000)
                {
                    m_FinalMultiplier = 1.5f;
                    m_MultiplierLabel.text = "1.5x Multiplier!";

                    StartCoroutine(ShowMultiplierLabel(1f));
                }
            }
            else if(m_FinalMultiplier == 1.5f)
            {
                if(m_PlayerTransform.position.z >= 2000)
                {
                    m_FinalMultiplier = 2f;
                    m_MultiplierLabel.text = "2x Multiplier!";

                    StartCoroutine(ShowMultiplierLabel(1f));
                }
            }
            else if(m_FinalMultiplier == 2f)
            {
                if(m_PlayerTransform.position.z >= 3000)
                {
                    m_FinalMultiplier = 3f;
                    m_MultiplierLabel.text = "3x Multiplier!";

                    StartCoroutine(ShowMultiplierLabel(1f));
                }
            }
            else if(m_FinalMultiplier == 3f)
            {
                if(m_PlayerTransform.position.z >= 4000)
                {
                    m_FinalMultiplier = 4f;
                    m_MultiplierLabel.text = "4x Multiplier!";

                    StartCoroutine(ShowMultiplierLabel(1f));
                }
            }
        }
    }

    void Move()
    {
		Vector3 pos = m_Transform.position;
		// Forward movement is speed per 1/30 s. At 0.2 speed this gives 6 units per second, so
		// 1000 units takes about 167 seconds without sprint.
		pos.z += speed * Time.deltaTime * 30f;
		m_Transform.position = pos;
    }

	void Accelerate() {
		if(speed < capSpeed) {
			speed += acceleration * Time.deltaTime;
		}
	}

    IEnumerator ShowMultiplierLabel(float a_Delay)
    {
        m_MultiplierLabel.gameObject.SetActive(true);
        m_MultiplierLabel.gameObject.GetComponent<Animation>().Play();

        yield return new WaitForSeconds(a_Delay);

        m_MultiplierLabel.gameObject.SetActive(false);
    }

    IEnumerator ShowPowerupLabel(float a_Delay)
    {
        UILabel inst = (UILabel)Instantiate(m_PowerupLabel);

        inst.gameObject.SetActive(true);
        inst.transform.parent = m_PowerupLabel.transform.parent;
        inst.transform.localScale = Vector3.one;
        inst.transform.localPosition = Vector3.zero;
        Animation anim = inst.GetComponent<Animation>();
        anim.Stop();
        anim.Play();
        
        yield return new WaitForSeconds(a_Delay);

        // Only the label component is destroyed here; the instantiated GameObject itself is left
        // in the scene.
        Destroy(inst);
    }

	public float SightLimit() {
		return m_Transform.position.z + sightDistance;
	}

	public IEnumerator StrafeTo(Vector3 delta) {
		Vector3 endPos = m_Transform.position + delta;
		// The loop stops once the target is passed, and the position is then snapped to the exact
		// lane. A zero delta skips both loops and snaps in place.
		if(delta.x < 0) {
			while(m_Transform.position.x > endPos.x) {
				m_Transform.Translate(delta * Time.deltaTime * 3f);
				yield return null;
			}
		}else if(delta.x > 0){
			while(m_Transform.position.x < endPos.x) {
				m_Transform.Translate(delta * Time.deltaTime * 3f);
				yield return null;
			}
		}
		
		//make sure we are in target
		Vector3 P = m_Transform.position;
		P.x = endPos.x;
		m_Transform.position = P;
		isStrafing = false;
		
		animal.Animate_Run();
		
		yield break;
	}
	
	void Input() {

		bool _isDragging = true;
		
		// A touch that moves more vertically than horizontally disables the left and right checks,
		// so a diagonal swipe counts as a jump or slide rather than a strafe.
		if(UnityEngine.Input.touches.Length > 0) {
			Vector2 _dragDir = UnityEngine.Input.touches[0].deltaPosition;
			if(Mathf.Abs(_dragDir.y) > Mathf.Abs(_dragDir.x)) {
				_isDragging = false;
			}
		}
		
		/* Left */
		if (UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow) || 
			(_isDragging && 
				 UnityEngine.Input.touches.Length > 0 && 
				 UnityEngine.Input.touches[0].deltaPosition.x < -m_DeltaThreshold)) {	
			/* Left movement */
			if (m_Transform.position.x > -trackGenerator.distBetweenRoads && !isStrafing) {
				isStrafing = true;
				StartCoroutine(StrafeTo(new Vector3(-trackGenerator.distBetweenRoads, 0, 0)));
				
                if(!isJumping) {
					// A small hop is given only when the player is nearly at rest vertically.
					// Adding -velocity.y cancels the current vertical speed, so the hop is always
					// 2 up (5 for a jump).
					if(Mathf.Abs(m_PlayerRigidbody.velocity.y) < 0.5f) {
						m_PlayerRigidbody.AddForce(0f, 2f + -m_PlayerRigidbody.velocity.y, 0f, ForceMode.VelocityChange);
						animal.GetComponent<Rigidbody>().AddForce(0, 2f + -animal.GetComponent<Rigidbody>().velocity.y, 0, ForceMode.VelocityChange);
                    }
                }

                // Play strafe sound.
                RunnerSoundManager.instance.Play("Player_Movement_Horizontal");

				animal.Animate_StrafeLeft();
			}
		}
		
		/* Right */
		else if(UnityEngine.Input.GetKeyDown(KeyCode.RightArrow) || 
			    (_isDragging && 
				 UnityEngine.Input.touches.Length > 0 && 
				 UnityEngine.Input.touches[0].deltaPosition.x > m_DeltaThreshold)) {	
			/* Right movement */
			if (m_Transform.position.x < trackGenerator.distBetweenRoads && !isStrafing) {
				isStrafing = true;
				StartCoroutine(StrafeTo(new Vector3(trackGenerator.distBetweenRoads, 0, 0)));
				
                if(!isJumping) {
					if(Mathf.Abs(m_PlayerRigidbody.velocity.y) < 0.5f) {
						m_PlayerRigidbody.AddForce(0f, 2f + -m_PlayerRigidbody.velocity.y, 0f, ForceMode.VelocityChange);
						animal.GetComponent<Rigidbody>().AddForce(0, 2f + -animal.GetComponent<Rigidbody>().velocity.y, 0, ForceMode.VelocityChange);
					}	
				}
				
                // Play strafe sound.
                RunnerSoundManager.instance.Play("Player_Movement_Horizontal");

				animal.Animate_StrafeRight();
			}
		}
		
		/* UP */
		else if (UnityEngine.Input.GetKeyDown(KeyCode.UpArrow) || 
			    (UnityEngine.Input.touches.Length > 0 && 
				 UnityEngine.Input.touches[0].deltaPosition.y > m_DeltaThreshold)) {	
			if(!isJumping) {		
				m_PlayerRigidbody.AddForce(0f, 5f + -m_PlayerRigidbody.velocity.y, 0f, ForceMode.VelocityChange);
				animal.GetComponent<Rigidbody>().AddForce(0, 5f + -animal.GetComponent<Rigidbody>().velocity.y, 0, ForceMode.VelocityChange);

                // Blend animations to jump.
                BlendAllPlayerAnimations(sprintEnabled ? FASTER_RUN_ANIMATION_NAME : RUN_ANIMATION_NAME, 0f, 0.2f);
                BlendAllPlayerAnimations(JUMP_ANIMATION_NAME, 1f, 0.2f);

				isJumping = true;
				
				animal.Animate_Jump();

                // Play Jump sound.
                RunnerSoundManager.instance.Play("Player_Movement_Jump");
			}
		}
		
		/* Down */
        else if (UnityEngine.Input.GetKeyDown(KeyCode.DownArrow) || 
            (UnityEngine.Input.touches.Length > 0 && 
             UnityEngine.Input.touches[0].deltaPosition.y < -m_DeltaThreshold)) {	

			// Sliding is blocked mid-jump and mid-slide. isSliding is cleared only by StopSlide
			// after the blend-out finishes.
			if(!isJumping && !isSliding) {
                // Play slide animation.
                PlayAllPlayerAnimations(SLIDE_ANIMATION_NAME);

                // Make sure that we blend back from the jump animation into the slide.
                BlendAllPlayerAnimations(sprintEnabled ? FASTER_RUN_ANIMATION_NAME : RUN_ANIMATION_NAME, 0f, 0.2f);
                BlendAllPlayerAnimations(SLIDE_ANIMATION_NAME, 1f, 0.2f);

                // Only the slide speed is changed here. The last argument leaves the other states'
                // speeds as they are.
                SetSpecificPlayerAnimationStateSpeed(SLIDE_ANIMATION_NAME, 0.7f, 1f, false);

                isSliding = true;
				
				animal.Animate_Dive();

                // Play sliding sound.
                RunnerSoundManager.instance.Play("Player_Movement_Slide");
			}
		}	
	}
	
	/* 
	 * Once the player stops the effect animation, signal the object that the player has finished.
	 * Resume the animal's normal behaviour.
	 */ 
	public IEnumerator SlideEnding() {
		// The wait uses the clip length at normal speed, while the slide plays at 0.7 speed.
		float slideLength = GetPlayerAnimationLength(SLIDE_ANIMATION_NAME);

        yield return new WaitForSeconds(slideLength);

		Debug.Log("SlideEnding");

        // We need to blend to 0 weight first - which will allow us to blend back again playing animation with correct speed.
		BlendAllPlayerAnimations(SLIDE_ANIMATION_NAME, 0f, 0.3f);
        BlendAllPlayerAnimations(sprintEnabled ? FASTER_RUN_ANIMATION_NAME : RUN_ANIMATION_NAME, 1f, 0.3f);

        // This actually stops the animation, allowing us to replay it again when user triggers slide.
        StartCoroutine(StopSlide(0.3f));

        // No more animation to play, reset collider to prevent animation issues.
        m_PlayerCapsuleCollider.center = new Vector3(0f, 0.15f, 0f);
        m_PlayerCapsuleCollider.height = 1.3f;

        // Reset animal.
        animal.Animate_Run();

		yield break;
	}

    // Starts a coroutine to stop a player animation
    // We need to use ienumerator because animation stop is only triggered after some length.
    private IEnumerator StopSlide(float time)
    {
        yield return new WaitForSeconds(time);

        isSliding = false;
        StopAllPlayerAnimations(SLIDE_ANIMATION_NAME);
    }
	
	public IEnumerator JumpEnding() {
        float jumpLength = GetPlayerAnimationLength(JUMP_ANIMATION_NAME);

        yield return new WaitForSeconds(jumpLength);

		Debug.Log("JumpEnding");
		// The jump flag clears after the jump clip's length. If the clip is not found, the length
		// is 0 and the flag clears at once.
		isJumping = false;

        // We need to blend to 0 weight first - which will allow us to blend back again playing animation with correct speed.
		BlendAllPlayerAnimations(JUMP_ANIMATION_NAME, 0f, 0.3f);
        BlendAllPlayerAnimations(sprintEnabled ? FASTER_RUN_ANIMATION_NAME : RUN_ANIMATION_NAME, 1f, 0.3f);

        // This actually stops the animation, allowing us to replay it again when user triggers jump.
        StopAllPlayerAnimations(JUMP_ANIMATION_NAME);

        animal.Animate_Run();

		yield break;
	}
	
	public void ResizeColliderOnSlide() {
		m_PlayerCapsuleCollider.center = new Vector3(0, -0.35f, 0);
		m_PlayerCapsuleCollider.height = 0.3f;
	}
	
    // ********  COLLIDER FUNCTIONS  ********

    private void AddCoin(int value)
    {
        // Do not add coins if the sprint is active.
        if(!sprintEnabled)
        {
            this.powerupMeter += value;

            if (this.powerupMeter > POWERUP_METER_MAX_VALUE) {
                this.powerupMeter = POWERUP_METER_MAX_VALUE;
            }

            // Sprint starts only when the meter is exactly at the cap. The clamp above makes this
            // hold even when a big coin overshoots it.
            if (this.powerupMeter == POWERUP_METER_MAX_VALUE) {
                if (this.isInDormantMode) {
                    // Play sprint mode sound.
                    RunnerSoundManager.instance.Play("Player_SprintMode");

                    this.isInDormantMode = false;
                    this.animal.Show();
                }
                
				EnableSprint(true);
            }
        }

        this.coinsCollected += value;
    }

	void CheckForAnimalAction() {
		Vector3 origin = m_PlayerTransform.position;
		Vector3 direction = Vector3.forward * 20f;
		
		Ray ray = new Ray(origin, direction);
		RaycastHit hit;
		
		// The raycast distance reuses the meter cap of 50 as a length.
		if(Physics.Raycast(ray, out hit, POWERUP_METER_MAX_VALUE, 1 << LayerMask.NameToLayer("TrackSegment"))) {
			if(hit.collider.gameObject.layer == LayerMask.NameToLayer("TrackSegment")) {
				isAnimalActionEnabled = true;
			}
		}else{
			isAnimalActionEnabled = false;
		}
	}

    void OnCoinCollide()
    {
        this.AddCoin(1);

        // Play coin sound.
        RunnerSoundManager.instance.Play("Player_Coin");
    }

    void OnObstacleCollide()
    {
        // A hit is ignored during the Glow window and during sprint. The Glow coroutine clears
        // godModeEnabled after about 1 second (5 cycles of 0.1s + 0.1s).
        if (!this.godModeEnabled && !this.sprintEnabled)
        {
            this.godModeEnabled = true;
            this.StartCoroutine("Glow");

            // Do not apply the shield if there is actually one.
            if (this.shieldIsActive == false)
            {
                // Play the opening barrel sound randomly.
                if (UnityEngine.Random.value < 0.5f)
                {
                    RunnerSoundManager.instance.Play("Player_Open_Barrel_1");
                }
                else
                {
                    RunnerSoundManager.instance.Play("Player_Open_Barrel_2");
                }

                // The first unshielded hit drops the player into dormant mode and empties the
                // meter. A second hit while dormant ends the run, so filling the meter again is
                // what revives the player.
                if (this.isInDormantMode == false)
                {
                    // Play Dormant mode sound
                    RunnerSoundManager.instance.Play("Player_DormantMode");

                    this.isInDormantMode = true;
                    this.powerupMeter = 0;
                    this.animal.Hide();
                }
                else
                {
                    // Make sure we aren't dead already.
                    if(!isDead)
                    {
                        Death();
                    }
                }
            }
            else
            {
                // Play shield destroyed sound.
                RunnerSoundManager.instance.Play("Player_Powerup_Shield");

                this.EnableShield(false);
            }
        }
    }

    private void OnPowerupCollide(Powerup powerup)
    {
        switch (powerup.type)
        {
            case PowerupType.BigCoin:
                {
                    // Add more coins progress.
                    this.AddCoin(((CoinPowerup)powerup).value);

                    this.bigCoinEffect.GetComponent<ParticleSystem>().Play();

                    // Play success buy sound.
                    RunnerSoundManager.instance.Play("UI_BuySell_Success");

                    this.m_PowerupLabel.text = "Big Coin!";
                    this.StartCoroutine(this.ShowPowerupLabel(1));
                }
                break;
            case PowerupType.Magnet:
                {
                    // Play magnet sound.
                    RunnerSoundManager.instance.Play("Player_Powerup_Magnet");
                    // Activate magnet collider that is around the player.
                    this.magnetPowerupCollider.gameObject.SetActive(true);
                    this.StartCoroutine(this.magnetPowerupCollider.EnableForSeconds(((MagnetPowerup)powerup).duration));
                    this.m_PowerupLabel.text = "Magnet!";
                    this.StartCoroutine(this.ShowPowerupLabel(1));
                }
                break;
            case PowerupType.Shield:
                {
                    // Play shield sound.
                    RunnerSoundManager.instance.Play("Player_Powerup_Shield");

                    this.EnableShield(true);
                    this.m_PowerupLabel.text = "Shield!";
                    this.StartCoroutine(this.ShowPowerupLabel(1));
                }
                break;
        }
    }

    private void EnableShield(bool value)
    {
        this.shieldEffect_android.SetActive(value);
        this.shieldIsActive = value;
    }

    private void EnableSprint(bool value)
    {
        this.sprintEffect.SetActive(value);
        Camera.main.GetComponent<CameraFollow>().Zoom(value);

        if (value)
        {
            // Blend back into run animation and start playing faster slide one.
            BlendAllPlayerAnimations(RUN_ANIMATION_NAME, 0f, 0.2f);
            BlendAllPlayerAnimations(FASTER_RUN_ANIMATION_NAME, 1f, 0.2f);
            StopAllPlayerAnimations(RUN_ANIMATION_NAME);

            sprintEnabled = true;
            this.speed = this.sprintSpeed;
            // Drain per fixed step, so the meter reaches zero after about sprintTime seconds. With
            // a meter of 50, sprintTime 5 and a fixed step of 0.02, each step takes 0.2.
            float delta = this.powerupMeter / this.sprintTime * Time.fixedDeltaTime;
            this.StartCoroutine(this.DecreasePowerValue(delta));
            this.StartCoroutine(this.WaitForTime(this.sprintTime));
            this.m_PowerupLabel.text = "Speed Boost!";
            this.StartCoroutine(this.ShowPowerupLabel(1));
        }
        else
        {            
            // Blend back into slide animation and start playing normal speed one.
            BlendAllPlayerAnimations(FASTER_RUN_ANIMATION_NAME, 0f, 0.2f);
            BlendAllPlayerAnimations(RUN_ANIMATION_NAME, 1f, 0.2f);
            StopAllPlayerAnimations(FASTER_RUN_ANIMATION_NAME);
            
            sprintEnabled = false;
            // Ending a sprint returns to startSpeed, not to any speed reached before it.
            this.speed = this.startSpeed;
        }
    }

    private IEnumerator WaitForTime(float time)
    {
        while (time > 0f)
        {
            // While paused, both the sprint timer and the meter drain hold at their current
            // values. They resume on unpause, so a sprint is never used up during the pause
            // dialogue.
            while (GamePaused)
            {
                yield return new WaitForFixedUpdate();
            }
            time -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        EnableSprint(false);
    }

    private IEnumerator DecreasePowerValue(float delta)
    {
        while (this.powerupMeter > 0f)
        {
            while (GamePaused)
            {
                yield return new WaitForFixedUpdate();
            }
            this.powerupMeter -= delta;
            yield return new WaitForFixedUpdate();
        }

        // The last subtraction can push the meter below zero, so it is clamped back to exactly 0.
        this.powerupMeter = 0f;
    }

    /* ******** */

    private void StayOnTheGround()
    {
        // Falling below -0.6 local height counts as dropping into a pit and ends the run.
        if (m_PlayerTransform.localPosition.y < -0.6f)
        {
            // Play falling through bridge sound.
            RunnerSoundManager.instance.Play("Player_Fall_Pit");

            Death();
        }
    }

    private void Death(bool a_Force = false)
    {
        if(isDead)
        {
            return;
        }

        // Display a message of some sort.
        Debug.Log("Game Over");

        iTween.CameraFadeTo(1f, 1f);
        RunnerSoundManager.instance.Pause(SoundType.Music);
        RunnerSoundManager.instance.Pause(SoundType.Ambient);

        RunnerSoundManager.instance.Play("Player_Fall_Water");

        // Save player score in the server so that we can calculate medals and such.
        if (!CorePersistent.Instance.IsGuestAccount)
        {
            JALVIBEXServerManager.SetProfile((int)m_PlayerTransform.position.z);
        }
        else
        {
            // Account is a guest account and should be saved locally.
            JALVIBEXLocalSaveManager.SetProfile((int)m_PlayerTransform.position.z);
        }

        // Unlock medals depending on distance score.
        if((int)m_PlayerTransform.position.z >= 4000)
        {
            MedalFramework.instance.GetMedal("SA_GAME_92");
        }

        if((int)m_PlayerTransform.position.z >= 2000)
        {
            MedalFramework.instance.GetMedal("SA_GAME_91");
        }

        if((int)m_PlayerTransform.position.z >= 1000)
        {
            MedalFramework.instance.GetMedal("SA_GAME_90");
        }

        // Progression
        int iStartingAnimalLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int iClampedStartingLevel = Mathf.Min(iStartingAnimalLevel, 40);

        int iBaseExpPerEnemy = ConstantsHolder.instance.GetByTag("Base_XP_Per_Enemy").m_Integer;
        float fBaseExpLevelMult = ConstantsHolder.instance.GetByTag("Base_XP_Level_Mult").m_Float;
        // Reward scales geometrically with the level, clamped at 40. For example, a base of 10
        // with a multiplier of 1.1 at level 3 gives 10 * 1.1^2 = 12 (truncated).
        int iModdedExpPerEnemy = (int)(iBaseExpPerEnemy * ((iClampedStartingLevel <= 1) ? 1f : Mathf.Pow(fBaseExpLevelMult, iClampedStartingLevel - 1)));

        float finalVictoryMult = ConstantsHolder.instance.GetByTag("Tier_1_VictoryMult").m_Float;
        int totalExperience = (int)(iModdedExpPerEnemy * finalVictoryMult);

        int iBaseGoldPerEnemy = ConstantsHolder.instance.GetByTag("Base_Gold_Per_Enemy").m_Integer;
        float fBaseGoldLevelMult = ConstantsHolder.instance.GetByTag("Base_Gold_Level_Mult").m_Float;
        int iModdedGoldPerEnemy = (int)(iBaseGoldPerEnemy * ((iClampedStartingLevel <= 1) ? 1f : Mathf.Pow(fBaseGoldLevelMult, iClampedStartingLevel - 1)));

        int victoryCashPrize = (int)(iModdedGoldPerEnemy * finalVictoryMult);

        // Experience scales with distance and gold with coins. A run of 1800 units halves the
        // experience, and 900 coins doubles the gold. Zero distance or zero coins gives zero of
        // that reward.
        float distanceBonus = m_PlayerTransform.position.z / 3600f;
        float coinsBonus = (float)coinsCollected / 450f;

        // Ceilings are applied after each multiplier, so any nonzero partial reward rounds up to
        // at least 1.
        totalExperience = Mathf.CeilToInt(totalExperience * distanceBonus);
        victoryCashPrize = Mathf.CeilToInt(victoryCashPrize * coinsBonus);

        totalExperience = Mathf.CeilToInt(totalExperience * m_FinalMultiplier);
        victoryCashPrize = Mathf.CeilToInt(victoryCashPrize * m_FinalMultiplier);

        totalExperience = Mathf.RoundToInt(totalExperience * GlobalExperienceMultiplier.GetGlobalExperienceMultiplier());

        Debug.Log("Exp supposedly gained in this run = " + totalExperience.ToString());
        Debug.Log("Gold supposedly gained = " + victoryCashPrize.ToString());

        GenericDlgBox.m_GenericDialogueBox.m_Bond.text = timer.ToString("N0");
        GenericDlgBox.m_GenericDialogueBox.m_ExpEarned.text = totalExperience.ToString("N0");
        GenericDlgBox.m_GenericDialogueBox.m_GoldEarned.text = victoryCashPrize.ToString("N0");
        GenericDlgBox.m_GenericDialogueBox.m_MultiplierText.text = m_FinalMultiplier.ToString() + "x";

        // Actually give the exp.
        PersistentPlayerData.m_PlayerData.m_PlayerCombat.AddExp(totalExperience, true);

        // Calculate the difference.
        if(iStartingAnimalLevel == Constants.MAX_LEVEL)
        {
            GenericDlgBox.m_GenericDialogueBox.m_ExpToNextLvlLabel.text = "Max Level reached!";
        }
        else
        {
            int difference = (PlayerBaseCombatData.GetTotalExpToLevel(PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level + 1) - PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP);
            GenericDlgBox.m_GenericDialogueBox.m_ExpToNextLvlLabel.text = difference.ToString("N0") + " exp. until the next level";
            // If AddExp pushed the level to 300 or higher, experience is pinned to the level-300
            // total. The label then shows the maximum instead of a negative difference.
            if (PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level >= Constants.MAX_LEVEL)
            {
                PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP = PlayerBaseCombatData.GetTotalExpToLevel(Constants.MAX_LEVEL);
                GenericDlgBox.m_GenericDialogueBox.m_ExpToNextLvlLabel.text = "Max Level reached!";
                GenericDlgBox.m_GenericDialogueBox.m_ExperienceBar.valueLabel.text = "Maximum Level";
            }
        }

        // A forced death (ForceQuit) skips the game-over dialogue but still saves the score,
        // awards experience and logs the run as not completed.
        if(!a_Force)
        {
            GenericDlgBox.m_GenericDialogueBox.Initialise(Mathf.CeilToInt(m_PlayerTransform.position.z).ToString("N0"), Mathf.CeilToInt(timer).ToString("N0"), coinsCollected.ToString("N0"), "Game Over", "Replay", "Exit", "TryAgain", this, "Exit", this);

            // Log the completed course.
            AppMeasurementBinding.SpiritAnimals_ObstacleCourseComplete("Greenhaven", true, Mathf.CeilToInt(timer), Mathf.CeilToInt(m_PlayerTransform.position.z), victoryCashPrize, totalExperience);
        }
        else
        {
            // Edge case where death was forced because player changed accounts etc.
            AppMeasurementBinding.SpiritAnimals_ObstacleCourseComplete("Greenhaven", false, Mathf.CeilToInt(timer), Mathf.CeilToInt(m_PlayerTransform.position.z), victoryCashPrize, totalExperience);
        }

        // isDead is set only at the end, so the game-over work above runs once; the early return
        // at the top blocks a second Death from a fall and a hit in the same frame.
        isDead = true;
    }

    private void TryAgain()
    {
        if(RunnerGameLoader.m_Instance != null)
        {
            RunnerGameLoader.m_Instance.MiniGameReplay(coinsCollected, GetBondGained(), false);
        }
        else
        {
            // Out of scope.
            Debug.LogWarning("RunnerGameLoader does not exist - cannot exit as you never entered the game properly.");
        }

		// The scene is reloaded even when no loader exists, so replay always restarts the runner.
		UnityEngine.SceneManagement.SceneManager.LoadScene("SARunnerGame");
    }

    private int GetBondGained()
    {
        // Bond is whole seconds survived, rounded to the nearest second.
        return Mathf.RoundToInt(timer);
    }

    private void Exit()
    {
		// Turn on the audio listener.
        PersistentAudioListener.EnableListener();

		if(RunnerGameLoader.m_Instance != null)
        {
            RunnerGameLoader.m_Instance.MiniGameComplete(coinsCollected, GetBondGained(), false);
        }
        else
        {
            // Out of scope.
            Debug.LogWarning("RunnerGameLoader does not exist - cannot exit as you never entered the game properly.");
        }
    }

    IEnumerator Glow() {
        
        SkinnedMeshRenderer _renderer = null;
        foreach (SkinnedMeshRenderer smr in m_PlayerSMR) {
            if (smr.gameObject.name == "Runner")
            {
                _renderer = smr;
            }
        }

        if(_renderer != null)   {
            // Five flashes of 0.1s on and 0.1s off. The alpha is written to shared materials, so
            // every renderer using them flickers too. The final loop restores full alpha.
            for (int i = 0; i < 5; i++) {
                yield return new WaitForSeconds(0.1f);
                foreach (Material mat in _renderer.sharedMaterials) {
                    mat.SetColor("_Color", new Color(1f, 1f, 1f, 1));
                }

                yield return new WaitForSeconds(0.1f);
                foreach (Material mat in _renderer.sharedMaterials) {
                    mat.SetColor("_Color", new Color(1f, 1f, 1f, 0));
                }
            }
            
            foreach (Material mat in _renderer.sharedMaterials) {
                mat.SetColor("_Color", new Color(1f, 1f, 1f, 1));
            }
        }

        godModeEnabled = false;
    }

    public void ForceQuit()
    {
        Death(true);
    }

    void Start () {
	
	}
}
