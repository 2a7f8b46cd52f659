using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class acts as a controller for UI messages.
/// It takes a list of Messages and positions them appropriately to reflect how the system works.
/// </summary>
public class MessageManager : MonoBehaviour
{
	static private MessageManager messageManager;
	static public MessageManager Instance()
	{
		if (!messageManager)
		{
			messageManager = FindObjectOfType(typeof(MessageManager)) as MessageManager;
			
			if(!messageManager)
			{
				Debug.LogWarning ("There needs to be one active MessageManager script on a GameObject in your scene.");
			}
		}
		
		return messageManager;
	}
	
	// a link to the message objects
	public Messages m_MessagesPrefab;
	// the maximum number of messages being shom at once
	public int m_MaxNumMessages = 5;
	// the parent panel that clips the messages
	private UIPanel m_ParentPanel;
	
	private bool m_ParentThere = true;
	
	// to show the most recent at the top
	public bool m_BottomToTop = true;
	
	// the starting Y position of the messages
	public float m_StartY = -160;
	
	// the minimum distance between messages
	public float m_MessageSpacing = 25.0f;
	// the additional distance between messages if they take more than one line
	public float m_GapDiff = 24.0f;
	
	// all of the messages
	private List<Messages> m_AllMessages = new List<Messages>();
	// the queue of activemessages in order
	private Queue<Messages> m_ActiveMessages = new Queue<Messages>();
	
	private Queue<KeyValuePair<string, Color>> m_QueuedMessages = new Queue<KeyValuePair<string, Color>>();
		
	void Awake()
	{
		if((messageManager != null) && (messageManager != this))
		{
			Destroy(this.gameObject);
			return;
		}
		
		messageManager = this;
	}
	
	void Start()
	{
		m_ParentPanel = transform.parent.GetComponent<UIPanel>();
		
		if(m_ParentPanel == null) 
		{
			m_ParentThere = false;
			
			if(Helper.InMultiplayerScene() == false)
			{
                m_StartY = -160;
            }
			
			Debug.Log ("Missing UIPanel on object: " + transform.parent.name);
		}
		else
		{
			// Messages start at the bottom edge of the clip area. A clip height of 320 gives -160.
			m_StartY = -(int)(m_ParentPanel.clipRange.w / 2.0f);
		}
		
		// create all the messages
		for(int i = 0; i < m_MaxNumMessages; i++) 
		{
			// create the message
			
			Messages currentMessage = Instantiate(m_MessagesPrefab, Vector3.zero, Quaternion.identity) as Messages;
			currentMessage.m_MessageManager = this;
			
			// set its parent and change it to be inactive
			currentMessage.transform.parent = transform;
			currentMessage.gameObject.SetActiveRecursively(false);
			
			// set its initial transform
			currentMessage.transform.localPosition = new Vector3(0, m_StartY, 0.0f);
			currentMessage.transform.localScale = Vector3.one;
			
			if(m_ParentThere) 
			{
				// Wrap width is half of the clip width.
				currentMessage.textLabel.lineWidth = (int)(m_ParentPanel.clipRange.z / 2.0f);
			}
			else
			{
				currentMessage.textLabel.lineWidth = 480;
			}
			
			m_AllMessages.Add(currentMessage);
		}
		
		// the items are all inactive and without any text
		
		m_ParentPanel = transform.parent.GetComponent<UIPanel>();
		
		if(m_ParentPanel == null) 
		{
			Debug.Log("UIPanel not found on the parent object: " + transform.parent.name);
		}
	}
	
	void Update()
	{
		UpdateMessages();
	}
	
