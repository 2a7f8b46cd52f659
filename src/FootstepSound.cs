/*
 * Receives animation events for footsteps, jump and slide endings and routes them to either a
 * dungeon PlayerCombatant or the runner's PlayerController singleton and sound manager. The two
 * numbered footstep handlers use the combatant's own sounds while it plays a movement animation.
 * Otherwise they fall back to runner sounds, which are suppressed while jumping, sliding or dead.
 * The jump, slide and collider events just forward to the PlayerController when one exists.
 */
using UnityEngine;

public class FootstepSound : MonoBehaviour
{
    public PlayerCombatant m_PlayerCombatant;

    private bool m_Left;

    /// <summary>
    /// After the courtyard check, the combatant path wins when it is assigned and moving, and the
    /// runner path needs both singletons to be present.
    /// </summary>
    public void PlayFootstepSoundOne()
    {
        // Handled remotely, let the update functions of the actual client timing this event run it.
        if ( Helper.InCourtyardScene() && m_PlayerCombatant != null && m_PlayerCombatant.IsNetworkedPlayer )
            return;

        if ( m_PlayerCombatant != null && m_PlayerCombatant.m_AnimManager.Animations_IsPlayingMovement() )
        {
            m_PlayerCombatant.PlayFootStep1Sound();
        }
        else if ( RunnerSoundManager.instance != null && PlayerController.instance != null )
        {
            if ( PlayerController.instance.isJumping == false && PlayerController.instance.isSliding == false && PlayerController.instance.isDead == false )
                RunnerSoundManager.instance.Play( "Player_Footstep_1", SoundType.SFX );
        }
    }

    public void PlayFootstepSoundTwo()
    {
        // Handled remotely, let the update functions of the actual client timing this event run it.
        if ( Helper.InCourtyardScene() && m_PlayerCombatant != null && m_PlayerCombatant.IsNetworkedPlayer )
            return;

        if ( m_PlayerCombatant != null && m_PlayerCombatant.m_AnimManager.Animations_IsPlayingMovement() )
        {
            m_PlayerCombatant.PlayFootStep2Sound();
        }
        else if ( RunnerSoundManager.instance != null && PlayerController.instance != null )
        {
            if ( PlayerController.instance.isJumping == false && PlayerController.instance.isSliding == false && PlayerController.instance.isDead == false )
                RunnerSoundManager.instance.Play( "Player_Footstep_2", SoundType.SFX );
        }
    }

    /// <summary>
    /// Alternates between the two runner footstep clips on each accepted call. m_Left starts false,
    /// so the first step plays clip 2, and the toggle flips only when a sound was played.
    /// </summary>
    public void PlayerFootstep()
    {
        if ( RunnerSoundManager.instance != null && PlayerController.instance != null )
        {
            if ( PlayerController.instance.isJumping == false && PlayerController.instance.isSliding == false && PlayerController.instance.isDead == false )
            {
                if ( m_Left )
                    RunnerSoundManager.instance.Play( "Player_Footstep_1", SoundType.SFX );
                else
                    RunnerSoundManager.instance.Play( "Player_Footstep_2", SoundType.SFX );

                m_Left = !m_Left;
            }
        }
    }

    public void PlayerJumpEnding()
    {
        if ( PlayerController.instance != null )
        {
            StartCoroutine( PlayerController.instance.JumpEnding() );
        }
    }

    public void PlayerSlideEnding()
    {
        if ( PlayerController.instance != null )
        {
            StartCoroutine( PlayerController.instance.SlideEnding() );
        }
    }

    public void ResizeColliderOnSlide()
    {
        if ( PlayerController.instance != null )
        {
            PlayerController.instance.ResizeColliderOnSlide();
        }
    }
}
