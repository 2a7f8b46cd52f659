/*
 * Ties Adobe Mobile lifecycle data collection to this component. The context is set once per
 * process, and collection runs while the component is enabled and the app is unpaused.
 */
using UnityEngine;
using com.adobe.mobile;

public class jalvibexADBMobileManager : MonoBehaviour
{
    private void Awake()
    {
        if ( !ms_Initialised )
        {
            ADBMobile.SetContext();
            ms_Initialised = true;
        }
    }

	private void OnEnable()
	{
		ADBMobile.CollectLifecycleData();
	}

	private void OnDisable()
	{
		ADBMobile.PauseCollectingLifecycleData();
	}

	private void OnApplicationPause( bool a_bIsPaused )
	{
		if ( a_bIsPaused )
			ADBMobile.PauseCollectingLifecycleData();
		else
			ADBMobile.CollectLifecycleData();
	}

	/// <summary>
	/// Static, so the context is set only once even when several instances wake.
	/// </summary>
	private static bool ms_Initialised = false;
}
