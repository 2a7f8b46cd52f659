using UnityEngine;

public class Boundary
{
	public Vector2 min = Vector2.zero;
	public Vector2 max = Vector2.zero;
}

public class scrJoystick : MonoBehaviour
{

	/// <summary>
	/// Shared by all joysticks so each one can tell the others when it latches a finger.
	/// </summary>
	private static scrJoystick[] joysticks; // A static collection of all joysticks  
	private static bool enumeratedJoysticks = false;
	private static float tapTimeDelta = 0.3f; //Time allowed between taps  


	public bool touchPad; // is this a TouchPad?  
	public Rect touchZone;
	public bool normalize = false; // Normalize output after the dead-zone?  
	public Vector2 position; // [-1, 1] in x,y  
	public int tapCount; // Current tap count  

	private int lastFingerId = -1; // Finger last used for this joystick  

	float tapTimeWindow; // How much time there is left for a tap to occur  
	Vector2 fingerDownPos;
	float fingerDownTime;
	float firstDeltaTime = 0.5f;

	public float movement = 35.0f; // Length and direction the stick head will move  
	public float touchSize = 50.0f; // Size of reactive area  

	private Boundary guiBoundary = new Boundary(); // Boundary for joystick graphic  
	public Vector2 deadZone = Vector2.zero; // Control when position is output  
	
	GUITexture gui;
	UISprite sprite;
	
	
	public Camera screenCam;
	
	private Rect defaultRect; // Default position / extents of the joystick graphic  
	private  Vector2 guiTouchOffset; // Offset to apply to touch input  
	private Vector3 guiCenter; // Center of joystick  
	private Vector3 spriteCenter;

	public bool dirty=false;
	public int didTap = 0;
	
	protected bool underRemoteControl;
	
	private bool didTouch;
	
	public void SetTarget(Vector2 tgt, int tapped)
	{
		underRemoteControl = true;
		position = tgt;
		didTap = tapped;
	}

	void Start()
	{
		sprite = GetComponent<UISprite>();
		spriteCenter = transform.position;
		guiCenter = screenCam.WorldToScreenPoint(spriteCenter);
		// Touches are measured relative to the stick's screen centre.
		guiTouchOffset = guiCenter;

		ResetJoystick();
	}
	
	public void Disable()
	{
		// Clearing the flag makes the next Update re-enumerate joysticks, dropping this inactive
		// one.
		gameObject.active = false;
		enumeratedJoysticks = false;
	}

	void ResetJoystick()
	{
		// Release the finger control and set the joystick back to the default position  
		lastFingerId = -1;		
		position = Vector2.zero;
		fingerDownPos = Vector2.zero;
		transform.position = spriteCenter;
	}

	public bool IsFingerDown()
	{
		return (lastFingerId != -1);
	}

	void LatchedFinger(int fingerId)
	{
		// Another joystick has latched this finger.  If this joystick was using that finger, reset it  
		if (lastFingerId == fingerId)
			ResetJoystick();
	}

	void Update()
	{
		if (!enumeratedJoysticks)
		{
			joysticks = FindObjectsOfType(typeof(scrJoystick)) as scrJoystick[];
			enumeratedJoysticks = true;
		}

		int count = Input.touchCount;
		
		if(tapTimeWindow > 0)
			tapTimeWindow -= Time.deltaTime;
		else
			tapCount = 0;

		Vector3 currentPosition = Vector3.zero;
		if (count == 0)
		{
			if(!underRemoteControl)
				ResetJoystick();
		}
		else		
		{
			didTouch = true;
			for(int i = 0;i < count; i++)
			{
				Touch touch = Input.GetTouch(i);
				Vector2 guiTouchPos = touch.position - guiTouchOffset;
				
				bool shouldLatchFinger = false;
			
	
				// A touch latches only if it starts within touchSize pixels of the centre.
				if( guiTouchPos.magnitude < touchSize)
				{
					shouldLatchFinger = true;
				}
			

				if(shouldLatchFinger)
				{
					// Latch the finger if this is a new touch  
					if (lastFingerId == -1 || lastFingerId != touch.fingerId)
					{
						underRemoteControl = false;
						dirty = true;
						lastFingerId = touch.fingerId;

						// Taps arriving inside the 0.3 s window add to the count; otherwise a new
						// window starts at 1.
						if(tapTimeWindow > 0)
							tapCount++;
						else
						{
							tapCount = 1;
							tapTimeWindow = tapTimeDelta;
						}
						
						// Tell other joysticks we've latched this finger  
						foreach (scrJoystick j in joysticks)
						{
							if (j != this)
								j.LatchedFinger(touch.fingerId);
						}
					}
				}

				if (lastFingerId == touch.fingerId)
				{
					// Override the tap count with what the iPhone SDK reports if it is greater.  
					if (touch.tapCount > tapCount)
						tapCount = touch.tapCount;
					dirty = true;	
					
					currentPosition = new Vector3(guiTouchPos.x, guiTouchPos.y, 0);

				
					// Clamp the head to a circle of radius movement, e.g. 35 pixels, so position
					// stays within [-1, 1].
					if(currentPosition.magnitude > movement)
						currentPosition = currentPosition.normalized*movement;
					
					transform.position = screenCam.ScreenToWorldPoint(guiCenter + currentPosition);

					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						Debug.Log("ended normally");
						// Touch finished, put the joystick back into its default position  
						ResetJoystick();
						
						dirty = true;
					}
				}
			}
		}

		// Remote targets set through SetTarget are kept rather than overwritten by touch input.
		if (!touchPad && !underRemoteControl)
		{
			position.x = currentPosition.x / movement;
			position.y = currentPosition.y / movement;
		}
		
		// Keyboard nudges add 0.02 per frame and are not clamped here.
		if (Input.GetKey(KeyCode.A))
		{
			position.x -= 0.02f;
		}
		if (Input.GetKey(KeyCode.D))
		{
			position.x += 0.02f;
		}
		if (Input.GetKey(KeyCode.W))
		{
			position.y += 0.02f;
		}
		if (Input.GetKey(KeyCode.S))
		{
			position.y -= 0.02f;
		}

		float absoluteX = Mathf.Abs(position.x);
		float absoluteY = Mathf.Abs(position.y);

		if (absoluteX < deadZone.x)
		{
			position.x = 0;
		}
		else if (normalize)
		{
			// Rescale past the dead zone so output starts at 0, e.g. dead zone 0.2 and input 0.6
			// give 0.5.
			position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);
		}

		if (absoluteY < deadZone.y)
		{
			position.y = 0;
		}
		else if (normalize)
		{
			position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);
		}
		
		// didTap only ever rises here; SetTarget is what lowers it.
		if(tapCount > didTap) didTap = tapCount;
	}
}
