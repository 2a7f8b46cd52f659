/*
 * Drives a Unity camera in two modes: a looping sequence of intro animation cameras, and an
 * in-game camera. The in-game camera eases back to a saved pose during play, and becomes a touch-
 * or mouse-driven orbit and pinch-zoom view while the time keeper reports a pause or a temporary
 * focus target is set. Update advances the intro clips, and LateUpdate moves the game camera after
 * other updates. SetGameCameras must run before the game camera is used, because it clones the
 * live camera and saves the pose that LateUpdate later returns to. Pause transitions are found by
 * comparing the time keeper's pause flag with wasPaused from the previous frame.
 */
using UnityEngine;
using System.Collections;

public class scrOrbitCameraController : MonoBehaviour {
	
	public Animation[] camClips;
	public bool progressNext;
	public Camera gameCamera;
	protected Camera[] gameCameras;
	protected Transform[] pauseTargets;
	public GameObject[] myGameObjects;
	protected int currClip;
	protected float currFadeStart;
	
	private bool oneFingerSwiping;
	private bool orbitCamBegin;
	private bool zoomCamBegin;
	private bool dragging;


	/// <summary>
	/// Each *Amount holds this frame's input and is cleared at the end of the orbit branch; each
	/// *AmountLast keeps the last input as momentum, which LateUpdate reuses when no new input
	/// arrives.
	/// </summary>
	protected float YaxisAmount;
	/// <summary>
	/// Starting at 1 makes the paused orbit drift slowly before any swipe, because LateUpdate falls
	/// back to this value whenever YaxisAmount is zero.
	/// </summary>
	protected float YaxisAmountLast = 1.0f;	
	protected float XZaxisAmount;
	protected float XZaxisAmountLast;
	protected float zoomAmount;
	protected float zoomAmountLast;
	protected Vector3 rotAxis = Vector3.up;
	
	private Vector3 oneFingerSwipe = Vector3.zero;
	private Vector3 twoFingerSwipe = Vector3.zero;
	
	/// <summary>
	/// Smallest height above the target at which a positive vertical swipe may still tilt the
	/// camera.
	/// </summary>
	protected float minGroundHeight = 5.0f;
	/// <summary>
	/// minZoom and maxZoom are compared against squared camera-to-target distances, so 200 allows
	/// zooming in to about 14.1 units.
	/// </summary>
	public float minZoom = 200.0f;
	/// <summary>
	/// Awake overwrites this with maxCamY squared times two; with the default 60 that gives 7200,
	/// about 84.9 units.
	/// </summary>
	public float maxZoom = 1700.0f;
	public float maxCamY = 60.0f;
	public float minCamY = 45.0f;
	public Transform target;
	protected float distToTarget = 0.0f;
	
	private scrTimeKeeper sTK;
	private scrPathDrawManager touchControl;
	
	protected Transform projectileTracker = null;
	protected float trackStart = 0.0f;
	protected float trackTicker = 0.0f;
	protected float trackDuration = 2.0f;
	protected bool cameraTracking = false;

	protected TouchPhase iphase;
	protected Vector3 ipos;

	/// <summary>
	/// currAngle, currPos, currForward and currUp hold the saved pose that ReturnToSavedCamera
	/// eases the camera back to; currMask is the culling mask restored afterwards.
	/// </summary>
	protected Quaternion currAngle;
	protected Vector3 currPos;
	protected Vector3 currForward;
	protected Vector3 currUp;
	protected int currMask;

	protected bool doAutoAnim;
	protected bool wasPaused;
	protected Vector3 camUp;

	private float fadeTime = 1.0f;
	/// <summary>
	/// mlerp is the rising ease speed of the return to the saved pose; lerpPauseFactor is the
	/// rising speed at which the paused camera turns to face the target.
	/// </summary>
	protected float mlerp = 0.0f;
	protected float slerp = 0.0f;
	protected float lerpPauseFactor = 0.0f;
	
	private Camera fadeFromCamera;
	private Camera fadeToCamera;
	private bool inProgress = false;
	private bool swap = false;

	protected Transform oldTransform;
	protected Vector3 oldTarget;
	protected Vector3 targetGoal;
	protected bool tempTarget = false;

	protected bool inShake = false;
		
