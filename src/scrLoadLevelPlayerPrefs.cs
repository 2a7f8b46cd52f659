/*
 * On DoBtnPress, loads the level index stored under the LevelToLoad PlayerPrefs key, or 2 when
 * none is stored.
 */
using UnityEngine;

public class scrLoadLevelPlayerPrefs : MonoBehaviour
{
	public int levelToLoad;
	
	void Start()
	{
	}
	
	void Update()
	{
		
	}
	
	void DoBtnPress()
	{
		JALVIBEXApplication.LoadLevel(PlayerPrefs.GetInt("LevelToLoad", 2));
	}
}
