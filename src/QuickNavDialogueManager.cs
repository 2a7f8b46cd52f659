/*
 * Plays voice-over lines for the merchant, barber, dye shop, quests and skills screens through one
 * AudioSource. Each public Play method picks a clip array and hands it to PlayRandomSound. That
 * method plays a random clip from the array, unless a clip from that same array is already
 * playing. The instance accessor returns the object registered in Awake, or searches the scene for
 * one if it is accessed before any Awake has run.
 */
using System;
using UnityEngine;

public class QuickNavDialogueManager : MonoBehaviour
{
    /// <summary>
    /// COUNT comes last, so its value, 11, equals the number of states listed before it.
    /// </summary>
    public enum VOState
    {
        MERCHANT_ARRIVE,
        MERCHANT_SELL,
        MERCHANT_BUY,
        MERCHANT_BUYFAIL,
        QUESTS_ARRIVE,
        QUESTS_SELECTED,
        SKILLS_ARRIVE,
        SKILLS_OFFENCE,
        SKILLS_DEFENCE,
        SKILLS_POTION,
        SKILLS_ANIMAL,
        COUNT
    }

    private static QuickNavDialogueManager _instance;

    public static QuickNavDialogueManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance =
                    FindObjectOfType(typeof (QuickNavDialogueManager)) as
                        QuickNavDialogueManager;
            }
            return _instance;
        }
    }

    public AudioClip[] m_MerchantArriveVO;
    public AudioClip[] m_MerchantSellVO;
    public AudioClip[] m_MerchantBuySuccessVO;
    public AudioClip[] m_MerchantBuyFailureVO;
    public AudioClip[] m_MerchantBuyFailureTokensVO;
    public AudioClip[] m_MerchantMysteryBoxVO;

    public AudioClip[] m_BarberArriveVO;
    public AudioClip[] m_BarberBuyVO;

    public AudioClip[] m_DyeShopArriveVO;
    public AudioClip[] m_DyeShopBuyVO;

    public AudioClip[] m_QuestsArriveVO;
    public AudioClip[] m_QuestsQuestSelectedVO;

    public AudioClip[] m_SkillsArriveVO;
    public AudioClip[] m_SkillsOffenceVO;
    public AudioClip[] m_SkillsDefenceVO;
    public AudioClip[] m_SkillsPotionVO;
    public AudioClip[] m_SkillsAnimalVO;

    public AudioSource m_AudioSource;

    void Awake()
    {
        // Each Awake overwrites the static reference, so the most recently awoken instance is the
        // one returned.
        _instance = this;
    }

    public void PlayMerchantArriveVO()
    {
        PlayRandomSound(m_MerchantArriveVO);
    }

    public void PlayMerchantSellVO()
    {
        PlayRandomSound(m_MerchantSellVO);
    }

    /// <summary>
    /// true plays the normal purchase lines, and false plays the mystery box lines.
    /// </summary>
    public void PlayMerchantBuySuccessVO(bool a_NotMysteryBox)
    {
        if (a_NotMysteryBox)
        {
            PlayRandomSound(m_MerchantBuySuccessVO);
        }
        else
        {
            PlayRandomSound(m_MerchantMysteryBoxVO);
        }
    }

    /// <summary>
    /// true plays the gold failure lines, and false plays the tokens failure lines.
    /// </summary>
    public void PlayMerchantBuyFailureVO(bool a_Gold)
    {
        if (a_Gold)
        {
            PlayRandomSound(m_MerchantBuyFailureVO);
        }
        else
        {
            PlayRandomSound(m_MerchantBuyFailureTokensVO);
        }
    }

    public void PlayBarberArriveVO()
    {
        PlayRandomSound(m_BarberArriveVO);
    }

    public void PlayBarberBuyVO()
    {
        PlayRandomSound(m_BarberBuyVO);
    }

    public void PlayDyeShopArriveVO()
    {
        PlayRandomSound(m_DyeShopArriveVO);
    }

    public void PlayDyeShopBuyVO()
    {
        PlayRandomSound(m_DyeShopBuyVO);
    }

    public void PlayQuestsArriveVO()
    {
        PlayRandomSound(m_QuestsArriveVO);
    }

    public void PlayQuestsQuestsSelectedVO()
    {
        PlayRandomSound(m_QuestsQuestSelectedVO);
    }

    public void PlaySkillArriveVO()
    {
        PlayRandomSound(m_SkillsArriveVO);
    }

    public void PlaySkillOffenceVO()
    {
        PlayRandomSound(m_SkillsOffenceVO);
    }

    public void PlaySkillDefenceVO()
    {
        PlayRandomSound(m_SkillsDefenceVO);
    }

    public void PlaySkillPotionVO()
    {
        PlayRandomSound(m_SkillsPotionVO);
    }

    public void PlaySkillAnimalVO()
    {
        PlayRandomSound(m_SkillsAnimalVO);
    }

    private void PlayRandomSound(AudioClip[] a_Clips)
    {
        // A null or empty array plays nothing.
        if (a_Clips != null && a_Clips.Length > 0)
        {
            bool audioClipIsPlaying = false;
            // The whole array is checked. While the source is playing any clip from this set, no
            // new line starts. A clip from a different set is replaced.
            foreach (AudioClip audioClip in a_Clips)
            {
                if (m_AudioSource.clip == audioClip && m_AudioSource.isPlaying)
                {
                    audioClipIsPlaying = true;
                }
            }
            if (!audioClipIsPlaying)
            {
                // The upper bound of the int Random.Range is exclusive, so 3 clips give an index
                // of 0, 1 or 2. The volume is set from AudioHelper.DialogueVolume on every play.
                m_AudioSource.clip = a_Clips[UnityEngine.Random.Range(0, a_Clips.Length)];
                m_AudioSource.volume = AudioHelper.DialogueVolume;
                m_AudioSource.Play();
            }
        }
    }
}
