using UnityEngine;

//homemade solution for positioning 2D images relative to a 3D object
public class FollowTransformWithProjectionOffset : MonoBehaviour
{
    //The transform we are following
    public Transform m_TargetTransform = null;
    /// <summary>
    /// Read only while m_FollowPosition is true: SetTargetPosition sets it and SetTargetTransform
    /// clears it.
    /// </summary>
    private Vector3 m_TargetPosition;
    private bool m_FollowPosition;

    //The camera we are using to view
    public Camera m_ViewCamera = null;

    //The camera we calculate points in the viewport from
    public Camera m_TargetViewCamera;

    //Sometimes projecting object's origin results in incorrect placement.
    //Set this flag and add a static offset
    public bool m_UseOffsetOverride = true;
    public float m_OffsetXOverride = 0f;
    public float m_OffsetYOverride = 0f;
    public float m_OffsetZOverride = 0f;
    private Vector3 m_OriginalOffset;
    public bool m_ResetNextUpdate = false;

    //For ignore my player arrows glitching when out of players bounds
    public bool m_IgnoreZValue = true;

    //The object we are moving
    private Transform m_ThisTransform = null;
    private Vector3 m_InitialOffset;
    private float m_InitialZValue;

    //For GUIWindow arrows pointing to quests
    public bool m_BoundWithinScreen;
    public bool m_Smoothing;
    public bool m_SnapToEdge;
    public Vector2 m_BoundBorder = Vector2.zero;
    
    public float smooth = 100.0F;

    public enum EdgeOfScreen { NONE, UP, DOWN, LEFT, RIGHT, UP_RIGHT, DOWN_RIGHT, UP_LEFT, DOWN_LEFT };
    protected bool m_OutOfScreen;
    public EdgeOfScreen m_EdgeOfScreen;

    [HideInInspector]
    public bool m_Initialised = false;
    private bool m_IsPlayerArrow = false;
    private bool m_InMPScene1 = false;
    private bool m_InMPScene2 = false;

    void Awake()
    {
        // With a target assigned, this projects at once, so the cameras must already be set in the
        // inspector.
        SetTargetTransform(m_TargetTransform);

        if (GetComponent<PlayerFollowingArrow>() != null)
        {
            m_IsPlayerArrow = true;
        }

        // Taken from the inspector values; SwitchOffset(true, ...) restores these.
        m_OriginalOffset = new Vector3(m_OffsetXOverride, m_OffsetYOverride, m_OffsetZOverride);
    }

