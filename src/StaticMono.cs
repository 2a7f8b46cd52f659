using UnityEngine;

/// <summary>
/// One persistent object that runs coroutines for static code and for objects that may be
/// destroyed before their coroutine ends. Created on first use and kept across scene loads.
/// </summary>
public class StaticMono : MonoBehaviour
{
    private static StaticMono m_Instance = null;

    /// <summary>
    /// Returns null once the application is quitting, as no new object is made then.
    /// </summary>
    public static StaticMono GetInstance()
    {
        if (m_Instance == null && !StaticMonoBehaviourEvents.m_IsApplicationQuitting)
        {
            GameObject l_OBJ = new GameObject("StaticMono");
            DontDestroyOnLoad(l_OBJ);
            m_Instance = l_OBJ.AddComponent<StaticMono>();
        }

        return m_Instance;
    }
}
