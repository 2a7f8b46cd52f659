/*
 * Turns left-mouse or first-touch input into held, just-down and just-up flags and pointer
 * snapshots that other scripts query through static methods. Each LateUpdate clears the edge
 * flags, recomputes them, and on an edge records a down or up snapshot. GetPressed later compares
 * those two snapshots to decide whether a tap began and ended close together and on the same
 * collider. GetDown, GetRMBDown and Raycast instead read input at call time, optionally raycasting
 * through the camera. They share a last-position and last-time pair with the snapshot code to
 * compute deltas. All state is static, so every caller sees the same values.
 */
using UnityEngine;

public class TouchInputManager : MonoBehaviour
{
    /// <summary>
    /// Snapshot of one pointer sample. Positions are screen pixels, and PositionDelta is previous
    /// minus current. The _Relative fields divide by Screen.width and Screen.height. Hit,
    /// RayHitData and RayDirection stay default unless a raycast was made.
    /// </summary>
    public struct InputState
    {
        public Vector2 Position;
        public Collider Hit;
        public Vector2 PositionDelta;
        public float TimeDelta;
        public float CurrTime;

        public Vector2 Position_Relative;
        public Vector2 PosDelta_Relative;
        public RaycastHit RayHitData;
        public Vector3 RayDirection;
    }

    /// <summary>
    /// Selects touch input (first touch only) over the left mouse button in LateUpdate, the
    /// snapshots and GetDown. GetRMBDown and Raycast read the mouse regardless.
    /// </summary>
    public static bool m_IOSControl = false;

	/// <summary>
	/// Updated by the mouse paths of OnJustDown, OnJustUp and GetDown, and by GetRMBDown and
	/// Raycast. A delta therefore measures movement since whichever of these ran last, not since
	/// the previous frame, and a second call in the same frame gets a zero delta.
	/// </summary>
	static Vector2 m_LastPosition;
	static float m_LastTime;

	/// <summary>
	/// Edge flags stay true from the LateUpdate that sets them until the next one clears them.
	/// Scripts reading them in Update see the edges detected at the end of the previous frame.
	/// </summary>
	static bool m_Held;
	static bool m_JustDown;
	static bool m_JustUp;

	/// <summary>
	/// Down and up snapshots that GetPressed compares; each is kept until the next edge of its
	/// kind.
	/// </summary>
	static InputState m_LastDownInputState;
	static InputState m_LastUpInputState;

	void Start()
	{
		if( JALVIBEXApplication.platform == RuntimePlatform.Android )
		{
		}
		else if( JALVIBEXApplication.platform == RuntimePlatform.IPhonePlayer )
		{
		}		
	}

	void LateUpdate()
	{
        // Cleared first so each edge flag lasts one frame.
        m_JustDown = false;
        m_JustUp = false;

		if( m_IOSControl )
		{
			if( Input.touchCount > 0 )
			{
				if( !m_Held )
				{
					m_Held = true;
					m_JustDown = true;
				}

				// Also need check for canceled or ended
				if( Input.GetTouch( 0 ).phase == TouchPhase.Canceled || Input.GetTouch( 0 ).phase == TouchPhase.Ended )
				{
					m_Held = false;
					m_JustUp = true;
				}
			}
			else
			{
				// Touches that vanish without an Ended phase still produce a release.
				if( m_Held )
				{
					m_Held = false;
					m_JustUp = true;
				}
			}
		}
		else
		{
			if ( Input.GetMouseButton( 0 ) )
			{
				if( !m_Held )
				{
					m_Held = true;
					m_JustDown = true;
				}
			}	
			else if( Input.GetMouseButtonUp( 0 ) )
			{
				m_Held = false;
				m_JustUp = true;
			}					
		}


		// Down is recorded before up, so when both fire in one frame the up snapshot is taken
		// after the down one.
		if( m_JustDown )
		{
			OnJustDown();
		}
		
		if( m_JustUp )
		{
			OnJustUp();
		}
	}

	static void OnJustDown()
	{
		m_LastDownInputState = new InputState();

		if ( m_IOSControl ) 
		{
			Touch touch = Input.GetTouch( 0 );
			m_LastDownInputState.Position = touch.position;
			// The touch delta is negated to match the mouse convention of previous minus current.
			m_LastDownInputState.PositionDelta = -touch.deltaPosition;
			m_LastDownInputState.TimeDelta = touch.deltaTime;				
			m_LastDownInputState.CurrTime = Time.time;
		}
		else
		{									
			m_LastDownInputState.Position = new Vector3( Input.mousePosition.x, Input.mousePosition.y );
			// Last position (100, 50) and current (120, 50) give PositionDelta (-20, 0). TimeDelta
			// is the time since the previous shared update.
			m_LastDownInputState.PositionDelta = m_LastPosition - m_LastDownInputState.Position;				
			m_LastPosition = m_LastDownInputState.Position;
			m_LastDownInputState.TimeDelta = Time.timeSinceLevelLoad - m_LastTime;	
			m_LastTime = Time.timeSinceLevelLoad;
			m_LastDownInputState.CurrTime = Time.time;
		}
	}

