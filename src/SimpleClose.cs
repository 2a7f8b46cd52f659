/*
 * Hides the assigned object, if any, when Close is invoked.
 */
using UnityEngine;

public class SimpleClose : MonoBehaviour {
	
	public GameObject m_ObjectToClose;
	
	private void Close()
	{
		if (m_ObjectToClose != null)
		{
			m_ObjectToClose.SetActive(false);
		}
	}
}
