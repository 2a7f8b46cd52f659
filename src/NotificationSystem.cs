using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A simple notification system to show information to the player. 
/// </summary>
public class NotificationSystem : MonoBehaviour 
{
	private static NotificationSystem _instance;
	public static NotificationSystem instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (NotificationSystem)FindObjectOfType(typeof(NotificationSystem));
			}
			
			return _instance;
		}
	}
	
	// values for controling the sliding animation for the notification box
	public const float m_MinShowTime = 0.5f;
	public const float m_MaxShowTime = 1.2f;
	public const float m_TranslateSpeed = 0.6f;
	
	private Color m_DefaultTextColour = new Color(0.89f, 0.79f, 0.58f, 0.81f);
	
	private bool m_Sliding = false;
	private bool m_SlidingBack = false;
	
	// the queued notifications with the texture and text
	private Queue<KeyValuePair<string, Color>> m_QueuedNotifications;
	
	// the current time left on the notification
	private float m_ShowTimeLeft = 0f;
	
	// the icons for the notifications which are shown at the left
	private Queue<Texture> m_QueuedTextures;
	private Texture m_Texture;
	
	private Queue<bool> m_QueuedNextShowIcon;
	
	// the notification box to show over
	public NotificationBox m_NotificationBox;
	// the original y position
	private float m_OriginalYValue;
	
	// the y position which the notification box goes to when showing and sliding off
	public float m_BottomYValue = 50.0f;
	
	// Use this for initialization
	void Awake () 
	{
		_instance = this;
		
		m_QueuedNotifications = new Queue<KeyValuePair<string, Color>>();
		m_QueuedTextures = new Queue<Texture>();
		
		m_QueuedNextShowIcon = new Queue<bool>();
		
		m_OriginalYValue = m_NotificationBox.transform.localPosition.y;
	}
	
	public void Submit(string a_Text)
	{
		Submit(a_Text, m_DefaultTextColour);
	}
	
	// adds the string to submit to the queue cleanly
	public void Submit(string a_Text, Color a_Color)
	{
		// A flag is queued per notification. A texture is queued only when the flag is true, so
		// the three queues stay in step.
		m_QueuedNextShowIcon.Enqueue(false);
		
		if(m_NotificationBox == null)
		{
			// Lazily found here because Submit may run before Awake has resolved everything.
			m_NotificationBox = GetComponentInChildren<NotificationBox>();
		}
		
		m_QueuedNotifications.Enqueue(new KeyValuePair<string, Color>(a_Text, a_Color));
		
		// awesome, we are jumping the queue
		if(m_QueuedNotifications.Count > 1)
		{
			// Each new arrival cuts the current display by 0.7s, clamped at 0, so a backlog moves
			// faster.
			m_ShowTimeLeft -= m_MaxShowTime - m_MinShowTime;
			
			if(m_ShowTimeLeft < 0f)
			{
				m_ShowTimeLeft = 0f;
			}
		}
	}
	
	public void SubmitSprite(string a_Text, Texture a_Texture)
	{
		SubmitSprite(a_Text, m_DefaultTextColour, a_Texture);
	}
	
	public void SubmitSprite(string a_Text, Color a_Color, Texture a_Texture)
	{
		m_Texture = a_Texture;
		m_QueuedNextShowIcon.Enqueue(true);
		
		if(m_NotificationBox == null)
		{
			m_NotificationBox = GetComponentInChildren<NotificationBox>();
		}
		
		m_QueuedNotifications.Enqueue(new KeyValuePair<string, Color>(a_Text, a_Color));
		m_QueuedTextures.Enqueue(a_Texture);
		
		// awesome, we are jumping the queue
		if(m_QueuedNotifications.Count > 1)
		{
			m_ShowTimeLeft -= m_MaxShowTime - m_MinShowTime;
			
			if(m_ShowTimeLeft < 0f)
			{
				m_ShowTimeLeft = 0f;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// there is a notification queued
		if(m_QueuedNotifications.Count > 0)
		{
			// ready to show
			if(m_Sliding == false && m_SlidingBack == false && m_ShowTimeLeft == 0.0f)
			{
				KeyValuePair<string, Color> currentNextNotification = m_QueuedNotifications.Peek();
				
				bool showIcon = m_QueuedNextShowIcon.Peek();
				
				if(showIcon == true)
				{
					// set a texture on the notification box
					m_NotificationBox.SetSprite(m_QueuedTextures.Peek(), currentNextNotification.Key);
				}
				else
				{
					// remove the sprite and remove the icon
					m_NotificationBox.SetNoIcon(currentNextNotification.Key);
				}
				
				// set the transparency to 0.8
				Color textColour = currentNextNotification.Value;
				textColour.a = 0.8f;
				m_NotificationBox.m_Text.color = textColour;
				
				// set the box to slide
				m_Sliding = true;
				// Nudged once here, so later frames are in the sliding state.
				m_NotificationBox.transform.Translate(new Vector3(0.0f, -m_TranslateSpeed * scrTimeKeeper.Instance.f_deltaTime, 0.0f));
			}
			else
			{
				// the box has finished sliding on
				if(m_Sliding && m_NotificationBox.transform.localPosition.y < m_BottomYValue)
				{
					// clamp the position
					SetYValue(m_BottomYValue);
					
					// no longer sliding
					m_Sliding = false;
					
					// show for the new amount of time or the max showtime
					int size = m_QueuedNotifications.Count;
					
					if(size == 1)
					{
						m_ShowTimeLeft = m_MaxShowTime;
					}
					else
					{
						// Busier queues show each item for less time. With 4 queued: lerp(1.2,
						// 0.5, 0.5) = 0.85s. At 8 or more it is 0.5s.
						m_ShowTimeLeft = Mathf.Lerp(m_MaxShowTime, m_MinShowTime, size / 8.0f);
					}
				}
				// the box has finished sliding back off
				else if(m_Sliding == false && m_SlidingBack && m_NotificationBox.transform.localPosition.y > m_OriginalYValue)
				{
					// clamp the position
					SetYValue(m_OriginalYValue);
					
					// we are no longer sliding back
					m_SlidingBack = false;
					
					// remove the entry to the queue
					m_QueuedNotifications.Dequeue();
					
					bool showIcon = m_QueuedNextShowIcon.Dequeue();
					
					if(showIcon)
					{
						m_QueuedTextures.Dequeue();
					}
				}
				// still sliding on
				else if(m_Sliding)
				{
					m_NotificationBox.transform.Translate(new Vector3(0.0f, -m_TranslateSpeed * scrTimeKeeper.Instance.f_deltaTime, 0.0f));
				}
				// still sliding back off
				else if(m_SlidingBack)
				{
					m_NotificationBox.transform.Translate(new Vector3(0.0f, m_TranslateSpeed * scrTimeKeeper.Instance.f_deltaTime, 0.0f));
				}
				// the notification box is being shown
				else
				{
					m_ShowTimeLeft -= scrTimeKeeper.Instance.f_deltaTime;
					
					// if the time is completed, set the box to slide back
					if(m_ShowTimeLeft < 0f)
					{
						m_SlidingBack = true;
						m_ShowTimeLeft = 0.0f;
					}
				}
			}
		}
		// no notifications queued, ignore
		else
		{
			// With nothing queued, a half-finished slide is abandoned where the box stands.
			m_Sliding = false;
			m_SlidingBack = false;
		}
	}
	
	// just for clean code
	void SetYValue(float yVal)
	{
		Vector3 temp = m_NotificationBox.transform.localPosition;
		temp.y = yVal;
		m_NotificationBox.transform.localPosition = temp;
	}
}
