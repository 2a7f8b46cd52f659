using UnityEngine;

public class CharacterDeletion : MonoBehaviour 
{
	public string m_DeleteString = "DELETE";

	/// listens for the word "delete" to be entered into keyboard before allowing character deletion.
	void OnSubmit(string a_InputString)
	{
		// Case-sensitive exact match: "delete" does not match "DELETE".
		if (a_InputString == m_DeleteString)
		{
			Debug.Log("Delete Character...");
		}
	}
}
