/*
 * Registers an empty handler with GUILoadManager's GUI load event in Awake and removes it again in
 * OnDisable.
 */
using UnityEngine;

public class InSceneGUICamera : MonoBehaviour
{
    #region Monobehaviours
    private void Awake()
    {
        GUILoadManager.m_OnGUILoad += OnGUILoad;
    }

    private void OnDisable()
    {
        GUILoadManager.m_OnGUILoad -= OnGUILoad;
    }
    #endregion

    #region Class Functions
    public void OnGUILoad(GUIDirectory a_Directory)
    {

    }
    #endregion
}
