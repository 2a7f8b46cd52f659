/*
 * Loads the scene named in the inspector field as soon as Start runs.
 */
using UnityEngine;

public class LoadSceneOnStart : MonoBehaviour
{
    public string m_LevelToLoad;

    #region Monobehaviours

    private void Start()
    {
        JALVIBEXApplication.LoadLevel(m_LevelToLoad);
    }

    #endregion
}
