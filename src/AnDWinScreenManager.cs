/*
 * Holds the static instance that links the match-end panels. ShowWinScreen fills the stat panel
 * before the victory panel, so on the host m_HostAward already holds the picked award when it is
 * passed on; it then marks the Photon room finished.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class AnDWinScreenManager : MonoBehaviour
{
	public AnDBattleStatManager m_BattleStatManager;
	public AnDVictoryOrDefeatmanager m_VictoryOrDefeatManager;

	public static AnDWinScreenManager m_Instance;

	void Awake()
	{
		m_Instance = this;
	}

	public void ShowWinScreen(bool a_Victory)
    {
        MultiplayerPhotonManager.Instance.ResetAllVariables();
        m_BattleStatManager.ShowEndScreen();
		// AddExperience later replaces the 10000 in the experience label, while 1000 stays as the
		// gold label.
		m_VictoryOrDefeatManager.ToggleWinWindow(a_Victory, m_BattleStatManager.m_HostAward,10000,1000);

        ExitGames.Client.Photon.Hashtable setWon = new ExitGames.Client.Photon.Hashtable();
          setWon["finished"] = true;
          PhotonNetwork.room.SetCustomProperties(setWon);
    }

	public void SetReward(string a_RewardName, int a_PlayerId)
	{
		m_BattleStatManager.SetReward(a_RewardName, a_PlayerId);
	}

	public void ShowBattleStats()
	{
		m_VictoryOrDefeatManager.m_Parent.SetActive(false);
		m_BattleStatManager.m_Parent.SetActive(true);
	}

	// Use this for initialization
	void Start () 
	{

    }
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
