/*
 * Setting refresh swaps the current sword for a new instance of prefabs[index], placed under the
 * same parent with zero local position and rotation and unit scale; the flag clears even when
 * index is out of range.
 */
using UnityEngine;

public class SwordSelector : MonoBehaviour 
{

	public GameObject[] prefabs;
	public GameObject current;
	public int index;
	public bool refresh;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if (refresh)
		{
			// change sword
			if (index < prefabs.Length)
			{	
				GameObject myObj = ((GameObject)Instantiate(prefabs[ index ]));
				myObj.transform.parent = current.transform.parent;
				myObj.transform.localPosition = Vector3.zero;
				myObj.transform.localEulerAngles = Vector3.zero;
				myObj.transform.localScale = Vector3.one;
				DestroyImmediate(current);
				current = myObj;
			}
			
			refresh = false;
		}
	}

}
