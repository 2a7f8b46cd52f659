/*
 * Drives an experience bar that shows progress within the current level. When a double-experience
 * item is active, the bar turns orange and a label shows the remaining time. Start fills the bar
 * from saved combat data, then refreshes the double-experience visuals and requests a time check.
 * UpdateDoubleXpTime fetches the time, from the local save manager for guest accounts and from the
 * server otherwise. Its callback refreshes the GUI and calls UpdateDoubleXpTime again after 60
 * seconds, either while the doubler is still active or after a failed fetch. activateDoubleXpBar
 * starts a sweep of the second bar in Update, and resuming from pause refreshes everything.
 */
using System;
using UnityEngine;

public class QuickNavExpBar : MonoBehaviour
{
    public UISlider m_ExpBar;
    public UILabel  m_ExpText;
	public UILabel  m_ExpDoubleText;
	public UIFilledSprite m_ExpSprite;

    public UISlider m_ExpDoubleBar;
    private bool doubleExpJustBuyed = false;
    public float m_EXPBarFillSpeed = 5.0f;

    // Use this for initialization
    void Start ()
    {
		// Setup Double XP Image and timer
		m_ExpDoubleBar.sliderValue = 0f;
		m_ExpDoubleText.text = string.Empty;
		m_ExpSprite.spriteName = "Section_ExpBar_BlueBar";


        int currentLevel = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;

        if ( currentLevel < Constants.MAX_LEVEL )
        {
            // Experience within the current level is the total minus what was needed to reach it.
            // For example, a total of 1500 with 1200 needed to reach this level gives 300.
            int currentExp = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP - PlayerBaseCombatData.GetTotalExpToLevel ( currentLevel );
            int requiredExp = PlayerBaseCombatData.GetAdditionalExpToLevel(currentLevel);

            // The fill is the fraction of this level's requirement. For example, 300 of 600 gives
            // 0.5.
            m_ExpBar.sliderValue = (float) currentExp / (float) requiredExp;

            string str = "Experience : " + currentExp.ToString() + " / " + requiredExp.ToString() + " (Level " + currentLevel.ToString() + ")";

            m_ExpText.text = str;
        }
        else //Player is the level cap
        {
            // At the level cap the bar is shown full and no numbers are displayed.
            m_ExpBar.sliderValue = 1.0f;
            m_ExpText.text = "You have reached the maximum level of " + Constants.MAX_LEVEL.ToString ();
        }

        UpdateDoubleXpGUI ();
        UpdateDoubleXpTime ();
    }

    private void UpdateDoubleXpGUI ()
    {
        //If player have the 2x EXP multiplier...
        if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
        {
            //..show the orange bar and the remaining time...
            m_ExpSprite.spriteName = "Section_ExpBar_OrangeBar";

            DoTimeRemaingText();
        }
        else
        {//..or reset the bar and the text.
            m_ExpDoubleText.text = string.Empty;
            m_ExpSprite.spriteName = "Section_ExpBar_BlueBar";
            m_ExpDoubleBar.sliderValue = 0.0f;
        }
	}
    
	// Update is called once per frame
	void Update ()
	{
        doubleExpBarAnimation();
	}

    private void doubleExpBarAnimation()
    {
        // Each frame adds deltaTime / m_EXPBarFillSpeed. With the default of 5, a sweep from 0 to
        // 1 takes 5 seconds. Once the next value would reach the main bar's fill, the second bar
        // resets to 0, the flag clears and the double-experience GUI and timer are refreshed.
        if (doubleExpJustBuyed == true)
        {
            float val = m_ExpDoubleBar.sliderValue + (Time.deltaTime / m_EXPBarFillSpeed);
            if (val < m_ExpBar.sliderValue)
            {
                m_ExpDoubleBar.sliderValue = val;
            }
            else
            {
                m_ExpDoubleBar.sliderValue = 0;
                doubleExpJustBuyed = false;
                UpdateDoubleXpGUI();
                UpdateDoubleXpTime();
            }
        }
    }

    public void activateDoubleXpBar ()
    {
        doubleExpJustBuyed = true;
        // The remaining-time label is shown right away, before the sweep finishes.
        DoTimeRemaingText();
    }

    public void UpdateDoubleXpTime ()
    {
        if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive())
        {
            if (!CorePersistent.Instance.IsGuestAccount)
            {
				JALVIBEXServerManager.GetServerTime(ServerTimeReceivedResponse);
            }
            else
            {
                JALVIBEXLocalSaveManager.GetServerTime(ServerTimeReceivedResponse);
            }
        }
    }

	/// <summary>
	/// There are two overloads so the same handler can serve the server callback and the local-save
	/// callback. Both pass on only the success flag.
	/// </summary>
	private void ServerTimeReceivedResponse ( bool a_Success, ServerResponse a_Response )
	{
		DoUpdateDoubleXpTimeServerTimeReceivedResponse ( a_Success );     
	}
 
	private void ServerTimeReceivedResponse ( bool a_Success, DateTime a_ResponseDateTime )
	{
		DoUpdateDoubleXpTimeServerTimeReceivedResponse ( a_Success );
	}
 
	private void DoUpdateDoubleXpTimeServerTimeReceivedResponse ( bool a_Success )
	{
		if ( a_Success )
        {
            UpdateDoubleXpGUI();
            // No 2x EXP bonus? Don't loop!
            if (PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.HasExperienceDoublerActive() && this != null)
            {
                Invoke("UpdateDoubleXpTime", 60);
            }
        }
        else
        {
			// A failed time fetch is retried after 60 seconds, whether or not the doubler is
			// active.
			if ( this != null )
			{
				Invoke("UpdateDoubleXpTime", 60);
			}
        }
	}

    public void DoTimeRemaingText()
    {
        TimeSpan doubleTime = PersistentPlayerData.m_PlayerData.m_ExperienceMultiplierItemTrackingData.GetExperienceDoubleRemainingTime();

        string displayString = string.Empty;

        // Hours come from the floor of TotalHours, and minutes from the 0–59 Minutes component.
        // For example, 25h 3m gives "25 hours, 3 minutes[-]." With under an hour the hour part is
        // left out, so 45 minutes gives "45 minutes[-].".
        int hour = Mathf.FloorToInt((float)doubleTime.TotalHours);

        if (hour > 0)
        {
            displayString = hour.ToString();
            if (hour == 1)
            {
                displayString = displayString + " hour, ";
            }
            else
            {
                displayString = displayString + " hours, ";
            }
        }

        string minutesPortion = string.Empty;

        int minutes = doubleTime.Minutes;

        minutesPortion = minutes.ToString();

        if (minutes == 1)
        {
            minutesPortion = minutesPortion + " minute[-].";
        }
        else
        {
            minutesPortion = minutesPortion + " minutes[-].";
        }

        displayString = displayString + minutesPortion;

        // The [-] that ends the minutes text closes the color tag opened here.
        m_ExpDoubleText.text = "2x multiplier active for [f3cb54]" + displayString;
    }

    void OnApplicationPause(bool a_PauseStatus)
    {
        // This only runs on resume, when a_PauseStatus is false, so that time spent paused is
        // reflected in the bar and the timer.
        if (!a_PauseStatus)
        {
            UpdateDoubleXpGUI();
            UpdateDoubleXpTime();
        }
    }
}
