using UnityEngine;

public class Powerup_Pickup : MonoBehaviour 
{
	public Player_Powerup[] m_Powerups;

	public SpawnBuffManager m_Parent;	

	public UISprite m_MinimapIcon;

	//trigger to to check player driving over it or not, then apply a random powerup to the player
	void OnTriggerEnter(Collider a_TriggerTarget)
	{
		PlayerCombatant l_TriggeredTarget = a_TriggerTarget.GetComponent<PlayerCombatant>();

		if(l_TriggeredTarget != null && PhotonNetwork.isMasterClient)
		{
			// Random.Range with ints excludes the upper bound, so the index is always a valid
			// slot; an empty m_Powerups array still throws inside ApplyBuff.
			m_Parent.ApplyBuff(l_TriggeredTarget, Random.Range(0, m_Powerups.Length));
			// The minimap icon lives outside this object, so hiding this object alone would leave
			// it showing.
			m_MinimapIcon.gameObject.SetActive(false);
			this.gameObject.SetActive(false);
		}
	}
}