	static void OnJustUp()
	{
		m_LastUpInputState = new InputState();

		if ( m_IOSControl ) 
		{
			// When we lose main focus on iphone app (e.g. due to an event message), we can't retrieve touch data in OnJustUp (errors in the log) - so ignore it.
			if( Input.touchCount > 0 )
			{
				Touch touch = Input.GetTouch( 0 );
				m_LastUpInputState.Position = touch.position;
				m_LastUpInputState.PositionDelta = -touch.deltaPosition;
				m_LastUpInputState.TimeDelta = touch.deltaTime;				
				m_LastUpInputState.CurrTime = Time.time;
			}
			else
			{
				// In this case the up snapshot keeps Position (0, 0), so GetPressed measures the
				// distance from the down position to the screen origin.
				Debug.Log( "Trying to finish an up movement, but there are no touches detected - skipping." );
			}
		}
		else
		{
			m_LastUpInputState.Position = new Vector3( Input.mousePosition.x, Input.mousePosition.y );
			m_LastUpInputState.PositionDelta = m_LastPosition - m_LastUpInputState.Position;			
			m_LastPosition = m_LastUpInputState.Position;
			m_LastUpInputState.TimeDelta = Time.timeSinceLevelLoad - m_LastTime;	
			m_LastTime = Time.timeSinceLevelLoad;
			m_LastUpInputState.CurrTime = Time.time;
		}
	}

	public static bool GetPressed( out InputState a_InputState, bool a_Raycast )
	{
		return GetPressed( out a_InputState, a_Raycast, 0 );
	}

	public static bool GetPressed( out InputState a_InputState, bool a_Raycast, int a_LayerMask )
	{
		return GetPressed( out a_InputState, a_Raycast, a_LayerMask, float.MaxValue );
	}

	/// <summary>
	/// Reports a tap. It is true only in the frame JustUp is set, and only when the down and up
	/// positions lie within a_MaxDistancePress pixels; the default float.MaxValue accepts any
	/// distance. With a_Raycast, both positions must hit the same collider, and a miss at the down
	/// position also returns false. Only the ray fields of a_InputState are filled; its positions
	/// stay default.
	/// </summary>
	public static bool GetPressed( out InputState a_InputState, bool a_Raycast, int a_LayerMask, float a_MaxDistancePress )
	{
		a_InputState = new InputState();

		// From OnJustDown to OnJustUp
		if( m_JustUp )
		{
			// if we move our finger too far away, we don't want to count press as a quick tap (e.g. in slideshow we want to ignore swipes)
			if( Vector2.Distance( m_LastDownInputState.Position, m_LastUpInputState.Position ) <= a_MaxDistancePress )
			{
				if( a_Raycast )
				{
					RaycastHit hitData = new RaycastHit();
					Ray ray = Camera.main.ScreenPointToRay( new Vector3( m_LastDownInputState.Position.x, m_LastDownInputState.Position.y ) );
					
					// A mask of 0 selects the overload without a mask, which uses Unity's default
					// raycast layers, not "no layers".
					if( a_LayerMask != 0 )
					{
						Physics.Raycast( ray, out hitData, float.PositiveInfinity, a_LayerMask );	
					}
					else
					{
						Physics.Raycast( ray, out hitData );	
					}
					a_InputState.RayHitData = hitData;
					a_InputState.Hit = hitData.collider;
					a_InputState.RayDirection = ray.direction;

					// Need to do raycast for up position as well, otherwise they could select diff objects though same coords
					if( a_InputState.Hit != null )
					{
						hitData = new RaycastHit();
						ray = Camera.main.ScreenPointToRay( new Vector3( m_LastUpInputState.Position.x, m_LastUpInputState.Position.y ) );
						
						if( a_LayerMask != 0 )
						{
							Physics.Raycast( ray, out hitData, float.PositiveInfinity, a_LayerMask );	
						}
						else
						{
							Physics.Raycast( ray, out hitData );	
						}
			
						// A release over a different collider, or over nothing, cancels the tap.
						if( a_InputState.Hit != hitData.collider )
						{
							return false;
						}
					}
					else
					{
						return false;
					}					
				}

				return true;				
			}
			else
			{
				return false;
			}			
		}

		return false;
	}

