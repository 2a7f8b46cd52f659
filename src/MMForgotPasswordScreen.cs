/*
 * Drives a password-recovery flow across three panels, a username/email form, a secret-question
 * form and a success panel, with only one active at a time. Submitting the form calls the server.
 * Its reply either ends at the success panel, switches to the secret question, or shows an error.
 * The answer is sent with the username stored at the first submit, and a reply carrying the
 * password shows it on the success panel. Closing restores the add-books panel state that the
 * opener stashed in m_bAddBooksParentLastState.
 */
using System;
using UnityEngine;

public class MMForgotPasswordScreen : MonoBehaviour {

	#region ActionHandling

	/// <summary>
	/// Invoked once on close and then cleared, so a subscriber must register again each time the
	/// screen opens.
	/// </summary>
	public event Action m_OnClose;

	#endregion

	#region Member Variables

	// Shared
	public UILabel m_ErrorLabel;

	// Input screen
	public GameObject m_StandardForgotPasswordParent;
	public UIInput m_UsernameInput;
	public UIInput m_EmailInput;

	// Secret Question
	public GameObject m_SecretQuestionParent;
	public UILabel m_QuestionLabel;
	public UIInput m_AnswerInput;

	// Success screen
	public GameObject m_SuccessParent;
	public UILabel m_SuccessLabel;

	// Working
	private string m_EnteredUsername;
	/// <summary>
	/// Set before each server request and cleared in every response branch. While it is true,
	/// further submit presses send nothing.
	/// </summary>
	private bool m_ServerCallInProgress;
	public GameObject m_AddBooksParent;
	/// <summary>
	/// Whether the add-books panel was active before this screen opened. The opener sets it, and
	/// ClosePressed restores it.
	/// </summary>
	public bool m_bAddBooksParentLastState;

	#endregion

	#region General

	/// <summary>
	/// Each activation starts at the standard form with empty inputs and no error showing.
	/// </summary>
	private void OnEnable() {
		// Reset fields
		m_UsernameInput.ClearInput();
		m_EmailInput.ClearInput();
		m_AnswerInput.ClearInput();
		HideErrorLabel();
		ShowStandardForgotPassword();
	}

	private void OnCloseEvent() {
		if (m_OnClose != null) {
			m_OnClose();
		}
		m_OnClose = null;
	}

	#endregion

	#region Screen-Specific Logic

	private void HideErrorLabel() {
		m_ErrorLabel.gameObject.SetActive(false);
	}

	private void ShowErrorLabel(string a_Error) {
		m_ErrorLabel.text = a_Error;
		m_ErrorLabel.gameObject.SetActive(true);
	}

	public void ShowStandardForgotPassword() {
		m_StandardForgotPasswordParent.SetActive(true);
		m_SecretQuestionParent.SetActive(false);
		m_SuccessParent.SetActive(false);
	}

	public void ShowSecretQuestionForgotPassword() {
		m_StandardForgotPasswordParent.SetActive(false);
		m_SecretQuestionParent.SetActive(true);
		m_SuccessParent.SetActive(false);
	}

	public void ShowSucessScreen(string a_SuccessMessage) {
		m_StandardForgotPasswordParent.SetActive(false);
		m_SecretQuestionParent.SetActive(false);
		m_SuccessParent.SetActive(true);
		m_SuccessLabel.text = a_SuccessMessage;
	}

	#endregion

	#region Button Callbacks

	private void SubmitPressed() {
		// Proceeds when at least one field is filled. The error appears only when both are empty.
		if (string.IsNullOrEmpty(m_UsernameInput.text) == false
		    || string.IsNullOrEmpty(m_EmailInput.text) == false) {

			HideErrorLabel();

			// Stored for the secret-question request, which sends this value rather than reading
			// the input again.
			m_EnteredUsername = m_UsernameInput.text;

			if (!m_ServerCallInProgress) {
				m_ServerCallInProgress = true;
				JALVIBEXServerManager.ForgotMyPassword(m_UsernameInput.text, m_EmailInput.text, OnForgotPasswordResponse);
			}

		} else {
			ShowErrorLabel("You must enter your username and email.");
		}
	}

