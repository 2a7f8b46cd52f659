using UnityEngine;

public class scrHintRotator : MonoBehaviour {

	public UILabel[] englishHints;
	
	private int index;
	private int indexOld = -1;
	
	// Use this for initialization
	void OnEnable () {
		// Moves to the next hint each time the object is enabled, wrapping to 0. An empty array
		// divides by zero.
		index = (index+1)%englishHints.Length;

	}
	
	// Update is called once per frame
	void Update ()
	{
		// The hint objects are only toggled when the index has changed since the last frame.
		if (index != indexOld)	
		{
			for (int i = 0; i < englishHints.Length; i++)
			{
				englishHints[i].gameObject.SetActiveRecursively(false);	
			}

			englishHints[index].gameObject.SetActiveRecursively(true);	
			indexOld = index;
		}
	}
}