    //We can't just do this in Awake because we're calculating the offset in SetTargetTransform =X
    void Init()
    {
        if (!m_Initialised)
        {
            // Runs once. The z recorded here is reused by m_IgnoreZValue on every later frame.
            m_Initialised = true;

            m_ThisTransform = transform;

            m_InitialZValue = m_ThisTransform.position.z;

            if (m_TargetViewCamera == null)
            {
                // When only m_ViewCamera is set, one camera serves both projections.
                m_TargetViewCamera = m_ViewCamera;
            }

            // Read once at init and not refreshed after a scene change.
            m_InMPScene1 = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.Raid);
            m_InMPScene2 = Helper.InMultiplayerScene(Helper.MultiplayerSceneType.PvP);
        }
    }

    //Important to call this in late update because objects are moved in update
    void LateUpdate()
    {
        //if we are updating the next update, make sure we update the target transform
        if (m_ResetNextUpdate)
        {
            // Recomputes m_InitialOffset from override values changed by SwitchOffset. It also
            // clears m_FollowPosition, so a position set by SetTargetPosition gives way to the
            // transform.
            SetTargetTransform(m_TargetTransform);

            //reset so we dont just keep on resetting the target transform every frame
            m_ResetNextUpdate = false;
        }

        RepositionObject();
    }

    //Move the object based on the target's position
    private void RepositionObject()
    {
        //Find the target's position
        Vector3 l_TargetPos = m_TargetPosition;
        // A fixed position takes priority over the transform.
        if (!m_FollowPosition && m_TargetTransform != null)
        {
            l_TargetPos = m_TargetTransform.position;
        }

        if (m_FollowPosition || m_TargetTransform != null)
        {
            //Get the viewport coordinates for the target object
            Vector3 l_NewViewportPos = m_TargetViewCamera.WorldToViewportPoint(l_TargetPos) + m_InitialOffset;

            //only for Multiplayer
            //flip the arrow when target moves further away (beyond the x range) than the character holding the sword
            if (m_IsPlayerArrow && m_InMPScene1 && (PlayerCombatant.m_Instance != null))
            {
                // A target above the top of the screen and right of the player is moved to the
                // bottom, and x is mirrored: 0.7 becomes -0.7, which lies off the left side.
                if (PlayerCombatant.m_Instance.m_Transform.position.x < l_TargetPos.x
                    && l_NewViewportPos.y > 1f)
                {
                    l_NewViewportPos.y = 0f;
                    //to make the arrow face to the left we need to make the viewport position negative in the x direction
                    l_NewViewportPos.x *= -1f;
                }
            }

            if (m_SnapToEdge)
            {
                l_NewViewportPos = CheckEdgeOfScreen(l_NewViewportPos);
            }

            // Converted back with m_ViewCamera, which may differ from the camera that projected
            // the target.
            Vector3 l_NewPos = m_ViewCamera.ViewportToWorldPoint(l_NewViewportPos);

            //To prevent my player arrows from going crazy when out of players nav mesh bounds
            if (m_IgnoreZValue)
            {
                // Keeps the object on its starting depth plane however far away the target is.
                l_NewPos.z = m_InitialZValue;
            }

            if (m_Smoothing)
            {
                //instantly move the arrow to edge when player is out of bounds, before going back inot bounds
                if (m_SnapToEdge)
                {
                    // Snaps the axis across the edge that was hit (y for UP/DOWN, x for
                    // LEFT/RIGHT, both at corners); the Lerp below then moves along the edge.
                    Vector3 l_SnappedPos = m_ThisTransform.position;

                    //preserve x value for top-bottom edge
                    if (m_EdgeOfScreen.ToString().Contains("UP") || m_EdgeOfScreen.ToString().Contains("DOWN"))
                    {
                        l_SnappedPos.y = l_NewPos.y;
                    }

                    //preserve y value for left-right edge
                    if (m_EdgeOfScreen.ToString().Contains("RIGHT") || m_EdgeOfScreen.ToString().Contains("LEFT"))
                    {
                        l_SnappedPos.x = l_NewPos.x;
                    }

                    m_ThisTransform.position = l_SnappedPos;
                }

                // Lerp clamps t at 1. With smooth 100 at 60 fps, t is about 1.67, so the object
                // reaches the target in one frame; smaller values ease.
                m_ThisTransform.position = Vector3.Lerp(m_ThisTransform.position, l_NewPos, Time.deltaTime * smooth);
            }
            else
            {
                m_ThisTransform.position = l_NewPos;
            }
        }
    }

    //Public method to set target object and calculations
    public void SetTargetTransform(Transform a_Transform)
    {
        m_FollowPosition = false;
		m_TargetTransform = a_Transform;

		Init();

		if(m_TargetTransform != null)
		{
			if(!m_UseOffsetOverride)
			{
				// Keeps the screen-space gap between this object and the target as it was when the
				// target was set.
				m_InitialOffset = m_ViewCamera.WorldToViewportPoint(m_ThisTransform.position) - m_TargetViewCamera.WorldToViewportPoint(m_TargetTransform.position);
			}
			else
			{
				// Override values are used directly as a viewport offset.
				m_InitialOffset.Set(m_OffsetXOverride, m_OffsetYOverride, m_OffsetZOverride);
			}
		}

        //Set the position of our target
        RepositionObject();
    }

	public void SetTargetPosition(Vector3 a_Position)
	{
        m_FollowPosition = true;
		m_TargetPosition = a_Position;

		//Set the position of our target
		RepositionObject();
	}

    //Set Position to NOT Exceed Bounds of Screen
    private Vector3 CheckEdgeOfScreen(Vector3 a_ViewPointPosition)
    {
        m_EdgeOfScreen = EdgeOfScreen.NONE;
        m_OutOfScreen = false;

        //Left - Right || Multiple Bools, For Corner Placements
        if (a_ViewPointPosition.x > (1f - m_BoundBorder.x / Screen.width))
        {
            //clamp x pos to border x
            if (m_BoundWithinScreen)
            {
                a_ViewPointPosition.x = 1f - (m_BoundBorder.x / Screen.width);
            }

            // The edge is flagged even when m_BoundWithinScreen is false; the position is then
            // left unclamped.
            m_EdgeOfScreen = EdgeOfScreen.RIGHT;
            m_OutOfScreen = true;
        }
        else if (a_ViewPointPosition.x < (m_BoundBorder.x / Screen.width))
        {
            //clamp x pos to border x
            if (m_BoundWithinScreen)
            {
                a_ViewPointPosition.x = m_BoundBorder.x / Screen.width;
            }

            m_EdgeOfScreen = EdgeOfScreen.LEFT;
            m_OutOfScreen = true;
        }

        // Top - Bottom
        if (a_ViewPointPosition.y > (1f - m_BoundBorder.y / Screen.height))
        {
            //clamp y pos to border y
            if (m_BoundWithinScreen)
            {
                a_ViewPointPosition.y = 1f - (m_BoundBorder.y / Screen.height);
            }

            m_OutOfScreen = true;

            //corner check for verticle border - T/R, T/L
            if (m_EdgeOfScreen == EdgeOfScreen.RIGHT)
            {
                m_EdgeOfScreen = EdgeOfScreen.UP_RIGHT;
            }
            else if (m_EdgeOfScreen == EdgeOfScreen.LEFT)
            {
                m_EdgeOfScreen = EdgeOfScreen.UP_LEFT;
            }
            else
            {
                m_EdgeOfScreen = EdgeOfScreen.UP;
            }
        }
        else if (a_ViewPointPosition.y < (m_BoundBorder.y / Screen.height))
        {
            //clamp y pos to border y
            if (m_BoundWithinScreen)
            {
                a_ViewPointPosition.y = m_BoundBorder.y / Screen.height;
            }

            m_OutOfScreen = true;

            //corner check for verticle border - B/R, B/L
            if (m_EdgeOfScreen == EdgeOfScreen.RIGHT)
            {
                m_EdgeOfScreen = EdgeOfScreen.DOWN_RIGHT;
            }
            else if (m_EdgeOfScreen == EdgeOfScreen.LEFT)
            {
                m_EdgeOfScreen = EdgeOfScreen.DOWN_LEFT;
            }
            else
            {
                m_EdgeOfScreen = EdgeOfScreen.DOWN;
            }
        }

        //Return edited VIEWPORT position - ready for conversion to world
        return a_ViewPointPosition;
    }

    public bool OutOfScreen
    {
        get { return m_OutOfScreen; }
    }

    //Returns inverse location
    public EdgeOfScreen InverseOrientation(EdgeOfScreen a_EOS)
    {
        // NONE maps to NONE through the fall-through return.
        switch (a_EOS)
        {
            case EdgeOfScreen.UP:
                return EdgeOfScreen.DOWN;
            case EdgeOfScreen.DOWN:
                return EdgeOfScreen.UP;
            case EdgeOfScreen.LEFT:
                return EdgeOfScreen.RIGHT;
            case EdgeOfScreen.RIGHT:
                return EdgeOfScreen.LEFT;
            case EdgeOfScreen.UP_LEFT:
                return EdgeOfScreen.DOWN_RIGHT;
            case EdgeOfScreen.UP_RIGHT:
                return EdgeOfScreen.DOWN_LEFT;
            case EdgeOfScreen.DOWN_LEFT:
                return EdgeOfScreen.UP_RIGHT;
            case EdgeOfScreen.DOWN_RIGHT:
                return EdgeOfScreen.UP_LEFT;
        }
        return EdgeOfScreen.NONE;
    }

    //Just stick to setting original to false, and setting alternate; unless we want to change all three variables.
    public void SwitchOffset(bool a_Original, Vector3 a_Alternate)
    {
        m_OffsetXOverride = (a_Original) ? m_OriginalOffset.x : a_Alternate.x;
        m_OffsetYOverride = (a_Original) ? m_OriginalOffset.y : a_Alternate.y;
        m_OffsetZOverride = (a_Original) ? m_OriginalOffset.z : a_Alternate.z;
        // Takes effect in the next LateUpdate, and only while m_UseOffsetOverride is true.
        m_ResetNextUpdate = true;
    }
}
