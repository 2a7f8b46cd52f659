using UnityEngine;

/// <summary>
/// The About the Books screen: its book buttons open the store page of the book.
/// </summary>
public class AboutTheBooks : MonoBehaviour
{
	/// <summary>
	/// True while the log-in and registration screens were opened from this screen, so closing
	/// them does not bring back the main menu's initial screen.
	/// </summary>
	public static bool m_IsRegisteringFromAboutTheBooks = false;

	/// <summary>
	/// iPhone builds open the iBooks page, every other platform the Google Play Books page.
	/// </summary>
	public void ClickedBook1()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			AppleiBooksLinkHelper.ShowiBooksPage(Constants.IBOOKS_BOOK1_ID, Constants.IBOOKS_BOOK_1_LINK);
		}
		else
		{
			Application.OpenURL(Constants.GOOGLE_BOOK_1_LINK);
		}
	}
}
