/*
 * Plays a fixed sequence of dialogue panels one at a time while a mouse-blocker object is active.
 * Each panel appears after its own delay. BeginDialogue resets to the first entry, NextDialogue
 * advances when the caller asks, and EndDialogue hides every panel, fires the completion callback
 * and drops it. A shared waiting flag ties the display coroutine to Iterate and ActivateCurrent,
 * so a call made while a panel is still pending neither skips it nor starts a second display.
 */
using UnityEngine;
using System.Collections;

public class SimpleDialogueManager : MonoBehaviour {
	[System.Serializable]
	public class DialogueData {
		public GameObject m_goDialoguePanel;
		public float m_fActivationDelay = 0.0f;
		public GameObject m_goSendMessageTarget;
		public string m_strInvokeFunction;
	}

	public DialogueData[] m_arrDialogueWindowSequence;
	public GameObject m_goMouseBlocker;

	/// <summary>
	/// A value of -1 means no dialogue has begun; Iterate treats it as out of range and returns
	/// false.
	/// </summary>
	private int m_iCurrentIndex = -1;
	/// <summary>
	/// True while DelayedDisplay is waiting to show the current panel; during that time Iterate and
	/// ActivateCurrent change nothing and report success.
	/// </summary>
	private bool m_bWaitingForNextDialogue = false;

	private event System.Action m_CompletionCallback;

	public void BeginDialogue(System.Action a_CompletionCallback = null) {
		// Clearing first means a callback left from an earlier run that was never ended is
		// discarded, not fired.
		ClearCompletionCallback();

		m_CompletionCallback += a_CompletionCallback;

		m_iCurrentIndex = 0;
		m_bWaitingForNextDialogue = false;

		m_goMouseBlocker.SetActive(true);
		for (int i = 0; i < m_arrDialogueWindowSequence.Length; ++i) {
			m_arrDialogueWindowSequence[i].m_goDialoguePanel.SetActive(false);
		}

		// With an empty sequence, index 0 is already past the end, so the dialogue ends at once
		// and the new callback fires immediately.
		if (!ActivateCurrent()) {
			EndDialogue();
		}
	}

	/// <summary>
	/// Returns true while the dialogue continues and false once it has ended, because EndDialogue
	/// always returns false.
	/// </summary>
	public bool NextDialogue() {
		if (!Iterate()) {
			return EndDialogue();
		}

		if (!ActivateCurrent()) {
			return EndDialogue();
		}

		return true;
	}

	public bool EndDialogue() {
		for (int i = 0; i < m_arrDialogueWindowSequence.Length; ++i) {
			m_arrDialogueWindowSequence[i].m_goDialoguePanel.SetActive(false);
		}

		if (m_CompletionCallback != null) {
			m_CompletionCallback();
		}

		ClearCompletionCallback();
		m_goMouseBlocker.SetActive(false);

		return false;
	}

	private bool ActivateCurrent() {
		if (m_bWaitingForNextDialogue) {
			return true;
		}

		if (m_iCurrentIndex >= m_arrDialogueWindowSequence.Length) {
			return false;
		}

		StartCoroutine(DelayedDisplay());
		return true;
	}

	private IEnumerator DelayedDisplay() {
		m_bWaitingForNextDialogue = true;

		float fDelay = m_arrDialogueWindowSequence[m_iCurrentIndex].m_fActivationDelay;
		// Delays within 0.0001 of zero skip the wait, so the panel appears in the same frame as
		// the request.
		if (Mathf.Abs(fDelay) > 0.0001f) {
			yield return new WaitForSeconds(fDelay);
		}

		// BeginDialogue clears the flag, so a coroutine whose flag is false after its delay shows
		// nothing.
		if (!m_bWaitingForNextDialogue) {
			yield break;
		}

		m_arrDialogueWindowSequence[m_iCurrentIndex].m_goDialoguePanel.SetActive(true);
		m_bWaitingForNextDialogue = false;
	}

	/// <summary>
	/// Leaving a step sends its message first, then hides its panel and moves the index on; returns
	/// false once the index passes the last entry.
	/// </summary>
	private bool Iterate() {
		if (m_bWaitingForNextDialogue) {
			return true;
		}

		if (m_iCurrentIndex < 0 || m_iCurrentIndex >= m_arrDialogueWindowSequence.Length) {
			return false;
		}

		DialogueData data = m_arrDialogueWindowSequence[m_iCurrentIndex];

		if (data.m_goSendMessageTarget != null) {
			data.m_goSendMessageTarget.SendMessage(data.m_strInvokeFunction);
		}

		if (m_iCurrentIndex >= 0) {
			data.m_goDialoguePanel.SetActive(false);
		}
		++m_iCurrentIndex;

		if (m_iCurrentIndex >= m_arrDialogueWindowSequence.Length) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Subtracting the delegate from itself removes every subscriber and leaves the event null.
	/// </summary>
	private void ClearCompletionCallback() {
		if (m_CompletionCallback != null) {
			m_CompletionCallback -= m_CompletionCallback;
		}
	}

	// Use this for initialization
	private void Start() {
		for (int i = 0; i < m_arrDialogueWindowSequence.Length; ++i) {
			m_arrDialogueWindowSequence[i].m_goDialoguePanel.SetActive(false);
		}
		m_goMouseBlocker.SetActive(false);
	}

	/// <summary>
	/// Disabling the object still fires any pending callback, so a caller waiting on completion
	/// hears back even when the dialogue is cut short.
	/// </summary>
	private void OnDisable() {
		if (m_CompletionCallback != null) {
			m_CompletionCallback();
		}
		ClearCompletionCallback();
		m_goMouseBlocker.SetActive(false);
	}
}
