using UnityEngine; 
using System.Collections;

/// <summary>
/// Records a finger or mouse drag as ground points and moves this rigidbody along them. Per-finger
/// arrays are sized 5, matching maxTouches, so finger ids are folded into 0..4.
/// </summary>
public class scrPathDrawController : MonoBehaviour {
	class RecordedTouch {
		public float 			time;
		public int 				finger;
		public Vector3 			pos;
		public TouchPhase 		phase;
		public int				tapCount;
		public GameObject		obj;
	}

	class AverageTouch {
		public float			startTime;
		public int				finger;
		public Vector3 			pos;
		public Vector3 			vel;
		public TouchPhase 		phase;
		public GameObject		obj;
	}
 
	private int 			tapCount;
	
	public float 			speed = 10.0f; 
	private float 			smooth = 5f;
	private GameObject 		mainCamera;
	private scrTimeKeeper 	sTK;
	
	private float 			tapTimeDelta = 0.3f;					// Maximum time in seconds between taps

	private float 			tapTimeWindow;							// How much time left for the next tap
	private Vector2 		fingerDownPos;                        
	private float 			fingerDownTime;                        
	private int 			lastFingerId = -1;                    
	private float 			firstDeltaTime = 0.5f;                
	private float 			lastTouchTime;                        
	
	private int 			maxTouches = 5;

	private int[] 			latchedTouches = new int[5];			// Touches latched to this path
	private ArrayList[] 	recordedTouches = new ArrayList[5]; 	// Touches recorded to be mapped to new path
	
	private ArrayList 		pathList = new ArrayList();				// List of Arraylists of RecordedTouches (paths) 
	private AverageTouch[] 	averageTouches = new AverageTouch[5];	// Touches that need to be averaged to contribute to a path

	public bool 			logTouches;
	public GUIText 			debugText;
	
	public bool 			keyboardInput;							// Testing boolean, uses mouse input
	
	public bool 			onlyLatchPicks;							// Only re-route other player's paths with a tap NOT drag
	public bool 			keepAllPaths;							// Keep new user paths as children or destroy them
	
	private bool 			mouseWasDown;

	public LineRenderer 	pathRenderer;
	
	private Vector3 		lastPathPoint;
	
	public int 				pickerLayer;							// Which layer to raycast
	
	public string 			delegateGameObjectFunctionName;

	private Vector3 		targetPos;
	private Vector3 		targetDir;
	private bool 			newPath;
	
	void Start () {
		ResetTarget(0, transform.position);
	}
	
	// Use this for initialization
	void Awake () {
		// Find the camera
 		mainCamera = GameObject.Find("Main Camera");
 		 		
 		recordedTouches = new ArrayList[5]; 
 		
 		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
	}

	private void CreateDrawPath(int fingerId) {
		if (recordedTouches[fingerId].Count > 0)  {
			pathRenderer.enabled = true;
			// One extra vertex so the line starts at the unit's current position before the
			// recorded points.
			pathRenderer.SetVertexCount (recordedTouches[fingerId].Count + 1);
			
			// Add starting position of unit first
			pathRenderer.SetPosition (0, transform.position);
			for (int i = 0; i < recordedTouches[fingerId].Count; i++) {
				pathRenderer.SetPosition (i + 1, (recordedTouches[fingerId][i] as RecordedTouch).pos);
			}
		} else {
			pathRenderer.enabled = false;
			pathRenderer.SetVertexCount (0);
		}
	}
	
