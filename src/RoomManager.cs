/*
 * Handles player death in a room. On death it starts a red fade with the lose text and, once the
 * fade delay and duration have passed, shows the win screen in its dead state. A revival during
 * that time cancels the pending screen and fades back. The death and revival subscriptions are
 * swapped so only one is active at a time. AbandonDungeon tears the dungeon down and loads the
 * courtyard.
 */
using UnityEngine;
using System.Collections;

public class RoomManager : MonoBehaviour
{
    // Script references.
    public WinMenu m_WinScreenScript = null;
    public FadeScreen m_FadeScreen = null;

    // Strings
    public string m_LoseString = string.Empty;

    // Floats
    public float m_FadeDelay = 2.0f;
    public float m_FadeDuration = 3.0f;

    // Coroutines
    private Coroutine m_DelayedDeathRoutine = null;

    // Private functions
    private void OnEnable()
    {
        PlayerCombatant.PlayerDeath += PlayerDeath;
    }

    private void OnDisable()
    {
        PlayerCombatant.PlayerDeath -= PlayerDeath;
        PlayerCombatant.PlayerRevival -= PlayerRevival;
    }

    private void PlayerDeath()
    {
        PlayerCombatant.PlayerDeath -= PlayerDeath;
        // Death is unsubscribed and revival subscribed, so a second death event cannot start
        // another fade until a revival re-arms it.
        PlayerCombatant.PlayerRevival += PlayerRevival;

        m_FadeScreen.InitFadeScreen(m_FadeDelay, m_FadeDuration, "[CD0000]" + m_LoseString, gameObject, "FadeFinished");

        m_DelayedDeathRoutine = StartCoroutine(DelayedPlayerDeath());
    }

    private IEnumerator DelayedPlayerDeath()
    {
        // With the defaults of 2 s delay and 3 s duration, the screen appears 5 s after death.
        yield return new WaitForSeconds(m_FadeDelay + m_FadeDuration);
        ShowWinScreen(true);
    }

    private void PlayerRevival()
    {
        if (m_DelayedDeathRoutine != null)
        {
            StopCoroutine(m_DelayedDeathRoutine);
            m_DelayedDeathRoutine = null;
        }

        // The fade back takes half the fade duration, 1.5 s with the default.
        m_FadeScreen.InitFadeback(0f, m_FadeDuration / 2f, string.Empty, gameObject, string.Empty);

        PlayerCombatant.PlayerRevival -= PlayerRevival;
        PlayerCombatant.PlayerDeath += PlayerDeath;
    }

    private void ShowWinScreen(bool isDead = false)
    {
        m_WinScreenScript.ShowWinScreen(isDead);
    }

    private void FadeFinished()
    {

    }

    public void AbandonDungeon()
    {
        DungeonManager.DestroyingDungeonEvent();
        m_WinScreenScript.WinScreenClosedEvent();

        scrTimeKeeper.Instance.ResumeTime();
        adv_DialogueManager.m_DialogueManager.EndDialogue(false);
        adv_DialogueManager.ResetSpeakCount();

        Helper.LoadCourtyardScene();
    }
}
