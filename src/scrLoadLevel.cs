/*
 * On DoBtnPress, loads the level at index levelToLoad through JALVIBEXApplication.
 */
using UnityEngine;

public class scrLoadLevel : MonoBehaviour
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
		JALVIBEXApplication.LoadLevel(levelToLoad);
	}
}
