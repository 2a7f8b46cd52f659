/*
 * Stores an app name and ID, and only checks for iPhone at start.
 */
using UnityEngine;

public class scrAskReview : MonoBehaviour
{
	public string appName;
	public string appID;


	void Start()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{

		}
	}
}
