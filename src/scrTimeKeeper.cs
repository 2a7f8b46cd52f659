/*
 * Game clock that other scripts read in place of Time. f_deltaTime is Time.deltaTime while running
 * and 0 while paused. f_realTime and f_realDeltaTime follow realtimeSinceStartup even when paused.
 * f_gameTime grows only between StartGame and EndGame. PauseTime and ResumeTime also set
 * Time.timeScale to 0 and 1, and Instance finds the scene object lazily, returning null outside
 * play mode.
 */
using UnityEngine;

public class scrTimeKeeper : MonoBehaviour {
	public float f_time = 0;
	public float f_deltaTime = 0;
	public float f_realTime = 0;
	public float f_realDeltaTime = 0;
	public bool b_paused = false;
	public bool b_gameOver = false;
	public bool b_gameStarted = false;
	public bool b_inGame = false;
	private bool initialised = false;
	private float f_gameTime = 0;
	
	public bool b_autoStart = false;
	
	protected float pauseTicker = 0;
	
	private static scrTimeKeeper instance = null;

	private scrTimeKeeper() {
	}

	public static scrTimeKeeper Instance
	{
		get
		{
			if (!Application.isPlaying)
				return null;

			if (instance == null)
				instance = (scrTimeKeeper)FindObjectOfType(typeof(scrTimeKeeper));

			return instance;
		}
	}

	/// <summary>
	/// Starts paused unless b_autoStart is set; a paused start leaves Time.timeScale as it was.
	/// </summary>
	void Start() {
		// conditional for autostart
		b_paused = !b_autoStart;
		f_time = 0;
		f_deltaTime = 0;
		f_realTime = Time.realtimeSinceStartup;
		f_realDeltaTime = 0;
		b_gameOver = false;
		b_gameStarted = false;
		initialised = false;
		f_gameTime = 0;
		pauseTicker = f_realTime;
		
		if (!b_paused) {
			Time.timeScale = 1.0f;
		}
	}
	
	/// <summary>
	/// Unlike Start, this clears b_inGame but leaves b_gameStarted unchanged.
	/// </summary>
	public void Restart() {
		Debug.LogError("Restarting timekeeper...");
		// conditional for autostart
		b_paused = !b_autoStart;
		f_time = 0;
		f_deltaTime = 0;
		f_realTime = Time.realtimeSinceStartup;
		f_realDeltaTime = 0;
		b_gameOver = false;
		initialised = false;
		f_gameTime = 0;
		b_inGame = false;
		
		if (!b_paused) {
			Time.timeScale = 1.0f;
		}
	}
	
	public void PauseTime() {
		b_paused = true;
		Time.timeScale = 0.0f;
		f_deltaTime = 0;
	}
	
	public void ResumeTime() {
		b_paused = false;
		Time.timeScale = 1.0f;
	}
	
	public void PreSetMenus() {
	}
	
	public void PreStartGame() {
		b_inGame = true;
	}
		
	public void StartGame() {
		b_gameStarted = true;
		b_gameOver = false;
		f_gameTime = 0;
		
		// Readers get a small nonzero step until the next Update replaces it.
		f_deltaTime = 0.001f;
		b_paused = false;
		Time.timeScale = 1.0f;
	}
	
	public void EndGame() {
		b_gameStarted = false;
		b_gameOver = true;
	}
		
	/// <summary>
	/// Hundredths of a second, truncated: 12.345 s gives 1234.
	/// </summary>
	public int GetGameTime() {
		return (int)(f_gameTime * 100f);
	}

	public float GetGameTimeF() {
		return f_gameTime;
	}

	public string FormatTime(float t)
	{
		string timeString = string.Empty;
		int minutes;
		int seconds;
		int hours = 0;
		
		if (hours > 0)
		{
			minutes = Mathf.FloorToInt(t - (hours * 60));
			seconds = Mathf.FloorToInt((t - minutes - (hours * 60)) * 10);
			timeString = string.Format("{0:D}m {1:D}.{2:D}s", hours, minutes, seconds);
		}
		else
		{
			// Here minutes holds the tenths digit, so 12.37 gives 12.3s.
			seconds = Mathf.FloorToInt(t);
			minutes = Mathf.FloorToInt((t - seconds) * 10);
			timeString = string.Format("{0:D}.{1:D}s", seconds, minutes);
		}

		return timeString;
	}
	
	public string FormatTimeShort(float t)
	{
		string timeString = string.Empty;
		int minutes;
		int seconds;
		int hours = 0;
		
		if (hours > 0)
		{
			minutes = Mathf.FloorToInt(t - (hours * 60));
			seconds = Mathf.FloorToInt((t - minutes - (hours * 60)) * 10);
			timeString = string.Format("{0:D}m {1:D}.{2:D}s", hours, minutes, seconds);
		}
		else
		{
			seconds = Mathf.FloorToInt(t);
			minutes = Mathf.FloorToInt((t - seconds) * 10);
			// Only whole seconds are shown, so 12.37 gives 12s.
			timeString = string.Format("{0:D}s", seconds);
		}

		return timeString;
	}

	void Update ()
	{
		if (!initialised)
		{
			initialised = true;
		}
		
		// Measured before f_realTime is updated, so it covers the time since the previous frame.
		f_realDeltaTime = Time.realtimeSinceStartup - f_realTime;
		f_realTime = Time.realtimeSinceStartup;
		
		if (!b_paused)
		{	
			f_time += Time.deltaTime;
			f_deltaTime = Time.deltaTime;
			if (b_gameStarted && !b_gameOver) {
				// Dividing by timeScale undoes scaling: deltaTime 0.01 at timeScale 0.5 adds 0.02.
				f_gameTime += Time.deltaTime / Time.timeScale;
			}
		}
		else
		{
			f_deltaTime = 0;
		}
	}
}
