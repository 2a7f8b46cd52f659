/*
 * Keeps a stack of enabled back-button helpers and, on each Escape press, runs only the topmost
 * one. With no helpers registered, it opens a native quit confirmation alert instead. Helpers push
 * themselves on enable and pop on disable, so the order of enabling decides which one answers.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidBackButtonManager : MonoBehaviourSingletonPersistent<AndroidBackButtonManager> 
{
    private List<AndroidBackButtonHelper> m_List = new List<AndroidBackButtonHelper>();

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(m_List.Count == 0)
            {
                ShowQuitConfirmation();
                return;
            }

            // The last entry is the most recently added helper, so a screen opened on top answers
            // before the ones beneath it.
            AndroidBackButtonHelper helper = m_List[m_List.Count-1];

            if(helper != null)
                helper.Execute();
        }
    }

    public void AddToTopOfList(AndroidBackButtonHelper a_Helper)
    {
        // A duplicate add is refused and logged, which keeps each helper in the list at most once.
        if(!m_List.Contains(a_Helper))
        {
            m_List.Add(a_Helper);
            return;
        }

        Debug.LogError("Trying to add an AndroidBackButtonHelper script to AndroidBackButtonManager but it is already in the list!");
    }

    public void RemoveFromList(AndroidBackButtonHelper a_Helper)
    {
        if(m_List.Contains(a_Helper))
        {
            m_List.Remove(a_Helper);
        }
    }

    void  ShowQuitConfirmation()
    {
        // Each alert handler unsubscribes both events, so the subscriptions end whichever answer
        // arrives.
        EtceteraAndroidManager.alertCancelledEvent += CancelQuit;
        EtceteraAndroidManager.alertButtonClickedEvent += OnQuitButtonClicked;

        EtceteraAndroid.showAlert ("Quit Spirit Animals", "Are you sure you want to quit Spirit Animals?", "YES", "NO");
    }

    private void OnQuitButtonClicked( string buttonText )
    {
        EtceteraAndroidManager.alertCancelledEvent -= CancelQuit;
        EtceteraAndroidManager.alertButtonClickedEvent -= OnQuitButtonClicked;

        // This matches the positive button label passed to showAlert.
        if(buttonText == "YES")
        {
            Application.Quit();
        }
    }

    private void CancelQuit()
    {
        EtceteraAndroidManager.alertCancelledEvent -= CancelQuit;
        EtceteraAndroidManager.alertButtonClickedEvent -= OnQuitButtonClicked;
    }
}
