/*
 * Provides empty handlers named like the footstep, jump, slide and collider animation events, so
 * those events reach a receiver and do nothing.
 */
using UnityEngine;

public class DummyAnimationEventListener : MonoBehaviour
{
    public void PlayFootstepSoundOne()
    {
    }

    public void PlayFootstepSoundTwo()
    {
    }

    public void PlayerFootstep()
    {
    }

    public void PlayerJumpEnding()
    {

    }

    public void PlayerSlideEnding()
    {

    }

    public void ResizeColliderOnSlide()
    {

    }
}
