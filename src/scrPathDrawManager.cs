/*
 * Turns pointer input into drawn paths or forwarded gestures. Each Update, unless the time keeper
 * is paused, ProcessTouches reads either the mouse (when keyboardInput is set and the platform is
 * not iPhone or Android) or every device touch, and maps each finger id into one of 15 slots. On a
 * Began phase the slot gets a latch mode in latchedTouches: it either records ground points here
 * or hands them to a scrPathDrawReceiver found by raycast. Later Moved, Stationary, Ended and
 * Canceled phases are routed by that mode. Ended and Canceled free the slot, receivers can free
 * one through ClearFingerID, and latchedFingerCount is kept in step on both routes.
 */
using UnityEngine;
using System.Collections;
#pragma warning disable 414

public class scrPathDrawManager : MonoBehaviour
{
	/// <summary>
	/// Running tap count. A latch while tapTimeWindow is above zero adds one; otherwise the count
	/// restarts at 1 and the window opens. Later phases raise it to a larger tap count reported by
	/// the device.
	/// </summary>
	int tapCount = 0;
	
	public GameObject mainCamera;
	
	scrTimeKeeper sTK;
	

	float tapTimeWindow;
	float tapTimeDelta = 0.3f;
	
	int maxTouches = 15;
	/// <summary>
	/// Latch mode per slot: 0 free, 1 record ground points here, 2 average here, 3 the receiver
	/// records points, and any other nonzero value (4 from Began) sends averaged positions to the
	/// receiver. The array size matches maxTouches.
	/// </summary>
	int[] latchedTouches = new int[15];
	/// <summary>
	/// Point list per slot. Each mode-1 latch replaces it with a new ArrayList, so a slot holds
	/// null until its first such latch.
	/// </summary>
	ArrayList[] recordedTouches = new ArrayList[15];
	/// <summary>
	/// Finished lists are appended by reference. The next latch swaps in a fresh list instead of
	/// clearing the old one, so earlier entries keep their points.
	/// </summary>
	ArrayList pathList = new ArrayList();
	
	/// <summary>
	/// Receiver picked on Began for modes 3 and 4, held until the slot is freed.
	/// </summary>
	scrPathDrawReceiver[] latchedRecv = new scrPathDrawReceiver[15];
	
	public bool logTouches = false;
	
	public GUIText debugText = null;
	
	public bool keyboardInput = false;
	public bool onlyLatchPicks = false;
	public bool latchPicks = true;
	public bool keepAllPaths = false;
	
	bool mouseWasDown = false;
	
	public LineRenderer pathRenderer;
	
		
	/// <summary>
	/// Shared by all slots, so the spacing test in AddPathPoint compares against the last point
	/// accepted for any finger.
	/// </summary>
	Vector3 lastPathPoint = new Vector3();
	
    // The layer 
    public int pickerLayer;
	
	public string delegateGameObjectFunctionName;
	
	class PdmRecordedTouch
	{
		public float time;
		public int finger;
		public Vector3 pos;
		public TouchPhase phase;
		public int tapCount;
		
		public GameObject obj;
		public scrPathDrawReceiver recv;
	}
	
	class PdmAverageTouch
	{
		public float startTime;
		public int finger;
		public Vector3 pos;
		public Vector3 vel;
		public TouchPhase phase;
		
		public GameObject obj;
		public scrPathDrawReceiver recv;
	}
	
	PdmAverageTouch[] averageTouches = new PdmAverageTouch[15];
	
	// just stores the current number of fingers latched
	public int latchedFingerCount = 0;
	
    /// <summary>
    /// Caches the scene's scrTimeKeeper: its b_paused gates Update and its f_time stamps recorded
    /// points.
    /// </summary>
    private void Awake()
	{
		sTK = FindObjectOfType(typeof(scrTimeKeeper)) as scrTimeKeeper;
		latchedFingerCount = 0;
	}
	
