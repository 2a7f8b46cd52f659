/*
 * Forces the shared loading screen closed as soon as Start runs.
 */
using UnityEngine;

public class HideLoadingScreenOnStart : MonoBehaviour
{
    #region Monobehaviours
    // Use this for initialization
    void Start()
    {
        LoadingScreen.ForciblyHideLoadingScreen();
    }
    #endregion
}
