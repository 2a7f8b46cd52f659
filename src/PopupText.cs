using System.Collections;
using UnityEngine;

public class PopupText : MonoBehaviour
{
	public UILabel m_UILabel;

	protected GameObject m_GameObject;
	protected Transform m_Transform;
	
	protected PopupTextType m_Type;
	
	protected Vector3 m_OriginalScale;
	protected float m_Timer;
	
	protected Vector3 m_BounceAwayVelocity;
	protected float m_BounceAwayBaseY;
	
	// how many bounces
	protected const float BOUNCES = 3.0f;
	
	protected float m_TimerTo180;
	protected float m_TimerTo1;

	/// <summary>
	/// The original scale is captured before the object is hidden. Reset multiplies this scale so
	/// it never compounds.
	/// </summary>
	protected void Start()
	{
		m_GameObject = gameObject;
		m_Transform = transform;
		m_OriginalScale = m_Transform.localScale;
        m_GameObject.SetActive(false);
	}

    /// <summary>
    /// Activates a popup text and begins the movement coroutine.
    /// </summary>
    /// <param name="a_Text">The text to be displayed.</param>
    /// <param name="a_Colour">The color of the text to be displayed.</param>
    /// <param name="a_Type">Movement type of the text.</param>
    /// <param name="a_Position">The starting position of the text.</param>
    /// <param name="a_Scale">A scale modifier for the text.</param>
	public void Reset(string a_Text, 
	                  Color a_Colour, 
	                  PopupTextType a_Type, 
	                  Vector3 a_Position, 
	                  float a_Scale = 1.0f)
	{
		// if the game gets quit and there are null references
		if(m_GameObject == null)
		{
			return;
		}
		
        m_GameObject.SetActive(true);
		m_Transform.position = a_Position;
		m_UILabel.text = a_Text;
		m_UILabel.color = a_Colour;
		m_Type = a_Type;
		
		m_Transform.localScale = m_OriginalScale * a_Scale;
		
		StartCoroutine(PopupMovement());
	}
	
	protected IEnumerator PopupMovement()
	{
		m_Timer = 1.5f;

        if(m_Type == PopupTextType.BOUNCE)
		{
			// A random horizontal direction on the XZ plane, with speed up to 1 unit per second.
			m_BounceAwayVelocity = Random.insideUnitCircle;
			m_BounceAwayVelocity.z = m_BounceAwayVelocity.y;
			m_BounceAwayVelocity.y = 0.0f;
			
			m_BounceAwayBaseY = m_Transform.position.y;
			
			// Precomputed so that the sine covers 180 degrees per bounce across the 1.5s life.
			m_TimerTo180 = 180.0f / m_Timer;
			m_TimerTo1 = 1.0f / m_Timer;
		}
		
		do
		{
			m_Timer -= Time.deltaTime;
			// The frame is yielded before moving. The movement after the last yield still runs
			// once the timer is at or below 0.
			yield return null;
		
			if(m_Type == PopupTextType.FLOATUP)
			{
				MoveUp();
			}
			else
			{
				MoveBounce();
			}
		}
		while(m_Timer > 0.0f);

        m_GameObject.SetActive(false);
	}

	// moves popup text up and away from camera
	protected void MoveUp()
	{
		m_Transform.Translate(new Vector3(-0.5f, 0.0f, 0.75f) * Time.deltaTime, Space.World);
	}
	
	// movement for the damage text
	protected void MoveBounce()
	{
		// start with a random jump in direction
		m_Transform.position += m_BounceAwayVelocity * Time.deltaTime;
		
		// constantly changing up and down movement
		// bounce 3 times
		Vector3 yPos = m_Transform.position;
		// Height is |sin| times the remaining-time fraction, giving 3 bounces that shrink toward
		// the base. At m_Timer 0.75 the factor is 0.5.
		yPos.y = m_BounceAwayBaseY + (Mathf.Abs(Mathf.Sin(m_Timer * m_TimerTo180 * BOUNCES * Mathf.Deg2Rad)) * 
										(m_Timer * m_TimerTo1));
		
		m_Transform.position = yPos;
	}
}
