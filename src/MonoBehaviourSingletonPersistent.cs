using UnityEngine;

//auto creates an instance of the object if one is not already instantiated
public class MonoBehaviourSingletonPersistent<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour
{
    public new static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }

            //Do not create a new instance after the application has quit due to delete conditions
            //from OnApplicationQuit() event, as is occurring with SpiritAnimalsDatabaseData inside
            //GameAPI.OnApplicationQuit
            if (m_Instance == null && !StaticMonoBehaviourEvents.m_IsApplicationQuitting)
            {
                //Auto instantiate new persistent - if we hit this code our singleton will not work as a persistent for the duration of our application
                GameObject l_OBJ = new GameObject(typeof(T) + "_AutoCreated");
                // AddComponent runs Awake at once, which registers this as the instance and marks
                // it persistent.
                m_Instance = l_OBJ.AddComponent<T>();
            }

            return m_Instance;
        }
    }

    protected override void Awake()
    {
        // Called before the duplicate check; duplicates are destroyed below.
        DontDestroyOnLoad(gameObject);

        //if this is the first instance make this static object the static instance otherwise destroy the child-object
        if (this is T)
        {
            if (m_Instance == null || m_Instance == this)
            {
                m_Instance = this as T;
            }
            else
            {
                // The duplicate is logged and destroyed, and m_Instance keeps the first
                // object.
                Debug.LogError("An instance of type [" + typeof(T) + "] already exists, and you are trying to create another one on Object [" + name + "].", m_Instance);
                Destroy(gameObject);
            }
        }
        else
        {
            Debug.LogError("MonoBehaviourSingletonPersistent has been initialised for type [" + GetType() + "], but the instance is for type [" + typeof(T) + "].");
        }
    }
}
