/*
 * Shows a loading popup by filling its title and body labels and activating it; Close hides it
 * again.
 */
using UnityEngine;

public class LoadingPopup : MonoBehaviour
{
	public UILabel m_Title;
	public UILabel m_Body;
	
	public void Initialise(string a_Title, string a_Body)
	{
		m_Title.text = a_Title;
		m_Body.text = a_Body;
		
		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
