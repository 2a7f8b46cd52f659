/*
 * Logs an error-level message whenever this object is enabled or disabled, prefixed with its name
 * in brackets and linked to its GameObject. A null or empty message turns off that log.
 */
using UnityEngine;

public class OnEventDebugLogger : MonoBehaviour
{
    public string m_EnabledMessage = "was enabled";
    public string m_DisabledMessage = "was disabled";

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(m_EnabledMessage))
        {
            Debug.LogError("[" + name + "] " + m_EnabledMessage, gameObject);
        }
    }

    void OnDisable()
    {
        if (!string.IsNullOrEmpty(m_DisabledMessage))
        {
            Debug.LogError("[" + name + "] " + m_DisabledMessage, gameObject);
        }
    }
}
