/*
 * Runs a multiplayer countdown through an ordered list of time goals. Each goal's minutes become a
 * deadline counted from the room's start time. Update shows the time left as [h:]mm:ss, and when a
 * deadline passes the clock moves to the next goal or hides itself after the last one. StartClock
 * begins at the first goal, StartClockGameInProgress picks the first goal not yet passed, and
 * GetCurrentGoal returns the active goal or a new one of type NONE.
 */
using UnityEngine;

[System.Serializable]
public class MpGoal
{
	public enum GoalType
	{
		GOLD,
		SILVER,
		BRONZE,
		NONE
	}
	public UISprite m_Label;
	public UISprite m_FinalSprite;
	public UILabel m_FinalText;
	public float m_Minutes = 0f;
	public GoalType m_GoalType;
}
public class GoalClock : MonoBehaviour 
{
	public UILabel m_ClockLabel;
	public UISprite m_ClockBackground;
	public MpGoal[] m_MpGoal;
	int m_CurrentGoal = 0;
	float m_GoalSeconds = 0f;
	public bool m_HaveGoal = false;
	public float m_TimeOffset = 0f;
	private static GoalClock m_Instance = null;

	public static GoalClock Instance
	{
		get
		{
			if(m_Instance == null)
			{
				// Finds the scene's GoalClock on first access and caches it.
				m_Instance = FindObjectOfType(typeof(GoalClock)) as GoalClock;
			}
			return m_Instance;
		}
	}

	void Awake()
	{
		float _PreviousSeconds = 0f;
		// Forces goal minutes to rise along the array: a goal smaller than the one before it
		// becomes that value plus one, so 10, 5 turns into 10, 11. Equal values are kept. Labels
		// show the adjusted minutes.
		foreach(MpGoal mpGoal in m_MpGoal)
		{
			if(_PreviousSeconds > mpGoal.m_Minutes)
			{
				mpGoal.m_Minutes = _PreviousSeconds + 1f;
			}
			mpGoal.m_FinalText.text = "Less than\n" + mpGoal.m_Minutes + " minutes";
			_PreviousSeconds = mpGoal.m_Minutes;
		}
	}

	public void StartClock()
	{
		if(m_MpGoal != null && m_MpGoal.Length>0)
		{
			m_CurrentGoal = 0;
			m_MpGoal[m_CurrentGoal].m_Label.gameObject.SetActive(true);
			m_ClockBackground.gameObject.SetActive(true);
			m_ClockLabel.gameObject.SetActive(true);
			// Deadlines count from the room start, not per goal, so goals of 10 and 20 minutes
			// expire at 600 and 1200 seconds.
			m_GoalSeconds = m_MpGoal[m_CurrentGoal].m_Minutes*60f;
			m_HaveGoal = true;
		}
	}
	public void StopClock()
	{
		gameObject.SetActive(false);
		m_HaveGoal = false;
	}
	public void StartClockGameInProgress(float a_Time, float a_StartTime)
	{
		float _TimePassed = a_Time - a_StartTime;
		m_TimeOffset = _TimePassed;
		int _Index = 0;
		m_HaveGoal = false;
		foreach(MpGoal mpGoal in m_MpGoal)
		{
			// Joining 700 s in with goals of 10 and 20 minutes skips the first goal and selects
			// the second. If every goal has passed, m_HaveGoal stays false and the clock labels
			// are not activated.
			if(_TimePassed<=mpGoal.m_Minutes*60f)
			{
				m_CurrentGoal = _Index;
				m_MpGoal[m_CurrentGoal].m_Label.gameObject.SetActive(true);
				m_GoalSeconds = mpGoal.m_Minutes*60f;
				m_HaveGoal = true;
				break;
			}
			_Index++;
		}
		
		if(m_HaveGoal)
		{
			m_ClockBackground.gameObject.SetActive(true);
			m_ClockLabel.gameObject.SetActive(true);
		}
	}

	public MpGoal GetCurrentGoal()
	{
		if(m_HaveGoal)
		{
			return m_MpGoal[m_CurrentGoal];
		}
		return new MpGoal()
		{
			m_GoalType = MpGoal.GoalType.NONE
		};
	}

	private void ChangeCurrentGoal()
	{
		m_MpGoal[m_CurrentGoal].m_Label.gameObject.SetActive(false);
		m_CurrentGoal++;
		if(m_MpGoal.Length > m_CurrentGoal)
		{
			m_MpGoal[m_CurrentGoal].m_Label.gameObject.SetActive(true);
			m_GoalSeconds = m_MpGoal[m_CurrentGoal].m_Minutes*60f;
		}
		else
		{
			gameObject.SetActive(false);
			m_HaveGoal = false;
		}
	}

	void Update()
	{
		DoTimeRemaingText();

	}
	public void DoTimeRemaingText()
	{
		if(m_HaveGoal)
		{
			double _RemaindAmmount = m_GoalSeconds - (scrTimeKeeper.Instance.f_time - MultiplayerRoomManager_Base.Instance.m_StartTime);
				
			if(_RemaindAmmount>=0)
			{
				// For example, 3725 s remaining becomes hours 1, minutes 2, seconds 5, shown as
				// "1:02:05".
				var i = System.TimeSpan.FromSeconds(_RemaindAmmount);
				string Timedate="";
				int _ShowHour = Mathf.FloorToInt((float)i.TotalHours);
				if(_ShowHour>0)
				{
					Timedate=_ShowHour.ToString();
					Timedate+=":";
				}
				
				string _ShowMinutes="";
				string _ShowSeconds="";
				
				int _IShowMinutes = i.Minutes;
				if(_IShowMinutes<10)
				{
					_ShowMinutes = "0";
				}
				_ShowMinutes+=_IShowMinutes.ToString();
				
				
				int _IShowSeconds = i.Seconds;
				if(_IShowSeconds<10)
				{
					_ShowSeconds="0";
				}
				_ShowSeconds+=_IShowSeconds.ToString();
				
				m_ClockLabel.text=Timedate+_ShowMinutes+":"+_ShowSeconds;
			}
			else
			{
				ChangeCurrentGoal();
			}
		}
	}
}