	public static bool GetHeld()
	{
		return m_Held;
	}
	public static bool JustUp()
	{
		return m_JustUp;
	}

	public static bool JustDown()
	{
		return m_JustDown;
	}

    public static bool GetDown(out InputState a_InputState)
    {
        return GetDown(out a_InputState, false, 0, false);
    }
    public static bool GetDown(out InputState a_InputState, bool a_Raycast, bool a_RayCastIfUp = false)
    {
        return GetDown(out a_InputState, a_Raycast, 0, a_RayCastIfUp);
    }
    /// <summary>
    /// Returns true while the first touch exists or the left button is held. It fills position,
    /// delta and relative values, plus a raycast from the current point when asked. When not
    /// pressed it returns false, but a_RayCastIfUp still casts from the mouse position, even in
    /// touch mode, so callers can get hover hits.
    /// </summary>
    public static bool GetDown(out InputState a_InputState, bool a_Raycast, int a_LayerMask, bool a_RayCastIfUp = false)
    {
        a_InputState = new InputState();

        if (m_IOSControl)
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                a_InputState.Position = touch.position;
                a_InputState.PositionDelta = -touch.deltaPosition;
                a_InputState.TimeDelta = touch.deltaTime;
                a_InputState.CurrTime = Time.time;

                // Relative values are screen fractions: a touch at x 480 on a 960-pixel-wide
                // screen gives 0.5.
                a_InputState.Position_Relative = new Vector2(a_InputState.Position.x / Screen.width, a_InputState.Position.y / Screen.height);
                a_InputState.PosDelta_Relative = new Vector2(a_InputState.PositionDelta.x / Screen.width, a_InputState.PositionDelta.y / Screen.height);

                if (a_Raycast)
                {
                    RaycastHit hitData = new RaycastHit();
                    Ray ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y));

                    if (a_LayerMask != 0)
                    {
                        Physics.Raycast(ray, out hitData, float.PositiveInfinity, a_LayerMask);
                    }
                    else
                    {
                        Physics.Raycast(ray, out hitData);
                    }

