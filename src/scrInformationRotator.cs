/*
 * Moves a label through infoStrings, wrapping to the start, once every three OnBecameVisible
 * calls. The counter goes 3, 2, 1 (text changes here), 0, and the next OnBecameInvisible resets it
 * to 3.
 */
using UnityEngine;

public class scrInformationRotator : MonoBehaviour 
{
	public UILabel label;
	public string[] infoStrings;	
	
	private int index;
	private int changeText = 3;

	void OnBecameInvisible()
	{
		if( changeText == 0 )
			changeText = 3;
	}
	
	void OnBecameVisible()
	{
		if( changeText > 0 )
		{
			changeText--;
			if( changeText == 1)
			{
				if( index < infoStrings.Length ) {
					label.text = infoStrings[ index ];
					index++;
					
					if( index >= infoStrings.Length )
						index = 0;
				}
			}
		}
	}
}
