using UnityEngine;

//keeps the one instance of T in the scene; unlike MonoBehaviourSingletonPersistent it never creates one
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T m_Instance;

    public static T Instance
    {
        get
        {
            // Null while no object of T is awake or in the scene, so callers check before use.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }

            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        //the first instance to wake becomes the static instance; later ones leave it as it is
        if (m_Instance == null || m_Instance == this)
        {
            m_Instance = this as T;
        }
    }
}
