/*
 * A quest title button. InitQuestButton stores the title, the index and the owning
 * WinScreenScript, and a click asks that script to show the rewards panel for the stored index.
 */
using UnityEngine;

public class WinScreenQuestButton : MonoBehaviour
{
    public UILabel m_QuestTitle;
    private int m_QuestIndex;
    private WinScreenScript m_WinScript;

    public void InitQuestButton(string a_QuestTitle, int a_QuestIndex, WinScreenScript a_WinScript)
    {
        m_WinScript = a_WinScript;
        m_QuestTitle.text = a_QuestTitle;
        m_QuestIndex = a_QuestIndex;
    }

    void OnClick()
    {
        m_WinScript.ChangeRewardsPanel(m_QuestIndex);
    }
}
