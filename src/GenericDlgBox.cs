/*
 * A singleton results dialog shows a run's distance, time and gold with either one button or a
 * positive/negative pair. Awake registers the instance and hides it. Both Initialise overloads
 * write into the static instance, bind each button's target and method name for UIButtonHandler to
 * invoke later, and then show it. Only the two-button form also starts a coroutine that counts the
 * experience bar up from the run's start values to the player's saved values. When a level-up is
 * crossed, the coroutine splits the duration between the old bar and the new one, ramps the
 * looping sound's pitch, and shows level-up particles.
 */
using UnityEngine;
using System.Collections;

public class GenericDlgBox : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; Initialise and Close act on this reference rather than on the
    /// component they are called through.
    /// </summary>
    public static GenericDlgBox m_GenericDialogueBox;
    public UILabel Caption;
    public UILabel m_Distance;
    public UILabel m_Time;
    public UILabel m_Gold;
    public UILabel m_Bond;
    public UILabel m_GoldEarned;
    public UILabel m_ExpEarned;
    public UILabel m_MultiplierText;
    public UILabel m_ExpToNextLvlLabel;
    public UILabel SingleButtonText;
    public UILabel DoublePositiveButtonText;
    public UILabel DoubleNegativeText;
    public UIButtonHandler SingleButton;
    public UIButtonHandler DoublePositiveButton;
    public UIButtonHandler DoubleNegativeButton;
    public ParticleSystem m_LevelUpParticles;
    public AudioSource m_ExperienceGainAudioSource;
    public Transform m_ProgressBarTransform;
    public UILabel m_CurrentLevelLabel;
    
    /// <summary>
    /// When true, the count-up leaves the bar alone and the gain sound is never started.
    /// </summary>
    private bool m_IsMaxLevel = false;

    public scrGui_BarGraph m_ExperienceBar = null;
    /// <summary>
    /// Pitch of the gain sound rises linearly from m_MinPitch to m_MaxPitch over
    /// m_PitchSpeedGainTime seconds, then holds at m_MaxPitch.
    /// </summary>
    public float m_MinPitch = 1.0f;
    public float m_MaxPitch = 3.0f;
    public float m_PitchSpeedGainTime = 2.0f;
    public float m_MinExperienceGainTime = 1.0f;
    public float m_MaxExperienceGainTime = 3.0f;

    // Use this for initialization
    public void Awake()
    {
        // A second instance only logs an error; it still replaces the static reference below.
        if (m_GenericDialogueBox != null)
        {
            if (m_GenericDialogueBox != this)
            {
                Debug.LogError("Mutltiple instances of " + GetType() + " " + m_GenericDialogueBox.name + " and " + name);
            }
        }
        m_GenericDialogueBox = this;
        // Hides the newly registered instance, so the dialog stays hidden until an Initialise
        // call.
        Close();
    }

    /// <summary>
    /// With no behavior, methodToInvoke is ignored and the button calls DefaultClose on this
    /// component, so a click just hides the dialog; the pair buttons are hidden and no experience
    /// animation runs.
    /// </summary>
    public void Initialise(string distance, string time, string gold, string buttonText, string captionText, string methodToInvoke, MonoBehaviour behavior = null)
    {
        if (m_GenericDialogueBox != null)
        {
            m_GenericDialogueBox.m_Distance.text = distance;
            m_GenericDialogueBox.m_Time.text = time;
            m_GenericDialogueBox.m_Gold.text = gold;
            m_GenericDialogueBox.Caption.text = captionText;
            m_GenericDialogueBox.SingleButtonText.text = buttonText;
            if (behavior != null)
            {
                m_GenericDialogueBox.SingleButton.scriptWithMethodToInvoke = behavior;                
                m_GenericDialogueBox.SingleButton.methodToInvoke = methodToInvoke;
            }
            else
            {
                m_GenericDialogueBox.SingleButton.scriptWithMethodToInvoke = this;
                m_GenericDialogueBox.SingleButton.methodToInvoke = "DefaultClose";
            }
            m_GenericDialogueBox.gameObject.SetActive(true);
            m_GenericDialogueBox.DoublePositiveButton.gameObject.SetActive( false );
            m_GenericDialogueBox.DoubleNegativeButton.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Null behaviors are stored as given; UIButtonHandler then does nothing when that button is
    /// pressed.
    /// </summary>
    public void Initialise(string distance, string time, string gold, string captionText, string positiveButtonText, string negativeButtonText, string positiveMethodToInvoke, MonoBehaviour positiveBehavior, string negativeMethodToInvoke, MonoBehaviour negativeBehavior)
    {
        if (m_GenericDialogueBox != null)
        {
            m_GenericDialogueBox.m_Distance.text = distance;
            m_GenericDialogueBox.m_Time.text = time;
            m_GenericDialogueBox.m_Gold.text = gold;
            m_GenericDialogueBox.Caption.text = captionText;
            m_GenericDialogueBox.DoublePositiveButtonText.text = positiveButtonText;
            m_GenericDialogueBox.DoubleNegativeText.text = negativeButtonText;
            m_GenericDialogueBox.DoubleNegativeButton.scriptWithMethodToInvoke = negativeBehavior;
            m_GenericDialogueBox.DoubleNegativeButton.methodToInvoke = negativeMethodToInvoke;
            m_GenericDialogueBox.DoublePositiveButton.scriptWithMethodToInvoke = positiveBehavior;
            m_GenericDialogueBox.DoublePositiveButton.methodToInvoke = positiveMethodToInvoke;

            // Activation comes before StartCoroutine below because Unity cannot start a coroutine
            // on an inactive object; the coroutine runs on this component for a fixed 5 seconds.
            m_GenericDialogueBox.gameObject.SetActive(true);
            m_GenericDialogueBox.SingleButton.gameObject.SetActive(false);
            StartCoroutine(ShowExperienceGainCoroutine(5.0f));
        }
    }

    /// <summary>
    /// Static, so any code can hide the dialog; it does nothing when no instance has registered.
    /// </summary>
    public static void Close()
    {
        if (m_GenericDialogueBox != null)
        {
            m_GenericDialogueBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reached by name through UIButtonHandler's Invoke, so renaming it would leave the single
    /// button pointing at a method that no longer exists.
    /// </summary>
    public void DefaultClose()
    {
        gameObject.SetActive(false);
    }
    IEnumerator ShowExperienceGainCoroutine(float a_Duration)
    {
        // Experience within a level is the total minus the total needed to reach that level; e.g.
        // a total of 1250 with 1000 needed for the level gives 250 on the bar.
        int levelAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_Level;
        int levelBefore = PlayerController.instance.m_LevelStartRunner;
        float experienceAfter = PersistentPlayerData.m_PlayerData.m_PlayerCombat.m_CurrentEXP - PlayerBaseCombatData.GetTotalExpToLevel(levelAfter);
        float experienceBefore = PlayerController.instance.m_ExpStartRunner - PlayerBaseCombatData.GetTotalExpToLevel(levelBefore);

        // The additional experience for a level is the bar's full size for that level.
        float maxXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelAfter);
        float maxXPBefore = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);
        float minXPAfter = PlayerBaseCombatData.GetAdditionalExpToLevel(levelBefore);
        float minXPBefore = 0.0f;

        m_IsMaxLevel = levelAfter == Constants.MAX_LEVEL;

        // The label keeps the starting level until the level-up moment or the end of the
        // animation.
        m_CurrentLevelLabel.text = levelBefore.ToString();

        bool showingLevelAfter = true;

        float currentPitch = m_MinPitch;
        float pitchPercentage = 0;
        float pitchDifference = m_MaxPitch - m_MinPitch;
        // Volume and mute follow the SFX setting, so a zero SFX volume plays muted rather than
        // skipping playback.
        if (!m_IsMaxLevel)
        {
            m_ExperienceGainAudioSource.enabled = true;
            m_ExperienceGainAudioSource.pitch = currentPitch;
            m_ExperienceGainAudioSource.loop = true;
            m_ExperienceGainAudioSource.volume = AudioHelper.SFXVolume;
            m_ExperienceGainAudioSource.mute = (AudioHelper.SFXVolume == 0.0f);
            m_ExperienceGainAudioSource.Play();
        }

        // The bar opens on the starting level's range, filled to the experience held when the run
        // began.
        m_ExperienceBar.rangeMin = 0;
        m_ExperienceBar.rangeMax = maxXPBefore - minXPBefore;
        m_ExperienceBar.CurrValue = experienceBefore - minXPBefore;

        // Only a change in level number picks this branch, and the split below assumes a single
        // bar boundary is crossed.
        if (levelAfter > levelBefore)
        {
            //Got over next level up experience bar so populate second dialog box!
            Debug.Log("You have levelled up over this experience gain!");

			WinMenu.LevelledUpSkillCheck( levelAfter );

            // The share of the gain spent filling the old bar comes from the earned amount parsed
            // from m_ExpEarned, which must hold integer text. E.g. a 400 bar holding 300 needs
            // 100; with "250" earned that is 0.4, so 2 of 5 seconds fill the old bar and 3 fill
            // the new one.
            float experienceGainedOnBeforeLevel = (maxXPBefore - experienceBefore);
            float percentageOfExperienceGainedBeforeLevelUp = experienceGainedOnBeforeLevel / int.Parse(m_ExpEarned.text);

            float durationOfBeforeLevelUp = a_Duration * percentageOfExperienceGainedBeforeLevelUp;

            //Count up until the level up percentage (a_Duration)
            float timeElapsed = 0.0f;
            var totalPercentComplete = 0.0f;
            var percentCompleteBefore = 0.0f;
            var percentCompleteAfter = 0.0f;
            float shownExperience = experienceBefore;

            // Cleared so the level-up block below runs once, on the first frame past the crossing
            // point.
            showingLevelAfter = false;
            // Elapsed time advances by scrTimeKeeper's f_realDeltaTime after each frame, so the
            // loop ends just short of a_Duration and the final values are set after it.
            while (timeElapsed < a_Duration)
            {
                totalPercentComplete = timeElapsed / a_Duration;

                //Count up to mark where we leveled up
                if (totalPercentComplete < percentageOfExperienceGainedBeforeLevelUp)
                {
                    // Scaled so this phase reaches 1 exactly at durationOfBeforeLevelUp, filling
                    // the old bar to its maximum.
                    percentCompleteBefore = timeElapsed / durationOfBeforeLevelUp;
                    shownExperience = Mathf.Lerp(experienceBefore, maxXPBefore, percentCompleteBefore);

                    //Set count up bar above level
                    if (!m_IsMaxLevel)
                    {
                        m_ExperienceBar.CurrValue = Mathf.RoundToInt(shownExperience);
                    }
                }
                else
                {
                    // One-shot level-up step: it resets the bar, calls ResumeTime, shows particles
                    // and swaps the level label.
                    if (!showingLevelAfter)
                    {
                        //Level up profit! Add the level up bonus....
                        if (!m_IsMaxLevel)
                        {
                            // The new level's bar starts empty with its own range.
                            m_ExperienceBar.rangeMin = 0;
                            m_ExperienceBar.rangeMax = maxXPAfter;
                            m_ExperienceBar.CurrValue = 0;
                        }

                        Debug.Log("Bing! Levelled up!");

                        //! resume time
                        scrTimeKeeper.Instance.ResumeTime();

                        //! spawn level up particles
                        m_LevelUpParticles.gameObject.SetActive(true);
                        // The delayed stop hides the particles again and calls PauseTime, pairing
                        // with the ResumeTime call above.
                        StartCoroutine(DelayedStopLevelUpParticles(3.0f));

                        //Change level counter
                        m_CurrentLevelLabel.text = levelAfter.ToString();

                        showingLevelAfter = true;

						// At max level the bar is pinned to a single value, so it does not appear
						// to fill.
						if( m_IsMaxLevel )
						{
							m_ExperienceBar.rangeMin = minXPAfter;
							m_ExperienceBar.rangeMax = minXPAfter;
							m_ExperienceBar.CurrValue = minXPAfter;
						}
                    }

                    //Count up to the end experience
                    percentCompleteAfter = (timeElapsed - durationOfBeforeLevelUp) / (a_Duration - durationOfBeforeLevelUp);
                    // The second phase fills the new bar from 0 over the remaining time; e.g. at
                    // 3.5 s of 5 with the crossing at 2 s, the fraction is 0.5, so 125 of 250.
                    shownExperience = Mathf.Lerp(0, experienceAfter, percentCompleteAfter);

                    //Set count up after level
                    if (!m_IsMaxLevel)
                    {
                        m_ExperienceBar.CurrValue = Mathf.RoundToInt(shownExperience);
                    }
                }

                // E.g. with pitch 1 to 3 over 2 s, pitch is 2 at 1 s and stays at 3 after 2 s.
                pitchPercentage = Mathf.Clamp01(timeElapsed / m_PitchSpeedGainTime);
                currentPitch = m_MinPitch + (pitchPercentage * pitchDifference);
                m_ExperienceGainAudioSource.pitch = currentPitch;

                timeElapsed += scrTimeKeeper.Instance.f_realDeltaTime;
                yield return null;
            }
        }
        else
        {
            //Experience gain is within next exp bar, do the simple count up...
            float timeElapsedB = 0.0f;
            float percentCompleteB = 0.0f;
            // No level change: a single lerp from start to end experience over the whole duration.
            while (timeElapsedB < a_Duration)
            {
                percentCompleteB = timeElapsedB / a_Duration;

                if (!m_IsMaxLevel)
                {
                    m_ExperienceBar.CurrValue = Mathf.RoundToInt(Mathf.Lerp(experienceBefore, experienceAfter, percentCompleteB));
                }

                pitchPercentage = Mathf.Clamp01(timeElapsedB / m_PitchSpeedGainTime);
                currentPitch = m_MinPitch + (pitchPercentage * pitchDifference);
                m_ExperienceGainAudioSource.pitch = currentPitch;

                timeElapsedB += scrTimeKeeper.Instance.f_realDeltaTime;
                yield return null;
            }
        }
		// Clearing loop lets the current clip play out instead of cutting it off.
		m_ExperienceGainAudioSource.loop = false;
        m_CurrentLevelLabel.text = levelAfter.ToString();

        // Snaps the bar to the exact final range and value, since the last loop frame stops with a
        // fraction below 1.
        if (!m_IsMaxLevel)
        {
            m_ExperienceBar.rangeMin = 0;
            m_ExperienceBar.rangeMax = maxXPAfter;
            m_ExperienceBar.CurrValue = Mathf.RoundToInt(experienceAfter);
        }
    }


    /// <summary>
    /// WaitForSeconds counts scaled game time, so the 3 second delay depends on Time.timeScale at
    /// that point.
    /// </summary>
    IEnumerator DelayedStopLevelUpParticles(float a_Duration)
    {
        yield return new WaitForSeconds(a_Duration);
        m_LevelUpParticles.gameObject.SetActive(false);
        scrTimeKeeper.Instance.PauseTime();
    }


}
