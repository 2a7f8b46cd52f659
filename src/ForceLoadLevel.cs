using UnityEngine;

public class ForceLoadLevel : MonoBehaviour {
    void Start()
    {
        LoadingScreen.ForciblyHideLoadingScreen();
    }
	// Update is called once per frame
	void Update () {
        
	}
}
