/*
 * On the first Update after Start, loads the level named levelToLoad once, guarded by loaded;
 * DoBtnPress requests the same level again.
 */
using UnityEngine;

public class scrLoadLevelAuto : MonoBehaviour
{
	public string levelToLoad;
	public string iPadLevelToLoad;
	
	protected bool loaded;
	
	void Start()
	{
		loaded = false;
	}
	
	void Update()
	{
		if(!loaded) {
			JALVIBEXApplication.LoadLevel(levelToLoad);
			loaded = true;
		}
	}
	
	void DoBtnPress()
	{
		JALVIBEXApplication.LoadLevel(levelToLoad);
	}
}