	private Vector3 FindGround(Vector2 touch) {
		// Turn the screen pos into a ray, cast against layer 8 only.
		int pickerMask = 1 << 8;
		
		Ray castRay = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touch.x, touch.y));
		RaycastHit hit = new RaycastHit();

		if (Physics.Raycast(castRay, out hit, 1000, pickerMask)) {
			Vector3 pos = hit.point;
			// Lifts the hit point by 1 so the path line and target sit above the ground surface.
			pos.y+=1;
			return pos;
		}

		// Return a zero vector if the ray doesn't hit
		return Vector3.zero;
	}
	
	private void AveragePathPoint(Vector2 touch, TouchPhase phase, int finger, Transform t) {

	}
	
	private void AddPathPoint(Vector2 touch, TouchPhase phase, int finger, Transform t) {
		RecordedTouch rT = new RecordedTouch();
		rT.pos = FindGround(touch);
		if (rT.pos == Vector3.zero)
			return;

		// Skips points within about 1.22 units (squared 1.5) of the last kept point to thin out
		// the path. lastPathPoint is shared by all fingers.
		if (recordedTouches[finger].Count == 0 || ((rT.pos - lastPathPoint).sqrMagnitude) > 1.5) {
			rT.time = sTK.f_time;				// object creation time
			rT.finger = finger;					// finger touch index (not ID!)
			rT.phase = phase;					// touch phase
			rT.tapCount = 1;					// double tap count

			recordedTouches[finger].Add (rT);

			CreateDrawPath(finger);

			lastPathPoint = rT.pos;
		}
	}
	
	private void FinishPath(int finger) {
		pathList.Add (recordedTouches[finger]);
	}
	
	private void ProcessTouches() {
		int t = 1;								// first touch index
		Touch myTouch;							// value type container
		int myFingerId = 0;						// the finger index
		TouchPhase myPhase = TouchPhase.Moved;	// phase of touch
		int myTapCount = 1;						// tap count

		// For testing purpose in the editor, map the mouse pointer as a touch
		if (keyboardInput) {
			if (Input.GetMouseButton(0)) {
				t = 1;
				myFingerId = 0;

				if (!mouseWasDown)
					myPhase = TouchPhase.Began;
				else
					myPhase = TouchPhase.Moved;
			}
			
			if (Input.GetMouseButtonUp(0)) {
				t = 1;
				myFingerId = 0;
				myPhase = TouchPhase.Ended;
			}
		} else { //otherwise, count the touches on the device
			t = Input.touchCount;
		}
		
		for (int i = 0; i < t; i++) 
		{
			// hey default values for ya
			Vector2 touchPos;
			if (keyboardInput) {
				touchPos = Input.mousePosition;
			} else {
				myTouch = Input.GetTouch(i);
				touchPos = myTouch.position;
				myFingerId = myTouch.fingerId;
				myPhase = myTouch.phase;
				myTapCount = myTouch.tapCount;
			}

			// Not sure if phones can processor this low of fingerId (because of hardware limitations)
			if (myFingerId >= maxTouches) {
				// Folding means two fingers can share a slot, e.g. ids 1 and 6 both map to 1.
				myFingerId %= maxTouches;
			}
			
			bool latchedState = false;			// latch this touch onto path
			RaycastHit hit = new RaycastHit();	// cached ray hit for touch raycast

			// check every touch against a layers colliders, store it for now as start of an attack
			if (myPhase == TouchPhase.Began) {
				if (onlyLatchPicks) {
					// Create a layer mask for the world layer
					int pickerMask = 1 << pickerLayer;
					
					Ray castRay = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touchPos.x, touchPos.y));
					
					if (Physics.Raycast(castRay, out hit, 1000, pickerMask)) {
						latchedState = true;
						
						if (keepAllPaths) {
							// Latch state: 1 records a new path, 2 latched but the drawn path is
							// ignored, 0 not latched.
							latchedTouches[myFingerId] = 1;
						} else {
							latchedTouches[myFingerId] = 2; // just ignore the client path
						}
					} 
				} else {
					latchedState = true;
					latchedTouches[myFingerId] = 1;
				}
			} 
			
			if (latchedState) {
				// Start replicating a trail with a mouse or finger
				
				newPath = true;
				// new touch - reset gesture state
				fingerDownPos = touchPos;
				fingerDownTime = sTK.f_time;
				
				// begin a new tap count window
				if (tapTimeWindow > 0f)
					tapCount += 1;
				else {	// else, this is the first tap
					tapCount = 1;
					tapTimeWindow = tapTimeDelta;
				}
					
				if (latchedTouches[myFingerId] == 1) {
					// start recording touches
					recordedTouches[myFingerId] = new ArrayList();
					AddPathPoint(touchPos, myPhase, myFingerId, hit.transform);
				}
				else {
					averageTouches[myFingerId] = new AverageTouch();
					AveragePathPoint(touchPos, myPhase, myFingerId, hit.transform);
				}
			}

			// Record the mouse movements
			if (latchedTouches[myFingerId] == 1) {

				// Update myTapCount if myTapCount was acutally higher
				if (myTapCount > tapCount)
					tapCount = myTapCount;

				if (myPhase == TouchPhase.Moved) {
					if (latchedTouches[myFingerId] == 1) {
						AddPathPoint(touchPos, myPhase, myFingerId, hit.transform);
					} else {
						AveragePathPoint(touchPos, myPhase, myFingerId, hit.transform);
					}
				}

				if (myPhase == TouchPhase.Ended) {
					if (latchedTouches[myFingerId] == 1) {
						AddPathPoint(touchPos, myPhase, myFingerId, hit.transform);
						FinishPath(myFingerId);
					} else {
						AveragePathPoint(touchPos, myPhase, myFingerId, hit.transform);
					}
					latchedTouches[myFingerId] = 0;
				}

				if (myPhase == TouchPhase.Canceled) {
					if (latchedTouches[myFingerId] == 1)
						FinishPath(myFingerId);
					latchedTouches[myFingerId] = 0;
				}
			}
			
			// Update lastTouchTime both with mouse or touches
			lastTouchTime = sTK.f_time;
			
			
			if (logTouches) {
				Debug.Log (string.Format("Touch: {0}   ID: {1}   Phase:{2}   Position:{3}   Delta:{4}   @  {5}", 
					i, myFingerId, myPhase, touchPos, Input.mousePosition, sTK.f_time));
			}
		}
		
		// Reset the last mouse state
		mouseWasDown = Input.GetMouseButton(0);
	}

	// Move player along selected path
	private void MoveAlongPath(int pathId) {
		// Movement starts once a released path has points, or while dragging after more than 2
		// points, so the unit does not chase a path still being started.
		if ((recordedTouches[pathId].Count > 0 && !mouseWasDown) ||
			recordedTouches[pathId].Count > 2)
		{
			if (newPath) {
				newPath = false;

				targetPos = (recordedTouches[pathId][0] as RecordedTouch).pos;
				targetDir = (targetPos - transform.position).normalized;
			}

			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + targetDir * speed * Time.deltaTime);
			if (targetDir != Vector3.zero) {
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime * smooth);
			}
			
			float dist = (targetPos - transform.position).sqrMagnitude;
			
			// when the distance to the target gets larger, we know we have passed it!
			if (dist > lastDist) {
				recordedTouches[pathId].RemoveAt(0);
				
				if ( recordedTouches[pathId].Count > 0 )
					targetPos = (recordedTouches[pathId][0] as RecordedTouch).pos;
				else
					targetPos = transform.position;
				
				targetDir = (targetPos - transform.position).normalized;
				CreateDrawPath(pathId);
				
				// start the aproach again:
				lastDist = 9999999f;
			} else {
				// Still approaching
				lastDist = dist;
			}
		}
		else
		{
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + targetDir * speed * Time.deltaTime);
			if (targetDir != Vector3.zero)
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime * smooth);
		}
	}
	
	private float lastDist = 9999999f;
	
	// Reset the target for a given path
	private void ResetTarget(int id, Vector3 pos) {
		recordedTouches[id] = new ArrayList();
		targetPos = pos;
		targetDir = (targetPos - transform.position).normalized;
		mouseWasDown = false;
		pathRenderer.enabled = false;
	}

	void FixedUpdate () {
		// Input is skipped while the time keeper is paused, so no path points are recorded then,
		// and the rigidbody stands still.
		if (!sTK.b_paused)
		{
			ProcessTouches();
			// The mouse's path is finger 0's.
			MoveAlongPath(0);
		}
	}
		
	void Update() {
	
	}
}
