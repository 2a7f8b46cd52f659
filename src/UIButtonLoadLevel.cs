/*
 * On click, loads m_LevelToLoad through a blank scene, or directly when that option is off; a shop
 * button always goes through blank and raises a shared static flag.
 */
using UnityEngine;

public class UIButtonLoadLevel : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance rather than set per button.
    /// </summary>
    public static bool m_ShopButtonPressed = false;

    public bool m_ShopButton = false;
    public string m_LevelToLoad;
    public bool m_LoadThroughBlankScene = true;
	
	void OnClick ()
    {
        if (m_ShopButton)
        {
            m_ShopButtonPressed = true;
            JALVIBEXApplication.LoadLevelThroughBlank(m_LevelToLoad);
        }
        else if (m_LoadThroughBlankScene)
        {
            JALVIBEXApplication.LoadLevelThroughBlank(m_LevelToLoad);
        }
        else
        {
            JALVIBEXApplication.LoadLevel(m_LevelToLoad);
        }
    }
}
