using UnityEngine;
using System;

public class GameResumeHelper : MonoBehaviourSingleton<GameResumeHelper>
{
    /// <summary>
    /// Limit on time spent suspended during gameplay, 1 s to 1 h, default 1 h.
    /// </summary>
    [Range(1, 3600), SerializeField] private int m_ReturnToMainMenuIfSuspendTimeExceedsSeconds = 3600;
    private DateTime m_LastSuspendSystemTimeStamp = DateTime.MinValue;

	void OnApplicationPause( bool a_PauseState)
    {
        // Suspend
        if (a_PauseState == true)
        {
            // Record timestamp of suspend event
            m_LastSuspendSystemTimeStamp = DateTime.Now;
            Debug.Log("["+name+"] Application suspended, recording timestamp");
        }

        // Resume
        else
        {
            bool bIsGuestAccount = CorePersistent.Instance.IsGuestAccount;
            DateTime currentSystemTime = DateTime.Now;

            // A resume time before the suspend time means the clock went backwards, so gameplay is
            // abandoned.
            if ( currentSystemTime < m_LastSuspendSystemTimeStamp )
            {
                // RETURN TO MENU
                // --------------
                // System clock likely changed by user and is now invalid
                Debug.Log("["+name+"] Application resumed, suspend timestamp exceeds resume timestamp! System clock may have been manipulated bu user, returning to main menu");
                LoadIntoMainMenu();
            }
            else if ( Helper.InAnyGameplayScreen() == false )
            {
                // UPDATE LEVEL
                // ------------
                // Game is resuming, but it's not in a gameplay scene
                // Check that the user is still logged in, if so update local level

                if ( CurrentUser.instance.isLoggedIn() )
                {
                    Debug.Log("["+name+"] Application resumed, game is not in a gameplay scene but user is logged in, so updating local user data");
                    JALVIBEXServerManager.GetProfile(CurrentUser.instance.OnGetProfileResponse);
                }
                else
                {
                    Debug.Log("["+name+"] Application resumed, game is not in a gameplay scene and no user is logged in, so no need to respond");
                }
            }
            else if ((currentSystemTime - m_LastSuspendSystemTimeStamp).TotalSeconds > m_ReturnToMainMenuIfSuspendTimeExceedsSeconds)
            {
                // RETURN TO MENU
                // --------------
                // More than m_ReturnToMainMenuIfSuspendTimeExceedsSeconds seconds was spent in a level/gameplay screen, return to main menu
                // Note: This isn't really a great option as it can be easily circumvented by changing OS system
                //       time by user.
                Debug.Log("["+name+"] Application resumed, suspend time exceeds maximum suspend time! Returning to main menu");
                LoadIntoMainMenu();
            }
            else if ( CurrentUser.instance.isLoggedIn() )
            {
                // UPDATE LEVEL
                // ------------
                // Game is resuming, and user is in a gameplay session but has not exceeded maximum
                // time in a gameplay session, so update level from user profile
                Debug.Log("["+name+"] Application resumed, suspend time does not exceed maximum suspend time, but game is in a gameplay scene and user is logged in, so updating local user data");
                JALVIBEXServerManager.GetProfile(OnGetProfileResponse);
            }
        }
    }

    private void OnGetProfileResponse(bool a_Result, ServerResponse a_Response)
    {
        CurrentUser.instance.OnGetProfileResponse(a_Result, a_Response);
    }

    private void LoadIntoMainMenu()
    {
        Helper.LoadMainMenu();
    }

}
