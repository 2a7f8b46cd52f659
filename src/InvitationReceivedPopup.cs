/*
 * Queues incoming multiplayer invitations, announces them with a mail button that slides onto the
 * screen, and lets the player accept or decline the oldest one in a popup. Each queued invitation
 * gets its own expiry coroutine. Opening the popup pauses game time, stops those coroutines and
 * starts a visible countdown for the invitation at index 0. Accepting declines the rest and
 * subscribes to the invites manager's result events, and on success it leaves the current scene's
 * activity before joining the room. ResumeGame is the shared exit: it hides the UI, empties the
 * queue and restarts game time.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class InvitationReceivedPopup : MonoBehaviour
{
    public float m_FadeInOutSpeed = 1.8f;
    public float m_SlideSpeed = 5.0f;
    public GameObject m_IncomingInvitationButton = null;
    public UISprite m_IncomingInvitationIcon = null;
    public GameObject m_InvitationPopup = null;
    public UILabel m_InvitationDetails = null;
    /// <summary>
    /// Seconds shown by CountdownTimer, set in OpenInvitation to the invitation's remaining time
    /// capped at 60.
    /// </summary>
    protected int m_InvitationTimeLeft = 60;
    public UILabel m_CountdownLabel = null;
    public UILabel m_InvitesPendingLabel = null;
    /// <summary>
    /// An invitation that arrives while this many are queued is declined at once.
    /// </summary>
    private int m_InvitationLimit = 5;
    public UILabel m_InvitationNumberLabel = null;
    public GameObject m_LoadingPopup = null;
    public UILabel m_LoadingPopupLabel = null;
    /// <summary>
    /// Local x where the mail button rests once slid in; the button starts at 0 and moves toward
    /// smaller x, so it only moves if this value is below 0.
    /// </summary>
    public float m_SlidOutXValue = 0;
    public List<InvitationData> m_CurrentInvitations = new List<InvitationData>();

    public ParticleSystem[] m_Particles;

    void Awake()
    {
        MultiplayerInvitesManager.OnInvitationReceived += OnInvitationReceived;
    }

    void OnDestroy()
    {
        // Removing the static subscription here stops the event from calling a destroyed popup.
        MultiplayerInvitesManager.OnInvitationReceived -= OnInvitationReceived;
    }

    void OnLevelWasLoaded(int level)
    {
        if (JALVIBEXApplication.loadedLevelName == "scCharacterSelection")
        {
            // Both slide coroutines are started by name, so the slide-in can be stopped by name
            // before the slide-out starts and the two do not move the button against each other.
            StopCoroutine("SlideInMailIcon");
            StartCoroutine("SlideOutMailIcon");
        }
    }

    public void OnInvitationReceived(InvitationData a_Invitation)
    {
        // A full queue declines the new invitation through the invites manager instead of queuing
        // it.
        if (m_CurrentInvitations.Count >= m_InvitationLimit)
        {
            // Decline the invitation because there are too many in the queue
            MultiplayerInvitesManager.instance.DeclineInvitation(a_Invitation.m_InvitationId);
        }
        else
        {
            bool noMatchFound = true;

            foreach (var item in m_CurrentInvitations)
            {
                // A second invitation from an already queued sender is ignored; it is neither
                // queued nor declined.
                if (item.m_SenderUsername == a_Invitation.m_SenderUsername)
                {
                    noMatchFound = false;
                    break;
                }
            }
            if (noMatchFound)
            {
                m_CurrentInvitations.Add(a_Invitation);

                // Only the first queued invitation slides the button in; later ones just update
                // the count badge.
                if (m_CurrentInvitations.Count == 1)
                {
                    StopCoroutine("SlideInMailIcon");
                    StartCoroutine("SlideInMailIcon");
                }

                // Started by name so that OpenInvitation can stop every lifetime coroutine with
                // one StopCoroutine call using the same name.
                StartCoroutine("StartInvitationLifeTime", a_Invitation);

                // Refresh the label that shows number pending as well
                SetInvitationNumberLabel();
            }
        }
    }

    IEnumerator SlideInMailIcon()
    {
        m_IncomingInvitationButton.transform.localPosition = Vector3.zero;
        m_IncomingInvitationButton.gameObject.SetActive(true);

        foreach (ParticleSystem Particle in m_Particles)
        {
            Particle.gameObject.SetActive(false);
        }
      
        // Moves left by m_SlideSpeed times the time keeper's delta each frame until it passes the
        // rest position, then snaps to that position to remove the last frame's overshoot; the
        // particles are hidden while moving and shown once in place.
        while (m_IncomingInvitationButton.transform.localPosition.x > m_SlidOutXValue)
        {
            m_IncomingInvitationButton.transform.localPosition -= new Vector3(m_SlideSpeed * scrTimeKeeper.Instance.f_deltaTime, 0, 0);
            yield return null;
        }
        var pos = m_IncomingInvitationButton.transform.localPosition;
        pos.x = m_SlidOutXValue;
        m_IncomingInvitationButton.transform.localPosition = pos;

        foreach (ParticleSystem Particle in m_Particles)
        {
            Particle.gameObject.SetActive(true);
        }
    }

    IEnumerator SlideOutMailIcon()
    {
        foreach (ParticleSystem Particle in m_Particles)
        {
            Particle.gameObject.SetActive(false);
        }

        // Moves right until x reaches 0, then resets to exactly 0 and hides the button, so a later
        // slide-in starts from the same point.
        while (m_IncomingInvitationButton.transform.localPosition.x < 0) // value when finished sliding out
        {
            m_IncomingInvitationButton.transform.localPosition += new Vector3(m_SlideSpeed * scrTimeKeeper.Instance.f_deltaTime, 0, 0);
            yield return null;
        }

        m_IncomingInvitationButton.transform.localPosition = Vector3.zero;
        m_IncomingInvitationButton.gameObject.SetActive(false);
    }

    private void SetInvitationIconAlpha(float alpha)
    {
        Color newColor = m_IncomingInvitationIcon.color;
        newColor.a = alpha;
        m_IncomingInvitationIcon.color = newColor;
    }

    public void OpenInvitation()
    {
        if (m_CurrentInvitations.Count > 0)
        {
            // Stopping by name halts the lifetime coroutine of every queued invitation, so none of
            // them expires an invitation while the popup is open.
            StopCoroutine("StartInvitationLifeTime");   // Pause the timer for popup display
            NPCOutline.m_EnableNPCOutlines = false;
            scrTimeKeeper.Instance.PauseTime();
            m_IncomingInvitationButton.gameObject.SetActive(false);

            string inviteesString = string.Empty;

            // Set the other pending labels, set to empty if there are none
            if (m_CurrentInvitations.Count > 1)
            {
                // Counts the invitations other than the shown one: three queued shows "Invites
                // pending: 2".
                inviteesString = "Invites pending: " + (m_CurrentInvitations.Count - 1);
            }
            else
            {
                inviteesString = string.Empty;
            }

            m_InvitationDetails.text = "You have received an invitation to play Spirit Animals Multiplayer from your friend:\n" + "[FFFFFF]" + m_CurrentInvitations[0].m_SenderUsername + "[-]" + "\nWhat shall you do?";

            m_InvitesPendingLabel.text = inviteesString;
            // Seconds from the last known server time to the shown invitation's expiry, truncated
            // and capped at 60: 95.7 seconds gives 95, then 60. An expiry already past gives a
            // negative value, and CountdownTimer then skips its loop and expires the invitation at
            // once.
            m_InvitationTimeLeft = Mathf.Min(Mathf.FloorToInt((float)(int)(m_CurrentInvitations[0].m_ValidUntil - JALVIBEXServerManager.m_LastServerTime).TotalSeconds), 60);

            m_InvitationPopup.SetActive(true);
                
            StartCoroutine("CountdownTimer");
        }
    }

    IEnumerator StartInvitationLifeTime(InvitationData a_Invitation)
    {
        // Cap the time to 120 seconds to save the timer 
        // cause windows 8 devices are not good at keeping track of time, it messes up and gives exorbitant values
        int _TotalTime = Mathf.Min(Mathf.FloorToInt((float)(int)(a_Invitation.m_ValidUntil - JALVIBEXServerManager.m_LastServerTime).TotalSeconds), 120);

        // The wait runs as a coroutine on StaticMono's shared instance, and this coroutine resumes
        // when it ends. The invitation is then removed if it is still queued, and an empty queue
        // ends in ResumeGame.
        yield return StaticMono.GetInstance().StartCoroutine(Helper.WaitForSecondsRealtime(_TotalTime));

        if (m_CurrentInvitations.Count > 0)
        {
            m_CurrentInvitations.Remove(a_Invitation);

            if (m_CurrentInvitations.Count > 0)
            {
                SetInvitationNumberLabel();
            }
            else
            {
                ResumeGame();
            }
        }
    }

    private void SetInvitationNumberLabel()
    { 
        // The badge shows a number only when two or more invitations are queued; a single one
        // leaves it blank.
        if (m_CurrentInvitations.Count > 1)
        {
            m_InvitationNumberLabel.text = m_CurrentInvitations.Count.ToString();
        }
        else
        { 
            m_InvitationNumberLabel.text = string.Empty;
        }
    }

    IEnumerator CountdownTimer()
    {
        // Counts down to 0 inclusive with one label update per one-second wait: a start of 3 shows
        // 3, 2, 1, 0.
        int secondsLeft = m_InvitationTimeLeft;

        while(secondsLeft >= 0)
        {
            m_CountdownLabel.text = "(" + secondsLeft.ToString() + " seconds left)";
            yield return StaticMono.GetInstance().StartCoroutine(Helper.WaitForSecondsRealtime(1f));

            secondsLeft--;
        }

        // On expiry the shown invitation is dropped without a decline call, and then the next one
        // is shown or the game resumes; if the popup was already closed, nothing is removed here.
        if (m_InvitationPopup.activeInHierarchy && m_CurrentInvitations.Count > 0)
        {
            m_CurrentInvitations.RemoveAt(0);
            
            if (m_CurrentInvitations.Count > 0)
            {
                OpenInvitation();
            }
            else
            {
                ResumeGame();
            }
        }
    }

    private void AcceptInvitation()
    {
        if (m_CurrentInvitations.Count > 0)
        {
            m_InvitationPopup.SetActive(false);

            // Declines all pending invites except the current popup displayed
            for (int idx = m_CurrentInvitations.Count - 1; idx >= 1; --idx)
            {
                // Walking from the end keeps RemoveAt from shifting indices still to be visited,
                // and index 0 stays in place for the accept call.
                MultiplayerInvitesManager.instance.DeclineInvitation(m_CurrentInvitations[idx].m_InvitationId);
                m_CurrentInvitations.RemoveAt(idx);
            }

            // The result handlers are subscribed before the request, and each handler removes both
            // subscriptions.
            MultiplayerInvitesManager.OnInviteAccepted += OnAcceptedComplete;
            MultiplayerInvitesManager.OnInviteAcceptedFailed += OnAcceptedFailed;
            MultiplayerInvitesManager.instance.AcceptInvitation(m_CurrentInvitations[0].m_InvitationId);
            m_LoadingPopupLabel.text = "Please wait, connecting . . .";
            m_LoadingPopup.SetActive(true);
        }
    }

    void OnAcceptedComplete(string roomName)
    {
        MultiplayerInvitesManager.OnInviteAccepted -= OnAcceptedComplete;
        MultiplayerInvitesManager.OnInviteAcceptedFailed -= OnAcceptedFailed;

        if (JALVIBEXApplication.loadedLevelName == "scGameLevel_Dungeon" ||
            JALVIBEXApplication.loadedLevelName == "scGameLevel_Room" ||
            JALVIBEXApplication.loadedLevelName == "TreasureRoom")
        {
            // Force the player to leave any online quests that they are in
            MultiplayerInvitesManager.instance.ForceQuitQuest();
        }
        else if (JALVIBEXApplication.loadedLevelName == "SARunnerGame")
        {
            // If a player is in a runner quest (walking) when they receive an invitation
            // and they accept it we need to force them out of the runner quest.
            PlayerController.instance.ForceQuit();
        }

        m_LoadingPopup.SetActive(false);

        // The invitation's game data is read from index 0 here, so the queue must keep it until
        // this point; ResumeGame clears it afterwards.
        if (Helper.InCourtyardScene())
        {
            CourtyardNavManager.ForceJoinRoom(m_CurrentInvitations[0].m_GameData);
        }
        else
        {
            QuickNavPopupManager.ForceJoinRoom(m_CurrentInvitations[0].m_GameData);
        }

        ResumeGame();
    }

    void OnAcceptedFailed()
    {
        // The queue is cleared at once, and the failure text stays for four seconds before
        // ResumeGame runs.
        m_CurrentInvitations.Clear();
        MultiplayerInvitesManager.OnInviteAccepted -= OnAcceptedComplete;
        MultiplayerInvitesManager.OnInviteAcceptedFailed -= OnAcceptedFailed;
        m_LoadingPopupLabel.text = "Accepting of invitation failed, either due to connection issues or expiration of invitation";
        StartCoroutine(AcceptFailedHideLoadingPopup());
    }

    IEnumerator AcceptFailedHideLoadingPopup()
    {
        yield return StaticMono.GetInstance().StartCoroutine(Helper.WaitForSecondsRealtime(4f));
        m_LoadingPopup.SetActive(false);
        ResumeGame();
    }

    private void DeclineInvitation()
    {
        if (m_CurrentInvitations.Count > 0)
        {
            m_InvitationPopup.SetActive(false);
            // The countdown is stopped before index 0 is removed, so when it ends it cannot drop
            // the next invitation.
            StopCoroutine("CountdownTimer");
            MultiplayerInvitesManager.instance.DeclineInvitation(m_CurrentInvitations[0].m_InvitationId);
            m_CurrentInvitations.RemoveAt(0);

            if (m_CurrentInvitations.Count > 0)
            {
                OpenInvitation();
            }
            else
            {
                // Resuming is put off by one frame.
                StartCoroutine(DelayedResume());
            }
        }
    }

    private IEnumerator DelayedResume()
    {
        yield return null;
        ResumeGame();
    }

    private void ResumeGame()
    {
        // Hides the button and popup, empties the queue, turns NPC outlines back on and restarts
        // the game time paused by OpenInvitation.
        m_IncomingInvitationButton.gameObject.SetActive(false);
        m_CurrentInvitations.Clear();
        m_InvitationPopup.SetActive(false);
        NPCOutline.m_EnableNPCOutlines = true;
        scrTimeKeeper.Instance.ResumeTime();
    }
}
