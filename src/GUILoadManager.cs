/*
 * Loads a GUI scene additively, finds its root object by name, and hands that root's GUIDirectory
 * to listeners through a static event. LoadGUI starts the load and waits a frame; then the root is
 * found, the directory is set up and m_OnGUILoad is raised. GUIDirectory indexes its listed GUIs
 * by their runtime type for later lookups. The loaded flag and the directory are static, and Awake
 * resets them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIDirectory : MonoBehaviour
{
	public MonoBehaviour[] m_GUIs;

    /// <summary>
    /// Built by Init, which must run before either lookup.
    /// </summary>
    private Dictionary<System.Type, List<MonoBehaviour>> m_Directory;

	public void Init()
	{
        m_Directory = new Dictionary<System.Type, List<MonoBehaviour>>();

        for (int iGui = 0; iGui < m_GUIs.Length; ++iGui)
        {
            // Keys are exact runtime types, so a GUI is found only by its own class, not by a base
            // class.
            if (!m_Directory.ContainsKey(m_GUIs[iGui].GetType()))
                m_Directory.Add(m_GUIs[iGui].GetType(), new List<MonoBehaviour>());

            m_Directory[m_GUIs[iGui].GetType()].Add(m_GUIs[iGui]);
        }
	}

    public MonoBehaviour[] GetGUIsOfType<T>() where T : MonoBehaviour
    {
        System.Type t = typeof(T);
        if (m_Directory.ContainsKey(t))
        {
            // Returns a new array, or null when no GUI of that type was listed.
            return m_Directory[t].ToArray();
        }
        return null;
    }

    public T GetGUIOfType<T>() where T : MonoBehaviour
    {
        System.Type t = typeof(T);
        if (m_Directory.ContainsKey(t))
        {
            // Returns the first GUI listed for the type.
            return m_Directory[t][0] as T;
        }
        return default(T);
    }
}

public class GUILoadManager : MonoBehaviour
{
	public string m_GUISceneName;
    public string m_SceneRoot;

    public static event System.Action<GUIDirectory> m_OnGUILoad;

    public static GUIDirectory m_Directory;
	public static bool m_HasLoaded;

	private void OnDisable()
	{
        // Clears every subscriber of the static event when this manager is disabled.
        m_OnGUILoad = null;
	}

	private void Awake()
	{
        // Subscribes the dialogue manager and resets the static state, so each new manager starts
        // unloaded.
        m_OnGUILoad += adv_DialogueManager.m_DialogueManager.OnGUILoad;
		m_HasLoaded = false;
		m_Directory = null;
	}

	public void LoadGUI()
	{
		if (!m_HasLoaded)
			StartCoroutine(StartLoadingScene());
		else
			Debug.LogWarning("Tried to load GUI when it has already been loaded!");
	}
	
	private IEnumerator StartLoadingScene()
	{
		Debug.LogWarning("Trying to load GUI!");
		JALVIBEXApplication.LoadLevelAdditive(m_GUISceneName);
		
		// The additively loaded scene is given one frame before its root is looked up.
		yield return null;

        GameObject _Root = GameObject.Find(m_SceneRoot);

        if (_Root != null)
        {
            m_Directory = _Root.GetComponent<GUIDirectory>();
            if (m_Directory != null)
            {
                Debug.LogWarning("GUI Scene Loaded Successfully!");
                m_Directory.Init();
                if (m_OnGUILoad != null)
                    m_OnGUILoad(m_Directory);
                m_HasLoaded = true;
                yield break;
            }
        }

		// On failure m_HasLoaded stays false, so LoadGUI may try again.
		Debug.LogWarning("GUI Scene Failed to Load!");
	}
}
