using UnityEngine;

public class IOSMemoryManager : MonoBehaviour {
	
	public static event System.Action e_LowMemoryWarningReceived;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Public so the native side can reach it by method name with a message; the listeners run on
	/// that call.
	/// </summary>
	public void ReceivedMemoryWarning (string message)
	{
		Debug.Log ("Memory Manager RECEIVED LOW MEMORY WARNING: " + message);
		
		if (e_LowMemoryWarningReceived != null)
		{
			e_LowMemoryWarningReceived.Invoke();
		}
	}
}
