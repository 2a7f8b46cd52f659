/*
 * Shows a save indicator while any server requests are pending and hides it once there are none.
 */
using UnityEngine;

public class QuickNavSaveBox : MonoBehaviour 
{
    public GameObject m_SaveNotification;

    void Update()
    {
        int numberOfPendingServerRequests = JALVIBEXServerManager.GetNumberOfPendingServerRequests();

        // The activeInHierarchy checks avoid calling SetActive every frame when the state already
        // matches.
        if (numberOfPendingServerRequests > 0 && !m_SaveNotification.activeInHierarchy)
        {
            m_SaveNotification.SetActive(true);
        }
        else if (numberOfPendingServerRequests == 0 && m_SaveNotification.activeInHierarchy)
        {
            m_SaveNotification.SetActive(false);
        }
    }
}
