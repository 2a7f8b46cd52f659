/*
 * Loads the named level on click; a null or empty name does nothing.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Load Level On Click")]
public class LoadLevelOnClick : MonoBehaviour
{
	public string levelName;

	private void OnClick()
	{
		if (!string.IsNullOrEmpty(this.levelName))
		{
			JALVIBEXApplication.LoadLevel(this.levelName);
		}
	}
}
