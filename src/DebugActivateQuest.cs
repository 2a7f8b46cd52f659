/*
 * When the configured key is released, adds an item if an item tag is set. Otherwise it adds the
 * quest once, and later presses only log.
 */
using UnityEngine;

public class DebugActivateQuest : MonoBehaviour 
{
    public KeyCode m_KeyToActivate = KeyCode.A;
    public string m_QuestTag;
    public string m_ItemTag;
    public bool m_FinishQuest;

    void Update()
    {
        if(Input.GetKeyUp(m_KeyToActivate))
        {
            if(m_ItemTag != string.Empty)
                adv_InventoryManager.m_InventManager.AddItem(m_ItemTag);
            else
            if(!m_FinishQuest)
            {
                adv_QuestManager.m_QuestManager.AddQuest(m_QuestTag);
                // Setting this flag sends later presses to the logging branch.
                m_FinishQuest = true;
            }
            else
            {
                Debug.Log("Key: " + m_KeyToActivate.ToString() + " has been pressed. Completing quest: " + m_QuestTag);
            }
        }
    }
}
