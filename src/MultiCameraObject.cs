/*
 * Spawns a coloured orb for one player camera slot and shows or hides that slot's camera button as
 * the local player passes through this object's trigger. Initialise picks an orb prefab by player
 * index, parents it here and sets m_Initialised; Disable destroys the orb and clears the flag.
 * Both trigger handlers act only for PlayerCombatant.m_Instance while it is in a dead zone and a
 * multiplayer scene is loaded.
 */
using UnityEngine;

public class MultiCameraObject : MonoBehaviour {

    public int m_PlayerCameraIndex = 0;

    public GameObject m_GreenOrbPrefab;
    public GameObject m_TealOrbPrefab;
    public GameObject m_OrangeOrbPrefab;
    public GameObject m_PurpleOrbPrefab;

    public GameObject m_CurrentOrb = null;

    public bool m_Initialised = false;

	// Use this for initialization
	public void Initialise (int a_PlayerIndex) 
    {
        m_PlayerCameraIndex = a_PlayerIndex;

        // Any earlier orb is destroyed first, so calling Initialise again with a new index swaps
        // the orb instead of leaving two.
        if (m_CurrentOrb != null)
        {
            Destroy(m_CurrentOrb);
            m_CurrentOrb = null;
        }

        // Indexes 0 to 3 map to green, teal, orange and purple; for example index 2 spawns the
        // orange orb.
        if (a_PlayerIndex == 0)
        {
            m_CurrentOrb = (GameObject)Instantiate(m_GreenOrbPrefab);
        }
		else if (a_PlayerIndex == 1)
		{
            m_CurrentOrb = (GameObject)Instantiate(m_TealOrbPrefab);
        }
		else if (a_PlayerIndex == 2)
		{
            m_CurrentOrb = (GameObject)Instantiate(m_OrangeOrbPrefab);
        }
		else if (a_PlayerIndex == 3)
		{
            m_CurrentOrb = (GameObject)Instantiate(m_PurpleOrbPrefab);
        }

        // Parenting and then zeroing the local position and rotation puts the orb exactly on this
        // object's origin so it follows it.
        m_CurrentOrb.transform.parent = this.transform;
        m_CurrentOrb.transform.localPosition = Vector3.zero;
        m_CurrentOrb.transform.localRotation = Quaternion.identity;

        m_Initialised = true;
    }

    public void Disable()
    {
        Destroy(m_CurrentOrb);
        m_CurrentOrb = null;
        m_Initialised = false;
    }

    void OnTriggerEnter(Collider other)
    {
        // Entry is ignored until Initialise has run or after Disable.
        if (m_Initialised == true)
        {
            PlayerCombatant Player = other.GetComponent<PlayerCombatant>();

            if (Player != null)
            {
                if (Player == PlayerCombatant.m_Instance)
                {
                    if (Player.m_InDeadZone == true)
                    {
                        if (Helper.InMultiplayerScene() == true)
                        {
                            MultiplayerRoomManager_Base.Instance.ShowCameraButton(m_PlayerCameraIndex);
                        }
                    }
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        PlayerCombatant Player = other.GetComponent<PlayerCombatant>();

        if (Helper.InMultiplayerScene() == true)
        {
            if (Player != null)
            {
                if (Player == PlayerCombatant.m_Instance)
                {
                    if (Player.m_InDeadZone == true)
                    {
                        // Exit skips the m_Initialised check, and the button stays up while the
                        // room manager is in camera mode.
                        if (MultiplayerRoomManager_Base.Instance.InCameraMode == false)
                        {
                            MultiplayerRoomManager_Base.Instance.HideCameraButton();
                        }
                    }
                }
            }
        }
    }
}
