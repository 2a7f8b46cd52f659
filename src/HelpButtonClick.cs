using UnityEngine;

/// <summary>
/// OnClick comes from the UI event system hitting this collider.
/// </summary>
[RequireComponent(typeof(Collider))]
public class HelpButtonClick : MonoBehaviour
{

	public GameObject instructionGUI;	// gui containing all help pages
	public GameObject[] pages; 			// list of pages populated in editor
	public Collider volumeBtnOff;		// off volume toggle button
	public Collider volumeBtnOn;		// on volume toggle button
	public Collider playBtn;			// play button on main menu
	public Collider aboutBtn;			// about button
	
	// these static variables are accessed on page navigation buttons to enable/disable stuff
	public static Collider _volumeBtnOff;
	public static Collider _volumeBtnOn;
	public static Collider _playBtn;
	public static Collider _helpBtn;
	public static Collider _aboutBtn;	
	
	void Start ()
	{
		// assign static references to game objects
		_volumeBtnOff = volumeBtnOff;
		_volumeBtnOn = volumeBtnOn;
		_playBtn = playBtn;
		_aboutBtn = aboutBtn;
		_helpBtn = GetComponent<Collider>();
	}
	
	/// <summary>
	/// Locks the menu buttons, opens the help GUI and shows only the first page.
	/// </summary>
	void OnClick ()
	{
		DisableControls();
		
		// enable help pages
		instructionGUI.SetActiveRecursively(true);
		
		// runs through help pages and makes the first active
		for(var i=0; i < pages.Length; i++)
		{
			if ( i == 0 ) {
				pages[i].GetComponent<PageActivator>().SetActive(true);
			}
			else {
				pages[i].GetComponent<PageActivator>().SetActive(false);
			}
		}
	}
	
	public static void DisableControls ()
	{
		// disable starting, volume and help buttons
		_playBtn.enabled = false;
		_volumeBtnOff.enabled = false;
		_volumeBtnOn.enabled = false;
		_helpBtn.enabled = false;
		_aboutBtn.enabled = false;
	}
	
	public static void EnableControls ()
	{
		// reset to available
		_playBtn.enabled = true;
		_helpBtn.enabled = true;
		_volumeBtnOn.enabled = true;
		_volumeBtnOff.enabled = true;
		_aboutBtn.enabled = true;
	}
}