	/// <summary>
	/// Deactivates each supplied camera and clones the first as the live game camera under the same
	/// parent; the clone stays inactive until PreGameStart. The path draw manager is pointed at the
	/// clone, and its pose is saved. An empty cams array leaves the cameras untouched. The first
	/// entry of targets becomes the orbit target.
	/// </summary>
	public void SetGameCameras(Camera[] cams, Transform[] targets) {
		if(cams.Length > 0) {
			foreach(Camera cam in cams) {
				cam.gameObject.SetActiveRecursively(false);
			}
			gameCameras = cams;
			gameCamera = (Instantiate(gameCameras[0].gameObject) as GameObject).GetComponent<Camera>();
			gameCamera.transform.parent = gameCameras[0].gameObject.transform.parent;
			gameCamera.gameObject.SetActiveRecursively(false);
			
			scrPathDrawManager sPDM = FindObjectOfType(typeof(scrPathDrawManager)) as scrPathDrawManager;
			sPDM.mainCamera = gameCamera.gameObject;
			
			SaveCurrentCamera();
		}
		
		if(targets.Length > 0) {
			pauseTargets = targets;
			target = pauseTargets[0];
			oldTarget = target.position;
		}
	}
	
	/// <summary>
	/// WaitForSeconds counts scaled game time, unlike the real-time deltas used elsewhere in this
	/// class.
	/// </summary>
	public void ChangeGameCameraDelayed(int index, float delay) {
		StartCoroutine(_ChangeGameCameraDelayed(index, delay));
	}
	
	private IEnumerator _ChangeGameCameraDelayed(int index, float delay) {
		yield return new WaitForSeconds(delay);
		ChangeGameCamera(index);
	}
	
	/// <summary>
	/// Copies the pose of gameCameras[index] as the saved pose and, when a matching target exists,
	/// switches to it. DoUnpause then sets doAutoAnim so the next unpaused LateUpdate eases the
	/// live camera to that pose. index must be valid for gameCameras.
	/// </summary>
	public void ChangeGameCamera(int index) {
		lerpPauseFactor = 0.03f;
		currAngle = gameCameras[index].transform.rotation;
		currPos = gameCameras[index].transform.position;
		currForward = gameCameras[index].transform.forward;
		currUp = gameCameras[index].transform.up;
		if(pauseTargets != null && index < pauseTargets.Length) {
			target = pauseTargets[index];
			oldTarget = target.position;
		}
		mlerp = 0.01f;

		DoUnpause();
	}
	
	// Use this for initialization
	void Awake () {
		// gameCamera and target must already be assigned, since both are read here.
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		touchControl = FindObjectOfType(typeof(scrPathDrawManager)) as scrPathDrawManager;
		doAutoAnim = false;
		wasPaused = false;
		currMask = gameCamera.cullingMask;
		camUp = Vector3.up;
		maxZoom = maxCamY * maxCamY * 2.0f;
		targetGoal = target.position;
		distToTarget = 0.0f;
	}
	
	/// <summary>
	/// Starts the first intro clip, if any, and schedules the next switch for when this clip's
	/// length has elapsed; Update continues from there.
	/// </summary>
	void Start () {
		progressNext = false;
		currClip = 0;
		if(currClip < camClips.Length) {
			
			progressNext = true;
			camClips[currClip].gameObject.active = true;
			camClips[currClip].Play();
			currFadeStart = Time.time + camClips[currClip].clip.length;
		}
	}
	
	public void MoveToStartPosition() {
		gameCamera.cullingMask = currMask;
		lerpPauseFactor = 0.03f;
		// The tracking preference defaults to 1, so tracking is on unless a different value is
		// stored.
		cameraTracking = (PlayerPrefs.GetInt("toggleCameraTracking", 1) == 1);
	}
	
	/// <summary>
	/// Records the live camera pose and the target position as the state to return to; mlerp
	/// restarts at 0.01 so the return begins slowly.
	/// </summary>
	public void SaveCurrentCamera() {
		oldTarget = target.position;
		currAngle = gameCamera.transform.rotation;
		currPos = gameCamera.transform.position;
		currForward = gameCamera.transform.forward;
		currUp = gameCamera.transform.up;
		mlerp = 0.01f;
	}
	
	public void Shake() {
		iTween.ShakePosition(gameCamera.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.75f);
		inShake = true;
	}
	
