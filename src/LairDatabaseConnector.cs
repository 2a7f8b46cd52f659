using UnityEngine;

/// <summary>
/// Carries no behaviour; both Unity callbacks are empty.
/// </summary>
public class LairDatabaseConnector : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
} // End of LairDatabaseConnector() ---------------------------
