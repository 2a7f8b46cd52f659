/*
 * Publishes this object's Light as the static ms_Instance from Start. A second registrant logs an
 * error and destroys the earlier light's whole GameObject. OnDestroy clears the field only when it
 * points at this object.
 */
using UnityEngine;

public class SceneLighting : MonoBehaviour
{
	public static Light ms_Instance { get; protected set; }

	static SceneLighting()
	{
		ms_Instance = null;
	}

	void Start()
	{
		if( ms_Instance != null )
		{
			Debug.LogError( "SceneLighting.Start() : An instance of main scene light already exists! Destroying the old instance & overriding with the new..." );

			Destroy( ms_Instance.gameObject );
			ms_Instance = null;
		}

		// Without a Light, ms_Instance stays null even after the old one was destroyed.
		Light _lightCmp = gameObject.GetComponent<Light>();

		if( _lightCmp != null )
		{
			ms_Instance = _lightCmp;
		}
	}

	void OnDestroy()
	{
		if( ms_Instance != null && ms_Instance.gameObject == gameObject )
			ms_Instance = null;
	}
}
