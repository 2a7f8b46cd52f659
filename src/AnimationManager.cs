/*
 * Drives a character's legacy Animation components as one unit, so every play, crossfade, stop or
 * speed change is applied to each component that has a clip with the given name.
 * InitialiseAnimationManager must run first, either from Start or from the caller after
 * instantiation. It gathers the components if none are assigned and gives each named clip its wrap
 * mode and layer: attacks on 6, general motion on 5, death on 7. The public Play methods are the
 * entry points; they share the configured clip names, the speed modifiers and m_CrossfadeAmount. A
 * melee timing window set by PlaySkillAnimation is polled in Update to switch the weapon trail on
 * and off.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    //initialise section
    //set to true to let anim manager initialise itself
    public bool m_InitialiseOnStart = true; 

    //warning... do not use an animation clip unless an animation is assigned
    public Animation m_Model;    //model having this animations
    /// <summary>
    /// If left empty, InitialiseAnimationManager fills this from the hierarchy below this
    /// transform; every public method returns early while it is still null or empty.
    /// </summary>
    public Animation[] m_Animations;    //animation components

    public string[] m_AttackAnimations;    //all attack animations
    public string m_IdleAnimation;         //idle anim
    public string m_WalkAnimation;         //walk movement animation
    public string m_WalkSoundAnimation;    //walk sound animation
    public string m_RunAnimation;          //run movement animation
    public string m_JumpAnimation;         //jump movement animation
    public string m_DiveAnimation;         //dive movement animation
    public string m_StrafeLeftAnimation;   //strafe leftmovement animation
    public string m_StrafeRightAnimation;  //strafe right movement animation
    public string m_RunSoundAnimation;     //run sound animation
    public string m_OnHitAnimation;        //on hit animation
    public string m_AlternateOnHitAnimation;        //alternate on hit animation
    public string m_ThankYouAnimation;        //thank you animation
    public string m_AttackIdleAnimation;        //attack idle animation
    public string m_DeathAnimation;
    public string m_CallAnimalAnimation;

    public string[] m_DaggerAttacks;    //all dagger attacks
    public string[] m_SwordAttacks;     //all sword attacks
    public string m_BowAttack;     //bow attack animation
    public string m_CrossbowAttack; //crossbow attack animation

    /// <summary>
    /// Fade length in seconds, passed to every crossfade this class starts.
    /// </summary>
    public float m_CrossfadeAmount;

    //speed modifiers
    public float m_WalkSpeedModifier = 1f;
    /// <summary>
    /// Speed modifiers only take effect the next time the matching Play method runs, because that
    /// is where they are written into the clip speeds.
    /// </summary>
    public float m_RunSpeedModifier = 1f;
    public float m_AttackSpeedModifier = 1f;
    public float m_ThankYouSpeedModifier = 1f;

    public MeleeWeaponTrail m_Trail;
    /// <summary>
    /// Position in m_AttackAnimations of the next clip PlayRandomAttackAnimation will use; reset to
    /// 0 on initialisation.
    /// </summary>
    private int m_AttackAnimIndex;
    public bool m_DontAnimate;

    /// <summary>
    /// Melee window state: set true by PlaySkillAnimation when m_HasWeapon is set, cleared by
    /// Update once m_MeleePlayTime has passed.
    /// </summary>
    private bool m_MeleePlaying;
    private float m_MeleeStartTime;
    /// <summary>
    /// Seconds after the skill starts before the trail begins emitting; overwritten when a skill
    /// call uses custom timing.
    /// </summary>
    public float m_MeleeStartDelay;
    public float m_MeleePlayTime;
   

    //weapon related stuffs?
    public bool m_HasWeapon;

    //animations that are affected by legs animation layer
    private AnimationState[] m_RunStates;

    /// <summary>
    /// Master switch checked by the public Play methods; m_DontAnimate instead blocks the private
    /// play and crossfade helpers, and neither one blocks stopping.
    /// </summary>
    public bool m_Animate = true;

    /// <summary>
    /// When true, PlaySkillAnimation moves every skill clip to layer 6 on each call; when false,
    /// only clips outside m_AttackAnimations are moved, since attack clips already got layer 6
    /// during initialisation.
    /// </summary>
    public bool m_RecheckLayers = true;

    //manages all animations

    void Start()
    {
        if (m_InitialiseOnStart)
            InitialiseAnimationManager();
    }

    //wipe these animations and replace them with a performant wramode with a given layer
    private AnimationState[] SetAllAnimationWrapModeAndLayer(string a_AnimationName, WrapMode a_WrapMode, int a_Layer, bool a_SetWrapMode = true, bool a_SetLayer = true)
    {
        // Collects the matching state from each component that has the clip; components without it
        // are skipped, so the result may be shorter than m_Animations, or empty.
        var l_AnimationStates = new List<AnimationState>();
        if (m_Animations != null)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null)
                {
                    AnimationState animState = anim[a_AnimationName];
                    if (animState != null)
                    {
                        if (a_SetWrapMode)
                            animState.wrapMode = a_WrapMode;

                        if (a_SetLayer)
                            animState.layer = a_Layer;

                        l_AnimationStates.Add(animState);
                    }
                }
            }
        }
        return l_AnimationStates.ToArray();
    }

    /// <summary>
    /// Sets the same speed on the named clip in every component that has it; components lacking the
    /// clip are ignored.
    /// </summary>
    private void SetAllAnimationSpeed(string a_AnimationName, float a_Speed)
    {
        if (m_Animations != null)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null)
                {
                    AnimationState animState = anim[a_AnimationName];
                    if (animState != null)
                    {
                        animState.speed = a_Speed;
                    }
                }
            }
        }
    }


    //wipe these animations and replace them using a given method
    private void Animations_Play(string a_AnimationName)
    {
        // PlayMode.StopAll stops every other clip on each component with no fade, unlike the
        // crossfade helpers below.
        if (m_Animations != null && !m_DontAnimate)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null && anim[a_AnimationName] != null)
                {
                    anim.Play(a_AnimationName, PlayMode.StopAll);
                }
            }
        }
    }

    /// <summary>
    /// Crossfades the named clip on each component that has it; a missing clip is skipped per
    /// component instead of being passed to Unity.
    /// </summary>
    private void Animations_CrossFade(string a_AnimationName, float a_CrossFadeAmount)
    {
        if (m_Animations != null && !m_DontAnimate)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null && anim[a_AnimationName] != null)
                {
                    anim.CrossFade(a_AnimationName, a_CrossFadeAmount);
                }
            }
        }
    }

    /// <summary>
    /// Queues the crossfade to begin after the clips already playing on each component have
    /// finished.
    /// </summary>
    private void Animations_CrossFadeQueued(string a_AnimationName, float a_CrossFadeAmount)
    {
        if (m_Animations != null && !m_DontAnimate)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null && anim[a_AnimationName] != null)
                {
                    anim.CrossFadeQueued(a_AnimationName, a_CrossFadeAmount);
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload above, but the caller picks the QueueMode; PlayRandomAttackAnimation
    /// uses CompleteOthers to chain attacks.
    /// </summary>
    private void Animations_CrossFadeQueued(string a_AnimationName, float a_CrossFadeAmount, QueueMode a_QueueMode)
    {
        if (m_Animations != null && !m_DontAnimate)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null && anim[a_AnimationName] != null)
                {
                    anim.CrossFadeQueued(a_AnimationName, a_CrossFadeAmount, a_QueueMode);
                }
            }
        }
    }



    /// <summary>
    /// Only walk and run count as movement; jump, dive and strafe clips are not checked.
    /// </summary>
    public bool Animations_IsPlayingMovement()
    {
        if (Animations_IsPlaying(m_WalkAnimation) || Animations_IsPlaying(m_RunAnimation))
            return true;

        return false;
    }

    /// <summary>
    /// True as soon as any single component is playing the clip, even if the others are not.
    /// </summary>
    public bool Animations_IsPlaying(string a_AnimationName)
    {
        if (m_Animations != null)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null && anim[a_AnimationName] != null && anim.IsPlaying(a_AnimationName))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// stops all currently playing animations
    /// </summary>
    public void Animations_Stop()
    {
        // Stops every clip on every component, whatever its layer.
        if (m_Animations != null)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null)
                {
                    anim.Stop();
                }
            }
        }
    }

    //stops only the specified animation
    private void Animations_Stop(string a_AnimationName)
    {
        // Stops only the named clip, and only on components that have it; this is not blocked by
        // m_DontAnimate.
        if (m_Animations != null)
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null && anim[a_AnimationName] != null)
                {
                    anim.Stop(a_AnimationName);
                }
            }
        }
    }

    //convenience functions


    private bool AnimationsIsNullOrEmpty { get { return m_Animations == null || m_Animations.Length == 0; } }


    /// <summary>
    /// Must be called after instantiation and before this script is activated
    /// </summary>
    public void InitialiseAnimationManager()
    {
        // Auto-collection only runs when nothing was assigned, so an array set in the inspector is
        // used as given.
        if (AnimationsIsNullOrEmpty)
        {
            m_Animations = Helper.GetComponentsInHierarchyDown<Animation>(transform);

            //custom for bile and util_selectionring
            for (var i = 0; i < m_Animations.Length; i++)
            {
                if (m_Animations[i] != null)
                {
                    string animationName = m_Animations[i].gameObject.name;
                    // Components on objects named "bile" or "util_selectionring" (compared
                    // case-insensitively) are dropped so the manager never drives them.
                    if (animationName.ToLower() == "bile")
                    {
                        m_Animations[i] = null;
                    }
                    else if (animationName.ToLower() == "util_selectionring")
                    {
                        m_Animations[i] = null;
                    }
                }
            }

            // shrink array
            var l_AnimsList = new List<Animation>();
            // Rebuilds the array without nulls, so the loops elsewhere never reach the removed
            // entries.
            foreach (var anim in m_Animations)
            {
                if (anim != null)
                {
                    l_AnimsList.Add(anim);
                }
            }
            m_Animations = l_AnimsList.ToArray();
        }

        // Logs an error and leaves layers and wrap modes unset when no components remain; the
        // public Play methods then return early.
        if (AnimationsIsNullOrEmpty)
        {
            Debug.LogError("Cant initialise animation manager on unit [" + gameObject.name + "].", gameObject);
            return;
        }

        m_AttackAnimIndex = 0;
        // Attack clips play once on layer 6, above the layer-5 motion clips, so an attack
        // overrides idle or movement while it plays.
        foreach (string attackAnimation in m_AttackAnimations)
        {
            SetAllAnimationWrapModeAndLayer(attackAnimation, WrapMode.Once, 6);
        }

        if (!string.IsNullOrEmpty(m_IdleAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_IdleAnimation, WrapMode.Loop, 5);
        }

        if (!string.IsNullOrEmpty(m_WalkAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_WalkAnimation, WrapMode.Loop, 5);
        }

        if (!string.IsNullOrEmpty(m_JumpAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_JumpAnimation, WrapMode.Once, 5);
        }
        if (!string.IsNullOrEmpty(m_DiveAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_DiveAnimation, WrapMode.Once, 5);
        }
        if (!string.IsNullOrEmpty(m_StrafeLeftAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_StrafeLeftAnimation, WrapMode.Once, 5);
        }
        if (!string.IsNullOrEmpty(m_StrafeRightAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_StrafeRightAnimation, WrapMode.Once, 5);
        }

        // For on-hit, alternate on-hit, attack idle and thank-you clips, a_SetWrapMode is false,
        // so the wrap mode authored on the clip is kept and only the layer is set to 5.
        if (!string.IsNullOrEmpty(m_OnHitAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_OnHitAnimation, WrapMode.Once, 5, false);
        }
        if (!string.IsNullOrEmpty(m_AlternateOnHitAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_AlternateOnHitAnimation, WrapMode.Once, 5, false);
        }

        if (!string.IsNullOrEmpty(m_AttackIdleAnimation))
        {
           SetAllAnimationWrapModeAndLayer(m_AttackIdleAnimation, WrapMode.Loop, 5, false);
        }

        if (!string.IsNullOrEmpty(m_ThankYouAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_ThankYouAnimation, WrapMode.Once, 5, false);
        }

        if (!string.IsNullOrEmpty(m_RunAnimation))
        {
            // Keeps the run states that were found, one per component that has the run clip.
            m_RunStates = SetAllAnimationWrapModeAndLayer(m_RunAnimation, WrapMode.Loop, 5);
        }

        if (!string.IsNullOrEmpty(m_DeathAnimation))
        {
            // ClampForever on layer 7 holds the last frame of the death pose above every other
            // layer until StopDeathAnimation is called.
            SetAllAnimationWrapModeAndLayer(m_DeathAnimation, WrapMode.ClampForever, 7);
        }

        // On a player, attack clips on parts whose object names contain "Legs", "boots" or "pants"
        // drop to layer 1, below the layer-5 movement clips, so the lower body keeps walking or
        // running during an attack.
        var l_Player = GetComponent<PlayerCombatant>();
        if (l_Player != null)
        {
            foreach (var anim in m_Animations)
            {
                if (anim != null)
                {
                    string animationName = anim.gameObject.name;
                    if (animationName.Contains("Legs") || animationName.Contains("boots") || animationName.Contains("pants"))
                    {
                        foreach (var attackAnimation in m_AttackAnimations)
                        {
                            if (anim[attackAnimation] != null)
                            {
                                anim[attackAnimation].layer = 1;
                            }
                        }
                    }
                }
            }
        }

        // Clears any melee window left over from before, so Update does not keep toggling the
        // trail after re-initialisation.
        m_MeleePlaying = false;
    }

    /// <summary>
    /// While a melee window is open, the trail is off until m_MeleeStartDelay has passed, on until
    /// m_MeleePlayTime has passed, then off again and the window closes. For example, with delay
    /// 0.2 and play time 0.6, elapsed 0.1 leaves it off, 0.4 turns it on, 0.7 turns it off.
    /// </summary>
    void Update()
    {
        if (m_MeleePlaying)
        {
            // Elapsed time is measured with scrTimeKeeper.Instance.f_time, the same clock
            // PlaySkillAnimation uses to record m_MeleeStartTime.
            float l_Time = scrTimeKeeper.Instance.f_time - m_MeleeStartTime;
            if (l_Time > m_MeleePlayTime)
            {
                if (m_Trail != null)
                    m_Trail.Emit = false;
                
                m_MeleePlaying = false;
            }
            else if (l_Time > m_MeleeStartDelay)
            {
                if (m_Trail != null)
                    m_Trail.Emit = true;
            }
        }
    }
 

    /////
    public void UpdateMoveAnimationSpeed(float a_Factor)
    {
        // Only stores the factor; walk and run clips change speed the next time PlayWalkAnimation
        // or PlayRunAnimation runs.
        m_WalkSpeedModifier = a_Factor;
        m_RunSpeedModifier = a_Factor;
    }

    /// <summary>
    /// Only stores the factor.
    /// </summary>
    public void UpdateAttackAnimationSpeed(float a_Factor)
    {
        m_AttackSpeedModifier = a_Factor;
    }

    /////
    //Immediately calls the next melee attack animation
    public void PlayRandomAttackAnimation()
    {
        // Despite its name, it cycles through m_AttackAnimations in order: with three clips the
        // index goes 0, 1, 2, 0.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        bool l_IsAnimationPlaying = IsPlayingAttack();

        // if already playing
        if (!l_IsAnimationPlaying)
        {
            Animations_CrossFade(m_AttackAnimations[m_AttackAnimIndex], m_CrossfadeAmount);
        }
        else
        {
            Animations_CrossFadeQueued(m_AttackAnimations[m_AttackAnimIndex], m_CrossfadeAmount, QueueMode.CompleteOthers);
        }

        m_AttackAnimIndex = (m_AttackAnimIndex + 1) % m_AttackAnimations.Length;
    }

    /// <summary>
    /// Passes a duration of 0, so the gesture plays at normal speed; an unknown name falls back to
    /// a random attack clip.
    /// </summary>
    public void PlayGestureAnimation(string a_Animation)
    {
        PlaySkillAnimation(a_Animation, 0);
    }

    /////
    //Immediately calls a named attack animation
    public void PlaySkillAnimation(string a_Animation, float a_SkillDuration) //If not, use random attack animation
    {
        // Checks whether any component has the clip before playing; if none does, a random clip
        // from m_AttackAnimations is played in its place.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        bool l_HasAnimation = false;
        foreach (Animation anim in m_Animations)
        {
            if (anim != null && anim[a_Animation] != null)
            {
                l_HasAnimation = true;
            }
        }

        //if it doesn't, use a random attack animation
        if (!l_HasAnimation)
        {
            a_Animation = m_AttackAnimations[Random.Range(0, m_AttackAnimations.Length)];
        }

        //then play it
        PlaySkillAnimation(a_Animation, a_SkillDuration, 0, 0, false);
    }

    /////
    //Immediately calls a named attack animation
    public void PlaySkillAnimation(string a_Animation, float a_SkillDuration, float a_MeleePlayTime, float a_MeleeStartDelay, bool a_UseCustomTiming)
    {

        // Shared by the other skill and gesture calls; custom timing is applied only when
        // a_UseCustomTiming is true.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        // Layer 6 is set but the wrap mode is left alone, so skill clips keep the wrap mode they
        // already had.
        if (m_RecheckLayers)
        {
            SetAllAnimationWrapModeAndLayer(a_Animation, WrapMode.Default, 6, false);
        }
        else if (m_AttackAnimations != null && m_AttackAnimations.Length > 0)
        {
            var l_AttackList = new List<string>(m_AttackAnimations);
            if (!l_AttackList.Contains(a_Animation))
            {
                SetAllAnimationWrapModeAndLayer(a_Animation, WrapMode.Default, 6, false);
            }
        }

        //first, if animation is already playing, stop it
        if (Animations_IsPlaying(a_Animation))
        {
            Animations_Stop(a_Animation);
        }

        //then, if skill duration is set, 
        if (a_SkillDuration != 0f)
        {
            //manipulate animation speed
            foreach (Animation anim in m_Animations)
            {
                if (anim != null)
                {
                    AnimationState animState = anim[a_Animation];
                    if (animState != null)
                    {
                        animState.speed = animState.length / a_SkillDuration;
                    }
                }
            }
        }
        else
        {
            // With no duration, the speed goes back to 1 so a speed left by an earlier timed call
            // does not carry over.
            SetAllAnimationSpeed(a_Animation, 1f);
        }

        Animations_CrossFade(a_Animation, m_CrossfadeAmount);
        // Only armed units open the melee window; without custom timing, the window keeps the
        // current m_MeleePlayTime and m_MeleeStartDelay.
        if (m_HasWeapon)
        {
            m_MeleePlaying = true;
            m_MeleeStartTime = scrTimeKeeper.Instance.f_time;
            if (a_UseCustomTiming)
            {
                m_MeleePlayTime = a_MeleePlayTime;
                m_MeleeStartDelay = a_MeleeStartDelay;
            }
        }
    }

    public void PlayAttackIdleAnimation()
    {
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        // Returning when the clip is already playing avoids restarting its crossfade on every
        // call.
        if (Animations_IsPlaying(m_AttackIdleAnimation))
            return;

        // Falls back to the plain idle clip when no attack idle clip is configured.
        if (!string.IsNullOrEmpty(m_AttackIdleAnimation) && m_Animate)
        {
            Animations_CrossFade(m_AttackIdleAnimation, m_CrossfadeAmount);
        }
        else
        {
            Animations_CrossFade(m_IdleAnimation, m_CrossfadeAmount);
        }
    }

    // Plays Idle Animations
    public void PlayIdleAnimation()
    {
        // Resets the idle speed to 1, fades into idle whatever is playing, and stops the walk and
        // run sound clips.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        SetAllAnimationSpeed(m_IdleAnimation, 1f);
        Animations_CrossFade(m_IdleAnimation, m_CrossfadeAmount);

        if (!string.IsNullOrEmpty(m_RunSoundAnimation))
            Animations_Stop(m_RunSoundAnimation);

        if (!string.IsNullOrEmpty(m_WalkSoundAnimation))
            Animations_Stop(m_WalkSoundAnimation);
    }

    /////
    //Immediately plays idle animation
    public void PlayIdleAnimationIfNone()
    {
        // Fades to idle only when no attack, on-hit or attack-idle clip is playing, but the walk
        // and run sound clips are stopped in every case.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!IsPlayingAttack() &&
            !Animations_IsPlaying(m_OnHitAnimation) &&
            !Animations_IsPlaying(m_AlternateOnHitAnimation) &&
            !Animations_IsPlaying(m_AttackIdleAnimation))
        {
            Animations_CrossFade(m_IdleAnimation, m_CrossfadeAmount);
        }

        if (!string.IsNullOrEmpty(m_RunSoundAnimation))
            Animations_Stop(m_RunSoundAnimation);

        if (!string.IsNullOrEmpty(m_WalkSoundAnimation))
            Animations_Stop(m_WalkSoundAnimation);
    }

    /////
    //if you know that you need to play Idle animation regardless then call this method instead
    public void ForcePlayIdleAnimation()
    {
        // Cuts straight to idle with Play instead of a crossfade, stopping every other clip on
        // each component at once.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        SetAllAnimationSpeed(m_IdleAnimation, 1f);
        Animations_Play(m_IdleAnimation);

        if (!string.IsNullOrEmpty(m_RunSoundAnimation))
            Animations_Stop(m_RunSoundAnimation);

        if (!string.IsNullOrEmpty(m_WalkSoundAnimation))
            Animations_Stop(m_WalkSoundAnimation);
    }

    // Plays Movement Animations

    //Replace the walk animation in case the weapon changes
    public void ChangeWalkAnimation(string a_NewWalkAnimation)
    {

        // The old walk clip is stopped before the name is replaced; after that, this class no
        // longer refers to it and so would not stop it again.
        Animations_Stop(m_WalkAnimation);
        m_WalkAnimation = a_NewWalkAnimation;
        if (!string.IsNullOrEmpty(m_WalkAnimation))
        {
            SetAllAnimationWrapModeAndLayer(m_WalkAnimation, WrapMode.Loop, 5);
        }
    }

    /////
    //Immediately plays walking animation
    public void PlayWalkAnimation()
    {
        // Uses the stored walk modifier; the overload below takes an explicit one.
        PlayWalkAnimation(m_WalkSpeedModifier);
    }

    /// <summary>
    /// Sets both the walk clip and the walk sound clip to the given speed, so their timing stays
    /// matched.
    /// </summary>
    public void PlayWalkAnimation(float a_WalkSpeedModifier)
    {
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_WalkAnimation))
        {
            SetAllAnimationSpeed(m_WalkAnimation, a_WalkSpeedModifier);
            Animations_CrossFade(m_WalkAnimation, m_CrossfadeAmount);
        }

        // The walk sound clip is only started when it is not already playing, so repeated calls do
        // not restart it, while the run sound clip is always stopped.
        if (!string.IsNullOrEmpty(m_WalkSoundAnimation) && !Animations_IsPlaying(m_WalkSoundAnimation))
        {
            SetAllAnimationSpeed(m_WalkSoundAnimation, a_WalkSpeedModifier);
            Animations_CrossFade(m_WalkSoundAnimation, m_CrossfadeAmount);
        }

        if (!string.IsNullOrEmpty(m_RunSoundAnimation))
            Animations_Stop(m_RunSoundAnimation);
    }

    /////
    //Immediately plays running animation
    public void PlayRunAnimation()
    {
        // Unlike walking, the run sound clip is crossfaded on every call with no is-playing check,
        // and the walk sound clip is stopped.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_RunAnimation))
        {
            SetAllAnimationSpeed(m_RunAnimation, m_RunSpeedModifier);
            Animations_CrossFade(m_RunAnimation, m_CrossfadeAmount);
        }

        if (!string.IsNullOrEmpty(m_RunSoundAnimation))
        {
            SetAllAnimationSpeed(m_RunSoundAnimation, m_RunSpeedModifier);
            Animations_CrossFade(m_RunSoundAnimation, m_CrossfadeAmount);
        }

        //stop walk animation
        if (!string.IsNullOrEmpty(m_WalkSoundAnimation))
            Animations_Stop(m_WalkSoundAnimation);
    }

    /////
    //Immediately plays running animation, but does not SLOW DOWN ( as it would did while charging )
    public void PlayRunWhileAttack()
    {
        // Leaves the run clip's speed as it was last set, so a speed of 2 from PlayRunWhileCharge
        // stays until PlayRunAnimation resets it.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        Animations_CrossFade(m_RunAnimation, m_CrossfadeAmount);
    }

    /// <summary>
    /// Runs at a fixed speed of 2, ignoring m_RunSpeedModifier.
    /// </summary>
    public void PlayRunWhileCharge()
    {
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_RunAnimation))
        {
            SetAllAnimationSpeed(m_RunAnimation, 2f);
            Animations_CrossFade(m_RunAnimation, m_CrossfadeAmount);
        }
    }

    /////
    //Immediately plays on hit animation
    public void PlayOnHitAnimation()
    {
        // Returns when neither hit clip is set. With one set, that one is used; with both set,
        // each has an even chance, since Random.value is in the range 0 to 1.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;
        if (string.IsNullOrEmpty(m_OnHitAnimation) && string.IsNullOrEmpty(m_AlternateOnHitAnimation))
            return;

        string l_Animation;
        if (string.IsNullOrEmpty(m_AlternateOnHitAnimation))
        {
            l_Animation = m_OnHitAnimation;
        }
        else if (string.IsNullOrEmpty(m_OnHitAnimation))
        {
            l_Animation = m_AlternateOnHitAnimation;
        }
        else if (Random.value < 0.5f)
        {
            l_Animation = m_OnHitAnimation;
        }
        else
        {
            l_Animation = m_AlternateOnHitAnimation;
        }

        Animations_CrossFade(l_Animation, m_CrossfadeAmount);
    }

    /// <summary>
    /// Plays the thank-you clip at m_ThankYouSpeedModifier.
    /// </summary>
    public void PlayThankYouAnimation()
    {
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_ThankYouAnimation))
        {
            SetAllAnimationSpeed(m_ThankYouAnimation, m_ThankYouSpeedModifier);
            Animations_CrossFade(m_ThankYouAnimation, m_CrossfadeAmount);
        }
    }

    /// <summary>
    /// Returns the authored length in seconds from the first component that has the clip, not
    /// adjusted for the speed modifier, or 0 if the name is empty or no component has it.
    /// </summary>
    public float GetThankYouAnimationTime()
    {
        foreach (Animation anim in m_Animations)
        {
            if (anim != null && (!string.IsNullOrEmpty(m_ThankYouAnimation) && anim[m_ThankYouAnimation] != null))
            {
                return anim[m_ThankYouAnimation].length;
            }
        }

        return 0;
    }

    /////
    //Immediately plays death animation
    public void PlayDeathAnimation()
    {
        // The death clip sits on layer 7 with ClampForever, so it holds over all other clips until
        // StopDeathAnimation.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_DeathAnimation))
        {
            Animations_CrossFade(m_DeathAnimation, m_CrossfadeAmount);
        }
    }

    /////
    //Immediately stops death animation
    public void StopDeathAnimation()
    {
        // Calls Stop with the death clip name on every component, without first checking that the
        // component has the clip.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_DeathAnimation))
        {
            foreach (Animation anim in m_Animations)
            {
                if (anim != null)
                {
                    anim.Stop(m_DeathAnimation);
                }
            }
        }
    }

    /// <summary>
    /// Fades into the call-animal clip when one is configured.
    /// </summary>
    public void PlayCallAnimalAnimation()
    {
        if (AnimationsIsNullOrEmpty
            || !m_Animate)
        {
            return;
        }
        
        if (!string.IsNullOrEmpty(m_CallAnimalAnimation))
        {
            Animations_CrossFade(m_CallAnimalAnimation, m_CrossfadeAmount);
        }
    }

    /////
    //Immediately plays dagger animation
    public void PlayDaggerAnimation()
    {
        // Picks a random dagger clip each call; unlike the clips in m_AttackAnimations, these are
        // not given a layer or wrap mode by initialisation.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (m_DaggerAttacks != null && m_DaggerAttacks.Length > 0)
        {
            Animations_CrossFade(m_DaggerAttacks[Random.Range(0, m_DaggerAttacks.Length)], m_CrossfadeAmount);
        }
    }

    /////
    //Immediately plays sword animation
    public void PlaySwordAnimation()
    {
        // Picks a random sword clip each call; these too keep whatever layer and wrap mode they
        // already have.
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (m_SwordAttacks != null && m_SwordAttacks.Length > 0)
        {
            Animations_CrossFade(m_SwordAttacks[Random.Range(0, m_SwordAttacks.Length)], m_CrossfadeAmount);
        }
    }

    
    /// <summary>
    /// Fades into the bow clip when one is set.
    /// </summary>
    public void PlayBowAttackAnimation()
    {
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_BowAttack))
        {
            Animations_CrossFade(m_BowAttack, m_CrossfadeAmount);
        }
    }


    /// <summary>
    /// Fades into the crossbow clip when one is set.
    /// </summary>
    public void PlayCrossbowAttackAnimation()
    {
        if (AnimationsIsNullOrEmpty || !m_Animate)
            return;

        if (!string.IsNullOrEmpty(m_CrossbowAttack))
        {
            Animations_CrossFade(m_CrossbowAttack, m_CrossfadeAmount);
        }
    }

    /// <summary>
    /// Only clips listed in m_AttackAnimations count; dagger, sword, bow, crossbow and skill clips
    /// are not checked here.
    /// </summary>
    public bool IsPlayingAttack()
    {
        if (AnimationsIsNullOrEmpty)
            return false;

        bool l_IsAnimationPlaying = false;
        foreach (string attackAnimation in m_AttackAnimations)
        {
            if (Animations_IsPlaying(attackAnimation))
            {
                l_IsAnimationPlaying = true;
                break;
            }
        }
        return l_IsAnimationPlaying;
    }
}