	/// <summary>
	/// Frees slot fid for a caller outside the touch loop. The count drops only if the slot was
	/// latched, so a second call for the same slot leaves it unchanged. fid is used as an index
	/// directly, without the modulo that ProcessTouches applies.
	/// </summary>
	public void ClearFingerID(int fid)
	{
		latchedRecv[fid] = null;
		
		if (latchedTouches[fid] > 0)
			latchedFingerCount--;
		
		latchedTouches[fid] = 0;
	}
	
	/// <summary>
	/// Draws the slot's path with the object's own position as vertex 0 and each recorded point
	/// after it, so three points give four vertices. An empty list hides the renderer.
	/// </summary>
	void CreateDrawPath(int fingerId)
	{
		if (recordedTouches[fingerId].Count > 0)
		{
			// Enable the line drawing
			pathRenderer.enabled = true;
			
			// Need to make 1 more to include the root of the line
			pathRenderer.SetVertexCount(recordedTouches[fingerId].Count + 1);
			// First point is the root of the game object
			pathRenderer.SetPosition(0, transform.position);
			
			for (int i = 0; i < recordedTouches[fingerId].Count; ++i)
			{
				pathRenderer.SetPosition(i + 1, (recordedTouches[fingerId][i] as PdmRecordedTouch).pos);
			}
		}
		else
		{
			pathRenderer.enabled = false;
			pathRenderer.SetVertexCount(0);
		}
	}
	
