/*
 * Tracks the game state, and Pause and Unpause switch into PAUSED and back, each raising
 * GameStateChanged.
 */
using System;

using UnityEngine;

public class GameManager : MonoBehaviour 
{
	public static Action<GameState> GameStateChanged;
	public static Action GamePaused;
	public static Action GameUnpaused;

	public GameState CurrentState
	{
		get { return m_CurrentState; }
		// Sets the state without raising GameStateChanged or updating the previous state.
		set { m_CurrentState = value; }
	}

	GameState m_CurrentState = GameState.IN_MENU;
	GameState m_PreviousState = GameState.IN_MENU; 

	void Start ()
	{

	}
	
	void Update () 
	{
	
	}

	public void Pause()
	{
		// Two Pause calls in a row store PAUSED here, so one Unpause then restores PAUSED.
		m_PreviousState = m_CurrentState;
		m_CurrentState = GameState.PAUSED;
		
		if ( GameStateChanged != null)
		{
			GameStateChanged( m_CurrentState);
		}

	}

	public void Unpause()
	{
		m_CurrentState = m_PreviousState;
		
		if ( GameStateChanged != null)
		{
			GameStateChanged( m_CurrentState);
		}

	}
}
