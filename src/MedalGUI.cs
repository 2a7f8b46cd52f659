/*
 * Shows a slide-in banner for each medal announced through MedalFramework.OnMedalGained. Announced
 * tags go into a queue; when the banner is idle, the medal's name and texture are loaded and a
 * timed state machine moves the banner from its starting x to m_DesiredX, holds it there, then
 * moves it back. Update starts the next queued medal once the state returns to INACTIVE, and
 * FinishedLerpingOne fires at the end of each slide-out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MedalGUI : MonoBehaviour 
{
	public float m_DesiredX = 375f;
	public float m_TransTime = 1.2f;
	public float m_WaitForLerpOut = 1.7f;
	public UILabel m_NameLabel;
	public UITexture m_MedalTexture;
	public Transform m_MovementTransform;

	private float m_OriginalX;

	public State m_State = State.INACTIVE;

	private float m_Timer = 0;

	public event Action FinishedLerpingOne;

	private List<string> m_Queue = new List<string>();

	void Start () 
	{
		MedalFramework.OnMedalGained += Initialise;
		// The starting x is captured once here and is the home position for every slide-out.
		m_OriginalX = m_MovementTransform.localPosition.x;
	}

	public void Initialise(string a_MedalGained)
	{
		Debug.Log("Trying to show MedalGUI for medal: " + a_MedalGained);
		// A tag already queued is not added again.
		if(m_Queue.Contains(a_MedalGained) == false)
		{
			m_Queue.Add(a_MedalGained);
		}

		// While a banner is showing, a new medal only waits in the queue.
		if(m_State != State.INACTIVE)
		{
			return;
		}

		if(DatabaseManagerSpiritAnimals.IsDatabaseOpen() == false)
		{
			DatabaseManagerSpiritAnimals.OpenDatabase();
		}

		DatabaseMedal gainedMedal = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabaseMedal(a_MedalGained);
		
		if(gainedMedal != null)
		{
			m_NameLabel.text = gainedMedal.GetMedalName();
			m_MedalTexture.mainTexture = DatabaseManagerSpiritAnimals.m_DatabaseData.GetDatabase2DAsset(gainedMedal.GetAssetTag()).Asset2DTexture;
			
			m_State = State.LERP_IN;
			m_Timer = 0;
			// The medal leaves the queue once its data is found. A medal with no data is
			// dropped from the queue.
			if(m_Queue.Contains(a_MedalGained))
			{
				m_Queue.Remove(a_MedalGained);
			}
		}
		else
		{
			Debug.Log("Data for medal: " + a_MedalGained + "was null??");
			m_Queue.Remove(a_MedalGained);
		}
	}

	void Update () 
	{
		float deltaTime = scrTimeKeeper.Instance.f_realDeltaTime;

		if(m_State == State.LERP_IN)
		{
			m_Timer = m_Timer + deltaTime;
			// The y and z values come from the local position and are written back as local values.
			m_MovementTransform.localPosition = Vector3.Lerp(new Vector3(m_OriginalX, m_MovementTransform.localPosition.y, m_MovementTransform.localPosition.z), new Vector3(m_DesiredX, m_MovementTransform.localPosition.y, m_MovementTransform.localPosition.z), m_Timer/m_TransTime);
			// With m_TransTime at 1.2, the banner reaches m_DesiredX after 1.2 s; the timer is not
			// reset and keeps counting into HOLD.
			if(m_Timer >= m_TransTime)
			{
				m_State = State.HOLD;
			}
		}
		else if(m_State == State.HOLD)
		{
			m_Timer = m_Timer + deltaTime;
			
			// With the defaults, HOLD ends at 1.2 + 1.7 = 2.9 s and LERP_OUT ends at 2.9 + 1.2 =
			// 4.1 s, all measured on the one timer.
			if(m_Timer >= m_TransTime + m_WaitForLerpOut)
			{
				m_State = State.LERP_OUT;
			}
		}
		else if(m_State == State.LERP_OUT)
		{
			m_Timer = m_Timer + deltaTime;
			// Subtracting the time spent in the first two states makes the fraction run from 0 to
			// 1 over m_TransTime.
			m_MovementTransform.localPosition = Vector3.Lerp(new Vector3(m_DesiredX, m_MovementTransform.localPosition.y, m_MovementTransform.localPosition.z), new Vector3(m_OriginalX, m_MovementTransform.localPosition.y, m_MovementTransform.localPosition.z), (m_Timer - (m_TransTime + m_WaitForLerpOut))/m_TransTime);
			if(m_Timer >= m_TransTime + m_WaitForLerpOut + m_TransTime)
			{
				if(FinishedLerpingOne != null)
				{
					FinishedLerpingOne();
				}
				m_State = State.INACTIVE;
			}
		}
		else if(m_Queue.Count > 0)
		{
			// Reached only when INACTIVE; Initialise either starts LERP_IN and dequeues the tag or
			// drops a tag with no data, so the queue drains.
			Initialise(m_Queue[0]);
		}
	}

	void OnDestroy()
	{
		MedalFramework.OnMedalGained -= Initialise;
	}

	public void MainMenuNewsletterMedal()
	{
		// Starts the slide without loading a medal, so the label and texture keep whatever they
		// already show.
		m_State = State.LERP_IN;
		m_Timer = 0;
	}

	public enum State{
		INACTIVE,
		LERP_IN,
		HOLD,
		LERP_OUT,
	}
}
