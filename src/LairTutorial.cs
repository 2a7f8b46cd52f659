using UnityEngine;
using System.Collections;

/// <summary>
/// Lair tutorial: the pet screen on the first visit, the gold screen on a later visit once the lair
/// holds gold.
/// </summary>
public class LairTutorial : MonoBehaviour
{
    public GameObject m_PetLairHelp;
    public GameObject m_GoldLairHelp;

	// Use this for initialization
	void Start()
	{
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstLair == false)
		{
            m_PetLairHelp.SetActive(true);
			PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstLair = true;
			PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
		}
		else
		{
            // The gold check only runs on visits after the first, so both screens never open
            // together.
            StartCoroutine(DelayedLairGoldCheck());
		}
    }

    /// <summary>
    /// Reads m_LairHasGold one frame late so the species pull can set it first.
    /// </summary>
    IEnumerator DelayedLairGoldCheck()
	{
		// wait a frame so the server call in lairtserver for pull species finishes
		yield return null;

		// check if this is first time to show gold tutorial
        if (PersistentPlayerData.m_PlayerData.m_TutorialData.m_LairHasGold && PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstLairGold == false)
        {
            m_GoldLairHelp.SetActive(true);
            PersistentPlayerData.m_PlayerData.m_TutorialData.m_FirstLairGold = true;
            PersistentPlayerData.m_PlayerData.SaveTutorialScreensServer(false);
        }
	}

    /// <summary>
    /// No access modifier, so Unity's message or event system calls it by name.
    /// </summary>
    void CloseLairHelp()
	{
        m_PetLairHelp.SetActive(false);
	}

    void CloseGoldHelp()
	{
        m_GoldLairHelp.SetActive(false);
	}
}
