/*
 * Turns touch input into a ground path for a selectable object. AddPathPoint raycasts each screen
 * point onto layer 8 and queues the hits in recordedTouches. MoveAlongPath steers the Rigidbody
 * toward the head of that queue, drops each point once it has been passed, and redraws the
 * remaining path line. AveragePathPoint separately keeps a smoothed screen-space position and
 * velocity. Awake needs an object named "Main Camera" and a scrTimeKeeper, which supplies all the
 * timing.
 */
using UnityEngine;
using System.Collections;

public class scrInputReceiver_Clickable : MonoBehaviour
{
	/// <summary>
	/// One queued path point; pos is the ground hit raised one unit, and AddPathPoint always sets
	/// tapCount to 1.
	/// </summary>
	public class RecordedTouch
	{
		public float time;
		public int finger;
		public Vector3 pos;
		public TouchPhase phase;
		public int tapCount;
		public GameObject obj;
	};

	float tapTimeDelta = 0.3f;
	int lastFingerId = -1;
	float firstDeltaTime = 0.5f;
	int tapCount;
	GameObject mainCamera;
	scrTimeKeeper sTK;

	float tapTimeWindow;
	Vector2 fingerDownPos;
	float fingerDownTime;
	float lastTouchTime;
	public bool logTouches = false;
	public GUIText debugText;
	public bool keyboardInput;
	
	public bool onlyLatchPicks = false;
	public bool keepAllPaths = false;
	
	private bool mouseWasDown;
	public int fingerId = -1;
	private ArrayList recordedTouches = new ArrayList();
	public LineRenderer pathRenderer;
	private Vector3 lastPathPoint;
	public int pickerLayer;
	public GameObject selectionRing;
	public string delegateGameObjectFunctionName;
	
	public Vector3 avePos;
	public Vector3 aveVel;
	public TouchPhase avePhase;
	
	protected scrPathDrawManager _pdm;

	private Vector3 targetPos;
	private Vector3 targetDir;
	
	public float speed = 10f;
	private float smooth = 5f;
	
	private bool newPath = false;
	
	/// <summary>
	/// Squared distance to the current target on the previous movement step; it starts huge so the
	/// first comparison never counts as having passed the target.
	/// </summary>
	float lastDist = 9999999f;
	
	void Start() {
	}
	
	/// <summary>
	/// InitVars runs here while _pdm is still null, so no finger is released; Deselect needs
	/// selectionRing to be assigned.
	/// </summary>
	void Awake ()
	{
		mainCamera = GameObject.Find("Main Camera");
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		_pdm = null;
		
		InitVars();
		Deselect();
	}
	
	/// <summary>
	/// Resets the smoothed touch state; once SetFingerID has linked a manager, it also hands the
	/// finger back to it and sets fingerId to -1.
	/// </summary>
	public void InitVars()
	{
		avePos = Vector3.zero;
		aveVel = Vector3.zero;
		avePhase = TouchPhase.Stationary;
		if(_pdm != null) {
			ClearFingerID();
		}
	}
	
	public void SetFingerID(scrPathDrawManager pdm, int fid) {
		_pdm = pdm;
		fingerId = fid;
	}
	
	void ClearFingerID() {
		_pdm.ClearFingerID(fingerId);
		fingerId = -1;
	}
	
	/// <summary>
	/// Vertex 0 is the object's own position, followed by each queued point, so three queued points
	/// give four vertices; an empty queue hides the line.
	/// </summary>
	void CreateDrawPath() {
		if (recordedTouches.Count > 0) {
			pathRenderer.enabled = true;
			pathRenderer.SetVertexCount(recordedTouches.Count + 1);
			pathRenderer.SetPosition(0, transform.position);
			for (int i = 0; i < recordedTouches.Count; i++) {
				pathRenderer.SetPosition(i + 1, (recordedTouches[i] as RecordedTouch).pos);
			}
		} else {
			pathRenderer.enabled = false;
			pathRenderer.SetVertexCount(0);	
		}
	}
	
