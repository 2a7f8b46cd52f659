using UnityEngine;

public class SkyBoxActivater : MonoBehaviour {

	public Material m_SkyBoxMaterial;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Sets the skybox each time the object is enabled, so toggling between objects switches skies;
	/// a null material keeps the current one.
	/// </summary>
	void OnEnable()
	{
		if(m_SkyBoxMaterial != null)
			RenderSettings.skybox = m_SkyBoxMaterial;
	}

}
