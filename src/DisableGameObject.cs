/*
 * Deactivates or destroys its GameObject when enabled, depending on its flags.
 */
using UnityEngine;

public class DisableGameObject : MonoBehaviour
{
    public bool m_Disable = true;
    public bool m_Destroy = false;

    public bool m_HideOnIOS = false;
    public bool m_HideOnAndroid = false;
    public bool m_HideOnWebPlayer = false;
    public bool m_HideOnAllOtherPlatforms = false;

    void OnEnable()
    {
        // Hiding happens here when m_HideOnAndroid is set.
        if(m_HideOnAndroid == true )
            HideOrDestroyObject();
    }

    private void HideOrDestroyObject()
    {
        // SetActiveRecursively deactivates the object and its children; if both flags are set, the
        // object is also destroyed.
        if (m_Disable == true)
            gameObject.SetActiveRecursively(false);

        if (m_Destroy == true)
            Destroy(gameObject);
    }
}
