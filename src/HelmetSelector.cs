/*
 * When refresh is set, replaces current with the prefab at index, placed under the same parent
 * with a reset local transform.
 */
using UnityEngine;

public class HelmetSelector : MonoBehaviour 
{   
	public GameObject[] prefabs;
	public GameObject current;
	public int index;
	public bool refresh;
  
	void Start () 
	{
	
	}
	

	void Update () 
	{

		if(refresh)
		{
			if(index < prefabs.Length)
			{
				GameObject GO = Instantiate(prefabs[index]) as GameObject;
				GO.transform.parent = current.transform.parent;
				GO.transform.localPosition = Vector3.zero;
				GO.transform.localEulerAngles = Vector3.zero;
				GO.transform.localScale = Vector3.one;

				DestroyImmediate(current);

				current = GO;
			}

			// Cleared even when index is past the end and no swap happened.
			refresh = false;
		}
	}
}
