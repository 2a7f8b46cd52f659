/*
 * Acts as the per-object end of a finger latched by scrPathDrawManager. AddPathPoint stores spaced
 * ground points, AveragePathPoint keeps a smoothed screen position and velocity, and FinishPath
 * marks the gesture Ended. MoveAlongPath steers the rigidbody toward the first stored point, drops
 * each point once the distance to it starts growing, and redraws the remaining line. SetFingerID
 * links the object to a manager slot, and InitVars or ClearFingerID hand that slot back.
 */
using UnityEngine;
using System.Collections;
#pragma warning disable 414

public class scrPathDrawReceiver : MonoBehaviour
{
	int tapCount = 0;
	
	GameObject mainCamera;
	
	scrTimeKeeper sTK;
	

	float tapTimeWindow;
	float tapTimeDelta = 0.3f;
	
	ArrayList recordedTouches = new ArrayList();
	
	Vector2 fingerDownPos;
	float fingerDownTime;
	float lastTouchTime;
	
	public bool logTouches = false;
	
	public GUIText debugText = null;
	
	public bool keyboardInput = false;
	public bool onlyLatchPicks = false;
	public bool keepAllPaths = false;
	
	bool mouseWasDown = false;

	public int fingerId;
	
	
	/// <summary>
	/// Manager that assigned this object's slot. It is null until SetFingerID, and while it is null
	/// InitVars skips freeing the slot.
	/// </summary>
	protected scrPathDrawManager _pdm = null;
	
	
	public LineRenderer pathRenderer;
	
	Vector3 targetPos;
	Vector3 targetDir;
	
	Vector3 lastPathPoint = new Vector3();
	
	public float speed = 10;
	float smooth = 5.0f;
	
	bool newPath = false;
	
	
	public Vector3 avePos;
	public Vector3 aveVel;
	public TouchPhase avePhase;
	
	int lastFingerId = -1;
	float firstDeltaTime = 0.5f;
	
    // The layer 
    public int pickerLayer;
	
	public string delegateGameObjectFunctionName;
		
    private void Start()
    {
	}
	
    private void Awake()
	{
		mainCamera = GameObject.Find("Main Camera");
		
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		
		_pdm = null;
        // Runs after _pdm is cleared, so this first reset only zeroes the averages.
        InitVars();
	}

    /// <summary>
    /// initializes the fields with default values
    /// </summary>
    public void InitVars()
    {
        avePos = Vector3.zero;
        aveVel = Vector3.zero;
        avePhase = TouchPhase.Stationary;

        // When a manager is linked, the reset also frees the manager's slot.
        if (_pdm != null)
        {
            ClearFingerID();
        }
    }

	/// <summary>
	/// Stores the owning manager and its slot index; ClearFingerID later uses both.
	/// </summary>
	public void SetFingerID(scrPathDrawManager pdm, int fid)
	{
		_pdm = pdm;
		fingerId = fid;
		
		
	}
	
	void ClearFingerID()
	{
		// Needs a linked manager. Afterwards the slot index is -1 until the next SetFingerID.
		_pdm.ClearFingerID(fingerId);
		
		fingerId = -1;
	}
	
	/// <summary>
	/// Same layout as the manager's line: object position first, then each remaining point. It is
	/// redrawn as points are used up.
	/// </summary>
	void CreateDrawPath()
	{
		if (recordedTouches.Count > 0)
		{
			// Enable the line drawing
			pathRenderer.enabled = true;
			
			// Need to make 1 more to include the root of the line
			pathRenderer.SetVertexCount(recordedTouches.Count + 1);
			// First point is the root of the game object
			pathRenderer.SetPosition(0, transform.position);
			
			for (int i = 0; i < recordedTouches.Count; ++i)
			{
				pathRenderer.SetPosition(i + 1, (recordedTouches[i] as RecordedTouch).pos);
			}
		}
		else
		{
			pathRenderer.enabled = false;
			pathRenderer.SetVertexCount(0);
		}
	}
	