	/// <summary>
	/// Casts from mainCamera through the screen point for up to 1000 units, against layer 8 only
	/// (mask 1 &lt;&lt; 8 = 256).
	/// </summary>
	Vector3 FindGround(Vector2 touch)
	{
		int layer = 1 << 8; // ground layer is 8
		
		Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touch.x, touch.y));
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, 1000.0f, layer))
		{
			Vector3 v;
			v = hit.point;
			// Raised one unit above the hit point. A miss returns Vector3.zero, which
			// AddPathPoint then discards.
			v.y += 1.0f;
			
			return v;
		}
		return Vector3.zero;
	}
	
	void AveragePathPoint(Vector2 touch, TouchPhase phase, int finger)
	{
	}
	
	/// <summary>
	/// The first point of a slot's list is always kept; a later one is kept only if its squared
	/// distance from lastPathPoint exceeds 1.5, about 1.22 units. With the last point at (0,1,0),
	/// (1,1,1) gives 2 and is kept, while (1,1,0) gives 1 and is dropped.
	/// </summary>
	void AddPathPoint(Vector2 touch, TouchPhase phase, int finger)
	{
		PdmRecordedTouch rt = new PdmRecordedTouch();
		rt.pos = FindGround(touch);
		if (rt.pos == Vector3.zero)
			return;
		
		if (recordedTouches[finger].Count == 0 || (rt.pos - lastPathPoint).sqrMagnitude > 1.5f)
		{
			rt.time = sTK.f_time;
			rt.finger = finger;
			rt.phase = phase;
			rt.tapCount = 1;
			recordedTouches[finger].Add(rt);
			
			lastPathPoint = rt.pos;
		}
	}
	
	/// <summary>
	/// Stores the slot's current list by reference; the slot keeps pointing at it until its next
	/// mode-1 latch.
	/// </summary>
	void FinishPath(int finger)
	{
		pathList.Add(recordedTouches[finger]);
	}
	
    private void ProcessTouches()
    {
        int nTouches = 1;
        Touch theTouch ;
        int fingerId = 0;
        TouchPhase tPhase = TouchPhase.Stationary;
        int tapCount = 1;
		
		// Every raycast below starts from this camera, so input is ignored while the camera is
		// missing or inactive.
		if (mainCamera == null || !mainCamera.active)
			return;
		
		if (keyboardInput && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			if (Input.GetMouseButton(0))
			{
				nTouches = 1;
				fingerId = 0;
				// Began only on the first held frame, judged by mouseWasDown from the previous
				// frame; Moved after that.
				if (!mouseWasDown)
					tPhase = TouchPhase.Began;
				else
					tPhase = TouchPhase.Moved;
			}
			
			// On the release frame GetMouseButton is already false, so this sets Ended for that
			// frame.
			if (Input.GetMouseButtonUp(0))
			{
				nTouches = 1;
				fingerId = 0;
				tPhase = TouchPhase.Ended;
			}
		}
		else
		{
			nTouches = Input.touchCount;
		}
		
		// go through all touch events
		for (int i = 0; i < nTouches; ++i)
		{
			Vector2 pos;
			if (keyboardInput && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			{
				pos = Input.mousePosition;
			}
			else
			{
				
				theTouch = Input.GetTouch(i);
				pos = theTouch.position;
				
				// Ids at or above maxTouches are reduced modulo 15 below, so finger 17 shares slot
				// 2 with finger 2.
				fingerId = theTouch.fingerId;
			    tPhase = theTouch.phase;
				tapCount = theTouch.tapCount;
			}
			
			// if the touch has too large of a finger id, clip it so it can fit into the touch buffer
			if (fingerId >= maxTouches)
				fingerId %= maxTouches;
			
			bool shouldLatch = false;
			
			// Declared outside the Began block so that modes 3 and 4 can read the hit receiver
			// when they send the first point.
			RaycastHit hit = new RaycastHit();
			
			// only check for a latch if the press is new
			if (tPhase == TouchPhase.Began)
			{
                // With picking on, a hit on pickerLayer whose object has a scrPathDrawReceiver
                // gives mode 3 if keepAllPaths is set, else mode 4. A miss gives mode 1 unless
                // onlyLatchPicks is set, in which case this Began latches nothing.
                if (latchPicks)
                {
                    // the layer we will raycast to
                    int layer = 1 << pickerLayer;

                    Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(pos.x, pos.y));
                    // if the ray hits something, and that something is a balloon
                    if (Physics.Raycast(ray, out hit, 1000.0f, layer) && hit.transform.gameObject.GetComponent("scrPathDrawReceiver") != null)
                    {
                        shouldLatch = true;

                        if (keepAllPaths)
                        {
                            // create a second drawing so we dont wipe out the path
                            latchedTouches[fingerId] = 3;
                            latchedFingerCount++;
                        }
                        else
                        {
                            // clean the path we are actually drawing on
                            latchedTouches[fingerId] = 4;
                            latchedFingerCount++;
                        }
                    }
                    else if (!onlyLatchPicks)
                    {
                        // this game object doesnt have a receiver, so just draw the thing
                        shouldLatch = true;
                        latchedTouches[fingerId] = 1;
                        latchedFingerCount++;
                    }
                }
                else
                {
                    // Without picking, every new press records locally.
                    shouldLatch = true;

                    latchedTouches[fingerId] = 1;
                    latchedFingerCount++;
                }
			}
			
			if (shouldLatch)
			{
				// handle updating tap count
				if (tapTimeWindow > 0.0f)
					this.tapCount++;
				else
				{
					this.tapCount = 1;
					tapTimeWindow = tapTimeDelta;
				}
				
				if (latchedTouches[fingerId] == 1)
				{
					// we are recording a series of points
					// create all of the sub points
					
					recordedTouches[fingerId] = new ArrayList();
					
					// The first point goes into a fresh list, so a new press never extends the
					// slot's previous path.
					AddPathPoint(pos, tPhase, fingerId);
				}
				else if (latchedTouches[fingerId] == 2)
				{
					// we only want a single point
					averageTouches[fingerId] = new PdmAverageTouch();
					AveragePathPoint(pos, tPhase, fingerId);
				}
                else if (latchedTouches[fingerId] == 3)
                {
                    // each receiver is keeping track of its own drawing
                    latchedRecv[fingerId] = hit.transform.gameObject.GetComponent("scrPathDrawReceiver") as scrPathDrawReceiver;
                    // The receiver is read from the Began hit and remembered, so later phases
                    // reach it without another raycast.
                    latchedRecv[fingerId].AddPathPoint(pos, tPhase, fingerId);
                }
                else
                {
                    latchedRecv[fingerId] = hit.transform.gameObject.GetComponent("scrPathDrawReceiver") as scrPathDrawReceiver;
                    latchedRecv[fingerId].AveragePathPoint(pos, tPhase, fingerId);
                }
			}
            else if (latchedTouches[fingerId] > 0)
			{
				// I always want the tap count to be the greatest current tap count
				if (tapCount > this.tapCount)
					this.tapCount = tapCount;

				// Stationary passes its phase on to the receiver only in modes other than 1 and 2.
				if (tPhase == TouchPhase.Stationary)
				{
					if (latchedTouches[fingerId] == 1)
					{
					}
					else if (latchedTouches[fingerId] == 2)
					{
					}
					else
					{
						latchedRecv[fingerId].avePhase = tPhase;
					}
				}
				else if (tPhase == TouchPhase.Moved)
				{
					if (latchedTouches[fingerId] == 1)
					{
						AddPathPoint(pos, tPhase, fingerId);
					}
					else if (latchedTouches[fingerId] == 2)
					{
						AveragePathPoint(pos, tPhase, fingerId);
					}
                    else if (latchedTouches[fingerId] == 3)
                    {
                        // each receiver is keeping track of its own drawing
                        latchedRecv[fingerId].AddPathPoint(pos, tPhase, fingerId);
                    }
                    else
                    {
                        latchedRecv[fingerId].AveragePathPoint(pos, tPhase, fingerId);
                    }
				}
				else if (tPhase == TouchPhase.Ended)
				{
					// Ended adds the release point before finishing the path, then frees the slot.
					if (latchedTouches[fingerId] == 1)
					{
						AddPathPoint(pos, tPhase, fingerId);
						FinishPath(fingerId);
					}
					else if (latchedTouches[fingerId] == 2)
					{
						AveragePathPoint(pos, tPhase, fingerId);
						FinishPath(fingerId);
					}
                    else if (latchedTouches[fingerId] == 3)
                    {
                        latchedRecv[fingerId].AddPathPoint(pos, tPhase, fingerId);
                        latchedRecv[fingerId].FinishPath(fingerId);
                    }
                    else
                    {
                        latchedRecv[fingerId].AveragePathPoint(pos, tPhase, fingerId);
                        latchedRecv[fingerId].FinishPath(fingerId);
					}
					
					// Decrements only for a latched slot, matching ClearFingerID.
					if (latchedTouches[fingerId] != 0)
						latchedFingerCount--;
					
					latchedTouches[fingerId] = 0;
					latchedRecv[fingerId] = null;
				}
				else if (tPhase == TouchPhase.Canceled)
				{
					// Canceled finishes without adding a final point; modes 2 and 4 are only
					// freed.
					if (latchedTouches[fingerId] == 1)
					{
						FinishPath(fingerId);
					}
					else if (latchedTouches[fingerId] == 3)
					{
						latchedRecv[fingerId].FinishPath(fingerId);
					}
					
					if (latchedTouches[fingerId] != 0)
						latchedFingerCount--;
					
					latchedTouches[fingerId] = 0;
					latchedRecv[fingerId] = null;
				}
			}
			
			if (logTouches)
				Debug.Log(string.Format("Touch: {0}   ID: {1}   Phase:{2}   Position:{3}   Delta:{4}   @  {5}", i, fingerId, tPhase, pos, Input.mousePosition, sTK.f_time));
		}
		
		// Taken from the last touch processed in the loop. On touch input it reflects only the
		// highest-index touch of the frame.
		mouseWasDown = tPhase == TouchPhase.Began || tPhase == TouchPhase.Moved;
    }
	
	/// <summary>
	/// Touch handling runs once per frame and stops while the time keeper reports a pause.
	/// </summary>
	void Update()
    {
		if (!sTK.b_paused)
        	ProcessTouches();
	}
}
