/*
 * Rotates the object about its local up axis, either by a left-mouse drag that starts on its own
 * collider or by a fixed auto-rotate amount each frame. Reset() eases it back to identity, and a
 * drag can't begin until that easing ends. OnEnable records the local rotation and OnDisable puts
 * it back.
 */
using UnityEngine;

public class RotateAvatar : MonoBehaviour
{
	private Vector3 m_LastMousePos;
	private bool m_IsDragged = false;

	public float m_Multiplier = 0.5f;
	public float m_MaxSpinRate = 50;
	public Camera m_Camera;
	public float m_AutoRotateSpeed;

	protected bool m_Resetting = false;
	protected Quaternion m_OriginalRotation;

    void Start()
    {
        // If no camera to reference has been manually set, default to the main camera
        if( m_Camera == null )
        {
            m_Camera = Camera.main;
        }
    }

	void Update()
	{
		if( m_Resetting )
		{
			// Eases toward identity at a rate of 5 per second of f_deltaTime, and stops when
			// Quaternion equality reports a match.
			transform.localRotation = Quaternion.Slerp( transform.localRotation, Quaternion.identity, 5 * scrTimeKeeper.Instance.f_deltaTime );

			if( transform.localRotation == Quaternion.identity )
			{
				m_Resetting = false;
			}
		}
		else 
		{
			if( m_Camera.gameObject.activeInHierarchy )
			{
				// The drag ends when the button is released. It starts only on the frame the
				// button goes down, and only if the ray under the cursor hits this object's
				// collider.
				if ( Input.GetMouseButtonUp( 0 ) || !Input.GetMouseButton( 0 ) )
				{
					m_IsDragged = false;
				}
				else
				{	
					RaycastHit _rayHit;

					if ( Input.GetMouseButtonDown( 0 ) )
					{
						if ( GetComponent<Collider>().Raycast( m_Camera.ScreenPointToRay( Input.mousePosition ), out _rayHit, float.PositiveInfinity ) )
						{
							if ( !m_IsDragged )
							{
								m_IsDragged = true;
								
								m_Resetting = false;

								m_LastMousePos = Input.mousePosition;
							}
						}	
					}
				}

				if ( m_IsDragged )
				{
					// Moving the mouse left turns the object positively: from x 100 to 80 with a
					// multiplier of 0.5 gives 10 degrees, clamped to ±m_MaxSpinRate per frame.
					float _degreesMoved = ( m_LastMousePos.x - Input.mousePosition.x ) * m_Multiplier;
					
					_degreesMoved = Mathf.Clamp( _degreesMoved, -m_MaxSpinRate, m_MaxSpinRate );
					
					transform.Rotate( Vector3.up, _degreesMoved );

					m_LastMousePos = Input.mousePosition;
				}
				else if( Mathf.Abs( m_AutoRotateSpeed ) > 0.0001f )
				{
					// Applied per frame and not scaled by time, so the speed follows the frame
					// rate.
					transform.Rotate( Vector3.up, m_AutoRotateSpeed );
				}
			}
		}
	}

	public void Reset()
	{
		m_Resetting = true;
	}

	#region UNITY_CALLBACKS
	void OnEnable()
	{
		m_OriginalRotation = transform.localRotation;
	}

	void OnDisable()
	{
		transform.localRotation = m_OriginalRotation;
	}
	#endregion
}
