/*
 * When OnClick is called, loads the level again by the name of the level currently loaded.
 */
using UnityEngine;

public class ResetLevel : MonoBehaviour
{
	void OnClick()
	{
		JALVIBEXApplication.LoadLevel(JALVIBEXApplication.loadedLevelName);
	}
}