                    a_InputState.RayHitData = hitData;
                    a_InputState.Hit = hitData.collider;
                    a_InputState.RayDirection = ray.direction;
                }
                else
                {
                    a_InputState.Hit = null;
                    a_InputState.RayHitData = new RaycastHit();
                    a_InputState.RayDirection = Vector3.zero;
                }

                return true;
            }
        }
        else
        {
            // In mouse mode the shared last position and time are updated even when the button is
            // up, so every call moves the delta baseline.
            a_InputState.Position = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
            a_InputState.PositionDelta = m_LastPosition - a_InputState.Position;
            m_LastPosition = a_InputState.Position;
            a_InputState.TimeDelta = Time.timeSinceLevelLoad - m_LastTime;
            m_LastTime = Time.timeSinceLevelLoad;
            a_InputState.CurrTime = Time.time;

            a_InputState.Position_Relative = new Vector2(a_InputState.Position.x / Screen.width, a_InputState.Position.y / Screen.height);
            a_InputState.PosDelta_Relative = new Vector2(a_InputState.PositionDelta.x / Screen.width, a_InputState.PositionDelta.y / Screen.height);

            if (Input.GetMouseButton(0))
            {
                if (a_Raycast)
                {
                    RaycastHit hitData = new RaycastHit();
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    // Draws the ray 100 units long in the Scene view; it does not affect the
                    // result.
                    Debug.DrawRay( ray.origin, ray.direction * 100, Color.red );

                    if (a_LayerMask != 0)
                    {
                        Physics.Raycast(ray, out hitData, float.PositiveInfinity, a_LayerMask);
                    }
                    else
                    {
                        Physics.Raycast(ray, out hitData);
                    }

                    a_InputState.RayHitData = hitData;
                    a_InputState.Hit = hitData.collider;
                    a_InputState.RayDirection = ray.direction;
                }
                else
                {
                    a_InputState.Hit = null;
                    a_InputState.RayHitData = new RaycastHit();
                }

                return true;
            }
        }

        if (a_RayCastIfUp)
        {
            RaycastHit hitData = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(ray.origin, ray.direction * 100, Color.red);

            if (a_LayerMask != 0)
            {
                Physics.Raycast(ray, out hitData, float.PositiveInfinity, a_LayerMask);
            }
            else
            {
                Physics.Raycast(ray, out hitData);
            }

            a_InputState.RayHitData = hitData;
            a_InputState.Hit = hitData.collider;
            a_InputState.RayDirection = ray.direction;
        }

        return false;
    }

    /// <summary>
    /// Same as the mouse path of GetDown but for the right button (index 1). There is no touch path
    /// and no check of m_IOSControl.
    /// </summary>
    public static bool GetRMBDown(out InputState a_InputState, bool a_Raycast, int a_LayerMask, bool a_RayCastIfUp = false)
    {
        a_InputState = new InputState();

        a_InputState.Position = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
        a_InputState.PositionDelta = m_LastPosition - a_InputState.Position;
        m_LastPosition = a_InputState.Position;
        a_InputState.TimeDelta = Time.timeSinceLevelLoad - m_LastTime;
        m_LastTime = Time.timeSinceLevelLoad;
        a_InputState.CurrTime = Time.time;

        a_InputState.Position_Relative = new Vector2(a_InputState.Position.x / Screen.width, a_InputState.Position.y / Screen.height);
        a_InputState.PosDelta_Relative = new Vector2(a_InputState.PositionDelta.x / Screen.width, a_InputState.PositionDelta.y / Screen.height);

        if (Input.GetMouseButton(1))
        {
            if (a_Raycast)
            {
                RaycastHit hitData = new RaycastHit();
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                Debug.DrawRay(ray.origin, ray.direction * 100, Color.red);

                if (a_LayerMask != 0)
                {
                    Physics.Raycast(ray, out hitData, float.PositiveInfinity, a_LayerMask);
                }
                else
                {
                    Physics.Raycast(ray, out hitData);
                }

                a_InputState.RayHitData = hitData;
                a_InputState.Hit = hitData.collider;
                a_InputState.RayDirection = ray.direction;
            }
            else
            {
                a_InputState.Hit = null;
                a_InputState.RayHitData = new RaycastHit();
                a_InputState.RayDirection = Vector3.zero;
            }

            return true;
        }

        if (a_RayCastIfUp)
        {
            RaycastHit hitData = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(ray.origin, ray.direction * 100, Color.red);

            if (a_LayerMask != 0)
            {
                Physics.Raycast(ray, out hitData, float.PositiveInfinity, a_LayerMask);
            }
            else
            {
                Physics.Raycast(ray, out hitData);
            }

            a_InputState.RayHitData = hitData;
            a_InputState.Hit = hitData.collider;
            a_InputState.RayDirection = ray.direction;
        }

        return false;
    }

    /// <summary>
    /// Casts from the mouse position whatever the button state, and also fills position and delta,
    /// which moves the shared baseline. A non-null a_OverrideCamera replaces Camera.main. With
    /// neither camera available, the ray fields stay default.
    /// </summary>
    public static void Raycast(out InputState a_HitData, int a_LayerMask, Camera a_OverrideCamera = null)
    {
        a_HitData = new InputState();
        a_HitData.Position = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
        a_HitData.PositionDelta = m_LastPosition - a_HitData.Position;
        m_LastPosition = a_HitData.Position;
        a_HitData.TimeDelta = Time.timeSinceLevelLoad - m_LastTime;
        m_LastTime = Time.timeSinceLevelLoad;
        a_HitData.CurrTime = Time.time;

        a_HitData.Position_Relative = new Vector2(a_HitData.Position.x / Screen.width, a_HitData.Position.y / Screen.height);
        a_HitData.PosDelta_Relative = new Vector2(a_HitData.PositionDelta.x / Screen.width, a_HitData.PositionDelta.y / Screen.height);

        // Only way to default to main camera in given scene is to pass in null, screwing up ability to pass in own camera and use default camera - so annoying. :[
        Camera camToUse = Camera.main;
        if (a_OverrideCamera != null)
        {
            camToUse = a_OverrideCamera;
        }

        if (camToUse != null)
        {            
            RaycastHit hitData = new RaycastHit();
            Ray ray = camToUse.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(ray.origin, ray.direction * 100, Color.red);

            if (a_LayerMask != 0)
            {
                Physics.Raycast(ray, out hitData, float.PositiveInfinity, a_LayerMask);
            }
            else
            {
                Physics.Raycast(ray, out hitData);
            }

            a_HitData.RayHitData = hitData;
            a_HitData.Hit = hitData.collider;
            a_HitData.RayDirection = ray.direction;
        }
    }

    /// <summary>
    /// Plain pressed-now check that reads no snapshot and leaves the shared position and time
    /// untouched.
    /// </summary>
    public static bool GetDown()
    {
        if (m_IOSControl)
        {
            if (Input.touchCount > 0)
            {
                return true;
            }
        }
        else
        {
            if (Input.GetMouseButton(0))
            {
                return true;
            }
        }

        return false;
    }
}
