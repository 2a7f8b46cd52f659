/*
 * Hides or destroys its GameObject on enable when the current quality level is one that the object
 * is flagged to be hidden on.
 */
using UnityEngine;

public class DisableGameObjectQuality : MonoBehaviour
{
    public bool m_Disable = true;
    public bool m_Destroy = false;

    public bool m_HideOnLow = false;
    public bool m_HideOnMedium = false;
    public bool m_HideOnHigh = false;
    public bool m_HideOnUltra = false;

    void OnEnable()
    {
        // Each flag matches one level; for example, with m_HideOnLow and m_HideOnMedium set, the
        // object goes away on Low or Medium and stays on High or Ultra.
        if ( (m_HideOnLow == true && scrQualitySelector.CurrentQualityLevel == JALVIBEXQualityLevel.Low)
            || (m_HideOnMedium == true && scrQualitySelector.CurrentQualityLevel == JALVIBEXQualityLevel.Medium)
            || (m_HideOnHigh == true && scrQualitySelector.CurrentQualityLevel == JALVIBEXQualityLevel.High)
            || (m_HideOnUltra == true && scrQualitySelector.CurrentQualityLevel == JALVIBEXQualityLevel.Ultra))
        {
            HideOrDestroyObject();
        }
    }

    private void HideOrDestroyObject()
    {
        // Disabling and destroying are separate, so both can happen.
        if(m_Disable == true)
            gameObject.SetActive(false);

        if (m_Destroy == true)
            Destroy(gameObject);
    }
}