	/// <summary>
	/// Returns false while easing is under way and true once the camera has snapped. It eases only
	/// while the rotation is more than 0.15 degrees off and the position more than 0.2 units off
	/// (0.04 squared). Once either is within tolerance, it snaps both, restores the mask and moves
	/// the target back. mlerp climbs toward 5, so the ease accelerates: at 60 frames per second it
	/// goes from 0.01 to about 0.26 in one frame.
	/// </summary>
	private bool ReturnToSavedCamera() {
		if(Quaternion.Angle(gameCamera.transform.rotation, currAngle) > 0.15f) {
			if((gameCamera.transform.position - currPos).sqrMagnitude > 0.04f) {
				mlerp = Mathf.Lerp(mlerp, 5.0f, sTK.f_realDeltaTime * 3.0f);
				gameCamera.transform.rotation = Quaternion.Slerp(gameCamera.transform.rotation, currAngle, sTK.f_realDeltaTime * mlerp);
				gameCamera.transform.position = Vector3.Lerp(gameCamera.transform.position, currPos, sTK.f_realDeltaTime * mlerp);
				return false;
			}
		}
		gameCamera.transform.rotation = currAngle;
		gameCamera.transform.position = currPos;
		gameCamera.cullingMask = currMask;
		target.position = oldTarget;
		return true;
	}
	
	/// <summary>
	/// Moves the shared target transform itself onto tgt's position, so the orbit branch of
	/// LateUpdate centres on it. tempTarget keeps that branch running even while unpaused, until
	/// RevertFocus. Layer 15 is hidden and the turn speed restarts low.
	/// </summary>
	public void FocusOnTempTarget(Transform tgt, float viewDist) {
		gameCamera.cullingMask = currMask & ~(1<<15);
		target.position = new Vector3(tgt.position.x, tgt.position.y, tgt.position.z);
		tempTarget = true;
		lerpPauseFactor = 0.03f;
		if(inShake) {
			iTween.Stop("Shake");
			inShake = false;
		}
		trackTicker = 0.0f;
	}
	
	public void RevertFocus() {
		gameCamera.cullingMask = currMask;
		target.position = oldTarget;
		tempTarget = false;
	}
	
	/// <summary>
	/// Cuts from the current intro camera to the game camera, flips the active state of each listed
	/// object, and hides layer 15. A YaxisAmountLast of 5 gives a faster first orbit, which
	/// LateUpdate decays toward 1.
	/// </summary>
	public void PreGameStart() {
		progressNext = false;
		gameCamera.gameObject.SetActiveRecursively(true);
		fadeFromCamera = camClips[currClip].GetComponent<Camera>();
		fadeToCamera = gameCamera;
		currFadeStart = Time.time + camClips[currClip].clip.length;
		DoFade(false);
		foreach(GameObject G in myGameObjects) {
			G.SetActiveRecursively(!G.active);
		}
		currMask = gameCamera.cullingMask;
		gameCamera.cullingMask = currMask & ~(1<<15);
		doAutoAnim = false;
		YaxisAmountLast = 5.0f;
	}
	
	public void GameStart(bool versus) {
		MoveToStartPosition();
		DoUnpause();
	}
	
	public void GameEnd() {
	}
	
