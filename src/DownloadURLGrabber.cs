/*
 * At start, takes the editor download URL from Constants, stores it as Constants.DownloadURL, and
 * then loads scPreMainMenu through a blank level.
 */
using UnityEngine;

public class DownloadURLGrabber : MonoBehaviour
{
    private void Start()
    {
        SetDownloadUrl(Constants.GetDownloadUrlInEditor());
    }

    private void SetDownloadUrl(string a_DownloadUrl)
    {
        Debug.Log("!!! Got Download URL of [" + a_DownloadUrl + "] from PrePreMainMenu.");

        Constants.DownloadURL = a_DownloadUrl;
        JALVIBEXApplication.LoadLevelThroughBlank("scPreMainMenu");
    }
}