	Vector3 FindGround(Vector2 touch) {
		// Only layer 8 is hit; a miss returns Vector3.zero, which AddPathPoint then discards.
		int layerMask = 1 << 8;
		Ray mRay = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touch.x, touch.y));
		RaycastHit hit = new RaycastHit();
		
		if(Physics.Raycast(mRay, out hit, 1000f, layerMask)) {
			Vector3 p = hit.point;
			// Lifts the hit point one unit above the ground surface.
			p.y+=1;
			return p;
		} else {
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Velocity is the screen-space step from the stored position, blended in at weight
	/// deltaTime*10, so at deltaTime 0.02 the new step counts 20%. A Began phase zeroes velocity so
	/// a fresh touch does not inherit the jump from the last touch's position.
	/// </summary>
	public void AveragePathPoint(Vector2 touch, TouchPhase phase, int finger)
	{
		if(phase == TouchPhase.Began) {
			aveVel = Vector3.zero;
		} else {
			Vector3 vel = new Vector3(touch.x, touch.y, 0) - avePos;
			aveVel = Vector3.Lerp(aveVel, vel, sTK.f_deltaTime*10f);
		}	
	
		avePos = touch;
		avePhase = phase;
	}
	
	public void AddPathPoint(Vector2 touch, TouchPhase phase, int finger)
	{
		RecordedTouch rTouch = new RecordedTouch();
		rTouch.pos = FindGround(touch);
		if(rTouch.pos == Vector3.zero) {
			return;
		}
		
		// The first hit is always queued; later hits only if their squared distance from the last
		// kept point exceeds 1.5 (about 1.22 units), so dense drags do not flood the queue.
		if(recordedTouches.Count == 0 || (rTouch.pos - lastPathPoint).sqrMagnitude > 1.5f) {
			rTouch.time = sTK.f_time;
			rTouch.finger = finger;
			rTouch.phase = phase;
			rTouch.tapCount = 1;
			
			recordedTouches.Add(rTouch);
			
			
			lastPathPoint = rTouch.pos;
		}
	}
	
	/// <summary>
	/// Only marks the smoothed phase as ended; the queued path is left as it is.
	/// </summary>
	public void FinishPath(int finger) {
		avePhase = TouchPhase.Ended;
	}
	
	void MoveAlongPath()
	{
		// Follows the queue when it has any point and the mouse is not held, or when it has more
		// than two points; otherwise it keeps moving along the last direction.
		if((recordedTouches.Count > 0 && !mouseWasDown) || recordedTouches.Count > 2) {
			if(newPath) {
				newPath = false;
				targetPos = (recordedTouches[0] as RecordedTouch).pos;
				targetDir = (targetPos - transform.position).normalized;
			}
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + targetDir * speed * sTK.f_deltaTime);
			if (targetDir != Vector3.zero ) {
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(targetDir), sTK.f_deltaTime * smooth);
			}
			float distToTarget = (targetPos-transform.position).sqrMagnitude;
			// A point counts as passed when the squared distance starts rising, not when it is
			// reached: distances 4, 1, 0.3, then 0.5 drop the head on the fourth step.
			if(distToTarget > lastDist) {
				recordedTouches.RemoveAt(0);
				
				if(recordedTouches.Count > 0) {
					targetPos = (recordedTouches[0] as RecordedTouch).pos;
				} else {
					// With the queue empty, the target is the current position, so targetDir
					// becomes zero and movement stops.
					targetPos = transform.position;
				}
				targetDir = (targetPos - transform.position).normalized;
				CreateDrawPath();
				
				// Reset so the next target's first distance is not compared with the old target's.
				lastDist = 9999999f;
			} else {
				lastDist = distToTarget;
			}
		} else {
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + targetDir * speed * sTK.f_deltaTime);
			if (targetDir != Vector3.zero) {
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation(targetDir), sTK.f_deltaTime * smooth);
			}
		}
	}
	
	/// <summary>
	/// Discards the queued path, aims straight at pos and hides the line.
	/// </summary>
	void ResetTarget(Vector3 pos) {
		recordedTouches = new ArrayList();
		targetPos = pos;
		targetDir = (targetPos - transform.position).normalized;
		mouseWasDown = false;
		pathRenderer.enabled = false;
	}
	
	public void Select() {
		selectionRing.SetActiveRecursively(true);
	}
	
	public void Deselect() {
		selectionRing.SetActiveRecursively(false);
	}
}
