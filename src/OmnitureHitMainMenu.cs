/*
 * Sends the main-menu-loaded analytics event once per run; the static flag blocks later starts.
 */
using UnityEngine;

public class OmnitureHitMainMenu : MonoBehaviour
{
    static bool m_FirstTime = true;

    void Start ()
    {
        if (m_FirstTime)
        {
            m_FirstTime = false;

            AppMeasurementBinding.SpiritAnimals_MainMenu_Loaded();
        }
    }
}
