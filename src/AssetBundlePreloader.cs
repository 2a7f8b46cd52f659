using UnityEngine;

public class AssetBundlePreloader : MonoBehaviour 
{
	/// <summary>
	/// Name of the bundle to preload. Start does nothing with it.
	/// </summary>
	public string	m_AssetBundleNameToPreload;
	
	// Use this for initialization
	void Start ()
	{
	
	}
}