	/// <summary>
	/// Called by a message when its fade ends. Freeing a slot pulls one waiting message from the
	/// overflow queue.
	/// </summary>
	public void RemoveOldestMessage()
	{
		m_ActiveMessages.Dequeue();
		
		if(m_ActiveMessages.Count < m_MaxNumMessages && m_QueuedMessages.Count > 0)
		{
			// Passes true so a failed resubmit is not enqueued a second time. The entry is removed
			// only once it is actually shown.
			if(Submit(m_QueuedMessages.Peek().Key, m_QueuedMessages.Peek().Value, true))
			{
				m_QueuedMessages.Dequeue();
			}
		}
		
		m_ActiveMessages.TrimExcess();
	}
	
	private void UpdateMessages()
	{
		foreach(Messages m in m_ActiveMessages)
		{
			m.UpdateMessages();
		}
		
		// Positions are recomputed every frame. A single message keeps the position it already
		// has.
		if(m_ActiveMessages.Count > 1) 
		{
			// convert the queue to a list so that it can be reversed
			List<Messages> messageList = new List<Messages>(m_ActiveMessages);
			
			if(m_BottomToTop)
			{
				messageList.Reverse();
			}
			
			// the current y position of the message
			float currentY = 0.0f;
			
			foreach(Messages message in messageList) 
			{
				// how many lines that message is taking up
				float textRelativeSize = message.textLabel.relativeSize.y;
				
				// Stacking goes upward from m_StartY, or downward when m_BottomToTop is off.
				if(m_BottomToTop)
				{
					message.transform.localPosition = new Vector3(0, m_StartY + currentY, 0.0f);
				}
				else
				{
					message.transform.localPosition = new Vector3(0, m_StartY - currentY, 0.0f);
				}
				
				// increment the currentY so that the next message is further along
				currentY += m_MessageSpacing + ((textRelativeSize - 1.0f) * m_GapDiff);
			}
		}
	}
	
	/// <summary>
	/// Returns true only if the text is shown now. false means it was queued, dropped because it is
	/// empty, or refused because of a_ReturnBeforeEnqueue.
	/// </summary>
	public bool Submit(string a_Text, bool a_ReturnBeforeEnqueue = false)
	{
		return Submit(a_Text, Color.white, a_ReturnBeforeEnqueue);
	}
	
	public bool Submit(string a_Text, Color a_Color, bool a_ReturnBeforeEnqueue = false)
	{
		string strippedString = NGUITools.StripSymbols(a_Text);
		
		// only submit text that is not empty
		if(!string.IsNullOrEmpty(a_Text)) 
        {
            // the GUI is full, submit to the queue
            if(m_ActiveMessages.Count >= m_MaxNumMessages)
            {
				// Returns without queueing, so the caller keeps ownership of the message.
				if(a_ReturnBeforeEnqueue)
				{
					return false;
				}
				
                m_QueuedMessages.Enqueue(new KeyValuePair<string, Color>(a_Text, a_Color));
				
                return false;
            }
            
			// go through all the messages to find an unused one
			for(int i = 0; i < m_AllMessages.Count; i++) 
			{
				if(m_AllMessages[i].BeingUsed == false) 
				{
					// add in the item to the local list
					
					m_AllMessages[i].gameObject.SetActiveRecursively(true);
					// Messages are drawn from the fixed pool built in Start. Nothing is
					// instantiated after that.
					m_AllMessages[i].Submit(a_Text, a_Color);
					
					m_ActiveMessages.Enqueue(m_AllMessages[i]);
					
					return true;
				}
			}
			
			// if we have used all the messages, then reuse the oldest message
			
			if(m_ActiveMessages.Count > 0 && m_ActiveMessages.Count < m_MaxNumMessages) 
			{
				Messages oldMessage = m_ActiveMessages.Dequeue();
				oldMessage.Clear();
				
				oldMessage.gameObject.SetActiveRecursively(true);
				oldMessage.Submit(a_Text, a_Color);
				
				m_ActiveMessages.Enqueue(oldMessage);
				
				return true;
			}
        }
		
		return false;
	}
	
	public int NumMessagesShowing()
	{
		return m_ActiveMessages.Count;
	}
}
