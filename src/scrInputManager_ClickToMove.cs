/*
 * Turns mouse or touch input into unit selection, character movement and recorded paths. Each
 * unpaused frame, Update applies joystick steering relative to the camera and then runs
 * ProcessTouches. ProcessTouches reads either the left mouse button (desktop with keyboardInput)
 * or every touch, and on Began latches each finger slot to a mode code. On later phases it adds
 * path points either locally or to a latched scrPathDrawReceiver. A fresh tap either selects a
 * clickable unit as the target or, without stick control, sends the selected agent to the ground
 * point and places the move marker. The Ended/Canceled branches and ClearFingerID keep
 * latchedTouches, latchedRecv and latchedFingerCount in step.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class scrInputManager_ClickToMove : MonoBehaviour
{
	//Stick / knob controls
	public bool isStickControl = false;
	public scrJoystick stickControl;
	
	//counts up the number of times the finger has been tapped in quick succession
	private int tapCount = 0;
	public GameObject mainCamera;
	
	private scrTimeKeeper sTK;
	
	//interval for multiple taps
	private float tapTimeDelta = 0.3f;
	/// <summary>
	/// Counts down from tapTimeDelta after a fresh tap. A pick made while it is still positive only
	/// increments tapCount and does not repeat the selection or the move.
	/// </summary>
	private float tapTimeWindow = 0f;
	
	public bool logTouches;
	public GUIText debugText;
	public bool keyboardInput;
	public bool onlyLatchPicks;
	public bool keepAllPaths;
	private bool mouseWasDown;
	
	public LineRenderer pathRenderer;
	private ArrayList pathList = new ArrayList();
	private Vector3 lastPathPoint;
	
	public int pickerLayer;
	public int pickerLayer2;
	public int groundLayer;
	
	private int maxTouches = 15;
	/// <summary>
	/// Per-finger mode codes: 0 means free, 1 records locally, 2 averages locally, 3 forwards
	/// points to the latched receiver's AddPathPoint, and any other nonzero value goes to its
	/// AveragePathPoint.
	/// </summary>
	private int[] latchedTouches = new int[15];
	private scrPathDrawReceiver[] latchedRecv = new scrPathDrawReceiver[15];
	
	/// <summary>
	/// Each slot starts null and gets a new list when a finger latches in mode 1 on Began.
	/// </summary>
	private ArrayList[] recordedTouches = new ArrayList[15];
	private PdmAverageTouch[] averageTouches = new PdmAverageTouch[15];
	
	public bool latchPicks = true;
	public string delegateGameObjectFunctionName;
	public int latchedFingerCount;
	
	public UnitAgent currSelectedCharacterAgent;
	private SteeringAgentComponent currSelectedSa;

	public List< UnitAgent > currCharacterAgentTargets;
	
	public GameObject currMoveMarker;
	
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
	
	void Awake()
	{
		sTK = FindObjectOfType( typeof(scrTimeKeeper) ) as scrTimeKeeper;
		
		latchedFingerCount = 0;
		
		currCharacterAgentTargets = new List< UnitAgent>();
		// Requires currSelectedCharacterAgent to be assigned beforehand; its steering component is
		// cached for stick control.
		currSelectedSa = currSelectedCharacterAgent.GetComponent<SteeringAgentComponent>();
	}
	

	
	/// <summary>
	/// Releases a finger slot from outside this class. The count drops only if the slot was
	/// latched, so calling it twice does not decrement twice.
	/// </summary>
	public void ClearFingerID( int fid )
	{
		latchedRecv[ fid ] = null;
		if ( latchedTouches[ fid ] != 0 )
			latchedFingerCount--;
		latchedTouches[ fid ] = 0;
	}
	
	
	/// <summary>
	/// The line starts at this object's position and then follows the recorded points, so n points
	/// give n+1 vertices. An empty recording hides the renderer.
	/// </summary>
	void CreateDrawPath(int fingerId)
	{
		if (recordedTouches[fingerId].Count > 0)
		{
			pathRenderer.enabled = true;
			pathRenderer.SetVertexCount (recordedTouches[fingerId].Count + 1);
			pathRenderer.SetPosition (0,transform.position);
			
			for (int i = 0; i < (recordedTouches[fingerId].Count); i++)
			{
				pathRenderer.SetPosition (i+1,(recordedTouches[fingerId][i] as PdmRecordedTouch).pos);	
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
		// Casts against layer 8 only; a miss returns Vector3.zero, which AddPathPoint then
		// discards.
		int layermask = 1 << 8;
		Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(touch.x,touch.y));
		
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, 1000, layermask))
		{
			Vector3 _target = hit.point;
			// Lifts the returned point one unit above the ground hit.
			_target.y ++;
			return(_target);
		}
		return Vector3.zero;
	}
	
	void AveragePathPoint(Vector2 touch,TouchPhase phase,int finger)
	{}
	
	void AddPathPoint(Vector2 touch,TouchPhase phase,int finger)
	{
		PdmRecordedTouch record = new PdmRecordedTouch();
		
		record.pos = FindGround(touch);
		if (record.pos == Vector3.zero)
			return;
		// A point is kept if it is the finger's first or lies more than about 1.22 units (squared
		// 1.5) from the last kept point. A 1-unit step is dropped and a 1.3-unit step is kept.
		// lastPathPoint is shared by all fingers.
		if ((recordedTouches[finger].Count == 0) || ((record.pos - lastPathPoint).sqrMagnitude > 1.5))
		{
			record.time = sTK.f_time;
			record.finger = finger;
			record.phase = phase;
			record.tapCount = 1;
			recordedTouches[finger].Add(record);
			
			lastPathPoint = record.pos;
		}
	}
	
	void FinishPath(int finger)
	{
		// Stores the list object itself. A later Began in mode 1 replaces the slot with a new list
		// instead of changing the stored path.
		pathList.Add (recordedTouches[finger]);
	}
	
	void ProcessTouches()
	{
		// This local shadows the 15-slot field. It counts the inputs to process this frame, and
		// the slot wrap below reads the field through this.maxTouches.
		int maxTouches = 1;
		Touch touch;
		int id = 0;
		TouchPhase phase = TouchPhase.Moved;
		int tempTapCount = 1;
		
		if (mainCamera == null || !mainCamera.active)
		{
			return;
		}
		
		// In mouse mode the first held frame is Began, later held frames are Moved, and the
		// release frame is Ended. With no button activity the loop still runs once as Moved, which
		// acts only if slot 0 is still latched.
		if (keyboardInput && (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android))
		{
			if (Input.GetMouseButton(0))
			{
				maxTouches = 1;
				id = 0;
				if (!mouseWasDown)
				{
					phase = TouchPhase.Began;
				}
				else
				{
					phase = TouchPhase.Moved;
				}
			}
			if (Input.GetMouseButtonUp(0))
			{
				maxTouches = 1;
				id = 0;
				phase = TouchPhase.Ended;
			}
		}
		else
		{
			maxTouches = Input.touchCount;
		}
		
		for (int k = 0; k < maxTouches; k++)
		{
			Vector2 finder;
			RaycastHit hit;
			bool pickReceiver;
			
			if (keyboardInput && (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android))
			{
				finder = Input.mousePosition;
			}
			else
			{
				// Get user input
				touch = Input.GetTouch(k);
				finder = touch.position;
				id = touch.fingerId;
				phase = touch.phase;
				tempTapCount = touch.tapCount;
			}
			
			// Folds finger ids into the 15 slots; for example, id 17 maps to slot 2.
			if (id >= this.maxTouches)
				id %= this.maxTouches;
			
			pickReceiver = false;
			hit = new RaycastHit();
			
			if (phase == TouchPhase.Began)
			{
				if (latchPicks)
				{
					// Hitting a receiver on either picker layer latches mode 3 or 4, depending on
					// keepAllPaths. Any other touch latches mode 1, unless onlyLatchPicks is set,
					// in which case it is ignored.
					int layermask = (1 << pickerLayer) | (1 << pickerLayer2);
					Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(finder.x,finder.y));
					
					if (Physics.Raycast(ray, out hit, 1000, layermask) && (hit.transform.gameObject.GetComponent("scrPathDrawReceiver") != null))
					{
						pickReceiver = true;
						
						if (keepAllPaths)
						{
							latchedTouches[ id ] = 3;
							latchedFingerCount++;
						}
						else
						{
							latchedTouches[ id ] = 4;
							latchedFingerCount++;
						}
					}
					else
						if (!onlyLatchPicks)
					{
						pickReceiver = true;
						latchedTouches[ id ] = 1;
						latchedFingerCount++;
					}
				}
				else
				{
					pickReceiver = true;
					latchedTouches[ id ] = 1;
					latchedFingerCount++;
				}
			}
			
			if (pickReceiver)
			{
				if (tapTimeWindow > 0.0f)
				{
					tapCount++;
				}
				else
				{
					tapCount = 1;
					tapTimeWindow = tapTimeDelta;
					
					scrInputReceiver_Clickable clickedReceiver = null;
					
					// hit is filled only by the picker raycast. With latchPicks off, or when that
					// raycast misses, no unit can be selected and the tap falls through to the
					// ground move.
					if (hit.transform != null)
					{
						clickedReceiver = hit.transform.gameObject.GetComponent<scrInputReceiver_Clickable>();
					}
					
					if (clickedReceiver != null)
					{
						UnitAgent charAgent = clickedReceiver.gameObject.GetComponent<UnitAgent>();
						// Tapping the already selected agent does nothing. Any other unit becomes
						// the sole target, and the move marker is hidden.
						if (charAgent != null && charAgent != currSelectedCharacterAgent)
						{
							currCharacterAgentTargets.Clear();
							currCharacterAgentTargets.Add (charAgent);
							clickedReceiver.Select();
							
							currMoveMarker.SetActiveRecursively(false);
							
						}
					}
					else if( !isStickControl ){
						int layermask = 1 << groundLayer;
						Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(finder.x,finder.y));
						if (Physics.Raycast(ray, out hit, 1000, layermask))
						{	
							
							// The second argument is true for the initial tap and false for the
							// drag updates below.
							if ( !currSelectedCharacterAgent.MoveToPosition(hit.point, true ) )
							{
								Debug.Log("Unreachable target");
								currMoveMarker.SetActiveRecursively(false);
								
							}else{
								currMoveMarker.SetActiveRecursively(true);
								currMoveMarker.transform.position = hit.point + new Vector3(0, 0.01f, 0);
							}
						}
					}
				}
				
				if (latchedTouches[ id ] == 1)
				{
					recordedTouches[ id ] = new ArrayList();
					AddPathPoint(finder,phase,id);
				}
				else if (latchedTouches[ id ] == 2)
				{
					averageTouches[ id ] = new PdmAverageTouch();
					AveragePathPoint(finder,phase,id);
				}
				else if (latchedTouches[ id ] == 3)
				{
					latchedRecv[ id] = hit.transform.gameObject.GetComponent("scrPathDrawReceiver") as scrPathDrawReceiver;
					latchedRecv[ id ].AddPathPoint(finder,phase,id);
				}
				else
				{
					latchedRecv[ id ] = hit.transform.gameObject.GetComponent("scrPathDrawReceiver") as scrPathDrawReceiver;
					latchedRecv[ id ].AveragePathPoint(finder,phase,id);
				}
				
			}
			else if (latchedTouches[ id ] > 0)
			{
				
				// Keeps the highest tap count the platform reports for this touch.
				if (tempTapCount > tapCount)
				{
					tapCount = tempTapCount;
				}
				
				// A stationary touch only updates avePhase, and only on a latched receiver (modes
				// other than 1 and 2).
				if (phase == TouchPhase.Stationary)
				{
					
					if (latchedTouches[ id ] == 1)
					{
					}
					else if (latchedTouches[ id ] == 2)
					{
					}
					else
					{
						latchedRecv[ id ].avePhase = phase;
					}
				}
				else if (phase == TouchPhase.Moved)
				{
					if (latchedTouches[ id ] == 1)
					{
						AddPathPoint(finder,phase,id);
					}
					else if (latchedTouches[ id ] == 2)
					{
						AveragePathPoint(finder,phase,id);
					}
					else if (latchedTouches[ id ] == 3)
					{
						latchedRecv[ id ].AddPathPoint(finder,phase,id);
					}
					else
					{
						latchedRecv[ id ].AveragePathPoint(finder,phase,id);
					}
					
					// While dragging without stick control, the selected agent is retargeted every
					// Moved frame to the ground under the finger.
					if( !isStickControl ){
						int layermask = 1 << groundLayer;
						Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(new Vector3(finder.x,finder.y));
						if (Physics.Raycast(ray, out hit, 1000, layermask))
						{
							if ( !currSelectedCharacterAgent.MoveToPosition(hit.point, false ) )
							{
								Debug.Log("Unreachable target");
								currMoveMarker.SetActiveRecursively(false);
								
							}else{
								currMoveMarker.SetActiveRecursively(true);
								currMoveMarker.transform.position = hit.point + new Vector3(0, 0.01f, 0);
							}
						}
					}
				}
				else if (phase == TouchPhase.Ended)
				{
					// Adds the final point and finishes the path, then frees the slot and its
					// receiver.
					if (latchedTouches[ id ] == 1)
					{
						AddPathPoint(finder,phase,id);
						FinishPath(id);
						
					}
					else if (latchedTouches[ id ] == 2)
					{
						AveragePathPoint(finder,phase,id);
						FinishPath(id);
						
					}
					else if (latchedTouches[ id ] == 3)
					{
						latchedRecv[ id ].AddPathPoint(finder,phase,id);
						latchedRecv[ id ].FinishPath(id);
					}
					else
					{
						latchedRecv[ id ].AveragePathPoint(finder,phase,id);
						latchedRecv[ id ].FinishPath(id);
					}
					if (latchedTouches[ id ] > 0)
						latchedFingerCount--;
					latchedTouches[ id ] = 0;
					latchedRecv[ id ] = null;
				}
				else if (phase == TouchPhase.Canceled)
				{
					// A cancel finishes only modes 1 and 3, with no final point, and then frees
					// the slot as Ended does.
					if (latchedTouches[ id ] == 1)
					{ FinishPath(id); }
					else if (latchedTouches[ id ] == 3)
					{latchedRecv[ id ].FinishPath(id); }
					
					if (latchedTouches[ id ] > 0)
						latchedFingerCount--;
					latchedTouches[ id ] = 0;
					latchedRecv[ id ] = null;
				}
			}
			
			if (logTouches)
			{
				Debug.Log( string.Format( "Touch: {0}   ID: {1}   Phase:{2}   Position:{3}   Delta:{4}   @  {5}", k , id , phase , finder, Input.mousePosition, sTK.f_time) );
			}
		}
		
		// The tap window drains once per frame by the time keeper's delta, after all touches are
		// handled.
		if (tapTimeWindow > 0.0f)
		{
			tapTimeWindow -= sTK.f_deltaTime;
		}
		// Stored after processing, so that the next frame can tell Began from Moved.
		mouseWasDown = Input.GetMouseButton(0);
	}
	
	void Update()
	{
		// While paused, neither steering nor input runs, so the tap window and latched touches
		// stay frozen.
		if (!sTK.b_paused)
		{
			if (isStickControl)
			{
				// The stick's 2D position maps to x/z and is rotated into camera space, then
				// flattened and normalized. A centred stick yields a zero vector.
				Vector3 newStickPos = new Vector3(stickControl.position.x, 0, stickControl.position.y);
				
				// Make sure the direction if relative to the camera
				Vector3 cameraFacingVec = mainCamera.transform.TransformDirection(newStickPos);
				cameraFacingVec.y = 0;
				cameraFacingVec.Normalize();
				
				currSelectedSa.StickSteering(cameraFacingVec);
				
			}
			
			ProcessTouches();
		}
	}
	
}