	/// <summary>
	/// Restarts the intro sequence from the first clip and cuts from the game camera to that clip's
	/// camera.
	/// </summary>
	public void GoToIntroCameras() {
		currClip = 0;
		if(currClip < camClips.Length) {
			
			progressNext = true;
			camClips[currClip].gameObject.active = true;
			camClips[currClip].Play();
			currFadeStart = Time.time + camClips[currClip].clip.length;
			fadeFromCamera = gameCamera;
			fadeToCamera = camClips[currClip].GetComponent<Camera>();
			DoFade(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// When a clip's length has passed, cuts to the next clip's camera, wrapping to the first
		// after the last, so the intro loops until PreGameStart clears progressNext.
		if(progressNext) {
			if(Time.time > currFadeStart) {
				fadeFromCamera = camClips[currClip].GetComponent<Camera>();
				currClip++;
			
				if(currClip < camClips.Length) {
					camClips[currClip].gameObject.active = true;
					camClips[currClip].Play();
					currFadeStart = Time.time + camClips[currClip].clip.length;
					fadeToCamera = camClips[currClip].GetComponent<Camera>();
				}
				else {
					currClip = 0;
					if(currClip < camClips.Length) {
						camClips[currClip].gameObject.active = true;
						camClips[currClip].Play();
						currFadeStart = Time.time + camClips[currClip].clip.length;
						fadeToCamera = camClips[currClip].GetComponent<Camera>();
					}
				}
				DoFade(false);
			}
		}
	}
	
	/// <summary>
	/// Only the false path switches cameras: an instant cut that disables fadeFromCamera and
	/// enables fadeToCamera. Callers set both fields first.
	/// </summary>
	private void DoFade(bool fade) {
		if(inProgress) {
			return;
		}
		inProgress = true;
		if(fade) {
			/// Not yet migrated to new camera controller
			inProgress = false;
		}
		else {
			fadeFromCamera.gameObject.active = false;
			fadeToCamera.gameObject.active = true;
			inProgress = false;
		}
	}
	
	/// <summary>
	/// Sets doAutoAnim so LateUpdate returns the camera to the saved pose. It also clears all
	/// gesture state and momentum so no orbit carries over; YaxisAmountLast goes back to the idle
	/// drift of 1.
	/// </summary>
	private void DoUnpause() {
		doAutoAnim = true;
		slerp = sTK.f_realTime;
		rotAxis = Vector3.up;
		oneFingerSwipe = Vector3.zero;
		twoFingerSwipe = Vector3.zero;
		oneFingerSwiping = false;
		orbitCamBegin = false;
		zoomCamBegin = false;
		dragging = false;
		YaxisAmount = 0.0f;
		YaxisAmountLast = 1.0f;
		XZaxisAmount = 0.0f;
		XZaxisAmountLast = 0.0f;
		zoomAmount = 0.0f;
		zoomAmountLast = 0.0f;
	}
	// Update is called once per frame
	void LateUpdate () {
		// Runs on the first paused frame only: hides layer 15, restarts both ease speeds low,
		// stops any shake and resets tracking.
		if(sTK.b_paused && !wasPaused) {
			gameCamera.cullingMask = currMask & ~(1<<15);
			lerpPauseFactor = 0.03f;
			mlerp = 0.01f;
			if(inShake) {
				iTween.Stop("shake");
				inShake = false;
			}
			trackStart = 0.0f;
			trackTicker = 0.0f;
		}
		if(!sTK.b_paused && !tempTarget) {
			if(wasPaused) {
				DoUnpause();
			}
			
			// The return to the saved pose runs first; tracking is handled only after it has
			// finished.
			if(doAutoAnim) {
				doAutoAnim = !ReturnToSavedCamera();
			}
			else if(trackStart > 0.0f) {
				if(trackTicker == 0.0f) {
					if(Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
						trackTicker = 1.0f;
					}
					trackTicker = 0.01f;
				}
				else {
					// The ticker counts real seconds. Up to 1 it waits; from 1 to trackDuration it
					// eases toward currAngle with smoothstep of (ticker - 1) * 0.5; past
					// trackDuration it snaps. At 1.5 seconds the factor is smoothstep(0.25), about
					// 0.16.
					trackTicker += sTK.f_realDeltaTime;
					if(trackTicker > trackDuration) {
						gameCamera.transform.rotation = currAngle;
						trackStart = 0.0f;
						trackTicker = 0.0f;
					}
					else if(trackTicker > 1.0f) {
						float rot = (trackTicker - 1.0f) * 0.5f;
						gameCamera.transform.rotation = Quaternion.Slerp(gameCamera.transform.rotation, currAngle, Mathf.SmoothStep(0.0f, 1.0f, rot));
					}
					else if(Input.touchCount > 0 || Input.GetMouseButtonDown(0)) {
						trackTicker = 1.0f;
					}
				}
			}
		}
		else if(!doAutoAnim) {
			// This is the orbit and zoom branch, which runs while paused or focused and only after
			// any return animation has finished. A zero amount means no new swipe, so momentum is
			// used.
			if(XZaxisAmount == 0.0f) {
				XZaxisAmount = XZaxisAmountLast;
			}
			if(XZaxisAmount != 0.0f) {
				// Positive vertical swipes stop, and their momentum is cleared, below
				// minGroundHeight above the target. Negative ones stop within 3 units horizontally
				// (9 squared).
				if((gameCamera.transform.position.y - target.position.y) < minGroundHeight && XZaxisAmount > 0.0f) {
					XZaxisAmountLast = 0.0f;
				}
				else {
					Vector3 diff = gameCamera.transform.position - target.position;
					diff.y = 0.0f;
					if(diff.sqrMagnitude < 9.0f && XZaxisAmount < 0.0f) {
						XZaxisAmountLast = 0.0f;
					}
					else {
						// The axis is the camera's screen-right direction in world space, taken
						// from two near-plane points 10 pixels apart; rotation pivots on the world
						// origin, not the target.
						rotAxis = gameCamera.ScreenToWorldPoint(new Vector3(10.0f, 0, gameCamera.nearClipPlane))- 
								  gameCamera.ScreenToWorldPoint(new Vector3(0, 0, gameCamera.nearClipPlane));
	
						gameCamera.transform.RotateAround(Vector3.zero, 
												rotAxis,
												-XZaxisAmount * sTK.f_realDeltaTime * 1.5f);
					}
				}
			}
			
			if(YaxisAmount == 0.0f) {
				YaxisAmount = YaxisAmountLast;
			}
			if(YaxisAmount != 0.0f) {
				/// Rotate around the world instead
				gameCamera.transform.RotateAround(Vector3.zero, camUp,
														YaxisAmount * sTK.f_realDeltaTime * 1.5f);
			}
			
			// Momentum larger than 1 in size decays toward 1, not zero, so a hard swipe slows but
			// the orbit keeps turning.
			if(XZaxisAmountLast != 0.0f && XZaxisAmountLast > 1.0f) {
				XZaxisAmountLast = Mathf.Lerp(XZaxisAmountLast, 1.0f, sTK.f_realDeltaTime * 3.0f);
			}
			else if(XZaxisAmountLast != 0.0f && XZaxisAmountLast < -1.0f) {
				XZaxisAmountLast = Mathf.Lerp(XZaxisAmountLast, -1.0f, sTK.f_realDeltaTime * 3.0f);
			}
			
			if(YaxisAmountLast > 1.0f) {
				YaxisAmountLast = Mathf.Lerp(YaxisAmountLast, 1.0f, sTK.f_realDeltaTime * 1.0f);
			}
			else if(YaxisAmountLast < -1.0f) {
				YaxisAmountLast = Mathf.Lerp(YaxisAmountLast, -1.0f, sTK.f_realDeltaTime * 1.0f);
			}
			
			// lerpPauseFactor starts at 0.03 and rises toward 10.1. Until it passes 10 the camera
			// slerps toward facing the target; after that LookAt locks on.
			if(lerpPauseFactor < 10.0f) {
				Quaternion camAngle = gameCamera.transform.rotation;
				gameCamera.transform.LookAt(target.position, camUp);
				Quaternion lookAtAngle = gameCamera.transform.rotation;
				gameCamera.transform.rotation = Quaternion.Slerp(camAngle, lookAtAngle, sTK.f_realDeltaTime * lerpPauseFactor);
			}
			else {
				gameCamera.transform.LookAt(target.position, camUp);
			}
			lerpPauseFactor = Mathf.Lerp(lerpPauseFactor, 10.1f, sTK.f_realDeltaTime * 2.75f);
			// Follow distance grows with height above the target. With defaults, a camera 30 units
			// above gets 30/60*15*2+45 = 60, and if it is farther away it moves forward by the
			// excess.
			float distPlusAngle = (gameCamera.transform.position.y - target.position.y) / maxCamY * (maxCamY - minCamY) * 2.0f + minCamY;
			Vector3 dist = target.transform.position - gameCamera.transform.position;
			if(dist.sqrMagnitude > distPlusAngle * distPlusAngle) {
				float distGoal = dist.magnitude - distPlusAngle;
				gameCamera.transform.Translate(Vector3.forward * distGoal);
			}
			
			if(zoomAmount == 0.0f) {
				zoomAmount = zoomAmountLast;
			}
			
			// zoomAmount is the per-frame change in pinch spacing in pixels. A negative value
			// moves the camera back while it is inside maxZoom; a positive value moves it in while
			// it is outside minZoom. A 20-pixel spread moves it forward 8 units per second.
			if(zoomAmount < 0.0f) {
				if((gameCamera.transform.position - target.position).sqrMagnitude < maxZoom) {
					gameCamera.transform.Translate(Vector3.forward * sTK.f_realDeltaTime * zoomAmount * 0.4f);
				}
			}
			else if(zoomAmount > 0.0f) {
				if((gameCamera.transform.position - target.position).sqrMagnitude > minZoom) {
					gameCamera.transform.Translate(Vector3.forward * sTK.f_realDeltaTime * zoomAmount * 0.4f);
				}
			}
			
			// Zoom momentum decays toward 1.5 in size, so a pinch keeps drifting until a new
			// two-finger touch clears it.
			if(zoomAmountLast != 0.0f && zoomAmountLast > 1.5f) {
				zoomAmountLast = Mathf.Lerp(zoomAmountLast, 1.5f, sTK.f_realDeltaTime * 3.0f);
			}
			else if(zoomAmountLast != 0.0f && zoomAmountLast < -1.5f) {
				zoomAmountLast = Mathf.Lerp(zoomAmountLast, -1.5f, sTK.f_realDeltaTime * 3.0f);
			}

			YaxisAmount = 0.0f;
			XZaxisAmount = 0.0f;
			zoomAmount = 0.0f;
			
			// Off iPhone, the mouse counts while held and on its release frame; on iPhone, exactly
			// one touch is needed. Mouse state is mapped to touch phases so both inputs share one
			// path.
			bool pointerDown = (Application.platform != RuntimePlatform.IPhonePlayer) ? (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) : Input.touchCount == 1;
			if(!zoomCamBegin && pointerDown) {
				if(Input.touchCount == 1) {
					Touch t = Input.GetTouch(0);
					ipos = t.position;
					iphase = t.phase;
				}
				else {
					ipos.x = Input.mousePosition.x;
					ipos.y = Input.mousePosition.y;
					if(Input.GetMouseButtonDown(0)) {
						iphase = TouchPhase.Began;
					}
					else if(Input.GetMouseButtonUp (0)) {
						iphase = TouchPhase.Ended;
					}
					else {
						iphase = TouchPhase.Moved;
					}
				}
					if(iphase == TouchPhase.Began) {
					    oneFingerSwipe = ipos;
						oneFingerSwiping = true;
						orbitCamBegin = true;
						zoomCamBegin = false;
						dragging = false;
					}
					else if(orbitCamBegin && (iphase == TouchPhase.Ended)) {
						oneFingerSwiping = false;
						orbitCamBegin = false;
						zoomCamBegin = false;
						if(dragging) {
							oneFingerSwipe = ipos - oneFingerSwipe;
						}
					}
					else if(orbitCamBegin && iphase == TouchPhase.Canceled) {
						oneFingerSwiping = false;
						orbitCamBegin = false;
						zoomCamBegin = false;
					}
					else if(oneFingerSwiping && orbitCamBegin && iphase == TouchPhase.Moved) {
						Vector3 swipeDelta = ipos - oneFingerSwipe;
						// Moves under 2 pixels (4 squared) are ignored. Horizontal pixels drive
						// the spin about camUp, vertical pixels drive the tilt, and both become
						// momentum.
						if(swipeDelta.sqrMagnitude > 4.0f) {
							YaxisAmount = swipeDelta.x;
	                        XZaxisAmount = swipeDelta.y;
							oneFingerSwipe = ipos;
							dragging = true;
							YaxisAmountLast = YaxisAmount;
							XZaxisAmountLast = XZaxisAmount;
						}
					}
			}
			if(Input.touchCount == 2)
			{
				Touch t0 = Input.GetTouch(0);
				Touch t1 = Input.GetTouch(1);
				// A new finger cancels the one-finger orbit, records both positions as the pinch
				// baseline and resets zoom momentum.
				if(t0.phase == TouchPhase.Began || t1.phase == TouchPhase.Began) {
					oneFingerSwiping = false;
					oneFingerSwipe = t0.position;
					twoFingerSwipe = t1.position;
					zoomCamBegin = true;
					orbitCamBegin = false;
					zoomAmountLast = 0.0f;
				}
				else if(zoomCamBegin && (t0.phase == TouchPhase.Ended || t1.phase == TouchPhase.Ended)) {
					zoomCamBegin = false;
					orbitCamBegin = false;
				}
				else if(zoomCamBegin && (t0.phase == TouchPhase.Canceled || t1.phase == TouchPhase.Canceled)) {
					zoomCamBegin = false;
					orbitCamBegin = false;
				}
				else if(zoomCamBegin && (t0.phase == TouchPhase.Moved || t1.phase == TouchPhase.Moved)) {
					Vector3 oldDist = (twoFingerSwipe - oneFingerSwipe);
					Vector3 newDist = t1.position - t0.position;
					zoomAmount = (newDist.magnitude - oldDist.magnitude);
					zoomAmountLast = zoomAmount;
					oneFingerSwipe = t0.position;
					twoFingerSwipe = t1.position;
				}
			}
		}
		wasPaused = sTK.b_paused;
	}
}
