/*
 * Handles the sign-in panel. The typed credentials go to the server in a login request, and a
 * successful reply is copied into CurrentUser and CorePersistent. After that the scene changes,
 * or, when m_PreventSceneChange is set, the panel just closes. Adult accounts are rejected even
 * when the server accepts them, and every failure shows a reason on the error label and clears the
 * password. The panel also opens the forgot-password screen and hands it the add-books panel state
 * to restore, sends registration through the age checker, and can set up a guest account instead
 * of logging in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MMLogInScreen : MonoBehaviour {

	#region Member Variables

	public UIInput m_UserNameInput;
	public UIInput m_PasswordInput;
	public UILabel m_ErrorLabel;
	public MMRegistrationScreen m_RegistrationScreen;
	public MMForgotPasswordScreen m_ForgotPasswordScreen;
	public MMAgeChecker m_AgeChecker;
	public GameObject m_AddBooksParent;
	/// <summary>
	/// When true, a successful login or the guest choice only hides this panel instead of loading
	/// another scene.
	/// </summary>
	public bool m_PreventSceneChange = false;

	#endregion

	#region General

	private void OnEnable() {
		m_ErrorLabel.gameObject.SetActive(false);
		AppMeasurementBinding.SpiritAnimals_Mobile_SignInPage();
	}

	private void Start() {
		// Clear inputs each time we open this screen
		ResetFields();
	}

	public void ResetFields() {
		m_UserNameInput.ClearInput();
		m_PasswordInput.ClearInput();
	}

	#endregion

	#region Button Callbacks

	public void LogInPressed() {

		m_ErrorLabel.gameObject.SetActive(false);

		// Log in
		MainMenuManager.Instance.m_LoadingPopup.Initialise("Logging in", "Attempting to log in, please wait...");
		// The loading popup opened above is hidden in OnLoginResponse on every path, either
		// directly or through LoginFailed.
		JALVIBEXServerManager.LoginRequest(m_UserNameInput.text, m_PasswordInput.text, OnLoginResponse);
	}

	private void OnLoginResponse(bool a_Success, ServerResponse a_Response) {
		if (a_Success) {

			// Guest status is cleared before the adult check, so a rejected adult login still
			// leaves it false.
			CorePersistent.Instance.SetGuestAccountStatus(false);

			// this flag stops us from showing the popup in the same play session
			RegisterGuestAccountPopup.ResetFlag_HasShownPopupThisLogin();

			// reset max level popup flag
			QuestGUI.ResetFlag_HasShownGuestMaxLevelPopupThisLogin();

			if (a_Response.m_ResponseDict != null
				&& a_Response.m_ResponseDict.ContainsKey("user"))
			{
				Dictionary<string, object> _UserData = a_Response.m_ResponseDict["user"] as Dictionary<string, object>;
				if (_UserData != null && _UserData.ContainsKey("account_type"))
				{
					string _AccountType = _UserData["account_type"] as string;
					// Lower-cased first, so "Adult" or "ADULT" are rejected as well.
					if (_AccountType.ToLower() == "adult")
					{
						LoginFailed("You can't play this game as an adult user.");
						return;
					}
				}
			}

			// The next bit is pretty naughty, but it's the cleanest
			// way of getting this stuff working. Basically, CurrentUser
			// will handle setting it's stuff itself, and then a nice clean
			// copy of all the stuff we care about will be written in CurrentUser
			// to be used easily and quickly by the GameCode.
			CurrentUser.instance.OnLoginSuccessHandler(a_Response.m_ResponseDict);
			MainMenuManager.Instance.HideLoadingPopup();
			Debug.Log("Finished getting your login details for login! Details are: [" + CurrentUser.instance.Username + "], id = [" + CurrentUser.instance.Id + "].");
			CorePersistent.Instance.m_WebBuildUsername = CurrentUser.instance.Username;
			// These values come from what CurrentUser parsed out of the reply, so they must be set
			// after OnLoginSuccessHandler.
			CorePersistent.Instance.SetUsername(CurrentUser.instance.Username);
			CorePersistent.Instance.SetUserID(CurrentUser.instance.Id);
			CorePersistent.Instance.SetToken(CurrentUser.instance.Token);
			CorePersistent.Instance.m_iOSLoggedIn = true;

			// iOS specific
			SecurePlayerPrefs.SetString("iOSUserName", m_UserNameInput.text);
			SecurePlayerPrefs.SetString("iOSPassWord", m_PasswordInput.text);

			// Update user info
			MainMenuManager.Instance.SetupUserInfo();
			
			// Change scene
			if (!m_PreventSceneChange) {
				Helper.LoadCharacterSelectionScene();
			}
			else {
				gameObject.SetActive(false);
			}

			// Can't set user volume before login is received; 
			// so do it now if changed prior to login and not from cookie
			if(AudioHelper.IsVolumeNonConform)
			{
					// Settings go to the server for registered accounts and to the local save for
					// guests.
					if(!CorePersistent.Instance.IsGuestAccount)
					{
						JALVIBEXServerManager.UpdateProfileSettings(PlayerSettingsLoader.instance.SettingsToJSON(), null);
					}
					else
					{
						JALVIBEXLocalSaveManager.UpdateProfileSettings(PlayerSettingsLoader.instance.SettingsToJSON(), null);
					}
			}

			// replace cookie
			CorePersistent.Instance.ResetHeartbeatTimer();		
		}
		else {
				// The default reason, kept when the reply has no usable error list.
				string _Reason = "Username or password is incorrect.";

				// A failed cast or an empty error array is caught and ignored, which leaves the
				// default reason.
				try {
					if ((a_Response.m_ResponseDict != null) && (a_Response.m_ResponseDict.ContainsKey("errors"))) {
						string[] _Errors = (string[])a_Response.m_ResponseDict["errors"];
						string _Response = _Errors[0];

						// An invalid-credentials message keeps the default reason, and any other
						// first error is shown as it stands.
						if( !_Response.Contains("Invalid credentials."))
						{
							_Reason = _Response;
						}
					}
				}
				catch {

				}

		    LoginFailed (_Reason);
		}
	}

	private void LoginFailed(string a_Reason) {
		MainMenuManager.Instance.HideLoadingPopup();
		Debug.Log("Log in failed! Reason: " + a_Reason);

		// Only the password is cleared, so the username stays filled in for a retry.
		m_PasswordInput.ClearInput();
		m_ErrorLabel.text = a_Reason;
		m_ErrorLabel.gameObject.SetActive(true);
	}

	public void ForgotPressed() {
		gameObject.SetActive( false);

		// Read before the panel is hidden, so the forgot-password screen can restore the original
		// state when it closes.
		bool _AddBooksParentState = m_AddBooksParent.activeSelf;

		m_AddBooksParent.SetActive( false);

		m_ForgotPasswordScreen.gameObject.SetActive( true );

		// stash these bools for close/restore
		m_ForgotPasswordScreen.m_bAddBooksParentLastState = _AddBooksParentState;
	}

	public void RegisterPressed() {
		// The age gate comes first: passed (now or before), the registration screen opens.
		m_AgeChecker.ShowAgeChecker(m_RegistrationScreen.Initialise, null);
	}

	public void ClosePressed() {
		gameObject.SetActive(false);

		// When registering from the about-the-books flow, the password stays and the menu does not
		// revert.
		if (!AboutTheBooks.m_IsRegisteringFromAboutTheBooks) {
			m_PasswordInput.ClearInput();
            MainMenuManager.Instance.AttemptRevertToInitialScreen();
		}
	}
	
	public void ContinueAsGuest() {
        // Ensure no login stuff is hanging around
        CurrentUser.instance.ResetInstance();
        // Clears both the user and the persisted player data, so nothing from an earlier login
        // carries into the guest session.
        PersistentPlayerData.m_PlayerData.ResetInstance();

        RegisterGuestAccountPopup.ResetFlag_HasShownPopupThisLogin();

        // reset max level popup flag
        QuestGUI.ResetFlag_HasShownGuestMaxLevelPopupThisLogin();

        // Set up account stuff
        SetupGuestAccount();

        // Setup user info in case it matters
        MainMenuManager.Instance.SetupUserInfo();

		if (!m_PreventSceneChange) {
				JALVIBEXApplication.LoadLevelThroughBlank("scCharacterCustomiser");
		}
		else {
			gameObject.SetActive(false);
			// The loading popup is hidden here only on the path that skips the scene change.
			MainMenuManager.Instance.HideLoadingPopup();
		}
	}
	
	public void SetupGuestAccount() {

        // The same placeholder string fills the username, ID and token, and the guest flag marks
        // the session.
        CorePersistent.Instance.SetUsername("Guest Account");
        CorePersistent.Instance.SetUserID("Guest Account");
        CorePersistent.Instance.SetToken("Guest Account");
		CorePersistent.Instance.SetGuestAccountStatus(true);
	}

	#endregion
}