	Vector3 FindGround(Vector2 touch)
	{
		int layer = 1 << 8; // ground layer is 8
		
		Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touch.x, touch.y));
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, 1000.0f, layer))
		{
			Vector3 v;
			v = hit.point;
			v.y += 1.0f;
			
			return v;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Began zeroes the velocity. Other phases move the velocity toward the screen displacement
	/// since the last call by a factor of f_deltaTime × 10, which Lerp clamps to 1. At f_deltaTime
	/// 0.02 that closes a fifth of the gap; at 0.1 or more the velocity becomes the displacement
	/// itself. avePos holds screen coordinates with z 0, not a ground point.
	/// </summary>
	public void AveragePathPoint(Vector2 touch, TouchPhase phase, int finger)
	{
		if (phase == TouchPhase.Began)
			aveVel = Vector3.zero;
		else
		{
			// Calaculate the vel
			Vector3 d = (new Vector3(touch.x, touch.y, 0.0f) - avePos);
			aveVel = Vector3.Lerp(aveVel, d, sTK.f_deltaTime * 10.0f);
		}
		avePos = touch;
		avePhase = phase;
	}
	
	public void AddPathPoint(Vector2 touch, TouchPhase phase, int finger)
	{
		RecordedTouch rt = new RecordedTouch();
		rt.pos = FindGround(touch);
		if (rt.pos == Vector3.zero)
			return;
		
		
		// Same spacing rule as the manager, but here lastPathPoint belongs to this receiver alone.
		if (recordedTouches.Count == 0 || (rt.pos - lastPathPoint).sqrMagnitude > 1.5f)
		{
			rt.time = sTK.f_time;
			rt.finger = finger;
			rt.phase = phase;
			rt.tapCount = 1;
			recordedTouches.Add(rt);
			
			lastPathPoint = rt.pos;
		}
	}
	
	/// <summary>
	/// Only marks the phase; the stored points stay for MoveAlongPath to use.
	/// </summary>
	public void FinishPath(int finger)
	{
		avePhase = TouchPhase.Ended;
	}
	
	void MoveAlongPath()
	{
		// Follows the path once at least one point exists and the mouse is up, or whenever more
		// than two points exist.
		if ((recordedTouches.Count > 0 && !mouseWasDown) || recordedTouches.Count > 2)
		{
			if (newPath == true)
			{
				newPath = false;
			
				targetPos = (recordedTouches[0] as RecordedTouch).pos;
				targetDir = (targetPos - transform.position).normalized;
			}
			
			
			
			// Each call moves speed × f_deltaTime along targetDir, for example 10 × 0.02 = 0.2
			// units.
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + targetDir * speed * sTK.f_deltaTime);
			
			// fix nan?
			if (targetDir != Vector3.zero)
			{
				// LookRotation is skipped when the direction is zero.
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), sTK.f_deltaTime * smooth);
			}
			
			
			// remove old points
			float sqrDist = (targetPos - transform.position).sqrMagnitude;

			// A point counts as passed when the squared distance grows from one call to the next.
			// Resetting to the large value lets the next call store a fresh distance instead of
			// comparing against the old point.
			if (sqrDist > lastDist)
			{
				recordedTouches.RemoveAt(0);
				
				// Select the next node if possible
				if (recordedTouches.Count > 0)
				{
					targetPos = (recordedTouches[0] as RecordedTouch).pos;
				}
				else
				{
					// Maintain the correct position
					targetPos = transform.position;
				}
				
				// With no points left the target is the object's own position. That gives a zero
				// direction, which stops movement and skips the rotation.
				targetDir = (targetPos - transform.position).normalized;
				
				CreateDrawPath();
				
				// set the lastDist to a large value
				lastDist = 9.999999e+6f;
			}
			else
			{
				lastDist = sqrDist;
			}
		}
		else
		{
			// Move forward as constant speed
			
			GetComponent<Rigidbody>().MovePosition(GetComponent<Rigidbody>().position + targetDir * speed * sTK.f_deltaTime);
			// Without a usable path the object keeps its last heading at constant speed.
			if (targetDir != Vector3.zero)
			{
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), sTK.f_deltaTime * smooth);
			}
		}
	}
	
	float lastDist = 9.999999e+6f;
	
	/// <summary>
	/// Drops the stored path, aims at pos and hides the line.
	/// </summary>
	void ResetTarget(Vector3 pos)
	{
		// Reset the old vars first
		recordedTouches = new ArrayList();
		
		// Now setup the target vars
		targetPos = pos;
		targetDir = (targetPos - transform.position).normalized;
		
		mouseWasDown = false;
		
		
		// clear the path renderer
		pathRenderer.enabled = false;
	}
	
	public class RecordedTouch
	{
		public float time;
		public int finger;
		public Vector3 pos;
		public TouchPhase phase;
		public int tapCount;
		public GameObject obj;
		
	}
}
