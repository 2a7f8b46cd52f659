/*
 * Simulates a thrown toy by hand instead of with physics. Init places it, stores its bounds and
 * works out a starting velocity. Update then applies gravity each frame, stops sideways motion at
 * the x bounds and bounces with restitution on the ground. Flight ends on landing near the z
 * limit. After that, StartAnimation and BallTossFinished swap between the real toy, an animated
 * copy and the in-game toy.
 */
using UnityEngine;
using System.Collections;

public class BallTossBehaviour : MonoBehaviour
{
    public float m_BounceTimeDelay = 0.2f;

	public Vector3 m_Velocity;

	public PetMiniGameManager m_Manager;
	public float m_LaunchVelocity;

	public float m_GroundY;
	public float m_MinX;
	public float m_MaxX;
	public float m_ZLimit;

	public bool m_IsFlying;

	public GameObject m_InGameToy;
	public GameObject m_RealToy;

	public GameObject m_RealToyForAnimation;
	public Animation m_Anim;
	
	private bool m_CanBounce = true;
	
	public float m_Restitution = 0.5f;
	public Vector3 m_Gravity = new Vector3(0f, -9.8f, 0f);
	
	void Start() 
	{
	}

	/// <summary>
	/// Launches within the bounds already set on this toy (m_ZLimit, m_MinX, m_MaxX, m_GroundY).
	/// </summary>
	public void Init(Vector3 a_StartPos, Vector3 a_Direction)
	{
		Init(a_StartPos, a_Direction, m_ZLimit, m_MinX, m_MaxX, m_GroundY);
	}

	/// <summary>
	/// Shows the real toy and hides the animated copy before launching. It resets both flying and
	/// bounce flags, so a reused toy starts fresh.
	/// </summary>
	public void Init(Vector3 a_StartPos, Vector3 a_Direction, float a_ZLimit, float a_MinX, float a_MaxX, float a_GroundY)
	{
        m_RealToy.SetActive(true);
        m_RealToyForAnimation.SetActive(false);
        
		// for debugging
		Debug.LogWarning("Launching with Direction: " + a_Direction);

		m_IsFlying = true;
		m_CanBounce = true;
		
		gameObject.SetActive( true );

		transform.position = a_StartPos;
		m_GroundY = a_GroundY;
		m_MinX = a_MinX;
		m_MaxX = a_MaxX;
		m_ZLimit = a_ZLimit;

        //we need a time to destination for this to be accurate. 
		float time = 0f;
		
		// An upward throw lands back at launch height after 2*vy/|g|. For example, direction y 0.5
		// and launch velocity 10 give vy 5, so the time is 2*5/9.8, about 1.02 s.
		if(a_Direction.y > 0)
		{	
			time = Mathf.Abs(2f*(a_Direction.y*m_LaunchVelocity)/m_Gravity.y);
		}
		else
		{
			// A level or downward throw estimates a fall to the ground followed by one bounce
			// damped by m_Restitution.
			float upTime = 0f;
			float downTime= 0f;
			
			upTime = Mathf.Sqrt(Mathf.Abs( 2f*(Mathf.Abs(a_StartPos.y - m_GroundY) - m_LaunchVelocity * a_Direction.y)/m_Gravity.y ));
			downTime = Mathf.Abs(m_Restitution * -( m_LaunchVelocity*a_Direction.y + m_Gravity.y*upTime)) /m_Gravity.y;
			
			time = Mathf.Abs(upTime + 2f*downTime);
		}
		
		// The z speed is picked to cover the distance to the z limit in the estimated time, capped
		// at 1.5. A distance of 3 over 1.02 s gives 2.94, which is capped to 1.5.
		m_Velocity = new Vector3(a_Direction.x * m_LaunchVelocity, a_Direction.y * m_LaunchVelocity, Mathf.Min(Mathf.Abs(a_StartPos.z - a_ZLimit) / time, 1.5f));
    }

	void Update() 
	{
		Debug.DrawLine(new Vector3(m_MinX, 0.1f, m_ZLimit), new Vector3(m_MaxX, 0.1f, m_ZLimit), Color.red);
		if(m_IsFlying)
		{
			// Velocity is updated before position. Both steps use scrTimeKeeper's delta time
			// rather than Unity's.
			m_Velocity += m_Gravity * scrTimeKeeper.Instance.f_deltaTime;	
			
			Vector3 nextPos = transform.position + m_Velocity*scrTimeKeeper.Instance.f_deltaTime;
			
			// The toy's half-width in world scale is added, so its edge, not its centre, meets the
			// bound. Hitting a side only zeroes x speed; it does not reflect.
			if( nextPos.x - transform.lossyScale.x*0.5f < m_MinX || 
			    nextPos.x + transform.lossyScale.x*0.5f > m_MaxX )
			{
				m_Velocity = new Vector3(0f, m_Velocity.y, m_Velocity.z);
			}
			// Landing within one unit of the z limit ends the flight.
			if( nextPos.y < m_GroundY )
			{
				// should item stop?
				if( Mathf.Abs(nextPos.z - m_ZLimit) < 1.0f )
				{                    
					m_Velocity = Vector3.zero;
					m_IsFlying = false;
				}
				else if(m_CanBounce)
				{
					m_Velocity = new Vector3(m_Velocity.x, -m_Velocity.y*m_Restitution, m_Velocity.z);
					m_CanBounce = false;
					StartCoroutine (ProcessBounceDelay ());
				    NGUITools.PlaySound(m_Manager.m_BallHitFloor);
				}
			}
			
			transform.position += m_Velocity*scrTimeKeeper.Instance.f_deltaTime;
		}
	}

	/// <summary>
	/// Shows the in-game toy and hides the animated copy. It leaves the real toy as it is.
	/// </summary>
	public void BallTossFinished()
	{
		m_InGameToy.SetActive(true);
		m_RealToyForAnimation.SetActive(false);
	}

    private IEnumerator ProcessBounceDelay () 
	{	
		yield return new WaitForSeconds(m_BounceTimeDelay);
		m_CanBounce = true;
	}

	/// <summary>
	/// The copy is shown at once, while the real toy is hidden one frame later by the coroutine.
	/// </summary>
	public void StartAnimation(string a_AnimationName, float a_FadeLength, QueueMode a_QueueMode)
	{
        StartCoroutine(DisableRealToyDelayed(1));
        m_RealToyForAnimation.SetActive(true);
        m_Anim.CrossFadeQueued(a_AnimationName, a_FadeLength, a_QueueMode);
	}

	//hack, to solve an odd issue where the old toys animations would play on the new toys over a few frames.
    private IEnumerator DisableRealToyDelayed(int a_NumFrames)
    {
        for (int i = 0; i < a_NumFrames; i++)
        {
            yield return null;
        }
        if(m_RealToy != null)
        {
            m_RealToy.SetActive(false);
        }
    }
}
