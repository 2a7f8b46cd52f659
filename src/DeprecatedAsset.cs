/*
 * Logs an error naming this object as deprecated every two seconds while it updates.
 */
using UnityEngine;

public class DeprecatedAsset : MonoBehaviour
{
    private float m_fTimer = 0.0f;

    void Update()
    {
        if (scrTimeKeeper.Instance != null)
            m_fTimer -= scrTimeKeeper.Instance.f_realDeltaTime;
        else
            m_fTimer -= Time.deltaTime;

        // The timer starts at 0, so the first Update logs at once; it counts down by the time
        // keeper's real delta time when a time keeper exists.
        if (m_fTimer > 0.0f)
            return;

        m_fTimer = 2.0f;
        Message();
    }

    private void Message()
    {
        Debug.LogError("[" + gameObject.name + "] : This object has been deprecated and should never be used! (Is there another similar asset you should be using instead?)", gameObject);
    }
}
