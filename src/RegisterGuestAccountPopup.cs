/*
 * Drives a popup asking a guest to register. Open shows the root and the call-to-action node,
 * stores one-shot handlers for the two buttons, and sets a static flag that stays set until
 * ResetFlag_HasShownPopupThisLogin clears it. Each button handler takes its callback, clears both,
 * then runs it. If no register callback was given, the register button instead flags
 * MainMenuManager to upgrade the guest and loads scMainMenu through JALVIBEXApplication.
 */
using UnityEngine;
using System;

public class RegisterGuestAccountPopup : MonoBehaviourSingleton<RegisterGuestAccountPopup>
{
    #region Unity Inspector Connections
	//---------------------------------------------------------------------------------------------
	#region Header: RegisterAccountPopup
	[Header("RegisterAccountPopup")]
	[SerializeField] private GameObject m_Root = null;
	[SerializeField] private GameObject m_CallToAction_Root = null;
	[SerializeField] private UILabel m_CallToAction_MessageText = null;
	/// <summary>
	/// Filled in Start from the label's inspector text, so it can be restored after an override.
	/// </summary>
	private string m_CallToAction_DefaultBodyText = "";
	#endregion // Header: RegisterAccountPopup
	//---------------------------------------------------------------------------------------------
    #endregion // Unity Inspector Connections

    public static bool HasShownPopupThisLogin { get { Debug.LogError("HasShownPopupThisLogin: [" + m_HasShownPopupThisLogin + "]"); return m_HasShownPopupThisLogin; } }
    /// <summary>
    /// Static, so it survives scene loads and is shared by every instance.
    /// </summary>
    private static bool m_HasShownPopupThisLogin = false;

    public static void ResetFlag_HasShownPopupThisLogin()
    {
        m_HasShownPopupThisLogin = false;
    }

    //---------------------------------------------------------------------------------------------
    #region Events
	private event Action m_OnRegisterNowClickedE;
	private void OnRegisterNowClickedE()
	{
		// Copied before clearing so both handlers belong to a single Open; a callback that reopens
		// the popup registers fresh ones that are not wiped afterwards.
		Action OnClickCallbackLocal = this.m_OnRegisterNowClickedE;
		ClearOnClickedCallbacks();

		if (OnClickCallbackLocal != null)
		{
			OnClickCallbackLocal();
		}
		else
		{
            MainMenuManager.m_UpgradeGuestToFullAccountOnStart = true;
            JALVIBEXApplication.LoadLevelThroughBlank("scMainMenu");
		}
	}

	private event Action m_OnNotNowClickedE;
	private void OnNotNowClickedE()
	{
		Action OnClickCallbackLocal = this.m_OnNotNowClickedE;
		ClearOnClickedCallbacks();

		if (OnClickCallbackLocal != null) OnClickCallbackLocal();
	}

	private void ClearOnClickedCallbacks()
	{
		m_OnRegisterNowClickedE = null;
		m_OnNotNowClickedE = null;
	}

    #endregion // Events
	//---------------------------------------------------------------------------------------------

    //---------------------------------------------------------------------------------------------
    #region Properties
    public bool Active
    {
		get { return this.m_Root.activeSelf; }
		private set
		{
			// Skips SetActive when the root is already in the requested state.
			if (this.Active == value) return;
			this.m_Root.SetActive(value);
		}
    }
    #endregion // Properties
    //---------------------------------------------------------------------------------------------

	//---------------------------------------------------------------------------------------------
	#region Init
    // Standard Unity defaults
    //---------------------------------
    private void Start()
	{
        m_CallToAction_DefaultBodyText = m_CallToAction_MessageText.text;

		// Passing null hides the call-to-action node, since null never equals it.
		this.ActivateNode(null);
		this.Active = false;
	}
    #endregion // Init
	//---------------------------------------------------------------------------------------------

    //---------------------------------------------------------------------------------------------
    #region Public Methods
	public void Open(Action a_OnRegisterNowClicked = null, Action a_OnNotNowClicked = null, string a_OverrideText = null)
	{
		// A second Open while shown is ignored, along with its callbacks and text.
		if (this.Active) return;

		this.Active = true;

		this.m_OnRegisterNowClickedE = a_OnRegisterNowClicked;
		this.m_OnNotNowClickedE = a_OnNotNowClicked;

        CallToAction_ShowWindow(a_OverrideText);
	}

	public void Close()
	{
		this.Active = false;
	}

    #endregion // Public Methods
	//---------------------------------------------------------------------------------------------

    //---------------------------------------------------------------------------------------------
    #region Private Methods
	private void ActivateNode(GameObject a_Node)
	{
		// Shows only the node passed in; the call-to-action root is the one node this method
		// handles.
		this.m_CallToAction_Root.SetActive(a_Node == this.m_CallToAction_Root);
	}
    #endregion // Private Methods
	//---------------------------------------------------------------------------------------------

    //---------------------------------------------------------------------------------------------
    #region CallToActionNode
    private void CallToAction_ShowWindow(string a_OverrideText = null)
    {
		this.ActivateNode(this.m_CallToAction_Root);

        // A null or empty override falls back to the default text captured in Start.
        if (!string.IsNullOrEmpty(a_OverrideText))
        {
            m_CallToAction_MessageText.text = a_OverrideText;
        }
        else
        {
            m_CallToAction_MessageText.text = m_CallToAction_DefaultBodyText;
        }

        m_HasShownPopupThisLogin = true;
	}

    /// <summary>
    /// Register leaves the popup open, while Later closes it before the callback, so that callback
    /// may call Open again.
    /// </summary>
    public void CallToAction_RegisterNowPressed() { OnRegisterNowClickedE(); }
    public void CallToAction_RegisterLaterPressed() { this.Close(); OnNotNowClickedE(); }
    #endregion // CallToActionNode
	//---------------------------------------------------------------------------------------------
}
