/*
 * Drives one skill button: Initialise sets the sprites, level label and combatant, then Update
 * reads the combatant's cooldown status for m_SkillTag every frame. While that value is below 1 a
 * slider shows its complement; when it reaches 1 the slider hides and a particle effect plays on
 * the button and is switched off after its longest one-shot duration. PlaySound plays the success
 * clip only when the button is ready and its sprite is not "Empty".
 */
using UnityEngine;
using System.Collections;

public class SkillButtonManager : MonoBehaviour
{
    public string m_SkillTag;
    public Combatant m_Combatant;
    public UISlider m_Slider;
    public scrParticleEffect m_ActiveEffect;
    public UISprite m_BaseSkillImage;
    public UISprite m_CooldownOverlayImage;
    public UIFilledSprite m_UnderlayImage;
    public UILabel m_LevelText;
    public AudioClip m_SkillUseSuccess;
    public AudioClip m_SkillUseFailed;
    public GameObject m_SkillKeyBind;

    /// <summary>
    /// Starts at 1, so before the first Update the button counts as ready for PlaySound.
    /// </summary>
    protected float m_TimeLeft = 1.0f;

    void Start()
    {
        
    }

    void OnEnable()
    {
        DisableKeyBinds();
    }

    public void DisableKeyBinds()
    {
        if (m_SkillKeyBind != null)
            m_SkillKeyBind.SetActive(false);
    }

    public void PlaySound()
    {
        if (m_BaseSkillImage.spriteName != "Empty")
        {
            if (m_TimeLeft < 1.0f)
            {
            }

            else
            {
                NGUITools.PlaySound(m_SkillUseSuccess);
            }
        }
    }

	void Update()
    {
        if (m_Combatant && m_Combatant.GetSkill(m_SkillTag))
        {
            m_TimeLeft = m_Combatant.GetSkill(m_SkillTag).GetCooldownStatus();

		    if(m_TimeLeft >= 1.0f)
		    {
			    // The effect plays only on the frame the slider goes from shown to hidden, once
			    // per finished cooldown rather than on every ready frame.
			    if(m_Slider.gameObject.active)
			    {
					m_Slider.gameObject.SetActive(false);
                    ShowActiveParticleEffect();
			    }
		    }
		    else
		    {
			    if(!m_Slider.gameObject.active)
			    {
					m_Slider.gameObject.SetActive(true);
			    }

			    // The slider shows the remaining part: a status of 0.25 gives 0.75, and 0.9 gives
			    // 0.1, so it shrinks toward zero as the cooldown ends.
			    m_Slider.sliderValue = 1.0f - m_TimeLeft;
		    }
        }
	}

    public void Initialise(string a_Tag, int a_SkillLevel, string a_AtlasImage, PlayerCombatant a_PlayerCombatant)
    {
        m_SkillTag = a_Tag;
		m_BaseSkillImage.spriteName = a_AtlasImage;
        m_CooldownOverlayImage.spriteName = a_AtlasImage;
        m_UnderlayImage.spriteName = a_AtlasImage;
        
        if(a_SkillLevel >= 0)
        {
            m_LevelText.gameObject.SetActive(true);
            // Levels are zero-based and shown one-based: 0 displays "Lvl 1", and a negative level
            // hides the label.
            m_LevelText.text = "Lvl " + (a_SkillLevel + 1);
        }
        else
            m_LevelText.gameObject.SetActive(false);

        m_Slider.sliderValue = 0.0f;

        if (m_ActiveEffect == null)
        {
            m_ActiveEffect = GetComponentInChildren<scrParticleEffect>();
        }
        m_ActiveEffect.Init();
        m_ActiveEffect.gameObject.SetActive(false);

        // A combatant that is already assigned is kept; the argument only fills an empty field.
        if (m_Combatant == null)
        {
            m_Combatant = a_PlayerCombatant;
        }
    }

    public void ShowActiveParticleEffect()
    {
        // Do active buff particle effect
        if (m_ActiveEffect != null)
        {
            float _DelayUntilOver = 0.0f;
            // The longest duration among the one-shot systems, read before the restart, decides
            // when the effect is switched off.
            foreach (ParticleSystem _PGroup in m_ActiveEffect.particlesOneShot)
            {
                if (_PGroup.duration > _DelayUntilOver)
                    _DelayUntilOver = _PGroup.duration;
            }

            
            // Turning the object off and on again restarts the effect even if it is still playing.
            m_ActiveEffect.gameObject.SetActive(false);
            m_ActiveEffect.gameObject.SetActive(true);
            m_ActiveEffect.Init();
            m_ActiveEffect.target = this.transform;
            m_ActiveEffect.TriggerEffect(this.gameObject);

            foreach (ParticleSystem _PGroup in m_ActiveEffect.GetComponentsInChildren<ParticleSystem>())
            {
                Vector3 _PGroupPos = _PGroup.transform.position;
                // Moves every particle system in the effect to z = -0.05.
                _PGroupPos.z = -0.05f;
                _PGroup.transform.position = _PGroupPos;
            }

            StartCoroutine(StopParticlesAfterDelay(_DelayUntilOver));
        }
    }

    IEnumerator StopParticlesAfterDelay(float a_Delay)
    {
        yield return new WaitForSeconds(a_Delay);
        m_ActiveEffect.gameObject.SetActive(false);
    }
}
