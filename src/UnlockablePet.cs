using UnityEngine;

/// <summary>
/// Shows a locked banner until the account has at least one unlocked book; without the server, the
/// option is always unlocked.
/// </summary>
public class UnlockablePet : MonoBehaviour
{
	public GameObject m_LockedBanner;
	
    public TutorialManager m_TutorialManager;
	
	public string m_FunctionToCall;
	
	public SimplePopupDisplay m_PetLockedPopup;
	
	private void OnEnable()
	{
		// if the pet is unlocked,
        if (CorePersistent.Instance.GetNumberOfUnlockedBooks() > 0 || !Helper.IsUsingServer)
        {
            // disable pet's locked collider.
            m_LockedBanner.SetActive(false);
        }
        else
        {
            // enable pet's locked collider.
            m_LockedBanner.SetActive(true);
        }
	}
	
	/// <summary>
	/// While locked, the click only opens the popup; the tutorial message is never sent.
	/// </summary>
	private void OnClick()
	{
        // If the locked banner is active,
        if (m_LockedBanner.activeInHierarchy)
        {
            // ... show the creature locked popup.
            m_PetLockedPopup.InitPopup("Spirit Animal Locked",
                "Get any book in the Spirit Animals series and add it " +
                "to your account to unlock this option! Just click " +
                "\"Add Book or Code\" on the main page with your book in-hand.",
                "Okay", string.Empty);

            // Clicks on a locked option stop here; only unlocked ones reach the SendMessage call
            // below.
            return;
        }

		//Don't check if we have any userbooks - if the pet is unlocked, it shouldn't have a locked banner.
		//send our response
		m_TutorialManager.SendMessage(m_FunctionToCall);
	}
}