	private void OnForgotPasswordResponse(bool a_Success, ServerResponse a_Response) {
		if (a_Success) {

			m_ServerCallInProgress = false;
			HideErrorLabel();

			// A reply with no dictionary means the details were sent, so the flow ends at the
			// success panel.
			if (a_Response.m_ResponseDict == null) {
				// account isn't under question
				ShowSucessScreen("Your username and password have been emailed to you.");
			}
			else if (a_Response.m_ResponseDict.ContainsKey("question")) {
				// The question step needs a username, so an email-only request stops here and the
				// form stays up.
				if (string.IsNullOrEmpty(m_EnteredUsername)) {
					ShowErrorLabel("Please enter your username to answer your secret question.");
					return;
				}
				// we have the question back, yo.
				string _Question = (string)a_Response.m_ResponseDict["question"];
				m_QuestionLabel.text = _Question;
				ShowSecretQuestionForgotPassword();
			}
			else {
				ShowErrorLabel("An error occured. Please try again later.");
			}

		} else {
			// A failed request returns to the standard form so the user can correct the username
			// or email.
			m_ServerCallInProgress = false;
			ShowStandardForgotPassword();
			ShowErrorLabel("No account exists which matches the supplied username and email address. Please try again.");
			Debug.LogError("Error with forgot password repsonse. Error: " + a_Response.m_Error);
		}
	}

	private void SecretQuestionSubmitPressed() {

		string _Answer = m_AnswerInput.text;

		if (!string.IsNullOrEmpty(_Answer)) {
			if (!m_ServerCallInProgress) {
				m_ServerCallInProgress = true;
				JALVIBEXServerManager.ForgotMyPasswordSecretQuestion(m_EnteredUsername, _Answer, OnSecretQuestionResponse);
			}
		}
		else {
			ShowErrorLabel("Please answer the question above.");
		}

	}

	private void OnSecretQuestionResponse(bool a_Success, ServerResponse a_Response) {
		if (a_Success) {

			m_ServerCallInProgress = false;
			HideErrorLabel();

			if (a_Response.m_ResponseDict == null) {
				// account isn't under question
				ShowSucessScreen("Your username and password have been emailed to you.");
			}
			else if (a_Response.m_ResponseDict.ContainsKey("question")) {
				// we have the question back, yo.
				string _Question = (string)a_Response.m_ResponseDict["question"];
				// A reply with another question keeps the secret-question panel up with the new
				// text.
				m_QuestionLabel.text = _Question;
				ShowSecretQuestionForgotPassword();
			}
			else if (a_Response.m_ResponseDict.ContainsKey("password")) {
				// finally get the password
				string _Password = (string)a_Response.m_ResponseDict["password"];
				// Ends the flow by showing the username from the first submit together with the
				// returned password.
				ShowSucessScreen("Correct! Here's your account information:\n\nYour username: " + m_EnteredUsername + "\nYour password: " + _Password);
			}
			else {
				ShowErrorLabel("An error occured. Please try again later.");
			}
			
		} else {
			m_ServerCallInProgress = false;
			ShowErrorLabel("An error occured. Please try again later.");
			Debug.LogError("Error gettign secret question. Error: " + a_Response.m_Error);
		}
	}

	private void SucessSubmitPressed() {
		ClosePressed();
	}

	public void ClosePressed() {
		
		// Subscribers are notified before any panel changes, and the handler list is then emptied.
		OnCloseEvent();
		// Restores the add-books panel only when its current state differs from the stashed one.
		if( m_AddBooksParent.activeSelf != m_bAddBooksParentLastState )
		{
			m_AddBooksParent.SetActive( m_bAddBooksParentLastState );
		}
		gameObject.SetActive(false);

		// When the add-books panel was hidden before this screen opened, the main menu's initial
		// screen is reactivated instead.
		if(!m_bAddBooksParentLastState)
		{
			MainMenuManager.Instance.m_InitialScreen.SetActive(true);
		}
	}

	#endregion

}
