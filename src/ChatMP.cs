/*
 * Runs an in-game chat input. The Enter key, the send button and the input's own submit all lead
 * to Submit, which cleans the typed text and starts an asynchronous content-check request. The
 * response callback either forwards the approved text to Photon chat or to the multiplayer
 * managers, or prints a coloured rejection line in the chat box. The background, buttons, label
 * and collider are shown and hidden together by ShowChatLog, HideChatLog, HideAllChat and
 * HideInputArea, and m_IsVisible tracks the result. A short cooldown follows each send, and the X
 * key switches which policy string goes with each check.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIInput))]
[AddComponentMenu("NGUI/Examples/Chat Input")]
public class ChatMP : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance returns whichever ChatMP awoke last.
	/// </summary>
	private static ChatMP m_Instance;

	/// <summary>
	/// Indexed by m_Policy, which is 0 or 1, when a message is checked.
	/// </summary>
	private static string[] CHAT_POLICY = new string[]
	{
		"Dorvilix.English.Black",
		"Dorvilix.English.White"
	};

	public const string DEFAULT_CHAT_STRING = "Type a message. Press 'Enter' to send.";

	public TweenAlpha m_TweenAlpha;

	public bool m_IsVisible;

	public UITextList textList;

	public ChatBoxManager newTextList;

	public UISlicedSprite m_Background;

	public GameObject m_SendButtonParent;

	public GameObject m_KeyboardButtonParent;

	public bool fillWithDummyData;

	public bool m_HideAll;

	private float m_TextInitialX;

	public const float TimeBetweenChatMessages = 0.1f;

	/// <summary>
	/// Counted down in Update. It is set to 0.1 after each successful send and at Start.
	/// </summary>
	private float m_ChatCooldownLeft;

	public UIInput mInput;

	public Collider m_InputCollider;

	public UILabel m_InputLabel;

	public bool m_HideInputWhenSendPressedWithEmptyText = true;

	private bool mIgnoreNextEnter;

	public GameObject m_ChatBoxBlocker;

	public OptionsButtonPopup m_OptionsPopup;

	public bool m_bHideInputOnMessageSend;

	public bool m_bHideInputOnChatLogFadeout;

	/// <summary>
	/// Index into CHAT_POLICY. It starts at 1 and flips between 0 and 1 each time X is released
	/// while the log is closed.
	/// </summary>
	private int m_Policy = 1;

	public static int m_NumMessagesSent = 0;

	public static int m_NumMessagesRejected = 0;

	/// <summary>
	/// Static, so the first-message analytics call fires once per run, not once per ChatMP
	/// instance.
	/// </summary>
	private static bool m_SentAChatMessageThisSession = false;

	public static ChatMP Instance
	{
		get
		{
			return m_Instance;
		}
	}

	private void Awake()
	{
		ChatMP.m_Instance = this;
	}

	private void Start()
	{
		this.mInput = base.GetComponent<UIInput>();
		this.m_TextInitialX = this.mInput.label.transform.position.x;
		// Because the cooldown starts running, an Enter press in the first frames goes to Submit
		// instead of opening the log.
		this.m_ChatCooldownLeft = 0.1f;
		if (this.m_ChatBoxBlocker != null)
		{
			this.m_ChatBoxBlocker.SetActive(false);
		}
		// Sends the input's own submit through the same Submit path as Enter and the send button.
		this.mInput.onSubmit = new UIInput.OnSubmit(this.HandleInputSubmit);
	}

	private void HandleInputSubmit(string a_Text)
	{
		if (this.Submit())
		{
			this.m_ChatCooldownLeft = 0.1f;
		}
	}

	public void CloseChatLogButtonPressed()
	{
		// Forcing the flag to true makes the toggle below take the hide branch. Guest accounts are
		// hidden and sent to registration either way.
		this.m_IsVisible = true;
		this.ShowChatLogButtonPressed();
	}

	public void ShowChatLogButtonPressed()
	{
		// Guests never get the chat log; they are shown the account registration popup instead.
		if (CorePersistent.Instance.IsGuestAccount)
		{
			this.HideChatLog();
			MonoBehaviourSingleton<RegisterGuestAccountPopup>.Instance.Open(null, null, null);
		}
		else if (!this.m_IsVisible)
		{
			this.ShowChatLog();
		}
		else
		{
			this.HideChatLog();
		}
	}

	private void ShowChatLog()
	{
		if (this.m_OptionsPopup != null)
		{
			this.m_OptionsPopup.HidePopup();
		}
		if (ChatBoxManager.Instance != null)
		{
			ChatBoxManager.Instance.SetChatHiddenOnNewMessageReceive(false);
			ChatBoxManager.Instance.MessagesViewed();
		}
		this.m_Background.gameObject.SetActive(true);
		this.m_SendButtonParent.SetActive(false);
		this.m_KeyboardButtonParent.SetActive(true);
		this.m_InputLabel.gameObject.SetActive(true);
		this.m_InputCollider.enabled = true;
		this.ShowChat();
		// Each opening resets the field to an empty, grey, top-left anchored input.
		this.mInput.label.pivot = UIWidget.Pivot.TopLeft;
		this.mInput.activeColor = new Color(0.6f, 0.6f, 0.6f, 1f);
		this.mInput.ClearInput();
		this.mInput.label.color = new Color(0.6f, 0.6f, 0.6f, 1f);
		this.m_IsVisible = true;
	}

	public void HideChatLog()
	{
		this.m_IsVisible = false;
		this.m_Background.gameObject.SetActive(false);
		this.m_SendButtonParent.SetActive(false);
		this.m_KeyboardButtonParent.SetActive(false);
		this.m_InputLabel.gameObject.SetActive(false);
		this.mInput.ClearInput();
		UIInput.RefreshAndUnselectPreviouslySelectedUIInput();
		this.m_InputCollider.enabled = false;
		this.newTextList.SetActive(false);
		ChatBoxManager.Instance.SetChatHiddenOnNewMessageReceive(true);
		if (ChatBoxManager.Instance != null)
		{
			ChatBoxManager.Instance.SetChatHiddenOnNewMessageReceive(true);
		}
	}

	private void Update()
	{
		bool enableChat = SettingsHelper.EnableChat;
		if (enableChat)
		{
			if (this.m_ChatCooldownLeft > 0f)
			{
				// The cooldown may go below zero; only its sign is tested.
				this.m_ChatCooldownLeft -= scrTimeKeeper.Instance.f_deltaTime;
			}
			if (!this.m_HideAll)
			{
				if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
				{
					// Enter only opens the log when the log is closed and the cooldown has run
					// out. In every other case, including a closed log with the cooldown still
					// running, Enter submits the current text.
					if (this.m_ChatCooldownLeft <= 0f && !this.m_IsVisible)
					{
						this.ShowChatLog();
					}
					else if (this.Submit())
					{
						this.m_ChatCooldownLeft = 0.1f;
					}
					this.mIgnoreNextEnter = false;
				}
				// X is only read while the log is closed, so typing x into an open field does not
				// flip the policy.
				if (enableChat && !this.m_IsVisible && Input.GetKeyUp(KeyCode.X))
				{
					// Example: m_Policy is 1, X is released, m_Policy becomes 0, and the next
					// check sends CHAT_POLICY[0].
					if (this.m_Policy == 0)
					{
						this.m_Policy = 1;
						if (MessageManager.Instance() != null)
						{
							MessageManager.Instance().Submit("CHANGE CHAT POLICY TO WHITE", false);
						}
						Debug.LogError("CHANGE CHAT POLICY TO WHITE");
					}
					else
					{
						this.m_Policy = 0;
						if (MessageManager.Instance() != null)
						{
							MessageManager.Instance().Submit("CHANGE CHAT POLICY TO BLACK", false);
						}
						Debug.LogError("CHANGE CHAT POLICY TO BLACK");
					}
				}
			}
		}
	}

	public void OpenKeyboard()
	{
		this.m_SendButtonParent.SetActive(true);
		this.m_KeyboardButtonParent.SetActive(false);
		this.mInput.MarkAsSelectedAndOpenKeyboard();
	}

	/// <summary>
	/// Hiding sets m_HideAll, which makes Update ignore Enter and X. Unhiding only clears the flag;
	/// every element stays hidden until ShowChatLog runs.
	/// </summary>
	public void HideAllChat(bool m_Hide)
	{
		if (m_Hide)
		{
			this.m_HideAll = true;
			this.m_IsVisible = false;
			this.m_Background.gameObject.SetActive(false);
			this.m_SendButtonParent.SetActive(false);
			this.m_KeyboardButtonParent.SetActive(false);
			this.m_InputLabel.gameObject.SetActive(false);
			this.m_InputCollider.enabled = false;
			this.newTextList.SetActive(false);
		}
		else
		{
			this.m_HideAll = false;
		}
	}

	public void CheckContentAndSendSA(string a_Content, string a_Sender, string a_Receiver)
	{
		if (!ChatMP.m_SentAChatMessageThisSession)
		{
			ChatMP.m_SentAChatMessageThisSession = true;
			AppMeasurementBinding.SpiritAnimals_Chat_First();
		}
		// The escaped text is what goes into the request. The callbacks unescape it from the
		// request URL when they need the typed text back.
		string escapedContent = WWW.EscapeURL(a_Content);
		Debug.LogWarning(string.Concat(new object[]
		{
			"Starting Crisp request for message from [",
			a_Sender,
			"] with message [",
			escapedContent,
			"] at time [",
			DateTime.Now.ToLongTimeString(),
			" ' ",
			DateTime.Now.Millisecond,
			"]."
		}));
		// The answer arrives later in OnCheckContentResponse. The current m_Policy picks the
		// policy string.
		JALVIBEXServerManager.CrispCheckContent("YOUR-CRISP-APP-ID", a_Sender, a_Receiver, escapedContent, ChatMP.CHAT_POLICY[this.m_Policy], new Action<bool, ServerResponse>(this.OnCheckContentResponse));
	}

	private void OnCheckContentResponse(bool a_Success, ServerResponse a_Response)
	{
		try
		{
			// A missing key or a value of the wrong type throws here, and the catch below then
			// reports the message as not sent.
			string original = a_Response.m_ResponseDict["Original"] as string;
			string filtered = a_Response.m_ResponseDict["Filtered"] as string;
			int result = (int)a_Response.m_ResponseDict["Result"];
			string error = (a_Response.m_ResponseDict["Error"] == null) ? string.Empty : (a_Response.m_ResponseDict["Error"] as string);
			Debug.Log(string.Concat(new object[]
			{
				"CRISP CHAT RESPONSE: [Original: ",
				original,
				", Filtered: ",
				filtered,
				", Result: ",
				result,
				", error: ",
				error,
				"]"
			}));
			// Result 0 means the text passed. The server's Filtered text, not the typed text, is
			// what gets sent.
			if (result == 0)
			{
				// Photon chat is used only in the courtyard scene and only outside a multiplayer
				// game lobby. Everywhere else the text goes to the gesture handler and the
				// multiplayer manager.
				bool usePhotonChat = false || Helper.InCourtyardScene();
				if (usePhotonChat && MultiplayerLobbyManager.Instance != null && MultiplayerLobbyManager.Instance.m_InAMultiplayerGameLobby)
				{
					usePhotonChat = false;
				}
				if (usePhotonChat)
				{
					if (PhotonChatManager.Instance != null)
					{
						PhotonChatManager.Instance.SendChatMessage(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId, filtered);
					}
					else
					{
						Debug.LogError("Cant send using photon chat because photonchatmanager instance is null!");
					}
				}
				else
				{
					MultiplayerGesturesManager.instance.ExecuteGestureFromChat(filtered);
					MultiplayerPhotonManager.Instance.OnChatMessage(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName, filtered);
				}
			}
			else if (!string.IsNullOrEmpty(error))
			{
				// A non-empty error takes priority over the filtered text in the rejection line.
				this.ChatMessageFiltered(error);
			}
			else
			{
				this.ChatMessageFiltered(filtered);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception parsing Crisp chat response. Exception: " + ex.Message);
			string message = string.Empty;
			// Recovers the typed text from the request's Content parameter so the user sees what
			// was not sent. For example, "...&Content=hi%20there&..." yields "hi there".
			if (a_Response.m_ServerRequest.m_WWW.url.Contains("&Content="))
			{
				string[] parameters = a_Response.m_ServerRequest.m_WWW.url.Split(new char[]
				{
					'&'
				});
				foreach (string parameter in parameters)
				{
					if (parameter.StartsWith("Content="))
					{
						string escapedValue = parameter.Replace("Content=", string.Empty);
						message = WWW.UnEscapeURL(escapedValue);
						break;
					}
				}
			}
			if (!string.IsNullOrEmpty(message))
			{
				this.ChatMessageFiltered(message);
			}
			else
			{
				this.ChatMessageFiltered(string.Empty);
			}
		}
	}

	/// <summary>
	/// Decides using only the status and Result. Sending needs a status starting with "200", a
	/// dictionary and Result 0; any other outcome, including an exception, shows the generic
	/// filtered line. The sent text is taken from the request URL, so the server's filtered text is
	/// not used here.
	/// </summary>
	private void OnCheckContentResponse_iOS(bool a_Success, ServerResponse a_Response)
	{
		bool accepted = false;
		if (a_Response.m_Status.StartsWith("200"))
		{
			try
			{
				if (a_Response.m_ResponseDict == null || !a_Response.m_ResponseDict.ContainsKey("Result"))
				{
					accepted = false;
				}
				else
				{
					int result = (int)a_Response.m_ResponseDict["Result"];
					if (result == 0)
					{
						accepted = true;
					}
				}
			}
			catch (Exception)
			{
				Debug.LogError("Exception confirming success for chat message - filtering it now.");
			}
		}
		if (accepted)
		{
			bool usePhotonChat = false || Helper.InCourtyardScene();
			if (usePhotonChat && MultiplayerLobbyManager.Instance != null && MultiplayerLobbyManager.Instance.m_InAMultiplayerGameLobby)
			{
				usePhotonChat = false;
			}
			string message = string.Empty;
			if (a_Response.m_ServerRequest.m_WWW.url.Contains("&Content="))
			{
				string[] parameters = a_Response.m_ServerRequest.m_WWW.url.Split(new char[]
				{
					'&'
				});
				foreach (string parameter in parameters)
				{
					if (parameter.StartsWith("Content="))
					{
						string escapedValue = parameter.Replace("Content=", string.Empty);
						message = WWW.UnEscapeURL(escapedValue);
						break;
					}
				}
			}
			// When the message was accepted but no Content parameter was found, nothing is sent
			// and no rejection line appears.
			if (string.IsNullOrEmpty(message))
			{
				Debug.LogError("Can't send chat message. Couldn't get the chat message from the URL!");
				return;
			}
			if (usePhotonChat)
			{
				if (PhotonChatManager.Instance != null)
				{
					PhotonChatManager.Instance.SendChatMessage(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId, message);
				}
				else
				{
					Debug.LogError("Cant send using photon chat because photonchatmanager instance is null!");
				}
			}
			else
			{
				MultiplayerGesturesManager.instance.ExecuteGestureFromChat(message);
				MultiplayerPhotonManager.Instance.OnChatMessage(PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId, PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_AccountName, message);
			}
		}
		else
		{
			this.ChatMessageFiltered("Your message was filtered.");
		}
	}

	/// <summary>
	/// Indices 0 to 3 each get their own colour tag. Any other index, including a negative one,
	/// gets the default tag.
	/// </summary>
	public string GetPlayerColourHex(int a_PlayerIndex)
	{
		switch (a_PlayerIndex)
		{
		case 0:
			return "[00E700]";
		case 1:
			return "[00D6FF]";
		case 2:
			return "[FFA500]";
		case 3:
			return "[D47AFF]";
		default:
			return "[78AB46]";
		}
	}

	/// <summary>
	/// Wraps each character in its own colour tag, so "ab" becomes "[990000]a[-][990000]b[-]". Each
	/// call also counts one rejected message.
	/// </summary>
	private void ChatMessageFiltered(string a_FilteredMessage)
	{
		ChatMP.m_NumMessagesRejected++;
		string message = " MESSAGE NOT SENT: " + a_FilteredMessage;
		string colouredMessage = string.Empty;
		foreach (char c in message)
		{
			colouredMessage = colouredMessage + "[990000]" + c + "[-]";
		}
		this.newTextList.AddGeneralMessage(colouredMessage);
	}

	/// <summary>
	/// Uses the same per-character colouring as ChatMessageFiltered, with a server prefix instead.
	/// </summary>
	private void ChatMessageBanned(string a_BanReason)
	{
		ChatMP.m_NumMessagesRejected++;
		string message = " SERVER: " + a_BanReason;
		string colouredMessage = string.Empty;
		foreach (char c in message)
		{
			colouredMessage = colouredMessage + "[990000]" + c + "[-]";
		}
		this.newTextList.AddGeneralMessage(colouredMessage);
	}

	/// <summary>
	/// Stops any running fade and sets every widget under the chat box to full alpha, so a
	/// half-faded log reappears fully opaque.
	/// </summary>
	private void ShowChat()
	{
		this.newTextList.StopChatHiding();
		this.newTextList.SetActive(true);
		UIWidget[] componentsInChildren = this.newTextList.GetComponentsInChildren<UIWidget>();
		if (componentsInChildren != null)
		{
			foreach (UIWidget uiwidget in componentsInChildren)
			{
				uiwidget.color = ChatMP.SetWidgetAlpha(uiwidget, 1f);
			}
			this.newTextList.m_Background.color = Color.white;
		}
	}

	public static Color SetWidgetAlpha(UIWidget widget, float alpha)
	{
		Color color = widget.color;
		color.a = alpha;
		return color;
	}

	/// <summary>
	/// Only the space character counts. A tab or newline makes it return false, and an empty string
	/// returns true.
	/// </summary>
	public bool ConsistsOfWhiteSpace(string s)
	{
		foreach (char c in s)
		{
			if (c != ' ')
			{
				return false;
			}
		}
		return true;
	}

	public void SubmitFromSendButton()
	{
		if (this.Submit())
		{
			this.m_ChatCooldownLeft = 0.1f;
		}
	}

	/// <summary>
	/// Returns true only when a non-blank message was handed to the content check; callers use this
	/// to restart the cooldown. Empty input closes the info boxes, may hide the log, and returns
	/// before the fade below.
	/// </summary>
	private bool Submit()
	{
		Debug.LogError("[ChatMP] Submit() called");
		bool result = false;
		this.m_SendButtonParent.SetActive(false);
		this.m_KeyboardButtonParent.SetActive(true);
		if (string.IsNullOrEmpty(this.mInput.text))
		{
			this.newTextList.CloseAllOtherInfoBoxes(null);
			if (this.m_HideInputWhenSendPressedWithEmptyText)
			{
				this.HideChatLog();
			}
			return result;
		}
		// Stripping can leave an empty or all-space string. In that case nothing is sent, but the
		// field is still cleared and the fade still starts.
		string message = NGUITools.StripSymbols(this.mInput.text);
		if (!string.IsNullOrEmpty(message) && !this.ConsistsOfWhiteSpace(message))
		{
			string sender = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId.ToString();
			// A true result only means the check request was started, not that the text passed.
			this.CheckContentAndSendSA(message, sender, "All");
			result = true;
		}
		this.mInput.ClearInput();
		this.mInput.selected = false;
		if (this.m_bHideInputOnMessageSend)
		{
			this.HideInputArea();
		}
		// Restarts the fade from the beginning. When m_bHideInputOnChatLogFadeout is set,
		// HideInputArea runs once the fade completes.
		this.newTextList.StopChatHiding();
		Action completeAction = null;
		if (this.m_bHideInputOnChatLogFadeout)
		{
			completeAction = new Action(this.HideInputArea);
		}
		this.newTextList.StartChatHiding(completeAction);
		this.mIgnoreNextEnter = true;
		return result;
	}

	public void HideInputArea()
	{
		// Does nothing if the user has typed new text since, so a finished fade does not hide a
		// field that is in use.
		if (string.IsNullOrEmpty(this.mInput.text))
		{
			this.m_Background.gameObject.SetActive(false);
			this.m_SendButtonParent.SetActive(false);
			this.m_KeyboardButtonParent.SetActive(false);
			this.m_InputLabel.gameObject.SetActive(false);
			this.m_InputCollider.enabled = false;
		}
	}

	/// <summary>
	/// Marks the chat entry as reported immediately, without waiting for the response. The response
	/// is only logged.
	/// </summary>
	public void ReportMessage(string a_OffenderName, string a_Message, SingleChatMessage a_ChatMessage = null)
	{
		string sender = PersistentPlayerData.m_PlayerData.m_PlayerProfile.m_UserId.ToString();
		JALVIBEXServerManager.CrispReportPlayer("YOUR-CRISP-APP-ID", sender, a_OffenderName, a_Message, new Action<bool, ServerResponse>(this.OnReportPlayerResponse));
		if (a_ChatMessage != null)
		{
			a_ChatMessage.ShowMessageAsReported();
		}
	}

	private void OnReportPlayerResponse(bool a_Success, ServerResponse a_Response)
	{
		if (a_Response.m_Status.StartsWith("200"))
		{
			Debug.Log("Sucessfully reported message!");
		}
		else
		{
			Debug.LogError(string.Concat(new string[]
			{
				"Report Player request received unexpected response [",
				a_Response.m_Status,
				"] for url [",
				a_Response.m_ServerRequest.m_WWW.url,
				"]. Response body:\n",
				a_Response.m_ServerRequest.m_WWW.text
			}));
		}
	}
}
