using UnityEngine;

/// <summary>
/// Next-page button; it must sit under the current page, whose PageActivator is read from the
/// parent.
/// </summary>
[RequireComponent(typeof(Collider))]
public class ChangePageButtonClick : MonoBehaviour
{
	public GameObject page;

	private PageActivator currentPageActivator;
	private PageActivator nextPageActivator;
	
	void Start ()
	{
		// grab page activator scripts for current and next page
		currentPageActivator = transform.parent.GetComponent<PageActivator>();
		nextPageActivator = page.GetComponent<PageActivator>();
	}
	
	void OnClick ()
	{
		// set page to active and close parent page
		nextPageActivator.SetActive(true);
		currentPageActivator.SetActive(false);
	}
}
