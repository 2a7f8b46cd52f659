using UnityEngine;

/// <summary>
/// Class that helps control Devin's abilities during a boss fight
/// </summary>
public class DevinBossHelper : MonoBehaviour
{
    void Start ()
    {
        // Each boss is linked to the other, so both must be set in the room helper before Start.
        RoomHelper.m_Instance.m_BossCombatant.m_DoubleBossFightPartner = RoomHelper.m_Instance.m_BossBuddyCombatant;
        RoomHelper.m_Instance.m_BossBuddyCombatant.m_DoubleBossFightPartner = RoomHelper.m_Instance.m_BossCombatant;

        RoomHelper.m_Instance.m_BossCombatant.GetComponent<MeleeAtkBehaviour>().m_MeleeTime = 2.0f;
    }

}
