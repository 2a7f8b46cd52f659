/*
 * Runs one powerup spawn point across the network. Awake links every pickup pool back to this
 * manager. After m_BuffRespawnTime the master client broadcasts a random pool index by RPC, and
 * SpawnBuff activates a pool and its minimap icon. When a pickup is triggered, ApplyBuff announces
 * the powerup, hands it to the room manager, relays it to other clients and restarts the timer.
 * m_ID identifies this manager in both RPCs.
 */
using UnityEngine;
using System.Collections;

public class SpawnBuffManager : MonoBehaviour {

	public Powerup_Pickup[] m_PickupPools;

	public Powerup_Pickup m_CurrentActivePool;

	public float m_BuffRespawnTime = 30.0f;

	public int m_ID;

	public bool m_Announce = true;

	/// <summary>
	/// Must run before any pickup trigger, since Powerup_Pickup reaches ApplyBuff through m_Parent.
	/// </summary>
	void Awake()
	{
		for(int l_PoolIndex = 0; l_PoolIndex < m_PickupPools.Length; l_PoolIndex++)
		{
			m_PickupPools[l_PoolIndex].m_Parent = this;
		}
	}

	private void Start()
	{
		StartCoroutine(RespawnRoutine());
	}

	public IEnumerator RespawnRoutine()
	{
		yield return new WaitForSeconds(m_BuffRespawnTime);

		// The pool index is drawn only on the master, so every client receives the same one; with
		// three pools it is 0, 1 or 2. An empty pool array schedules nothing further.
		if(m_PickupPools.Length > 0 && PhotonNetwork.isMasterClient)
			MultiplayerPhotonManager.Instance.m_PhotonView.RPC("RPC_SpawnPoolBuff", PhotonTargets.All, m_ID, Random.Range(0, m_PickupPools.Length));
	}

	//spawn powerups on map based on randoms.
	public void SpawnBuff(int a_Pool)
	{
		m_CurrentActivePool = m_PickupPools[a_Pool];

		m_CurrentActivePool.gameObject.SetActive(true);

		m_CurrentActivePool.m_MinimapIcon.gameObject.SetActive(true);
	}

	//apply powerup buff based on the player triggering it
	public void ApplyBuff(PlayerCombatant a_TriggeredPlayer, int a_PowerupID)
	{
		// Reads from the currently active pool, so SpawnBuff must have run first and a_PowerupID
		// must index that pool's m_Powerups.
		Player_Powerup powerup = m_CurrentActivePool.m_Powerups[a_PowerupID];

		m_CurrentActivePool.gameObject.SetActive(false);

		if(PvpMessageSystem.Instance != null && m_Announce)
		{
			switch(powerup.m_TargetType)
			{
			case Player_Powerup.TargetType.All_Players:
				PvpMessageSystem.Instance.PostMessage("[Powerup]: Gained " + powerup.m_PowerupName, a_TriggeredPlayer.AccountNameModelOverride, powerup.m_PowerupName, a_TriggeredPlayer.m_Selfie,	powerup.m_PowerUpIcon, a_TriggeredPlayer.m_Allegiance);
				break;
			case Player_Powerup.TargetType.Team:
				// Compared with the local player, so each client shows its own wording.
				if(a_TriggeredPlayer.m_Allegiance == PlayerCombatant.m_Instance.m_Allegiance)
					PvpMessageSystem.Instance.PostMessage("[Powerup]: Your Team Gained " + powerup.m_PowerupName, a_TriggeredPlayer.AccountNameModelOverride, powerup.m_PowerupName, a_TriggeredPlayer.m_Selfie, powerup.m_PowerUpIcon, a_TriggeredPlayer.m_Allegiance);
				else
					PvpMessageSystem.Instance.PostMessage("[Powerup]: Opposing Team Gained " + powerup.m_PowerupName, a_TriggeredPlayer.AccountNameModelOverride, powerup.m_PowerupName, a_TriggeredPlayer.m_Selfie, powerup.m_PowerUpIcon, a_TriggeredPlayer.m_Allegiance);
				break;
			case Player_Powerup.TargetType.Self:
				PvpMessageSystem.Instance.PostMessage("[Powerup]: " +  a_TriggeredPlayer.AccountNameModelOverride + " Gained " + powerup.m_PowerupName, a_TriggeredPlayer.AccountNameModelOverride, powerup.m_PowerupName, a_TriggeredPlayer.m_Selfie, powerup.m_PowerUpIcon, a_TriggeredPlayer.m_Allegiance);
				break;
			}
		}

		MultiplayerRoomManager_Base.Instance.ApplyPowerups(a_TriggeredPlayer, powerup, m_Announce);

		//if master client
		//apply powerup buff to triggered player
		if(PhotonNetwork.isMasterClient)
		{
			// Only the master relays, to Others, the player's parent view ID, this manager's m_ID
			// and the powerup index.
			MultiplayerPhotonManager.Instance.m_PhotonView.RPC("ApplyBuff", PhotonTargets.Others,
				                                               PhotonView.Get(a_TriggeredPlayer.transform.parent).viewID,
				                                               m_ID,
				                                               a_PowerupID);
		}

		StartCoroutine(RespawnRoutine());
	}
}
